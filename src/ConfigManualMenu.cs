/*
 * Copies a title and its keyboard and controller binding texts into three text fields in one call,
 * keeping no state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfigManualMenu : MonoBehaviour
{
    public Text titleText;
    public TMP_Text keyboardText;
    public TMP_Text controllerText;

    public void SetText(string title, string keyboard, string controller)
    {
        titleText.text = title;
        keyboardText.text = keyboard;
        controllerText.text = controller;
    }
}
