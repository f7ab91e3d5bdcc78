/*
 * Singleton MonoBehaviour that checks Steam initialization and unlocks achievements. Initialize
 * returns false without touching Steam unless Define.platform is Steam. Otherwise it relies on
 * SteamManager having started the API, and it logs the app and user details. UnlockAchievement
 * calls Initialize on each call until one succeeds, then sets the achievement and stores stats.
 */
using System;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steamのラッパークラス
/// </summary>
public class SteamWrapper : MonoBehaviour
{
    /// <summary>
    /// シングルトンのインスタンス
    /// </summary>
    static SteamWrapper _instance;

    /// <summary>
    /// Set only by a successful Initialize. After that, UnlockAchievement skips the initialization
    /// check.
    /// </summary>
    bool _initialized = false;  // 初期化済みフラグ

    /// <summary>
    /// シングルトンのインスタンスを返す、なければGameObjectをシーンに追加する
    /// </summary>
    public static SteamWrapper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SteamWrapper").AddComponent<SteamWrapper>();
                DontDestroyOnLoad(_instance.gameObject);    // シーン遷移で破棄されず残しておく
            }

            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public bool Initialize()
    {
        // PS4は判定しない
        if(Define.platform != Define.PLATFORM.Steam)
        {  
            // On platforms other than Steam no Steam API is touched and _initialized stays false.
            return false;
        }

        // マネージャーにも初期化処理はあるが、一応書いてる
        if (SteamManager.Initialized)
        {
            // These Steam API calls run only after SteamManager reports it is initialized.
            Debug.Log(string.Format("Steamの初期化成功, AppID : {0}", SteamUtils.GetAppID()));
            Debug.Log("ユーザー名 : " + SteamFriends.GetPersonaName());
            Debug.Log(string.Format("Steam ID : {0}", SteamUser.GetSteamID()));
            Debug.Log(string.Format("オーナー名 : {0}", SteamApps.GetAppOwner()));
            _initialized = true;
            return true;
        }
        else
        {
            Debug.Log("Steamの初期化失敗");
            return false;
        }
    }
    /// <summary>
    /// 実績を解除する
    /// </summary>
    /// <param name="achievementName">Steam, "アプリケーション", "実績"で指定した実績名</param>
    public void UnlockAchievement(string achievementName)
    {
        // PS4は判定しない
        if(Define.platform != Define.PLATFORM.Steam)
        {
            return;
        }
            
        try
        {
            // The || short-circuits, so Initialize runs only while not yet initialized. If it
            // fails, the unlock is skipped without an error.
            if (_initialized || Initialize())
            {
                SteamUserStats.SetAchievement(achievementName);
                // SetAchievement changes only local state, and StoreStats sends it to Steam.
                SteamUserStats.StoreStats();
                Debug.Log("UnlockAchievement : " + achievementName);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            // After writing to the console, the exception is rethrown with its stack trace intact.
            throw;
        }
    }
}
