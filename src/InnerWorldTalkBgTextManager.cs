/*
 * Keeps a field of drifting background words alive. Start spawns 20 word objects under objParent,
 * and Update tops the count back up as they destroy themselves, until an exit animation turns
 * auto-spawning off. PlaySpecialAnimation adds 14 words staggered along z, resets the camera to z
 * = -200 and flies it forward over 50 seconds, then forces those words out and calls back. The
 * exit animations fade a character sprite and pull the camera back to z = -200.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bgテキスト管理
/// </summary>
public class InnerWorldTalkBgTextManager : MonoBehaviour
{
    private static InnerWorldTalkBgTextManager _instance;
    public static InnerWorldTalkBgTextManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Name-based lookup used when Instance is read before Awake has assigned it.
                _instance = GameObject.Find("InnerWorldTalkBgTextManager").GetComponent<InnerWorldTalkBgTextManager>();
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

    // 前面のキャラのSpriteRenderer
    public SpriteRenderer charaSpriteRenderer;

    // 援軍前面のキャラのSpriteRenderer
    public SpriteRenderer helperCharaSpriteRenderer;

    // 自動生成の停止フラグ
    bool _isAutoSpawnAvailable = true;

    // 追加パーツの親オブジェクト
    public Transform additionalObjParent;

    // 初期生成個数
    int spawnCount = 20;

    void Awake()
    {
        // Instanceを設定
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        for (var i = 0; i < spawnCount; i++)
        {
            SpawnObject();
        }
    }

    void Update()
    {
        // 一定数下回ったら追加で生成しておく
        if (!_isAutoSpawnAvailable)
        {
            return;
        }

        if (objParent.childCount < spawnCount)
        {
            // For example, 17 children with spawnCount 20 spawn 3 in this frame.
            var plusValue = spawnCount - objParent.childCount;
            for (var i = 0; i < plusValue; i++)
            {
                SpawnObject();
            }
        }
    }

    /// <summary>
    /// 文字列オブジェクトの生成
    /// </summary>
    private void SpawnObject()
    {
        // SetText sets a new position in both of its branches, so this position only matters at
        // instantiation.
        Vector3 randomPosition = new Vector3(
            UnityEngine.Random.Range(-8f, 8f),
            UnityEngine.Random.Range(-4.5f, 4.5f),
            UnityEngine.Random.Range(-4f, 4f)
        );

        var instance = Instantiate(bgTextObjPrefab, randomPosition, Quaternion.identity);

        // The word comes from NgWordMasterManager, which is given the list from
        // TalkTempMosaicWordList.
        var word = NgWordMasterManager.Instance.GetRandomWordWithoutMosaic(TalkTempMosaicWordList.GetTempMosaicWordList());
        instance.GetComponent<InnerWorldTalkBgTextObj>().SetText(word);
        // Parenting under objParent is what makes the word count toward childCount in Update.
        instance.transform.SetParent(objParent);
    }

    /// <summary>
    /// 特別演出
    /// </summary>
    public void PlaySpecialAnimation(System.Action callback)
    {
        var textObjList = new List<InnerWorldTalkBgTextObj>();

        // 生成数
        int floatingTextNum = 14;

        for (var i = 0; i < floatingTextNum; i++)
        {
            Vector3 randomPosition = new Vector3(
                UnityEngine.Random.Range(-8f, 8f),
                UnityEngine.Random.Range(-4.5f, 4.5f),
                UnityEngine.Random.Range(-4f, 4f)
            );

            var instance = Instantiate(bgTextObjPrefab, randomPosition, Quaternion.identity);
            var textObj = instance.GetComponent<InnerWorldTalkBgTextObj>();

            // The first and last words sit at the centre; the rest get offsets around it in
            // SetTextSpecial.
            var isCenterIndex = i == 0 || i == floatingTextNum - 1;
            var word = NgWordMasterManager.Instance.GetRandomWordWithoutMosaic(TalkTempMosaicWordList.GetTempMosaicWordList());
            if (Define.DEBUG_MODE)
            {
                if (i == 0)
                {
                    word = "PAIOTSU";
                }
                else if (i == floatingTextNum - 1)
                {
                    word = "OCHINPO";
                }
            }
            // zPos steps by 0.51 per index, from 0 for i = 0 down to -6.63 for i = 13, so the
            // words are staggered along z.
            textObj.SetTextSpecial(word, 0f - i * 0.34f * 1.5f, isCenterIndex, i, cameraTransform);
            textObj.ChangeSortingLayer("character", 2);

            textObjList.Add(textObj);
            // worldPositionStays is false, so the position set in SetTextSpecial becomes a local
            // position under additionalObjParent, and the word is then scaled to 0.4.
            instance.transform.SetParent(additionalObjParent, false);
            instance.transform.localScale = Vector3.one * 0.4f;
        }

        // Each special word starts fading when the camera comes within 5 units of it on z, so
        // words fade one after another as the camera approaches.
        cameraTransform.position = new Vector3(0, 0, -200f);
        cameraTransform.DOMoveZ(-8.65f, 50f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                // 削除演出
                foreach (var textObj in textObjList)
                {
                    // ForceDestroy skips words that are already fading, so no word is destroyed
                    // twice.
                    textObj.ForceDestroy();
                }

                callback();
            });
    }

    /// <summary>
    /// 退場アニメーション キャラをフェードしつつカメラを後退させる
    /// </summary>
    /// <param name="callback"></param>
    public void PlayExitAnimation(Action callback = null)
    {
        // 自動生成を止める
        _isAutoSpawnAvailable = false;

        float sec = 50f;
        // The fade and the camera move both last 50 seconds; the callback follows the camera
        // tween.
        charaSpriteRenderer.DOFade(0f, sec);

        cameraTransform.DOMoveZ(-200f, sec)
            .SetEase(Ease.InSine)
            .OnComplete(() =>
            {
                callback?.Invoke();
            });
    }

    /// <summary>
    /// 退場アニメーション中央キャラクター退場
    /// </summary>
    /// <param name="callback"></param>
    public void PlayCenterCharaExitAnimation(Action callback = null)
    {
        // Moves the sprite 10 units back along local z from where it is now, while it fades over
        // 1.5 seconds.
        charaSpriteRenderer.transform.DOLocalMoveZ(-10, 1.5f).SetRelative(true);
        charaSpriteRenderer.DOFade(0f, 1.5f);
    }

    public void PlayExitAnimationTogether(Action callback = null)
    {
        // 自動生成を止める
        _isAutoSpawnAvailable = false;

        float sec = 50f;
        // Same flow as PlayExitAnimation, but fades the helper character sprite instead of the
        // main one.
        helperCharaSpriteRenderer.DOFade(0f, sec);
        cameraTransform.DOMoveZ(-200f, sec)
            .SetEase(Ease.InSine)
            .OnComplete(() =>
            {
                callback?.Invoke();
            });
    }
}
