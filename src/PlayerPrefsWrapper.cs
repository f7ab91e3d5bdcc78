/*
 * Stores typed values in Unity's PlayerPrefs on top of its int, float and string slots. Bools are
 * stored as the ints 1 or 0. Dates are DateTime.ToBinary values written as decimal strings.
 * Classes, lists and dictionaries are BinaryFormatter bytes written as Base64 strings. Most
 * setters call PlayerPrefs.Save right after writing; SetList, SetDict, DeleteKey and DeleteAll do
 * not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PlayerPrefsWrapper
{
    // bool
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static bool GetBool(string key)
    {
        int value = PlayerPrefs.GetInt(key, 0);
        // Only a stored 1 reads as true; a missing key gives 0 and so false, as does any other
        // number such as 2.
        return value == 1;
    }

    public static void SetBool(string key, bool flag)
    {
        int value = flag ? 1 : 0;
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static void ToggleBool(string key)
    {
        // A missing key reads as false, so the first toggle stores true.
        bool flag = !PlayerPrefsWrapper.GetBool(key);
        PlayerPrefsWrapper.SetBool(key, flag);
    }

    // number
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 指定したキー名で保存された数値を+1する
    /// </summary>
    public static void IncrementInt(string key)
    {
        // A missing key counts as 0, so the first increment stores 1; in C#'s default unchecked
        // context, int.MaxValue + 1 wraps to int.MinValue.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 指定したキー名で保存された数値を-1する
    /// </summary>
    public static void DecrementInt(string key)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 指定したキー名で保存された数値を加算する
    /// </summary>
    public static void AttachInt(string key, int value)
    {
        // Missing keys start from 0 here as well; a negative value subtracts.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 指定したキー名で保存された数値を減じる
    /// </summary>
    public static void DetachInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - value);
        PlayerPrefs.Save();
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
    }

    // string
    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    // date
    public static void ResetDate(string key)
    {
        DateTime date = DateTime.MinValue;
        // Stored as the 64-bit ToBinary value in decimal text, which GetDate and GetPassedSec
        // parse back with Convert.ToInt64.
        SetString(key, date.ToBinary().ToString());
    }

    public static void SetDateNow(string key)
    {
        DateTime date = DateTime.Now;
        SetString(key, date.ToBinary().ToString());
    }

    public static DateTime GetDate(string key)
    {
        string dateStr = GetString(key);
        // A missing or empty entry is first written as DateTime.MinValue, and that value is then
        // returned.
        if (string.IsNullOrEmpty(dateStr))
        {
            ResetDate(key);
            dateStr = GetString(key);
        }
        return DateTime.FromBinary(Convert.ToInt64(dateStr));
    }

    public static double GetPassedSec(string key, bool isDefaultNow = false)
    {
        DateTime current = DateTime.Now;

        string dateStr = GetString(key);
        if (string.IsNullOrEmpty(dateStr))
        {
            // A missing or empty entry is written first. With isDefaultNow it becomes the current
            // time, which gives about zero seconds because current was read just before. Otherwise
            // it becomes DateTime.MinValue, which gives a very large count.
            if (isDefaultNow)
                SetDateNow(key);
            else
                ResetDate(key);

            dateStr = GetString(key);
        }

        DateTime next = DateTime.FromBinary(Convert.ToInt64(dateStr));

        var span = current - next;

        return span.TotalSeconds;
    }

    // クラス
    public static void SetClass<T>(string prefKey, T serializableObject)
    {
        // BinaryFormatter needs the object's runtime type to be marked [Serializable]; the bytes
        // are stored as Base64 text through SetString, which also saves.
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, serializableObject);

        string objectAsbase64String = System.Convert.ToBase64String(memoryStream.ToArray());

        SetString(prefKey, objectAsbase64String);
    }

    public static T GetClass<T>(string prefKey)
    {
        // A missing key returns default(T), which is null for reference types.
        if (!HasKey(prefKey)) return default(T);

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(GetString(prefKey)));

        return (T)binaryFormatter.Deserialize(memoryStream);
    }

    // delete
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    // PlayerPrefsにList<T>を保存する
    public static void SetList<T>(string key, List<T> value)
    {
        string base64EncodedString = Serialize(value);
        // Unlike most setters, this does not call Save; the value stays pending until Save is
        // called.
        PlayerPrefs.SetString(key, base64EncodedString);
    }

    // PlayerPrefsにDictionary<Key, Value>を保存する
    public static void SetDict<Key, Value>(string key, Dictionary<Key, Value> value)
    {
        string base64EncodedString = Serialize(value);
        PlayerPrefs.SetString(key, base64EncodedString);
    }

    // PlayerPrefsからList<T>データを取得する
    public static List<T> GetList<T>(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // A missing key gives a new empty list rather than null.
            return Deserialize<List<T>>(PlayerPrefs.GetString(key));
        }
        else
        {
            return new List<T>();
        }
    }

    // PlayerPrefsからDictionary<Key, Value>データを取得する
    public static Dictionary<Key, Value> GetDict<Key, Value>(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return Deserialize<Dictionary<Key, Value>>(PlayerPrefs.GetString(key));
        }
        else
        {
            return new Dictionary<Key, Value>();
        }
    }

    private static string Serialize<T>(T obj)
    {
        BinaryFormatter bf = new BinaryFormatter();

        using (MemoryStream ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return Convert.ToBase64String(ms.GetBuffer());
        }
    }

    private static T Deserialize<T>(string str)
    {
        BinaryFormatter bf = new BinaryFormatter();

        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
        {
            // The cast throws if the stored data was written for a different type.
            return (T)bf.Deserialize(ms);
        }
    }
}
