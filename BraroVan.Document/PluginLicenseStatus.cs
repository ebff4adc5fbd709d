/*
 * Enumerates a plugin's license states: not required, licensed, unlicensed or expired.
 */
namespace BraroVan.Document
{
    public enum PluginLicenseStatus
    {
        NotRequired = 0,
        Licensed = 1,
        Unlicensed = 2,
        Expired = 3,
    }
}
