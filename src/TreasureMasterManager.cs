/*
 * Singleton that loads TreasureMasterTable in Awake and finds the treasure row for a unit_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureMasterManager : MasterManager
{
    private static TreasureMasterManager _instance;

    public static TreasureMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TreasureMasterManager");
                _instance = go.AddComponent<TreasureMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private TreasureMasterTable table;

    private void Awake()
    {
        table = new TreasureMasterTable();

        table.Load();
    }

    public List<TreasureMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Linear scan for the first matching unit_id. When none exists, it logs and returns a new row
    /// with unit_id and coin both 0.
    /// </summary>
    public TreasureMaster Get(int unitId)
    {
        foreach (var x in table.All)
        {
            if (x.unit_id == unitId)
            {
                return x;
            }
        }

        Debug.LogError(string.Format("unit_id:{0}のデータがTreasureMasterに存在しません", unitId));
        return new TreasureMaster();
    }
}
