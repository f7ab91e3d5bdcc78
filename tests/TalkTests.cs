/*
 * Checks the basic talk stage. It covers cursor movement and shots, hits and misses, the result
 * and history screens, saving hits, hint mode, the pause menu, and the initial, time-stop and
 * status tutorials. Most tests use Stage, which skips the initial tutorial and waits until stage
 * 1's first line can be shot. Shots are a mouse move followed by Return, with waits long enough
 * for the hit animation and for the next line.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class TalkTests : GameTest
{
    /// <summary>Talk stage 1 with the initial tutorial done, waited until its first line is shootable.</summary>
    void Stage(int stageId = 1)
    {
        Boot("TitleScene");
        SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL, true);
        TalkManager.playStageId = stageId;
        Load("TalkScene");
        Run("wait 4.2");
    }

    [Fact]
    public void TheCursorFollowsTheMouseAHiddenWordHitsWaitsAtTheCutInAndAShotBesideIsAMiss()
    {
        Stage();
        Assert.Contains("こんにちは、りんごを食べた？", Screen);
        // Screen position (720, 300) puts the cursor at local (−200, −200).
        Run("mouse 720 300", "wait 0.1");
        Assert.Equal(new Vector3(-200, -200), TalkCursorObj.Instance.cursorObjRect.localPosition);
        // A shot there misses, and the counter stays at 0 of 2.
        Run("key Return", "wait 0.5");
        Assert.Contains("0/2", Screen);
        // A shot at (1032, 792) hits the hidden word りんご and raises the counter to 1 of 2.
        Run("mouse 1032 792", "wait 0.1", "key Return", "wait 1");
        Assert.Contains("1/2", Screen);
        Assert.Contains("TalkNormalHitAnimation/text: りんご", Screen);
        Run("wait 1");
        // The hit cut-in stays after a further second and closes only on Return.
        Assert.Contains("TalkNormalHitAnimation/text: りんご", Screen);
        Run("key Return", "wait 0.5");
        Assert.DoesNotContain("TalkNormalHitAnimation", Screen);
    }

    [Fact]
    public void TheStageEndsWithScoreHeartsHistoryThenStageSelectWithTheSavedHits()
    {
        Stage();
        Run("mouse 1032 792", "wait 0.1", "key Return", "wait 1", "key Return", "wait 2.6");
        Assert.Contains("みかんもぶどうもあるよ", Screen);
        // The second line's word is hit too, and the wait runs to the result, which counts both
        // words.
        Run("mouse 744 672", "wait 0.1", "key Return", "wait 1", "key Return", "wait 8");
        Assert.Contains("findNumText: 2", Screen);
        Run("key Return", "wait 1");
        // Return from the result opens the history, which lists the stage's lines.
        Assert.Contains("text: こんにちは、りんごを食べた？", Screen);
        Run("key Return", "wait 2");
        Assert.Equal("StageSelectScene", Scene);
        // Word ids 0 and 10 are saved as hit, checked in any order, and りんご's hit count is 1.
        Assert.Equal(new[] { 0, 10 }, SaveDataAccessor.GetTalkStageHitWordIdList(1).OrderBy(i => i));
        Assert.Equal(1, SaveDataAccessor.GetTalkWordHitCountListOrderByCount().Single(k => k.Key == "りんご").Value);
        Run("wait 3");
        // After the map's arrival wait, the best score is 40 and the hearts are 2, matching
        // StageSelectTests.
        Assert.Equal(40, SaveDataAccessor.GetTalkStageMaxScore(1));
        Assert.Equal(2, SaveDataAccessor.GetTotalHeartNum());
    }

    [Fact]
    public void HintModeColoursAWordsRowWithTheHintColourAndAnEntryWithoutShownTextIsSkipped()
    {
        Boot("TitleScene");
        // Difficulty 0 turns on hint mode.
        SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY, 0);
        SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL, true);
        // the rows live until the next boot
        TalkMasterManager.Instance.GetDataList(1)[0].target_word_list = "@りんご,りんご@りんご";
        TalkManager.playStageId = 1;
        Load("TalkScene");
        // The hint colours are set on the prefab before the lines spawn, so every line created
        // from it uses them.
        var textObj = TalkManager.Instance.talkTextPrefab.GetComponent<TalkTextObj>();
        textObj.hintRowTextTopColor = textObj.hintRowTextBottomColor = new Color32(10, 20, 30, 255);
        Run("wait 1", "key Return", "wait 4.2");
        Assert.Contains("0/2", Screen);
        // The second vertex colour of the first mesh has to carry the hint colour.
        var line = Object.FindObjectOfType<TalkTextObj>().text.textInfo.meshInfo[0].colors32[1];
        Assert.Equal((10, 20, 30), (line.r, line.g, line.b));
        // RemoveAll counts the log entries that quote the altered list and drops them. There must
        // be exactly two.
        Assert.Equal(2, Player.Logs.RemoveAll(l => l.message.Contains("[@りんご,りんご@りんご]")));
    }

    [Fact]
    public void PauseResumesRestartsGoesBackToTheMapAndShowsTheManual()
    {
        Stage();
        Run("key Escape", "wait 0.2");
        Assert.Equal(TalkManager.STATE.PAUSE, TalkManager.Instance.GetState());
        Run("key Escape", "wait 0.2");
        Assert.NotEqual(TalkManager.STATE.PAUSE, TalkManager.Instance.GetState());

        // P opens the pause menu. Two downs reach the manual.
        Run("key P", "wait 0.2", "key DownArrow", "key DownArrow", "key Return", "wait 0.2");
        Assert.NotNull(Object.FindObjectOfType<ConfigManualCanvas>());
        // Two ups reach the restart entry, which reloads the stage into its opening animation.
        Run("key Return", "wait 0.2", "key UpArrow", "key UpArrow", "key Return", "wait 1.5");
        Assert.Equal("TalkScene", Scene);
        Assert.Equal(TalkManager.STATE.ANIMATION_WAIT, TalkManager.Instance.GetState());

        // Going back to the map from the pause menu reports a score of 0.
        Run("wait 4", "key Escape", "wait 0.2", "key DownArrow", "key Return", "wait 1.5");
        Assert.Equal("StageSelectScene", Scene);
        Assert.Equal(0, StageSelectManager.playedStageScore);
    }

    [Fact]
    public void TheInitialTutorialTeachesMovingShootingAndHittingThenReloadsTheStage()
    {
        Boot("TitleScene");
        TalkManager.playStageId = 1;
        Load("TalkScene");
        // No tutorial flag is set, so the initial tutorial runs. Its dialogs teach moving and then
        // shooting.
        Run("wait 1.5", "key Return", "key Return", "key Return", "key Return", "wait 0.5");
        Assert.Contains("TUTORIAL_TALK_INITIAL_MOVE_3", Screen);
        Run("hold RightArrow 2.2", "wait 0.5", "key Return", "key Return", "key Return", "wait 0.5");
        Assert.Contains("TUTORIAL_TALK_INITIAL_ACTION_3", Screen);
        Run("key Return", "wait 1", "key Return", "wait 1", "key Return", "wait 1.5", "key Return", "key Return", "key Return", "wait 1");
        Assert.Contains("ここをねらってうってね", Screen);
        // The flag is still unset while the tutorial waits for the hit it asks for.
        Assert.False(SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL));
        // The hit at (300, 550) leads to the tutorial's closing dialogs, and after them the flag
        // is saved.
        Run("mouse 300 550", "wait 0.2", "key Return", "wait 2", "key Return", "wait 1");
        Assert.Contains("TUTORIAL_TALK_INITIAL_END_1", Screen);
        for (int i = 0; i < 5; i++) Run("key Return");
        Run("wait 2");
        Assert.True(SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL));
        Run("wait 3");
        // The stage then reloads and shows its first line.
        Assert.Contains("こんにちは、りんごを食べた？", Screen);
    }

    [Fact]
    public void TheSlowTutorialStopsTimeOnItsFirstLoopThenWaitsForAHitOnItsSecondAndReloads()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL, true);
        // Owning SLOW without its tutorial flag starts the time-stop tutorial.
        SaveDataAccessor.AddStatusLv(PlayerStatusManager.STATUS_TYPE.SLOW);
        TalkManager.playStageId = 1;
        Load("TalkScene");
        Run("wait 1.5", "key Return", "key Return", "key Return", "wait 0.5");
        Assert.Contains("じかんをとめてみよう", Screen);
        // Holding E for 2.5 seconds completes the first loop, and the tutorial then asks for a
        // hit.
        Run("hold E 2.5", "wait 0.5", "key Return", "key Return", "key Return", "key Return", "wait 0.5");
        Assert.Contains("すいかをうってみて", Screen);
        // Hitting すいか during the second loop finishes the tutorial. The flag is saved and the
        // stage reloads.
        Run("mouse 744 792", "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 1");
        Assert.Contains("TUTORIAL_TALK_SLOW_3_1", Screen);
        Run("key Return", "key Return", "key Return", "key Return", "wait 2");
        Assert.True(SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_SLOW));
        Run("wait 5");
        Assert.Contains("こんにちは、りんごを食べた？", Screen);
    }

    [Fact]
    public void AStatusTutorialShowsOnceWhenItsStatusFirstApplies()
    {
        Boot("TitleScene");
        // HEAD_SHOT is owned before Stage boots the stage, and the save keeps it.
        SaveDataAccessor.AddStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT);
        Stage();
        Assert.Contains("TUTORIAL_TALK_HEAD_SHOT_1", Screen);
        Run("key Return", "key Return", "wait 0.5");
        Assert.True(SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_HEAD_SHOT));
        // The second stage reboots with the flag saved, so the dialog does not show again.
        Stage();
        Assert.DoesNotContain("TUTORIAL_TALK_HEAD_SHOT_1", Screen);
    }
}
