/*
 * Singleton MonoBehaviour that runs one coroutine. It captures an image with ScreenCapturer,
 * uploads it through ImgurUploader, then opens a tweet holding the image link through
 * TwitterShare. The callback receives false when the upload reports an error, and true once the
 * tweet window is opened.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 画像付きのTweetを投稿する
/// </summary>
public class ShareTweet : MonoBehaviour
{
    /// <summary>
    /// シングルトンのインスタンス
    /// </summary>
    static ShareTweet _instance;

    bool _initialized = false;  // 初期化済みフラグ

    /// <summary>
    /// シングルトンのインスタンスを返す、なければGameObjectをシーンに追加する
    /// </summary>
    public static ShareTweet Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on first access and kept across scene loads. AddComponent runs Awake,
                // which sets _instance to the same object.
                _instance = new GameObject("ShareTweet").AddComponent<ShareTweet>();
                DontDestroyOnLoad(_instance.gameObject);    // シーン遷移で破棄されず残しておく
            }

            return _instance;
        }
    }

    void Awake()
    {
        // A ShareTweet placed in a scene overwrites the stored instance reference when it wakes.
        _instance = this;    
    }

    /// <summary>
    /// 写真を撮り、Imgurにアップしてそのリンク付きTweetを飛ばす
    /// </summary>
    public void UploadAndTweet(Camera targetCamera, string imgurClientID,
                                              string tweetText, string[] hashTags, 
                                              Action<bool> callback)
    {
        StartCoroutine(ExecUploadAndTweet(targetCamera, imgurClientID, tweetText, hashTags, callback));
    }

    IEnumerator ExecUploadAndTweet(Camera targetCamera, string imgurClientID,
                                                 string tweetText, string[] hashTags, 
                                                 Action<bool> callback)
    {
        // 画像を撮る
        Texture2D image = null;
        // Yielding the nested coroutine runs it to completion before the upload starts. A null
        // camera captures the whole screen.
        yield return ScreenCapturer.Capture(targetCamera, (x) =>
        {
            image = x;
        });

        // Imgurにアップ
        string imageUrl = null;
        string errorMessage = null;
        yield return ImgurUploader.UploadToImgur(imgurClientID, image, (x) =>
        {
            imageUrl = x;
        }, (x) =>
        {
            errorMessage = x;
        });

        // Failure is decided only by the error callback. If no error message arrives, the code
        // goes on to tweet.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            Debug.LogError(errorMessage);
            callback(false);
            yield break;
        }

        // 拡張子を取る
        imageUrl = Path.ChangeExtension(imageUrl, null);

        // ツイート飛ばす
        TwitterShare.Share(tweetText + "\n" + imageUrl, hashTags);
        // Reports success once the share URL has been handed off to be opened.
        callback(true);
    }
}
