using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チャプターリザルトの背景で、当てたNGワードを奥から手前へ流す
/// </summary>
public class ChapterResultSceneBgWordManager : MonoBehaviour
{
    private static ChapterResultSceneBgWordManager _instance;
    /// <summary>
    /// Awakeより前に呼ばれたときはシーン内の"ChapterResultSceneBgWordManager"オブジェクトから探す
    /// </summary>
    public static ChapterResultSceneBgWordManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("ChapterResultSceneBgWordManager").GetComponent<ChapterResultSceneBgWordManager>();
            }

            return _instance;
        }
    }

    // 個別の文字列オブジェクト
    public GameObject bgTextObjPrefab;

    // 親
    public Transform objParent;

    // カメラのTransform
    public Transform cameraTransform;

    private List<TitleBgTextObj> _textObjList = new List<TitleBgTextObj>();

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// 単語を1つずつ奥にずらして生成する。最初と最後の単語は中央を通る
    /// </summary>
    public void SpawnBgTextObj(List<string> wordList)
    {
        for (int i = 0; i < wordList.Count; i++)
        {
            GameObject obj = Instantiate(bgTextObjPrefab, Vector3.zero, Quaternion.identity);
            var textObj = obj.GetComponent<TitleBgTextObj>();

            var isCenterIndex = i == 0 || i == wordList.Count - 1;
            textObj.SetTextSpecial(wordList[i], 0f - i * 0.34f * 1.5f, isCenterIndex, i, cameraTransform);
            textObj.ChangeSortingLayer("character", 2);

            obj.transform.SetParent(objParent);
            _textObjList.Add(textObj);
        }
    }

    /// <summary>
    /// 流している単語をすべてフェードアウトして消す
    /// </summary>
    public void HideAllBgTextObj()
    {
        foreach (var textObj in _textObjList)
        {
            if (textObj != null)
            {
                textObj.ForceDestroy();
            }
        }

        _textObjList.Clear();
    }
}
