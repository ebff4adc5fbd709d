using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// The licence dialog (Account › Licence): shows the stored API key, entitlements and expiry; Save keeps
    /// an edited API key, Refresh asks the licence server what the key is entitled to.
    /// </summary>
    internal class FormLicense : Form
    {
        private readonly List<string> _getInfoUrls;
        private readonly TextBox _txtKey = new TextBox { Location = new Point(130, 16), Size = new Size(300, 23) };
        private readonly Label _lblEntitlements = new Label { Location = new Point(130, 52), Size = new Size(300, 40) };
        private readonly Label _lblExpires = new Label { Location = new Point(130, 98), Size = new Size(300, 20) };

        public FormLicense(List<string> getInfoUrls)
        {
            _getInfoUrls = getInfoUrls;
            Text = Strings.License_Title;
            ClientSize = new Size(446, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            var btnSave = new Button { Text = Strings.License_SaveBtn, Location = new Point(194, 132), Size = new Size(75, 26) };
            var btnRefresh = new Button { Text = Strings.License_RefreshBtn, Location = new Point(275, 132), Size = new Size(75, 26) };
            var btnClose = new Button { Text = Strings.License_CloseBtn, DialogResult = DialogResult.Cancel, Location = new Point(356, 132), Size = new Size(75, 26) };
            Controls.AddRange(new Control[]
            {
                new Label { Text = Strings.License_ApiKeyLabel, Location = new Point(12, 19), AutoSize = true }, _txtKey,
                new Label { Text = Strings.License_EntitlementsLabel, Location = new Point(12, 52), AutoSize = true }, _lblEntitlements,
                new Label { Text = Strings.License_ExpiresAtLabel, Location = new Point(12, 98), AutoSize = true }, _lblExpires,
                btnSave, btnRefresh, btnClose
            });
            CancelButton = btnClose;
            btnSave.Click += (s, e) =>
            {
                var store = new LicenseStore();
                store.Load();
                store.ApiKey = _txtKey.Text.Trim();
                MessageBox.Show(this, store.Save() ? Strings.License_Saved + " " + Strings.License_RestartPrompt : Strings.License_RefreshFailed, Text);
                ShowLicense();
            };
            btnRefresh.Click += async (s, e) =>
            {
                btnRefresh.Enabled = false;
                bool ok = await LicenseRefreshService.RunAsync(_getInfoUrls, CancellationToken.None);
                btnRefresh.Enabled = true;
                ShowLicense();
                MessageBox.Show(this, ok ? Strings.License_RefreshOk : Strings.License_RefreshFailed + "\n" + LicenseRefreshService.LastError, Text,
                    MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            };
            ShowLicense();
        }

        private void ShowLicense()
        {
            var store = new LicenseStore();
            store.Load();
            _txtKey.Text = store.ApiKey ?? "";
            _lblEntitlements.Text = store.Entitlements.Count == 0 ? Strings.License_NoEntitlements : string.Join(", ", store.Entitlements);
            _lblExpires.Text = string.IsNullOrEmpty(store.ExpiresAtRaw) ? Strings.License_NoExpiry : store.ExpiresAtRaw;
        }
    }
}
