/*
 * Fades a full-screen cover image in or out over the scene. The cover canvas is loaded from
 * Resources and instantiated on first use, then kept in a static field for later calls. Each
 * overload passes its arguments to the four-argument ShowFadeCover, filling in black and a 0.5
 * second default. That method sets the image's start color and alpha at once, then tweens only the
 * alpha and returns the tweener so callers can chain or kill it. ReadyCover puts the cover up
 * fully opaque without a tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class FadeCover : MonoBehaviour
{
    public enum FADE_TYPE
    {
        FADE_IN, FADE_OUT
    }
    public enum FADE_COLOR
    {
        BLACK, WHITE, RED, TRUE_BLACK
    }
    const string PREFAB_PATH = "Prefab/ui/FadeCanvas"; //フェードインアウト用Canvasのパス
    static GameObject _activeFadeCoverObj = null; //アクティブシーンにあるフェードのオブジェクト
    const float DEFAULT_DURATION = 0.5f; //1フェードにかける時間

    public static GameObject GetFadeCoverPrefab()
    {
        return Resources.Load<GameObject>(PREFAB_PATH);
    }

    public static GameObject InstantiateFadeCover()
    {
        return Instantiate(GetFadeCoverPrefab());
    }

    /// <summary>
    /// フェードされるCanvasを生成し、フェードインを始める
    /// </summary>
    /// <param name="callback">フェード終了時コールバック</param>
    public static Tweener ShowFadeCover(FADE_TYPE fadeType, Action callback = null)
    {
        return ShowFadeCover(fadeType, FADE_COLOR.BLACK, DEFAULT_DURATION, callback);
    }
    /// <summary>
    /// フェードされるCanvasを生成し、フェードインを始める
    /// </summary>
    public static Tweener ShowFadeCover(FADE_TYPE fadeType, FADE_COLOR fadeColor, Action callback = null)
    {
        return ShowFadeCover(fadeType, fadeColor, DEFAULT_DURATION, callback);
    }
    /// <summary>
    /// フェードされるCanvasを生成し、フェードインを始める
    /// </summary>
    public static Tweener ShowFadeCover(FADE_TYPE fadeType, float duration, Action callback = null)
    {
        return ShowFadeCover(fadeType, FADE_COLOR.BLACK, duration, callback);
    }
    /// <summary>
    /// フェードされるCanvasを生成し、フェードインを始める
    /// </summary>
    /// <param name="fadeType">フェードインorアウト</param>
    /// <param name="fadeColor">フェードのキャンバスの色</param>
    /// <param name="duration">f.Dフェードにかかる時間</param>
    /// <param name="callback">フェード終了時コールバック</param>
    public static Tweener ShowFadeCover(FADE_TYPE fadeType,FADE_COLOR fadeColor,float duration, Action callback = null)
    {

        // Unity's null check also treats a destroyed canvas as null, so a canvas removed with its
        // scene is built again here.
        if (_activeFadeCoverObj == null) _activeFadeCoverObj = FadeCover.InstantiateFadeCover();

        Image fadeObjImage = _activeFadeCoverObj.GetComponentInChildren<Image>();

        // FADE_IN runs alpha 1 to 0, uncovering the scene; FADE_OUT runs 0 to 1, hiding it.
        float fromAlpha = (fadeType == FADE_TYPE.FADE_IN) ? 1f : 0f;
        float toAlpha = (fadeType == FADE_TYPE.FADE_IN) ? 0f : 1f;
        Color coverColor;
        switch (fadeColor)
        {
            case FADE_COLOR.RED:
                coverColor = new Color(1f, 0.2f, 0.2f);
                break;
            case FADE_COLOR.WHITE:
                coverColor = new Color(1f, 1f, 1f);
                break;
            case FADE_COLOR.TRUE_BLACK:
                coverColor = Color.black;
                break;
            // Any unlisted value falls through to the BLACK case, a dark gray of 0.11 per channel;
            // pure black is TRUE_BLACK.
            default:
            case FADE_COLOR.BLACK:
                coverColor = new Color(0.11f, 0.11f, 0.11f);
                break;
        }
        fadeObjImage.color = ColorGetter.GetAlphaChangedColor(coverColor, fromAlpha);

        var tweener = fadeObjImage.DOFade(toAlpha, duration).OnComplete(
            () =>
            {
                // The callback is optional; without one the tween still completes normally.
                if(callback != null) callback();
            }
        );

        return tweener;
    }

    public static void ReadyCover()
    {
        if (_activeFadeCoverObj == null) _activeFadeCoverObj = FadeCover.InstantiateFadeCover();

        Image fadeObjImage = _activeFadeCoverObj.GetComponentInChildren<Image>();

        // Same dark gray and alpha 1 as the first frame of a BLACK FADE_IN, so such a fade can
        // start from here without a visible jump.
        float fromAlpha = 1f;
        Color coverColor = new Color(0.11f, 0.11f, 0.11f);
        fadeObjImage.color = ColorGetter.GetAlphaChangedColor(coverColor, fromAlpha);
    }
}
