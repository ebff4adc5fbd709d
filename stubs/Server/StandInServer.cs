// Stand-in for the vendor's online services (sign-in, licence, membership, backup broker, photo albums,
// site wizard, plugin feed, AI, weather, news): one HttpListener on 127.0.0.1 that keeps its state in a
// folder. This file holds the listener, the routing and the shared helpers; each *Routes.cs file says
// which service it stands in for.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly List<Func<Req, bool>> _routes = new List<Func<Req, bool>>();

    public int Port { get; }
    public string StateDir { get; }
    public string BaseUrl => "http://127.0.0.1:" + Port;

    /// <summary>Answers on <paramref name="port"/> and on any extra ports (Ollama's fixed 11434, say).</summary>
    public StandInServer(int port, string stateDir, params int[] extraPorts)
    {
        Port = port;
        StateDir = Path.GetFullPath(stateDir);
        Directory.CreateDirectory(StateDir);
        foreach (int p in new[] { port }.Concat(extraPorts))
            foreach (string host in new[] { "127.0.0.1", "localhost" }) _listener.Prefixes.Add("http://" + host + ":" + p + "/");
        AddAuthRoutes();
        AddBackupRoutes();
        AddPhotoRoutes();
        AddSiteRoutes();
        AddPluginRoutes();
        AddAiRoutes();
        AddWeatherNewsRoutes();
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        try { _listener.Stop(); _listener.Close(); } catch { }
    }

    private async Task AcceptLoop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync().ConfigureAwait(false); }
            catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var req = new Req(this, ctx);
        try
        {
            bool handled = false;
            foreach (var route in _routes)
                if (handled = route(req)) break;
            if (!handled) req.Json(404, new JsonObject { ["error"] = "No such route: " + req.Method + " " + req.Path });
        }
        catch (Exception ex)
        {
            try { req.Json(500, new JsonObject { ["error"] = ex.Message }); } catch { }
        }
        finally
        {
            try { ctx.Response.Close(); } catch { }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + req.Method + " " + req.Path + " " + ctx.Response.StatusCode);
        }
    }

    /// <summary>A folder under the state folder, created on first use.</summary>
    internal string Dir(params string[] parts)
    {
        string d = Path.Combine(new[] { StateDir }.Concat(parts).ToArray());
        Directory.CreateDirectory(d);
        return d;
    }

    internal static JsonNode? ReadJsonFile(string path)
    {
        try { return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null; } catch { return null; }
    }

    internal static void WriteJsonFile(string path, JsonNode node)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>A file or folder name made safe from the given text (no separators, no dots in front).</summary>
    internal static string Safe(string? s)
    {
        var sb = new StringBuilder();
        foreach (char c in s ?? "") sb.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == '@' ? c : '_');
        return sb.ToString().TrimStart('.');
    }

    /// <summary>One request with the helpers the routes use to read it and answer it.</summary>
    internal sealed class Req
    {
        public readonly StandInServer Server;
        public readonly HttpListenerContext Ctx;
        public readonly string Method;
        public readonly string Path;
        private byte[]? _body;

        public Req(StandInServer server, HttpListenerContext ctx)
        {
            Server = server;
            Ctx = ctx;
            Method = ctx.Request.HttpMethod.ToUpperInvariant();
            Path = ctx.Request.Url.AbsolutePath;
        }

        public string? Query(string name) => Ctx.Request.QueryString[name];
        public string? Header(string name) => Ctx.Request.Headers[name];

        public string? Bearer
        {
            get
            {
                string? a = Header("Authorization");
                return a != null && a.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? a.Substring(7).Trim() : null;
            }
        }

        public byte[] Body
        {
            get
            {
                if (_body != null) return _body;
                using var ms = new MemoryStream();
                Ctx.Request.InputStream.CopyTo(ms);
                return _body = ms.ToArray();
            }
        }

        public string Text => Encoding.UTF8.GetString(Body);

        public JsonObject JsonBody
        {
            get { try { return JsonNode.Parse(Text) as JsonObject ?? new JsonObject(); } catch { return new JsonObject(); } }
        }

        public bool Is(string method, string path) => Method == method && string.Equals(Path, path, StringComparison.OrdinalIgnoreCase);

        public void Json(int status, JsonNode node) => Send(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(node.ToJsonString()));

        public void Send(int status, string contentType, byte[] data)
        {
            Ctx.Response.StatusCode = status;
            Ctx.Response.ContentType = contentType;
            Ctx.Response.ContentLength64 = data.Length;
            if (Method != "HEAD") Ctx.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
