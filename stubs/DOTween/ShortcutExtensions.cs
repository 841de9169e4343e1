// Stand-in for DOTween (DG.Tweening): the Transform shortcuts (DOMove, DOScale, DOJump, DOPath, shakes and punches).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Transform tweens: each shortcut builds a Tweener whose startup captures the start value and
    /// whose apply sets the value for progress e, and DOKill kills tweens by their target.
    /// RotateMode, PathType and PathMode have fewer members here than in DOTween, which also has
    /// FastBeyond360 and WorldAxisAdd, CatmullRom and CubicBezier, and Ignore, TopDown2D and
    /// Sidescroller2D.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum PathType { Linear }
    public enum PathMode { Full3D }

    public static class ShortcutExtensions
    {
        /// <summary>Kills every tween of this target.</summary>
        public static int DOKill(this Component target)
        {
            var mine = DOTween.tweens.FindAll(t => ReferenceEquals(t is Tweener w ? w.target : t.setTarget, target));
            mine.ForEach(t => t.Kill());
            return mine.Count;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Vec(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => Vec(target, () => target.position, v => { var p = target.position; p.x = v.x; target.position = p; },
                new Vector3(endValue, 0f, 0f), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // Fast: each angle the short way round to endValue; LocalAxisAdd: turns by endValue about the local axes.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tw = new Tweener(target, duration);
            Quaternion q0 = Quaternion.identity;
            Vector3 e0 = Vector3.zero, change = Vector3.zero;
            tw.startup = () =>
            {
                q0 = target.localRotation;
                e0 = target.localEulerAngles;
                change = new Vector3(Turn(e0.x, endValue.x), Turn(e0.y, endValue.y), Turn(e0.z, endValue.z));
            };
            tw.apply = (e, inc) =>
            {
                if (mode == RotateMode.LocalAxisAdd) target.localRotation = q0 * Quaternion.Euler(endValue * (e + inc));
                else target.localEulerAngles = e0 + change * (e + inc);
            };
            return tw;
        }

        // Moves to endValue while making numJumps hops of height jumpPower.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var tw = new Tweener(target, duration);
            Vector3 start = Vector3.zero;
            int hops = Math.Max(1, numJumps);
            tw.startup = () => { start = target.position; };
            tw.apply = (e, inc) =>
            {
                // The height follows one parabola per hop, peaking at jumpPower. DOTween instead
                // loops an OutQuad tween up and down for the hops, which gives a slightly
                // different curve.
                float u = e * hops - (float)Math.Floor(e * hops);
                var p = start + (endValue - start) * (e + inc);
                p.y += jumpPower * 4f * u * (1f - u);
                target.position = Snap(p, snapping);
            };
            return DOTween.Sequence().Append(tw);
        }

        // Moves at an even speed from the current position through the waypoints.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            var tw = new Tweener(target, duration);
            Vector3[] pts = null;
            float[] dist = null;
            tw.startup = () =>
            {
                pts = new Vector3[path.Length + 1];
                pts[0] = target.position;
                for (int i = 0; i < path.Length; i++) pts[i + 1] = path[i];
                dist = new float[pts.Length];
                for (int i = 1; i < pts.Length; i++) dist[i] = dist[i - 1] + (pts[i] - pts[i - 1]).magnitude;
            };
            tw.apply = (e, inc) =>
            {
                int last = pts.Length - 1;
                float d = e * dist[last];
                int i = 0;
                while (i < last - 1 && dist[i + 1] < d) i++;
                var p = last == 0 || dist[last] <= 0f ? pts[last]
                    : Vector3.Lerp(pts[i], pts[i + 1], dist[i + 1] > dist[i] ? (d - dist[i]) / (dist[i + 1] - dist[i]) : 1f);
                target.position = p + (pts[last] - pts[0]) * inc;
            };
            return tw;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 p0 = Vector3.zero;
            return Offset(target, duration, () => p0 = target.localPosition, o => target.localPosition = Snap(p0 + o, snapping),
                Shake(strength, vibrato, randomness, fadeOut));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion q0 = Quaternion.identity;
            return Offset(target, duration, () => q0 = target.localRotation, o => target.localRotation = q0 * Quaternion.Euler(o),
                Shake(strength, vibrato, randomness, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 s0 = Vector3.zero;
            return Offset(target, duration, () => s0 = target.localScale, o => target.localScale = s0 + o,
                Shake(strength, vibrato, randomness, fadeOut));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 p0 = Vector3.zero;
            return Offset(target, duration, () => p0 = target.localPosition, o => target.localPosition = p0 + o, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Quaternion q0 = Quaternion.identity;
            return Offset(target, duration, () => q0 = target.localRotation, o => target.localRotation = q0 * Quaternion.Euler(o),
                Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 s0 = Vector3.zero;
            return Offset(target, duration, () => s0 = target.localScale, o => target.localScale = s0 + o, Punch(punch, vibrato, elasticity));
        }

        // A tween from the current value to endValue.
        static Tweener Vec(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            var tw = new Tweener(target, duration);
            Vector3 start = Vector3.zero;
            tw.startup = () => { start = get(); };
            tw.apply = (e, inc) => set(start + (endValue - start) * (e + inc));
            return tw;
        }

        // A tween that moves a value away from where it started along a curve that ends back at the start.
        static Tweener Offset(Transform target, float duration, Action capture, Action<Vector3> applyOffset, Func<float, Vector3> curve)
        {
            var tw = new Tweener(target, duration) { ease = Ease.Linear };
            tw.startup = capture;
            tw.apply = (e, inc) => applyOffset(curve(e));
            return tw;
        }

        // vibrato back-and-forth shakes of up to `strength` on each axis, each a random share of it (less random as
        // randomness falls), shrinking to nothing when fadeOut.
        static Func<float, Vector3> Shake(Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, vibrato);
            // In this stub, randomness shrinks each axis's amplitude by a random share of up to
            // randomness/180. In DOTween, randomness is an angle of up to 180 degrees by which the
            // direction of each shake is randomized.
            float spread = Mathf.Clamp01(randomness / 180f);
            var rnd = DOTween.random;
            var sign = new Vector3(rnd.Next(2) * 2 - 1, rnd.Next(2) * 2 - 1, rnd.Next(2) * 2 - 1);
            var pts = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float k = (i % 2 == 0 ? 1f : -1f) * (fadeOut ? 1f - (float)i / n : 1f);
                pts[i] = new Vector3(
                    strength.x * sign.x * k * (1f - spread * (float)rnd.NextDouble()),
                    strength.y * sign.y * k * (1f - spread * (float)rnd.NextDouble()),
                    strength.z * sign.z * k * (1f - spread * (float)rnd.NextDouble()));
            }
            return e =>
            {
                float s = Mathf.Clamp01(e) * n;
                int i = Math.Min((int)s, n - 1);
                return Vector3.Lerp(pts[i], pts[i + 1], s - i);
            };
        }

        // Swings towards punch and back vibrato + 1 times (the back swings scaled by elasticity), dying out at the end.
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            return e =>
            {
                float s = (float)Math.Sin(e * Math.PI * (vibrato + 1));
                if (s < 0f) s *= elasticity;
                return punch * (s * (1f - e));
            };
        }

        // The shortest turn from angle a to angle b, in -180..180 degrees.
        static float Turn(float a, float b)
        {
            float d = (b - a) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        static Vector3 Snap(Vector3 v, bool snapping)
            => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
    }
}
