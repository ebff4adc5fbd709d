using System;

namespace BraroVan.Document.Services.Share
{
    // One LAN peer seen via discovery.
    internal sealed class SharePeer
    {
        public string  Device;
        public string  User;
        public string  Machine;
        public string  Ip;
        public int     Port;          // share server port
        public DateTime LastSeenUtc;

        public string Endpoint { get { return "http://" + Ip + ":" + Port; } }
    }
}
