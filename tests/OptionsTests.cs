/*
 * Drives the options panel opened from the title and its sub-panels for difficulty, mosaic, manual
 * and credits, checking the values saved in config and what the audio, screen and quit request do.
 * Every step is a key press or a named click counted from the current selection, so the number of
 * DownArrow presses picks the row. The expected values imply a BGM default of 5 and an SE default
 * of 5, each clamped to the range 0 to 10.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
    /// <summary>Title, then the options button.</summary>
    void OpenOptions() { Boot("TitleScene"); Run("wait 0.5", "key UpArrow", "key Return", "wait 0.5"); }

    [Fact]
    public void VolumesMoveWithKeysAndArrowClicksAndThePlayingSourcesFollow()
    {
        OpenOptions();
        Run("key RightArrow");
        Assert.Equal(6, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));
        // The playing source must follow the new setting at once, with an expected volume of 0.8 ×
        // 0.6 = 0.48 to three decimal places.
        Assert.Equal(0.8f * 0.6f, AudioManager.Instance.CurrentAudioSource.volume, 3);
        for (int i = 0; i < 6; i++) Run("key RightArrow");
        // Six more presses from 6 would give 12, but the value stops at 10.
        Assert.Equal(10, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));

        Run("key DownArrow", "key LeftArrow");
        Assert.Equal(4, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        // An SE value of 4 is expected as a volume of 0.4.
        Assert.Equal(0.4f, AudioManager.Instance.GetSeVolume(), 3);
        Run("click rightArrow#0");
        Assert.Equal(5, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        Run("click leftArrow#0", "click leftArrow#0");
        // After the two clicks the test expects BGM at 9, one step below the 10 it reached above.
        Assert.Equal(9, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));
    }

    [Fact]
    public void ColourAndWindowToggleCloseAndQuitAsks()
    {
        OpenOptions();
        // Five DownArrow presses reach the found-word colour row, and one more reaches the window
        // row.
        for (int i = 0; i < 5; i++) Run("key DownArrow");
        Run("key RightArrow");
        Assert.Equal(1, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE));
        Run("key DownArrow", "key LeftArrow");
        // LeftArrow on the window row is expected to leave the engine stub in full screen.
        Assert.True(UnityEngine.Screen.fullScreen);

        Run("key Escape", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigCanvas>());
        Run("key Return", "wait 0.5", "key UpArrow", "key Return", "wait 0.2");
        Assert.Contains("DIALOG_CONFIRM_QUIT_GAME", Screen);
        Run("key RightArrow", "key Return", "wait 0.2");
        // RightArrow selects the other answer in the quit dialog, so no quit is requested; the
        // second attempt accepts and sets the flag.
        Assert.False(Player.QuitRequested);
        Run("key Return", "wait 0.2", "key Return", "key Return", "wait 0.2");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void WithoutCreditsTheCreditEntryIsLeftOut()
    {
        Boot("TitleScene");
        ConfigCanvas.SimpleShowWithoutCredit();
        Run("wait 0.2");
        Assert.Contains("CONFIG_MANUAL", Screen);
        Assert.DoesNotContain("CONFIG_CREDIT", Screen);
        // The P key closes the panel opened this way.
        Run("key P", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigCanvas>());
    }

    [Fact]
    public void DifficultyStartsOnTheSavedValueNoKeepsItYesSavesIt()
    {
        OpenOptions();
        Run("key DownArrow", "key DownArrow", "key Return", "wait 0.2");
        Assert.Contains("CONFIG_DIFFICULTY_DESC_2", Screen);
        // Answering the difficulty confirmation with the other choice keeps the saved value at 1.
        Run("key DownArrow", "key Return", "wait 0.2", "key RightArrow", "key Return", "wait 0.2");
        Assert.Equal(1, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY));
        Run("key Return", "wait 0.2", "key Return", "key Return", "wait 0.2");
        // Accepting saves 2, and the dialog names CONFIG_DIFFICULTY_3.
        Assert.Equal(2, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY));
        Assert.Contains("DIALOG_DIFFICULTY_DECIDED CONFIG_DIFFICULTY_3", Screen);
        Run("key Return", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigDifficultyCanvas>());
        Assert.NotNull(Object.FindObjectOfType<ConfigCanvas>());
    }

    [Fact]
    public void MosaicTogglesAWordSetsAndResetsAllAndChangesLevel()
    {
        OpenOptions();
        for (int i = 0; i < 4; i++) Run("key DownArrow");
        Run("key Return", "wait 0.5");
        Run("key RightArrow", "key RightArrow");
        // Two RightArrow presses raise the mosaic level to 2, and one LeftArrow press lowers it
        // back to 1.
        Assert.Equal(2, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC));
        Run("key LeftArrow");
        Assert.Equal(1, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC));

        for (int i = 0; i < 4; i++) Run("key DownArrow");
        Run("key Return");
        // Return toggles this word's mosaic both in the save and in the talk's temporary list, and
        // a second Return clears both.
        Assert.True(SaveDataAccessor.GetWordMosaic("りんご"));
        Assert.True(TalkTempMosaicWordList.IsContain("りんご"));
        Run("key Return");
        Assert.False(SaveDataAccessor.GetWordMosaic("りんご"));
        Assert.False(TalkTempMosaicWordList.IsContain("りんご"));

        Run("key UpArrow", "key UpArrow", "key UpArrow", "key Return");
        // These two rows set and clear mosaic for every unique Japanese display word from the NG
        // word master.
        Assert.True(NgWordMasterManager.Instance.GetUniqueDispWordList("ja").All(SaveDataAccessor.GetWordMosaic));
        Run("key DownArrow", "key Return");
        Assert.DoesNotContain(NgWordMasterManager.Instance.GetUniqueDispWordList("ja"), SaveDataAccessor.GetWordMosaic);
        Run("key DownArrow", "key Return", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigMosaicCanvas>());
    }

    [Fact]
    public void ManualAndCreditsOpenScrollAndClose()
    {
        OpenOptions();
        for (int i = 0; i < 3; i++) Run("key DownArrow");
        Run("key Return", "wait 0.2");
        Assert.NotNull(Object.FindObjectOfType<ConfigManualCanvas>());
        Run("click closeConfigMenu", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigManualCanvas>());

        for (int i = 0; i < 4; i++) Run("key DownArrow");
        Run("key Return", "wait 0.2");
        var credit = Object.FindObjectOfType<ConfigCreditCanvas>();
        Run("hold DownArrow 0.5");
        // Holding DownArrow moves the scroll position below the top, which is 1.
        Assert.True(credit.scrollRect.verticalNormalizedPosition < 1f);
        Run("key Escape", "wait 0.2");
        Assert.Null(Object.FindObjectOfType<ConfigCreditCanvas>());
    }
}
