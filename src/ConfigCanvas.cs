/*
 * Builds and runs the main settings menu as a self-destroying canvas: a static factory loads the
 * prefab, Show stores a close callback, and Start builds one row per setting and enables input.
 * Each frame Update reads keys to move a wrap-around cursor, change the selected value with
 * left/right, or decide; mouse events on the rows feed the same paths. Sub-screens (difficulty,
 * manual, mosaic, credit) are opened on top while this menu hides its background and blocks input,
 * and their callbacks restore it. The BGM, SE and found-word values are read from and written to
 * SaveDataAccessor, while full-screen state is read from Screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class ConfigCanvas : MonoBehaviour
{
    /// <summary>
    /// Resources path of the prefab; CreateInstance relies on that prefab having a ConfigCanvas
    /// component.
    /// </summary>
    private static string prefabPath = "Prefab/ui/ConfigCanvas";
    /// <summary>
    /// Menu entries in display order; ReadyConfigMenu walks the enum values in declaration order,
    /// so reordering here reorders the rows.
    /// </summary>
    public enum CONFIG_TYPE
    {
        BGM,
        SE,
        DIFFICULTY,
        MANUAL,
        WORD_MOSAIC,
        FOUND_WORD_COLOR_CHANGE,
        WINDOW_SIZE,
        CREDIT,
        CLOSE,
        QUIT_GAME,
    }

    public GameObject bgObj;
    public RectTransform contentNode;
    public GameObject menuObjPrefab;
    public RectTransform cursorRect;
    public Text versionText;

    /// <summary>
    /// Invoked once from Close, just before the object is destroyed.
    /// </summary>
    private Action _closeCallback;
    /// <summary>
    /// Index into _configMenus and _configTypes, not an enum value, because the CREDIT row may be
    /// skipped.
    /// </summary>
    private int _selectedIndex = 0;
    /// <summary>
    /// Gate for all keyboard and mouse input; cleared while a sub-screen or dialog is open and set
    /// again by its callback.
    /// </summary>
    private bool _isButtonAvailable = false;
    /// <summary>
    /// Kept in step with _configTypes: the row at index i shows the setting at _configTypes[i].
    /// </summary>
    private List<ConfigMenu> _configMenus = null;
    private List<CONFIG_TYPE> _configTypes = null;
    /// <summary>
    /// Cached copy of Screen.fullScreen taken in Start and flipped by the window-size row.
    /// </summary>
    private bool _isFullScreen = false;
    /// <summary>
    /// Must be set before Start runs so ReadyConfigMenu can leave out the CREDIT row.
    /// </summary>
    private bool _isWithoutCredit = false;

    /// <summary>
    /// Awake runs during Instantiate, so camera and sorting setup are already applied when this
    /// returns.
    /// </summary>
    public static ConfigCanvas CreateInstance()
    {
        var prefab = Resources.Load(prefabPath) as GameObject;
        var instantiate = Instantiate(prefab);
        return instantiate.GetComponent<ConfigCanvas>();
    }

    public static void SimpleShow(Action callback = null)
    {
        var childComponent = CreateInstance();
        childComponent.Show(callback);
    }

    /// <summary>
    /// Setting the flag right after instantiation works because Start, which builds the rows, runs
    /// later than this call.
    /// </summary>
    public static void SimpleShowWithoutCredit(Action callback = null)
    {
        var childComponent = CreateInstance();
        childComponent._isWithoutCredit = true;
        childComponent.Show(callback);
    }

    /// <summary>
    /// Points the canvas at the first camera in the main camera's URP stack tagged "UICamera"; if
    /// none has that tag, worldCamera stays as the prefab set it.
    /// </summary>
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
        // Read before ReadyConfigMenu so the window-size row shows the current mode.
        _isFullScreen = Screen.fullScreen;
        ReadyConfigMenu();
        _selectedIndex = 0;
        UpdateSelectedCursorObj();
        if (versionText != null)
        {
            // Produces text such as "v" + version + " / " + platform name.
            versionText.text = "v" + Application.version + " / " + Define.platform.ToString();
        }
        _isButtonAvailable = true;
    }

    void Update()
    {
        // The else-if chain handles at most one key per frame, checked in this order.
        if (_isButtonAvailable)
        {
            if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
            {
                ExecDecide();
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
            {
                _selectedIndex--;

                if (_selectedIndex < 0)
                {
                    // Wraps to the last row, e.g. with all 10 rows UP on row 0 moves to row 9, or
                    // to row 8 when CREDIT is left out.
                    _selectedIndex = _configMenus.Count - 1;
                }

                AudioManager.Instance.PlaySe("cursor8", 1);
                UpdateSelectedCursorObj();
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
            {
                _selectedIndex++;

                if (_selectedIndex >= _configMenus.Count)
                {
                    _selectedIndex = 0;
                }

                AudioManager.Instance.PlaySe("cursor8", 1);
                UpdateSelectedCursorObj();
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT))
            {
                ExecLeftRight(true);
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT))
            {
                ExecLeftRight(false);
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL) || InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.START))
            {
                AudioManager.Instance.PlaySe("decide42", 1);
                Close();
            }
        }
    }

    /// <summary>
    /// Builds one ConfigMenu per enum value, skipping CREDIT when requested. Value rows (BGM, SE,
    /// WINDOW_SIZE, FOUND_WORD_COLOR_CHANGE) get arrows and an initial value from saved data; the
    /// others react to clicks and go through ExecDecide.
    /// </summary>
    private void ReadyConfigMenu()
    {
        _configMenus = new List<ConfigMenu>();
        _configTypes = new List<CONFIG_TYPE>();

        var values = Enum.GetValues(typeof(CONFIG_TYPE));
        foreach (CONFIG_TYPE configType in values)
        {
            if (_isWithoutCredit && configType == CONFIG_TYPE.CREDIT)
            {
                continue;
            }

            var configMenu = Instantiate(menuObjPrefab, contentNode).GetComponent<ConfigMenu>();
            var isSelectType = configType == CONFIG_TYPE.SE || configType == CONFIG_TYPE.BGM || configType == CONFIG_TYPE.WINDOW_SIZE || configType == CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE;
            configMenu.SetSelectMode(isSelectType);
            configMenu.SetText(GetMenuText(configType));
            // Hover selection is wired for every row, value rows included.
            configMenu.OnSelectedByMouse += OnConfigMenuSelectedByMouse;
            if (!isSelectType)
            {
                configMenu.OnClickedByMouse += OnConfigMenuClickedByMouse;
            }
            else
            {
                UpdateConfigSelectView(configMenu, configType);
                configMenu.OnArrowClickedByMouse += OnConfigMenuArrowClickedByMouse;
            }
            _configMenus.Add(configMenu);
            _configTypes.Add(configType);
        }
    }

    /// <summary>
    /// Moves the cursor to the hovered row; hovering the already selected row does nothing, so the
    /// cursor sound does not repeat.
    /// </summary>
    private void OnConfigMenuSelectedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        if (_selectedIndex == _configMenus.IndexOf(configMenu))
        {
            return;
        }

        _selectedIndex = _configMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8", 1);
        UpdateSelectedCursorObj();
    }

    /// <summary>
    /// A click on an unselected row only selects it; a second click on the selected row then runs
    /// ExecDecide.
    /// </summary>
    private void OnConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        if (_selectedIndex != _configMenus.IndexOf(configMenu))
        {
            OnConfigMenuSelectedByMouse(configMenu);
            return;
        }

        ExecDecide();
    }

    /// <summary>
    /// Looks up the localized row label; an enum value with no case throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private string GetMenuText(CONFIG_TYPE configType)
    {
        var str = "";
        switch (configType)
        {
            case CONFIG_TYPE.BGM:
                str = StringMasterManager.Instance.Get("CONFIG_BGM");
                break;

            case CONFIG_TYPE.SE:
                str = StringMasterManager.Instance.Get("CONFIG_SE");
                break;

            case CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE:
                str = StringMasterManager.Instance.Get("CONFIG_FOUND_WORD_COLOR_CHANGE");
                break;

            case CONFIG_TYPE.WINDOW_SIZE:
                str = StringMasterManager.Instance.Get("CONFIG_WINDOW_SIZE");
                break;

            case CONFIG_TYPE.DIFFICULTY:
                str = StringMasterManager.Instance.Get("CONFIG_DIFFICULTY");
                break;

            case CONFIG_TYPE.MANUAL:
                str = StringMasterManager.Instance.Get("CONFIG_MANUAL");
                break;

            case CONFIG_TYPE.WORD_MOSAIC:
                str = StringMasterManager.Instance.Get("CONFIG_WORD_MOSAIC");
                break;

            case CONFIG_TYPE.CREDIT:
                str = StringMasterManager.Instance.Get("CONFIG_CREDIT");
                break;

            case CONFIG_TYPE.CLOSE:
                str = StringMasterManager.Instance.Get("CONFIG_BACK");
                break;

            case CONFIG_TYPE.QUIT_GAME:
                str = StringMasterManager.Instance.Get("CONFIG_QUIT_GAME");
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(configType), configType, null);
        }

        return str;
    }

    /// <summary>
    /// Formats the current value of a value row; volumes use two digits (5 becomes "05", 10 stays
    /// "10") and any non-value type returns an empty string.
    /// </summary>
    private string GetSelectValueText(CONFIG_TYPE configType)
    {
        var str = "";
        switch (configType)
        {
            case CONFIG_TYPE.BGM:
                var bgmVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.BGM);
                str = bgmVolume.ToString("00");
                break;

            case CONFIG_TYPE.SE:
                var seVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.SE);
                str = seVolume.ToString("00");
                break;

            case CONFIG_TYPE.WINDOW_SIZE:
                str = _isFullScreen ? StringMasterManager.Instance.Get("CONFIG_ON") : StringMasterManager.Instance.Get("CONFIG_OFF");
                break;

            case CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE:
                // A stored 0 means the option is on, so 0 shows ON and 1 shows OFF.
                var isFoundWordColorChange = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE) == 0;
                str = isFoundWordColorChange ? StringMasterManager.Instance.Get("CONFIG_ON") : StringMasterManager.Instance.Get("CONFIG_OFF");
                break;
        }

        return str;
    }

    /// <summary>
    /// Volumes run from 0 to 10: at 0 the left arrow is off, at 10 the right arrow is off. Toggle
    /// rows always show both arrows, and non-value rows get neither.
    /// </summary>
    private (bool left, bool right) GetSelectArrowAvailableState(CONFIG_TYPE configType)
    {
        bool left = false;
        bool right = false;
        switch (configType)
        {
            case CONFIG_TYPE.BGM:
                var bgmVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.BGM);
                left = bgmVolume != 0;
                right = bgmVolume != 10;
                break;

            case CONFIG_TYPE.SE:
                var seVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.SE);
                left = seVolume != 0;
                right = seVolume != 10;
                break;

            case CONFIG_TYPE.WINDOW_SIZE:
                left = true;
                right = true;
                break;

            case CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE:
                left = true;
                right = true;
                break;
        }

        return (left, right);
    }

    /// <summary>
    /// Called by the factories right after instantiation; Start sets the input flag again once the
    /// rows exist.
    /// </summary>
    public void Show(Action callback = null)
    {
        _closeCallback = callback;
        _isButtonAvailable = true;
    }

    /// <summary>
    /// Only the background object is deactivated; the component stays alive and Update keeps
    /// running, so callers also clear _isButtonAvailable.
    /// </summary>
    private void Hide()
    {
        bgObj.SetActive(false);
    }

    private void ReShow()
    {
        bgObj.SetActive(true);
    }

    /// <summary>
    /// The callback runs first, then Destroy removes the object at the end of the frame.
    /// </summary>
    private void Close()
    {
        _closeCallback?.Invoke();
        Destroy(gameObject);
    }

    private void UpdateSelectedCursorObj()
    {
        for (int i = 0; i < _configMenus.Count; i++)
        {
            var isSelected = i == _selectedIndex;
            _configMenus[i].SetSelectedStatus(isSelected);
            if (isSelected)
            {
                // Reparents the cursor under the selected row with worldPositionStays false, so it
                // keeps its local offset relative to each row.
                cursorRect.SetParent(_configMenus[i].selfRect, false);
            }
        }
    }

    private void ExecDecide()
    {
        var configType = GetConfigTypeFromIndex(_selectedIndex);
        switch (configType)
        {
            // Each sub-screen case follows the same order: block input, hide this background, open
            // the sub-screen, and in its close callback show the background and allow input again.
            case CONFIG_TYPE.DIFFICULTY:
                AudioManager.Instance.PlaySe("decide42", 1);
                _isButtonAvailable = false;
                Hide();
                // true lets the difficulty screen be closed with cancel when opened from here.
                ConfigDifficultyCanvas.SimpleShow(true, () =>
                {
                    ReShow();
                    _isButtonAvailable = true;
                });
                break;

            case CONFIG_TYPE.MANUAL:
                AudioManager.Instance.PlaySe("decide42", 1);
                _isButtonAvailable = false;
                Hide();
                ConfigManualCanvas.SimpleShow(() =>
                {
                    ReShow();
                    _isButtonAvailable = true;
                });
                break;

            case CONFIG_TYPE.WORD_MOSAIC:
                AudioManager.Instance.PlaySe("decide42", 1);
                _isButtonAvailable = false;
                Hide();
                ConfigMosaicCanvas.SimpleShow(() =>
                {
                    ReShow();
                    _isButtonAvailable = true;
                });
                break;

            case CONFIG_TYPE.CREDIT:
                AudioManager.Instance.PlaySe("decide42", 1);
                _isButtonAvailable = false;
                Hide();
                ConfigCreditCanvas.SimpleShow(() =>
                {
                    ReShow();
                    _isButtonAvailable = true;
                });
                break;

            case CONFIG_TYPE.CLOSE:
                AudioManager.Instance.PlaySe("decide42", 1);
                Close();
                break;

            case CONFIG_TYPE.QUIT_GAME:
                AudioManager.Instance.PlaySe("decide42", 1);
                _isButtonAvailable = false;
                // The menu stays visible behind the dialog; only a refusal gives input back, since
                // a confirmation quits the application.
                SelectDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_CONFIRM_QUIT_GAME"), isOk =>
                {
                    if (isOk)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        _isButtonAvailable = true;
                    }
                });
                break;
        }
    }

    /// <summary>
    /// Left and right change the value of the selected row, write it to saved data where
    /// applicable, and redraw that row; non-value rows ignore the keys.
    /// </summary>
    private void ExecLeftRight(bool isLeft)
    {
        var configType = GetConfigTypeFromIndex(_selectedIndex);
        switch (configType)
        {
            case CONFIG_TYPE.BGM:
                var bgmVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.BGM);
                // Steps by one and clamps, e.g. volume 10 with right gives 11, clamped to 10,
                // which is still saved and redrawn.
                bgmVolume = bgmVolume + (isLeft ? -1 : 1);
                if (bgmVolume < 0)
                {
                    bgmVolume = 0;
                }
                else if (bgmVolume > 10)
                {
                    bgmVolume = 10;
                }

                SaveDataAccessor.SetConfigValue(CONFIG_TYPE.BGM, bgmVolume);
                AudioManager.Instance.SetBgmVolume(bgmVolume);
                UpdateConfigSelectView(_configMenus[_selectedIndex], CONFIG_TYPE.BGM);
                break;

            case CONFIG_TYPE.SE:
                var seVolume = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.SE);
                seVolume = seVolume + (isLeft ? -1 : 1);
                // A step outside 0 to 10 leaves SE unchanged with no save, sound or redraw.
                if (seVolume < 0 || seVolume > 10)
                {
                    break;
                }

                SaveDataAccessor.SetConfigValue(CONFIG_TYPE.SE, seVolume);
                AudioManager.Instance.SetSeVolume(seVolume);
                // Played after SetSeVolume so the sample sounds at the new level.
                AudioManager.Instance.PlaySe("decide42", 1);
                UpdateConfigSelectView(_configMenus[_selectedIndex], CONFIG_TYPE.SE);
                break;

            case CONFIG_TYPE.WINDOW_SIZE:
                // Both directions toggle, since there are only two states.
                _isFullScreen = !_isFullScreen;
                Screen.fullScreen = _isFullScreen;
                UpdateConfigSelectView(_configMenus[_selectedIndex], CONFIG_TYPE.WINDOW_SIZE);
                break;

            case CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE:
                // Flips the stored value between 0 and 1 whichever arrow is used.
                var nextValue = SaveDataAccessor.GetConfigValue(CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE) == 0 ? 1 : 0;
                SaveDataAccessor.SetConfigValue(CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE, nextValue);
                UpdateConfigSelectView(_configMenus[_selectedIndex], CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE);
                break;
        }
    }

    /// <summary>
    /// Redraws a value row's text and arrow visibility from the current saved or cached state.
    /// </summary>
    private void UpdateConfigSelectView(ConfigMenu configMenu, CONFIG_TYPE configType)
    {
        configMenu.SetSelectValueText(GetSelectValueText(configType));
        var arrowState = GetSelectArrowAvailableState(configType);
        configMenu.SetArrowActive(arrowState.left, arrowState.right);
    }

    /// <summary>
    /// Same select-first rule as clicks: an arrow on an unselected row only selects it.
    /// </summary>
    private void OnConfigMenuArrowClickedByMouse(ConfigMenu configMenu, ConfigMenu.ARROW_DIR dir)
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        if (_selectedIndex != _configMenus.IndexOf(configMenu))
        {
            OnConfigMenuSelectedByMouse(configMenu);
            return;
        }

        ExecLeftRight(dir == ConfigMenu.ARROW_DIR.LEFT);
    }

    /// <summary>
    /// Maps a row index to its setting through the parallel list, e.g. without credit index 7 is
    /// CLOSE, not CREDIT.
    /// </summary>
    private CONFIG_TYPE GetConfigTypeFromIndex(int index)
    {
        return _configTypes[index];
    }
}
