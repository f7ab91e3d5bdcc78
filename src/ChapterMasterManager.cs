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

    /// <summary>
    /// The first row of the chapter; a missing chapter logs an error and returns a blank row, never null.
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
