/*
 * Keeps a fixed number of TitleBgTextObj instances alive under objParent as drifting background
 * words. Start spawns spawnCount of them, and Update spawns more whenever objParent has fewer
 * children. A fading word stays a child until its Destroy runs, so a replacement appears only
 * after the old one is gone.
 */
using UnityEngine;

public class TitleBgTextManager : MonoBehaviour
{
    private static TitleBgTextManager _instance;
    /// <summary>
    /// Falls back to GameObject.Find by the exact object name when Awake has not yet run; Awake
    /// keeps the first instance it sees.
    /// </summary>
    public static TitleBgTextManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("TitleBgTextManager").GetComponent<TitleBgTextManager>();
            }

            return _instance;
        }
    }

    public GameObject bgTextObjPrefab;

    public Transform objParent;

    private bool _isAutoSpawnAvailable = true;

    private int spawnCount = 1;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        // 初期化用でランダムで出しておく
        for (int i = 0; i < spawnCount; i++)
        {
            SpawnObject();
        }
    }

    void Update()
    {
        if (!_isAutoSpawnAvailable)
        {
            return;
        }

        if (objParent.childCount < spawnCount)
        {
            int needCount = spawnCount - objParent.childCount;
            for (int i = 0; i < needCount; i++)
            {
                SpawnObject();
            }
        }
    }

    /// <summary>
    /// ランダムでバラバラにさせる文字をスポーンさせる
    /// </summary>
    private void SpawnObject()
    {
        // 初期は表示しない
        Vector3 randomPosition = Vector3.zero;

        GameObject obj = Instantiate(
            bgTextObjPrefab,
            randomPosition,
            Quaternion.identity
        );

        // 単語取得
        string word = NgWordMasterManager.Instance.GetRandomWordWithoutMosaic(
            TalkTempMosaicWordList.GetTempMosaicWordList()
        );

        obj.GetComponent<TitleBgTextObj>().SetText(word);

        // SetText has already placed the object, and SetParent keeps the world position by
        // default, so parenting does not shift it.
        obj.transform.SetParent(objParent);
    }
}
