using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BraroVan.Document
{
    // Plugin folder work that must happen before the plugins are loaded: removals and upgrades
    // recorded in plugin-state.json while the old files were still in use.
    internal static class PluginStartupActions
    {
        private static readonly Regex SafeId = new Regex("^[A-Za-z0-9_-]{1,64}$");

        /// <summary>An id that can be used as a folder name under the plugin root.</summary>
        public static bool IsSafePluginId(string id) => !string.IsNullOrEmpty(id) && SafeId.IsMatch(id);

        /// <summary><PluginRoot>/.staging/<id>; the dot keeps the registry from loading it.</summary>
        public static string GetStagingFolder(string id) => Path.Combine(PluginPaths.PluginRoot, ".staging", id);

        /// <summary>Run at start, before PluginRegistry.Load: deletes the folder of every plugin
        /// pending removal and moves its staged upgrade, if any, into place.</summary>
        public static void ApplyPending()
        {
            var state = new PluginStateStore();
            state.Load();
            bool changed = false;
            foreach (var id in state.Plugins.Keys.ToList())
            {
                var entry = state.Plugins[id];
                if (!entry.PendingRemoval || !IsSafePluginId(id)) continue;
                try
                {
                    var live = PluginPaths.GetPluginFolder(id);
                    if (Directory.Exists(live)) Directory.Delete(live, recursive: true);
                    var staged = GetStagingFolder(id);
                    if (Directory.Exists(staged))
                    {
                        Directory.Move(staged, live);
                        entry.PendingRemoval = false;
                    }
                    else
                        state.Plugins.Remove(id);
                    changed = true;
                }
                catch { }
            }
            if (changed) state.Save();
        }
    }
}
