/*
 * Directs the base table loader to the stage select tutorial master data path.
 */
using UnityEngine;

public class StageSelectTutorialMasterTable : MasterTableBase<StageSelectTutorialMaster>
{
    private static readonly string FilePath = "Master/StageSelectTutorialMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
