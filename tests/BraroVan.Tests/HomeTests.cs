using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Reflection;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Services;
using BraroVan.Document.WinForm;
using Pabo.Calendar;
using Xunit;

namespace BraroVan.Tests
{
    [Collection("Database")]
    public class HomeTests : IDisposable
    {
        // Tests that save dashboard settings put the user's own file back afterwards.
        private readonly byte[] _savedSettings = File.Exists(DashboardSettings.SettingsPath) ? File.ReadAllBytes(DashboardSettings.SettingsPath) : null;

        public void Dispose()
        {
            if (_savedSettings != null) File.WriteAllBytes(DashboardSettings.SettingsPath, _savedSettings);
            else File.Delete(DashboardSettings.SettingsPath);
        }

        private static string NewDatabase()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"))).FullName;
            Db.SetDatabasePath = dir;
            BusinessDbClass.EnsureSchemaMigrations();
            return dir;
        }

        /// <summary>Answers every request on a free loopback port with what the test computes from it.</summary>
        private sealed class Served : IDisposable
        {
            private readonly HttpListener _l = new HttpListener();
            public readonly string Url;
            public readonly List<string> Requests = new List<string>();

            /// <param name="url">A fixed address from the test settings, else a free loopback port.</param>
            public Served(Func<HttpListenerRequest, string> answer, string url = null)
            {
                var t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                Url = url ?? "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
                t.Stop();
                _l.Prefixes.Add(Url);
                _l.Start();
                Task.Run(async () =>
                {
                    while (_l.IsListening)
                    {
                        var c = await _l.GetContextAsync();
                        lock (Requests) Requests.Add(c.Request.Url.PathAndQuery);
                        var b = Encoding.UTF8.GetBytes(answer(c.Request));
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                });
            }

            public void Dispose() => _l.Close();
        }

        [Fact]
        public async Task WeatherGeocodesTheCityThenReadsCurrentAndDailyForecast()
        {
            using var srv = new Served(r => r.Url.AbsolutePath == "/v1/search"
                ? "{\"results\":[{\"name\":\"Oslo\",\"latitude\":59.91,\"longitude\":10.75,\"country\":\"Norway\"}]}"
                : "{\"current\":{\"temperature_2m\":-3.5,\"weather_code\":71},\"daily\":{\"time\":[\"2026-12-14\",\"2026-12-15\"],"
                  + "\"weather_code\":[71,0],\"temperature_2m_max\":[-1.0,2.0],\"temperature_2m_min\":[-6.0,-4.0]}}",
                ConfigurationManager.AppSettings.Get("WeatherApiUrl") + "/");
            var s = new DashboardSettings { WeatherLocation = "oslo", Units = "imperial" };

            Assert.True(await WeatherService.RefreshAsync(s, default));

            var w = WeatherService.Cached;
            Assert.Equal("Oslo", w.Location);
            Assert.Equal(("Snow", "❄️"), WeatherService.Category(w.CurrentCode));
            Assert.Equal(2, w.Daily.Count);
            Assert.Equal(2.0, w.Daily[1].Max);
            Assert.Equal(59.91, s.WeatherLat);
            Assert.Contains(srv.Requests, q => q.StartsWith("/v1/forecast?latitude=59.91&longitude=10.75") && q.Contains("temperature_unit=fahrenheit"));
        }

        [Fact]
        public async Task NewsReadsRssAndAtomSourcesIntoGroups()
        {
            using var srv = new Served(r => r.Url.AbsolutePath == "/rss"
                ? "<rss version='2.0'><channel><title>Daily</title><item><title>Bridge opens</title><link>http://a.test/1</link>"
                  + "<description>&lt;p&gt;The &lt;b&gt;new&lt;/b&gt; bridge&lt;/p&gt;</description></item></channel></rss>"
                : "<feed xmlns='http://www.w3.org/2005/Atom'><title>Tech</title><entry><title>Chip news</title>"
                  + "<link href='http://b.test/2'/><summary>Faster chips</summary></entry></feed>");
            var s = new DashboardSettings { NewsAiCurate = false, NewsAiTranslate = false, NewsSources = new List<NewsSource>
            {
                new NewsSource { Label = "Daily", Url = srv.Url + "rss" },
                new NewsSource { Label = "Tech", Url = srv.Url + "atom" },
                new NewsSource { Label = "Off", Url = srv.Url + "off", Enabled = false },
            } };

            Assert.True(await NewsService.RefreshAsync(s, default));

            var g = NewsService.Cached.Groups;
            Assert.Equal(new[] { "Daily", "Tech" }, g.Select(x => x.Title));
            Assert.Equal("The new bridge", g[0].Items[0].Summary);
            Assert.Equal("http://b.test/2", g[1].Items[0].Link);
            Assert.DoesNotContain(srv.Requests, q => q == "/off");
        }
    
        [Fact]
        public void NotesCalendarMarksHolidayAndNoteDaysAndOpensTheNote()
        {
            NewDatabase();
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            var noteDay = new DateTime(DateTime.Today.Year, 12, 10);
            Db.ExecuteNonQuery("INSERT INTO T_Folder (FolderName, ParentFolder, ProjectId) VALUES ('Notes', 0, 1)");
            Db.ExecuteNonQuery("INSERT INTO T_File (FolderId, FileName, FileExt, FileDate) VALUES (1, @n, '.txt', @d)", ("n", "plan.txt"), ("d", noteDay));
            int opened = 0;
            using var f = new FormNotesCalendar(id => opened = id);
            f.Show();
            var cal = f.Controls.OfType<SplitContainer>().Single().Panel1.Controls.OfType<Pabo.Calendar.MonthCalendar>().Single();
            cal.SelectDate(noteDay);

            var query = typeof(FormNotesCalendar).GetMethod("Calendar_DayQueryInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            DayQueryInfoEventArgs Ask(DateTime d) { var e = new DayQueryInfoEventArgs(d); query.Invoke(f, new object[] { cal, e }); return e; }
            var christmas = Ask(new DateTime(noteDay.Year, 12, 25));
            Assert.True(christmas.OwnerDraw);
            Assert.Equal("Christmas Day", christmas.Info.Text);
            Assert.Equal("1", Ask(noteDay).Info.Text);

            var list = f.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<ListView>().Single();
            Assert.Equal("plan.txt", list.Items[0].Text);
            list.Items[0].Selected = true;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
            Assert.Equal(1, opened);
        }
    }
}
