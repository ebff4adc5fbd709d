using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraroVan.Common.Ai
{
    /// <summary>One named AI endpoint. Kind is "local", "server" or "thirdparty".</summary>
    public sealed class AiProfile
    {
        public string Name { get; set; } = "";
        public string Kind { get; set; } = "thirdparty";
        public string ApiUrl { get; set; } = "";
        public string ApiKey { get; set; } = "";
        public string Model { get; set; } = "";
        public string VisionModel { get; set; } = "";
        /// <summary>Price per million input / output tokens, for the usage report.</summary>
        public double CostInPerMTok { get; set; }
        public double CostOutPerMTok { get; set; }
    }

    /// <summary>
    /// AI settings kept in ai.json under the user config folder. The flat ApiKey/ApiUrl/Model/VisionModel
    /// fields are the active profile's values, edited in place and written back to it on Save.
    /// </summary>
    public sealed class AiSettings
    {
        public bool WorkerEnabled { get; set; } = true;
        public bool Enabled { get; set; }
        public bool PreferLocalFirst { get; set; }
        /// <summary>Extracts shorter than this (0..5000 chars) are used as the description without AI.</summary>
        public int ShortContentSkipThreshold { get; set; } = 100;
        public List<AiProfile> Profiles { get; set; } = new List<AiProfile>();
        public string ActiveProfile { get; set; }

        [JsonIgnore] public string ApiKey { get; set; } = "";
        [JsonIgnore] public string ApiUrl { get; set; } = "";
        [JsonIgnore] public string Model { get; set; } = "";
        [JsonIgnore] public string VisionModel { get; set; } = "";

        public static string SettingsPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarriRex", "ai.json");

        /// <summary>AI switched on and at least one profile that can be called.</summary>
        [JsonIgnore] public bool CanCallApi => Enabled && AiProviderResolver.Resolve(this).Count > 0;

        public static AiSettings Load()
        {
            AiSettings s = null;
            try { if (File.Exists(SettingsPath)) s = JsonSerializer.Deserialize<AiSettings>(File.ReadAllText(SettingsPath)); }
            catch { }
            s ??= new AiSettings();
            if (s.Profiles == null || s.Profiles.Count == 0)
                s.Profiles = new List<AiProfile>
                {
                    new AiProfile { Name = "Local", Kind = "local", ApiUrl = "http://localhost:11434/v1/chat/completions", Model = "qwen2.5:7b", VisionModel = "qwen2.5vl:7b" },
                    new AiProfile { Name = "Server", Kind = "server", Model = "gpt-4o-mini", VisionModel = "gpt-4o-mini" },
                };
            s.ShortContentSkipThreshold = Math.Min(5000, Math.Max(0, s.ShortContentSkipThreshold));
            if (s.GetActiveProfile() == null) s.ActiveProfile = s.Profiles[0].Name;
            s.LoadFlat(s.GetActiveProfile());
            return s;
        }

        public void Save()
        {
            try
            {
                StoreFlat(GetActiveProfile());
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
                File.WriteAllText(SettingsPath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch { }
        }

        public AiProfile GetActiveProfile() =>
            Profiles?.FirstOrDefault(p => string.Equals(p.Name, ActiveProfile, StringComparison.OrdinalIgnoreCase));

        /// <summary>Stores the flat fields into the outgoing profile, then shows the profile named (null: none).</summary>
        public void ActivateProfile(string name)
        {
            StoreFlat(GetActiveProfile());
            ActiveProfile = name;
            LoadFlat(GetActiveProfile());
        }

        private void StoreFlat(AiProfile p)
        {
            if (p == null) return;
            p.ApiKey = ApiKey ?? ""; p.ApiUrl = ApiUrl ?? ""; p.Model = Model ?? ""; p.VisionModel = VisionModel ?? "";
        }

        private void LoadFlat(AiProfile p)
        {
            ApiKey = p?.ApiKey ?? ""; ApiUrl = p?.ApiUrl ?? ""; Model = p?.Model ?? ""; VisionModel = p?.VisionModel ?? "";
        }

        /// <summary>True for an endpoint on this machine (localhost, 127.x, ::1).</summary>
        public static bool IsLocalUrl(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var u)
            && (u.IsLoopback || string.Equals(u.Host, "localhost", StringComparison.OrdinalIgnoreCase));
    }

    public static class AiProviderResolver
    {
        /// <summary>
        /// The profiles that can be called: a URL and a key, or a local endpoint that needs no key.
        /// The active profile comes first, then the rest in list order; local ones first when PreferLocalFirst.
        /// </summary>
        public static List<AiProfile> Resolve(AiSettings settings)
        {
            var active = settings.GetActiveProfile();
            var usable = settings.Profiles
                .Where(p => !string.IsNullOrWhiteSpace(p.ApiUrl)
                    && (!string.IsNullOrEmpty(p.ApiKey) || IsLocal(p) || AiSettings.IsLocalUrl(p.ApiUrl)));
            return (settings.PreferLocalFirst ? usable.OrderBy(p => IsLocal(p) ? 0 : 1).ThenBy(p => p == active ? 0 : 1)
                                              : usable.OrderBy(p => p == active ? 0 : 1))
                .ToList();
        }

        private static bool IsLocal(AiProfile p) => string.Equals(p.Kind, "local", StringComparison.OrdinalIgnoreCase);
    }
}
