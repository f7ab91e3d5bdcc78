/*
 * Points the base table loader at the NG word master data path.
 */
using UnityEngine;

public class NgWordMasterTable : MasterTableBase<NgWordMaster>
{
    private static readonly string FilePath = "Master/NgWordMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
