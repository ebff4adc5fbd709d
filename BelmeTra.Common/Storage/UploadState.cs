namespace BelmeTra.Common.Storage;

/// <summary>
/// Lifecycle states of a recording in the upload queue.
///
///   Pending   → just saved, no upload decision yet
///   Queued    → enqueued for upload
///   Uploading → upload in progress
///   Succeeded → upload completed
///   Failed    → upload gave up
/// </summary>
public enum UploadState
{
    /// <summary>
    /// Pending is value 0, so default(UploadState) and new entries start here.
    /// </summary>
    Pending,
    Queued,
    Uploading,
    Succeeded,
    Failed,
}
