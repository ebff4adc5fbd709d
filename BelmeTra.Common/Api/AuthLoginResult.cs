/*
 * Holds a login response; ExpiresAtUtc is recomputed on every read from the current time.
 */
namespace BelmeTra.Common.Api;

public sealed class AuthLoginResult
{
    public string AccessToken { get; set; } = default!;
    public int ExpiresInSeconds { get; set; }
    public string? UserName { get; set; }
    public string? DisplayName { get; set; }
    /// <summary>
    /// A non-positive lifetime falls back to eight hours from now; otherwise it is now plus
    /// ExpiresInSeconds.
    /// </summary>
    public DateTime ExpiresAtUtc =>
        ExpiresInSeconds <= 0 ? DateTime.UtcNow.AddHours(8) : DateTime.UtcNow.AddSeconds(ExpiresInSeconds);
}
