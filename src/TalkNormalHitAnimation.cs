/*
 * Plays the cutin shown when a hidden word is hit: a sound, a camera punch and a hit effect on the
 * UI canvas. The word then animates in character by character. After a wait, and possibly an Enter
 * key press, the word fades out and the caller is called back. Head shots get a stronger punch,
 * extra particle and text effects, and an alert pitch that rises with consecutive head shots and
 * resets on any normal hit. Every tween and timer is handed to TalkTweenRegistManager rather than
 * kept here.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TalkNormalHitAnimation : MonoBehaviour
{
    public TMP_Text text;

    public GameObject normalHitEffectPrefab; //円が広がるだけの最低限のエフェクト

    public GameObject headShotHitEffectParticlePrefab;

    public GameObject headShotHitEffectTextPrefab;

    public ParticleSystem concentrationLineParticle; //ヘッドショットエフェクトにつける効果線パーティクル

    public RectTransform uiEffectCanvasRect;

    /// <summary>
    /// Counts head shots in a row. It raises the alert pitch and returns to zero on a normal hit.
    /// </summary>
    private int _headShotContinueCount;

    private Color defaultTextColor;

    private void Start()
    {
        text.text = "";
        // Captured once here so ResetTextColor can restore it after ChangeTextColor.
        defaultTextColor = text.color;

        if (concentrationLineParticle != null)
        {
            concentrationLineParticle.Stop();
        }
    }

    /// <summary>
    /// 通常時のヘッドショット時のアニメーション
    /// </summary>
    public void Show(TalkHiddenWordResultData hitResultData, Vector2 hitPos, Action callback)
    {
        //ヒット音
        AudioManager.Instance.PlaySe("hit_low");
        var mainCamera = CameraGetter.Instance.GetMainCamera();

        TalkHeadShotEffect headShotEffect = null;

        if (hitResultData.result == HIDDEN_WORD_RESULT.HEAD_SHOT)
        {
            AudioManager.Instance.PlaySe("bat");
            // Pitch grows by 0.1 per earlier consecutive head shot and caps at 2.0: the first
            // gives 1.0, the fourth 1.3, and the eleventh and later 2.0. The count is raised only
            // after this line, so the first head shot plays at normal pitch.
            var pitch = Mathf.Min(1.0f + _headShotContinueCount * 0.1f, 2.0f);
            AudioManager.Instance.PlaySeWithPitch("alert", pitch);

            // A relative punch of 0.7 along the camera's z axis over 0.7s, with 15 vibrations and
            // elasticity 0.5. The normal hit below uses 0.3 over 0.3s with elasticity 1.
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(mainCamera.transform
                .DOPunchPosition(new Vector3(0, 0, 0.7f), 0.7f, 15, 0.5f).SetRelative());

            _headShotContinueCount++;

            var hitEffect = Instantiate(headShotHitEffectParticlePrefab, uiEffectCanvasRect)
                .GetComponent<RectTransform>();
            // The particle burst sits on the first character's center and the text effect below
            // sits on its top, both in the canvas's local space.
            hitEffect.localPosition = hitResultData.firstCharacterCenterPos;

            var effect = Instantiate(headShotHitEffectTextPrefab, uiEffectCanvasRect);
            effect.GetComponent<RectTransform>().localPosition = hitResultData.firstCharacterTopPos;
            // Kept so the closing step can fade it out; it stays null for normal hits.
            headShotEffect = effect.GetComponent<TalkHeadShotEffect>();

            //ちょっと集中線あけて文字出す
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(0.7f,
                () => { if (concentrationLineParticle != null) concentrationLineParticle.Play(); }));
        }
        else
        {
            AudioManager.Instance.PlaySe("alert");
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(mainCamera.transform
                .DOPunchPosition(new Vector3(0, 0, 0.3f), 0.3f, 15, 1f).SetRelative());

            Instantiate(normalHitEffectPrefab, uiEffectCanvasRect).GetComponent<RectTransform>().localPosition =
                (Vector2)hitPos;

            // A normal hit breaks the streak, so the next head shot plays the alert at pitch 1.0
            // again.
            _headShotContinueCount = 0;
        }

        text.alpha = 0;
        text.text = hitResultData.hiddenWord;

        // The mosaic material is chosen per word from the temporary mosaic list. Its level comes
        // from the config value TalkModeCommonManager read in Awake.
        if (TalkTempMosaicWordList.IsContain(hitResultData.hiddenWord))
        {
            text.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinMosaicMaterial();
        }
        else
        {
            text.fontSharedMaterial = TalkModeCommonManager.Instance.GetCutinDefaultMaterial();
        }

        PlayEnterAnimation();

        // Head shots hold the word on screen for 0.8s instead of 0.4s before the Enter wait
        // starts.
        var afterWaitTime = hitResultData.result == HIDDEN_WORD_RESULT.HEAD_SHOT ? 0.8f : 0.4f;
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(afterWaitTime,
            () =>
            {
                // The closing steps run only after this manager lets them through, which may mean
                // waiting for an Enter press.
                TalkHitAnimationClickWaitManager.Instance.WaitEnterKeyIfNeeded(() =>
                {
                    if (concentrationLineParticle != null)
                    {
                        //上に関係なく終了処理をしておく
                        concentrationLineParticle.Stop();
                    }

                    //ヘッドショットエフェクトのフェイドアウト
                    if (headShotEffect != null)
                    {
                        headShotEffect.Hide();
                    }

                    PlayExitAnimation();

                    // The callback runs as soon as the exit fade starts, not after the 0.3s fade
                    // ends.
                    callback();
                });
            }));
    }

    private void PlayEnterAnimation()
    {
        // animator
        var animator = new DOTweenTMPAnimator(text);
        var totalDurationSec = 0.5f;
        var charAnimationSecHalf = totalDurationSec * 0.25f;
        // With the 0.5s budget, each character grows and fades in over 0.125s and starts 0.375s /
        // length after the previous one. For a three-character word, starts fall at 0, 0.125 and
        // 0.25, so the last character ends at 0.375s.
        var eachWordDurationSec = totalDurationSec * 0.75f / text.text.Length;

        // Fixed at 0, so the word enters by the shrink-and-fade-in of case 0.
        var patternType = 0;
        switch (patternType)
        {
            case 0:
                for (var i = 0; i < animator.textInfo.characterCount; i++)
                {
                    // Every character starts invisible and at five times its size before its
                    // delayed sequence begins.
                    animator.DOFadeChar(i, 0, 0f);
                    animator.DOScaleChar(i, 5, 0f);
                }

                for (var i = 0; i < animator.textInfo.characterCount; i++)
                {
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence()
                        .Append(animator.DOScaleChar(i, 1, charAnimationSecHalf))
                        .Join(animator.DOFadeChar(i, 1, charAnimationSecHalf))
                        .SetDelay(eachWordDurationSec * i));
                }

                break;
            default: //case 1 もdefaultも兼ねるよ!
                text.alpha = 1;
                for (var i = 0; i < animator.textInfo.characterCount; i++)
                {
                    animator.DOScaleChar(i, 0, 0f);
                    animator.DORotateChar(i, new Vector3(0, 0, UnityEngine.Random.Range(-90f, 90f)), 0f);
                    animator.DOOffsetChar(i, new Vector3(800, 0, 0), 0f);
                }

                for (var i = 0; i < animator.textInfo.characterCount; i++)
                {
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence()
                        .Append(animator.DOScaleChar(i, 1, totalDurationSec).SetEase(Ease.OutCubic))
                        .Join(
                            animator
                                .DORotateChar(i, Vector3.zero, totalDurationSec)
                                .SetEase(Ease.OutBounce)
                        )
                        .Join(
                            animator
                                .DOOffsetChar(i, new Vector3(0, 0, 0), totalDurationSec)
                                .SetEase(Ease.OutBack)
                        )
                        .SetDelay(0.1f * i)
                    );
                }

                break;
        }
    }

    private void PlayExitAnimation()
    {
        // Restores full text alpha so each character fades out from visible. With a zero
        // per-character delay, all characters fade out together over 0.3s.
        text.alpha = 1;

        // animator
        var animator = new DOTweenTMPAnimator(text);
        var totalDurationSec = 0.3f;
        var eachWordDurationSec = 0f;

        for (var i = 0; i < animator.textInfo.characterCount; i++)
        {
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence()
                .Append(animator.DOFadeChar(i, 0, totalDurationSec))
                .SetDelay(eachWordDurationSec * i));
        }
    }

    public void ResetTextColor()
    {
        // Uses the color captured in Start, so calling this before Start runs would apply an unset
        // color.
        text.color = defaultTextColor;
    }

    public void ChangeTextColor(Color color)
    {
        text.color = color;
    }
}
