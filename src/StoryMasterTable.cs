/*
 * Directs the base table loader to the story master data path.
 */
using UnityEngine;

public class StoryMasterTable : MasterTableBase<StoryMaster>
{
    private static readonly string FilePath = "Master/StoryMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
