/*
 * Flies one UI coin from a start point to a goal after a delay set by its index, then plays a
 * pickup sound, runs the callback and destroys itself.
 */
using UnityEngine;

using DG.Tweening;

public class CoinMoveObj : MonoBehaviour {
    public RectTransform selfRect;

    public void StartMove(int index,int totalAddCount, Vector2 startPos, Vector2 goalPos, System.Action callback)
    {
        selfRect.position = startPos;
        // Keeps the local z at 0 after the world position was set from a 2D point.
        selfRect.localPosition = new Vector3(selfRect.localPosition.x, selfRect.localPosition.y, 0);
        selfRect.DOScale(0, 0);
        const float WAIT_SPAN = 0.05f;
        // Pitch rises with index: with totalAddCount 10, index 5 plays at 1.5.
        float sePitch = 1 + (1.0f / totalAddCount) * index;
        InstantTimer.Instance.Wait(index* WAIT_SPAN, () =>
        {
            selfRect.DOScale(1, 0.1f).SetEase(Ease.OutQuad);
            // Speed-based, so 2000 is units per second rather than a duration.
            selfRect.DOLocalMove(goalPos, 2000, false).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(()=> {
                AudioManager.Instance.PlaySeWithPitch("coin_get_soft", sePitch);
                callback();
                GameObject.Destroy(gameObject);
            });
        });
    }
}
