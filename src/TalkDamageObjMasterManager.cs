/*
 * Singleton that loads TalkDamageObjMasterTable in Awake and finds damage object rows by label.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkDamageObjMasterManager : MasterManager
{
    private static TalkDamageObjMasterManager _instance;

    public static TalkDamageObjMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TalkDamageObjMasterManager");
                _instance = go.AddComponent<TalkDamageObjMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private TalkDamageObjMasterTable table;

    private void Awake()
    {
        table = new TalkDamageObjMasterTable();

        table.Load();
    }

    public List<TalkDamageObjMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Returns the first row with this label. Unlike the other Get lookups, a missing label is
    /// logged and null is returned, so callers must check the result.
    /// </summary>
    public TalkDamageObjMaster Get(string label)
    {
        foreach (var x in table.All)
        {
            if (x.label == label)
            {
                return x;
            }
        }

        Debug.LogError("label:" + label + "のデータがTalkDamageObjMasterに存在しません");
        return null;
    }
}
