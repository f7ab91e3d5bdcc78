// Stand-in for the Imgur image API (an outside server): a small HTTP server on this machine that
// takes an image upload (POST /3/image, the image as a base64 form field, Authorization
// "Client-ID ...") , stores it, and answers as Imgur's API does with the image's link.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StubEngine
{
    public sealed class ImgurServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        /// <summary>Uploaded images by id.</summary>
        public readonly ConcurrentDictionary<string, byte[]> Images = new ConcurrentDictionary<string, byte[]>();
        public string BaseUrl { get; }
        public string UploadUrl => BaseUrl + "3/image";
        /// <summary>When set, every upload is refused with this HTTP status.</summary>
        public int FailWithStatus { get; set; }

        public ImgurServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception) { ctx.Response.StatusCode = 500; }
                finally { ctx.Response.Close(); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            if (req.HttpMethod == "GET" && req.Url.AbsolutePath.StartsWith("/i/"))
            {
                var id = Path.GetFileNameWithoutExtension(req.Url.AbsolutePath);
                if (!Images.TryGetValue(id, out var bytes)) { ctx.Response.StatusCode = 404; return; }
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }
            if (req.HttpMethod != "POST" || req.Url.AbsolutePath != "/3/image") { Answer(ctx, 404, "{\"data\":{\"error\":\"Not found\"},\"success\":false,\"status\":404}"); return; }
            if (FailWithStatus != 0) { Answer(ctx, FailWithStatus, "{\"data\":{\"error\":\"Refused\"},\"success\":false,\"status\":" + FailWithStatus + "}"); return; }
            var auth = req.Headers["Authorization"] ?? "";
            // Any non-empty Client-ID passes here; Imgur checks the ID and also accepts Bearer
            // tokens.
            if (!auth.StartsWith("Client-ID ") || auth.Length <= "Client-ID ".Length) { Answer(ctx, 403, "{\"data\":{\"error\":\"Authentication required\"},\"success\":false,\"status\":403}"); return; }
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            // Only a base64 multipart field named image is read; Imgur also takes the image as
            // binary data or a URL.
            var m = Regex.Match(body, "name=\"image\"\\r\\n\\r\\n([A-Za-z0-9+/=]*)\\r\\n");
            byte[] image;
            try { image = Convert.FromBase64String(m.Success ? m.Groups[1].Value : ""); }
            catch (FormatException) { image = new byte[0]; }
            if (image.Length == 0) { Answer(ctx, 400, "{\"data\":{\"error\":\"No image data was sent\"},\"success\":false,\"status\":400}"); return; }
            var newId = Guid.NewGuid().ToString("N").Substring(0, 7);
            Images[newId] = image;
            // The answer holds only the id and a link that always ends in .png; Imgur's answer has
            // more fields and uses the image's real type.
            Answer(ctx, 200, "{\"data\":{\"id\":\"" + newId + "\",\"link\":\"" + BaseUrl + "i/" + newId + ".png\"},\"success\":true,\"status\":200}");
        }

        static void Answer(HttpListenerContext ctx, int status, string json)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
