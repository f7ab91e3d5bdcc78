/*
 * Covers the name and NG-word entry played inside stories: when the dialog opens after chapter
 * two, which names it refuses or accepts, how an NG word is matched, and whether its animations
 * call back. Each test reaches the dialog through Map or Play and types through the engine stub's
 * text input. Refusals are read from the sound effects played and from the position of the name
 * base.
 */
using System.Linq;
using StubEngine;
using UnityEngine;
using Xunit;

public class NameEntryTests : GameTest
{
    /// <summary>
    /// The dialog is looked up on every read, so this gives the current name base position, or
    /// throws if no dialog exists.
    /// </summary>
    static Vector3 NameBase => Object.FindObjectOfType<LetterInputDialog>().nameBaseRect.localPosition;

    [Fact]
    public void ChapterThreeStartsWithTheNameEntryAfterTheChapterTwoResult()
    {
        Map(StageUnit.STAGE_UNIT_TYPE.TALK, 3, () => { SaveDataAccessor.SetStoryDoneFlag(3); SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(3, 20); });
        Run("key RightArrow", "wait 1");
        // The talk stage gives chapter 2 as the result, chapter 3 as the next chapter and story 4
        // as the story that follows.
        Assert.Equal((2, 3, 4), (ChapterResultSceneManager.dispChapter, ChapterSceneManager.dispChapter, ChapterSceneManager.playStoryId));
        Run("wait 15", "key Return", "wait 0.5", "key DownArrow", "key Return", "wait 0.3", "key Return", "key Return", "wait 5.5");
        Assert.Contains("第3章", Screen);
        Run("key Return", "wait 4");
        Assert.NotNull(Object.FindObjectOfType<LetterInputDialog>());
        Run("type 太郎", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.5", "key Return", "wait 3");
        Assert.Equal("太郎", SaveDataAccessor.GetPlayerName());
        Assert.True(At("STORY_4"));
    }

    [Fact]
    public void ANameOfOneToEightHanziIsConfirmedAndSavedAndAnythingElseIsRefused()
    {
        Play(4);
        // Each wrong entry, whether empty, in Latin letters or containing a space, must leave the
        // name base away from the origin and play the refusal sound.
        foreach (var wrong in new[] { "", "abc", "林 檎" })
        {
            Run("type " + wrong, "key Return", "wait 0.05");
            Assert.NotEqual(Vector3.zero, NameBase);
            Assert.Equal("beap_cant", Se.Last());
            Run("wait 0.3");
            // Nine backspaces empty the field even at its eight-character limit, so the next entry
            // starts blank.
            Input.TypeText(new string('\b', 9));
            Run("wait 0.05");
        }
        Assert.Equal("ななし", SaveDataAccessor.GetPlayerName());
        Assert.NotNull(Object.FindObjectOfType<LetterInputDialog>());
        Run("type 林檎林檎林檎林檎林");
        // Nine characters were typed and only the first eight are kept.
        Assert.Equal("林檎林檎林檎林檎", Object.FindObjectOfType<LetterInputDialog>().nameText.text);
        Input.TypeText(new string('\b', 9));
        Run("wait 0.05");

        Run("type 太郎", "key Return", "wait 0.3");
        Assert.Contains("「太郎」でいいですか？", Screen);
        Run("key RightArrow", "key Return", "wait 0.3", "type 花子", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.5");
        // Choosing the other option returns to the input with "太郎" still in the field, so typing
        // "花子" adds to it and the saved name becomes "太郎花子".
        Assert.Equal("太郎花子", SaveDataAccessor.GetPlayerName());
        Assert.Contains("bodyText: なまえがきまった。", Screen);
    }

    [Fact]
    public void AnNgWordIsMatchedByItsPinyinAndAWordWithNoMatchIsAlerted()
    {
        Play(5);
        Run("type 天空", "key Return", "wait 0.3");
        Assert.Contains("その言葉は見つかりません", Screen);
        // The lookup failure is logged; it is removed here so the error check at Dispose does not
        // count it.
        Player.Logs.RemoveAll(l => l.message == "Not found word: 天空");
        Run("key Return", "wait 0.3");
        Input.TypeText("\b\b");
        Run("wait 0.05", "type 西瓜", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.5");
        Assert.Equal("西瓜", SaveDataAccessor.GetPlayerInputNgWord());
        Assert.Equal("西瓜", NgWordMasterManager.Instance.GetFromWord("西瓜").word);
        // A different spelling, looked up by word, must give the same entry's display word.
        Assert.Equal("すいか", NgWordMasterManager.Instance.GetFromWord("吸瓜").disp_word);
    }

    [Fact]
    public void TheSpecialAnimationsRunAndCallBack()
    {
        Play(4);
        var dialog = Object.FindObjectOfType<LetterInputDialog>();
        int done = 0;
        dialog.ShowSpecialAnimation(Object.FindObjectOfType<StoryManager>().glitchVolume, () => done++);
        Run("wait 10");
        dialog.ShowSpecialAnimationForEnding1(() => done++);
        Run("wait 10");
        dialog.ShowSmileAnimationForEnding1(() => done++);
        Run("wait 10");
        // Each animation's callback runs once, so the counter ends at three.
        Assert.Equal(3, done);
    }
}
