namespace BraroVan.Document;

/// <summary>
/// Build-time identity of the running artifact.
/// </summary>
internal static class BuildChannel
{
    /// <summary>
    /// Fixed false here, so IsWebsite is always true and Name is "Website".
    /// </summary>
    public static bool IsStore => false;

    public static bool IsWebsite => !IsStore;

    public static string Name => IsStore ? "Store" : "Website";
}
