using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floats the hit NG words from the back to the front behind the chapter result
/// </summary>
public class ChapterResultSceneBgWordManager : MonoBehaviour
{
    private static ChapterResultSceneBgWordManager _instance;
    /// <summary>
    /// Read before Awake, it looks up the scene object named "ChapterResultSceneBgWordManager"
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

    // One word object
    public GameObject bgTextObjPrefab;

    // Their parent
    public Transform objParent;

    // The camera's transform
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
    /// Spawns the words one behind the other; the first and the last fly down the centre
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
    /// Fades out and removes every floating word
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
