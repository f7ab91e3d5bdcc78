/*
 * Provides debug tools that work only when Define.DEBUG_MODE is set: a button panel drawn on every
 * OnGUI call, plus optional key commands in Update. Start seeds typeId from the active scene's
 * current talk stage or story, and the panel's arrow buttons step it before a jump writes it back
 * and reloads. Most buttons change save data through SaveDataAccessor and then call ReloadScene,
 * so the rebuilt scene reads the new state. Buttons stack downward through the row counter i,
 * which is shared by every branch.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugManager : MonoBehaviour
{
    /// <summary>
    /// Id shown and edited by the selector rows in TalkScene, StoryScene and InnerWorldScene; it
    /// stays 0 outside debug mode or in any other scene, because Start sets it only for those
    /// three.
    /// </summary>
    private int typeId = 0;

    /// <summary>
    /// Static, so the ON/OFF choice made in the panel survives scene reloads within the session; it
    /// starts OFF, so R and B do nothing until the panel button turns it on.
    /// </summary>
    private static bool specialKeyCommandAvailable = false;


    // Start is called before the first frame update
    void Start()
    {
        if (Define.DEBUG_MODE)
        {
            Scene scene = SceneManager.GetActiveScene();
            switch (scene.name)
            {
                case "TalkScene":
                    typeId = TalkManager.playStageId;
                    break;

                case "InnerWorldScene":
                    // Stored progress 0 shows as 1001, the story it plays; the selector button later
                    // subtracts 1001, so choosing 1005 writes progress 4.
                    typeId = SaveDataAccessor.GetInnerWorldStoryProgress() + 1001;
                    break;

                case "StoryScene":
                    typeId = StoryManager.playStoryId;
                    // A playStoryId of 0 counts as unset, and the instance's debugPlayStoryId is
                    // used instead.
                    if (typeId == 0)
                    {
                        typeId = StoryManager.Instance.debugPlayStoryId;
                    }
                    break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When either gate is false, Update returns before touching Time.timeScale, so whatever
        // scale was last set stays in effect.
        if (!Define.DEBUG_MODE || !specialKeyCommandAvailable) return;

        if (Input.GetKeyDown(KeyCode.R))
        {
            ReloadScene();
        }

        // GetKey is checked every frame, so the game runs 40 times faster only while B is held and
        // drops back to 1 on the first frame it is released.
        if (Input.GetKey(KeyCode.B))
        {
            Time.timeScale = 40;
        }
        else
        {
            Time.timeScale = 1;
        }

    }

    /// <summary>
    /// The default empty name reloads the active scene; a name such as StageSelectScene switches to
    /// that scene instead.
    /// </summary>
    private void ReloadScene(string sceneName = "")
    {
        if (sceneName == "")
        {
            sceneName = SceneManager.GetActiveScene().name;
        }

        AudioManager.Instance.StopBgmImmediately();
        AudioManager.Instance.StopSe();

        SceneManager.LoadScene(sceneName);
    }

    private void OnGUI()
    {
        // The Hide button clears SHOW_DEBUG_GUI, and nothing in this panel sets it again.
        if (!Define.DEBUG_MODE || !Define.SHOW_DEBUG_GUI) return;

        // Each button is w wide and one twenty-fifth of the screen height tall, with row k at y =
        // h * k; on a 1080-pixel screen h is 43.2, so the third row (i = 2) starts at 86.4.
        float w = 200;
        int i = 0;
        float h = Screen.height / 25f;

        // The i++ inside each Rect draws at the current row and then advances it; the bare i++
        // statements leave an empty row as a gap.
        if (GUI.Button(new Rect(0, h * i++, w, h), "Hide"))
        {
            Define.SHOW_DEBUG_GUI = false;
        }
        if (GUI.Button(new Rect(0, h * i++, w, h), "Special Key Command: " + (specialKeyCommandAvailable ? "ON" : "OFF")))
        {
            specialKeyCommandAvailable = !specialKeyCommandAvailable;
        }
        if (GUI.Button(new Rect(0, h * i++, w, h), "Story Condition Force Clear: " + (StoryManager.debugClearAllConditions ? "ON" : "OFF")))
        {
            StoryManager.debugClearAllConditions = !StoryManager.debugClearAllConditions;
        }


        i++;
        if (GUI.Button(new Rect(0, h * i++, w, h), "※Delete All Data※"))
        {
            SaveDataAccessor.DebugDeleteAllData();
            ReloadScene();
        }

        i++;
        if (GUI.Button(new Rect(0, h * i++, w, h), "Debug Player Name"))
        {
            SaveDataAccessor.SetPlayerName("アメリカザリガニ");
            ReloadScene();
        }

        if (GUI.Button(new Rect(0, h * i++, w, h), "Check PlayTime"))
        {
            int ct = SaveDataAccessor.GetPlayTimeSec();
            // Splits seconds into hours, minutes and seconds: 7384 gives 7384 / 3600 = 2, (7384 %
            // 3600) / 60 = 3 and 7384 % 60 = 4, printed as 02:03:04.
            var ss = string.Format("{0:00}:{1:00}:{2:00}", ct / 3600, ((ct % 3600) / 60), ct % 60);
            Debug.LogError("SavedPlayTime: " + ss);

            // The tracker's float is cut to whole seconds, so it can be printed in the same format
            // beside the saved total.
            ct = (int)PlayTimeTracker.Instance.GetPlayTime();
            ss = string.Format("{0:00}:{1:00}:{2:00}", ct / 3600, ((ct % 3600) / 60), ct % 60);
            Debug.LogError("CurrentPlayTime: " + ss);
        }

        if (GUI.Button(new Rect(0, h * i++, w, h), "Check NgWord HitCount"))
        {
            SaveDataAccessor.DebugCheckTalkWordHitCount();
        }


        // Scene-specific buttons continue from the row where the shared buttons stopped.
        Scene scene = SceneManager.GetActiveScene();
        switch (scene.name)
        {
            case "TitleScene":
                if (GUI.Button(new Rect(0, h * i++, w, h), "Set PlayTime"))
                {
                    // 60 * 60 * 2 is 7200, two hours in seconds.
                    PlayTimeTracker.Instance.StartPlayTimeCount(60 * 60 * 2);
                    ReloadScene();
                }
                if (GUI.Button(new Rect(0, h * i++, w, h), "Clear All Perfect"))
                {
                    SaveDataAccessor.DebugClearAllTalkAndStoryPerfect();
                    ReloadScene();
                }

                if (GUI.Button(new Rect(0, h * i++, w, h), "Set After Init State"))
                {
                    // Game data is deleted first, so the flags and last stage below are written
                    // onto a cleared save rather than merged with earlier progress.
                    SaveDataAccessor.DeleteAllGameData();

                    // 1章最終会話直後にセット
                    SaveDataAccessor.SetStoryDoneFlag(1);
                    SaveDataAccessor.SetStoryDoneFlag(25);
                    SaveDataAccessor.SetStoryDoneFlag(101);
                    SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.STORY);
                    // The last played stage is recorded as story 101, the same id as the last done
                    // flag set above.
                    SaveDataAccessor.SetLastPlayerStageTypeId(101);

                    ReloadScene();
                }


                if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Is Inner World"))
                {
                    SaveDataAccessor.SetInnerSystemWorld(!SaveDataAccessor.IsInnerSystemWorld());
                    ReloadScene();
                }


                if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Ready Normal End"))
                {
                    SaveDataAccessor.SetStoryDoneFlag(1);               // なんとなく
                    SaveDataAccessor.SetReadyNormalEndFlag(!SaveDataAccessor.GetReadyNormalEndFlag());
                    // This button loads TitleScene directly instead of calling ReloadScene, so the
                    // audio stop calls are skipped; the scene loaded is the same, because this
                    // branch runs only in TitleScene.
                    SceneManager.LoadScene("TitleScene");
                }


                if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Ready Together End"))
                {
                    SaveDataAccessor.SetStoryDoneFlag(1);               // なんとなく
                    SaveDataAccessor.SetReadyTogetherEndFlag(!SaveDataAccessor.GetReadyTogetherEndFlag());
                    SceneManager.LoadScene("TitleScene");
                }

                if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Stay Ending Flag"))
                {
                    const int mustPlayEndingId = 5;             // ★注目★ どこでも5に設定
                    SaveDataAccessor.SetStoryDoneFlag(1);               // なんとなく
                    // Only the ending flag toggles; the after-stay flags are set to fixed values
                    // on every press, so a second press flips the ending flag back but leaves
                    // started true and all-done false.
                    SaveDataAccessor.SetEndingDoneFlag(mustPlayEndingId, !SaveDataAccessor.GetEndingDoneFlag(mustPlayEndingId));
                    SaveDataAccessor.SetAfterStayEndContentsStartFlag(true);
                    SaveDataAccessor.SetAfterStayEndContentsAllDoneFlag(false);
                    SaveDataAccessor.SetInnerSystemWorld(true);
                    SceneManager.LoadScene("TitleScene");
                }

                break;

            case "TalkScene":
                {
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Force Clear"))
                    {
                        TalkManager.Instance.DebugClear();
                    }

                    // The three buttons share one row: a 20-wide < at x 0, the label spanning w -
                    // 40 in the middle, and > at w - 20. Only the last one advances i, so all
                    // three sit at the same y.
                    if (GUI.Button(new Rect(0, h * i, 20, h), "<"))
                    {
                        // The decrement stops at 0, while the increment has no upper bound.
                        if (typeId > 0) typeId--;
                    }
                    if (GUI.Button(new Rect(20, h * i, w - 40, h), string.Format("Talk {0}", typeId)))
                    {
                        // Written to the static playStageId that Start reads, so after the reload
                        // the selector shows the chosen id again.
                        TalkManager.playStageId = typeId;
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(w - 20, h * i++, 20, h), ">"))
                    {
                        typeId++;
                    }


                    if (GUI.Button(new Rect(0, h * i++, w, h), "Stage Select"))
                    {
                        ReloadScene("StageSelectScene");
                    }
                }
                break;

            case "StoryScene":
                {
                    if (GUI.Button(new Rect(0, h * i++, w, h), "SKIP"))
                    {
                        StoryManager.Instance.DebugSkipStory();
                    }

                    if (GUI.Button(new Rect(0, h * i, 20, h), "<"))
                    {
                        if (typeId > 0) typeId--;
                    }
                    if (GUI.Button(new Rect(20, h * i, w - 40, h), string.Format("story {0}", typeId)))
                    {
                        // Start reads playStoryId back after the reload; choosing 0 here makes
                        // Start fall back to debugPlayStoryId.
                        StoryManager.playStoryId = typeId;
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(w - 20, h * i++, 20, h), ">"))
                    {
                        typeId++;
                    }


                    if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Is Inner World"))
                    {
                        // The flag is read again after the toggle, so its new value picks
                        // InnerWorldScene or StoryScene.
                        SaveDataAccessor.SetInnerSystemWorld(!SaveDataAccessor.IsInnerSystemWorld());
                        if (SaveDataAccessor.IsInnerSystemWorld())
                        {
                            SceneManager.LoadScene("InnerWorldScene");
                        }
                        else
                        {
                            SceneManager.LoadScene("StoryScene");
                        }
                    }
                }
                break;

            case "InnerWorldScene":
                {
                   

                    if (GUI.Button(new Rect(0, h * i++, w, h), "SKIP"))
                    {
                        StoryManager.Instance.DebugSkipStory();
                    }

                    if (GUI.Button(new Rect(0, h * i, 20, h), "<"))
                    {
                        if (typeId > 0) typeId--;
                    }
                    if (GUI.Button(new Rect(20, h * i, w - 40, h), string.Format("story {0}", typeId)))
                    {
                        // Converts the displayed story id (1001 + progress, as StoryManager plays it)
                        // back to progress; an id below 1001 writes a negative progress.
                        int progress = typeId - 1001;
                        SaveDataAccessor.SetInnerWorldStoryProgress(progress);
                        // Story and talk progress get the same value, so the two counters stay in
                        // step.
                        SaveDataAccessor.SetInnerWorldTalkProgress(progress);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(w - 20, h * i++, 20, h), ">"))
                    {
                        typeId++;
                    }


                    if (GUI.Button(new Rect(0, h * i++, w, h), "Swap Is Inner World"))
                    {
                        SaveDataAccessor.SetInnerSystemWorld(!SaveDataAccessor.IsInnerSystemWorld());
                        if (SaveDataAccessor.IsInnerSystemWorld())
                        {
                            SceneManager.LoadScene("InnerWorldScene");
                        }
                        else
                        {
                            SceneManager.LoadScene("StoryScene");
                        }
                    }


                    if (GUI.Button(new Rect(0, h * i++, w, h), "Reset Inner World Progress"))
                    {
                        // Progress 0 makes Start show 1001 in the selector after the reload.
                        SaveDataAccessor.SetInnerWorldStoryProgress(0);
                        SaveDataAccessor.SetInnerWorldTalkProgress(0);
                        ReloadScene();
                    }


                    if (GUI.Button(new Rect(0, h * i++, w, h), "Debug Player Name"))
                    {
                        SaveDataAccessor.SetPlayerName("アメリカザリガニ");
                        ReloadScene();
                    }

                }
                break;

            case "StageSelectScene":
                {
                    // Each write below is followed by a reload, so the stage select is rebuilt
                    // from the changed save.
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear Chapter 1"))
                    {
                        SaveDataAccessor.DebugClearTalkAndStoryPerfect(4);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear Chapter 2"))
                    {
                        SaveDataAccessor.DebugClearTalkAndStoryPerfect(9);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear Chapter 3"))
                    {
                        SaveDataAccessor.DebugClearTalkAndStoryPerfect(15);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear Chapter 4"))
                    {
                        SaveDataAccessor.DebugClearTalkAndStoryPerfect(19);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear All"))
                    {
                        SaveDataAccessor.DebugClearAllTalkAndStory();
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Clear All Perfect"))
                    {
                        SaveDataAccessor.DebugClearAllTalkAndStoryPerfect();
                        ReloadScene();
                    }


                    i++;
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Add Coin"))
                    {
                        int targetCoinNum = 0;
                        int currentCoinNum = SaveDataAccessor.GetCoinNum();
                        if (currentCoinNum == 0)
                        {
                            targetCoinNum = 10;
                        }
                        else
                        {
                            // Repeated presses grow the amount tenfold each time; the total stops at
                            // int.MaxValue instead of overflowing.
                            targetCoinNum = (int)System.Math.Min((long)currentCoinNum * 9, int.MaxValue - currentCoinNum);
                        }

                        // From 10, the next press adds min(90, int.MaxValue - 10) = 90, giving
                        // 100. At 300,000,000 the nine-times amount 2,700,000,000 exceeds
                        // int.MaxValue - 300,000,000 = 1,847,483,647, so that remainder is added
                        // and the total lands on int.MaxValue; after that, every press adds 0.
                        SaveDataAccessor.AddCoinNum(targetCoinNum);
                        ReloadScene();
                    }
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Get All Status"))
                    {
                        SaveDataAccessor.DebugGetAllStatusUp();
                        ReloadScene();
                    }



                    // Unlike most buttons here, this one and the word hit flag button do not
                    // reload, so the current scene keeps running on top of the changed flags.
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Done All Tutorial"))
                    {
                        SaveDataAccessor.DebugSetAllTutorialDoneFlag();
                    }

                    i++;
                    if (GUI.Button(new Rect(0, h * i++, w, h), "Delete All Tutorial"))
                    {
                        SaveDataAccessor.DebugClearAllTutorialDoneFlag();
                        ReloadScene();
                    }

                    if (GUI.Button(new Rect(0, h * i++, w, h), "Delete All Word Hit Flag"))
                    {
                        SaveDataAccessor.DebugClearAllTalkStageHitWordIdList();
                    }

                    if (GUI.Button(new Rect(0, h * i++, w, h), "Delete All Key Lock Flag"))
                    {
                        SaveDataAccessor.DebugDeleteAllTalkKeyLockClear();
                        ReloadScene();
                    }

                }
                break;
        }
    }
}
