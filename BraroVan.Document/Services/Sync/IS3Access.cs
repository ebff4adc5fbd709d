/*
 * Declares cancellable async object-storage operations keyed by string: a connection test under a
 * prefix that returns a success flag and a reason, a put that takes an explicit length, get,
 * delete, an etag lookup, and listing of files or folder names under a prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>Abstraction over an S3 client.</summary>
    internal interface IS3Access
    {
        Task<(bool ok, string reason)> TestAsync(string prefix, CancellationToken ct);
        Task<string?> PutAsync(string key, Stream content, long length, CancellationToken ct);
        Task<Stream?> GetAsync(string key, CancellationToken ct);
        Task DeleteAsync(string key, CancellationToken ct);
        Task<string?> HeadEtagAsync(string key, CancellationToken ct);
        Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string prefix, CancellationToken ct);
        Task<IReadOnlyList<string>> ListFoldersAsync(string prefix, CancellationToken ct);
    }
}
