/*
 * Loads the dialog prefab from Resources, instantiates a copy and returns its PopUpDialog
 * component; Awake only runs the base dialog's Awake, and Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class PopUpDialog : DefaultDialog
{
    private static int dialogCount = 0;
    private static string prefabPath = "Prefab/ui/PopUpDialog";

    
    public static PopUpDialog CreateInstance()
    {
        var popup = Resources.Load(prefabPath);
        var instance = Instantiate<GameObject>((GameObject)popup);
        return instance.GetComponent<PopUpDialog>();
    }

    
    void Awake()
    {
        base.Awake();
    }

    
    protected void Update()
    {
    }
}
