/*
 * Adds a title to SelectDialog. It reuses the two-button selection and callback logic and adds
 * only its own prefab path and a TMP title field.
 */
using UnityEngine;
using UnityEngine.UI;
using SRF;
using System;
using uTools;
using TMPro;

public class TitleBodySelectDialog : SelectDialog {

    public TMP_Text titleText;

    static int dialogCount = 0;
    static string prefabPath = "Prefab/ui/TitleBodySelectDialog";

    /// <summary>
    /// The new modifier hides SelectDialog.CreateInstance so that this type loads its own prefab.
    /// Calling CreateInstance through the SelectDialog name still loads the plain prefab.
    /// </summary>
    public static new TitleBodySelectDialog CreateInstance(){
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        return obj.GetComponent<TitleBodySelectDialog>();
    }

    public static void SimpleShow(string title, string body, Action<bool> callback=null) {
        var dialog = TitleBodySelectDialog.CreateInstance();
        dialog.SetData(title, body);
        // Show is inherited from SelectDialog, so the callback gets true for the first button and
        // false for the second.
        dialog.Show(callback);
    }

    void Awake(){
        base.Awake();
    }

    public void SetData(string title, string body) {
        titleText.text = title;
        bodyText.text = body;
    }
}
