using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using BraroVan.Common;
using BraroVan.Common.Ai;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Background worker: fills in T_File.LocalSummary and T_File.FileDesc for rows that have no local
    /// summary yet.
    ///
    /// Local text comes first. AI only kicks in for content that really wants it: images and videos
    /// (vision), and long extracted text. Short extracts are used as-is.
    ///
    /// Runs on its own low-priority thread with modest pacing; kick it after each new import, and it
    /// drains whatever is pending.
    /// </summary>
    public sealed class FileSummaryWorker
    {
        public event EventHandler<FileSummaryProgress> Progress;
        /// <summary>Fires whenever the failed-files list changes (a new failure, or it's cleared).</summary>
        public event EventHandler FailedListChanged;
        /// <summary>Fires just before a batch starts, with how many files it will process — for the count display.</summary>
        public event EventHandler<int> BatchStarted;

        private static FileSummaryWorker _instance;
        public static FileSummaryWorker Instance => _instance;

        private readonly Thread _thread;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly ManualResetEventSlim _kick = new ManualResetEventSlim(false);

        /// <summary>Files whose file-summary / description generation failed — kept until the current program run ends (not persisted).</summary>
        private readonly List<FailedFile> _failed = new List<FailedFile>();
        private readonly object _failedLock = new object();
        /// <summary>Attempt counts of files drained by <see cref="RetryAll"/>, so a new failure continues the count.</summary>
        private readonly Dictionary<int, int> _priorAttempts = new Dictionary<int, int>();
        /// <summary>Files with this many failed attempts are no longer requeued by <see cref="RetryAll"/>; they stay in the list until program exit.</summary>
        private const int MaxAttemptsBeforeGiveUp = 3;
        /// <summary>After this many failures in a row we assume the AI service is unavailable and back off so we don't hammer it.</summary>
        private const int CooldownAfterConsecutiveFailures = 3;
        private static readonly TimeSpan CooldownSleep = TimeSpan.FromSeconds(30);

        public int FailedCount { get { lock (_failedLock) return _failed.Count; } }
        public IReadOnlyList<FailedFile> GetFailedSnapshot()
        {
            lock (_failedLock) return _failed.ToArray();
        }
        /// <summary>Requeue all failures (those under the attempt cap) and kick the worker — for the "Retry" button.</summary>
        public void RetryAll()
        {
            FailedFile[] drained;
            lock (_failedLock)
            {
                if (_failed.Count == 0) return;
                // Items at the cap are left in _failed, so they stay visible but are never drained
                // again.
                drained = _failed.FindAll(f => f.Attempts < MaxAttemptsBeforeGiveUp).ToArray();
                if (drained.Length == 0) return; // everything already at the cap — they stay in the list
                foreach (var f in drained) _priorAttempts[f.FileId] = f.Attempts;
                _failed.RemoveAll(f => f.Attempts < MaxAttemptsBeforeGiveUp);
            }
            // Requeue by clearing the file's persisted state so the worker picks it up again.
            foreach (var f in drained) SaveBack(f.FileId, string.Empty, string.Empty);
            FailedListChanged?.Invoke(this, EventArgs.Empty);
            Kick();
        }
        private void RecordFailure(int fileId, string fileName, string filePath, string error)
        {
            lock (_failedLock)
            {
                var existing = _failed.Find(x => x.FileId == fileId);
                // A retried file keeps its entry and counts up, so after three failures RetryAll
                // skips it. For example, a file failing on runs 1, 2 and 3 has Attempts = 3 and is
                // kept.
                if (existing != null) { existing.Attempts++; existing.LastAttempt = DateTime.UtcNow; existing.Error = error; }
                else _failed.Add(new FailedFile { FileId = fileId, FileName = fileName, FilePath = filePath, Error = error, Attempts = (_priorAttempts.TryGetValue(fileId, out var prior) ? prior : 0) + 1, LastAttempt = DateTime.UtcNow });
            }
            FailedListChanged?.Invoke(this, EventArgs.Empty);
        }

        private FileSummaryWorker()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "FileSummaryWorker", Priority = ThreadPriority.BelowNormal };
        }

        /// <summary>Idempotent start; safe to call from main form after init.</summary>
        public static FileSummaryWorker Start()
        {
            if (_instance != null) return _instance;
            _instance = new FileSummaryWorker();
            _instance._thread.Start();
            return _instance;
        }

        public static void Stop()
        {
            var w = _instance;
            if (w == null) return;
            // Set() wakes a WaitForKick that is blocked, so the loop sees the cancellation at once
            // rather than after its timeout.
            try { w._cts.Cancel(); w._kick.Set(); } catch { }
            _instance = null;
        }

        /// <summary>Signal the worker that new files may have arrived (non-blocking).</summary>
        public void Kick() => _kick.Set();

        private void Loop()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // Settings are reloaded on every pass, so turning WorkerEnabled or the API
                    // settings on or off takes effect without a restart.
                    var settings = AiSettings.Load();
                    if (!settings.WorkerEnabled)
                    {
                        WaitForKick(TimeSpan.FromSeconds(10));
                        continue;
                    }

                    int processed = ProcessBatch(settings);
                    // A full batch returns a count above zero and the loop runs again at once.
                    // Only an empty pass waits, for up to 30s or until a kick.
                    if (processed == 0)
                        WaitForKick(TimeSpan.FromSeconds(30));
                    // else loop immediately — there might be more pending.
                }
                catch (Exception) { WaitForKick(TimeSpan.FromSeconds(10)); }
            }
        }

        private void WaitForKick(TimeSpan timeout)
        {
            // The wait throws OperationCanceledException on Stop. That is swallowed, and the outer
            // while sees the cancelled token.
            try { _kick.Wait(timeout, _cts.Token); } catch { }
            // Reset after waking, so one kick triggers one pass instead of spinning forever.
            try { _kick.Reset(); } catch { }
        }

        private int ProcessBatch(AiSettings settings)
        {
            // Rows with no local summary yet.
            DataTable dt;
            try
            {
                dt = BusinessClass.Instance.TableFile.GetDataTable(
                    "select FileId, FileName, FilePath, FileExt, LocalSummary, FileDesc from T_File " +
                    "where (LocalSummary is null or LocalSummary = '') " +
                    "  and (DeletedAt is null or DeletedAt = '') order by FileId desc");
            }
            catch (Exception) { return 0; }
            // Files matching the ignore rules are left out, as FileIndexWorker does.
            try { IgnoreFilter.Reload(); } catch { }
            if (dt != null)
                foreach (var r in dt.Select())
                {
                    string p = SafeString(r["FilePath"]);
                    if (IgnoreFilter.ShouldIgnore(p) || IgnoreFilter.ShouldIgnore(BraroVan.Document.Editor.DocNodeData.GetFullPath(p)))
                        dt.Rows.Remove(r);
                }
            // No pending rows returns 0, and BatchStarted is not raised.
            if (dt == null || dt.Rows.Count == 0) return 0;

            int inFlight = 0;
            int failedStreak = 0; // consecutive background failures, used to back off when the AI service is down
            // The provider chain is built once per batch, so provider changes in settings apply
            // from the next batch on.
            var aiChain = settings.CanCallApi ? AiProviderChain.Build(settings) : new List<AiSummaryService>();
            bool hasAi = aiChain.Count > 0;
            // At most 50 rows run per pass. The query is ordered FileId desc, so the newest files
            // go first, and the rest come in later passes.
            int batchTotal = Math.Min(50, dt.Rows.Count);
            BatchStarted?.Invoke(this, batchTotal); // tell the panel there is new work (so its count can say "processing 0/X")
            int toProcess = batchTotal;
            for (int i = 0; i < toProcess; i++)
            {
                if (_cts.IsCancellationRequested) break;
                int fileId = SafeInt(dt.Rows[i]["FileId"]);
                string fileName = SafeString(dt.Rows[i]["FileName"]);
                // FilePath is stored workspace-relative; the extractor and AI need the full path.
                string filePath = BraroVan.Document.Editor.DocNodeData.GetFullPath(SafeString(dt.Rows[i]["FilePath"]));
                bool rowFailed = false;
                try
                {
                    // 1. Local text — same as the UI's preview path; NOT_EXIST_FILE means there is nothing to describe.
                    string localSummary = SmartPreviewExtractor.ExtractPreview(filePath, 2000) ?? "";

                    // 2. Decide what the "description" should be.
                    string description = string.Empty;
                    string aiError = string.Empty;
                    // For a missing file no description is derived. NOT_EXIST_FILE is itself saved
                    // as LocalSummary, so the row is not selected again.
                    if (localSummary != SmartPreviewExtractor.NOT_EXIST_FILE)
                        description = DeriveDescription(filePath, fileName, localSummary, settings, aiChain, out aiError);

                    // 3. Persist LocalSummary + FileDesc back to T_File.
                    //    Always write at least the filename when the local summary is empty — otherwise
                    //    this row is forever-empty in the DB and re-selected every batch.
                    if (string.IsNullOrEmpty(localSummary)) localSummary = fileName ?? "";
                    // The row is saved even when AI failed, so a failure leaves the local fallback
                    // in place and the row is not re-selected. Only RetryAll brings it back.
                    SaveBack(fileId, localSummary, description);
                    if (!string.IsNullOrWhiteSpace(aiError))
                    {
                        RecordFailure(fileId, fileName, filePath, aiError);
                        rowFailed = true;
                    }

                    Progress?.Invoke(this, new FileSummaryProgress
                    {
                        FileId = fileId,
                        FileName = fileName,
                        Description = description,
                        UsedAi = hasAi && aiError == null && (SmartPreviewExtractor.IsImage(filePath) || SmartPreviewExtractor.IsVideo(filePath) || localSummary.Length >= settings.ShortContentSkipThreshold),
                        Remaining = Math.Max(0, dt.Rows.Count - i - 1)
                    });
                    inFlight++;
                }
                catch (Exception ex)
                {
                    // Mark the row so we don't get stuck on it forever; fall back to the filename.
                    try { SaveBack(fileId, fileName ?? "", fileName ?? ""); } catch { }
                    RecordFailure(fileId, fileName, filePath, ex.GetBaseException().Message);
                    rowFailed = true;
                }

                // If AI is configured, pace the calls so the remote service is not hammered;
                // back off for longer once it starts failing.
                failedStreak = rowFailed ? failedStreak + 1 : 0;
                if (hasAi)
                {
                    var pause = failedStreak >= CooldownAfterConsecutiveFailures ? CooldownSleep : TimeSpan.FromMilliseconds(200);
                    // Wait on the cancellation token so the worker exits immediately when the program closes
                    // instead of partway through a pacing sleep that can't be interrupted otherwise.
                    try { _cts.Token.WaitHandle.WaitOne(pause); } catch { }
                }
            }
            return inFlight;
        }

        // Returns the AI description; sets a human-readable reason in "error" when the AI step produced nothing
        // (or throws) so the caller can record the failure. The .Wait() blocks this worker thread.
        private static string RunAi(System.Threading.Tasks.Task<string> task, int timeoutSec, out string error)
        {
            try
            {
                // On timeout the task is abandoned and not cancelled. It may still be running
                // while the next provider is tried.
                if (!task.Wait(TimeSpan.FromSeconds(timeoutSec)))
                {
                    error = $"AI call timed out after {timeoutSec}s";
                    return null;
                }
                // Result does not block here, since the task has already completed. A faulted task
                // throws AggregateException, whose base message is kept.
                var value = task.Result;
                if (!string.IsNullOrWhiteSpace(value)) { error = null; return value; }
                error = "AI returned no description";
                return null;
            }
            catch (Exception ex) { error = ex.GetBaseException().Message; return null; }
        }

        // Returns the FileDesc (non-empty unless both the extract and the file name are empty).
        // On failure the reason is written to "aiError" (null on success) so the caller can record it.
        private string DeriveDescription(string filePath, string fileName, string localSummary, AiSettings settings, IReadOnlyList<AiSummaryService> aiChain, out string aiError)
        {
            // aiError is null unless an AI path ran and the last provider tried failed. Its
            // message is from that last provider only.
            aiError = null;
            bool isImage = SmartPreviewExtractor.IsImage(filePath);
            bool isVideo = SmartPreviewExtractor.IsVideo(filePath);
            bool hasAi = aiChain != null && aiChain.Count > 0;

            if (hasAi && (isImage || isVideo))
            {
                // No useful local extract for images/videos; vision is the only path. If the first provider
                // fails we try the next ones before giving up.
                foreach (var ai in aiChain)
                {
                    // Videos get 200s and images 130s per provider. A chain of three failing image
                    // providers can block this row for up to 390s.
                    var img = RunAi(isImage
                        ? ai.GenerateImageDescriptionAsync(filePath, fileName ?? "", _cts.Token)
                        : ai.GenerateVideoDescriptionAsync(filePath, fileName ?? "", localSummary ?? "", _cts.Token),
                        isImage ? 130 : 200, out aiError);
                    if (img != null) return img; // success — don't fall through to the local summary below
                    // On cancellation the loop stops trying further providers and falls through to
                    // the local result.
                    if (_cts.IsCancellationRequested) break;
                }
            }
            else if (hasAi && !string.IsNullOrWhiteSpace(localSummary) && localSummary.Length >= settings.ShortContentSkipThreshold)
            {
                // Long extract: let the configured AI summarize it into a one-liner, with provider fallback.
                foreach (var ai in aiChain)
                {
                    var desc = RunAi(ai.GenerateDescriptionAsync(fileName ?? "", localSummary, _cts.Token), 100, out aiError);
                    if (desc != null) return desc;
                    if (_cts.IsCancellationRequested) break;
                }
            }

            // Local fallback (with "aiError" still set if an AI step failed): use the extracted text
            // so the row at least has something to show.
            if (string.IsNullOrWhiteSpace(localSummary)) return fileName ?? ""; // fall back to the name
            if (localSummary.Length < settings.ShortContentSkipThreshold)
            {
                // Short extracts are kept as they are, up to 200 chars.
                return localSummary.Length <= 200 ? localSummary : localSummary.Substring(0, 200);
            }
            // Long text without AI, or where every provider failed: 117 chars + "..." = 120 chars
            // total.
            return localSummary.Length <= 120 ? localSummary : localSummary.Substring(0, 117) + "...";
        }

        private static void SaveBack(int fileId, string localSummary, string description)
        {
            // The dictionary keys must match the T_File column names. FileId identifies the row
            // being updated.
            var post = new Dictionary<string, object>
            {
                { "FileId", fileId },
                { "LocalSummary", localSummary ?? string.Empty },
                { "FileDesc", description ?? string.Empty }
            };
            try { BusinessClass.Instance.TableFile.Update(post); }
            catch (Exception) { /* best-effort; next sweep will try this row again if the local summary is still empty */ }
        }

        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            // Long values outside the int range fall through to TryParse, which then fails and
            // returns 0.
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out var x) ? x : 0;
        }

        private static string SafeString(object v)
        {
            return (v == null || v == DBNull.Value) ? string.Empty : v.ToString();
        }
    }

    public sealed class FileSummaryProgress
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public bool UsedAi { get; set; }
        public int Remaining { get; set; }
    }

    /// <summary>A file whose file-summary / description generation failed on this run (kept until the current program run ends).</summary>
    public sealed class FailedFile
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string Error { get; set; }
        public int Attempts { get; set; }
        public DateTime LastAttempt { get; set; }
    }
}
