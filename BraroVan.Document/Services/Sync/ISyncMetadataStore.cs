/*
 * Writes and reads metadata as JSON text keyed by a remote path; reads may return null, and
 * cancellation is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    public interface ISyncMetadataStore
    {
        Task WriteMetadataAsync(string remotePath, string json, CancellationToken ct = default);
        Task<string?> ReadMetadataAsync(string remotePath, CancellationToken ct = default);
    }
}
