#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Sharing details for a backed-up item; every field is optional and nothing in these files
    /// reads or fills it.
    /// </summary>
    public sealed class ShareMetadata
    {
        public string? SharedBy { get; set; }
        public string? SharedByName { get; set; }
        public string? Permission { get; set; }
        public string? SharedAt { get; set; }
        public string? OriginName { get; set; }
    }

    /// <summary>
    /// One remote object as the storage layer reports it. Name and Path both hold the object key,
    /// and the provider strips the namespace prefix from Path only.
    /// </summary>
    public sealed class RemoteFileInfo
    {
        public string? Name { get; set; }
        public string? Path { get; set; }
        public long Size { get; set; }
        public bool IsDirectory { get; set; }
        public string? ETag { get; set; }
        public DateTime LastModifiedUtc { get; set; }
    }

    /// <summary>
    /// A snapshot passed to IProgress; Done counts skipped and failed rows as well, so Done reaches
    /// Total even when some files did not restore.
    /// </summary>
    public sealed class RestoreProgress
    {
        public int Done;
        public int Total;
        public string? FileName;
        public string? Error;
    }

    /// <summary>
    /// Pulls a backed-up database and its files back down from the backup provider into a local folder chosen by the
    /// user. Used to recover after losing the machine: sign in, pick a restore folder, run, then point the app at it.
    /// <para/>
    /// The database is downloaded to a staging file and promoted only when the next run finds
    /// <c>NexiUni.sqlite.restore-pending</c> in SystemData — the SQLite provider keeps a
    /// pooled connection open against the live file, so overwriting it in place while the app is running
    /// would be both unsafe and useless (the old data is already cached in memory). The restore
    /// therefore takes effect on restart. Local file paths in the restored database are rewritten to the
    /// restored layout.
    /// </summary>
    public static class RestoreService
    {
        private const string PendingSuffix = ".restore-pending";

        /// <summary>
        /// The device folders held in the account's backup, asked of the backup server. Empty when the
        /// provider cannot list them or the request fails.
        /// </summary>
        public static async Task<IReadOnlyList<string>> ListDevicesAsync(ISyncProvider accountProvider, CancellationToken ct)
        {
            // Only S3SyncProvider can enumerate device folders; any other provider, and any
            // listing failure, falls through to an empty list.
            if (accountProvider is S3SyncProvider s3)
            { try { return await s3.ListDeviceFolders(ct).ConfigureAwait(false); } catch (Exception) { } }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Called once at startup, before the database is opened: if a restore staged a
        /// pending database, drop it into place. Never throws — a failure here must not
        /// stop the app starting (it simply retries next launch).
        /// </summary>
        public static void PromotePending(string systemDataDir)
        {
            try
            {
                // Promotion happens at startup because the live file may be held open by the
                // connection pool while the app runs.
                string pending = RestorePendingPathFor(systemDataDir);
                if (!File.Exists(pending)) return;
                string live = Path.Combine(systemDataDir, BraroVan.Common.AdoNet.Db.SqliteFileName);
                // Keep the previous database one restore deep in case the user changed their mind.
                try { if (File.Exists(live)) File.Copy(live, live + ".pre-restore", overwrite: true); } catch { }
                // If this copy fails the pending file stays, so the next launch tries again; the
                // pre-restore copy above is best effort and never blocks promotion.
                File.Copy(pending, live, overwrite: true);
                // Deleted only after a successful copy, so a half-finished promotion is retried
                // rather than lost.
                File.Delete(pending);
            }
            catch (Exception) { /* leave pending in place; the next launch retries. */ }
        }

        private static string RestorePendingPathFor(string systemDataDir)
            => Path.Combine(systemDataDir, BraroVan.Common.AdoNet.Db.SqliteFileName + PendingSuffix);

        /// <summary>
        /// Returns ok=false with zero files for missing input or a missing or unreadable backup database; a
        /// failure on a single file is reported through progress and does not stop the run.
        /// </summary>
        public static async Task<(bool ok, string message, int filesRestored)> RestoreAsync(
            ISyncProvider provider, string restoreRoot, IProgress<RestoreProgress>? progress, CancellationToken ct)
        {
            if (provider == null) return (false, "No backup provider configured.", 0);
            if (string.IsNullOrWhiteSpace(restoreRoot)) return (false, "No restore folder chosen.", 0);

            string systemData = Path.Combine(restoreRoot, "SystemData");
            Directory.CreateDirectory(systemData);
            // The database is staged under the temp folder with a random suffix, so two restores
            // never write the same staging file.
            string tmpDb = Path.Combine(Path.GetTempPath(), "skywalker-restore-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".db");

            // Fetch the backed-up database first.
            try
            {
                // The backup database must be present; without it there is no list of files to
                // restore, so the method stops here.
                using var s = await provider.DownloadAsync("/manifest/skywalker.db", ct).ConfigureAwait(false);
                using var fs = new FileStream(tmpDb, FileMode.Create, FileAccess.Write, FileShare.None);
                await s.CopyToAsync(fs, 81920, ct).ConfigureAwait(false);
            }
            catch (Exception ex) { return (false, "Could not find a backup for this account: " + ex.GetBaseException().Message, 0); }

            // Which files does the backup know about? (Loaded, then the file closed so we can write it.)
            List<FileRow> rows;
            try { rows = ReadFileRows(tmpDb); }
            catch (Exception ex)
            {
                try { File.Delete(tmpDb); } catch { }
                return (false, "The downloaded backup database could not be read: " + ex.GetBaseException().Message, 0);
            }
            // total covers only rows with a remote path that are not deleted, as ReadFileRows
            // selects them.
            int total = rows.Count, done = 0, okFiles = 0;

            try
            {
                using var conn = new SqliteConnection("Data Source=" + tmpDb);
                conn.Open();
                string rootFull = Path.GetFullPath(restoreRoot);
                foreach (var r in rows)
                {
                    ct.ThrowIfCancellationRequested();
                    done++;
                    // Backslashes become forward slashes and the leading slash goes, so
                    // "\docs\a.pdf" becomes "docs/a.pdf", relative to the restore root.
                    string rel = (r.RemotePath ?? "").Replace('\\', '/').TrimStart('/');
                    if (rel.Length == 0) { progress?.Report(new RestoreProgress { Done = done, Total = total, FileName = r.FileName }); continue; }

                    // GetFullPath resolves ".." segments so that the containment check below sees
                    // the real target.
                    string localFull = Path.GetFullPath(Path.Combine(rootFull, rel.Replace('/', Path.DirectorySeparatorChar)));
                    // A row whose path leads out of the restore root, for example "../x", is
                    // reported and skipped; nothing is written for it.
                    if (!IsInsideFolder(rootFull, localFull))
                    {
                        progress?.Report(new RestoreProgress { Done = done, Total = total, FileName = r.FileName, Error = "Path is outside the restore folder." });
                        continue;
                    }
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(localFull)!);
                        using (var s = await provider.DownloadAsync(r.RemotePath!, ct).ConfigureAwait(false))
                        using (var fs = new FileStream(localFull, FileMode.Create, FileAccess.Write, FileShare.None))
                            await s.CopyToAsync(fs, 81920, ct).ConfigureAwait(false);

                        using var upd = conn.CreateCommand();
                        // The stored path becomes the relative restored path, and the row is
                        // marked as synced with its remote hash set to its content hash, so the
                        // next sync does not upload it again.
                        upd.CommandText = "UPDATE T_File SET FilePath=$p, SyncStatus='synced', RemoteHash=ContentHash WHERE FileId=$id";
                        upd.Parameters.AddWithValue("$p", rel);
                        upd.Parameters.AddWithValue("$id", r.FileId);
                        upd.ExecuteNonQuery();
                        okFiles++;
                        progress?.Report(new RestoreProgress { Done = done, Total = total, FileName = r.FileName });
                    }
                    catch (Exception ex) { progress?.Report(new RestoreProgress { Done = done, Total = total, FileName = r.FileName, Error = ex.GetBaseException().Message }); }
                }
            }
            finally { Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools(); }

            // Restore the extras so the app reopens as the user left it.
            try { BackupExtras.RestoreAll(provider); } catch { }

            // Stage the database as pending — promoted at next startup (see class doc).
            try
            {
                // The staged database goes under the restore root's SystemData, which is the
                // folder PromotePending reads once the next launch points at this root.
                File.Copy(tmpDb, RestorePendingPathFor(systemData), overwrite: true);
                // Point the next launch at the restored store now, so it opens the restored
                // database (and resolves document paths against it) rather than the old one.
                PluginPaths.SetUserDataRoot(restoreRoot);
            }
            catch (Exception ex) { return (false, "Downloaded files but could not stage the database: " + ex.GetBaseException().Message, okFiles); }
            finally { try { File.Delete(tmpDb); } catch { } }

            // okFiles can be lower than total; the message reports both numbers, and ok is true
            // even when some files failed.
            return (true, "Restored " + okFiles + " of " + total + " file(s). Restart to load them.", okFiles);
        }

        private struct FileRow { public long FileId; public string? RemotePath; public string? FileName; }

        /// <summary>
        /// A path counts as inside only when it lies strictly below the root: the root itself,
        /// "..", anything starting with a parent step, and any rooted result are all rejected.
        /// </summary>
        private static bool IsInsideFolder(string rootFull, string full)
        {
            string r = Uri.UnescapeDataString(new Uri(rootFull.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)
                .MakeRelativeUri(new Uri(full)).ToString()).Replace('/', Path.DirectorySeparatorChar);
            return r != "." && r != ".."
                && !r.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                && !r.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal)
                && !Path.IsPathRooted(r);
        }

        /// <summary>
        /// Opened before the update loop; the pools are cleared so that no pooled handle keeps the
        /// file locked. Any error is passed to the caller, and the restore then stops without staging.
        /// </summary>
        private static List<FileRow> ReadFileRows(string dbPath)
        {
            var list = new List<FileRow>();
            try
            {
                using var conn = new SqliteConnection("Data Source=" + dbPath);
                conn.Open();
                using var cmd = conn.CreateCommand();
                // Rows with no remote path and soft-deleted rows are left out, whether DeletedAt
                // is NULL or an empty string.
                cmd.CommandText = "SELECT FileId, RemotePath, FileName FROM T_File WHERE RemotePath IS NOT NULL AND RemotePath <> ''   AND (DeletedAt IS NULL OR DeletedAt = '')";
                using var rd = cmd.ExecuteReader();
                while (rd.Read()) list.Add(new FileRow { FileId = rd.IsDBNull(0) ? 0 : rd.GetInt64(0), RemotePath = rd.IsDBNull(1) ? null : rd.GetString(1), FileName = rd.IsDBNull(2) ? null : rd.GetString(2) });
            }
            finally { Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools(); }
            return list;
        }
    }
}
