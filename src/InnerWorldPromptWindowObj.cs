using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 注意書きウインドウ管理オブジェクト
/// </summary>
public class InnerWorldPromptWindowObj : MonoBehaviour
{
    private static InnerWorldPromptWindowObj _instance;
    public static InnerWorldPromptWindowObj Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InnerWorldPromptWindowObj>();
            }
            return _instance;
        }
    }

    // ウィンドウ本体のRectTransform
    public RectTransform selfRect;
    // ウィンドウ内表示物
    public GameObject contentNode;
    // テキスト1行のprefab
    public GameObject promptTextObjPrefab;
    // テキストの親オブジェクト
    public RectTransform textObjParentRect;
    // 警告時カバー
    public GameObject warningCoverObj;
    // スクロールビュー
    public ScrollRect scrollRect;

    // 現在の表示状態
    private bool _isShowing = false;


    private void Awake()
    {
        // Instanceを設定
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        // 初期は非表示
        selfRect.DOScale(0f, 0);
        contentNode.SetActive(false);
        warningCoverObj.SetActive(false);
    }

    /// <summary>
    /// 表示処理 すでに表示中の場合は処理しない
    /// </summary>
    public void Show(System.Action callback)
    {
        // Already open: the callback runs at once, so added lines do not wait for a second open
        // animation.
        if (_isShowing)
        {
            callback();
            return;
        }

        // Shown from the start of the open animation, so a Hide during it closes the window; a
        // close still running ends first.
        _isShowing = true;
        selfRect.DOKill(true);
        contentNode.SetActive(true);

        // アニメーション
        selfRect.DOScale(1f, 0.5f)
            .OnComplete(() =>
            {
                callback();
            });
    }

    /// <summary>
    /// 非表示処理 表示中でない場合は処理しない
    /// </summary>
    public void Hide()
    {
        if (!_isShowing)
        {
            return;
        }

        // Hidden from the start of the close animation, so a line added during it opens the window
        // again; an open still running ends first, its line added.
        _isShowing = false;
        selfRect.DOKill(true);

        // アニメーション
        selfRect.DOScale(0f, 0.3f);
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Reset()
    {
        // Only destroys lines added through AddText; the window scale and shown state stay as they
        // are.
        foreach (var node in _textObjList)
        {
            Destroy(node);
        }
        _textObjList.Clear();

        // 一番下にスクロール
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// テキスト1行追加
    /// </summary>
    public void AddText(string textString, System.Action callback)
    {
        Show(() =>
        {
            var textObjInstance = Instantiate(promptTextObjPrefab, textObjParentRect);
            textObjInstance.GetComponent<InnerWorldPromptTextObj>().SetText(textString, callback);

            _textObjList.Add(textObjInstance);

            // 一番下にスクロール
            InstantTimer.Instance.Wait(0.1f, () =>
            {
                scrollRect.verticalNormalizedPosition = 0;
            });
        });
    }

    // 警告時カバーの表示切替
    public void SetWarningCover(bool isShow)
    {
        warningCoverObj.SetActive(isShow);
    }

    // 現在表示中のものリスト
    private List<GameObject> _textObjList = new();
}
