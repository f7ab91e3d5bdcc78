using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ストーリーシーンの進行管理
/// </summary>
public class StoryManager : MonoBehaviour
{
    private static StoryManager _instance;
    public static StoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("StoryManager").GetComponent<StoryManager>();
            }
            return _instance;
        }
    }

    // 再生するストーリーID
    public static int playStoryId;

    // 特殊会話バトル後のストーリーかどうか
    public static bool isAfterSpecialTalkBattleStory;

    // デバッグ用: ストーリーの解放条件をすべて満たしたことにする
    public static bool debugClearAllConditions;

    // playStoryIdが0のときに再生するストーリーID(デバッグ用)
    public int debugPlayStoryId;

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// デバッグ用: ストーリーをすぐに終える
    /// </summary>
    public void DebugSkipStory()
    {
    }

    /// <summary>
    /// 異世界の会話ステージが終わったときに呼ばれる
    /// </summary>
    public void OnInnerWorldTalkStageEnd()
    {
    }
}
