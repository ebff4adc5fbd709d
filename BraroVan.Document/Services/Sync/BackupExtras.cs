using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraroVan.Document.Services.Share;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// The optional extras a backup can carry besides the documents (T_SyncProvider.BackupExtras, a
    /// comma list): "airchat" (the AirChat plugin's data folder), "filehistory" (the shared-file
    /// version history) and "dashboard" (dashboard.json). Each goes under /manifest/extras/&lt;token&gt;/
    /// on the provider, beside the database snapshot.
    /// </summary>
    internal static class BackupExtras
    {
        private const string RemoteRoot = "/manifest/extras/";

        public static HashSet<string> Parse(string csv)
        {
            return new HashSet<string>((csv ?? "").Split(',').Select(t => t.Trim().ToLowerInvariant()).Where(t => t.Length > 0),
                StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Uploads every file of each ticked extra. A file that fails is skipped.</summary>
        public static void BackupEnabled(ISyncProvider provider, ICollection<string> extras)
        {
            if (provider == null || extras == null) return;
            foreach (string token in extras)
            {
                string local = LocalPath(token);
                if (string.IsNullOrEmpty(local)) continue;
                IEnumerable<string> files = File.Exists(local) ? new[] { local }
                    : Directory.Exists(local) ? Directory.GetFiles(local, "*", SearchOption.AllDirectories) : new string[0];
                string baseDir = File.Exists(local) ? Path.GetDirectoryName(local) : local;
                foreach (string f in files)
                {
                    try
                    {
                        string rel = f.Substring(baseDir.Length).Replace('\\', '/').TrimStart('/');
                        using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            provider.UploadAsync(RemoteRoot + token + "/" + rel, fs, null).GetAwaiter().GetResult();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>Brings back whatever extras the backup holds, over the local copies.</summary>
        public static void RestoreAll(ISyncProvider provider)
        {
            if (provider == null) return;
            foreach (string token in new[] { "airchat", "filehistory", "dashboard" })
            {
                string local = LocalPath(token);
                if (string.IsNullOrEmpty(local)) continue;
                // dashboard is one file, restored into its folder; the others are whole folders.
                string baseDir = token == "dashboard" ? Path.GetDirectoryName(local) : local;
                RestoreFolder(provider, RemoteRoot + token, RemoteRoot + token + "/", baseDir);
            }
        }

        private static void RestoreFolder(ISyncProvider provider, string remoteFolder, string remoteBase, string baseDir)
        {
            IReadOnlyList<RemoteFileInfo> entries;
            try { entries = provider.ListAsync(remoteFolder).GetAwaiter().GetResult(); }
            catch (Exception) { return; }
            foreach (var e in entries ?? new RemoteFileInfo[0])
            {
                // Listings are root-relative ("/manifest/extras/x/a"); flat stores list every key at once.
                string path = "/" + (e.Path ?? "").TrimStart('/');
                if (!path.StartsWith(remoteBase, StringComparison.Ordinal)) continue;
                if (e.IsDirectory) { RestoreFolder(provider, path, remoteBase, baseDir); continue; }
                try
                {
                    string target = Path.GetFullPath(Path.Combine(baseDir, path.Substring(remoteBase.Length).Replace('/', Path.DirectorySeparatorChar)));
                    using (var s = provider.DownloadAsync(path).GetAwaiter().GetResult())
                    {
                        if (s == null) continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (var fs = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None)) s.CopyTo(fs);
                    }
                }
                catch (Exception) { }
            }
        }

        private static string LocalPath(string token)
        {
            switch ((token ?? "").ToLowerInvariant())
            {
                case "airchat": return PluginPaths.GetPluginDataFolder("airchat");
                case "filehistory": return Path.Combine(ShareIdentity.AppDataDir, "filehistory");
                case "dashboard": return DashboardSettings.SettingsPath;
                default: return null;
            }
        }
    }
}
