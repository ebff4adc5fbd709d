using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using BraroVan.Document;
using Xunit;

namespace BraroVan.Tests;

/// <summary>The plugin manager's jobs on a fresh config folder: the built-in editors, toggles kept
/// across a restart, zip installs, staged upgrades and the plugin feed.</summary>
[Collection("AppData")]
public class PluginTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can restore it. xUnit disposes the class after each test.
    /// </summary>
    private readonly string? _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _tmp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "plug-" + Guid.NewGuid().ToString("N"))).FullName;
    // The editor registry the program ships beside the exe.
    private static readonly string EditorConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "editorConfig.xml");

    /// <summary>
    /// Registry state, installs and the blacklist all go under this per-test folder.
    /// </summary>
    public PluginTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(_tmp, "config")).FullName);

    public void Dispose() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);

    private string Zip(string id, string version, string asmId = "demoasm")
    {
        string src = Directory.CreateDirectory(Path.Combine(_tmp, id + "-" + version)).FullName;
        File.WriteAllText(Path.Combine(src, "plugin.xml"),
            $"<plugin id='{id}' name='Demo' version='{version}'><assembly><name id='{asmId}' filename='Demo.dll'/></assembly><fileType><demo docType='Filter_Text'><editor assemblyid='{asmId}'/></demo></fileType></plugin>");
        string zip = src + ".zip";
        // The folder's contents go at the zip root, so plugin.xml is top-level.
        ZipFile.CreateFromDirectory(src, zip);
        return zip;
    }

    [Fact]
    public void BuiltinEditorsListed_DisableAndEnableSurviveRestart()
    {
        var reg = new PluginRegistry();
        reg.Load(EditorConfig);
        Assert.Contains(reg.All, p => p.Id == "text" && p.IsCore);
        var calendar = Assert.Single(reg.All, p => p.Id == "event");
        using (var form = new FormPluginManager(reg, null, null))
            Assert.Equal(reg.All.Count, form.Controls.OfType<ListView>().Single().Items.Count);

        reg.SetEnabled(calendar, false);
        reg.SetEnabled(reg.All.First(p => p.Id == "text"), false);   // core: ignored
        // A new registry reading the same config folder stands for a restart.
        var restarted = new PluginRegistry();
        restarted.Load(EditorConfig);
        Assert.False(restarted.IsEnabled(restarted.All.Single(p => p.Id == "event")));
        Assert.True(restarted.IsEnabled(restarted.All.Single(p => p.Id == "text")));
        // A disabled editor's file type is left out of the merged registry.
        Assert.Null(restarted.ComposeMergedXml().SelectSingleNode("/usercontrol/fileType/event"));

        restarted.SetEnabled(restarted.All.Single(p => p.Id == "event"), true);
        // The first registry is reloaded to see the state the second one saved.
        reg.Load(EditorConfig);
        Assert.NotNull(reg.ComposeMergedXml().SelectSingleNode("/usercontrol/fileType/event"));
    }

    [Fact]
    public void ZipInstalls_UpgradeIsStagedAndSwappedInAtStart_RemovalDeletesAtStart()
    {
        Assert.Equal(PluginPackageInstaller.InstallStatus.Installed, PluginPackageInstaller.Install(Zip("demo", "1.0"), EditorConfig).Status);
        Assert.Equal(PluginPackageInstaller.InstallStatus.Upgraded, PluginPackageInstaller.Install(Zip("demo", "2.0"), EditorConfig).Status);
        var reg = new PluginRegistry();
        reg.Load(EditorConfig);
        Assert.Equal("1.0", reg.All.Single(p => p.Id == "demo").Version);   // old files stay until the restart

        // This is the step the program runs at start, where staged upgrades are swapped in.
        PluginStartupActions.ApplyPending();
        reg.Load(EditorConfig);
        Assert.Equal("2.0", reg.All.Single(p => p.Id == "demo").Version);

        // A removal is only marked and saved. The folder goes when the start step runs.
        reg.State.MarkPendingRemoval("demo", "thirdparty");
        reg.State.Save();
        PluginStartupActions.ApplyPending();
        Assert.False(Directory.Exists(PluginPaths.GetPluginFolder("demo")));
    }

    [Fact]
    public void RejectedPackages_LeaveNothingBehind()
    {
        Assert.Equal(PluginPackageInstaller.InstallStatus.InvalidPluginId, PluginPackageInstaller.Install(Zip("bad.id", "1.0"), EditorConfig).Status);
        var builtinAsm = new System.Xml.XmlDocument();
        builtinAsm.Load(EditorConfig);
        // Reusing the shipped registry's first assembly id forces the conflict.
        string taken = builtinAsm.SelectSingleNode("/usercontrol/assembly/name/@id").Value;
        Assert.Equal(PluginPackageInstaller.InstallStatus.AssemblyIdConflict, PluginPackageInstaller.Install(Zip("clash", "1.0", taken), EditorConfig).Status);
        // Both rejected installs must leave no files under the plugin root.
        Assert.Empty(Directory.GetFileSystemEntries(PluginPaths.PluginRoot));
    }

    [Fact]
    public void BlacklistedPlugin_IsOff_AndPluginStringsFollowTheUiCulture()
    {
        Directory.CreateDirectory(PluginPaths.ConfigRoot);
        File.WriteAllText(PluginPaths.PluginBlacklistPath, "[{\"Id\":\"event\",\"Version\":\"*\",\"Reason\":\"broken\"}]");
        string dir = Directory.CreateDirectory(PluginPaths.GetPluginFolder("words")).FullName;
        File.WriteAllText(Path.Combine(dir, "plugin.xml"),
            "<plugin id='words' name='Words'><strings><s key='Words_Name' resx='Words' resx.fr='Mots'/></strings><fileType><words docType='Words_Name'/></fileType></plugin>");
        var reg = new PluginRegistry();
        reg.Load(EditorConfig);
        var calendar = reg.All.Single(p => p.Id == "event");
        Assert.True(calendar.Blocked);
        Assert.False(reg.IsEnabled(calendar));

        var ui = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.Equal("Mots", PluginLabels.Resolve("Words_Name"));
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Assert.Equal("Words", PluginLabels.Resolve("Words_Name"));
            // Built-in keys resolve from the program's own strings, and unknown text comes back
            // unchanged.
            Assert.Equal("Text file", PluginLabels.Resolve("Filter_Text"));
            Assert.Equal("plain label", PluginLabels.Resolve("plain label"));
        }
        finally { CultureInfo.CurrentUICulture = ui; }
    }

    [Fact]
    public async Task Feed_ListsPackages_AndUpgradeInstallsFromIt()
    {
        // Port 0 yields a free port, released so HttpListener can take it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string zip = Zip("demo", "3.1");
        using var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        _ = Task.Run(async () =>
        {
            while (http.IsListening)
            {
                var ctx = await http.GetContextAsync();
                byte[] body = ctx.Request.Url.AbsolutePath.EndsWith(".zip") ? File.ReadAllBytes(zip)
                    : System.Text.Encoding.UTF8.GetBytes("<smartconfig><plugins><plugin id='demo' version='3.1' url='pkg/demo.zip'/></plugins></smartconfig>");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        });

        var feed = await PluginUpdateService.FetchPluginManifestAsync(new List<string> { $"http://127.0.0.1:{port}/feed/" }, default);
        // The relative url resolves against the feed address. The trailing "/" keeps "feed" in the
        // result, ".../feed/pkg/demo.zip".
        Assert.Equal(("3.1", $"http://127.0.0.1:{port}/feed/pkg/demo.zip"), feed["demo"]);
        // LastStatus is shown as the failure message.
        Assert.True(await PluginUpdateService.UpgradeOneAsync(feed["demo"].Url, EditorConfig, default), PluginUpdateService.LastStatus);
        Assert.True(File.Exists(Path.Combine(PluginPaths.GetPluginFolder("demo"), "plugin.xml")));
    }
}
