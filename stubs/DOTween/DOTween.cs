// Stand-in for the DOTween tween library: tweens that move values over game time, run by a hidden object that survives scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only four eases exist in this stub, while DOTween's Ease enum has many more; Eval treats
    /// Unset the same as OutQuad.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, OutBounce }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal bool relative, paused, active = true, sequenced, started;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal abstract void Goto(float t);     // place at time t (0..duration) of one loop
        internal abstract void Rewind();
        internal abstract bool TargetGone();

        // Advances a free-running tween; returns false once it is over.
        internal bool Advance(float dt)
        {
            if (!active) return false;
            if (TargetGone()) { active = false; return false; }
            if (paused) return true;
            elapsed += dt;
            while (duration > 0 && elapsed >= duration && (loops < 0 || loopsDone + 1 < loops))
            {
                Goto(duration);
                elapsed -= duration;
                loopsDone++;
                Rewind();
            }
            if (elapsed >= duration)
            {
                Goto(duration);
                active = false;
                onComplete?.Invoke();
                return false;
            }
            Goto(elapsed);
            return true;
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete)
            {
                Goto(duration);
                active = false;
                onComplete?.Invoke();
            }
            active = false;
        }

        internal static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        readonly float[] endValue;
        float[] from, to;

        internal Tweener(object target, float duration, Func<float[]> get, Action<float[]> set, params float[] endValue)
        {
            this.target = target; this.duration = duration; this.get = get; this.set = set; this.endValue = endValue;
            DOTween.Add(this);
        }

        internal override bool TargetGone() => target is UnityEngine.Object o && o == null;

        internal override void Goto(float t)
        {
            if (!started)
            {
                started = true;
                from = get();
                to = new float[from.Length];
                for (int i = 0; i < to.Length; i++) to[i] = relative ? from[i] + endValue[i] : endValue[i];
            }
            float k = duration <= 0 ? 1 : Eval(ease, Math.Min(1, Math.Max(0, t / duration)));
            var v = new float[from.Length];
            for (int i = 0; i < v.Length; i++) v[i] = from[i] + (to[i] - from[i]) * k;
            set(v);
        }

        internal override void Rewind() { if (started) set(from); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { DOTween.Add(this); }

        /// <summary>
        /// Append is the only way to build a sequence here; DOTween's Sequence also offers Join,
        /// Insert, Prepend, AppendInterval and callbacks.
        /// </summary>
        public Sequence Append(Tween t)
        {
            t.sequenced = true;
            items.Add((duration, t));
            duration += t.FullDuration;
            return this;
        }

        internal override bool TargetGone()
        {
            foreach (var it in items) if (it.tween.TargetGone()) return true;
            return false;
        }

        internal override void Goto(float t)
        {
            foreach (var it in items)
            {
                if (t < it.start || !it.tween.active) continue;
                float local = Math.Min(t - it.start, it.tween.FullDuration);
                float d = it.tween.duration;
                if (d > 0 && local >= d && it.tween.loops > 1)
                {
                    int n = Math.Min((int)(local / d), it.tween.loops - 1);
                    local -= n * d;
                }
                it.tween.Goto(local);
                if (local >= it.tween.duration && t - it.start >= it.tween.FullDuration && it.tween.onComplete != null && it.tween.loopsDone == 0)
                {
                    it.tween.loopsDone = 1;
                    it.tween.onComplete();
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--) { items[i].tween.Rewind(); items[i].tween.loopsDone = 0; }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                float dt = Time.deltaTime;
                foreach (Tween t in tweens.ToArray())
                    if (!t.sequenced && !t.Advance(dt)) tweens.Remove(t);
                tweens.RemoveAll(t => !t.active);
            }
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                tweens.Clear();
                var g = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(g);
                runner = g.AddComponent<Runner>();
            }
            tweens.Add(t);
        }

        internal static int Each(object target, Action<Tween> act)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && !t.sequenced && ReferenceEquals(t.target, target)) { act(t); n++; }
            return n;
        }

        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(Component target, float duration, Func<float[]> get, Action<float[]> set, params float[] end) => new Tweener(target, duration, get, set, end);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Make(t, duration, () => new[] { t.localPosition.x, t.localPosition.y, t.localPosition.z }, v => t.localPosition = new Vector3(v[0], v[1], v[2]), endValue.x, endValue.y, endValue.z);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Make(t, duration, () => new[] { t.localPosition.x }, v => { Vector3 p = t.localPosition; p.x = v[0]; t.localPosition = p; }, endValue);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Make(t, duration, () => new[] { t.localPosition.y }, v => { Vector3 p = t.localPosition; p.y = v[0]; t.localPosition = p; }, endValue);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            Make(t, duration, () => new[] { t.localScale.x }, v => { Vector3 s = t.localScale; s.x = v[0]; t.localScale = s; }, endValue);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            Make(t, duration, () => new[] { t.localScale.y }, v => { Vector3 s = t.localScale; s.y = v[0]; t.localScale = s; }, endValue);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            Make(g, duration, () => new[] { g.color.r, g.color.g, g.color.b, g.color.a }, v => g.color = new Color(v[0], v[1], v[2], v[3]), endValue.r, endValue.g, endValue.b, endValue.a);
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Make(g, duration, () => new[] { g.color.a }, v => { Color c = g.color; c.a = v[0]; g.color = c; }, endValue);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Each(target, t => t.Kill(complete));
        public static int DOPause(this Component target) => DOTween.Each(target, t => t.paused = true);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Every loop restarts from the captured start values; DOTween's SetLoops also takes a
        /// LoopType such as Yoyo or Incremental, which this stub has no overload for.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }
}
