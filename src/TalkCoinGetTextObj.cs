/*
 * Shows a "+N" coin pickup label that floats 70 units up over one second, fades out over its last
 * 0.2 s from 0.8 s on, and then destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class TalkCoinGetTextObj : MonoBehaviour
{
    public RectTransform selfRect;
    public TMP_Text text;
 

    public void StartMove(Vector3 pos,int coinNum) {

        text.text = "+"+ coinNum;

        selfRect.localPosition = pos;

        float moveDuration = 1.0f;
        float fadeDelay = 0.8f;


        selfRect.DOLocalMoveY(pos.y + 70, moveDuration).SetEase(Ease.OutQuad);
        // Fade time is 1.0 - 0.8 = 0.2 s after a 0.8 s delay, so the fade and the move finish
        // together.
        text.DOFade(0, moveDuration - fadeDelay).SetEase(Ease.OutQuad).SetDelay(fadeDelay).OnComplete((() =>
        {
            Destroy(this.gameObject);
        }));

    }


}
