/*
 * Fades a letter image and its backing in and out together over 1 s. Awake hides both instantly,
 * and Show brings the base to 0.75 and the letter to 0.85 alpha. Both Show and Hide call back when
 * the letter's fade completes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryLetterObj : MonoBehaviour
{
    public Image baseImage;
    public Image letterImage;

    private void Awake()
    {
        baseImage.DOFade(0, 0);
        letterImage.DOFade(0, 0);
    }

    public void Show(Action callback = null)
    {
        baseImage.DOFade(0.75f, 1);
        letterImage.DOFade(0.85f, 1)
            .OnComplete(() =>
            {
                callback?.Invoke();
            });
    }

    public void Hide(Action callback = null)
    {
        baseImage.DOFade(0, 1);
        letterImage.DOFade(0, 1)
            .OnComplete(() =>
            {
                callback?.Invoke();
            });
    }
}
