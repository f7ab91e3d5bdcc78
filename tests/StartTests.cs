/*
 * Checks startup: the config defaults written at boot, the splash screen's input gate, and the
 * title screen's buttons, music and background words.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootWritesConfigDefaultsOnceAndKeepsCommonResources()
    {
        Boot();
        // A fresh boot writes the defaults: BGM 5, SE 5 and difficulty 1.
        Assert.Equal(5, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));
        Assert.Equal(5, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        Assert.Equal(1, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY));
        SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM, 2);
        Run("wait 1", "key Return", "wait 2");
        Assert.Equal("TitleScene", Scene);
        Assert.NotNull(Object.FindObjectOfType<CommonResourceGetter>());

        // Booting again keeps the BGM value of 2 that was saved, so the defaults do not overwrite
        // values already set.
        Boot();
        Assert.Equal(2, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));
    }

    [Fact]
    public void SplashIgnoresKeysDuringFadeInThenDecideOrClickGoesToTitle()
    {
        Boot();
        // A decide press during the first two seconds of the splash is ignored, and the scene
        // stays InitScene.
        Run("key Return", "wait 2");
        Assert.Equal("InitScene", Scene);
        Run("wait 1", "key Z", "wait 2");
        Assert.Equal("TitleScene", Scene);
    }

    [Fact]
    public void TitleShowsButtonsWithContinueDisabledPlaysTitleBgmAndDriftingWords()
    {
        Boot("TitleScene");
        Run("wait 1");
        var screen = Screen;
        Assert.Contains("はじめから", screen);
        Assert.Contains("つづきから", screen);
        Assert.Contains("オプション", screen);
        // TitleSelectPanelButton1 stays disabled on a fresh save. StoryTests shows it enabled once
        // a story is done.
        Assert.True(Object.FindObjectsOfType<TitleSelectPanelButton>().Single(b => b.name == "TitleSelectPanelButton1").IsDisabled());
        Assert.Equal("title", AudioManager.Instance.CurrentAudioSource.clip.name);
        Assert.True(AudioManager.Instance.CurrentAudioSource.isPlaying);
        AudioManager.Instance.PreloadBgm();
        // The floating background words come from the NG word master's unique display words for
        // "ja". At least one TitleBgTextObj has to show one of them.
        var words = NgWordMasterManager.Instance.GetUniqueDispWordList("ja");
        Assert.Contains(Object.FindObjectsOfType<TitleBgTextObj>(), o => words.Contains(o.text.text));
    }
}
