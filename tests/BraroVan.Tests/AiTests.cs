using System.Collections;
using System.Data;
using System.Reflection;
using System.Text.Json;
using BraroVan.Common.Ai;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using BraroVan.Document.WinForm;
using Xunit;

namespace BraroVan.Tests;

/// <summary>AI settings, the summary worker, usage totals and the folder bootstrap, against the
/// stand-in server, with a fresh config folder and database.</summary>
[Collection("AppData")]
public class AiTests : IClassFixture<StandInServerFixture>, IDisposable
{
    private readonly StandInServerFixture _f;
    /// <summary>
    /// Kept so Dispose can restore XDG_CONFIG_HOME; it is null when the variable was unset, and
    /// setting null removes the variable again.
    /// </summary>
    private readonly string? _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _prevOllama = LocalAiDetector.OllamaBase;
    /// <summary>
    /// xunit builds a new instance for each test, so every test gets its own folder for config and
    /// database.
    /// </summary>
    private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N"))).FullName;

    public AiTests(StandInServerFixture f)
    {
        _f = f;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_dir, "config"));
        // The database path is set to the same temporary folder, so no two tests share rows.
        Db.SetDatabasePath = _dir;
        // The migrations run once per process; each test here has its own database.
        typeof(BusinessDbClass).GetField("_schemaMigrated", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // Runs the migrations now against the new database, so each test starts with the full
        // schema.
        BusinessDbClass.EnsureSchemaMigrations();
    }

    public void Dispose()
    {
        // Stopped before the settings are put back, because the worker tests start it.
        FileSummaryWorker.Stop();
        LocalAiDetector.OllamaBase = _prevOllama;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);
    }

    /// <summary>
    /// Reads a private instance field by name; GetField returns null for a name that does not
    /// exist, which ends here in a NullReferenceException.
    /// </summary>
    private static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    /// <summary>
    /// Invokes a private instance method by name; an exception thrown inside it arrives wrapped in
    /// a TargetInvocationException.
    /// </summary>
    private static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);

    /// <summary>The active profile points at the stand-in server, AI on.</summary>
    private void UseServer(string key = "")
    {
        var s = AiSettings.Load();
        s.Enabled = true;
        s.ApiUrl = _f.Url + "/v1/chat/completions";
        s.ApiKey = key;
        s.Save();
    }

    [Fact]
    public void Settings_DetectFindsTheLocalEndpoint_ProfileSavesAndReloads()
    {
        LocalAiDetector.OllamaBase = _f.Url;
        using (var form = new FormAiSettings())
        {
            // Detection resumes on the form's thread: its messages are pumped until it is done.
            var detect = (Task)Call(form, "RunDetectionAsync");
            while (!detect.IsCompleted) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.Contains("0.0.0-standin", Get<Label>(form, "_lblDetect").Text);
            Get<CheckBox>(form, "chkAiEnabled").Checked = true;
            Get<ComboBox>(form, "_cmbProfile").SelectedItem = "Server";
            Get<TextBox>(form, "txtApiUrl").Text = _f.Url + "/v1/chat/completions";
            Get<TextBox>(form, "txtApiKey").Text = "k1";
            // Calling the OK handler directly saves the chosen Server profile with the typed URL
            // and key.
            Call(form, "btnOk_Click", null, EventArgs.Empty);
        }
        var s = AiSettings.Load();
        Assert.True(s.Enabled);
        Assert.Equal("Server", s.ActiveProfile);
        Assert.Equal(("k1", _f.Url + "/v1/chat/completions"), (s.ApiKey, s.ApiUrl));
        // Editing the Server profile leaves the local profile at its default address on port
        // 11434.
        Assert.Equal("http://localhost:11434/v1/chat/completions", s.Profiles.Single(p => p.Kind == "local").ApiUrl);

        // A running Ollama on a 4 GB graphics card is offered the small models.
        const string adapter = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
        // CreateSubKey also opens the key if it already exists; 4L << 30 is 4 × 1,073,741,824 =
        // 4,294,967,296 bytes, the 4 GB of the comment above.
        using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(adapter))
            key.SetValue("HardwareInformation.qwMemorySize", 4L << 30, Microsoft.Win32.RegistryValueKind.QWord);
        // Result blocks until detection ends; the key is deleted in finally, so it does not reach
        // other tests even when the assertion fails.
        try { Assert.Equal("llama3.2:3b", LocalAiDetector.DetectAsync().Result.RecommendedModel); }
        finally { Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(adapter); }
    }

    [Fact]
    public void Resolve_KeylessRemoteIsSkipped_LocalNeedsNoKey_PreferLocalFirst()
    {
        var s = AiSettings.Load();
        // The Server profile gets a remote address but no key.
        s.Profiles.Single(p => p.Kind == "server").ApiUrl = "https://ai.example.org/v1/chat/completions";
        s.ActivateProfile("Server");
        // Only Local comes back: the remote profile without a key is left out, while the local one
        // needs none.
        Assert.Equal(new[] { "Local" }, AiProviderResolver.Resolve(s).Select(p => p.Name));
        s.ApiKey = "k";
        s.ActivateProfile("Server");
        // With a key set and the profile activated again, Server comes first and Local follows it.
        Assert.Equal(new[] { "Server", "Local" }, AiProviderResolver.Resolve(s).Select(p => p.Name));
        s.PreferLocalFirst = true;
        // PreferLocalFirst only swaps the order; neither provider is dropped.
        Assert.Equal(new[] { "Local", "Server" }, AiProviderResolver.Resolve(s).Select(p => p.Name));
    }

    [Fact]
    public void Worker_DescribesATextFileAnRtfFileAndAnImage_LeavesTrashedAndIgnoredFiles()
    {
        UseServer();
        // FilePath below holds just the file name, so the files are found under this root, which
        // is the test's own folder.
        DocNodeData.DocRootFolder = _dir;
        // The first sentence is followed by 200 x characters, and the assertion below expects
        // exactly that first sentence back.
        File.WriteAllText(Path.Combine(_dir, "report.txt"), "Quarterly sales rose by four percent in the north. " + new string('x', 200));
        // A 40 by 30 PNG filled with blue; its description is expected to contain "blue".
        using (var bmp = new Bitmap(40, 30)) { using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Blue); bmp.Save(Path.Combine(_dir, "sky.png")); }
        File.WriteAllText(Path.Combine(_dir, "old.txt"), "Trashed.");
        File.WriteAllText(Path.Combine(_dir, "Thumbs.db"), "Ignored.");
        File.WriteAllText(Path.Combine(_dir, "minutes.rtf"), @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Minutes of the \b board\b0  meeting.\par}");
        // Each name is paired with a DeletedAt value; the non-empty one marks old.txt as trashed,
        // and Thumbs.db is expected to stay undescribed although it is not deleted.
        foreach (var (name, deleted) in new[] { ("report.txt", ""), ("sky.png", ""), ("old.txt", "2026-01-01"), ("Thumbs.db", ""), ("minutes.rtf", "") })
            Db.ExecuteNonQuery("INSERT INTO T_File (FileName, FilePath, FileExt, DeletedAt) VALUES (@n, @n, @e, @d)",
                ("n", name), ("e", Path.GetExtension(name)), ("d", deleted));

        // Start returns the worker, and Kick is called on it at once.
        FileSummaryWorker.Start().Kick();
        string Desc(string name) => Db.GetDataTable("SELECT FileDesc FROM T_File WHERE FileName=@n", ("n", name)).Rows[0][0] as string;
        // Polls every 200 ms for up to 150 rounds, about 30 seconds, until all three expected
        // files have a description; the assertions run whether or not the wait ended early.
        for (int i = 0; i < 150 && (string.IsNullOrEmpty(Desc("report.txt")) || string.IsNullOrEmpty(Desc("sky.png")) || string.IsNullOrEmpty(Desc("minutes.rtf"))); i++) Thread.Sleep(200);

        Assert.Equal("Quarterly sales rose by four percent in the north.", Desc("report.txt"));
        Assert.Contains("blue", Desc("sky.png"));
        Assert.Equal("Minutes of the board meeting.", Desc("minutes.rtf").Trim());   // the RTF's text, not its markup
        Assert.True(string.IsNullOrEmpty(Desc("old.txt")));
        Assert.True(string.IsNullOrEmpty(Desc("Thumbs.db")));
    }

    [Fact]
    public void Worker_FailedImageIsListed_RetryDescribesIt()
    {
        var s = AiSettings.Load();
        s.Enabled = true;
        // FreePort gives a port on which nothing listens, so the worker's requests fail and the
        // image ends up in the failed list.
        s.ApiUrl = "http://127.0.0.1:" + StandInServerFixture.FreePort() + "/v1/chat/completions";   // nothing listens
        s.Save();
        DocNodeData.DocRootFolder = _dir;
        using (var bmp = new Bitmap(40, 30)) { using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Blue); bmp.Save(Path.Combine(_dir, "sky.png")); }
        Db.ExecuteNonQuery("INSERT INTO T_File (FileName, FilePath, FileExt) VALUES ('sky.png', 'sky.png', '.png')");

        var w = FileSummaryWorker.Start();
        w.Kick();
        // Waits up to 20 seconds, 100 rounds of 200 ms, for the first failure.
        for (int i = 0; i < 100 && w.FailedCount == 0; i++) Thread.Sleep(200);
        Assert.Equal("sky.png", Assert.Single(w.GetFailedSnapshot()).FileName);

        // The settings are pointed at the working server before RetryAll, and the retry is
        // expected to pick up the new address.
        UseServer();
        w.RetryAll();
        string Desc() => Db.GetDataTable("SELECT FileDesc FROM T_File").Rows[0][0] as string;
        for (int i = 0; i < 100 && !(Desc() ?? "").Contains("blue"); i++) Thread.Sleep(200);
        Assert.Contains("blue", Desc());
        // A successful retry also empties the failed list.
        Assert.Equal(0, w.FailedCount);
    }

    [Fact]
    public void Usage_TotalsPerProviderAndModel_WithTheProfileCost()
    {
        var s = AiSettings.Load();
        var server = s.Profiles.Single(p => p.Kind == "server");
        // Costs per million tokens: 2 for input and 8 for output.
        server.CostInPerMTok = 2; server.CostOutPerMTok = 8;
        s.Save();
        // Two records for the same provider and model together make 1,000,000 + 500,000 =
        // 1,500,000 input tokens and 250,000 output tokens.
        AiUsageLedger.Record("server", server.Model, AiUsageLedger.JobSummary, 1_000_000, 250_000, 40);
        AiUsageLedger.Record("server", server.Model, AiUsageLedger.JobVision, 500_000, 0, 40);
        using var form = new FormAiUsage();
        var row = Assert.Single(form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>());
        // After the first two columns: 2 records, 1,500,000 in, 250,000 out, and a cost of 1.5 × 2
        // + 0.25 × 8 = 3 + 2 = 5.
        Assert.Equal(new[] { "2", "1500000", "250000", "5" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(2).Select(x => x.Text));
    }

    [Fact]
    public void Bootstrap_CreatesAFamilyChartFromASentence()
    {
        // The editor registry may already have been read by other tests in this process.
        if (!EditorList.Instance.LoadedAssemblies.Any())
            EditorList.Instance.ReadEditFromXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "editorConfig.xml"));
        // Each entry whose assembly is not loaded yet gets the test host's folder as its base and
        // is loaded, so discovery can see the chart plugin.
        foreach (var a in EditorList.Instance.LoadedAssemblies.Where(a => a.TheAssembly == null))
        {
            a.BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            a.LoadAssembly();
        }
        var asm = typeof(FormAiSettings).Assembly;
        // The discovery type is not public, so it is found by name and its static Discover method
        // is invoked.
        var entries = (IList)asm.GetType("BraroVan.Document.PluginBootstrapDiscovery").GetMethod("Discover").Invoke(null, null);
        var entry = entries.Cast<object>().Single(e => ((BootstrapDescriptor)e.GetType().GetProperty("Descriptor").GetValue(e)).MatchClassId == "addFamily");
        // A list of the same runtime type that holds only the family entry, so the form offers
        // just that bootstrap.
        var single = (IList)Activator.CreateInstance(entries.GetType());
        single.Add(entry);
        // The form needs the id of an existing project.
        int projectId = Db.Insert("INSERT INTO T_Project (ProjectName, ProjectStatus) VALUES ('P', 'current')", true);

        // NonPublic binding is included so a constructor that is not public is found too; the
        // arguments are the list, the project id and 0.
        using var form = (Form)Activator.CreateInstance(asm.GetType("BraroVan.Document.WinForm.FormAiBootstrap"),
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { single, projectId, 0 }, null);
        form.Show();
        Get<TextBox>(form, "txtName").Text = "Smiths";
        Get<TextBox>(form, "txtPrompt").Text = "father John, mother Mary, sisters Anna and Bella";
        Call(form, "btnGenerate_Click", null, EventArgs.Empty);
        Assert.Contains("Bella", Get<TextBox>(form, "txtPreview").Text);
        // Layout check: the preview box ends above the Generate button.
        Assert.True(Get<TextBox>(form, "txtPreview").Bottom <= Get<Button>(form, "btnGenerate").Top);

        // The success message box is closed as soon as it shows.
        var t = new Timer { Interval = 300 };
        // Ticks run on the UI thread while the modal box pumps messages, so the box can be closed
        // from inside the blocked confirm handler.
        t.Tick += (_, _) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) f.Close(); };
        t.Start();
        Call(form, "btnConfirm_Click", null, EventArgs.Empty);
        // Disposed as soon as the handler returns, so it cannot close forms in later steps.
        t.Dispose();

        int root = (int)form.GetType().GetProperty("CreatedFolderId").GetValue(form);
        Assert.True(root > 0);
        var names = Db.GetDataTable("SELECT MemberName FROM T_Member").Rows.Cast<DataRow>().Select(r => r[0] as string).ToList();
        // Superset: all four names must be present, and other members may exist besides them.
        Assert.Superset(new HashSet<string> { "John", "Mary", "Anna", "Bella" }, new HashSet<string>(names));
    }
}
