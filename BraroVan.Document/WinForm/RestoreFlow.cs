using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BraroVan.Document.Services;
using BraroVan.Document.Services.Sync;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Restore from backup, step by step: pick whose backup (when the account holds several
    /// devices), pick the folder to restore into, download with progress, then offer the restart
    /// that promotes the staged database.
    /// </summary>
    internal static class RestoreFlow
    {
        private const string Title = "Restore from backup";

        /// <summary>
        /// The flow ends quietly when any picker or folder dialog is cancelled. The restart is
        /// offered only after a successful restore, and only if the user agrees.
        /// </summary>
        public static async Task RunInteractive(IWin32Window owner, string sourceLabel)
        {
            var account = SyncWorker.GetAccountProvider();
            if (account == null)
            {
                MessageBox.Show(owner, "No active backup provider — set one up in Online sync (tick 'active' + Save).", Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Device folders exist only where the backup keeps one folder per device (S3); the other
            // providers hold this device's files directly.
            ISyncProvider provider = SyncWorker.GetActiveProvider();
            // With no device folders, the active provider from above is used unchanged.
            var devices = await RestoreService.ListDevicesAsync(account, CancellationToken.None);
            if (devices.Count > 0)
            {
                int pick = PickDevice(owner, devices);
                if (pick < 0) return;
                provider = SyncWorker.GetDeviceProvider(devices[pick]);
            }

            string folder;
            using (var dlg = new FolderBrowserDialog { Description = "Choose an empty folder to restore " + sourceLabel + " into." })
            {
                // A cancelled dialog or an empty path ends the flow before anything is downloaded.
                if (dlg.ShowDialog(owner) != DialogResult.OK || string.IsNullOrEmpty(dlg.SelectedPath)) return;
                folder = dlg.SelectedPath;
            }

            var bar = new ProgressBar { Dock = DockStyle.Top, Height = 22 };
            var label = new Label { Dock = DockStyle.Fill, Text = "Fetching the backup…" };
            var wait = new Form
            {
                Text = Title, ClientSize = new System.Drawing.Size(420, 70), FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent, ControlBox = false, Padding = new Padding(10),
            };
            wait.Controls.Add(label);
            wait.Controls.Add(bar);
            // Created on the UI thread, so each report is marshalled back to it.
            var progress = new Progress<RestoreProgress>(p =>
            {
                // Value is clamped because a ProgressBar throws when Value exceeds Maximum. For
                // example, Done 5 of Total 3 shows a full bar, and Total 0 gives a valid empty
                // bar.
                bar.Maximum = Math.Max(1, p.Total);
                bar.Value = Math.Min(bar.Maximum, p.Done);
                label.Text = p.Done + " / " + p.Total + "  " + p.FileName + (p.Error != null ? "  — " + p.Error : "");
            });
            // The wait form is modeless, so the await below can run. With no control box the user
            // cannot close it, but the owner stays usable meanwhile.
            wait.Show(owner);
            (bool ok, string message, int files) result;
            // The restore runs off the UI thread. The wait form is closed and disposed even when
            // the restore throws, and the exception still reaches the caller.
            try { result = await Task.Run(() => RestoreService.RestoreAsync(provider, folder, progress, CancellationToken.None)); }
            finally { wait.Close(); wait.Dispose(); }

            if (!result.ok)
            {
                MessageBox.Show(owner, result.message, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show(owner, result.message + "\n\nRestart now?", Title, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                Application.Restart();
        }

        // This device's folder is preselected. Returns -1 on cancel.
        private static int PickDevice(IWin32Window owner, IReadOnlyList<string> devices)
        {
            using (var dlg = new Form { Text = "Restore which device's backup?", ClientSize = new System.Drawing.Size(360, 240),
                       FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                foreach (var d in devices) list.Items.Add(d);
                int mine = -1;
                // If this device is not in the list, the first entry is preselected. Because
                // devices is never empty here, index 0 always exists.
                for (int i = 0; i < devices.Count; i++) if (devices[i] == SyncWorker.CurrentDeviceId()) mine = i;
                list.SelectedIndex = mine >= 0 ? mine : 0;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                dlg.Controls.Add(list);
                dlg.Controls.Add(ok);
                dlg.AcceptButton = ok;
                // Closing the window any way other than OK also returns -1.
                return dlg.ShowDialog(owner) == DialogResult.OK ? list.SelectedIndex : -1;
            }
        }
    }
}
