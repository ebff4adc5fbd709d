// Stands in for the weather service (Open-Meteo-like: GET /v1/search?name= geocoding and
// GET /v1/forecast) and for a news site's RSS feed (GET /news/rss). Places come from the state folder's
// weather/places.csv ("Name;latitude;longitude;Country" lines), else from the name itself; the forecast is
// worked out from latitude, season and date. The feed lists the items in the state folder's news/
// (*.txt: first line the headline, the rest the text), newest first.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private void AddWeatherNewsRoutes()
    {
        _routes.Add(r =>
        {
            if (!r.Is("GET", "/v1/search")) return false;
            string name = (r.Query("name") ?? "").Trim();
            var results = new JsonArray();
            if (name.Length > 0)
            {
                string csv = Path.Combine(Dir("weather"), "places.csv");
                var rows = File.Exists(csv) ? File.ReadAllLines(csv).Select(l => l.Split(';')).Where(p => p.Length >= 4) : Enumerable.Empty<string[]>();
                var hits = rows.Where(p => p[0].Trim().StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (var p in hits.Take(int.TryParse(r.Query("count"), out int c) && c > 0 ? c : 10))
                    results.Add(new JsonObject { ["name"] = p[0].Trim(), ["latitude"] = decimal.Parse(p[1], CultureInfo.InvariantCulture), ["longitude"] = decimal.Parse(p[2], CultureInfo.InvariantCulture), ["country"] = p[3].Trim() });
                // A name with no row in places.csv still gets one made-up place worked out from
                // the name, where Open-Meteo's geocoding would give no match.
                if (hits.Count == 0)
                {
                    int h = Hash(name.ToLowerInvariant());
                    results.Add(new JsonObject { ["name"] = name, ["latitude"] = -50 + h % 11000 / 100m, ["longitude"] = -180 + h / 7 % 36000 / 100m, ["country"] = "" });
                }
            }
            r.Json(200, new JsonObject { ["results"] = results });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/v1/forecast")) return false;
            if (!double.TryParse(r.Query("latitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(r.Query("longitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
            {
                r.Json(400, new JsonObject { ["error"] = true, ["reason"] = "latitude and longitude are required" });
                return true;
            }
            bool f = r.Query("temperature_unit") == "fahrenheit", mph = r.Query("wind_speed_unit") == "mph";
            // Counts above 16 are cut to 16 here, where Open-Meteo answers them with an error.
            int days = int.TryParse(r.Query("forecast_days"), out int fd) && fd > 0 ? Math.Min(fd, 16) : 7;
            decimal T(double c) => (decimal)Math.Round(f ? c * 9 / 5 + 32 : c, 1);
            // Local time is taken as one hour per 15° of longitude whatever timezone is asked for,
            // and the timezone is echoed back as given. Open-Meteo gives times in the requested
            // zone (GMT by default) and names the zone it resolves for "auto".
            var now = DateTime.UtcNow.AddHours(lon / 15);
            var time = new JsonArray(); var codes = new JsonArray(); var max = new JsonArray(); var min = new JsonArray();
            for (int i = 0; i < days; i++)
            {
                var d = now.Date.AddDays(i);
                var (mean, code) = DayWeather(lat, lon, d);
                time.Add(d.ToString("yyyy-MM-dd")); codes.Add(code); max.Add(T(mean + 5)); min.Add(T(mean - 5));
            }
            var (today, todayCode) = DayWeather(lat, lon, now.Date);
            double wind = 4 + Hash(lat + "," + lon + now.ToString("yyyyMMddHH")) % 30;
            r.Json(200, new JsonObject
            {
                ["latitude"] = (decimal)lat, ["longitude"] = (decimal)lon, ["timezone"] = r.Query("timezone") ?? "GMT",
                ["current_units"] = new JsonObject { ["temperature_2m"] = f ? "°F" : "°C", ["wind_speed_10m"] = mph ? "mph" : "km/h" },
                ["current"] = new JsonObject
                {
                    ["time"] = now.ToString("yyyy-MM-ddTHH:00"), ["temperature_2m"] = T(today + 5 * Math.Sin((now.Hour - 9) * Math.PI / 12)),
                    ["weather_code"] = todayCode, ["wind_speed_10m"] = (decimal)Math.Round(mph ? wind / 1.609 : wind, 1), ["is_day"] = now.Hour is >= 7 and < 19 ? 1 : 0
                },
                ["daily_units"] = new JsonObject { ["temperature_2m_max"] = f ? "°F" : "°C", ["temperature_2m_min"] = f ? "°F" : "°C" },
                ["daily"] = new JsonObject { ["time"] = time, ["weather_code"] = codes, ["temperature_2m_max"] = max, ["temperature_2m_min"] = min }
            });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/news/rss")) return false;
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<rss version=\"2.0\"><channel><title>Stand-in news</title><link>")
                .Append(BaseUrl).Append("/news/rss</link><description>Items from the stand-in server's news folder</description>\n");
            foreach (var fi in new DirectoryInfo(Dir("news")).GetFiles("*.txt").OrderByDescending(x => x.LastWriteTimeUtc))
            {
                var lines = File.ReadAllLines(fi.FullName).Where(l => l.Trim().Length > 0).ToList();
                if (lines.Count == 0) continue;
                string link = BaseUrl + "/news/items/" + Uri.EscapeDataString(fi.Name);
                sb.Append("<item><title>").Append(WebUtility.HtmlEncode(lines[0].Trim())).Append("</title><link>").Append(link).Append("</link><guid>").Append(link)
                  .Append("</guid><pubDate>").Append(fi.LastWriteTimeUtc.ToString("r")).Append("</pubDate><description>")
                  .Append(WebUtility.HtmlEncode(string.Join(" ", lines.Skip(1)).Trim())).Append("</description></item>\n");
            }
            r.Send(200, "application/rss+xml; charset=utf-8", Encoding.UTF8.GetBytes(sb.Append("</channel></rss>\n").ToString()));
            return true;
        });

        _routes.Add(r =>
        {
            if (r.Method != "GET" || !r.Path.StartsWith("/news/items/", StringComparison.Ordinal)) return false;
            string path = Path.Combine(Dir("news"), Safe(Uri.UnescapeDataString(r.Path.Substring(12))));
            if (!File.Exists(path)) return false;
            r.Send(200, "text/plain; charset=utf-8", File.ReadAllBytes(path));
            return true;
        });
    }

    /// <summary>Mean temperature (°C) from latitude and season, and a WMO weather code, for one place and day.</summary>
    private static (double mean, int code) DayWeather(double lat, double lon, DateTime day)
    {
        double season = Math.Cos(2 * Math.PI * (day.DayOfYear - 196) / 365.25) * Math.Sign(lat);
        int h = Hash(Math.Round(lat, 1) + "," + Math.Round(lon, 1) + "," + day.ToString("yyyyMMdd"));
        double mean = 28 - 0.45 * Math.Abs(lat) + 14 * Math.Abs(lat) / 70 * season + (h % 61 - 30) / 10.0;
        int[] codes = { 0, 1, 2, 3, 45, 51, 61, 63, 80, 95 };
        int code = codes[h / 61 % codes.Length];
        if (mean < 1 && code >= 51) code = 71;
        return (Math.Round(mean, 1), code);
    }

    private static int Hash(string s)
    {
        using var md5 = System.Security.Cryptography.MD5.Create();
        return BitConverter.ToInt32(md5.ComputeHash(Encoding.UTF8.GetBytes(s)), 0) & 0x7fffffff;
    }
}
