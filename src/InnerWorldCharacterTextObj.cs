/*
 * Displays one character line. The text stays empty until the TalkMaster delay has passed; then
 * its characters fade and scale in one after another while the object drops from y 450 to its
 * target and starts looping movement, rotation and shake. The delay is counted in Update with
 * TalkModeCommonManager's skip-aware delta, and every tween is registered with
 * TalkTweenRegistManager. Hide fades the characters out and destroys the object after 0.5 seconds.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// 侵入先でのキャラクターのセリフ
/// </summary>
public class InnerWorldCharacterTextObj : MonoBehaviour
{
    public TMP_Text text;
    public RectTransform selfRectTransform;
    public RectTransform childRectTransform;

    private List<Tween> _textDispAnimationList = new List<Tween>();
    private float _actionStartTimer = 0f;
    private TalkMaster _talkMaster;
    private DOTweenTMPAnimator _tmproAnimator;
    private bool _startDisappearing = false;

    void Update()
    {
        // A positive timer means a delayed line is waiting; the line starts once, on the frame the
        // timer reaches zero or below.
        if (_actionStartTimer > 0f)
        {
            _actionStartTimer -= TalkModeCommonManager.Instance.GetTimeDeltaTimeWithSkipMode();
            if (_actionStartTimer <= 0f)
            {
                StartTextAnimation(_talkMaster);
            }
        }
    }

    public void SetTalkData(TalkMaster talkMaster)
    {
        //表示されるまでは非表示状態
        text.text = "";
        
        // A delay of exactly 0 starts the line at once without storing the TalkMaster.
        if (talkMaster.delay == 0f)
        {
            StartTextAnimation(talkMaster);
        }
        else
        {
            _talkMaster = talkMaster;
            _actionStartTimer = talkMaster.delay;
        }
    }

    private void StartTextAnimation(TalkMaster talkMaster)
    {
        // A text_size of 0 keeps the font size already set on the text.
        if (talkMaster.text_size != 0)
        {
            text.fontSize = talkMaster.text_size;
        }
        text.text = talkMaster.body;
        //開始時は透明に、完了済みのアニメーションがあるとその情報が残る可能性あるので、最初に行う
        text.alpha = 0;

        // The animator is created once per object and reused for later lines.
        if (_tmproAnimator == null)
        {
            _tmproAnimator = new DOTweenTMPAnimator(text);
        }
        
        //1文字ずつ初期状態を設定
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            _tmproAnimator.DOFadeChar(i, 0f, 0);
            _tmproAnimator.DOScaleChar(i, .5f, 0f);
        }
        
        //文字を順にフェードインさせていく
        float delayInterval = 0.4f / _tmproAnimator.textInfo.characterCount;
        // A text_alpha of 0 means full opacity.
        var targetAlpha = talkMaster.text_alpha == 0 ? 1 : talkMaster.text_alpha;
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            var sequence = DOTween.Sequence()
                .Append(_tmproAnimator.DOFadeChar(i, targetAlpha, 0.4f).SetEase(Ease.Linear))
                .Join(_tmproAnimator.DOScaleChar(i, 1f, .4f).SetEase(Ease.OutBack))
                .SetDelay(delayInterval * i);
            
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(sequence);
            _textDispAnimationList.Add(sequence);
        }
                    
        //テキスト表示アニメーション
        selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, 450f);
        //出現SE
        AudioManager.Instance.PlaySe("word_drop");
        // The drop moves at 200 units per second: a pos_to_y of 50 gives (450 - 50) / 200 = 2
        // seconds.
        var moveTween = selfRectTransform
            .DOLocalMove(new Vector3(talkMaster.pos_to_x, talkMaster.pos_to_y),
                (450f - talkMaster.pos_to_y) / 200f)
            .SetEase(Ease.OutQuart)
            .OnComplete(() =>
            {
                //消すのは、点滅モードの時に消えたように見えるので点滅できなくなるから
                if (!_startDisappearing)
                {
                    //点滅
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(selfRectTransform.DOLocalMove(
                            new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y), talkMaster.duration)
                        .SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo));
                }
            });
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(moveTween);
                
        // Sets the starting angle on the child; the rotation tween below turns it a full 360
        // degrees every rotate_speed seconds.
        childRectTransform.rotation = Quaternion.Euler(0, 0, talkMaster.angle);
                
        //回転
        if (talkMaster.rotate_speed != 0)
        {
            var rotateTween = childRectTransform
                .DOLocalRotate(new Vector3(0, 0, 360f), talkMaster.rotate_speed, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Restart);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(rotateTween);
        }
                
        //振動
        if (talkMaster.shake_strengs != 0)
        {
            // The shake runs once over duration with 20 vibrations; a strength of 0 skips it.
            var shakeTween =
                childRectTransform.DOShakePosition(talkMaster.duration, talkMaster.shake_strengs, 20);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(shakeTween);
        }
    }

    /// <summary>
    /// フェードアウトして消える
    /// </summary>
    public void Hide()
    {
        // Set first so that a drop finishing during the fade does not start the looping movement.
        _startDisappearing = true;
        float duration = 0.5f;
        if (_tmproAnimator != null)
        {
            for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
            {
                _tmproAnimator.DOFadeChar(i, 0, duration).SetEase(Ease.Linear);
            }
        }
        
        // Destroyed after the same 0.5 seconds as the fade, whether or not the animator exists.
        InstantTimer.Instance.Wait(duration, () =>
        {
            Destroy(gameObject);
        });
    }
}
