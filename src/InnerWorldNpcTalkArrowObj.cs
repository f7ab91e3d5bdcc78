/*
 * Fires an arrow from the fixed local point (-800, -500) to a goal, rotated so its up axis points
 * at the goal, and shrinks it from (4, 8) to 1.5 as it flies. The callback runs when the scale
 * tween completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InnerWorldNpcTalkArrowObj : MonoBehaviour
{
    public RectTransform selfRect;

    // 矢印を指定した座標まで飛ばす
    public void ExecArrowMove(Vector2 goalPos, System.Action callback)
    {
        var initPos = new Vector3(-800, -500);

        selfRect.localPosition = initPos;

        selfRect.rotation = Quaternion.FromToRotation(Vector3.up, goalPos - (Vector2)initPos);

        selfRect.localScale = new Vector3(4, 8, 1);

        AudioManager.Instance.PlaySe("gun");

        // A fixed 0.25 seconds plus 1 second per 5000 units of distance. For example, a goal at
        // the origin is about 943 units away, giving about 0.44 seconds.
        float duration = 0.25f + Vector2.Distance(goalPos, initPos) / 5000f;

        selfRect.DOAnchorPos(goalPos, duration).SetEase(Ease.InQuad);

        selfRect
            .DOScale(new Vector3(1.5f, 1.5f, 1), duration)
            .SetEase(Ease.InQuad)
            .OnComplete(() =>
            {
                callback();
            });
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
