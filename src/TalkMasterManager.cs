/*
 * Singleton that loads TalkMasterTable in Awake and returns talk rows, either all of them or per
 * stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkMasterManager : MasterManager
{
    private static TalkMasterManager _instance;

    public static TalkMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TalkMasterManager");
                _instance = go.AddComponent<TalkMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private TalkMasterTable table;

    private void Awake()
    {
        table = new TalkMasterTable();

        table.Load();
    }

    public List<TalkMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Collects the rows whose stage_id matches, keeping table order. An unknown stage yields an
    /// empty list rather than null.
    /// </summary>
    public List<TalkMaster> GetDataList(int stageId)
    {
        List<TalkMaster> ret = new List<TalkMaster>();

        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].stage_id == stageId)
            {
                ret.Add(dataList[i]);
            }
        }

        return ret;
    }
}
