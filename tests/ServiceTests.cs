/*
 * Covers services around the game: achievements with and without Steam, play time tracking, the
 * PlayerPrefsWrapper save file, the debug menu buttons and the small test scenes. Several steps
 * boot again into the same save folder and expect what was saved before to be read back. Logged
 * removes the log messages a scene is expected to write, and then fails if any error or exception
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using StubEngine;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void AnAchievementIsSavedOnceReachesSteamOnlyOnSteamAndSavedOnesAreReplayed()
    {
        Boot("TitleScene");
        AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_SHOT);
        Assert.True(SaveDataAccessor.GetAchievementDoneFlag(AchievementManager.ACHIEVEMENT.FIRST_SHOT));
        // Outside Steam the achievement is saved locally, and the Steam stub records nothing.
        Assert.Empty(SteamUserStats.Achievements);

        Boot("InitScene");
        Define.platform = Define.PLATFORM.Steam;
        SteamManager.Initialized = true;
        // With Steam set up, the saved achievement is replayed, and setting it again adds no
        // second entry, so the list holds FIRST_SHOT once.
        AchievementManager.SetAllEarnedAchievement();
        AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_SHOT);
        Assert.Equal(new[] { "FIRST_SHOT" }, SteamUserStats.Achievements);
        Assert.True(SteamUserStats.StoreCount > 0);
    }

    [Fact]
    public void PlayTimeCountsOnFromTheSavedTimeAndIsSavedOnSceneLoads()
    {
        Boot("InitScene");
        SaveDataAccessor.SetPlayTimeSec(100);
        Load("TitleScene");
        Run("wait 2");
        Load("TitleScene");
        // Counting starts from the saved 100 seconds; two seconds of run time plus the frames
        // around the loads put the saved value between 101 and 103.
        Assert.InRange(SaveDataAccessor.GetPlayTimeSec(), 101, 103);
        Assert.True(PlayTimeTracker.Instance.IsAlreadyStartCount());
    }

    [Serializable]
    public class Settings { public string name; public int level; }

    [Fact]
    public void PlayerPrefsWrapperKeepsEachKindOfValueThroughTheSaveFile()
    {
        Boot("TitleScene");
        PlayerPrefsWrapper.SetInt("i", 3);
        // The increment turns 3 into 4, which the second boot reads back from the save file.
        PlayerPrefsWrapper.IncrementInt("i");
        PlayerPrefsWrapper.SetFloat("f", 1.5f);
        PlayerPrefsWrapper.SetString("s", "りんご");
        PlayerPrefsWrapper.SetBool("b", true);
        PlayerPrefsWrapper.SetDateNow("d");
        PlayerPrefsWrapper.SetList("l", new List<int> { 1, 2 });
        PlayerPrefsWrapper.SetDict("m", new Dictionary<string, int> { ["a"] = 1 });
        PlayerPrefsWrapper.SetClass("c", new Settings { name = "x", level = 2 });
        PlayerPrefsWrapper.Save();

        Boot("TitleScene");
        Assert.Equal(4, PlayerPrefsWrapper.GetInt("i"));
        Assert.Equal(1.5f, PlayerPrefsWrapper.GetFloat("f"));
        Assert.Equal("りんご", PlayerPrefsWrapper.GetString("s"));
        Assert.True(PlayerPrefsWrapper.GetBool("b"));
        // The saved date is the current time, so less than a minute has passed when it is read
        // back.
        Assert.InRange(PlayerPrefsWrapper.GetPassedSec("d"), 0, 60);
        Assert.Equal(new List<int> { 1, 2 }, PlayerPrefsWrapper.GetList<int>("l"));
        Assert.Equal(1, PlayerPrefsWrapper.GetDict<string, int>("m")["a"]);
        Assert.Equal(2, PlayerPrefsWrapper.GetClass<Settings>("c").level);
        PlayerPrefsWrapper.DeleteAll();
        Assert.False(PlayerPrefsWrapper.HasKey("i"));
    }

    [Fact]
    public void TheDebugMenuButtonsDoWhatTheySay()
    {
        Boot("TitleScene", debug: true);
        Run("gui Swap Ready Normal End", "wait 0.5");
        Assert.True(SaveDataAccessor.GetReadyNormalEndFlag());
        Run("gui Debug Player Name", "wait 0.5");
        Assert.Equal("アメリカザリガニ", SaveDataAccessor.GetPlayerName());
        // The button label reads OFF before the press, and pressing it turns the flag on.
        Run("gui Story Condition Force Clear: OFF");
        Assert.True(StoryManager.debugClearAllConditions);

        StoryManager.playStoryId = 1;
        Load("StoryScene");
        // With that flag on, the SKIP button leaves the story and goes to stage select.
        Run("wait 1", "gui SKIP", "wait 1");
        Assert.Equal("StageSelectScene", Scene);

        Load("TitleScene");
        Run("wait 0.5", "gui デバッグ用　セーブデータ変更", "wait 0.3", "key Return", "key Return", "wait 0.3", "key Return", "wait 0.5");
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(1));
        Assert.True(SaveDataAccessor.GetReadyNormalEndFlag());
        // The debug save change marks story 1 done and the ready flag on, while the name stays
        // "ななし" rather than the debug name set above.
        Assert.Equal("ななし", SaveDataAccessor.GetPlayerName());
    }

    /// <summary>The scene logged each error expected of it (removed here) and no other.</summary>
    static void Logged(params string[] expected)
    {
        // Each expected message must have been logged at least once; all its copies are removed
        // before the remaining logs are checked for errors.
        foreach (var e in expected) Assert.True(Player.Logs.RemoveAll(l => l.message == e) > 0, "not logged: " + e);
        AssertNoErrors();
    }

    [Fact]
    public void TheTestScenesLoadAndReactToDecideOrClick()
    {
        Boot("TestSceneManager");
        Assert.DoesNotContain("TEST", Screen);
        Run("key Return", "wait 1");
        Assert.Contains("text1: TEST", Screen);
        Logged();
        Boot("TestSceneManager2");
        Run("key Return", "wait 4");
        Assert.Contains("DOUBLE SHOT!", Screen);
        Logged();
        Boot("TestSceneManager3");
        Run("wait 0.5", "type 太郎", "key Return", "wait 10");
        Assert.Contains("nameBase/nameText: 太郎", Screen);
        Logged();
        Boot("TestCoin");
        Run("wait 1");
        Assert.True(GameObject.Find("Coin").transform.localPosition.y > -450);
        Logged();
        Boot("TestShake");
        Run("key Return", "wait 0.1");
        // A camera z other than -10 shows that the shake moved the camera.
        Assert.NotEqual(-10f, Camera.main.transform.position.z);
        Logged();
        Boot("TestShare");
        Run("key Return", "wait 1");
        Assert.StartsWith("http://twitter.com/intent/tweet?text=", Player.OpenedUrls.Single());
        // The share scene logs "True", which is expected and removed here.
        Logged("True");
        Boot("TestTMP");
        // The point is x = 960 + 1.2 × (-200 + 36 × 6.5) = 1000.8 and y = 540 + 1.2 × 12 = 554.4.
        Run("mouse " + (960 + 1.2f * (-200 + 36 * 6.5f)) + " " + (540 + 1.2f * 12f), "click TestTMP");
        Logged("か", "おかきにヒット", "ExecTextColorChange4_3", "かきくにヒット", "ExecTextColorChange5_3");
        // a click on the first character of a text without the words hits none
        var testTmp = Object.FindObjectOfType<TestTMP>();
        testTmp.GetComponent<TMPro.TextMeshProUGUI>().text = "あいうえお";
        Run("mouse " + (960 + 1.2f * (-200 + 36 * 0.5f)) + " " + (540 + 1.2f * 12f));
        // The click handler is called directly with a null event at the current mouse position,
        // and only the clicked character is logged.
        testTmp.OnPointerClick(null);
        Logged("あ");
        Boot("Test3DMotion");
        Run("key UpArrow");
        Assert.Contains("trigger:walk", Object.FindObjectOfType<Test3DMotion>().animator.calls);
        Logged();
        Boot("TestChapterResult");
        Run("click TestChapterResult", "wait 3");
        Assert.Contains("CHAPTER_RESULT_TITLE_PREDICT_COLOR あなた…", Screen);
    }
}
