using UnityEngine;

/// <summary>
/// Loaded in ChapterMasterManager.Awake. Get looks a chapter up by its number.
/// </summary>
public class ChapterMasterTable : MasterTableBase<ChapterMaster>
{
    private static readonly string FilePath = "Master/ChapterMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
