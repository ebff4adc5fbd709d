namespace BraroVan.Common
{
    /// <summary>
    /// One advertisement entry; the main window keeps them by key.
    /// </summary>
    public class AdsInfo
    {
    }
}
