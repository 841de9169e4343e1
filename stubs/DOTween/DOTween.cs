// Stand-in for DOTween (DG.Tweening): the DOTween entry point and the per-frame update of every running tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static System.Random random = new System.Random(0);
        static bool hooked;

        public static void Init() => Hook();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            var tw = new Tweener(null, duration);
            float start = 0f, end = 0f;
            tw.startup = () => { start = getter(); end = tw.relative ? start + endValue : endValue; };
            tw.apply = (e, inc) => setter(start + (end - start) * (e + inc));
            return tw;
        }

        // Kills the tweens whose id or target is targetOrId; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = tweens.FindAll(t => Equals(t.id, targetOrId) || (t is Tweener tw && ReferenceEquals(tw.target, targetOrId)));
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        // The tweens playing now (the host waits for those that end: see Tween.Loops).
        public static List<Tween> PlayingTweens() => tweens.FindAll(t => t.IsPlaying());

        internal static void Add(Tween t) { Hook(); tweens.Add(t); }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.TweenUpdate += Update;
            Engine.ResetHooks += Reset;
        }

        static void Reset()
        {
            tweens.Clear();
            defaultEaseType = Ease.OutQuad;
            random = new System.Random(0);
            Engine.TweenUpdate -= Update;
            Engine.ResetHooks -= Reset;
            hooked = false;
        }

        // Once a frame: advances each playing tween by the frame's (scaled or unscaled) time; a tween whose
        // target was destroyed is killed without completing, and so is one whose callback throws.
        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.complete) continue;
                if (t.TargetGone()) { t.Kill(); continue; }
                try { t.Advance(t.elapsed + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

// src/ names this namespace (MoveChildrenSyurikenTrap.cs) without using anything from it.
namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions { }
}
