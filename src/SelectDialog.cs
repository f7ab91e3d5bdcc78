/*
 * Shows a two-button choice dialog built from a prefab. SimpleShow creates the dialog, sets the
 * body text and calls Show, which clears the selection, plays the scale tween and stores the
 * callback. Keyboard or pad input in Update and mouse events from each DialogButton both change
 * one shared selected index, and UpdateSelectedCoverObj redraws every button from that index. A
 * decision passes true to the callback when the first button is chosen and false otherwise, then
 * hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SRF;
using System;
using uTools;
using System.Collections.Generic;
using DG.Tweening;
using InControl;


public class SelectDialog : DefaultDialog {

    public List<Image> buttonCoverImageList = new List<Image>();
    public List<Text> buttonTextList = new List<Text>();
    public List<DialogButton> dialogButtons = new List<DialogButton>();

    private Action<bool> buttonClickCallback;
    /// <summary>
    /// -1 means nothing is selected yet; 0 and 1 are positions in dialogButtons.
    /// </summary>
    private int _selectedButtonIndex;

    private static int dialogCount = 0;
    private static string prefabPath = "Prefab/ui/SelectDialog";

    public static SelectDialog CreateInstance(){
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        return obj.GetComponent<SelectDialog>();
    }

    public static void SimpleShow(string body, Action<bool> callback=null) {
        var dialog = SelectDialog.CreateInstance();
        dialog.SetData(body);
        dialog.Show(callback);
    }

    void Awake(){
        base.Awake();
    }
    
    private void Start() {
        // The mouse handlers are attached once here. They do nothing until Show sets
        // _isButtonAvailable.
        foreach(DialogButton b in dialogButtons) {
            b.OnSelectedByMouse += OnButtonSelectedByMouse;
            b.OnClickedByMouse += OnButtonClickedByMouse;
        }
    }

    protected void Update () {
        if(_isButtonAvailable){
            if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE)) {
                // With no selection (-1 after Show), the first decide press only highlights button
                // 0, and a second press decides. That branch does not return, so the left and
                // right keys below are still checked in the same frame.
                if(_selectedButtonIndex >= 0 && _selectedButtonIndex <= 1){
                    ExecDecide();
                    return;
                } else {
                    AudioManager.Instance.PlaySe("cursor8", 1f); 
                    _selectedButtonIndex = 0;
                    UpdateSelectedCoverObj();
                }
            }

            if(InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT)) {
                AudioManager.Instance.PlaySe("cursor8", 1f); 

                // From -1, left selects 0 and right selects 1. After that, both keys toggle
                // between the two buttons.
                if(_selectedButtonIndex == 0) {
                    _selectedButtonIndex = 1;
                }else{
                    _selectedButtonIndex = 0;
                }
                UpdateSelectedCoverObj();
            }

            if(InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT)) {
                AudioManager.Instance.PlaySe("cursor8", 1f); 

                if(_selectedButtonIndex == 1) {
                    _selectedButtonIndex = 0;
                }else{
                    _selectedButtonIndex = 1;
                }
                UpdateSelectedCoverObj();
            }
        }
    }

    public void Show(Action<bool> callback=null) {
        _selectedButtonIndex = -1;
        UpdateSelectedCoverObj();

        utScale.Play(uTools.PlayDirection.Forward);

        buttonClickCallback = callback;
        _isButtonAvailable = true;
    }


    private void OnButtonSelectedByMouse(DialogButton dialogButton){
        if(!_isButtonAvailable) return;
        if(_selectedButtonIndex == dialogButtons.IndexOf(dialogButton)) return;

        AudioManager.Instance.PlaySe("cursor8", 1f);

        _selectedButtonIndex = dialogButtons.IndexOf(dialogButton);
        UpdateSelectedCoverObj();
    }

    private void OnButtonClickedByMouse(DialogButton dialogButton){
        if(!_isButtonAvailable) return;
        // Clicking a button that is not selected only selects it, so deciding by mouse needs a
        // click on the button that is already highlighted.
        if(_selectedButtonIndex != dialogButtons.IndexOf(dialogButton)) {
            OnButtonSelectedByMouse(dialogButton);
            return;
        }

        ExecDecide();
    }

    private void UpdateSelectedCoverObj() {
        for(int i = 0; i < dialogButtons.Count; ++i) {
            dialogButtons[i].SetSelectedState(i == _selectedButtonIndex, 0.25f);
        }
    }

    private void ExecDecide() {
        AudioManager.Instance.PlaySe("decide42", 1f);

        // Index 0 maps to true and index 1 maps to false.
        buttonClickCallback?.Invoke(_selectedButtonIndex == 0);
        Hide();
    }

}
