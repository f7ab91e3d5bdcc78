/*
 * Shows a scrolling credit list on top of the settings menu and destroys itself when closed. Show
 * stores the close callback and enables input; Update closes on decide or cancel and scrolls while
 * up or down is held; clicking the close row also closes. Closing runs the callback, which lets
 * the parent menu reappear.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class ConfigCreditCanvas : MonoBehaviour
{
    private static string prefabPath = "Prefab/ui/ConfigCreditCanvas";
    public Text creditText;

    public GameObject bgObj;
    public ScrollRect scrollRect;
    public ConfigMenu closeConfigMenu;

    private Action _closeCallback;

    private bool _isButtonAvailable = false;

    public static ConfigCreditCanvas CreateInstance()
    {
        var prefab = Resources.Load(prefabPath) as GameObject;
        var instantiate = Instantiate(prefab);
        return instantiate.GetComponent<ConfigCreditCanvas>();
    }

    public static void SimpleShow(Action callback = null)
    {
        var childComponent = CreateInstance();
        childComponent.Show(callback);
    }

    void Awake()
    {
        var canvas = GetComponent<Canvas>();
        var uiCameraData = Camera.main.GetUniversalAdditionalCameraData();
        foreach (var camera in uiCameraData.cameraStack)
        {
            if (camera.tag != "UICamera")
            {
                continue;
            }

            canvas.worldCamera = camera;
            break;
        }

        canvas.sortingLayerName = "ui_config";
    }

    void Start()
    {
        // 1 is the top of the list in ScrollRect's normalized vertical position.
        scrollRect.verticalNormalizedPosition = 1;
        closeConfigMenu.OnClickedByMouse += OnHideConfigMenuClickedByMouse;
    }

    void Update()
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE) || InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL))
        {
            AudioManager.Instance.PlaySe("decide42", 1);
            Hide();
            return;
        }

        // Up and down are separate checks on held keys, so holding both in one frame cancels the
        // movement.
        if (InputWrapper.Instance.GetKeyPressing(InputWrapper.KEY_TYPE.UP))
        {
            ExecCreditListScroll(true);
        }

        if (InputWrapper.Instance.GetKeyPressing(InputWrapper.KEY_TYPE.DOWN))
        {
            ExecCreditListScroll(false);
        }
    }

    public void Show(Action callback = null)
    {
        _closeCallback = callback;

        _isButtonAvailable = true;
    }

    private void Hide()
    {
        // Blocks further input before the callback runs and before the object is destroyed at the
        // end of the frame.
        _isButtonAvailable = false;

        _closeCallback?.Invoke();
        Destroy(gameObject);
    }

    private void OnHideConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        AudioManager.Instance.PlaySe("decide42", 1);
        Hide();
    }

    /// <summary>
    /// Scrolls at about 750 units per second, converted to normalized units, e.g. content 2250 high
    /// in a 750 viewport gives 750 / 1500 = 0.5 per second, so about two seconds from top to
    /// bottom; the result is clamped to 0..1.
    /// </summary>
    private void ExecCreditListScroll(bool isUp)
    {
        var allListSize = scrollRect.content.rect.height;
        var listSizeViewMode = scrollRect.viewport.rect.height;
        var scrollAmounts = 750 / (allListSize - listSizeViewMode) * Time.deltaTime;
        if (!isUp)
        {
            scrollAmounts = -scrollAmounts;
        }

        var nextPos = scrollRect.verticalNormalizedPosition + scrollAmounts;
        nextPos = Mathf.Clamp(nextPos, 0, 1);
        scrollRect.verticalNormalizedPosition = nextPos;
    }
}
