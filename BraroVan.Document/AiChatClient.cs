/*
 * Sends a single-turn chat request to each resolved AI provider profile in order until one answers
 * with a success status, then pulls a JSON object out of the model's reply. PostJsonAsync loads
 * settings, resolves profiles, builds an OpenAI-style request body, and on success records token
 * usage before parsing the reply. A non-success status or an exception moves on to the next
 * profile, and only the latest failure is kept. Cancelling the caller's token ends the loop with a
 * "Cancelled." error. One shared HttpClient serves every request.
 */
using BraroVan.Common.Ai;
using BraroVan.Document.Services;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace BraroVan.Document;

// Single source of truth for handing chat-completions to the configured
// provider chain.
internal static class AiChatClient
{
    /// <summary>
    /// The 60-second timeout applies per request. A timeout throws without the caller's token being
    /// cancelled, so it falls into the general catch and counts as that profile's failure.
    /// </summary>
    private static readonly System.Net.Http.HttpClient _http = new()
    {
        Timeout = TimeSpan.FromSeconds(60),
    };

    /// <summary>
    /// Sends a single-turn chat completion (system + one user message) to the
    /// first provider in the configured chain that returns a successful
    /// response. Returns the model's parsed content on success, or an
    /// <c>Error</c> string on HTTP/parse failure or empty configuration.
    /// </summary>
    public static async Task<Result> PostJsonAsync(
        string systemPrompt,
        string userMessage,
        CancellationToken ct)
    {
        // Empty input is rejected before settings are read, so no provider is contacted.
        if (string.IsNullOrWhiteSpace(userMessage))
            return new Result { Error = "Description is empty." };

        var settings = AiSettings.Load();
        if (!settings.CanCallApi)
            return new Result { Error = "AI is disabled or no API key configured. Open Help → AI settings." };
        var profiles = AiProviderResolver.Resolve(settings);
        // Settings can permit calls yet resolve to no profiles, so both cases give the same
        // message.
        if (profiles.Count == 0)
            return new Result { Error = "AI is disabled or no API key configured. Open Help → AI settings." };

        // Only the most recent failure survives. If the first profile returns 500 and the second
        // throws, the exception message is what gets returned.
        Result? lastFailure = null;
        foreach (var profile in profiles)
        {
            var body = BuildRequestBody(profile.Model, systemPrompt, userMessage);

            using var req = new HttpRequestMessage(HttpMethod.Post, profile.ApiUrl);
            // The Authorization header is added only when the profile has a key, so keyless
            // endpoints still get a request.
            if (!string.IsNullOrEmpty(profile.ApiKey))
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", profile.ApiKey);
            req.Content = new StringContent(body, Encoding.UTF8, "application/json");

            // The timing covers both sending and reading the body, and it is recorded before
            // parsing.
            var sw = Stopwatch.StartNew();
            try
            {
                using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
                // The body is read even on failure so up to 200 characters of the server's text
                // appear in the error.
                var respBody = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                {
                    lastFailure = new Result
                    {
                        Error = $"Server returned {(int)resp.StatusCode}: {Truncate(respBody, 200)}"
                    };
                    continue;
                }
                // Once any profile succeeds, its result is returned even if parsing fails; later
                // profiles are not tried.
                RecordUsage(respBody, profile.Kind, profile.Model, sw.ElapsedMilliseconds);
                return ParseResponse(respBody);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return new Result { Error = "Cancelled." };
            }
            catch (Exception ex)
            {
                lastFailure = new Result { Error = ex.Message };
                continue;
            }
        }

        return lastFailure ?? new Result { Error = "All AI providers failed." };
    }

    private static string BuildRequestBody(string model, string systemPrompt, string userMessage)
    {
        // A blank model name falls back to a fixed default, and the low temperature is sent on
        // every request.
        var bodyObj = new
        {
            model = string.IsNullOrWhiteSpace(model) ? "llama3.2:3b" : model,
            messages = new[]
            {
                new { role = "system", content = systemPrompt ?? "" },
                new { role = "user",   content = userMessage }
            },
            temperature = 0.2
        };
        return JsonSerializer.Serialize(bodyObj);
    }

    private static Result ParseResponse(string respBody)
    {
        try
        {
            using var doc = JsonDocument.Parse(respBody);
            // A missing choices, message or content property throws, which is caught below and
            // turned into an error result.
            var content = doc.RootElement
                .GetProperty("choices")[0]
                .GetProperty("message")
                .GetProperty("content")
                .GetString();

            return ParseModelContent(content);
        }
        catch (Exception ex)
        {
            return new Result { Error = $"Could not read model response: {ex.Message}" };
        }
    }

    private static Result ParseModelContent(string? content)
    {
        if (string.IsNullOrWhiteSpace(content))
            return new Result { Error = "Model returned empty content." };

        var json = StripJsonFences(content).Trim();
        // Text around the object is cut from the first '{' to the last '}'. For example, "Sure:
        // {\"a\":1} done" becomes {"a":1}.
        if (!json.StartsWith("{"))
        {
            var start = json.IndexOf('{');
            var end = json.LastIndexOf('}');
            if (start < 0 || end <= start)
                return new Result { Error = $"Model output wasn't JSON: {Truncate(content, 200)}" };
            json = json.Substring(start, end - start + 1);
        }

        try
        {
            using var parsed = JsonDocument.Parse(json);
            return new Result
            {
                Content = parsed.RootElement.Clone(),
                HasContent = true
            };
        }
        catch (Exception ex)
        {
            return new Result { Error = $"Could not parse model JSON: {ex.Message}" };
        }
    }

    // Tolerate models that wrap their JSON in ``` fences despite the system prompt.
    private static string StripJsonFences(string s)
    {
        if (string.IsNullOrEmpty(s)) return s;
        var t = s.Trim();
        if (t.StartsWith("```"))
        {
            // The whole opening fence line, including any language tag, is dropped. For example,
            // "```json\n{}\n```" leaves "{}\n", which the caller trims.
            var firstNewline = t.IndexOf('\n');
            if (firstNewline > 0) t = t.Substring(firstNewline + 1);
            var lastFence = t.LastIndexOf("```", StringComparison.Ordinal);
            if (lastFence >= 0) t = t.Substring(0, lastFence);
        }
        return t;
    }

    private static string Truncate(string s, int max) =>
        string.IsNullOrEmpty(s) || s.Length <= max ? s : s.Substring(0, max) + "…";

    /// <summary>
    /// Outcome of a chat call. When <c>HasContent</c> is set, <c>Content</c>
    /// holds a cloned JSON element that does not depend on any live document;
    /// otherwise <c>Error</c> describes the failure.
    /// </summary>
    public class Result
    {
        public JsonElement Content;
        public bool HasContent;
        public string? Error;
    }

    /// <summary>
    /// Recording is best-effort: any parse or ledger exception is swallowed, and missing usage
    /// counts as zero tokens.
    /// </summary>
    private static void RecordUsage(string respBody, string providerKind, string? model, long durationMs)
    {
        try
        {
            int prompt = 0, completion = 0;
            using (var doc = JsonDocument.Parse(respBody))
            {
                if (doc.RootElement.TryGetProperty("usage", out var usage) &&
                    usage.ValueKind == JsonValueKind.Object)
                {
                    if (usage.TryGetProperty("prompt_tokens", out var pt) && pt.ValueKind == JsonValueKind.Number)
                        prompt = pt.GetInt32();
                    if (usage.TryGetProperty("completion_tokens", out var ct2) && ct2.ValueKind == JsonValueKind.Number)
                        completion = ct2.GetInt32();
                }
            }
            AiUsageLedger.Record(providerKind, model, "chat", prompt, completion, durationMs);
        }
        catch { }
    }
}
