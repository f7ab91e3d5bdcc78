/*
 * Headshot label that pops in when spawned and destroys itself on Hide. It is hidden at zero scale
 * until a 0.7 s delay, then plays a sound, snaps to 3.5x scale and eases back to 1x in 0.2 s.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class TalkHeadShotEffect : MonoBehaviour
{
    public TMP_Text text;

    /// <summary>
    /// Zero scale keeps the label invisible before Start's delay ends.
    /// </summary>
    private void Awake() {
        text.rectTransform.localScale = Vector3.zero;
    }

    void Start()
    {
        text.rectTransform.DOLocalMoveY(55,0);

        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(InstantTimer.Instance.Wait(0.7f, () => {
            AudioManager.Instance.PlaySe("headshot", 1f);
            text.rectTransform.DOScale(3.5f, 0);
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(text.rectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack).OnComplete(() => {
            }));
        }));
        
    }
    
    /// <summary> エフェクト終了処理 </summary>
    public void Hide() {
        // The whole GameObject is destroyed only after the 0.3 s fade completes.
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(text.DOFade(0, 0.3f).OnComplete(() => { Destroy(this.gameObject);}));    
    }
}
