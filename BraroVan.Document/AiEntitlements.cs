using BraroVan.License;

namespace BraroVan.Document;

/// <summary>
/// Gate AI provider configuration behind the <c>ai-providers</c> entitlement.
/// A license without the entitlement leaves the provider configuration
/// unavailable; having no license data at all is always permissive. Distinct
/// from <see cref="AdsPolicy"/> — this one keys off a specific feature flag
/// (AI providers), not "is this an ad-free license".
/// </summary>
internal static class AiEntitlements
{
    /// <summary>
    /// Passed unchanged to HasEntitlement, so it must match the license's feature name.
    /// </summary>
    public const string ProvidersFeature = "ai-providers";

    /// <summary>
    /// <c>true</c> when the user is allowed to enter / change AI provider
    /// configuration (API key + URL). Returns <c>true</c> on any failure to
    /// read the license, leaving the feature available rather than locking
    /// users out of a config they could still fix.
    /// </summary>
    public static bool CanConfigureProviders()
    {
        try
        {
            var store = new LicenseStore();
            store.Load();

            // No license at all (no ApiKey, no entitlements, no expiry) is
            // always permissive.
            if (string.IsNullOrEmpty(store.ApiKey) &&
                (store.Entitlements == null || store.Entitlements.Count == 0) &&
                string.IsNullOrEmpty(store.ExpiresAtRaw))
            {
                return true;
            }

            // Any license data at all (key, entitlements or expiry) switches to a strict check.
            // For example, a key with no entitlements denies provider configuration.
            return store.HasEntitlement(ProvidersFeature);
        }
        catch
        {
            return true;
        }
    }
}
