using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BraroVan.Document.Services.Share
{
    // Versioned local backups of a shared document — a Google-Docs-style history so a member
    // can undo a bad save, grab an earlier state, or pull "their" copy out of a same-name clash.
    // Before the host promotes and before the member pulls (both overwrite the live file), the
    // outgoing copy is snapshotted under <app data>\filehistory\<fileId>\yyyyMMddHHmmssfff__who.ext.
    internal static class FileHistory
    {
        /// <summary>
        /// Pruning keeps at most this many snapshots per file.
        /// </summary>
        private const int MaxVersions = 30;

        private static string Root
            => Path.Combine(ShareIdentity.AppDataDir, "filehistory");

        /// <summary>Snapshot the current file bytes before they're replaced. No-op if the file is absent.</summary>
        public static void Snapshot(int fileId, string fullPath, string editor)
        {
            try
            {
                // Missing files or non-positive ids do nothing, so callers can snapshot without
                // checking first.
                if (fileId <= 0 || string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath)) return;
                string dir = Path.Combine(Root, fileId.ToString());
                Directory.CreateDirectory(dir);
                string ext = Path.GetExtension(fullPath);
                // A name like "20240101120000123__editor.docx" puts the UTC time first so ordinal
                // sorting is chronological; two snapshots in the same millisecond overwrite each
                // other.
                string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "__" + SafeEditor(editor) + ext;
                File.Copy(fullPath, Path.Combine(dir, name), overwrite: true);
                Prune(dir);
            }
            catch (Exception) { /* best effort — never block a sync on a failed backup */ }
        }

        /// <summary>All retained versions of a file, newest first.</summary>
        public static List<Version> List(int fileId)
        {
            var outList = new List<Version>();
            try
            {
                string dir = Path.Combine(Root, fileId.ToString());
                if (!Directory.Exists(dir)) return outList;
                foreach (string p in Directory.GetFiles(dir))
                {
                    var v = Parse(p);
                    if (v != null) outList.Add(v);
                }
                // Newest first by the time parsed from the name, not by file dates.
                outList.Sort((a, b) => b.Utc.CompareTo(a.Utc));
            }
            catch { }
            return outList;
        }

        public static bool HasHistory(int fileId)
        {
            try
            {
                string dir = Path.Combine(Root, fileId.ToString());
                return Directory.Exists(dir) && Directory.GetFiles(dir).Length > 0;
            }
            catch { return false; }
        }

        /// <summary>Copy a chosen version over the live file (after snapshotting the current one).
        /// Caller closes the document first and suppresses the resulting save back to the server.</summary>
        public static bool Restore(int fileId, Version v, string targetFullPath, string who)
        {
            try
            {
                if (v == null || !File.Exists(v.Path) || string.IsNullOrEmpty(targetFullPath)) return false;
                // The live file is snapshotted before and after the copy, so a restore can itself
                // be undone.
                byte[] data = File.ReadAllBytes(v.Path);
                Snapshot(fileId, targetFullPath, who + " (pre-restore)");
                File.WriteAllBytes(targetFullPath, data);
                Snapshot(fileId, targetFullPath, who + " (restored " + v.Utc.ToLocalTime().ToString("g") + ")");
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Resolve one revision's stored file path by its listing <c>name</c>. Returns null
        /// when the file/revision is unknown or the name is unsafe (path-traversal guard).</summary>
        public static string GetVersionFile(int fileId, string name)
        {
            try
            {
                if (fileId <= 0 || string.IsNullOrEmpty(name)) return null;
                // Separators, rooted names and ".." are rejected so the name cannot leave this
                // file's history folder.
                if (name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.Contains("..") || Path.IsPathRooted(name)) return null;
                string p = Path.Combine(Root, fileId.ToString(), name);
                return File.Exists(p) ? p : null;
            }
            catch { return null; }
        }

        public static string ToJson(int fileId)
        {
            var sb = new System.Text.StringBuilder("[");
            bool first = true;
            foreach (var v in List(fileId))
            {
                if (!first) sb.Append(',');
                first = false;
                // Times go out in round-trip "o" format so ParseJson reads them back as UTC.
                sb.Append("{\"name\":").Append(J(v.Name)).Append(",\"utc\":").Append(J(v.Utc.ToString("o")))
                  .Append(",\"editor\":").Append(J(v.Editor)).Append(",\"size\":").Append(v.Size).Append('}');
            }
            return sb.Append(']').ToString();
        }

        public static List<Version> ParseJson(string json)
        {
            var outList = new List<Version>();
            try
            {
                using var doc = JsonDocument.Parse(json);
                foreach (var e in doc.RootElement.EnumerateArray())
                {
                    // Missing or non-string properties become empty strings rather than null.
                    string ne(string k) => e.TryGetProperty(k, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString() : "";
                    long size = e.TryGetProperty("size", out var s) && s.TryGetInt64(out var l) ? l : 0;
                    // A bad or missing time leaves DateTime.MinValue.
                    DateTime.TryParse(ne("utc"), null, System.Globalization.DateTimeStyles.RoundtripKind, out var utc);
                    outList.Add(new Version { Name = ne("name"), Editor = ne("editor"), Utc = utc, Size = size });
                }
            }
            catch { }
            return outList;
        }

        private static string J(string? s)
        {
            var sb = new System.Text.StringBuilder("\"");
            string t = s ?? "";
            // Quotes and backslashes are escaped and control characters dropped, so the output is
            // always valid JSON.
            for (int i = 0; i < t.Length; i++) { char ch = t[i]; if (ch == '"' || ch == '\\') sb.Append('\\').Append(ch); else if (ch >= ' ') sb.Append(ch); }
            return sb.Append('"').ToString();
        }

        private static Version? Parse(string path)
        {
            try
            {
                string n = Path.GetFileName(path);
                int sep = n.IndexOf("__", StringComparison.Ordinal);
                // Names without a separator, or starting with it, are not snapshots and are left
                // out of the list.
                if (sep <= 0) return null;
                if (!DateTime.TryParseExact(n.Substring(0, sep), "yyyyMMddHHmmssfff",
                        null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal,
                        out var utc)) return null;
                // The extension is removed, leaving the editor part exactly as SafeEditor wrote
                // it.
                string editor = Path.GetFileNameWithoutExtension(n.Substring(sep + 2));
                long size = 0;
                try { size = new FileInfo(path).Length; } catch { }
                return new Version { Utc = utc, Editor = editor, Path = path, Name = n, Size = size };
            }
            catch { return null; }
        }

        /// <summary>Keep only the newest MaxVersions; the timestamped filename sorts chronologically.</summary>
        private static void Prune(string dir)
        {
            try
            {
                var files = new List<string>(Directory.GetFiles(dir));
                if (files.Count <= MaxVersions) return;
                // The fixed-width timestamp prefix makes ordinal order oldest first.
                files.Sort(StringComparer.Ordinal);                      // oldest first
                for (int i = 0; i < files.Count - MaxVersions; i++)
                { try { File.Delete(files[i]); } catch { } }
            }
            catch { }
        }

        private static string SafeEditor(string? editor)
        {
            if (string.IsNullOrWhiteSpace(editor)) return "user";
            // Replacing "__" keeps the first "__" in the file name as the timestamp separator.
            editor = editor.Replace("__", "-");                          // keep our separator unique
            foreach (char ch in Path.GetInvalidFileNameChars()) editor = editor.Replace(ch, '-');
            // Editors are capped at 40 characters to keep file names short.
            return editor.Length > 40 ? editor.Substring(0, 40) : editor;
        }
        internal sealed class Version
        {
            public DateTime Utc;
            public string Editor;
            public string Path;
            public string Name;
            public long Size;
        }
    }
}
