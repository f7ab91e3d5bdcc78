using UnityEngine;

/// <summary>
/// ChapterMasterのCSVを読み込むテーブル。ChapterMasterManager.Awakeで読み込む
/// </summary>
public class ChapterMasterTable : MasterTableBase<ChapterMaster>
{
    private static readonly string FilePath = "Master/ChapterMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
