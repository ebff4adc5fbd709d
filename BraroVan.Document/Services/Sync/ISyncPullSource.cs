namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Marks a provider whose listing can be walked, so the worker runs the pull pass
    /// (<see cref="SyncPullReconciler"/>) against it after each quiet push.
    /// </summary>
    public interface ISyncPullSource
    {
    }
}
