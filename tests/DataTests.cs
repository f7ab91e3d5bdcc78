using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void StringsPutArgumentsAndNewlinesIntoTheJaTextAndMissingKeysGiveEmpty()
    {
        Boot("TitleScene");
        Assert.Equal("ななしさんの結果は「青」でした\n#テスト", StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_TEXT", "ななし", "青"));
        Assert.Equal("", StringMasterManager.Instance.Get("NO_SUCH_KEY"));
        Assert.Equal("ななし", SaveDataAccessor.GetPlayerName());
    }

    [Fact]
    public void SaveDataIsReadBackFromFilesAndDeletingGameDataKeepsConfig()
    {
        Boot("TitleScene");
        SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.SE, 7);
        SaveDataAccessor.SetStoryDoneFlag(3);

        Boot("TitleScene");
        Assert.Equal(7, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        Assert.True(SaveDataAccessor.GetStoryDoneFlag(3));

        SaveDataAccessor.DeleteAllGameData();
        Boot("TitleScene");
        Assert.False(SaveDataAccessor.GetStoryDoneFlag(3));
        Assert.Equal(7, SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));

        // a save that cannot be written is tried once more, then the failure reaches the caller
        var file = System.IO.Path.Combine(DataDir, "GAME_DATA");
        System.IO.File.Delete(file);
        System.IO.Directory.CreateDirectory(file);
        Assert.ThrowsAny<System.Exception>(() => SaveDataAccessor.SetStoryDoneFlag(4));
        Assert.ThrowsAny<System.Exception>(() => new EasySaveAccessor(EasySaveAccessor.FILE.GAME_DATA).SetDateNow("date"));
    }
}
