/*
 * Singleton that loads TalkStageMasterTable in Awake and answers per-stage lookups and the stage
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkStageMasterManager : MasterManager
{
    private static TalkStageMasterManager _instance;

    public static TalkStageMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TalkStageMasterManager");
                _instance = go.AddComponent<TalkStageMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private TalkStageMasterTable table;

    private void Awake()
    {
        table = new TalkStageMasterTable();

        table.Load();
    }

    public List<TalkStageMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Returns the first row with this stage_id. A missing id is logged, and a new row with default
    /// values is returned instead of null.
    /// </summary>
    public TalkStageMaster Get(int stageId)
    {
        foreach (var x in table.All)
        {
            if (x.stage_id == stageId)
            {
                return x;
            }
        }

        Debug.LogError(string.Format("stage_id:{0}のデータがTalkStageMasterに存在しません", stageId));
        return new TalkStageMaster();
    }

    /// <summary>
    /// Counts table rows, so it equals the number of stages only if each stage_id appears once.
    /// </summary>
    public int GetAllStageNum()
    {
        var dataList = table.All;

        return dataList.Count;
    }
}
