/*
 * Plays a video or audio file inside the editor through LibVLC and a small toolbar. Create or
 * Display calls EnsureVlc, which builds the shared native core once per process and then this
 * instance's LibVLC and MediaPlayer; Display then picks a source from the node's Url or file path
 * and starts playback. VLC events are passed through RunOnUi to update the play glyph, seek bar
 * and time label, while a 250 ms timer polls the player as a second path for the same updates. The
 * seek bar's 0..1000 scale is mapped onto the media's length in milliseconds in both directions.
 * Close and Dispose both end in DisposeVlc.
 */
namespace BraroVan.Document.Editor
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using BraroVan.Document.Editor.Properties;
    using LibVLCSharp.Shared;

    public partial class MediaPlayerControl : UserControl, IEditorInterface
    {
        /// <summary>
        /// Tooltips are set after InitializeComponent because the toolTip component only exists
        /// once that call has run.
        /// </summary>
        public MediaPlayerControl()
        {
            InitializeComponent();

            this.toolTip.SetToolTip(this.btnPlayPause, Strings.MediaPlayer_Play);
            this.toolTip.SetToolTip(this.btnStop, Strings.MediaPlayer_Stop);
            this.toolTip.SetToolTip(this.seekBar, Strings.MediaPlayer_Seek);
            this.toolTip.SetToolTip(this.volumeBar, Strings.MediaPlayer_Volume);
        }

        /// <summary>
        /// These are plain stored interface members; DocumentLoaded is set true by Display and the
        /// Playing event and false on a load error.
        /// </summary>
        public FileDocNodeData? TreeNodeFileInfo { get; set; }
        public EditorControlClass? EditorInfo { get; set; }
        public SaveTextToFile? SaveToDisk { get; set; }
        public SaveTextToFile? SaveToDb { get; set; }
        public string? TextContent { get; set; }
        public bool HasChanged { get; set; }
        public bool DocumentLoaded { get; set; }
        public string? FileName { get; set; }

        public bool LoadControl => true;

        public string MissingInstalledMessage => Strings.MediaPlayer_NotInstalled;

        /// <summary>
        /// Builds the VLC objects early so a later Display finds them ready; calling it again does
        /// nothing once the player exists.
        /// </summary>
        public void Create()
        {
            EnsureVlc();
        }

        public void Copy(int newId, int oldId)
        {
        }

        /// <summary>
        /// Returns without playing when there is no node, VLC could not be set up, or no path can
        /// be resolved.
        /// </summary>
        public void Display()
        {
            FileDocNodeData? fileInfo = this.TreeNodeFileInfo;
            if (fileInfo == null) return;

            EnsureVlc();

            if (this._libVlc == null || this._mediaPlayer == null) return;

            // A non-empty Url wins over the stored file path.
            string? path = !string.IsNullOrEmpty(fileInfo.Url)
                ? fileInfo.Url
                : DocNodeData.GetFullPath(fileInfo.FilePath);

            if (string.IsNullOrEmpty(path)) return;

            Media? media = null;
            try
            {
                // On Windows a rooted path such as C:\a.mp4 already parses as an absolute file
                // URI, so the File.Exists branch mainly handles relative paths.
                if (Uri.TryCreate(path, UriKind.Absolute, out Uri? absUri))
                {
                    media = new Media(this._libVlc, absUri);
                }
                else if (File.Exists(path))
                {
                    media = new Media(this._libVlc, new Uri(Path.GetFullPath(path)));
                }
                else
                {
                    // As a last resort the raw string is handed to VLC as a location.
                    media = new Media(this._libVlc, path, FromType.FromLocation);
                }

                this._mediaPlayer.Play(media);
                this.DocumentLoaded = true;
                this.uiTimer.Start();
            }
            catch (Exception ex)
            {
                // A failure leaves DocumentLoaded false and keeps the message in _lastError
                // instead of throwing to the caller.
                this._lastError = ex.Message;
                this.DocumentLoaded = false;
            }
            finally
            {
                media?.Dispose();
            }
        }

        public void Play()
        {
            try { this._mediaPlayer?.Play(); } catch { }
        }

        /// <summary>
        /// Stops the timer as well as the player, so the label stops being refreshed.
        /// </summary>
        public void Stop()
        {
            try { this._mediaPlayer?.Stop(); } catch { }
            try { this.uiTimer.Stop(); } catch { }
        }

        public void Close()
        {
            DisposeVlc();
        }

        /// <summary>
        /// The button text is not changed here; the Playing and Paused events and the timer tick
        /// update it.
        /// </summary>
        private void BtnPlayPause_Click(object? sender, EventArgs e)
        {
            if (this._mediaPlayer == null) return;
            try
            {
                if (this._mediaPlayer.IsPlaying)
                    this._mediaPlayer.Pause();
                else
                    this._mediaPlayer.Play();
            }
            catch { }
        }

        private void BtnStop_Click(object? sender, EventArgs e)
        {
            try { this._mediaPlayer?.Stop(); } catch { }
        }

        private void SeekBar_Scroll(object? sender, EventArgs e)
        {
            if (this._suppressSeek || this._mediaPlayer == null) return;
            ApplySeek();
        }

        private void SeekBar_MouseUp(object? sender, MouseEventArgs e)
        {
            if (this._suppressSeek || this._mediaPlayer == null) return;
            ApplySeek();
        }

        /// <summary>
        /// Callers check _mediaPlayer for null first. Example: Value 250 of Maximum 1000 on a
        /// 200000 ms media gives ratio 0.25 and Time 50000. A length of zero or less means VLC does
        /// not know it yet, so nothing is seeked.
        /// </summary>
        private void ApplySeek()
        {
            try
            {
                long len = this._mediaPlayer!.Length;
                if (len <= 0) return;
                float ratio = (float)this.seekBar.Value / this.seekBar.Maximum;
                this._mediaPlayer.Time = (long)(ratio * len);
            }
            catch { }
        }

        private void VolumeBar_Scroll(object? sender, EventArgs e)
        {
            try
            {
                if (this._mediaPlayer != null)
                    this._mediaPlayer.Volume = this.volumeBar.Value;
            }
            catch { }
        }

        /// <summary>
        /// Polls every 250 ms and only assigns the glyph when it differs, which avoids a needless
        /// repaint.
        /// </summary>
        private void UiTimer_Tick(object? sender, EventArgs e)
        {
            if (this._mediaPlayer == null) return;
            try
            {
                string playLabel = this._mediaPlayer.IsPlaying ? "⏸" : "▶";
                if (this.btnPlayPause.Text != playLabel)
                    this.btnPlayPause.Text = playLabel;

                long total = this._mediaPlayer.Length;
                long current = this._mediaPlayer.Time;
                UpdateTimeUi(current, total);
            }
            catch { }
        }

        /// <summary>
        /// _coreInitialized is static, so Core.Initialize runs once for all instances; if it
        /// throws, the flag is reset to 0 so a later call tries again. If LibVLC cannot be created,
        /// the player stays null and Display returns early.
        /// </summary>
        private void EnsureVlc()
        {
            if (Interlocked.CompareExchange(ref _coreInitialized, 1, 0) == 0)
            {
                try
                {
                    Core.Initialize();
                }
                catch (Exception ex)
                {
                    _lastError = ex.Message;
                    Interlocked.Exchange(ref _coreInitialized, 0);
                    return;
                }
            }

            if (this._libVlc == null)
            {
                try
                {
                    this._libVlc = new LibVLC("--no-video-title-show", "--quiet");
                }
                catch (Exception ex)
                {
                    _lastError = ex.Message;
                    return;
                }
            }

            if (this._mediaPlayer == null && this._libVlc != null)
            {
                this._mediaPlayer = new MediaPlayer(this._libVlc);
                this._mediaPlayer.EncounteredError += MediaPlayer_EncounteredError;
                this._mediaPlayer.Playing += MediaPlayer_Playing;
                this._mediaPlayer.Paused += MediaPlayer_Paused;
                this._mediaPlayer.Stopped += MediaPlayer_Stopped;
                this._mediaPlayer.EndReached += MediaPlayer_EndReached;
                this._mediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
                this._mediaPlayer.LengthChanged += MediaPlayer_LengthChanged;
                // The player starts at the slider's volume, 80 from the designer, so the slider
                // and the audio agree.
                this._mediaPlayer.Volume = this.volumeBar.Value;

                if (this.videoView != null)
                    this.videoView.MediaPlayer = this._mediaPlayer;
            }
        }

        /// <summary>
        /// LibVLC raises its events on its own threads, so work that touches controls is queued
        /// with BeginInvoke; calls made after the control is disposed are dropped.
        /// </summary>
        private void RunOnUi(Action action)
        {
            if (this.IsDisposed || this.Disposing) return;
            try
            {
                if (this.InvokeRequired)
                    this.BeginInvoke(action);
                else
                    action();
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void MediaPlayer_Playing(object? sender, EventArgs e)
        {
            this.DocumentLoaded = true;
            RunOnUi(() =>
            {
                this.btnPlayPause.Text = "⏸";
                if (!this.uiTimer.Enabled) this.uiTimer.Start();
            });
        }

        private void MediaPlayer_Paused(object? sender, EventArgs e)
        {
            RunOnUi(() =>
            {
                this.btnPlayPause.Text = "▶";
            });
        }

        /// <summary>
        /// Stopping resets the slider to the start and the label to 00:00 / 00:00.
        /// </summary>
        private void MediaPlayer_Stopped(object? sender, EventArgs e)
        {
            RunOnUi(() =>
            {
                this.btnPlayPause.Text = "▶";
                // The flag tells the seek handlers to ignore the slider while the code itself
                // moves it, so no seek goes back to the player.
                this._suppressSeek = true;
                try { this.seekBar.Value = 0; } catch { }
                this._suppressSeek = false;
                UpdateTimeUi(0, 0);
                this.uiTimer.Stop();
            });
        }

        /// <summary>
        /// Unlike Stopped, the end of the media leaves the slider at its maximum and keeps the last
        /// time shown.
        /// </summary>
        private void MediaPlayer_EndReached(object? sender, EventArgs e)
        {
            RunOnUi(() =>
            {
                this.btnPlayPause.Text = "▶";
                this._suppressSeek = true;
                try { this.seekBar.Value = this.seekBar.Maximum; } catch { }
                this._suppressSeek = false;
                this.uiTimer.Stop();
            });
        }

        /// <summary>
        /// Length is read on the event's thread before marshaling. Example: time 50000, length
        /// 200000, Maximum 1000 gives 50000*1000/200000 = 250; the result is clamped to 0..Maximum.
        /// </summary>
        private void MediaPlayer_TimeChanged(object? sender, MediaPlayerTimeChangedEventArgs e)
        {
            long time = e.Time;
            long len = 0;
            try { if (this._mediaPlayer != null) len = this._mediaPlayer.Length; } catch { }
            RunOnUi(() =>
            {
                if (len > 0)
                {
                    int ratio = (int)((time * this.seekBar.Maximum) / len);
                    if (ratio < 0) ratio = 0;
                    else if (ratio > this.seekBar.Maximum) ratio = this.seekBar.Maximum;
                    if (this.seekBar.Value != ratio)
                    {
                        this._suppressSeek = true;
                        try { this.seekBar.Value = ratio; } catch { }
                        this._suppressSeek = false;
                    }
                }
                UpdateTimeUi(time, len);
            });
        }

        private void MediaPlayer_LengthChanged(object? sender, MediaPlayerLengthChangedEventArgs e)
        {
            long len = e.Length;
            RunOnUi(() =>
            {
                UpdateTimeUi(0, len);
            });
        }

        /// <summary>
        /// Touches no control, so it runs directly on the VLC thread without RunOnUi.
        /// </summary>
        private void MediaPlayer_EncounteredError(object? sender, EventArgs e)
        {
            this.DocumentLoaded = false;
            this._lastError = Strings.MediaPlayer_LoadError_Format;
        }

        private void UpdateTimeUi(long currentMs, long totalMs)
        {
            try
            {
                this.lblTime.Text = FormatTime(currentMs) + " / " + FormatTime(totalMs);
            }
            catch { }
        }

        /// <summary>
        /// Negative times show as zero. Example: 3725000 ms is 3725 s, so h=1, m=2, s=5 and the
        /// text is "1:02:05"; 65000 ms has no hours and gives "01:05".
        /// </summary>
        private static string FormatTime(long ms)
        {
            if (ms < 0) ms = 0;
            long totalSec = ms / 1000L;
            long s = totalSec % 60L;
            long m = (totalSec / 60L) % 60L;
            long h = totalSec / 3600L;
            return h > 0
                ? string.Format("{0}:{1:D2}:{2:D2}", h, m, s)
                : string.Format("{0:D2}:{1:D2}", m, s);
        }

        /// <summary>
        /// The order matters: the timer stops first so ticks cannot reach a disposed player, the
        /// view is detached and handlers removed before the player is disposed, and LibVLC, which
        /// the player was built from, goes last. Fields are set to null, so a second call does
        /// nothing.
        /// </summary>
        private void DisposeVlc()
        {
            try { this.uiTimer?.Stop(); } catch { }

            try
            {
                if (this._mediaPlayer != null)
                {
                    try { this._mediaPlayer.Stop(); } catch { }
                    if (this.videoView != null)
                        this.videoView.MediaPlayer = null!;
                    this._mediaPlayer.EncounteredError -= MediaPlayer_EncounteredError;
                    this._mediaPlayer.Playing -= MediaPlayer_Playing;
                    this._mediaPlayer.Paused -= MediaPlayer_Paused;
                    this._mediaPlayer.Stopped -= MediaPlayer_Stopped;
                    this._mediaPlayer.EndReached -= MediaPlayer_EndReached;
                    this._mediaPlayer.TimeChanged -= MediaPlayer_TimeChanged;
                    this._mediaPlayer.LengthChanged -= MediaPlayer_LengthChanged;
                    this._mediaPlayer.Dispose();
                    this._mediaPlayer = null;
                }
            }
            catch { }

            try
            {
                if (this._libVlc != null)
                {
                    this._libVlc.Dispose();
                    this._libVlc = null;
                }
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns the toolTip and uiTimer.
                if (this.components != null) this.components.Dispose();
                DisposeVlc();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 0 until the shared core is initialized, 1 afterwards; shared by all instances.
        /// </summary>
        private static int _coreInitialized;
        private LibVLC? _libVlc;
        private MediaPlayer? _mediaPlayer;
        private string? _lastError;
        private bool _suppressSeek;
    }
}
