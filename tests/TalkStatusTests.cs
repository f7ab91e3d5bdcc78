/*
 * Checks how each status upgrade changes a talk stage. The upgrades covered are the head shot and
 * double shot bonuses, time stop, fast forward, damage shots and the DAMAGE upgrade, coin drops
 * and pause reasons, and the key lock. Stage sets up each case with a fresh boot, every tutorial
 * flag set, the given statuses levelled and TalkScene loaded. Result waits the stage out to its
 * result screen. One test instead buys the upgrade on the map and walks into the stage from there.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

/// <summary>What the status upgrades bought on the map change in a talk stage.</summary>
public class TalkStatusTests : GameTest
{
    /// <summary>A talk stage with the initial tutorial and every status tutorial done, statuses given, waited until it runs.</summary>
    void Stage(int stageId, params PlayerStatusManager.STATUS_TYPE[] statuses) => Stage(stageId, 4.2f, statuses);

    void Stage(int stageId, float wait, params PlayerStatusManager.STATUS_TYPE[] statuses)
    {
        Boot("TitleScene");
        // Every tutorial flag is set so that no status tutorial dialog stops the stage.
        foreach (SaveDataAccessor.TUTORIAL_TYPE t in System.Enum.GetValues(typeof(SaveDataAccessor.TUTORIAL_TYPE)))
            SaveDataAccessor.SetTutorialDoneFlag(t, true);
        // AddStatusLv runs once per entry, so a status listed twice gains two levels.
        foreach (var s in statuses) SaveDataAccessor.AddStatusLv(s);
        TalkManager.playStageId = stageId;
        Load("TalkScene");
        Run("wait " + wait);
    }

    /// <summary>Waits out the stage, then reads the score result.</summary>
    string Result()
    {
        Run("wait 12");
        return Screen;
    }

    [Fact]
    public void AHeadShotOnTheFirstCharacterAndADoubleShotOnASharedOneScoreExtra()
    {
        Stage(3, PlayerStatusManager.STATUS_TYPE.HEAD_SHOT);
        // A shot at the first character's position with HEAD_SHOT owned shows the head-shot
        // effect.
        Run(Mouse(-180, 210), "wait 0.1", "key Return", "wait 1.5");
        Assert.NotNull(Object.FindObjectOfType<TalkHeadShotEffect>());
        // The second shot lands on a word two lines share and shows both lines joined in the
        // double-shot display.
        Run("key Return", "wait 0.5", Mouse(60, 210), "wait 0.1", "key Return", "wait 2");
        Assert.Contains("allParent/leftText: ぶどうみかん", Screen);
        Run("wait 12");
        // After 12 more seconds the double-shot display is gone.
        Assert.DoesNotContain("allParent", Screen);
        var result = Result();
        // The result counts 10 head-shot points, 50 double-shot points and 3 words found.
        Assert.Contains("hShotScoreText: 10", result);
        Assert.Contains("doubleShotScoreText: 50", result);
        Assert.Contains("findNumText: 3", result);
    }

    [Fact]
    public void TimeStopHoldsTheLinesForTheGaugeWithTheDogAndAHitEndsIt()
    {
        Stage(1, PlayerStatusManager.STATUS_TYPE.SLOW);
        var line = Object.FindObjectOfType<TalkTextObj>().selfRectTransform;
        // E is held across the waits. Time stop lasts while its gauge holds, and the dog's sit
        // trigger fires when it starts.
        Input.PressKey(KeyCode.E);
        Run("wait 0.5");
        var stopped = line.localPosition;
        Assert.True(TalkSlowModeManager.Instance.IsSlowModeNow());
        Assert.Contains("trigger:sit", TalkSlowModeManager.Instance.dogAnimator.calls);
        Run("wait 1");
        // During time stop the line does not move.
        Assert.Equal(stopped, line.localPosition);
        Run("wait 1.5");
        // About 2.5 seconds in, the gauge has run out and time stop ends even though E is still
        // held.
        Assert.False(TalkSlowModeManager.Instance.IsSlowModeNow());
        Input.ReleaseKey(KeyCode.E);

        Stage(1, PlayerStatusManager.STATUS_TYPE.SLOW);
        Input.PressKey(KeyCode.E);
        Run("wait 0.2");
        Assert.True(TalkSlowModeManager.Instance.IsSlowModeNow());
        // In the second run, a hit ends time stop early.
        Run(Mouse(55, 210), "wait 0.1", "key Return", "wait 1");
        Assert.False(TalkSlowModeManager.Instance.IsSlowModeNow());
        Input.ReleaseKey(KeyCode.E);
        Run("key Return");
    }

    [Fact]
    public void FastForwardRunsTheStageFiveTimesFaster()
    {
        Stage(1, PlayerStatusManager.STATUS_TYPE.FAST_FORWARD);
        // Holding R for only 0.8 seconds already brings up stage 1's second line. TalkTests
        // reaches that line only after about 3.6 seconds of normal play.
        Run("hold R 0.8");
        Assert.Contains("みかんもぶどうもあるよ", Screen);
    }

    [Fact]
    public void ADamageShotTouchingTheCursorStunsItAndCostsScoreAndLeavesTheScreen()
    {
        // No statuses are given, and only 0.5 seconds are waited, so the cursor is moved into the
        // damage shot's path early.
        Stage(4, 0.5f);
        Run(Mouse(240, 0), "wait 4");
        // Being hit makes the cursor invincible for a while. The shot then leaves the screen and
        // is destroyed.
        Assert.True(TalkCursorObj.Instance.IsInvincible());
        Run("wait 3");
        Assert.Null(Object.FindObjectOfType<TalkDamageObj>());

        // a hazard shot inward from beyond the screen's edge is kept to come in
        var hazard = Object.Instantiate(Resources.Load<GameObject>("Prefab/talk_damage_obj/damage_ball"), TalkDamageObjManager.Instance.damageObjParentRect).GetComponent<TalkDamageObj>();
        hazard.ExecShot(new Vector3(-1100, 300), 0, 300, TalkCursorObj.Instance.cursorObjRect);
        Run("wait 1");
        // The hazard still exists after a second, so a shot fired inward from outside the screen
        // is not removed for being out of bounds.
        Assert.True(hazard != null);
        var result = Result();
        // The single hit counts once and costs 10 points.
        Assert.Contains("damageNumText: 1", result);
        Assert.Contains("damageScoreText: -10", result);
    }

    [Fact]
    public void TheDamageUpgradeBoughtOnTheMapCancelsTheDamagePenaltyInTalkFour()
    {
        // The setup gives enough hearts and exactly 10 coins, the price of the DAMAGE upgrade, and
        // sets every tutorial so no dialog interrupts.
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 4, () =>
        {
            foreach (SaveDataAccessor.TUTORIAL_TYPE t in System.Enum.GetValues(typeof(SaveDataAccessor.TUTORIAL_TYPE)))
                SaveDataAccessor.SetTutorialDoneFlag(t, true);
            SaveDataAccessor.SetStoryDoneFlag(4);
            SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(1, 60);
            SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(2, 60);
            SaveDataAccessor.AddTotalHeartNum(6);
            SaveDataAccessor.AddCoinNum(10);
        });
        // Right then up reaches the upgrade unit, and the Returns buy it and close the dialogs.
        Run("key RightArrow", "wait 0.3", "key UpArrow", "wait 0.3", "key Return", "wait 0.5", "key Return", "key Return", "wait 1", "key Return", "wait 1");
        Assert.Equal(1, SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.DAMAGE));
        Assert.Equal(0, SaveDataAccessor.GetCoinNum());
        // Down and Return enter talk 4 with the cursor placed in the damage shot's path.
        Run("key DownArrow", "wait 0.3", "key Return", "wait 1.5", Mouse(240, 0));
        var result = Result();
        Assert.Contains("damageNumText: 1", result);
        // The hit is still counted, but with the upgrade its penalty is 0.
        Assert.Contains("damageScoreText: 0", result);
    }

    [Fact]
    public void ACoinDropsOnAHitWithTheForceDropFlagAndTouchingItCounts()
    {
        Boot("TitleScene");
        // Applying the COIN_S upgrade directly sets its force-drop flag, so the first hit is sure
        // to drop a coin. Stage boots again, and the save keeps the upgrade.
        PlayerStatusManager.ExecPlayerStatusUp(PlayerStatusUpMasterManager.Instance.GetAll().Single(m => m.status_type == "COIN_S"));
        Stage(1);
        Run(Mouse(55, 210), "wait 0.1", "key Return", "wait 1.5", "key Return");
        var coin = Object.FindObjectOfType<TalkCoinObj>();
        Assert.NotNull(coin);
        // two pauses for one reason (two hits at once), its resume, then another pause and resume: the coin falls on
        TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.HIT_ANIMATION);
        TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.HIT_ANIMATION);
        TalkCoinObjManager.Instance.ResumeAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.HIT_ANIMATION);
        Player.Step();
        TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.PAUSE_MENU);
        TalkCoinObjManager.Instance.ResumeAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.PAUSE_MENU);
        // After the nested pauses, the coin's gravity is back at 1.5, so it falls.
        Assert.Equal(1.5f, coin.GetComponent<Rigidbody2D>().gravityScale);
        // The cursor follows the coin's screen position for up to 30 steps, stopping once the coin
        // is gone.
        for (int i = 0; i < 30 && coin != null; i++)
        {
            Input.mousePosition = TalkCursorObj.Instance.canvas.worldCamera.WorldToScreenPoint(coin.transform.position);
            Player.Step();
        }
        Assert.Equal(1, TalkCoinObjManager.Instance.GetEarnCoinSum());
        // Picking up the forced coin clears the force-drop flag.
        Assert.False(SaveDataAccessor.GetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_S));
    }

    [Fact]
    public void AShotOnTheKeyClearsTheStageAndStageSelectSavesTheKeyLockClear()
    {
        Stage(5, PlayerStatusManager.STATUS_TYPE.KEY_LOCK);
        // Shooting the key ends stage 5 and goes to the map, which saves the key lock as opened
        // after its wait.
        Run("wait 4", "key Return", "wait 6");
        Assert.Equal("StageSelectScene", Scene);
        Run("wait 2");
        Assert.True(SaveDataAccessor.GetTalkStageKeyLockState(5));

        // with the key opened its row is passed over and the stage plays on to the result
        TalkManager.playStageId = 5;
        Load("TalkScene");
        Run("wait 12");
        Assert.Null(Object.FindObjectOfType<TalkKeyLockObj>());
        Assert.Equal(TalkManager.STATE.RESULT, TalkManager.Instance.GetState());
    }
}
