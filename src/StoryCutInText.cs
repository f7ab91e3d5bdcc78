/*
 * Shows a story cut-in word whose letters pop in one by one. Show sets the text and picks the
 * first mosaic material when TalkTempMosaicWordList contains the word, or the default one
 * otherwise. It then rebuilds the per-character animation.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class StoryCutInText : MonoBehaviour
{
    public List<Material> cutinMosaicFontMaterials = new List<Material>();

    public TMP_Text cutInText;
    public  Material cutinDefaultFontMaterial;

    // 直前の表示のアニメーター（次の表示と破棄時に解放する）
    private DOTweenTMPAnimator _animator;

    private void Awake()
    {
        Hide();
    }

    public void Show(string word)
    {
        cutInText.text = word;

        UpdateMosaic(word);
            
        PlayAnimation();
    }

    public void Hide()
    {
        cutInText.text = "";
    }

    private void OnDestroy()
    {
        _animator?.Dispose();
    }

    private void UpdateMosaic(string word)
    {
        bool isContain = TalkTempMosaicWordList.IsContain(word);

        if (isContain)
        {
            cutInText.fontSharedMaterial = cutinMosaicFontMaterials[0];
        }
        else
        {
            cutInText.fontSharedMaterial = cutinDefaultFontMaterial;
        }
    }

    private void PlayAnimation()
    {
        // The previous animator is disposed before a new one wraps the text. The last one is
        // disposed in OnDestroy.
        _animator?.Dispose();
        var animator = _animator = new DOTweenTMPAnimator(cutInText);

        float totalTime = 0.5f;
        float time = totalTime * 0.25f;
            
        // Each letter starts invisible at scale 5, then grows to 1 and fades in over 0.125 s.
        // Start times are spaced by 0.375 s divided by the length, so a three-letter word starts
        // its letters at 0, 0.125 and 0.25 s.
        float intervalTimePiece = totalTime * 0.75f / cutInText.text.Length;

        for (int i = 0; i < animator.textInfo.characterCount; ++i)
        {
            animator.DOFadeChar(i, 0, 0);
            animator.DOScaleChar(i, 5, 0);
        }

        for (int i = 0; i < animator.textInfo.characterCount; ++i) {
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence()
                .Append(animator.DOScaleChar(i, 1, time))
                .Join(animator.DOFadeChar(i, 1, time))
                .SetDelay(intervalTimePiece * i));
        }
    }
}
