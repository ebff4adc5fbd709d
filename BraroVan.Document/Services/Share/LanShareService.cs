/*
 * Couples a ShareServer, which answers peers' requests for this desktop's shared files, with a
 * SharePresence roster of peers found on the LAN, behind one lazily created singleton. The server
 * is built with callbacks into this class that read T_File to resolve tokens, store incoming
 * notices in T_IncomingShare, delete revoked notices and snapshot history after a write-back.
 * Outbound calls find a peer's endpoint in the live roster first and fall back to the endpoint
 * stored with that peer's notice. They then block on ShareClient's async calls. Until Start or
 * EnsureReady runs, _presence is null and only the stored endpoints are used. Most failures are
 * swallowed and come back as null, false, 0 or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;

namespace BraroVan.Document.Services.Share
{
    /// <summary>
    /// Facade implementing the desktop's IPeerShareService over the LAN transport.
    /// </summary>
    internal sealed class LanShareService : IPeerShareService
    {
        /// <summary>
        /// Replaced on each StartServerLocked call. It can be non-null but not running, so callers
        /// check IsRunning before trusting its Port.
        /// </summary>
        private ShareServer _server;
        private SharePresence _presence;
        private bool _started;
        /// <summary>
        /// Static, so the one lock guards both singleton creation and the Start, Stop and
        /// EnsureReady sections.
        /// </summary>
        private static readonly object _gate = new object();
        private static LanShareService _instance;

        public static LanShareService Instance
        {
            // The lock makes concurrent first calls share one instance.
            get { lock (_gate) { return _instance ?? (_instance = new LanShareService()); } }
        }

        /// <summary>
        /// Downloads a peer's shared file into a temp folder. Returns the local path, or null on failure.
        /// </summary>
        public string FetchSharedFileToTemp(string peerDevice, string token, string fileName)
        {
            // Falls back to T_IncomingShare when the peer is not in the roster, or when presence
            // has not been started yet.
            string ep = _presence?.Find(peerDevice)?.Endpoint ?? LookupEndpoint(peerDevice, token);
            if (string.IsNullOrEmpty(ep)) return null;

            try
            {
                string dir = Path.Combine(Path.GetTempPath(), "skywalker-shared");
                Directory.CreateDirectory(dir);
                // Prefixes the name with the first 8 hex characters of a new GUID, so two
                // downloads of "report.docx" land as different files, for example
                // "3f9a1c0b_report.docx".
                string dest = Path.Combine(dir, Guid.NewGuid().ToString("N").Substring(0, 8) + "_" + MakeSafe(fileName));
                // Blocks the calling thread for the whole download, which ShareClient's file
                // client bounds at 10 minutes.
                bool ok = ShareClient.FetchFileAsync(ep, token, dest).GetAwaiter().GetResult();
                return ok ? dest : null;
            }
            catch { return null; }
        }

        /// <summary>Raised whenever T_IncomingShare gains or loses a row.</summary>
        public event EventHandler IncomingShareRecorded;

        // Raised with the local file id after a peer has written a shared file back.
        public event EventHandler<int> SharedFileWrittenBack;

        public void Start()
        {
            lock (_gate)
            {
                // A second Start is a no-op until Stop clears _started.
                if (_started) return;
                StartServerLocked();
                // Advertises the port the server actually bound. If the server did not start, it
                // falls back to the configured port.
                _presence = new SharePresence(_server != null && _server.IsRunning ? _server.Port : ShareSettings.Load().ServerPort);
                _presence.Start();
                _started = true;
            }
        }

        /// <summary>
        /// Call from an interactive point (an open dialog) to offer the one-time admin network
        /// setup and then bring the server up if it isn't. Never at app startup.
        /// </summary>
        public void EnsureReady(System.Windows.Forms.IWin32Window owner)
        {
            // The setup dialog runs before the lock is taken, so a modal prompt never holds _gate.
            ShareNetworkSetup.EnsureInteractive(owner);
            lock (_gate)
            {
                // Unlike Start, this retries a server that is missing or stopped even after Start
                // has run. It does not set _started.
                if (_server == null || !_server.IsRunning) StartServerLocked();
                if (_presence == null)
                {
                    _presence = new SharePresence(_server != null && _server.IsRunning ? _server.Port : ShareSettings.Load().ServerPort);
                    _presence.Start();
                }
            }
        }

        private void StartServerLocked()
        {
            try
            {
                // These delegates are the server's only path into the database. The two history
                // lambdas wrap static helpers keyed by token.
                _server = new ShareServer(ResolveToken, ResolveWritablePath, RecordNotice, RevokeReference, OnWriteBack,
                                          token => HistoryJsonForToken(token), (token, name) => HistoryFileForToken(token, name));
                // Exceptions are discarded. If the constructor throws, _server keeps its previous
                // value.
                _server.Start(ShareSettings.Load().ServerPort);
            }
            catch (Exception) { }
        }

        public void Stop()
        {
            lock (_gate)
            {
                // Each Stop is wrapped separately, so a throw from presence still lets the server
                // stop.
                try { _presence?.Stop(); }  catch { }
                try { _server?.Stop(); }    catch { }
                _started = false;
            }
        }

        public IReadOnlyList<PeerInfo> GetOnlinePeers()
        {
            var list = new List<PeerInfo>();
            // Null before presence starts, which yields an empty list.
            var roster = _presence?.GetRoster();
            if (roster != null)
                foreach (var p in roster)
                {
                    string user = p.User;
                    // A peer with User "User" and Machine "DESK1" is listed as "User (DESK1)".
                    // Device stays the key.
                    if (!string.IsNullOrEmpty(p.Machine)) user = user + " (" + p.Machine + ")";
                    list.Add(new PeerInfo { Device = p.Device, User = user });
                }
            return list;
        }

        public bool IsPeerOnline(string peerDevice)
        {
            // Only the live roster counts. A stored endpoint in T_IncomingShare does not make a
            // peer online.
            return _presence?.Find(peerDevice) != null;
        }

        /// <summary>
        /// Tell every online peer to retire the named share. Fire-and-forget, and each call
        /// is bounded by ShareClient's 6s timeout. An unreachable peer misses the revoke.
        /// </summary>
        public void BroadcastRevoke(string token)
        {
            if (string.IsNullOrEmpty(token)) return;
            // Read once, so every task sends the same sender id.
            string me = ShareIdentity.Device;
            var roster = _presence?.GetRoster();
            if (roster == null) return;
            foreach (var p in roster)
            {
                // Copied into a local so each lambda captures its own peer's endpoint.
                string ep = p.Endpoint;
                // Not awaited; the result and any failure are ignored.
                Task.Run(() => ShareClient.SendRevokeAsync(ep, me, token));
            }
        }

        // A sender has taken the share back, so its notice row is dropped.
        private void RevokeReference(string senderDevice, string token)
        {
            // Both values are required because the DELETE matches on the pair.
            if (string.IsNullOrEmpty(senderDevice) || string.IsNullOrEmpty(token)) return;
            try
            {
                Db.ExecuteNonQuery(
                    "DELETE FROM T_IncomingShare WHERE SenderDevice = @dev AND Token = @tok",
                    ("dev", senderDevice), ("tok", token));
                // Raised even when no row matched. The inner try keeps a failing handler from
                // being swallowed as a delete failure.
                try { IncomingShareRecorded?.Invoke(this, EventArgs.Empty); } catch { }
            }
            catch (Exception) { }
        }

        // ---------- Outbound (this desktop shares a file) ----------

        public void SendFileToPeer(string peerDevice, SharedFileRef file, string note)
        {
            if (file == null) return;
            var peer = _presence?.Find(peerDevice);
            // Offline peers are skipped silently; unlike the fetch paths, there is no fallback to
            // a stored endpoint.
            if (peer == null) return;

            // The notice carries only the port, not a full endpoint. SenderEndpoint is left unset
            // here.
            var notice = new ShareNotice
            {
                SenderDevice = ShareIdentity.Device,
                SenderName = ShareIdentity.User,
                Token = file.Key,
                FileName = file.FileName,
                Size = file.Size,
                Permission = file.Permission,
                SenderPort = _server != null && _server.IsRunning ? _server.Port : ShareSettings.Load().ServerPort,
            };
            string endpoint = peer.Endpoint;
            // Fire-and-forget, so the caller cannot learn whether the peer accepted the notice.
            Task.Run(() => ShareClient.SendNotifyAsync(endpoint, notice));
        }

        // Explains why a fetch failed: no known address, host unreachable, share not found,
        // or reachable after all.
        public string DiagnoseFetch(string peerDevice, string token)
        {
            string ep = _presence?.Find(peerDevice)?.Endpoint ?? LookupEndpoint(peerDevice, token);
            // The checks run in order: no address, no ping answer, 404, 200, then anything else. A
            // 401, for example, falls through to the unknown-status message with 401 in it.
            if (string.IsNullOrEmpty(ep)) return BraroVan.Document.Properties.Strings.ShareDiag_NoAddress;

            // Blocks for the ping and then the file request, each bounded by the 6-second control
            // client.
            var (reachable, status, reason) = ShareClient.ProbeAsync(ep, token).GetAwaiter().GetResult();
            if (!reachable) return string.Format(BraroVan.Document.Properties.Strings.ShareDiag_Unreachable_Format, ep, reason);
            if (status == 404) return BraroVan.Document.Properties.Strings.ShareDiag_NotFound;
            if (status == 200) return BraroVan.Document.Properties.Strings.ShareDiag_ReachableRetry;
            return string.Format(BraroVan.Document.Properties.Strings.ShareDiag_Unknown_Format, status, reason ?? "");
        }

        public bool SaveSharedFileBack(string peerDevice, string token, string localPath)
        {
            string ep = _presence?.Find(peerDevice)?.Endpoint ?? LookupEndpoint(peerDevice, token);
            if (string.IsNullOrEmpty(ep)) return false;
            // The display name goes as the editor, and the owner passes it on to its history
            // snapshot.
            try { return ShareClient.UploadFileAsync(ep, token, localPath, ShareIdentity.User).GetAwaiter().GetResult(); }
            catch { return false; }
        }

        // ---------- Remote history ----------
        //
        // Reads the snapshots that live on the OWNER's disk.

        public List<FileHistory.Version> GetRemoteHistory(string peerDevice, string token)
        {
            string ep = _presence?.Find(peerDevice)?.Endpoint ?? LookupEndpoint(peerDevice, token);
            // No address, a failed request and a parse exception all return an empty list, so
            // callers cannot tell them apart.
            if (string.IsNullOrEmpty(ep)) return new List<FileHistory.Version>();
            try
            {
                string json = ShareClient.FetchHistoryAsync(ep, token).GetAwaiter().GetResult();
                // FetchHistoryAsync returns null on any non-2xx, which also maps to an empty list.
                return json == null ? new List<FileHistory.Version>() : FileHistory.ParseJson(json);
            }
            catch { return new List<FileHistory.Version>(); }
        }

        public string FetchRemoteVersionToTemp(string peerDevice, string token, string versionName, string fileName)
        {
            string ep = _presence?.Find(peerDevice)?.Endpoint ?? LookupEndpoint(peerDevice, token);
            if (string.IsNullOrEmpty(ep)) return null;
            try
            {
                string dir = Path.Combine(Path.GetTempPath(), "skywalker-shared");
                Directory.CreateDirectory(dir);
                // Uses the same naming scheme as FetchSharedFileToTemp, so a version download
                // never overwrites the live copy.
                string dest = Path.Combine(dir, Guid.NewGuid().ToString("N").Substring(0, 8) + "_" + MakeSafe(fileName));
                bool ok = ShareClient.FetchHistoryFileAsync(ep, token, versionName, dest).GetAwaiter().GetResult();
                return ok ? dest : null;
            }
            catch { return null; }
        }

        // Token → local file id, via T_File.ShareToken. 0 if it isn't a shared file.
        private static int FileIdForToken(string token)
        {
            // 0 is the "not shared" value; callers treat only ids above 0 as real.
            if (string.IsNullOrEmpty(token)) return 0;
            try
            {
                // Unlike ResolveToken, this does not filter soft-deleted rows, so history stays
                // reachable for a deleted file.
                DataTable dt = Db.GetDataTable("SELECT FileId FROM T_File WHERE ShareToken = @tok LIMIT 1", ("tok", token));
                if (dt != null && dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0]["FileId"]);
            }
            catch { }
            return 0;
        }

        private static string HistoryJsonForToken(string token)
        {
            int id = FileIdForToken(token);
            // Null when the token maps to no file.
            return id > 0 ? FileHistory.ToJson(id) : null;
        }

        private static string HistoryFileForToken(string token, string name)
        {
            int id = FileIdForToken(token);
            return id > 0 ? FileHistory.GetVersionFile(id, name) : null;
        }

        private static string LookupEndpoint(string device, string token)
        {
            try
            {
                // Reads the endpoint that RecordNotice stored from the incoming notice.
                var dt = Db.GetDataTable(
                    "SELECT SenderEndpoint FROM T_IncomingShare WHERE SenderDevice = @dev AND Token = @tok LIMIT 1",
                    ("dev", device), ("tok", token));
                if (dt != null && dt.Rows.Count > 0)
                {
                    string ep = Convert.ToString(dt.Rows[0]["SenderEndpoint"]);
                    // An empty stored endpoint is treated the same as no row.
                    if (!string.IsNullOrEmpty(ep)) return ep;
                }
            }
            catch { }
            return null;
        }

        // ---------- Server data plumbing ----------

        /// <summary>Resolves a share token to the owner's current document file (a disk path), best-effort.</summary>
        private static string ResolveToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            try
            {
                // A row counts as live when DeletedAt is NULL or an empty string.
                var dt = Db.GetDataTable(
                         "SELECT FilePath FROM T_File WHERE ShareToken = @tok AND (DeletedAt IS NULL OR DeletedAt = '') LIMIT 1",
                         ("tok", token));
                if (dt != null && dt.Rows.Count > 0)
                {
                    string path = Convert.ToString(dt.Rows[0]["FilePath"]);
                    // Try the resolved full path first, then the stored path as it is.
                    string full = DocNodeData.GetFullPath(path);
                    // Tries the resolved full path first. A path is returned only if the file
                    // exists on disk right now.
                    if (!string.IsNullOrEmpty(full) && System.IO.File.Exists(full)) return full;
                    if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path)) return path;
                }
            }
            catch { }
            // Null covers unknown tokens, deleted rows, missing files and database errors alike.
            return null;
        }

        /// <summary>
        /// After a peer writes a shared file back, snapshots the owner's file into FileHistory
        /// and raises SharedFileWrittenBack.
        /// </summary>
        private void OnWriteBack(string token, string editor)
        {
            if (string.IsNullOrEmpty(token)) return;
            try
            {
                var dt = Db.GetDataTable(
                    "SELECT FileId, FilePath FROM T_File WHERE ShareToken = @tok LIMIT 1", ("tok", token));
                // No matching row means no snapshot and no event.
                if (dt == null || dt.Rows.Count == 0) return;

                int fileId = Convert.ToInt32(dt.Rows[0]["FileId"]);
                if (fileId <= 0) return;

                string raw = Convert.ToString(dt.Rows[0]["FilePath"]);
                string full = DocNodeData.GetFullPath(raw);

                // A blank editor is recorded as "(remote)".
                FileHistory.Snapshot(fileId, full, string.IsNullOrWhiteSpace(editor) ? "(remote)" : editor);
                // Raised only after Snapshot returns without throwing. The argument is the local
                // FileId.
                SharedFileWrittenBack?.Invoke(this, fileId);
            }
            catch (Exception) { }
        }

        /// <summary>Returns the owner's local path ONLY if the token is readwrite; null otherwise (401).</summary>
        private static string ResolveWritablePath(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            try
            {
                var dt = Db.GetDataTable(
                         "SELECT FilePath, SharePermission FROM T_File WHERE ShareToken = @tok AND (DeletedAt IS NULL OR DeletedAt = '') LIMIT 1",
                         ("tok", token));
                if (dt != null && dt.Rows.Count > 0)
                {
                    string perm = Convert.ToString(dt.Rows[0]["SharePermission"]);
                    // Compared case-insensitively. "read", an empty value or null all refuse
                    // writing.
                    if (!string.Equals(perm, "readwrite", StringComparison.OrdinalIgnoreCase)) return null;
                    string raw = Convert.ToString(dt.Rows[0]["FilePath"]);
                    string full = DocNodeData.GetFullPath(raw);
                    // Unlike ResolveToken, this does not check that the file exists, and falls
                    // back to the raw stored path when resolution yields nothing.
                    return string.IsNullOrEmpty(full) ? raw : full;
                }
            }
            catch { }
            return null;
        }

        private void RecordNotice(ShareNotice n)
        {
            if (n == null) return;
            try
            {
                // With INSERT OR REPLACE, a notice that conflicts with a unique constraint of
                // T_IncomingShare overwrites the earlier row instead of failing. A negative size
                // is stored as 0, and SharedAt is the receive time in round-trip UTC format.
                Db.ExecuteNonQuery(
                    "INSERT OR REPLACE INTO T_IncomingShare " +
                    "(SenderDevice, SenderName, Token, FileName, Size, Permission, SharedAt, SenderEndpoint) " +
                    "VALUES (@dev, @name, @tok, @file, @size, @perm, @at, @ep)",
                    ("dev", n.SenderDevice),
                    ("name", n.SenderName),
                    ("tok", n.Token),
                    ("file", n.FileName),
                    ("size", n.Size > 0 ? n.Size : 0L),
                    ("perm", n.Permission),
                    ("at", DateTime.UtcNow.ToString("o")),
                    ("ep", n.SenderEndpoint));
                // Only reached when the insert did not throw.
                try { IncomingShareRecorded?.Invoke(this, EventArgs.Empty); } catch { }
            }
            catch (Exception) { }
        }

        private static string MakeSafe(string name)
        {
            // A null or blank name becomes "shared-file".
            if (string.IsNullOrWhiteSpace(name)) return "shared-file";
            // Replaces each character the platform forbids in file names with "_". On Windows,
            // "a/b:c.txt" becomes "a_b_c.txt".
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }
    }
}
