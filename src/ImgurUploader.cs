/*
 * Uploads a texture to Imgur as a base64 PNG form post and reports back through callbacks: onError
 * gets the request error or the raw response body, and onUrl gets the returned link. Callers must
 * run it as a coroutine, because it yields on the request.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 画像をImgurにアップロードし、画像のリンクを返す
/// </summary>
public static class ImgurUploader
{
    /// <summary>
    /// アップロード先。テストや検証時は差し替える
    /// </summary>
    public static string apiUrl = "https://api.imgur.com/3/image";

    [Serializable]
    private class UploadResponse
    {
        public UploadResponseData data;
        public bool success;
    }

    [Serializable]
    private class UploadResponseData
    {
        public string link;
    }

    /// <summary>
    /// PNGにしてアップロードする。成功時はonUrl、失敗時はonErrorにメッセージを返す
    /// </summary>
    public static IEnumerator UploadToImgur(string clientId, Texture2D image, Action<string> onUrl, Action<string> onError)
    {
        var form = new WWWForm();
        form.AddField("image", Convert.ToBase64String(image.EncodeToPNG()));
        form.AddField("type", "base64");

        using (var request = UnityWebRequest.Post(apiUrl, form))
        {
            // Imgur expects the client id in this "Client-ID" header form.
            request.SetRequestHeader("Authorization", "Client-ID " + clientId);

            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                onError(request.error);
                yield break;
            }

            // If JsonUtility cannot parse the body, response stays null, so the reply takes the
            // same failure path as one with success false or no link.
            UploadResponse response = null;
            try
            {
                response = JsonUtility.FromJson<UploadResponse>(request.downloadHandler.text);
            }
            catch (Exception)
            {
            }

            if (response == null || !response.success || response.data == null || string.IsNullOrEmpty(response.data.link))
            {
                onError("Imgur upload failed: " + request.downloadHandler.text);
                yield break;
            }

            onUrl(response.data.link);
        }
    }
}
