using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;

namespace BraroVan.Document.Services
{
    public sealed class FileIndexWorker
    {
        static FileIndexWorker _instance;
        public static FileIndexWorker Instance => _instance;

        readonly Thread _thread;
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        readonly ManualResetEventSlim    _kick = new ManualResetEventSlim(false);

        // Keeps the indexer fast on big files and bounds DB row size.
        const int ContentTextCap = 1024 * 1024;
        const int BatchSize      = 100;

        static readonly HashSet<string> _textExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".md", ".html", ".htm", ".xml", ".json", ".csv", ".log",
            ".css", ".js", ".ts", ".jsx", ".tsx", ".py", ".cs", ".vb", ".yaml",
            ".yml", ".sql", ".sh", ".ps1", ".bat", ".cmd", ".cfg", ".ini",
            ".config", ".props", ".targets", ".csproj", ".editorconfig",
            ".gitignore", ".dockerignore", ".env", ".sln", ".psm1", ".psd1"
        };

        public event EventHandler<FileIndexProgress> Progress;

        FileIndexWorker()
        {
            _thread = new Thread(Loop)
            {
                IsBackground = true,
                Name         = "FileIndexWorker",
                Priority     = ThreadPriority.BelowNormal
            };
        }

        /// <summary>
        /// Not synchronized, so two threads calling at once could each create a worker.
        /// </summary>
        public static FileIndexWorker Start()
        {
            if (_instance != null) return _instance;
            _instance = new FileIndexWorker();
            _instance._thread.Start();
            return _instance;
        }

        /// <summary>
        /// Cancels the worker and sets _kick so a waiting loop wakes and exits right away. It does
        /// not join the thread, and a later Start creates a new worker.
        /// </summary>
        public static void Stop()
        {
            var w = _instance;
            if (w == null) return;
            try { w._cts.Cancel(); w._kick.Set(); } catch { }
            _instance = null;
        }

        public void Kick() => _kick.Set();

        // The on-disk drift sweep is the trigger for re-indexing files that
        // were modified in place.
        //
        // Two request mechanisms, deliberately redundant:
        //   - RequestDriftSweep() asks for a sweep on the next loop pass.
        //   - The loop also self-schedules a sweep every DriftSweepInterval even
        //     without a request, because a file can change on disk without
        //     any other signal.
        volatile bool _driftRequested;

        static readonly TimeSpan DriftSweepInterval = TimeSpan.FromMinutes(5);

        public void RequestDriftSweep()
        {
            _driftRequested = true;
            _kick.Set();
        }

        DateTime _lastDriftSweepUtc = DateTime.MinValue;

        void Loop()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // 0) Drift sweep — catches the one change the rest of this
                    //    loop can never see: a file modified in place.
                    MaybeDriftSweep();

                    int processed = ProcessBatch();
                    // The loop only sleeps when a batch found nothing to do. Backlogs are drained
                    // batch after batch, with only the 50 ms pause between files.
                    if (processed == 0)
                        WaitForKick(TimeSpan.FromSeconds(30));
                }
                catch (Exception)
                {
                    // Best-effort; a transient DB error will get retried later.
                    WaitForKick(TimeSpan.FromSeconds(10));
                }
            }
        }

        /// <summary>
        /// Compare each indexed file's current mtime against the one recorded
        /// when it was last indexed, and re-queue any that moved.
        ///
        /// Without this the app indexes once and then trusts LastIndexedAt
        /// forever: edit a report in place and the index keeps the old hash and
        /// old text.
        /// </summary>
        void MaybeDriftSweep()
        {
            // The first pass always sweeps, because the last sweep time starts at
            // DateTime.MinValue.
            bool due = (DateTime.UtcNow - _lastDriftSweepUtc) >= DriftSweepInterval;
            if (!_driftRequested && !due) return;

            _driftRequested    = false;
            _lastDriftSweepUtc = DateTime.UtcNow;

            DataTable dt;
            try
            {
                // Only files we have actually indexed. Unindexed rows are the
                // backfill query's job and are cheaper to find there.
                dt = BusinessClass.Instance.TableFile.GetDataTable(
                    "select FileId, FilePath, LastIndexedAt, IndexedMtime from T_File " +
                    "where LastIndexedAt is not null and LastIndexedAt <> '' " +
                    "  and (DeletedAt is null or DeletedAt = '')");
            }
            catch (Exception) { return; }
            if (dt == null || dt.Rows.Count == 0) return;

            int queued = 0;
            foreach (DataRow r in dt.Rows)
            {
                if (_cts.IsCancellationRequested) break;
                try
                {
                    int    fileId  = SafeInt(r["FileId"]);
                    string fullPath = ResolveFullPath(SafeString(r["FilePath"]));
                    if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
                        continue;                      // gone — not a content change

                    DateTime current = File.GetLastWriteTimeUtc(fullPath);

                    string recorded = SafeString(r["IndexedMtime"]);
                    // A row from before IndexedMtime was stored is backfilled with the current
                    // mtime, unless the file changed after it was stamped.
                    if (recorded.Length == 0)
                    {
                        // No recorded mtime yet: compare against the index stamp.
                        // Parse it rather than comparing strings, since the ISO
                        // suffixes of the two values may differ.
                        DateTime stamped;
                        bool have = DateTime.TryParse(
                            SafeString(r["LastIndexedAt"]), null,
                            System.Globalization.DateTimeStyles.RoundtripKind, out stamped);
                        if (have && current > stamped)
                        {
                            Requeue(fileId);
                            queued++;
                        }
                        else
                        {
                            BusinessClass.Instance.TableFile.Update("UPDATE T_File SET IndexedMtime = '" +
                                  current.ToString("o") + "' WHERE FileId = " + fileId);
                        }
                        continue;
                    }

                    DateTime recordedUtc;
                    // A recorded mtime that cannot be parsed is treated as a change.
                    if (!DateTime.TryParse(recorded, null,
                            System.Globalization.DateTimeStyles.RoundtripKind, out recordedUtc))
                    {
                        Requeue(fileId);
                        queued++;
                        continue;
                    }

                    // Exact comparison, not just "newer": a rollback (restore
                    // from backup) is also a change that has to be re-read.
                    if (current != recordedUtc)
                    {
                        Requeue(fileId);
                        queued++;
                    }
                }
                catch (Exception) { }
            }
        }

        static void Requeue(int fileId)
        {
            // Keep ContentHash until the fresh one is computed: duplicate
            // grouping should not flap mid-sweep. The worker just overwrites it.
            BusinessClass.Instance.TableFile.Update("UPDATE T_File SET LastIndexedAt = NULL, IndexedMtime = NULL " +
                      "WHERE FileId = " + fileId);
        }

        void WaitForKick(TimeSpan timeout)
        {
            // The wait throws when cancellation fires, and that is swallowed. The reset that
            // follows makes every set event trigger at most one pass.
            try { _kick.Wait(timeout, _cts.Token); }
            catch { }
            try { _kick.Reset(); } catch { }
        }

        int ProcessBatch()
        {
            // The ignore rules are reloaded before every batch, so edits take effect without a
            // restart.
            try { IgnoreFilter.Reload(); } catch { }

            DataTable dt;
            try
            {
                // Order by FileId DESC so freshly-imported files (which are
                // most likely to be relevant when the user searches in the
                // next seconds) get hashed and searchable before the bulk
                // historical backfill catches up.
                dt = BusinessClass.Instance.TableFile.GetDataTable(
                    "select FileId, FileName, FilePath, FileExt from T_File " +
                    "where (LastIndexedAt is null or LastIndexedAt = '') " +
                    "  and (DeletedAt    is null or DeletedAt    = '') " +
                    "order by FileId desc");
            }
            catch (Exception) { return 0; }
            if (dt == null || dt.Rows.Count == 0) return 0;

            // All pending rows are loaded, but only the first 100 (newest first) are handled per
            // pass. Remaining counts the whole pending set.
            int batchCount = Math.Min(BatchSize, dt.Rows.Count);
            int processed  = 0;

            for (int i = 0; i < batchCount; i++)
            {
                if (_cts.IsCancellationRequested) break;

                var row      = dt.Rows[i];
                int    fileId   = SafeInt(row["FileId"]);
                string fileName = SafeString(row["FileName"]);
                string filePath = SafeString(row["FilePath"]);
                string fileExt  = SafeString(row["FileExt"]);

                try
                {
                    string fullPath = ResolveFullPath(filePath);
                    // Exclusions are enforced the moment we see the path — no
                    // hashing, no text extraction — but we still stamp
                    // LastIndexedAt so the row stops being dispatched.
                    if (IgnoreFilter.ShouldIgnore(filePath) ||
                        IgnoreFilter.ShouldIgnore(fullPath))
                    {
                        SaveContent(fileId, string.Empty);
                        // An empty hash keeps excluded files out of duplicate grouping. An empty
                        // mtime makes the drift sweep backfill it later.
                        SaveHashAndIndexed(fileId, string.Empty, string.Empty);
                        processed++;
                        continue;
                    }
                    string hash = string.Empty;
                    string text = string.Empty;
                    string mtimeIso = string.Empty;

                    if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
                    {
                        // The mtime is read before hashing, so a write during hashing shows up as
                        // drift on the next sweep.
                        mtimeIso = File.GetLastWriteTimeUtc(fullPath).ToString("o");
                        hash = ComputeSha256(fullPath);
                        text = ExtractText(fullPath, fileExt);
                    }
                    // (If the file is missing, we still stamp LastIndexedAt =
                    // now so the row stops generating work.)

                    SaveContent(fileId, text);
                    SaveHashAndIndexed(fileId, hash, mtimeIso);
                    processed++;

                    Progress?.Invoke(this, new FileIndexProgress
                    {
                        FileId      = fileId,
                        FileName    = fileName,
                        ContentHash = hash,
                        TextLength  = text?.Length ?? 0,
                        Remaining   = Math.Max(0, dt.Rows.Count - i - 1)
                    });
                }
                catch (Exception)
                {
                    // Stamp anyway to avoid pinning a bad file at the front of
                    // the queue. ContentHash stays empty so the duplicate scanner
                    // still excludes it.
                    try { SaveHashAndIndexed(fileId, string.Empty, string.Empty); }
                    catch { }
                }

                // Tiny pause between files so foreground work stays snappy.
                try { _cts.Token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(50)); }
                catch { }
            }
            return processed;
        }

        // FilePath in T_File is stored workspace-relative (e.g.
        // "Documents/foo.pdf") and has to be resolved through
        // DocNodeData.GetFullPath before hashing or extracting.
        static string ResolveFullPath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return null;
            try { return BraroVan.Document.Editor.DocNodeData.GetFullPath(filePath); }
            catch { return filePath; }
        }

        /// <summary>
        /// Returns 64 lowercase hex characters.
        /// </summary>
        static string ComputeSha256(string path)
        {
            // FileShare.ReadWrite so files held open by the user (Excel, Word)
            // can still be hashed read-only without throwing.
            using (var sha = SHA256.Create())
            using (var fs  = new FileStream(path, FileMode.Open, FileAccess.Read,
                                            FileShare.ReadWrite, 81920, useAsync: false))
            {
                byte[] digest = sha.ComputeHash(fs);
                var sb = new StringBuilder(digest.Length * 2);
                for (int i = 0; i < digest.Length; i++) sb.Append(digest[i].ToString("x2"));
                return sb.ToString();
            }
        }

        static string ExtractText(string fullPath, string fileExt)
        {
            string ext = (string.IsNullOrEmpty(fileExt) ? Path.GetExtension(fullPath) ?? "" : fileExt).ToLowerInvariant();
            try
            {
                if (_textExts.Contains(ext))
                {
                    var fi = new FileInfo(fullPath);
                    // Files over 1 MB are cut to the first 1,048,576 characters. The limit counts
                    // characters, not bytes.
                    if (fi.Length <= ContentTextCap)
                        return File.ReadAllText(fullPath);

                    using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read,
                                                   FileShare.ReadWrite, 81920, useAsync: false))
                    using (var sr = new StreamReader(fs))
                    {
                        var buf = new char[ContentTextCap];
                        int n = sr.Read(buf, 0, buf.Length);
                        return new string(buf, 0, n);
                    }
                }

                // Reuses the existing document preview extractor.
                string raw = SmartPreviewExtractor.ExtractPreview(fullPath, ContentTextCap);
                if (raw == SmartPreviewExtractor.NOT_EXIST_FILE) return string.Empty;
                return raw ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        static void SaveContent(int fileId, string text)
        {
            try
            {
                // Old text is always deleted first, so an empty extraction leaves no content row
                // behind rather than stale text.
                BusinessClass.Instance.TableFileContent.Delete("FileId=" + fileId);
                if (string.IsNullOrEmpty(text)) return;

                var d = new Dictionary<string, object> { { "FileId", fileId }, { "ContentText", text } };
                BusinessClass.Instance.TableFileContent.Insert(d, m_getid: false);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stamps everything derived from the bytes at once: the content hash,
        /// the search-index timestamp, and the mtime that stamp corresponds to.
        /// </summary>
        static void SaveHashAndIndexed(int fileId, string contentHash, string indexedMtime)
        {
            var d = new Dictionary<string, object>
            {
                { "FileId",        fileId },
                { "ContentHash",   contentHash ?? string.Empty },
                { "LastIndexedAt", DateTime.UtcNow.ToString("o") },
                { "IndexedMtime",  indexedMtime ?? string.Empty }
            };
            // Updates by FileId. LastIndexedAt is always set to now, even when the hash is empty,
            // which is what stops a row being dispatched again.
            try { BusinessClass.Instance.TableFile.Update(d); }
            catch (Exception) { /* best-effort; the backfill query will retry */ }
        }

        static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out var n) ? n : 0;
        }
        static string SafeString(object v)
        {
            return v == null || v == DBNull.Value ? string.Empty : v.ToString();
        }
    }

    public sealed class FileIndexProgress
    {
        public int    FileId      { get; set; }
        public string FileName    { get; set; }
        public string ContentHash { get; set; }
        public int    TextLength  { get; set; }
        public int    Remaining   { get; set; }
    }
}
