/*
 * Hosts a WebView2 browser in a WinForms user control that implements the editor interface and
 * shows a tree node's document from a URL, an internet shortcut, a video player page, a generated
 * image page or a local file. Create makes sure a WebView2 exists and starts its one-time core
 * initialisation. Display waits for that shared initialisation and then runs DisplayCore on the UI
 * thread. DisplayCore chooses a target from the node's Url and ImageKey and passes it to
 * NavigateTo, which turns it into a URI. The NavigationCompleted handler added during
 * initialisation sets the flag that DocumentLoaded reports.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    public class IEBrowserControl : UserControl, IEditorInterface
    {
        private System.ComponentModel.IContainer components;
        private WebView2 webView;

        public IEBrowserControl() { InitializeComponent(); }
        // ---- IEditorInterface members ----
        public SaveTextToFile SaveToDisk { get; set; }
        public SaveTextToFile SaveToDb { get; set; }
        public FileDocNodeData TreeNodeFileInfo { get; set; }

        public EditorControlClass EditorInfo { get; set; }

        // WebView2 initialization State
        private bool _coreInitStarted = false;
        private bool _isLoaded = false;
        /// <summary>
        /// Shared by every call of EnsureInitAsync; later callers await its task, and it is
        /// completed in a finally block, so waiters resume whether initialisation succeeded or
        /// threw.
        /// </summary>
        private TaskCompletionSource<bool> _initDone;

        public void Create()
        {
            // InitializeComponent already builds a WebView2, so on the first call this branch is
            // skipped; it runs after Close or Dispose, and resets the started flag so the new
            // instance gets its own core initialisation.
            if (webView == null || webView.IsDisposed)
            {
                webView = new WebView2
                {
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    MinimumSize = new System.Drawing.Size(20, 20),
                    Name = "webView",
                    Size = new System.Drawing.Size(249, 206),
                    TabIndex = 0
                };
                Controls.Add(webView);
                _coreInitStarted = false;
            }
            // Start initializing WebView2
            EnsureInitAsync();
        }

        public void Copy(int m_newId, int m_oldId) { }
        public bool LoadControl => true;
        public string MissingInstalledMessage => "WebView2 Runtime is required (it ships pre-installed on Windows 11).";
        /// <summary>
        /// The setter discards its value; only the NavigationCompleted handler and DisplayCore
        /// change the flag.
        /// </summary>
        public bool DocumentLoaded { get { return _isLoaded; } set { } }
        public void Close() { try { webView?.Dispose(); } catch { } }
        public string TextContent { get; set; }

        public void Display()
        {
            // Without node data nothing is shown and no message appears.
            if (TreeNodeFileInfo == null) return;

            // No file path
            if (string.IsNullOrEmpty(TreeNodeFileInfo.FilePath))
            {
                MessageBox.Show(
                    Strings.Flash_FileNotFound_Message, Strings.Flash_FileNotFound_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The continuation runs on the UI thread even if initialisation failed. A call made
            // while the first initialisation is still awaiting waits for it to finish.
            EnsureInitAsync().ContinueWith(_ =>
            {
                DisplayCore();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void DisplayCore()
        {
            try
            {
                // Cleared before each navigation so DocumentLoaded stays false until the next
                // NavigationCompleted fires.
                _isLoaded = false;

                // URL
                if (!string.IsNullOrEmpty(TreeNodeFileInfo.Url))
                {
                    NavigateTo(TreeNodeFileInfo.Url);
                    return;
                }

                // Base folder for the bundled player page, the image template and the generated
                // image page.
                string runDir = Path.GetDirectoryName(Application.ExecutablePath) ?? string.Empty;

                // VIDEO
                if (TreeNodeFileInfo.ImageKey == "flv")
                {
                    string url = "file:///" + runDir.Replace("\\", "/")
                                 + "/flvplayer/flashvideoplayer.html?video="
                                 + HttpUtility.HtmlEncode(DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath));
                    NavigateTo(url);
                    return;
                }

                // Internet shortcut
                if (TreeNodeFileInfo.ImageKey == "url")
                {
                    NavigateTo(DocNodeData.GetUrlFromFavorite(TreeNodeFileInfo.FilePath));
                    return;
                }

                // Images
                if (TreeNodeFileInfo.ImageKey == "image" || TreeNodeFileInfo.ImageKey == "jpg")
                {
                    try
                    {
                        string tpl = File.ReadAllText(Path.Combine(runDir, "displayImage_temp.htm"), Encoding.Default);
                        if (!string.IsNullOrEmpty(tpl))
                        {
                            string gen = Path.Combine(runDir, "displayImage.htm");
                            string img = "file:///" + DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath).Replace("\\", "/");
                            File.WriteAllText(gen, tpl.Replace("{TITLE}", TreeNodeFileInfo.FileName).Replace("{IMAGE}", img), Encoding.Default);
                            NavigateTo(gen);
                            // Pumps pending window messages right after navigation starts.
                            Application.DoEvents();
                        }
                    }
                    catch { }
                    return;
                }

                // Default: local file
                NavigateTo(DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath));
            }
            catch { }
        }

        /// <summary>Unified navigation method: URL, file path.</summary>
        private void NavigateTo(string urlOrPath)
        {
            if (string.IsNullOrEmpty(urlOrPath)) return;

            try
            {
                // If initialisation failed or has not produced a core yet, the navigation is
                // skipped without any message.
                if (webView?.CoreWebView2 == null) return;

                if (Uri.TryCreate(urlOrPath, UriKind.Absolute, out var uri))
                {
                    // WebView2 recognizes the scheme
                    webView.CoreWebView2.Navigate(uri.AbsoluteUri);
                }
                else if (File.Exists(urlOrPath))
                {
                    // If it is a local file path and there is no scheme, automatically convert the file scheme
                    var fileUri = new Uri(urlOrPath);
                    webView.CoreWebView2.Navigate(fileUri.AbsoluteUri);
                }
                else
                {
                    // Pass it to WebView2 as is; it may not recognize this scheme
                    webView.CoreWebView2.Navigate(urlOrPath);
                }
            }
            catch { }
        }

        /// <summary>WebView2 initialization (run only once)</summary>
        private async Task EnsureInitAsync()
        {
            // A repeat call awaits the first one instead of starting a second initialisation;
            // after a failure the flag is false again, so the next call retries.
            if (_coreInitStarted)
            {
                if (_initDone != null)
                    await _initDone.Task;
                return;
            }

            _coreInitStarted = true;
            var initDone = new TaskCompletionSource<bool>();
            _initDone = initDone;

            try
            {
                // Must finish before CoreWebView2 can be used; until then it is null and
                // NavigateTo does nothing.
                await webView.EnsureCoreWebView2Async();
                // Navigation completion event
                webView.CoreWebView2.NavigationCompleted += (s, e) =>
                {
                    _isLoaded = true;
                };

                // Performance / security
                webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            }
            catch
            {
                // Failed to initialize
                _coreInitStarted = false;
            }
            finally
            {
                // TrySetResult is used so that completing an already finished source does not
                // throw.
                initDone.TrySetResult(true);
            }
        }

        public void Play() { /* No-op */ }
        public void Stop() { try { webView?.CoreWebView2?.Stop(); } catch { } }
        public bool HasChanged { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Disposes the designer container and the WebView2, then nulls the field so a later Create
        /// would build a fresh browser.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                try
                {
                    if (webView != null)
                    {
                        webView.Dispose();
                        webView = null;
                    }
                }
                catch { }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout that creates the initial WebView2 filling the control, with a white
        /// background and external drag-and-drop turned off.
        /// </summary>
        private void InitializeComponent()
        {
            this.webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).BeginInit();
            this.SuspendLayout();
            // 
            // webView
            // 
            this.webView.AllowExternalDrop = false;
            this.webView.CreationProperties = null;
            this.webView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.MinimumSize = new System.Drawing.Size(20, 20);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(249, 206);
            this.webView.TabIndex = 0;
            this.webView.ZoomFactor = 1D;
            // 
            // IEBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webView);
            this.Name = "IEBrowserControl";
            this.Size = new System.Drawing.Size(249, 206);
            ((System.ComponentModel.ISupportInitialize)(this.webView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
