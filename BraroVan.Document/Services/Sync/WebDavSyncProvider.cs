using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Minimal WebDAV client (RFC 4918) built on HttpClient. Just enough WebDAV to allow
    /// PUT/GET/DELETE/PROPFIND/MKCOL.
    /// </summary>
    /// <remarks>
    /// Endpoint is a base URL like https://nas.example.com/webdav/ (trailing slash
    /// optional; added internally). All paths returned by ListAsync are paths *relative
    /// to the configured RootPath* for the user's share — callers never see the prefix.
    /// </remarks>
    public sealed class WebDavSyncProvider : ISyncProvider, ISyncPullSource
    {
        /// <summary>
        /// The client is held for the provider's lifetime and carries the Basic credentials as a
        /// default header, so every request sends them.
        /// </summary>
        private readonly HttpClient _http;
        private readonly Uri _baseUri;          // user's DAV mount (everything inside)
        private readonly string _rootPath;      // path inside _baseUri to publish under

        // Minimal PROPFIND body asking for the standard props we need.
        private const string PropfindAllpropBody =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>";

        public WebDavSyncProvider(string endpoint, string username, string password, string rootPath)
        {
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new System.ArgumentException("WebDAV endpoint required.");
            // Without the trailing slash, relative resolution in BuildUri would replace the last
            // segment of the endpoint instead of appending beneath it.
            if (!endpoint.EndsWith("/")) endpoint += "/";
            _baseUri = new Uri(endpoint, UriKind.Absolute);
            // A null or blank root becomes "/", which Join treats as no prefix at all.
            _rootPath = NormaliseFolder(rootPath ?? "");

            // Ten minutes allows large uploads and downloads; the cancellation token can still end
            // a call sooner.
            _http = new HttpClient { Timeout = System.TimeSpan.FromMinutes(10) };
            if (!string.IsNullOrEmpty(username))
            {
                // Basic auth is base64 of "user:password" in UTF-8; with an empty username no
                // Authorization header is sent.
                var cred = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password));
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", cred);
            }
            _http.DefaultRequestHeaders.UserAgent.ParseAdd("BraroVan-DocumentManager/1.0");
        }

        public async Task<(bool ok, string reason)> TestConnectionAsync(CancellationToken ct = default)
        {
            try
            {
                // A Depth 0 PROPFIND on the root checks reachability, credentials and the root
                // path in one request, without listing children.
                var req = new HttpRequestMessage(Propfind, BuildUri(_rootPath));
                req.Headers.Add("Depth", "0");
                req.Content = new StringContent(PropfindAllpropBody, Encoding.UTF8, "application/xml");
                using var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
                    .ConfigureAwait(false);

                // 207 Multi-Status is the canonical answer for a working DAV endpoint.
                if (resp.StatusCode == (HttpStatusCode)207)
                    return (true, "OK (207 Multi-Status)");
                // Some endpoints return 200 for root PROPFIND — accept that too.
                if (resp.StatusCode == HttpStatusCode.OK)
                    return (true, "OK (200; non-WebDAV-Multistatus but reachable)");
                if (resp.StatusCode == HttpStatusCode.Unauthorized)
                    return (false, "Unauthorized — check credentials.");
                if (resp.StatusCode == HttpStatusCode.NotFound)
                    return (false, "Root path not found — check endpoint + root path.");
                return (false, $"HTTP {(int)resp.StatusCode} {resp.ReasonPhrase}");
            }
            catch (System.Exception ex)
            {
                // Any exception becomes a failed result with the innermost message, so the caller
                // can show it without catching.
                return (false, ex.GetBaseException().Message);
            }
        }

        public async Task<string?> UploadAsync(string remotePath, Stream content, string? contentHash,
            CancellationToken ct = default)
        {
            // The remote path is normalised to a leading-slash file path and then placed under the
            // root, e.g. root "/docs/" and "a\b.docx" give "/docs/a/b.docx".
            string target = Join(_rootPath, NormaliseFile(remotePath));

            // Ensure the parent folder exists first (MKCOL the leaf chain).
            await EnsureParentExistsAsync(target, ct).ConfigureAwait(false);

            using var req = new HttpRequestMessage(HttpMethod.Put, BuildUri(target));
            req.Content = new StreamContent(content);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            // If-Match for ETag-based conditional PUT — servers that honour If-Match
            // will return 412 if the file changed since our last GET. We don't pass it
            // here because the orchestrator handles the conflict logic itself; passing
            // it would block legit overwrites when the user deliberately promotes.

            using var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
                .ConfigureAwait(false);
            // Standard WebDAV: PUT returns 201 (created) or 204 (replaced).
            // Anything not in the success family is a hard error.
            int sc = (int)resp.StatusCode;
            // Some servers answer 200 rather than 201 or 204, so 200 is accepted as success as
            // well.
            if (sc != 200 && sc != 201 && sc != 204)
                throw new HttpRequestException($"PUT {target} failed: {(int)resp.StatusCode} {resp.ReasonPhrase}");

            // When the PUT response has no ETag, a separate PROPFIND fetches it; a null result
            // means the tag could not be read.
            if (resp.Headers.ETag != null)
                return resp.Headers.ETag.Tag;
            return await GetEtagInternalAsync(target, ct).ConfigureAwait(false);
        }

        public Task<string?> GetEtagAsync(string remotePath, CancellationToken ct = default)
        {
            // GetEtagAsync resolves paths exactly as UploadAsync does, so both read the same
            // resource.
            string target = Join(_rootPath, NormaliseFile(remotePath));
            return GetEtagInternalAsync(target, ct);
        }

        private async Task<string?> GetEtagInternalAsync(string target, CancellationToken ct)
        {
            try
            {
                var req = new HttpRequestMessage(Propfind, BuildUri(target));
                req.Headers.Add("Depth", "0");
                req.Content = new StringContent(PropfindAllpropBody, Encoding.UTF8, "application/xml");
                using var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
                    .ConfigureAwait(false);
                // Anything other than 207, including 404 or an exception, yields null instead of
                // an error.
                if (resp.StatusCode != (HttpStatusCode)207) return null;
                string xml = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                return ExtractSelfEtag(xml);
            }
            catch (System.Exception) { return null; }
        }

        private static string? ExtractSelfEtag(string xml)
        {
            try
            {
                var dav = XNamespace.Get("DAV:");
                var doc = XDocument.Parse(xml);
                // Only the first response is read; with Depth 0 it describes the resource itself.
                var first = doc.Descendants(dav + "response").FirstOrDefault();
                return first?.Element(dav + "propstat")?.Element(dav + "prop")?.Element(dav + "getetag")?.Value;
            }
            catch { return null; }
        }

        public async Task<Stream?> DownloadAsync(string remotePath, CancellationToken ct = default)
        {
            string target = Join(_rootPath, NormaliseFile(remotePath));
            // The body is buffered in memory so the caller gets a seekable stream and the response
            // is released before returning.
            var resp = await _http.GetAsync(BuildUri(target), HttpCompletionOption.ResponseHeadersRead, ct)
                .ConfigureAwait(false);
            // A missing file gives null; other non-success statuses throw here, before any buffering.
            if (resp.StatusCode == HttpStatusCode.NotFound) { resp.Dispose(); return null; }
            resp.EnsureSuccessStatusCode();
            var ms = new MemoryStream();
            await resp.Content.CopyToAsync(ms).ConfigureAwait(false);
            ms.Position = 0;
            resp.Dispose();
            return ms;
        }

        public async Task DeleteAsync(string remotePath, CancellationToken ct = default)
        {
            string target = Join(_rootPath, NormaliseFile(remotePath));
            using var resp = await _http.DeleteAsync(BuildUri(target), ct).ConfigureAwait(false);
            int sc = (int)resp.StatusCode;
            // DELETE treats 404 as done, so repeating a delete never fails.
            if (sc == 404) return;                       // already gone — idempotent
            if (sc == 200 || sc == (int)HttpStatusCode.Accepted || sc == (int)HttpStatusCode.NoContent) return;
            throw new HttpRequestException($"DELETE {target} failed: {(int)resp.StatusCode} {resp.ReasonPhrase}");
        }

        public async Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string remoteFolder,
            CancellationToken ct = default)
        {
            // A null folder lists the root itself.
            string target = Join(_rootPath, NormaliseFolder(remoteFolder ?? ""));
            var req = new HttpRequestMessage(Propfind, BuildUri(target));
            req.Headers.Add("Depth", "1");
            req.Content = new StringContent(PropfindAllpropBody, Encoding.UTF8, "application/xml");
            using var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
                .ConfigureAwait(false);
            if (resp.StatusCode != (HttpStatusCode)207)
                throw new HttpRequestException($"PROPFIND {target} failed: {(int)resp.StatusCode} {resp.ReasonPhrase}");
            string xml = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The listed folder is passed in so its own entry can be recognised and skipped; hrefs
            // are made relative to the root, as ListAsync promises.
            return ParsePropfind(xml, NormaliseFolder(remoteFolder ?? ""),
                Uri.UnescapeDataString(BuildUri(_rootPath).AbsolutePath).TrimEnd('/'));
        }

        // ------------------------------------------------------------------ plumbing

        private Uri BuildUri(string pathFromRoot)
        {
            // Encode each segment separately so spaces/unicode work without us
            // having to know what's already percent-encoded.
            var segments = pathFromRoot.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Empty segments are dropped, so doubled or leading slashes collapse into one
            // separator.
            var sb = new StringBuilder();
            foreach (var s in segments)
            {
                sb.Append('/').Append(Uri.EscapeDataString(s));
            }
            // Folder-with-trailing-slash semantics: if original ended with '/', preserve it.
            if (pathFromRoot.EndsWith("/")) sb.Append('/');
            // The leading slash is trimmed so the path resolves relative to the endpoint and not
            // to the host root.
            return new Uri(_baseUri, sb.ToString().TrimStart('/'));
        }

        private async Task EnsureParentExistsAsync(string target, CancellationToken ct)
        {
            // Walk up the path, MKCOL each missing parent in turn.
            var parts = target.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            // With one part there are no parents, and the loop below does nothing.
            if (parts.Length == 0) return;
            var sb = new StringBuilder();
            for (int i = 0; i < parts.Length - 1; i++)
            {
                // Each pass extends the prefix by one segment, e.g. "/docs/a/b.docx" sends MKCOL
                // for "/docs" and then "/docs/a"; the file segment itself is skipped.
                sb.Append('/').Append(parts[i]);
                var folder = sb.ToString();
                using var req = new HttpRequestMessage(Mkcol, BuildUri(folder));
                using var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
                    .ConfigureAwait(false);
                int sc = (int)resp.StatusCode;
                // 201 = created; 405/301/409 = already exists (Synology variations); 200 unlikely.
                if (sc == 201) continue;
                // Other statuses are ignored on purpose; a genuine failure shows up when the PUT
                // runs.
                if (sc == 405 || sc == 301 || sc == 409) continue;
                // Don't bail out on other codes — upload may still succeed if the folder
                // was already there for a different reason. Real failure surfaces on PUT.
            }
        }

        private static List<RemoteFileInfo> ParsePropfind(string xml, string targetPath, string rootAbs)
        {
            var list = new List<RemoteFileInfo>();
            try
            {
                XNamespace dav = XNamespace.Get("DAV:");
                var doc = XDocument.Parse(xml);
                foreach (var response in doc.Descendants(dav + "response"))
                {
                    // The href is unescaped before comparing it and storing it as Path, so names
                    // come back decoded. A server-absolute href ("/dav/root/a/b.txt", or a full
                    // URL) becomes root-relative ("/a/b.txt").
                    string href = response.Element(dav + "href")?.Value ?? "";
                    if (Uri.TryCreate(href, UriKind.Absolute, out var abs) && abs.Scheme.StartsWith("http")) href = abs.AbsolutePath;
                    href = Uri.UnescapeDataString(href);
                    if (href.StartsWith(rootAbs + "/", System.StringComparison.Ordinal)) href = href.Substring(rootAbs.Length);
                    // Skip the folder itself (first response is the Depth:0/self entry on most servers).
                    if (string.Equals(TrimQuery(href).TrimEnd('/'),
                                      TrimQuery(targetPath).TrimEnd('/'),
                                      System.StringComparison.OrdinalIgnoreCase))
                        continue;
                    var prop = response.Element(dav + "propstat")?.Element(dav + "prop");
                    bool isDir = prop?.Element(dav + "resourcetype")?.Element(dav + "collection") != null;
                    long.TryParse(prop?.Element(dav + "getcontentlength")?.Value, out long size);
                    string? etag = prop?.Element(dav + "getetag")?.Value;
                    string? lm = prop?.Element(dav + "getlastmodified")?.Value;
                    DateTime modUtc = DateTime.MinValue;
                    // An unparseable or missing date leaves MinValue; a missing length leaves size
                    // 0.
                    if (System.DateTime.TryParse(lm, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var t)) modUtc = t.ToUniversalTime();
                    string name = href.TrimEnd('/');
                    int slash = name.LastIndexOf('/');
                    // The name is the last segment with any trailing slash removed, so folders get
                    // a name too.
                    if (slash >= 0) name = name.Substring(slash + 1);
                    list.Add(new RemoteFileInfo
                    {
                        Name = name,
                        Path = href.TrimEnd('/'),
                        Size = size,
                        IsDirectory = isDir,
                        ETag = etag,
                        LastModifiedUtc = modUtc,
                    });
                }
            }
            catch (System.Exception) { /* swallow, return whatever we parsed */ }
            // A parse failure part way returns the entries gathered before it, not an error.
            return list;
        }

        private static string TrimQuery(string s)
        {
            int q = s.IndexOf('?');
            return q < 0 ? s : s.Substring(0, q);
        }

        private static string NormaliseFolder(string raw)
        {
            // Folders always start and end with "/", e.g. "a\b" becomes "/a/b/".
            if (string.IsNullOrWhiteSpace(raw)) return "/";
            string s = raw.Replace('\\', '/');
            if (!s.StartsWith("/")) s = "/" + s;
            if (!s.EndsWith("/")) s += "/";
            return s;
        }

        private static string NormaliseFile(string raw)
        {
            // Files get a leading "/" and lose trailing slashes; blank input becomes "/".
            if (string.IsNullOrWhiteSpace(raw)) return "/";
            string s = raw.Replace('\\', '/').TrimEnd('/');
            if (!s.StartsWith("/")) s = "/" + s;
            return s;
        }

        private static string Join(string folder, string file)
        {
            // A root of "/" adds no prefix, so the file path is used unchanged.
            if (string.IsNullOrEmpty(folder) || folder == "/") return file;
            return folder.TrimEnd('/') + (file.StartsWith("/") ? file : "/" + file);
        }

        private static readonly HttpMethod Propfind = new HttpMethod("PROPFIND");
        private static readonly HttpMethod Mkcol = new HttpMethod("MKCOL");
    }
}
