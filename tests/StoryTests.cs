/*
 * Covers the chapter card scene and the story scene. It checks the rows a story shows, the ways to
 * advance or skip it, special rows such as the letter, thinking, cut-in, PC and mail, and stories
 * that set flags leading to title routes and an ending. The chapter card takes its chapter and
 * story from static ChapterSceneManager fields set before Load. Play starts a story by id.
 * Returning to the map after a story is what marks it done.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
    [Fact]
    public void ChapterCardGoesToItsStoryOrWithoutOneToStageSelect()
    {
        Boot("TitleScene");
        // The chapter number and the story to follow are static fields read when ChapterScene
        // loads.
        ChapterSceneManager.dispChapter = 1;
        ChapterSceneManager.playStoryId = 1;
        Load("ChapterScene");
        Run("wait 2.5");
        Assert.Contains("第1章", Screen);
        Assert.Contains("はじまり", Screen);
        Run("key Return", "wait 2");
        Assert.Equal("StoryScene", Scene);
        Assert.Equal(1, StoryManager.playStoryId);
        // Deciding on the card records story 1 as the last played stage, type and id.
        Assert.Equal(StageUnit.STAGE_UNIT_TYPE.STORY, SaveDataAccessor.GetLastPlayerStageType());
        Assert.Equal(1, SaveDataAccessor.GetLastPlayerStageTypeId());

        // A story id of 0 means the card has no story, so deciding it goes to the map.
        ChapterSceneManager.playStoryId = 0;
        Load("ChapterScene");
        // A click on the ChapterSceneManager object counts as deciding.
        Run("wait 2.5", "click ChapterSceneManager", "wait 2");
        Assert.Equal("StageSelectScene", Scene);
    }

    [Fact]
    public void AStoryShowsEachRowAdvancesOnDecideOrClickAndReturnsToStageSelectAsDone()
    {
        Play(1);
        var story = StoryManager.Instance;
        Assert.Contains("speakerNameText: ゆうしゃ", Screen);
        Assert.Contains("bodyText: おはよう。", Screen);
        Assert.Equal("bg_room", story.bgImage.sprite.name);
        Assert.Equal("story_1", AudioManager.Instance.CurrentAudioSource.clip.name);
        // The first row puts portraits in the left and right slots and keeps the center slot
        // hidden.
        Assert.Equal(("hero", "friend"), (story.leftImage.sprite.name, story.rightImage.sprite.name));
        Assert.False(story.centerImage.gameObject.activeSelf);

        // Space and a click on StoryManager each advance one row.
        Run("key Space");
        Assert.Contains("bodyText: おはよう、今日もいい天気だね。", Screen);
        Run("click StoryManager");
        Assert.Contains("bodyText: そして一日が始まった。", Screen);
        Run("key Z", "wait 1.5");
        Assert.Equal("StageSelectScene", Scene);
        // The done flag is only checked after a further wait on the map, matching the arrival
        // handling tested in StageSelectTests.
        Run("wait 1");
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(1));

        Load("TitleScene");
        Run("wait 0.5");
        // With story 1 done, the continue button is enabled.
        Assert.False(Object.FindObjectsOfType<TitleSelectPanelButton>().Single(b => b.name == "TitleSelectPanelButton1").IsDisabled());
    }

    [Fact]
    public void HoldingRSkipsTheStory()
    {
        Play(1);
        // Holding R for 0.2 seconds ends the story and leads to the map.
        Run("hold R 0.2", "wait 1.5");
        Assert.Equal("StageSelectScene", Scene);
    }

    [Fact]
    public void StoryRowsStartAndFinishTheLetterThinkingCutInPcAndMail()
    {
        Play(2);
        Run("wait 1");
        // The letter image is first faded in above 0.8 alpha. After Return it fades to almost 0
        // before the next row.
        Assert.True(Object.FindObjectOfType<StoryLetterObj>().letterImage.color.a > 0.8f);
        Run("key Return", "wait 2.5");
        Assert.True(Object.FindObjectOfType<StoryLetterObj>().letterImage.color.a < 0.01f);
        Assert.Contains("みんなのことを考える。", Screen);
        var think = Object.FindObjectOfType<StoryCharacterThinkObj>();
        // The thinking row shows the second character image and keeps the first at zero alpha.
        Assert.True(think.charaImages[1].color.a > 0 && think.charaImages[0].color.a == 0);
        Run("key Return", "wait 1.5");
        Assert.Null(Object.FindObjectOfType<StoryCharacterThinkObj>());
        Assert.Contains("cutInText: りんご", Screen);
        Run("key Return");
        Assert.DoesNotContain("cutInText", Screen);
        // Closing the cut-in moves on to the PC row, which shows its condition text.
        Assert.Contains("STORY_PC_TEXT_CONDITION 0 3", Screen);
        Run("key Return", "wait 6");
        Assert.NotNull(Object.FindObjectOfType<StoryMailObj>());
        Run("wait 4.2");
        // The mail row plays alert_echo and stops the BGM before the story ends.
        Assert.Contains("alert_echo", Se);
        Assert.False(AudioManager.Instance.CurrentAudioSource.isPlaying);
        Run("wait 1");
        Assert.Equal("StageSelectScene", Scene);
    }

    [Fact]
    public void FlagStoriesSetWhatOnlyStoriesSetAndTheTitleRoutesFollow()
    {
        // Story 26 is a flag story. Playing it through sets the world_reset special flag.
        Play(26);
        SaveDataAccessor.SetStoryDoneFlag(1);
        Run("key Return", "wait 20");
        Assert.True(SaveDataAccessor.GetStorySpFlag("world_reset"));
        Assert.Equal("StageSelectScene", Scene);
        Run("wait 1");

        Load("TitleScene");
        // With that flag set, deciding on the title plays story 101, and finishing it sets the
        // ready-for-normal-end flag.
        Run("wait 2", "key Return", "wait 3");
        Assert.Equal("StoryScene", Scene);
        Assert.Equal(101, StoryManager.playStoryId);
        Run("wait 1", "key Return", "wait 2");
        Assert.True(SaveDataAccessor.GetReadyNormalEndFlag());

        Load("TitleScene");
        Run("wait 2");
        // With that flag, the title shows the "end the game?" prompt. Deciding it plays story
        // 10001, which leads to ending 3.
        Assert.Contains("ゲーム終了？", Screen);
        Run("key Return", "wait 3");
        Assert.Equal(10001, StoryManager.playStoryId);
        Run("wait 1", "key Return", "wait 2");
        Assert.Equal("EndingScene", Scene);
        Assert.Equal(3, EndingSceneManager.endingNo);
    }

    [Fact]
    public void DebugSkipEndsTheStoryAtOnce()
    {
        Play(1);
        // DebugSkipStory ends the story at once without any input.
        StoryManager.Instance.DebugSkipStory();
        Run("wait 1");
        Assert.Equal("StageSelectScene", Scene);
    }
}
