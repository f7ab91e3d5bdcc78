/*
 * Stores typed values under string keys in one ES3 save file, chosen by the FILE value passed to
 * the constructor, and keeps per-instance dictionaries so repeat reads skip the file. Most getters
 * check their typed cache first, then ask HasKey, which caches existence too, and only then call
 * ES3.Load and cache the result. A value that fails to load is deleted, and the getter returns
 * that type's default. Every setter saves to ES3 first and updates the caches only after the save
 * returns. Keys share one namespace across types, so DeleteKey and ClearDicKey drop a key from
 * every cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     EasySaveの各メソッドをアクセスしやすくしたもの
///     EasySaveAccessorのインスタンスをnewして使用（SaveWrapperとかで1クラスで）
///     注意:EasySaveにLocation（保存場所）はセットしないほうがよい（保存したキーがリストで消せなくなる）。
///     注意:ディスクへの書き込みを少なくするために、各Getメソッドでは辞書を保存／参照している。
/// </summary>
public class EasySaveAccessor
{
    private const float LAZY_SECOND = 3f;

    /// <summary>
    /// Holds bool values already loaded or saved by this instance. The other typed dictionaries
    /// work the same way for their own types, and ClearDicKey empties each of them for one key.
    /// </summary>
    private readonly Dictionary<string, bool> _boolDic = new Dictionary<string, bool>();

    private readonly Dictionary<string, DateTime> _dateTimeDic = new Dictionary<string, DateTime>();
    private readonly Dictionary<string, float> _floatDic = new Dictionary<string, float>();
    /// <summary>
    /// Records both true and false answers, so a missing key costs one ES3.KeyExists call until a
    /// setter marks it true or DeleteAll clears the cache.
    /// </summary>
    private readonly Dictionary<string, bool> _hasKeyCache = new Dictionary<string, bool>();
    private readonly Dictionary<string, int> _intDic = new Dictionary<string, int>();
    private readonly Dictionary<string, List<int>> _intListDic = new Dictionary<string, List<int>>();
    private readonly Dictionary<string, List<string>> _stringListDic = new Dictionary<string, List<string>>();

    /// <summary>
    /// Holds deserialized GetClass/SetClass objects as object and casts them back on read. Reading
    /// with a T other than the stored type fails at that cast.
    /// </summary>
    private readonly Dictionary<string, object> _classHash = new Dictionary<string, object>();
    private readonly Dictionary<string, string> _stringDic = new Dictionary<string, string>();
    /// <summary>
    /// Used as the ES3 file path by every call, e.g. FILE.GAME_DATA becomes "GAME_DATA", so each
    /// enum value maps to its own file.
    /// </summary>
    private string _fileName;

    public EasySaveAccessor(FILE file)
    {
        _fileName = file.ToString();
    }

    #region キー

    public bool HasKey(string key)
    {
        // キャッシュで高速化
        bool hasKey = false;
        // A cached false is returned as well, so a key that other code writes to the file later
        // still reads as missing on this instance.
        if (_hasKeyCache.TryGetValue(key, out hasKey))
        {
            return hasKey;
        }

        hasKey = ES3.KeyExists(key, _fileName);
        _hasKeyCache[key] = hasKey;
        return hasKey;
    }

    #endregion

    #region bool

    public bool GetBool(string key)
    {
        bool res = false;
        // When the key is missing from the cache, TryGetValue sets res to false, and the later
        // paths also return false.
        if (_boolDic.TryGetValue(key, out res))
        {
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<bool>(key, _fileName);
            }
            catch (Exception)
            {
                // The unreadable entry is removed, so the next call sees the key as missing and
                // returns false without touching the file.
                DeleteKey(key);
                return false;
            }

            // Add cannot collide here, because the lookup at the top found no entry for this key.
            _boolDic.Add(key, res);
            return res;
        }

        return false;
    }

    public void SetBool(string key, bool value)
    {
        try
        {
            ES3.Save(key, value, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, value, _fileName);
        }

        // If the retry throws, the DeleteKey in the catch has already marked the key missing and
        // uncached, so the caches still match the file.
        _hasKeyCache[key] = true;
        _boolDic[key] = value;
    }

    public void ToggleBool(string key)
    {
        // A missing key reads as false, so the first toggle stores true.
        bool value = !GetBool(key);
        SetBool(key, value);
    }

    #endregion

    #region int

    public int GetInt(string key, int defaultValue = 0)
    {
        int res = defaultValue;
        // When the key is missing from the cache, TryGetValue resets res to 0, which is why the
        // later paths return defaultValue rather than res.
        if (_intDic.TryGetValue(key, out res))
        {
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<int>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return defaultValue;
            }

            _intDic.Add(key, res);
            return res;
        }

        return defaultValue;
    }

    public void SetInt(string key, int value, bool lazy = false)
    {
        try
        {
            ES3.Save(key, value, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, value, _fileName);
        }

        _hasKeyCache[key] = true;
        _intDic[key] = value;
    }

    public void IncrementInt(string key)
    {
        AttachInt(key, 1);
    }

    public void DecrementInt(string key)
    {
        DetachInt(key, 1);
    }

    public void AttachInt(string key, int value)
    {
        // GetInt defaults to 0 here, so AttachInt("coins", 5) on a missing key stores 5. In C#'s
        // default unchecked context the sum wraps past int.MaxValue.
        int intValue = GetInt(key) + value;
        SetInt(key, intValue);
    }

    public void DetachInt(string key, int value)
    {
        // No lower bound: DetachInt("coins", 2) on a missing key stores -2.
        int intValue = GetInt(key) - value;
        SetInt(key, intValue);
    }

    #endregion

    #region float

    public float GetFloat(string key, float defaultValue = 0f)
    {
        float res = defaultValue;
        if (_floatDic.TryGetValue(key, out res))
        {
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<float>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return defaultValue;
            }

            _floatDic.Add(key, res);
            return res;
        }

        return defaultValue;
    }

    public void SetFloat(string key, float value)
    {
        try
        {
            ES3.Save(key, value, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, value, _fileName);
        }

        _hasKeyCache[key] = true;
        _floatDic[key] = value;
    }

    #endregion

    #region string

    public string GetString(string key, string defaultValue = "")
    {
        string res = defaultValue;
        // When the key is missing from the cache, TryGetValue sets res to null, which is why the
        // later paths return defaultValue.
        if (_stringDic.TryGetValue(key, out res))
        {
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<string>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return defaultValue;
            }

            _stringDic.Add(key, res);
            return res;
        }

        return defaultValue;
    }

    public void SetString(string key, string value)
    {
        try
        {
            ES3.Save(key, value, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, value, _fileName);
        }

        _hasKeyCache[key] = true;
        _stringDic[key] = value;
    }

    #endregion

    #region DateTime

    /// <summary>
    ///     登録済みの日時を返す
    /// </summary>
    /// <param name="key"></param>
    /// <param name="isDefaultNow">
    ///     未登録の場合、trueなら現在時刻で登録して現在時刻を返す。
    ///     falseだったらDateTime.MinValueを返す
    /// </param>
    /// <returns></returns>
    public DateTime GetDate(string key, bool isDefaultNow = false)
    {
        DateTime res;

        // キャッシュにあったら返す
        if (_dateTimeDic.TryGetValue(key, out res))
        {
            return res;
        }

        // 未キャッシュならキーを探して読み込んできて返す
        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<DateTime>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                // DeleteKey marked the key missing, so this call skips the load and writes a fresh
                // default. That write is then cached, so the recursion stops there.
                return GetDate(key, isDefaultNow);
            }

            // キャッシュに入れてから返す
            _dateTimeDic.Add(key, res);
            return res;
        }

        // 未登録なら初期値で登録して返す
        if (isDefaultNow)
        {
            SetDateNow(key);
        }
        else
        {
            ResetDate(key);
        }

        // The setter above already cached the new value in _dateTimeDic, so this call returns it
        // from the cache without reading the file.
        return GetDate(key);
    }

    /// <summary>
    ///     日時を登録する
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public void SetDate(string key, DateTime value)
    {
        try
        {
            ES3.Save(key, value, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, value, _fileName);
        }

        _hasKeyCache[key] = true;
        _dateTimeDic[key] = value;
    }

    # region util

    /// <summary>
    ///     DateTime.MinValueで初期化
    /// </summary>
    /// <param name="key"></param>
    public void ResetDate(string key)
    {
        // MinValue marks "never set". GetPassedSec on such a key returns a very large number of
        // seconds.
        SetDate(key, DateTime.MinValue);
    }

    public void SetDateNow(string key)
    {
        // Stores local time. GetPassedSec also subtracts from DateTime.Now, so both sides of the
        // difference are local.
        SetDate(key, DateTime.Now);
    }

    /// <summary>
    ///     指定した日時から今現在までの秒数
    /// </summary>
    /// <returns></returns>
    public double GetPassedSec(string key, bool isDefaultNow = false)
    {
        // A date saved 90 seconds ago gives 90.0. With isDefaultNow true, a missing key is first
        // registered at the current time, so the result is about 0.
        return (DateTime.Now - GetDate(key, isDefaultNow)).TotalSeconds;
    }

    #endregion

    #endregion

    #region List<T>

    public void SetList<T>(string key, List<T> list)
    {
        try
        {
            // GetList always reads the file; the typed caches drop this key below, so GetStringList
            // and GetIntList read the new list too.
            ES3.Save(key, list, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, list, _fileName);
        }

        ClearDicKey(key);
        _hasKeyCache[key] = true;
    }

    public List<T> GetList<T>(string key)
    {
        if (HasKey(key))
        {
            var res = new List<T>();
            try
            {
                res = ES3.Load<List<T>>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return new List<T>();
            }

            // The caller gets the loaded list itself. Because nothing is cached, editing it does
            // not change what later calls return until it is saved with SetList.
            return res;
        }
        else
        {
            return new List<T>();
        }
    }

    public List<string> GetStringList(string key)
    {
        List<string> res;
        if (_stringListDic.TryGetValue(key, out res))
        {
            // The cached list is returned by reference, so a caller's edits show up in later calls
            // without being written to the file.
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<List<string>>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return new List<string>();
            }

            _stringListDic.Add(key, res);
            return res;
        }

        return new List<string>();
    }

    public void SetStringList(string key, List<string> list)
    {
        try
        {
            ES3.Save(key, list, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, list, _fileName);
        }

        _hasKeyCache[key] = true;
        // The caller's list is cached by reference. Later edits to it appear in GetStringList
        // before they are saved again.
        _stringListDic[key] = list;
    }

    public List<int> GetIntList(string key)
    {
        List<int> res;
        if (_intListDic.TryGetValue(key, out res))
        {
            return res;
        }

        if (HasKey(key))
        {
            try
            {
                res = ES3.Load<List<int>>(key, _fileName);
            }
            catch (Exception)
            {
                DeleteKey(key);
                return new List<int>();
            }

            _intListDic.Add(key, res);
            return res;
        }

        return new List<int>();
    }

    public void SetIntList(string key, List<int> list)
    {
        try
        {
            ES3.Save(key, list, _fileName);
        }
        catch (Exception)
        {
            // A failing save deletes the key and is tried once more; a second failure reaches the caller.
            DeleteKey(key);
            ES3.Save(key, list, _fileName);
        }

        _hasKeyCache[key] = true;
        _intListDic[key] = list;
    }

    #endregion

    #region class 使わない

    public void SetClass<T>(string key, T serializableObject)
    {
        // The object reference is cached before serialization, so later GetClass calls return this
        // same instance.
        _classHash[key] = serializableObject;

        // クラスのデータを文字列に変換.
        Debug.Log(serializableObject);
        // ES3 bytes are turned into Base64 text and stored through SetString, which also puts that
        // text in _stringDic and marks the key as existing.
        byte[] bytes = ES3.Serialize(serializableObject);
        string classBase64 = Convert.ToBase64String(bytes);

        // 上記でシリアライズした文字列を保存する
        SetString(key, classBase64);
    }

    public T GetClass<T>(string key)
    {
        // キャッシュがあったら返す
        object obj;
        if (_classHash.TryGetValue(key, out obj))
        {
            return (T)obj;
        }

        //キーがなかったらデフォルト返す
        if (!HasKey(key))
        {
            Debug.Log("[SaveWrapper]prefKey:" + key + ": not has key, return default");
            return default(T);
        }

        // Reads the Base64 text through the string cache, so a key written by SetClass is found
        // there without a file read.
        string classBase64 = GetString(key);

        //　保存したデータを復元(Deserialize)する
        try
        {
            // Both a malformed Base64 string (FormatException) and a failing deserialize land in
            // the catch below.
            var res = ES3.Deserialize<T>(Convert.FromBase64String(classBase64));

            // キャッシュに保持してから返す
            _classHash.Add(key, res);
            return res;
        }
        catch (Exception)
        {
            // DeleteKey also clears the cached Base64 text in _stringDic, so a retry does not
            // decode it again.
            DeleteKey(key);
            return default(T);
        }
    }
    #endregion

    #region remove

    public void DeleteKey(string key)
    {
        Debug.Log("DeleteKey:" + key);
        ES3.DeleteKey(key, _fileName);
        // The key is set to false rather than removed, so HasKey can answer later calls without
        // asking ES3.
        _hasKeyCache[key] = false;

        ClearDicKey(key);
    }

    public void DeleteAll()
    {
        // Removes every key in the file, including keys written by other instances using the same
        // file. Those instances keep their own caches.
        ES3.DeleteFile(_fileName);
        _hasKeyCache.Clear();
        ClearAllDic();
    }

    #endregion

    #region Util

    /// <summary>
    /// One key can sit in several typed caches if it was read as different types, so every
    /// dictionary is checked.
    /// </summary>
    private void ClearDicKey(string key)
    {
        if (_boolDic.ContainsKey(key))
        {
            _boolDic.Remove(key);
        }

        if (_intDic.ContainsKey(key))
        {
            _intDic.Remove(key);
        }

        if (_floatDic.ContainsKey(key))
        {
            _floatDic.Remove(key);
        }

        if (_stringDic.ContainsKey(key))
        {
            _stringDic.Remove(key);
        }

        if (_dateTimeDic.ContainsKey(key))
        {
            _dateTimeDic.Remove(key);
        }

        if (_stringListDic.ContainsKey(key))
        {
            _stringListDic.Remove(key);
        }

        if (_intListDic.ContainsKey(key))
        {
            _intListDic.Remove(key);
        }

        if (_classHash.ContainsKey(key))
        {
            _classHash.Remove(key);
        }
    }

    private void ClearAllDic()
    {
        _boolDic.Clear();
        _intDic.Clear();
        _floatDic.Clear();
        _stringDic.Clear();
        _dateTimeDic.Clear();
        _stringListDic.Clear();
        _intListDic.Clear();
        _classHash.Clear();
    }

    #endregion

    /// <summary>
    ///     ゲームデータ、ビルドした時の構成データ的な使い分けを考察
    /// </summary>
    public enum FILE
    {
        GAME_DATA,
        CONFIG_DATA
    }
#region static

    public static void Save()
    {
    }
#endregion
}
