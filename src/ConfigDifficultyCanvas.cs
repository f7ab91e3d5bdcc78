/*
 * Lets the player pick one of three difficulty levels, starting on the saved one, with a
 * description and merit panels that follow the cursor. Moving the cursor by keys or mouse
 * refreshes the cursor, description and panels together. Deciding opens a confirmation dialog; on
 * acceptance the choice is saved, a notice is shown, and closing that notice destroys this canvas
 * and runs the caller's callback. Cancel closes it only when the caller allowed it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class ConfigDifficultyCanvas : MonoBehaviour
{
    private static string prefabPath = "Prefab/ui/ConfigDifficultyCanvas";

    public GameObject bgObj;
    public RectTransform contentNode;
    public GameObject menuObjPrefab;
    public RectTransform cursorRect;
    public Text descText;
    public GameObject merit1DescObj;
    public GameObject merit2DescObj;
    public GameObject noMeritDescObj;

    private Action _closeCallback;
    /// <summary>
    /// Set by Show; when false the cancel key is ignored, so the only way out is to confirm a
    /// level.
    /// </summary>
    private bool _isCanCancel = false;
    private int _selectedIndex = 0;
    private bool _isButtonAvailable = false;
    /// <summary>
    /// Filled once in ReadyConfigMenu; its index is the difficulty value that is saved.
    /// </summary>
    private List<ConfigMenu> _configMenus = new List<ConfigMenu>();

    public static ConfigDifficultyCanvas CreateInstance()
    {
        var prefab = Resources.Load(prefabPath) as GameObject;
        var instantiate = Instantiate(prefab);
        return instantiate.GetComponent<ConfigDifficultyCanvas>();
    }

    public static void SimpleShow(bool isCanCancel, Action callback = null)
    {
        var childComponent = CreateInstance();
        childComponent.Show(isCanCancel, callback);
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
        ReadyConfigMenu();
        // The saved difficulty is used directly as the row index.
        _selectedIndex = SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY);
        UpdateSelectedCursorObj();
        UpdateDescText();
        UpdateMeritObjs();
        _isButtonAvailable = true;
    }

    void Update()
    {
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
                    _selectedIndex = _configMenus.Count - 1;
                }

                AudioManager.Instance.PlaySe("cursor8", 1);
                UpdateSelectedCursorObj();
                UpdateDescText();
                UpdateMeritObjs();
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
                UpdateDescText();
                UpdateMeritObjs();
            }
            else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL))
            {
                if (!_isCanCancel)
                {
                    return;
                }

                AudioManager.Instance.PlaySe("decide42", 1);
                Close();
            }
        }
    }

    private void ReadyConfigMenu()
    {
        // Three rows, labelled from keys CONFIG_DIFFICULTY_1 to CONFIG_DIFFICULTY_3, so row i
        // matches difficulty value i.
        for (int i = 0; i < 3; ++i)
        {
            var configMenu = Instantiate(menuObjPrefab, contentNode).GetComponent<ConfigMenu>();
            configMenu.SetText(GetMenuText(i));
            configMenu.OnSelectedByMouse += OnConfigMenuSelectedByMouse;
            configMenu.OnClickedByMouse += OnConfigMenuClickedByMouse;
            _configMenus.Add(configMenu);
        }
    }

    private string GetMenuText(int index)
    {
        return StringMasterManager.Instance.Get("CONFIG_DIFFICULTY_" + (index + 1));
    }

    private string GetDescText(int index)
    {
        return StringMasterManager.Instance.Get("CONFIG_DIFFICULTY_DESC_" + (index + 1));
    }

    /// <summary>
    /// Called right after instantiation, before Start builds the rows.
    /// </summary>
    public void Show(bool isCanCancel, Action callback = null)
    {
        _isCanCancel = isCanCancel;
        _closeCallback = callback;

        _isButtonAvailable = true;
    }

    /// <summary>
    /// Only hides the background; input stays blocked because ExecDecide has already cleared the
    /// flag.
    /// </summary>
    private void Hide()
    {
        bgObj.SetActive(false);
    }

    private void Close()
    {
        _closeCallback?.Invoke();
        Destroy(gameObject);
    }

    /// <summary>
    /// Hover moves the cursor and refreshes the description and panels; the selected row is left
    /// alone.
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
        UpdateDescText();
        UpdateMeritObjs();
    }

    /// <summary>
    /// The first click selects the row; clicking the selected row decides.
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

    private void UpdateSelectedCursorObj()
    {
        for (int i = 0; i < _configMenus.Count; i++)
        {
            var isSelected = i == _selectedIndex;
            _configMenus[i].SetSelectedStatus(isSelected);
            if (isSelected)
            {
                cursorRect.SetParent(_configMenus[i].selfRect, false);
            }
        }
    }

    private void UpdateDescText()
    {
        descText.text = GetDescText(_selectedIndex);
    }

    /// <summary>
    /// Index 0 shows both merit panels, 1 shows only the second, and 2 shows the no-merit panel.
    /// </summary>
    private void UpdateMeritObjs()
    {
        switch (_selectedIndex)
        {
            case 0:
                merit1DescObj.SetActive(true);
                merit2DescObj.SetActive(true);
                noMeritDescObj.SetActive(false);
                break;

            case 1:
                merit1DescObj.SetActive(false);
                merit2DescObj.SetActive(true);
                noMeritDescObj.SetActive(false);
                break;

            case 2:
                merit1DescObj.SetActive(false);
                merit2DescObj.SetActive(false);
                noMeritDescObj.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Input stays blocked until the dialog answers; a refusal gives input back. On acceptance the
    /// level is saved before the notice appears, and Close runs only when that notice is dismissed.
    /// </summary>
    private void ExecDecide()
    {
        _isButtonAvailable = false;
        AudioManager.Instance.PlaySe("decide42", 1);
        DifficultySelectDialog.SimpleShow(_selectedIndex, isOk =>
        {
            if (!isOk)
            {
                _isButtonAvailable = true;
                return;
            }
            SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY, _selectedIndex);
            AudioManager.Instance.PlaySe("stage_clear_heart_1", 1);
            Hide();
            DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_DIFFICULTY_DECIDED", GetMenuText(_selectedIndex)), () => { Close(); });
        });
    }
}
