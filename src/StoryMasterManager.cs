/*
 * Singleton that loads StoryMasterTable in Awake and serves story lines, either all of them or per
 * story_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryMasterManager : MasterManager
{
    private static StoryMasterManager _instance;

    public static StoryMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("StoryMasterManager");
                _instance = go.AddComponent<StoryMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private StoryMasterTable table;

    private void Awake()
    {
        table = new StoryMasterTable();

        table.Load();
    }

    public List<StoryMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Returns every row that shares the story_id, in table order. An unknown id gives an empty
    /// list.
    /// </summary>
    public List<StoryMaster> GetDataList(int storyId)
    {
        List<StoryMaster> ret = new List<StoryMaster>();

        foreach (var x in table.All)
        {
            if (x.story_id == storyId)
            {
                ret.Add(x);
            }
        }

        return ret;
    }
}
