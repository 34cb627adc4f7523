/*
 * Stand-in (a small working replacement) for the DOTween tween library: the chained settings
 * (SetEase, SetDelay, SetLoops, OnComplete, From, Kill) and the shortcuts that make tweens of a
 * Transform or a CanvasGroup. Punch, shake and jump move around the start and end on it exactly.
 */
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
                t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
                t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
                t.loopType = loopType;
            return SetLoops(t, loops);
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        /// <summary>Sets the value to the tween's end at once and tweens it back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t?.SwapEnds();
            return t;
        }

        /// <summary>Stops the tween where it is, or with complete at its end, running OnComplete. Safe on null.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, () => new Vector3(t.localPosition.x, 0f, 0f), v =>
            {
                Vector3 p = t.localPosition;
                p.x = v.x;
                t.localPosition = p;
            }, new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, () => new Vector3(0f, t.localPosition.y, 0f), v =>
            {
                Vector3 p = t.localPosition;
                p.y = v.y;
                t.localPosition = p;
            }, new Vector3(0f, endValue, 0f), duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return new Tweener(g, () => new Vector3(g.alpha, 0f, 0f), v => g.alpha = v.x, new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Tweener tw = new Tweener(t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration);
            int swings = Swings(vibrato, duration);
            tw.shape = (s, e, f) => s + punch * Punch(f, swings, elasticity);
            tw.ease = Ease.Linear;
            return tw;
        }

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Tweener tw = Rotating(t, duration);
            int swings = Swings(vibrato, duration);
            tw.shape = (s, e, f) => punch * Punch(f, swings, elasticity);
            return tw;
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength, int vibrato = 10, float randomness = 90f)
        {
            // The shake is fixed when made: points that swing to and fro, shrinking, then back to zero.
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] points = new Vector3[n + 1];
            Vector3 dir = UnityEngine.Random.insideUnitSphere.normalized;
            if (dir.sqrMagnitude < 0.5f)
                dir = Vector3.up;
            for (int i = 1; i < n; i++)
            {
                Vector3 turned = (-dir + UnityEngine.Random.insideUnitSphere * (randomness / 90f)).normalized;
                dir = turned.sqrMagnitude < 0.5f ? -dir : turned;
                points[i] = dir * (strength * (1f - (float)i / n));
            }
            Tweener tw = Rotating(t, duration);
            tw.shape = (s, e, f) =>
            {
                if (f <= 0f || f >= 1f)
                    return Vector3.zero;
                float x = f * n;
                int i = Math.Min((int)x, n - 1);
                return Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
            };
            return tw;
        }

        /// <summary>Jumps numJumps times on the way to endValue; a sequence, as in the real library.</summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            numJumps = Math.Max(1, numJumps);
            Tweener tw = new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
            tw.ease = Ease.Linear;
            tw.shape = (s, e, f) =>
            {
                if (f >= 1f)
                    return e;
                Vector3 p = Vector3.LerpUnclamped(s, e, f);
                float u = f * numJumps - (float)Math.Floor(f * numJumps);
                p.y += 4f * u * (1f - u) * jumpPower;
                return snapping ? new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z)) : p;
            };
            return DOTween.Sequence().Append(tw);
        }

        // A tween of local rotation by an offset in Euler angles from the rotation at its start.
        static Tweener Rotating(Transform t, float duration)
        {
            Quaternion q0 = Quaternion.identity;
            Tweener tw = new Tweener(t, () =>
            {
                q0 = t.localRotation;
                return Vector3.zero;
            }, v => t.localRotation = q0 * Quaternion.Euler(v), Vector3.zero, duration);
            tw.ease = Ease.Linear;
            return tw;
        }

        static int Swings(int vibrato, float duration) { return Math.Max(1, (int)Math.Round(vibrato * duration)); }

        // A swing that dies away: vibrato half-swings a second, the ones back scaled by elasticity; 0 at both ends.
        static float Punch(float f, int swings, float elasticity)
        {
            if (f <= 0f || f >= 1f)
                return 0f;
            float s = (float)Math.Sin(Math.PI * swings * f);
            if (s < 0f)
                s *= Mathf.Clamp01(elasticity);
            return s * (1f - f);
        }
    }
}
