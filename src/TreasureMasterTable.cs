/*
 * Directs the base table loader to the treasure master data path.
 */
using UnityEngine;

public class TreasureMasterTable : MasterTableBase<TreasureMaster>
{
    private static readonly string FilePath = "Master/TreasureMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
