/*
 * Runs the ending screen as a small state machine driven from Update: a title card, then (except
 * for ending 1) a result-detail page, then an ending list with three buttons. Start fills the
 * title from the static endingNo, which must be set before this scene loads. Saving the ending
 * flag, awarding achievements and opening key input all wait until the fade-in has finished.
 * _isReceiveKey and state together gate both keyboard handling and the mouse callbacks of the
 * ConfigMenu buttons, so each transition clears them first and sets them again once the next page
 * is shown. Leaving goes through confirmation dialogs, an optional tutorial, a fade-out and then a
 * load of TitleScene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// エンディング画面
/// </summary>
public class EndingSceneManager : MonoBehaviour
{
    /// <summary>
    /// 何のエンディングか
    /// </summary>
    public static int endingNo = 1;

    /// <summary>
    /// タイトル用
    /// </summary>
    public GameObject endingTitleParent;
    public Text endingNoText;
    public Text endingTitleText;
    public GameObject cursorObj;

    /// <summary>
    /// 結果詳細用
    /// </summary>
    [Header("------------------")]
    public GameObject endingResultDetailParent;
    public Text resultEndingNoText;
    public Text playTimeText;
    public Text heartNumText;
    public Text wordNumText;
    public List<TMP_Text> shotWordRankText = new List<TMP_Text>();
    public List<Text> shotWordRankCountText = new List<Text>();
    public List<HorizontalLayoutGroup> shotWordRankLayoutGroup = new List<HorizontalLayoutGroup>();
    public Text rankText;
    public GameObject resultDetailRankEffectObj;
    
    /// <summary>
    /// エンディング一覧用
    /// </summary>
    [Header("------------------")]
    public GameObject endingListParent;
    public RectTransform endingListParentRect;
    public GameObject endingListContainerPrefab;
    public GameObject endingListDescObj;
    public List<ConfigMenu> afterCommonButtonsConfigMenus = new List<ConfigMenu>();
    public RectTransform afterCommonButtonsCursorRect;

    /// <summary>
    /// Starts as WAIT so Update ignores input until the fade-in callback in Start moves it to the
    /// title state.
    /// </summary>
    private STATE state = STATE.WAIT;
    /// <summary>
    /// Index into afterCommonButtonsConfigMenus; ExecAfterDecide maps 0, 1 and 2 to its three
    /// actions.
    /// </summary>
    private int _selectedIndex = 0;

    /// <summary>
    /// A second gate on input besides state. It is cleared while a dialog or page change runs and
    /// set again from their callbacks, so Update and the mouse handlers do nothing in between.
    /// </summary>
    private bool _isReceiveKey = false;
    
    private void Awake()
    {
        // The cover is readied before the first frame so the scene stays covered until Start fades
        // it in, and every page except the title is hidden so only the title appears at fade-in.
        FadeCover.ReadyCover();
        
        endingTitleParent.SetActive(true);
        endingResultDetailParent.SetActive(false);
        resultDetailRankEffectObj.SetActive(false);
        endingListParent.SetActive(false);
        cursorObj.SetActive(false);
    }
    
    void Start()
    {
        state = STATE.WAIT;
        ReadyEndingResult();

        // Saving, achievements and enabling input wait for the 2-second fade-in to complete, so a
        // key press during the fade is ignored.
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_IN, 2.0f, () => 
        {
            //エンディング中の場合のエンディング到達を保存
            SaveDataAccessor.SetEndingDoneFlag(endingNo, true);
            // Each time ending 5 is reached, the after-stay-end content is restarted: its start
            // flag is set, its all-done flag is cleared and its story progress is reset to 0.
            if (endingNo == 5)
            {
                //startフラグを立てるのは同時
                SaveDataAccessor.SetAfterStayEndContentsStartFlag(true);
                //all doneは初期化
                SaveDataAccessor.SetAfterStayEndContentsAllDoneFlag(false);
                SaveDataAccessor.SetAfterStayEndStoryProgress(0);
            }
                
            //実績
            SetAchievement();
            cursorObj.SetActive(true);
            _isReceiveKey = true;
            state = STATE.ENDING_TITLE_KEY_INPUT_WAIT;
        });
    }

    /// <summary>
    /// Fills the title card. The pre-title text is formatted with endingNo, and the title comes
    /// from the key built by GetEndingTitleKey; for example, ending 3 reads ENDING_TITLE_3.
    /// </summary>
    private void ReadyEndingResult()
    {
        endingNoText.text = StringMasterManager.Instance.Get("ENDING_PRE_TITLE", endingNo);
        var titleKey = GetEndingTitleKey(endingNo);
        endingTitleText.text = StringMasterManager.Instance.Get(titleKey);
    }
    
    /// <summary>
    /// Instantiates one list entry per ending 1 to 5 under endingListParentRect, passing the saved
    /// done flag and IsEndingAvailable. Each call adds five more entries. The description object is
    /// shown only when at least one entry is available; from ending 5 none is, so it stays hidden.
    /// </summary>
    private void ReadyEndingList()
    {
        int availableNum = 0; //最低1つはあるかどうか
        for (int i = 1; i <= 5; i++)
        {
            var endingListContainer = Instantiate(endingListContainerPrefab, endingListParentRect).GetComponent<EndingListContainer>();
            bool isAvailable = IsEndingAvailable(i);
            endingListContainer.SetData(i, GetEndingTitleKey(i), SaveDataAccessor.GetEndingDoneFlag(i), isAvailable);

            if (isAvailable)
            {
                availableNum++;
            }
        }

        endingListDescObj.SetActive(availableNum > 0);
    }

    void Update()
    {
        if (!_isReceiveKey)
        {
            return;
        }
        
        // Only one page responds at a time. Each branch sets WAIT and clears _isReceiveKey before
        // swapping pages, then sets the next state.
        switch (state)
        {
            //タイトル
            case STATE.ENDING_TITLE_KEY_INPUT_WAIT:
                if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
                {
                    state = STATE.WAIT;
                    _isReceiveKey = false;
                    AudioManager.Instance.PlaySe("decide42");
                    endingTitleParent.SetActive(false);

                    // Ending 1 skips the result detail page and goes straight to the list.
                    if (endingNo == 1)
                    {
                        //1番だけ特別にダイレクトで一覧表示
                        ShowEndingListContent();

                        _isReceiveKey = true;
                        state = STATE.ENDING_LIST_KEY_INPUT_WAIT;
                    }
                    else
                    {
                        ShowResultDetailContent();

                        _isReceiveKey = true;
                        state = STATE.ENDING_RESULT_DETAIL_KEY_INPUT_WAIT;
                    }
                }
                break;
            case STATE.ENDING_RESULT_DETAIL_KEY_INPUT_WAIT:
                if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
                {
                    state = STATE.WAIT;
                    _isReceiveKey = false;
                    AudioManager.Instance.PlaySe("decide42");
                    endingResultDetailParent.SetActive(false);
                    resultDetailRankEffectObj.SetActive(false);
                    
                    ShowEndingListContent();

                    _isReceiveKey = true;
                    state = STATE.ENDING_LIST_KEY_INPUT_WAIT;
                }
                break;
            case STATE.ENDING_LIST_KEY_INPUT_WAIT:
                // Only the keyboard is read here; mouse hover and clicks on the list buttons
                // arrive through the ConfigMenu events hooked in ShowEndingListContent. The return
                // keeps a decide press from also moving the cursor in the same frame.
                if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
                {
                    ExecAfterDecide();
                    return;
                }
                
                if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
                {
                    // Up wraps from the first button to the last and down wraps from the last to
                    // the first; with three buttons, 0 up gives 2 and 2 down gives 0.
                    _selectedIndex--;
                    if (_selectedIndex < 0)
                    {
                        _selectedIndex = afterCommonButtonsConfigMenus.Count - 1;
                    }
                    AudioManager.Instance.PlaySe("cursor8");
                    UpdateSelectedCursorObj();
                    return;
                }
                if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
                {
                    _selectedIndex++;
                    if (_selectedIndex >= afterCommonButtonsConfigMenus.Count)
                    {
                        _selectedIndex = 0;
                    }
                    AudioManager.Instance.PlaySe("cursor8");
                    UpdateSelectedCursorObj();
                }
                
                break;
            case STATE.WAIT:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    
    private void ShowResultDetailContent()
    {
        resultEndingNoText.text = StringMasterManager.Instance.Get("ENDING_RESULT_ENDING_NO", endingNo);

        //プレイ時間
        PlayTimeTracker.Instance.ForceSavePlayTime();
        var playTimeSec = SaveDataAccessor.GetPlayTimeSec();
        // Splits the seconds into hours, minutes and seconds. For example, 3725 seconds gives 1, 2
        // and 5, shown as 01:02'05''. Hours are not capped, so 100 hours or more prints three
        // digits.
        var hour = playTimeSec / 3600;
        int min = (playTimeSec % 3600) / 60;
        int sec = playTimeSec % 60;
        string playTimeString = string.Format("{0:00}:{1:00}\'{2:00}\'\'", hour, min, sec);
        playTimeText.text = playTimeString;

        //ハート
        var heartMaxNum = GetMaxHeartNum();
        // The heart count is capped at GetMaxHeartNum, 75, for both the display and the score.
        var heartNum = Mathf.Min(SaveDataAccessor.GetTotalHeartNum(), heartMaxNum);
        heartNumText.text =  StringMasterManager.Instance.Get("NUM_MIN_MAX", new string[] { heartNum.ToString(), heartMaxNum.ToString() });

        //叫んだ言葉
        var talkWordHitCount = SaveDataAccessor.GetTalkWordHitCountListOrderByCount();
        // The total is the length of the list, one entry per word; the collected count is the
        // number of words hit at least once.
        var kindWordAll = talkWordHitCount.Count; //取得対象の言葉の数
        int kindWordGet = 0;
        foreach (var kvp in talkWordHitCount)
        {
            var hitCount = kvp.Value;
            if (hitCount > 0)
            {
                kindWordGet++;
            }
        }
        wordNumText.text =  StringMasterManager.Instance.Get("NUM_MIN_MAX", new string[] { kindWordGet.ToString(), kindWordAll.ToString() });

        //ランキング
        for (int i = 0; i < 3; i++)
        {
            if (talkWordHitCount.Count > i)
            {
                var kvp = talkWordHitCount[i];
                SetResultWordRankingView(shotWordRankText[i], shotWordRankCountText[i], kvp.Key, kvp.Value);
            }
            else
            {
                SetResultWordRankingView(shotWordRankText[i], shotWordRankCountText[i], "", 0);
            }
        }

        //ランク
        var resultPoint = 0;
        resultPoint += heartNum;
        resultPoint += kindWordGet;
        if (endingNo == 2)
        {
            resultPoint += 50;
        }
        if (endingNo == 3)
        {
            resultPoint += 75;
        }
        if (endingNo == 4)
        {
            resultPoint += 100;
        }
        if (endingNo == 5)
        {
            resultPoint += 125;
        }
        string rank = "";
        // Thresholds step by 50, from 100 for D up to 300 for S; anything below 100 is E.
        if (resultPoint >= 300)
        {
            rank = "S";
        }
        else if (resultPoint >= 250)
        {
            rank = "A";
        }
        else if (resultPoint >= 200)
        {
            rank = "B";
        }
        else if (resultPoint >= 150)
        {
            rank = "C";
        }
        else if (resultPoint >= 100)
        {
            rank = "D";
        }
        else
        {
            rank = "E";
        }
        rankText.text = rank;

        endingResultDetailParent.SetActive(true);
        resultDetailRankEffectObj.SetActive(true);

        //次のフレームでlayout groupのレイアウトを組む必要がある、そうしないと位置がズレるから
        InstantTimer.Instance.Wait(0.1f, () =>
        {
            // Runs 0.1 seconds after the rows are activated, once the new texts are in place, and
            // forces each ranking row to lay out again.
            foreach (var layoutGroup in shotWordRankLayoutGroup)
            {
                layoutGroup.SetLayoutHorizontal();
                layoutGroup.SetLayoutVertical();
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);
            }
        });
    }

    /// <summary>
    /// Sets one ranking row. Words in TalkTempMosaicWordList get the mosaic font material picked by
    /// using the WORD_MOSAIC config value as an index into mosaicFontMaterials; other words keep
    /// their current material.
    /// </summary>
    private void SetResultWordRankingView(TMP_Text targetWordText,Text targetCountText, string word, int count)
    {
        targetWordText.text = word;
        targetCountText.text = StringMasterManager.Instance.Get("ENDING_RESULT_SHOT_COUNT_DETAIL", count);
        //モザイク言葉かどうか = 禁止用語（非表示用語）かどうか
        if (TalkTempMosaicWordList.IsContain(word))
        {
            targetWordText.fontSharedMaterial = CommonResourceGetter.Instance.mosaicFontMaterials[SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC)];
        }
    }
    
    /// <summary>
    /// エンディング一覧へ
    /// </summary>
    private void ShowEndingListContent()
    {
        ReadyEndingList();
        endingListParent.SetActive(true);
        // Selection always restarts at the first button.
        _selectedIndex = 0;

        // Routes the mouse events of every button to the handlers below. Those handlers check
        // state and _isReceiveKey themselves, so events that arrive while a dialog is open are
        // ignored.
        foreach (var target in afterCommonButtonsConfigMenus)
        {
            target.OnSelectedByMouse += OnAfterConfigMenuSelectedByMouse;
            target.OnClickedByMouse += OnAfterConfigMenuClickedByMouse;
        }
        UpdateSelectedCursorObj();
    }
    
    /// <summary>
    /// 選択項目を更新する
    /// </summary>
    private void UpdateSelectedCursorObj()
    {
        // Marks only the button at _selectedIndex as selected and reparents the shared cursor
        // under its selfRect with worldPositionStays false, so the cursor keeps the same local
        // offset inside each button.
        for (int i = 0; i < afterCommonButtonsConfigMenus.Count; i++)
        {
            var target = afterCommonButtonsConfigMenus[i];

            var isSelected = i == _selectedIndex;
            target.SetSelectedStatus(isSelected);
            if (isSelected)
            {
                afterCommonButtonsCursorRect.SetParent(target.selfRect, false);
            }
        }
    }
    
    /// <summary>
    /// Hovering a different button selects it and plays the cursor sound; hovering the button
    /// already selected does nothing, so the sound is not repeated.
    /// </summary>
    private void OnAfterConfigMenuSelectedByMouse(ConfigMenu configMenu)
    {
        if (!_isReceiveKey || state != STATE.ENDING_LIST_KEY_INPUT_WAIT)
        {
            return;
        }

        if (_selectedIndex == afterCommonButtonsConfigMenus.IndexOf(configMenu))
        {
            return;
        }
        _selectedIndex = afterCommonButtonsConfigMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8");
        UpdateSelectedCursorObj();
    }

    /// <summary>
    /// A click on an unselected button only selects it; a click on the selected one runs the same
    /// action as the decide key.
    /// </summary>
    private void OnAfterConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (!_isReceiveKey || state != STATE.ENDING_LIST_KEY_INPUT_WAIT)
        {
            return;
        }

        //まだ選択されてないとき
        if (_selectedIndex != afterCommonButtonsConfigMenus.IndexOf(configMenu))
        {
            OnAfterConfigMenuSelectedByMouse(configMenu);
            return;
        }
        
        ExecAfterDecide();
    }
    
    private void ExecAfterDecide()
    {
        // Input stays off while a dialog is open. The dialog callbacks turn it back on, except the
        // confirmed exit path, which goes on into the scene change.
        _isReceiveKey = false;
        AudioManager.Instance.PlaySe("decide42");
        
        // Buttons 0 and 1 ask for confirmation and then open a URL from Define. Button 2 asks to
        // leave and, on yes, shows a closing text (a different one for ending 5) before
        // ExecSceneChange.
        switch (_selectedIndex)
        {
            case 0:
                SelectDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_ENDING_SELECT_TWITTER"), (isOk) =>
                {
                    if (isOk)
                    {
                        Application.OpenURL(Define.URL_TWITTER);
                    }
                    _isReceiveKey = true;
                });
                break;
            case 1:
                SelectDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_ENDING_SELECT_STORE_PAGE"), (isOk) =>
                {
                    if (isOk)
                    {
                        Application.OpenURL(Define.URL_STORE_PAGE);
                    }
                    _isReceiveKey = true;
                });
                break;
            case 2:
                SelectDialog.SimpleShow(StringMasterManager.Instance.Get("ENDING_LIST_ EXIT_CONFIRM"), (isYes) =>
                {
                    //戻る
                    if (!isYes)
                    {
                        _isReceiveKey = true;
                        return;
                    }
                    
                    //終了（シーン移動）
                    var descKey = endingNo == 5 ? "ENDING_STAY_EXIT_DESC" : "ENDING_LIST_EXIT_DESC";
                    DefaultDialog.SimpleShow(StringMasterManager.Instance.Get(descKey),
                        ExecSceneChange);
                });
                break;
        }
    }
    
    /// <summary>
    /// storyスキップチュートリアルが必要であれば出す
    /// 1番と5番はストブスオンライン関係ないから出さないことにした
    /// </summary>
    private void ShowStorySkipTutoIfNeeded(Action callback)
    {
        //すでに出たことがあれば出さない
        if (SaveDataAccessor.GetStorySkipTutorialFlag())
        {
            callback();
            return;
        }

        //1番と5番はストブスオンライン関係ないから出さない
        if (endingNo == 1 || endingNo == 5)
        {
            callback();
            return;
        }
        
        // The two-page tutorial is shown at most once: its flag is saved only after the player
        // closes it, and then the callback continues.
        List<String> descList = new List<string>();
        descList.Add(StringMasterManager.Instance.Get("TUTORIAL_STORY_FAST_FORWARD_1"));
        descList.Add(StringMasterManager.Instance.Get("TUTORIAL_STORY_FAST_FORWARD_2"));
        DefaultDialog.SimpleShowMulti(descList, () =>
        {
            SaveDataAccessor.SetStorySkipTutorialFlag(true);
            callback();
        });
    }

    /// <summary>
    /// シーン変更（主にエンディング一覧からタイトルに戻るときの処理）
    /// </summary>
    private void ExecSceneChange()
    {
        // The order is: the optional tutorial, stopping the BGM, a 2-second fade-out, resetting
        // the temporary flags, and 1 second later the load of TitleScene.
        ShowStorySkipTutoIfNeeded(() =>
        {
            AudioManager.Instance.StopBgm(0);
            FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, 2.0f, () =>
            {
                //一部セーブデータも追従して初期化されるから、シーンが変わった後じゃなくて、先にやる
                ResetTempData();
                InstantTimer.Instance.Wait(1.0f, () => { SceneManager.LoadScene("TitleScene"); });
            });
        });
    }

    private void ResetTempData()
    {
        // Clears the ready flags for the normal and together endings.
        SaveDataAccessor.SetReadyNormalEndFlag(false);
        SaveDataAccessor.SetReadyTogetherEndFlag(false);
    }

    /// <summary>
    /// エンディング停滞用の最後に残しておく滞在エンド演出その1
    /// </summary>
    private void ShowStayEndDialog()
    {
        string body = "";
        // Shows the player number text with the saved player name put in place of {name}, then a
        // second dialog, and then returns to the title through ExecSceneChange.
        GetUserNo(userNo =>
        {
            body = StringMasterManager.Instance.Get("ENDING_STAY_DIALOG_PLAYER_NO", userNo);
            body = body.Replace("{name}", SaveDataAccessor.GetPlayerName());
            DefaultDialog.SimpleShow(body, () =>
            {
                body = StringMasterManager.Instance.Get("ENDING_STAY_DIALOG_5");
                DefaultDialog.SimpleShow(body, () =>
                {
                    state = STATE.WAIT;
                    //タイトルへ戻る
                    ExecSceneChange();
                });
            });
        });
    }
    

    /// <summary>
    /// ユーザーナンバー取得
    /// 重複はしていいから、1-999でランダムで返す
    /// </summary>
    /// <param name="callback"></param>
    private void GetUserNo(Action<int> callback)
    {
        // The int overload of Random.Range excludes its upper bound, so the result lies from 1 to
        // 999, and the same number can come up more than once.
        var randomUserNo = UnityEngine.Random.Range(1, 1000); //999がmaxになる
        callback(randomUserNo);
    }

    /// <summary>
    /// ユーザーナンバー取得時にユーザー登録が必要なことが多いから、そういうときに呼び出す
    /// </summary>
    /// <param name="isNeed"></param>
    /// <param name="callback"></param>
    private void ExecUserRegistIfNeeded(bool isNeed, Action callback)
    {
        // When registration is not needed, the callback runs at once; otherwise ExecUserRegist
        // runs first and a dialog is shown before the callback.
        if (!isNeed)
        {
            callback();
            return;
        }

        ExecUserRegist(() =>
        {
            DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("ENDING_STAY_DIALOG_4"), callback);
        });
    }

    /// <summary>
    /// ユーザー登録 ※サーバー通信は行わず、常に成功扱い
    /// </summary>
    /// <param name="callback"></param>
    private void ExecUserRegist(Action callback)
    {
        callback();
    }
    
    private void SetAchievement()
    {
        // Awards the achievement for the reached ending, then ALL_ENDING only when the done flags
        // of all five endings are saved. Start sets the current ending's flag before this runs, so
        // reaching the last missing ending awards both.
        switch (endingNo)
        {
            case 1:
                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ENDING_1);
                break;
            case 2:
                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ENDING_2);
                break;
            case 3:
                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ENDING_3);
                break;
            case 4:
                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ENDING_4);
                break;
            case 5:
                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ENDING_5);
                break;
            default:
                Debug.LogError($"endingNo:{endingNo}に対応する実績がない");
                break;
        }

        for (int i = 1; i <= 5; i++)
        {
            //一つでも未達成があればオールエンディング条件未達成
            if (!SaveDataAccessor.GetEndingDoneFlag(i))
            {
                return;
            }
        }
        AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ALL_ENDING);
    }

    private string GetEndingTitleKey(int no)
    {
        return "ENDING_TITLE_" + no;
    }
    
    private bool IsEndingAvailable(int no)
    {
        // From ending 5, every entry is unavailable. Otherwise entry 1 is available only from
        // ending 1, entry 2 from ending 1 or 2, entries 3 and 4 always, and entry 5 from ending 1
        // or once the total hearts reach 75. For example, from ending 3 with 60 hearts, only
        // entries 3 and 4 are available.
        if (endingNo == 5)
        {
            return false;
        }
        
        switch (no)
        {
            case 1:
                return endingNo == 1;
            case 2:
                return endingNo == 1 || endingNo == 2;
            case 3:
                return true;
            case 4:
                return true;
            case 5:
                if (endingNo == 1)
                {
                    return true;
                }
                else
                {
                    return SaveDataAccessor.GetTotalHeartNum() >= GetMaxHeartNum();   
                }
            default:
                return false;
        }
    }
    
    private int GetMaxHeartNum()
    {
        // Shared by the heart display, the score cap and the availability of entry 5.
        return 75; //50だとかなり悩みやすい数値になる、悪い意味で否定表現系が有利になっちゃう
    }
    
    private enum STATE
    {
        ENDING_TITLE_KEY_INPUT_WAIT, //タイトル入力待ち
        ENDING_RESULT_DETAIL_KEY_INPUT_WAIT, //結果詳細入力待ち
        ENDING_LIST_KEY_INPUT_WAIT, //リスト入力待ち
        /// <summary>
        /// Used during page changes and while dialogs run; Update throws on any value not listed
        /// here.
        /// </summary>
        WAIT, //動作中
    }
}
