using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace BraroVan.Document.Services.Share
{
    // LAN discovery: a small UDP beacon (device, user, machine, share port) sent every few seconds
    // to the targets in ShareSettings, and a roster of the peers heard from recently.
    internal sealed class SharePresence
    {
        public const int Port = 41886;
        private const int BeaconMs = 3000;
        private static readonly TimeSpan Stale = TimeSpan.FromSeconds(15);

        private readonly int _sharePort;
        private readonly Dictionary<string, SharePeer> _peers = new Dictionary<string, SharePeer>(StringComparer.OrdinalIgnoreCase);
        private UdpClient _udp;
        private System.Threading.Timer _beacon;
        private List<IPEndPoint> _targets;

        public SharePresence(int sharePort) { _sharePort = sharePort; }

        public void Start()
        {
            var settings = ShareSettings.Load();
            _targets = settings.BeaconEndpoints();
            var udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, settings.PresencePort));
            udp.EnableBroadcast = true;
            _udp = udp;
            new Thread(() => Receive(udp)) { IsBackground = true, Name = "SharePresence" }.Start();
            _beacon = new System.Threading.Timer(_ => SendBeacon(), null, 0, BeaconMs);
        }

        public void Stop()
        {
            try { _beacon?.Dispose(); } catch { }
            try { _udp?.Close(); } catch { }
            _beacon = null; _udp = null;
        }

        // The peer's latest sighting, or null when it hasn't been heard from lately.
        public SharePeer Find(string device)
        {
            if (string.IsNullOrEmpty(device)) return null;
            lock (_peers)
                return _peers.TryGetValue(device, out var p) && DateTime.UtcNow - p.LastSeenUtc < Stale ? p : null;
        }

        public List<SharePeer> GetRoster()
        {
            lock (_peers)
            {
                foreach (var k in _peers.Where(kv => DateTime.UtcNow - kv.Value.LastSeenUtc >= Stale).Select(kv => kv.Key).ToList())
                    _peers.Remove(k);
                return _peers.Values.ToList();
            }
        }

        private void SendBeacon()
        {
            var udp = _udp;
            if (udp == null) return;
            byte[] b = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["device"] = ShareIdentity.Device, ["user"] = ShareIdentity.User, ["machine"] = ShareIdentity.Machine, ["port"] = _sharePort,
            }));
            foreach (var t in _targets)
            {
                try { udp.Send(b, b.Length, t); } catch { }
            }
        }

        private void Receive(UdpClient udp)
        {
            string me = ShareIdentity.Device;
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] b = udp.Receive(ref from);
                    using (var doc = JsonDocument.Parse(b))
                    {
                        var j = doc.RootElement;
                        string device = j.GetProperty("device").GetString();
                        if (string.IsNullOrEmpty(device) || string.Equals(device, me, StringComparison.OrdinalIgnoreCase)) continue;
                        var peer = new SharePeer
                        {
                            Device = device, User = j.GetProperty("user").GetString(), Machine = j.GetProperty("machine").GetString(),
                            Ip = from.Address.ToString(), Port = j.GetProperty("port").GetInt32(), LastSeenUtc = DateTime.UtcNow,
                        };
                        lock (_peers) _peers[device] = peer;
                    }
                }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (_udp != udp) return; }
                catch (Exception) { }
            }
        }
    }
}
