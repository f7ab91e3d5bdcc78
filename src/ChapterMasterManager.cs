using System.Collections.Generic;
using UnityEngine;

public class ChapterMasterManager : MasterManager
{
    private static ChapterMasterManager _instance;

    public static ChapterMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("ChapterMasterManager");
                _instance = go.AddComponent<ChapterMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private ChapterMasterTable table;

    private void Awake()
    {
        table = new ChapterMasterTable();

        table.Load();
    }

    public List<ChapterMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// チャプター番号が一致する最初の行を返す。無ければエラーを出して空の行を返す(nullは返さない)
    /// </summary>
    public ChapterMaster Get(int chapter)
    {
        foreach (var x in table.All)
        {
            if (x.chapter == chapter)
            {
                return x;
            }
        }

        Debug.LogError(string.Format("chapter:{0}のデータがChapterMasterに存在しません", chapter));
        return new ChapterMaster();
    }
}
