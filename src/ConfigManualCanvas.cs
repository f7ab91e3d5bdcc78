/*
 * Shows a controls-manual overlay loaded from a Resources prefab, and closes it on a key press or
 * a click on its close entry. The static helpers instantiate the prefab and then call Show, which
 * stores the close callback; SimpleShowOnlyAction first hides the listed non-action entries. Awake
 * binds the canvas to the UI camera, and Start picks which ability entries appear from saved
 * status levels. Every close path goes through Hide, which clears the input flag, runs the
 * callback and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class ConfigManualCanvas : MonoBehaviour
{
    /// <summary>
    /// Resources path of the prefab; CreateInstance expects the prefab's root object to carry this
    /// component.
    /// </summary>
    private static string prefabPath = "Prefab/ui/ConfigManualCanvas";
    public GameObject slowMenuObj;
    public GameObject skipMenuObj;

    // e.g. superslow, skip
    public List<GameObject> notActionMenuObjList;
    public RectTransform contentNodeRect;
    public ConfigMenu closeConfigMenu;
    private Action _closeCallback;
    /// <summary>
    /// Gates both the key handling in Update and the mouse close handler.
    /// </summary>
    private bool _isButtonAvailable;

    public static ConfigManualCanvas CreateInstance()
    {
        GameObject instantiateObj = UnityEngine.Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
        return instantiateObj.GetComponent<ConfigManualCanvas>();
    }

    public static void SimpleShow(Action callback = null)
    {
        CreateInstance().Show(callback);
    }

    public static void SimpleShowOnlyAction(Action callback = null)
    {
        var canvas = CreateInstance();
        canvas.HideNotActionMenus();
        canvas.Show(callback);
    }

    private void Awake()
    {
        // Sets the canvas camera to the first camera tagged UICamera in the main camera's URP
        // stack, leaving it unchanged if none has that tag, and puts the canvas on the ui_config
        // sorting layer.
        Canvas canvas = GetComponent<Canvas>();

        // cameraStackを無視すればbackgroundカメラだけが取れるので回避
        foreach (Camera camera in Camera.main.GetUniversalAdditionalCameraData().cameraStack)
        {
            if (camera.tag == "UICamera")
            {
                canvas.worldCamera = camera;
                break;
            }
        }

        canvas.sortingLayerName = "ui_config";
    }

    void Start()
    {
        // An entry is shown only when its saved status level is above zero: level 0 hides it and
        // level 1 shows it.
        bool isSuperSlowMotionAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.SLOW) > 0;
        slowMenuObj.SetActive(isSuperSlowMotionAvailable);
        bool isSkipAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.FAST_FORWARD) > 0;
        skipMenuObj.SetActive(isSkipAvailable);

        // The handler checks _isButtonAvailable too, so a click after Hide has started does
        // nothing.
        closeConfigMenu.OnClickedByMouse += OnHideConfigMenuClickedByMouse;

        _isButtonAvailable = true;
    }

    void Update()
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        // Decide, cancel and start all close; a frame with several of them pressed closes once.
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            AudioManager.Instance.PlaySe("decide42");
            Hide();
        }
        else if(InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL))
        {
            AudioManager.Instance.PlaySe("decide42");
            Hide();
        }
        else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.START))
        {
            AudioManager.Instance.PlaySe("decide42");
            Hide();
        }
    }

    public void Show(Action callback = null)
    {
        _closeCallback = callback;
        _isButtonAvailable = true;
    }

    private void HideNotActionMenus()
    {
        foreach (var obj in notActionMenuObjList)
        {
            obj.SetActive(false);
        }
        // Keeps the x position and sets the content's local y to -150 for the shortened list.
        contentNodeRect.localPosition = new Vector2(contentNodeRect.localPosition.x, -150);
    }

    private void OnHideConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        AudioManager.Instance.PlaySe("decide42");
        Hide();
    }

    private void Hide()
    {
        // Cleared before the callback and Destroy, so a key or click that arrives before Unity
        // removes the object at the end of the frame cannot close it a second time.
        _isButtonAvailable = false;
        _closeCallback?.Invoke();
        Destroy(gameObject);
    }
}
