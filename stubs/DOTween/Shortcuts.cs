// Stand-in for DOTween's shortcut extensions and tween settings (SetEase, SetLoops, OnComplete...).
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only float, int, Vector2, Vector3 and Color are handled. For any other type the cast of the
    /// null array throws when the class first initialises, while DOTween also tweens types such as
    /// Quaternion, Vector4 and Rect.
    /// </summary>
    static class Ops<T>
    {
        public static Func<T, T, float, T> Lerp;
        public static Func<T, T, T> Add, Sub;
        public static Func<T, T, float> Distance;
        static Ops()
        {
            object o = null;
            if (typeof(T) == typeof(float))
                o = new object[] { (Func<float, float, float, float>)((a, b, t) => a + (b - a) * t), (Func<float, float, float>)((a, b) => a + b), (Func<float, float, float>)((a, b) => a - b), (Func<float, float, float>)((a, b) => Math.Abs(b - a)) };
            else if (typeof(T) == typeof(int))
                o = new object[] { (Func<int, int, float, int>)((a, b, t) => (int)Math.Round(a + (b - a) * t)), (Func<int, int, int>)((a, b) => a + b), (Func<int, int, int>)((a, b) => a - b), (Func<int, int, float>)((a, b) => Math.Abs(b - a)) };
            else if (typeof(T) == typeof(Vector2))
                o = new object[] { (Func<Vector2, Vector2, float, Vector2>)((a, b, t) => a + (b - a) * t), (Func<Vector2, Vector2, Vector2>)((a, b) => a + b), (Func<Vector2, Vector2, Vector2>)((a, b) => a - b), (Func<Vector2, Vector2, float>)((a, b) => (b - a).magnitude) };
            else if (typeof(T) == typeof(Vector3))
                o = new object[] { (Func<Vector3, Vector3, float, Vector3>)((a, b, t) => a + (b - a) * t), (Func<Vector3, Vector3, Vector3>)((a, b) => a + b), (Func<Vector3, Vector3, Vector3>)((a, b) => a - b), (Func<Vector3, Vector3, float>)((a, b) => (b - a).magnitude) };
            else if (typeof(T) == typeof(Color))
                o = new object[] { (Func<Color, Color, float, Color>)((a, b, t) => a + (b - a) * t), (Func<Color, Color, Color>)((a, b) => a + b), (Func<Color, Color, Color>)((a, b) => a - b), null };
            var arr = (object[])o;
            Lerp = (Func<T, T, float, T>)arr[0]; Add = (Func<T, T, T>)arr[1]; Sub = (Func<T, T, T>)arr[2]; Distance = (Func<T, T, float>)arr[3];
        }
    }

    public static class ShortcutExtensions
    {
        internal static TweenerCore<T1, T2, TOpt> Make<T1, T2, TOpt>(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, object target,
            Func<T1, T1> endFromStart = null, Func<T1, T1, float, T1> lerp = null) where TOpt : struct
        {
            var t = new TweenerCore<T1, T2, TOpt>
            {
                getter = getter, setter = setter, endValue = endValue, duration = duration, target = target,
                endFromStart = endFromStart, lerp = lerp ?? Ops<T1>.Lerp, add = Ops<T1>.Add, sub = Ops<T1>.Sub, distance = Ops<T1>.Distance,
            };
            return DOTween.Add(t);
        }

        internal static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // Transform
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 end, float d)
            => Make<Vector3, Vector3, VectorOptions>(() => t.localScale, v => t.localScale = v, end, d, t);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float end, float d) => t.DOScale(new Vector3(end, end, end), d);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform t, float end, float d)
            => Make<Vector3, Vector3, VectorOptions>(() => t.localScale, v => t.localScale = v, default, d, t, s => new Vector3(end, s.y, s.z));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform t, float end, float d)
            => Make<Vector3, Vector3, VectorOptions>(() => t.localScale, v => t.localScale = v, default, d, t, s => new Vector3(s.x, end, s.z));
        /// <summary>
        /// Snapping is ignored by this and the other move and anchor shortcuts; in DOTween, true
        /// rounds every tweened value to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform t, Vector3 end, float d, bool snapping = false)
            => Make<Vector3, Vector3, VectorOptions>(() => t.position, v => t.position = v, end, d, t);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform t, float end, float d, bool snapping = false)
            => Make<Vector3, Vector3, VectorOptions>(() => t.position, v => t.position = v, default, d, t, s => new Vector3(s.x, s.y, end));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false)
            => Make<Vector3, Vector3, VectorOptions>(() => t.localPosition, v => t.localPosition = v, end, d, t);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform t, float end, float d, bool snapping = false)
            => Axis(t, 0, end, d);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform t, float end, float d, bool snapping = false)
            => Axis(t, 1, end, d);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform t, float end, float d, bool snapping = false)
            => Axis(t, 2, end, d);
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform t, int axis, float end, float d)
        {
            var tw = Make<Vector3, Vector3, VectorOptions>(() => t.localPosition, v => t.localPosition = v, default, d, t, null);
            // relative tweens move only the axis by end; absolute ones go to end on that axis
            tw.endFromStart = s => { var e = tw.relative ? Vector3.zero : s; e[axis] = end; return e; };
            return tw;
        }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
            => Make<Vector3, Vector3, VectorOptions>(() => t.eulerAngles, v => t.eulerAngles = v, end, d, t, s => Rot(s, end, mode));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
            => Make<Vector3, Vector3, VectorOptions>(() => t.localEulerAngles, v => t.localEulerAngles = v, end, d, t, s => Rot(s, end, mode));
        static Vector3 Rot(Vector3 s, Vector3 end, RotateMode mode)
        {
            if (mode != RotateMode.Fast) return end;
            for (int i = 0; i < 3; i++) { var diff = (end[i] - s[i]) % 360; if (diff > 180) diff -= 360; if (diff < -180) diff += 360; end[i] = s[i] + diff; }
            return end;
        }
        public static Tweener DOShakePosition(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => DOShakePosition(t, d, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        /// <summary>
        /// Vibrato, randomness, snapping and randomnessMode are ignored. Each update jumps to a new
        /// random offset within strength of the start, and the offset is scaled by 1 - u when
        /// fadeOut is set. DOTween instead shakes vibrato times along a planned path. At u &gt;= 1
        /// the position is set back to the start.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float d, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            Vector3 origin = default;
            return Make<Vector3, Vector3, VectorOptions>(() => origin = t.localPosition, v => t.localPosition = v, Vector3.zero, d, t, s => s,
                (a, b, u) => u >= 1 ? origin : origin + Vector3.Scale(strength, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (fadeOut ? 1 - u : 1));
        }
        /// <summary>
        /// Elasticity and snapping are ignored; the offset follows a damped sine. With vibrato 10
        /// and u = 0.5, sin(2.5π) = 1 and (1 - u) = 0.5, so the object sits at the start plus half
        /// of punch.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            Vector3 origin = default;
            return Make<Vector3, Vector3, VectorOptions>(() => origin = t.localPosition, v => t.localPosition = v, Vector3.zero, d, t, s => s,
                (a, b, u) => origin + punch * (float)(Math.Sin(u * Math.PI * vibrato / 2) * (1 - u)));
        }

        // RectTransform
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snapping = false)
            => Make<Vector2, Vector2, VectorOptions>(() => t.anchoredPosition, v => t.anchoredPosition = v, end, d, t);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snapping = false)
            => Make<Vector2, Vector2, VectorOptions>(() => t.sizeDelta, v => t.sizeDelta = v, end, d, t);

        // Graphics
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic g, float end, float d)
            => Make<Color, Color, ColorOptions>(() => g.color, v => g.color = v, default, d, g, s => WithAlpha(s, end));
        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image i, float end, float d)
            => Make<float, float, FloatOptions>(() => i.fillAmount, v => i.fillAmount = v, end, d, i);
        /// <summary>
        /// addThousandsSeparator is ignored, so the number is written with a plain ToString;
        /// DOTween adds group separators when it is true.
        /// </summary>
        public static TweenerCore<int, int, NoOptions> DOCounter(this Text t, int from, int end, float d, bool addThousandsSeparator = true)
            => Make<int, int, NoOptions>(() => from, v => t.text = v.ToString(), end, d, t);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer g, float end, float d)
            => Make<Color, Color, ColorOptions>(() => g.color, v => g.color = v, default, d, g, s => WithAlpha(s, end));

        // settings
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// Period is ignored here, while DOTween uses it to shape Elastic eases.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; t.easeAmplitude = amplitude; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = type; return t; }
        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { t.relative = relative; return t; }
        public static T SetSpeedBased<T>(this T t, bool speedBased = true) where T : Tween { t.speedBased = speedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { t.onUpdate = cb; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
    }
}
