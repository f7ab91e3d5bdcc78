using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Test scene for the chapter result title: each decide key or left click replays the type-on
/// title, then pops in the body text with effects and sound.
/// </summary>
public class TestChapterResult : MonoBehaviour
{
    public TMP_Text titleText;
    public GameObject bodyTextObj;

    public GameObject effectPrefab1;

    public GameObject effectObj;
    public RectTransform effectParentRect;

    // 再生中のタイトル表示
    private Coroutine _typeTextCoroutine;

    // Start is called before the first frame update
    void Start()
    {
        titleText.text = "";
        bodyTextObj.SetActive(false);

        effectObj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
        {
            Exec();
        }
    }

    private void Exec()
    {
        // Reset first so a replay starts from an empty title and a hidden body; a title still
        // typing stops, so its callback does not show the body during this run.
        titleText.text = "";
        bodyTextObj.SetActive(false);
        if (_typeTextCoroutine != null) StopCoroutine(_typeTextCoroutine);

        _typeTextCoroutine = StartCoroutine(TypeText(StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_PREDICT_COLOR", "あなた") + "…", () =>
        {
            // 待ち
            InstantTimer.Instance.Wait(0.4f / 0.6f, () =>
            {
                bodyTextObj.SetActive(true);
                var rect = bodyTextObj.GetComponent<RectTransform>();
                // Scaled from zero so DOScale can pop it in over 0.1 seconds with an overshoot.
                rect.localScale = Vector3.zero;
                rect.DOScale(1, 0.1f).SetEase(Ease.OutBack);

                effectObj.SetActive(true);
                AudioManager.Instance.PlaySe("result_disp");
                AudioManager.Instance.PlaySe("ahn");
            });

        }));

    }

    /// <summary>
    /// Reveals the title one visible character per 1/30 second, then calls callback once.
    /// </summary>
    private IEnumerator TypeText(string body, Action callback)
    {
        float speed = 1f / 30f;
        titleText.text = body;
        titleText.maxVisibleCharacters = 0;

        int maxLen = 0;
        for (int i = 0; i < body.Length; i++)
        {
            // Rich text tags like <color> are skipped when counting, since maxVisibleCharacters
            // counts only rendered characters; a '<' with no closing '>' would run past the end of
            // the string.
            if (body[i] == '<')
            {
                while (body[i] != '>')
                {
                    i++;
                }
            }
            else
            {
                maxLen++;
            }

        }

        for (int i = 0; i < maxLen; i++)
        {
            titleText.maxVisibleCharacters = i + 1;

            yield return new WaitForSeconds(speed);
        }

        callback();
    }
}
