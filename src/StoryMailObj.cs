/*
 * Fades a mail screen's base and contents in over 5 s, and calls back when the base finishes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryMailObj : MonoBehaviour
{
    public Image baseImage;

    public List<MaskableGraphic> contents;
    
    private void Awake()
    {
        
    }

    public void Show(Action callback = null)
    {
        var time = 5f;

        foreach (var content in contents)
        {
            content.DOFade(1, time);
        }

        baseImage.DOFade(1, time)
            .OnComplete(() => { callback?.Invoke(); });
    }

    /// <summary>
    /// Leaves the contents as they are. It plays an alert sound, fades out the BGM, and covers the
    /// screen in black over the same 5 s, handing the callback to FadeCover.
    /// </summary>
    public void HideContents(Action callback = null)
    {
        AudioManager.Instance.PlaySe("alert_echo",volume: 1.0f);
        var time = 5f;

        AudioManager.Instance.StopBgm(duration: time);
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, FadeCover.FADE_COLOR.BLACK, time, callback);
    }
}
