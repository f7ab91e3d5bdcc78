using System;
using System.IO;
using System.Linq;
using Example;
using StubEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine and save folder; a run that logs an error fails it.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));

    protected GameTest() { Directory.CreateDirectory(DataDir); Player.EchoLog = false; }

    /// <summary>Boots the game from the start (or at a scene) in the test's save folder, with a fixed seed; debug: as the example's --debug.</summary>
    protected void Boot(string scene = "InitScene", bool debug = false) { Game.Start(DataDir, scene, debug, seed: 1); Player.Run(0.1f); }

    /// <summary>Loads a scene as the game does (the load happens at the end of the frame).</summary>
    protected void Load(string scene) { UnityEngine.SceneManagement.SceneManager.LoadScene(scene); Player.Step(); }

    /// <summary>Runs example commands, one a line.</summary>
    protected void Run(params string[] lines) { foreach (var l in lines) Game.Execute(l, TextWriter.Null); }

    /// <summary>The story played from the title's state, waited until its first row.</summary>
    protected void Play(int storyId) { Boot("TitleScene"); StoryManager.playStoryId = storyId; Load("StoryScene"); Run("wait 1"); }

    /// <summary>The mouse at a point of the talk canvas (canvas units, 1.2 screen pixels each).</summary>
    protected static string Mouse(float x, float y) => "mouse " + (960 + 1.2f * x) + " " + (540 + 1.2f * y);

    protected static StageUnit Unit(string name) => UnityEngine.GameObject.Find(name).GetComponent<StageUnit>();
    protected static bool At(string name) => StageSelectManager.Instance.playerObjRect.localPosition == Unit(name).transform.localPosition;

    /// <summary>Stage select with story 1 done and the player on it (or on the unit given), as the title's Continue leaves it.</summary>
    protected void Map(StageUnit.STAGE_UNIT_TYPE type = StageUnit.STAGE_UNIT_TYPE.STORY, int id = 1, Action setup = null)
    {
        Boot("TitleScene");
        setup?.Invoke();
        SaveDataAccessor.SetStoryDoneFlag(1);
        SaveDataAccessor.SetLastPlayerStageType(type);
        SaveDataAccessor.SetLastPlayerStageTypeId(id);
        Load("StageSelectScene");
        Run("wait 1");
    }

    protected string Screen => string.Join("\n", Game.ScreenLines());
    /// <summary>The sound effects played so far, in order.</summary>
    protected System.Collections.Generic.List<string> Se => AudioManager.Instance.SeAudioSource.played.Select(p => p.clip).ToList();

    protected string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Fails when an error was logged since the last boot.</summary>
    protected static void AssertNoErrors()
    {
        var errors = Player.Logs.Where(l => l.type == UnityEngine.LogType.Error || l.type == UnityEngine.LogType.Exception).Select(l => l.message).ToList();
        Assert.True(errors.Count == 0, "logged errors:\n" + string.Join("\n", errors));
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
        AssertNoErrors();
    }
}
