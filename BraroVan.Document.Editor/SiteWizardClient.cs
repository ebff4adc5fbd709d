/*
 * An HTTP client for a site-building API. Base URLs and a bearer token are read once from settings
 * when it is constructed. The ids chain through the calls: EnsureProjectAsync gives the project id
 * for CreateSiteAsync, whose site id feeds CreatePageAsync, and both feed GenerateLayoutAsync,
 * PublishPreviewAsync and FulfillDomainAsync. Failures are reported in different ways per call:
 * project, site, page and domain-check calls throw InvalidOperationException with a readable
 * message, layout generation returns a result object, preview publishing returns null, and domain
 * fulfilment returns a status pair.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BelmeTra.Common.Settings;

namespace BraroVan.Document.Editor
{
    internal sealed class SiteWizardClient : IDisposable
    {
        /// <summary>
        /// A single HttpClient serves every call for this object's lifetime and is released by
        /// Dispose.
        /// </summary>
        private readonly HttpClient _http;
        private readonly string _base;
        private readonly string _appBase;
        private readonly string _store;

        public SiteWizardClient()
        {
            BelmeTraSettings settings = SafeLoadSettings();
            // Trailing slashes are removed so that paths starting with "/" join with a single
            // slash. Missing settings leave an empty base, which makes IsConfigured false.
            _base = (settings?.ApiBaseUrl ?? "").TrimEnd('/');
            _appBase = (settings?.AuthAppUrl ?? "").TrimEnd('/');
            _store = NormalizeStore(settings?.StoreUrl);
            _http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
            // The token is captured only here, so a later change to the settings is not seen by
            // this instance.
            if (settings != null && !string.IsNullOrWhiteSpace(settings.AccessToken))
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.AccessToken);
        }

        /// <summary>The API base URL (base for /api/* calls) that was used. Exposed so the UI can show it.</summary>
        public string BaseUrl => _base;
        /// <summary>The app site's base URL (base for authenticated page URLs).</summary>
        public string AppBaseUrl => _appBase;
        /// <summary>The store website URL (domains and hosting).</summary>
        public string StoreUrl => _store;

        /// <summary>The store's domain-search URL for a name, or null when no store URL is set.</summary>
        public string BuildDomainBuyUrl(string fqdn) =>
            string.IsNullOrEmpty(_store) ? null : _store + "/search?q=" + Uri.EscapeDataString((fqdn ?? "").Trim());

        private static string NormalizeStore(string url)
        {
            string s = (url ?? "").Trim();
            if (s.Length == 0) return "";
            if (!s.Contains("://")) s = "https://" + s;
            return s.TrimEnd('/');
        }

        /// <summary>
        /// Requires both an API base and a bearer token.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrWhiteSpace(_base) && _http.DefaultRequestHeaders.Authorization != null;

        private static BelmeTraSettings SafeLoadSettings()
        {
            // Any failure to load gives null, and the constructor then falls back to empty URLs
            // and no token.
            try { return BelmeTraSettings.Load(null); } catch { return null; }
        }

        /// <summary>Returns the first existing project's id, or creates a default project the first time.</summary>
        public async Task<int> EnsureProjectAsync(string name, CancellationToken ct)
        {
            // A successful array response returns the first element's id; for example,
            // [{"id":7},...] yields 7. A failed request, an empty array or a non-integer id falls
            // through to creating a project.
            using (HttpResponseMessage resp = await _http.GetAsync(_base + "/api/projects", ct))
            {
                if (resp.IsSuccessStatusCode)
                {
                    JsonElement root = JsonDocument.Parse(await resp.Content.ReadAsStringAsync()).RootElement;
                    if (root.ValueKind == JsonValueKind.Array && root.GetArrayLength() > 0 &&
                        root[0].TryGetProperty("id", out JsonElement idEl) && idEl.ValueKind == JsonValueKind.Number &&
                        idEl.TryGetInt32(out int id))
                        return id;
                }
            }

            var body = new { name, description = (string)null, organandType = "" };
            using (HttpResponseMessage resp = await _http.PostAsync(_base + "/api/projects", JsonContent(body), ct))
            {
                if (!resp.IsSuccessStatusCode)
                {
                    string err = await resp.Content.ReadAsStringAsync();
                    throw new InvalidOperationException(FriendlyHttpError(resp, err, path: "/api/projects"));
                }
                // The id is read as a long and cast to int to match the return type.
                return (int)GetLong(await ReadJsonAsync(resp, ct), "id");
            }
        }

        public async Task<long> CreateSiteAsync(string name, string description, string domain, int projectId, CancellationToken ct)
        {
            // A blank domain is sent as JSON null.
            var body = new { name, description, domain = string.IsNullOrWhiteSpace(domain) ? null : domain, projectId };
            // PostAsync has already thrown for any non-success status, so only successful
            // responses reach GetLong.
            using (HttpResponseMessage resp = await PostAsync("/api/sites", body, ct))
                return GetLong(await ReadJsonAsync(resp, ct), "id");
        }

        public async Task<long> CreatePageAsync(long siteId, string pageName, string slug, CancellationToken ct)
        {
            var body = new { name = pageName, slug, content = "" };
            using (HttpResponseMessage resp = await PostAsync($"/api/sites/{siteId}/pages", body, ct))
                return GetLong(await ReadJsonAsync(resp, ct), "id");
        }

        public async Task<GenerateResult> GenerateLayoutAsync(long siteId, long pageId, string prompt, CancellationToken ct)
        {
            // Asks for a single generation pass for the given page.
            var body = new { prompt, pageId, maxIterations = 1 };
            using (HttpResponseMessage resp = await _http.PostAsync(_base + $"/api/sites/{siteId}/layout/generate", JsonContent(body), ct))
            {
                string body2 = await resp.Content.ReadAsStringAsync();
                JsonElement root;
                // Cloning lets the element outlive the parsed document. A body that is not JSON
                // becomes a failure built from the status code and a body excerpt.
                try { root = JsonDocument.Parse(body2).RootElement.Clone(); }
                catch { return new GenerateResult { Success = false, Error = FriendlyHttpError(resp, body2) }; }

                bool success = root.TryGetProperty("success", out JsonElement succ) && succ.ValueKind == JsonValueKind.True;
                // Success needs both a 2xx status and "success": true. The server's own "error"
                // string is preferred over the generic message.
                if (!resp.IsSuccessStatusCode || !success)
                {
                    string error = root.TryGetProperty("error", out JsonElement errEl) && errEl.ValueKind == JsonValueKind.String ? errEl.GetString() : FriendlyHttpError(resp, body2);
                    return new GenerateResult { Success = false, Error = error };
                }
                return new GenerateResult { Success = true, Raw = root };
            }
        }

        /// <summary>Publish the page to a preview domain (draft=true) and return the live preview URL, or null on failure.</summary>
        public async Task<string> PublishPreviewAsync(long siteId, string domain, CancellationToken ct)
        {
            // With no domain the method returns null without sending a request.
            if (string.IsNullOrWhiteSpace(domain)) return null;
            var body = new { version = 0, draft = true, domain };
            try
            {
                using (HttpResponseMessage resp = await _http.PostAsync(_base + $"/api/sites/{siteId}/publish", JsonContent(body), ct))
                {
                    if (!resp.IsSuccessStatusCode) return null;
                    JsonElement root = await ReadJsonAsync(resp, ct);
                    if (root.TryGetProperty("previewUrl", out JsonElement url) && url.ValueKind == JsonValueKind.String)
                        return url.GetString();
                }
            }
            catch { /* preview is best-effort */ }
            return null;
        }

        /// <summary>Fulfil a pending domain purchase. Returns (status, message).</summary>
        public async Task<(string status, string message)> FulfillDomainAsync(long siteId, string domain, CancellationToken ct)
        {
            var body = new { siteId, domain };
            using (HttpResponseMessage resp = await _http.PostAsync(_base + "/api/domains/fulfill", JsonContent(body), ct))
            {
                string text = await resp.Content.ReadAsStringAsync();
                string status = "";
                string message = "";
                try
                {
                    JsonElement root = JsonDocument.Parse(text).RootElement;
                    if (root.TryGetProperty("status", out JsonElement st) && st.ValueKind == JsonValueKind.String) status = st.GetString();
                    if (root.TryGetProperty("message", out JsonElement m) && m.ValueKind == JsonValueKind.String) message = m.GetString();
                }
                catch { /* non-JSON response */ }
                // When the body has no status, 2xx maps to "Registered" and anything else to
                // "Error". The message falls back to the generic text even on success; an empty
                // 200 body gives "Server error 200.".
                if (string.IsNullOrEmpty(status)) status = resp.IsSuccessStatusCode ? "Registered" : "Error";
                if (string.IsNullOrEmpty(message)) message = FriendlyHttpError(resp, text);
                return (status, message);
            }
        }

        public async Task<List<DomainOption>> CheckDomainAsync(string name, CancellationToken ct)
        {
            var list = new List<DomainOption>();
            string trimmed = (name ?? "").Trim();
            // A blank name returns an empty list without calling the server.
            if (trimmed.Length == 0) return list;

            string url = _base + "/api/domains/check-availability?domainName=" + Uri.EscapeDataString(trimmed);
            using (HttpResponseMessage resp = await _http.GetAsync(url, ct))
            {
                if (!resp.IsSuccessStatusCode)
                {
                    string err = await resp.Content.ReadAsStringAsync();
                    throw new InvalidOperationException(FriendlyHttpError(resp, err, path: "/api/domains/check-availability"));
                }
                JsonElement root = await ReadJsonAsync(resp, ct);
                // Expects an object keyed by domain name. For example,
                // {"a.com":{"status":"Available","price":12.5}} gives Fqdn "a.com", Available true
                // (compared case-insensitively) and Price 12.5. A non-object root gives an empty
                // list.
                if (root.ValueKind == JsonValueKind.Object)
                {
                    foreach (JsonProperty prop in root.EnumerateObject())
                    {
                        string status = prop.Value.TryGetProperty("status", out JsonElement s) && s.ValueKind == JsonValueKind.String ? s.GetString() : "";
                        decimal? price = null;
                        if (prop.Value.TryGetProperty("price", out JsonElement p) && p.ValueKind == JsonValueKind.Number && p.TryGetDecimal(out decimal d))
                            price = d;
                        list.Add(new DomainOption { Fqdn = prop.Name, Available = string.Equals(status, "available", StringComparison.OrdinalIgnoreCase), Price = price });
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// On success the response is returned for the caller to dispose. On failure it is disposed
        /// here and the exception message carries the path and body but no status code, because
        /// null is passed as the response.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync(string path, object body, CancellationToken ct)
        {
            HttpResponseMessage resp = await _http.PostAsync(_base + path, JsonContent(body), ct);
            if (!resp.IsSuccessStatusCode)
            {
                string err = await resp.Content.ReadAsStringAsync();
                resp.Dispose();
                throw new InvalidOperationException(FriendlyHttpError(null, err, path: path));
            }
            return resp;
        }

        /// <summary>
        /// Serializes with default options, so the anonymous object's member names are sent exactly
        /// as written.
        /// </summary>
        private static StringContent JsonContent(object body) =>
            new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

        /// <summary>
        /// Clone copies the root out so it stays usable after the parsed document is released.
        /// </summary>
        private static async Task<JsonElement> ReadJsonAsync(HttpResponseMessage resp, CancellationToken ct) =>
            JsonDocument.Parse(await resp.Content.ReadAsStringAsync()).RootElement.Clone();

        /// <summary>
        /// Accepts only an object whose property is an integral number that fits in a long.
        /// Anything else throws with the property name in the message.
        /// </summary>
        private static long GetLong(JsonElement root, string prop)
        {
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty(prop, out JsonElement el) &&
                el.ValueKind == JsonValueKind.Number && el.TryGetInt64(out long v))
                return v;
            throw new InvalidOperationException("Server response did not contain '" + prop + "'.");
        }

        // Builds a readable message from a failed response: status code, path and the start of the body.
        private static string FriendlyHttpError(HttpResponseMessage resp, string body, int expectedArray = 0, string path = null)
        {
            string statusCode = resp != null ? ((int)resp.StatusCode).ToString() : "";
            string trimmed = string.IsNullOrWhiteSpace(body) ? "" : body.Trim();
            // Bodies longer than 300 characters are cut to 300 followed by an ellipsis.
            if (trimmed.Length > 300) trimmed = trimmed.Substring(0, 300) + "…";
            string where = path != null ? " (" + path + ")" : "";
            // The final Trim drops the trailing space left when the body is empty.
            return $"Server error {statusCode}{where}. {trimmed}".Trim();
        }

        public void Dispose() => _http.Dispose();
    }

    /// <summary>
    /// Raw is set only on success, from the cloned root. On failure only Error is filled.
    /// </summary>
    internal sealed class GenerateResult
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public JsonElement Raw { get; set; }
    }

    internal sealed class DomainOption
    {
        public string Fqdn { get; set; }
        public bool Available { get; set; }
        /// <summary>
        /// Null when the price is missing or not a decimal number.
        /// </summary>
        public decimal? Price { get; set; }
    }
}
