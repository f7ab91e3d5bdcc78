/*
 * Drives the stage-select map through the GameTest helpers and checks the results in save data,
 * the current scene, the sound effects played and the screen text. Each test first reaches a
 * state, either by booting and loading a scene or by calling Map with a stage and a save setup. It
 * then runs scripted key, click and wait commands. Static StageSelectManager fields set before
 * Load carry a finished story or talk stage's outcome to the map. Tests that load more than once
 * rely on the save written by earlier steps, so their order matters.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class StageSelectTests : GameTest
{
    [Fact]
    public void ArrivingAfterAStoryOpensItsUnitsAndAfterATalkSavesScoreHeartsCoinsAndKeyLock()
    {
        Boot("TitleScene");
        // Story 1 is reported as just played, so arriving on the map has to mark it done and open
        // the units that follow it.
        StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.STORY;
        StageSelectManager.playedStageTypeId = 1;
        Load("StageSelectScene");
        // Right after Load the unit is still closed, because the opening happens during the wait
        // that follows.
        Assert.False(Unit("TALK_1").IsOpened());
        Run("wait 1");
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(1));
        Assert.True(Unit("TALK_1").IsOpened());
        Assert.Contains("stage_open", Se);

        // The second arrival reports talk 1 with a score of 40 and 7 coins. The map saves 40 as
        // the best score, raises the hearts to 2, adds 7 coins and opens STORY_2.
        StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
        StageSelectManager.playedStageTypeId = 1;
        StageSelectManager.playedStageScore = 40;
        StageSelectManager.playedStageEarnCoin = 7;
        Load("StageSelectScene");
        Run("wait 3");
        Assert.Equal(40, SaveDataAccessor.GetTalkStageMaxScore(1));
        Assert.Equal(2, SaveDataAccessor.GetTotalHeartNum());
        Assert.Equal(7, SaveDataAccessor.GetCoinNum());
        Assert.True(Unit("STORY_2").IsOpened());

        // The third arrival repeats talk 1 with the key lock cleared. Hearts staying at 2 shows
        // that the same stage arriving again does not add its hearts twice.
        StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
        StageSelectManager.playedStageTypeId = 1;
        StageSelectManager.playedStageKeyLockClear = true;
        Load("StageSelectScene");
        Run("wait 3");
        Assert.True(SaveDataAccessor.GetTalkStageKeyLockState(1));
        Assert.Equal(2, SaveDataAccessor.GetTotalHeartNum());
    }

    [Fact]
    public void ArrowsMoveAlongOpenConnectionsABlockedOneNudgesAndClicksMoveOrDecide()
    {
        // With no arguments, Map starts on STORY_1, where left is a blocked direction.
        Map();
        Run("key LeftArrow", "wait 0.3");
        Assert.True(At("STORY_1"));
        // A blocked arrow leaves the cursor in place and plays the refusal sound.
        Assert.Equal("beap_cant", Se.Last());
        Run("key UpArrow", "wait 0.3");
        Assert.True(At("TUTORIAL_1"));
        Run("key DownArrow", "wait 0.3");
        Assert.True(At("STORY_1"));
        // The first click on a unit only moves the cursor there. A second click on the same unit
        // decides it, which marks treasure 1 done.
        Run("click TREASURE_1", "wait 0.3");
        Assert.True(At("TREASURE_1"));
        Run("click TREASURE_1", "wait 0.3");
        Assert.True(SaveDataAccessor.GetTreasureUnitDoneFlag(1));
    }

    [Fact]
    public void ATalkUnitWithEnoughHeartsLoadsItsStage()
    {
        // The setup gives talk 2 what it needs: story 2 done, a best score on talk 1, 2 hearts,
        // and the initial talk tutorial done so no tutorial interrupts the stage.
        Map(StageUnit.STAGE_UNIT_TYPE.TALK, 2, () =>
        {
            SaveDataAccessor.SetStoryDoneFlag(2);
            SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(1, 40);
            SaveDataAccessor.AddTotalHeartNum(2);
            SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL, true);
        });
        Run("key Return", "wait 1.5");
        Assert.Equal("TalkScene", Scene);
        Assert.Equal(2, TalkManager.playStageId);
        // Deciding the unit records talk as the last played stage type.
        Assert.Equal(StageUnit.STAGE_UNIT_TYPE.TALK, SaveDataAccessor.GetLastPlayerStageType());
        Run("wait 4");
        Assert.Contains("ももとなしをかってきた", Screen);
    }

    [Fact]
    public void AStoryUnitPlaysOnceAndATalkUnitNeedsItsHearts()
    {
        // Booting first lets talk 1's best score of 20 be saved before both Map calls. No hearts
        // are added, which leaves talk 2 locked later.
        Boot("TitleScene");
        SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(1, 20);
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 2);
        Run("key Return", "wait 1");
        Assert.Equal("StoryScene", Scene);
        Assert.Equal(2, StoryManager.playStoryId);

        SaveDataAccessor.SetStoryDoneFlag(2);
        // Once story 2 is done, deciding its unit again does not replay it.
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 2);
        Run("key Return", "wait 1");
        Assert.Equal("StageSelectScene", Scene);

        // Right moves to the talk unit. Deciding it without enough hearts plays the refusal sound
        // and shows the heart tutorial dialog instead of loading the stage.
        Run("key RightArrow", "wait 0.3", "key Return", "wait 0.5");
        Assert.Equal("beap_cant", Se.Last());
        Assert.Contains("TUTORIAL_STAGE_HEART_NOT_ENOUGH", Screen);
        Run("key Return", "wait 0.2", "key Return", "wait 0.2");
        Assert.Equal("StageSelectScene", Scene);
        // The refused talk unit does not overwrite the recorded last stage id.
        Assert.Equal(2, SaveDataAccessor.GetLastPlayerStageTypeId());
    }

    [Fact]
    public void BuyingAnUpgradeCostsCoinsRaisesTheLevelAndTooFewCoinsRefuse()
    {
        Map(StageUnit.STAGE_UNIT_TYPE.STATUS_UP, 1);
        // With no coins, the two confirming Returns end on the not-enough-coins dialog and the
        // level stays 0.
        Run("key Return", "wait 0.3", "key Return", "key Return", "wait 0.5");
        Assert.Contains("PLAYER_STATUS_UP_PURCHASE_COIN_NOT_ENOUGH", Screen);
        Run("key Return", "wait 0.3");
        Assert.Equal(0, SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT));

        SaveDataAccessor.AddCoinNum(15);
        Run("key Return", "wait 0.3");
        // With 15 coins the confirm dialog shows the price of 10. Buying leaves 15 − 10 = 5 coins,
        // raises HEAD_SHOT to level 1 and marks upgrade unit 1 done.
        Assert.Contains("PLAYER_STATUS_UP_PURCHASE_CONFIRM 10", Screen);
        Run("key Return", "key Return", "wait 0.5");
        Assert.Equal(5, SaveDataAccessor.GetCoinNum());
        Assert.Equal(1, SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT));
        Assert.True(SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(1));
        Assert.Contains("PLAYER_STATUS_UP_PURCHASE_DONE", Screen);
        // Clicking the own-status object opens a panel that lists the bought level.
        Run("key Return", "wait 0.3", "click StageSelectOwnPlayerStatusObj(Clone)", "wait 0.3");
        Assert.Contains("ヘッドショット Lv1", Screen);
    }

    [Fact]
    public void ATreasureGivesItsCoinsOnceWithTheCoinTutorialTheFirstTime()
    {
        Map(StageUnit.STAGE_UNIT_TYPE.TREASURE, 1);
        Run("key Return", "wait 0.5");
        Assert.Contains("TREASURE_GET_COIN 30", Screen);
        Assert.Equal(30, SaveDataAccessor.GetCoinNum());
        Run("key Return", "wait 0.3");
        // The first coin pickup is followed by the coin tutorial.
        Assert.Contains("TUTORIAL_STAGE_COIN_FIRST_GET", Screen);
        // Deciding the treasure again leaves the coins at 30, so its coins are given only once.
        Run("key Return", "wait 0.3", "key Return", "wait 0.3");
        Assert.Equal(30, SaveDataAccessor.GetCoinNum());
        Assert.True(SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.STAGE_COIN_FIRST_GET));
    }

    [Fact]
    public void ATutorialUnitShowsItsDialogsSkippingOwnedStatusRows()
    {
        // HEAD_SHOT is owned before the map opens, so the tutorial unit's dialog about that status
        // row has to be skipped.
        Map(StageUnit.STAGE_UNIT_TYPE.TUTORIAL, 1, () => SaveDataAccessor.AddStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT));
        Run("key Return", "wait 0.3");
        Assert.Contains("TUTORIAL_STAGE_SELECT_1", Screen);
        Run("key Return", "wait 0.3");
        // Dialog 2 is passed over and the next Return goes straight to dialog 3.
        Assert.Contains("TUTORIAL_STAGE_SELECT_3", Screen);
        Run("key Return", "wait 0.3");
        Assert.Null(Object.FindObjectOfType<DefaultDialog>());
    }

    [Fact]
    public void OptionsOpenWithCancelStartOrRightClickAndClose()
    {
        Map();
        Run("key Escape", "wait 0.3");
        Assert.DoesNotContain("CONFIG_CREDIT", Screen);
        // A second Escape closes what the first opened, and then P opens the options.
        Run("key Escape", "wait 0.3", "key P", "wait 0.3");
        Assert.NotNull(Object.FindObjectOfType<ConfigCanvas>());
        Run("key P", "wait 0.3");
        // The right mouse button is pressed and released on separate steps, so the game sees both
        // the press and the release.
        Input.PressMouse(1); Player.Step(); Input.ReleaseMouse(1); Player.Step();
        Run("wait 0.3");
        Assert.NotNull(Object.FindObjectOfType<ConfigCanvas>());
    }

    [Fact]
    public void TheLastChapterChangerLeadsThroughTheResultAndTheCardToChapterFiveAndBackToChapterFour()
    {
        // The setup makes talk 5 done with a score, so the cursor starts on TALK_5 in chapter 4,
        // next to the last chapter changer.
        Map(StageUnit.STAGE_UNIT_TYPE.TALK, 5, () => { SaveDataAccessor.SetStoryDoneFlag(5); SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(5, 20); });
        Assert.Contains("第4章", Screen);
        Run("key RightArrow", "wait 1");
        Assert.Equal("ChapterResultScene", Scene);
        // Moving onto the changer opens the chapter result for chapter 4. It also queues the
        // chapter 5 card and story 6 to follow it.
        Assert.Equal((4, 5, 6), (ChapterResultSceneManager.dispChapter, ChapterSceneManager.dispChapter, ChapterSceneManager.playStoryId));
        // These inputs wait out the result, go through its menu and confirm dialogs, and wait for
        // the chapter 5 card.
        Run("wait 15", "key Return", "wait 0.5", "key DownArrow", "key Return", "wait 0.3", "key Return", "key Return", "wait 5.5");
        Assert.Contains("第5章", Screen);
        // The card leads into story 6. Finishing it returns to the map on STORY_6, now marked
        // done.
        Run("key Return", "wait 4", "key Return", "wait 3");
        Assert.True(At("STORY_6"));
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(6));
        // Going back across the changer returns to TALK_5 and to the chapter 4 label.
        Run("key LeftArrow", "wait 1");
        Assert.True(At("TALK_5"));
        Assert.Contains("第4章", Screen);
    }

    [Fact]
    public void AChapterChangerGoesToTheNextChapterStartAndBack()
    {
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 2, () => { SaveDataAccessor.SetStoryDoneFlag(2); SaveDataAccessor.SetStoryDoneFlag(3); });
        // From STORY_2, down crosses a chapter changer to chapter 2's start, STORY_3. Left crosses
        // back to STORY_2 in chapter 1.
        Run("key DownArrow", "wait 1");
        Assert.True(At("STORY_3"));
        Assert.Contains("第2章", Screen);
        Run("key LeftArrow", "wait 1");
        Assert.True(At("STORY_2"));
        Assert.Contains("第1章", Screen);
    }
}
