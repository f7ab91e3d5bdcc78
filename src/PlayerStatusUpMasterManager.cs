/*
 * Lazily created singleton that survives scene loads; it loads PlayerStatusUpMasterTable in Awake
 * and answers lookups by unit_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusUpMasterManager : MasterManager
{
    private static PlayerStatusUpMasterManager _instance;

    public static PlayerStatusUpMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("PlayerStatusUpMasterManager");
                _instance = go.AddComponent<PlayerStatusUpMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private PlayerStatusUpMasterTable table;

    private void Awake()
    {
        table = new PlayerStatusUpMasterTable();

        table.Load();
    }

    public List<PlayerStatusUpMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Linear scan that returns the first row with this unit_id. A missing id is logged and
    /// answered with a new row holding default values, so callers never get null.
    /// </summary>
    public PlayerStatusUpMaster Get(int unitId)
    {
        foreach (var x in table.All)
        {
            if (x.unit_id == unitId)
            {
                return x;
            }
        }

        Debug.LogError(string.Format("unit_id:{0}のデータがPlayerStatusUpMasterに存在しません", unitId));
        return new PlayerStatusUpMaster();
    }
}
