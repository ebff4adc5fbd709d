using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BelmeTra.Common.Api;

/// <summary>
/// Client of the sign-in and licence service at <c>BelmeTraSettings.AuthApiUrl</c>: account sign-in
/// (bearer token), the account's licence API key, trials and entitlement diagnostics. Licence calls
/// identify themselves with the API key in the <c>X-Api-Key</c> header.
/// </summary>
public sealed class AuthApiClient : IDisposable
{
    private static readonly JsonSerializerOptions _json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    };

    private readonly HttpClient _http;

    public AuthApiClient(string baseUrl)
    {
        _http = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/"), Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>The server's reason for the last refused or failed trial; null before any trial call.</summary>
    public string? LastTrialReason { get; private set; }

    /// <summary>Signs the account in; a refusal throws <see cref="BelmeTraApiException"/> with the server's status.</summary>
    public async Task<AuthLoginResult> LoginAsync(string userName, string password, CancellationToken ct = default)
    {
        string body = JsonSerializer.Serialize(new { userName, password }, _json);
        using var resp = await _http.PostAsync("api/auth/login", new StringContent(body, Encoding.UTF8, "application/json"), ct).ConfigureAwait(false);
        string text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!resp.IsSuccessStatusCode)
            throw new BelmeTraApiException(ErrorText(text) ?? resp.ReasonPhrase ?? resp.StatusCode.ToString(), resp.StatusCode);
        return JsonSerializer.Deserialize<AuthLoginResult>(text, _json)!;
    }

    /// <summary>The licence API key of the signed-in account, or null when the server gives none.</summary>
    public async Task<string?> GetApiKeyAsync(string accessToken, CancellationToken ct)
    {
        using var req = new HttpRequestMessage(HttpMethod.Get, "api/auth/apikey");
        req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
        if (!resp.IsSuccessStatusCode) return null;
        return (string?)JsonNode.Parse(await resp.Content.ReadAsStringAsync().ConfigureAwait(false))?["apiKey"];
    }

    /// <summary>
    /// Asks for a trial of <paramref name="feature"/>. True only when the server says it started;
    /// otherwise <see cref="LastTrialReason"/> holds why not.
    /// </summary>
    public async Task<bool> StartTrialAsync(string apiKey, string feature, CancellationToken ct)
    {
        using var resp = await SendWithKeyAsync("api/entitlements/trial", apiKey, new { feature }, ct).ConfigureAwait(false);
        string text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        JsonNode? node = null;
        try { node = JsonNode.Parse(text); } catch { }
        bool started = resp.IsSuccessStatusCode && node?["started"]?.GetValue<bool>() == true;
        LastTrialReason = (string?)node?["reason"] ?? (started ? null : ((int)resp.StatusCode + " " + resp.ReasonPhrase));
        return started;
    }

    /// <summary>Sends an entitlement trace to the server for support; a refusal throws.</summary>
    public async Task UploadEntitlementDiagAsync(string correlationId, string apiKey, string summary, string text, CancellationToken ct)
    {
        using var resp = await SendWithKeyAsync("api/entitlements/diag", apiKey, new { correlationId, summary, text }, ct).ConfigureAwait(false);
        if (!resp.IsSuccessStatusCode)
            throw new BelmeTraApiException(resp.ReasonPhrase ?? resp.StatusCode.ToString(), resp.StatusCode);
    }

    private Task<HttpResponseMessage> SendWithKeyAsync(string url, string apiKey, object body, CancellationToken ct)
    {
        var req = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(JsonSerializer.Serialize(body, _json), Encoding.UTF8, "application/json")
        };
        req.Headers.Add("X-Api-Key", apiKey ?? "");
        return _http.SendAsync(req, ct);
    }

    private static string? ErrorText(string text)
    {
        try { return (string?)JsonNode.Parse(text)?["error"]; } catch { return string.IsNullOrWhiteSpace(text) ? null : text; }
    }

    public void Dispose() => _http.Dispose();
}
