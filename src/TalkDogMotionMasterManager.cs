/*
 * Singleton that loads TalkDogMotionMasterTable in Awake and picks one motion row at random,
 * weighted by each row's weight and filtered by speaker side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TalkDogMotionMasterManager : MasterManager
{
    private static TalkDogMotionMasterManager _instance;

    public static TalkDogMotionMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TalkDogMotionMasterManager");
                _instance = go.AddComponent<TalkDogMotionMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private TalkDogMotionMasterTable table;

    private void Awake()
    {
        table = new TalkDogMotionMasterTable();

        table.Load();
    }

    /// <summary>
    /// Rows with weight 0 are never chosen. An empty speaker_side_condition matches any side;
    /// otherwise it must equal currentSpeakerSide exactly.
    /// </summary>
    public TalkDogMotionMaster GetRandom(string currentSpeakerSide)
    {
        List<TalkDogMotionMaster> weightedList = new List<TalkDogMotionMaster>();
        foreach (var data in table.All)
        {
            if (data.weight == 0)
            {
                continue;
            }

            if (data.speaker_side_condition == "" || data.speaker_side_condition == currentSpeakerSide)
            {
                weightedList.Add(data);
            }
        }

        int totalWeight = 0;
        foreach (var weighted in weightedList)
        {
            totalWeight += weighted.weight;
        }

        // Cumulative pick. Example: weights 3 and 1 give a total of 4 and a rndWeight from 0 to 3.
        // Values 0 to 2 return the first row, while 3 drops to 0 after subtracting 3 and returns
        // the second.
        int rndWeight = UnityEngine.Random.Range(0, totalWeight);
        foreach (var weighted in weightedList)
        {
            if (rndWeight < weighted.weight)
            {
                return weighted;
            }
            rndWeight = rndWeight - weighted.weight;
        }

        // Reached when no row passes the filter: totalWeight is 0, Random.Range(0, 0) returns 0
        // and the loop has nothing to check. A uniform pick over the whole table then ignores both
        // weight and side.
        Debug.LogError("TalkDogMotionMasterManager.GetRandom() failed");
        return table.All[UnityEngine.Random.Range(0, table.All.Count)];
    }
}
