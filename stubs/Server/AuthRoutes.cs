// Stands in for the vendor's sign-in and licence service (BelmeTraSettings.AuthApiUrl, AuthApiClient,
// LicenseRefreshService) and the legacy membership check (App.config CheckMembershipUrl).
// Any account with a password gets a token with an expiry and an API key that names the account.
// Licences are never granted: entitlements are always empty, the refresh and every trial are refused,
// and the membership answer is never a paid one.
using System.Text.Json.Nodes;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    internal const int TokenSeconds = 8 * 3600;

    private void AddAuthRoutes()
    {
        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/auth/login")) return false;
            var b = r.JsonBody;
            string user = ((string?)b["userName"] ?? "").Trim(), pwd = (string?)b["password"] ?? "";
            if (user.Length == 0 || pwd.Length == 0) { r.Json(400, new JsonObject { ["error"] = "User name and password are required." }); return true; }
            string token = Guid.NewGuid().ToString("N");
            WriteJsonFile(Path.Combine(Dir("auth", "tokens"), token + ".json"), new JsonObject
            {
                ["user"] = user,
                ["expires"] = DateTime.UtcNow.AddSeconds(TokenSeconds).ToString("o")
            });
            string display = user.Contains("@") ? user.Substring(0, user.IndexOf('@')) : user;
            r.Json(200, new JsonObject { ["accessToken"] = token, ["expiresInSeconds"] = TokenSeconds, ["userName"] = user, ["displayName"] = display });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/api/auth/apikey")) return false;
            string? user = SignedInUser(r);
            if (user == null) return Unauthorized(r);
            string file = Path.Combine(Dir("auth", "apikeys"), Safe(user) + ".txt");
            if (!File.Exists(file)) File.WriteAllText(file, "ak_" + Guid.NewGuid().ToString("N"));
            r.Json(200, new JsonObject { ["apiKey"] = File.ReadAllText(file) });
            return true;
        });

        // Entitlements: the list is always empty and the answer is a refusal, whatever the key.
        _routes.Add(r =>
        {
            if (r.Method != "GET" || !r.Path.EndsWith("/api/entitlements", StringComparison.OrdinalIgnoreCase)) return false;
            if (string.IsNullOrEmpty(r.Header("X-Api-Key")) && SignedInUser(r) == null) return Unauthorized(r);
            r.Json(403, new JsonObject { ["entitlements"] = new JsonArray(), ["expiresAt"] = null, ["error"] = "No licence is held for this key." });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/entitlements/trial")) return false;
            if (string.IsNullOrEmpty(r.Header("X-Api-Key"))) return Unauthorized(r);
            string feature = (string?)r.JsonBody["feature"] ?? "";
            r.Json(403, new JsonObject { ["started"] = false, ["reason"] = "No trial of '" + feature + "' can be started for this account." });
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("POST", "/api/entitlements/diag")) return false;
            if (string.IsNullOrEmpty(r.Header("X-Api-Key"))) return Unauthorized(r);
            var b = r.JsonBody;
            string corr = Safe((string?)b["correlationId"]);
            if (corr.Length == 0) corr = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Dir("diag"), corr + ".txt"), (string?)b["summary"] + "\n\n" + (string?)b["text"]);
            r.Json(202, new JsonObject { ["accepted"] = true, ["correlationId"] = corr });
            return true;
        });

        // Membership check in the "$myfuncid=id$warningDays$role$start$end$buyUrl$today##" form the
        // program parses. A period of zero days is never a paid membership.
        _routes.Add(r =>
        {
            if (r.Method != "GET" || r.Query("usernameid") == null) return false;
            string id = (r.Query("usernameid") ?? "").Replace("$", "").Replace("#", "");
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            byte[] text = System.Text.Encoding.UTF8.GetBytes("ok$myfuncid=" + id + "$0$free$" + today + "$" + today + "$" + BaseUrl + "/buy$" + today + "##");
            r.Send(200, "text/plain; charset=utf-8", text);
            return true;
        });

        _routes.Add(r =>
        {
            if (!r.Is("GET", "/buy")) return false;
            r.Send(200, "text/html; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(
                "<html><body><h1>No purchases</h1><p>This stand-in server sells nothing and grants no membership or licence.</p></body></html>"));
            return true;
        });
    }

    /// <summary>The account of the request's bearer token, or null when the token is unknown or expired.</summary>
    internal string? SignedInUser(Req r)
    {
        string? token = r.Bearer;
        if (string.IsNullOrEmpty(token) || Safe(token) != token) return null;
        var t = ReadJsonFile(Path.Combine(Dir("auth", "tokens"), token + ".json"));
        if (t == null || !DateTime.TryParse((string?)t["expires"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var exp)) return null;
        return exp.ToUniversalTime() > DateTime.UtcNow ? (string?)t["user"] : null;
    }

    internal static bool Unauthorized(Req r)
    {
        r.Json(401, new JsonObject { ["error"] = "Sign-in required or session expired." });
        return true;
    }
}
