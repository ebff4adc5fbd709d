using System;
using System.Collections.Generic;
using System.Globalization;

namespace BraroVan.Document
{
    // Strings that plugins declare in their manifests (<strings><s key="X" resx="…" resx.zh-CN="…"/>).
    // The attribute name picks the culture: "resx" is the neutral text, "resx.<culture>" a translation.
    internal class PluginStringOverlay
    {
        // key -> (culture name, "" for neutral) -> text
        private readonly Dictionary<string, Dictionary<string, string>> _entries =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);

        public void Add(string key, string attrName, string value)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(attrName) || value == null) return;
            string culture;
            if (string.Equals(attrName, "resx", StringComparison.OrdinalIgnoreCase)) culture = "";
            else if (attrName.StartsWith("resx.", StringComparison.OrdinalIgnoreCase)) culture = attrName.Substring(5);
            else return;
            if (!_entries.TryGetValue(key, out var byCulture))
                _entries[key] = byCulture = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            byCulture[culture] = value;
        }

        /// <summary>The text for the culture, falling back through its parents to the neutral text;
        /// null when the key is not in the overlay.</summary>
        public string TryGet(string key, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key) || !_entries.TryGetValue(key, out var byCulture)) return null;
            for (var c = culture; c != null && !string.IsNullOrEmpty(c.Name); c = c.Parent)
                if (byCulture.TryGetValue(c.Name, out var text)) return text;
            return byCulture.TryGetValue("", out var neutral) ? neutral : null;
        }
    }
}
