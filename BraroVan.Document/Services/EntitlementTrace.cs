/*
 * Collects timestamped lines for one licensing or purchase attempt in memory and writes them to a
 * log file under the config folder when Save is called. Start creates an instance and writes a
 * header line, Log and Step add lines, and Text returns the buffer. Before appending, Save trims
 * the file when it has grown too large.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Verbose local trace of the licensing &amp; purchase flow. Lines are buffered
    /// per attempt and appended to a size-capped log file in the config folder.
    /// </summary>
    public sealed class EntitlementTrace
    {
        private readonly string _id;
        private readonly List<string> _lines = new List<string>();

        private EntitlementTrace(string id) { _id = id; }

        public static EntitlementTrace Start(string what, string id)
        {
            // An empty or null id is shown as "-" in every line.
            var t = new EntitlementTrace(string.IsNullOrEmpty(id) ? "-" : id);
            t.Log("──────── " + what + " ────────");
            return t;
        }

        public string Id { get { return _id; } }

        public void Log(string msg)
        {
            // Uses local time, unlike the UTC stamps in the database.
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _id + "] " + msg;
            _lines.Add(line);
        }

        public void Step(string step, string result) { Log(step + "  →  " + result); }

        public void Save()
        {
            // An empty buffer leaves the file and folder untouched.
            if (_lines.Count == 0) return;
            try
            {
                string folder = PluginPaths.ConfigRoot;
                if (string.IsNullOrEmpty(folder)) return;
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

                // Rotate rather than grow forever: past the size cap, keep only the last lines.
                string path = FilePath;
                try
                {
                    var fi = new FileInfo(path);
                    // Beyond 256 KiB only the last 2000 lines are kept. A 5000-line file skips the
                    // first 3000, so "keep" is the number of lines dropped. Trim errors are
                    // ignored and the append still runs.
                    if (fi.Exists && fi.Length > 256 * 1024)
                    {
                        string[] old = File.ReadAllLines(path);
                        int keep = Math.Max(0, old.Length - 2000);
                        var tail = new string[old.Length - keep];
                        Array.Copy(old, keep, tail, 0, tail.Length);
                        File.WriteAllLines(path, tail);
                    }
                }
                catch { }

                // The extra newline leaves a blank line between attempts.
                File.AppendAllText(path, string.Join(Environment.NewLine, _lines) + Environment.NewLine + Environment.NewLine, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>The whole buffer as text.</summary>
        public string Text { get { return string.Join(Environment.NewLine, _lines); } }

        public static string FilePath
        {
            get
            {
                // Returns null when the path cannot be built, for example when ConfigRoot is null.
                try { return Path.Combine(PluginPaths.ConfigRoot, "entitlement-trace.log"); }
                catch { return null; }
            }
        }
    }
}
