// Stands in for an OpenAI-compatible chat endpoint (AiChatClient, AiSummaryService: POST
// .../chat/completions) and a local Ollama (LocalAiDetector: /api/version, /api/tags, /api/pull).
// Replies are computed from the request: a summary is the first sentence of the user's text, a prompt
// that asks for a JSON object gets the template's keys filled from the words of the text, an image is
// described from its pixels; usage counts the words. Pulled models are recorded in ollama/models.json.
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private void AddAiRoutes()
    {
        _routes.Add(r =>
        {
            if (r.Method != "POST" || !r.Path.EndsWith("/chat/completions", StringComparison.OrdinalIgnoreCase)) return false;
            var b = r.JsonBody;
            string system = "", user = "";
            var images = new List<string>();
            foreach (var m in (b["messages"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                var parts = m["content"] is JsonArray a ? a.OfType<JsonObject>().ToList() : new List<JsonObject> { new JsonObject { ["type"] = "text", ["text"] = (string?)m["content"] } };
                foreach (var p in parts)
                {
                    if ((string?)p["type"] == "image_url") images.Add((string?)p["image_url"]?["url"] ?? "");
                    else if ((string?)m["role"] == "system") system += (string?)p["text"] + "\n";
                    else user += (string?)p["text"] + "\n";
                }
            }
            // OpenAI's error object also carries type, param and code fields. Here it holds only
            // the message.
            if (user.Trim().Length == 0 && images.Count == 0) { r.Json(400, new JsonObject { ["error"] = new JsonObject { ["message"] = "No user message." } }); return true; }
            string reply = system.IndexOf("JSON", StringComparison.OrdinalIgnoreCase) >= 0 ? JsonReply(system, user).ToJsonString()
                : images.Count > 0 ? DescribeImages(images) : FirstSentence(user.Contains("Content:") ? user.Substring(user.IndexOf("Content:") + 8) : user);
            int inWords = Words(system + " " + user), outWords = Words(reply);
            r.Json(200, new JsonObject
            {
                ["id"] = "chatcmpl-" + Guid.NewGuid().ToString("N").Substring(0, 12), ["object"] = "chat.completion",
                ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["model"] = (string?)b["model"] ?? "",
                ["choices"] = new JsonArray(new JsonObject { ["index"] = 0, ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = reply }, ["finish_reason"] = "stop" }),
                ["usage"] = new JsonObject { ["prompt_tokens"] = inWords, ["completion_tokens"] = outWords, ["total_tokens"] = inWords + outWords }
            });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/api/version")) return false;
            r.Json(200, new JsonObject { ["version"] = "0.0.0-standin" });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/api/tags")) return false;
            // Entries hold only the fields written by /api/pull below. Ollama's own list also
            // gives each model a details object.
            r.Json(200, new JsonObject { ["models"] = ReadJsonFile(Path.Combine(Dir("ollama"), "models.json")) ?? new JsonArray() });
            return true;
        });

        // Streams Ollama's status lines; the size is worked out from the parameter count in the name ("3b").
        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/pull")) return false;
            string name = ((string?)r.JsonBody["name"] ?? (string?)r.JsonBody["model"] ?? "").Trim();
            var res = r.Ctx.Response;
            res.StatusCode = 200;
            res.ContentType = "application/x-ndjson";
            res.SendChunked = true;
            void Line(JsonObject o) { byte[] d = Encoding.UTF8.GetBytes(o.ToJsonString() + "\n"); res.OutputStream.Write(d, 0, d.Length); res.OutputStream.Flush(); }
            Line(new JsonObject { ["status"] = "pulling manifest" });
            if (!Regex.IsMatch(name, "^[A-Za-z0-9._/-]+(:[A-Za-z0-9._-]+)?$")) { Line(new JsonObject { ["error"] = "invalid model name" }); return true; }
            var pm = Regex.Match(name, "(\\d+(?:\\.\\d+)?)b", RegexOptions.IgnoreCase);
            long total = (long)((pm.Success ? double.Parse(pm.Groups[1].Value, CultureInfo.InvariantCulture) : 1) * 600_000_000);
            // A real sha256 digest has 64 hex digits. Here it is at most eight, taken from the
            // name's string hash code, which .NET randomises per process, so the same model gets a
            // different digest after a restart.
            string digest = "sha256:" + Math.Abs(name.GetHashCode()).ToString("x8");
            for (int i = 1; i <= 4; i++) Line(new JsonObject { ["status"] = "downloading " + digest, ["digest"] = digest, ["total"] = total, ["completed"] = total * i / 4 });
            Line(new JsonObject { ["status"] = "verifying sha256 digest" });
            Line(new JsonObject { ["status"] = "writing manifest" });
            lock (_photoGate)
            {
                string file = Path.Combine(Dir("ollama"), "models.json");
                var models = ReadJsonFile(file) as JsonArray ?? new JsonArray();
                string full = name.Contains(":") ? name : name + ":latest";
                if (!models.OfType<JsonObject>().Any(m => (string?)m["name"] == full))
                    models.Add(new JsonObject { ["name"] = full, ["model"] = full, ["size"] = total, ["digest"] = digest, ["modified_at"] = DateTime.UtcNow.ToString("o") });
                WriteJsonFile(file, models);
            }
            Line(new JsonObject { ["status"] = "success" });
            return true;
        });
    }

    private static int Words(string s) => Regex.Matches(s ?? "", "\\w+").Count;

    private static string FirstSentence(string text)
    {
        string t = Regex.Replace(text ?? "", "\\s+", " ").Trim();
        var m = Regex.Match(t, "^.*?[.!?。！？](?=\\s|$)");
        string s = m.Success ? m.Value : t;
        return s.Length > 120 ? s.Substring(0, 117).TrimEnd() + "..." : s;
    }

    /// <summary>Size and main colour of each picture, read from its data URL.</summary>
    private static string DescribeImages(List<string> urls)
    {
        var parts = new List<string>();
        foreach (string u in urls)
        {
            try
            {
                using var ms = new MemoryStream(Convert.FromBase64String(u.Substring(u.IndexOf(',') + 1)));
                using var img = new Bitmap(ms);
                long rs = 0, gs = 0, bs = 0, n = 0;
                for (int y = 0; y < img.Height; y += Math.Max(1, img.Height / 32))
                    for (int x = 0; x < img.Width; x += Math.Max(1, img.Width / 32)) { var c = img.GetPixel(x, y); rs += c.R; gs += c.G; bs += c.B; n++; }
                var avg = Color.FromArgb((int)(rs / n), (int)(gs / n), (int)(bs / n));
                string tone = avg.GetBrightness() > 0.8 ? "bright white" : avg.GetBrightness() < 0.2 ? "dark" : avg.GetSaturation() < 0.15 ? "grey"
                    : new[] { "red", "orange", "yellow", "green", "cyan", "blue", "purple", "pink" }[(int)(avg.GetHue() / 45) % 8];
                parts.Add(img.Width + "×" + img.Height + " picture in mostly " + tone + " tones");
            }
            catch { parts.Add("picture that could not be read"); }
        }
        return parts.Count == 1 ? "A " + parts[0] + "." : "A video of " + parts.Count + " frames: " + string.Join("; ", parts.Distinct()) + ".";
    }

    /// <summary>The first JSON object written out in the prompt, when it parses as JSON.</summary>
    private static JsonNode? TemplateJson(string system)
    {
        int start = system.IndexOf('{'), depth = 0;
        for (int i = start; start >= 0 && i < system.Length; i++)
        {
            depth += system[i] == '{' ? 1 : system[i] == '}' ? -1 : 0;
            if (depth == 0) { try { return JsonNode.Parse(system.Substring(start, i - start + 1)); } catch { return null; } }
        }
        return null;
    }

    /// <summary>
    /// Fills a JSON template from the text: a list of plain objects gets one per numbered line ("3. headline — text"),
    /// a list of objects holding lists gets one; numbers take the line's number, strings its parts.
    /// </summary>
    private static JsonNode Fill(JsonNode tpl, string text, (int id, string line)? item)
    {
        if (tpl is JsonObject o)
        {
            var r = new JsonObject();
            foreach (var p in o)
            {
                if (p.Value is JsonArray a && a.FirstOrDefault() is JsonObject inner)
                {
                    var list = new JsonArray();
                    if (inner.Any(x => x.Value is JsonArray)) list.Add(Fill(inner, text, item));
                    else
                        foreach (Match m in Regex.Matches(text, "^\\s*(\\d+)[.)]\\s*(.+)$", RegexOptions.Multiline))
                            list.Add(Fill(inner, text, (int.Parse(m.Groups[1].Value), m.Groups[2].Value.Trim())));
                    r[p.Key] = list;
                }
                else if (p.Value is JsonValue v && v.TryGetValue<double>(out _)) r[p.Key] = item?.id ?? 0;
                else
                {
                    string line = item?.line ?? "", head = line.Split(new[] { " — ", " - " }, 2, StringSplitOptions.None)[0];
                    string k = p.Key.ToLowerInvariant();
                    r[p.Key] = item != null
                        ? (k is "headline" or "title" or "name" ? head : FirstSentence(line.Length > head.Length ? line.Substring(head.Length).Trim(' ', '—', '-') : line))
                        : k == "title" ? TopWord(text) : FirstSentence(Regex.Replace(text, "^\\s*\\d+[.)]\\s*", "", RegexOptions.Multiline));
                }
            }
            return r;
        }
        return tpl.DeepClone();
    }

    /// <summary>The text's most frequent longer word, capitalised: a title for a group of lines.</summary>
    private static string TopWord(string text)
    {
        var w = Regex.Matches(text.ToLowerInvariant(), "\\p{L}{5,}").Cast<Match>().GroupBy(m => m.Value).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).FirstOrDefault()?.Key ?? "items";
        return char.ToUpperInvariant(w[0]) + w.Substring(1);
    }

    /// <summary>
    /// The JSON object the system prompt asks for: each key of its template filled from the user's text.
    /// Dates, times and places are found by their form; other keys by the words of their name followed by a
    /// capitalised name ("sister Anna"); title-like keys get what is left of the first sentence.
    /// </summary>
    private static JsonObject JsonReply(string system, string user)
    {
        if (TemplateJson(system) is JsonObject nested && nested.Any(p => p.Value is JsonArray a && a.FirstOrDefault() is JsonObject))
            return (JsonObject)Fill(nested, user, null);
        var tm = Regex.Match(system, "\\{[^{}]*\"\\w+\"[^{}]*\\}", RegexOptions.Singleline);
        var today = Regex.Match(system, "Today is (\\d{4}-\\d{2}-\\d{2})") is { Success: true } td ? DateTime.Parse(td.Groups[1].Value, CultureInfo.InvariantCulture) : DateTime.Today;
        string text = Regex.Replace(user, "\\s+", " ").Trim(), rest = text;
        string date = "", time = "", place = "";

        var dm = Regex.Match(text, "\\b(\\d{4}-\\d{2}-\\d{2})\\b|\\b(today|tomorrow|yesterday)\\b|\\b(?:(next|this|on)\\s+)?(monday|tuesday|wednesday|thursday|friday|saturday|sunday)\\b", RegexOptions.IgnoreCase);
        if (dm.Success)
        {
            DateTime d = today;
            if (dm.Groups[1].Success) DateTime.TryParse(dm.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
            else if (dm.Groups[2].Success) d = today.AddDays(dm.Groups[2].Value.ToLowerInvariant() == "tomorrow" ? 1 : dm.Groups[2].Value.ToLowerInvariant() == "yesterday" ? -1 : 0);
            else
            {
                var dow = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), dm.Groups[4].Value, true);
                int ahead = ((int)dow - (int)today.DayOfWeek + 7) % 7;
                d = today.AddDays(ahead == 0 && dm.Groups[3].Value.ToLowerInvariant() == "next" ? 7 : ahead);
            }
            date = d.ToString("yyyy-MM-dd");
            rest = rest.Replace(dm.Value, " ");
        }
        var tmm = Regex.Match(rest, "\\b(?:at\\s+)?(\\d{1,2})(?::(\\d{2}))?\\s*(am|pm)\\b|\\b(?:at\\s+)?(\\d{1,2}):(\\d{2})\\b", RegexOptions.IgnoreCase);
        if (tmm.Success)
        {
            int h = int.Parse(tmm.Groups[1].Success ? tmm.Groups[1].Value : tmm.Groups[4].Value);
            int min = int.Parse(tmm.Groups[2].Success ? tmm.Groups[2].Value : tmm.Groups[5].Success ? tmm.Groups[5].Value : "0");
            if (tmm.Groups[3].Success) h = h % 12 + (tmm.Groups[3].Value.ToLowerInvariant() == "pm" ? 12 : 0);
            time = h.ToString("00") + ":" + min.ToString("00");
            rest = rest.Replace(tmm.Value, " ");
        }
        var pl = Regex.Match(rest, "(?:\\b(?:at|in)\\s+|@\\s*)((?:the\\s+)?[A-Z][\\w'-]*(?:\\s+[A-Z][\\w'-]*)*)");
        if (pl.Success) { place = pl.Groups[1].Value; rest = rest.Replace(pl.Value, " "); }
        string title = FirstSentence(Regex.Replace(rest, "\\s+", " ").Trim(' ', ',', '.', ';', '-'));

        var o = new JsonObject();
        foreach (Match k in Regex.Matches(tm.Success ? tm.Value : "{}", "\"(\\w+)\"\\s*:\\s*(\\[?)"))
        {
            string key = k.Groups[1].Value, lk = key.ToLowerInvariant();
            if (lk.Contains("date")) o[key] = date;
            else if (lk.Contains("time")) o[key] = time;
            else if (lk.Contains("location") || lk.Contains("place") || lk.Contains("address")) o[key] = place;
            else if (lk is "title" or "summary" or "description" or "name" or "subject") o[key] = title;
            else
            {
                var words = Regex.Split(key, "(?<=[a-z])(?=[A-Z])").Select(w => w.ToLowerInvariant()).Where(w => w != "name").ToList();
                string phrase = Regex.Escape(string.Join(" ", words)).Replace("\\ ", "(?:'s)?\\s+");
                if (words.Count > 0 && words[words.Count - 1].EndsWith("s")) phrase = phrase.Substring(0, phrase.Length - 1) + "s?";
                var found = Regex.Matches(text, "(?i:\\b" + phrase + "(?:'s)?(?:\\s+name)?(?:\\s+(?:is|was|named|called))?[\\s:,]+)([A-Z][\\w'-]+(?:\\s+[A-Z][\\w'-]+)?)")
                    .Cast<Match>().Select(x => x.Groups[1].Value).Distinct().ToList();
                o[key] = k.Groups[2].Value == "[" ? new JsonArray(found.Select(f => (JsonNode)JsonValue.Create(f)!).ToArray()) : (JsonNode)(found.FirstOrDefault() ?? "");
            }
        }
        return o;
    }
}
