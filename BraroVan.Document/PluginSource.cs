/*
 * Enumerates where a plugin comes from: built in, third party, or bundled.
 */
namespace BraroVan.Document
{
    public enum PluginSource
    {
        Builtin = 0,
        ThirdParty = 1,
        Bundled = 2,
    }
}
