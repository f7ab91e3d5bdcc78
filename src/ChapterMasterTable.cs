using UnityEngine;

/// <summary>
/// The ChapterMaster CSV, loaded by ChapterMasterManager.Awake.
/// </summary>
public class ChapterMasterTable : MasterTableBase<ChapterMaster>
{
    private static readonly string FilePath = "Master/ChapterMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
