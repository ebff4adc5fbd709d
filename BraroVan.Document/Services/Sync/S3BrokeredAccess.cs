/*
 * Implements storage access in two steps: every object transfer first asks the auth API to presign
 * an operation on a key, then sends the request to the returned URL. Listings are answered by the
 * auth API itself, with no presigning. Each auth API call carries the bearer token given at
 * construction, while the presigned URL requests carry no header of their own. The two HttpClients
 * are static and shared by all instances: short auth API calls time out after 30 seconds, and
 * object transfers after 10 minutes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Storage access through the auth API: every transfer is presigned by the server and the bytes then go
    /// straight to the bucket with the returned URL; listings are answered by the server itself.
    /// </summary>
    internal sealed class S3BrokeredAccess : IS3Access
    {
        private static readonly HttpClient _api = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly HttpClient _obj = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        private readonly string _authBase;
        private readonly string _token;

        public S3BrokeredAccess(string authApiBaseUrl, string bearerToken)
        {
            // The trailing slash is trimmed so that appending "/api/backup/..." never produces a
            // double slash. A null base becomes "", which leaves only the relative paths.
            _authBase = (authApiBaseUrl ?? "").TrimEnd('/');
            _token = bearerToken ?? "";
        }

        /// <summary>
        /// Returns the "url" string property of the response, found case-insensitively; if it is
        /// missing, the result is "". A non-success status throws with the numeric code and body,
        /// so callers see messages like "presign 403: ...".
        /// </summary>
        private async Task<string> PresignAsync(string op, string key, CancellationToken ct)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, _authBase + "/api/backup/presign");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            req.Content = new StringContent("{\"op\":" + J(op) + ",\"key\":" + J(key) + "}", Encoding.UTF8, "application/json");
            using var resp = await _api.SendAsync(req, ct).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                string status = ((int)resp.StatusCode).ToString();
                string body = await SafeBody(resp).ConfigureAwait(false);
                throw new Exception("presign " + status + ": " + body);
            }
            using var doc = JsonDocument.Parse(await resp.Content.ReadAsStringAsync().ConfigureAwait(false));
            return Str(doc.RootElement, "url");
        }

        public async Task<(bool ok, string reason)> TestAsync(string prefix, CancellationToken ct)
        {
            try
            {
                // Asks for at most one key: a successful list call proves that both the token and
                // the auth API work, without paging a real listing.
                await ListInternalAsync(prefix, 1, ct).ConfigureAwait(false);
                return (true, "Connected (managed backup).");
            }
            catch (Exception ex) { return (false, ex.GetBaseException().Message); }
        }

        public async Task<string?> PutAsync(string key, Stream content, long length, CancellationToken ct)
        {
            string url = await PresignAsync("put", key, ct).ConfigureAwait(false);
            using var req = new HttpRequestMessage(HttpMethod.Put, url);
            var body = new StreamContent(content);
            // A negative length, which S3SyncProvider passes for non-seekable streams, leaves
            // Content-Length unset.
            if (length >= 0) body.Headers.ContentLength = length;
            req.Content = body;
            using var resp = await _obj.SendAsync(req, ct).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // ETags arrive quoted, so a tag such as "x" is returned as x and can be compared with
            // the unquoted eTag values from listings.
            return resp.Headers.ETag?.Tag?.Trim('"');
        }

        public async Task<Stream> GetAsync(string key, CancellationToken ct)
        {
            string url = await PresignAsync("get", key, ct).ConfigureAwait(false);
            // ResponseHeadersRead streams the body rather than buffering it. The response is not
            // disposed here, so the caller owns the returned stream and should dispose it.
            var resp = await _obj.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public async Task DeleteAsync(string key, CancellationToken ct)
        {
            // Any failure, including a presign error, is swallowed, so DeleteAsync always
            // completes. The delete response is disposed without a status check.
            try
            {
                string url = await PresignAsync("delete", key, ct).ConfigureAwait(false);
                using var resp = await _obj.DeleteAsync(url, ct).ConfigureAwait(false);
            }
            catch { }
        }

        public async Task<string?> HeadEtagAsync(string key, CancellationToken ct)
        {
            try
            {
                string url = await PresignAsync("head", key, ct).ConfigureAwait(false);
                using var req = new HttpRequestMessage(HttpMethod.Head, url);
                using var resp = await _obj.SendAsync(req, ct).ConfigureAwait(false);
                // Null means "no object" to the caller; this covers a non-success status as well
                // as any exception below.
                if (!resp.IsSuccessStatusCode) return null;
                return resp.Headers.ETag?.Tag?.Trim('"');
            }
            catch { return null; }
        }

        /// <summary>
        /// Sends a single request with maxKeys 1000 and returns whatever objects the server sends
        /// back for it.
        /// </summary>
        public Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string prefix, CancellationToken ct)
            => ListInternalAsync(prefix, 1000, ct);

        public async Task<IReadOnlyList<string>> ListFoldersAsync(string prefix, CancellationToken ct)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, _authBase + "/api/backup/list");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            // foldersOnly makes the server answer with a "folders" array rather than "objects".
            req.Content = new StringContent("{\"prefix\":" + J(prefix ?? "") + ",\"foldersOnly\":true}", Encoding.UTF8, "application/json");
            using var resp = await _api.SendAsync(req, ct).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                string status = ((int)resp.StatusCode).ToString();
                string body = await SafeBody(resp).ConfigureAwait(false);
                throw new Exception("list " + status + ": " + body);
            }
            using var doc = JsonDocument.Parse(await resp.Content.ReadAsStringAsync().ConfigureAwait(false));
            var folders = new List<string>();
            // A missing or non-array "folders" property yields an empty list rather than an error,
            // and non-string entries are skipped.
            if (doc.RootElement.TryGetProperty("folders", out var arr) && arr.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in arr.EnumerateArray())
                    if (item.ValueKind == JsonValueKind.String) folders.Add(item.GetString()!);
            }
            return folders;
        }

        private async Task<IReadOnlyList<RemoteFileInfo>> ListInternalAsync(string prefix, int maxKeys, CancellationToken ct)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, _authBase + "/api/backup/list");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            req.Content = new StringContent("{\"prefix\":" + J(prefix ?? "") + ",\"maxKeys\":" + maxKeys + "}", Encoding.UTF8, "application/json");
            using var resp = await _api.SendAsync(req, ct).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                string status = ((int)resp.StatusCode).ToString();
                string body = await SafeBody(resp).ConfigureAwait(false);
                throw new Exception("list " + status + ": " + body);
            }
            using var doc = JsonDocument.Parse(await resp.Content.ReadAsStringAsync().ConfigureAwait(false));
            var files = new List<RemoteFileInfo>();
            if (doc.RootElement.TryGetProperty("objects", out var arr) && arr.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in arr.EnumerateArray())
                {
                    string key = Str(item, "key");
                    // Name and Path both hold the full key, including any namespace prefix;
                    // S3SyncProvider strips that prefix from Path. LastModifiedUtc keeps its
                    // default value.
                    files.Add(new RemoteFileInfo { Name = key, Path = key, IsDirectory = false, Size = Num(item, "size"), ETag = Str(item, "eTag") });
                }
            }
            return files;
        }

        /// <summary>
        /// Takes the first property whose name matches case-insensitively and whose value is a
        /// string, so "url", "URL" and "Url" all match.
        /// </summary>
        private static string Str(JsonElement e, string name)
        {
            foreach (var prop in e.EnumerateObject())
            {
                if (string.Equals(prop.Name, name, StringComparison.OrdinalIgnoreCase) && prop.Value.ValueKind == JsonValueKind.String)
                    return prop.Value.GetString()!;
            }
            return "";
        }

        /// <summary>
        /// Returns 0 when the property is missing or not an integer that fits in an Int64.
        /// </summary>
        private static long Num(JsonElement e, string name)
        {
            foreach (var prop in e.EnumerateObject())
            {
                if (string.Equals(prop.Name, name, StringComparison.OrdinalIgnoreCase) && prop.Value.TryGetInt64(out long value))
                    return value;
            }
            return 0;
        }

        /// <summary>
        /// If the error body cannot be read, "" is returned, so the thrown exception still reports
        /// the status code.
        /// </summary>
        private static async Task<string> SafeBody(HttpResponseMessage r)
        {
            try { return await r.Content.ReadAsStringAsync().ConfigureAwait(false); }
            catch { return ""; }
        }

        // Minimal JSON string literal: escapes quotes and backslashes, drops control characters.
        private static string J(string s)
        {
            // For example, a"b becomes "a\"b", and a newline inside the input is dropped.
            var sb = new StringBuilder("\"");
            foreach (char ch in s ?? "")
            {
                if (ch == '"' || ch == '\\') sb.Append('\\').Append(ch);
                else if (ch >= ' ') sb.Append(ch);
            }
            return sb.Append('"').ToString();
        }
    }
}
