using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace BraroVan.Document.Services.Share
{
    // LAN HTTP server: the side of a share that ShareClient dials. Every route answers from the
    // delegates LanShareService hands in, so the server itself keeps no state.
    internal sealed class ShareServer
    {
        private readonly Func<string, string> _resolveToken;          // token → readable file, or null
        private readonly Func<string, string> _resolveWritablePath;   // token → writable file, or null (401)
        private readonly Action<ShareNotice> _recordNotice;
        private readonly Action<string, string> _revoke;              // (senderDevice, token)
        private readonly Action<string, string> _onWriteBack;         // (token, editor)
        private readonly Func<string, string> _historyJson;           // token → versions JSON, or null
        private readonly Func<string, string, string> _historyFile;   // (token, version) → file, or null
        private HttpListener _listener;

        public ShareServer(Func<string, string> resolveToken, Func<string, string> resolveWritablePath,
                           Action<ShareNotice> recordNotice, Action<string, string> revoke,
                           Action<string, string> onWriteBack, Func<string, string> historyJson,
                           Func<string, string, string> historyFile)
        {
            _resolveToken = resolveToken; _resolveWritablePath = resolveWritablePath; _recordNotice = recordNotice;
            _revoke = revoke; _onWriteBack = onWriteBack; _historyJson = historyJson; _historyFile = historyFile;
        }

        public bool IsRunning { get { return _listener != null && _listener.IsListening; } }
        public int Port { get; private set; }

        public void Start(int port)
        {
            var l = new HttpListener();
            l.Prefixes.Add("http://+:" + port + "/");
            l.Start();
            _listener = l;
            Port = port;
            new Thread(() => Loop(l)) { IsBackground = true, Name = "ShareServer" }.Start();
        }

        public void Stop()
        {
            var l = _listener;
            _listener = null;
            try { l?.Stop(); l?.Close(); } catch { }
        }

        private void Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var resp = ctx.Response;
            try
            {
                string route = req.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                string token = req.QueryString["token"];
                string method = req.HttpMethod.ToUpperInvariant();
                if (route == "/share/ping") Text(resp, 200, "ok");
                else if (route == "/share/notify" && method == "POST")
                {
                    using (var doc = JsonDocument.Parse(ReadBody(req)))
                    {
                        var j = doc.RootElement;
                        int senderPort = (int)Num(j, "senderPort");
                        _recordNotice(new ShareNotice
                        {
                            SenderDevice = Str(j, "senderDevice"),
                            SenderName = Str(j, "senderName"),
                            Token = Str(j, "token"),
                            FileName = Str(j, "fileName"),
                            Size = Num(j, "size"),
                            Permission = Str(j, "permission"),
                            SenderPort = senderPort,
                            SenderEndpoint = "http://" + req.RemoteEndPoint.Address + ":" + senderPort,
                        });
                    }
                    Text(resp, 200, "ok");
                }
                else if (route == "/share/revoke" && method == "POST")
                {
                    using (var doc = JsonDocument.Parse(ReadBody(req)))
                        _revoke(Str(doc.RootElement, "senderDevice"), Str(doc.RootElement, "token"));
                    Text(resp, 200, "ok");
                }
                else if (route == "/share/file" && method == "PUT")
                {
                    string path = _resolveWritablePath(token);
                    if (path == null) { Text(resp, 401, "not writable"); return; }
                    using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                        req.InputStream.CopyTo(fs);
                    _onWriteBack(token, req.QueryString["editor"]);
                    Text(resp, 200, "ok");
                }
                else if (route == "/share/file") SendFile(resp, _resolveToken(token));
                else if (route == "/share/history")
                {
                    string json = _historyJson(token);
                    if (json == null) Text(resp, 404, "not found");
                    else Text(resp, 200, json, "application/json");
                }
                else if (route == "/share/historyfile") SendFile(resp, _historyFile(token, req.QueryString["v"]));
                else Text(resp, 404, "not found");
            }
            catch (Exception ex)
            {
                try { Text(resp, 500, ex.GetBaseException().Message); } catch { }
            }
            finally { try { resp.Close(); } catch { } }
        }

        private static void SendFile(HttpListenerResponse resp, string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { Text(resp, 404, "not found"); return; }
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                resp.StatusCode = 200;
                resp.ContentType = "application/octet-stream";
                resp.ContentLength64 = fs.Length;
                fs.CopyTo(resp.OutputStream);
            }
        }

        private static void Text(HttpListenerResponse resp, int status, string body, string type = "text/plain")
        {
            byte[] b = Encoding.UTF8.GetBytes(body ?? "");
            resp.StatusCode = status;
            resp.ContentType = type + "; charset=utf-8";
            resp.ContentLength64 = b.Length;
            resp.OutputStream.Write(b, 0, b.Length);
        }

        private static string ReadBody(HttpListenerRequest req)
        {
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) return r.ReadToEnd();
        }

        private static string Str(JsonElement e, string name)
            => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        private static long Num(JsonElement e, string name)
            => e.TryGetProperty(name, out var v) && v.TryGetInt64(out long n) ? n : 0;
    }
}
