using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Application-level ignore list — patterns stored in T_IgnorePattern,
    /// process-wide cache. A path matched by the rules gets silently dropped
    /// from the Knowledge Base.
    ///
    /// Pattern style mirrors <c>.gitignore</c>:
    /// <list type="bullet">
    ///   <item><c>foo.txt</c>           → match the file at any depth</item>
    ///   <item><c>/foo.txt</c>          → match at root only (after '/' normalization)</item>
    ///   <item><c>node_modules/</c>     → directory at any depth and its contents</item>
    ///   <item><c>*.tmp</c>             → glob match on the file name (no slashes)</item>
    ///   <item><c>!keep/*.tmp</c>       → un-ignore (re-import)</item>
    /// </list>
    /// Paths are normalized to forward slashes and matched case-insensitively.
    /// </summary>
    public static class IgnoreFilter
    {
        /// <summary>
        /// Replaced wholesale, never mutated, so a snapshot taken under the lock stays valid while
        /// Reload swaps in a new list.
        /// </summary>
        private static List<CompiledPattern> _patterns = new List<CompiledPattern>();
        private static int _version;
        private static bool _loaded;
        private static readonly object _lock = new object();

        /// <summary>
        /// Incremented on every Reload, including a failed one, so observers can compare against a
        /// remembered value to know when to re-filter.
        /// </summary>
        public static int Version => _version;

        /// <summary>(Re)load patterns from T_IgnorePattern. Bumps version so observers refresh.</summary>
        public static void Reload()
        {
            DataTable dt;
            try
            {
                // Rows with a NULL Enabled count as enabled. ORDER BY Id fixes rule order, which
                // decides the outcome because the last matching rule wins.
                dt = BraroVan.Common.AdoNet.Db.GetDataTable(
                    "SELECT Pattern FROM T_IgnorePattern WHERE Enabled = 1 OR Enabled IS NULL ORDER BY Id");
            }
            catch
            {
                // Table not available — stay empty.
                lock (_lock)
                {
                    // A failed query still marks the cache loaded, so ShouldIgnore doesn't retry
                    // the database on every call; only an explicit Reload tries again.
                    _patterns = new List<CompiledPattern>();
                    _version++;
                    _loaded = true;
                }
                return;
            }

            var compiled = new List<CompiledPattern>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string raw = row["Pattern"]?.ToString();
                    if (string.IsNullOrWhiteSpace(raw)) continue;
                    // Patterns that reduce to nothing, such as "!", "/" or "!/", come back null
                    // and are dropped.
                    var c = Compile(raw.Trim());
                    if (c != null) compiled.Add(c);
                }
            }
            lock (_lock)
            {
                _patterns = compiled;
                _version++;
                _loaded = true;
            }
        }

        /// <summary>Return true if the given relative path (forward or backslashes) should be
        /// omitted from the knowledge base. Lazy-loads the cache on first call.</summary>
        public static bool ShouldIgnore(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // Two threads can both see _loaded false and both reload. That only costs an extra
            // query and an extra version bump, because the final swap happens under the lock.
            if (!_loaded) Reload();

            List<CompiledPattern> snapshot;
            lock (_lock) snapshot = _patterns;
            if (snapshot.Count == 0) return false;

            // Normalize: forward slashes, no leading slash.
            string rel = path.Replace('\\', '/').TrimStart('/');
            // Splitting "a//b" or "dir/" yields empty segments. A rule that can match an empty
            // string, such as "*", will match them too.
            string[] segments = rel.Split('/');
            bool ignored = false;
            foreach (var p in snapshot)
            {
                // Every rule is evaluated with no early exit, because a later negation can
                // override an earlier match. For example, with "*.tmp" then "!keep.tmp", the path
                // "keep.tmp" ends up not ignored.
                if (Matches(p, rel, segments))
                {
                    // Last matching rule wins (gitignore semantics).
                    ignored = !p.Negate;
                }
            }
            return ignored;
        }

        // ------------------------------------------------------------------ compile

        private sealed class CompiledPattern
        {
            public bool Negate;
            public bool DirOnly;
            public bool HasSlash;
            public bool Anchored;   // true when pattern began with /
            public Regex BodyRegex;
            public string Source;
        }

        /// <summary>
        /// Prefixes are peeled in a fixed order: '!' first, then '/', then a trailing '/'. So "/!x"
        /// is an anchored literal "!x", not a negation.
        /// </summary>
        private static CompiledPattern Compile(string raw)
        {
            string body = raw;
            bool negate = body.StartsWith("!");
            if (negate) body = body.Substring(1);
            bool anchored = body.StartsWith("/");
            if (anchored) body = body.Substring(1);
            bool dirOnly = body.EndsWith("/");
            if (dirOnly) body = body.Substring(0, body.Length - 1);
            if (body.Length == 0) return null;

            // The slash check runs after the leading and trailing slashes are stripped, so
            // "node_modules/" counts as a name pattern and "a/b" as a path pattern.
            bool hasSlash = body.Contains('/');
            string escaped = GlobToRegex(body);
            var rx = new Regex("^" + escaped + "$", RegexOptions.IgnoreCase);
            return new CompiledPattern
            {
                Negate = negate,
                DirOnly = dirOnly,
                HasSlash = hasSlash,
                Anchored = anchored,
                BodyRegex = rx,
                Source = raw,
            };
        }

        /// <summary>Translate a tiny subset of gitignore globs into a regex:
        ///   '*'  → [^/]* (any chars except slash)
        ///   '?'  → [^/] (one char except slash)
        ///   '**' → [^/]* (treated like a single '*')
        ///   other regex specials are escaped.</summary>
        private static string GlobToRegex(string glob)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < glob.Length; i++)
            {
                char c = glob[i];
                if (c == '*')
                {
                    if (i + 1 < glob.Length && glob[i + 1] == '*')
                    {
                        i++;
                    }
                    sb.Append("[^/]*");
                }
                else if (c == '?') sb.Append("[^/]");
                else if (".+()[]{}^$|\\".IndexOf(c) >= 0)
                {
                    sb.Append('\\').Append(c);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        // ---------------------------------------------------------------- matching

        /// <summary>Match a normalized relative path against a compiled pattern.
        /// gitignore rules: file-name patterns match any path segment; path patterns
        /// (containing '/') match from the start (if anchored) or anywhere; directory
        /// patterns match when some prefix equals the pattern and also match everything
        /// inside that directory.</summary>
        private static bool Matches(CompiledPattern p, string fullPath, string[] segments)
        {
            if (!p.HasSlash)
            {
                // File- or dir-name pattern: check every segment (except the last one if dir-only);
                // an anchored one ("/foo.txt") only the first.
                int end = p.DirOnly ? segments.Length - 1 : segments.Length;
                if (p.Anchored) end = Math.Min(end, 1);
                for (int i = 0; i < end; i++)
                {
                    if (p.BodyRegex.IsMatch(segments[i])) return true;
                }
                return false;
            }

            // Path-containing pattern: try to match the path as a prefix (or a suffix when not anchored).
            if (p.Anchored)
            {
                // The compiled regex has ^ and $ around it, so anchored paths must match the whole
                // normalized path, or with DirOnly a leading directory prefix.
                return MatchFromOffset(p, fullPath);
            }
            // Unanchored: the file may sit at any depth. Walk suffixes of the path.
            for (int i = 0; i < segments.Length; i++)
            {
                // The suffixes are rebuilt at every depth. For "src/a/b.cs" they are "src/a/b.cs",
                // "a/b.cs" and "b.cs", which lets "a/b.cs" match at any depth.
                string tail = string.Join("/", segments, i, segments.Length - i);
                if (MatchFromOffset(p, tail)) return true;
            }
            return false;
        }

        private static bool MatchFromOffset(CompiledPattern p, string sub)
        {
            if (p.BodyRegex.IsMatch(sub)) return true;
            // For directory patterns, also treat files under that directory as ignored.
            if (p.DirOnly)
            {
                // Each directory prefix is tried, not only the first. For "x/y/z.txt" with pattern
                // "x/y/" the prefixes are "x" and then "x/y", which matches.
                int slash = sub.IndexOf('/');
                while (slash >= 0)
                {
                    string prefix = sub.Substring(0, slash);
                    if (p.BodyRegex.IsMatch(prefix)) return true;
                    slash = sub.IndexOf('/', slash + 1);
                }
            }
            return false;
        }
    }
}
