/*
 * On each press of the decide key, Exec plays an intro. A red bar and then a green bar spin and
 * collapse, text1 drops in letter by letter and slides up, text2 rises in beneath it, and the text
 * parent ends on a slight zoom. Start hides the bars and both texts so they first show when Exec
 * activates them. Each step is chained through InstantTimer callbacks whose delays come from the
 * per-letter stagger.
 */
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>シーン管理マネージャー</summary>
public class TestSceneManager : MonoBehaviour
{
    public TMP_Text         text1;
    public TMP_Text         text2;

    public RectTransform textsParentRect;
    public RectTransform redBarRect;
    public RectTransform greenBarRect;

    #region #####MONOBEHAVIOUR METHODS#####
    void Start()
    {
        redBarRect.gameObject.SetActive(false);
        greenBarRect.gameObject.SetActive(false);
        text1.gameObject.SetActive(false);
        text2.gameObject.SetActive(false);
    }

    void Update()
    {
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            Exec();
        }
    }
    #endregion

    void StringTest()
    {
        string str = "hoge";
        Debug.LogError(str.IndexOf("ge"));
        Debug.LogError(str.IndexOf("ga"));
        Debug.LogError(str.IndexOf("ge"));
    }

    void Exec()
    {
        //まずフレームの表示
        redBarRect.gameObject.SetActive(true);
        // The zero-duration rotation sets the bar to 70 degrees, so the relative 180-degree spin
        // below starts from that angle.
        redBarRect.DORotate(new Vector3(0, 0, 70), 0);
        redBarRect.DORotate(new Vector3(0, 0, 180), 0.45f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.OutCirc);
        redBarRect.DOScaleY(0, 0.45f).SetEase(Ease.OutCirc);
        // The green bar starts 0.15 s later from 160 degrees, with the same spin and collapse.
        InstantTimer.Instance.Wait(0.15f, () =>
        {
            //まずフレームの表示
            greenBarRect.gameObject.SetActive(true);
            greenBarRect.DORotate(new Vector3(0, 0, 160), 0);
            greenBarRect.DORotate(new Vector3(0, 0, 180), 0.45f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.OutCirc);
            greenBarRect.DOScaleY(0, 0.45f).SetEase(Ease.OutCirc);
        });
        InstantTimer.Instance.Wait(0.25f, () =>
        {
            text1.gameObject.SetActive(true);
            var animator = new DOTweenTMPAnimator(text1);
            // Every character is first set to scale 0, a random tilt within ±90 degrees and 150
            // units above its place, so its sequence animates it from there.
            for (int i = 0; i < animator.textInfo.characterCount; i++)
            {
                animator.DOScaleChar(i, 0, 0);
                animator.DORotateChar(i, new Vector3(0, 0, UnityEngine.Random.Range(-90f, 90f)), 0);
                animator.DOOffsetChar(i, new Vector3(0, 150, 0), 0);
            }

            var duration = 0.3f;
            for (int i = 0; i < animator.textInfo.characterCount; i++)
            {
                // Character i waits 0.1 × i s. Its scale returns to 1 in 0.3 s while rotation and
                // offset bounce back to zero over 0.6 s.
                DOTween.Sequence()
                    .Append(animator.DOScaleChar(i, 1, duration).SetEase(Ease.OutCubic))
                    .Join(animator.DORotateChar(i, Vector3.zero, duration * 2).SetEase(Ease.OutBounce))
                    .Join(animator.DOOffsetChar(i, new Vector3(0, 0, 0), duration * 2).SetEase(Ease.OutBounce))
                    .SetDelay(0.1f * i);
            }

            // The wait is characterCount × 0.1 + 0.3 s. For 8 characters that is 1.1 s, so the
            // slide up begins while the last letter (delay 0.7 s) still bounces until 1.3 s.
            InstantTimer.Instance.Wait(animator.textInfo.characterCount * 0.1f + duration, () =>
            {
                text1.rectTransform.DOLocalMoveY(60, 0.7f).SetRelative().SetEase(Ease.InOutQuart);
                // text2 appears 0.3 s into text1's 0.7 s upward move.
                InstantTimer.Instance.Wait(0.3f, () =>
                {
                    text2.gameObject.SetActive(true);
                    var animator = new DOTweenTMPAnimator(text2);
                    // text2's letters start at scale 0 and 150 units below their place, with no
                    // tilt.
                    for (int i = 0; i < animator.textInfo.characterCount; i++)
                    {
                        animator.DOScaleChar(i, 0, 0);
                        animator.DOOffsetChar(i, new Vector3(0, -150, 0), 0);
                    }

                    var duration = 0.3f;
                    for (int i = 0; i < animator.textInfo.characterCount; i++)
                    {
                        DOTween.Sequence()
                            .Append(animator.DOScaleChar(i, 1, duration * 2).SetEase(Ease.OutBack))
                            .Join(animator.DOOffsetChar(i, new Vector3(0, 0, 0), duration * 2).SetEase(Ease.OutBack))
                            .SetDelay(0.07f * i);
                    }

                    // The wait is characterCount × 0.07 + 0.6 s. For 6 characters that is 0.95 s,
                    // when the last letter (delay 0.35 s, 0.6 s tweens) settles.
                    InstantTimer.Instance.Wait(animator.textInfo.characterCount * 0.07f + duration * 2, () =>
                    {
                        // The parent zooms to 1.1, then after a 0.5 s pause eases back to 1.07 and
                        // stays there.
                        textsParentRect.DOScale(1.1f, 0.7f).SetEase(Ease.InOutExpo).OnComplete(() =>
                        {
                            textsParentRect.DOScale(1.07f, 0.5f).SetDelay(0.5f).SetEase(Ease.Linear);
                        });
                    });
                });
            });
        });
    }
}
