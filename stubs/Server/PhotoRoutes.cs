// Stands in for the vendor's photo album API (BelmeTraPhotoClient at BelmeTraSettings.ApiBaseUrl):
// albums per signed-in account (list, create, rename, share), their photos (list, multipart upload),
// and the uploaded files themselves. Kept under the state folder's photos/<account>/; an unknown or
// expired token gets 401.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private static readonly object _photoGate = new object();

    private void AddPhotoRoutes()
    {
        _routes.Add(r =>
        {
            var m = Regex.Match(r.Path, "^/api/albums(?:/([^/]+))?(/sharing|/photos)?$", RegexOptions.IgnoreCase);
            if (!m.Success) return false;
            string? user = SignedInUser(r);
            if (user == null) return Unauthorized(r);
            string dir = Dir("photos", Safe(user));
            string albumsFile = Path.Combine(dir, "albums.json");
            string id = Uri.UnescapeDataString(m.Groups[1].Value), sub = m.Groups[2].Value.ToLowerInvariant();
            lock (_photoGate)
            {
                var albums = ReadJsonFile(albumsFile) as JsonArray ?? new JsonArray();
                var album = albums.OfType<JsonObject>().FirstOrDefault(a => (string?)a["albumId"] == id);
                var b = r.Method == "GET" ? new JsonObject() : sub == "/photos" ? null : r.JsonBody;

                if (id.Length == 0 && r.Method == "GET") { r.Json(200, albums.DeepClone()); return true; }
                if (id.Length == 0 && r.Method == "POST")
                {
                    string title = ((string?)b!["title"] ?? "").Trim();
                    if (title.Length == 0) { r.Json(400, new JsonObject { ["error"] = "Title is required." }); return true; }
                    string now = DateTime.UtcNow.ToString("o");
                    album = new JsonObject
                    {
                        ["albumId"] = Guid.NewGuid().ToString("N").Substring(0, 12), ["title"] = title, ["description"] = (string?)b["description"],
                        ["photoCount"] = 0, ["createdAt"] = now, ["updatedAt"] = now, ["isShared"] = false
                    };
                    albums.Add(album);
                    WriteJsonFile(albumsFile, albums);
                    r.Json(201, album.DeepClone());
                    return true;
                }
                if (album == null) { r.Json(404, new JsonObject { ["error"] = "No such album." }); return true; }

                if (sub == "" && r.Method == "PUT")
                {
                    album["title"] = (string?)b!["title"] ?? (string?)album["title"];
                    album["description"] = (string?)b["description"];
                    album["updatedAt"] = DateTime.UtcNow.ToString("o");
                }
                else if (sub == "/sharing" && r.Method == "PUT")
                {
                    bool isPublic = b!["isPublic"]?.GetValue<bool>() == true;
                    album["isShared"] = isPublic;
                    album["shareToken"] = isPublic ? (string?)album["shareToken"] ?? Guid.NewGuid().ToString("N") : null;
                    WriteJsonFile(albumsFile, albums);
                    r.Json(200, new JsonObject { ["isPublic"] = isPublic, ["shareToken"] = (string?)album["shareToken"] });
                    return true;
                }
                else if (sub == "/photos" && r.Method == "GET")
                {
                    var photos = ReadJsonFile(Path.Combine(dir, id, "photos.json")) as JsonArray ?? new JsonArray();
                    r.Json(200, new JsonObject { ["photos"] = photos, ["total"] = photos.Count });
                    return true;
                }
                else if (sub == "/photos" && r.Method == "POST")
                {
                    var (fileName, data) = ReadMultipartFile(r);
                    if (data == null) { r.Json(400, new JsonObject { ["error"] = "No file part." }); return true; }
                    string photoId = Guid.NewGuid().ToString("N").Substring(0, 12);
                    string stored = photoId + "_" + Safe(Path.GetFileName(fileName));
                    File.WriteAllBytes(Path.Combine(Dir("photos", Safe(user), id), stored), data);
                    string url = BaseUrl + "/files/photos/" + Uri.EscapeDataString(Safe(user)) + "/" + id + "/" + Uri.EscapeDataString(stored);
                    string photosFile = Path.Combine(dir, id, "photos.json");
                    var photos = ReadJsonFile(photosFile) as JsonArray ?? new JsonArray();
                    photos.Add(new JsonObject
                    {
                        ["photoId"] = photoId, ["albumId"] = id, ["title"] = Path.GetFileNameWithoutExtension(fileName), ["fullSizePath"] = url,
                        ["thumbnailPath"] = url, ["fileSize"] = data.Length, ["uploadedAt"] = DateTime.UtcNow.ToString("o")
                    });
                    WriteJsonFile(photosFile, photos);
                    album["photoCount"] = photos.Count;
                    album["coverPhotoUrl"] ??= url;
                    WriteJsonFile(albumsFile, albums);
                    r.Json(201, new JsonObject
                    {
                        ["photoId"] = photoId, ["fileName"] = fileName, ["fileSize"] = data.Length, ["title"] = Path.GetFileNameWithoutExtension(fileName),
                        ["url"] = url, ["success"] = true
                    });
                    return true;
                }
                else { r.Json(405, new JsonObject { ["error"] = "Method not allowed." }); return true; }
                WriteJsonFile(albumsFile, albums);
                r.Json(200, album.DeepClone());
                return true;
            }
        });

        // The uploaded files, at the URLs the upload answer and the photo list give.
        _routes.Add(r =>
        {
            var m = Regex.Match(r.Path, "^/files/photos/([^/]+)/([^/]+)/([^/]+)$");
            if (r.Method != "GET" || !m.Success) return false;
            string path = Path.Combine(Dir("photos"), Safe(Uri.UnescapeDataString(m.Groups[1].Value)), Safe(m.Groups[2].Value), Safe(Uri.UnescapeDataString(m.Groups[3].Value)));
            if (!File.Exists(path)) { r.Json(404, new JsonObject { ["error"] = "No such file." }); return true; }
            r.Send(200, "application/octet-stream", File.ReadAllBytes(path));
            return true;
        });
    }

    /// <summary>The first file part of a multipart/form-data body: its file name and bytes.</summary>
    private static (string fileName, byte[]? data) ReadMultipartFile(Req r)
    {
        var bm = Regex.Match(r.Ctx.Request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
        if (!bm.Success) return ("", null);
        byte[] body = r.Body, delim = Encoding.ASCII.GetBytes("--" + bm.Groups[1].Value);
        var latin = Encoding.GetEncoding("ISO-8859-1");
        string text = latin.GetString(body);
        string d = latin.GetString(delim);
        int pos = text.IndexOf(d, StringComparison.Ordinal);
        while (pos >= 0)
        {
            int headEnd = text.IndexOf("\r\n\r\n", pos, StringComparison.Ordinal);
            int next = text.IndexOf("\r\n" + d, pos + d.Length, StringComparison.Ordinal);
            if (headEnd < 0 || next < 0) break;
            string head = Encoding.UTF8.GetString(latin.GetBytes(text.Substring(pos, headEnd - pos)));
            var fm = Regex.Match(head, "filename=\"?([^\";\r\n]+)\"?");
            if (fm.Success)
            {
                byte[] data = new byte[next - headEnd - 4];
                Buffer.BlockCopy(body, headEnd + 4, data, 0, data.Length);
                return (fm.Groups[1].Value, data);
            }
            pos = next + 2;
        }
        return ("", null);
    }
}
