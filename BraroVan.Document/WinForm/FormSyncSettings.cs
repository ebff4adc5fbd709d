/*
 * Lets the user keep a table of backup targets (T_SyncProvider): a list on the left shows every
 * stored row, and an editor on the right changes one row. Reload queries the table into the cached
 * _providers and refills the list. Picking a row runs LoadIntoEditor, which copies that row into
 * the controls and then calls ApplyKindVisibility to show and re-stack only the fields that apply.
 * _editingId is the state these methods share: 0 means a new, unsaved provider, so Save inserts;
 * any other value is the ProviderId that Save updates and Delete removes. Test connection builds a
 * provider object from the unsaved fields, while Sync now and Restore hand off to SyncWorker and
 * RestoreFlow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Services.Sync;
using BraroVan.Document.Services;
using BraroVan.Common;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Settings UI for online sync: which provider to back up to (WebDAV, local folder,
    /// S3), plus manual triggers so the user doesn't have to wait
    /// for the background worker.
    /// </summary>
    public class FormSyncSettings : Form
    {
        private System.ComponentModel.IContainer components;
        private SplitContainer splitMain;
        private ListView lvProviders;
        private ColumnHeader colName;
        private ColumnHeader colKind;
        private ColumnHeader colEnabled;
        private ColumnHeader colEndpoint;
        private ColumnHeader colLastSync;

        private Button btnNew;
        private Button btnDelete;

        private Label   lblKind;
        private ComboBox cmbKind;
        private Label   lblName;
        private TextBox txtName;
        private Label   lblEndpoint;
        private TextBox txtEndpoint;
        private Label   lblUser;
        private TextBox txtUser;
        private Label   lblPass;
        private TextBox txtPass;
        private Label   lblRoot;
        private TextBox txtRoot;
        private Label   lblFlavor;
        private ComboBox cmbFlavor;
        private Label   lblCredMode;
        private ComboBox cmbCredMode;
        private Label   lblMode;
        private ComboBox cmbMode;
        private Label   lblBucket;
        private TextBox txtBucket;
        private Label   lblRegion;
        private TextBox txtRegion;
        private Label   lblExtras;
        private CheckBox chkExtraChat;
        private CheckBox chkExtraHistory;
        private CheckBox chkExtraDash;
        private CheckBox chkEnabled;
        private Button btnTest;

        private Button btnSave;
        private Label   lblStatus;

        private Panel   panBottom;
        private Button  btnSyncNow;
        private Button  btnRestore;
        private Button  btnClose;

        /// <summary>
        /// Snapshot of the table from the last Reload, or null if that query threw; LoadIntoEditor
        /// searches it in memory instead of querying again, so it shows the table as of that
        /// Reload.
        /// </summary>
        private DataTable _providers;
        /// <summary>
        /// 0 while the editor holds a new provider; otherwise the ProviderId being edited.
        /// LoadIntoEditor sets it and ClearEditor resets it.
        /// </summary>
        private int _editingId;

        public FormSyncSettings()
        {
            InitializeComponent();
            // Credential mode and mode both change which rows are visible, so each change re-runs
            // the layout; the kind combo is wired to the same method in InitializeComponent.
            cmbCredMode.SelectedIndexChanged += delegate { ApplyKindVisibility(); };
            cmbMode.SelectedIndexChanged += delegate { ApplyKindVisibility(); };

            Load += delegate
            {
                // Runs on Load rather than in the constructor, after a layout pass, so
                // splitMain.Width is the docked width and not the designer default (Mono docks
                // only after Load otherwise).
                PerformLayout();
                SetupSplitterLayout();
                Reload();
            };

            KeyDown += delegate(object? s, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Escape) Close();
            };
        }

        private void SetupSplitterLayout()
        {
            try
            {
                // Keep the right panel fixed at a sensible width even on resize, and cap
                // the right panel's minimum so its controls don't get crushed.
                splitMain.FixedPanel = FixedPanel.Panel2;
                splitMain.Panel1MinSize = 180;
                splitMain.Panel2MinSize = 360;

                // Worked example at the initial 960-px client width with the default 4-px
                // splitter: maxDist = 960 - 360 - 4 = 596, Max(960 - 440, 180) = 520, Min(520,
                // 596) = 520. That leaves about 436 px for the right panel. At a total of 500,
                // maxDist is 136, which is below 180, so the distance stays untouched.
                int total = splitMain.Width;
                int maxDist = total - splitMain.Panel2MinSize - splitMain.SplitterWidth;
                if (maxDist < splitMain.Panel1MinSize) return;        // window too narrow to honour both mins
                splitMain.SplitterDistance = Math.Min(
                    Math.Max(total - 440, splitMain.Panel1MinSize),
                    maxDist);
            }
            catch (Exception)
            {
                // Splitter can throw if the form is mid-construction; ignore — defaults are fine.
            }
        }

        // ----- data flow -----

        private void Reload()
        {
            // If the query throws, _providers becomes null, the list stays empty and the editor is
            // cleared; no error is shown.
            try
            {
                _providers = Db.GetDataTable(
                    "SELECT ProviderId, Kind, DisplayName, Endpoint, Credentials, " +
                    "       RootPath, Enabled, LastSyncedAt, " +
                    "       Bucket, Region, Flavor, Mode, CredMode, BackupExtras " +
                    "FROM T_SyncProvider ORDER BY ProviderId");
            }
            catch (Exception)
            {
                _providers = null;
            }

            lvProviders.Items.Clear();
            if (_providers is not null)
            {
                foreach (DataRow r in _providers.Rows)
                {
                    var item = new ListViewItem(SafeStr(r["DisplayName"]));
                    item.SubItems.Add(SafeStr(r["Kind"]));
                    // Enabled is stored as an integer, and only the value 1 counts as active.
                    item.SubItems.Add(SafeInt(r["Enabled"]) == 1 ? "Yes" : "");
                    item.SubItems.Add(SafeStr(r["Endpoint"]));
                    item.SubItems.Add(FormatDate(r["LastSyncedAt"]));
                    // The selection handler relies on Tag being a boxed int ProviderId and ignores
                    // items where it is not.
                    item.Tag = SafeInt(r["ProviderId"]);
                    lvProviders.Items.Add(item);
                }
            }

            // The first row is auto-selected only when no provider is being edited; selecting it
            // fires SelectedIndexChanged, which loads it. After saving an existing provider,
            // _editingId is still set, so this path clears the editor instead.
            if (lvProviders.Items.Count > 0 && _editingId == 0)
            {
                lvProviders.Items[0].Selected = true;
            }
            else
            {
                ClearEditor();
            }
        }

        private void lvProviders_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (lvProviders.SelectedItems.Count == 0) return;
            if (lvProviders.SelectedItems[0].Tag is not int pid) return;
            LoadIntoEditor(pid);
        }

        private void LoadIntoEditor(int pid)
        {
            // Set before the null and lookup checks, so the id is recorded even when there is no
            // snapshot to read from.
            _editingId = pid;
            if (_providers is null) return;
            DataRow? row = null;
            foreach (DataRow r in _providers.Rows)
            {
                if (SafeInt(r["ProviderId"]) == pid) { row = r; break; }
            }
            if (row is null) { ClearEditor(); return; }

            // Combo items are the lowercase strings "webdav", "folder" and "s3". An unknown stored
            // kind leaves the index at -1, and the next line then falls back to the first item,
            // "webdav".
            cmbKind.SelectedItem = SafeStr(row["Kind"]).ToLowerInvariant();
            if (cmbKind.SelectedIndex < 0) cmbKind.SelectedIndex = 0;
            txtName.Text = SafeStr(row["DisplayName"]);
            txtEndpoint.Text = SafeStr(row["Endpoint"]);
            txtRoot.Text = SafeStr(row["RootPath"]);
            chkEnabled.Checked = SafeInt(row["Enabled"]) == 1;

            // Credentials blob is user|pass (encrypted).
            var (u, p) = DecodeCredentials(SafeStr(row["Credentials"]));
            // DecodeCredentials splits the stored blob at its first '|'; a blob with no '|' gives
            // the whole text as the user and an empty password.
            txtUser.Text = u;
            txtPass.Text = p;

            txtBucket.Text = SafeStr(row["Bucket"]);
            txtRegion.Text = SafeStr(row["Region"]);
            // A blank or unknown value falls back to b2, backup and byo. New providers from
            // ClearEditor start as managed instead, so a stored row with an empty CredMode loads
            // as byo.
            SelectOrDefault(cmbFlavor,  SafeStr(row["Flavor"]),  "b2");
            SelectOrDefault(cmbMode,    SafeStr(row["Mode"]),    "backup");
            SelectOrDefault(cmbCredMode,SafeStr(row["CredMode"]),"byo");
            var extras = BackupExtras.Parse(SafeStr(row["BackupExtras"]));
            // The three checkboxes map to the tokens airchat, filehistory and dashboard, which
            // btnSave_Click joins with commas into BackupExtras.
            chkExtraChat.Checked    = extras.Contains("airchat");
            chkExtraHistory.Checked = extras.Contains("filehistory");
            chkExtraDash.Checked    = extras.Contains("dashboard");

            // Must run after the combos are set, because the layout reads their SelectedItem.
            ApplyKindVisibility();
            lblStatus.Text = "";
        }

        private void ClearEditor()
        {
            // Resetting to 0 makes the next Save insert a new row; the defaults below make a new
            // provider start as managed S3 backup.
            _editingId = 0;
            txtName.Text = txtEndpoint.Text = txtUser.Text = txtPass.Text = txtRoot.Text = "";
            txtBucket.Text = txtRegion.Text = "";
            chkEnabled.Checked = false;
            chkExtraChat.Checked = chkExtraHistory.Checked = chkExtraDash.Checked = false;
            SelectOrDefault(cmbKind, "s3", "s3");
            SelectOrDefault(cmbFlavor, "b2", "b2");
            SelectOrDefault(cmbMode,   "backup", "backup");
            SelectOrDefault(cmbCredMode,"managed", "managed");
            ApplyKindVisibility();
            lblStatus.Text = "";
        }

        private static void SelectOrDefault(ComboBox cmb, string value, string fallback)
        {
            // Example: "S3" becomes "s3" and matches. "gcs" matches nothing, so the fallback is
            // tried, and if that is also missing, index 0 is used. The value is lowercased but not
            // trimmed, so " s3" falls back too.
            string want = string.IsNullOrWhiteSpace(value) ? fallback : value.ToLowerInvariant();
            cmb.SelectedItem = want;
            if (cmb.SelectedIndex < 0) cmb.SelectedItem = fallback;     // row had an unknown value
            if (cmb.SelectedIndex < 0 && cmb.Items.Count > 0) cmb.SelectedIndex = 0;   // last-resort: any valid item
        }

        private void cmbKind_SelectedIndexChanged(object? sender, EventArgs e)
        {
            ApplyKindVisibility();
        }

        private void ApplyKindVisibility()
        {
            // Shared layout: managed S3 hides endpoint, credentials, provider, root,
            // bucket and region; BYO S3 shows them all.
            bool isS3      = string.Equals(cmbKind.SelectedItem?.ToString() ?? "", "s3", StringComparison.OrdinalIgnoreCase);
            // Managed applies only to S3. isWebDav is simply its negation, so it is also true for
            // folder, webdav and BYO S3, and all three show endpoint and user/password rows.
            bool isManaged = isS3 && string.Equals(cmbCredMode.SelectedItem?.ToString(), "managed", StringComparison.OrdinalIgnoreCase);
            bool isWebDav  = !isManaged;
            lblEndpoint.Text = isS3 ? "S3 endpoint:"   : "Endpoint URL:";
            lblUser.Text     = isS3 ? "Access key:"    : "Username:";
            lblPass.Text     = isS3 ? "Secret key:"    : "Password:";
            lblRoot.Text     = isS3 ? "Key prefix:"    : "Remote root:";

            (Control lbl, Control inp, bool show)[] rows = new[] {
                ((Control)lblKind,     (Control)cmbKind,     true),
                ((Control)lblName,     (Control)txtName,     true),
                ((Control)lblCredMode, (Control)cmbCredMode, isS3),
                ((Control)lblFlavor,   (Control)cmbFlavor,   isS3 && !isManaged),
                ((Control)lblMode,     (Control)cmbMode,     isS3),
                ((Control)lblEndpoint, (Control)txtEndpoint, isWebDav),
                ((Control)lblUser,     (Control)txtUser,     isWebDav),
                ((Control)lblPass,     (Control)txtPass,     isWebDav),
                ((Control)lblRoot,     (Control)txtRoot,     !isS3 || !isManaged),
                ((Control)lblBucket,   (Control)txtBucket,   isS3 && !isManaged),
                ((Control)lblRegion,   (Control)txtRegion,   isS3 && !isManaged),
            };
            // Visible rows are re-stacked from y = 14 at a 32-px pitch, matching AddRow, so hidden
            // rows take no space. For example, managed S3 shows only Kind, Name, Credentials and
            // Mode, ending at yy = 14 + 4 × 32 = 142, while WebDAV shows six rows and ends at 206.
            // This order puts Credentials before Provider, which differs from the designer's
            // order.
            int yy = 14;
            foreach (var (lbl, inp, show) in rows)
            {
                lbl.Visible = inp.Visible = show;
                if (show) { lbl.Location = new System.Drawing.Point(12, yy + 3); inp.Location = new System.Drawing.Point(110, yy); yy += 32; }
            }

            // Optional extras section: S3 backup mode only, shown under both credential modes.
            bool isBackup    = isS3 && string.Equals(cmbMode.SelectedItem?.ToString(), "backup", StringComparison.OrdinalIgnoreCase);
            // Extras appear only for S3 in backup mode; the "share" mode and non-S3 kinds hide
            // them.
            bool extrasShow  = isBackup;
            lblExtras.Visible = chkExtraChat.Visible = chkExtraHistory.Visible = chkExtraDash.Visible = extrasShow;
            yy += 12;
            if (isBackup)
            {
                // Each control's Top is chained off the previous control's Bottom, so the AutoSize
                // heights set in the designer decide the spacing.
                lblExtras.Top  = yy; lblExtras.Left  = 12; yy = lblExtras.Bottom + 4;
                chkExtraChat.Top    = yy; chkExtraChat.Left    = 24; yy = chkExtraChat.Bottom + 2;
                chkExtraHistory.Top = yy; chkExtraHistory.Left = 24; yy = chkExtraHistory.Bottom + 2;
                chkExtraDash.Top    = yy; chkExtraDash.Left    = 24; yy = chkExtraDash.Bottom + 10;
            }
            // The controls below the stack move with it, so their designer positions are
            // overwritten on every call.
            chkEnabled.Top = yy;
            btnTest.Top = chkEnabled.Bottom + 8;
            btnSave.Top = btnTest.Top;
            lblStatus.Top = btnTest.Bottom + 10;
        }

        // ----- actions -----

        private void btnNew_Click(object? sender, EventArgs e)
        {
            // Deselect first so no list row looks selected while the blank editor stands for a new
            // provider; with nothing selected, the selection handler returns early.
            lvProviders.SelectedItems.Clear();
            ClearEditor();
            txtName.Focus();
        }

        private void btnDelete_Click(object? sender, EventArgs e)
        {
            // A new, unsaved provider has no row to delete.
            if (_editingId == 0) return;
            if (MessageBox.Show("Delete this sync provider? Files won't be re-uploaded " +
                "automatically if you create a replacement.", "Delete provider",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) return;

            try
            {
                Db.Update($"DELETE FROM T_SyncProvider WHERE ProviderId={_editingId}");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Delete failed: " + ex.Message);
                return;
            }
            // Resetting to 0 before Reload lets the first remaining row be auto-selected.
            _editingId = 0;
            Reload();
        }

        private void btnSave_Click(object? sender, EventArgs e)
        {
            // With nothing selected, the kind defaults to "webdav", matching btnTest_Click.
            string kind   = (cmbKind.SelectedItem  ?? "webdav").ToString()!;
            // Credentials are encoded for every kind, so whatever sits in the hidden user and
            // password boxes under managed S3 is also stored.
            string creds  = EncodeCredentials(txtUser.Text, txtPass.Text);
            string flavor = cmbFlavor .SelectedItem?.ToString() ?? "b2";
            string mode   = cmbMode   .SelectedItem?.ToString() ?? "backup";
            string credMd = cmbCredMode.SelectedItem?.ToString() ?? "byo";
            var extrasList = new List<string>();
            if (chkExtraChat.Checked)    extrasList.Add("airchat");
            if (chkExtraHistory.Checked) extrasList.Add("filehistory");
            if (chkExtraDash.Checked)    extrasList.Add("dashboard");
            string extras = string.Join(",", extrasList);
            // Under managed S3 the bucket and endpoint fields are hidden, so their checks are
            // skipped. Folder and WebDAV kinds both require the endpoint field; btnTest_Click
            // passes it to the folder provider as its first argument.
            bool managedNow = string.Equals(kind, "s3", StringComparison.OrdinalIgnoreCase)
                              && string.Equals(credMd, "managed", StringComparison.OrdinalIgnoreCase);

            if (string.IsNullOrWhiteSpace(txtName.Text))     { MessageBox.Show("Display name is required."); return; }
            if (!managedNow)
            {
                if (string.Equals(kind, "s3", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrWhiteSpace(txtBucket.Text)) { MessageBox.Show("Bucket is required."); return; }
                }
                else if (string.IsNullOrWhiteSpace(txtEndpoint.Text)) { MessageBox.Show("Endpoint URL is required."); return; }
            }

            try
            {
                // Only one provider can be enabled at any time — disable the rest first.
                if (chkEnabled.Checked) Db.Update("UPDATE T_SyncProvider SET Enabled = 0");

                // The "disable all" update above runs as a separate statement before this write,
                // so if the insert or update throws, every provider is already left disabled.
                if (_editingId == 0)
                {
                    Db.ExecuteNonQuery(
                        "INSERT INTO T_SyncProvider (Kind, DisplayName, Endpoint, Credentials, RootPath,   " +
                        "Enabled, Bucket, Region, Flavor, Mode, CredMode, BackupExtras) " +
                        "VALUES (@kind, @name, @ep, @cred, @root, @en, @bucket, @region, @flavor, @mode, @credmode, @extras)",
                        ("kind", kind), ("name", txtName.Text), ("ep", txtEndpoint.Text),
                        ("cred", creds), ("root", txtRoot.Text ?? ""), ("en", chkEnabled.Checked ? 1 : 0),
                        ("bucket", txtBucket.Text ?? ""), ("region", txtRegion.Text ?? ""),
                        ("flavor", flavor), ("mode", mode), ("credmode", credMd), ("extras", extras));
                }
                else
                {
                    Db.ExecuteNonQuery(
                        "UPDATE T_SyncProvider SET Kind=@kind, DisplayName=@name, Endpoint=@ep, " +
                        "  Credentials=@cred, RootPath=@root, Enabled=@en, Bucket=@bucket, Region=@region, " +
                        "  Flavor=@flavor, Mode=@mode, CredMode=@credmode, BackupExtras=@extras WHERE ProviderId=@id",
                        ("kind", kind), ("name", txtName.Text), ("ep", txtEndpoint.Text),
                        ("cred", creds), ("root", txtRoot.Text ?? ""), ("en", chkEnabled.Checked ? 1 : 0),
                        ("bucket", txtBucket.Text ?? ""), ("region", txtRegion.Text ?? ""),
                        ("flavor", flavor), ("mode", mode), ("credmode", credMd), ("extras", extras),
                        ("id", _editingId));
                }
                lblStatus.Text = "Saved.";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save failed: " + ex.Message);
                return;
            }
            Reload();
        }

        private async void btnTest_Click(object? sender, EventArgs e)
        {
            // The button is disabled so tests cannot overlap while this async void handler awaits;
            // the finally block re-enables it even after the early returns below.
            btnTest.Enabled = false;
            lblStatus.Text = "Testing…";
            try
            {
                // The test uses the current, possibly unsaved, field values rather than the stored
                // row.
                string kind = (cmbKind.SelectedItem ?? "webdav").ToString()!;
                ISyncProvider provider;
                if (string.Equals(kind, "s3", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.Equals(cmbCredMode.SelectedItem?.ToString(), "managed", StringComparison.OrdinalIgnoreCase))
                    {
                        var cfg = BelmeTra.Common.Settings.BelmeTraSettings.Load();
                        // The managed path needs a loaded settings object with a valid token;
                        // otherwise it stops with a status message.
                        if (cfg is null || !cfg.HasValidToken)
                        {
                            lblStatus.Text = "Sign in first (Account menu) to use managed backup.";
                            return;
                        }
                        provider = S3SyncProvider.CreateBrokered(cfg.AuthApiUrl, cfg.AccessToken, SyncWorker.CurrentDeviceId());
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(txtBucket.Text)) { lblStatus.Text = "Bucket is required for S3."; return; }
                        // The key prefix is trimmed of whitespace and then of slashes, so " /docs/
                        // " becomes "docs".
                        provider = S3SyncProvider.CreateDirect(txtEndpoint.Text, txtRegion.Text, txtBucket.Text,
                            txtUser.Text, txtPass.Text, (txtRoot.Text ?? "").Trim().Trim('/'));
                    }
                }
                else if (string.Equals(kind, "folder", StringComparison.OrdinalIgnoreCase))
                {
                    provider = new FolderSyncProvider(txtEndpoint.Text, txtRoot.Text);
                }
                else
                {
                    provider = new WebDavSyncProvider(txtEndpoint.Text, txtUser.Text, txtPass.Text, txtRoot.Text ?? "/");
                }
                // The provider reports success and a message as a tuple, and both reach the status
                // label.
                var (ok, msg) = await provider.TestConnectionAsync();
                lblStatus.Text = (ok ? "Connected: " : "Failed: ") + msg;
            }
            catch (Exception ex)
            {
                // GetBaseException reports the innermost exception's message rather than a
                // wrapper's.
                lblStatus.Text = "Failed: " + ex.GetBaseException().Message;
            }
            finally { btnTest.Enabled = true; }
        }

        private async void btnRestore_Click(object? sender, EventArgs e)
        {
            await RestoreFlow.RunInteractive(this, "your active backup");
        }

        private void btnSyncNow_Click(object? sender, EventArgs e)
        {
            try
            {
                // Start returns the worker and Kick is called on it; exceptions from either call
                // are shown in the status label instead of propagating.
                SyncWorker.Start().Kick();
                lblStatus.Text = "Sync triggered — watch progress in the bottom band of the main window.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Sync failed to start: " + ex.GetBaseException().Message;
            }
        }

        // ----- helpers -----

        // Encrypt user|pass as a single blob.
        private static string EncodeCredentials(string user, string pass)
        {
            // The user and password are joined with '|'. Decoding splits at the first '|', so for
            // example user "a|b" with password "c" reads back as user "a" and password "b|c".
            string plain = user + "|" + pass;
            string tmp = plain;
            try
            {
                // Encrypt takes its argument by ref, so it gets the copy tmp while plain stays
                // intact as the fallback. If encryption returns an empty string or throws, the
                // plain text is stored.
                string enc = Utility.Encrypt(ref tmp);
                return string.IsNullOrEmpty(enc) ? plain : enc;
            }
            catch { return plain; }
        }

        private static (string user, string pass) DecodeCredentials(string blob)
        {
            if (string.IsNullOrEmpty(blob)) return ("", "");
            string tmp = blob;
            // If Decrypt throws, tmp is split as it stands, which lets blobs stored unencrypted by
            // the fallback above still load.
            try { Utility.Decrypt(ref tmp); } catch { /* fall back to raw */ }
            int idx = tmp.IndexOf('|');
            return idx < 0 ? (tmp, "") : (tmp.Substring(0, idx), tmp.Substring(idx + 1));
        }

        private static string Esc(string s) => (s ?? "").Replace("'", "''");

        private static string SafeStr(object v) => v is null || v is System.DBNull ? string.Empty : v.ToString()!;
        private static int SafeInt(object v)
        {
            if (v is null || v is System.DBNull) return 0;
            if (v is int i) return i;
            // A long outside the int range falls through to TryParse, which also fails for it, so
            // for example 5000000000 yields 0.
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out var n) ? n : 0;
        }
        private static string FormatDate(object v)
        {
            string s = SafeStr(v);
            if (string.IsNullOrEmpty(s)) return string.Empty;
            // A string without an offset parses to an Unspecified DateTime, which ToLocalTime
            // treats as UTC before converting. Unparseable text is shown unchanged.
            return DateTime.TryParse(s, out var d) ? d.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : s;
        }

        // ============================================================
        // Designer
        // ============================================================
        protected override void Dispose(bool disposing)
        {
            // The components container is only non-null if something registered components in it;
            // the controls themselves are disposed through the form's control tree in
            // base.Dispose.
            if (disposing && (components is not null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control. The local AddRow function advances the shared y by 32 per row, and
        /// the Enabled checkbox, the Test and Save buttons and the status label are then placed
        /// below it. These positions last only until ApplyKindVisibility first re-stacks the
        /// visible rows.
        /// </summary>
        private void InitializeComponent()
        {
            splitMain = new SplitContainer();
            lvProviders = new ListView();
            colName = new ColumnHeader();
            colKind = new ColumnHeader();
            colEnabled = new ColumnHeader();
            colEndpoint = new ColumnHeader();
            colLastSync = new ColumnHeader();
            btnNew = new Button();
            btnDelete = new Button();
            lblKind = new Label();
            cmbKind = new ComboBox();
            lblName = new Label();
            txtName = new TextBox();
            lblEndpoint = new Label();
            txtEndpoint = new TextBox();
            lblUser = new Label();
            txtUser = new TextBox();
            lblPass = new Label();
            txtPass = new TextBox();
            lblRoot = new Label();
            txtRoot = new TextBox();
            lblFlavor = new Label();
            cmbFlavor = new ComboBox();
            lblCredMode = new Label();
            cmbCredMode = new ComboBox();
            lblMode = new Label();
            cmbMode = new ComboBox();
            lblBucket = new Label();
            txtBucket = new TextBox();
            lblRegion = new Label();
            txtRegion = new TextBox();
            lblExtras = new Label();
            chkExtraChat = new CheckBox();
            chkExtraHistory = new CheckBox();
            chkExtraDash = new CheckBox();
            chkEnabled = new CheckBox();
            btnTest = new Button();
            btnSave = new Button();
            lblStatus = new Label();
            btnSyncNow = new Button();
            btnRestore = new Button();
            btnClose = new Button();
            panBottom = new Panel();
            ((System.ComponentModel.ISupportInitialize)splitMain).BeginInit();
            splitMain.Panel1.SuspendLayout();
            splitMain.Panel2.SuspendLayout();
            splitMain.SuspendLayout();
            panBottom.SuspendLayout();
            SuspendLayout();
            //
            // splitMain
            //
            splitMain.Dock = DockStyle.Fill;
            splitMain.Orientation = Orientation.Vertical;
            splitMain.SplitterDistance = 360;
            //
            // lvProviders + toolbar
            //
            lvProviders.Dock = DockStyle.Fill;
            lvProviders.View = View.Details;
            lvProviders.FullRowSelect = true;
            lvProviders.GridLines = true;
            lvProviders.MultiSelect = false;
            lvProviders.HideSelection = false;
            lvProviders.Columns.AddRange(new ColumnHeader[] { colName, colKind, colEnabled, colEndpoint, colLastSync });
            lvProviders.SelectedIndexChanged += lvProviders_SelectedIndexChanged;
            colName.Text = "Name"; colName.Width = 110;
            colKind.Text = "Kind"; colKind.Width = 60;
            colEnabled.Text = "Active"; colEnabled.Width = 50;
            colEndpoint.Text = "Endpoint"; colEndpoint.Width = 180;
            colLastSync.Text = "Last sync"; colLastSync.Width = 110;

            var panLeftTop = new Panel { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(6) };
            btnNew.Location = new System.Drawing.Point(6, 6);
            btnNew.Size = new System.Drawing.Size(70, 25);
            btnNew.Text = "New";
            btnNew.UseVisualStyleBackColor = true;
            btnNew.Click += btnNew_Click;
            btnDelete.Location = new System.Drawing.Point(82, 6);
            btnDelete.Size = new System.Drawing.Size(70, 25);
            btnDelete.Text = "Delete";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += btnDelete_Click;
            panLeftTop.Controls.Add(btnNew);
            panLeftTop.Controls.Add(btnDelete);
            splitMain.Panel1.Controls.Add(lvProviders);
            splitMain.Panel1.Controls.Add(panLeftTop);

            // ----- Right panel form layout -----
            int y = 14, txtX = 110;
            void AddRow(Label l, Control c, string labelText)
            {
                l.AutoSize = true; l.Location = new System.Drawing.Point(12, y + 3); l.Text = labelText;
                c.Location = new System.Drawing.Point(txtX, y); c.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                c.Width = 190;
                splitMain.Panel2.Controls.Add(l); splitMain.Panel2.Controls.Add(c);
                y += 32;
            }
            cmbKind.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbKind.Items.AddRange(new object[] { "webdav", "folder", "s3" });
            AddRow(lblKind, cmbKind, "Kind:");
            AddRow(lblName, txtName, "Display name:");
            AddRow(lblEndpoint, txtEndpoint, "Endpoint URL:");
            AddRow(lblUser, txtUser, "Username:");
            txtPass.UseSystemPasswordChar = true;
            AddRow(lblPass, txtPass, "Password:");
            AddRow(lblRoot, txtRoot, "Remote root:");
            // S3-only options (cloud flavour / mode / managed-vs-BYO) — hidden for WebDAV/folder.
            cmbFlavor.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFlavor.Items.AddRange(new object[] { "b2", "r2", "s3" });
            AddRow(lblFlavor, cmbFlavor, "Provider:");
            cmbCredMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCredMode.Items.AddRange(new object[] { "byo", "managed" });
            AddRow(lblCredMode, cmbCredMode, "Credentials:");
            cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMode.Items.AddRange(new object[] { "backup", "share" });
            AddRow(lblMode, cmbMode, "Mode:");
            AddRow(lblBucket, txtBucket, "Bucket:");
            AddRow(lblRegion, txtRegion, "Region:");
            cmbKind.SelectedIndexChanged += cmbKind_SelectedIndexChanged;

            // Extras section (own positions, managed below the fixed AddRow stack).
            lblExtras.AutoSize = true;        lblExtras.Location = new System.Drawing.Point(12, 0); lblExtras.Text = "Also back up (optional):";
            chkExtraChat.AutoSize = true;     chkExtraChat.Location = new System.Drawing.Point(24, 0); chkExtraChat.Text = "AirChat chat history";
            chkExtraHistory.AutoSize = true;  chkExtraHistory.Location = new System.Drawing.Point(24, 0); chkExtraHistory.Text = "File version history";
            chkExtraDash.AutoSize = true;     chkExtraDash.Location = new System.Drawing.Point(24, 0); chkExtraDash.Text = "Dashboard config";
            splitMain.Panel2.Controls.Add(lblExtras); splitMain.Panel2.Controls.Add(chkExtraChat);
            splitMain.Panel2.Controls.Add(chkExtraHistory); splitMain.Panel2.Controls.Add(chkExtraDash);

            chkEnabled.AutoSize = true; chkEnabled.Location = new System.Drawing.Point(12, y);
            chkEnabled.Text = "Use this provider as the active sync target";
            splitMain.Panel2.Controls.Add(chkEnabled);
            y += 32;

            btnTest.Location = new System.Drawing.Point(12, y);
            btnTest.Size = new System.Drawing.Size(140, 25);
            btnTest.Text = "Test connection";
            btnTest.UseVisualStyleBackColor = true;
            btnTest.Click += btnTest_Click;
            splitMain.Panel2.Controls.Add(btnTest);
            btnSave.Location = new System.Drawing.Point(158, y);
            btnSave.Size = new System.Drawing.Size(100, 25);
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            splitMain.Panel2.Controls.Add(btnSave);
            y += 32;

            lblStatus.AutoSize = true;
            lblStatus.Location = new System.Drawing.Point(12, y + 6);
            lblStatus.Text = "";
            splitMain.Panel2.Controls.Add(lblStatus);

            // ----- Bottom panel -----
            panBottom.Dock = DockStyle.Bottom;
            panBottom.Height = 40;
            panBottom.Padding = new Padding(8, 6, 8, 6);
            panBottom.Controls.Add(btnSyncNow);
            panBottom.Controls.Add(btnRestore);
            panBottom.Controls.Add(btnClose);
            btnSyncNow.Location = new System.Drawing.Point(12, 6);
            btnSyncNow.Size = new System.Drawing.Size(140, 25);
            btnSyncNow.Text = "Sync now";
            btnSyncNow.UseVisualStyleBackColor = true;
            btnSyncNow.Click += btnSyncNow_Click;
            btnRestore.Location = new System.Drawing.Point(158, 6);
            btnRestore.Size = new System.Drawing.Size(180, 25);
            btnRestore.Text = "Restore from backup…";
            btnRestore.UseVisualStyleBackColor = true;
            btnRestore.Click += btnRestore_Click;
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.Size = new System.Drawing.Size(80, 25);
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += (s, e) => Close();
            // Re-position Close at runtime so it hugs the right edge of the bottom panel.
            panBottom.Resize += delegate { btnClose.Location = new System.Drawing.Point(panBottom.Width - btnClose.Width - 12, 6); };

            // ----- Form -----
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(960, 560);
            MinimumSize = new System.Drawing.Size(720, 470);
            Controls.Add(splitMain);
            Controls.Add(panBottom);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            Name = "FormSyncSettings";
            Text = "Online sync";
            StartPosition = FormStartPosition.CenterScreen;
            splitMain.Panel1.ResumeLayout(false);
            splitMain.Panel2.ResumeLayout(false);
            splitMain.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitMain).EndInit();
            splitMain.ResumeLayout(false);
            panBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
