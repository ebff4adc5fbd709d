// Stand-in for Microsoft.Web.WebView2 (WinForms control and Core). The real control needs the
// Windows Edge runtime, which Mono lacks. This control keeps the page it is given (a URL, a
// local file or an HTML string), shows its text with the tags stripped in a read-only box,
// raises the navigation events and answers every script with "null".
using System.ComponentModel;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private readonly TextBox _text = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
            BackColor = Color.White
        };

        public WebView2()
        {
            Controls.Add(_text);
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get => _text.BackColor; set => _text.BackColor = value; }
        public double ZoomFactor { get; set; } = 1D;

        /// <summary>The text the control shows: the page with its tags stripped.</summary>
        public string DisplayedText => _text.Text;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        /// <summary>
        /// The environment argument is ignored, and the core and its completion event exist before
        /// the task is returned, while the real control finishes creating them later.
        /// </summary>
        public Task EnsureCoreWebView2Async(object environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(this);
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            }
            return Task.CompletedTask;
        }

        internal void ShowHtml(string html)
        {
            string body = Regex.Replace(html ?? "", @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|table|section|header)>", "\r\n", RegexOptions.IgnoreCase);
            body = Regex.Replace(body, "<[^>]+>", " ");
            body = WebUtility.HtmlDecode(body);
            body = Regex.Replace(body, @"[ \t]+", " ");
            body = Regex.Replace(body, @"\s*\r\n\s*(\r\n\s*)*", "\r\n").Trim();
            if (InvokeRequired) BeginInvoke(new Action(() => _text.Text = body));
            else _text.Text = body;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    using Microsoft.Web.WebView2.WinForms;

    public class CoreWebView2Settings
    {
        public bool AreDevToolsEnabled { get; set; } = true;
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
        public bool IsWebMessageEnabled { get; set; } = true;
        public bool IsScriptEnabled { get; set; } = true;
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess => true;
        public Exception InitializationException => null;
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public CoreWebView2NavigationStartingEventArgs(string uri) { Uri = uri; }
        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; } = true;
        public int HttpStatusCode { get; internal set; } = 200;
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        private readonly string _json;
        public CoreWebView2WebMessageReceivedEventArgs(string json) { _json = json; }
        public string WebMessageAsJson => _json;
        public string TryGetWebMessageAsString() => _json;
    }

    public class CoreWebView2
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly WebView2 _owner;

        internal CoreWebView2(WebView2 owner) { _owner = owner; }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        /// <summary>The last address or "about:blank" for an HTML string.</summary>
        public string Source { get; private set; } = "about:blank";

        /// <summary>The HTML last shown.</summary>
        public string DocumentHtml { get; private set; } = "";

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// This stub fetches the page and raises both events before it returns, whereas the real
        /// Navigate returns at once and completes later.
        /// </summary>
        public void Navigate(string uri)
        {
            var starting = new CoreWebView2NavigationStartingEventArgs(uri);
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel) return;
            Source = uri;
            var done = new CoreWebView2NavigationCompletedEventArgs();
            try
            {
                var u = new Uri(uri);
                DocumentHtml = u.IsFile
                    ? File.ReadAllText(u.LocalPath)
                    : _http.GetStringAsync(u).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                DocumentHtml = ex.Message;
                done.IsSuccess = false;
                done.HttpStatusCode = 0;
            }
            _owner.ShowHtml(DocumentHtml);
            NavigationCompleted?.Invoke(this, done);
        }

        public void NavigateToString(string html)
        {
            var starting = new CoreWebView2NavigationStartingEventArgs("about:blank");
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel) return;
            Source = "about:blank";
            DocumentHtml = html ?? "";
            _owner.ShowHtml(DocumentHtml);
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
        }

        public void Reload()
        {
            if (Source == "about:blank") NavigateToString(DocumentHtml);
            else Navigate(Source);
        }

        public void Stop() { }

        /// <summary>No page script runs here: every script answers the JSON "null".</summary>
        public Task<string> ExecuteScriptAsync(string javaScript) => Task.FromResult("null");

        /// <summary>
        /// Both posts are dropped here, where the real control hands them to the page.
        /// </summary>
        public void PostWebMessageAsJson(string json) { }
        public void PostWebMessageAsString(string text) { }

        /// <summary>Raises WebMessageReceived as the page's chrome.webview.postMessage would.</summary>
        public void SimulateWebMessage(string json) =>
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json));
    }
}
