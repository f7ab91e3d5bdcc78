/*
 * Fills the attached TextMeshPro text with the localized string for stringKey, filled in with
 * replaceArgs, on Start and on each Refresh call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Text))]
public class TMPTextStringReplacer : MonoBehaviour
{
    public string stringKey;
    public string[] replaceArgs;
    public int fontId = 1;
    private TMP_Text txt;

    private void Start() {
        UpdateData();
    }

    public void Refresh() {
        UpdateData();
    }

    private void UpdateData() {
        if(txt == null) {
            txt = GetComponent<TMP_Text>();
        }  
		
        // A null or empty key leaves the text as it was authored.
        if(txt != null && (stringKey != "" && stringKey != null) ) {
            txt.text = StringMasterManager.Instance.Get(stringKey, replaceArgs);
        }
    }
}
