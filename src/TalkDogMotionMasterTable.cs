/*
 * Directs the base table loader to the talk dog motion data path.
 */
using UnityEngine;

public class TalkDogMotionMasterTable : MasterTableBase<TalkDogMotionMaster>
{
    private static readonly string FilePath = "Master/TalkDogMotionMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
