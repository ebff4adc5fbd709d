using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using Newtonsoft.Json;

namespace BraroVan.Document.Services.Sync
{
    // Pulls every file the sync provider lists into the local T_File store, keeping the local disk
    // mirror in step with the server.
    //
    // Paths are mirrored into a folder tree rooted at the local "Group shared" folder: each remote
    // folder becomes a child folder of its parent here. Pulled rows are written with ShareGroup=NULL.
    internal static class SyncPullReconciler
    {
        private const string RootFolderType = "groupshared";

        // Walk the remote tree from "/" and reconcile every file found. Folders that can't be listed
        // are skipped; local folders are only created when a file needs a folder target.
        // Returns the number of files reconciled.
        public static int Run(ISyncProvider provider, CancellationToken ct, EventHandler<SyncProgress> progress, SyncWorker sender)
        {
            if (provider == null) return 0;
            // Without a project id, no root folder can be found or created.
            if (DocNodeData.ProjectId <= 0) return 0; // group-shared data lives in the project store only
            return WalkAndReconcile(new Ctx(provider, ct, progress, sender), "/");
        }

        // ---- Recursive walk ----

        private static int WalkAndReconcile(Ctx ctx, string remoteFolder)
        {
            if (ctx.Ct.IsCancellationRequested) return 0;
            IReadOnlyList<RemoteFileInfo> entries;
            try { entries = ctx.Provider.ListAsync(remoteFolder, ctx.Ct).GetAwaiter().GetResult(); }
            catch (Exception) { return 0; } // folder unreadable or vanished -> skip the subtree
            if (entries == null) return 0;

            int done = 0;
            foreach (RemoteFileInfo e in entries)
            {
                // Cancellation is checked per entry, so a pass stops between files rather than in
                // the middle of a download.
                if (ctx.Ct.IsCancellationRequested) break;
                // The backup's database snapshot and extras under /manifest are not documents.
                if (("/" + (e.Path ?? "").TrimStart('/') + "/").StartsWith("/manifest/", StringComparison.OrdinalIgnoreCase)) continue;
                // Subfolders are recursed depth-first. An exception on one file is swallowed so
                // the rest of the walk continues, and that file adds nothing to the count.
                if (e.IsDirectory) done += WalkAndReconcile(ctx, e.Path);
                else { try { done += ReconcileFile(ctx, e, remoteFolder); } catch (Exception) { } }
            }
            return done;
        }

        // Reconcile one server-known file into the local DB + disk mirror.
        //   1. If T_File row exists for this RemotePath -> update etag / metadata (and only re-download if
        //      etag changed and no local edit has happened since LastSyncedAt; otherwise flag conflict).
        //   2. Otherwise -> ensure the parent folder, write the file to disk and insert a T_File row.
        private static int ReconcileFile(Ctx ctx, RemoteFileInfo entry, string remoteFolder)
        {
            string relPath = entry.Path;
            PulledRow existing = LookupByRemotePath(relPath);

            if (existing != null)
            {
                // Rows with a ShareGroup belong to the group-share pipeline. Skip here to avoid clobbering.
                if (!string.IsNullOrEmpty(existing.ShareGroup)) return 0;

                // Already have an etag and it matches the server's -> nothing to do.
                if (string.Equals(existing.RemoteEtag, entry.ETag, StringComparison.Ordinal)) return 0;

                // The path is resolved from the stored FilePath, so updates overwrite the file
                // where it already lives, not under the mirror tree.
                string localFull = DocNodeData.GetFullPath(existing.FilePath);

                // Detect a local edit since the last sync. If the local file is newer than LastSyncedAt by
                // more than two seconds, the user has changed something the server doesn't know about; flag
                // the row as conflict and save the remote version as a separate copy rather than clobbering.
                if (LocalMirrorEdited(localFull, existing.LastSyncedAt))
                {
                    int folderId;
                    string diskDir;
                    if (!ctx.EnsureFolder(remoteFolder, out folderId, out diskDir)) return 0;
                    // The copy is written before the row is flagged. If the download throws, the
                    // row keeps its old etag and the conflict is retried on the next pass.
                    WriteConflictCopy(ctx, entry, folderId, diskDir);
                    // Storing the new etag makes the next pass see a match and return early. The
                    // same remote version is not copied again until the server changes it.
                    // LastSyncedAt is left as it was, so the local edit still counts then.
                    Db.Update("UPDATE T_File SET SyncStatus = 'conflict', " +
                              "  SyncErrorMsg = 'Remote changed after a local edit', " +
                              "  RemoteEtag = '" + Esc(entry.ETag) + "' " +
                              "WHERE FileId = " + existing.FileId);
                    return 1;
                }

                DownloadToFile(ctx.Provider, relPath, localFull, ctx.Ct);
                Db.Update("UPDATE T_File SET " +
                          "  RemoteEtag    = '" + Esc(entry.ETag) + "', " +
                          "  LastSyncedAt  = '" + Esc(DateTime.UtcNow.ToString("o")) + "', " +
                          "  SyncStatus    = 'synced', " +
                          "  SyncErrorMsg  = NULL, " +
                          "  ContentHash   = '', " +              // re-trigger full-text indexing
                          "  LastIndexedAt = '' " +
                          "WHERE FileId = " + existing.FileId);
                // Runs after the row update, so the share fields reflect the version just
                // downloaded.
                ApplyMetadata(ctx.Provider, relPath, existing.FileId);
                FileIndexWorker.Instance?.Kick();
                Report(ctx.Progress, ctx.Sender, existing.FileId, entry.Name, "pulled");
                return 1;
            }

            // New file -> ensure folder, write to disk, insert T_File row.
            int parentFolderId;
            string parentDiskDir;
            if (!ctx.EnsureFolder(remoteFolder, out parentFolderId, out parentDiskDir)) return 0;

            // A null name yields the parent folder itself, which StaysUnder rejects, so the file
            // is skipped.
            string diskPath = Path.Combine(parentDiskDir, entry.Name ?? "");
            if (!StaysUnder(parentDiskDir, diskPath)) return 0;
            DownloadToFile(ctx.Provider, relPath, diskPath, ctx.Ct);

            // A row that fails to insert leaves the downloaded file on disk with no row, and the
            // next pass downloads it again.
            int newId = InsertPulledFileRow(parentFolderId, diskPath, relPath, entry.ETag, "synced", null);
            if (newId > 0)
            {
                ApplyMetadata(ctx.Provider, relPath, newId);
                FileIndexWorker.Instance?.Kick();
                Report(ctx.Progress, ctx.Sender, newId, entry.Name, "pulled");
                return 1;
            }
            return 0;
        }

        // Download the remote version into the folder as a dated conflict copy. The locally edited
        // file stays untouched.
        private static void WriteConflictCopy(Ctx ctx, RemoteFileInfo entry, int folderId, string diskDir)
        {
            string baseName = Path.GetFileNameWithoutExtension(entry.Name);
            string ext = Path.GetExtension(entry.Name);
            string conflictName = baseName + " (conflict " + DateTime.Now.ToString("yyyy-MM-dd") + ")" + ext;
            string conflictPath = Path.Combine(diskDir, conflictName);
            // Name collisions get a counter that starts at 2. For example, "a (conflict
            // yyyy-MM-dd).txt" is followed by "a (conflict yyyy-MM-dd 2).txt", then 3, and so on.
            // The date uses local time, while sync stamps use UTC.
            int n = 2;
            while (File.Exists(conflictPath))
            {
                conflictName = baseName + " (conflict " + DateTime.Now.ToString("yyyy-MM-dd") + " " + n + ")" + ext;
                conflictPath = Path.Combine(diskDir, conflictName);
                n++;
            }
            // Checked after the name is built, because a name with ".." or a rooted name could
            // resolve outside the folder.
            if (!StaysUnder(diskDir, conflictPath)) return;
            DownloadToFile(ctx.Provider, entry.Path, conflictPath, ctx.Ct);
            // The conflict copy gets no RemotePath and no etag. LookupByRemotePath can never match
            // it, so later passes leave it alone.
            int conflictId = InsertPulledFileRow(folderId, conflictPath, null, null, "conflict",
                "Remote copy kept after a local edit");
            if (conflictId > 0)
            {
                ApplyMetadata(ctx.Provider, entry.Path, conflictId);
                FileIndexWorker.Instance?.Kick();
                Report(ctx.Progress, ctx.Sender, conflictId, Path.GetFileName(conflictPath), "conflict");
            }
        }

        // ---- Metadata (owner + permission) ----

        // Read the file's share metadata and write SharedBy / SharedByName / SharePermission / SharedAt
        // onto the T_File row. When no metadata is available or the provider lacks ISyncMetadataStore,
        // an empty SharePermission defaults to read so a downloaded file is openable rather than blocked.
        private static void ApplyMetadata(ISyncProvider provider, string remotePath, int fileId)
        {
            if (fileId <= 0) return;
            ISyncMetadataStore store = provider as ISyncMetadataStore;
            if (store == null) { DefaultPermission(fileId); return; }

            try
            {
                // Uses no cancellation token, so metadata reads finish even after the pass is
                // cancelled.
                string json = store.ReadMetadataAsync(remotePath, default(CancellationToken)).GetAwaiter().GetResult();
                if (string.IsNullOrEmpty(json)) { DefaultPermission(fileId); return; }
                ShareMetadata m = JsonConvert.DeserializeObject<ShareMetadata>(json);
                if (m == null) { DefaultPermission(fileId); return; }

                // Any permission value other than "readwrite", including null or unknown text, is
                // stored as "read".
                string perm = string.Equals(m.Permission, "readwrite", StringComparison.OrdinalIgnoreCase)
                    ? "readwrite" : "read";
                Db.Update("UPDATE T_File SET " +
                          "  SharedBy        = '" + Esc(m.SharedBy ?? "")       + "', " +
                          "  SharedByName    = '" + Esc(m.SharedByName ?? "")   + "', " +
                          "  SharePermission = '" + Esc(perm)                    + "', " +
                          "  SharedAt        = '" + Esc(m.SharedAt ?? "")       + "' " +
                          "WHERE FileId = " + fileId);
            }
            catch (Exception) { DefaultPermission(fileId); }
        }

        private static void DefaultPermission(int fileId)
        {
            try
            {
                // Only fills an empty permission, so a value set earlier by metadata is never
                // downgraded.
                Db.Update("UPDATE T_File SET SharePermission = 'read' WHERE FileId = " + fileId +
                          "  AND (SharePermission IS NULL OR SharePermission = '')");
            }
            catch { }
        }

        // ---- Folder tree ----

        // Find (or create) the local "Group shared" root folder (T_Folder where ParentFolder=0 AND
        // FolderType='groupshared'). Its FolderPath is the disk mirror root.
        private static bool EnsureGroupSharedRoot(out int folderId, out string diskDir)
        {
            folderId = 0;
            diskDir = null;
            int projectId = DocNodeData.ProjectId;
            if (projectId <= 0) return false;

            try
            {
                DataTable dt = Db.GetDataTable("SELECT FolderId, FolderPath FROM T_Folder " +
                    "WHERE ParentFolder = 0 AND ProjectId = " + projectId + " " +
                    " AND LOWER(FolderType) = 'groupshared' ORDER BY FolderId LIMIT 1");
                if (dt != null && dt.Rows.Count > 0)
                {
                    folderId = SafeInt(dt.Rows[0]["FolderId"]);
                    diskDir = DocNodeData.GetFullPath(SafeStr(dt.Rows[0]["FolderPath"]));
                    // An empty stored FolderPath falls back to <DocRoot>/GroupShared, or the app
                    // base directory when no doc root is set.
                    if (string.IsNullOrEmpty(diskDir)) diskDir = DefaultMirrorBase();
                    Directory.CreateDirectory(diskDir);
                    return folderId > 0;
                }
            }
            catch (Exception) { return false; }

            // Create one. Disk path: <DocRoot>/GroupShared.
            try
            {
                diskDir = DefaultMirrorBase();
                Directory.CreateDirectory(diskDir);
                DocNodeData n = new DocNodeData(0, GroupSharedName(), 0, "folder", RootFolderType,
                    diskDir, "");
                BusinessDbClass.InsertFolderToDatabase(n, 0);
                // The new id is read from the node after the insert. Zero or less means the insert
                // failed, and the caller treats it as failure.
                folderId = n.Id;
                return folderId > 0;
            }
            catch (Exception) { return false; }
        }

        // Find or create a child folder named `name` under the given parent folder. The child's
        // disk dir (also its FolderPath) is the parent's disk path plus the child name.
        private static int EnsureSubFolder(int parentFolderId, string parentDisk, string name, out string childDisk)
        {
            // The same applies here. A null or empty name resolves to the parent and returns 0,
            // and a ".." name cannot climb out.
            childDisk = System.IO.Path.Combine(parentDisk, name ?? "");
            if (!StaysUnder(parentDisk, childDisk)) return 0;
            // A failed directory create is ignored. DownloadToFile creates the directory again
            // before writing.
            try { Directory.CreateDirectory(childDisk); } catch { }
            try
            {
                // Matching is by parent and name only, so a folder of any FolderType with that
                // name is reused.
                DataTable dt = Db.GetDataTable("SELECT FolderId FROM T_Folder " +
                    "WHERE ParentFolder = " + parentFolderId + " AND FolderName = '" + Esc(name) + "' " +
                    "ORDER BY FolderId LIMIT 1");
                if (dt != null && dt.Rows.Count > 0)
                {
                    int existing = SafeInt(dt.Rows[0]["FolderId"]);
                    if (existing > 0) return existing;
                }

                // Child folders are typed "disk", while the root is typed "groupshared".
                // EnsureGroupSharedRoot finds the root by that type.
                DocNodeData n = new DocNodeData(0, name, 0, "folder", "disk", childDisk, "");
                BusinessDbClass.InsertFolderToDatabase(n, parentFolderId);
                return n.Id;
            }
            catch (Exception) { return 0; }
        }

        // ---- Row inserts / updates ----

        private static int InsertPulledFileRow(int folderId, string diskPath, string remotePath,
                                                string etag, string syncStatus, string errMsg)
        {
            FileDocNodeData node = new FileDocNodeData(0, Path.GetFileName(diskPath), 0, diskPath, "");
            node.FileExt = Path.GetExtension(diskPath);
            node.ImageKey = ResolveImageKey(diskPath);
            // The size and write time come from the file already on disk, so the download must
            // finish before this call.
            node.GetFileSizeFromFile();
            try { node.ModifiedDate = File.GetLastWriteTime(diskPath); } catch { }
            // The insert comes first to obtain FileId. Sync columns are set by the follow-up
            // UPDATE, and if that UPDATE fails the row still exists and its id is returned.
            BusinessDbClass.InsertFileInfoToDatabase(node, folderId, node.ImageKey);
            if (node.Id <= 0) return 0;

            StringBuilder sql = new StringBuilder("UPDATE T_File SET SyncStatus = '" + Esc(syncStatus) + "'");
            sql.Append(", LastSyncedAt = '").Append(Esc(DateTime.UtcNow.ToString("o"))).Append("'");
            // Rows pulled here never carry a ShareGroup.
            sql.Append(", ShareGroup = NULL");
            if (remotePath != null) sql.Append(", RemotePath = '").Append(Esc(remotePath)).Append("'");
            if (etag != null)       sql.Append(", RemoteEtag = '").Append(Esc(etag)).Append("'");
            if (errMsg != null)     sql.Append(", SyncErrorMsg = '").Append(Esc(errMsg)).Append("'");
            else                    sql.Append(", SyncErrorMsg = NULL");
            sql.Append(" WHERE FileId = ").Append(node.Id);
            try { Db.Update(sql.ToString()); }
            catch (Exception) { }

            return node.Id;
        }

        private sealed class PulledRow
        {
            public int FileId;
            public string FilePath;
            public string RemoteEtag;
            public string LastSyncedAt;
            public string ShareGroup;
        }

        private static PulledRow LookupByRemotePath(string remotePath)
        {
            if (string.IsNullOrEmpty(remotePath)) return null;
            try
            {
                // Soft-deleted rows are ignored, so a pulled file that was deleted locally is
                // inserted again as new.
                DataTable dt = Db.GetDataTable("SELECT FileId, FilePath, RemoteEtag, LastSyncedAt, ShareGroup FROM T_File " +
                    "WHERE RemotePath = '" + Esc(remotePath) + "' " +
                    "  AND (DeletedAt IS NULL OR DeletedAt = '') ORDER BY FileId LIMIT 1");
                if (dt == null || dt.Rows.Count == 0) return null;
                return new PulledRow
                {
                    FileId       = SafeInt(dt.Rows[0]["FileId"]),
                    FilePath     = SafeStr(dt.Rows[0]["FilePath"]),
                    RemoteEtag   = SafeStr(dt.Rows[0]["RemoteEtag"]),
                    LastSyncedAt = SafeStr(dt.Rows[0]["LastSyncedAt"]),
                    ShareGroup   = SafeStr(dt.Rows[0]["ShareGroup"]),
                };
            }
            catch (Exception) { return null; }
        }

        // True if the local mirror file is newer than LastSyncedAt by more than two seconds.
        // Missing/empty LastSyncedAt -> assume the local file is the canonical state (no conflict).
        private static bool LocalMirrorEdited(string localFull, string lastSyncedAtIso)
        {
            try
            {
                if (string.IsNullOrEmpty(localFull) || !File.Exists(localFull)) return false;
                DateTime last;
                // An empty or unparsable LastSyncedAt never counts as a local edit, so the remote
                // version overwrites the file.
                if (!DateTime.TryParse(lastSyncedAtIso, out last)) return false;
                DateTime written = File.GetLastWriteTimeUtc(localFull);
                // Allows two seconds of slack between the write time and the sync stamp. A file
                // written at 10:00:03 after a sync at 10:00:00 counts as edited. One written at
                // 10:00:02 does not.
                return written.ToUniversalTime() > last.ToUniversalTime().AddSeconds(2);
            }
            catch { return false; }
        }

        // ---- Helpers ----

        // Download a remote file to a local path atomically (write to .pull-tmp then rename).
        private static void DownloadToFile(ISyncProvider provider, string remotePath, string localPath,
                                            CancellationToken ct)
        {
            string diskDir = Path.GetDirectoryName(localPath);
            if (!string.IsNullOrEmpty(diskDir)) Directory.CreateDirectory(diskDir);
            // If the copy throws, the ".pull-tmp" file stays behind and the target keeps its old
            // content.
            string tmp = localPath + ".pull-tmp";
            using (Stream s = provider.DownloadAsync(remotePath, ct).GetAwaiter().GetResult())
            using (FileStream fs = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                s.CopyTo(fs);
            // The old file is deleted first because File.Move here does not overwrite. The temp
            // file is complete before the target is touched.
            if (File.Exists(localPath)) File.Delete(localPath);
            File.Move(tmp, localPath);
        }

        internal static string ResolveImageKey(string path)
        {
            try
            {
                string ext = Path.GetExtension(path);
                if (!string.IsNullOrEmpty(ext) && string.Compare(ext, ".xtag", true) != 0)
                {
                    ext = ext.ToLower();
                    // Extensions longer than three letters are cut to three without the dot.
                    // ".docx" becomes "doc" and ".pdf" becomes "pdf". ".xtag" is passed on
                    // unchanged, dot included.
                    ext = ext.Length > 4 ? ext.Substring(1, 3) : ext.Substring(1);
                }
                if (string.IsNullOrEmpty(ext)) return "unknown";
                EditorControlClass editor = EditorList.Instance[ext];
                return editor != null ? editor.GetIconByExt(ext) : "unknown";
            }
            catch { return "unknown"; }
        }

        private static string DefaultMirrorBase()
        {
            string root = DocNodeData.DocRootFolder;
            if (string.IsNullOrWhiteSpace(root)) root = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, "GroupShared");
        }

        private static string GroupSharedName()
        {
            try { return BraroVan.Document.Properties.Strings.GroupShared_RootName; }
            catch { return "Group shared"; }
        }

        private static void Report(EventHandler<SyncProgress> progress, SyncWorker sender, int fileId,
                                    string fileName, string status)
        {
            // Handler exceptions are swallowed so a faulty listener cannot abort the pull.
            try { if (progress != null) progress(sender, new SyncProgress { FileId = fileId, FileName = fileName, Status = status }); }
            catch { }
        }

        private static string Esc(string s)
        {
            return (s ?? "").Replace("'", "''");
        }

        // True if `path` resolves to a location strictly below `baseDir`.
        private static bool StaysUnder(string baseDir, string path)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                // Appending the separator stops a sibling folder that shares the prefix, such as
                // "GroupSharedX", from matching.
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    root += Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                // Requiring the full path to be longer than the root rejects the base folder
                // itself, so only a location strictly below it passes. For example, with root
                // "C:\Docs\GroupShared\", "C:\Docs\GroupShared\a.txt" passes, while
                // "C:\Docs\GroupShared" and "C:\Docs\GroupSharedX\a" fail. The prefix compare
                // ignores case.
                return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch { return false; }
        }

        private static string SafeStr(object v)
        {
            if (v != null && v != DBNull.Value) return v.ToString();
            return string.Empty;
        }

        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int) return (int)v;
            if (v is long)
            {
                long l = (long)v;
                // A long outside the int range falls through to TryParse, which fails and returns
                // 0.
                if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
            }
            int parsed;
            if (!int.TryParse(v.ToString(), out parsed)) return 0;
            return parsed;
        }

        // Per-run memoised tree mapping: the same remote folder path always resolves to the same local
        // folder id within one pull pass, so a 1k-file walk doesn't do 1k DB lookups for the root.
        private sealed class Ctx
        {
            public readonly ISyncProvider Provider;
            public readonly CancellationToken Ct;
            public readonly EventHandler<SyncProgress> Progress;
            public readonly SyncWorker Sender;

            // Map: remote folder path -> (folder id, disk dir). remote folder paths are the same
            // shape ISyncProvider.ListAsync accepts ("/" or "/x/y").
            private readonly Dictionary<string, int> _id = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, string> _disk = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private bool _rootFailed;

            public Ctx(ISyncProvider provider, CancellationToken ct, EventHandler<SyncProgress> progress, SyncWorker sender)
            {
                Provider = provider; Ct = ct; Progress = progress; Sender = sender;
            }

            // Ensure the local folder for the given remote (server) folder path exists, returning its
            // T_Folder id and local disk dir. Roots belong to the Group shared folder.
            public bool EnsureFolder(string remoteFolder, out int folderId, out string disk)
            {
                remoteFolder = string.IsNullOrEmpty(remoteFolder) ? "/" : remoteFolder;
                if (_id.TryGetValue(remoteFolder, out folderId))
                {
                    // _id and _disk are always written together, so a cached id always has a disk
                    // entry.
                    disk = _disk[remoteFolder];
                    return folderId > 0;
                }

                disk = null;
                // Once the root fails, every later lookup in this pass fails fast without hitting
                // the DB. Failed child folders are not cached and are retried for each file.
                if (_rootFailed) { folderId = 0; return false; }

                if (remoteFolder == "/")
                {
                    // The root result is cached only on success. A failure is latched through
                    // _rootFailed instead.
                    if (!EnsureGroupSharedRoot(out folderId, out disk)) { _rootFailed = true; return false; }
                    _id["/"] = folderId; _disk["/"] = disk;
                    return true;
                }

                // Recurse on the parent, then create this child under it.
                int sep = remoteFolder.LastIndexOf('/');
                // "/a" has its separator at index 0, so the parent is "/" and the child is "a".
                // "/a/b" gives parent "/a" and child "b".
                string parentRemote = sep <= 0 ? "/" : remoteFolder.Substring(0, sep);
                string childName = remoteFolder.Substring(sep + 1);

                int parentId;
                string parentDisk;
                if (!EnsureFolder(parentRemote, out parentId, out parentDisk))
                {
                    folderId = 0; return false;
                }
                folderId = EnsureSubFolder(parentId, parentDisk, childName, out disk);
                if (folderId <= 0) return false;
                _id[remoteFolder] = folderId;
                _disk[remoteFolder] = disk;
                return true;
            }
        }
    }
}
