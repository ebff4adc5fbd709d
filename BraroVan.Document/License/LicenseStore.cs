using System.Globalization;
using System.Text.Json;
using BraroVan.Document;

namespace BraroVan.License;

/// <summary>
/// The licence on disk (<see cref="PluginPaths.LicensePath"/>, license.json): the account's API key, the
/// features it is entitled to and the licence expiry as the server sent it. A missing or unreadable
/// file loads as an empty licence, which entitles nothing.
/// </summary>
internal sealed class LicenseStore
{
    private static readonly JsonSerializerOptions _json = new() { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

    private sealed class Data
    {
        public string? ApiKey { get; set; }
        public List<string>? Entitlements { get; set; }
        public string? ExpiresAt { get; set; }
    }

    public string ApiKey { get; set; }
    public List<string> Entitlements { get; set; } = new List<string>();
    public string ExpiresAtRaw { get; set; }

    /// <summary>True when an expiry is set and has passed; an expiry that doesn't parse counts as passed.</summary>
    public bool IsExpired =>
        !string.IsNullOrEmpty(ExpiresAtRaw)
        && (!DateTime.TryParse(ExpiresAtRaw, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var exp)
            || exp <= DateTime.UtcNow);

    /// <summary>True only for a feature the licence names, while the licence has not expired.</summary>
    public bool HasEntitlement(string feature) =>
        !string.IsNullOrEmpty(feature) && !IsExpired
        && Entitlements.Any(e => string.Equals(e, feature, StringComparison.OrdinalIgnoreCase));

    public void Load()
    {
        Data? d = null;
        try
        {
            if (File.Exists(PluginPaths.LicensePath))
                d = JsonSerializer.Deserialize<Data>(File.ReadAllText(PluginPaths.LicensePath), _json);
        }
        catch { }
        ApiKey = d?.ApiKey;
        Entitlements = d?.Entitlements ?? new List<string>();
        ExpiresAtRaw = d?.ExpiresAt;
    }

    public bool Save()
    {
        try
        {
            if (!PluginPaths.EnsureCreated()) return false;
            File.WriteAllText(PluginPaths.LicensePath, JsonSerializer.Serialize(new Data { ApiKey = ApiKey, Entitlements = Entitlements, ExpiresAt = ExpiresAtRaw }, _json));
            return true;
        }
        catch { return false; }
    }
}
