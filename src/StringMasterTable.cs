/*
 * Directs the base table loader to the string master data path.
 */
using UnityEngine;

public class StringMasterTable : MasterTableBase<StringMaster>
{
    private static readonly string FilePath = "Master/StringMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
