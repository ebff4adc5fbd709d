using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Share
{
    // LAN HTTP client. A share is a point-to-point act between two desktops, so dial the
    // sender's address directly.
    internal static class ShareClient
    {
        // Shared HttpClients rather than one per call. Two clients because fetches want a
        // long timeout while notify wants a short one.
        private static readonly HttpClient _ctl = new HttpClient  { Timeout = TimeSpan.FromSeconds(6) };
        /// <summary>
        /// Upload and both downloads use the ten-minute client. Notify, revoke, history listing and
        /// the probe use the six-second one.
        /// </summary>
        private static readonly HttpClient _file = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>Tells a peer a file is shared. Returns true on 2xx.</summary>
        public static async Task<bool> SendNotifyAsync(string endpoint, ShareNotice n)
        {
            if (string.IsNullOrEmpty(endpoint) || n == null) return false;
            try
            {
                // Strings go through J and numbers are written raw. SenderEndpoint is never part
                // of the body.
                string json = "{" +
                    "\"senderDevice\":" + J(n.SenderDevice) + "," +
                    "\"senderName\":"   + J(n.SenderName) + "," +
                    "\"token\":"        + J(n.Token) + "," +
                    "\"fileName\":"     + J(n.FileName) + "," +
                    "\"size\":"         + (n.Size > 0 ? n.Size : 0L) + "," +
                    "\"permission\":"   + J(n.Permission) + "," +
                    "\"senderPort\":"   + n.SenderPort +
                    "}";
                using (var resp = await _ctl.PostAsync(endpoint + "/share/notify",
                        new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false))
                {
                    return resp.IsSuccessStatusCode;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Uploads the file at localPath to the sender's share endpoint. The body is
        /// streamed from disk so a large file isn't buffered in memory. Returns true
        /// on success (2xx).
        /// </summary>
        public static async Task<bool> UploadFileAsync(string endpoint, string token, string localPath,
                                                        string editor)
        {
            if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(token)) return false;
            try
            {
                // Token and editor are URL-escaped, and a null editor is sent as an empty
                // parameter.
                string url = endpoint + "/share/file?token=" + Uri.EscapeDataString(token)
                           + "&editor=" + Uri.EscapeDataString(editor ?? "");
                // FileShare.ReadWrite lets the upload read a file that another handle still has
                // open for writing.
                using (var fs = new System.IO.FileStream(localPath, System.IO.FileMode.Open,
                                                         System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                using (var content = new StreamContent(fs))
                using (var resp = await _file.PutAsync(url, content).ConfigureAwait(false))
                {
                    return resp.IsSuccessStatusCode;
                }
            }
            catch { return false; }
        }

        /// <summary>Asks a peer for its write-back history (raw versions.json). Null on failure.</summary>
        public static async Task<string> FetchHistoryAsync(string endpoint, string token)
        {
            if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(token)) return null;
            try
            {
                string url = endpoint + "/share/history?token=" + Uri.EscapeDataString(token);
                using (var resp = await _ctl.GetAsync(url).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode) return null;
                    // The body is returned unparsed; parsing is left to the caller.
                    return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch { return null; }
        }

        /// <summary>Downloads one historical version of a remote shared file to destPath.</summary>
        public static async Task<bool> FetchHistoryFileAsync(string endpoint, string token, string versionName, string destPath)
        {
            if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(token) || string.IsNullOrEmpty(versionName))
                return false;
            try
            {
                string url = endpoint + "/share/historyfile?token=" + Uri.EscapeDataString(token)
                           + "&v=" + Uri.EscapeDataString(versionName);
                // Streams to disk like FetchFileAsync. FileMode.Create truncates an existing
                // destPath.
                using (var resp = await _file.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode) return false;
                    using (var src = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var dst = new System.IO.FileStream(destPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        await src.CopyToAsync(dst).ConfigureAwait(false);
                    }
                    return true;
                }
            }
            catch { return false; }
        }

        /// <summary>Tells a peer that our share of a file with it has been taken back. Best-effort:
        /// an offline peer misses it.</summary>
        public static async Task<bool> SendRevokeAsync(string endpoint, string senderDevice, string token)
        {
            if (string.IsNullOrEmpty(endpoint)) return false;
            try
            {
                // A null device or token is sent as "" through J.
                string json = "{\"senderDevice\":" + J(senderDevice) + ",\"token\":" + J(token) + "}";
                using (var resp = await _ctl.PostAsync(endpoint + "/share/revoke",
                        new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false))
                {
                    return resp.IsSuccessStatusCode;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Distinguishes "that host isn't listening" from "the host is listening but has no such
        /// share". Reachable means the ping answered at all; the status is that of the file request.
        /// </summary>
        public static async Task<(bool reachable, int status, string reason)> ProbeAsync(string endpoint, string token)
        {
            if (string.IsNullOrEmpty(endpoint)) return (false, 0, "no address");
            try
            {
                // The ping's status code is ignored, so any HTTP answer, even an error status,
                // counts as reachable.
                using (await _ctl.GetAsync(endpoint + "/share/ping").ConfigureAwait(false)) { }
            }
            catch (Exception e)
            {
                // GetBaseException gives the innermost error, such as the socket failure, rather
                // than the HttpRequestException wrapper.
                return (false, 0, e.GetBaseException().Message);
            }

            try
            {
                // A null token is sent as an empty parameter rather than rejected, so the status
                // still shows the server's answer.
                string url = endpoint + "/share/file?token=" + Uri.EscapeDataString(token ?? "");
                using (var resp = await _ctl.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                    return (true, (int)resp.StatusCode, null);
            }
            catch (Exception e)
            {
                // The host answered the ping but the file request threw, so the result is
                // reachable with status 0.
                return (true, 0, e.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Downloads the shared file's current content to destPath. The body is streamed so a
        /// large file is never buffered in memory. Returns true only on a 2xx.
        /// </summary>
        public static async Task<bool> FetchFileAsync(string endpoint, string token, string destPath)
        {
            if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(token)) return false;
            try
            {
                string url = endpoint + "/share/file?token=" + Uri.EscapeDataString(token);
                // ResponseHeadersRead so we stream the body straight to disk.
                using (var resp = await _file.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode) return false;
                    using (var src = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var dst = new System.IO.FileStream(destPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        await src.CopyToAsync(dst).ConfigureAwait(false);
                    }
                    return true;
                }
            }
            catch { return false; }
        }

        // Hand-rolled JSON string literal for the small request bodies.
        private static string J(string s)
        {
            // Only quote and backslash are escaped. Characters below space, such as newline and
            // tab, are dropped, and null becomes "". For example, a"b followed by a newline
            // becomes "a\"b".
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') { /* drop control chars */ }
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
