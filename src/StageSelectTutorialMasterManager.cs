/*
 * Singleton that loads StageSelectTutorialMasterTable in Awake and returns tutorial rows, either
 * all of them or grouped by tutorial_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageSelectTutorialMasterManager : MasterManager
{
    private static StageSelectTutorialMasterManager _instance;

    public static StageSelectTutorialMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("StageSelectTutorialMasterManager");
                _instance = go.AddComponent<StageSelectTutorialMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private StageSelectTutorialMasterTable table;
    private void Awake()
    {
        table = new StageSelectTutorialMasterTable();

        table.Load();
    }

    public List<StageSelectTutorialMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Collects every row with this tutorial_id in table order, so one id can yield several rows.
    /// An unknown id yields an empty list, not null.
    /// </summary>
    public List<StageSelectTutorialMaster> GetList(int tutorialId)
    {
        List<StageSelectTutorialMaster> ret = new List<StageSelectTutorialMaster>();
        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].tutorial_id == tutorialId)
            {
                ret.Add(dataList[i]);
            }
        }

        return ret;
    }
}
