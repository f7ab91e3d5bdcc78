/*
 * Fades a background and character portraits in and out for a story scene. Awake makes everything
 * transparent, and Init fades the background in over 1 s, then calls back. Show brings one
 * portrait to half opacity, and Hide fades everything out, calls back, then destroys this object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryCharacterThinkObj : MonoBehaviour
{
    private void Awake()
    {
        bgImage.DOFade(0, 0);
        foreach (var charaImage in charaImages)
        {
            charaImage.DOFade(0, 0);
        }
    }

    public void Init(Action callback)
    {
        bgImage.DOFade(1, 1)
            .OnComplete(()=>callback());
    }

    public void Show(int charaIndex)
    {
        // An index past the end logs an error and shows nothing.
        if (charaIndex >= charaImages.Count)
        {
            Debug.LogError("charaIndexがおかしい");
            return;
        }
        
        charaImages[charaIndex].DOFade(0.5f, 1);
    }

    public void Hide(Action callback)
    {
        foreach (var charaImage in charaImages)
        {
            charaImage.DOFade(0, 1);
        }

        bgImage.DOFade(0, 1)
            .OnComplete(()=>
            {
                callback();
                Destroy(gameObject);
            });
    }
    
    public Image bgImage;

    public List<Image> charaImages;
}
