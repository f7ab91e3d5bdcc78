/*
 * Plays a timed "double shot" cut-in on a UI overlay and reports completion through a callback.
 * Show resets every piece of the overlay, then chains nested timer waits and tweens. First the
 * left word slides in, then the right word. Both words then drop together into a center reveal
 * with confetti, a per-character pop of the double-shot label and flash sweeps. Last comes a
 * fade-out, after which the saved BGM resumes. Each timer and most tweens are passed to
 * TalkTweenRegistManager, and the character-level helpers build a fresh DOTweenTMPAnimator on each
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Serialized references wire the text, outline backgrounds and flash images. The timeline only
/// shows and hides the objects and moves them between fixed positions, so the scene layout has to
/// match those coordinates.
/// </summary>
public class TalkDoubleShotAnimation : MonoBehaviour {
    public GameObject hitEffectPrefab;
    public RectTransform uiEffectCanvasRect;
    public GameObject allParent;
    public GameObject bgParent;
    public TMP_Text leftText;
    public UIOutline leftTextBg;
    public TMP_Text rightText;
    public UIOutline rightTextBg;
    public TMP_Text centerText;
    public RectTransform centerTextFlashImageRect;
    public TMP_Text doubleShotText;
    public RectTransform doubleShotFlashImageRect;
    public GameObject doubleHitConfettiEffectPrefab;

    /// <summary>
    /// The overlay stays hidden until Show turns it on, and Show hides it again at the very end.
    /// </summary>
    void Start() {
        allParent.SetActive(false);
    }

    /// <summary>
    /// Timeline in seconds: the left word at 0 and the right word at 1.8. At 3.4 both words fall
    /// for 0.4 s, and the reveal follows at about 3.8. From the reveal there are waits of 4.5 + 0.4
    /// + 0.4 + 1 + 2, so the callback fires about 12.1 s after the call, if the timers run
    /// undelayed.
    /// </summary>
    public void Show(string centerWord, string leftWord, string rightWord, bool isContainMosaicWord, Vector2 hitPos, System.Action callback) {
        // Each call resets positions, visibility and alphas so the overlay can be replayed; a
        // later step moves both words to y 62.
        leftText.rectTransform.localPosition = new Vector3(0, 278, 0);
        rightText.rectTransform.localPosition = new Vector3(0, -250, 0);
        leftText.gameObject.SetActive(false);
        rightText.gameObject.SetActive(false);
        // A zero duration applies the fade at once, so the outlines start invisible.
        leftTextBg.DOFade(0, 0);
        rightTextBg.DOFade(0, 0);

        bgParent.SetActive(false);
        centerText.gameObject.SetActive(false);
        doubleShotText.gameObject.SetActive(false);

       // The flash images park at x -1060 and later sweep to +1060 in 0.4 s, which is 2120 units
       // at a linear 5300 units per second.
       centerTextFlashImageRect.localPosition = new Vector3(-1060, 0);
       doubleShotFlashImageRect.localPosition = new Vector3(-1060, 0);

        // This restores full alpha on the objects that the ending faded to 0 on the previous run.
        foreach (var i in lastFadeObjList) {
            i.DOFade(1, 0);
        }

        centerText.text = centerWord;
        leftText.text = leftWord;
        rightText.text = rightWord;
        // Mosaic and default materials are chosen per call and applied to all three words, so a
        // previous run's material never carries over.
        if(isContainMosaicWord) {
            leftText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinMosaicMaterial();
            rightText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinMosaicMaterial();
            centerText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinMosaicMaterial();
        }
        else {
            leftText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinDefaultMaterial();
            rightText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinDefaultMaterial();
            centerText.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinDefaultMaterial();
        }

        // The current BGM is saved before it stops, so the ending can stop the cut-in BGM and
        // resume the saved one.
        AudioManager.Instance.SaveCurrentBgm();
        AudioManager.Instance.StopBgmImmediately();
        allParent.SetActive(true);
        var effectObj = Object.Instantiate(hitEffectPrefab, uiEffectCanvasRect);
        effectObj.GetComponent<RectTransform>().localPosition = hitPos;

        AudioManager.Instance.PlaySe("alert2", 1f);

        leftText.gameObject.SetActive(true);
        // 210/255 gives an outline alpha of about 0.82.
        leftTextBg.DOFade(210/255f, 0);
        PlayHorizontalTextAnimation(leftText, false, 0.5f);
        
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(1.8f, () => {
            AudioManager.Instance.PlaySe("alert2", 1f);
            rightText.gameObject.SetActive(true);
            rightTextBg.DOFade(210/255f, 0);
            PlayHorizontalTextAnimation(rightText, true, 0.5f);
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(1.6f, () => {
                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(leftTextBg.DOFade(0, 0.4f));
                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(rightTextBg.DOFade(0, 0.4f));
                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(leftText.rectTransform.DOLocalMoveY(62, 0.4f).SetEase(Ease.InBack));
                // The reveal hangs on this tween's completion rather than on a timer, so it starts
                // only once the right word lands.
                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(rightText.rectTransform.DOLocalMoveY(62, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
                    AudioManager.Instance.PlayBgm("no9");
                    AudioManager.Instance.PlaySe("doon", 1f);
                    bgParent.SetActive(true);
                    centerText.gameObject.SetActive(true);
                    leftText.gameObject.SetActive(false);
                    rightText.gameObject.SetActive(false);

                    var confettiEffectObj = Object.Instantiate(doubleHitConfettiEffectPrefab, uiEffectCanvasRect);
                    // The label starts transparent so its characters can fade in one at a time,
                    // while the flash image is parked again for the first sweep.
                    doubleShotText.alpha = 0;
                    doubleShotFlashImageRect.localPosition = new Vector3(-1060, 0);
                    doubleShotText.gameObject.SetActive(true);
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(1, () => {
                        AudioManager.Instance.PlaySe("doubleshot", 1f);
                        // With a duration of 2.5, characters start 1.875 / length s apart, so a
                        // 6-character label staggers them 0.3125 s apart.
                        PlayDefaultTextAnimationWithFade(doubleShotText, true, 2.5f);
                        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(2, () => {
                            AudioManager.Instance.PlaySe("double_shot_flash", 1f);
                            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(doubleShotFlashImageRect.DOLocalMoveX(1060, 0.4f).SetEase(Ease.Linear));
                        }));
                    }));
                    // Confetti particles stop emitting 3 s after the reveal. They are stopped here
                    // but never destroyed.
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(3, () => {
                        // 動かなくする
                        foreach (var i in confettiEffectObj.GetComponentsInChildren<ParticleSystem>()) {
                            i.Stop();
                        }
                    }));
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(4.5f, () => {
                        // The center flash sweeps first; when it completes, the label's flash is
                        // parked and sweeps again.
                        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(centerTextFlashImageRect.DOLocalMoveX(1060, 0.4f).SetEase(Ease.Linear).OnComplete(() => {
                            doubleShotFlashImageRect.localPosition = new Vector3(-1060, 0);
                            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(doubleShotFlashImageRect.DOLocalMoveX(1060, 0.4f).SetEase(Ease.Linear).OnComplete(() => {
                                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(1, () => {
                                    // Whole-text alpha returns to 1 before the final fade runs.
                                    doubleShotText.alpha = 1;
                                    foreach (var i in lastFadeObjList) {
                                        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(i.DOFade(0, 2));
                                    }
                                    // The 2 s wait matches the 2 s fade, so the overlay hides only
                                    // after the fade ends.
                                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(2, () => {
                                        AudioManager.Instance.StopBgmImmediately();
                                        allParent.SetActive(false);
                                        AudioManager.Instance.ResumeSavedBgm();
                                        callback.Invoke();
                                    }));
                                }));
                            }));
                        }));
                    }));
                }));
            }));
        }));
    }

    /// <summary>
    /// Alternates the center text between the two words every 0.2 s and recurses once per cycle.
    /// The default count of 7 gives 14 swaps over 2.8 s before centerWord is shown. A count of 0 or
    /// less still runs one cycle.
    /// </summary>
    private void ExecCenterTextShuffle(string centerWord, string leftWord, string rightWord, int remainCount = 7) {
        centerText.text = leftWord;
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(0.2f, () => {
            centerText.text = rightWord;
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(0.2f, () => {
                --remainCount;
                if(remainCount > 0) {
                    ExecCenterTextShuffle(centerWord, leftWord, rightWord, remainCount);
                }
                else {
                    centerText.text = centerWord;
                }
            }));
        }));
    }

    /// <summary>
    /// Each character is offset 1000 units on x, or -1000 when reversed, then slides home in 0.125
    /// s. Starts are staggered by duration * 0.75 / text length. For 0.5 s and 5 characters the
    /// stagger is 0.075 s, so the last character starts at 0.3 s and lands at 0.425 s.
    /// </summary>
    private void PlayHorizontalTextAnimation(TMP_Text text, bool isReverse, float duration = 0.5f) {
        var textAnimator = new DOTweenTMPAnimator(text);
        float moveTime = 0.125f;
        float delayTime = (duration * 0.75f) / text.text.Length;
        float sideMoveValue = 1000;
        if(isReverse) {
            sideMoveValue *= -1;
        }
        for (int i = 0; i < textAnimator.textInfo.characterCount; i++) {
            // 初めは画面外に出しておく
            textAnimator.DOOffsetChar(i, new Vector3(sideMoveValue, 0, 0), 0);
        }

        for (int i = 0; i < textAnimator.textInfo.characterCount; ++i) {
            // Reversed order animates the last character first, so the word fills in from its
            // other end.
            var index = isReverse ? (textAnimator.textInfo.characterCount - i - 1) : i;
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence().Append(textAnimator.DOOffsetChar(index, Vector3.zero, moveTime)).SetDelay(delayTime * i));
        }
    }
    /// <summary>
    /// Same stagger scheme, but each character shrinks from 5x to 1x scale. It can optionally add a
    /// sound effect a third of the way into each non-space character's move.
    /// </summary>
    private void PlayDefaultTextAnimation(TMP_Text text, bool isPlaySe = false, float duration = 0.5f) {
        var textAnimator = new DOTweenTMPAnimator(text);
        float moveTime = 0.125f;
        float delayTime = (duration * 0.75f) / text.text.Length;
        for (int i = 0; i < textAnimator.textInfo.characterCount; i++) {
            textAnimator.DOScaleChar(i, 5f, 0);
        }

        for (int i = 0; i < textAnimator.textInfo.characterCount; ++i) {
            DOTween.Sequence().Append(textAnimator.DOScaleChar(i, 1f, moveTime)).SetDelay(delayTime * i);
        }

        if(isPlaySe) {
            for (int i = 0; i < textAnimator.textInfo.characterCount; ++i) {
                if(text.text.Substring(i, 1) == " ") {
                    continue;
                }
                InstantTimer.Instance.Wait(delayTime * i + moveTime / 3, () => {
                    AudioManager.Instance.PlaySe("taiko", 1f);
                });
            }
        }
    }

    /// <summary>
    /// Fade-and-scale variant in which characters start transparent at 5x scale. Scale and fade are
    /// joined so both run in the same 0.125 s.
    /// </summary>
    private void PlayDefaultTextAnimationWithFade(TMP_Text text, bool isPlaySe = false, float duration = 0.5f) {
        var textAnimator = new DOTweenTMPAnimator(text);
        float moveTime = 0.125f;
        float delayTime = (duration * 0.75f) / text.text.Length;
        for (int i = 0; i < textAnimator.textInfo.characterCount; i++) {
            textAnimator.DOFadeChar(i, 0f, 0);
            textAnimator.DOScaleChar(i, 5f, 0);
        }

        for (int i = 0; i < textAnimator.textInfo.characterCount; ++i) {
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence().Append(textAnimator.DOScaleChar(i, 1f, moveTime)).Join(textAnimator.DOFadeChar(i, 1, moveTime)).SetDelay(delayTime * i));
        }

        if(isPlaySe) {
            for (int i = 0; i < textAnimator.textInfo.characterCount; ++i) {
                if(text.text.Substring(i, 1) == " ") {
                    continue;
                }
                // The sound fires about 0.042 s after each character starts, and characters whose
                // text is a space are skipped.
                TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(delayTime * i + moveTime / 3, () => {
                    AudioManager.Instance.PlaySe("taiko", 1f);
                }));
            }
        }
    }
    /// <summary>
    /// Graphics faded out at the end of Show and restored to full alpha at its start.
    /// </summary>
    public List<MaskableGraphic> lastFadeObjList = new List<MaskableGraphic>();
}
