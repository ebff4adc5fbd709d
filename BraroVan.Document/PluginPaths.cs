using System;
using System.IO;

namespace BraroVan.Document
{
    // Single source of truth for all plugin-related folder paths.
    internal static class PluginPaths
    {
        /// <summary>
        /// The config root and the default user-data root use the same folder name, under %APPDATA%
        /// and the user profile respectively.
        /// </summary>
        private const string CompanyFolder        = "GarriRex"; // config root (under %APPDATA%)
        private const string UserDataFolderName   = "GarriRex"; // default data root under user's profile
        private const string DocRootFileName      = "docroot.txt";

        // Legacy pointer file (%LOCALAPPDATA%\yzworld\assistant\assistant_root_path.txt). Read when
        // docroot.txt is absent and mirrored into docroot.txt on first use.
        private const string LegacyGartedorFolder    = "gartedor";
        private const string LegacyGartedorSubfolder = "assistant";
        private const string LegacyGartedorFileName  = "assistant_root_path.txt";

        /// <summary>
        /// Falls back to the AppDomain base directory when the entry assembly has no file location,
        /// for example when there is no managed entry assembly or it was loaded from memory.
        /// </summary>
        public static string AppDir
        {
            get
            {
                var entry = System.Reflection.Assembly.GetEntryAssembly();
                var location = entry != null ? entry.Location : null;
                if (!string.IsNullOrEmpty(location))
                    return Path.GetDirectoryName(location);
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        /// <summary>%APPDATA%\NexiUni (fallback: <AppDir>\config).</summary>
        public static string ConfigRoot
        {
            get
            {
                // If the roaming folder is unavailable, config is stored beside the executable. In
                // that case every derived path (plugins, state, license) moves with it.
                var roaming = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData);
                if (!string.IsNullOrEmpty(roaming) && (Directory.Exists(roaming) || Directory.CreateDirectory(roaming).Exists))
                    return Path.Combine(roaming, CompanyFolder);
                return Path.Combine(AppDir, "config");
            }
        }

        /// <summary><ConfigRoot>\plugins (third-party plugins live here).</summary>
        public static string PluginRoot => Path.Combine(ConfigRoot, "plugins");

        public static string BundledPluginRoot => Path.Combine(AppDir, "bundled-plugins");

        /// <summary><ConfigRoot>\plugin-state.json</summary>
        public static string PluginStatePath => Path.Combine(ConfigRoot, "plugin-state.json");

        /// <summary><ConfigRoot>\plugin-blacklist.json (local plugin blacklist)</summary>
        public static string PluginBlacklistPath => Path.Combine(ConfigRoot, "plugin-blacklist.json");

        /// <summary><ConfigRoot>\license.json — the saved license envelope.</summary>
        public static string LicensePath => Path.Combine(ConfigRoot, "license.json");

        /// <summary>Default UserData path (%USERPROFILE%\NexiUni).</summary>
        public static string DefaultUserDataRoot
        {
            get
            {
                var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // Without a profile folder, user data defaults to a folder under the application
                // directory.
                if (string.IsNullOrEmpty(home)) home = AppDir;
                return Path.Combine(home, UserDataFolderName);
            }
        }

        /// <summary>
        /// UserData root. Resolution order:
        ///   1. <ConfigRoot>\docroot.txt
        ///   2. %LOCALAPPDATA%\yzworld\assistant\assistant_root_path.txt   (legacy pointer)
        /// Returns null when neither is configured — signals "first-run, ask the user."
        /// </summary>
        public static string? UserDataRoot
        {
            get
            {
                // Any read error turns into null. Callers cannot
                // tell "unset" apart from "unreadable".
                try
                {
                    var v = ReadDocRootFile();
                    // A whitespace-only docroot.txt counts as unset, so the legacy pointer is
                    // consulted.
                    if (!string.IsNullOrWhiteSpace(v)) return v;

                    var legacy = ReadLegacyGartedor();
                    if (string.IsNullOrWhiteSpace(legacy)) return null;

                    // EnsureCreated makes ConfigRoot first; a failed mirror still returns the legacy value.
                    try
                    {
                        if (EnsureCreated()) WriteDocRootFile(legacy);   // one-time mirror so future reads use docroot.txt
                    }
                    catch { }
                    return legacy;
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// Set the UserData root. Writes <ConfigRoot>\docroot.txt after ensuring the config folders
        /// exist. Does NOT touch the legacy file — that's read-only from our side.
        /// </summary>
        public static bool SetUserDataRoot(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            try
            {
                // Makes sure ConfigRoot exists so the docroot.txt write below can succeed.
                if (!EnsureCreated()) return false;
                WriteDocRootFile(path.Trim());
                return true;
            }
            catch { return false; }
        }

        /// <summary>Returns <UserDataRoot>\PluginData\<pluginId> or null if UserDataRoot is unset.</summary>
        public static string? GetPluginDataFolder(string pluginId)
        {
            // An empty id would otherwise resolve to the shared PluginData folder itself.
            if (string.IsNullOrEmpty(pluginId)) return null;
            var root = UserDataRoot;
            if (string.IsNullOrEmpty(root)) return null;
            return Path.Combine(root, "PluginData", pluginId);
        }

        /// <summary>
        /// Lazily create and return the per-plugin data folder. Returns null if UserDataRoot is unset.
        /// Safe to call repeatedly.
        /// </summary>
        public static string? EnsurePluginDataFolder(string pluginId)
        {
            var dir = GetPluginDataFolder(pluginId);
            if (string.IsNullOrEmpty(dir)) return null;
            try
            {
                // Directory.CreateDirectory also builds any missing parent folders, so the
                // PluginData folder does not need to exist beforehand.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                return dir;
            }
            catch { return null; }
        }

        private static string DocRootFilePath
            => Path.Combine(ConfigRoot, DocRootFileName);

        private static string? LegacyGartedorPath
        {
            get
            {
                var local = Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(local)) return null;
                return Path.Combine(local, LegacyGartedorFolder, LegacyGartedorSubfolder, LegacyGartedorFileName);
            }
        }

        private static string? ReadDocRootFile()
        {
            var p = DocRootFilePath;
            if (!File.Exists(p)) return null;
            // Whitespace and newlines around the path are trimmed, so a hand-edited file with a
            // trailing newline still resolves.
            return File.ReadAllText(p)?.Trim();
        }

        private static string? ReadLegacyGartedor()
        {
            var p = LegacyGartedorPath;
            if (string.IsNullOrEmpty(p) || !File.Exists(p)) return null;
            return File.ReadAllText(p)?.Trim();
        }

        private static void WriteDocRootFile(string value)
        {
            File.WriteAllText(DocRootFilePath, value ?? string.Empty);
        }

        /// <summary>Resolved folder for a specific plugin id.</summary>
        public static string GetPluginFolder(string pluginId)
        {
            // Throws instead of returning PluginRoot, so a caller with an empty id can never
            // delete or overwrite the whole plugins tree.
            if (string.IsNullOrEmpty(pluginId)) throw new ArgumentNullException(nameof(pluginId));
            return Path.Combine(PluginRoot, pluginId);
        }

        /// <summary>Lazily create the folders and return true on success.</summary>
        public static bool EnsureCreated()
        {
            try
            {
                // ConfigRoot is created before PluginRoot because PluginRoot lives inside it.
                if (!Directory.Exists(ConfigRoot))   Directory.CreateDirectory(ConfigRoot);
                if (!Directory.Exists(PluginRoot))   Directory.CreateDirectory(PluginRoot);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
