/*
 * Types one line of text into a UI Text one character every 0.05 seconds, playing a sound for each
 * character that is not a space, then invokes the callback. Holding the story-skip key fills in
 * the rest of the line at once.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テキスト1行を表示するオブジェクト
/// </summary>
public class InnerWorldPromptTextObj : MonoBehaviour
{
    public Text text;

    /// <summary>
    /// テキストをセット 表示開始
    /// </summary>
    public void SetText(string body, System.Action callback)
    {
        StartCoroutine(ShowText(body, callback));
    }

    /// <summary>
    /// テキストを一文字ずつ順番に表示
    /// </summary>
    private IEnumerator ShowText(string body, System.Action callback)
    {
        text.text = "";

        for (int i = 0; i < body.Length; i++)
        {
            var charStr = body[i];

            // 表示スキップ
            if (InputWrapper.Instance.GetStorySkipKeyPressing())
            {
                AudioManager.Instance.PlaySe("pc_word_disp", 1f);
                text.text = body;
                break;
            }

            // 表示音
            if (charStr.ToString() != " ")
            {
                AudioManager.Instance.PlaySe("pc_word_disp", 1f);
            }

            text.text += charStr.ToString();
            yield return new WaitForSeconds(0.05f);
        }

        // Runs after the loop finishes or after a skip break, so the callback fires once per line.
        // With an empty body the loop never runs and the callback fires at once.
        callback();
    }
}
