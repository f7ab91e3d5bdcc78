/*
 * Runs two endless tween loops: the heart bounces up to 1.05 scale and back each second, and a
 * flash jumps to (70,-70), then after 3 s sweeps to (-70,70).
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ハート演出
/// </summary>
public class HeartAnimation : MonoBehaviour {
    public RectTransform selfRect;
    public RectTransform flashRect;

    // Use this for initialization
    void Start () {
        DOTween.Sequence().Append(selfRect.DOScale(1.05f, 0.8f).SetEase(Ease.OutBounce)).Append(selfRect.DOScale(1, 0.2f)).SetLoops(-1);
        float flashPos = 70;
        DOTween.Sequence().Append(flashRect.DOLocalMove(new Vector3(flashPos,-flashPos), 0)).Append(flashRect.DOLocalMove(new Vector3(-flashPos, flashPos), 1).SetDelay(3)).SetLoops(-1);
    }

}
