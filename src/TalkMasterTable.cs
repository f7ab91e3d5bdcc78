/*
 * Directs the base table loader to the talk master data path.
 */
using UnityEngine;

public class TalkMasterTable : MasterTableBase<TalkMaster>
{
    private static readonly string FilePath = "Master/TalkMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
