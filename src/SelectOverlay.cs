/*
 * Shows a vertical list of choices built from strings. SetData creates one ConfigMenu per string
 * under contentNode, selects the first one and enables input. The up and down keys move the
 * selected index around the list, wrapping at both ends, and mouse hover also moves it.
 * UpdateSelectedCursorObj then highlights that item and moves cursorRect into it. Deciding passes
 * the index to the callback and disables input but leaves the overlay open, so the caller either
 * closes it or turns input back on through SetKeyAvailableState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectOverlay : DefaultDialog
{
    public RectTransform contentNode;
    public GameObject menuObjPrefab;
    public RectTransform cursorRect;

    private static int dialogCount = 0;
    private static string prefabPath = "Prefab/ui/SelectOverlay";

    private int _selectedButtonIndex;

    private Action<int> _buttonClickCallback;
    private List<ConfigMenu> _configMenus = new List<ConfigMenu>();

    public static SelectOverlay CreateInstance(){
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        return obj.GetComponent<SelectOverlay>();
    }        

    public static void SimpleShow(List<string> selectTextList, Action<int> callback) {
        var dialog = SelectOverlay.CreateInstance();
        dialog.SetData(selectTextList, callback);
    }

    void Awake(){
        base.Awake();
    }

    public void SetData(List<string> selectTextList, Action<int> callback) {
        // The index is reset before the items are built so that the cursor lands on the first
        // entry.
        _selectedButtonIndex = 0;
        ReadyConfigMenu(selectTextList);
        UpdateSelectedCursorObj();

        _buttonClickCallback = callback;
        _isButtonAvailable = true;
    }

    protected void Update () {
        if(_isButtonAvailable){
            if(InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE)) {
                ExecDecide();
                return;
            }

            if(InputWrapper.Instance.GetKeyDown( InputWrapper.KEY_TYPE.UP)) {
                _selectedButtonIndex--;
                // The index wraps at both ends. With three items, up from 0 goes to 2, and down
                // from 2 goes back to 0.
                if(_selectedButtonIndex < 0) _selectedButtonIndex = _configMenus.Count - 1;
                AudioManager.Instance.PlaySe("cursor8", 1f); 

                UpdateSelectedCursorObj();

                return;

            } else if(InputWrapper.Instance.GetKeyDown( InputWrapper.KEY_TYPE.DOWN)) {
                _selectedButtonIndex++;
                if(_selectedButtonIndex >= _configMenus.Count) _selectedButtonIndex = 0;
                AudioManager.Instance.PlaySe("cursor8", 1f); 

                UpdateSelectedCursorObj();
                return;
            }
        }
    }

    private void ReadyConfigMenu(List<string> selectTextList) {
        // Each call creates a new list and new item objects, and the mouse handlers are attached
        // to each item as it is created.
        _configMenus = new List<ConfigMenu>();
        foreach(var selectText in selectTextList) {
            
            ConfigMenu configMenu = Instantiate(menuObjPrefab, contentNode).GetComponent<ConfigMenu>();
            configMenu.OnSelectedByMouse += OnConfigMenuSelectedByMouse;
            configMenu.OnClickedByMouse += OnConfigMenuClickedByMouse;

            configMenu.SetText(selectText);
            _configMenus.Add(configMenu);
        }
    }

    private void OnConfigMenuSelectedByMouse(ConfigMenu configMenu){
        if(!_isButtonAvailable) return;
        if(_selectedButtonIndex == _configMenus.IndexOf(configMenu)) return;

        _selectedButtonIndex = _configMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8", 1f);
        UpdateSelectedCursorObj();
    }

    private void OnConfigMenuClickedByMouse(ConfigMenu configMenu){
        if(!_isButtonAvailable) return;

        // As with hover, clicking an unselected item only selects it. Only a click on the current
        // item decides.
        if(_selectedButtonIndex != _configMenus.IndexOf(configMenu)){
            OnConfigMenuSelectedByMouse(configMenu);
            return;
        }

        ExecDecide();
    }

    private void UpdateSelectedCursorObj() {
        for(int i = 0; i < _configMenus.Count;  i++) {
            bool isCurrentIndex = (i == _selectedButtonIndex);
            _configMenus[i].SetSelectedStatus(isCurrentIndex);

            if(isCurrentIndex){
                // Passing false for worldPositionStays keeps the cursor's local layout, so it sits
                // at the same offset inside whichever item is current.
                cursorRect.SetParent( _configMenus[i].selfRect, false );
            }
        }
    }

    private void ExecDecide() {
        AudioManager.Instance.PlaySe("decide42", 1f);
        // Without a callback, the decide sound plays but input stays enabled. Input is turned off
        // before the call, so repeated decide presses can't fire the callback again while the
        // caller reacts.
        if(_buttonClickCallback != null) {
            _isButtonAvailable = false;
            _buttonClickCallback(_selectedButtonIndex);
        }
    }

    /// <summary>
    /// Lets the caller resume input after a decision, or pause it.
    /// </summary>
    public void SetKeyAvailableState(bool state) {
        _isButtonAvailable = state;
    }


}
