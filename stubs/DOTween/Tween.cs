/*
 * Stand-in (a small working replacement) for the DOTween tween library: the tweens themselves.
 * A Tween has a delay, loops and an ease and is moved along its own time by Seek. A Tweener
 * drives one value of a target from where it is when it starts to its end; a Sequence lays tweens,
 * intervals and callbacks out on a timeline and drives its parts itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InExpo = 4, InBack = 7, OutBack, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal const float Eps = 1e-5f;

        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool alive = true, nested, begun, done;
        internal float elapsed;     // on its own (not nested): time since its first update, delay included
        int loop;                   // the loop it is in
        float position;             // time since its delay ended, over all loops

        internal Tween() { DOTween.Register(this); }

        internal abstract float Duration { get; }              // one loop
        internal abstract void Begin();                        // called once, when it starts
        internal abstract void Render(float eased);            // shows the point 0..1 of a loop
        internal abstract void ResetToStart();                 // back to the start of a loop, quietly
        internal virtual bool TargetGone => false;
        internal virtual void KillParts() { }

        // Inside a sequence an endless tween plays once.
        internal int LoopCount => nested && loops < 0 ? 1 : loops;
        internal float Span => delay + Duration * Math.Max(1, LoopCount);

        /// <summary>Moves to this time after the delay, rendering each loop it passes through.</summary>
        internal void Seek(float total)
        {
            if (!begun)
            {
                begun = true;
                Begin();
            }
            float d = Duration;
            int n = LoopCount;
            bool zero = d <= Eps;
            if (total < position - Eps && !zero)
            {
                // Backwards, as a yoyo sequence plays its parts: jump straight there.
                int l = (int)(total / d);
                loop = n >= 0 && l >= n ? n - 1 : l;
                done = false;
                position = total;
                RenderLoop(total - loop * d);
                return;
            }
            position = Math.Max(position, total);
            while (alive && !done)
            {
                float lt = total - loop * d;
                if (!zero && lt < d - Eps)
                {
                    RenderLoop(Math.Max(0f, lt));
                    return;
                }
                RenderLoop(d);
                if (n >= 0 && loop + 1 >= n)
                {
                    done = true;
                    DOTween.Fire(onComplete);
                    return;
                }
                loop++;
                if (loopType == LoopType.Restart)
                    ResetToStart();
                if (zero && n < 0)
                    return;     // an endless loop of no length makes one pass per update
            }
        }

        void RenderLoop(float lt)
        {
            float d = Duration;
            float u = lt >= d ? 1f : lt / d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                u = 1f - u;
            Render(Easing.Evaluate(ease, u));
        }

        /// <summary>Driven by a sequence: the time since the sequence reached it, its delay included.</summary>
        internal void SeekNested(float lt)
        {
            if (lt < delay - Eps)
            {
                if (begun)
                    Seek(0f);
                return;
            }
            Seek(Math.Max(0f, lt - delay));
        }

        internal void Rewind()
        {
            loop = 0;
            position = 0f;
            done = false;
            if (begun)
                ResetToStart();
        }

        internal void DoKill(bool complete)
        {
            if (!alive)
                return;
            if (complete && LoopCount >= 0 && !done)
            {
                DOTween.muteCallbacks++;
                try
                {
                    Seek(Duration * Math.Max(1, LoopCount));
                }
                finally
                {
                    DOTween.muteCallbacks--;
                }
            }
            alive = false;
            KillParts();
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        internal Vector3 start, end;
        bool startSet;
        // A path around the start (punch, shake, jump) instead of a straight move to the end.
        internal Func<Vector3, Vector3, float, Vector3> shape;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = Math.Max(0f, duration);
        }

        internal override float Duration => duration;

        internal override bool TargetGone => !ReferenceEquals(target, null) && target == null;

        internal override void Begin()
        {
            if (!startSet && !TargetGone)
                start = getter();
            startSet = true;
        }

        internal override void Render(float eased)
        {
            if (TargetGone)
                return;
            if (shape != null)
                setter(shape(start, end, eased));
            else
                setter(eased == 0f ? start : eased == 1f ? end : Vector3.LerpUnclamped(start, end, eased));
        }

        internal override void ResetToStart() { Render(0f); }

        /// <summary>From(): the value goes to the given end at once and the tween brings it back.</summary>
        internal void SwapEnds()
        {
            if (begun || TargetGone)
                return;
            Vector3 now = getter();
            start = end;
            end = now;
            startSet = true;
            setter(start);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Part
        {
            internal float time;
            internal Tween tween;
            internal TweenCallback callback;
        }

        readonly List<Part> parts = new List<Part>();
        float length, lastTweenTime;
        float cursor = float.NegativeInfinity;      // where its timeline is; below zero before it starts

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration => length;

        public Sequence Append(Tween t)
        {
            if (Adopt(t))
            {
                lastTweenTime = length;
                Insert(length, t, null);
                length += t.Span;
            }
            return this;
        }

        public Sequence Join(Tween t)
        {
            if (Adopt(t))
            {
                Insert(lastTweenTime, t, null);
                length = Math.Max(length, lastTweenTime + t.Span);
            }
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            length += Math.Max(0f, interval);
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            interval = Math.Max(0f, interval);
            foreach (Part p in parts)
                p.time += interval;
            lastTweenTime += interval;
            length += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null)
                Insert(length, null, callback);
            return this;
        }

        bool Adopt(Tween t)
        {
            if (t == null || t == this || t.nested || !t.alive)
                return false;
            t.nested = true;
            return true;
        }

        // Kept in time order; parts at the same time keep the order they were added in.
        void Insert(float time, Tween t, TweenCallback callback)
        {
            int i = parts.Count;
            while (i > 0 && parts[i - 1].time > time)
                i--;
            parts.Insert(i, new Part { time = time, tween = t, callback = callback });
        }

        internal override bool TargetGone
        {
            get
            {
                foreach (Part p in parts)
                {
                    if (p.tween != null && p.tween.alive && !p.tween.done && p.tween.TargetGone)
                        return true;
                }
                return false;
            }
        }

        internal override void Begin() { }

        internal override void Render(float eased) { Goto(eased * length); }

        internal override void ResetToStart()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                if (parts[i].tween != null && parts[i].tween.alive)
                    parts[i].tween.Rewind();
            }
            cursor = float.NegativeInfinity;
        }

        internal override void KillParts()
        {
            foreach (Part p in parts)
                p.tween?.DoKill(false);
        }

        /// <summary>Moves the timeline, running the callbacks it passes and driving its tweens, in time order.</summary>
        void Goto(float to)
        {
            float from = cursor;
            cursor = to;
            bool forward = to >= from;
            for (int k = 0; k < parts.Count && alive; k++)
            {
                Part p = parts[forward ? k : parts.Count - 1 - k];
                if (p.callback != null)
                {
                    bool crossed = forward
                        ? from + Eps < p.time && p.time <= to + Eps
                        : to - Eps <= p.time && p.time < from - Eps;
                    if (crossed && DOTween.muteCallbacks == 0)
                        DOTween.Fire(p.callback);
                    continue;
                }
                Tween t = p.tween;
                if (!t.alive)
                    continue;
                float lt = to - p.time;
                if (forward)
                {
                    if (lt >= -Eps && !t.done)
                        t.SeekNested(Math.Max(0f, lt));
                }
                else if (t.begun && from - Eps > p.time && lt < t.Span)
                {
                    t.SeekNested(Math.Max(0f, lt));
                }
            }
        }
    }
}
