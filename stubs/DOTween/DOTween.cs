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
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum ShakeRandomnessMode { Full, Harmonic }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    static class Easing
    {
        public static float Evaluate(Ease e, float t, float amplitude = 1.70158f)
        {
            const float s = 1.70158f;
            if (e >= Ease.Flash && t > 0 && t < 1)
            {
                // blinks amplitude times between the eased value and 0
                int step = (int)(t * Math.Max(1, amplitude));
                return step % 2 == 0 ? t : 0;
            }
            double p = Math.PI;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * p / 2);
                case Ease.OutSine: return (float)Math.Sin(t * p / 2);
                case Ease.InOutSine: return -(float)(Math.Cos(p * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 5) / 2;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t == 0 || t == 1 ? t : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    {
                        const float s2 = s * 1.525f;
                        return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2)) / 2 : (float)(Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                    }
                case Ease.InElastic: return t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * p / 3)));
                case Ease.OutElastic: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * p / 3)) + 1);
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2) / 2 : 0.5f + Evaluate(Ease.OutElastic, t * 2 - 1) / 2;
                case Ease.InBounce: return 1 - Evaluate(Ease.OutBounce, 1 - t);
                case Ease.OutBounce:
                    {
                        const float n = 7.5625f, d = 2.75f;
                        if (t < 1 / d) return n * t * t;
                        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                        if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                        t -= 2.625f / d; return n * t * t + 0.984375f;
                    }
                case Ease.InOutBounce: return t < 0.5f ? (1 - Evaluate(Ease.OutBounce, 1 - 2 * t)) / 2 : (1 + Evaluate(Ease.OutBounce, 2 * t - 1)) / 2;
                default: return t;
            }
        }
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool isBackwards;
        public object target;
        public object id;
        internal float delay, duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        public bool active = true;
        internal bool relative, speedBased, playing = true, started, ignoreTimeScale, autoKill = true, inSequence, complete;
        internal float easeAmplitude = 1.70158f, easePeriod;
        public TweenCallback onComplete, onUpdate, onKill, onStart, onPlay, onStepComplete;

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing;
        public bool IsComplete() => complete;
        public float Duration(bool includeLoops = true) => includeLoops && loops > 0 ? duration * loops : duration;
        public float Elapsed(bool includeLoops = true) => Math.Max(0, position - delay);
        public float ElapsedPercentage(bool includeLoops = true) => duration <= 0 ? 1 : Mathf.Clamp01(Elapsed() / Duration(includeLoops));
        public float Delay() => delay;
        public int CompletedLoops() => duration <= 0 ? 0 : (int)(Elapsed() / duration);

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
            DOTween.Safe(onKill);
        }
        public void PlayForward() { isBackwards = false; playing = true; }
        public void TogglePause() => playing = !playing;
        public void Restart(bool includeDelay = true)
        {
            position = 0; complete = false; started = false; playing = true;
            Goto(0);
        }
        public void Rewind(bool includeDelay = true) { Goto(0); playing = false; complete = false; }
        public void Complete()
        {
            if (!active || complete) return;
            if (loops < 0) return;
            Update(Math.Max(0, delay + duration * loops - position) + 1e-4f);
        }
        public void Goto(float to, bool andPlay = false)
        {
            if (!started) { started = true; Startup(); }
            position = delay + to;
            ApplyAt(to);
            if (andPlay) playing = true;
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
            if (isBackwards) back = !back;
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
                DOTween.Safe(onStart);
            }
            float t = position - delay;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            int prevLoop = duration > 0 ? (int)(Math.Max(0, prev - delay) / duration) : 0;
            ApplyAt(Math.Min(t, total));
            if (this is Sequence s) s.RunTo(prev - delay, Math.Min(t, total));
            DOTween.Safe(onUpdate);
            if (duration > 0 && loops != 1 && (int)(Math.Min(t, total) / duration) > prevLoop) DOTween.Safe(onStepComplete);
            if (t >= total)
            {
                complete = true;
                if (loops == 1 || duration <= 0) DOTween.Safe(onStepComplete);
                DOTween.Safe(onComplete);
                if (autoKill && !inSequence) Kill();
                return true;
            }
            return false;
        }
    }

    public abstract class Tweener : Tween
    {
        public void ChangeEndValue(object newEnd, bool snapStartValue = false) => ChangeEnd(newEnd, snapStartValue);
        internal abstract void ChangeEnd(object newEnd, bool snap);
    }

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
        public TPlugOptions plugOptions;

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
        internal override void ChangeEnd(object newEnd, bool snap)
        {
            endValue = (T2)newEnd;
            if (started) changeValue = relative ? (T1)newEnd : sub((T1)newEnd, startValue);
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
        public Sequence Insert(float at, Tween t) => Add(at, t);
        public Sequence Prepend(Tween t)
        {
            var d = End(t);
            foreach (var i in items) i.at += d;
            duration += d;
            DOTween.Detach(t); t.inSequence = true;
            items.Insert(0, new Item { at = 0, tween = t });
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval) { foreach (var i in items) i.at += interval; duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) { items.Add(new Item { at = duration, callback = cb }); return this; }
        public Sequence InsertCallback(float at, TweenCallback cb) { items.Add(new Item { at = at, callback = cb }); duration = Math.Max(duration, at); return this; }
        public Sequence PrependCallback(TweenCallback cb) { items.Insert(0, new Item { at = 0, callback = cb }); return this; }
        internal IEnumerable<Tween> Children => items.Where(i => i.tween != null).Select(i => i.tween);
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float timeScale = 1f;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Safe(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween safe mode: an error inside a tween callback was captured\n" + e); }
        }
        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }
        internal static void Detach(Tween t) => tweens.Remove(t);

        /// <summary>Driver: advances every running tween by one frame.</summary>
        public static void Step(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.active) { tweens.Remove(t); continue; }
                if (!t.playing) continue;
                t.Update((t.ignoreTimeScale ? unscaledDt : dt) * t.timeScale * timeScale);
                if (!t.active) tweens.Remove(t);
            }
        }
        public static void ResetAll() { tweens.Clear(); timeScale = 1f; }

        public static Sequence Sequence() => Add(new Sequence());
        public static Sequence Sequence(object target) { var s = Sequence(); s.target = target; return s; }
        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => ShortcutExtensions.Make<float, float, Plugins.Options.FloatOptions>(() => getter(), v => setter(v), endValue, duration, null);
        public static TweenerCore<int, int, Plugins.Options.NoOptions> To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
            => ShortcutExtensions.Make<int, int, Plugins.Options.NoOptions>(() => getter(), v => setter(v), endValue, duration, null);
        public static TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => ShortcutExtensions.Make<Vector3, Vector3, Plugins.Options.VectorOptions>(() => getter(), v => setter(v), endValue, duration, null);
        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> ToAlpha(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, float endValue, float duration)
            => ShortcutExtensions.Make<Color, Color, Plugins.Options.ColorOptions>(() => getter(), v => setter(v), default, duration, null, start => { start.a = endValue; return start; });
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToList().Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false) { int n = tweens.Count; foreach (var t in tweens.ToList()) t.Kill(complete); return n; }
        public static int Pause(object targetOrId) { int n = 0; foreach (var t in tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Pause(); n++; } return n; }
        public static int Play(object targetOrId) { int n = 0; foreach (var t in tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Play(); n++; } return n; }
        public static bool IsTweening(object targetOrId) => tweens.Any(t => t.active && t.playing && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));
        public static void Init() { }
        public static void SetTweensCapacity(int tweeners, int sequences) { }
        public static List<Tween> PlayingTweens() => tweens.Where(t => t.active && t.playing).ToList();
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
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct QuaternionOptions { public RotateMode rotateMode; }
    public struct StringOptions { }
    public struct Vector3ArrayOptions { }
}
