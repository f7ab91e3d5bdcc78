/*
 * Covers the chapter result scene: how a chapter change reaches it, the intro with floating hit
 * words, each chapter's after view, the next-chapter path, sharing through the image upload stub
 * and the tweet URL, and the NetworkHelper POST against a local HTTP listener. ChapterResult
 * writes a talk score and hit word list and sets the static chapter fields before the scene loads.
 * Failures injected into the upload stub are reset and their logs removed, so the error check at
 * Dispose still passes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Example;
using StubEngine;
using UnityEngine;
using Xunit;

public class ResultTests : GameTest
{
    /// <summary>The chapter result of the given chapter, waited through its intro.</summary>
    void ChapterResult(int chapter)
    {
        Boot("TitleScene");
        // A score and a one-word hit list for talk stage 1 give the result scene data to show.
        SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(1, 20);
        SaveDataAccessor.SetTalkStageHitWordIdList(1, new List<int> { 0 });
        ChapterResultSceneManager.dispChapter = chapter;
        ChapterSceneManager.dispChapter = chapter + 1;
        ChapterSceneManager.playStoryId = 3;
        Load("ChapterResultScene");
    }

    [Fact]
    public void AChapterChangeWithAnUnreadStoryOpensTheResultWhoseIntroFloatsTheHitWords()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetStoryDoneFlag(1);
        SaveDataAccessor.SetStoryDoneFlag(2);
        SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(1, 20);
        SaveDataAccessor.SetTalkStageHitWordIdList(1, new List<int> { 0 });
        SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.STORY);
        SaveDataAccessor.SetLastPlayerStageTypeId(2);
        Load("StageSelectScene");
        // Moving down from story 2 with story 2 done and unread story 3 next opens the result of
        // chapter 1 before chapter 2.
        Run("wait 1", "key DownArrow", "wait 1");
        Assert.Equal("ChapterResultScene", Scene);
        Assert.Equal((1, 2, 3), (ChapterResultSceneManager.dispChapter, ChapterSceneManager.dispChapter, ChapterSceneManager.playStoryId));
        Run("wait 7");
        Assert.Contains("第1章", Screen);
        Assert.Contains(Object.FindObjectsOfType<TitleBgTextObj>(), o => o.text.text == "りんご");
        Run("wait 8");
        // The floating hit word has gone after another 8 seconds.
        Assert.DoesNotContain(Object.FindObjectsOfType<TitleBgTextObj>(), o => o.text.text == "りんご");
    }

    [Fact]
    public void EachChapterShowsItsOwnAfterViewAndNextGoesToTheNextChapter()
    {
        foreach (var (chapter, text) in new[] { (1, "CHAPTER_RESULT_TITLE_PLAYER_COMMON_COLOR_1"), (2, "CHAPTER_RESULT_TITLE_PLAYER_COMMON_COLOR_2"), (3, "CHAPTER_RESULT_TITLE_PREDICT_COLOR"), (4, "の答え") })
        {
            ChapterResult(chapter);
            Run("wait 15", "key Return", "wait 0.5");
            Assert.Contains(text, Screen);
        }
        // The loop ended on chapter 4, so the next path leads to chapter 5.
        Run("key DownArrow", "key Return", "wait 0.3", "key Return", "key Return", "wait 3");
        Assert.Equal("ChapterScene", Scene);
        Assert.Equal(5, ChapterSceneManager.dispChapter);
    }

    [Fact]
    public void ShareUploadsTheScreenAndOpensTheTweetWithTheImageLinkAndAFailedUploadShowsTheError()
    {
        ChapterResult(1);
        // The count is recorded before sharing so that the assertion below checks for exactly one
        // new upload.
        var uploads = Game.Imgur.Images.Count;
        Run("wait 15", "key Return", "wait 0.5", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.5");
        var url = Player.OpenedUrls.Single();
        Assert.StartsWith("http://twitter.com/intent/tweet?text=", url);
        Assert.Contains(System.Uri.EscapeDataString("ななしさんの結果は"), url);
        // The tweet text carries the link to the uploaded image, escaped as a query value.
        Assert.Contains(System.Uri.EscapeDataString(Game.Imgur.BaseUrl + "i/"), url);
        Assert.Equal(uploads + 1, Game.Imgur.Images.Count);

        // Each upload now fails with status 500; the finally block resets it so the stub's later
        // uploads succeed again.
        Game.Imgur.FailWithStatus = 500;
        try
        {
            Run("wait 2", "key Return", "wait 0.3", "key Return", "key Return", "wait 0.5");
            Assert.Contains("CHAPTER_RESULT_SHARE_ERROR", Screen);
            // The failed share opens no second URL.
            Assert.Single(Player.OpenedUrls);
            Run("key Return", "wait 0.3");
            Assert.True(Object.FindObjectOfType<ChapterResultSceneManager>().afterCommonButtonsParentRect.gameObject.activeSelf);
        }
        finally { Game.Imgur.FailWithStatus = 0; }
        Player.Logs.RemoveAll(l => l.message.StartsWith("HTTP/1.1 500"));
    }

    [System.Serializable]
    public class Answer { public string greeting; }

    [Fact]
    public void NetworkPostSendsJsonAndParsesTheAnswerOrReportsAFailure()
    {
        Boot("TitleScene");
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // Binding a listener to port 0 makes the system choose a free port; the probe is stopped
        // at once so that HttpListener can take the same port.
        var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        string received = null;
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var server = new Thread(() =>
        {
            // The server thread answers only one request, records its body and content type, and
            // returns a JSON body.
            var ctx = listener.GetContext();
            received = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd() + " " + ctx.Request.ContentType;
            var bytes = Encoding.UTF8.GetBytes("{\"greeting\":\"hello\"}");
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        });
        server.Start();
        (NetworkHelper.RESULT result, Answer answer) got = default;
        NetworkHelper.Instance.Post<Answer>(url, new Dictionary<string, string> { ["name"] = "ななし" }, (r, a) => got = (r, a));
        Run("wait 0.1");
        // The join waits at most five seconds, so a request that never arrives does not hang the
        // test.
        server.Join(5000);
        Assert.Equal(NetworkHelper.RESULT.SUCCESS, got.result);
        Assert.Equal("hello", got.answer.greeting);
        // The dictionary is sent as a JSON object with the application/json content type.
        Assert.Contains("{\"name\":\"ななし\"} application/json", received);

        listener.Stop();
        NetworkHelper.Instance.Post<Answer>(url, new Dictionary<string, string>(), (r, a) => got = (r, a));
        Run("wait 0.1");
        Assert.Equal(NetworkHelper.RESULT.FAIL, got.result);
        // With the listener stopped, the second post reports FAIL and logs the connection error
        // exactly once, and that log is removed here.
        Assert.Equal(1, Player.Logs.RemoveAll(l => l.message == "Cannot connect to destination host"));
    }
}
