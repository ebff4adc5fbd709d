using BelmeTra.Common.Settings;
using BraroVan.Document;
using BraroVan.Document.Services;
using BraroVan.License;
using Xunit;

namespace BraroVan.Tests;

/// <summary>Tests that move the per-user config folder (XDG_CONFIG_HOME) run alone.</summary>
[CollectionDefinition("AppData", DisableParallelization = true)]
public class AppDataCollection { }

/// <summary>Sign-in, licence, updates and About against the stand-in server, with a fresh config folder.</summary>
[Collection("AppData")]
public class AccountTests : IClassFixture<StandInServerFixture>, IDisposable
{
    private readonly StandInServerFixture _f;
    /// <summary>
    /// A field initializer runs before the constructor body, so this holds the value from before
    /// the test's folder replaces it, and Dispose puts that value back.
    /// </summary>
    private readonly string? _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public AccountTests(StandInServerFixture f)
    {
        _f = f;
        // A new folder per test gives an empty config, so no session, key or licence from another
        // test carries over.
        string home = Path.Combine(Path.GetTempPath(), "acct-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        // This must come after the variable is set, or the settings would be written to the
        // previous config folder.
        new BelmeTraSettings { AuthApiUrl = f.Url, ApiBaseUrl = f.Url }.Save();
    }

    public void Dispose() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);

    [Fact]
    public async Task SignIn_StoresTheSession_BadInputStoresNothing()
    {
        // An empty password gives the error text, and a null result means the sign-in worked.
        Assert.Equal(BraroVan.Document.Properties.Strings.Login_Err_PwdEmpty, await FormSignIn.SignInAsync("ann@example.org", ""));
        Assert.False(SyncWorker.IsSignedIn());
        Assert.Null(await FormSignIn.SignInAsync("ann@example.org", "secret"));
        var s = BelmeTraSettings.Load();
        Assert.True(SyncWorker.IsSignedIn());
        Assert.Equal("ann@example.org", s.UserName);
        // The stored token must still have more than an hour to run.
        Assert.True(s.TokenExpiresAt > DateTime.UtcNow.AddHours(1));
    }

    [Fact]
    public async Task RefusedLicence_KeepsGatedPluginOff_AndPremiumLocked()
    {
        Assert.Null(await FormSignIn.SignInAsync("ann@example.org", "secret"));
        Assert.True(await LicenseApiKeySync.RunAsync(default));
        // The key is fetched, but the licence refresh fails and sets LastError, so the entitlement
        // list stays empty.
        Assert.False(await LicenseRefreshService.RunAsync(new List<string> { _f.Url }, default));
        Assert.NotNull(LicenseRefreshService.LastError);
        var lic = new LicenseStore();
        lic.Load();
        Assert.False(string.IsNullOrEmpty(lic.ApiKey));
        Assert.Empty(lic.Entitlements);

        string dir = Path.Combine(PluginPaths.PluginRoot, "records");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "plugin.xml"),
            "<plugin id='records' name='Records' version='1.0'><license required='true' feature='records-pro'/><fileType><records type='records'/></fileType></plugin>");
        var reg = new PluginRegistry();
        reg.Load(Path.Combine(dir, "none.xml"));
        var p = Assert.Single(reg.All, x => x.Id == "records");
        Assert.Equal(PluginLicenseStatus.Unlicensed, p.LicenseStatus);
        Assert.False(reg.IsEnabled(p));
        // With no entitlements, every tile that needs a licence is shown as not owned.
        Assert.All(DashboardTiles.BuildCatalog().Where(t => t.Licensed), t => Assert.False(t.IsOwned));
    }

    [Fact]
    public async Task UpdateCheck_ThisBuildIsNotInstalled()
    {
        Assert.False(HostUpdateService.IsInstalledBuild());
        // The test host is not an installed build, and the check is expected to give null.
        Assert.Null(await HostUpdateService.CheckLatestAsync());
    }

    [Fact]
    public void About_ShowsProductAndVersion()
    {
        using var about = new FormAboutBox();
        string version = typeof(FormAboutBox).Assembly.GetName().Version.ToString();
        Assert.Contains(about.Controls.OfType<Label>(), l => l.Text.EndsWith(version));
    }
}
