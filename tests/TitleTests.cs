/*
 * Drives the title screen end to end through the GameTest harness. Each test boots or loads
 * TitleScene, sends scripted key, click and wait commands through Run, then checks the highlighted
 * menu entry, the sound effects played, the on-screen text, the active scene and the values read
 * back through SaveDataAccessor. Save data is written before a later Load or Boot so that the
 * title menu reflects it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    /// <summary>
    /// Sorts the menu buttons by name and returns the index of the one whose text red channel is
    /// above 0.9, which stands for the highlighted entry. It returns -1 if none matches; for
    /// example, index 2 means TitleSelectPanelButton2.
    /// </summary>
    static int Selected() => Object.FindObjectsOfType<TitleSelectPanelButton>().OrderBy(b => b.name).ToList().FindIndex(b => b.text.color.r > 0.9f);

    [Fact]
    public void CursorWrapsHoverSelectsAndDisabledContinueRefuses()
    {
        Boot("TitleScene");
        Run("wait 0.5");
        Assert.Equal(0, Selected());
        // From entry 0, UpArrow wraps to the last entry 2 and DownArrow wraps back, so the cursor
        // stays within 0..2.
        Run("key UpArrow");
        Assert.Equal(2, Selected());
        Run("key DownArrow");
        Assert.Equal(0, Selected());
        Run("key S");
        Assert.Equal(1, Selected());

        Run("click TitleSelectPanelButton2");
        Assert.Equal(2, Selected());
        // With no save, entry 1 refuses repeated clicks: only the refusal sound plays, and no
        // dialog or scene change follows.
        Run("click TitleSelectPanelButton1", "click TitleSelectPanelButton1", "wait 1");
        Assert.Equal("beap_cant", Se.Last());
        Assert.Equal("TitleScene", Scene);
        Assert.Null(Object.FindObjectOfType<DefaultDialog>());
    }

    [Fact]
    public void NewGameAsksDifficultyMosaicAndAutoSaveThenOpensChapterOne()
    {
        Boot("TitleScene");
        Run("wait 0.5", "key Return", "wait 0.5", "key UpArrow", "key Return", "key Return", "key Return", "wait 0.5");
        Assert.Equal(0, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY));
        Assert.Contains("DIALOG_DIFFICULTY_DECIDED CONFIG_DIFFICULTY_1", Screen);

        SaveDataAccessor.SetWordMosaic("りんご", true);
        Run("key Return", "wait 0.5", "key RightArrow", "key Return", "wait 0.5");
        Assert.Contains("DIALOG_GAME_START_NO_MOSAIC", Screen);
        Run("key Return", "wait 0.5");
        Assert.Contains("UI_DESC_AUTO_SAVE", Screen);
        Run("key Return", "wait 3");
        Assert.Equal("ChapterScene", Scene);
        Assert.Equal(1, ChapterSceneManager.dispChapter);
        Assert.Equal(1, ChapterSceneManager.playStoryId);
    }

    [Fact]
    public void NewGameOverASaveAsksThreeTimesANoKeepsItAndThreeYesDeleteGameData()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetStoryDoneFlag(1);
        SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.SE, 3);
        Boot("TitleScene");
        Run("wait 0.5", "key UpArrow", "key Return", "wait 0.5", "key Return", "key Return", "wait 0.5");
        Assert.Contains("DIALOG_CONFIRM_DATA_RESET_2", Screen);
        // RightArrow then Return declines the confirmation, so the story flag survives and the
        // dialog closes.
        Run("key RightArrow", "key Return", "wait 0.5");
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(1));
        Assert.Null(Object.FindObjectOfType<SelectDialog>());

        Run("key Return", "wait 0.5");
        // Each loop answers one confirmation; after three, story progress is cleared while the SE
        // setting of 3 is kept.
        for (int i = 0; i < 3; i++) Run("key Return", "key Return", "wait 0.5");
        Assert.False(SaveDataAccessor.GetStoryDoneFlag(1));
        Assert.Equal(3, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        Assert.NotNull(Object.FindObjectOfType<ConfigDifficultyCanvas>());
    }

    [Fact]
    public void ContinueRoutesFollowTheSaveAndAPendingEndingAsksThenStartsItsStory()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetStoryDoneFlag(1);
        Load("TitleScene");
        Run("wait 0.5", "key Return", "wait 3");
        Assert.Equal("StageSelectScene", Scene);

        SaveDataAccessor.SetInnerSystemWorld(true);
        Load("TitleScene");
        Run("wait 0.5", "key Return", "wait 3");
        Assert.Equal("InnerWorldScene", Scene);

        // Clearing the inner world flag leaves only the ending flag to steer the next Continue.
        SaveDataAccessor.SetInnerSystemWorld(false);
        SaveDataAccessor.SetReadyTogetherEndFlag(true);
        Load("TitleScene");
        Run("wait 0.5");
        Assert.Contains("ゲーム終了？", Screen);
        Assert.Contains("title_voice_bug", Se);
        // While the ending prompt is shown, entry 1 is disabled; Return accepts and starts story
        // 10002.
        Assert.True(Object.FindObjectsOfType<TitleSelectPanelButton>().Single(b => b.name == "TitleSelectPanelButton1").IsDisabled());
        Run("wait 1", "key Return", "wait 3");
        Assert.Equal("StoryScene", Scene);
        Assert.Equal(10002, StoryManager.playStoryId);
    }
}
