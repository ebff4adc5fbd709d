using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BraroVan.Document.Services
{
    public sealed class NewsItem
    {
        public string Headline { get; set; }
        public string Summary { get; set; }
        public string Link { get; set; }
        public string Source { get; set; }
    }

    public sealed class NewsGroup
    {
        public string Title { get; set; }
        public List<NewsItem> Items { get; set; } = new List<NewsItem>();
    }

    public sealed class NewsDigest
    {
        public bool Ok { get; set; }
        public string Brief { get; set; }
        public List<NewsGroup> Groups { get; set; } = new List<NewsGroup>();
    }

    /// <summary>
    /// Reads the enabled RSS/Atom sources of the dashboard settings, one group per topic (or per
    /// source when it has none), and lets the configured AI curate, translate and brief them when
    /// the settings ask for it. The page renders only the cached digest.
    /// </summary>
    public static class NewsService
    {
        private const int ItemsPerSource = 8;
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public static NewsDigest Cached { get; private set; }

        public static async Task<bool> RefreshAsync(DashboardSettings s, CancellationToken ct)
        {
            var digest = new NewsDigest();
            foreach (var src in (s.NewsSources ?? new List<NewsSource>()).Where(x => x != null && x.Enabled && !string.IsNullOrWhiteSpace(x.Url)))
            {
                try
                {
                    var items = ParseFeed(await _http.GetStringAsync(src.Url), src.Label);
                    if (items.Count == 0) continue;
                    string title = string.IsNullOrWhiteSpace(src.Topic) ? src.Label : src.Topic;
                    var g = digest.Groups.FirstOrDefault(x => string.Equals(x.Title, title, StringComparison.OrdinalIgnoreCase));
                    if (g == null) digest.Groups.Add(g = new NewsGroup { Title = title });
                    g.Items.AddRange(items.Take(ItemsPerSource));
                }
                catch (Exception) { }
                ct.ThrowIfCancellationRequested();
            }
            digest.Ok = digest.Groups.Count > 0;
            if (digest.Ok && (s.NewsAiCurate || s.NewsAiTranslate || s.NewsAiSummary))
                await ApplyAiAsync(digest, s, ct);
            Cached = digest;
            return digest.Ok;
        }

        /// <summary>RSS 2.0 channel items or Atom entries; summaries lose their markup.</summary>
        internal static List<NewsItem> ParseFeed(string xml, string sourceLabel)
        {
            var root = XDocument.Parse(xml).Root;
            var list = new List<NewsItem>();
            string feedTitle = null;
            foreach (var e in root.Descendants())
            {
                string n = e.Name.LocalName;
                if (feedTitle == null && n == "title") feedTitle = e.Value.Trim();
                if (n != "item" && n != "entry") continue;
                string Child(params string[] names) => e.Elements().FirstOrDefault(c => names.Contains(c.Name.LocalName))?.Value;
                var link = e.Elements().FirstOrDefault(c => c.Name.LocalName == "link");
                list.Add(new NewsItem
                {
                    Headline = Plain(Child("title")),
                    Summary = Plain(Child("description", "summary", "content")),
                    Link = (link?.Attribute("href")?.Value ?? link?.Value ?? "").Trim(),
                    Source = string.IsNullOrWhiteSpace(sourceLabel) ? feedTitle : sourceLabel
                });
            }
            return list.Where(i => i.Headline.Length > 0).ToList();
        }

        private static string Plain(string html)
        {
            var t = WebUtility.HtmlDecode(Regex.Replace(html ?? "", "<[^>]+>", " "));
            t = Regex.Replace(t, @"\s+", " ").Trim();
            return t.Length <= 240 ? t : t.Substring(0, 240) + "…";
        }

        /// <summary>
        /// Sends the numbered headlines to the AI chain and takes back its grouping, wording and
        /// brief. Any failure leaves the feed digest as read.
        /// </summary>
        private static async Task ApplyAiAsync(NewsDigest digest, DashboardSettings s, CancellationToken ct)
        {
            try
            {
                var all = digest.Groups.SelectMany(g => g.Items).ToList();
                var input = string.Join("\n", all.Select((it, i) => i + ". " + it.Headline + " — " + it.Summary));
                string lang = s.EffectiveLanguage;
                string instructions = "You edit a news digest from numbered headlines. "
                    + (s.NewsAiCurate ? "Keep only the most important items, grouped by topic. " : "Keep every item in its group. ")
                    + (s.NewsAiTranslate ? "Write headlines and summaries in the language with code '" + lang + "'. " : "Keep the original wording. ")
                    + (s.NewsAiSummary ? "Add a two-sentence brief of the day in the language with code '" + lang + "'. " : "")
                    + "Respond with ONLY a JSON object {\"brief\":\"...\",\"groups\":[{\"title\":\"...\",\"items\":[{\"id\":0,\"headline\":\"...\",\"summary\":\"...\"}]}]} where id is the headline's number.";
                var result = await AiChatClient.PostJsonAsync(instructions, input, ct);
                if (result == null || !result.HasContent || result.Content.ValueKind != JsonValueKind.Object) return;

                var groups = new List<NewsGroup>();
                if (result.Content.TryGetProperty("groups", out var ga) && ga.ValueKind == JsonValueKind.Array)
                    foreach (var g in ga.EnumerateArray())
                    {
                        var ng = new NewsGroup { Title = Str(g, "title") };
                        if (g.TryGetProperty("items", out var ia) && ia.ValueKind == JsonValueKind.Array)
                            foreach (var it in ia.EnumerateArray())
                            {
                                if (!it.TryGetProperty("id", out var idv) || !idv.TryGetInt32(out int id) || id < 0 || id >= all.Count) continue;
                                var src = all[id];
                                ng.Items.Add(new NewsItem
                                {
                                    Headline = Str(it, "headline") ?? src.Headline,
                                    Summary = Str(it, "summary") ?? src.Summary,
                                    Link = src.Link,
                                    Source = src.Source
                                });
                            }
                        if (ng.Items.Count > 0) groups.Add(ng);
                    }
                if (groups.Count > 0) digest.Groups = groups;
                if (s.NewsAiSummary) digest.Brief = Str(result.Content, "brief");
            }
            catch (Exception) { }
        }

        private static string Str(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(v.GetString()) ? v.GetString() : null;
    }
}
