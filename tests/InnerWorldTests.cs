/*
 * Exercises the inner world: reaching it from story 103, continuing it from the title at a saved
 * story progress, its talk stages, background words, special choice and animations, and the
 * separate story line played after the stay ending. Most tests go through Enter, which boots the
 * title, writes the inner-world flags and progress, reloads the title and presses Continue.
 * Assertions read the Story text, which is the screen dump without the drifting background word
 * objects, so those words cannot make a Contains check pass. The mouse points come from
 * GameTest.Mouse, which turns canvas units into screen pixels.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class InnerWorldTests : GameTest
{
    /// <summary>The inner world at the given story progress (story 1001 + progress), entered from the title's Continue.</summary>
    void Enter(int progress)
    {
        Boot("TitleScene");
        // The title is loaded again after these writes, so the Continue pressed below starts from
        // the flags just saved.
        SaveDataAccessor.SetStoryDoneFlag(1);
        SaveDataAccessor.SetInnerSystemWorld(true);
        SaveDataAccessor.SetInnerWorldStoryProgress(progress);
        Load("TitleScene");
        Run("wait 1", "key Return", "wait 3");
    }

    /// <summary>The screen without the drifting background words.</summary>
    string Story => string.Join("\n", Screen.Split('\n').Where(l => !l.StartsWith("InnerWorldTalkBgTextObj")));

    [Fact]
    public void Story103AfterTheTogetherStoryLeadsIntoTheInnerWorldWhereContinueThenReturns()
    {
        // The player stands on story 102 with stories 101 and 102 done; RightArrow then moves to
        // the next unit, whose story leads into the inner world.
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 102, () => { SaveDataAccessor.SetStoryDoneFlag(101); SaveDataAccessor.SetStoryDoneFlag(102); });
        Run("key RightArrow", "wait 0.3", "key Return", "wait 3");
        Assert.Contains("bodyText: なかへはいる。", Screen);
        Run("key Return", "wait 3");
        Assert.Equal("InnerWorldScene", Scene);
        // Entering the inner world sets the world flag and marks story 103 done.
        Assert.True(SaveDataAccessor.IsInnerSystemWorld() && SaveDataAccessor.GetStoryDoneFlag(103));
        Assert.Contains("bodyText: ここはどこ？", Story);

        // A second title load with Continue must go back to the inner world instead of stage
        // select.
        Load("TitleScene");
        Run("wait 1", "key Return", "wait 3");
        Assert.Equal("InnerWorldScene", Scene);
    }

    [Fact]
    public void ContinueInTheInnerWorldPlaysTheStoryAtTheSavedProgressWithItsLinesCodeAndPrompt()
    {
        Enter(0);
        Assert.Equal("InnerWorldScene", Scene);
        Assert.Contains("bodyText: ここはどこ？", Story);
        Run("key Return", "wait 0.8");
        Assert.Contains("text: だれかいる", Story);
        Assert.Contains("text: 0101", Story);
        Assert.DoesNotContain("system start", Story);
        // The prompt text appears only after R is held; before that the check above finds no
        // "system start".
        Run("hold R 0.05");
        Assert.Contains("InnerWorldPromptTextObj(Clone)/text: system start", Story);
        Run("wait 3");
        Assert.DoesNotContain("だれかいる", Story);
        // Once the story ends, the saved progress moves from the 0 given to Enter up to 1.
        Assert.Equal(1, SaveDataAccessor.GetInnerWorldStoryProgress());
    }

    [Fact]
    public void TheInnerWorldTalkStageEndsWhenEveryLineIsBrokenAndTheStoryGoesOn()
    {
        Enter(1);
        Run("wait 2");
        Assert.Contains("りんごがおちる", Story);
        // Mouse(-140, 110) becomes screen point (792, 672), since 960 + 1.2 × -140 = 792 and 540 +
        // 1.2 × 110 = 672.
        Run(Mouse(-140, 110), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 1");
        Assert.DoesNotContain("りんごがおちる", Story);
        Run(Mouse(-140, -90), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 2");
        Assert.Contains("bodyText: ぜんぶおちた。", Story);
        // Shooting the words records exactly one hit for the word that is checked here.
        Assert.Equal(1, SaveDataAccessor.GetTalkWordHitCountListOrderByCount().Single(k => k.Key == "みかん").Value);
    }

    [Fact]
    public void TheNpcShootsThePlayersNgWordMatchedByItsPinyin()
    {
        Boot("TitleScene");
        // The word is saved before Enter boots again into the same save folder, and the checks
        // below expect it to still be there.
        SaveDataAccessor.SetPlayerInputNgWord("葡萄");
        Enter(2);
        Run("wait 7");
        Assert.Contains("text: 葡萄", Story);
        Assert.Contains("TalkNormalHitAnimation/text: ぶどう", Story);
        Run("key Return", "wait 2");
        Assert.Contains("bodyText: うたれた。", Story);

        // a saved word the list does not hold: the NPC shoots a word of the list instead
        SaveDataAccessor.SetPlayerInputNgWord("太郎");
        Enter(2);
        Run("wait 7");
        Assert.Contains("TalkNormalHitAnimation/text: ", Story);
        // Exactly one such log is expected; removing it also keeps it out of the error check that
        // Dispose runs.
        Assert.Equal(1, Player.Logs.RemoveAll(l => l.message == "Not found word: 太郎"));
    }

    [Fact]
    public void TheBackgroundWordsSpecialAndExitAnimationsCallBack()
    {
        Enter(3);
        // At progress 3 there are 14 additional background objects; after 52 seconds none remain,
        // and after another 52 seconds the progress has reached 4.
        Assert.Equal(14, Object.FindObjectOfType<InnerWorldTalkBgTextManager>().additionalObjParent.childCount);
        Run("wait 52");
        Assert.Equal(0, Object.FindObjectOfType<InnerWorldTalkBgTextManager>().additionalObjParent.childCount);
        Run("wait 52");
        Assert.Equal(4, SaveDataAccessor.GetInnerWorldStoryProgress());
    }

    [Fact]
    public void TheSpecialChoiceContinuesAtTheChosenLabelOrAtTheBreakLabelAfterBothWordsAreShot()
    {
        Enter(4);
        Run("wait 0.5", "key DownArrow", "key Return", "wait 0.5");
        Assert.Contains("bodyText: のこる。", Story);

        // Enter boots again, so the second attempt starts from the same progress 4 and not from
        // the choice made above.
        Enter(4);
        Run("wait 0.5", "hold RightArrow 4");
        // Holding RightArrow for four seconds must move the special cursor to the right of x =
        // -760.
        Assert.True(Object.FindObjectOfType<InnerWorldTalkCursorObjSpecial>().cursorObjRect.localPosition.x > -760);
        Run(Mouse(-146, 62), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 1.5");
        Run(Mouse(-146, -38), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 1.5");
        Assert.Contains("bodyText: かべをこわした。", Story);

        // the input dialog's two animations for ending 1 run from their rows, one after the other, then the ending
        Run("key Return", "wait 0.5");
        var animation = Object.FindObjectOfType<LetterInputSpecialAnimation>();
        Assert.True(animation.bgImage.gameObject.activeSelf);
        Run("wait 15");
        Assert.Equal("EndingScene", Scene);
        Assert.Equal(1, EndingSceneManager.endingNo);
    }

    [Fact]
    public void AfterTheStayEndingTheInnerWorldPlaysItsOwnStoriesToAllDoneAndTheTitleStartsANewGameAgain()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetStoryDoneFlag(1);
        SaveDataAccessor.SetInnerSystemWorld(true);
        SaveDataAccessor.SetInnerWorldStoryProgress(4);
        SaveDataAccessor.SetAfterStayEndContentsStartFlag(true);
        Load("TitleScene");
        Run("wait 1");
        // While the after-stay content is running, the first title button is disabled; the last
        // test step expects it enabled again once that content is all done.
        Assert.True(Object.FindObjectsOfType<TitleSelectPanelButton>().Single(b => b.name == "TitleSelectPanelButton0").IsDisabled());
        Run("key Return", "wait 3");
        Assert.Contains("bodyText: まだここにいる。", Story);
        Run("key Return", "wait 6");
        // the prompt ran its lines and hid (scaled to zero): its texts are no longer seen
        Assert.Contains("bodyText: ことばがおちてくる。", Story);
        // the prepared stage waits after its first line
        Assert.Contains("りんごがおちる", Story);
        Assert.DoesNotContain("みかんもおちる", Story);
        Assert.DoesNotContain("InnerWorldPromptTextObj", Story);
        Run("key Return", "wait 2.5", Mouse(-140, 110), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 1");
        Run(Mouse(-140, -90), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 2");
        Assert.NotNull(Object.FindObjectOfType<LetterInputDialog>());
        Run("wait 16");
        // The after-stay story progress goes from 0 to 1 once the talk stage and the letter input
        // dialog have finished.
        Assert.Equal(1, SaveDataAccessor.GetAfterStayEndStoryProgress());
        Assert.Contains("bodyText: もうおわりにしよう。", Story);
        Run("key Return", "wait 55");
        Assert.True(SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag());
        Assert.Contains("りんごといる", Story);

        Load("TitleScene");
        Run("wait 1");
        Assert.False(Object.FindObjectsOfType<TitleSelectPanelButton>().Single(b => b.name == "TitleSelectPanelButton0").IsDisabled());
        // With the first button enabled again, UpArrow and Return open the data reset
        // confirmation.
        Run("key UpArrow", "key Return", "wait 0.5");
        Assert.Contains("DIALOG_CONFIRM_DATA_RESET_1", Screen);
    }

    [Fact]
    public void TheSpecialBattleWonLeadsToStory1016AndGivenUpTo1017InTheInnerWorld()
    {
        Map(StageUnit.STAGE_UNIT_TYPE.STORY, 102, () =>
        {
            SaveDataAccessor.SetStoryDoneFlag(101);
            SaveDataAccessor.SetStoryDoneFlag(102);
            foreach (SaveDataAccessor.TUTORIAL_TYPE t in System.Enum.GetValues(typeof(SaveDataAccessor.TUTORIAL_TYPE)))
                SaveDataAccessor.SetTutorialDoneFlag(t, true);
        });
        Run("key UpArrow", "wait 0.3", "key Return", "wait 3.5");
        Assert.Equal("TalkScene", Scene);
        // The talk scene reached from this unit is flagged through the static field as the inner
        // world's special battle.
        Assert.True(TalkModeCommonManager._isInnerWorldSpecialTalkBattle);
        Run("wait 2.5", Mouse(-140, 210), "wait 0.1", "key Return", "wait 1.5", "key Return", "wait 12", "key Return", "wait 0.5", "key Return", "wait 3");
        Assert.Equal("InnerWorldScene", Scene);
        Assert.Equal(1016, StoryManager.playStoryId);
        Assert.Contains("bodyText: かった。", Story);
        Run("key Return", "wait 3");
        Assert.Equal(5, EndingSceneManager.endingNo);

        // the battle's result story is not played again: the inner world goes on with its own (after the stay ending)
        SaveDataAccessor.SetInnerSystemWorld(true);
        Load("TitleScene");
        Run("wait 1", "key Return", "wait 3");
        Assert.Contains("bodyText: まだここにいる。", Story);

        // Story 105 is played directly; choosing the lower option ends in story 1017 instead of
        // 1016.
        StoryManager.playStoryId = 105;
        Load("StoryScene");
        Run("wait 4.5", "wait 12", "key Return", "wait 0.5", "key Return", "wait 1");
        Run("key DownArrow", "key Return", "wait 0.5", "key Return", "key Return", "wait 3");
        Assert.Equal(1017, StoryManager.playStoryId);
        Assert.Contains("bodyText: まけた。", Story);
    }
}
