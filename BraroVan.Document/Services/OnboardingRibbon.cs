/*
 * Builds the first-run import ribbon: BuildCards makes a card for each Chromium bookmark file and
 * special folder found on disk, and stamps each card with a count read from a lock-guarded cache.
 * RefreshCountsAsync fills that cache once on a worker thread. It loads the project's stored file
 * paths and .url descriptions from the database, then counts the bookmarks or files not among
 * them. Invalidate resets the cache so the next refresh recounts. Cards built before a refresh
 * completes show -1, and rebuilding after the task returns true picks up the cached values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Editor.BookmarkImport;
using BraroVan.Document.Properties;

namespace BraroVan.Document.Services
{
    // The first-run ribbon shows one card per detected bookmark file (Chrome / Edge)
    // and one per well-known folder that actually exists on this machine, each
    // with a cached count, so the ribbon can be rendered without recounting.
    public static class OnboardingRibbon
    {
        public sealed class ImportCard
        {
            public string Id;
            public string Emoji;
            public string Title;
            public string Info;
            public string Path;
            public bool IsBookmark;
            public int Count = -1;   // matching items not yet in the library; -1 while unknown
        }

        // Card id -> matching count, filled in by the background refresh (-1 / absent → unknown).
        private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static readonly object _lock = new object();
        /// <summary>
        /// Set only after a refresh has stored its results; while it is true, RefreshCountsAsync
        /// returns false without recounting.
        /// </summary>
        private static bool _computed;

        // Drop any cached counts (after an import) so the next refresh recomputes and the ribbon repaints.
        public static void Invalidate()
        {
            lock (_lock)
            {
                _counts.Clear();
                _computed = false;
            }
        }

        /// <summary>
        /// Card order is fixed as Chrome, Edge, Documents, Pictures, and absent sources are
        /// skipped, so the list holds zero to four cards.
        /// </summary>
        public static List<ImportCard> BuildCards()
        {
            var list = new List<ImportCard>();
            TryAddBookmark(list, "chrome", "\uD83D\uDD16", Strings.FirstRun_Chrome, BookmarkImporter.GetChromeBookmarksPath());
            TryAddBookmark(list, "edge", "\uD83D\uDD16", Strings.FirstRun_Edge, BookmarkImporter.GetEdgeBookmarksPath());
            TryAddFolder(list, "mydocs", "\uD83D\uDCC4", Strings.FirstRun_MyDocuments, Environment.SpecialFolder.MyDocuments);
            TryAddFolder(list, "mypics", "\uD83D\uDDBC\uFE0F", Strings.FirstRun_MyPictures, Environment.SpecialFolder.MyPictures);
            return list;
        }

        private static void TryAddBookmark(List<ImportCard> list, string id, string emoji, string title, string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            list.Add(new ImportCard { Id = id, Emoji = emoji, Title = title, Path = path, IsBookmark = true,
                Info = Strings.Ribbon_Info_Bookmarks, Count = CachedCount(id) });
        }

        private static void TryAddFolder(List<ImportCard> list, string id, string emoji, string title, Environment.SpecialFolder sf)
        {
            string p;
            // GetFolderPath can throw for some special folders; a failure just omits that card.
            try { p = Environment.GetFolderPath(sf); } catch { return; }
            if (string.IsNullOrEmpty(p) || !Directory.Exists(p)) return;
            list.Add(new ImportCard { Id = id, Emoji = emoji, Title = title, Path = p, IsBookmark = false,
                Info = Strings.Ribbon_Info_Folder, Count = CachedCount(id) });
        }

        private static int CachedCount(string id)
        {
            // A missing key yields -1, the same unknown value that a failed count stores.
            lock (_lock) { int c; return _counts.TryGetValue(id, out c) ? c : -1; }
        }

        // Computes the matching counts on a background thread and caches them, so opening
        // the first-run ribbon never waits on a recursive count of the library / home folder
        // (which can be large and slow). Returns true if counts were (re)computed and cached.
        public static System.Threading.Tasks.Task<bool> RefreshCountsAsync()
        {
            // Only a completed refresh sets the flag, so calls made while one is still running
            // start their own count, and whichever finishes last fills the cache.
            lock (_lock) { if (_computed) return System.Threading.Tasks.Task.FromResult(false); }
            return System.Threading.Tasks.Task.Run(() =>
            {
                // Both lookup sets are loaded once and shared by every card's count.
                var existing = ExistingFilePaths();
                var existingUrls = ExistingBookmarkUrls();
                var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                // BuildCards here fills Count from the old cache, but only Id, Path and IsBookmark
                // are used.
                foreach (var c in BuildCards()) {
                    // A count that throws is stored as -1, so its card shows unknown instead of
                    // failing the whole refresh.
                    try { map[c.Id] = c.IsBookmark ? CountBookmarks(c.Path, existingUrls) : CountNewFiles(c.Path, existing); }
                    catch { map[c.Id] = -1; }
                }
                lock (_lock)
                {
                    // Clearing before copying drops stale counts for ids whose source has vanished
                    // since the last build.
                    _counts.Clear();
                    foreach (var kv in map) _counts[kv.Key] = kv.Value;
                    _computed = true;
                }
                return true;
            });
        }

        // True when the current project has more than one top-level folder (ParentFolder=0).
        public static bool HasUserContent()
        {
            try
            {
                int projectId = DocNodeData.ProjectId;
                if (projectId <= 0) return false;
                // A single root folder counts as no user content: n=1 returns false and n=2
                // returns true.
                var dt = Db.GetDataTable("SELECT COUNT(*) AS c FROM T_Folder WHERE ParentFolder=0 AND ProjectId=" + projectId);
                // SafeInt accepts an int, a long or a numeric string from COUNT, and maps null or
                // DBNull to 0.
                int n = dt != null && dt.Rows.Count > 0 ? SafeInt(dt.Rows[0]["c"]) : 0;
                return n > 1;
            }
            catch { return false; }
        }

        /// <summary>
        /// Collects the project's stored FilePath values, matched case-insensitively. With no
        /// project or a database error it returns an empty set (or what was read so far), so files
        /// on disk count as new.
        /// </summary>
        private static HashSet<string> ExistingFilePaths()
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                int projectId = DocNodeData.ProjectId;
                if (projectId <= 0) return set;
                var dt = Db.GetDataTable("SELECT FilePath FROM T_File WHERE FolderId IN (SELECT FolderId FROM T_Folder WHERE ProjectId=" + projectId + ")");
                if (dt == null) return set;
                foreach (DataRow row in dt.Rows)
                {
                    string v = (row["FilePath"] ?? string.Empty).ToString();
                    if (!string.IsNullOrEmpty(v)) set.Add(v);
                }
            }
            catch { }
            return set;
        }

        private static int CountBookmarks(string path, HashSet<string> existingUrls)
        {
            // Parses the Chromium bookmark file; a null result counts as zero.
            var ar = BookmarkImporter.LoadFromChromium(path);
            return ar == null ? 0 : CountItems(ar, existingUrls);
        }

        /// <summary>
        /// Walks the folder tree recursively, counting each non-null item with a non-empty Url not
        /// already stored. Duplicates within the file each count, so the same unseen URL twice adds
        /// 2.
        /// </summary>
        private static int CountItems(BookmarkFolder f, HashSet<string> existingUrls)
        {
            if (f == null) return 0;
            int n = 0;
            if (f.Items != null)
                foreach (var b in f.Items)
                    if (b != null && !string.IsNullOrEmpty(b.Url) && !existingUrls.Contains(b.Url)) n++;
            if (f.Folders != null)
                foreach (var sub in f.Folders) n += CountItems(sub, existingUrls);
            return n;
        }

        /// <summary>
        /// Bookmark URLs are matched case-insensitively against the FileDesc of the project's .url
        /// rows.
        /// </summary>
        private static HashSet<string> ExistingBookmarkUrls()
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                int projectId = DocNodeData.ProjectId;
                if (projectId <= 0) return set;
                var dt = Db.GetDataTable("SELECT FileDesc FROM T_File WHERE FileExt='.url' AND FolderId IN (SELECT FolderId FROM T_Folder WHERE ProjectId=" + projectId + ")");
                if (dt == null) return set;
                foreach (DataRow row in dt.Rows)
                {
                    string v = (row["FileDesc"] ?? string.Empty).ToString();
                    if (!string.IsNullOrEmpty(v)) set.Add(v);
                }
            }
            catch { }
            return set;
        }

        /// <summary>
        /// Depth-first walk with an explicit stack instead of recursion, so deep trees cannot
        /// overflow the call stack. It stops at 200000 new files, so the result is capped there.
        /// </summary>
        private static int CountNewFiles(string root, HashSet<string> existing)
        {
            int n = 0;
            var stack = new Stack<string>();
            stack.Push(root);
            while (stack.Count > 0 && n < 200000)
            {
                string dir = stack.Pop();
                // An ignored directory is skipped along with its whole subtree, because its
                // children are never pushed.
                if (IgnoreFilter.ShouldIgnore(dir)) continue;
                string[] files = null, subs = null;
                // Unreadable directories leave files or subs null and are passed over instead of
                // aborting the count.
                try { files = Directory.GetFiles(dir); } catch { }
                if (files != null) foreach (var f in files)
                {
                    // Only new, non-ignored files increment n. Reaching 200000 breaks out of this
                    // directory, and the outer loop's check then ends the walk.
                    if (!existing.Contains(f) && !IgnoreFilter.ShouldIgnore(f) && ++n >= 200000) break;
                }
                try { subs = Directory.GetDirectories(dir); } catch { }
                if (subs != null) foreach (var d in subs) stack.Push(d);
            }
            return n;
        }

        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int) return (int)v;
            // A long outside int range falls through to TryParse, which also fails and gives 0.
            if (v is long) { long L = (long)v; if (L >= int.MinValue && L <= int.MaxValue) return (int)L; }
            int n; return int.TryParse(v.ToString(), out n) ? n : 0;
        }
    }
}
