// Stand-in for DOTween (and Pro's DOTweenAnimation / DOTweenTMPAnimator): tweens really run with
// frame time (delay, duration, eases, loops, relative and speed-based tweens, per-tween timeScale,
// Sequence). StubEngine.Player advances them once a frame. A tween whose target was destroyed stops;
// an exception in a callback is logged as an error (safe mode).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    /// <summary>
    /// Only some of DOTween's eases are declared here: the library's Ease enum also has values such
    /// as InCubic, InOutCubic, InExpo, OutExpo, InElastic and InBounce, which cannot be named
    /// against this stub.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, InOutSine, InQuad, OutQuad, InOutQuad, OutCubic, OutQuart, InOutQuart, InOutExpo, OutCirc, InBack, OutBack, OutBounce, OutFlash }
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd; only Fast and FastBeyond360
    /// exist here.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    public enum ShakeRandomnessMode { Full, Harmonic }

    static class Easing
    {
        public static float Evaluate(Ease e, float t, float amplitude = 1.70158f)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine: return -(float)(Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                case Ease.InOutExpo: return t == 0 || t == 1 ? t : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                // InBack and OutBack always use the fixed overshoot s and ignore the amplitude
                // argument. In DOTween, the overshoot passed to SetEase changes how far Back eases
                // overshoot.
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
                case Ease.OutBounce:
                    {
                        const float n = 7.5625f, d = 2.75f;
                        if (t < 1 / d) return n * t * t;
                        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                        if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                        t -= 2.625f / d; return n * t * t + 0.984375f;
                    }
                case Ease.OutFlash:
                    {
                        // blinks amplitude times between the eased value and 0
                        if (t <= 0 || t >= 1) return t;
                        int step = (int)(t * Math.Max(1, amplitude));
                        return step % 2 == 0 ? t : 0;
                    }
                default: return t;
            }
        }
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public object target;
        internal float delay, duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        public bool active = true;
        internal bool relative, speedBased, playing = true, started, ignoreTimeScale, inSequence, complete;
        internal float easeAmplitude = 1.70158f;
        public TweenCallback onComplete, onUpdate;

        public bool IsActive() => active;
        internal float Duration() => loops > 0 ? duration * loops : duration;
        public bool IsPlaying() => active && playing;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && loops >= 0) Update(Math.Max(0, delay + duration * loops - position) + 1e-4f);
            active = false;
        }

        internal abstract void Startup();
        internal abstract void Apply(float eased, int loopIndex);
        internal virtual void Reset() { }

        internal bool TargetDestroyed()
        {
            if (target is UnityEngine.Object o && o == null) return true;
            return false;
        }

        void ApplyAt(float t)
        {
            int loop = 0;
            float local;
            if (duration <= 0) { local = 1; loop = loops < 0 ? 0 : loops - 1; }
            else
            {
                loop = (int)(t / duration);
                if (loops >= 0 && loop >= loops) { loop = loops - 1; local = 1; }
                else local = (t - loop * duration) / duration;
            }
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            float u = back ? 1 - local : local;
            Apply(EvaluateEase(u), loopType == LoopType.Incremental ? loop : 0);
        }
        internal virtual float EvaluateEase(float u) => Easing.Evaluate(ease, u, easeAmplitude);

        /// <summary>Advances by delta seconds of this tween's time; true when it completed.</summary>
        internal bool Update(float delta)
        {
            if (!active) return true;
            if (TargetDestroyed()) { active = false; return true; }
            float prev = position;
            position += delta;
            if (position < delay) return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            float t = position - delay;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            ApplyAt(Math.Min(t, total));
            if (this is Sequence s) s.RunTo(prev - delay, Math.Min(t, total));
            DOTween.Safe(onUpdate);
            if (t >= total)
            {
                complete = true;
                DOTween.Safe(onComplete);
                if (!inSequence) Kill();
                return true;
            }
            return false;
        }
    }


    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value between a start read at startup and an end.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal Func<T1> getter;
        internal Action<T1> setter;
        internal T2 endValue;
        internal T1 startValue, changeValue;
        internal Func<T1, T1, float, T1> lerp;
        internal Func<T1, T1, T1> add, sub;
        internal Func<T1, T1, float> distance;
        internal Func<T1, T1> endFromStart;

        internal override void Startup()
        {
            startValue = getter();
            var end = endFromStart != null ? endFromStart(startValue) : (T1)(object)endValue;
            changeValue = relative ? end : sub(end, startValue);
            if (speedBased && distance != null)
            {
                var d = distance(startValue, add(startValue, changeValue));
                duration = duration <= 0 ? 0 : d / duration;
            }
        }
        internal override void Apply(float eased, int loopIndex)
        {
            var from = startValue;
            for (int i = 0; i < loopIndex; i++) from = add(from, changeValue);
            setter(lerp(from, add(from, changeValue), eased));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new List<Item>();
        float last;

        internal override void Startup() { }
        internal override void Apply(float eased, int loopIndex) { }
        internal override float EvaluateEase(float u) => u;
        internal void RunTo(float from, float to)
        {
            if (duration > 0 && loops != 1)
            {
                // looping sequences replay their items each loop
                var loopStart = (float)Math.Floor(to / duration) * duration;
                if (loopStart > last)
                {
                    RunLocal(float.PositiveInfinity);
                    foreach (var i in items) { i.fired = false; if (i.tween != null) { i.tween.position = 0; i.tween.complete = false; i.tween.started = false; i.tween.active = true; } }
                    last = loopStart;
                }
                RunLocal(to - last);
                return;
            }
            RunLocal(to);
        }
        void RunLocal(float t)
        {
            foreach (var i in items.ToList())
            {
                if (!active) return;
                if (i.callback != null)
                {
                    if (!i.fired && t >= i.at) { i.fired = true; DOTween.Safe(i.callback); }
                    continue;
                }
                var local = t - i.at;
                if (local < 0 || i.tween.complete) continue;
                i.tween.Update(Math.Min(local, i.tween.delay + i.tween.Duration()) - i.tween.position + (float.IsPositiveInfinity(t) ? 1e-4f : 0));
            }
        }
        float End(Tween t) => t.loops < 0 ? float.PositiveInfinity : t.delay + t.Duration();
        Sequence Add(float at, Tween t)
        {
            DOTween.Detach(t);
            t.inSequence = true;
            items.Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + End(t));
            return this;
        }
        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(items.LastOrDefault(i => i.tween != null)?.at ?? 0, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) { items.Add(new Item { at = duration, callback = cb }); return this; }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Safe(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween safe mode: an error inside a tween callback was captured\n" + e); }
        }
        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }
        internal static void Detach(Tween t) => tweens.Remove(t);
        /// <summary>Kills the running tweens of a target (complete: they jump to their end and call OnComplete).</summary>
        internal static int Kill(object target, bool complete)
        {
            var hit = tweens.Where(t => t.active && t.target == target).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        /// <summary>Driver: advances every running tween by one frame.</summary>
        public static void Step(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.active) { tweens.Remove(t); continue; }
                if (!t.playing) continue;
                t.Update((t.ignoreTimeScale ? unscaledDt : dt) * t.timeScale);
                if (!t.active) tweens.Remove(t);
            }
        }
        public static void ResetAll() => tweens.Clear();

        public static Sequence Sequence() => Add(new Sequence());
        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => ShortcutExtensions.Make<float, float, Plugins.Options.FloatOptions>(() => getter(), v => setter(v), endValue, duration, null);
        public static TweenerCore<int, int, Plugins.Options.NoOptions> To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
            => ShortcutExtensions.Make<int, int, Plugins.Options.NoOptions>(() => getter(), v => setter(v), endValue, duration, null);
        public static TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => ShortcutExtensions.Make<Vector3, Vector3, Plugins.Options.VectorOptions>(() => getter(), v => setter(v), endValue, duration, null);
        /// <summary>
        /// The end colour is the start colour with the new alpha, and every channel is lerped from
        /// the start value. Any change another caller makes to red, green or blue during the tween
        /// is therefore overwritten. DOTween's ToAlpha sets ColorOptions.alphaOnly, so each update
        /// reads the current colour and writes only its alpha.
        /// </summary>
        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> ToAlpha(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, float endValue, float duration)
            => ShortcutExtensions.Make<Color, Color, Plugins.Options.ColorOptions>(() => getter(), v => setter(v), default, duration, null, start => ShortcutExtensions.WithAlpha(start, endValue));
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => ShortcutExtensions.Make<float, float, Plugins.Options.FloatOptions>(() => from, x => onVirtualUpdate(x), to, duration, null);
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(delay).AppendCallback(callback);
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    /// <summary>
    /// These option structs carry no fields in the stub. In DOTween, FloatOptions and VectorOptions
    /// hold snapping settings, VectorOptions also holds an axis constraint, and ColorOptions holds
    /// alphaOnly.
    /// </summary>
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}
