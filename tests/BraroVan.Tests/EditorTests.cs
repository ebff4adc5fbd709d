using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using BelmeTra.Common.Models;
using BelmeTra.Common.Settings;
using BelmeTra.Common.Storage;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Editor;
using BraroVan.Document.Editor.ChartForm;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Web.WebView2.WinForms;
using Xunit;

namespace BraroVan.Tests
{
    /// <summary>The editor tests drive WinForms, the shared Db and the config folder, so they run alone.</summary>
    [CollectionDefinition("Editor", DisableParallelization = true)]
    public class EditorCollection { }

    /// <summary>
    /// Each editor or viewer of BraroVan.Document.Editor opened from a node of the main window, as the
    /// program does, and given its job on input made here; the online ones talk to the stand-in server.
    /// </summary>
    [Collection("Editor")]
    public class EditorTests : IClassFixture<StandInServerFixture>, IDisposable
    {
        /// <summary>
        /// Covers every member kind, so private fields and methods of forms and static fields can
        /// all be reached through reflection.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly StandInServerFixture _f;
        private readonly string _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        /// <summary>
        /// Unique for each test instance; it holds the config folder, the document root and the
        /// generated documents.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "bv-editor-" + Guid.NewGuid().ToString("N"));
        private readonly FormDocExplorer _form;
        private readonly TreeView _tree;

        /// <summary>
        /// Static, so the registry is read and given its base directories once per process; it
        /// keeps what ReadEditFromXml returned, so a failed read is tried again by the next
        /// instance.
        /// </summary>
        private static bool _registry;

        public EditorTests(StandInServerFixture f)
        {
            _f = f;
            // The program reads the editor registry beside its exe; the test host runs from elsewhere.
            if (!_registry)
            {
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                _registry = EditorList.Instance.ReadEditFromXml(Path.Combine(bin, "editorConfig.xml"));
                // The registry groups "editor" and "chart" both map to the test host's folder.
                EditorList.Instance.ApplyBaseDirectories(new Dictionary<string, string> { { "editor", bin }, { "chart", bin } });
            }
            string config = Path.Combine(_dir, "config"), root = Path.Combine(_dir, "root");
            // docroot.txt is written inside config/GarriRex and names the empty root folder made
            // here.
            Directory.CreateDirectory(Path.Combine(config, "GarriRex"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            File.WriteAllText(Path.Combine(config, "GarriRex", "docroot.txt"), root);
            new BelmeTraSettings { AuthApiUrl = f.Url, ApiBaseUrl = f.Url, AccessToken = f.SignIn(), TokenExpiresAt = DateTime.UtcNow.AddHours(1) }.Save();
            // Reset so the database that the explorer opens gets its schema migrations.
            typeof(BusinessDbClass).GetField("_schemaMigrated", Any).SetValue(null, false);
            _form = new FormDocExplorer();
            _form.Show();
            // One pass of the message loop lets the shown form handle its pending startup messages
            // before the tree is read.
            Application.DoEvents();
            // The explorer's private tree; its first node is the project root that every test
            // builds under.
            _tree = Field<TreeView>(_form, "treeView1");
        }

        public void Dispose()
        {
            // Closing and disposing the form in every test keeps old forms out of
            // Application.OpenForms, which is where WhenShown searches.
            _form.Close();
            _form.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);
            // The next database opened in this process gets its schema migrations again.
            typeof(BusinessDbClass).GetField("_schemaMigrated", Any).SetValue(null, false);
        }

        /// <summary>
        /// Reads a field of any kind, including a static one, by name; a missing field ends in a
        /// NullReferenceException.
        /// </summary>
        internal static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up. Work a test starts must
        /// end in it: xunit waits for what was posted during a test, and after the test nothing pumps.
        /// </summary>
        internal static bool Pump(Func<bool> until, int ms = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a result reached on the last pass still
            // counts; false means the time ran out.
            return until();
        }

        /// <summary>Does fill on the next modal form of type T when it opens.</summary>
        internal static void WhenShown<T>(Action<T> fill) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a form that is both visible and modal matches, so a form of type T that is
                // open without being modal is passed over.
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && x.Modal);
                if (f == null) return;
                // The timer is stopped and disposed before fill runs, so fill runs at most once
                // even when it pumps messages itself.
                timer.Stop();
                timer.Dispose();
                fill(f);
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with OK.</summary>
        internal static void OkNextMessage() => WhenShown<Form>(f => f.DialogResult = DialogResult.OK);

        private static void Wait(Task t)
        {
            // Up to 30 seconds of pumping.
            Pump(() => t.IsCompleted, 30000);
            // GetResult rethrows the task's own exception rather than an AggregateException, and
            // it blocks if the task is still running.
            t.GetAwaiter().GetResult();
        }

        /// <summary>Imports the folder of files under the project root as the import menus do.</summary>
        private TreeNode Import(string folder)
        {
            // Adds the folder as a child of the project root; the position passed is one more than
            // the current child count.
            _form.AddFilesToTreeView(_tree.Nodes[0], folder, _tree.Nodes[0].Nodes.Count + 1, "");
            // The new node is found by the folder's own name, and Single fails if no node or more
            // than one matches.
            return _tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == Path.GetFileName(folder));
        }

        private string NewDocs(params (string name, string text)[] files)
        {
            // Each call makes a fresh folder with a random six-character suffix, so the imports of
            // one test do not collide.
            string d = Path.Combine(_dir, "docs" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(d);
            // Written as UTF-8 without a byte order mark.
            foreach (var (name, text) in files) File.WriteAllText(Path.Combine(d, name), text, new UTF8Encoding(false));
            return d;
        }

        /// <summary>A feature folder of the type under the project root, as its "new" menu makes it.</summary>
        private TreeNode NewFolder(string type, string name)
        {
            // Inserts the folder row as the menu would: at the top level (ParentFolder 0) of the
            // current project and dated now; the returned id is used for the tree node.
            int id = BusinessClass.Instance.TableFolder.Insert(new Dictionary<string, object>
            {
                { "FolderName", name }, { "FolderType", type }, { "ProjectId", DocNodeData.ProjectId }, { "ParentFolder", 0 }, { "FolderDate", DateTime.Now },
            }, true);
            // Builds the tree node for that row and hangs it under the project root.
            TreeNode node = BusinessDbClass.GengerateOneTreeNode(id, name, 0, "", "", type);
            _tree.Nodes[0].Nodes.Add(node);
            return node;
        }

        /// <summary>Selects the node and shows it as a click in the tree does; returns the viewer shown.</summary>
        private T Open<T>(TreeNode node) where T : System.Windows.Forms.Control
        {
            _tree.SelectedNode = node;
            // The current node is set together with the selection, so both point at the node as
            // they would after a click.
            DocNodeData.CurrentNode = node;
            // DisplayDocumentContent is private, so it is invoked through reflection.
            typeof(FormDocExplorer).GetMethod("DisplayDocumentContent", Any).Invoke(_form, new object[] { node });
            Application.DoEvents();
            // The shown viewer is taken from the explorer's m_viewer; the cast through object lets
            // any Control type be asked for, and a wrong T throws InvalidCastException.
            return (T)(object)Field<ViewerInfo>(_form, "m_viewer").TheClass.EditControl;
        }

        private static TreeNode Child(TreeNode parent, string text) => parent.Nodes.Cast<TreeNode>().Single(n => n.Text == text);

        [Fact]
        public void TextIsEditedAndSavedToItsFile()
        {
            string docs = NewDocs(("note.txt", "Grüße 你好"));
            var ed = Open<TextEditorControl>(Child(Import(docs), "note.txt"));
            // Non-ASCII text checks that the file is read as UTF-8.
            Assert.Equal("Grüße 你好", ed.TextContent);
            ed.TextContent += "!";
            // Set up before the click, because saving shows a modal message that blocks until it
            // is answered.
            OkNextMessage();
            Field<ToolStripButton>(ed, "butSave").PerformClick();
            // The appended "!" must reach the file itself.
            Assert.Equal("Grüße 你好!", File.ReadAllText(Path.Combine(docs, "note.txt"), Encoding.UTF8));
        }

        [Fact]
        public void DocxPreviewShowsItsText()
        {
            string docs = NewDocs();
            // A minimal Word file with one paragraph, made with the Open XML library.
            using (var doc = WordprocessingDocument.Create(Path.Combine(docs, "letter.docx"), WordprocessingDocumentType.Document))
                doc.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new Paragraph(new Run(new Text("Quarterly report for the board")))));
            var office = Open<OfficeControl>(Child(Import(docs), "letter.docx"));
            var view = Field<WebView2>(office, "webView");
            // The preview is rendered asynchronously, so the text is polled for up to 15 seconds;
            // on failure, the displayed text becomes the assertion message.
            Assert.True(Pump(() => view.DisplayedText.Contains("Quarterly report for the board")), view.DisplayedText);
        }

        [Fact]
        public void AudioPlaysAndTheTimeDisplayAdvances()
        {
            string docs = NewDocs();
            // ffmpeg writes a 4 second, 440 Hz sine tone as WAV, and WaitForExit makes the file
            // complete before it is imported.
            Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error -f lavfi -i sine=frequency=440:duration=4 \"" + Path.Combine(docs, "tone.wav") + "\"") { UseShellExecute = false }).WaitForExit();
            var player = Open<MediaPlayerControl>(Child(Import(docs), "tone.wav"));
            var time = Field<Label>(player, "lblTime");
            // Waits until the time label shows a position that no longer starts at 00:00, which
            // means playback has advanced.
            Assert.True(Pump(() => time.Text.Length > 0 && !time.Text.StartsWith("00:00 ")), time.Text);
            // Stopped so playback does not go on after the test.
            player.Stop();
        }

        [Fact]
        public void BookmarksFileIsImportedAsUrlFilesThatOpenTheirAddress()
        {
            // An HTML bookmarks file with one folder, Work, that holds one link named Wiki.
            string html = Path.Combine(NewDocs(("bookmarks.html", "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n<DL><p>\n<DT><H3>Work</H3>\n<DL><p>\n" +
                "<DT><A HREF=\"http://127.0.0.1:9/wiki\">Wiki</A>\n</DL><p>\n</DL><p>\n")), "bookmarks.html");
            TreeNode target = _tree.Nodes[0];
            // Imported bookmarks go under the selected node, here the project root.
            _tree.SelectedNode = target;
            WhenShown<FormBookmarkImport>(f =>
            {
                var source = Field<ComboBox>(f, "cmbSource");
                // The last source in the list is chosen before the file path is given.
                source.SelectedIndex = source.Items.Count - 1;
                Field<TextBox>(f, "txtPath").Text = html;
                Field<Button>(f, "btnLoad").PerformClick();
                Field<Button>(f, "btnImport").PerformClick();
            });
            // The import dialog is opened through the context menu item whose text is the
            // bookmarks folder string, as a user would open it.
            Field<ContextMenuStrip>(_form, "contextMenuStrip2").Items.OfType<ToolStripMenuItem>()
                .Single(i => i.Text == BraroVan.Document.Properties.Strings.FirstRun_BookmarksFolder).PerformClick();
            // The link is searched for at any depth below the root and is matched by its file name
            // starting with Wiki.
            TreeNode wiki = Flatten(target).Single(n => n.Tag is FileDocNodeData d && d.FileName.StartsWith("Wiki"));
            var browser = Open<IEBrowserControl>(wiki);
            var view = Field<WebView2>(browser, "webView");
            // CoreWebView2 is null until the browser has initialised, so the ?. keeps the poll
            // from throwing.
            Assert.True(Pump(() => view.CoreWebView2?.Source == "http://127.0.0.1:9/wiki"), view.CoreWebView2?.Source);
        }

        /// <summary>
        /// Depth-first: each child comes before its own descendants, and the starting node itself
        /// is left out.
        /// </summary>
        private static IEnumerable<TreeNode> Flatten(TreeNode n) => n.Nodes.Cast<TreeNode>().SelectMany(c => new[] { c }.Concat(Flatten(c)));

        [Fact]
        public void FamilyChartGetsAPersonAndAPartner()
        {
            TreeNode family = NewFolder("family", "Our family");
            var chart = Open<ChartViewControl>(family);
            // The chart's root is the folder that was opened.
            Assert.Equal(((DocNodeData)family.Tag).Id, chart.RootFolderId);

            // Fills the node detail dialog that AddBranch opens with a title and a name, then
            // presses OK.
            WhenShown<FormChartNodeDetail>(f => { Field<TextBox>(f, "txtTitle").Text = "Father"; Field<TextBox>(f, "textName").Text = "John"; Field<Button>(f, "butOk").PerformClick(); });
            Assert.True(chart.AddBranch(ChartNodeMode.InsertBranchUnder));
            // After AddBranch, SelectedFolderId is the new person's folder.
            int father = chart.SelectedFolderId;
            WhenShown<FormChartNodeDetail>(f => { Field<TextBox>(f, "txtTitle").Text = "Mother"; Field<TextBox>(f, "textName").Text = "Mary"; Field<Button>(f, "butOk").PerformClick(); });
            // AddPartner, with the father selected, adds the mother as his partner.
            Assert.True(chart.AddBranch(ChartNodeMode.AddPartner));
            int mother = chart.SelectedFolderId;

            // A partnership is one "union" folder row under the father whose PartnerFolderId is
            // the mother.
            DataTable union = Db.GetDataTable("select * from T_Folder where FolderType='union' and ParentFolder=@p and PartnerFolderId=@m", ("p", father), ("m", mother));
            Assert.Equal(1, union.Rows.Count);
            // The father appears as a child node of the family folder in the tree.
            Assert.Contains(family.Nodes.Cast<TreeNode>(), n => ((DocNodeData)n.Tag).Id == father);
            // The partner is drawn beside the father, not again as a child of the root.
            var boxes = Field<Dictionary<int, Rectangle>>(chart, "_boxes");
            // The chart is painted and _boxes is expected to gain a rectangle for each person, so
            // the same dictionary is polled for up to 3 seconds.
            chart.Refresh();
            Assert.True(Pump(() => boxes.ContainsKey(mother), 3000));
            // The two boxes share a row, and the mother's box lies to the right of the father's.
            Assert.Equal(boxes[father].Top, boxes[mother].Top);
            Assert.True(boxes[mother].Left > boxes[father].Left);
        }

        [Fact]
        public void NewsPageIsMadeFromTheSelectedPageAndGenerated()
        {
            // A site with a page template holding {TOPNAV} and {CONTENT}, a news template holding
            // {TITLE} and {DETAIL}, and an empty home.webtag page.
            string site = NewDocs(("page.htm", "<html><body><nav>{TOPNAV}</nav><main>{CONTENT}</main></body></html>"),
                ("news.htm", "<h1>{TITLE}</h1><article>{DETAIL}</article>"), ("home.webtag", ""));
            TreeNode folder = Import(site);
            int Id(string name) => ((DocNodeData)Child(folder, name).Tag).Id;
            // template.xml names the page and news templates by their file ids, which are known
            // only after the import.
            File.WriteAllText(Path.Combine(site, "template.xml"), "<template><page>" + Id("page.htm") + "</page><newscontent>" + Id("news.htm") + "</newscontent></template>");
            Db.ExecuteNonQuery("delete from T_WebTag");
            // Every tag row is replaced by just CONTENT (1) and TOPNAV (2), so the tags can be
            // found by name below.
            Db.ExecuteNonQuery("insert into T_WebTag (TagNo, TagName, TagDes) values (1, 'CONTENT', 'body'), (2, 'TOPNAV', 'position')");
            TreeNode home = Child(folder, "home.webtag");
            var web = Open<WebPageControl>(home);

            // The dialog is answered so that the news link goes at the TOPNAV position with the
            // title "Opening day".
            WhenShown<FormAddNewsPage>(f => { f.CurPosTag = "TOPNAV"; f.NewTitle = "Opening day"; f.AcceptButton.PerformClick(); });
            // Runs the explorer's private handler for adding a news page, which works from the
            // selected page.
            typeof(FormDocExplorer).GetMethod("toolStripAddNewsPage_Click", Any).Invoke(_form, new object[] { null, EventArgs.Empty });

            // The highest FileId in T_PageTag belongs to the page just made.
            int copy = Convert.ToInt32(Db.GetDataTable("select max(FileId) from T_PageTag").Rows[0][0]);
            Assert.NotEqual(((DocNodeData)home.Tag).Id, copy);
            // Its TOPNAV content is the folder name, an HTML-escaped ">" and the source page; a
            // folder named docsab12cd, for example, gives "docsab12cd &gt; home.webtag".
            Assert.Equal(site.Substring(site.LastIndexOf(Path.DirectorySeparatorChar) + 1) + " &gt; home.webtag",
                Db.GetDataTable("select WebContent from T_PageTag p join T_WebTag t on t.TagId=p.TagId where p.FileId=@f and t.TagName='TOPNAV'", ("f", copy)).Rows[0][0]);
            // The editor now shows the new page, with the title taken from the dialog.
            Assert.Equal("Opening day", web.GetEditor.NewsTitle);
            web.GetEditor.NewsContent = "We open on Monday.";
            // Saving the tag writes the generated page to home.html beside the templates.
            web.SaveCurrentTag();
            string html = File.ReadAllText(Path.Combine(site, "home.html"));
            // The title sits inside the news template's h1, wrapped in $TITLE$ comment markers.
            Assert.Contains("<h1><!--$TITLE$-->Opening day<!--$TITLE$--></h1>", html);
            Assert.Contains("We open on Monday.", html);
        }

        [Fact]
        public void AlbumIsCreatedAndAPhotoUploaded()
        {
            // An 8 by 8 PNG is enough for an upload.
            string photo = Path.Combine(NewDocs(), "beach.png");
            using (var bmp = new Bitmap(8, 8)) bmp.Save(photo, System.Drawing.Imaging.ImageFormat.Png);
            var viewer = Open<BelmeTraAlbumControl>(NewFolder("ol", "My albums"));
            Assert.True(Pump(() => viewer.DocumentLoaded), viewer.StatusText);

            // Fills the title dialog that CreateAlbumAsync opens.
            WhenShown<AlbumPickerForm>(f => { Field<TextBox>(f, "txtTitle").Text = "Holiday"; Field<Button>(f, "btnOk").PerformClick(); });
            Wait(viewer.CreateAlbumAsync());
            // With a predicate, Single requires exactly one album titled Holiday.
            Album album = Assert.Single(viewer.Albums, a => a.Title == "Holiday");

            // Completed on the first final state, success or failure; TrySetResult ignores any
            // later one.
            var done = new TaskCompletionSource<UploadState>();
            viewer.UploadStateChanged += (s, e) => { if (e.NewState == UploadState.Succeeded || e.NewState == UploadState.Failed) done.TrySetResult(e.NewState); };
            viewer.QueueUploads(album, new[] { photo });
            // Allows up to 20 seconds for the upload.
            Assert.True(Pump(() => done.Task.IsCompleted, 20000));
            Assert.Equal(UploadState.Succeeded, done.Task.Result);
            Wait(viewer.OpenAlbumAsync(album));
            // The list shows the photo by its name without the extension.
            Assert.Contains("beach", Field<ListView>(viewer, "list").Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void NewPhotoAlbumFromTheFolderMenuIsStoredAndShown()
        {
            TreeNode folder = NewFolder("db", "Trips");
            _tree.SelectedNode = folder;
            // Answers the title dialog that the menu item opens.
            WhenShown<AddBelmeTraNodeForm>(f => { Field<TextBox>(f, "txtTitle").Text = "Summer"; Field<Button>(f, "btnOk").PerformClick(); });
            Field<ContextMenuStrip>(_form, "contextMenuStrip2").Items.OfType<ToolStripMenuItem>()
                .Single(i => i.Text == BraroVan.Document.Properties.Strings.Editor_BelmeTra_NewMenu).PerformClick();
            TreeNode album = Child(folder, "Summer");
            // The new album becomes the current node.
            Assert.Same(album, DocNodeData.CurrentNode);
            // The album's T_File row lies in the clicked folder, and its file path is the title
            // plus .ol.
            DataRow row = Db.GetDataTable("select FolderId, FilePath from T_File where FileId=@id", ("id", ((DocNodeData)album.Tag).Id)).Rows[0];
            Assert.Equal(((DocNodeData)folder.Tag).Id, Convert.ToInt32(row["FolderId"]));
            Assert.Equal("Summer.ol", row["FilePath"]);
            // Its viewer is the one now shown.
            var shown = Assert.IsType<BelmeTraAlbumControl>(Field<ViewerInfo>(_form, "m_viewer").TheClass.EditControl);
            Assert.True(shown.Visible);
            Assert.True(Pump(() => shown.DocumentLoaded), shown.StatusText);
        }

        [Fact]
        public void AirWebFolderRunsTheSiteWizard()
        {
            TreeNode folder = NewFolder("airweb", "Bakery");
            var site = Open<AirWebSiteControl>(folder);
            // The wizard's answers are private text boxes kept in a dictionary by name.
            var boxes = Field<Dictionary<string, TextBox>>(site, "_boxes");
            boxes["kind"].Text = "business";
            boxes["category"].Text = "Bakery";
            boxes["offer"].Text = "Sourdough bread";
            Field<TextBox>(site, "_txtDomain").Text = "bakery.example";
            var run = site.CreateSiteAsync(CancellationToken.None);
            // Pumps until the site creation ends, and an exception thrown by it fails the test
            // here.
            Wait(run);
            // False means the wizard stopped, and its status text tells why.
            Assert.True(run.Result, site.StatusText);
            var config = System.Text.Json.JsonDocument.Parse(File.ReadAllText(site.ConfigPath)).RootElement;
            // The saved preview address is built from the server address and the site id; id 7,
            // for example, gives <base>/preview/sites/7.
            Assert.Equal(_f.Url + "/preview/sites/" + config.GetProperty("siteId").GetInt64(), config.GetProperty("previewUrl").GetString());
            // The prompt that was sent includes the offer typed in.
            Assert.Contains("Sourdough bread", config.GetProperty("prompt").GetString());
        }
    }

    /// <summary>Rules the editor jobs rest on.</summary>
    public class EditorRuleTests
    {
        [Fact]
        public void FamilyDescriptionCountsOnlyWhenItNamesARelative()
        {
            // These rules need neither a form nor a database.
            var boot = new BraroVan.Document.Editor.Chart.Ai.ChartBootstrap();
            // Wraps the text as the description field of a JSON reply.
            System.Text.Json.JsonElement Ai(string text) => System.Text.Json.JsonDocument.Parse("{\"description\":\"" + text + "\"}").RootElement;
            Assert.True(boot.HasParsedContent(Ai("my father John, my sisters Anna and Bella")));
            // A description that names no relative is not content.
            Assert.False(boot.HasParsedContent(Ai("we like hiking")));
            // A person's own name alone is not enough.
            Assert.False(boot.HasParsedContent(System.Text.Json.JsonDocument.Parse("{\"myName\":\"Tom\"}").RootElement));
            // A list of sons counts even without a description.
            Assert.True(boot.HasParsedContent(System.Text.Json.JsonDocument.Parse("{\"sons\":[\"Tom\"]}").RootElement));
            // The preview shows the father's full name.
            Assert.Contains("John Smith", boot.RenderPreview(System.Text.Json.JsonDocument.Parse("{\"fatherName\":\"John Smith\",\"description\":\"my father John Smith\"}").RootElement));
        }

        [Fact]
        public void MainMenuRepeatsItsLoopPerPageAndMarksTheCurrentOne()
        {
            var folder = new TreeNode("site");
            foreach (string n in new[] { "home", "news", "shop" })
                folder.Nodes.Add(new TreeNode(n) { Tag = new FileDocNodeData(0, n, 0, n + ".webtag", "") });
            // The middle page, news, is the current one.
            string menu = new WebPageControl().GenerateMainMenu(folder, folder, folder.Nodes[1],
                "<ul>{LOOP}<li class=\"{FIRST}{LAST}\">{LINK}{CURRENT}<li class=\"on\">{NAME}{END}</ul>");
            // Each page repeats the text between {LOOP} and {CURRENT}, with {FIRST} becoming
            // "first" on home and {LAST} becoming "last" on shop; the current page, news, instead
            // uses the text between {CURRENT} and {END}, which gives its name without a link.
            Assert.Equal("<ul><li class=\"first\"><a href=\"home.html\">home</a><li class=\"on\">news<li class=\"last\"><a href=\"shop.html\">shop</a></ul>", menu);
        }
    }
}
