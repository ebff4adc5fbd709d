#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVan.Document.Services.Sync
{
    /// <summary>
    /// Sync target on a local or mounted folder (a NAS share, a synced drive): remote paths map to
    /// files below <c>endpoint/rootPath</c>. Share metadata lives beside each file as a
    /// <c>.skyshare</c> sidecar. The etag is the file's write time and length, so any change made
    /// by another device through the folder shows up as a new etag.
    /// </summary>
    public sealed class FolderSyncProvider : ISyncProvider, ISyncMetadataStore, ISyncPullSource
    {
        private const string MetaSuffix = ".skyshare";
        private const string TempSuffix = ".sync-part";
        private readonly string _endpoint;
        private readonly string _root;

        /// <param name="endpoint">The parent folder (drive root or mount point).</param>
        /// <param name="rootPath">The account's folder inside it; empty means the endpoint itself.</param>
        public FolderSyncProvider(string endpoint, string rootPath)
        {
            _endpoint = (endpoint ?? "").Trim();
            _root = Path.Combine(_endpoint, (rootPath ?? "").Trim().Trim('/', '\\'));
        }

        private string Full(string remotePath)
            => Path.Combine(_root, (remotePath ?? "").Replace('\\', '/').Trim('/').Replace('/', Path.DirectorySeparatorChar));

        private static string Etag(FileInfo f) => f.LastWriteTimeUtc.Ticks.ToString("x") + "-" + f.Length.ToString("x");

        public Task<(bool ok, string reason)> TestConnectionAsync(CancellationToken ct = default)
        {
            try
            {
                if (!Directory.Exists(_endpoint)) return Task.FromResult((false, "Folder not found: " + _endpoint));
                // Writing and removing a probe file proves the folder is writable, not just visible.
                Directory.CreateDirectory(_root);
                string probe = Path.Combine(_root, "." + Guid.NewGuid().ToString("N") + TempSuffix);
                File.WriteAllText(probe, "probe");
                File.Delete(probe);
                return Task.FromResult((true, "Folder is writable: " + _root));
            }
            catch (Exception ex) { return Task.FromResult((false, ex.GetBaseException().Message)); }
        }

        public async Task<string> UploadAsync(string remotePath, Stream content, string contentHash, CancellationToken ct = default)
        {
            string target = Full(remotePath);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            // Written beside the target and then swapped in, so a reader never sees half a file.
            string tmp = target + TempSuffix;
            using (var fs = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                await content.CopyToAsync(fs, 81920, ct).ConfigureAwait(false);
            if (File.Exists(target)) File.Delete(target);
            File.Move(tmp, target);
            return Etag(new FileInfo(target));
        }

        public Task<string?> GetEtagAsync(string remotePath, CancellationToken ct = default)
        {
            var f = new FileInfo(Full(remotePath));
            return Task.FromResult(f.Exists ? Etag(f) : null);
        }

        public Task<Stream?> DownloadAsync(string remotePath, CancellationToken ct = default)
        {
            string p = Full(remotePath);
            return Task.FromResult<Stream?>(File.Exists(p) ? new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : null);
        }

        public Task DeleteAsync(string remotePath, CancellationToken ct = default)
        {
            string p = Full(remotePath);
            if (File.Exists(p)) File.Delete(p);
            if (File.Exists(p + MetaSuffix)) File.Delete(p + MetaSuffix);
            return Task.CompletedTask;
        }

        public Task<IReadOnlyList<RemoteFileInfo>> ListAsync(string remoteFolder, CancellationToken ct = default)
        {
            var list = new List<RemoteFileInfo>();
            string folder = "/" + (remoteFolder ?? "").Replace('\\', '/').Trim('/');
            string prefix = folder == "/" ? "/" : folder + "/";
            var dir = new DirectoryInfo(Full(folder));
            if (!dir.Exists) return Task.FromResult<IReadOnlyList<RemoteFileInfo>>(list);
            foreach (var d in dir.GetDirectories())
                list.Add(new RemoteFileInfo { Name = d.Name, Path = prefix + d.Name, IsDirectory = true, LastModifiedUtc = d.LastWriteTimeUtc });
            foreach (var f in dir.GetFiles())
            {
                // Sidecars and half-written uploads are not files of the mirror.
                if (f.Name.EndsWith(MetaSuffix, StringComparison.OrdinalIgnoreCase) || f.Name.EndsWith(TempSuffix, StringComparison.OrdinalIgnoreCase)) continue;
                list.Add(new RemoteFileInfo { Name = f.Name, Path = prefix + f.Name, Size = f.Length, ETag = Etag(f), LastModifiedUtc = f.LastWriteTimeUtc });
            }
            return Task.FromResult<IReadOnlyList<RemoteFileInfo>>(list);
        }

        public Task WriteMetadataAsync(string remotePath, string json, CancellationToken ct = default)
        {
            string p = Full(remotePath) + MetaSuffix;
            Directory.CreateDirectory(Path.GetDirectoryName(p)!);
            File.WriteAllText(p, json ?? "", Encoding.UTF8);
            return Task.CompletedTask;
        }

        public Task<string?> ReadMetadataAsync(string remotePath, CancellationToken ct = default)
        {
            string p = Full(remotePath) + MetaSuffix;
            return Task.FromResult(File.Exists(p) ? File.ReadAllText(p, Encoding.UTF8) : null);
        }
    }
}
