using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BraroVan.Document
{
    // The user's plugin toggles and install records, kept in <ConfigRoot>/plugin-state.json.
    internal class PluginStateStore
    {
        public class Entry
        {
            public bool Enabled { get; set; } = true;
            public string Source { get; set; }
            public DateTime? InstalledUtc { get; set; }
            public bool PendingRemoval { get; set; }
        }

        public Dictionary<string, Entry> Plugins { get; set; } = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A missing or unreadable file leaves the store empty (every plugin at its default).</summary>
        public void Load()
        {
            Plugins = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (!File.Exists(PluginPaths.PluginStatePath)) return;
                var saved = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(PluginPaths.PluginStatePath));
                if (saved != null)
                    foreach (var kv in saved) if (kv.Value != null) Plugins[kv.Key] = kv.Value;
            }
            catch { }
        }

        public bool Save()
        {
            try
            {
                if (!PluginPaths.EnsureCreated()) return false;
                File.WriteAllText(PluginPaths.PluginStatePath,
                    JsonSerializer.Serialize(Plugins, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
            catch { return false; }
        }

        public Entry GetEntry(string id)
            => !string.IsNullOrEmpty(id) && Plugins.TryGetValue(id, out var e) ? e : null;

        private Entry GetOrAdd(string id, string source)
        {
            if (!Plugins.TryGetValue(id, out var e)) Plugins[id] = e = new Entry();
            if (!string.IsNullOrEmpty(source)) e.Source = source;
            return e;
        }

        /// <summary>A fresh install record: enabled, not pending removal.</summary>
        public void RecordInstall(string id, string source)
        {
            var e = GetOrAdd(id, source);
            e.Enabled = true;
            e.PendingRemoval = false;
            e.InstalledUtc = DateTime.UtcNow;
        }

        /// <summary>The plugin's folder is deleted at the next start (PluginStartupActions).</summary>
        public void MarkPendingRemoval(string id, string source) => GetOrAdd(id, source).PendingRemoval = true;

        public bool IsEnabled(string id, bool defaultEnabled)
        {
            var e = GetEntry(id);
            return e == null ? defaultEnabled : e.Enabled;
        }

        public void SetEnabled(string id, bool enabled, string source)
        {
            GetOrAdd(id, source).Enabled = enabled;
            Save();
        }
    }
}
