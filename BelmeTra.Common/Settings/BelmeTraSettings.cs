/*
 * Keeps the user's token, identity, last-used folder and album, and service URLs in one object
 * that round-trips through an indented, camelCase JSON file under the user's application-data
 * folder. Load returns defaults when the file is missing, unreadable or invalid. Save creates the
 * folder if needed, writes the file, swallows any error and then raises the static AuthChanged
 * event, whether or not the write worked. HasValidToken judges the stored token against the clock
 * with a one-minute margin.
 */
using System.Text.Json;

namespace BelmeTra.Common.Settings;

public sealed class BelmeTraSettings
{
    /// <summary>
    /// Static, so one subscription hears every Save on any instance.
    /// </summary>
    public static event EventHandler? AuthChanged;

    public string? AccessToken { get; set; }
    public DateTime? TokenExpiresAt { get; set; }
    public string? UserName { get; set; }
    public string? DisplayName { get; set; }

    public string? LastFolder { get; set; }
    public string? LastAlbumId { get; set; }

    public static string DefaultPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                     "GarriRex", "belmeTra.json");

    /// <summary>
    /// Any exception from reading or parsing is swallowed, and a JSON literal null also yields a
    /// fresh default instance, so callers never receive null.
    /// </summary>
    public static BelmeTraSettings Load(string? path = null)
    {
        path ??= DefaultPath;
        try
        {
            if (File.Exists(path))
                return JsonSerializer.Deserialize<BelmeTraSettings>(File.ReadAllText(path), _json)
                       ?? new BelmeTraSettings();
        }
        catch { }
        return new BelmeTraSettings();
    }

    public void Save(string? path = null)
    {
        path ??= DefaultPath;
        try
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // The whole object is written, so token fields, last folder and URLs are always saved
            // together.
            File.WriteAllText(path, JsonSerializer.Serialize(this, _json));
        }
        catch { }
        // Raised after the write attempt even when it failed, and an exception from a handler is
        // swallowed so Save never throws.
        try { AuthChanged?.Invoke(null, EventArgs.Empty); }
        catch { }
    }

    /// <summary>
    /// A null expiry counts as valid. For example, an expiry of 10:00:30 checked at 09:59:45 gives
    /// a now-plus-one-minute of 10:00:45, which is later than the expiry, so the result is false.
    /// </summary>
    public bool HasValidToken =>
        !string.IsNullOrEmpty(AccessToken)
        && (!TokenExpiresAt.HasValue || TokenExpiresAt.Value > DateTime.UtcNow.AddMinutes(1));

    /// <summary>
    /// Load and Save share these options, so names written in camelCase are read back under the
    /// same names.
    /// </summary>
    private static readonly JsonSerializerOptions _json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>
    /// These initial values remain whenever the JSON file lacks the matching property, because the
    /// deserializer only overwrites properties it finds.
    /// </summary>
    public string ServerUrl { get; set; } = "http://localhost:5176";

    public string ApiBaseUrl { get; set; } = "https://localhost:5001";

    public string AuthApiUrl { get; set; } = "https://sso.brarovan.example";

    public string AuthAppUrl { get; set; } = "http://localhost:5174";

    public string StoreUrl { get; set; } = "https://www.jaldatra.example";
}
