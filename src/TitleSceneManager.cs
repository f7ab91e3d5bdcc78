/*
 * Drives the three-button title menu (start, continue, options), whose labels and enabled state
 * depend on save flags read in Start. Keyboard and mouse both move _currentCursorIndex and call
 * DecideResult. _isKeyInputAvailable gates every input path: it is cleared whenever a dialog, fade
 * or scene change begins, and set again by Start and by dialog callbacks. Starting a new game runs
 * a chain of dialogs (overwrite confirmation, difficulty, mosaic, auto-save). ExecGameStartInit
 * then fades out and picks the next scene from the save flags.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class TitleSceneManager : MonoBehaviour
{
    /// <summary>
    /// Index 0 is start, 1 is continue and 2 is options, matching the label list in ReadyButtons
    /// and the cases in DecideResult.
    /// </summary>
    public List<TitleSelectPanelButton> titleSelectPanelButtonList = new List<TitleSelectPanelButton>();

    public SpriteRenderer centerCharaSpriteRenderer;

    public GameObject leftCharaObj;
    public GameObject rightCharaObj;

    public GameObject startButtonFocusEffectObj;
    public TMP_Text startButtonText;

    /// <summary>
    /// Post-processing volume whose weight ExecGlitchVolumeShake pulses between 0 and 0.1; it is
    /// kept at 0 otherwise.
    /// </summary>
    public Volume glitchVolume;

    public GameObject startButtonStrikethroughObj;

    /// <summary>
    /// -1 means nothing is selected, and up or down from -1 both go to 0. ReadyButtons sets it to 1
    /// or 0 before input is enabled.
    /// </summary>
    private int _currentCursorIndex = -1;

    private bool _isKeyInputAvailable;

    private bool _isExistSaveData;

    private void Awake()
    {
    }

    /// <summary>
    /// ReadyButtons turns input off, the character and event setup follow, and input is enabled
    /// only at the end, so no key press reaches DecideResult before the buttons are labelled.
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = 60;
        if (!Define.ENABLE_ALL_LOG)
        {
            Debug.unityLogger.filterLogType = LogType.Error;
        }

        glitchVolume.weight = 0f;
        startButtonFocusEffectObj.SetActive(false);
        startButtonStrikethroughObj.SetActive(false);

        AudioManager.Instance.PlayBgm("title");

        _isExistSaveData = IsExistSaveData();

        // Counting starts, seeded with the saved seconds, only if no count is already running, so
        // a running count is not restarted from the saved value.
        if (!PlayTimeTracker.Instance.IsAlreadyStartCount())
        {
            PlayTimeTracker.Instance.StartPlayTimeCount(
                SaveDataAccessor.GetPlayTimeSec()
            );
        }

        ReadyButtons();

        // クリア後に最初の3人に戻っているので、ここで消す
        if (SaveDataAccessor.GetReadyNormalEndFlag())
        {
            centerCharaSpriteRenderer.DOFade(0f, 0f);
        }


        // The side characters are hidden during the after-stay-end content; ReadyButtons has
        // already disabled start for the same condition.
        if (SaveDataAccessor.GetAfterStayEndContentsStartFlag() &&
            !SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag())
        {
            leftCharaObj.SetActive(false);
            rightCharaObj.SetActive(false);
        }


        foreach (var titleSelectPanelButton in titleSelectPanelButtonList)
        {
            titleSelectPanelButton.OnSelectedByMouse += OnButtonSelectedByMouse;
            titleSelectPanelButton.OnClickedByMouse += OnButtonClickedByMouse;
        }

        _isKeyInputAvailable = true;

        AchievementManager.SetAllEarnedAchievement();
    }

    /// <summary>
    /// Labels the buttons, disables start or continue according to the save flags, and picks the
    /// first cursor: continue (1) when it is usable, otherwise start (0). If the label count
    /// differs from the button count, it logs an error and returns before selecting anything or
    /// running the glitch effect.
    /// </summary>
    private void ReadyButtons()
    {
        _isKeyInputAvailable = false;

        _currentCursorIndex = 1;

        List<string> buttonTitleList = new List<string>();
        buttonTitleList.Add(StringMasterManager.Instance.Get("TITLE_START"));
        buttonTitleList.Add(StringMasterManager.Instance.Get("TITLE_CONTINUE"));
        buttonTitleList.Add(StringMasterManager.Instance.Get("TITLE_OPTION"));

        if (buttonTitleList.Count != titleSelectPanelButtonList.Count)
        {
            Debug.LogError("ボタンの数とボタンタイトルの数が一致しません");
            return;
        }

        for (int i = 0; i < buttonTitleList.Count; i++)
        {
            var titleSelectPanelButton = titleSelectPanelButtonList[i];
            titleSelectPanelButton.SetText(buttonTitleList[i]);
            titleSelectPanelButton.SetSelectedState(false);

            // EX3後の追加コンテンツ後にゲームスタートを無効化する
            if (i == 0 &&
                SaveDataAccessor.GetAfterStayEndContentsStartFlag() &&
                !SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag())
            {
                titleSelectPanelButton.SetDisabled();
                startButtonStrikethroughObj.SetActive(true);
            }

            // 続きから始めるボタンだが、条件付きで無効化する
            if (i == 1)
            {
                // Continue is disabled with no save data, right after the world-init story, or
                // when a normal or together ending is ready; in each case start is preselected.
                if (!_isExistSaveData || IsWorldInitRightAfter() ||
                    SaveDataAccessor.GetReadyNormalEndFlag()  ||
                    SaveDataAccessor.GetReadyTogetherEndFlag())
                {
                    titleSelectPanelButton.SetDisabled();

                    // 3つしかボタンがないので、開始ボタンを選択させる
                    _currentCursorIndex = 0;
                }
            }
        }

        MoveCursor(_currentCursorIndex, true);

        // The same conditions that disable continue turn start into a question label with a focus
        // effect. BGM is paused during the glitch pulses and resumed afterward.
        if (IsWorldInitRightAfter() ||
            SaveDataAccessor.GetReadyNormalEndFlag() ||
            SaveDataAccessor.GetReadyTogetherEndFlag() )
        {
            AudioManager.Instance.PauseBgm();

            titleSelectPanelButtonList[0].SetText(StringMasterManager.Instance.Get("TITLE_START_QUESTION"));

            startButtonFocusEffectObj.SetActive(true);
            ExecGlitchVolumeShake(() =>
            {
                // ボリュームバグ流してから再度始める
                AudioManager.Instance.ResumeBgm();

                DOTweenTMPAnimator animator = new DOTweenTMPAnimator(this.startButtonText);
                float duration = 1f;
                // t秒間で回転（1文字ずつずらす）
                float delayPer = (1f / animator.textInfo.characterCount);
                // Each character does a 720° Y spin over 1 second, staggered by 1/characterCount
                // seconds. With 5 characters, delayPer is 0.2 and character 4 starts 0.8 seconds
                // after character 0, so all starts fall within one second.
                for (int i = 0; i < animator.textInfo.characterCount; ++i)
                {
                    DOTween.Sequence()
                      .Append(animator.DORotateChar(i, new Vector3(0f, 720f, 0f), duration, RotateMode.FastBeyond360)
                      .SetEase(Ease.OutQuad))
                      .SetDelay(delayPer * i)
                      .AppendInterval(2 - delayPer * i)
                      .SetLoops(-1);
                }
            });
        }
    }

    /// <summary>
    /// Decide is checked first and returns, so an arrow press in the same frame is ignored. Up
    /// wraps from 0 to the last index and down wraps from the last index to 0; with three buttons,
    /// up from 0 gives 2.
    /// </summary>
    private void Update()
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            DecideResult(_currentCursorIndex);
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            if (_currentCursorIndex == -1)
            {
                _currentCursorIndex = 0;
            }
            else
            {
                _currentCursorIndex -= 1;

                if (_currentCursorIndex < 0)
                {
                    _currentCursorIndex = titleSelectPanelButtonList.Count - 1;
                }
            }

            MoveCursor(_currentCursorIndex);
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
        {
            if (_currentCursorIndex == -1)
            {
                _currentCursorIndex = 0;
            }
            else
            {
                _currentCursorIndex += 1;

                if (_currentCursorIndex >= titleSelectPanelButtonList.Count)
                {
                    _currentCursorIndex = 0;
                }
            }

            MoveCursor(_currentCursorIndex);
        }
    }

    /// <summary>
    /// Hovering selects a button by its list index. Hovering the already selected button returns
    /// early, so MoveCursor does not replay the cursor sound.
    /// </summary>
    private void OnButtonSelectedByMouse(TitleSelectPanelButton titleSelectPanelButton)
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        if (_currentCursorIndex == titleSelectPanelButtonList.IndexOf(titleSelectPanelButton))
        {
            return;
        }

        _currentCursorIndex = titleSelectPanelButtonList.IndexOf(titleSelectPanelButton);

        MoveCursor(_currentCursorIndex);
    }

    /// <summary>
    /// A click on an unselected button only selects it; a click on the selected button decides.
    /// Choosing a new button by mouse therefore takes two clicks.
    /// </summary>
    private void OnButtonClickedByMouse(TitleSelectPanelButton titleSelectPanelButton)
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        if (_currentCursorIndex != titleSelectPanelButtonList.IndexOf(titleSelectPanelButton))
        {
            OnButtonSelectedByMouse(titleSelectPanelButton);
            return;
        }

        DecideResult(_currentCursorIndex);
    }

    /// <summary>
    /// Disabled buttons play the refusal sound, except start: a disabled start still reaches case 0
    /// so its dialog can explain why the game cannot begin. The decide sound plays before that
    /// dialog's refusal sound.
    /// </summary>
    private void DecideResult(int index)
    {
        if (titleSelectPanelButtonList[index].IsDisabled() && index != 0)
        {
            AudioManager.Instance.PlaySe("beap_cant");
            return;
        }

        AudioManager.Instance.PlaySe("decide42");

        switch (index)
        {
            case 0:
                // Start is blocked during the after-stay-end content, and input returns when the
                // dialog closes.
                if (SaveDataAccessor.GetAfterStayEndContentsStartFlag() &&
                    !SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag())
                {
                    _isKeyInputAvailable = false;
                    AudioManager.Instance.PlaySe("beap_cant");
                    DefaultDialog.SimpleShow(
                        StringMasterManager.Instance.Get("DIALOG_GAME_CANT_START_AFTER_STAY_ENDING"),
                        () =>
                    {
                        _isKeyInputAvailable = true;
                    });
                }
                else if (IsWorldInitRightAfter() ||
                    SaveDataAccessor.GetReadyNormalEndFlag() ||
                    SaveDataAccessor.GetReadyTogetherEndFlag() )
                {
                    // クリア後最初に触るところに「ゲーム終了」とでたときは
                    // フラグ立てずにゲーム終了させる
                    ExecGameStartInit();
                }
                else if (_isExistSaveData)
                {
                    // ゲームスタート
                    _isKeyInputAvailable = false;

                    // 上書きなら確認する
                    ConfirmDataDeleteAndRestart((isYes) =>
                    {
                        // The reply comes only after all three confirmation dialogs; any No
                        // restores input and keeps the data.
                        if (!isYes)
                        {
                            _isKeyInputAvailable = true;
                            return;
                        }

                        // Data is deleted and _isExistSaveData cleared before the explanations, so
                        // ExecGameStartInit later routes to ChapterScene with story 1.
                        SaveDataAccessor.DeleteAllGameData();
                        _isExistSaveData = false;

                        // このタイミングでなければ、ストーリーラインだけ消されてしまい、おかしなことになる
                        PlayTimeTracker.Instance.StartPlayTimeCount(0);

                        ExecFirstGameStartExplain(() =>
                        {
                            ExecGameStartInit();
                        });
                    });
                }
                else
                {
                    // With no save data the overwrite confirmation is skipped and the explanation
                    // chain runs directly.
                    _isKeyInputAvailable = false;
                    ExecFirstGameStartExplain(() =>
                    {
                        ExecGameStartInit();
                    });
                }
                break;

            case 1:
                // 続きから始める (データなければ）（ワールド系で進んでいたら）（ノーマルエンド前フラグた立っていたら）
                if (_isExistSaveData)
                {
                    // Goes straight to ExecGameStartInit, which picks the scene from the current
                    // flags.
                    ExecGameStartInit();
                }
                break;

            case 2:
                // オプション設定
                _isKeyInputAvailable = false;
                ConfigCanvas.SimpleShow(() =>
                {
                    _isKeyInputAvailable = true;
                });
                break;
        }
    }

    /// <summary>
    /// Only updates button visuals and sound; callers set _currentCursorIndex themselves. An index
    /// outside the list, such as -1, leaves every button unselected.
    /// </summary>
    private void MoveCursor(int cursorIndex, bool isNoSound = false)
    {
        if (!isNoSound)
        {
            AudioManager.Instance.PlaySe("cursor8");
        }

        for (int i = 0; i < titleSelectPanelButtonList.Count; i++)
        {
            titleSelectPanelButtonList[i].SetSelectedState(i == cursorIndex);
        }
    }

    /// <summary>
    /// Disables input, stops BGM, fades out, waits 1 second, then loads the scene for the first
    /// rule that matches: no save data, ready normal end, ready together end, inner system world,
    /// right after world init, otherwise stage select. For example, with both ending flags set, the
    /// normal-end story 10001 wins.
    /// </summary>
    private void ExecGameStartInit()
    {
        _isKeyInputAvailable = false;
        AudioManager.Instance.StopBgm(0);
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, () =>
        {
            // チャプターとかゲーム前準備
            InstantTimer.Instance.Wait(1, () =>
            {
                // ゲーム開始していなければ「はじめから」処理
                if (!_isExistSaveData)
                {
                    // 初回のゲームステージ
                    ChapterSceneManager.dispChapter = 1;
                    ChapterSceneManager.playStoryId = 1;

                    SceneManager.LoadScene("ChapterScene");
                }
                else if (SaveDataAccessor.GetReadyNormalEndFlag())
                {
                    StoryManager.playStoryId = 10001;
                    SceneManager.LoadScene("StoryScene");
                }
                else if (SaveDataAccessor.GetReadyTogetherEndFlag())
                {
                    StoryManager.playStoryId = 10002;
                    SceneManager.LoadScene("StoryScene");
                }
                else if (SaveDataAccessor.IsInnerSystemWorld())
                {
                    SceneManager.LoadScene("InnerWorldScene");
                }
                else if (IsWorldInitRightAfter())
                {
                    StoryManager.playStoryId = 101;

                    // The last played stage is recorded as story 101 before the scene loads.
                    SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.STORY);
                    SaveDataAccessor.SetLastPlayerStageTypeId(StoryManager.playStoryId);

                    SceneManager.LoadScene("StoryScene");
                }
                else
                {
                    SceneManager.LoadScene("StageSelectScene");
                }
            });
        });
    }

    /// <summary>
    /// Shows the difficulty canvas, then asks about clearing word mosaics. Every answer ends in
    /// ShowAutoSaveExplain and then callback, with one extra notice when the player declines while
    /// a mosaic remains.
    /// </summary>
    private void ExecFirstGameStartExplain(System.Action callback)
    {
        ConfigDifficultyCanvas.SimpleShow(false, () =>
        {
            // まずモザイク消してきて欲しいみたいなダイアログ出す
            SelectDialog.SimpleShow(
                StringMasterManager.Instance.Get("CONFIRM_INIT_WORD_MOSAIC"),
                (isYes) =>
                {
                    if (isYes)
                    {
                        ShowAutoSaveExplain(callback);
                    }
                    else
                    {
                        // モザイクがまだかかってれば、強制的に消させる
                        if (IsMosaicExist())
                        {
                            DefaultDialog.SimpleShow(
                                StringMasterManager.Instance.Get("DIALOG_GAME_START_NO_MOSAIC"),
                                () =>
                            {
                                ShowAutoSaveExplain(callback);
                            });
                        }
                        else
                        {
                            ShowAutoSaveExplain(callback);
                        }
                    }
                });
        });
    }

    private void ShowAutoSaveExplain(System.Action callback)
    {
        DefaultDialog.SimpleShow(
            StringMasterManager.Instance.Get("UI_DESC_AUTO_SAVE"),
            () =>
            {
                callback.Invoke();
            });
    }

    /// <summary>
    /// 保存データがあるか
    /// </summary>
    private bool IsExistSaveData()
    {
        // Save data counts as present once story 1 is done.
        return SaveDataAccessor.GetStoryDoneFlag(1);
    }

    private bool IsWorldInitRightAfter()
    {
        // True between finishing story 26 and finishing story 101.
        return SaveDataAccessor.GetStoryDoneFlag(26) &&
            !SaveDataAccessor.GetStoryDoneFlag(101);
    }

    /// <summary>
    /// データ削除して頭からはじめて大丈夫そうか確認する/消していいのか確認する
    /// </summary>
    /// <param name="callback"></param>
    private void ConfirmDataDeleteAndRestart(System.Action<bool> callback)
    {
        SelectDialog.SimpleShow(
            StringMasterManager.Instance.Get("DIALOG_CONFIRM_DATA_RESET_1"),
            (isYes1) =>
        {
            if (!isYes1)
            {
                callback.Invoke(false);
                return;
            }

            SelectDialog.SimpleShow(
                StringMasterManager.Instance.Get("DIALOG_CONFIRM_DATA_RESET_2"),
                (isYes2) =>
            {
                if (!isYes2)
                {
                    callback.Invoke(false);
                    return;
                }

                SelectDialog.SimpleShow(
                    StringMasterManager.Instance.Get("DIALOG_CONFIRM_DATA_RESET_3"),
                    callback);
            });
        });

    }

    /// <summary>
    /// Plays the glitch sound and toggles the weight every 0.1 seconds across seven waits, about
    /// 0.7 seconds with four on phases. It then leaves the weight at 0 and runs callback.
    /// </summary>
    private void ExecGlitchVolumeShake(System.Action callback)
    {
        AudioManager.Instance.PlaySe("title_voice_bug");

        glitchVolume.weight = 0.1f;
        InstantTimer.Instance.Wait(0.1f, () =>
        {
            glitchVolume.weight = 0f;
            InstantTimer.Instance.Wait(0.1f, () =>
            {
                glitchVolume.weight = 0.1f;
                InstantTimer.Instance.Wait(0.1f, () =>
                {
                    glitchVolume.weight = 0f;
                    InstantTimer.Instance.Wait(0.1f, () =>
                    {
                        glitchVolume.weight = 0.1f;
                        InstantTimer.Instance.Wait(0.1f, () =>
                        {
                            glitchVolume.weight = 0f;

                            InstantTimer.Instance.Wait(0.1f, () =>
                            {
                                glitchVolume.weight = 0.1f;

                                InstantTimer.Instance.Wait(0.1f, () =>
                                {
                                    glitchVolume.weight = 0f;

                                    callback.Invoke();
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    private bool IsMosaicExist()
    {
        // Checks each unique display word for the current language and returns true at the first
        // one still mosaicked; an empty list gives false.
        foreach (var word in NgWordMasterManager.Instance.GetUniqueDispWordList(
            StringMasterManager.Instance.GetCurrentLangName()))
        {
            if (SaveDataAccessor.GetWordMosaic(word))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Debug button, 250 by 80, in the bottom-left corner, shown only when the debug flag is set.
    /// </summary>
    private void OnGUI()
    {
        // デバッグメニューを用意する
        if (!Define.SHOW_DEBUG_TITLE_SPECIAL_GUI)
        {
            return;
        }

        float width = 250f;
        float height = 80f;

        if (GUI.Button(new Rect(0, Screen.height - height, width, height), "デバッグ用　セーブデータ変更"))
        {
            _isKeyInputAvailable = false;

            SelectDialog.SimpleShow(
                "セーブデータをEnding3直前状態に変更しますか？\n（デバッグ用途以外で使わないでください）",
                (isYes) =>
                {
                    if (isYes)
                    {
                        // Resets data, marks story 1 done so save data exists, and inverts the
                        // ready-normal-end flag as read after the reset. It then reloads
                        // TitleScene so Start rebuilds the menu from the new flags.
                        SaveDataAccessor.DeleteAllGameData();
                        SaveDataAccessor.SetStoryDoneFlag(1);
                        SaveDataAccessor.SetReadyNormalEndFlag(!SaveDataAccessor.GetReadyNormalEndFlag());

                        DefaultDialog.SimpleShow(
                            "変更が完了しました。\n「はじめから」を選択してください", 
                            () =>
                        {
                            AudioManager.Instance.StopBgmImmediately();

                            // タイトルに戻す
                            SceneManager.LoadScene("TitleScene");
                        });
                    }
                    else
                    {
                        _isKeyInputAvailable = true;
                    }
                });
        }      
    }
}
