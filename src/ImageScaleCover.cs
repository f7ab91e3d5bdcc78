/*
 * Covers or uncovers the screen by scaling an icon image between 0 and 50 times its size. One
 * canvas instance holding this component is created from Resources on first use and kept in a
 * static field. A new Show kills the previous scale tween without completing it, so that tween's
 * callback does not run. The overloads default the position to Vector2.zero and the duration to
 * 0.7 seconds.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class ImageScaleCover : MonoBehaviour
{
    /// <summary>
    /// 大きくなるのがフェードイン、小さくなるのがフェードアウト
    /// </summary>
    public enum FADE_TYPE
    {
        FADE_IN,FADE_OUT
    }
    const string PREFAB_PATH = "Prefab/ui/ImageScaleCoverCanvas"; //フェードインアウト用Canvasのパス
    static GameObject _activeImageScaleCoverObj = null; //アクティブシーンにあるフェードのオブジェクト

    /// <summary>
    /// Icon that Show rotates, moves, scales and gives a sprite loaded by name.
    /// </summary>
    public Image iconImage;

    static GameObject GetImageScaleCoverPrefab()
    {
        return Resources.Load<GameObject>(PREFAB_PATH);
    }

    static GameObject InstantiateImageScaleCover()
    {
        return Instantiate(GetImageScaleCoverPrefab());
    }
    public static Tweener Show(string iconName,FADE_TYPE fadeType,Action callback = null)
    {
        return Show(iconName,fadeType,Vector2.zero,callback);
    }
    public static Tweener Show(string iconName,FADE_TYPE fadeType,float duration,Action callback = null)
    {
        return Show(iconName,fadeType,Vector2.zero,duration,callback);
    }
    public static Tweener Show(string iconName,FADE_TYPE fadeType,Vector2 pos,Action callback = null)
    {
        return Show(iconName,fadeType,pos, 0.7f, callback);
    }
    static Tween _activeImageScaleCoverTween = null;
    public static Tweener Show(string iconName,FADE_TYPE fadeType,Vector2 pos,float duration,Action callback = null)
    {
        if (_activeImageScaleCoverObj == null)
        {
            //アクティブなキャンバスが存在してなかったら生成する
            _activeImageScaleCoverObj = ImageScaleCover.InstantiateImageScaleCover();
        }
        else if (_activeImageScaleCoverTween != null)
        {
            _activeImageScaleCoverTween.Kill(false);
        }

        ImageScaleCover imageScaleCover = _activeImageScaleCoverObj.GetComponent<ImageScaleCover>();

        // A name containing "@flip" mirrors the icon with a 180 degree Y rotation, and the marker
        // is dropped before the sprite lookup, so "cat@flip" loads Sprites/Icon/cat.
        if (iconName.Contains("@flip"))
        {
            imageScaleCover.iconImage.rectTransform.DORotate(new Vector3(0f, 180f, 0f), 0f);
            iconName = iconName.Replace("@flip", "");
        }
        else
        {
            imageScaleCover.iconImage.rectTransform.DORotate(new Vector3(0f, 0f, 0f), 0f);
        }

        imageScaleCover.iconImage.sprite = Resources.Load<Sprite>("Sprites/Icon/" + iconName);
        imageScaleCover.iconImage.rectTransform.localPosition = pos;
        
        const float SCALE_FACTOR = 50f;

        float fromScale = (fadeType == FADE_TYPE.FADE_IN) ? 0f : SCALE_FACTOR;
        float toScale = (fadeType == FADE_TYPE.FADE_IN) ? SCALE_FACTOR : 0f;

        // The start scale is set with a zero-length tween before the object is shown and the real
        // tween begins.
        imageScaleCover.iconImage.rectTransform.DOScale(fromScale, 0f);

        imageScaleCover.gameObject.SetActive(true);

        var tweener = imageScaleCover.iconImage.rectTransform.DOScale(toScale, duration).SetEase(Ease.OutQuad).OnComplete(
            () =>
            {
                // After growing to full size, the whole cover is hidden; a FADE_OUT leaves it
                // active at scale 0.
                if (fadeType == FADE_TYPE.FADE_IN)
                {
                    imageScaleCover.gameObject.SetActive(false);
                }
                if(callback != null) callback();
            }
        );
        _activeImageScaleCoverTween = tweener;
        return tweener;
    }

    public static void ReadyCover()
    {
        if (_activeImageScaleCoverObj == null) _activeImageScaleCoverObj = ImageScaleCover.InstantiateImageScaleCover();

        ImageScaleCover imageScaleCover = _activeImageScaleCoverObj.GetComponent<ImageScaleCover>();

        // Only resets the icon scale to 0; the cover's active state is left as it is.
        imageScaleCover.iconImage.rectTransform.DOScale(0f, 0f);
    }
}
