/*
 * Pops a heart out by a random offset, then curves it to a goal after a delay of 0.15 per index,
 * then calls back and destroys itself.
 */
using UnityEngine;

using DG.Tweening;

public class HeartMoveObj: MonoBehaviour {
    public RectTransform selfRect;

    public void StartMove(int index,Vector2 startPos, Vector2 goalPos, System.Action callback)
    {
        selfRect.position = startPos;
        selfRect.localPosition = new Vector3(selfRect.localPosition.x, selfRect.localPosition.y, 0);
        selfRect.DOScale(0, 0);
        const float WAIT_SPAN = 0.15f;
        InstantTimer.Instance.Wait(index* WAIT_SPAN, () =>
        {
            AudioManager.Instance.PlaySeWithPitch("heart_move", 1 + 0.2f * index);

            // x and y are drawn from [-1,-0.1) with z 1, and the offset is normalised to length
            // 230: (-1,-1,1) gives about (-133,-133,133), added to the current local position.
            Vector3 randomUpPos = new Vector3(Random.Range(-1, -0.1f), Random.Range(-1, -0.1f), 1).normalized * 230;
            selfRect.DOScale(1, 0.2f).SetEase(Ease.OutBack);
            selfRect.DOLocalMove(randomUpPos, 0.2f).SetRelative(true).SetEase(Ease.OutQuad).OnComplete(()=> {

                // x eases InQuad and y OutQuad over the same 0.7 s, which bends the path; only the
                // y tween's completion calls back.
                selfRect.DOLocalMoveX(goalPos.x, 0.7f).SetEase(Ease.InQuad);
                selfRect.DOLocalMoveY(goalPos.y, 0.7f).SetEase(Ease.OutQuad).OnComplete(()=> {
                    callback();

                    GameObject.Destroy(gameObject);
                });
            });

        });
        
    }
}
