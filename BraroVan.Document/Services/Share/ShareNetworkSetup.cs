using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BraroVan.Document.Services.Share
{
    internal static class ShareNetworkSetup
    {
        // Share server (TCP) and presence (UDP) ports.
        private const int Tcp = 41887;
        private const int Udp = 41886; // SharePresence.Port

        /// <summary>
        /// Marks a completed setup, after which it is no longer offered.
        /// </summary>
        private static string MarkerPath
        {
            // Changing this file name makes every install offer the setup again.
            get { return Path.Combine(ShareIdentity.AppDataDir, "share-netsetup-v1.done"); }
        }

        // netsh and UAC exist only on Windows; elsewhere there is nothing to set up.
        public static bool AlreadyConfigured
        {
            // Non-Windows counts as configured, so the prompt never appears there.
            get { return File.Exists(MarkerPath) || Environment.OSVersion.Platform != PlatformID.Win32NT; }
        }

        /// <summary>
        /// Call from an interactive point (an open dialog). No-op once the setup has been done.
        /// </summary>
        public static void EnsureInteractive(IWin32Window owner)
        {
            if (AlreadyConfigured) return;

            DialogResult r = MessageBox.Show(owner,
                BraroVan.Document.Properties.Strings.ShareNetSetup_Prompt,
                BraroVan.Document.Properties.Strings.ShareNetSetup_Title,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (r != DialogResult.Yes) return; // declined: nothing is marked, so it's offered again

            // The marker is written only after elevation started. If writing it fails, the setup
            // is offered again.
            if (RunElevated())
            {
                try { File.WriteAllText(MarkerPath, DateTime.UtcNow.ToString("o")); } catch { }
            }
            else
            {
                MessageBox.Show(owner,
                    BraroVan.Document.Properties.Strings.ShareNetSetup_Failed,
                    BraroVan.Document.Properties.Strings.ShareNetSetup_Title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        // ShellExecute with verb "runas" triggers the standard Windows UAC prompt.
        // One combined command file — a single prompt, not one per command.
        private static bool RunElevated()
        {
            // A unique name keeps concurrent runs apart; the file is deleted in the finally block.
            string cmd = Path.Combine(Path.GetTempPath(), "skyshare-netsetup-" + Guid.NewGuid().ToString("N") + ".cmd");

            var sb = new StringBuilder();
            sb.AppendLine("@echo off");
            // The URL reservation lets the server listen on the TCP port without admin rights.
            sb.AppendLine("netsh http add urlacl url=http://+:" + Tcp + "/ sddl=D:(A;;GX;;;WD)");
            // Drop the pre-rename "SkyWalker" rules too, then replace the current ones.
            sb.AppendLine("netsh advfirewall firewall delete rule name=\"SkyWalker Share (TCP in)\"");
            sb.AppendLine("netsh advfirewall firewall delete rule name=\"SkyWalker Share (UDP in)\"");
            // Each rule is deleted before it is added, so repeated runs don't stack duplicate
            // rules.
            sb.AppendLine("netsh advfirewall firewall delete rule name=\"GarriRex Share (TCP in)\"");
            sb.AppendLine("netsh advfirewall firewall add rule name=\"GarriRex Share (TCP in)\" dir=in action=allow protocol=TCP localport=" + Tcp + " profile=any");
            sb.AppendLine("netsh advfirewall firewall delete rule name=\"GarriRex Share (UDP in)\"");
            sb.AppendLine("netsh advfirewall firewall add rule name=\"GarriRex Share (UDP in)\" dir=in action=allow protocol=UDP localport=" + Udp + " profile=any");
            // Always exit 0; the exit code is not used.
            sb.AppendLine("exit /b 0");

            try { File.WriteAllText(cmd, sb.ToString()); }
            catch { return false; }

            var psi = new ProcessStartInfo
            {
                FileName = cmd,
                Verb = "runas",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };
            try
            {
                Process p = Process.Start(psi);
                if (p == null) return false;
                // Waits up to 30 s. A script still running after that is still reported as
                // success.
                p.WaitForExit(30000);
                // Only a refused or failed elevation counts as failure.
                return true;
            }
            catch (System.ComponentModel.Win32Exception) { return false; }
            catch (Exception) { return false; }
            finally { try { File.Delete(cmd); } catch { } }
        }
    }
}
