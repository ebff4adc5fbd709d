/*
 * Per-site settings persisted as JSON: server ids, domains, preview and designer URLs, the prompt,
 * and the profile as a raw JSON string. Load never throws; a missing, blank or malformed file
 * gives an empty instance. Save writes indented JSON and silently ignores failures.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraroVan.Document.Editor
{
    internal sealed class SiteFileConfig
{
    /// <summary>
    /// These options are used only for writing. Reading uses defaults, so keys must match the
    /// JsonPropertyName names exactly.
    /// </summary>
    private static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { WriteIndented = true };

    [JsonPropertyName("siteId")] public long SiteId { get; set; }
    [JsonPropertyName("pageId")] public long PageId { get; set; }
    [JsonPropertyName("projectId")] public int ProjectId { get; set; }
    [JsonPropertyName("domain")] public string Domain { get; set; }
    [JsonPropertyName("pendingDomain")] public string PendingDomain { get; set; }
    [JsonPropertyName("previewUrl")] public string PreviewUrl { get; set; }
    [JsonPropertyName("designerUrl")] public string DesignerUrl { get; set; }
    [JsonPropertyName("prompt")] public string Prompt { get; set; }
    [JsonPropertyName("profileJson")] public string ProfileJson { get; set; }

    public static SiteFileConfig Load(string path)
    {
        try
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                var text = File.ReadAllText(path);
                // A blank file counts as missing. A literal JSON null deserializes to null and is
                // replaced by an empty instance.
                if (!string.IsNullOrWhiteSpace(text))
                    return JsonSerializer.Deserialize<SiteFileConfig>(text) ?? new SiteFileConfig();
            }
        }
        catch { /* malformed config — start fresh */ }
        return new SiteFileConfig();
    }

    public void Save(string path)
    {
        try
        {
            // An empty path skips writing without error.
            if (string.IsNullOrEmpty(path)) return;
            File.WriteAllText(path, JsonSerializer.Serialize(this, Opts));
        }
        catch { /* best-effort persistence */ }
    }
    }
}
