// Stand-in for Easy Save 3: one JSON file per file name under Application.persistentDataPath, each
// key holding its value; Serialize/Deserialize turn an object into bytes and back.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

    static string PathOf(string file) => Path.Combine(Application.persistentDataPath, file);
    static JObject Read(string file)
    {
        var p = PathOf(file);
        return File.Exists(p) ? JObject.Parse(File.ReadAllText(p)) : new JObject();
    }
    static void Write(string file, JObject o)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathOf(file), o.ToString());
    }

    public static void Save<T>(string key, T value, string filePath)
    {
        var o = Read(filePath);
        o[key] = JToken.Parse(JsonConvert.SerializeObject(value, settings));
        Write(filePath, o);
    }
    public static T Load<T>(string key, string filePath)
    {
        var o = Read(filePath);
        // A missing file reads as an empty object here, so Load throws KeyNotFoundException; Easy
        // Save throws FileNotFoundException for a missing file.
        if (!o.TryGetValue(key, out var v)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\"");
        return JsonConvert.DeserializeObject<T>(v.ToString(Formatting.None), settings);
    }
    public static bool KeyExists(string key, string filePath) => Read(filePath).ContainsKey(key);
    public static void DeleteKey(string key, string filePath)
    {
        var o = Read(filePath);
        if (o.Remove(key)) Write(filePath, o);
    }
    public static void DeleteFile(string filePath)
    {
        if (File.Exists(PathOf(filePath))) File.Delete(PathOf(filePath));
    }
    public static byte[] Serialize<T>(T value) => System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), settings));
    public static T Deserialize<T>(byte[] bytes) => JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(bytes), settings);
}
