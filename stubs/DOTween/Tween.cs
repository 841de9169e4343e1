// Stand-in for DOTween (DG.Tweening): the tween core (Tween, Tweener, Sequence), eases, loops, settings and controls.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Only these four eases exist here; DOTween's Ease has many more (sine, cubic, elastic, bounce
    /// and others), so code that names any other ease does not compile against this stub.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    public delegate void TweenCallback();

    // A tween runs over `duration * loops` seconds of its own time; GotoTime(t) puts it at time t.
    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1, loopIndex;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, playing = true, started, complete;
        internal TweenCallback onComplete;
        internal object setTarget; // SetTarget's (a Tweener's own is its target)

        internal Tween() { DOTween.Add(this); }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        public bool IsPlaying() => active && playing && !complete;
        public int Loops() => loops; // -1: endless

        /// <summary>
        /// Takes no complete argument, unlike DOTween's Kill(bool complete = false); a killed tween
        /// here just leaves the update list without being sent to its end.
        /// </summary>
        public void Kill()
        {
            if (!active) return;
            active = false;
            DOTween.tweens.Remove(this);
        }

        // Moves a top-level tween to time t; a finished tween is killed.
        internal void Advance(float t)
        {
            GotoTime(t);
            if (complete) Kill();
        }

        internal void GotoTime(float t)
        {
            elapsed = t;
            if (t < 0 && !started) return;
            if (!started) { started = true; Startup(); }
            float run = Math.Max(0f, t);
            bool done = loops >= 0 && run >= duration * loops - 1e-4f;
            int loop = done ? loops - 1 : duration > 0 ? (int)(run / duration) : 0;
            if (loop < loopIndex) { loopIndex = loop; NewLoop(); }
            while (loopIndex < loop) { Evaluate(Pos(loopIndex, duration)); loopIndex++; NewLoop(); }
            Evaluate(Pos(loop, done ? duration : run - loop * duration));
            if (!done) complete = false;
            else if (!complete) { complete = true; onComplete?.Invoke(); }
        }

        float Pos(int loop, float local) => loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local;

        internal float Eased(float pos)
        {
            float x = duration > 0 ? Math.Min(1f, Math.Max(0f, pos / duration)) : 1f;
            switch (ease)
            {
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return x * (2f - x);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
                default: return x;
            }
        }

        internal virtual void Startup() { }
        internal virtual void NewLoop() { }
        internal abstract void Evaluate(float pos);
        internal abstract bool TargetGone();
    }

    // A tween of one target's value: `startup` reads the start value, `apply` sets the value at an eased fraction
    // (plus the number of loops done when the loop type is Incremental).
    public sealed class Tweener : Tween
    {
        public readonly UnityEngine.Object target;
        internal Action startup;
        internal Action<float, int> apply;

        internal Tweener(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            ease = DOTween.defaultEaseType;
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Evaluate(float pos) => apply(Eased(pos), loopType == LoopType.Incremental ? loopIndex : 0);
        internal override bool TargetGone() => (object)target != null && target == null;
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float time; public Tween tween; public TweenCallback callback; }

        readonly List<Item> items = new List<Item>();
        float lastPos = -1f;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { time = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { time = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void NewLoop() { if (loopType != LoopType.Yoyo || loopIndex == 0) lastPos = -1f; }

        // Puts every child at the sequence's (eased) position; a callback fires when the position passes its time.
        internal override void Evaluate(float pos)
        {
            float p = duration > 0 ? Eased(pos) * duration : pos;
            float from = lastPos;
            lastPos = p;
            for (int i = 0; i < items.Count && active; i++)
            {
                var it = items[i];
                if (it.callback == null) it.tween.GotoTime(p - it.time);
                else if (from < p ? from < it.time && it.time <= p : p <= it.time && it.time < from) it.callback();
            }
        }

        internal override bool TargetGone() => items.Exists(it => it.tween != null && it.tween.TargetGone());
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.setTarget = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }
}
