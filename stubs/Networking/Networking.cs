// Stand-in for UnityEngine.Networking's UnityWebRequest: the request really goes out over HTTP
// (HttpClient); SendWebRequest finishes it before the yield returns.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable { internal byte[] data; public void Dispose() { } }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } public string contentType { get; set; } }
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class UnityWebRequestAsyncOperation : AsyncOperation { }
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient client = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Post(string url, WWWForm form)
            => new UnityWebRequest(url, "POST") { uploadHandler = new UploadHandlerRaw(form.data) { contentType = form.contentType }, downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            try
            {
                var req = new HttpRequestMessage(new HttpMethod(method), url);
                string contentType = null;
                foreach (var h in headers)
                    if (h.Key.Equals("Content-type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (uploadHandler?.data != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.data);
                    contentType ??= (uploadHandler as UploadHandlerRaw)?.contentType;
                    if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                // A timeout of zero becomes 30 seconds here, while in Unity zero means the request
                // never times out.
                using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                var res = client.SendAsync(req, cts.Token).GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (res.IsSuccessStatusCode) result = Result.Success;
                else { result = Result.ProtocolError; error = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase; }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                // Every failure other than a timeout gives this one message; Unity reports
                // failures such as an unresolved host name with their own message.
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            op.Complete();
            return op;
        }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string k, string v)> fields = new List<(string, string)>();
        readonly string boundary = "----stubboundary" + Guid.NewGuid().ToString("N");
        public void AddField(string key, string value) => fields.Add((key, value));
        /// <summary>
        /// Forms are always sent as multipart here, with values unencoded; Unity sends a form that
        /// has only text fields as application/x-www-form-urlencoded.
        /// </summary>
        public string contentType => "multipart/form-data; boundary=" + boundary;
        public byte[] data
        {
            get
            {
                var ms = new System.IO.MemoryStream();
                void W(string s) { var b = System.Text.Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields) W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.k + "\"\r\n\r\n" + f.v + "\r\n");
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
