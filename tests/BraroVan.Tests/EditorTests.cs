using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Editor.BookmarkImport;
using BraroVan.Document.Editor.ChartForm;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Web.WebView2.WinForms;
using BelmeTra.Common.Models;
using BelmeTra.Common.Settings;
using BelmeTra.Common.Storage;
using Xunit;

namespace BraroVan.Tests
{
    /// <summary>The editor tests drive WinForms and the shared Db, so they run alone.</summary>
    [CollectionDefinition("Editor", DisableParallelization = true)]
    public class EditorCollection { }

    /// <summary>The editors and viewers of BraroVan.Document.Editor, each on input made here.</summary>
    [Collection("Editor")]
    public class EditorTests
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "bv-editor-" + Guid.NewGuid().ToString("N"));

        static EditorTests()
        {
            Directory.CreateDirectory(Dir);
        }

        internal static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>Continuations posted to the current context run on this (UI) thread.</summary>
        private static void UiContext() => SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        internal static bool Pump(Func<bool> until, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return until();
        }

        /// <summary>Fills the next modal form of type T with fill when it opens.</summary>
        internal static void WhenShown<T>(Action<T> fill) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (f == null) return;
                timer.Stop();
                timer.Dispose();
                fill(f);
            };
            timer.Start();
        }

        private static void UseFreshDb()
        {
            string dir = Path.Combine(Dir, "db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Db.SetDatabasePath = dir;
            // The host adds this column when it opens a project (BusinessDbClass).
            Db.Update("ALTER TABLE T_Folder ADD COLUMN PartnerFolderId INTEGER");
            DocNodeData.ProjectId = 1;
        }

        [Fact]
        public void TextEditorShowsUtf8FileAndHandsEditedTextToSave()
        {
            string path = Path.Combine(Dir, "note.txt");
            File.WriteAllText(path, "Grüße 你好", new UTF8Encoding(false));
            using (var ed = new TextEditorControl())
            {
                string saved = null;
                ed.SaveToDisk = (sender, text) => saved = text;
                ed.TreeNodeFileInfo = new FileDocNodeData(1, "note.txt", 0, path, "");
                ed.Display();
                Assert.Equal("Grüße 你好", ed.TextContent);

                ed.TextContent += "!";
                Field<ToolStripButton>(ed, "butSave").PerformClick();
                Assert.Equal("Grüße 你好!", saved);
            }
        }

        [Fact]
        public void OfficePreviewShowsDocxText()
        {
            string path = Path.Combine(Dir, "letter.docx");
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                doc.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new Paragraph(new Run(new Text("Quarterly report for the board")))));
            }
            UiContext();
            using (var form = new Form())
            using (var office = new OfficeControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(office);
                form.Show();
                office.TreeNodeFileInfo = new FileDocNodeData(2, "letter.docx", 0, path, "");
                office.Create();
                office.Display();
                var view = Field<WebView2>(office, "webView");
                Assert.True(Pump(() => view.DisplayedText.Contains("Quarterly report for the board")), view.DisplayedText);
            }
        }

        [Fact]
        public void UrlFavouriteOpensItsAddress()
        {
            string path = Path.Combine(Dir, "site.url");
            File.WriteAllText(path, "[InternetShortcut]\r\nURL=http://127.0.0.1:9/none\r\n");
            UiContext();
            using (var form = new Form())
            using (var browser = new IEBrowserControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(browser);
                form.Show();
                browser.TreeNodeFileInfo = new FileDocNodeData(3, "site", 0, path, "") { ImageKey = "url" };
                browser.Create();
                browser.Display();
                var view = Field<WebView2>(browser, "webView");
                Assert.True(Pump(() => view.CoreWebView2?.Source == "http://127.0.0.1:9/none"), view.CoreWebView2?.Source);
            }
        }

        [Fact]
        public void BookmarksFileIsReadIntoFoldersAndLinks()
        {
            string path = Path.Combine(Dir, "bookmarks.html");
            File.WriteAllText(path, "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n<DL><p>\n<DT><H3>Work</H3>\n<DL><p>\n" +
                "<DT><A HREF=\"https://example.org/wiki\">Wiki</A>\n</DL><p>\n</DL><p>\n");
            BookmarkFolder root = BookmarkImporter.LoadFromNetscapeHtml(path);
            BookmarkFolder work = root.Folders.Single(f => f.Name == "Work");
            Assert.Equal("https://example.org/wiki", work.Items.Single(l => l.Title == "Wiki").Url);
        }

        [Fact]
        public void FamilyChartGetsAPersonAndAPartner()
        {
            UseFreshDb();
            int root = BusinessClass.Instance.TableFolder.Insert(new Dictionary<string, object>
            {
                { "FolderName", "Our family" }, { "FolderType", "family" }, { "ProjectId", 1 }, { "ParentFolder", 0 }, { "FolderDate", DateTime.Now },
            }, true);
            UiContext();
            using (var form = new Form())
            using (var chart = new ChartViewControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(chart);
                form.Show();
                chart.ShowChart(root);

                WhenShown<FormChartNodeDetail>(f => { Field<TextBox>(f, "txtTitle").Text = "Father"; Field<TextBox>(f, "textName").Text = "John"; Field<Button>(f, "butOk").PerformClick(); });
                Assert.True(chart.AddBranch(ChartNodeMode.InsertBranchUnder));
                int father = chart.SelectedFolderId;

                WhenShown<FormChartNodeDetail>(f => { Field<TextBox>(f, "txtTitle").Text = "Mother"; Field<TextBox>(f, "textName").Text = "Mary"; Field<Button>(f, "butOk").PerformClick(); });
                Assert.True(chart.AddBranch(ChartNodeMode.AddPartner));
                int mother = chart.SelectedFolderId;

                DataTable union = Db.GetDataTable("select * from T_Folder where FolderType='union' and ParentFolder=@p and PartnerFolderId=@m", ("p", father), ("m", mother));
                Assert.Equal(1, union.Rows.Count);
                Assert.Equal("Mary", Convert.ToString(BusinessClass.Instance.TableMember.GetScalar("select MemberName from T_Member where FolderId=" + mother)));
                // The partner is drawn beside the father, not again as a child of the root.
                chart.Refresh();
                var boxes = Field<Dictionary<int, Rectangle>>(chart, "_boxes");
                Assert.True(Pump(() => boxes.ContainsKey(mother), 3000));
                Assert.Equal(boxes[father].Top, boxes[mother].Top);
                Assert.True(boxes[mother].Left > boxes[father].Left);
            }
        }

        [Fact]
        public void NewsPageIsMadeFromTheTemplateAndGenerated()
        {
            UseFreshDb();
            string site = Path.Combine(Dir, "site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            File.WriteAllText(Path.Combine(site, "page.htm"), "<html><body><div>{TOPNAV}</div><main>{CONTENT}</main></body></html>");
            File.WriteAllText(Path.Combine(site, "news.htm"), "<h1>{TITLE}</h1><article>{DETAIL}</article>");
            File.WriteAllText(Path.Combine(site, "home.webtag"), "");
            int folder = BusinessClass.Instance.TableFolder.Insert(new Dictionary<string, object> { { "FolderName", "site" }, { "FolderType", "db" }, { "ProjectId", 1 }, { "ParentFolder", 0 } }, true);
            int File_(string name) => BusinessClass.Instance.TableFile.Insert(new Dictionary<string, object>
                { { "FileName", name }, { "FolderId", folder }, { "FilePath", Path.Combine(site, name) }, { "FileExt", Path.GetExtension(name) } }, true);
            int pageTpl = File_("page.htm"), newsTpl = File_("news.htm"), page = File_("home.webtag");
            Db.ExecuteNonQuery("insert into T_WebTag (TagNo, TagName, TagDes) values (1, 'CONTENT', 'body'), (2, 'TOPNAV', 'position')");
            File.WriteAllText(Path.Combine(site, "template.xml"), "<template><page>" + pageTpl + "</page><newscontent>" + newsTpl + "</newscontent></template>");

            var folderNode = new TreeNode("site") { Tag = new DocNodeData(folder, "site", 0, "folder", "db", site, "") };
            var pageNode = new TreeNode("home") { Tag = new FileDocNodeData(page, "home", 0, Path.Combine(site, "home.webtag"), "") };
            folderNode.Nodes.Add(pageNode);
            DocNodeData.CurrentNode = pageNode;
            UiContext();
            using (var form = new Form())
            using (var web = new WebPageControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(web);
                form.Show();
                web.TreeNodeFileInfo = (FileDocNodeData)pageNode.Tag;
                web.Display();
                web.UpdateCurPositionString("TOPNAV", "{0} &gt; {1}", "site", "home", "", "", page);
                web.Display();
                web.GetEditor.NewsTitle = "Opening day";
                web.GetEditor.NewsContent = "We open on Monday.";
                web.SaveCurrentTag();
            }
            string html = File.ReadAllText(Path.Combine(site, "home.html"));
            Assert.Contains("<h1><!--$TITLE$-->Opening day<!--$TITLE$--></h1>", html);
            Assert.Contains("We open on Monday.", html);
            Assert.Contains("site &gt; home", html);
        }

        [Fact]
        public void AudioPlaysAndTheTimeDisplayAdvances()
        {
            string wav = Path.Combine(Dir, "tone.wav");
            var ff = Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error -f lavfi -i sine=frequency=440:duration=4 \"" + wav + "\"") { UseShellExecute = false });
            ff.WaitForExit();
            UiContext();
            using (var form = new Form())
            using (var player = new MediaPlayerControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(player);
                form.Show();
                player.TreeNodeFileInfo = new FileDocNodeData(5, "tone.wav", 0, wav, "");
                player.Create();
                player.Display();
                var time = Field<Label>(player, "lblTime");
                string first = time.Text;
                Assert.True(Pump(() => time.Text != first && !time.Text.StartsWith("00:00 ")), time.Text);
                player.Stop();
                player.Close();
            }
        }
    }

    /// <summary>The online viewers against the stand-in server, with a fresh config folder.</summary>
    [Collection("Editor")]
    public class EditorOnlineTests : IClassFixture<StandInServerFixture>, IDisposable
    {
        private readonly StandInServerFixture _f;
        private readonly string _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _home = Path.Combine(Path.GetTempPath(), "bv-online-" + Guid.NewGuid().ToString("N"));

        public EditorOnlineTests(StandInServerFixture f)
        {
            _f = f;
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _home);
            new BelmeTraSettings { AuthApiUrl = f.Url, ApiBaseUrl = f.Url, AccessToken = f.SignIn(), TokenExpiresAt = DateTime.UtcNow.AddHours(1) }.Save();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);

        private static void Wait(Task t)
        {
            while (!t.IsCompleted) { Application.DoEvents(); Thread.Sleep(10); }
            t.GetAwaiter().GetResult();
        }

        [Fact]
        public void AlbumIsCreatedAndAPhotoUploaded()
        {
            string photo = Path.Combine(_home, "beach.png");
            using (var bmp = new Bitmap(8, 8)) bmp.Save(photo, System.Drawing.Imaging.ImageFormat.Png);
            using (var form = new Form())
            using (var viewer = new BelmeTraAlbumControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(viewer);
                form.Show();
                EditorTests.WhenShown<AlbumPickerForm>(f => { EditorTests.Field<TextBox>(f, "txtTitle").Text = "Holiday"; EditorTests.Field<Button>(f, "btnOk").PerformClick(); });
                Wait(viewer.CreateAlbumAsync());
                Album album = Assert.Single(viewer.Albums, a => a.Title == "Holiday");

                var done = new TaskCompletionSource<UploadState>();
                viewer.UploadStateChanged += (s, e) => { if (e.NewState == UploadState.Succeeded || e.NewState == UploadState.Failed) done.TrySetResult(e.NewState); };
                viewer.QueueUploads(album, new[] { photo });
                Assert.True(EditorTests.Pump(() => done.Task.IsCompleted, 20000));
                Assert.Equal(UploadState.Succeeded, done.Task.Result);

                Wait(viewer.OpenAlbumAsync(album));
                Assert.Contains("beach", EditorTests.Field<ListView>(viewer, "list").Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void AirWebFolderRunsTheSiteWizard()
        {
            Db.SetDatabasePath = _home;
            DocNodeData.DocRootFolder = _home;
            DocNodeData.CurrentNode = new TreeNode("Bakery") { Tag = new DocNodeData(7, "Bakery", 0, "folder", "airweb", "Bakery", "") };
            using (var form = new Form())
            using (var site = new AirWebSiteControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(site);
                form.Show();
                site.Display();
                EditorTests.Field<Dictionary<string, TextBox>>(site, "_boxes")["kind"].Text = "business";
                EditorTests.Field<Dictionary<string, TextBox>>(site, "_boxes")["category"].Text = "Bakery";
                EditorTests.Field<Dictionary<string, TextBox>>(site, "_boxes")["offer"].Text = "Sourdough bread";
                EditorTests.Field<TextBox>(site, "_txtDomain").Text = "bakery.example";
                var run = site.CreateSiteAsync(CancellationToken.None);
                Wait(run);
                Assert.True(run.Result, site.StatusText);
            }
            var config = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(_home, "airweb-7.json"))).RootElement;
            long siteId = config.GetProperty("siteId").GetInt64();
            Assert.Equal(_f.Url + "/preview/sites/" + siteId, config.GetProperty("previewUrl").GetString());
            Assert.Contains("Sourdough bread", config.GetProperty("prompt").GetString());
        }
    }
}
