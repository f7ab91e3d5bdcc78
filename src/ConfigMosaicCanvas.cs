/*
 * Lets the player switch a mosaic on or off for each word in a language-specific word list and
 * choose a global mosaic level from 0 to 2, with a preview text drawn in the matching font
 * material. The cursor moves between a list of four special buttons and a grid of word entries.
 * Keyboard and mouse handlers change _isStayingSpecialButtons, _specialButtonsSelectedIndex,
 * _columnIndex and _rowIndex, then call UpdateCursorPos to redraw. Each change to a word is
 * written to save data right away and mirrored into TalkTempMosaicWordList. Closing goes through
 * Hide, which can route through confirm dialogs before the callback and Destroy.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class ConfigMosaicCanvas :MonoBehaviour
{
    private enum SPECIAL_BUTTON_TYPE
    {
        MOSAIC_LEVEL,
        ALL_SET,
        ALL_RESET,
        BACK
    }

    // mosaic word text
    public TMP_Text mosaicText;

    /// <summary>
    /// Used on the preview text when the shown word has no mosaic, signalled by a level of -1.
    /// </summary>
    public Material fontDefaultMaterial;
    /// <summary>
    /// Indexed directly by mosaic level, so it needs entries for levels 0, 1 and 2.
    /// </summary>
    public List<Material> mosaicFontMaterials = new List<Material>();
    public GameObject bgObj;
    private static string prefabPath = "Prefab/ui/ConfigMosaicCanvas";

    // sp buttons content

    public RectTransform specialButtonContentNode;
    /// <summary>
    /// Built in enum order, so an index in this list equals the SPECIAL_BUTTON_TYPE value of its
    /// button.
    /// </summary>
    private List<ConfigMenu> _configMenus = new List<ConfigMenu>();

    // mosaic menu content

    public RectTransform mosaicMenuContentNode;
    public ScrollRect scrollRect;

    // obj prefab

    public GameObject menuObjPrefab;
    public GameObject mosaicMenuObjPrefab;

    // grid

    public GridLayoutGroup gridLayoutGroup;

    // cursor

    public RectTransform specialButtonsCursorRect;
    public RectTransform mosaicMenuCursorRect;

    private Action _closeCallback;

    /// <summary>
    /// Grid position of the word cursor: up and down change _columnIndex, left and right change
    /// _rowIndex, and the word's list index is _columnIndex * _maxRows + _rowIndex.
    /// </summary>
    private int _rowIndex;
    private int _columnIndex;

    /// <summary>
    /// Set in ReadyMosaicWordList; _maxRows is the grid's constraint count and _maxColumns the
    /// number of such groups needed to hold every word.
    /// </summary>
    private int _maxColumns;
    private int _maxRows;

    /// <summary>
    /// True while the cursor is on the special buttons, where _specialButtonsSelectedIndex picks
    /// the button; the grid indexes keep their last values meanwhile.
    /// </summary>
    private bool _isStayingSpecialButtons;
    private int _specialButtonsSelectedIndex;

    private List<ConfigMosaicMenu> _configMosaicMenus = new List<ConfigMosaicMenu>();

    /// <summary>
    /// -1 means the level has not yet been read from save data; GetCurrentMosaicLevel loads it on
    /// first use.
    /// </summary>
    private int _currentMosaicLevel = -1;

    /// <summary>
    /// Set by ShowWithNoMosaicConfirm so that Hide asks for confirmation when no word is mosaicked.
    /// </summary>
    private bool _isNoMosaicConfirm;

    /// <summary>
    /// Gates every key and mouse handler; set by Show and by the delayed start callback, cleared
    /// while closing or while the no-mosaic dialog is open.
    /// </summary>
    private bool _isButtonAvailable;

    public static ConfigMosaicCanvas CreateInstance()
    {
        GameObject instantiateObj = UnityEngine.Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
        return instantiateObj.GetComponent<ConfigMosaicCanvas>();
    }

    public static void SimpleShow(Action callback = null)
    {
        CreateInstance().Show(callback);
    }

    public static void ShowWithNoMosaicConfirm(Action callback = null)
    {
        var canvas = CreateInstance();
        canvas.SetNoMosaicConfirmFlag(true);
        canvas.Show(callback);
    }

    private void Awake()
    {
        // Sets the canvas camera to the first camera tagged UICamera in the main camera's URP
        // stack, leaving it unchanged if none matches, and puts the canvas on the ui_config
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

    // Use this for initialization
    void Start()
    {
        // Both lists must exist before UpdateCursorPos runs, since it indexes _configMenus and,
        // for the grid, _configMosaicMenus.
        ReadySpecialButtons();
        ReadyMosaicWordList();

        UpdateMosaicTextMaterial(GetCurrentMosaicLevel());
        _columnIndex = 0;
        _rowIndex = 0;
        _specialButtonsSelectedIndex = 0;
        _isStayingSpecialButtons = true;

        // The cursor is first drawn, and the input flag set, only after a 0.1 second wait.
        InstantTimer.Instance.Wait(0.1f, () =>
        {
            UpdateCursorPos();
            _isButtonAvailable = true;
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isButtonAvailable)
        {
            return;
        }

        // cursor
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            AudioManager.Instance.PlaySe("cursor8");
            if (_isStayingSpecialButtons)
            {
                // Moving up from the first button wraps into the last grid column, keeping
                // _rowIndex and stepping back while that cell is past the word count; with 25
                // words and 4 rows, row 2 in column 6 is index 26, so it lands on column 5, index
                // 22.
                _specialButtonsSelectedIndex--;
                if (_specialButtonsSelectedIndex < 0)
                {
                    _columnIndex = _maxColumns - 1;
                    while (IsEmptyMosaicMenuObj(_rowIndex, _columnIndex))
                    {
                        _columnIndex--;
                    }
                    _isStayingSpecialButtons = false;
                }
            }
            else
            {
                // Moving up past column 0 jumps to the last special button, index 3 of the four.
                _columnIndex--;
                if (_columnIndex < 0)
                {
                    _isStayingSpecialButtons = true;
                    _specialButtonsSelectedIndex = System.Enum.GetNames(typeof(SPECIAL_BUTTON_TYPE)).Length - 1;
                }
            }
            UpdateCursorPos();
            ScrollToCursorIfNeeded();

            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
        {
            AudioManager.Instance.PlaySe("cursor8");
            if (_isStayingSpecialButtons)
            {
                // Moving down past the last button enters grid column 0 at the current _rowIndex.
                _specialButtonsSelectedIndex++;
                if (_specialButtonsSelectedIndex > System.Enum.GetNames(typeof(SPECIAL_BUTTON_TYPE)).Length - 1)
                {
                    _columnIndex = 0;
                    _isStayingSpecialButtons = false;
                }
            }
            else
            {
                // Moving down onto a cell past the end of the list, either beyond the final word
                // in a partly filled last column or after the last column, returns to the first
                // special button.
                _columnIndex++;
                if (IsEmptyMosaicMenuObj(_rowIndex, _columnIndex))
                {
                    _isStayingSpecialButtons = true;
                    _specialButtonsSelectedIndex = 0;
                }
            }
            UpdateCursorPos();
            ScrollToCursorIfNeeded(isDown: true);

            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT))
        {
            if (_isStayingSpecialButtons)
            {
                // On the special buttons, left and right change the mosaic level instead of moving
                // the cursor, and only when the MOSAIC_LEVEL button is selected.
                ExecLeftRight(isLeft: false);
                return;
            }
            AudioManager.Instance.PlaySe("cursor8");
            // Right steps _rowIndex forward, wrapping from _maxRows - 1 to 0 and skipping empty
            // cells, so in a partly filled last column it cycles only through the filled rows.
            do
            {
                _rowIndex++;
                if (_rowIndex>=_maxRows)
                {
                    _rowIndex = 0;
                }
            } while (IsEmptyMosaicMenuObj(_rowIndex, _columnIndex));
            
            UpdateCursorPos();

            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT))
        {
            if (_isStayingSpecialButtons)
            {
                ExecLeftRight(isLeft: true);
                return;
            }
            AudioManager.Instance.PlaySe("cursor8");
            // Same as right but stepping backward, wrapping from 0 to _maxRows - 1.
            do
            {
                _rowIndex--;
                if (_rowIndex < 0)
                {
                    _rowIndex = _maxRows - 1;
                }

            } while (IsEmptyMosaicMenuObj(_rowIndex, _columnIndex));

            UpdateCursorPos();

            return;
        }


        // decide
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            // Decide runs the selected special button's action, or flips the mosaic of the word
            // under the cursor.
            if (_isStayingSpecialButtons)
            {
                ExecSpButtonDecide();
            }
            else
            {
                ExecMosaicMenuToggle();
            }
        }

        // cancel
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL))
        {
            // Cancel closes from either region, going through Hide and its no-mosaic check.
            AudioManager.Instance.PlaySe("decide42");
            Hide();
            return;
        }

    }

    /// <summary>
    /// Called right after instantiation; the callback is stored and run when the canvas closes.
    /// </summary>
    public void Show(Action callback = null)
    {
        _closeCallback = callback;

        _isButtonAvailable = true;
    }

    private void Hide()
    {
        _isButtonAvailable = false;

        // Leaves _isButtonAvailable false while the dialog is open; OnConfirmNoMosaic restores
        // input on No or finishes closing on Yes.
        if (_isNoMosaicConfirm && !IsMosaicExist())
        {
            SelectDialog.SimpleShow(StringMasterManager.Instance.Get("CONFIRM_INIT_WORD_NO_MOSAIC"), OnConfirmNoMosaic);
            return;
        }

        _closeCallback?.Invoke();
        Destroy(gameObject);
    }

    private void ReadySpecialButtons()
    {
        // One ConfigMenu is created per enum value in declaration order, which
        // GetSpButtonTypeFromIndex relies on when it turns a list index back into a type.
        _configMenus = new List<ConfigMenu>();

        foreach (SPECIAL_BUTTON_TYPE buttonType in System.Enum.GetValues(typeof(SPECIAL_BUTTON_TYPE)))
        {
            var configMenu = UnityEngine.Object.Instantiate(menuObjPrefab, specialButtonContentNode).GetComponent<ConfigMenu>();

            // Only MOSAIC_LEVEL uses select mode with arrows; the other three buttons react to
            // clicks.
            bool isSelectMode = buttonType == SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL;

            // Select mode is set before SetText because ConfigMenu.SetText places the text
            // according to that mode.
            configMenu.SetSelectMode(isSelectMode);
            configMenu.SetText(GetSpecialButtonText(buttonType));
            // The first SetSelectedStatus call always applies its color, so every button starts
            // dimmed.
            configMenu.SetSelectedStatus(false);

            configMenu.OnSelectedByMouse += OnSpecialButtonSelectedByMouse;

            if (!isSelectMode)
            {
                configMenu.OnClickedByMouse += OnSpecialButtonClickedByMouse;
            }
            else
            {
                UpdateSpecialButtonSelectView(configMenu, buttonType);
                configMenu.OnArrowClickedByMouse += OnSpecialButtonArrowClickedByMouse;
            }

            _configMenus.Add(configMenu);
        }
    }

    private void UpdateSpecialButtonSelectView(ConfigMenu configMenu, SPECIAL_BUTTON_TYPE specialButtonType)
    {
        configMenu.SetSelectValueText(GetSpecialButtonSelectValueText(specialButtonType));

        (bool, bool) arrowAvailableState = GetSpecialButtonSelectArrowAvailableState(specialButtonType);
        // Item1 controls the left arrow and Item2 the right arrow.
        configMenu.SetArrowActive(arrowAvailableState.Item1, arrowAvailableState.Item2);
    }

    private (bool, bool) GetSpecialButtonSelectArrowAvailableState(SPECIAL_BUTTON_TYPE specialButtonType)
    {
        bool left = false;
        bool right = false;
        if (specialButtonType == SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL)
        {
            var currentLevel = GetCurrentMosaicLevel();
            // The left arrow hides at level 0 and the right one at level 2; at level 1 both show.
            left = currentLevel != 0;
            right = currentLevel != 2;
        }

        return (left, right);
    }

    private void OnSpecialButtonSelectedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        // Hovering the button that is already selected does nothing, so the cursor sound plays
        // only on a real move.
        if (_isStayingSpecialButtons && _specialButtonsSelectedIndex == _configMenus.IndexOf(configMenu))
        {
            return;
        }
        _isStayingSpecialButtons = true;
        _specialButtonsSelectedIndex = _configMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8");
        UpdateCursorPos();
        return;
    }

    private void OnSpecialButtonArrowClickedByMouse(ConfigMenu configMenu, ConfigMenu.ARROW_DIR dir)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        // An arrow click on a button that is not selected only selects it; a further arrow click
        // then changes the level.
        if (!_isStayingSpecialButtons || _specialButtonsSelectedIndex != _configMenus.IndexOf(configMenu))
        {
            OnSpecialButtonSelectedByMouse(configMenu);
            return;
        }
        ExecLeftRight(isLeft: dir == ConfigMenu.ARROW_DIR.LEFT);
    }

    private void OnSpecialButtonClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        // Clicks work in two steps: the first selects the button, and a click on the already
        // selected button runs it.
        if (!_isStayingSpecialButtons || _specialButtonsSelectedIndex != _configMenus.IndexOf(configMenu))
        {
            OnSpecialButtonSelectedByMouse(configMenu);
            return;
        }
        ExecSpButtonDecide();
    }

    private string GetSpecialButtonText(SPECIAL_BUTTON_TYPE type)
    {
        string result = "";
        switch (type)
        {
            case SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL:
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_LEVEL_DESC");
                break;
            case SPECIAL_BUTTON_TYPE.ALL_SET:
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_ALL_SET");
                break;
                case SPECIAL_BUTTON_TYPE.ALL_RESET:
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_ALL_RESET");
                break;
            case SPECIAL_BUTTON_TYPE.BACK:
                result = StringMasterManager.Instance.Get("CONFIG_BACK");
                break;
            default:
                // All four enum values have cases, so this throws only for a value cast from
                // outside that set.
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        return result;
    }

    /// <summary>
    /// Returns an empty string for every type other than MOSAIC_LEVEL, and for a level outside 0 to
    /// 2.
    /// </summary>
    private string GetSpecialButtonSelectValueText(SPECIAL_BUTTON_TYPE type)
    {
        string result = "";
        if (type == SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL)
        {
            int currentLevel = GetCurrentMosaicLevel();
            if (currentLevel == 0)
            {
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_LEVEL_0");
            }
            if (currentLevel == 1)
            {
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_LEVEL_1");
            }
            if (currentLevel == 2)
            {
                result = StringMasterManager.Instance.Get("CONFIG_MOSAIC_LEVEL_2");
            }
        }
        return result;
    }

    private void ReadyMosaicWordList()
    {
        // まずは代表単語リストを取る
        var uniqueDispWordList = NgWordMasterManager.Instance.GetUniqueDispWordList(StringMasterManager.Instance.GetCurrentLangName());

        // Each entry starts with the mosaic state saved for its word.
        foreach (var word in uniqueDispWordList)
        {
            ConfigMosaicMenu mosaicMenu = UnityEngine.Object.Instantiate(mosaicMenuObjPrefab, mosaicMenuContentNode).GetComponent<ConfigMosaicMenu>();

            mosaicMenu.SetText(textBody: word);
            mosaicMenu.SetState(SaveDataAccessor.GetWordMosaic(word));
            mosaicMenu.OnSelectedByMouse += OnMosaicWordSelectedByMouse;
            mosaicMenu.OnClickedByMouse += OnMosaicWordClickedByMouse;

            _configMosaicMenus.Add(mosaicMenu);
        }

        // For example 25 words and a constraint count of 4 give _maxRows 4 and _maxColumns ceil(25
        // / 4) = 7, with only row 0 filled in column 6.
        _maxColumns = Mathf.CeilToInt((float)uniqueDispWordList.Count / gridLayoutGroup.constraintCount);
        _maxRows = gridLayoutGroup.constraintCount;


        // A value of 1 puts the ScrollRect at its top.
        scrollRect.verticalNormalizedPosition = 1;

    }

    private void OnMosaicWordSelectedByMouse(ConfigMosaicMenu configMosaicMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        // The list index is split back into grid coordinates: index 9 with 4 rows is column 2, row
        // 1.
        int index = _configMosaicMenus.IndexOf(configMosaicMenu);
        int column = index / _maxRows;
        int row = index % _maxRows;

        if (!_isStayingSpecialButtons && _columnIndex == column && _rowIndex == row)
        {
            return;
        }
        _isStayingSpecialButtons = false;
        _columnIndex = column;
        _rowIndex = row;
        AudioManager.Instance.PlaySe("cursor8");
        UpdateCursorPos();
        // Passes true for isDown, so a paging step, if one is needed, moves the view toward the
        // bottom.
        ScrollToCursorIfNeeded(true);
    }

    private void OnMosaicWordClickedByMouse(ConfigMosaicMenu configMosaicMenu)
    {
        if (!_isButtonAvailable)
        {
            return;
        }
        int index = _configMosaicMenus.IndexOf(configMosaicMenu);
        int column = index / _maxRows;
        int row = index % _maxRows;

        // As with the special buttons, a click on a word not under the cursor only moves the
        // cursor there; clicking the word under the cursor flips its mosaic.
        if (_isStayingSpecialButtons || _columnIndex != column || _rowIndex != row)
        {
            OnMosaicWordSelectedByMouse(configMosaicMenu);
            return;
        }

        ExecMosaicMenuToggle();
    }

    private void SetAllWordMosaic()
    {
        foreach (var configMosaicMenu in _configMosaicMenus)
        {
            if (!configMosaicMenu.GetState())
            {
                // マテリアルは更新しなくてもいい
                SaveDataAccessor.SetWordMosaic(configMosaicMenu.GetWord(), true);
                // Only words not yet mosaicked are saved and added to TalkTempMosaicWordList; the
                // achievement is set even when every word was already on.
                configMosaicMenu.SetState(true);
                TalkTempMosaicWordList.AddMosaicWord(configMosaicMenu.GetWord());
            }
        }

        AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_MOSAIC);
    }

    private void ResetAllWordMosaic()
    {
        foreach (var configMosaicMenu in _configMosaicMenus)
        {
            if (configMosaicMenu.GetState())
            {
                // マテリアルは更新しなくてもいい
                SaveDataAccessor.SetWordMosaic(configMosaicMenu.GetWord(), false);
                configMosaicMenu.SetState(false);
            }
        }

        // The temporary list is cleared as a whole once every word is saved as off.
        TalkTempMosaicWordList.ClearAll();
    }

    private bool IsEmptyMosaicMenuObj(int row, int column)
    {
        // Uses the same flattening as the cursor: with 25 words and 4 rows, row 1 of column 6 is
        // index 25 and counts as empty.
        return (column * _maxRows + row) >= _configMosaicMenus.Count;
    }

    /// <summary>
    /// Returns true as soon as any word entry is in the mosaic state.
    /// </summary>
    private bool IsMosaicExist()
    {
        foreach (var configMosaicMenu in _configMosaicMenus)
        {
            if (configMosaicMenu.GetState())
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateCursorPos()
    {
        // All special buttons are dimmed first; the selected one is lit again only when the cursor
        // is on the buttons.
        foreach (var configMenu in _configMenus)
        {
            configMenu.SetSelectedStatus(false);
        }

        if (_isStayingSpecialButtons)
        {
            mosaicMenuCursorRect.gameObject.SetActive(false);
            specialButtonsCursorRect.gameObject.SetActive(true);
            // The cursor object is moved under the selected row's rect with worldPositionStays
            // false, so it keeps its local offset relative to the new parent.
            specialButtonsCursorRect.SetParent(_configMenus[_specialButtonsSelectedIndex].selfRect, false);
            _configMenus[_specialButtonsSelectedIndex].SetSelectedStatus(true);

            // text

            UpdateMosaicTextWord("MOSAIC");
            // On the special buttons the preview shows the fixed word "MOSAIC" at the current
            // level.
            UpdateMosaicTextMaterial(GetCurrentMosaicLevel());


            return;
        }

        // 以下mosaic word menus状態

        mosaicMenuCursorRect.gameObject.SetActive(true);
        specialButtonsCursorRect.gameObject.SetActive(false);

        var index = _columnIndex * _maxRows + _rowIndex;
        mosaicMenuCursorRect.SetParent(_configMosaicMenus[index].selfRect, false);

        // text

        UpdateMosaicTextWord(_configMosaicMenus[index].GetWord());
        // On a word, the preview uses the current level's material only if that word's mosaic is
        // on, otherwise the default material.
        UpdateMosaicTextMaterial(_configMosaicMenus[index].GetState() ? GetCurrentMosaicLevel() : -1);
    }

    private void ExecSpButtonDecide()
    {
        // MOSAIC_LEVEL reaches default and does nothing on decide; its value changes only through
        // left and right.
        switch (GetSpButtonTypeFromIndex(_specialButtonsSelectedIndex))
        {
            case SPECIAL_BUTTON_TYPE.ALL_SET:
                AudioManager.Instance.PlaySe("ahn");
                SetAllWordMosaic();
                break;
            case SPECIAL_BUTTON_TYPE.ALL_RESET:
                AudioManager.Instance.PlaySe("decide42");
                ResetAllWordMosaic();
                break;
            case SPECIAL_BUTTON_TYPE.BACK:
                AudioManager.Instance.PlaySe("decide42");
                Hide();
                break;
            default:
                break;
        }
    }

    private void ExecLeftRight(bool isLeft)
    {
        // Only the MOSAIC_LEVEL button responds; left and right on any other button are ignored.
        if (GetSpButtonTypeFromIndex(_specialButtonsSelectedIndex) != SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL)
        {
            return;
        }

        int currentLevel = GetCurrentMosaicLevel();
        if (isLeft)
        {
            currentLevel--;
        }
        else
        {
            currentLevel++;
        }

        // Steps out of range are dropped without a sound: level 0 with left gives -1 and level 2
        // with right gives 3, and both return here.
        if (currentLevel < 0 || currentLevel > 2)
        {
            return;
        }

        AudioManager.Instance.PlaySe("cursor8");

        // 共通処理

        SetCurrentMosaicLevel(currentLevel);

        // Refreshes the value label and arrows, so that, for example, reaching level 2 hides the
        // right arrow.
        UpdateSpecialButtonSelectView(_configMenus[_specialButtonsSelectedIndex], SPECIAL_BUTTON_TYPE.MOSAIC_LEVEL);

        // The preview follows the new level at once, since the cursor is on the special buttons
        // and the preview shows "MOSAIC".
        UpdateMosaicTextMaterial(currentLevel);
        return;
    }

    private void ExecMosaicMenuToggle()
    {

        // Flattens the cursor cell the same way as UpdateCursorPos.
        var index = _columnIndex * _maxRows + _rowIndex;

        var word = _configMosaicMenus[index].GetWord();
        // The new state is the inverse of the entry's current one; it is saved first, then shown
        // on the entry and the preview.
        var state = !_configMosaicMenus[index].GetState();

        SaveDataAccessor.SetWordMosaic(word, state);
        _configMosaicMenus[index].SetState(state);
        UpdateMosaicTextMaterial(state ? GetCurrentMosaicLevel() : -1);

        // Turning a mosaic on also adds the word to TalkTempMosaicWordList and sets the
        // first-mosaic achievement; turning it off removes the word.
        if (state)
        {
            AudioManager.Instance.PlaySe("ahn");
            TalkTempMosaicWordList.AddMosaicWord(word);
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_MOSAIC);
        }
        else
        {
            AudioManager.Instance.PlaySe("decide42");
            TalkTempMosaicWordList.RemoveMosaicWord(word);
        }
    }

    private void UpdateMosaicTextMaterial(int mosaicLevel)
    {
        // Any negative level, such as the -1 passed for a word without mosaic, selects the default
        // material.
        if (mosaicLevel < 0)
        {
            mosaicText.fontSharedMaterial = fontDefaultMaterial;
            return;
        }

        mosaicText.fontSharedMaterial = mosaicFontMaterials[mosaicLevel];
    }

    private void UpdateMosaicTextWord(string word)
    {
        // The text is assigned only when it changes.
        if (mosaicText.text != word)
        {
            mosaicText.text = word;
        }
    }

    private SPECIAL_BUTTON_TYPE GetSpButtonTypeFromIndex(int index)
    {
        // Converts a list index to the enum by value, which matches because _configMenus is built
        // in enum order.
        return (SPECIAL_BUTTON_TYPE)System.Enum.ToObject(typeof(SPECIAL_BUTTON_TYPE), index);
    }

    private int GetCurrentMosaicLevel()
    {
        // Reads the saved WORD_MOSAIC value once; later calls return the cached field, which
        // SetCurrentMosaicLevel keeps in step with save data.
        if (_currentMosaicLevel < 0)
        {
            _currentMosaicLevel = SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC);
        }

        return _currentMosaicLevel;
    }

    private void SetCurrentMosaicLevel(int level)
    {
        // Updates the cache and save data together, so GetCurrentMosaicLevel never needs to read
        // again.
        _currentMosaicLevel = level;
        SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC, level);
    }

    private bool IsCursorOutsideVisibleArea()
    {
        Rect viewportRect = scrollRect.viewport.rect;
        Rect cursorRect = mosaicMenuCursorRect.rect;

        // The cursor rect's min corner is carried into viewport local space through world space,
        // so both rects are compared in the viewport's coordinates.
        Vector3 cursorWorldPos = mosaicMenuCursorRect.TransformPoint(cursorRect.min);
        Vector3 viewportLocalPos = scrollRect.viewport.InverseTransformPoint(cursorWorldPos);

        float viewportHeight = viewportRect.height;
        float cursorHeight = cursorRect.height;

        // カーソルの上端と下端の座標を計算
        float cursorTopBound = viewportLocalPos.y + cursorHeight / 2;
        // A band the height of the cursor is centered on that converted y.
        float cursorBottomBound = viewportLocalPos.y - cursorHeight / 2;

        // ビューポートの上端と下端の境界を計算
        float viewportTopBound = viewportRect.yMax;
        float viewportBottomBound = viewportRect.yMin;

        // True when the band crosses the viewport's top or bottom edge.
        return cursorTopBound > viewportTopBound || cursorBottomBound < viewportBottomBound;
    }

    private void ScrollToCursorIfNeeded(bool isDown = false)
    {
        // 縦制御のページングなので、リセットと先頭・末尾付近の対応も
        if (_columnIndex == 0)
        {
            // Column 0 always snaps to the top and the last two columns to the bottom, even while
            // the cursor is on the special buttons; with 7 columns that means column 5 or 6.
            scrollRect.verticalNormalizedPosition = 1.0f;
            return;
        }
        if (_columnIndex >= _maxColumns - 2)
        {
            scrollRect.verticalNormalizedPosition = 0.0f;
            return;
        }

        // Between those, the view moves only for a word cursor that is outside the viewport.
        if (_isStayingSpecialButtons)
        {
            return;
        }
        if (!IsCursorOutsideVisibleArea())
        {
            return;
        }

        // 先頭・末尾付近を除いて縦ページングの位置補正
        int spaceNum = 9;

        // Each step is 1 / (_maxColumns - 9) of the normalized range, positive toward the top and
        // negative when moving down; with 19 columns a step is 0.1.
        float pagingValue = 1.0f / (_maxColumns - spaceNum);
        if (isDown)
        {
            pagingValue *= -1;
        }

        float nextPosition = scrollRect.verticalNormalizedPosition + pagingValue;

        // Clamped to the ScrollRect's 0 to 1 range.
        scrollRect.verticalNormalizedPosition = Mathf.Clamp01(nextPosition);
    }

    // no mosaic

    public void SetNoMosaicConfirmFlag(bool flag)
    {
        // Takes effect only if set before Hide; ShowWithNoMosaicConfirm sets it right after
        // creation.
        _isNoMosaicConfirm = flag;
    }

    // no mosaic確認ダイアログからの終了。
    private void OnConfirmNoMosaic(bool isYes)
    {
        // Answering No keeps the canvas open and re-enables input.
        if (!isYes)
        {
            _isButtonAvailable = true;
            return;
        }

        // On Yes the background is hidden and a notice dialog is shown, whose callback closes the
        // canvas.
        bgObj.SetActive(false);
        DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_GAME_START_NO_MOSAIC"), OnEndEventViaNoMosaic);
    }

    // やってることはHideとほぼ一緒だがisNoMosaicConfirmのフラグに戻りのフックがかかることを回避したい
    private void OnEndEventViaNoMosaic()
    {
        // The close callback runs before the object is destroyed, in the same order as in Hide.
        _closeCallback?.Invoke();
        Destroy(gameObject);
    }
}
