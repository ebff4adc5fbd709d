/*
 * Finds the bookmark stores of Chromium-based browsers and the IE Favorites folder, and turns
 * three formats into one BookmarkFolder tree: Chromium JSON, a folder tree of .url shortcut files,
 * and Netscape-style HTML. Each public Load method checks that its path exists, reads it, and
 * hands the text or directory to a parse or scan method. The JSON and Favorites paths build the
 * tree by recursion and drop folders that end up empty. The HTML parser instead walks tags with a
 * stack of open folders and keeps empty folders. DetectAvailableSources probes the fixed locations
 * and reports only those present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace BraroVan.Document.Editor.BookmarkImport;

public static class BookmarkImporter
{
    /// <summary>
    /// Tries the Windows layout under LocalApplicationData first and falls back to the Linux layout
    /// under ApplicationData. If neither exists, the Windows path is returned.
    /// </summary>
    public static string GetChromeBookmarksPath()
        => FirstExisting(CombineUserData("Google", "Chrome", "User Data", "Default", "Bookmarks"),
                         CombineConfig("google-chrome", "Default", "Bookmarks"));

    public static string GetEdgeBookmarksPath()
        => FirstExisting(CombineUserData("Microsoft", "Edge", "User Data", "Default", "Bookmarks"),
                         CombineConfig("microsoft-edge", "Default", "Bookmarks"));

    public static string GetBraveBookmarksPath()
        => FirstExisting(CombineUserData("BraveSoftware", "Brave-Browser", "User Data", "Default", "Bookmarks"),
                         CombineConfig("BraveSoftware", "Brave-Browser", "Default", "Bookmarks"));

    /// <summary>On Linux the browsers keep their profiles under ~/.config (ApplicationData).</summary>
    private static string CombineConfig(params string[] segments)
        => Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) }.Concat(segments).ToArray());

    /// <summary>The Windows path when it exists, else the Linux one when that exists, else the Windows path.</summary>
    private static string FirstExisting(string windowsPath, string linuxPath)
        => !File.Exists(windowsPath) && File.Exists(linuxPath) ? linuxPath : windowsPath;

    /// <summary>
    /// GetFolderPath returns an empty string where the platform has no Favorites folder, and TryAdd
    /// skips such paths.
    /// </summary>
    public static string GetIEFavoritesPath()
        => Environment.GetFolderPath(Environment.SpecialFolder.Favorites);

    private static string CombineUserData(params string[] segments)
    {
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(new[] { local }.Concat(segments).ToArray());
    }

    /// <summary>
    /// Results come in the fixed order Chrome, Edge, Brave, IEFavorites. Only these four kinds are
    /// ever detected; HTML sources have to be given by path.
    /// </summary>
    public static IReadOnlyList<(BookmarkSource source, string detectedPath)> DetectAvailableSources()
    {
        var list = new List<(BookmarkSource, string)>();
        TryAdd(BookmarkSource.Chrome, GetChromeBookmarksPath());
        TryAdd(BookmarkSource.Edge, GetEdgeBookmarksPath());
        TryAdd(BookmarkSource.Brave, GetBraveBookmarksPath());
        TryAdd(BookmarkSource.IEFavorites, GetIEFavoritesPath());
        return list;

        void TryAdd(BookmarkSource s, string p)
        {
            try
            {
                // Both checks are needed because the Chromium paths are files while Favorites is a
                // directory. Any exception while probing is swallowed, so one unreadable location
                // does not stop the others.
                if (!string.IsNullOrEmpty(p) && (File.Exists(p) || Directory.Exists(p)))
                {
                    list.Add((s, p));
                }
            }
            catch
            {
                // ignore
            }
        }
    }

    /// <summary>
    /// A missing file throws FileNotFoundException. Malformed JSON surfaces as the exception thrown
    /// by JsonDocument.Parse.
    /// </summary>
    public static BookmarkFolder LoadFromChromium(string bookmarksJsonPath)
    {
        if (!File.Exists(bookmarksJsonPath))
        {
            throw new FileNotFoundException("Bookmarks JSON not found", bookmarksJsonPath);
        }

        string json = File.ReadAllText(bookmarksJsonPath, Encoding.UTF8);
        return ParseChromiumJson(json);
    }

    /// <summary>
    /// The root is always named "Favorites". Subfolders with no shortcuts anywhere below them are
    /// left out.
    /// </summary>
    public static BookmarkFolder LoadFromIEFavorites(string favoritesFolderPath)
    {
        if (!Directory.Exists(favoritesFolderPath))
        {
            throw new DirectoryNotFoundException(favoritesFolderPath);
        }

        var root = new BookmarkFolder { Name = "Favorites" };
        ScanFavoritesFolder(new DirectoryInfo(favoritesFolderPath), root);
        return root;
    }

    public static BookmarkFolder LoadFromNetscapeHtml(string htmlFilePath)
    {
        if (!File.Exists(htmlFilePath))
        {
            throw new FileNotFoundException("HTML bookmark file not found", htmlFilePath);
        }

        // No encoding is given, so File.ReadAllText detects a BOM and otherwise reads the file as
        // UTF-8.
        string html = File.ReadAllText(htmlFilePath);
        return ParseNetscapeHtml(html);
    }

    /// <summary>
    /// The root is always named "Bookmarks". Only the three known keys under "roots" are read, in
    /// this order, and any other key is ignored. JSON without "roots" gives an empty root.
    /// </summary>
    public static BookmarkFolder ParseChromiumJson(string json)
    {
        var root = new BookmarkFolder { Name = "Bookmarks" };
        using JsonDocument doc = JsonDocument.Parse(json);
        if (!doc.RootElement.TryGetProperty("roots", out JsonElement roots))
        {
            return root;
        }

        TryAddRoot(roots, "bookmark_bar", "Bookmarks bar", root);
        TryAddRoot(roots, "other", "Other bookmarks", root);
        TryAddRoot(roots, "synced", "Mobile / synced", root);
        return root;
    }

    private static void TryAddRoot(JsonElement roots, string key, string fallbackName, BookmarkFolder parent)
    {
        if (!roots.TryGetProperty(key, out JsonElement node))
        {
            return;
        }

        // A root whose tree holds no items or folders is not attached, so an empty "synced"
        // section does not appear.
        BookmarkFolder? sub = ParseChromiumFolder(node, fallbackName);
        if (sub != null && (sub.Folders.Count > 0 || sub.Items.Count > 0))
        {
            parent.Folders.Add(sub);
        }
    }

    private static BookmarkFolder? ParseChromiumFolder(JsonElement el, string fallbackName)
    {
        // The fallback is used when "name" is missing, null or empty. A non-string "name" makes
        // GetString throw.
        string name = el.TryGetProperty("name", out JsonElement n) ? n.GetString() ?? fallbackName : fallbackName;
        var folder = new BookmarkFolder { Name = string.IsNullOrEmpty(name) ? fallbackName : name };

        // Without a children array the folder comes back with only its name, so callers prune it
        // as empty.
        if (!el.TryGetProperty("children", out JsonElement children) || children.ValueKind != JsonValueKind.Array)
        {
            return folder;
        }

        foreach (JsonElement ch in children.EnumerateArray())
        {
            // Children whose "type" is missing or is neither "folder" nor "url" are skipped.
            string type = ch.TryGetProperty("type", out JsonElement tEl) ? tEl.GetString() ?? "" : "";
            if (type == "folder")
            {
                // Nested folders with no name become "Folder". Recursion depth follows the nesting
                // depth of the JSON.
                BookmarkFolder? sub = ParseChromiumFolder(ch, "Folder");
                if (sub != null && (sub.Folders.Count > 0 || sub.Items.Count > 0))
                {
                    folder.Folders.Add(sub);
                }
            }
            else if (type == "url")
            {
                string title = ch.TryGetProperty("name", out JsonElement nameEl) ? nameEl.GetString() ?? "" : "";
                string url = ch.TryGetProperty("url", out JsonElement urlEl) ? urlEl.GetString() ?? "" : "";
                // Entries without a usable URL are dropped. Below, an empty title falls back to
                // the URL.
                if (string.IsNullOrWhiteSpace(url))
                {
                    continue;
                }

                DateTime? when = null;
                // date_added is only read when stored as a JSON string; a numeric value leaves the
                // date null.
                if (ch.TryGetProperty("date_added", out JsonElement dateEl) && dateEl.ValueKind == JsonValueKind.String)
                {
                    when = ParseChromeTime(dateEl.GetString());
                }

                folder.Items.Add(new BookmarkItem
                {
                    Title = string.IsNullOrWhiteSpace(title) ? url : title,
                    Url = url,
                    AddedUtc = when
                });
            }
        }

        return folder;
    }

    /// <summary>
    /// Chrome stores add time as microseconds since 1601-01-01 UTC.
    /// </summary>
    private static DateTime? ParseChromeTime(string? s)
    {
        // Empty strings, non-numeric text and values of zero or below give null. Microseconds
        // times 10 gives 100-ns ticks: "1000000" becomes 10,000,000 ticks, one second after the
        // epoch. A result past DateTime's range makes AddTicks throw, and that is caught as null.
        if (string.IsNullOrEmpty(s) || !long.TryParse(s, out long ticks) || ticks <= 0)
        {
            return null;
        }

        try
        {
            var epoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddTicks(ticks * 10L);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Lists the shortcut files first, then the subfolders. A listing that fails, for example for
    /// lack of access, counts as empty instead of aborting the scan.
    /// </summary>
    private static void ScanFavoritesFolder(DirectoryInfo dir, BookmarkFolder parent)
    {
        FileInfo[] files;
        try
        {
            files = dir.GetFiles("*.url");
        }
        catch
        {
            files = [];
        }

        foreach (FileInfo f in files)
        {
            // Files with no URL line or that cannot be read are skipped. The title is the file
            // name without ".url", and the date is the file's creation time.
            string url = TryReadUrlShortcut(f.FullName);
            if (!string.IsNullOrEmpty(url))
            {
                parent.Items.Add(new BookmarkItem
                {
                    Title = Path.GetFileNameWithoutExtension(f.Name),
                    Url = url,
                    AddedUtc = f.CreationTimeUtc
                });
            }
        }

        DirectoryInfo[] subs;
        try
        {
            subs = dir.GetDirectories();
        }
        catch
        {
            subs = [];
        }

        foreach (DirectoryInfo sub in subs)
        {
            var f = new BookmarkFolder { Name = sub.Name };
            ScanFavoritesFolder(sub, f);
            // Since pruning happens after recursion, a chain of nested empty folders is dropped
            // entirely.
            if (f.Folders.Count > 0 || f.Items.Count > 0)
            {
                parent.Folders.Add(f);
            }
        }
    }

    private static string? TryReadUrlShortcut(string urlFilePath)
    {
        try
        {
            foreach (string line in File.ReadAllLines(urlFilePath))
            {
                if (line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(4).Trim();
                }
            }
        }
        catch
        {
            // ignore
        }

        return null;
    }

    /// <summary>
    /// Captures the attribute text and the link text of an anchor. A tag nested inside the link
    /// text prevents a match.
    /// </summary>
    private static readonly Regex _anchorRx =
        new Regex(@"<A\s+([^>]*?)>([^<]*)</A>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Only double-quoted HREF values are recognised; single-quoted or unquoted ones leave the
    /// anchor without a URL.
    /// </summary>
    private static readonly Regex _hrefRx =
        new Regex(@"HREF\s*=\s*""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private static readonly Regex _h3Rx =
        new Regex(@"<H3[^>]*>([^<]*)</H3>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Scans tags from left to right, and the top of the stack is the folder new entries go into.
    /// An H3 adds a folder and makes it current, "&lt;/DL" returns to its parent, and an A with
    /// HREF adds an item. For "&lt;H3&gt;A&lt;/H3&gt;&lt;DL&gt;&lt;A
    /// HREF="u"&gt;t&lt;/A&gt;&lt;/DL&gt;" the result is folder A holding item t, with later
    /// entries back under the root. ADD_DATE is not read, so AddedUtc stays null.
    /// </summary>
    public static BookmarkFolder ParseNetscapeHtml(string html)
    {
        var root = new BookmarkFolder { Name = "Bookmarks" };
        var stack = new Stack<BookmarkFolder>();
        stack.Push(root);

        int pos = 0;
        while (pos < html.Length)
        {
            int lt = html.IndexOf('<', pos);
            if (lt < 0)
            {
                break;
            }

            int gt = html.IndexOf('>', lt);
            if (gt < 0)
            {
                break;
            }

            // The upper-cased copy is only used to recognise the tag. The regexes run on the
            // original text so names and URLs keep their case.
            string tag = html.Substring(lt, gt - lt + 1).ToUpperInvariant();
            if (tag.StartsWith("</DL"))
            {
                // The root is never popped, so surplus closing tags leave entries under the root.
                if (stack.Count > 1)
                {
                    stack.Pop();
                }
            }
            else if (tag.StartsWith("<H3"))
            {
                Match m = _h3Rx.Match(html, lt);
                // Requiring the match to start at this '<' stops the regex from grabbing a later
                // heading. Without that match the tag is skipped as an ordinary tag.
                if (m.Success && m.Index == lt)
                {
                    var f = new BookmarkFolder { Name = System.Net.WebUtility.HtmlDecode(m.Groups[1].Value.Trim()) };
                    if (string.IsNullOrEmpty(f.Name))
                    {
                        f.Name = "Folder";
                    }

                    stack.Peek().Folders.Add(f);
                    stack.Push(f);
                    // Moves the cursor past "</H3>" so the heading text and closing tag are not
                    // scanned again.
                    gt = m.Index + m.Length - 1;
                }
            }
            else if (tag.StartsWith("<A"))
            {
                Match m = _anchorRx.Match(html, lt);
                if (m.Success && m.Index == lt)
                {
                    Match hm = _hrefRx.Match(m.Groups[1].Value);
                    if (hm.Success)
                    {
                        string url = System.Net.WebUtility.HtmlDecode(hm.Groups[1].Value.Trim());
                        string title = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value.Trim());
                        if (!string.IsNullOrEmpty(url))
                        {
                            stack.Peek().Items.Add(new BookmarkItem { Title = string.IsNullOrEmpty(title) ? url : title, Url = url });
                        }
                    }

                    // Skips past "</A>", so the link text is never treated as markup.
                    gt = m.Index + m.Length - 1;
                }
            }

            // Resumes just after the current tag, or after the whole matched element.
            pos = gt + 1;
        }

        return root;
    }
}
