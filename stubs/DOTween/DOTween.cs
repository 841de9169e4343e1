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

        // The tweens playing now (the host waits for those that end: see Tween.Loops).
        public static List<Tween> PlayingTweens() => tweens.FindAll(t => t.IsPlaying());

        internal static void Add(Tween t) { Hook(); tweens.Add(t); }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.AfterUpdate += Update;
            Engine.ResetHooks += Reset;
        }

        static void Reset()
        {
            tweens.Clear();
            defaultEaseType = Ease.OutQuad;
            random = new System.Random(0);
            Engine.AfterUpdate -= Update;
            Engine.ResetHooks -= Reset;
            hooked = false;
        }

        // Once a frame: advances each playing tween by the frame's time; a tween whose
        // target was destroyed is killed without completing, and so is one whose callback throws.
        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.complete) continue;
                if (t.TargetGone()) { t.Kill(); continue; }
                try { t.Advance(t.elapsed + Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }
    }
}

// src/ names this namespace (MoveChildrenSyurikenTrap.cs) without using anything from it.
namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Empty here; DOTween's PathOptions holds the path settings as fields.
    /// </summary>
    public struct PathOptions { }
}
