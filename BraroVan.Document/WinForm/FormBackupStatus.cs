using System;
using System.Data;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Services;
using Strings = BraroVan.Document.Properties.Strings;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Account › Backup status: how many files are backed up, when the last one went, and every
    /// file still waiting or failing, with "Back up all" to wake the sync worker now.
    /// </summary>
    public class FormBackupStatus : Form
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Label _summary = new Label { Dock = DockStyle.Top, Height = 40, Padding = new Padding(8, 6, 8, 0) };
        private readonly Button _backUpAll = new Button { Text = Strings.Backup_BackUpAll, Width = 140, Left = 8, Top = 6 };
        private readonly Button _refresh = new Button { Text = Strings.Backup_Refresh, Width = 100, Left = 156, Top = 6 };

        public FormBackupStatus()
        {
            Text = Strings.Backup_Status_Title;
            ClientSize = new System.Drawing.Size(720, 440);
            StartPosition = FormStartPosition.CenterParent;
            _list.Columns.Add(Strings.Backup_Col_File, 240);
            _list.Columns.Add(Strings.Backup_Col_State, 90);
            _list.Columns.Add(Strings.Backup_Col_When, 130);
            _list.Columns.Add(Strings.Backup_Col_Detail, 240);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 38 };
            bottom.Controls.Add(_backUpAll);
            bottom.Controls.Add(_refresh);
            Controls.Add(_list);
            Controls.Add(_summary);
            Controls.Add(bottom);
            _refresh.Click += (s, e) => Reload();
            _backUpAll.Click += (s, e) =>
            {
                if (!SyncWorker.IsSignedIn())
                {
                    MessageBox.Show(this, Strings.Backup_NeedSignIn, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                SyncWorker.Start().Kick();
                _summary.Text += Environment.NewLine + Strings.Backup_Kicked;
            };
            Load += (s, e) => Reload();
        }

        private void Reload()
        {
            _list.Items.Clear();
            DataTable t;
            try
            {
                t = Db.GetDataTable("SELECT FileName, SyncStatus, LastSyncedAt, SyncErrorMsg, ContentHash, RemoteHash FROM T_File " +
                                    "WHERE (DeletedAt IS NULL OR DeletedAt = '') ORDER BY FileName");
            }
            catch (Exception) { t = null; }

            int total = 0, backedUp = 0, pending = 0, errors = 0;
            DateTime last = DateTime.MinValue;
            foreach (DataRow r in t?.Rows ?? new DataTable().Rows)
            {
                total++;
                string status = Convert.ToString(r["SyncStatus"]);
                string hash = Convert.ToString(r["ContentHash"]);
                if (DateTime.TryParse(Convert.ToString(r["LastSyncedAt"]), out var when) && when > last) last = when;
                // Backed up means the server holds the content the index last saw; ignored files are settled.
                if (hash.Length > 0 && hash == Convert.ToString(r["RemoteHash"]) && status != "error") { backedUp++; continue; }
                if (status == "ignored") continue;
                bool err = status == "error";
                if (err) errors++; else pending++;
                var item = new ListViewItem(Convert.ToString(r["FileName"]));
                item.SubItems.Add(err ? Strings.Backup_State_Error : Strings.Backup_State_Pending);
                item.SubItems.Add(when == DateTime.MinValue ? "" : when.ToLocalTime().ToString("yyyy-MM-dd HH:mm"));
                item.SubItems.Add(Convert.ToString(r["SyncErrorMsg"]));
                _list.Items.Add(item);
            }
            _summary.Text = string.Format(Strings.Backup_Summary_Format, backedUp, total, pending, errors) + "   " +
                (SyncWorker.IsSignedIn()
                    ? (last == DateTime.MinValue ? "" : string.Format(Strings.Backup_Last_Format, last.ToLocalTime().ToString("yyyy-MM-dd HH:mm")))
                    : Strings.Backup_NotSignedIn);
        }
    }
}
