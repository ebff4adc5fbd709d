/*
 * Fetches current conditions and a five-day forecast for each configured city, geocoding a city
 * name to coordinates when none are stored, and publishes the results as a cached list that the
 * dashboard reads. RefreshAsync builds a fresh list of WeatherData, each holding its WeatherDaily
 * days, then swaps it into the static cache in one assignment. Cached and CachedAll only read that
 * cache, and Category turns a weather code into a display category and emoji.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services
{
    public sealed class WeatherDaily
    {
        /// <summary>
        /// One forecast day, whose temperatures are in the unit of the WeatherData that holds it.
        /// </summary>
        public DateTime Date { get; set; }
        public int Code { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
    }

    public sealed class WeatherData
    {
        /// <summary>
        /// Starts as the configured city text and is replaced by the geocoder's name when
        /// coordinates come from a lookup; ConfiguredLocation keeps the typed text.
        /// </summary>
        public string Location { get; set; }
        public double CurrentTemp { get; set; }
        public int CurrentCode { get; set; }
        public double Wind { get; set; }
        public string TempUnit { get; set; }          // "°C" or "°F"
        public string WindUnit { get; set; }          // "km/h" or "mph"
        public List<WeatherDaily> Daily { get; set; } = new List<WeatherDaily>();
        public DateTime FetchedUtc { get; set; }
        /// <summary>
        /// Set just before the entry is added to the list, so every cached entry has Ok true.
        /// </summary>
        public bool Ok { get; set; }
        public string ConfiguredLocation { get; set; }
        public bool Imperial { get; set; }
    }

    /// <summary>
    /// Current weather and daily forecast (WMO weather codes) for the dashboard's cities, from the
    /// weather web API whose base address is the WeatherApiUrl appSetting (Open-Meteo style:
    /// /v1/search geocoding, /v1/forecast). The page renders only what is cached here.
    /// </summary>
    public static class WeatherService
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        /// <summary>
        /// Replaced as a whole by RefreshAsync and never changed in place, which is why Cached
        /// copies the reference into a local before checking Count and indexing.
        /// </summary>
        private static List<WeatherData> _all = new List<WeatherData>();

        /// <summary>The first configured location, or null before a successful refresh.</summary>
        public static WeatherData Cached { get { var all = _all; return all.Count > 0 ? all[0] : null; } }

        /// <summary>
        /// A copy, so a caller that edits the returned list cannot change the cache.
        /// </summary>
        public static List<WeatherData> CachedAll() => new List<WeatherData>(_all);

        /// <summary>Fetches every configured city; true when at least one came back.</summary>
        public static async Task<bool> RefreshAsync(DashboardSettings s, CancellationToken ct)
        {
            // With no WeatherApiUrl the loop runs zero times, the cache is emptied and the call
            // returns false.
            var baseUrl = (ConfigurationManager.AppSettings.Get("WeatherApiUrl") ?? "").TrimEnd('/');
            var cities = s.EffectiveWeatherLocations();
            var list = new List<WeatherData>();
            for (int i = 0; i < cities.Count && baseUrl.Length > 0; i++)
            {
                var w = new WeatherData { ConfiguredLocation = cities[i], Location = cities[i], Imperial = s.IsImperial,
                    TempUnit = s.IsImperial ? "°F" : "°C", WindUnit = s.IsImperial ? "mph" : "km/h" };
                try
                {
                    double lat, lon;
                    // The first city's coordinates are kept in the settings; the settings dialog
                    // clears them when the city list changes.
                    if (i == 0 && s.WeatherLat.HasValue && s.WeatherLon.HasValue) { lat = s.WeatherLat.Value; lon = s.WeatherLon.Value; }
                    else
                    {
                        using var geo = JsonDocument.Parse(await GetAsync(baseUrl + "/v1/search?count=1&format=json&name="
                            + Uri.EscapeDataString(cities[i]) + "&language=" + Uri.EscapeDataString(s.EffectiveLanguage), ct));
                        // A name the geocoder cannot match skips this city, so it is left out of
                        // the new list.
                        if (!geo.RootElement.TryGetProperty("results", out var res) || res.GetArrayLength() == 0) continue;
                        var r = res[0];
                        lat = r.GetProperty("latitude").GetDouble();
                        lon = r.GetProperty("longitude").GetDouble();
                        w.Location = r.GetProperty("name").GetString();
                        // Only the first city's coordinates are stored and saved; later cities are
                        // geocoded on every refresh.
                        if (i == 0) { s.WeatherLat = lat; s.WeatherLon = lon; s.Save(); }
                    }
                    // Invariant culture keeps a '.' decimal point, so 52.5 is never written as
                    // "52,5" under a comma-decimal culture.
                    var url = baseUrl + "/v1/forecast?latitude=" + lat.ToString(CultureInfo.InvariantCulture)
                        + "&longitude=" + lon.ToString(CultureInfo.InvariantCulture)
                        + "&current=temperature_2m,weather_code,wind_speed_10m"
                        + "&daily=weather_code,temperature_2m_max,temperature_2m_min&timezone=auto&forecast_days=5"
                        + (s.IsImperial ? "&temperature_unit=fahrenheit&wind_speed_unit=mph" : "");
                    using var fc = JsonDocument.Parse(await GetAsync(url, ct));
                    var cur = fc.RootElement.GetProperty("current");
                    w.CurrentTemp = cur.GetProperty("temperature_2m").GetDouble();
                    w.CurrentCode = cur.GetProperty("weather_code").GetInt32();
                    // Wind is optional; when absent it stays 0.
                    if (cur.TryGetProperty("wind_speed_10m", out var wind)) w.Wind = wind.GetDouble();
                    var daily = fc.RootElement.GetProperty("daily");
                    var time = daily.GetProperty("time");
                    // The daily arrays are read in step with "time"; if one is shorter, the index
                    // throws and the whole city is dropped by the catch below.
                    for (int d = 0; d < time.GetArrayLength(); d++)
                        w.Daily.Add(new WeatherDaily
                        {
                            Date = DateTime.Parse(time[d].GetString(), CultureInfo.InvariantCulture),
                            Code = daily.GetProperty("weather_code")[d].GetInt32(),
                            Max = daily.GetProperty("temperature_2m_max")[d].GetDouble(),
                            Min = daily.GetProperty("temperature_2m_min")[d].GetDouble()
                        });
                    w.FetchedUtc = DateTime.UtcNow;
                    w.Ok = true;
                    list.Add(w);
                }
                catch (Exception) when (!ct.IsCancellationRequested) { }
            }
            // One assignment, so readers see either the whole old list or the whole new one.
            _all = list;
            return list.Count > 0;
        }

        private static async Task<string> GetAsync(string url, CancellationToken ct)
        {
            using var resp = await _http.GetAsync(url, ct);
            // A non-success status throws here, which the per-city catch turns into a skipped
            // city.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync();
        }

        /// <summary>WMO weather code → category key and emoji; codes not listed count as cloudy.</summary>
        public static (string cat, string emoji) Category(int code)
        {
            // The ranges do not overlap, so the order of these checks does not change the result;
            // for example, code 81 reaches the Rain line and 3 falls through to Cloudy.
            if (code == 0) return ("Clear", "☀️");
            if (code == 1 || code == 2) return ("Partly", "⛅");
            if (code == 45 || code == 48) return ("Fog", "🌫️");
            if (code >= 51 && code <= 57) return ("Drizzle", "🌦️");
            if ((code >= 61 && code <= 67) || (code >= 80 && code <= 82)) return ("Rain", "🌧️");
            if ((code >= 71 && code <= 77) || code == 85 || code == 86) return ("Snow", "❄️");
            if (code >= 95 && code <= 99) return ("Thunder", "⛈️");
            return ("Cloudy", "☁️");
        }
    }
}
