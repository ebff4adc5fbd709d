using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Result of a single detection pass. We treat Ollama's /api/tags as the source of
    /// truth for installed chat / embedding models.
    /// VRAM is detected separately via the display-adapter class registry key (qwMemorySize).
    /// </summary>
    public sealed class LocalAiInfo
    {
        public bool OllamaRunning;
        public string OllamaVersion;
        public long VramBytes;
        public List<string> InstalledModels = new List<string>();

        /// <summary>True when ≥8 GB VRAM. Used to flip the
        /// "Recommended" badge in the UI and decide the default provider.</summary>
        public bool LocalRecommended;

        /// <summary>True when ≥6 GB VRAM, or when Ollama is running. Below this we still want to expose Local but as
        /// "works but slow / limited context" rather than recommended.</summary>
        public bool LocalViable;

        /// <summary>The chat model we'd default to, chosen by the VRAM tier.</summary>
        public string RecommendedModel;

        /// <summary>Vision model paired with the chat model.</summary>
        public string RecommendedVisionModel;

        /// <summary>
        /// This divides by 1024³, so 8 GiB of qwMemorySize gives 8.0 and 8,000,000,000 bytes gives
        /// about 7.45, which falls into the 6–8 tier.
        /// </summary>
        public double VramGB => VramBytes / (1024.0 * 1024.0 * 1024);
    }

    /// <summary>
    /// Hardware + Ollama detection helpers.
    ///
    /// Detection layers:
    /// 1. Ollama reachability + version via HTTP probe to localhost:11434.
    /// 2. Installed models via GET /api/tags.
    /// 3. VRAM from the Display-class registry key.
    /// </summary>
    public static class LocalAiDetector
    {
        /// <summary>Ollama's default address; settable so another port can be probed.</summary>
        public static string OllamaBase = "http://localhost:11434";
        /// <summary>
        /// One client is shared by every call. Timeouts come from per-call linked tokens, not from
        /// HttpClient.Timeout, so each probe can pick its own limit.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient();

        private const string DisplayClassKey =
            @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

        /// <summary>Async detection — combines Ollama reachability, installed-models listing,
        /// and VRAM read.</summary>
        public static async Task<LocalAiInfo> DetectAsync(CancellationToken ct = default(CancellationToken))
        {
            var info = new LocalAiInfo
            {
                VramBytes = ReadDedicatedVramBytes(),
            };
            var probe = await ProbeOllamaAsync(ct).ConfigureAwait(false);
            info.OllamaRunning = probe.Item1;
            info.OllamaVersion = probe.Item2;

            // If Ollama is up, fetch what's actually installed so callers don't have to guess.
            if (probe.Item1)
            {
                // Models are only listed when the probe succeeded. Otherwise InstalledModels stays
                // the empty list set at construction, never null.
                info.InstalledModels = await ListInstalledModelsAsync(ct).ConfigureAwait(false);
            }

            // Recommendation runs last because it reads OllamaRunning as well as VRAM.
            ApplyRecommendation(info);
            return info;
        }

        /// <summary>Lightweight Ollama reachability + version probe. Uses a short timeout so
        /// it's safe to call repeatedly.</summary>
        public static async Task<(bool, string)> ProbeOllamaAsync(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    // At 500 ms a stopped server fails fast. A slow but running server is reported
                    // as not running.
                    cts.CancelAfter(TimeSpan.FromMilliseconds(500));
                    // The body is only read after success is confirmed, so error pages are never
                    // parsed.
                    using (var resp = await _http.GetAsync(OllamaBase + "/api/version", HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
                    {
                        if (!resp.IsSuccessStatusCode) return (false, null);
                        string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        string version = null;
                        try
                        {
                            using (var doc = JsonDocument.Parse(body))
                            {
                                // A reachable server with an unparsable body or no "version" field
                                // still counts as running, with a null version.
                                if (doc.RootElement.TryGetProperty("version", out var v)) version = v.GetString();
                            }
                        }
                        catch { /* version optional */ }
                        return (true, version);
                    }
                }
            }
            catch
            {
                return (false, null);
            }
        }

        /// <summary>List model names installed in Ollama via GET /api/tags. Returns empty on any
        /// failure so callers can treat detection as best-effort.</summary>
        public static async Task<List<string>> ListInstalledModelsAsync(CancellationToken ct = default(CancellationToken))
        {
            var models = new List<string>();
            try
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    // The listing gets 3 s rather than the probe's 500 ms, presumably because the
                    // response can be large. An expired timeout or bad JSON still returns the
                    // empty list without throwing.
                    cts.CancelAfter(TimeSpan.FromSeconds(3));
                    using (var resp = await _http.GetAsync(OllamaBase + "/api/tags", cts.Token).ConfigureAwait(false))
                    {
                        if (!resp.IsSuccessStatusCode) return models;
                        string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        using (var doc = JsonDocument.Parse(body))
                        {
                            var root = doc.RootElement;
                            if (root.TryGetProperty("models", out var arr) && arr.ValueKind == JsonValueKind.Array)
                            {
                                foreach (var m in arr.EnumerateArray())
                                {
                                    // Entries without a string "name" are skipped, not added as
                                    // null.
                                    if (m.TryGetProperty("name", out var name) && name.ValueKind == JsonValueKind.String)
                                        models.Add(name.GetString());
                                }
                            }
                        }
                    }
                }
            }
            catch { /* ignore */ }
            return models;
        }

        /// <summary>Stream-pull a model via POST /api/pull so the UI can show progress.
        /// onProgress receives the JSON status string (e.g. "pulling manifest", "downloading").
        /// Returns true on a "success" status; false on any error or cancellation.</summary>
        public static async Task<bool> PullModelAsync(string model, Action<string> onProgress, CancellationToken ct = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(model)) return false;
            try
            {
                // The JSON is assembled by hand, and only double quotes in the model name are
                // escaped.
                string body = "{\"name\":\"" + model.Replace("\"", "\\\"") + "\",\"stream\":true}";
                using (var req = new HttpRequestMessage(HttpMethod.Post, OllamaBase + "/api/pull"))
                {
                    req.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    // ResponseHeadersRead lets progress lines be read as they arrive, instead of
                    // waiting for the whole download to buffer.
                    using (var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                    {
                        if (!resp.IsSuccessStatusCode) return false;
                        using (var stream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var reader = new StreamReader(stream))
                        {
                            string line;
                            bool success = false;
                            while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                            {
                                // Cancellation is only checked between lines; the read in progress
                                // is not given the token. A cancelled pull returns whatever
                                // success was seen, normally false.
                                if (ct.IsCancellationRequested) break;
                                if (string.IsNullOrWhiteSpace(line)) continue;
                                try
                                {
                                    using (var doc = JsonDocument.Parse(line))
                                    {
                                        if (doc.RootElement.TryGetProperty("status", out var st))
                                        {
                                            string s = st.GetString();
                                            onProgress?.Invoke(s);
                                            // "success" only sets a flag and reading continues.
                                            // The stream still has to end, or an "error" line
                                            // still has to arrive, before the method returns.
                                            if (string.Equals(s, "success", StringComparison.OrdinalIgnoreCase))
                                                success = true;
                                        }
                                        // Any "error" field ends the pull as failed, even if
                                        // "success" was reported earlier.
                                        if (doc.RootElement.TryGetProperty("error", out var err))
                                        {
                                            onProgress?.Invoke("error: " + err.GetString());
                                            return false;
                                        }
                                    }
                                }
                                catch { /* keep streaming on parse glitch */ }
                            }
                            return success;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        // ---------- VRAM ----------

        /// <summary>Returns max qwMemorySize (bytes) across all display-class adapters, or 0
        /// if no display devices found.</summary>
        public static long ReadDedicatedVramBytes()
        {
            long best = 0;
            try
            {
                using (var display = Registry.LocalMachine.OpenSubKey(DisplayClassKey))
                {
                    if (display == null) return 0;
                    foreach (string subName in display.GetSubKeyNames())
                    {
                        // Only four-digit subkeys are adapter instances. Other subkeys under the
                        // class key, such as "Properties", are skipped.
                        if (!Regex.IsMatch(subName, @"^\d{4}$")) continue;
                        try
                        {
                            using (var adapter = display.OpenSubKey(subName))
                            {
                                object raw = adapter?.GetValue("HardwareInformation.qwMemorySize");
                                long val = 0;
                                // The value can come back as a QWORD, a DWORD, REG_BINARY or a
                                // string. A 32-bit DWORD read as int goes negative above 2 GiB and
                                // then loses to best, which starts at 0.
                                if (raw is long l) val = l;
                                else if (raw is int i) val = i;
                                else if (raw is byte[] b && b.Length >= 8) val = BitConverter.ToInt64(b, 0);
                                else if (raw != null && long.TryParse(raw.ToString(), out var l2)) val = l2;

                                // The largest adapter is used, so an integrated GPU can't hide a
                                // discrete one. No adapters, or no readable values, gives 0.
                                if (val > best) best = val;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return best;
        }

        // ---------- recommendation ----------

        private static void ApplyRecommendation(LocalAiInfo info)
        {
            double vramGb = info.VramGB;
            // 8 GB and up gets the 7b tier. 6–8 GB, or a running Ollama server with less
            // (including 0 when VRAM couldn't be read), gets the 3b tier.
            if (vramGb >= 8)
            {
                info.LocalViable = true;
                info.LocalRecommended = true;
                info.RecommendedModel = "qwen2.5:7b";
                info.RecommendedVisionModel = "qwen2.5vl:7b";
            }
            else if (vramGb >= 6 || info.OllamaRunning)
            {
                info.LocalViable = true;
                info.LocalRecommended = false;
                info.RecommendedModel = "llama3.2:3b";
                info.RecommendedVisionModel = "qwen2.5vl:3b";
            }
            else
            {
                info.LocalViable = false;
                info.LocalRecommended = false;
                info.RecommendedModel = "llama3.2:3b";
                info.RecommendedVisionModel = "qwen2.5vl:3b";
            }
        }
    }
}
