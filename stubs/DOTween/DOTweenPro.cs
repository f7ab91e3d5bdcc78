// Stand-in for DOTween Pro: DOTweenAnimation (a component that makes at Awake the one tween its
// fields describe: type, end value, duration, delay, loops, ease), DOTweenTMPAnimator (per-character tweens on a TMP text) and the TMP shortcuts.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Fade }
        // the inspector's defaults; what it plays comes from the fields the scene sets
        public AnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1f;
        public float delay;
        public int loops = 1;
        public LoopType loopType;
        public Ease easeType = Ease.OutQuad;
        public bool isRelative;
        public Tween tween;

        void Awake() => CreateTween();
        public void CreateTween()
        {
            switch (animationType)
            {
                case AnimationType.LocalRotate: tween = transform.DOLocalRotate(endValueV3, duration, RotateMode.FastBeyond360); break;
                case AnimationType.Rotate: tween = transform.DORotate(endValueV3, duration, RotateMode.FastBeyond360); break;
                case AnimationType.LocalMove: tween = transform.DOLocalMove(endValueV3, duration); break;
                case AnimationType.Scale: tween = transform.DOScale(endValueV3, duration); break;
                // Move, Fade and None make no tween here, so the tween stays null and DOPlay and
                // DOPause do nothing; DOTween Pro tweens the position for Move and the alpha for
                // Fade.
                default: return;
            }
            tween.SetDelay(delay).SetLoops(loops, loopType).SetEase(easeType).SetRelative(isRelative);
        }
        public void DOPlay() => tween?.Play();
        public void DOPause() => tween?.Pause();
    }

    /// <summary>Per-character offset, rotation, scale and colour of a TMP text, applied by tweens.</summary>
    public class DOTweenTMPAnimator
    {
        public TMP_Text target { get; }
        public TMP_TextInfo textInfo => target.textInfo;
        readonly Dictionary<int, (Vector3 offset, Vector3 rotation, Vector3 scale)> chars = new Dictionary<int, (Vector3, Vector3, Vector3)>();

        public DOTweenTMPAnimator(TMP_Text target) { this.target = target; }
        // the stand-in listens to no text-change event, so there is nothing to release
        public void Dispose() { }

        (Vector3 offset, Vector3 rotation, Vector3 scale) Get(int i) => chars.TryGetValue(i, out var c) ? c : (Vector3.zero, Vector3.zero, Vector3.one);
        Vector3 GetCharOffset(int i) => Get(i).offset;
        Vector3 GetCharRotation(int i) => Get(i).rotation;
        Vector3 GetCharScale(int i) => Get(i).scale;
        /// <summary>
        /// Offset, rotation and scale are only kept in the dictionary and never reach the text's
        /// mesh, so the text does not visibly change; the real animator moves each character's
        /// vertices.
        /// </summary>
        void SetCharOffset(int i, Vector3 v) { var c = Get(i); chars[i] = (v, c.rotation, c.scale); }
        void SetCharRotation(int i, Vector3 v) { var c = Get(i); chars[i] = (c.offset, v, c.scale); }
        void SetCharScale(int i, Vector3 v) { var c = Get(i); chars[i] = (c.offset, c.rotation, v); }
        Color32 GetCharColor(int i) => i < target.textInfo.meshInfo[0].colors32.Length / 4 ? target.textInfo.meshInfo[0].colors32[4 * i] : (Color32)target.color;
        void SetCharColor(int i, Color32 c)
        {
            var colors = target.textInfo.meshInfo[0].colors32;
            for (int k = 4 * i; k < 4 * i + 4 && k < colors.Length; k++) colors[k] = c;
        }

        public Tweener DOFadeChar(int i, float end, float d)
            => ShortcutExtensions.Make<Color, Color, ColorOptions>(() => GetCharColor(i), v => SetCharColor(i, v), default, d, target, s => ShortcutExtensions.WithAlpha(s, end));
        public Tweener DOColorChar(int i, Color end, float d)
            => ShortcutExtensions.Make<Color, Color, ColorOptions>(() => GetCharColor(i), v => SetCharColor(i, v), end, d, target);
        public Tweener DOOffsetChar(int i, Vector3 end, float d)
            => ShortcutExtensions.Make<Vector3, Vector3, VectorOptions>(() => GetCharOffset(i), v => SetCharOffset(i, v), end, d, target);
        /// <summary>
        /// The mode argument is ignored, so the rotation always takes a straight lerp to end; the
        /// real animator uses the mode.
        /// </summary>
        public Tweener DORotateChar(int i, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
            => ShortcutExtensions.Make<Vector3, Vector3, VectorOptions>(() => GetCharRotation(i), v => SetCharRotation(i, v), end, d, target);
        public Tweener DOScaleChar(int i, float end, float d)
            => ShortcutExtensions.Make<Vector3, Vector3, VectorOptions>(() => GetCharScale(i), v => SetCharScale(i, v), new Vector3(end, end, end), d, target);
    }

}
