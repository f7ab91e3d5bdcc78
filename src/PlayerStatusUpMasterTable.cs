/*
 * Directs the base table loader to the player status-up master data path.
 */
using UnityEngine;

public class PlayerStatusUpMasterTable : MasterTableBase<PlayerStatusUpMaster>
{
    private static readonly string FilePath = "Master/PlayerStatusUpMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
