/*
 * Sets the attached Text to the localized string for stringKey on Start and on Refresh, then
 * compares the current language with fontId.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextStringReplacer : MonoBehaviour
{
    public string stringKey;
    public string[] replaceArgs;
    public int fontId = 1;
    private Text txt;

    private void Start() {
        UpdateData();
    }

    public void Refresh() {
        UpdateData();
    }

    private void UpdateData() {
        if(txt == null) {
            txt = GetComponent<Text>();
        }

        if(txt != null) {
            if(stringKey != "" && stringKey != null) {
                txt.text = StringMasterManager.Instance.Get(stringKey, replaceArgs);
            }

            //テキストが英語じゃなく、フォントid=indexが１（RitsuKaiTextPro-SDF）以外なら修正する
            var language = StringMasterManager.Instance.GetCurrentLangName();
            if(language == "en") {
                language = "ja"; //英語の場合は日本語として考える
            }

            // Because en was turned into ja above, only other languages reach this check. For
            // those, any fontId other than 1 is set to 1, and only the field itself changes.
            if(language != "ja" && fontId != 1){
                fontId = 1; //日本語フォントに強制する
            }
        }
    }
}
