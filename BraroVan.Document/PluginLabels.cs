using System.Globalization;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    // Turns a label value from editorConfig.xml or a plugin manifest into display text.
    internal static class PluginLabels
    {
        /// <summary>Set by PluginRegistry.Load to the strings the loaded plugins declare.</summary>
        public static PluginStringOverlay ActiveOverlay { get; set; }

        /// <summary>The plugin overlay's text for the UI culture, else the Strings entry of that key,
        /// else the value itself (a plain label).</summary>
        public static string Resolve(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return ActiveOverlay?.TryGet(value, CultureInfo.CurrentUICulture)
                ?? Strings.TryGet(value)
                ?? value;
        }
    }
}
