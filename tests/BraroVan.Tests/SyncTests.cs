/*
 * Exercises backup, sync and restore end to end against a local folder and, when their environment
 * variables name one, a WebDAV or S3 server. The constructor gives each test its own temp document
 * root, config folder and database. It points the saved settings at the fixture's server with a
 * token the fixture signed in. It reruns the schema migrations and disables every provider row, so
 * the row a test adds through UseProvider is the only enabled one. Tests then drive SyncWorker in
 * one of two ways: through its background loop (Start, Kick, then poll with Until), or through its
 * direct calls such as BackupFileNow, ScanForConflicts and RestoreFileNow. Results are read from
 * T_File columns, the local files and the remote side. Dispose stops the worker and puts
 * XDG_CONFIG_HOME back.
 */
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using BelmeTra.Common.Settings;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using BraroVan.Document.Services.Sync;
using BraroVan.Document.WinForm;
using Xunit;

namespace BraroVan.Tests;

/// <summary>Runs when BRAROVAN_WEBDAV_URL names a WebDAV server (user/password in BRAROVAN_WEBDAV_USER/_PASS).</summary>
public sealed class WebDavFactAttribute : FactAttribute
{
    /// <summary>
    /// Setting Skip in the constructor makes xUnit report the test as skipped instead of running
    /// it; only a null URL skips, so an empty value still runs.
    /// </summary>
    public WebDavFactAttribute() { if (SyncTests.WebDavUrl == null) Skip = "BRAROVAN_WEBDAV_URL not set"; }
}

/// <summary>Runs when BRAROVAN_S3_URL names an S3 server (bucket BRAROVAN_S3_BUCKET, keys S3RVER/S3RVER).</summary>
public sealed class S3FactAttribute : FactAttribute
{
    /// <summary>
    /// Same rule as the WebDAV attribute: the static S3Url is read when SyncTests initializes, and
    /// only null skips.
    /// </summary>
    public S3FactAttribute() { if (SyncTests.S3Url == null) Skip = "BRAROVAN_S3_URL not set"; }
}

/// <summary>Backup, sync and restore against a folder, the local WebDAV and S3 servers and the stand-in broker.</summary>
[Collection("AppData")]
public class SyncTests : IClassFixture<StandInServerFixture>, IDisposable
{
    /// <summary>
    /// Read once per process when the class initializes, so changing the variable during a run has
    /// no effect on which tests run.
    /// </summary>
    public static readonly string? WebDavUrl = Environment.GetEnvironmentVariable("BRAROVAN_WEBDAV_URL");
    public static readonly string? S3Url = Environment.GetEnvironmentVariable("BRAROVAN_S3_URL");
    /// <summary>
    /// Only an unset variable takes the fallback; a variable set to an empty string is returned as
    /// it is.
    /// </summary>
    private static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

    private readonly StandInServerFixture _f;
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the caller's value
    /// before the constructor overwrites it; Dispose restores it.
    /// </summary>
    private readonly string? _prevConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _root;

    public SyncTests(StandInServerFixture f)
    {
        _f = f;
        _root = Temp("sync-root");
        // Set before the settings are saved and the database is opened, so the settings written on
        // the next line go into this test's own folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Temp("sync-config"));
        // The auth API is the fixture's server, and the access token is one that server issued,
        // saved for user ann.
        new BelmeTraSettings { AuthApiUrl = f.Url, AccessToken = f.SignIn(), UserName = "ann" }.Save();
        Db.SetDatabasePath = Temp("sync-db");
        // The migrations run once per process; each test has a database of its own.
        typeof(BusinessDbClass).GetField("_schemaMigrated", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
        // With the flag reset just above, this call migrates the new, empty database instead of
        // treating the work as already done for the process.
        BusinessDbClass.EnsureSchemaMigrations();
        // The migrations may seed provider rows; turning all of them off leaves only the row a
        // test inserts enabled.
        Db.Update("UPDATE T_SyncProvider SET Enabled = 0");
        // The worker and AddFile resolve Work/... paths against this root; ProjectId 1 matches the
        // project that AddFile gives its folder row.
        DocNodeData.DocRootFolder = _root;
        DocNodeData.ProjectId = 1;
    }

    public void Dispose()
    {
        // A test may have started the background worker; stopping it here keeps it from running on
        // into the next test's database and folders.
        SyncWorker.Stop();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _prevConfig);
    }

    /// <summary>
    /// A GUID suffix makes every call return a new, empty directory, so tests never share temp
    /// state.
    /// </summary>
    private static string Temp(string kind) => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), kind + "-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>A file Work/name on disk with an indexed T_File row; returns its FileId.</summary>
    private int AddFile(string name, string text)
    {
        Directory.CreateDirectory(Path.Combine(_root, "Work"));
        File.WriteAllText(Path.Combine(_root, "Work", name), text);
        var f = Db.GetDataTable("SELECT FolderId FROM T_Folder WHERE FolderName = 'Work'");
        // The Work folder row is created on the first call only; later files reuse the same
        // FolderId through the subquery.
        if (f.Rows.Count == 0) Db.ExecuteNonQuery("INSERT INTO T_Folder (FolderName, ParentFolder, ProjectId, FolderPath) VALUES ('Work', 0, 1, 'Work')");
        // ContentHash is set to h- plus the text (for example "one" gives "h-one"), so tests can
        // predict the hash that later shows up in RemoteHash.
        Db.ExecuteNonQuery("INSERT INTO T_File (FolderId, FileName, FilePath, ContentHash) VALUES ((SELECT FolderId FROM T_Folder WHERE FolderName = 'Work'), @n, @p, @h)",
            ("n", name), ("p", "Work/" + name), ("h", "h-" + text));
        // The row just inserted is the highest FileId, because inserts here are one at a time.
        return Convert.ToInt32(Db.GetDataTable("SELECT max(FileId) AS id FROM T_File").Rows[0]["id"]);
    }

    /// <summary>
    /// Inserts one enabled provider row in backup mode with DisplayName 'test'; for webdav the
    /// caller packs credentials as user|password, and credMode defaults to "byo".
    /// </summary>
    private static void UseProvider(string kind, string endpoint, string root, string creds = "", string credMode = "byo", string bucket = "")
        => Db.ExecuteNonQuery("INSERT INTO T_SyncProvider (Kind, DisplayName, Endpoint, Credentials, RootPath, Enabled, Bucket, Mode, CredMode) " +
                              "VALUES (@k, 'test', @e, @c, @r, 1, @b, 'backup', @m)", ("k", kind), ("e", endpoint), ("c", creds), ("r", root), ("b", bucket), ("m", credMode));

    private static DataRow Row(int id) => Db.GetDataTable("SELECT * FROM T_File WHERE FileId = " + id).Rows[0];

    /// <summary>
    /// Polls every 200 ms until done returns true and fails with "timed out" once the deadline
    /// passes; the 40-second default leaves room for worker passes and network round trips.
    /// </summary>
    private static void Until(Func<bool> done, int seconds = 40)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done()) { Assert.True(DateTime.UtcNow < end, "timed out"); Thread.Sleep(200); }
    }

    [WebDavFact]
    public async Task WebDav_ListsRootRelativePaths_MissingFileDownloadsAsNull()
    {
        // A random root per run keeps listings from seeing files left by earlier runs on the same
        // server.
        string root = "/r" + Guid.NewGuid().ToString("N");
        var dav = new WebDavSyncProvider(WebDavUrl!, Env("BRAROVAN_WEBDAV_USER", ""), Env("BRAROVAN_WEBDAV_PASS", ""), root);
        await dav.UploadAsync("/Work/a b.txt", new MemoryStream(Encoding.UTF8.GetBytes("hi")), "h");
        Assert.True((await dav.TestConnectionAsync()).ok);
        // The file sits under the random root, yet listing "/" gives one entry, the Work folder,
        // with a path relative to the provider's root.
        Assert.Equal("/Work", Assert.Single(await dav.ListAsync("/")).Path);
        // The server's English dates are read under any culture.
        CultureInfo culture = CultureInfo.CurrentCulture, fallback = CultureInfo.DefaultThreadCurrentCulture;
        // th-TH uses the Thai Buddhist calendar by default, so reading a date with the current
        // culture would shift the year by 543; both the current and the default thread culture are
        // swapped, and the finally block restores both.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        RemoteFileInfo file;
        try { file = Assert.Single(await dav.ListAsync("/Work")); }
        finally { CultureInfo.CurrentCulture = culture; CultureInfo.DefaultThreadCurrentCulture = fallback; }
        // A within-the-last-hour check catches a misread date without needing the server's and the
        // test's clocks to match exactly.
        Assert.True(file.LastModifiedUtc > DateTime.UtcNow.AddHours(-1));
        Assert.Equal("/Work/a b.txt", file.Path);
        // The ETag from a listing and the one from a single lookup must be the same value for the
        // same file.
        Assert.Equal(file.ETag, await dav.GetEtagAsync("/Work/a b.txt"));
        // A path that does not exist downloads as null rather than throwing.
        Assert.Null(await dav.DownloadAsync("/Work/none.txt"));
    }

    [S3Fact]
    public async Task S3Direct_SignedRequests_PrefixedKeysAndDeviceFolders()
    {
        // The random account prefix keeps runs apart inside a shared bucket.
        string bucket = Env("BRAROVAN_S3_BUCKET", "docs"), acct = "a" + Guid.NewGuid().ToString("N");
        // The last argument is the key prefix, account then device folder, so every key this
        // provider writes lies under acct/dev1.
        var s3 = S3SyncProvider.CreateDirect(S3Url!, "", bucket, "S3RVER", "S3RVER", acct + "/dev1");
        Assert.True((await s3.TestConnectionAsync()).ok);
        // s3rver reports a folder to a delimited listing only when an object sits right in it.
        string etag = await s3.UploadAsync("/a b.txt", new MemoryStream(Encoding.UTF8.GetBytes("hi")), "h");
        Assert.Equal(etag, await s3.GetEtagAsync("/a b.txt"));
        Assert.Equal("/a b.txt", Assert.Single(await s3.ListAsync("/")).Path);
        // A provider rooted at the account alone lists the device folders beneath it; here dev1 is
        // the only one, created by the upload above.
        Assert.Equal(new[] { "dev1" }, await S3SyncProvider.CreateDirect(S3Url!, "", bucket, "S3RVER", "S3RVER", acct).ListDeviceFolders());
        await s3.DeleteAsync("/a b.txt");
        // After deletion the ETag lookup returns null for the missing key instead of throwing.
        Assert.Null(await s3.GetEtagAsync("/a b.txt"));
    }

    [Fact]
    public void Folder_SyncNowUploads_AServerSideChangeIsPulledBack()
    {
        string mirror = Temp("sync-mirror");
        // Root path "acct" places the mirror's files under mirror/acct/..., which is where the
        // checks below look.
        UseProvider("folder", mirror, "acct");
        int id = AddFile("a.txt", "one");
        // Newer ignored files fill no batch ahead of it.
        Db.ExecuteNonQuery("INSERT INTO T_IgnorePattern (Pattern) VALUES ('*.tmp')");
        for (int i = 0; i < 25; i++) AddFile("scratch" + i + ".tmp", "s" + i);
        // Start returns the running worker, and Kick asks it for a pass now; Until then waits for
        // the row to read "synced".
        SyncWorker.Start().Kick();
        Until(() => Convert.ToString(Row(id)["SyncStatus"]) == "synced");
        string remote = Path.Combine(mirror, "acct", "Work", "a.txt");
        Assert.Equal("one", File.ReadAllText(remote));

        File.WriteAllText(remote, "two, edited elsewhere");
        // The remote write time is moved a minute ahead so the remote copy is clearly newer than
        // the local file, whatever the file time resolution.
        File.SetLastWriteTimeUtc(remote, DateTime.UtcNow.AddMinutes(1));
        SyncWorker.Instance.Kick();
        // Polls the local file's content itself, since the pull writes over Work/a.txt in the
        // document root.
        Until(() => File.ReadAllText(Path.Combine(_root, "Work", "a.txt")) == "two, edited elsewhere");
        // A file another device put there comes into Group shared and, once indexed, goes back to
        // the same remote path; the backup's database snapshot is not pulled in as a document.
        Directory.CreateDirectory(Path.Combine(mirror, "acct", "Other"));
        File.WriteAllText(Path.Combine(mirror, "acct", "Other", "b.txt"), "theirs");
        SyncWorker.Instance.Kick();
        // The file found under Other is given a T_File row that keeps its remote path,
        // /Other/b.txt.
        Until(() => Db.GetDataTable("SELECT FileId FROM T_File WHERE RemotePath = '/Other/b.txt'").Rows.Count == 1);
        // Filling ContentHash marks the row as indexed, with the value the next pass is expected
        // to carry into RemoteHash.
        Db.Update("UPDATE T_File SET ContentHash = 'h-theirs' WHERE RemotePath = '/Other/b.txt'");
        SyncWorker.Instance.Kick();
        Until(() => Convert.ToString(Db.GetDataTable("SELECT RemoteHash FROM T_File WHERE FileName = 'b.txt'").Rows[0][0]) == "h-theirs");
        // The remote path stays /Other/b.txt rather than moving to a new location.
        Assert.Equal("/Other/b.txt", Db.GetDataTable("SELECT RemotePath FROM T_File WHERE FileName = 'b.txt'").Rows[0][0]);
        // The backup writes its database snapshot to manifest/skywalker.db in the mirror, and the
        // pull makes no T_File row for it.
        Assert.True(File.Exists(Path.Combine(mirror, "acct", "manifest", "skywalker.db")));
        Assert.Empty(Db.GetDataTable("SELECT FileId FROM T_File WHERE FileName = 'skywalker.db'").Rows);
    }

    [Fact]
    public void Folder_ConflictScanFlagsAServerSideEdit_KeepRemoteAndKeepLocalResolveIt()
    {
        string mirror = Temp("sync-mirror");
        // An empty root path puts files straight under the mirror, so the remote copy is
        // mirror/Work/c.txt.
        UseProvider("folder", mirror, "");
        int id = AddFile("c.txt", "mine");
        // BackupFileNow runs synchronously and returns an ok flag, so this test needs no
        // background worker.
        Assert.True(SyncWorker.BackupFileNow(id).ok);
        string remote = Path.Combine(mirror, "Work", "c.txt");
        File.WriteAllText(remote, "theirs");
        File.SetLastWriteTimeUtc(remote, DateTime.UtcNow.AddMinutes(1));

        // The scan returns a conflict count and marks the row "conflict"; here the remote copy
        // changed after the backup recorded it.
        Assert.Equal(1, SyncWorker.ScanForConflicts().Conflicts);
        Assert.Equal("conflict", Row(id)["SyncStatus"]);
        // Keeping the remote copy writes it over the local file and records the remote state, so
        // an immediate rescan finds nothing.
        Assert.True(SyncWorker.ResolveConflictKeepRemote(id));
        Assert.Equal("theirs", File.ReadAllText(Path.Combine(_root, "Work", "c.txt")));
        Assert.Equal(0, SyncWorker.ScanForConflicts().Conflicts);

        // Moving the remote time forward again makes the remote copy newer than what was recorded,
        // so the same file conflicts a second time.
        File.SetLastWriteTimeUtc(remote, DateTime.UtcNow.AddMinutes(2));
        Assert.Equal(1, SyncWorker.ScanForConflicts().Conflicts);
        // Keeping the local copy empties RemoteHash and sets SyncStatus to NULL, as the next two
        // checks show.
        SyncWorker.ResolveConflictKeepLocal(id);
        Assert.Equal("", Row(id)["RemoteHash"]);
        Assert.Equal(DBNull.Value, Row(id)["SyncStatus"]);
    }

    [WebDavFact]
    public void WebDav_BackUpNowThenRestoreOneFile()
    {
        // The WebDAV row takes user and password together in the Credentials column, joined by
        // "|".
        UseProvider("webdav", WebDavUrl!, "/", Env("BRAROVAN_WEBDAV_USER", "") + "|" + Env("BRAROVAN_WEBDAV_PASS", ""));
        // A random file name keeps this run from meeting files earlier runs uploaded to the shared
        // server.
        int id = AddFile("r" + Guid.NewGuid().ToString("N") + ".txt", "backed up");
        Assert.True(SyncWorker.BackupFileNow(id).ok);
        // FilePath is stored relative to the document root (Work/name), so it is combined with the
        // root to find the file.
        string local = Path.Combine(_root, Convert.ToString(Row(id)["FilePath"]));
        File.WriteAllText(local, "lost edit");
        Assert.True(SyncWorker.RestoreFileNow(id).ok);
        Assert.Equal("backed up", File.ReadAllText(local));
    }

    [Fact]
    public async Task Managed_RestoreFromBackupBringsTheProjectIntoAnEmptyRoot()
    {
        // Managed mode: the row leaves endpoint, root and credentials empty, unlike the other
        // tests' rows.
        UseProvider("s3", "", "", credMode: "managed");
        int id = AddFile("keep.txt", "kept");
        // A row whose file is gone from disk holds back neither the snapshot nor the rest.
        AddFile("gone.txt", "gone");
        // The row for gone.txt stays in T_File while its file is removed from disk.
        File.Delete(Path.Combine(_root, "Work", "gone.txt"));
        SyncWorker.Start().Kick();
        Until(() => Convert.ToString(Row(id)["SyncStatus"]) == "synced");
        // Besides the files, the worker uploads a database snapshot to DbSnapshotRemotePath;
        // polling that ETag waits for it. .Result blocks because Until takes a synchronous
        // predicate.
        Until(() => SyncWorker.GetActiveProvider().GetEtagAsync(SyncWorker.DbSnapshotRemotePath).Result != null);
        SyncWorker.Stop();

        // The account-level provider lists device folders, and this device's id must be among
        // them.
        Assert.Contains(SyncWorker.CurrentDeviceId(), await RestoreService.ListDevicesAsync(SyncWorker.GetAccountProvider(), default));
        string empty = Temp("sync-restore");
        // files counts the restored documents; it is 1 because gone.txt had no file on disk to
        // back up.
        var (ok, _, files) = await RestoreService.RestoreAsync(SyncWorker.GetDeviceProvider(SyncWorker.CurrentDeviceId()), empty, null, default);
        Assert.True(ok);
        Assert.Equal(1, files);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(empty, "Work", "keep.txt")));
        // The restored database is placed in SystemData under the database file name with a
        // .restore-pending suffix.
        Assert.True(File.Exists(Path.Combine(empty, "SystemData", Db.SqliteFileName + ".restore-pending")));

        string junk = Temp("sync-junk"), other = Temp("sync-restore");
        Directory.CreateDirectory(Path.Combine(junk, "manifest"));
        // A manifest/skywalker.db that is not a database at all must make the restore fail.
        File.WriteAllText(Path.Combine(junk, "manifest", "skywalker.db"), "not a database");
        Assert.False((await RestoreService.RestoreAsync(new FolderSyncProvider(junk, ""), other, null, default)).ok);
        // The failed restore leaves no pending database behind in the target folder.
        Assert.False(File.Exists(Path.Combine(other, "SystemData", Db.SqliteFileName + ".restore-pending")));
    }

    [Fact]
    public void BackupStatus_ListsTheFilesNotYetBackedUp()
    {
        UseProvider("folder", Temp("sync-mirror"), "");
        // done.txt is backed up at once, while waiting.txt only gets its row, so exactly one file
        // is still waiting.
        Assert.True(SyncWorker.BackupFileNow(AddFile("done.txt", "x")).ok);
        AddFile("waiting.txt", "y");
        using var form = new FormBackupStatus();
        form.Show();
        // DoEvents lets the form finish loading before its private list is read through
        // reflection.
        Application.DoEvents();
        var list = (ListView)typeof(FormBackupStatus).GetField("_list", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
        // Only the file not yet backed up is listed.
        Assert.Equal("waiting.txt", Assert.Single(list.Items.Cast<ListViewItem>()).Text);
    }

    [Fact]
    public void SyncSettings_OpensOnTheSeededManagedBackupAsS3()
    {
        // The table is emptied so the one managed s3 row inserted next is the only provider; it is
        // disabled, and the form still opens on it.
        Db.Update("DELETE FROM T_SyncProvider");
        Db.Update("INSERT INTO T_SyncProvider (Kind, DisplayName, CredMode, Flavor, Mode, Enabled) VALUES ('s3', 'NexiUni Backup', 'managed', 'b2', 'backup', 0)");
        using var form = new FormSyncSettings();
        form.Show();
        Application.DoEvents();
        var kind = (ComboBox)typeof(FormSyncSettings).GetField("cmbKind", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
        // The kind combo shows "s3" for the managed backup row.
        Assert.Equal("s3", kind.SelectedItem);
    }
}
