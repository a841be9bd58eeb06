// Stand-in for DOTween (DG.Tweening): tweens over simulated time, driven by Host.Frame(); every ease runs linear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InBack, OutBack, OutBounce, InElastic, OutElastic, OutQuad }

    // Values travel as Vector4 (a float tween uses x); set writes back only the axes the tween owns.
    public class Tween {
        internal object target;
        internal float duration, delay;
        internal int loops = 1, frame;
        internal double elapsed;
        internal Func<Vector4> get;
        internal Action<Vector4> set;
        internal Vector4 start, end;
        internal Func<Vector4, float, Vector4> custom; // punch and shake: value at t, back to start at 1
        internal bool begun, killed;
        internal TweenCallback onComplete;

        internal Vector4 At(float t) => custom != null ? custom(start, t)
            : new Vector4(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t, start.z + (end.z - start.z) * t, start.w + (end.w - start.w) * t);

        internal void Begin() { if (!begun) { begun = true; start = get(); } }

        // OnComplete runs while the tween still counts as alive (Card.warpCard rewinds from it).
        internal void Complete() {
            Begin();
            set(At(1));
            try { onComplete?.Invoke(); } finally { killed = true; }
        }
    }

    public class Tweener : Tween { }

    /// <summary>
    /// Unlike DOTween, where a Sequence is itself a tween that plays, pauses and is killed as one,
    /// this only adds the insert position to each tween's own delay, and the tweens run on their
    /// own.
    /// </summary>
    public sealed class Sequence {
        float lastAt;
        public Sequence Insert(float atPosition, Tween t) { lastAt = atPosition; t.delay += atPosition; return this; }
        public Sequence Join(Tween t) { t.delay += lastAt; return this; }
    }

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Does nothing in this stub; in DOTween, Init sets up the engine, and recycleAllByDefault
        /// turns on tween recycling.
        /// </summary>
        public static void Init(bool recycleAllByDefault) { }
        public static Sequence Sequence() => new Sequence();

        internal static Tweener Add(object target, float duration, Func<Vector4> get, Action<Vector4> set, Vector4 end, Func<Vector4, float, Vector4> custom = null) {
            var t = new Tweener { target = target, duration = duration, get = get, set = set, end = end, custom = custom, frame = Time.frameCount };
            tweens.Add(t);
            return t;
        }

        internal static void Clear() { foreach (var t in tweens) t.killed = true; tweens.Clear(); }

        internal static List<Tween> Of(object target) => tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));

        // The tween pass of a frame: a tween's clock starts with the frame after the one it was made in.
        internal static void Step(double dt, int frame) {
            foreach (var t in tweens.ToArray()) {
                if (t.killed || t.frame >= frame) continue;
                if (t.target is UnityEngine.Object o && o.destroyed) { t.killed = true; continue; }
                t.elapsed += dt;
                double run = t.elapsed - t.delay;
                if (run < -1e-6) continue;
                t.Begin();
                if (t.loops >= 0 && run >= t.duration * Math.Max(1, t.loops) - 1e-6) { t.Complete(); continue; }
                t.set(t.At(t.duration > 0 ? (float)(Math.Max(run, 0) % t.duration / t.duration) : 1));
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t; // linear: end value and timing are what count
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay += delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions {
        static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        static Vector3 P(Vector4 v) => new Vector3(v.x, v.y, v.z);
        static Vector4 F(float f) => new Vector4(f, 0, 0, 0);

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            DOTween.Add(t, duration, () => V(t.position), v => t.position = P(v), V(to));

        public static Tweener DOMoveY(this Transform t, float to, float duration) =>
            DOTween.Add(t, duration, () => F(t.position.y), v => { var p = t.position; p.y = v.x; t.position = p; }, F(to));

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) =>
            DOTween.Add(t, duration, () => V(t.localPosition), v => t.localPosition = P(v), V(to));

        public static Tweener DOLocalMoveX(this Transform t, float to, float duration) =>
            DOTween.Add(t, duration, () => F(t.localPosition.x), v => { var p = t.localPosition; p.x = v.x; t.localPosition = p; }, F(to));

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
            DOTween.Add(t, duration, () => F(t.localPosition.y), v => { var p = t.localPosition; p.y = v.x; t.localPosition = p; }, F(to));

        public static Tweener DOScale(this Transform t, Vector3 to, float duration) =>
            DOTween.Add(t, duration, () => V(t.localScale), v => t.localScale = P(v), V(to));

        public static Tweener DOScale(this Transform t, float to, float duration) => t.DOScale(new Vector3(to, to, to), duration);

        public static Tweener DOScaleX(this Transform t, float to, float duration) =>
            DOTween.Add(t, duration, () => F(t.localScale.x), v => { var s = t.localScale; s.x = v.x; t.localScale = s; }, F(to));

        public static Tweener DOScaleY(this Transform t, float to, float duration) =>
            DOTween.Add(t, duration, () => F(t.localScale.y), v => { var s = t.localScale; s.y = v.x; t.localScale = s; }, F(to));

        // Random offsets around the start, ending where it began.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) {
            // vibrato, randomness and snapping are ignored here, with a new random direction each
            // frame; DOTween uses them to shape the shake.
            var random = new System.Random();
            return DOTween.Add(t, duration, () => V(t.position), v => t.position = P(v), default, (s, k) => {
                if (k >= 1) return s;
                float r = strength * (fadeOut ? 1 - k : 1), a = (float)(random.NextDouble() * 2 * Math.PI);
                return new Vector4(s.x + r * (float)Math.Cos(a), s.y + r * (float)Math.Sin(a), s.z, 0);
            });
        }

        public static int DOKill(this Transform t, bool complete = false) {
            var list = DOTween.Of(t);
            foreach (var tw in list) if (tw.killed) continue; else if (complete) tw.Complete(); else tw.killed = true;
            return list.Count;
        }

        // Start values back (latest first, so the oldest start wins), and the tweens killed.
        public static int DORewind(this Transform t, bool includeDelay = true) {
            // Unlike DOTween, which rewinds tweens and leaves them paused for a replay, this kills
            // them, and includeDelay is ignored.
            var list = DOTween.Of(t);
            for (int i = list.Count - 1; i >= 0; i--) {
                if (list[i].begun) list[i].set(list[i].start);
                list[i].killed = true;
            }
            return list.Count;
        }

        // A decaying swing around the start, ending where it began.
        public static Tweener DOPunchAnchorPos(this RectTransform t, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
            DOTween.Add(t, duration, () => V(t.anchoredPosition), v => t.anchoredPosition = P(v), default, (s, k) => {
                if (k >= 1) return s;
                // elasticity and snapping go unused here; DOTween uses elasticity to set how far
                // the swing goes back past the start.
                float f = (float)Math.Sin(k * Math.PI * Math.Max(1, vibrato)) * (1 - k);
                return new Vector4(s.x + punch.x * f, s.y + punch.y * f, s.z, 0);
            });

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 to, float duration) =>
            DOTween.Add(t, duration, () => V(t.sizeDelta), v => t.sizeDelta = P(v), V(to));

        public static Tweener DOFade(this Image image, float to, float duration) =>
            DOTween.Add(image, duration, () => F(image.color.a), v => { var c = image.color; c.a = v.x; image.color = c; }, F(to));
    }
}
