/*
 * Drains a local photo catalog by uploading one claimed row at a time on a background task, and
 * records each outcome back into the catalog. Start rescues stranded rows and launches DrainLoop.
 * The loop claims a pending row, or waits PollInterval when none is ready, then hands it to
 * ProcessOneAsync. ProcessOneAsync gets a client from the factory, uploads, and either marks
 * success, schedules a retry with backoff, or marks permanent failure through ScheduleOrFail.
 * Every transition is reported through StateChanged from the background thread, not the thread
 * that called Start.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BelmeTra.Common.Api;
using BelmeTra.Common.Models;
using BelmeTra.Common.Storage;

namespace BelmeTra.Common.Upload
{
    /// <summary>
    /// Serializes uploads to BelmeTra, one upload at a time.
    ///
    /// Run state machine:
    ///   Pending → Uploading → Succeeded
    ///                       ↘ Pending (retry with backoff)
    ///                       ↘ Failed   (after maxAttempts)
    ///
    /// Backoff: 1s, 4s, 16s, 60s, 5m (then capped). Controlled by <see cref="MaxAttempts"/>.
    /// </summary>
    public sealed class UploadWorker : IDisposable
    {
        private readonly LocalPhotoCatalog _catalog;
        /// <summary>
        /// Invoked once per claimed row. A null return is treated as not signed in and retried
        /// after 5 s, bypassing the backoff table.
        /// </summary>
        private readonly Func<BelmeTraPhotoClient> _clientFactory;
        /// <summary>
        /// Guards IsRunning and _cts, which Start, Stop and the loop's exit path all touch.
        /// </summary>
        private readonly object _lock = new object();
        private CancellationTokenSource _cts;
        private Task _loop;

        /// <summary>Maximum upload attempts per photo before marking Permanent Failed. Default 5.</summary>
        public int MaxAttempts { get; set; } = 5;

        /// <summary>How often the worker checks for new pending photos. Default 2 s.</summary>
        public TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// All three events are raised from the background loop, so UI subscribers must marshal to
        /// their own thread.
        /// </summary>
        public event EventHandler<UploadWorkerEvent> StateChanged;
        public event EventHandler AuthExpired;
        public event EventHandler<Exception> Faulted;

        public bool IsRunning { get; private set; }

        public UploadWorker(LocalPhotoCatalog catalog, Func<BelmeTraPhotoClient> clientFactory)
        {
            _catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
            _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        }

        public void Start()
        {
            lock (_lock)
            {
                // Calling Start while already running does nothing.
                if (IsRunning) return;
                // Reset any rows stranded in Uploading from a prior crash.
                _catalog.RescueOrphanedActive();
                _cts = new CancellationTokenSource();
                _loop = Task.Run(() => DrainLoop(_cts.Token));
                IsRunning = true;
            }
        }

        public void Stop()
        {
            CancellationTokenSource cts;
            lock (_lock)
            {
                if (!IsRunning) return;
                cts = _cts;
                IsRunning = false;
            }
            // Cancel runs outside the lock and Stop returns at once without awaiting the loop; an
            // upload in flight ends through its OperationCanceledException path.
            try { cts?.Cancel(); } catch { }
        }

        private async Task DrainLoop(CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    LocalPhoto row = null;
                    // A failing catalog read is swallowed and treated like an empty queue, so the
                    // loop waits PollInterval and tries again rather than ending.
                    try { row = _catalog.TryClaimNextPending(MaxAttempts); } catch { }

                    if (row == null)
                    {
                        // Cancellation during the idle wait ends the loop cleanly; the finally
                        // block still runs.
                        try { await Task.Delay(PollInterval, ct).ConfigureAwait(false); }
                        catch (TaskCanceledException) { return; }
                        continue;
                    }

                    Fire(row, UploadState.Pending, UploadState.Uploading);

                    var stopped = await ProcessOneAsync(row, ct).ConfigureAwait(false);
                    // True comes back only after cancellation or a 401. Either way the loop ends
                    // and nothing here restarts it, so Start must be called again.
                    if (stopped) break;
                }
            }
            catch (Exception ex)
            {
                // Faulted means the loop has ended; an exception thrown by a Faulted handler is
                // swallowed.
                try { Faulted?.Invoke(this, ex); } catch { }
            }
            finally
            {
                lock (_lock)
                {
                    // Tokens from the same source compare equal, so only the loop of the current
                    // run clears IsRunning. A loop still finishing after Stop cannot mark a newer
                    // run as stopped.
                    if (_cts != null && _cts.Token == ct) IsRunning = false;
                }
            }
        }

        /// <summary>
        /// Returns true if the worker loop should exit (Stop was requested or AuthExpired fired).
        /// </summary>
        private async Task<bool> ProcessOneAsync(LocalPhoto row, CancellationToken ct)
        {
            BelmeTraPhotoClient client;
            try { client = _clientFactory(); }
            catch (Exception ex)
            {
                // A throwing factory uses the attempt-based backoff but, unlike an upload error,
                // never leads to Failed.
                _catalog.ScheduleRetry(row.RowId, BackoffFor(row.AttemptCount), ex.Message);
                Fire(row, UploadState.Uploading, UploadState.Pending, ex.Message);
                return false;
            }

            if (client == null)
            {
                _catalog.ScheduleRetry(row.RowId, TimeSpan.FromSeconds(5), "Not signed in");
                Fire(row, UploadState.Uploading, UploadState.Pending, "Not signed in");
                return false;
            }

            try
            {
                var result = await client.UploadPhotoAsync(row.TargetAlbumId, row.FilePath,
                    fileNameOverride: null, mimeTypeOverride: null, ct).ConfigureAwait(false);

                if (result != null && result.Success)
                {
                    // The catalog is updated before the in-memory row and the event, so
                    // subscribers see a row that already matches the store.
                    _catalog.MarkSucceeded(row.RowId, result.PhotoId);
                    row.State = UploadState.Succeeded;
                    row.ServerPhotoId = result.PhotoId;
                    row.LastError = null;
                    Fire(row, UploadState.Uploading, UploadState.Succeeded);
                    return false;
                }

                // A null result, or one without Success, takes the same retry-or-fail path as a
                // thrown exception.
                var err = result?.Error ?? "Unknown error";
                return ScheduleOrFail(row, err);
            }
            catch (OperationCanceledException)
            {
                // A zero delay leaves the row claimable as soon as the worker starts again.
                // Returning true makes DrainLoop exit.
                _catalog.ScheduleRetry(row.RowId, TimeSpan.Zero, "Cancelled");
                Fire(row, UploadState.Uploading, UploadState.Pending, "Cancelled");
                return true;
            }
            catch (BelmeTraApiException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 requeues the row, notifies AuthExpired and stops the loop.
                _catalog.ScheduleRetry(row.RowId, TimeSpan.FromSeconds(5), "Session expired");
                Fire(row, UploadState.Uploading, UploadState.Pending, "Session expired");
                try { AuthExpired?.Invoke(this, EventArgs.Empty); } catch { }
                return true;
            }
            catch (Exception ex)
            {
                return ScheduleOrFail(row, ex.Message);
            }
        }

        private bool ScheduleOrFail(LocalPhoto row, string err)
        {
            // With MaxAttempts 5, AttemptCount 5 marks the row Failed. AttemptCount 3 instead
            // schedules a retry reported as "… retry in 16s (attempt 3/5)".
            if (row.AttemptCount >= MaxAttempts)
            {
                _catalog.MarkPermanentlyFailed(row.RowId, err);
                row.State = UploadState.Failed;
                row.LastError = err;
                Fire(row, UploadState.Uploading, UploadState.Failed, err);
                return false;
            }
            var delay = BackoffFor(row.AttemptCount);
            _catalog.ScheduleRetry(row.RowId, delay, err);
            row.State = UploadState.Pending;
            row.LastError = err;
            Fire(row, UploadState.Uploading, UploadState.Pending,
                $"{err} — retry in {(int)delay.TotalSeconds}s (attempt {row.AttemptCount}/{MaxAttempts})");
            return false;
        }

        /// <summary>
        /// AttemptCount 0 or below gets 1 s as well, and any count of 5 or more stays at 300 s.
        /// </summary>
        private static TimeSpan BackoffFor(int attempt) =>
            attempt switch { <= 1 => TimeSpan.FromSeconds(1), 2 => TimeSpan.FromSeconds(4), 3 => TimeSpan.FromSeconds(16),
                             4 => TimeSpan.FromSeconds(60), _ => TimeSpan.FromSeconds(300) };

        private void Fire(LocalPhoto row, UploadState oldState, UploadState newState, string msg = null)
        {
            // Handler exceptions are swallowed so a throwing subscriber cannot fault DrainLoop.
            try
            {
                StateChanged?.Invoke(this, new UploadWorkerEvent
                {
                    Photo = row,
                    OldState = oldState,
                    NewState = newState,
                    Message = msg
                });
            }
            catch { }
        }

        /// <summary>
        /// Dispose only requests cancellation. It returns without waiting for an upload in
        /// progress.
        /// </summary>
        public void Dispose() => Stop();
    }
}
