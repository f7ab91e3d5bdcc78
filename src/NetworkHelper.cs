/*
 * Posts a string dictionary as JSON to a URL and passes the parsed JSON response to a callback
 * with a SUCCESS or FAIL result. The instance is created on first access, or an instance placed in
 * a scene registers itself in Awake, and its coroutines carry the requests. Every failure path (no
 * network, a failed request or unparsable JSON) passes a newly constructed T, so on failure the
 * result object is not null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NetworkHelper : MonoBehaviour
{
    private static NetworkHelper _instance;
    
    public static NetworkHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("NetworkHelper").AddComponent<NetworkHelper>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null) _instance = this;
    }

    /// <summary>
    /// Only NotReachable counts as offline; any other reachability value returns true.
    /// </summary>
    private bool IsCanConnectNetwork()
    {
        NetworkReachability networkType = Application.internetReachability;
        switch (networkType)
        {
            case NetworkReachability.NotReachable:
                return false;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                break;
        }
        return true;
    }

    public enum RESULT
    {
        FAIL,SUCCESS
    }
    public void Post<T>(string url,Dictionary<string,string> postParam,System.Action<RESULT,T> callback) where T : new()
    {
        if (!IsCanConnectNetwork())
        {
            // With no network, the callback runs at once within this call instead of in a later
            // frame.
            callback(RESULT.FAIL,new T());
        }
        else
        {
            StartCoroutine(ExecNetworkAccess(url, postParam, callback));
        }
    }

    private IEnumerator ExecNetworkAccess<T>(string url,Dictionary<string,string> postParam,System.Action<RESULT,T> callback) where T : new()
    {
        // JsonUtility cannot write a Dictionary, so the parameters go through Json.NET.
        string postDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(postParam);

        var webRequest = new UnityEngine.Networking.UnityWebRequest(url, "POST");
        webRequest.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postDataStr));
        webRequest.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
        // Seconds; a request that runs longer ends with a failed result.
        webRequest.timeout = 5;
        var requestHeaderDict = new Dictionary<string, string>
        {
            {"Content-type","application/json"},
        };

        foreach (var keyValuePair in requestHeaderDict)
        {
            webRequest.SetRequestHeader(keyValuePair.Key, keyValuePair.Value);
        }

        yield return webRequest.SendWebRequest();

        // Connection, protocol and data-processing errors all take this branch.
        if (webRequest.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
        {
            Debug.LogError(webRequest.error);
            
            callback(RESULT.FAIL,new T());
        }
        else
        {
            string resJsonStr = webRequest.downloadHandler.text;
            Debug.Log(resJsonStr);
            var result = RESULT.SUCCESS;
            T resObj;
            try
            {
                // JsonUtility fills only T's serializable fields; response keys with no matching
                // field are ignored.
                resObj = JsonUtility.FromJson<T>(resJsonStr);
            }
            catch (System.Exception)
            {
                Debug.LogError("Json Parse Error");
                result = RESULT.FAIL;
                resObj = new T();
            }
            // The callback runs once, outside the parse's try, so its own exception is not taken for a parse error.
            callback(result, resObj);

        }
        // Reached on both branches, after the callback has run.
        webRequest.Dispose();
    }
}
