using System.Net;
using System.Net.Sockets;
using BraroVan.Document.Services.Share;
using Xunit;

namespace BraroVan.Tests;

public class ShareTests
{
    [Fact]
    public async Task ShareServerAndClient_NotifyFetchSaveBackAndRevokeOnLoopback()
    {
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N"))).FullName;
        string owned = Path.Combine(dir, "notes.txt"), readOnly = Path.Combine(dir, "ro.txt"), copy = Path.Combine(dir, "copy.txt");
        File.WriteAllText(owned, "v1");
        File.WriteAllText(readOnly, "keep");
        ShareNotice notice = null;
        string wroteBack = null, revoked = null;
        // Only "rw" maps to a writable path, so an upload under "ro" is refused while "ro" still
        // resolves for reading. The last callback answers null for any version.
        var server = new ShareServer(t => t == "rw" ? owned : t == "ro" ? readOnly : null, t => t == "rw" ? owned : null,
            n => notice = n, (dev, t) => revoked = dev + ":" + t, (t, editor) => wroteBack = t + ":" + editor,
            t => t == "rw" ? "[]" : null, (t, v) => null);
        // An unused loopback port, picked the same way as StandInServerFixture.FreePort.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        server.Start(port);
        string ep = "http://127.0.0.1:" + port;
        try
        {
            Assert.True(await ShareClient.SendNotifyAsync(ep, new ShareNotice { SenderDevice = "devA", SenderName = "Ann", Token = "rw", FileName = "notes.txt", Size = 2, Permission = "readwrite", SenderPort = 4711 }));
            // The sender's endpoint is built from the loopback address and the SenderPort in the
            // notice, not from the port the notice arrived on.
            Assert.Equal("http://127.0.0.1:4711", notice.SenderEndpoint);
            Assert.Equal("notes.txt", notice.FileName);

            Assert.True(await ShareClient.FetchFileAsync(ep, "rw", copy));
            Assert.Equal("v1", File.ReadAllText(copy));
            // An unknown token answers 404.
            Assert.Equal(404, (await ShareClient.ProbeAsync(ep, "gone")).status);

            File.WriteAllText(copy, "v2 from Bob");
            Assert.True(await ShareClient.UploadFileAsync(ep, "rw", copy, "Bob"));
            Assert.Equal("v2 from Bob", File.ReadAllText(owned));
            Assert.Equal("rw:Bob", wroteBack);
            Assert.False(await ShareClient.UploadFileAsync(ep, "ro", copy, "Bob"));
            Assert.Equal("keep", File.ReadAllText(readOnly));

            Assert.Equal("[]", await ShareClient.FetchHistoryAsync(ep, "rw"));
            Assert.True(await ShareClient.SendRevokeAsync(ep, "devA", "rw"));
            Assert.Equal("devA:rw", revoked);

            // With the history full, the oldest version is still the one restored.
            int fileId = new Random().Next(100000, int.MaxValue);
            // 30 snapshots 2 ms apart, so each has its own time. The last entry of List is the
            // oldest, "v0". A random large fileId keeps this history apart from other runs.
            for (int i = 0; i < 30; i++) { File.WriteAllText(owned, "v" + i); FileHistory.Snapshot(fileId, owned, "Ann"); Thread.Sleep(2); }
            Assert.True(FileHistory.Restore(fileId, FileHistory.List(fileId).Last(), owned, "Ann"));
            Assert.Equal("v0", File.ReadAllText(owned));
        }
        finally { server.Stop(); }
    }
}
