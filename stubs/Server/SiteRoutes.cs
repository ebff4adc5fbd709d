// Stands in for the vendor's site-builder API (SiteWizardClient at BelmeTraSettings.ApiBaseUrl):
// projects, sites, pages, layout generation, preview publishing and domain checks, kept as records in
// the state folder's sites/<account>.json. The layout is built from the words of the prompt; domains are
// recorded for the site but nothing is registered anywhere.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private void AddSiteRoutes()
    {
        _routes.Add(r =>
        {
            bool api = r.Path.StartsWith("/api/projects", StringComparison.OrdinalIgnoreCase) || r.Path.StartsWith("/api/sites", StringComparison.OrdinalIgnoreCase)
                       || r.Path.StartsWith("/api/domains/", StringComparison.OrdinalIgnoreCase);
            if (!api) return false;
            string? user = SignedInUser(r);
            if (user == null) return Unauthorized(r);
            string file = Path.Combine(Dir("sites"), Safe(user) + ".json");
            lock (_photoGate)
            {
                var db = ReadJsonFile(file) as JsonObject ?? new JsonObject();
                JsonArray Table(string name) => db[name] as JsonArray ?? (JsonArray)(db[name] = new JsonArray());
                JsonObject Insert(string table, JsonObject row)
                {
                    row["id"] = (db["nextId"]?.GetValue<long>() ?? 1);
                    db["nextId"] = row["id"]!.GetValue<long>() + 1;
                    row["createdAt"] = DateTime.UtcNow.ToString("o");
                    Table(table).Add(row);
                    return row;
                }
                JsonObject? Find(string table, long id) => Table(table).OfType<JsonObject>().FirstOrDefault(x => x["id"]!.GetValue<long>() == id);
                var b = r.Method == "POST" ? r.JsonBody : new JsonObject();
                var m = Regex.Match(r.Path, "^/api/sites/(\\d+)/(pages|layout/generate|publish)$", RegexOptions.IgnoreCase);
                JsonObject? site = m.Success ? Find("sites", long.Parse(m.Groups[1].Value)) : null;
                JsonNode answer;

                if (r.Is("GET", "/api/projects")) answer = Table("projects").DeepClone();
                else if (r.Is("POST", "/api/projects")) answer = Insert("projects", new JsonObject { ["name"] = (string?)b["name"], ["description"] = (string?)b["description"] }).DeepClone();
                else if (r.Is("POST", "/api/sites"))
                {
                    long pid = b["projectId"]?.GetValue<long>() ?? 0;
                    if (Find("projects", pid) == null) { r.Json(400, new JsonObject { ["error"] = "Unknown project " + pid + "." }); return true; }
                    answer = Insert("sites", new JsonObject { ["name"] = (string?)b["name"], ["description"] = (string?)b["description"], ["domain"] = (string?)b["domain"], ["projectId"] = pid }).DeepClone();
                }
                else if (m.Success && site == null) { r.Json(404, new JsonObject { ["error"] = "No such site." }); return true; }
                else if (m.Success && r.Method == "POST" && m.Groups[2].Value == "pages")
                    answer = Insert("pages", new JsonObject { ["siteId"] = site!["id"]!.DeepClone(), ["name"] = (string?)b["name"], ["slug"] = (string?)b["slug"], ["content"] = (string?)b["content"] }).DeepClone();
                else if (m.Success && r.Method == "POST" && m.Groups[2].Value.StartsWith("layout", StringComparison.OrdinalIgnoreCase))
                {
                    string prompt = (string?)b["prompt"] ?? "";
                    var page = Find("pages", b["pageId"]?.GetValue<long>() ?? 0);
                    if (page == null || prompt.Trim().Length == 0)
                    {
                        r.Json(400, new JsonObject { ["success"] = false, ["error"] = page == null ? "Unknown page." : "The prompt is empty." });
                        return true;
                    }
                    var layout = LayoutFromPrompt((string?)site!["name"] ?? "", prompt);
                    page["content"] = (string?)layout["html"];
                    answer = new JsonObject { ["success"] = true, ["siteId"] = site["id"]!.DeepClone(), ["pageId"] = page["id"]!.DeepClone(), ["layout"] = layout };
                }
                else if (m.Success && r.Method == "POST")
                {
                    site!["publishedDomain"] = (string?)b["domain"];
                    answer = new JsonObject { ["success"] = true, ["previewUrl"] = BaseUrl + "/preview/sites/" + site["id"] };
                }
                else if (r.Is("GET", "/api/domains/check-availability"))
                {
                    string name = Regex.Replace((r.Query("domainName") ?? "").Trim().ToLowerInvariant(), "[^a-z0-9.-]", "");
                    string stem = name.Contains(".") ? name.Substring(0, name.IndexOf('.')) : name;
                    var taken = AllDomains();
                    var o = new JsonObject();
                    foreach (string tld in name.Contains(".") ? new[] { name.Substring(name.IndexOf('.')) } : new[] { ".com", ".net", ".org" })
                        o[stem + tld] = new JsonObject { ["status"] = taken.Contains(stem + tld) ? "taken" : "available", ["price"] = 8m + stem.Length % 7 + (tld == ".com" ? 4m : 0m) };
                    answer = o;
                }
                else if (r.Is("POST", "/api/domains/fulfill"))
                {
                    var s = Find("sites", b["siteId"]?.GetValue<long>() ?? 0);
                    string domain = ((string?)b["domain"] ?? "").Trim().ToLowerInvariant();
                    if (s == null || domain.Length == 0 || AllDomains().Contains(domain))
                    {
                        r.Json(409, new JsonObject { ["status"] = "Error", ["message"] = s == null ? "Unknown site." : "The domain is not available." });
                        return true;
                    }
                    s["domain"] = domain;
                    answer = new JsonObject { ["status"] = "Pending", ["message"] = "Recorded for the site; this stand-in registers no domains." };
                }
                else { r.Json(404, new JsonObject { ["error"] = "No such route." }); return true; }

                WriteJsonFile(file, db);
                r.Json(r.Method == "POST" && answer is JsonObject ao && ao["id"] != null ? 201 : 200, answer);
                return true;
            }
        });

        // The published preview: the last generated page of the site.
        _routes.Add(r =>
        {
            var m = Regex.Match(r.Path, "^/preview/sites/(\\d+)$");
            if (r.Method != "GET" || !m.Success) return false;
            foreach (var f in Directory.GetFiles(Dir("sites"), "*.json"))
            {
                var db = ReadJsonFile(f);
                var page = (db?["pages"] as JsonArray)?.OfType<JsonObject>().LastOrDefault(p => p["siteId"]?.ToString() == m.Groups[1].Value && !string.IsNullOrEmpty((string?)p["content"]));
                if (page != null) { r.Send(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes((string)page["content"]!)); return true; }
            }
            r.Json(404, new JsonObject { ["error"] = "Nothing published for this site." });
            return true;
        });
    }

    private HashSet<string> AllDomains()
    {
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in Directory.GetFiles(Dir("sites"), "*.json"))
            foreach (var s in (ReadJsonFile(f)?["sites"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                if (!string.IsNullOrEmpty((string?)s["domain"])) set.Add((string)s["domain"]!);
        return set;
    }

    /// <summary>A page layout from the prompt: its first sentence is the hero, each further sentence a section.</summary>
    private static JsonObject LayoutFromPrompt(string siteName, string prompt)
    {
        var sentences = Regex.Split(prompt.Trim(), "(?<=[.!?。！？])\\s*").Where(s => s.Trim().Length > 0).Select(s => s.Trim()).ToList();
        string title = siteName.Length > 0 ? siteName : string.Join(" ", sentences[0].Split(' ').Take(6));
        var sections = new JsonArray();
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset='utf-8'><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>");
        html.Append("<header><h1>").Append(WebUtility.HtmlEncode(title)).Append("</h1><p>").Append(WebUtility.HtmlEncode(sentences[0])).Append("</p></header>");
        foreach (string s in sentences.Skip(1))
        {
            string heading = string.Join(" ", s.TrimEnd('.', '!', '?').Split(' ').Take(4));
            sections.Add(new JsonObject { ["type"] = "text", ["heading"] = heading, ["text"] = s });
            html.Append("<section><h2>").Append(WebUtility.HtmlEncode(heading)).Append("</h2><p>").Append(WebUtility.HtmlEncode(s)).Append("</p></section>");
        }
        html.Append("</body></html>");
        return new JsonObject { ["title"] = title, ["hero"] = sentences[0], ["sections"] = sections, ["html"] = html.ToString() };
    }
}
