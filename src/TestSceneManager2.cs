/*
 * On the decide key, Exec runs a scripted sequence. Two words appear one after the other, each
 * with an alert sound and talk line, then slide up together. The scene then switches to a
 * background with sun outline, center text, particles and a third text revealed letter by letter
 * with drum hits, followed by flash sweeps. Start sets the state Exec relies on: both words faded,
 * extra objects hidden and the main flash parked at x = -1060. Timing is chained through
 * InstantTimer waits and tween callbacks, and PlayDefaultTextAnimation supplies the shared
 * scale-and-fade reveal.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>シーン管理マネージャー</summary>
public class TestSceneManager2 : MonoBehaviour
{
    public TMP_Text         text1;
    public TMP_Text         text2;
    public TMP_Text         centerText;
    public TMP_Text         talkText;

    public RectTransform text1ParentRect;
    public RectTransform text2ParentRect;
    public RectTransform sunImageRect;
    public GameObject sunOutlineObj;
    public RectTransform flashImageRect;
    public List<GameObject> particleObjList;
    public GameObject bgParent;
    public TMP_Text doubleShotText;
    public RectTransform doubleShotFlashImageRect;

    #region #####MONOBEHAVIOUR METHODS#####
    void Start()
    {
        text1.DOFade(0, 0);
        text2.DOFade(0, 0);
        sunOutlineObj.gameObject.SetActive(false);
        centerText.gameObject.SetActive(false);
        // Flash sweeps run from -1060 to +1060, so each flash must sit at -1060 before it is
        // swept.
        flashImageRect.localPosition = new Vector3(-1060, 0);
        foreach (var p in particleObjList)
        {
            p.SetActive(false);
        }
        bgParent.SetActive(false);
        doubleShotText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            Exec();
        }
    }
    #endregion

    void Exec()
    {
        var str1 = "YARICHIN";
        var str2 = "CHINGE";
        text1.text = str1;
        text2.text = str2;

        AudioManager.Instance.PlaySe("alert");
        PlayDefaultTextAnimation(text1, false, 0.5f);
        talkText.text = "無理<color=#FF5454>やりチン</color>ゲン菜\n食べさせないで〜！";

        // The second word follows the first after 1 s, and the slide-up after another 0.8 s.
        InstantTimer.Instance.Wait(1, () =>
        {
            AudioManager.Instance.PlaySe("alert");
            PlayDefaultTextAnimation(text2, false, 0.5f);
            talkText.text = "無理やり<color=#FF5454>チンゲ</color>ン菜\n食べさせないで〜！";

            InstantTimer.Instance.Wait(0.8f, () =>
            {
                InstantTimer.Instance.Wait(0, () =>//演出を前倒しでやりやすいように
                {
                    text1ParentRect.DOLocalMoveY(183, 0.5f).SetEase(Ease.InBack);
                    // Both moves use the same 0.5 s InBack tween started together, so this one
                    // OnComplete marks the end of both.
                    text2ParentRect.DOLocalMoveY(183, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySe("no9");
                        AudioManager.Instance.PlaySe("doon");

                        bgParent.SetActive(true);
                        talkText.gameObject.SetActive(false);
                        sunOutlineObj.gameObject.SetActive(true);
                        centerText.gameObject.SetActive(true);
                        text1.gameObject.SetActive(false);
                        text2.gameObject.SetActive(false);
                        foreach (var p in particleObjList)
                        {
                            p.SetActive(true);
                        }
                        doubleShotText.alpha = 0;
                        // The double-shot flash is parked at -1060 so its first sweep, 1.5 + 2.5 =
                        // 4 s after this switch, starts from the left.
                        doubleShotFlashImageRect.localPosition = new Vector3(-1060, 0);
                        doubleShotText.gameObject.SetActive(true);

                        // The reveal starts 1.5 s after the switch and spreads letter starts over
                        // 2.5 × 0.75 = 1.875 s, so the flash at 4 s follows the last letter.
                        InstantTimer.Instance.Wait(1.5f, () =>
                        {
                            PlayDefaultTextAnimation(doubleShotText, true, 2.5f);

                            InstantTimer.Instance.Wait(2.5f, () =>
                            {
                                AudioManager.Instance.PlaySe("heal1");
                                doubleShotFlashImageRect.DOLocalMoveX(1060, 0.5f).SetEase(Ease.Linear);
                            });
                        });

                        // Counted from the switch: the main flash sweeps from 6.5 s to 7 s. The
                        // double-shot flash, left at +1060 by its earlier sweep, is then moved
                        // back to -1060 and swept again.
                        InstantTimer.Instance.Wait(6.5f, () =>
                        {
                            flashImageRect.DOLocalMoveX(1060, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                InstantTimer.Instance.Wait(0, () =>
                                {
                                    doubleShotFlashImageRect.localPosition = new Vector3(-1060, 0);
                                    doubleShotFlashImageRect.DOLocalMoveX(1060, 0.5f).SetEase(Ease.Linear);
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Each letter starts invisible at scale 5, then shrinks to 1 while fading in over 0.125 s.
    /// Letter starts span 75% of duration: a 6-character text with duration 0.5 gives a gap of
    /// 0.0625 s, so the last letter starts at 0.3125 s.
    /// </summary>
    void PlayDefaultTextAnimation(TMP_Text text, bool isPlaySe = false, float duration = 0.5f)
    {
        var animator = new DOTweenTMPAnimator(text);
        float duration2 = 0.125f;
        // The gap divides by the raw string length, while the loops run over characterCount from
        // the text info.
        float gap = duration * 0.75f / text.text.Length;
        for (int i = 0; i < animator.textInfo.characterCount; i++)
        {
            animator.DOFadeChar(i, 0, 0);
            animator.DOScaleChar(i, 5, 0);
        }

        for (int i = 0; i < animator.textInfo.characterCount; i++)
        {
            DOTween.Sequence()
                .Append(animator.DOScaleChar(i, 1, duration2))
                .Join(animator.DOFadeChar(i, 1, duration2))
                .SetDelay(gap * i);
        }

        if (isPlaySe)
        {
            for (int i = 0; i < animator.textInfo.characterCount; i++)
            {
                // Spaces get no drum hit. Each hit fires a third of the way into its letter's pop,
                // at gap × i + about 0.042 s.
                if (text.text.Substring(i, 1) == " ") continue;
                InstantTimer.Instance.Wait(gap * i + duration2 / 3, () =>
                {
                    AudioManager.Instance.PlaySe("taiko");
                });
            }
        }
    }
}
