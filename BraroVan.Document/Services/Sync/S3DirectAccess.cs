#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Storage access straight to an S3-compatible endpoint with the operator's keys: path-style
    /// URLs (endpoint/bucket/key), every request signed with AWS Signature V4 (HMAC-SHA256).
    /// </summary>
    internal sealed class S3DirectAccess : IS3Access, IDisposable
    {
        private const string UnsignedPayload = "UNSIGNED-PAYLOAD";
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        private readonly Uri _endpoint;
        private readonly string _region, _bucket, _accessKey, _secretKey;

        public S3DirectAccess(string endpoint, string region, string bucket, string accessKey, string secretKey)
        {
            _endpoint = new Uri((endpoint ?? "").Trim().TrimEnd('/') + "/", UriKind.Absolute);
            // An empty region signs as us-east-1, which S3-compatible servers accept as the default.
            _region = string.IsNullOrWhiteSpace(region) ? "us-east-1" : region.Trim();
            _bucket = (bucket ?? "").Trim();
            _accessKey = accessKey ?? "";
            _secretKey = secretKey ?? "";
        }

        public async Task<(bool ok, string reason)> TestAsync(string prefix, CancellationToken ct)
        {
            try
            {
                // A one-key listing proves the endpoint, the bucket and the keys in one request.
                await ListPageAsync(prefix, null, 1, null, ct).ConfigureAwait(false);
                return (true, "Connected (bucket " + _bucket + ").");
            }
            catch (Exception ex) { return (false, ex.GetBaseException().Message); }
        }

        public async Task<string?> PutAsync(string key, Stream content, long length, CancellationToken ct)
        {
            var body = new StreamContent(content);
            if (length >= 0) body.Headers.ContentLength = length;
            using var resp = await SendAsync(HttpMethod.Put, key, null, body, HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false);
            await EnsureOk(resp).ConfigureAwait(false);
            return resp.Headers.ETag?.Tag?.Trim('"');
        }

        public async Task<Stream?> GetAsync(string key, CancellationToken ct)
        {
            // The response stays open; the caller owns it through the returned stream.
            var resp = await SendAsync(HttpMethod.Get, key, null, null, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound) { resp.Dispose(); return null; }
            await EnsureOk(resp).ConfigureAwait(false);
            return await resp.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public async Task DeleteAsync(string key, CancellationToken ct)
        {
            using var resp = await SendAsync(HttpMethod.Delete, key, null, null, HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false);
            if (resp.StatusCode != HttpStatusCode.NotFound) await EnsureOk(resp).ConfigureAwait(false);
        }

        public async Task<string?> HeadEtagAsync(string key, CancellationToken ct)
        {
            using var resp = await SendAsync(HttpMethod.Head, key, null, null, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            await EnsureOk(resp).ConfigureAwait(false);
            return resp.Headers.ETag?.Tag?.Trim('"');
        }

        public async Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string prefix, CancellationToken ct)
        {
            var files = new List<RemoteFileInfo>();
            string? token = null;
            do
            {
                var page = await ListPageAsync(prefix, null, 1000, token, ct).ConfigureAwait(false);
                // Keys are flat, so every entry is a file; Name and Path both hold the key.
                foreach (var c in Elements(page, "Contents"))
                {
                    string key = Value(c, "Key");
                    long.TryParse(Value(c, "Size"), out long size);
                    DateTime.TryParse(Value(c, "LastModified"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var mod);
                    files.Add(new RemoteFileInfo { Name = key, Path = key, Size = size, ETag = Value(c, "ETag").Trim('"'), LastModifiedUtc = mod });
                }
                token = Value(page.Root!, "IsTruncated") == "true" ? Value(page.Root!, "NextContinuationToken") : null;
            } while (!string.IsNullOrEmpty(token));
            return files;
        }

        /// <summary>The names of the folders directly below the prefix (for a user's prefix: the device ids).</summary>
        public async Task<IReadOnlyList<string>> ListFoldersAsync(string prefix, CancellationToken ct)
        {
            var page = await ListPageAsync(prefix, "/", 1000, null, ct).ConfigureAwait(false);
            return Elements(page, "CommonPrefixes")
                .Select(p => Value(p, "Prefix").Substring((prefix ?? "").Length).TrimEnd('/'))
                .Where(n => n.Length > 0).ToList();
        }

        public void Dispose() => _http.Dispose();

        // ------------------------------------------------------------------ plumbing

        private async Task<XDocument> ListPageAsync(string prefix, string? delimiter, int maxKeys, string? token, CancellationToken ct)
        {
            var q = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                ["list-type"] = "2", ["prefix"] = prefix ?? "", ["max-keys"] = maxKeys.ToString(CultureInfo.InvariantCulture),
            };
            if (delimiter != null) q["delimiter"] = delimiter;
            if (token != null) q["continuation-token"] = token;
            using var resp = await SendAsync(HttpMethod.Get, "", q, null, HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false);
            await EnsureOk(resp).ConfigureAwait(false);
            return XDocument.Parse(await resp.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        private static IEnumerable<XElement> Elements(XDocument doc, string name)
            => doc.Root!.Elements().Where(e => e.Name.LocalName == name);

        private static string Value(XElement e, string name)
            => e.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value ?? "";

        private static async Task EnsureOk(HttpResponseMessage resp)
        {
            if (resp.IsSuccessStatusCode) return;
            string body = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            throw new HttpRequestException("S3 " + (int)resp.StatusCode + " " + resp.ReasonPhrase + ": " + body);
        }

        /// <summary>
        /// Builds the path-style request for a key (or the bucket itself for an empty key) and signs
        /// it: canonical request, string to sign and a key derived from date, region and service.
        /// </summary>
        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string key, IDictionary<string, string>? query,
            HttpContent? content, HttpCompletionOption completion, CancellationToken ct)
        {
            string path = _endpoint.AbsolutePath + Enc(_bucket) + (key.Length > 0 ? "/" + string.Join("/", key.Split('/').Select(Enc)) : "/");
            string qs = query == null ? "" : string.Join("&", query.Select(kv => Enc(kv.Key) + "=" + Enc(kv.Value)));
            var uri = new Uri(_endpoint, path + (qs.Length > 0 ? "?" + qs : ""));
            var req = new HttpRequestMessage(method, uri) { Content = content };

            DateTime now = DateTime.UtcNow;
            string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            string day = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
            req.Headers.Add("x-amz-date", amzDate);
            req.Headers.Add("x-amz-content-sha256", UnsignedPayload);

            const string signedHeaders = "host;x-amz-content-sha256;x-amz-date";
            // The path is signed as it goes on the wire (the Uri may have unescaped some characters).
            string canonical = method.Method + "\n" + uri.AbsolutePath + "\n" + qs + "\n" +
                "host:" + host + "\nx-amz-content-sha256:" + UnsignedPayload + "\nx-amz-date:" + amzDate + "\n\n" +
                signedHeaders + "\n" + UnsignedPayload;
            string scope = day + "/" + _region + "/s3/aws4_request";
            string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(Sha256(Encoding.UTF8.GetBytes(canonical)));
            byte[] k = Hmac(Encoding.UTF8.GetBytes("AWS4" + _secretKey), day);
            k = Hmac(Hmac(Hmac(k, _region), "s3"), "aws4_request");
            req.Headers.TryAddWithoutValidation("Authorization", "AWS4-HMAC-SHA256 Credential=" + _accessKey + "/" + scope +
                ", SignedHeaders=" + signedHeaders + ", Signature=" + Hex(Hmac(k, toSign)));
            return _http.SendAsync(req, completion, ct);
        }

        // RFC 3986 encoding, as SigV4 wants for path segments and query parts.
        private static string Enc(string s) => Uri.EscapeDataString(s ?? "");

        private static byte[] Hmac(byte[] key, string data)
        {
            using var h = new HMACSHA256(key);
            return h.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        private static byte[] Sha256(byte[] data)
        {
            using var h = SHA256.Create();
            return h.ComputeHash(data);
        }

        private static string Hex(byte[] b) => string.Concat(b.Select(x => x.ToString("x2")));
    }
}
