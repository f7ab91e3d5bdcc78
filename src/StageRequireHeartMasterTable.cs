/*
 * Directs the base table loader to the stage heart requirement data path.
 */
using UnityEngine;

public class StageRequireHeartMasterTable : MasterTableBase<StageRequireHeartMaster>
{
    private static readonly string FilePath = "Master/StageRequireHeartMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
