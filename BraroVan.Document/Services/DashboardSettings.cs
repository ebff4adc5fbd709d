/*
 * Holds the dashboard preferences, stored as indented JSON under the user's application-data
 * folder. Load reads the file, or writes and returns defaults when it is missing or unreadable.
 * Save creates the folder and ignores write errors. Properties absent from the JSON keep their
 * initializer values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace BraroVan.Document.Services
{
    public sealed class DashboardSettings
    {
        public string WeatherLocation { get; set; } = "";
        public double? WeatherLat { get; set; }
        public double? WeatherLon { get; set; }
        public string Units { get; set; } = "metric";
        public string Language { get; set; }
        public bool? RibbonCollapsed { get; set; }
        public bool? PremiumCollapsed { get; set; }
        /// <summary>
        /// Sets the days of archive that DashboardArchive pruning keeps; 0 or less turns pruning
        /// off.
        /// </summary>
        public int ArchiveRetentionDays { get; set; } = 365;
        public List<WorldClock> Clocks { get; set; } = new List<WorldClock>();
        public List<NewsSource> NewsSources { get; set; } = new List<NewsSource>();
        public bool NewsAiCurate { get; set; } = true;
        public bool NewsAiTranslate { get; set; } = true;
        public bool NewsAiSummary { get; set; } = false;

        public static string SettingsPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarriRex", "dashboard.json");

        public static DashboardSettings Load()
        {
            // A file that deserializes to null yields defaults without saving. A parse error falls
            // through, so the bad file is overwritten with defaults.
            try { if (File.Exists(SettingsPath)) return JsonSerializer.Deserialize<DashboardSettings>(File.ReadAllText(SettingsPath)) ?? new DashboardSettings(); }
            catch { }
            var fresh = new DashboardSettings();
            fresh.Save();
            return fresh;
        }

        public void Save()
        {
            try
            {
                var dir = Path.GetDirectoryName(SettingsPath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(SettingsPath, JsonSerializer.Serialize(this, _json));
            }
            catch { }
        }

        public bool IsImperial => string.Equals(Units, "imperial", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Falls back to the UI culture's two-letter code when Language is blank.
        /// </summary>
        public string EffectiveLanguage => !string.IsNullOrWhiteSpace(Language)
            ? Language
            : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public List<string> EffectiveWeatherLocations()
        {
            var list = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Splits on ASCII and full-width commas and semicolons, the ideographic enumeration
            // comma and line breaks. Example: "London; paris,Paris" gives London and paris,
            // because duplicates are compared ignoring case and the first spelling and order are
            // kept.
            foreach (var part in (WeatherLocation ?? "").Split(
                         new[] { ',', ';', '\n', '\r', '，', '；', '、' },
                         StringSplitOptions.RemoveEmptyEntries))
            {
                var t = part.Trim();
                if (t.Length > 0 && seen.Add(t)) list.Add(t);
            }
            return list;
        }

        static readonly JsonSerializerOptions _json = new() { WriteIndented = true };
    }

    public sealed class WorldClock
    {
        public string Label { get; set; } = "";
        public string TimeZone { get; set; } = "";
    }
}
