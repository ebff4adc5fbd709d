/*
 * Produces one-sentence descriptions of files, images and videos by posting chat-completion
 * requests to a configurable endpoint, and logs token usage for each successful call. Each public
 * Generate method first checks IsConfigured. It then builds a prompt naming the response language
 * taken from the current UI culture and hands an anonymous payload to SendChatAsync, which
 * serialises it, applies a per-call timeout, parses the reply and records usage through
 * AiUsageLedger. Images are read with System.Drawing, shrunk so the longest side is at most 512
 * pixels and re-encoded as Base64 JPEG. Videos are probed and sampled into frames through
 * FFMpegCore after a one-time, process-wide lookup of the FFmpeg binaries, and every failure along
 * these paths yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FFMpegCore;
using Newtonsoft.Json;
using BraroVan.Common.Ai;
using BraroVan.Common.AdoNet;
using BelmeTra.Common.Settings;

using System.Drawing;
using System.Drawing.Imaging;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Generates file descriptions via an OpenAI-compatible chat API.
    /// Constructed with explicit URL/key/model.
    /// </summary>
    public class AiSummaryService
    {
        /// <summary>
        /// Either supplied by the caller or created in the constructor; all requests from this
        /// instance go through it.
        /// </summary>
        private readonly HttpClient _http;
        private readonly string _apiKey;
        private readonly string _apiUrl;
        private readonly string _model;
        private readonly string _visionModel;
        private readonly string _providerKind; // 'local' | 'server' — used for cost analytics grouping

        /// <summary>Max pixel dimension when downscaling images/frames before sending.</summary>
        private const int MaxImageDim = 512;
        /// <summary>JPEG quality for encoded images.</summary>
        private const long JpegQuality = 70;

        /// <summary>
        /// Every argument except apiKey is optional, and a blank URL, model or vision model falls
        /// back to a built-in default, so a service built with only a key can already send
        /// requests.
        /// </summary>
        public AiSummaryService(string apiKey, string apiUrl = null, string model = null, string visionModel = null, HttpClient http = null, string providerKind = null)
        {
            // A null key is stored as empty, which leaves IsConfigured false and turns every
            // Generate call into an immediate null.
            _apiKey = apiKey ?? string.Empty;
            _apiUrl = string.IsNullOrWhiteSpace(apiUrl)
                ? "https://api.openai.com/v1/chat/completions"
                : apiUrl;
            _model = string.IsNullOrWhiteSpace(model) ? "gpt-4o-mini" : model;
            // With no separate vision model, image and video requests go to the same model as text
            // summaries.
            _visionModel = string.IsNullOrWhiteSpace(visionModel) ? _model : visionModel;
            // An explicit provider kind wins. Otherwise the URL decides: "local" when
            // AiSettings.IsLocalUrl accepts it, "server" otherwise. The value is only passed on to
            // the ledger.
            _providerKind = !string.IsNullOrWhiteSpace(providerKind)
                ? providerKind
                : (AiSettings.IsLocalUrl(_apiUrl) ? "local" : "server");
            // HttpClient's own limit is set to the longest per-call timeout (video, 180 s), so the
            // linked token in SendChatAsync decides, not the 100 s default.
            _http = http ?? new HttpClient { Timeout = TimeSpan.FromSeconds(180) };
        }

        /// <summary>
        /// Only the key is checked, so an endpoint that needs no key must still be given a
        /// non-empty one for any Generate method to run.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(_apiKey);

        /// <summary>
        /// Returns the user's OS UI culture mapped to a human language name, used to instruct the LLM
        /// to respond in that language. Falls back to the culture's English name if the language is not listed.
        /// Examples: "zh-CN" → "Simplified Chinese", "en-US" → "English", "ja-JP" → "Japanese".
        /// </summary>
        private static string GetResponseLanguage()
        {
            // Exact names are tested before the two-letter code so that Traditional-script
            // cultures such as "zh-TW" are not caught by the generic "zh" case below, which maps
            // to Simplified Chinese.
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            if (string.Equals(culture.Name, "zh-CN", StringComparison.OrdinalIgnoreCase)
                || string.Equals(culture.Name, "zh-Hans", StringComparison.OrdinalIgnoreCase)
                || culture.Name.StartsWith("zh-Hans", StringComparison.OrdinalIgnoreCase))
                return "Simplified Chinese";
            if (string.Equals(culture.Name, "zh-TW", StringComparison.OrdinalIgnoreCase)
                || string.Equals(culture.Name, "zh-HK", StringComparison.OrdinalIgnoreCase)
                || culture.Name.StartsWith("zh-Hant", StringComparison.OrdinalIgnoreCase))
                return "Traditional Chinese";

            // Any language not listed falls through to the culture's English display name, which
            // may include a region in parentheses, and that text is placed into the prompt as-is.
            return culture.TwoLetterISOLanguageName switch
            {
                "zh" => "Simplified Chinese",
                "en" => "English",
                "ja" => "Japanese",
                "ko" => "Korean",
                "es" => "Spanish",
                "fr" => "French",
                "de" => "German",
                "it" => "Italian",
                "pt" => "Portuguese",
                "ru" => "Russian",
                "ar" => "Arabic",
                "hi" => "Hindi",
                "vi" => "Vietnamese",
                "th" => "Thai",
                _ => culture.EnglishName,
            };
        }

        /// <summary>
        /// Text-only path: returns null without a network call when unconfigured, otherwise the
        /// model's sentence, or null on any failure inside SendChatAsync.
        /// </summary>
        public async Task<string> GenerateDescriptionAsync(
            string fileName,
            string contentPreview,
            CancellationToken ct = default)
        {
            if (!IsConfigured) return null;

            // Previews over 2000 characters are cut to the first 2000 plus "...", so a
            // 5000-character preview is sent as 2003 characters; shorter ones pass unchanged.
            var truncated = contentPreview.Length > 2000
                ? contentPreview[..2000] + "..."
                : contentPreview;

            var lang = GetResponseLanguage();
            var prompt = $"You are a file cataloger. Given a filename and a preview of its content, " +
                         $"write a short one-sentence description (max 120 chars) of what this file contains. " +
                         $"Be concise and informative. Respond in {lang}.\n\n" +
                         $"File: {fileName}\nContent: {truncated}";

            // Newtonsoft serialises the anonymous members under their names as written, so they
            // must match the chat-completion field names exactly (model, messages, max_tokens,
            // temperature).
            var payload = new
            {
                model = _model,
                messages = new[]
                {
                    new { role = "system", content = $"You write brief file descriptions in under 120 characters. Always respond in {lang}." },
                    new { role = "user",   content = prompt },
                },
                max_tokens = 100,
                temperature = 0.3,
            };

            // 90 seconds is this call's own limit; the shared HttpClient allows up to 180.
            return await SendChatAsync(payload, timeoutSeconds: 90, ct: ct, jobType: AiUsageLedger.JobSummary, model: _model);
        }

        /// <summary>
        /// Generates a single-sentence description for an image by sending the image itself (resized to 512px
        /// max dimension, JPEG q=70) to a vision-capable chat model.
        /// </summary>
        public async Task<string> GenerateImageDescriptionAsync(
            string filePath,
            string fileName,
            CancellationToken ct = default)
        {
            if (!IsConfigured) return null;

            // Any read or decode failure, such as a missing file or an unsupported format, ends
            // the call quietly with null before any request is sent.
            string base64;
            try
            {
                base64 = LoadImageAsBase64Jpeg(filePath);
            }
            catch (Exception)
            {
                return null;
            }
            if (string.IsNullOrEmpty(base64)) return null;

            var lang = GetResponseLanguage();
            // The user message content is an array of parts, one text part and one image part
            // carrying the JPEG as a data URL, which is the multimodal form of the chat request.
            var payload = new
            {
                model = _visionModel,
                messages = new object[]
                {
                    new
                    {
                        role = "system",
                        content = $"You describe images in a single informative sentence under 120 characters, always in {lang}. No preamble, no quotes, no markdown."
                    },
                    new
                    {
                        role = "user",
                        content = (object)new object[]
                        {
                            new { type = "text", text = $"Describe this image (file: {fileName}) in one informative sentence under 120 characters, in {lang}. Include the main subject, setting, and any distinctive features. No preamble, no quotes." },
                            new { type = "image_url", image_url = new { url = "data:image/jpeg;base64," + base64 } }
                        }
                    }
                },
                max_tokens = 120,
                temperature = 0.3,
            };

            // Usage is logged under the vision job type and the vision model name.
            return await SendChatAsync(payload, timeoutSeconds: 120, ct: ct, jobType: AiUsageLedger.JobVision, model: _visionModel);
        }

        /// <summary>
        /// Generates a single-sentence description for a video by sampling 3 evenly-spaced frames
        /// (start / middle / end, skipping the very endpoints) and sending them to a vision model
        /// along with the filename and metadata.
        /// </summary>
        public async Task<string> GenerateVideoDescriptionAsync(
            string filePath,
            string fileName,
            string metadataPreview,
            CancellationToken ct = default)
        {
            if (!IsConfigured) return null;

            List<string> frames;
            try
            {
                // A probe or FFmpeg failure, including one raised because the binaries cannot be
                // found, ends here with null.
                frames = await ExtractVideoFramesAsBase64(filePath, frameCount: 3, ct);
            }
            catch (Exception)
            {
                return null;
            }
            // A clip shorter than half a second, or one where every snapshot failed, gives an
            // empty list and no request is sent.
            if (frames == null || frames.Count == 0) return null;

            var lang = GetResponseLanguage();
            // frames.Count is used rather than 3, so the prompt stays accurate when some snapshots
            // were skipped; metadata is included only when non-blank.
            var instruction = $"These are {frames.Count} frames sampled evenly from a video (start, middle, end) — file: {fileName}. "
                + (string.IsNullOrWhiteSpace(metadataPreview) ? "" : $"Metadata: {metadataPreview}. ")
                + $"Describe what the video shows in one informative sentence under 120 characters, in {lang}. Include the main subject, setting, and any action. No preamble, no quotes.";

            // The text part comes first, followed by one image part per frame in time order.
            var contentParts = new List<object>
            {
                new { type = "text", text = instruction }
            };
            foreach (var frame in frames)
                contentParts.Add(new { type = "image_url", image_url = new { url = "data:image/jpeg;base64," + frame } });

            var payload = new
            {
                model = _visionModel,
                messages = new object[]
                {
                    new
                    {
                        role = "system",
                        content = $"You describe videos in a single informative sentence under 120 characters, always in {lang}. No preamble, no quotes, no markdown."
                    },
                    new
                    {
                        role = "user",
                        content = contentParts.ToArray()
                    }
                },
                max_tokens = 120,
                temperature = 0.3,
            };

            return await SendChatAsync(payload, timeoutSeconds: 180, ct: ct, jobType: AiUsageLedger.JobVision, model: _visionModel);
        }

        /// <summary>
        /// Shared by all three Generate methods. It returns the cleaned answer text, or null on a
        /// non-success status, timeout, cancellation, malformed reply or any other exception, since
        /// the whole body sits inside one catch-all. The stopwatch starts before serialisation, so
        /// the logged duration covers the request and the parsing up to the usage record.
        /// </summary>
        private async Task<string> SendChatAsync(object payload, int timeoutSeconds, CancellationToken ct, string jobType = null, string model = null)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // Null members are left out of the JSON instead of being sent as null.
                var json = JsonConvert.SerializeObject(payload, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });

                // The linked source fires on whichever comes first, the caller's token or the
                // per-call timeout; both surface as an exception that the catch below turns into
                // null.
                using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                timeoutCts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

                var request = new HttpRequestMessage(HttpMethod.Post, _apiUrl)
                {
                    Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"),
                };
                // The value is added without header validation; with an empty key the header reads
                // "Bearer " with nothing after it.
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + _apiKey);

                var response = await _http.SendAsync(request, timeoutCts.Token);
                if (!response.IsSuccessStatusCode)
                {
                    // Don't record failed calls in the ledger — there's no usage to count.
                    await response.Content.ReadAsStringAsync();
                    return null;
                }

                var stream = await response.Content.ReadAsStreamAsync();
                // The reply is parsed once and used both for usage logging and for extracting the
                // answer; the document is disposed when the method returns.
                using var doc = await JsonDocument.ParseAsync(stream, cancellationToken: timeoutCts.Token);

                // Usage is recorded before the answer is extracted, so a reply with no usable text
                // is still logged.
                if (jobType != null)
                    RecordUsage(doc.RootElement, jobType, model ?? _model, sw.ElapsedMilliseconds);

                var root = doc.RootElement;
                // Takes the first choice's message object; a reply without "choices" or with an
                // empty array throws here and ends in null.
                var content = root.GetProperty("choices")[0]
                    .GetProperty("message");

                // Some models (thinking-mode Gemma/DeepSeek) output reasoning into 'reasoning_content'
                // and provide the final answer in 'content'. If 'content' is null, try to extract
                // a usable description from the reasoning.
                var result = content.TryGetProperty("content", out var cEl) && cEl.ValueKind == JsonValueKind.String
                    ? cEl.GetString()
                    : null;

                // The reasoning text is searched only when content is missing, null or blank. For
                // example, reasoning ending with the lines 'Description: A red bicycle' and then
                // '"A red bicycle against a wall"' yields the quoted last line, because the search
                // runs from the end.
                if (string.IsNullOrWhiteSpace(result) && content.TryGetProperty("reasoning_content", out var rEl))
                {
                    var reasoning = rEl.GetString() ?? "";
                    // Look for a quoted line or "Description: ..." in the reasoning
                    var lines = reasoning.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Try to find a description in the final lines
                    for (int i = lines.Length - 1; i >= 0; i--)
                    {
                        // Lines are scanned bottom-up and the first match wins: either a fully
                        // quoted line, taken without its quotes, or the text after the colon of a
                        // line containing "Description:".
                        var line = lines[i].Trim();
                        if (line.StartsWith("\"") && line.EndsWith("\""))
                        {
                            result = line.Trim('"');
                            break;
                        }
                        if (line.IndexOf("Description:", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // The split is at the first colon anywhere in the line, so
                            // "Description: A cat: sleeping" gives "A cat: sleeping".
                            var idx = line.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                            result = line[(idx + 1)..].Trim().Trim('"');
                            break;
                        }
                    }
                    // Fallback: prefer the last reasoning lines (usually the final answer)
                    if (string.IsNullOrEmpty(result))
                    {
                        // Takes the last line whose trimmed, unquoted length is between 11 and 199
                        // characters; if none qualifies the result stays null.
                        foreach (var line in Enumerable.Reverse(lines))
                        {
                            var clean = line.Trim().Trim('"');
                            if (clean.Length is > 10 and < 200)
                            {
                                result = clean;
                                break;
                            }
                        }
                    }
                }

                // This cleanup applies to every path: whitespace and surrounding quotes are
                // stripped and every "Possible: " occurrence is removed; a null result stays null.
                return result?.Trim().Trim('"').Replace("Possible: ", "");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads prompt_tokens and completion_tokens from the reply's usage object. Missing or
        /// non-numeric fields count as 0, so a reply without usage still produces a ledger row with
        /// zero tokens.
        /// </summary>
        private void RecordUsage(JsonElement root, string jobType, string model, long durationMs)
        {
            try
            {
                int tIn = 0, tOut = 0;
                if (root.TryGetProperty("usage", out var usage) && usage.ValueKind == JsonValueKind.Object)
                {
                    if (usage.TryGetProperty("prompt_tokens", out var pt) && pt.ValueKind == JsonValueKind.Number)
                        tIn = pt.GetInt32();
                    if (usage.TryGetProperty("completion_tokens", out var ct) && ct.ValueKind == JsonValueKind.Number)
                        tOut = ct.GetInt32();
                }
                // A token count too large for GetInt32 throws before this call and is swallowed
                // like any other error, so no row is written.
                AiUsageLedger.Record(_providerKind, model, jobType, tIn, tOut, durationMs);
            }
            catch (Exception)
            {
                // ledger write must never break the AI flow.
            }
        }

        // ---------- Image / video preprocessing ----------

        private static string LoadImageAsBase64Jpeg(string filePath)
        {
            // The source image is disposed as soon as the encoded string is built.
            using var src = Image.FromFile(filePath);
            return ImageToBase64Jpeg(src);
        }

        private static string ImageToBase64Jpeg(Image src)
        {
            // Scaling keeps the aspect ratio and only ever shrinks. A 2000×1000 image gets scale
            // 512/2000 = 0.256 and becomes 512×256, a 300×200 image keeps scale 1.0 and its size,
            // and each side is at least 1 pixel.
            int w = src.Width, h = src.Height;
            int longest = Math.Max(w, h);
            double scale = longest > MaxImageDim ? (double)MaxImageDim / longest : 1.0;
            int dw = Math.Max(1, (int)Math.Round(w * scale));
            int dh = Math.Max(1, (int)Math.Round(h * scale));

            // Drawing onto a fresh 24-bit RGB bitmap drops any alpha channel before JPEG encoding.
            using var resized = new Bitmap(dw, dh, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(src, 0, 0, dw, dh);
            }

            using var ms = new MemoryStream();
            // The installed JPEG encoder is looked up by format GUID so the quality parameter can
            // be passed with it.
            var jpegCodec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var encParams = new EncoderParameters(1))
            {
                encParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
                resized.Save(ms, jpegCodec, encParams);
            }
            // The result is bare Base64 with no data-URL prefix; callers prepend
            // "data:image/jpeg;base64,".
            return Convert.ToBase64String(ms.ToArray());
        }

        // ---------- FFMpegCore configuration ----------
        // The FFmpeg binary folder is looked up in this order:
        //   1. AppContext.BaseDirectory
        //   2. every PATH entry (process, user, machine)
        //   3. WinGet Packages folder (Gyan.FFmpeg.*)
        //   4. common install paths

        private static readonly object _ffmpegConfigLock = new();
        /// <summary>
        /// Set once per process, even when no FFmpeg folder was found or configuration threw, so
        /// the search runs at most once.
        /// </summary>
        private static bool _ffmpegConfigured;

        private static void EnsureFFmpegConfigured()
        {
            // The unlocked test skips the lock on later calls, and the second test inside the lock
            // stops two threads that both passed the first from configuring twice.
            if (_ffmpegConfigured) return;
            lock (_ffmpegConfigLock)
            {
                if (_ffmpegConfigured) return;
                try
                {
                    var binDir = ResolveFFmpegBinDir();
                    if (!string.IsNullOrEmpty(binDir))
                        GlobalFFOptions.Configure(opt => opt.BinaryFolder = binDir);
                }
                catch (Exception) { /* configuration failed — FFMpegCore will fall back to its default lookup */ }
                // Because the flag is set regardless of outcome, FFmpeg installed after the first
                // video call is not picked up until the process restarts.
                _ffmpegConfigured = true;
            }
        }

        /// <summary>
        /// Returns the first folder holding both executables, searched in the order listed above,
        /// or null.
        /// </summary>
        private static string ResolveFFmpegBinDir()
        {
            var baseDir = AppContext.BaseDirectory;
            if (HasFFmpeg(baseDir)) return baseDir;

            // Use only the directories literally listed in PATH.
            foreach (var target in new[] { EnvironmentVariableTarget.Process, EnvironmentVariableTarget.User, EnvironmentVariableTarget.Machine })
            {
                string pathVar;
                try { pathVar = Environment.GetEnvironmentVariable("PATH", target) ?? ""; }
                catch { continue; }

                // The process PATH is searched before the user and machine values, and empty
                // entries between semicolons are rejected by HasFFmpeg.
                foreach (var dir in pathVar.Split(';'))
                    if (HasFFmpeg(dir)) return dir;
            }

            // WinGet Packages folder for Gyan.FFmpeg — search each package folder for "bin" directories
            var wingetPkgs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Microsoft", "WinGet", "Packages");
            if (Directory.Exists(wingetPkgs))
            {
                // Each matching package folder is searched recursively for directories named
                // "bin"; a package that cannot be enumerated yields no candidates instead of an
                // exception.
                foreach (var pkg in Directory.GetDirectories(wingetPkgs, "Gyan.FFmpeg*"))
                {
                    foreach (var bin in SafeEnumerateDirs(pkg, "bin"))
                        if (HasFFmpeg(bin)) return bin;
                }
            }

            // Common install root paths — only when the directory exists
            foreach (var root in new[] { @"C:\ProgramData\chocolatey\bin", @"C:\ffmpeg\bin", @"C:\Program Files\ffmpeg\bin" })
            {
                if (HasFFmpeg(root)) return root;
            }

            // Null leaves FFMpegCore's own binary lookup in place.
            return null;
        }

        /// <summary>
        /// Both executables are required because frame extraction probes with ffprobe before taking
        /// snapshots with ffmpeg; a folder holding only one of them is skipped.
        /// </summary>
        private static bool HasFFmpeg(string dir)
        {
            return !string.IsNullOrWhiteSpace(dir)
                && File.Exists(Path.Combine(dir, "ffmpeg.exe"))
                && File.Exists(Path.Combine(dir, "ffprobe.exe"));
        }

        // Directory search below a single root; returns nothing if the root can't be enumerated
        private static IEnumerable<string> SafeEnumerateDirs(string root, string name)
        {
            try
            {
                return Directory.EnumerateDirectories(root, name, SearchOption.AllDirectories);
            }
            catch
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Pull `frameCount` evenly-spaced frames out of a video and return them as Base64 JPEGs.
        /// Times: ~5%, evenly spread, ~95%... so we skip the very first/last frames (which are often black/grey on encoded videos).
        /// The FFmpeg binary folder is configured on first use, so this works regardless of whether FFmpeg is on PATH.
        /// </summary>
        private static async Task<List<string>> ExtractVideoFramesAsBase64(string filePath, int frameCount, CancellationToken ct)
        {
            // Must run before any FFProbe or FFMpeg call so the binary folder is already set.
            EnsureFFmpegConfigured();

            var result = new List<string>();

            // Probe duration
            var probe = await FFProbe.AnalyseAsync(filePath, null, ct);
            var totalSeconds = probe.Duration.TotalSeconds;
            // Clips shorter than half a second, including ones whose probe reports no duration,
            // give an empty list.
            if (totalSeconds < 0.5) return result;

            var timestamps = new List<TimeSpan>(frameCount);
            // A single frame is taken from the middle.
            if (frameCount == 1)
            {
                timestamps.Add(TimeSpan.FromSeconds(totalSeconds * 0.5));
            }
            else
            {
                // The first and last samples sit at 5% and 95%, and inner ones at i/(n-1). Three
                // frames of a 60-second clip fall at 3 s, 30 s and 57 s; four frames fall at 5%,
                // 33%, 67% and 95%.
                for (int i = 0; i < frameCount; i++)
                {
                    double fraction;
                    if (i == 0) fraction = 0.05;
                    else if (i == frameCount - 1) fraction = 0.95;
                    else fraction = (double)i / (frameCount - 1);
                    timestamps.Add(TimeSpan.FromSeconds(totalSeconds * fraction));
                }
            }

            foreach (var t in timestamps)
            {
                // Cancellation is checked between frames; the exception propagates to
                // GenerateVideoDescriptionAsync, which returns null.
                ct.ThrowIfCancellationRequested();
                // A unique temp name per frame keeps concurrent extractions from overwriting each
                // other's snapshots.
                var tempPath = Path.Combine(Path.GetTempPath(), $"sw_frame_{Guid.NewGuid():N}.png");
                try
                {
                    // Whatever size the snapshot comes out at, ImageToBase64Jpeg caps its longest
                    // side at 512.
                    var ok = await FFMpeg.SnapshotAsync(filePath, tempPath, new Size(MaxImageDim, 0), t);
                    if (!ok || !File.Exists(tempPath)) continue;

                    // The image is disposed at the end of this try block, before the finally runs,
                    // so the file is released when it is deleted.
                    using var img = Image.FromFile(tempPath);
                    result.Add(ImageToBase64Jpeg(img));
                }
                catch (Exception) { /* skip this frame on any error — best-effort */ }
                finally
                {
                    // Deletion errors are swallowed so a temp file that cannot be removed does not
                    // stop the remaining frames.
                    try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { /* ignore */ }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Append-only ledger of AI calls. Lets the system report cost analytics per provider / model / job.
    /// Writes are best-effort — a failed insert never breaks the calling AI flow.
    /// </summary>
    public static class AiUsageLedger
    {
        /// <summary>
        /// Values stored in the JobType column; the service above uses JobSummary and JobVision.
        /// </summary>
        public const string JobSummary      = "summary";
        public const string JobVision       = "vision";
        public const string JobChat         = "chat";
        public const string JobBootstrap    = "bootstrap";

        /// <summary>
        /// Builds a literal INSERT in which every text value passes through Esc and the numbers are
        /// inlined directly. Any failure, such as an unreachable database or a missing table, is
        /// swallowed, so the caller never sees an error.
        /// </summary>
        public static void Record(string provider, string model, string jobType, int tokensIn, int tokensOut, long durationMs)
        {
            try
            {
                var user = Esc(CurrentUserName());
                var p = Esc(provider ?? "");
                var m = Esc(model ?? "");
                var j = Esc(jobType ?? "");
                // The timestamp is stored as round-trip text in UTC, the same pattern Totals uses
                // for its cutoff.
                var now = Esc(DateTime.UtcNow.ToString("o"));

                var sql = $"INSERT INTO T_AiUsage (UserName, Provider, Model, JobType, TokensIn, TokensOut, DurationMs, CreatedAt) " +
                          $"VALUES ('{user}', '{p}', '{m}', '{j}', {tokensIn}, {tokensOut}, {durationMs}, '{now}')";
                Db.Update(sql);
            }
            catch (Exception) { /* analytics storage failure must not break the primary flow */ }
        }

        /// <summary>Returns grouped totals across all rows (provider+model, all job types).</summary>
        public static DataTable Totals(DateTime? sinceUtc = null)
        {
            try
            {
                // The optional cutoff is formatted with the same round-trip pattern as the stored
                // CreatedAt values and compared as text; without one, all rows are counted.
                var where = sinceUtc.HasValue ? $" WHERE CreatedAt >= '{Esc(sinceUtc.Value.ToString("o"))}' " : " ";
                var sql =
                    "SELECT Provider, Model,        COUNT(*)            AS Calls,        COALESCE(SUM(TokensIn),0)  AS TokensIn,        COALESCE(SUM(TokensOut),0) AS TokensOut,        COALESCE(SUM(DurationMs),0) AS DurationMs " +
                    "FROM T_AiUsage" + where +
                    "GROUP BY Provider, Model ORDER BY Calls DESC";
                // Returns one row per provider and model with call count and summed tokens and
                // duration, busiest first, or null on any error.
                return Db.GetDataTable(sql);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Prefers DisplayName, then UserName from the loaded settings; returns an empty string
        /// when both are blank or loading fails.
        /// </summary>
        private static string CurrentUserName()
        {
            try
            {
                var settings = BelmeTraSettings.Load();
                if (!string.IsNullOrWhiteSpace(settings?.DisplayName)) return settings.DisplayName;
                if (!string.IsNullOrWhiteSpace(settings?.UserName))    return settings.UserName;
            }
            catch { /* ignore */ }
            return "";
        }

        /// <summary>
        /// Null becomes empty and each ' becomes '' so the value can sit inside a single-quoted SQL
        /// literal; for example it's is written as it''s.
        /// </summary>
        private static string Esc(string s) => (s ?? "").Replace("'", "''");
    }
}
