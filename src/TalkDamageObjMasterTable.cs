/*
 * Directs the base table loader to the talk damage object data path.
 */
using UnityEngine;

public class TalkDamageObjMasterTable : MasterTableBase<TalkDamageObjMaster>
{
    private static readonly string FilePath = "Master/TalkDamageObjMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
