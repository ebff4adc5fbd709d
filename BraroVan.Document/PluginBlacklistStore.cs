using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BraroVan.Document
{
    // The local plugin blacklist, <ConfigRoot>/plugin-blacklist.json:
    // [ { "Id": "x", "Version": "1.2.0" (empty or "*" = every version), "Reason": "…" } ]
    internal class PluginBlacklistStore
    {
        public class Entry
        {
            public string Id { get; set; }
            public string Version { get; set; }
            public string Reason { get; set; }
        }

        private List<Entry> _entries = new List<Entry>();

        public void Load()
        {
            _entries = new List<Entry>();
            try
            {
                if (File.Exists(PluginPaths.PluginBlacklistPath))
                    _entries = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(PluginPaths.PluginBlacklistPath)) ?? new List<Entry>();
            }
            catch { }
        }

        public (bool blocked, string reason) Check(string id, string version)
        {
            foreach (var e in _entries)
            {
                if (e == null || !string.Equals(e.Id, id, StringComparison.OrdinalIgnoreCase)) continue;
                if (string.IsNullOrEmpty(e.Version) || e.Version == "*" || string.Equals(e.Version, version, StringComparison.OrdinalIgnoreCase))
                    return (true, e.Reason);
            }
            return (false, null);
        }
    }
}
