/*
 * Drives the ending scene through the engine stub's command runner and checks the save flags it
 * writes, the screens it shows and where its buttons lead. Each test writes its save state in a
 * setup callback after the title boots, sets the static ending number, loads the ending scene and
 * waits for its title. The assertions follow the key presses step by step, so each Run call
 * depends on the screen the previous one left.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class EndingTests : GameTest
{
    /// <summary>The ending scene after the save is set up, waited until its title shows.</summary>
    void Ending(int no, System.Action setup)
    {
        Boot("TitleScene");
        setup();
        // The ending number is a static field, so it is set after setup and before the load that
        // brings up the ending scene.
        EndingSceneManager.endingNo = no;
        Load("EndingScene");
        Run("wait 2.5");
    }

    [Fact]
    public void TheEndingIsSavedShowsItsResultAndListAndItsButtonsOpenPagesOrExitToTheTitle()
    {
        Ending(3, () => SaveDataAccessor.SetReadyNormalEndFlag(true));
        Assert.True(SaveDataAccessor.GetEndingDoneFlag(3));
        Assert.Contains("ENDING_PRE_TITLE 3", Screen);
        Run("key Return", "wait 0.3");
        Assert.Contains("ENDING_RESULT_ENDING_NO 3", Screen);
        Run("key Return", "wait 0.3");
        // Two Return presses after the result screen lead to the list, which the test expects to
        // hold five ending entries.
        Assert.Equal(5, Object.FindObjectsOfType<EndingListContainer>().Length);

        Run("key Return", "wait 0.3", "key Return", "key Return", "wait 0.3");
        Assert.Equal(Define.URL_TWITTER, Player.OpenedUrls.Last());
        Run("key DownArrow", "key Return", "wait 0.3", "key RightArrow", "key Return", "wait 0.3");
        // After the DownArrow and RightArrow path the list still holds only the Twitter URL, so
        // this path opens no page.
        Assert.Single(Player.OpenedUrls);
        Run("key Return", "wait 0.3", "key Return", "key Return", "wait 0.3");
        Assert.Equal(Define.URL_STORE_PAGE, Player.OpenedUrls.Last());

        Run("key DownArrow", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.3", "key Return", "wait 0.3");
        Assert.Contains("TUTORIAL_STORY_FAST_FORWARD_1", Screen);
        Run("key Return", "wait 0.3", "key Return", "wait 4");
        Assert.Equal("TitleScene", Scene);
        // Returning to the title clears the ready flag that setup turned on and sets the
        // story-skip tutorial flag.
        Assert.False(SaveDataAccessor.GetReadyNormalEndFlag());
        Assert.True(SaveDataAccessor.GetStorySkipTutorialFlag());
    }

    [Fact]
    public void TheStayEndingStartsTheAfterStayEndContentsOverEachTime()
    {
        // the content after the stay ending was played to its end once before
        Ending(5, () =>
        {
            SaveDataAccessor.SetStoryDoneFlag(1);
            SaveDataAccessor.SetInnerSystemWorld(true);
            SaveDataAccessor.SetAfterStayEndContentsStartFlag(true);
            SaveDataAccessor.SetAfterStayEndStoryProgress(2);
            SaveDataAccessor.SetAfterStayEndContentsAllDoneFlag(true);
        });
        Assert.True(SaveDataAccessor.GetEndingDoneFlag(5));
        Assert.True(SaveDataAccessor.GetAfterStayEndContentsStartFlag());
        // The all-done flag that setup turned on is cleared while the start flag stays on, so the
        // after-stay content starts over.
        Assert.False(SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag());

        Load("TitleScene");
        Run("wait 1", "key Return", "wait 3");
        Assert.Equal("InnerWorldScene", Scene);
        Assert.Contains("bodyText: まだここにいる。", Screen);
    }
}
