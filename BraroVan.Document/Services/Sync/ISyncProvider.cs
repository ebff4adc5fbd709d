using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>Remote backend provider.</summary>
    public interface ISyncProvider
    {
        /// <summary>
        /// Reports failure as a flag plus reason rather than an exception.
        /// </summary>
        Task<(bool ok, string reason)> TestConnectionAsync(CancellationToken ct = default);

        /// <summary>Uploads content to <paramref name="remotePath"/> and returns the new remote etag/revision.</summary>
        Task<string> UploadAsync(string remotePath, Stream content, string contentHash, CancellationToken ct = default);

        /// <summary>Remote etag/revision for a path, or null if missing.</summary>
        Task<string?> GetEtagAsync(string remotePath, CancellationToken ct = default);

        /// <summary>Opens the remote file for reading, or null if missing.</summary>
        Task<Stream?> DownloadAsync(string remotePath, CancellationToken ct = default);

        /// <summary>Removes the remote file if present.</summary>
        Task DeleteAsync(string remotePath, CancellationToken ct = default);

        /// <summary>Lists the files in a remote folder.</summary>
        Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string remoteFolder, CancellationToken ct = default);
    }
}
