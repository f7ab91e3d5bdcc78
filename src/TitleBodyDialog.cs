/*
 * Shows a dialog with a title and a body. SimpleShow loads the prefab, writes both texts and calls
 * the inherited Show with an optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using SRF;
using System;
using uTools;

public class TitleBodyDialog : DefaultDialog {

    public Text titleText;

    private static int dialogCount = 0;
    private static string prefabPath = "Prefab/ui/TitleBodyDialog";

    public static TitleBodyDialog CreateInstance(){
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        return obj.GetComponent<TitleBodyDialog>();
    }

    public static void SimpleShow(string title, string body, Action callback=null) {
        var dialog = TitleBodyDialog.CreateInstance();
        dialog.SetData(title, body);
        dialog.Show(callback);
    }

    void Awake(){
        // Unity calls this Awake instead of the base one, so the base setup is called explicitly.
        base.Awake();
    }

    public void SetData(string title, string body) {
        // titleText has to be assigned on the prefab. bodyText is a field of the base dialog.
        titleText.text = title;
        bodyText.text = body;
    }
}
