// Stands in for the vendor's backup broker (S3BrokeredAccess): POST /api/backup/presign hands out a
// signed URL of this server for one operation on one key, and that URL PUTs, GETs, DELETEs or HEADs the
// object in the state folder's backup/ tree (with an MD5 ETag); POST /api/backup/list lists objects
// under a prefix, or the folders just below it.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private byte[]? _secret;

    private void AddBackupRoutes()
    {
        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/backup/presign")) return false;
            if (SignedInUser(r) == null) return Unauthorized(r);
            var b = r.JsonBody;
            string op = ((string?)b["op"] ?? "").ToLowerInvariant(), key = (string?)b["key"] ?? "";
            if (!new[] { "put", "get", "delete", "head" }.Contains(op) || BackupPath(key) == null)
            {
                r.Json(400, new JsonObject { ["error"] = "Bad op or key." });
                return true;
            }
            string exp = DateTimeOffset.UtcNow.AddMinutes(15).ToUnixTimeSeconds().ToString();
            r.Json(200, new JsonObject
            {
                ["url"] = BaseUrl + "/backup/object?op=" + op + "&key=" + Uri.EscapeDataString(key) + "&exp=" + exp + "&sig=" + Sign(op + "|" + key + "|" + exp)
            });
            return true;
        });

        _routes.Add(r =>
        {
            if (!string.Equals(r.Path, "/backup/object", StringComparison.OrdinalIgnoreCase)) return false;
            string op = r.Query("op") ?? "", key = r.Query("key") ?? "", exp = r.Query("exp") ?? "";
            string? path = BackupPath(key);
            if (path == null || r.Query("sig") != Sign(op + "|" + key + "|" + exp) || op != r.Method.ToLowerInvariant()
                || !long.TryParse(exp, out long e) || e < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                r.Json(403, new JsonObject { ["error"] = "Signature does not match or has expired." });
                return true;
            }
            if (op == "put")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllBytes(path, r.Body);
            }
            else if (op == "delete")
            {
                if (File.Exists(path)) File.Delete(path);
                r.Send(204, "text/plain", new byte[0]);
                return true;
            }
            if (!File.Exists(path)) { r.Json(404, new JsonObject { ["error"] = "No such object." }); return true; }
            r.Ctx.Response.Headers["ETag"] = "\"" + Md5(path) + "\"";
            if (op == "get") r.Send(200, "application/octet-stream", File.ReadAllBytes(path));
            else if (op == "head") { r.Ctx.Response.StatusCode = 200; r.Ctx.Response.ContentLength64 = new FileInfo(path).Length; }
            else r.Send(200, "text/plain", new byte[0]);
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/backup/list")) return false;
            if (SignedInUser(r) == null) return Unauthorized(r);
            var b = r.JsonBody;
            string prefix = (string?)b["prefix"] ?? "";
            string root = Dir("backup");
            if (b["foldersOnly"]?.GetValue<bool>() == true)
            {
                string? dir = prefix.Length == 0 ? root : BackupPath(prefix.TrimEnd('/'));
                var folders = new JsonArray();
                if (dir != null && Directory.Exists(dir))
                    foreach (var d in Directory.GetDirectories(dir).OrderBy(x => x, StringComparer.Ordinal)) folders.Add(Path.GetFileName(d));
                r.Json(200, new JsonObject { ["folders"] = folders });
                return true;
            }
            int max = b["maxKeys"] != null ? b["maxKeys"]!.GetValue<int>() : 1000;
            var objects = new JsonArray();
            foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                string key = f.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                if (!key.StartsWith(prefix, StringComparison.Ordinal)) continue;
                if (objects.Count >= max) break;
                var fi = new FileInfo(f);
                objects.Add(new JsonObject { ["key"] = key, ["size"] = fi.Length, ["eTag"] = Md5(f), ["lastModified"] = fi.LastWriteTimeUtc.ToString("o") });
            }
            r.Json(200, new JsonObject { ["objects"] = objects });
            return true;
        });
    }

    /// <summary>The object's file, or null for an empty key or one that leaves the backup folder.</summary>
    private string? BackupPath(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        string root = Dir("backup");
        string full = Path.GetFullPath(Path.Combine(root, key.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
        return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    private string Sign(string text)
    {
        if (_secret == null)
        {
            string file = Path.Combine(Dir("auth"), "secret.bin");
            if (!File.Exists(file)) File.WriteAllBytes(file, Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
            _secret = File.ReadAllBytes(file);
        }
        using var h = new HMACSHA256(_secret);
        return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
    }

    private static string Md5(string path)
    {
        using var md5 = MD5.Create();
        using var fs = File.OpenRead(path);
        return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
    }
}
