#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Backup to S3-compatible object storage, in two shapes behind one interface.
    /// <para/>
    /// <b>Brokered (keyless).</b> The desktop never holds storage keys: it asks the auth API to presign each
    /// transfer and the file's bytes then go directly to the bucket. <see cref="S3BrokeredAccess"/> is the only
    /// place that speaks the auth API.
    /// <para/>
    /// <b>Direct.</b> The same provider against an S3-compatible endpoint with keys the operator supplies.
    /// <para/>
    /// Either way the callers only ever see <see cref="ISyncProvider"/>.
    /// </summary>
    public sealed class S3SyncProvider : ISyncProvider, ISyncPullSource, IDisposable
    {
        private readonly IS3Access _access;
        /// <summary>
        /// Trimmed of spaces and slashes, so " /user1/ " becomes "user1".
        /// </summary>
        private readonly string _prefix;   // optional namespace, scopes all keys

        internal S3SyncProvider(IS3Access access, string prefix)
        { _access = access; _prefix = (prefix ?? "").Trim().Trim('/'); }

        /// <summary>Direct: the desktop speaks to the endpoint itself with keys the operator supplies.</summary>
        public static S3SyncProvider CreateDirect(string endpoint, string region, string bucket, string accessKey, string secretKey, string prefix)
            => new S3SyncProvider(new S3DirectAccess(endpoint, region, bucket, accessKey, secretKey), prefix);

        /// <summary>Brokered: the auth API presigns every transfer; the desktop holds no storage keys.</summary>
        public static S3SyncProvider CreateBrokered(string authApiBaseUrl, string bearerToken, string prefix)
            => new S3SyncProvider(new S3BrokeredAccess(authApiBaseUrl, bearerToken), prefix);

        private string KeyFor(string remotePath)
        {
            // "/docs/a.pdf" with prefix "user1" becomes the key "user1/docs/a.pdf"; with no prefix
            // it is just "docs/a.pdf".
            string p = (remotePath ?? "").Replace('\\', '/').TrimStart('/');
            if (!string.IsNullOrEmpty(_prefix)) return _prefix + "/" + p;
            return p;
        }

        public Task<(bool ok, string reason)> TestConnectionAsync(CancellationToken ct = default)
            => _access.TestAsync(string.IsNullOrEmpty(_prefix) ? "" : _prefix + "/", ct);

        /// <summary>Streams a local stream to S3. Returns the S3 ETag of the uploaded object.</summary>
        public async Task<string?> UploadAsync(string remotePath, Stream content, string? contentHash, CancellationToken ct = default)
        {
            // Length is known only for seekable streams; -1 tells the access layer that it is
            // unknown.
            long contentLength = content.CanSeek ? content.Length : -1L;

            return await _access.PutAsync(KeyFor(remotePath), content, contentLength, ct).ConfigureAwait(false);
        }

        /// <summary>The object's current S3 ETag, or null if it doesn't exist (HEAD).</summary>
        public Task<string?> GetEtagAsync(string remotePath, CancellationToken ct = default)
            => _access.HeadEtagAsync(KeyFor(remotePath), ct);

        /// <summary>Opens a stream over the remote object's content.</summary>
        public Task<Stream?> DownloadAsync(string remotePath, CancellationToken ct = default)
            => _access.GetAsync(KeyFor(remotePath), ct);

        public Task DeleteAsync(string remotePath, CancellationToken ct = default)
            => _access.DeleteAsync(KeyFor(remotePath), ct);

        public async Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string remoteFolder, CancellationToken ct = default)
        {
            var objs = await _access.ListAsync(KeyFor(remoteFolder), ct).ConfigureAwait(false);
            // Re-present without the namespace prefix, with a leading slash.
            if (string.IsNullOrEmpty(_prefix)) return objs;
            var list = new List<RemoteFileInfo>(objs.Count);
            string pre = _prefix + "/";
            foreach (var f in objs)
            {
                // The prefix is removed from Path in place, on the same objects the access layer
                // returned; keys outside the prefix keep their path unchanged.
                if (f.Path != null && f.Path.StartsWith(pre, StringComparison.Ordinal)) f.Path = "/" + f.Path.Substring(pre.Length);
                list.Add(f);
            }
            return list;
        }
        // Restore-from-another-device support: the device folders under a user's namespace.
        public Task<IReadOnlyList<string>> ListDeviceFolders(CancellationToken ct = default)
            => _access.ListFoldersAsync(string.IsNullOrEmpty(_prefix) ? "" : _prefix + "/", ct);

        public void Dispose() => (_access as IDisposable)?.Dispose();
    }
}
