/*
 * Singleton that loads StageRequireHeartMasterTable in Awake and looks up rows by the pair of
 * stage type and stage id.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageRequireHeartMasterManager : MasterManager
{
    private static StageRequireHeartMasterManager _instance;

    public static StageRequireHeartMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("StageRequireHeartMasterManager");
                _instance = go.AddComponent<StageRequireHeartMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private StageRequireHeartMasterTable table;

    private void Awake()
    {
        table = new StageRequireHeartMasterTable();

        table.Load();
    }

    public List<StageRequireHeartMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Returns the first row that matches both type and id. When none matches, it logs and returns
    /// a new row with default values rather than null.
    /// </summary>
    public StageRequireHeartMaster Get(string stageType, int stageId)
    {
        foreach (var x in table.All)
        {
            if (x.stage_type ==  stageType && x.stage_id == stageId)
            {
                return x;
            }
        }

        Debug.LogError(string.Format("{0}:{1}のデータがStageRequireHeartMasterに存在しません", stageType, stageId));
        return new StageRequireHeartMaster();
    }

    /// <summary>
    /// Uses the same match as Get, but returns only one count: the easy-mode count when isEasyMode
    /// is true, otherwise the normal count.
    /// </summary>
    public int GetRequireHeartNum(string stageType, int stageId, bool isEasyMode)
    {
        foreach (var x in table.All)
        {
            if (x.stage_type == stageType && x.stage_id == stageId)
            {
                return (isEasyMode) ? x.open_require_heart_count_for_easy_mode : x.open_require_heart_count;
            }
        }

        // Unlike Get, an unknown stage returns 0 and nothing is logged.
        return 0;
    }
}
