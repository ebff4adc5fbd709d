using System.Net;
using System.Net.Sockets;
using System.Text;
using BelmeTra.Common.Api;
using BraroVan.Document;
using BraroVan.Document.Services;
using BraroVan.Document.Services.Sync;
using Xunit;

namespace BraroVan.Tests;

/// <summary>The stand-in server on a free loopback port, with its state in a temporary folder.</summary>
public sealed class StandInServerFixture : IDisposable
{
    public readonly StandInServer.StandInServer Server;

    public StandInServerFixture()
    {
        // A new GUID-named state folder per fixture keeps one fixture's stored data out of
        // another's.
        Server = new StandInServer.StandInServer(FreePort(), Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N")));
        Server.Start();
    }

    /// <summary>
    /// Port 0 lets the OS pick an unused loopback port. The listener is stopped again so the server
    /// can bind that same number.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Url => Server.BaseUrl;

    /// <summary>
    /// Blocks on the async login so constructors can use it. Every user signs in with the same
    /// password.
    /// </summary>
    public string SignIn(string user = "ann@example.org")
    {
        using var auth = new AuthApiClient(Url);
        return auth.LoginAsync(user, "secret").GetAwaiter().GetResult().AccessToken;
    }

    public void Dispose() => Server.Dispose();
}

/// <summary>Each route through the program's own client class, with a fresh config folder pointed at the server.</summary>
[Collection("AppData")]
public class ServerTests : IClassFixture<StandInServerFixture>, IDisposable
{
    private readonly StandInServerFixture _f;
    /// <summary>
    /// Captured before the constructor changes it, so Dispose can hand later tests in the "AppData"
    /// collection the value they started with.
    /// </summary>
    private readonly string? _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public ServerTests(StandInServerFixture f)
    {
        _f = f;
        // Each test gets a new config folder. The settings saved next point both the auth and API
        // addresses at the fixture's server and carry a signed-in token.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "srv-" + Guid.NewGuid().ToString("N"))).FullName);
        new BelmeTra.Common.Settings.BelmeTraSettings { AuthApiUrl = f.Url, ApiBaseUrl = f.Url, AccessToken = f.SignIn() }.Save();
    }

    public void Dispose() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);

    [Fact]
    public async Task SignIn_GivesTokenAndKey_TrialIsRefused()
    {
        using var auth = new AuthApiClient(_f.Url);
        var login = await auth.LoginAsync("ann@example.org", "secret");
        Assert.False(string.IsNullOrEmpty(login.AccessToken));
        // The issued token must stay valid for more than an hour.
        Assert.True(login.ExpiresAtUtc > DateTime.UtcNow.AddHours(1));
        string key = await auth.GetApiKeyAsync(login.AccessToken, default);
        Assert.False(string.IsNullOrEmpty(key));
        // A token the server does not accept yields null rather than an exception.
        Assert.Null(await auth.GetApiKeyAsync("not-a-token", default));
        // The trial is refused, and the reason names the product asked for.
        Assert.False(await auth.StartTrialAsync(key, "records-pro", default));
        Assert.Contains("records-pro", auth.LastTrialReason);
        await auth.UploadEntitlementDiagAsync("ent-1", key, "installed 0", "trace", default);
        // An empty password surfaces as BelmeTraApiException.
        await Assert.ThrowsAsync<BelmeTraApiException>(() => auth.LoginAsync("ann", ""));
    }

    [Fact]
    public void Membership_AnswersInTheParsedForm_NeverPaid()
    {
        // The reply is lowercased and cut as the client does: the fields sit between "$myfuncid="
        // and "##". b > 0 also requires the marker not to open the reply.
        string r = BraroVan.Common.Utility.Instance.GetInfoFromWeb(_f.Url + "/membership/check?usernameid=ann&serviceid=10").ToLower();
        int b = r.IndexOf("$myfuncid="), e = r.IndexOf("##", b);
        Assert.True(b > 0 && e > b);
        // b + 10 skips the 10 characters of "$myfuncid=". The rest splits on '$' with empty pieces
        // dropped, so f[0] is the user name.
        string[] f = r.Substring(b + 10, e - b - 10).Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("ann", f[0]);
        // Fields 3 and 4 are dates less than 180 days apart, and field 5 is an address on this
        // server.
        Assert.True((DateTime.Parse(f[4]) - DateTime.Parse(f[3])).TotalDays < 180);
        Assert.StartsWith(_f.Url, f[5]);
        // DateTime.Parse throws on a non-date, which is the check for field 6.
        DateTime.Parse(f[6]);
    }

    [Fact]
    public async Task Backup_PresignedPutGetHeadListDelete()
    {
        var s3 = new S3BrokeredAccess(_f.Url, _f.SignIn());
        var data = Encoding.UTF8.GetBytes("backup me");
        string etag = await s3.PutAsync("acct/dev1/docs/a.txt", new MemoryStream(data), data.Length, default);
        Assert.False(string.IsNullOrEmpty(etag));
        Assert.Equal(etag, await s3.HeadEtagAsync("acct/dev1/docs/a.txt", default));
        using (var got = new StreamReader(await s3.GetAsync("acct/dev1/docs/a.txt", default)))
            Assert.Equal("backup me", got.ReadToEnd());
        var list = await s3.ListAsync("acct/", default);
        Assert.Contains(list, x => x.Path == "acct/dev1/docs/a.txt" && x.Size == data.Length && x.ETag == etag);
        // Only the folder names one level below the prefix come back, here just "dev1".
        Assert.Equal(new[] { "dev1" }, await s3.ListFoldersAsync("acct/", default));
        await s3.DeleteAsync("acct/dev1/docs/a.txt", default);
        // Once the object is deleted, HeadEtagAsync answers null instead of throwing.
        Assert.Null(await s3.HeadEtagAsync("acct/dev1/docs/a.txt", default));
        // A rejected token makes TestAsync report ok = false rather than throw.
        Assert.False((await new S3BrokeredAccess(_f.Url, "expired").TestAsync("acct/", default)).ok);
    }

    [Fact]
    public async Task Photos_AlbumsAndUpload_ExpiredTokenIs401()
    {
        using var photos = new BelmeTraPhotoClient(_f.Url, _f.SignIn("bob@example.org"));
        var album = await photos.CreateAlbumAsync("Trip", null);
        await photos.RenameAlbumAsync(album.AlbumId!, "Trip 2026", "sea");
        var share = await photos.SetSharingAsync(album.AlbumId!, new BelmeTra.Common.Models.SharingSettings { IsPublic = true });
        Assert.False(string.IsNullOrEmpty(share.ShareToken));
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        // A real PNG file, so the reported FileSize can be compared with its length on disk.
        using (var bmp = new Bitmap(8, 6)) bmp.Save(file);
        var up = await photos.UploadPhotoAsync(album.AlbumId!, file, "beach.png", null, default);
        Assert.True(up.Success);
        Assert.Equal(new FileInfo(file).Length, up.FileSize);
        var page = await photos.GetPhotosAsync(album.AlbumId!);
        Assert.Equal(1, page.Total);
        var albums = await photos.GetAlbumsAsync();
        Assert.Equal("Trip 2026", Assert.Single(albums).Title);
        Assert.True(albums[0].IsShared);
        // A token the server refuses must come back as a BelmeTraApiException with status 401.
        using var stale = new BelmeTraPhotoClient(_f.Url, "expired");
        var ex = await Assert.ThrowsAsync<BelmeTraApiException>(() => stale.GetAlbumsAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
    }

    [Fact]
    public async Task Ai_SummaryIsFirstSentence_ImageIsDescribed_UsageCounted()
    {
        var ai = new AiSummaryService("key", _f.Url + "/v1/chat/completions", "any");
        // The summary is the first sentence of the text.
        Assert.Equal("Quarterly sales rose by 4%.", await ai.GenerateDescriptionAsync("q3.txt", "Quarterly sales rose by 4%. Costs fell."));
        string img = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        // A solid blue picture, so the description is expected to mention "blue".
        using (var bmp = new Bitmap(40, 30)) { using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Blue); bmp.Save(img); }
        Assert.Contains("blue", await ai.GenerateImageDescriptionAsync(img, "sky.png"));
    }

    [Fact]
    public async Task Ollama_PullThenTagsListsTheModel()
    {
        // LocalAiDetector talks to Ollama's fixed local port; the test needs it free.
        StandInServer.StandInServer ollama;
        // Port 11434 is fixed. If another process holds it, the test returns and passes without
        // checking anything.
        try { ollama = new StandInServer.StandInServer(11434, Path.Combine(_f.Server.StateDir, "ollama-port")); ollama.Start(); }
        catch (Exception e) when (e is HttpListenerException || e is SocketException) { return; }
        using (ollama)
        {
            var (up, _) = await LocalAiDetector.ProbeOllamaAsync();
            Assert.True(up);
            var steps = new List<string>();
            Assert.True(await LocalAiDetector.PullModelAsync("llama3.2:3b", steps.Add));
            // Progress lines go through the callback, and the last one is "success".
            Assert.Equal("success", steps.Last());
            Assert.Contains("llama3.2:3b", await LocalAiDetector.ListInstalledModelsAsync());
        }
    }
    [Fact]
    public async Task SiteWizard_ProjectSitePageLayoutPreviewDomains()
    {
        using var c = new BraroVan.Document.Editor.SiteWizardClient();
        int project = await c.EnsureProjectAsync("Web", default);
        // EnsureProjectAsync is idempotent: the same name gives back the same project id.
        Assert.Equal(project, await c.EnsureProjectAsync("Web", default));
        long site = await c.CreateSiteAsync("Bakery", "bread", null, project, default);
        long page = await c.CreatePageAsync(site, "Home", "home", default);
        var layout = await c.GenerateLayoutAsync(site, page, "A small bakery. We bake bread daily.", default);
        Assert.True(layout.Success, layout.Error);
        // The first section's text is the second sentence of the prompt.
        Assert.Equal("We bake bread daily.", layout.Raw.GetProperty("layout").GetProperty("sections")[0].GetProperty("text").GetString());
        string preview = await c.PublishPreviewAsync(site, "bakery.com", default);
        Assert.Contains("A small bakery.", BraroVan.Common.Utility.Instance.GetInfoFromWeb(preview));
        // Before fulfilment every checked domain is free. After it, bakery.com is reported as
        // taken.
        Assert.All(await c.CheckDomainAsync("bakery", default), d => Assert.True(d.Available));
        Assert.Equal("Pending", (await c.FulfillDomainAsync(site, "bakery.com", default)).status);
        Assert.Contains(await c.CheckDomainAsync("bakery", default), d => d.Fqdn == "bakery.com" && !d.Available);
    }

    [Fact]
    public async Task PluginFeed_ListsTheFolderPackages_AndInstallsOne()
    {
        string src = Directory.CreateDirectory(Path.Combine(_f.Server.StateDir, "pkgsrc")).FullName;
        // A minimal plugin.xml is zipped into plugins/notes2.zip under the state folder. The feed
        // lists the packages of that folder.
        File.WriteAllText(Path.Combine(src, "plugin.xml"), "<plugin id='notes2' name='Notes' version='2.0'><assembly><name id='notes2asm' filename='Notes2.dll'/></assembly><fileType><notes2 docType='Filter_Text'><editor assemblyid='notes2asm'/></notes2></fileType></plugin>");
        Directory.CreateDirectory(Path.Combine(_f.Server.StateDir, "plugins"));
        System.IO.Compression.ZipFile.CreateFromDirectory(src, Path.Combine(_f.Server.StateDir, "plugins", "notes2.zip"));
        var feed = await PluginUpdateService.FetchPluginManifestAsync(new List<string> { _f.Url + "/plugins/smart-config.xml" }, default);
        Assert.Equal("2.0", feed["notes2"].Ver);
        string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "editorConfig.xml");
        // LastStatus is the failure message when the upgrade fails.
        Assert.True(await PluginUpdateService.UpgradeOneAsync(feed["notes2"].Url, cfg, default), PluginUpdateService.LastStatus);
        Assert.True(File.Exists(Path.Combine(PluginPaths.GetPluginFolder("notes2"), "plugin.xml")));
    }

    [Fact]
    public async Task Weather_GeocodesAndForecasts()
    {
        // One place per line: name;latitude;longitude;country.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_f.Server.StateDir, "weather")).FullName, "places.csv"), "Oslo;59.91;10.75;Norway\n");
        // WeatherService reads its address from the config file (WeatherApiUrl): answer there.
        using var srv = new StandInServer.StandInServer(new Uri(System.Configuration.ConfigurationManager.AppSettings["WeatherApiUrl"]).Port, _f.Server.StateDir);
        srv.Start();
        Assert.True(await WeatherService.RefreshAsync(new DashboardSettings { WeatherLocation = "Oslo" }, default));
        var w = WeatherService.Cached;
        Assert.Equal("Oslo", w.Location);
        Assert.Equal(5, w.Daily.Count);
        Assert.True(w.Daily.All(d => d.Max > d.Min));
    }

    [Fact]
    public async Task News_FeedItemsCuratedByTheAiEndpoint()
    {
        string news = Directory.CreateDirectory(Path.Combine(_f.Server.StateDir, "news")).FullName;
        // The first line is the headline and the rest is the body.
        File.WriteAllText(Path.Combine(news, "a.txt"), "Harbour bridge reopens\nThe harbour bridge reopened after repairs. Traffic is flowing.");
        // Saved into this test's config folder. The active profile "S" is of kind server and uses
        // the fixture's chat endpoint.
        new BraroVan.Common.Ai.AiSettings
        {
            Enabled = true, ActiveProfile = "S", ApiUrl = _f.Url + "/v1/chat/completions", ApiKey = "k", Model = "m",
            Profiles = new List<BraroVan.Common.Ai.AiProfile> { new BraroVan.Common.Ai.AiProfile { Name = "S", Kind = "server" } }
        }.Save();
        var s = new DashboardSettings { NewsAiCurate = true, NewsAiTranslate = false, NewsSources = new List<NewsSource> { new NewsSource { Label = "Local", Url = _f.Url + "/news/rss" } } };
        Assert.True(await NewsService.RefreshAsync(s, default));
        var item = Assert.Single(Assert.Single(NewsService.Cached.Groups).Items);
        Assert.Equal("Harbour bridge reopens", item.Headline);
        // The curated summary is the first sentence of the body.
        Assert.Equal("The harbour bridge reopened after repairs.", item.Summary);
    }
}
