using BraroVan.License;

namespace BraroVan.Document;

/// <summary>
/// Single place that decides whether the host should render ad slots.
/// A license carrying entitlements gets an ad-free experience; builds without
/// entitlements (e.g. a bundled trial/promote license) keep showing ads.
/// </summary>
internal static class AdsPolicy
{
    /// <summary>
    /// Returns <c>true</c> when the host should surface ad slots. Reads the
    /// on-disk license fresh on every call so upgrade/downgrade is reflected
    /// the next time the app reloads; failures to read the license fall back
    /// to showing ads (fail closed).
    /// </summary>
    public static bool ShouldShowAds()
    {
        try
        {
            var store = new LicenseStore();
            store.Load();
            // Any non-empty entitlement list hides ads, whatever features it names; a null list
            // counts the same as an empty one.
            return store.Entitlements == null || store.Entitlements.Count == 0;
        }
        catch
        {
            return true;
        }
    }
}
