using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using BelmeTra.Common.Settings;

namespace BraroVan.License;

/// <summary>
/// Asks the licence server (GET {getinfo}/api/entitlements, first relay that answers) what the stored
/// API key is entitled to and stores exactly what it grants. A refusal or an unreachable server leaves
/// the stored licence as it is.
/// </summary>
internal static class LicenseRefreshService
{
    private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>The server's reason for the last refusal or failure; null after a granted refresh.</summary>
    public static string LastError { get; private set; }

    /// <summary>True when a server answered with a licence and it was stored.</summary>
    public static async Task<bool> RunAsync(List<string> getInfoUrls, CancellationToken ct)
    {
        var store = new LicenseStore();
        store.Load();
        LastError = string.IsNullOrEmpty(store.ApiKey) ? "No API key." : "No licence server answered.";
        if (getInfoUrls == null || string.IsNullOrEmpty(store.ApiKey)) return false;
        string token = null;
        try { var s = BelmeTraSettings.Load(); if (s.HasValidToken) token = s.AccessToken; } catch { }

        foreach (string u in getInfoUrls)
        {
            if (string.IsNullOrWhiteSpace(u)) continue;
            string url = (u.IndexOf('?') >= 0 ? u.Substring(0, u.IndexOf('?')) : u).TrimEnd('/') + "/api/entitlements";
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Get, url);
                req.Headers.Add("X-Api-Key", store.ApiKey);
                if (token != null) req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
                string text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                JsonNode node = null;
                try { node = JsonNode.Parse(text); } catch { }
                if (!resp.IsSuccessStatusCode || node == null)
                {
                    LastError = (string)node?["error"] ?? ((int)resp.StatusCode + " " + resp.ReasonPhrase);
                    if ((int)resp.StatusCode >= 500) continue;
                    return false;
                }
                store.Entitlements = (node["entitlements"] as JsonArray)?.Select(e => (string)e).Where(e => !string.IsNullOrEmpty(e)).ToList() ?? new List<string>();
                store.ExpiresAtRaw = (string)node["expiresAt"];
                LastError = null;
                return store.Save();
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                LastError = ex.Message;
            }
        }
        return false;
    }
}
