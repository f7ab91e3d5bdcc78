/*
 * Drives a fake terminal panel. Show fills fixed rows of lineTextList with localized text for the
 * "before", "ready" or "exec" phase. In "exec", after a 1.5 s delay, Update starts a 0.1 s tick
 * that nudges a random progress percentage and redraws a 30-character bar on row 1. The percentage
 * is kept between a minimum and maximum that outside code sets through SetProgressAllowMinPer and
 * SetProgressAllowMaxPer, and WaitPcProgress polls until a threshold is reached. StartWarningMode
 * blinks a background image, then types four lines into rows 2 to 5 before calling back.
 * lineTextList needs at least six entries for the indexes used here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryPcObj : MonoBehaviour
{
    public GameObject contentsParent = null;
    public List<Text> lineTextList = new List<Text>();
    public RectTransform blinkSquareParentRect = null;
    public Color normalTextColor = Color.black;
    public Color warningTextColor = Color.white;

    public Image warningBgImage = null;

    private bool _isExecGoing = false;
    private float _execUpdateTimer = 0f;
    private float _currentProgressPer = 0f;
    /// <summary>
    /// The ceiling starts below 100, so progress stalls short of completion until
    /// SetProgressAllowMaxPer raises it; completion needs a maximum of exactly 100.
    /// </summary>
    private float _progressAllowMaxPer = 91.9f;
    private float _progressAllowMinPer = 0f;

    private void Awake()
    {
        // A zero-duration fade makes the image transparent at once, so the first blink fades up
        // from nothing.
        warningBgImage.DOFade(0f, 0f);
        warningBgImage.gameObject.SetActive(false);

        ResetText();
    }

    private void Update()
    {
        if (!_isExecGoing)
        {
            return;
        }

        // 実行開始後のパーセント増減
        _execUpdateTimer += Time.deltaTime;
        // The timer resets to zero rather than subtracting 0.1, so any excess time is dropped and
        // progress steps at most once per 0.1 s.
        if (_execUpdateTimer >= 0.1f)
        {
            _execUpdateTimer = 0f;

            UpdateExecProgress();
        }
    }

    public void ResetText()
    {
        // Besides clearing text, this restores normalTextColor, which undoes the warning colour
        // that DispWarningDetailText applies.
        foreach (Text text in lineTextList)
        {
            text.text = "";
            text.color = normalTextColor;
        }
        blinkSquareParentRect.gameObject.SetActive(false);
    }

    public void Start()
    {
    }

    /// <summary>
    /// preMaxStages is used only by "before" and maxStages only by "ready". An unknown phase leaves
    /// every row cleared. callback runs right away, before the 1.5 s "exec" delay ends.
    /// </summary>
    public void Show(string phase, int preMaxStages, int maxStages, int clearedStages, Action callback = null)
    {
        ResetText();
        switch (phase)
        {
            case "before":
                lineTextList[1].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_CONDITION", new string[] {
                    clearedStages.ToString(),
                    preMaxStages.ToString()
                });
                lineTextList[3].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_TIME_LIMIT");
                // Passing false keeps the square's local layout, so it sits relative to row 5
                // rather than keeping its old world position.
                blinkSquareParentRect.SetParent(lineTextList[5].rectTransform, false);
                blinkSquareParentRect.gameObject.SetActive(true);
                break;

            case "ready":
                lineTextList[1].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_CONDITION_CLEAR", new string[] {
                    clearedStages.ToString(),
                    maxStages.ToString()
                });
                lineTextList[3].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_READY_1");
                lineTextList[4].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_READY_2");
                blinkSquareParentRect.SetParent(lineTextList[5].rectTransform, false);
                blinkSquareParentRect.gameObject.SetActive(true);
                break;

            case "exec":
                AudioManager.Instance.PlaySe("key_tap");
                lineTextList[0].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_EXEC_TITLE");
                blinkSquareParentRect.gameObject.SetActive(false);
                InstantTimer.Instance.Wait(1.5f, () =>
                {
                    AudioManager.Instance.PlaySe("world_init_start");
                    // This flag is cleared only when progress reaches 100, so ticking continues
                    // until then.
                    _isExecGoing = true;
                });
                break;
        }

        callback?.Invoke();
    }

    public void Hide(Action callback = null)
    {
        // The callback runs before Destroy, so it can still use this object during the current
        // frame.
        callback?.Invoke();
        Destroy(gameObject);
    }

    public void StartWarningMode(Action callback)
    {
        ExecWarningBgBlink(3, () =>
        {
            AudioManager.Instance.PlayBgm("inutsu_blue");
            List<string> warningDispStringList = new List<string>()
            {
                StringMasterManager.Instance.Get("STORY_PC_TEXT_WARNING_1"),
                StringMasterManager.Instance.Get("STORY_PC_TEXT_WARNING_2"),
                StringMasterManager.Instance.Get("STORY_PC_TEXT_WARNING_3"),
                StringMasterManager.Instance.Get("STORY_PC_TEXT_WARNING_4")
            };
            List<Text> warningTargetTextList = new List<Text>()
            {
                lineTextList[2],
                lineTextList[3],
                lineTextList[4],
                lineTextList[5]
            };
            StartCoroutine(DispWarningDetailText(warningDispStringList, warningTargetTextList, () =>
            {
                callback();
            }));
        });
    }

    /// <summary>
    /// Each round fades to 0.6 in 0.05 s, holds for 0.6 s, fades out, waits 0.6 s, then recurses.
    /// With 3, there are three 1.2 s rounds, then a fourth sound and fade-up that stays at 0.6,
    /// with the callback firing 0.3 s later.
    /// </summary>
    private void ExecWarningBgBlink(int remainCount, Action callback)
    {
        AudioManager.Instance.PlaySe("pc_warning");

        warningBgImage.gameObject.SetActive(true);
        warningBgImage.DOFade(0.6f, 0.05f);
        InstantTimer.Instance.Wait(0.6f, () =>
        {
            warningBgImage.DOFade(0f, 0.05f);
            InstantTimer.Instance.Wait(0.6f, () =>
            {
                remainCount--;
                if (remainCount > 0)
                {
                    ExecWarningBgBlink(remainCount, callback);
                }
                else
                {
                    AudioManager.Instance.PlaySe("pc_warning");
                    warningBgImage.DOFade(0.6f, 0.05f);
                    InstantTimer.Instance.Wait(0.3f, () =>
                    {
                        callback();
                    });
                }
            });
        });
    }

    /// <summary>
    /// Each line is typed one character per 0.1 s, with an extra 0.1 s pause after the line. Spaces
    /// are typed silently. A count mismatch is only logged, and the loop follows dispStringList.
    /// </summary>
    private IEnumerator DispWarningDetailText(List<string> dispStringList, List<Text> targetTextList, Action callback)
    {
        if (dispStringList.Count != targetTextList.Count)
        {
            Debug.LogError("要素数不一致");
        }
        for (int i = 0; i < dispStringList.Count; i++)
        {
            // 対象の表示文字列を検出
            string dispString = dispStringList[i];
            Text targetText = targetTextList[i];
            targetText.color = warningTextColor;
            for (int j = 0; j < dispString.Length; j++)
            {
                if (dispString.Substring(j, 1) != " ")
                {
                    AudioManager.Instance.PlaySe("pc_warning_text");
                }
                targetText.text = dispString.Substring(0, j + 1);
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.1f);
        }

        callback();
    }

    /// <summary>
    /// A minimum below 90 also resets the maximum to min + 20, capped at 91.9. For example, 50
    /// gives 70 and 80 gives 91.9. This can lower a maximum set earlier. A minimum of 90 or more
    /// leaves the maximum alone.
    /// </summary>
    public void SetProgressAllowMinPer(float per)
    {
        _progressAllowMinPer = per;
        if (_progressAllowMinPer < 90f)
        {
            _progressAllowMaxPer = Mathf.Min(91.9f, _progressAllowMinPer + 20f);
        }
    }

    public void SetProgressAllowMaxPer(float per)
    {
        _progressAllowMaxPer = per;
        // Pulling the minimum down keeps the clamp range ordered when the ceiling drops below it.
        if (_progressAllowMinPer > _progressAllowMaxPer)
        {
            _progressAllowMinPer = _progressAllowMaxPer;
        }
    }

    private void UpdateExecProgress()
    {
        float preProgressPer = _currentProgressPer;
        // A step of 0.1 to 0.4 every 0.1 s gives roughly 1 to 4 percent per second.
        _currentProgressPer += UnityEngine.Random.Range(0.1f, 0.4f);
        // Below a ceiling under 100, reaching it knocks progress back by 0.5 to 2, so the number
        // jitters instead of freezing. For example, with a ceiling of 70, 69.9 + 0.3 = 70.2, then
        // minus 1.0 gives 69.2.
        if (_currentProgressPer >= _progressAllowMaxPer && _progressAllowMaxPer < 100f)
        {
            _currentProgressPer -= UnityEngine.Random.Range(0.5f, 2f);
        }
        _currentProgressPer = Mathf.Clamp(_currentProgressPer, _progressAllowMinPer, _progressAllowMaxPer);

        // This happens when the clamp pins the value to the same bound twice, for example when the
        // minimum equals the maximum.
        if (preProgressPer == _currentProgressPer)
        {
            // 更新なしの場合は出さない
            return;
        }

        int maxBarAmount = 30;
        // For a percentage from 0 to 100 the bar totals 30 characters. For example, 45.5% gives
        // 13.65, truncated to 13 '=' and 17 spaces.
        int barAmount = (int)(_currentProgressPer / 100f * maxBarAmount);
        int spaceAmount = maxBarAmount - barAmount;
        string progressBar = new String('=', barAmount) + new String(' ', spaceAmount);

        // 現在実行しているプロセスを偽装
        string execProcessString = "";
        // Exact equality works because Clamp returns the bound itself once the value reaches a
        // maximum of 100.
        if (_currentProgressPer == 100f)
        {
            AudioManager.Instance.PlaySe("world_reset");
            execProcessString = StringMasterManager.Instance.Get("STORY_PC_TEXT_EXEC_COMPLETE");
            _isExecGoing = false;
        }
        else
        {
            // The fake figure grows with progress. At 50% the factor is 6, so the value falls
            // between 6 and 18.
            float execBytes = UnityEngine.Random.Range(1f, 3f) * (1f + _currentProgressPer / 10f);
            execProcessString = StringMasterManager.Instance.Get("STORY_PC_TEXT_EXEC_BYTE", new string[]{ execBytes.ToString("F1") });
        }

        // Row 1 is overwritten each tick with the progress line, and the process text is appended
        // after it.
        lineTextList[1].text = StringMasterManager.Instance.Get("STORY_PC_TEXT_EXEC_PROGRESS", new string[]{
            _currentProgressPer.ToString("F1"),
            progressBar
        });
        lineTextList[1].text += execProcessString;
    }

    public void WaitPcProgress(float per, Action callback)
    {
        StartCoroutine(CheckPcProgress(per, callback));
    }

    /// <summary>
    /// Checks every 0.1 s and calls back once, on the first step if the threshold is already met.
    /// It keeps waiting while the allowed maximum stays below per.
    /// </summary>
    private IEnumerator CheckPcProgress(float per, Action callback)
    {
        while (true)
        {
            if (_currentProgressPer >= per)
            {
                callback();
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
