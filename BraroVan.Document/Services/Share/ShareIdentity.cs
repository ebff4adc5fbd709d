using System;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using BraroVan.Document.Editor;

namespace BraroVan.Document.Services.Share
{
    // Device and user identity for LAN sharing. The device id is a random id persisted
    // in the app data folder and tied to this machine.
    internal static class ShareIdentity
    {
        private const string IdentityFile = "share-identity.json";
        private static readonly object _gate = new object();
        private static string _device;

        public static string AppDataDir
        {
            // The folder is created on every access, so callers can write into it without
            // checking.
            get
            { string d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarriRex"); Directory.CreateDirectory(d); return d; }
        }

        public static string DisplayNamePath
        {
            get { return Path.Combine(AppDataDir, "display-name.txt"); }
        }

        // ---------- Display name ----------
        //
        // Empty when none is set. There is no account-name fallback here; User does that.
        public static string DisplayName
        {
            // Any read error yields "", the same as no name set.
            get { try { string n = DisplayNamePath; return File.Exists(n) ? File.ReadAllText(n).Trim() : ""; } catch { return ""; } }
            set { try { File.WriteAllText(DisplayNamePath, (value ?? "").Trim()); } catch { } }
        }

        // What to SHOW a user. Falls back to the account name so a sharer always has
        // a label to display; never feed this into the identity.
        public static string User
        {
            get
            {
                string n = DisplayName;                    // local override, per device
                if (!string.IsNullOrWhiteSpace(n)) return n;

                // The fallback order is display name, then the app's user name, then the OS
                // account, then the literal "User".
                string u = DocNodeData.UserName;

                if (string.IsNullOrWhiteSpace(u)) u = Environment.UserName;
                return !string.IsNullOrWhiteSpace(u) ? u.Trim() : "User";
            }
        }

        public static string Machine { get { return Environment.MachineName; } }

        // Loaded once, then cached.
        public static string Device
        {
            // The value is cached for the process. LoadOrCreate never returns null, so it runs
            // only once.
            get { lock (_gate) { return _device ?? (_device = LoadOrCreate()); } }
        }

        private static string LoadOrCreate()
        {
            // One identity per machine and account.
            string path = Path.Combine(AppDataDir, IdentityFile);

            try
            {
                if (File.Exists(path))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        var root = doc.RootElement;
                        // A value that isn't a string throws, and the catch below then issues a
                        // fresh id.
                        string dev = root.TryGetProperty("device", out var d) ? d.GetString() : null;
                        string machine = root.TryGetProperty("machine", out var m) ? m.GetString() : null;

                        // A roaming user profile can carry one account across computers; a copied
                        // profile must not keep identifying as another computer, so it claims a new id.
                        bool foreignMachine = !string.IsNullOrWhiteSpace(machine) &&
                            !string.Equals(machine, Machine, StringComparison.OrdinalIgnoreCase);
                        // An unreadable or malformed file also falls through to a fresh id, which
                        // changes the device identity that peers know.
                        if (!string.IsNullOrWhiteSpace(dev) && !foreignMachine)
                        {
                            if (string.IsNullOrEmpty(machine)) Persist(path, dev); // adopt a pre-machine-aware file
                            return dev;
                        }
                    }
                }
            }
            catch { }

            // 32 hex digits with no hyphens.
            string fresh = Guid.NewGuid().ToString("N");
            Persist(path, fresh);
            return fresh;
        }

        private static void Persist(string path, string device)
        {
            try
            {
                // `machine` is purely a local marker for the roaming-profile check in LoadOrCreate.
                string m = (Machine ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
                // If this write fails, the id holds for this run only, and the next start creates
                // another one.
                File.WriteAllText(path, "{\"device\":\"" + device + "\",\"machine\":\"" + m + "\"}");
            }
            catch { }
        }
    }
}
