using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// The news sources the dashboard settings offer: per-language feeds, Google News top stories
    /// and keyword searches in the chosen language, and a name search over the whole catalog.
    /// </summary>
    public static class NewsCatalog
    {
        public sealed class Entry
        {
            public Entry(string name, string url) { Name = name; Url = url; }
            public string Name { get; }
            public string Url { get; }
        }

        private const string GoogleNews = "https://news.google.com/rss";

        /// <summary>Language code → the feeds that language offers besides Google News.</summary>
        private static readonly (string lang, string name, string url)[] _feeds =
        {
            ("en", "BBC News — World", "https://feeds.bbci.co.uk/news/world/rss.xml"),
            ("en", "BBC News — Technology", "https://feeds.bbci.co.uk/news/technology/rss.xml"),
            ("en", "NPR News", "https://feeds.npr.org/1001/rss.xml"),
            ("en", "The Guardian — World", "https://www.theguardian.com/world/rss"),
            ("zh", "BBC 中文网", "https://feeds.bbci.co.uk/zhongwen/simp/rss.xml"),
            ("de", "Tagesschau", "https://www.tagesschau.de/xml/rss2"),
            ("fr", "Le Monde — International", "https://www.lemonde.fr/international/rss_full.xml"),
        };

        public static IEnumerable<Entry> ForLanguage(string lang)
        {
            lang = Lang(lang);
            var list = new List<Entry> { new Entry("Google News", Relocalize(GoogleNews, lang)) };
            var own = _feeds.Where(f => f.lang == lang).ToList();
            // A language without feeds of its own gets the English ones beside Google News.
            foreach (var f in own.Count > 0 ? own : _feeds.Where(f => f.lang == "en").ToList())
                list.Add(new Entry(f.name, f.url));
            return list;
        }

        public static bool IsGoogleNews(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Host.Equals("news.google.com", StringComparison.OrdinalIgnoreCase);

        /// <summary>Google News URLs get the language/region query of lang; other URLs are unchanged.</summary>
        public static string Relocalize(string url, string lang)
        {
            if (!IsGoogleNews(url)) return url;
            int q = url.IndexOf('?');
            var keep = q < 0 ? new List<string>() : url.Substring(q + 1).Split('&')
                .Where(p => p.Length > 0 && !p.StartsWith("hl=") && !p.StartsWith("gl=") && !p.StartsWith("ceid=")).ToList();
            lang = Lang(lang);
            string region = lang == "zh" ? "CN" : lang == "en" ? "US" : lang.ToUpperInvariant();
            string hl = lang == "zh" ? "zh-CN" : lang == "en" ? "en-US" : lang;
            string ceid = region + ":" + (lang == "zh" ? "zh-Hans" : lang);
            keep.AddRange(new[] { "hl=" + hl, "gl=" + region, "ceid=" + ceid });
            return (q < 0 ? url : url.Substring(0, q)) + "?" + string.Join("&", keep);
        }

        public static string KeywordFeedUrl(string q, string lang) =>
            Relocalize(GoogleNews + "/search?q=" + Uri.EscapeDataString(q ?? ""), lang);

        /// <summary>Catalog feeds of every language whose name contains q; none for a blank q.</summary>
        public static IEnumerable<Entry> Search(string q)
        {
            q = (q ?? "").Trim();
            if (q.Length == 0) return Enumerable.Empty<Entry>();
            return _feeds.Where(f => f.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(f => new Entry(f.name, f.url)).ToList();
        }

        private static string Lang(string lang)
        {
            lang = (lang ?? "").Trim().ToLowerInvariant();
            if (lang.Length > 2) lang = lang.Substring(0, 2);
            return lang.Length == 2 ? lang : "en";
        }
    }
}
