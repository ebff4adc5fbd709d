using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// Lists the loaded plugins (built-in editors and installed packages) and enables, disables,
    /// installs, removes and upgrades them. Changes take effect at the next start.
    /// </summary>
    internal class FormPluginManager : Form
    {
        private readonly PluginRegistry _registry;
        private readonly List<string> _upgradeUrls;
        private Dictionary<string, (string Ver, string Url)> _feed = new Dictionary<string, (string Ver, string Url)>(StringComparer.OrdinalIgnoreCase);
        private ListView _list;
        private Button _btnEnable, _btnDisable, _btnInstall, _btnUninstall, _btnUpgrade;
        private Label _lblRestart;

        public FormPluginManager(PluginRegistry registry, List<string> getInfoUrls, List<string> upgradeUrls)
        {
            _registry = registry;
            _upgradeUrls = upgradeUrls;
            Text = Strings.PluginManager_Title;
            ClientSize = new Size(720, 400);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;

            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, ShowItemToolTips = true };
            _list.Columns.Add(Strings.PluginManager_Col_Name, 220);
            _list.Columns.Add(Strings.PluginManager_Col_Version, 80);
            _list.Columns.Add(Strings.PluginManager_Col_Source, 100);
            _list.Columns.Add(Strings.PluginManager_Col_Status, 140);
            _list.Columns.Add(Strings.PluginManager_Col_Available, 90);
            _list.SelectedIndexChanged += (s, e) => UpdateButtons();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 64, Padding = new Padding(8, 6, 8, 6) };
            var btnClose = new Button { Text = Strings.PluginManager_CloseBtn, DialogResult = DialogResult.Cancel, AutoSize = true };
            _btnUpgrade = new Button { Text = Strings.PluginManager_UpgradeBtn, AutoSize = true };
            _btnUninstall = new Button { Text = Strings.PluginManager_UninstallBtn, AutoSize = true };
            _btnInstall = new Button { Text = Strings.PluginManager_InstallBtn, AutoSize = true };
            _btnDisable = new Button { Text = Strings.PluginManager_DisableBtn, AutoSize = true };
            _btnEnable = new Button { Text = Strings.PluginManager_EnableBtn, AutoSize = true };
            _lblRestart = new Label { Text = Strings.PluginManager_RestartPrompt, AutoSize = true, ForeColor = Color.DarkRed, Visible = false, Margin = new Padding(3, 8, 3, 3) };
            _btnEnable.Click += (s, e) => Toggle(true);
            _btnDisable.Click += (s, e) => Toggle(false);
            _btnInstall.Click += (s, e) => InstallFromZip();
            _btnUninstall.Click += (s, e) => Uninstall();
            _btnUpgrade.Click += async (s, e) => await UpgradeAsync();
            buttons.Controls.AddRange(new Control[] { btnClose, _btnUpgrade, _btnUninstall, _btnInstall, _btnDisable, _btnEnable, _lblRestart });

            Controls.Add(_list);
            Controls.Add(buttons);
            CancelButton = btnClose;
            Shown += async (s, e) => await FetchFeedAsync();
            Fill();
        }

        private PluginInfo Selected => _list.SelectedItems.Count > 0 ? _list.SelectedItems[0].Tag as PluginInfo : null;

        // Third-party plugins are keyed by their package folder (the installer's id).
        private static string PackageId(PluginInfo p)
            => p.Source == PluginSource.ThirdParty && !string.IsNullOrEmpty(p.BaseDirectory) ? Path.GetFileName(p.BaseDirectory) : null;

        private void Fill()
        {
            string keep = Selected?.Id;
            _list.BeginUpdate();
            _list.Items.Clear();
            foreach (var p in _registry.All)
            {
                string status = StatusOf(p, out string tip);
                string id = PackageId(p);
                string available = id != null && _feed.TryGetValue(id, out var f) && IsNewer(f.Ver, p.Version) ? f.Ver : "";
                var item = new ListViewItem(new[]
                {
                    p.Name ?? p.Id, p.Version ?? "",
                    p.Source == PluginSource.ThirdParty ? Strings.PluginManager_Source_ThirdParty : Strings.PluginManager_Source_Builtin,
                    status, available
                }) { Tag = p, ToolTipText = tip };
                _list.Items.Add(item);
                if (p.Id == keep) item.Selected = true;
            }
            _list.EndUpdate();
            UpdateButtons();
        }

        private string StatusOf(PluginInfo p, out string tip)
        {
            tip = null;
            string id = PackageId(p);
            if (id != null && _registry.State.GetEntry(id)?.PendingRemoval == true && !Directory.Exists(PluginStartupActions.GetStagingFolder(id))) return Strings.PluginManager_Status_PendingRemoval;
            if (p.IsCore) return Strings.PluginManager_Status_Required;
            if (p.Blocked)
            {
                tip = string.Format(Strings.PluginManager_Blocked_Tooltip_Format, string.IsNullOrEmpty(p.BlockedReason) ? Strings.PluginManager_Blocked_NoReason : p.BlockedReason);
                return Strings.PluginManager_Status_Blocked;
            }
            if (!string.IsNullOrEmpty(p.RequiredFeature) && p.LicenseStatus != PluginLicenseStatus.Licensed)
            {
                tip = string.Format(Strings.PluginManager_License_Tooltip_Format, p.RequiredFeature);
                return p.LicenseStatus == PluginLicenseStatus.Expired ? Strings.PluginManager_Status_Expired : Strings.PluginManager_Status_Unlicensed;
            }
            return _registry.IsEnabled(p) ? Strings.PluginManager_Status_Enabled : Strings.PluginManager_Status_Disabled;
        }

        private static bool IsNewer(string offered, string have)
            => Version.TryParse(offered, out var o) && (!Version.TryParse(have, out var h) || o > h);

        private void UpdateButtons()
        {
            var p = Selected;
            _btnEnable.Enabled = _btnDisable.Enabled = p != null && !p.IsCore;
            _btnUninstall.Enabled = p != null && PackageId(p) != null;
            _btnUpgrade.Enabled = p != null && PackageId(p) != null && _list.SelectedItems[0].SubItems[4].Text != "";
        }

        private void Changed()
        {
            Fill();
            _lblRestart.Visible = true;
        }

        private void Toggle(bool enable)
        {
            var p = Selected;
            if (p == null) { MessageBox.Show(this, Strings.PluginManager_NoSelection, Text); return; }
            if (p.IsCore) { MessageBox.Show(this, Strings.PluginManager_CoreCantDisable, Text); return; }
            _registry.SetEnabled(p, enable);
            Changed();
        }

        private void InstallFromZip()
        {
            string zip;
            using (var dlg = new OpenFileDialog { Filter = Strings.PluginInstall_FileFilter })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                zip = dlg.FileName;
            }
            var r = PluginPackageInstaller.Install(zip, _registry.EditorConfigPath);
            string msg;
            switch (r.Status)
            {
                case PluginPackageInstaller.InstallStatus.Installed: msg = string.Format(Strings.PluginManager_Install_Installed_Format, r.DisplayName, r.Version); break;
                case PluginPackageInstaller.InstallStatus.Upgraded: msg = string.Format(Strings.PluginManager_Install_Upgraded_Format, r.DisplayName, r.Version); break;
                case PluginPackageInstaller.InstallStatus.MissingPluginId: msg = Strings.PluginManager_Install_MissingId; break;
                case PluginPackageInstaller.InstallStatus.InvalidPluginId: msg = Strings.PluginManager_Install_InvalidId; break;
                case PluginPackageInstaller.InstallStatus.AppTooOld: msg = string.Format(Strings.PluginManager_Install_AppTooOld_Format, r.RequiredAppVersion); break;
                case PluginPackageInstaller.InstallStatus.AssemblyIdConflict: msg = string.Format(Strings.PluginManager_Install_AssemblyConflict_Format, r.ConflictAssemblyId); break;
                default: msg = string.Format(Strings.PluginInstall_Failed_Format, r.ErrorDetail); break;
            }
            if (r.Status != PluginPackageInstaller.InstallStatus.Installed && r.Status != PluginPackageInstaller.InstallStatus.Upgraded)
            {
                MessageBox.Show(this, msg, Strings.PluginInstall_WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _registry.Load(_registry.EditorConfigPath);
            Changed();
            if (MessageBox.Show(this, msg + Environment.NewLine + Strings.Plugin_Install_Restart_Confirm, Strings.PluginInstall_RestartTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Application.Restart();
        }

        private void Uninstall()
        {
            var p = Selected;
            string id = p == null ? null : PackageId(p);
            if (id == null) return;
            if (MessageBox.Show(this, string.Format(Strings.PluginManager_UninstallConfirm_Format, p.Name), Strings.PluginManager_UninstallConfirmTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
            // A staged upgrade would otherwise be moved in at the next start instead of the removal.
            try { var staged = PluginStartupActions.GetStagingFolder(id); if (Directory.Exists(staged)) Directory.Delete(staged, true); } catch { }
            _registry.State.MarkPendingRemoval(id, "thirdparty");
            _registry.State.Save();
            Changed();
        }

        private async System.Threading.Tasks.Task UpgradeAsync()
        {
            var p = Selected;
            string id = p == null ? null : PackageId(p);
            if (id == null || !_feed.TryGetValue(id, out var f)) return;
            if (MessageBox.Show(this, string.Format(Strings.PluginManager_UpgradeConfirm_Format, p.Name, f.Ver), Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            UseWaitCursor = true;
            bool ok = await PluginUpdateService.UpgradeOneAsync(f.Url, _registry.EditorConfigPath, CancellationToken.None);
            UseWaitCursor = false;
            if (!ok) { MessageBox.Show(this, string.Format(Strings.PluginInstall_Failed_Format, PluginUpdateService.LastStatus), Strings.PluginInstall_WarningTitle); return; }
            _registry.State.Load();
            Changed();
        }

        private async System.Threading.Tasks.Task FetchFeedAsync()
        {
            if (_upgradeUrls == null || _upgradeUrls.Count == 0) return;
            try { _feed = await PluginUpdateService.FetchPluginManifestAsync(_upgradeUrls, CancellationToken.None); }
            catch { return; }
            if (!IsDisposed) Fill();
        }
    }
}
