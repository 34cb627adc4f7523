/*
 * Stand-in (a small working replacement) for the DOTween tween library: the entry class and what
 * drives the tweens. Like the real library it rides on the engine's update: the first tween made
 * creates a hidden "[DOTween]" object, kept across scene loads, whose Update advances every tween
 * by Time.deltaTime. A tween made during an update starts on a later one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject updater;
        static int lastFrame = -1;
        internal static int muteCallbacks;   // above zero while Kill(true) jumps a sequence to its end

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Stops every tween where it is, without completing it.</summary>
        public static void KillAll()
        {
            foreach (Tween t in tweens.ToArray())
                t.DoKill(false);
            tweens.Clear();
        }

        internal static void Register(Tween t)
        {
            tweens.Add(t);
            if (updater == null)
            {
                updater = new GameObject("[DOTween]");
                updater.AddComponent<DOTweenUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(updater);
            }
        }

        /// <summary>Runs a callback; what it throws is logged and the tweens go on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        internal static void Update(float dt)
        {
            if (Time.frameCount == lastFrame)
                return;
            lastFrame = Time.frameCount;
            // Tweens made from here on (in callbacks) are not in this list: they start next update.
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.alive || t.nested)
                    continue;
                try
                {
                    Step(t, dt);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    t.DoKill(false);
                }
            }
            tweens.RemoveAll(t => !t.alive || t.nested);
        }

        static void Step(Tween t, float dt)
        {
            if (t.TargetGone)
            {
                t.DoKill(false);
                return;
            }
            t.elapsed += dt;
            float after = t.elapsed - t.delay;
            if (after < -Tween.Eps)
                return;
            t.Seek(Math.Max(0f, after));
            if (t.done)
                t.DoKill(false);
        }
    }

    sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    static class Easing
    {
        const float Back = 1.70158f, Back2 = Back * 1.525f;

        /// <summary>Shapes the point 0..1 of a loop; 0 and 1 map to exactly 0 and 1.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { float u = t - 1f; return 1f + u * u * ((Back + 1f) * u + Back); }
                case Ease.InOutBack:
                    {
                        float u = 2f * t;
                        if (u < 1f)
                            return u * u * ((Back2 + 1f) * u - Back2) / 2f;
                        u -= 2f;
                        return (u * u * ((Back2 + 1f) * u + Back2) + 2f) / 2f;
                    }
                default: return t;
            }
        }
    }
}
