using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;

namespace BraroVan.Document.Services.Share
{
    // Ports and beacon targets for LAN sharing, read from share.json in the app data folder. Each
    // user profile has its own, so two copies on one machine can use their own ports and find each
    // other on loopback.
    internal sealed class ShareSettings
    {
        public int ServerPort { get; set; } = 41887;
        public int PresencePort { get; set; } = SharePresence.Port;
        // "host:port" addresses the presence beacon goes to. When unset: the LAN broadcast at the
        // presence port on Windows, where ShareNetworkSetup opens the firewall; elsewhere this
        // machine only.
        public List<string> BeaconTargets { get; set; }

        public static string SettingsPath => Path.Combine(ShareIdentity.AppDataDir, "share.json");

        public static ShareSettings Load()
        {
            try
            {
                if (File.Exists(SettingsPath))
                    return JsonSerializer.Deserialize<ShareSettings>(File.ReadAllText(SettingsPath),
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new ShareSettings();
            }
            catch { }
            return new ShareSettings();
        }

        public List<IPEndPoint> BeaconEndpoints()
        {
            var list = new List<IPEndPoint>();
            if (BeaconTargets == null || BeaconTargets.Count == 0)
            {
                var local = Environment.OSVersion.Platform == PlatformID.Win32NT ? IPAddress.Broadcast : IPAddress.Loopback;
                list.Add(new IPEndPoint(local, PresencePort));
                return list;
            }
            foreach (string t in BeaconTargets)
            {
                int colon = (t ?? "").LastIndexOf(':');
                if (colon > 0 && IPAddress.TryParse(t.Substring(0, colon), out var ip) && int.TryParse(t.Substring(colon + 1), out int port))
                    list.Add(new IPEndPoint(ip, port));
            }
            return list;
        }
    }
}
