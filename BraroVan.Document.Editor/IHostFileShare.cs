/*
 * Declares the host-side and connection-side contracts for sharing files between peer devices,
 * where shares are identified by a token. IHostFileShare, as its summary says, is made available
 * through HostServices.Register. It resolves, fetches and opens shared files locally.
 * IPeerShareService talks to online peers to send, fetch and push back file content.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    /// <summary>IEditor-side host service exposed via HostServices.Register.</summary>
    public interface IHostFileShare
    {
        SharedFileRef PickAndShareForChat(IWin32Window owner, string permission);
        SharedFileRef ShareFileForChat(int fileId, string permission);
        string ResolveLocalPath(SharedFileRef reference);
        bool OpenSharedFile(SharedFileRef reference, IWin32Window owner);  // download (when needed) and open in the corresponding plugin
        string ResolveLocalPathForToken(string token);     // 按 token 把共享文件拉到本地，返回路径
        bool OpenLocalFileReadOnly(string localPath, string displayName); // 以「只读预览」方式打开本地文件
        bool OpenSharedByToken(string senderDevice, string token);        // 以「只读预览」方式打开对方发来的共享文件
        void RecordIncomingShare(string senderDevice, string senderName, string token, string fileName, long size, string permission); // 登记收到的共享文件
        bool OpenOwnFileByToken(string token);
        bool OpenSharedByTokenOnly(string token);
    }

    /// <summary>IEditor-side channel into the connection plugin.</summary>
    public interface IPeerShareService
    {
        IReadOnlyList<PeerInfo> GetOnlinePeers();
        void SendFileToPeer(string peerDevice, SharedFileRef file, string note);
        string FetchSharedFileToTemp(string peerDevice, string token, string fileName);   // 按 token 把对方共享文件拉到本机临时目录，返回临时文件路径
        bool SaveSharedFileBack(string peerDevice, string token, string localPath);       // 把在本地保存过的「他人共享文件」的内容推回共享方
        string DiagnoseFetch(string peerDevice, string token);
        bool IsPeerOnline(string peerDevice);
    }

    public sealed class PeerInfo
    {
        public string Device { get; set; }
        public string User { get; set; }
        /// <summary>
        /// Shows the user name when there is one, and otherwise falls back to the device name.
        /// </summary>
        public override string ToString() { return string.IsNullOrEmpty(User) ? Device : User; }
    }

    /// <summary>
    /// Describes one shared file. Key holds the token that the token-based methods of both
    /// interfaces take.
    /// </summary>
    public sealed class SharedFileRef
    {
        public string Key { get; set; }    // share token
        public string FileName { get; set; }
        public long Size { get; set; }
        public string Permission { get; set; }
        public string SharedBy { get; set; }
        public string SharedByDevice { get; set; }
    }
}
