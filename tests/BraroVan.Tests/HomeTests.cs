using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Reflection;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using Microsoft.Web.WebView2.WinForms;
using BraroVan.Document.Services;
using BraroVan.Document.WinForm;
using Pabo.Calendar;
using Xunit;

namespace BraroVan.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so the process-wide XDG_CONFIG_HOME and
    /// static flags they change are not shared with a running test.
    /// </summary>
    [Collection("AppData")]
    public class HomeTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        // Dashboard and AI settings of each test live in a fresh config folder, not the user's.
        private readonly string _config = Temp();

        public HomeTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
            Directory.CreateDirectory(Path.Combine(_config, "GarriRex"));
        }

        /// <summary>Lets the next new database get the schema migrations, which run once per process.</summary>
        private static void AllowMigrations() => typeof(BusinessDbClass).GetField("_schemaMigrated", Any).SetValue(null, false);

        private static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"))).FullName;

        private static void NewDatabase()
        {
            // The path is set before migrating so the schema lands in this new folder.
            Db.SetDatabasePath = Temp();
            // The migration guard is a process-wide static, so without this reset only the first
            // test's database would get the schema.
            AllowMigrations();
            BusinessDbClass.EnsureSchemaMigrations();
        }

        /// <summary>Starts the main window on a new document root, as a first start does.</summary>
        private FormDocExplorer StartExplorer()
        {
            // Written before the window is created so the first start picks up this empty root
            // instead of a shared one.
            File.WriteAllText(Path.Combine(_config, "GarriRex", "docroot.txt"), Temp());
            // The reset happens before the window is constructed so the database it opens gets the
            // schema.
            AllowMigrations();
            var form = new FormDocExplorer();
            form.Show();
            // The view may not exist yet. A null Length gives false here, so polling continues
            // rather than throwing.
            PumpUntil(() => HomeView(form)?.DisplayedText.Length > 0);
            return form;
        }

        private static WebView2 HomeView(FormDocExplorer f) => (WebView2)typeof(FormDocExplorer).GetField("_homeView", Any).GetValue(f);

        private static void PumpUntil(Func<bool> done)
        {
            // Polls every 20 ms for at most 20 s and returns quietly on timeout, leaving the next
            // assert to fail.
            for (var end = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
        }

        /// <summary>Waits for a refresh while pumping the window messages its continuations may need.</summary>
        private static T Wait<T>(Task<T> task)
        {
            // Pumping first lets continuations that need the UI thread complete. Blocking on
            // Result alone could wait forever.
            PumpUntil(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>Answers the modal dialogs: types the quick event and closes message boxes.</summary>
        private static Timer AnswerDialogs(string quickEvent)
        {
            // A WinForms timer ticks through the message loop, so it keeps firing while a modal
            // dialog's own loop is running.
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                // The list is copied because closing a form changes OpenForms during the loop.
                foreach (var f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Setting DialogResult closes the modal form. Single throws if the dialog ever
                    // has more than one text box.
                    if (f is FormQuickEvent q && q.Visible) { q.Controls.OfType<TextBox>().Single().Text = quickEvent; q.DialogResult = DialogResult.OK; }
                    else if (f.GetType().Name == "MessageBoxForm") f.Close();
                }
            };
            t.Start();
            return t;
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
                // Port 0 makes the OS pick a free port. The socket is stopped at once so
                // HttpListener can claim that port.
                var t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                Url = url ?? "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
                t.Stop();
                // HttpListener prefixes must end with "/", which both address forms do.
                _l.Prefixes.Add(Url);
                _l.Start();
                Task.Run(async () =>
                {
                    while (_l.IsListening)
                    {
                        var c = await _l.GetContextAsync();
                        // The loop runs on a pool thread while the test reads the list, hence the
                        // lock.
                        lock (Requests) Requests.Add(c.Request.Url.PathAndQuery);
                        var b = Encoding.UTF8.GetBytes(answer(c.Request));
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                });
            }

            /// <summary>
            /// Closing the listener ends the serving loop.
            /// </summary>
            public void Dispose() => _l.Close();
        }

        [Fact]
        public void WeatherGeocodesTheCityThenReadsCurrentAndDailyForecast()
        {
            // The fake sits at the configured weather address so the service calls it. The search
            // path gets the geocoding answer and every other path gets the forecast.
            using var srv = new Served(r => r.Url.AbsolutePath == "/v1/search"
                ? "{\"results\":[{\"name\":\"Oslo\",\"latitude\":59.91,\"longitude\":10.75,\"country\":\"Norway\"}]}"
                : "{\"current\":{\"temperature_2m\":-3.5,\"weather_code\":71},\"daily\":{\"time\":[\"2026-12-14\",\"2026-12-15\"],"
                  + "\"weather_code\":[71,0],\"temperature_2m_max\":[-1.0,2.0],\"temperature_2m_min\":[-6.0,-4.0]}}",
                ConfigurationManager.AppSettings.Get("WeatherApiUrl") + "/");
            // "imperial" must turn into temperature_unit=fahrenheit in the forecast request, as
            // checked below.
            var s = new DashboardSettings { WeatherLocation = "oslo", Units = "imperial" };

            Assert.True(Wait(WeatherService.RefreshAsync(s, default)));

            var w = WeatherService.Cached;
            Assert.Equal("Oslo", w.Location);
            Assert.Equal(("Snow", "❄️"), WeatherService.Category(w.CurrentCode));
            Assert.Equal(2, w.Daily.Count);
            Assert.Equal(2.0, w.Daily[1].Max);
            // The geocoded coordinates are written back into the settings object.
            Assert.Equal(59.91, s.WeatherLat);
            Assert.Contains(srv.Requests, q => q.StartsWith("/v1/forecast?latitude=59.91&longitude=10.75") && q.Contains("temperature_unit=fahrenheit"));
        }

        [Fact]
        public void NewsReadsRssAndAtomSourcesIntoGroups()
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

            Assert.True(Wait(NewsService.RefreshAsync(s, default)));

            var g = NewsService.Cached.Groups;
            Assert.Equal(new[] { "Daily", "Tech" }, g.Select(x => x.Title));
            // The escaped description "<p>The <b>new</b> bridge</p>" must come back decoded and
            // without tags.
            Assert.Equal("The new bridge", g[0].Items[0].Summary);
            Assert.Equal("http://b.test/2", g[1].Items[0].Link);
            // The source with Enabled = false must never be requested.
            Assert.DoesNotContain(srv.Requests, q => q == "/off");
        }
    
        [Fact]
        public void NotesCalendarMarksHolidayAndNoteDaysAndOpensTheNote()
        {
            NewDatabase();
            // English UI culture makes the holiday come out as "Christmas Day".
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // December 10 and 25 of one year fall in the same month view.
            var noteDay = new DateTime(DateTime.Today.Year, 12, 10);
            // In a fresh database this folder gets id 1, which the file row refers to. The file
            // also gets id 1, which the opened check expects.
            Db.ExecuteNonQuery("INSERT INTO T_Folder (FolderName, ParentFolder, ProjectId) VALUES ('Notes', 0, 1)");
            Db.ExecuteNonQuery("INSERT INTO T_File (FolderId, FileName, FileExt, FileDate) VALUES (1, @n, '.txt', @d)", ("n", "plan.txt"), ("d", noteDay));
            int opened = 0;
            using var f = new FormNotesCalendar(id => opened = id);
            f.Show();
            var cal = f.Controls.OfType<SplitContainer>().Single().Panel1.Controls.OfType<Pabo.Calendar.MonthCalendar>().Single();
            cal.SelectDate(noteDay);

            // The private handler is called with made-up arguments, so no painting is needed to
            // ask about a day.
            var query = typeof(FormNotesCalendar).GetMethod("Calendar_DayQueryInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            DayQueryInfoEventArgs Ask(DateTime d) { var e = new DayQueryInfoEventArgs(d); query.Invoke(f, new object[] { cal, e }); return e; }
            var christmas = Ask(new DateTime(noteDay.Year, 12, 25));
            Assert.True(christmas.OwnerDraw);
            Assert.Equal("Christmas Day", christmas.Info.Text);
            // The note day shows its count of notes, here one.
            Assert.Equal("1", Ask(noteDay).Info.Text);

            var list = f.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<ListView>().Single();
            Assert.Equal("plan.txt", list.Items[0].Text);
            list.Items[0].Selected = true;
            // OnDoubleClick is protected, so reflection raises DoubleClick as a user would.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
            Assert.Equal(1, opened);
        }
    
        [Fact]
        public void HomePageOpensAtStartAndAfterHomeShowWithProjectDocumentsAndEvents()
        {
            using var dialogs = AnswerDialogs("");
            using var form = StartExplorer();
            // Rows added after start only show once the Home command refreshes the page.
            Db.ExecuteNonQuery("INSERT INTO T_File (FolderId, FileName, FileExt) VALUES (0, 'minutes.txt', '.txt')");
            Db.ExecuteNonQuery("INSERT INTO T_Event (FolderId, EventDate, EventType, Description) VALUES (0, @d, '0', 'Team lunch')", ("d", DateTime.Today.AddDays(2)));
            var menu = (MenuStrip)typeof(FormDocExplorer).GetField("menuStrip1", Any).GetValue(form);
            ((ToolStripMenuItem)menu.Items[0]).DropDownItems[0].PerformClick();
            PumpUntil(() => HomeView(form).DisplayedText.Contains("Team lunch"));

            string text = HomeView(form).DisplayedText;
            Assert.Contains("Team lunch", text);
            Assert.Contains(HomeDashboard.CenterName(), text);
            Assert.Contains("minutes.txt", text);
            HomeView(form).CoreWebView2.SimulateWebMessage("{\"action\":\"ribbonToggle\",\"collapsed\":true}");
            Assert.True(DashboardSettings.Load().RibbonCollapsed);
            form.Close();
        }

        [Fact]
        public void QuickEventTypedAsTextLandsInTheEventsAndOnTheHomePage()
        {
            var day = DateTime.Today.AddDays(3);
            // The reply's content is itself a JSON string. Three days ahead matches the typed
            // text, and title plus time becomes "Dentist (10:00)".
            using var ai = new Served(r => "{\"choices\":[{\"message\":{\"content\":\"{\\\"date\\\":\\\"" + day.ToString("yyyy-MM-dd")
                + "\\\",\\\"time\\\":\\\"10:00\\\",\\\"title\\\":\\\"Dentist\\\",\\\"location\\\":\\\"\\\"}\"}}]}");
            // Written before the window starts so the quick event goes to the fake server.
            File.WriteAllText(BraroVan.Common.Ai.AiSettings.SettingsPath, "{\"Enabled\":true,\"ActiveProfile\":\"Local\",\"Profiles\":[{\"Name\":\"Local\","
                + "\"Kind\":\"local\",\"ApiUrl\":\"" + ai.Url + "v1/chat/completions\",\"Model\":\"m\"}]}");
            using var dialogs = AnswerDialogs("Dentist in three days at ten");
            using var form = StartExplorer();
            // The calendar folder the event goes to, made as the program makes folders (the test
            // host has no editor registry beside its start path, so the first start adds none).
            var tree = (TreeView)typeof(FormDocExplorer).GetField("treeView1", Any).GetValue(form);
            tree.Nodes[0].Nodes.Add((TreeNode)typeof(FormDocExplorer).GetMethod("GenerateOneTreeNodeAndSaveToDB", Any)
                .Invoke(form, new object[] { "Calendar", 0, "", 0, "event", "" }));

            // Opens the quick event dialog, which the timer fills in and accepts.
            HomeView(form).CoreWebView2.SimulateWebMessage("{\"action\":\"addEvent\"}");
            PumpUntil(() => HomeView(form).DisplayedText.Contains("Dentist (10:00)"));

            Assert.Contains("Dentist (10:00)", HomeView(form).DisplayedText);
            var row = Db.GetDataTable("SELECT EventDate FROM T_Event WHERE Description = 'Dentist (10:00)'");
            // Today plus three days is a midnight value, so the stored date must match exactly.
            Assert.Equal(day, DateTime.Parse(row.Rows[0][0].ToString()));
            form.Close();
        }

        [Fact]
        public void DashboardSettingsSaveAndHistoryListsTodaysCapture()
        {
            NewDatabase();
            DocNodeData.DocRootFolder = Temp();
            Db.ExecuteNonQuery("INSERT INTO T_File (FolderId, FileName, FileExt) VALUES (0, 'minutes.txt', '.txt')");
            using (var f = new FormDashboardSettings())
            {
                f.Show();
                ((ComboBox)typeof(FormDashboardSettings).GetField("_cmbUnits", Any).GetValue(f)).SelectedIndex = 1;
                f.Controls.OfType<Button>().Single(b => b.Text == Strings.Dash_Save).PerformClick();
            }
            Assert.True(DashboardSettings.Load().IsImperial);

            DashboardArchive.CaptureToday();
            using var h = new FormDashboardHistory();
            var items = (ListView)typeof(FormDashboardHistory).GetField("_lvItems", Any).GetValue(h);
            // The third column holds the file name.
            Assert.Contains(items.Items.Cast<ListViewItem>(), i => i.SubItems[2].Text == "minutes.txt");
        }

        [Fact]
        public void WeatherCitiesDialogTakesATypedCityOnOk()
        {
            using var f = new FormWeatherCities(new List<string> { "Oslo" });
            f.Show();
            f.Controls.OfType<TextBox>().Single().Text = "Bergen";
            f.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            Assert.Equal(new[] { "Oslo", "Bergen" }, f.Cities);
        }

        [Fact]
        public void FirstRunWizardOffersTheDefaultSourcesAndReturnsTheCheckedOne()
        {
            using var w = new FormFirstRunImport(firstRun: true);
            w.Show();
            var list = (CheckedListBox)typeof(FormFirstRunImport).GetField("lstSources", Any).GetValue(w);
            Assert.Equal(4, list.Items.Count);
            Assert.Contains(w.Controls.OfType<LinkLabel>(), l => l.Text == Strings.FirstRun_RestoreOnline);
            // Picked by display name, not position, so reordering the sources keeps this working.
            list.SetItemChecked(list.Items.Cast<FormFirstRunImport.ImportSource>().ToList().FindIndex(x => x.DisplayName == Strings.FirstRun_MyDocuments), true);
            ((Button)typeof(FormFirstRunImport).GetField("btnImport", Any).GetValue(w)).PerformClick();
            Assert.True(w.Accepted);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), w.SelectedSources.Single().Path);
        }
    }
}
