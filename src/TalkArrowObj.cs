/*
 * Flies one arrow sprite from a fixed start point to a goal, faster at higher arrow-speed levels,
 * and runs a callback when it lands.
 */
using UnityEngine;
using DG.Tweening;

public class TalkArrowObj : MonoBehaviour
{
    public RectTransform selfRect;
    public void ExecArrowMove(int arrowSpeedLv, Vector2 goalPos, System.Action callback)
    {

        Vector2 startPos = new Vector3(800,-500);
        selfRect.localPosition = startPos;
        // Points the sprite's up axis along the flight path.
        selfRect.rotation = Quaternion.FromToRotation(Vector3.up, goalPos - startPos);
        selfRect.localScale = new Vector3(4,8,1);

        AudioManager.Instance.PlaySe("gun");

        // Duration grows with distance and is then divided by the speed factor; a distance of 1000
        // gives 0.25 + 0.2 = 0.45 s, and at level 2 that becomes 0.225 s.
        float moveDuration = 0.25f + Vector2.Distance(goalPos, startPos) / (1000f * 5);
        moveDuration = moveDuration / (arrowSpeedLv * 0.5f + 1);


        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(selfRect.DOAnchorPos(goalPos, moveDuration).SetEase(Ease.InQuad));
        // Only the scale tween carries the callback; it shares the move's duration, so both end
        // together.
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(selfRect.DOScale(new Vector3(1.5f, 1.5f, 1), moveDuration).SetEase(Ease.InQuad).OnComplete(() => { callback(); }));

    }

    public void Destroy() {
        Destroy(this.gameObject);
    }
}
