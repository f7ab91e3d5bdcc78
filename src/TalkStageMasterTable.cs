/*
 * Directs the base table loader to the talk stage data path.
 */
using UnityEngine;

public class TalkStageMasterTable : MasterTableBase<TalkStageMaster>
{
    private static readonly string FilePath = "Master/TalkStageMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
