/*
 * Builds and drives a pause menu loaded from a Resources prefab. It lists RESTART, MANUAL and
 * CANCEL as ConfigMenu items, plus BACK_TO_MAP outside the inner-world special battle, and keys or
 * the mouse move a cursor to pick one. SimpleShow instantiates the canvas and calls Show at once,
 * so the callback is stored before Start builds the items. CANCEL reports through the callback and
 * destroys the canvas, and MANUAL hides it behind the manual screen and restores it on return.
 * RESTART and BACK_TO_MAP only report, leaving the canvas up with input off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class TalkPauseCanvas : MonoBehaviour
{
    /// <summary>
    /// Parallel to _currentMenuTypes: an item's index here is the index of its menu type there.
    /// </summary>
    private List<ConfigMenu> _configMenus = new List<ConfigMenu>();
    List<MENU_TYPE> _currentMenuTypes = new List<MENU_TYPE>();
    public GameObject bgObj;
    public RectTransform contentNode;
    public GameObject menuObjPrefab;
    public RectTransform cursorRect = null;

    private Action<MENU_TYPE> _closeCallback = null;

    private int _selectedIndex = 0;
    /// <summary>
    /// Gates both keys and mouse. It is turned off while a choice is carried out or the manual is
    /// open.
    /// </summary>
    private bool _isButtonAvailable = false;

    private static string prefabPath = "Prefab/ui/TalkPauseCanvas";

    public enum MENU_TYPE
    {
        RESTART,
        BACK_TO_MAP,
        MANUAL,
        CANCEL,
    }

    public static TalkPauseCanvas CreateInstance()
    {
        var prefab = Resources.Load(prefabPath);
        return Instantiate((GameObject)prefab).GetComponent<TalkPauseCanvas>();
    }

    public static void SimpleShow(Action<MENU_TYPE> callback = null)
    {
        var canvas = CreateInstance();
        canvas.Show(callback);
    }

    private void Awake()
    {
        var canvas = GetComponent<Canvas>();
        // Uses the first camera in the main camera's URP stack tagged UICamera. If none matches,
        // worldCamera keeps its prefab value.
        foreach (var camera in Camera.main.GetUniversalAdditionalCameraData().cameraStack)
        {
            if (camera.tag == "UICamera")
            {
                canvas.worldCamera = camera;

                break;
            }
        }

        canvas.sortingLayerName = "ui_config";
    }

    private void Start()
    {
        ReadyConfigMenu();
        _selectedIndex = 0;
        UpdateSelectedCursorObj();
        _isButtonAvailable = true;
    }

    private void Update()
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            AudioManager.Instance.PlaySe("decide42");
            ExecDecide();
        }
        else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            // Up wraps from the first item to the last: with four items index 0 becomes 3, and
            // with BACK_TO_MAP left out it becomes 2.
            _selectedIndex--;
            if (_selectedIndex < 0)
            {
                _selectedIndex = _configMenus.Count - 1;
            }

            AudioManager.Instance.PlaySe("cursor8");
            UpdateSelectedCursorObj();
        }
        else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
        {
            _selectedIndex++;
            if (_selectedIndex >= _configMenus.Count)
            {
                _selectedIndex = 0;
            }

            AudioManager.Instance.PlaySe("cursor8");
            UpdateSelectedCursorObj();
        }
        else if ((InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL) ||
                  InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.START)))
        {
            AudioManager.Instance.PlaySe("decide42");
            // Input is turned off before the callback runs, so this canvas ignores further keys
            // until it is destroyed.
            _isButtonAvailable = false;

            _closeCallback?.Invoke(MENU_TYPE.CANCEL);
            Close();
        }
    }

    void ReadyConfigMenu()
    {
        _currentMenuTypes = new List<MENU_TYPE>();
        // Enum.GetValues yields the declared order, so the items appear as RESTART, BACK_TO_MAP,
        // MANUAL, CANCEL.
        foreach (MENU_TYPE configType in Enum.GetValues(typeof(MENU_TYPE)))
        {
            //インナーワールド特殊バトルではマップに戻る項目を出さない
            if (configType == MENU_TYPE.BACK_TO_MAP && TalkModeCommonManager._isInnerWorldSpecialTalkBattle)
            {
                continue;
            }

            _currentMenuTypes.Add(configType);
        }

        _configMenus = new List<ConfigMenu>();
        foreach (var configType in _currentMenuTypes)
        {
            // Each item is created under contentNode in list order, and its mouse events are wired
            // back to this canvas.
            var configMenu = Instantiate(menuObjPrefab, contentNode).GetComponent<ConfigMenu>();
            configMenu.OnSelectedByMouse += OnConfigMenuSelectedByMouse;
            configMenu.OnClickedByMouse += OnConfigMenuClickedByMouse;

            configMenu.SetText(GetMenuText(configType));

            _configMenus.Add(configMenu);
        }
    }

    void OnConfigMenuSelectedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        // Hovering the already selected item does nothing, so the cursor sound is not replayed.
        if (_selectedIndex == _configMenus.IndexOf(configMenu))
        {
            return;
        }

        _selectedIndex = _configMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8");
        UpdateSelectedCursorObj();
    }

    private void OnConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        // A click on an item that is not selected only selects it; a second click on the same item
        // then decides.
        if (_selectedIndex != _configMenus.IndexOf(configMenu))
        {
            OnConfigMenuSelectedByMouse(configMenu);
            return;
        }

        AudioManager.Instance.PlaySe("decide42");
        ExecDecide();
    }

    /// <summary>
    ///  ConfigCanvasのやつをコピペ+αだよ
    /// </summary>
    /// <param name="configType"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    string GetMenuText(MENU_TYPE configType)
    {
        var displayName = "";
        switch (configType)
        {
            case MENU_TYPE.RESTART:
                displayName = StringMasterManager.Instance.Get("PAUSE_RESTART");
                break;
            case MENU_TYPE.BACK_TO_MAP:
                displayName = StringMasterManager.Instance.Get("PAUSE_BACK");
                break;
            case MENU_TYPE.MANUAL:
                displayName = StringMasterManager.Instance.Get("CONFIG_MANUAL");
                break;
            case MENU_TYPE.CANCEL:
                displayName = StringMasterManager.Instance.Get("BUTTON_CANCEL");
                break;
            default:
                // Reached only for a value outside the four declared members.
                throw new ArgumentOutOfRangeException(nameof(configType), configType, null);
        }

        return displayName;
    }

    public void Show(Action<MENU_TYPE> callback = null)
    {
        _closeCallback = callback;
        _isButtonAvailable = true;
    }

    void Hide()
    {
        bgObj.SetActive(false);
    }

    void ReShow()
    {
        bgObj.SetActive(true);
    }

    void Close()
    {
        Destroy(gameObject);
    }

    void UpdateSelectedCursorObj()
    {
        for (int i = 0; i < _configMenus.Count; i++)
        {
            var isSelect = i == _selectedIndex;
            _configMenus[i].SetSelectedStatus(isSelect);

            if (isSelect)
            {
                // Passing worldPositionStays false keeps the cursor's local layout, so it lands at
                // the same offset inside each item.
                cursorRect.SetParent(_configMenus[i].selfRect, false);
            }
        }
    }

    void ExecDecide()
    {
        // Input stays off for every choice except MANUAL, which turns it back on once the manual
        // closes.
        _isButtonAvailable = false;

        //実行
        var menuType = GetMenuTypeFromIndex(_selectedIndex);

        if (menuType == MENU_TYPE.MANUAL)
        {
            _isButtonAvailable = false;
            Hide();

            //マニュアルを表示したあとの処理
            ConfigManualCanvas.SimpleShowOnlyAction(() =>
            {
                // The background and input come back only from the manual's close action.
                ReShow();

                _isButtonAvailable = true;
            });
        }
        else if (menuType == MENU_TYPE.CANCEL)
        {
            _closeCallback?.Invoke(menuType);
            Close();
        }
        else
        {
            //リスタートか戻る
            _closeCallback?.Invoke(menuType);
        }
    }

    MENU_TYPE GetMenuTypeFromIndex(int index)
    {
        // This works because _currentMenuTypes and _configMenus were filled in the same order.
        return _currentMenuTypes[index];
    }
}
