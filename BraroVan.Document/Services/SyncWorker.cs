using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Services.Share;
using BraroVan.Document.Services.Sync;
using Newtonsoft.Json;
using BelmeTra.Common.Settings;
namespace BraroVan.Document.Services
{
    /// <summary>
    /// Background worker that pushes fully-indexed (ContentHash != '') documents to the user's
    /// remote-drive mirror. Mirrors the local folder tree under a configured root, e.g.
    /// /{root}/Work/Reports/2025-Q3-Forecast.pdf
    ///
    /// Lifecycle: Start at app boot; every pass reads the active ISyncProvider from
    /// T_SyncProvider. Sleeps between batches.
    /// </summary>
    public sealed class SyncWorker
    {
        /// <summary>
        /// Single process-wide worker, set by Start and cleared by Stop. Start does no locking, so
        /// two threads calling it together could each create a worker.
        /// </summary>
        private static SyncWorker _instance;
        public static SyncWorker Instance { get { return _instance; } }
        public event EventHandler<SyncProgress> Progress;
        /// <summary>
        /// Cancelled once by Stop and never reset. A stopped instance cannot be restarted, and
        /// Start builds a fresh one.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// A manual-reset gate that Kick opens. WaitForKick resets it after every wait, so kicks
        /// that arrive during a pass fold into one early wake-up.
        /// </summary>
        private readonly ManualResetEventSlim _kick = new ManualResetEventSlim(false);
        private readonly Thread _thread;
        private DateTime _lastDbSnapshotUtc = DateTime.MinValue;

        // The sidecar server keeps a readable copy of the backed-up brain at this path, refreshed
        // from the live database at most every ten minutes (the live file itself is locked by the app).
        internal const string DbSnapshotRemotePath = "/manifest/skywalker.db";

        /// <summary>
        /// Upper bound on uploads per pass. Rows beyond it wait for the next loop, which comes
        /// about 5 seconds later when this pass did any work.
        /// </summary>
        const int BatchSize = 25;

        /// <summary>
        /// Separators and reserved characters that Sanitise turns into '_'. '/' is absent, so a
        /// slash inside a folder or file name still splits the remote path.
        /// </summary>
        private static readonly char[] _badChars = { '\\', ':', '?', '*', '"', '<', '>', '|' };

        private SyncWorker()
        {
            // A background thread, so it never keeps the process alive on exit. BelowNormal
            // priority keeps uploads behind the UI.
            _thread = new Thread(Loop) { IsBackground = true, Name = "SyncWorker", Priority = ThreadPriority.BelowNormal };
        }

        public static SyncWorker Start()
        {
            // A repeat call returns the running worker and does not start a second thread.
            if (_instance != null) return _instance;
            _instance = new SyncWorker();
            _instance._thread.Start();
            return _instance;
        }

        public static void Stop()
        {
            var inst = _instance;
            if (inst == null) return;
            // Cancel wakes any Wait that takes the token, and Set wakes a sleeper even if it has
            // already seen the token. Stop does not join the thread, which may finish its current
            // file after Stop returns.
            try { inst._cts.Cancel(); inst._kick.Set(); } catch { }
            _instance = null;
        }

        public void Kick() { _kick.Set(); }

        /// <summary>
        /// The pass order is push first, then pull, then DB snapshot, then sleep. The sleep is 5 s
        /// after work, 20 s idle for folder or backup mode, and 30 min idle for other providers.
        /// Any exception falls back to a 30 s retry.
        /// </summary>
        private void Loop()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // Read again on every pass, so a provider edited or disabled in settings takes
                    // effect without restarting the worker.
                    var provider = LoadActiveProvider();
                    if (provider == null)
                    {
                        // No active account/sync device — sleep and re-check periodically.
                        WaitForKick(TimeSpan.FromMinutes(2));
                        continue;
                    }
                    // Backup mode is entirely about YOUR account — never run (or attempt) without it.
                    var backupMode = string.Equals(LoadActiveMode(), "backup", StringComparison.OrdinalIgnoreCase);
                    // A Kick (for example after sign-in) ends this 2-minute wait early.
                    if (backupMode && !IsSignedIn())
                    {
                        WaitForKick(TimeSpan.FromMinutes(2));
                        continue;
                    }
                    // 1) push our dirty files (this device's folder)
                    var processed = ProcessBatch(provider, backupMode);
                    // 2) refresh anything edited elsewhere — a SEPARATE pass AFTER the push, so a
                    //    pull finding can never starve an upload (it only ever runs on a quiet
                    //    cycle that uploaded nothing)
                    var pulled = 0;
                    // Pull runs only when the push found nothing, so uploads come first when both
                    // are pending.
                    if (processed == 0 && provider is ISyncPullSource && !_cts.IsCancellationRequested)
                    {
                        try { pulled = SyncPullReconciler.Run(provider, _cts.Token, Progress, this); }
                        catch (Exception) { }
                    }
                    // 2b) backup mode: keep a readable brain snapshot today (throttled by itself)
                    if (backupMode && processed == 0 && !_cts.IsCancellationRequested)
                    {
                        try { MaybeSnapshotDb(provider); }
                        catch (Exception) { }
                    }

                    // Folder mirrors and backup mode are polled every 20 s when idle, because
                    // other devices write into them. Other providers wait 30 minutes unless
                    // kicked.
                    var shared = provider is FolderSyncProvider || backupMode;
                    WaitForKick(processed + pulled == 0
                        ? (shared ? TimeSpan.FromSeconds(20) : TimeSpan.FromMinutes(30))
                        : TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                    WaitForKick(TimeSpan.FromSeconds(30));
                }
            }
        }

        private void WaitForKick(TimeSpan timeout)
        {
            // Both a cancelled token and a disposed handle end up here. The wait may return early
            // on a kick, on Stop, or on timeout.
            try { _kick.Wait(timeout, _cts.Token); } catch { }
            // The reset comes after the wait, so a Kick that arrives between Wait returning and
            // Reset is lost until the next timeout.
            try { _kick.Reset(); } catch { }
        }

        // -------------------- batch --------------------

        private int ProcessBatch(ISyncProvider provider, bool backup)
        {
            if (provider == null) return 0;
            // pick up fresh ignore-rule edits before this pass
            try { IgnoreFilter.Reload(); } catch { }
            DataTable table;
            try
            {
                // Share mode mirrors only files that actually carry a share (flag set to read /
                // readwrite) — everything else never leaves the PC. Backup mode ignores the
                // flag entirely and backs up EVERY content-hashed file.
                var scope = backup
                    ? ""
                    : "  AND ShareGroup IS NOT NULL AND ShareGroup <> '' ";
                // Picks rows that are dirty or never mirrored, newest FileId first. Each processed
                // row is stamped RemoteHash = ContentHash, or stamped "error" or "ignored", but
                // only the synced and ignored stamps take a row out of this filter. Error rows
                // come back on every pass, ordered after the other rows.
                table = Db.GetDataTable(
                    "SELECT FileId, FileName, FilePath, FolderId, ContentHash, " +
                    "       RemoteHash, RemotePath, " +
                    "       ShareGroup, SharePermission, SharedBy, SharedByName, SharedAt " +
                    "FROM T_File " +
                    "WHERE ContentHash IS NOT NULL AND ContentHash <> '' " +
                    scope +
                    "  AND (DeletedAt IS NULL OR DeletedAt = '') " +
                    // dirty OR orphan: local file exists but mirror copy is missing (manual deletion)
                    "  AND (RemoteHash IS NULL OR RemoteHash = '' OR RemoteHash <> ContentHash) " +
                    "ORDER BY CASE WHEN SyncStatus = 'error' THEN 1 ELSE 0 END, FileId DESC");
            }
            catch (Exception) { return 0; }

            if (table == null || table.Rows.Count == 0) return 0;

            // Example: 60 dirty rows gives n = 25, and Remaining in the progress events counts
            // down from 59.
            int n = Math.Min(BatchSize, table.Rows.Count);
            int processed = 0;
            for (int i = 0; i < n; i++)
            {
                if (_cts.IsCancellationRequested) break;

                int fileId = SafeInt(table.Rows[i]["FileId"]);
                string dbName = SafeStr(table.Rows[i]["FileName"]);
                string dbPath = SafeStr(table.Rows[i]["FilePath"]);
                int folderId = SafeInt(table.Rows[i]["FolderId"]);
                string contentHash = SafeStr(table.Rows[i]["ContentHash"]);

                try
                {
                    var localFull = ResolveFullPath(dbPath);
                    if (string.IsNullOrEmpty(localFull) || !File.Exists(localFull))
                    {
                        MarkError(fileId, "Local file not found");
                        // Not counted as processed, like any other failed file, so a missing file
                        // holds back neither the pull nor the snapshot nor the idle sleep.
                        continue;
                    }

                    // An ignore rule — a path the user chose to keep off the server. Settle it as
                    // "ignored" locally (no cross-device flapping on the next reconcile).
                    if (IgnoreFilter.ShouldIgnore(dbPath) || IgnoreFilter.ShouldIgnore(localFull))
                    {
                        MarkStatus(fileId, "ignored", contentHash, null, null);
                        processed++;
                        continue;
                    }

                    // The same mapping that RestoreFileNow and BackupFileNow use. Renaming a
                    // folder changes the remote path of every file under it.
                    var remotePath = BuildRemotePath(folderId, EnsureExt(dbName, dbPath));

                    string etag;
                    // FileShare.ReadWrite lets the upload read a file that another program still
                    // has open for writing.
                    using (var fs = new FileStream(localFull, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // "syncing" is set only after the open succeeds, so a locked or missing
                        // file goes straight to "error".
                        MarkStatus(fileId, "syncing", null, null, null);
                        etag = provider.UploadAsync(remotePath, fs, contentHash).GetAwaiter().GetResult();
                    }
                    // Records the hash that was read from the DB, not a hash of the bytes
                    // uploaded. If the file changed after indexing, the row looks clean until the
                    // indexer updates ContentHash.
                    MarkStatus(fileId, "synced", contentHash, remotePath, DateTime.UtcNow.ToString("o"), etag);

                    // Refresh the tiny .skyshare sidecar so collaborators know
                    // who shared this and at what permission.
                    var store = provider as ISyncMetadataStore;
                    if (store != null) WriteShareMetadata(store, remotePath, dbName, table.Rows[i]);

                    var progress = Progress; if (progress != null) progress(this, new SyncProgress { FileId = fileId, FileName = dbName, Remaining = Math.Max(0, table.Rows.Count - i - 1), Status = "synced" });
                    processed++;
                }
                catch (Exception ex)
                {
                    // A failed file is not counted in processed, so a pass where every file fails
                    // still takes the idle sleep.
                    MarkError(fileId, ex.GetBaseException().Message);
                    var progress = Progress; if (progress != null) progress(this, new SyncProgress { FileId = fileId, FileName = dbName, Remaining = Math.Max(0, table.Rows.Count - i - 1), Status = "error", Error = ex.GetBaseException().Message });
                }

                // 50ms breather between files keeps CPU/disk I/O even so we don't starve the machine.
                try { _cts.Token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(50)); } catch { }
            }

            return processed;
        }

        /// <summary>
        /// Pulls the mirrored copy of a file back over its local copy — the user decided the
        /// backup is the truth (manual restore). Only the current device's folder is consulted.
        /// Returns a human message for the UI.
        /// </summary>
        public static (bool ok, string message) RestoreFileNow(int fileId)
        {
            // FileId is concatenated into SQL as an int, so only numeric ids are ever inlined.
            if (fileId <= 0) return (false, "No file selected.");
            if (!IsSignedIn()) return (false, "Please sign in to restore from your backup.");
            var provider = LoadActiveProvider();
            if (provider == null) return (false, "No active backup provider.");

            DataTable table;
            try
            {
                table = Db.GetDataTable(
                    "SELECT FileName, FilePath, FolderId, RemotePath FROM T_File WHERE FileId = " + fileId);
            }
            catch (Exception ex) { return (false, ex.GetBaseException().Message); }

            if (table == null || table.Rows.Count == 0) return (false, "File not found.");

            var dbName = SafeStr(table.Rows[0]["FileName"]);
            var dbPath = SafeStr(table.Rows[0]["FilePath"]);
            int folderId = SafeInt(table.Rows[0]["FolderId"]);
            var remotePath = SafeStr(table.Rows[0]["RemotePath"]);
            // Rows never uploaded have no RemotePath, so it is rebuilt with the same mapping an
            // upload would use.
            if (string.IsNullOrEmpty(remotePath))
                remotePath = BuildRemotePath(folderId, EnsureExt(dbName, dbPath));

            var localFull = ResolveFullPath(dbPath);
            if (string.IsNullOrEmpty(localFull)) return (false, "Can't resolve the local path.");

            try
            {
                using (var stream = provider.DownloadAsync(remotePath).GetAwaiter().GetResult())
                {
                    if (stream == null) return (false, "This file isn't in the backup yet.");
                    var folder = Path.GetDirectoryName(localFull);
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                    // Downloads into a sibling temp file first, so a failed download leaves the
                    // original intact. Between Delete and Move there is a short window with no
                    // file at localFull.
                    var tmp = localFull + ".restore-tmp";
                    using (var fs = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                        stream.CopyTo(fs);
                    if (File.Exists(localFull)) File.Delete(localFull);
                    File.Move(tmp, localFull);
                    // re-index the restored copy
                    Db.Update("UPDATE T_File SET LastIndexedAt = '', ContentHash = '' WHERE FileId = " + fileId);
                    FileIndexWorker.Instance?.Kick();
                    return (true, "Restored “" + dbName + "” from backup.");
                }
            }
            catch (Exception ex) { return (false, "Not in backup or download failed: " + ex.GetBaseException().Message); }
        }

        internal static ISyncProvider GetActiveProvider()
        {
            return LoadActiveProvider();
        }

        /// <summary>
        /// Uploads one file RIGHT NOW, bypassing the dirty-flag worker and the BatchSize cap. The
        /// right-click "Back up to server" path: tick the box now, get it on the server now — not
        /// after the background worker's next pass fishes past a full batch of older dirty rows.
        /// </summary>
        public static (bool ok, string message) BackupFileNow(int fileId)
        {
            if (fileId <= 0) return (false, "No file selected.");
            if (!IsSignedIn()) return (false, "Please sign in before backing up — your files are stored under your account.");
            var provider = LoadActiveProvider();
            if (provider == null) return (false, "No active backup provider — set one up in Online sync (tick 'active' + Save).");

            DataTable table;
            try
            {
                table = Db.GetDataTable(
                    "SELECT FileName, FilePath, FolderId, ContentHash FROM T_File WHERE FileId = " + fileId);
            }
            catch (Exception ex) { return (false, ex.GetBaseException().Message); }
            if (table == null || table.Rows.Count == 0) return (false, "File not found.");

            var dbName = SafeStr(table.Rows[0]["FileName"]);
            var dbPath = SafeStr(table.Rows[0]["FilePath"]);
            int folderId = SafeInt(table.Rows[0]["FolderId"]);
            var hash = SafeStr(table.Rows[0]["ContentHash"]);
            var localFull = ResolveFullPath(dbPath);
            // Unlike the worker, this does not require a ContentHash. An unindexed file uploads
            // with an empty hash.
            if (string.IsNullOrEmpty(localFull) || !File.Exists(localFull)) return (false, "Local file not found on disk.");

            try
            {
                var remotePath = BuildRemotePath(folderId, EnsureExt(dbName, dbPath));
                MarkStatus(fileId, "syncing", null, null, null);
                string etag;
                using (var fs = new FileStream(localFull, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    etag = provider.UploadAsync(remotePath, fs, hash).GetAwaiter().GetResult();
                // An empty hash is written as null, which leaves RemoteHash untouched so the
                // worker's filter still sees the file as dirty until indexing finishes.
                MarkStatus(fileId, "synced", string.IsNullOrEmpty(hash) ? null : hash, remotePath, DateTime.UtcNow.ToString("o"), etag);
                return (true, "Backed up “" + dbName + "”.");
            }
            catch (Exception ex) { MarkError(fileId, ex.GetBaseException().Message); return (false, ex.GetBaseException().Message); }
        }

        private static ISyncProvider LoadActiveProvider()
        {
            return BuildProvider(CurrentDeviceId());
        }

        /// <summary>
        /// Builds a provider from the saved "active" T_SyncProvider row: the direct S3 setup gets
        /// the account and machine prefix; the WebDAV/folder mirror uses the user's base path.
        /// </summary>
        private static ISyncProvider BuildProvider(string deviceId)
        {
            DataTable table;
            try
            {
                // LIMIT 1 with no ORDER BY means that with several enabled rows, the one used is
                // whichever SQLite returns first. LoadActiveMode and LoadBackupExtras read with
                // the same query.
                table = Db.GetDataTable(
                    "SELECT Kind, Endpoint, Credentials, RootPath, Bucket, Region, Mode, CredMode FROM T_SyncProvider WHERE Enabled = 1 LIMIT 1");
            }
            catch
            {
                return null;
            }
            if (table == null || table.Rows.Count == 0) return null;

            var row = table.Rows[0];
            string kind = SafeStr(row["Kind"]);
            var endpoint = SafeStr(row["Endpoint"]);
            var rootPath = SafeStr(row["RootPath"]);

            try
            {
                // Account-managed S3 (the simplest setup): credentials live on BelmeTra Auth and are
                // brokered per device through the sidecar — nothing for the user to paste or lose.
                if (string.Equals(kind, "s3", StringComparison.OrdinalIgnoreCase))
                {
                    var credMode = SafeStr(row["CredMode"]);
                    var bucketRow = SafeStr(row["Bucket"]);
                    var regionRow = SafeStr(row["Region"]);
                    if (string.Equals(credMode, "managed", StringComparison.OrdinalIgnoreCase))
                    {
                        var settings = BelmeTraSettings.Load();
                        // Returning null here makes the worker treat managed S3 as "no provider"
                        // until a valid token exists.
                        if (settings == null || !settings.HasValidToken) return null;
                        return S3SyncProvider.CreateBrokered(settings.AuthApiUrl, settings.AccessToken, deviceId);
                    }
                    // Direct mode: the user's own bucket + keys; the machine prefix keeps devices apart.
                    var directPrefix = CombinePrefix(CombinePrefix(rootPath, AccountPrefix()), deviceId);
                    var parts = DecodeCredentials(SafeStr(row["Credentials"]));
                    return S3SyncProvider.CreateDirect(endpoint, regionRow, bucketRow, parts.username, parts.password, directPrefix);
                }

                if (string.Equals(kind, "webdav", StringComparison.OrdinalIgnoreCase))
                {
                    var cred = DecodeCredentials(SafeStr(row["Credentials"]));
                    // An empty RootPath means the WebDAV server root "/". WebDAV and folder
                    // providers ignore deviceId.
                    return new WebDavSyncProvider(endpoint, cred.username, cred.password, string.IsNullOrEmpty(rootPath) ? "/" : rootPath);
                }

                if (string.Equals(kind, "folder", StringComparison.OrdinalIgnoreCase))
                {
                    // Endpoint = parent (drive root); RootPath = shared account prefix.
                    return new FolderSyncProvider(endpoint, rootPath);
                }

                return null;
            }
            catch (Exception) { return null; }
        }

        private static string LoadBackupExtras()
        {
            try
            {
                var t = Db.GetDataTable("SELECT BackupExtras FROM T_SyncProvider WHERE Enabled = 1 LIMIT 1");
                if (t != null && t.Rows.Count > 0) return SafeStr(t.Rows[0]["BackupExtras"]);
            }
            catch { }
            return "";
        }

        private static string LoadActiveMode()
        {
            try
            {
                var t = Db.GetDataTable(
                    "SELECT Mode FROM T_SyncProvider WHERE Enabled = 1 LIMIT 1");
                if (t != null && t.Rows.Count > 0)
                {
                    var m = SafeStr(t.Rows[0]["Mode"]);
                    // An empty or missing Mode counts as share mode. Only the exact value "backup"
                    // (in any case) turns on backup behaviour.
                    return string.IsNullOrEmpty(m) ? "share" : m;
                }
            }
            catch { }
            return "share";
        }

        /// <summary>
        /// Backup mode keeps one readable copy of the database at the drive root for the sidecar
        /// server (/search ?q=, /recent): SQLite's online backup gives a consistent snapshot without
        /// touching the live file the app holds locked. Throttled to every ten minutes.
        /// </summary>
        private void MaybeSnapshotDb(ISyncProvider provider)
        {
            // Every exception path returns before this stamp, so a failed snapshot is retried on
            // the next idle pass.
            if (DateTime.UtcNow - _lastDbSnapshotUtc < TimeSpan.FromMinutes(10)) return;
            var tempPath = Path.Combine(Path.GetTempPath(),
                "skywalker-backup-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".db");
            try
            {
                // online backup API — consistent even while the db is live (50r541)
                Db.Update("VACUUM INTO '" + tempPath.Replace("'", "''") + "'");
                if (!File.Exists(tempPath)) return;
                using (var fs = new FileStream(tempPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    provider.UploadAsync(DbSnapshotRemotePath, fs, null).GetAwaiter().GetResult();
                // the half a million small files are the scheduled backup's job ("Back up now"
                // overrides this throttle to catch up on demand):
                var extras = BackupExtras.Parse(LoadBackupExtras());
                if (extras.Count > 0) BackupExtras.BackupEnabled(provider, extras);
                _lastDbSnapshotUtc = DateTime.UtcNow;
            }
            catch (Exception) { /* snapshot is best-effort; the real files are already backed up */ }
            finally { try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { } }
        }

        internal static string BuildRemotePathFor(int folderId, string fileName)
        {
            return BuildRemotePath(folderId, fileName);
        }

        /// <summary>
        /// Makes sure the mirrored file keeps its real extension: stored names are often
        /// extensionless (media first seen without its .mp3) even though the editor reports the
        /// right mime — make-local then could not recognise the file (50r302). Falls back to
        /// resolving the extension from the actual file on disk.
        /// </summary>
        internal static string BuildRemotePathFor(int folderId, string fileName, string filePath)
        {
            return BuildRemotePath(folderId, EnsureExt(fileName, filePath));
        }

        private static string EnsureExt(string fileName, string filePath)
        {
            var fileExt = SafeExt(filePath);
            // Example: name "song" and path "C:\a\song.mp3" give "song.mp3". A name that already
            // ends ".MP3" is kept as it is.
            if (string.IsNullOrEmpty(fileExt)) return fileName ?? "";
            if (fileName != null && fileName.EndsWith(fileExt, StringComparison.OrdinalIgnoreCase))
                return fileName;
            return (fileName ?? "") + fileExt;
        }

        private static string SafeExt(string path)
        {
            try { return Path.GetExtension(path ?? ""); }
            catch { return ""; }
        }

        private static string BuildRemotePath(int folderId, string fileName)
        {
            // Build chain from file upward through folder hierarchy.
            var chain = new List<string>();
            int safety = 64;
            int id = folderId;
            // Walks up at most 64 levels. Without the cap, a parent cycle longer than one step
            // would loop forever.
            while (id > 0 && safety-- > 0)
            {
                DataTable folderTable;
                try
                {
                    folderTable = Db.GetDataTable(
                        "SELECT FolderName, ParentFolder, FolderType FROM T_Folder WHERE FolderId = " + id);
                }
                catch { break; }
                if (folderTable == null || folderTable.Rows.Count == 0) break;
                // Folders with empty names are skipped rather than producing "//".
                var name = Sanitise(SafeStr(folderTable.Rows[0]["FolderName"]));
                // The Group shared root stands for the remote root itself (SyncPullReconciler mirrors
                // remote folders below it), so a pulled file goes back to the path it came from.
                if (string.Equals(SafeStr(folderTable.Rows[0]["FolderType"]), "groupshared", StringComparison.OrdinalIgnoreCase)) name = "";
                if (!string.IsNullOrEmpty(name)) chain.Add(name);
                var parent = SafeInt(folderTable.Rows[0]["ParentFolder"]);
                if (parent == id) break; // self-loop safeguard
                id = parent;
            }
            // Built leaf to root, so it is reversed. Example: Reports(parent Work), Work(parent 0)
            // gives "/Work/Reports/file.pdf".
            chain.Reverse();

            var sb = new StringBuilder("/");
            foreach (var dir in chain) sb.Append(dir).Append('/');
            sb.Append(Sanitise(fileName));
            return sb.ToString();
        }

        private static string Sanitise(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            var sb = new StringBuilder(s.Length);
            foreach (var c in s) sb.Append(Array.IndexOf(_badChars, c) >= 0 ? '_' : c);
            return sb.ToString();
        }

        /// <summary>
        /// A null argument leaves its column untouched. Every call also clears SyncErrorMsg.
        /// </summary>
        private static void MarkStatus(int fileId, string status, string remoteHash, string remotePath, string lastSyncedAt, string remoteEtag = null)
        {
            try
            {
                var sb = new StringBuilder("UPDATE T_File SET SyncStatus = '" + Esc(status) + "'");
                if (remoteHash != null) sb.Append(", RemoteHash = '").Append(Esc(remoteHash)).Append("'");
                if (remotePath != null) sb.Append(", RemotePath = '").Append(Esc(remotePath)).Append("'");
                if (lastSyncedAt != null) sb.Append(", LastSyncedAt = '").Append(Esc(lastSyncedAt)).Append("'");
                if (remoteEtag != null) sb.Append(", RemoteEtag = '").Append(Esc(remoteEtag)).Append("'");
                sb.Append(", SyncErrorMsg = NULL WHERE FileId = ").Append(fileId);
                Db.Update(sb.ToString());
            }
            catch (Exception) { }
        }

        /// <summary>
        /// For every file we've already synced (SyncStatus='synced'), HEAD its mirror copy and
        /// compare ETags. Mismatch -> SyncStatus='conflict' + SyncErrorMsg explaining.
        /// </summary>
        public sealed class ConflictScanResult
        {
            public int Checked { get; set; }
            public int Conflicts { get; set; }
            public int Errors { get; set; }
        }

        /// <param name="onProgress">
        /// Called after every probed file as onProgress(done, total) — total is the number of
        /// synced rows at scan start. HEAD round-trips take ~1s per file, so without
        /// this the scan looked frozen; the host shows it in the progress bar (50r169).
        /// </param>
        public static ConflictScanResult ScanForConflicts(Action<int, int> onProgress = null)
        {
            var result = new ConflictScanResult();
            var provider = LoadActiveProvider();
            if (provider == null) return result;

            DataTable rows;
            try
            {
                // A deleted file is never a conflict (50r311): its mirror copy was removed by the
                // delete, and HEAD on a missing key would flag "Remote file missing" forever.
                rows = Db.GetDataTable(
                    "SELECT FileId, RemotePath, RemoteEtag FROM T_File " +
                    "WHERE SyncStatus = 'synced' " +
                    "  AND (DeletedAt IS NULL OR DeletedAt = '') " +
                    "  AND RemoteEtag IS NOT NULL AND RemoteEtag <> ''");
            }
            catch (Exception) { return result; }
            if (rows == null) return result;

            int total = rows.Rows.Count;
            for (int i = 0; i < total; i++)
            {
                int fid = SafeInt(rows.Rows[i]["FileId"]);
                var p = SafeStr(rows.Rows[i]["RemotePath"]);
                var prev = SafeStr(rows.Rows[i]["RemoteEtag"]);
                // Rows with no RemotePath are skipped and not counted in Checked, but they still
                // advance progress.
                if (string.IsNullOrEmpty(p)) continue;
                // ONE HEAD: the etag is the remote's version fingerprint — relying on it alone is
                // what reliably catches "another device backed this file up" edits (50r662), and
                // a missing file comes back as an empty etag.
                try
                {
                    // A null etag is treated the same as an empty one, meaning the remote file is
                    // gone.
                    var etag = provider.GetEtagAsync(p).GetAwaiter().GetResult() ?? "";
                    result.Checked++;

                    // Neither branch restores a row to "synced". Once flagged, a row stays a
                    // conflict until the user resolves it.
                    if (string.IsNullOrEmpty(etag))
                    {
                        Db.Update("UPDATE T_File SET SyncStatus = 'conflict', " +
                                  "  SyncErrorMsg = 'Remote file missing' " +
                                  "WHERE FileId = " + fid);
                        result.Conflicts++;
                    }
                    else if (!string.Equals(etag, prev, StringComparison.Ordinal))
                    {
                        // Cross-device conflict — local + remote differ. Surface as a warning
                        // dot in the Files panel so the user can inspect / choose.
                        Db.Update("UPDATE T_File SET SyncStatus = 'conflict', " +
                                  "  SyncErrorMsg = 'Remote ETag changed' " +
                                  "WHERE FileId = " + fid);
                        result.Conflicts++;
                    }
                }
                catch (Exception)
                {
                    result.Errors++;
                }
                // Once per FILE boundary — the host decides how coarsely to repaint.
                if (onProgress != null) onProgress(i + 1, total);
            }
            return result;
        }

        /// <summary>User chose to keep the LOCAL version of a conflicted file — clear the flag
        /// and stamp the row so the next worker pass re-uploads. RemoteHash/RemoteEtag are
        /// blanked so the pair stops matching and the dirty filter picks the file up (50r666);
        /// clearing only the flag left rows stuck at "edited elsewhere" forever with a failing
        /// Keep server (50r328). The next upload re-fills both from the server's answer.</summary>
        public static void ResolveConflictKeepLocal(int fileId)
        {
            if (fileId <= 0) return;
            try
            {
                // Setting RemoteHash to '' satisfies the push filter's "RemoteHash = ''"
                // condition. A NULL SyncStatus also drops the row from the next conflict scan.
                Db.Update("UPDATE T_File SET " +
                          "  SyncStatus   = NULL, " +
                          "  SyncErrorMsg = NULL, " +
                          "  RemoteHash   = '', " +
                          "  RemoteEtag   = '' " +
                          "WHERE FileId = " + fileId);
                Instance?.Kick();
            }
            catch (Exception) { /* still conflicted on the next scan */ }
        }

        /// <summary>User chose to keep the REMOTE version — download the mirror copy, write over
        /// the local file, restamp, re-index. Returns true on success.</summary>
        public static bool ResolveConflictKeepRemote(int fileId)
        {
            if (fileId <= 0) return false;
            var provider = LoadActiveProvider();
            if (provider == null) return false;

            DataTable rows;
            try
            {
                rows = Db.GetDataTable("SELECT FilePath, RemotePath FROM T_File WHERE FileId = " + fileId);
            }
            catch { return false; }

            if (rows == null || rows.Rows.Count == 0) return false;
            var remotePath = SafeStr(rows.Rows[0]["RemotePath"]);
            var localPath = ResolveFullPath(SafeStr(rows.Rows[0]["FilePath"]));
            if (string.IsNullOrEmpty(remotePath) || string.IsNullOrEmpty(localPath)) return false;

            try
            {
                // DownloadAsync returning null is not checked here, unlike RestoreFileNow. A null
                // stream would throw and end up as an error message.
                using (var stream = provider.DownloadAsync(remotePath).GetAwaiter().GetResult())
                {
                    var dir = Path.GetDirectoryName(localPath);
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
                    var tmp = localPath + ".sync-tmp";
                    using (var fs = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                        stream.CopyTo(fs);
                    if (File.Exists(localPath)) File.Delete(localPath);
                    File.Move(tmp, localPath);

                    // The etag is read after the download, so the stored value matches the remote
                    // version that was just pulled.
                    var newEtag = provider.GetEtagAsync(remotePath).GetAwaiter().GetResult();
                    Db.Update(
                        "UPDATE T_File SET " +
                        "  SyncStatus    = 'synced', " +
                        "  SyncErrorMsg  = NULL, " +
                        "  LastSyncedAt  = '" + Esc(DateTime.UtcNow.ToString("o")) + "', " +
                        "  RemoteEtag    = '" + Esc(newEtag ?? "") + "', " +
                        "  LastIndexedAt = '', " +
                        "  ContentHash   = '' " +
                        "WHERE FileId = " + fileId);
                    FileIndexWorker.Instance?.Kick();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Stores only the outer exception message and leaves SyncStatus as "conflict", so
                // the row stays flagged.
                Db.Update("UPDATE T_File SET SyncErrorMsg = '" + Esc(ex.Message) +
                          "' WHERE FileId = " + fileId);
                return false;
            }
        }

        private static void MarkError(int fileId, string message)
        {
            try
            {
                Db.Update("UPDATE T_File SET " +
                    "  SyncStatus   = 'error', " +
                    "  SyncErrorMsg = '" + Esc(message ?? "") + "' " +
                    "WHERE FileId = " + fileId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Write a small JSON .skyshare sidecar next to a shared file on the mirror drive.
        /// Format kept stable so an external tool on the user's machine (or another client)
        /// can read it and present "Shared with you" metadata without hitting our backend.
        /// </summary>
        private static void WriteShareMetadata(ISyncMetadataStore store, string remotePath, string originName, DataRow row)
        {
            try
            {
                var meta = new ShareMetadata
                {
                    SharedBy = SafeStr(row["SharedBy"]),
                    SharedByName = SafeStr(row["SharedByName"]),
                    Permission = NormalisePermission(SafeStr(row["SharePermission"])),
                    SharedAt = SafeStr(row["SharedAt"]),
                    OriginName = originName,
                };
                var json = JsonConvert.SerializeObject(meta);
                // fire-and-wait — sidecar writes are tiny and don't block the main upload path materially.
                store.WriteMetadataAsync(remotePath, json).GetAwaiter().GetResult();
            }
            catch (Exception) { /* sidecar is best-effort; the actual sync still succeeded */ }
        }

        private static string NormalisePermission(string p)
        {
            // T_File.SharePermission stores 'read' or 'readwrite' (lower-case). Anything else becomes 'readwrite'.
            return string.Equals(p, "read", StringComparison.OrdinalIgnoreCase)
                ? "read"
                : "readwrite";
        }

        private static string ResolveFullPath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return null;
            // If the full-path lookup throws, the stored path is used as it is.
            try { return DocNodeData.GetFullPath(filePath); }
            catch { return filePath; }
        }

        private static (string username, string password) DecodeCredentials(string blob)
        {
            if (string.IsNullOrEmpty(blob)) return ("", "");
            var raw = blob;
            // BraroVan.Common.Utility.Decrypt(ref string, bool) — try to unwrap, fall through if it isn't encrypted.
            try { Utility.Decrypt(ref raw, true); } catch { /* not encrypted — keep raw */ }
            var idx = raw.IndexOf('|');
            // Splits at the first '|', so the password may itself contain '|'. With no separator,
            // the whole value is the username.
            if (idx < 0) return (raw, "");
            return (raw.Substring(0, idx), raw.Substring(idx + 1));
        }

        /// <summary>
        /// The shared, account-wide folder name for THIS user: the BelmeTra username, sanitized
        /// for filesystem/URL use. Every device picked the same username on signup (50r625, a4ba134),
        /// so the account's files here line up with files saved from 50r775/PC/mobile.
        /// </summary>
        private static string AccountPrefix()
        {
            try
            {
                var s = BelmeTraSettings.Load();
                var name = SanitizeSeg(s?.UserName);
                return name.Length == 0 ? "default" : name;
            }
            catch { return "default"; }
        }

        /// <summary>
        /// Stable per-machine prefix (50r790): two devices could upload to the same drive path,
        /// each WebDAV-delete then PUT in turn on their own heartbeat, and one copy got deleted
        /// between the other's probe and its PUT — seen live as "synced but drive copy missing".
        /// Keying the REMOTE layout by DeviceId (already unique + stable per device per account)
        /// makes cross-device collision impossible; the reconciler pulls other devices' copies back
        /// down out of their folders, so sharing still works.
        /// </summary>
        internal static string CurrentDeviceId()
        {
            try
            {
                var machine = ShareIdentity.Machine ?? "pc";
                var device = ShareIdentity.Device ?? "";
                // Example: machine "DESK", device "1a2b3c4d9f" gives "DESK-1a2b3c4d". A device id
                // shorter than 8 characters is dropped, leaving only the machine name.
                var raw = device.Length >= 8 ? machine + "-" + device.Substring(0, 8) : machine;
                var safe = SanitizeSeg(raw);
                return safe.Length == 0 ? "pc" : safe;
            }
            catch { return "pc"; }
        }

        internal static ISyncProvider GetAccountProvider()
        {
            // An empty device id leaves the S3 prefix at root/account, one level above every
            // device's folder.
            return BuildProvider("");
        }

        internal static ISyncProvider GetDeviceProvider(string deviceId)
        {
            return BuildProvider(deviceId);
        }

        private static string SanitizeSeg(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return "";
            var sb = new StringBuilder(s.Length);
            foreach (var ch in s.Trim())
                sb.Append(char.IsLetterOrDigit(ch) || ch == '-' || ch == '_' || ch == '.' ? ch : '_');
            return sb.ToString();
        }

        internal static bool IsSignedIn()
        {
            try { return BelmeTraSettings.Load()?.HasValidToken ?? false; }
            catch { return false; }
        }

        /// <summary>"base/account" with empty segments skipped — keeps an empty base path clean.</summary>
        private static string CombinePrefix(string basePrefix, string account)
        {
            var a = (basePrefix ?? "").Trim().Trim('/');
            var acc = (account ?? "").Trim().Trim('/');
            if (a.Length == 0) return acc;
            if (acc.Length == 0) return a;
            return a + "/" + acc;
        }

        private static string Esc(string s) { return (s ?? "").Replace("'", "''"); }
        private static string SafeStr(object v) { return v == null || v == DBNull.Value ? string.Empty : v.ToString(); }
        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int) return (int)v;
            // Values from SQLite arrive as long. Values outside the int range fall through to
            // TryParse, which fails and returns 0.
            if (v is long && ((long)v) >= int.MinValue && ((long)v) <= int.MaxValue) return (int)(long)v;
            int i;
            return int.TryParse(v.ToString(), out i) ? i : 0;
        }
    }

    public sealed class SyncProgress
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Rows left in this batch's query after the current one, including rows beyond BatchSize.
        /// </summary>
        public int Remaining { get; set; }
    }
}
