/*
 * Flashes a tinted full-screen cover briefly over the scene. The canvas comes from Resources and
 * is kept in a static field while a flash plays. It is destroyed when that flash's sequence ends,
 * so the next flash instantiates a fresh one. Each overload reaches the two-argument
 * ShowFlashCover, which defaults to white and 0.2 seconds, and only the latest flash sequence is
 * tracked. ReadyCover shows the cover opaque dark gray without starting a sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FlashCover : MonoBehaviour
{
    public enum FADE_COLOR
    {
        BLACK,WHITE,RED,TRUE_BLACK
    }
    const string PREFAB_PATH = "Prefab/ui/FlashCanvas"; //フェードインアウト用Canvasのパス
    static GameObject _activeFlashCoverObj = null; //アクティブシーンにあるフェードのオブジェクト
    static Sequence _activeFlashSequence = null; //再生中のフラッシュ
    const float DEFAULT_DURATION = 0.2f; //1フェードにかける時間

    public static GameObject GetFlashCoverPrefab()
    {
        return Resources.Load<GameObject>(PREFAB_PATH);
    }

    public static GameObject InstantiateFlashCover()
    {
        return Instantiate(GetFlashCoverPrefab());
    }

    /// <summary>
    /// フラッシュされるCanvasを生成し、フラッシュさせる
    /// </summary>
    public static Tween  ShowFlashCover()
    {
        return ShowFlashCover(FADE_COLOR.WHITE, DEFAULT_DURATION);
    }
    /// <summary>
    /// フラッシュされるCanvasを生成し、フラッシュさせる
    /// </summary>
    public static Tween ShowFlashCover(FADE_COLOR flashColor)
    {
        return ShowFlashCover(flashColor, DEFAULT_DURATION);
    }
    /// <summary>
    /// フラッシュされるCanvasを生成し、フラッシュさせる
    /// </summary>
    public static Tween ShowFlashCover(float duration)
    {
        return ShowFlashCover(FADE_COLOR.WHITE, duration);
    }
    /// <summary>
    /// フラッシュされるCanvasを生成し、フラッシュさせる
    /// </summary>
    /// <param name="flashColor">フラッシュの色</param>
    /// <param name="duration">f.Dフラッシュにかかる時間</param>
    public static Tween ShowFlashCover(FADE_COLOR flashColor,float duration)
    {
        // After the sequence's Destroy, Unity's null check reports this field as null, which makes
        // this line create a new instance.
        if (_activeFlashCoverObj == null) _activeFlashCoverObj = FlashCover.InstantiateFlashCover();
        Image fadeObjImage = _activeFlashCoverObj.GetComponentInChildren<Image>();
        float fromAlpha = 0f;
        // A flash peaks at 30% opacity, so the scene stays visible through it.
        var toAlpha = 0.3f;
        Color coverColor;
        switch (flashColor)
        {
            case (FADE_COLOR.WHITE):
                coverColor = new Color(1f,1f,1f);
                break;
            case (FADE_COLOR.BLACK):
                coverColor = new Color(0.11f,0.11f,0.11f);
                break;
            case (FADE_COLOR.RED):
                coverColor = new Color(1f,0.2f,0.2f);
                break;

            case (FADE_COLOR.TRUE_BLACK):
                coverColor = Color.black;
                break;
            // Not reached by any named value; any other value gets the same dark gray as BLACK.
            default:
                coverColor = new Color(0.11f,0.11f,0.11f);
                break;
        }
        fadeObjImage.color = ColorGetter.GetAlphaChangedColor(coverColor, fromAlpha);

        // A flash still running stops here, so its end does not destroy the canvas this one uses.
        _activeFlashSequence?.Kill();
        var sequence = DOTween.Sequence();
        // The rise takes half the duration and the fall the full duration, so a flash lasts 1.5
        // times it: with the 0.2 default, 0.1 seconds up and 0.2 down, 0.3 in all.
        sequence.Append(fadeObjImage.DOFade(toAlpha, duration / 2f))
        .Append(fadeObjImage.DOFade(fromAlpha, duration))
        .OnComplete(() => Destroy(_activeFlashCoverObj));
        _activeFlashSequence = sequence;
        return sequence;
    }

    public static void ReadyCover()
    {
        if (_activeFlashCoverObj == null) _activeFlashCoverObj = FlashCover.InstantiateFlashCover();

        Image fadeObjImage = _activeFlashCoverObj.GetComponentInChildren<Image>();

        float fromAlpha = 1f;
        Color coverColor = new Color(0.11f, 0.11f, 0.11f);
        fadeObjImage.color = ColorGetter.GetAlphaChangedColor(coverColor, fromAlpha);
    }
}
