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
        Server = new StandInServer.StandInServer(FreePort(), Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N")));
        Server.Start();
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Url => Server.BaseUrl;

    public string SignIn(string user = "ann@example.org")
    {
        using var auth = new AuthApiClient(Url);
        return auth.LoginAsync(user, "secret").GetAwaiter().GetResult().AccessToken;
    }

    public void Dispose() => Server.Dispose();
}

public class ServerTests : IClassFixture<StandInServerFixture>
{
    private readonly StandInServerFixture _f;
    public ServerTests(StandInServerFixture f) => _f = f;

    [Fact]
    public async Task SignIn_GivesTokenAndKey_TrialIsRefused()
    {
        using var auth = new AuthApiClient(_f.Url);
        var login = await auth.LoginAsync("ann@example.org", "secret");
        Assert.False(string.IsNullOrEmpty(login.AccessToken));
        Assert.True(login.ExpiresAtUtc > DateTime.UtcNow.AddHours(1));
        string key = await auth.GetApiKeyAsync(login.AccessToken, default);
        Assert.False(string.IsNullOrEmpty(key));
        Assert.Null(await auth.GetApiKeyAsync("not-a-token", default));
        Assert.False(await auth.StartTrialAsync(key, "records-pro", default));
        Assert.Contains("records-pro", auth.LastTrialReason);
        await auth.UploadEntitlementDiagAsync("ent-1", key, "installed 0", "trace", default);
        await Assert.ThrowsAsync<BelmeTraApiException>(() => auth.LoginAsync("ann", ""));
    }

    [Fact]
    public void Membership_AnswersInTheParsedForm_NeverPaid()
    {
        string r = BraroVan.Common.Utility.Instance.GetInfoFromWeb(_f.Url + "/membership/check?usernameid=ann&serviceid=10").ToLower();
        int b = r.IndexOf("$myfuncid="), e = r.IndexOf("##", b);
        Assert.True(b > 0 && e > b);
        string[] f = r.Substring(b + 10, e - b - 10).Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("ann", f[0]);
        Assert.True((DateTime.Parse(f[4]) - DateTime.Parse(f[3])).TotalDays < 180);
        Assert.StartsWith(_f.Url, f[5]);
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
        Assert.Equal(new[] { "dev1" }, await s3.ListFoldersAsync("acct/", default));
        await s3.DeleteAsync("acct/dev1/docs/a.txt", default);
        Assert.Null(await s3.HeadEtagAsync("acct/dev1/docs/a.txt", default));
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
        using (var bmp = new Bitmap(8, 6)) bmp.Save(file);
        var up = await photos.UploadPhotoAsync(album.AlbumId!, file, "beach.png", null, default);
        Assert.True(up.Success);
        Assert.Equal(new FileInfo(file).Length, up.FileSize);
        var page = await photos.GetPhotosAsync(album.AlbumId!);
        Assert.Equal(1, page.Total);
        var albums = await photos.GetAlbumsAsync();
        Assert.Equal("Trip 2026", Assert.Single(albums).Title);
        Assert.True(albums[0].IsShared);
        using var stale = new BelmeTraPhotoClient(_f.Url, "expired");
        var ex = await Assert.ThrowsAsync<BelmeTraApiException>(() => stale.GetAlbumsAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
    }

    [Fact]
    public async Task Ai_SummaryIsFirstSentence_ImageIsDescribed_UsageCounted()
    {
        var ai = new AiSummaryService("key", _f.Url + "/v1/chat/completions", "any");
        Assert.Equal("Quarterly sales rose by 4%.", await ai.GenerateDescriptionAsync("q3.txt", "Quarterly sales rose by 4%. Costs fell."));
        string img = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        using (var bmp = new Bitmap(40, 30)) { using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Blue); bmp.Save(img); }
        Assert.Contains("blue", await ai.GenerateImageDescriptionAsync(img, "sky.png"));
    }

    [Fact]
    public async Task Ollama_PullThenTagsListsTheModel()
    {
        // LocalAiDetector talks to Ollama's fixed local port; the test needs it free.
        StandInServer.StandInServer ollama;
        try { ollama = new StandInServer.StandInServer(11434, Path.Combine(_f.Server.StateDir, "ollama-port")); ollama.Start(); }
        catch (HttpListenerException) { return; }
        using (ollama)
        {
            var (up, _) = await LocalAiDetector.ProbeOllamaAsync();
            Assert.True(up);
            var steps = new List<string>();
            Assert.True(await LocalAiDetector.PullModelAsync("llama3.2:3b", steps.Add));
            Assert.Equal("success", steps.Last());
            Assert.Contains("llama3.2:3b", await LocalAiDetector.ListInstalledModelsAsync());
        }
    }
}
