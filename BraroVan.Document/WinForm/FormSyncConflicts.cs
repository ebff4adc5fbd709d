/*
 * Lists T_File rows whose SyncStatus is 'conflict' and lets the user rescan, or resolve the
 * selected rows either way through SyncWorker. Reload runs on Load and after every action,
 * rebuilding the list from the query. Each item's Tag holds its FileId, which the resolve handlers
 * read back, skipping ids of zero or less. Scans and keep-remote downloads run through Task.Run,
 * while keep-local calls run on the UI thread. Every handler writes lblStatus, and each ends with
 * Reload, which sets it again.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
	/// <summary>
	/// UI for sync conflict management.
	/// Operates against the T_File.SyncStatus = 'conflict' rows.
	/// </summary>
	public class FormSyncConflicts : Form
	{
		private Panel panTop;
		private Panel panBottom;
		private Button btnScan;
		private Label lblStatus;
		private ProgressBar progressBar;
		private ListView lvConflicts;
		private ColumnHeader colName;
		private ColumnHeader colRemote;
		private ColumnHeader colDetected;
		private ColumnHeader colReason;
		private Button btnKeepLocal;
		private Button btnKeepRemote;
		private Button btnClose;

		public FormSyncConflicts()
		{
			InitializeComponent();
			Load += (s, e) => Reload();
			KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
		}

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The list is cleared before querying, so a failed or empty query leaves it empty with
		/// only a status message. The finally block pairs EndUpdate with BeginUpdate on every
		/// return path.
		/// </summary>
		private void Reload()
		{
			lvConflicts.BeginUpdate();
			try
			{
				lvConflicts.Items.Clear();
				DataTable dt;
				try
				{
					dt = Db.GetDataTable(
						"SELECT FileId, FileName, RemotePath, LastSyncedAt, SyncErrorMsg " +
						"FROM T_File WHERE SyncStatus = 'conflict' ORDER BY LastSyncedAt DESC");
				}
				catch (Exception ex)
				{
					lblStatus.Text = "Load failed: " + ex.Message;
					return;
				}
				if (dt == null || dt.Rows.Count == 0)
				{
					lblStatus.Text = "No open conflicts.";
					return;
				}
				foreach (DataRow r in dt.Rows)
				{
					var item = new ListViewItem(SafeStr(r["FileName"]));
					item.SubItems.Add(SafeStr(r["RemotePath"]));
					item.SubItems.Add(FormatDate(r["LastSyncedAt"]));
					item.SubItems.Add(SafeStr(r["SyncErrorMsg"]));
					// A null, non-numeric or out-of-range FileId becomes 0, and the resolve
					// handlers skip it.
					item.Tag = SafeInt(r["FileId"]);
					lvConflicts.Items.Add(item);
				}
				lblStatus.Text = $"{dt.Rows.Count} conflict(s) — pick one and choose a winner.";
			}
			finally { lvConflicts.EndUpdate(); }
		}

		private async void btnScan_Click(object sender, EventArgs e)
		{
			// Disabling the button blocks a second scan while this one is awaited.
			btnScan.Enabled = false;
			progressBar.Visible = true;
			progressBar.Value = 0;
			lblStatus.Text = "Scanning…";
			SyncWorker.ConflictScanResult result = null;
			try
			{
				result = await Task.Run(() => SyncWorker.ScanForConflicts((done, total) =>
				{
					// Marshal back to UI for the progress bar.
					if (total <= 0) return;
					// For example, done=3 and total=8 gives 300/8 = 37. The long cast keeps
					// done*100 from overflowing, and Min caps the value at 100. The total <= 0
					// check above avoids dividing by zero.
					int pct = (int)Math.Min(100L, (long)done * 100 / total);
					// The callback runs on the worker thread, so controls are touched only through
					// BeginInvoke, which queues the update without blocking the scan.
					BeginInvoke(new Action(() =>
					{
						progressBar.Value = pct;
						lblStatus.Text = $"Scanning… {done}/{total}";
					}));
				}));
			}
			catch (Exception ex)
			{
				// GetBaseException reports the innermost exception's message.
				lblStatus.Text = "Scan failed: " + ex.GetBaseException().Message;
			}
			finally
			{
				progressBar.Visible = false;
				btnScan.Enabled = true;
			}
			if (result != null)
				lblStatus.Text = $"Scan complete — checked {result.Checked}, found {result.Conflicts} conflict(s), {result.Errors} error(s).";
			// Reload runs even after a failed scan.
			Reload();
		}

		private void btnKeepLocal_Click(object sender, EventArgs e)
		{
			if (lvConflicts.SelectedItems.Count == 0) return;
			var ans = MessageBox.Show(
				"Re-upload the local copy to the remote? The remote version will be overwritten.",
				"Keep local", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if (ans != DialogResult.OK) return;

			int n = 0;
			// n counts every selected item with a positive id, whatever the call did.
			foreach (ListViewItem sel in lvConflicts.SelectedItems)
			{
				int fid = sel.Tag is int v ? v : 0;
				if (fid <= 0) continue;
				SyncWorker.ResolveConflictKeepLocal(fid);
				n++;
			}
			lblStatus.Text = $"{n} file(s) queued for re-upload.";
			Reload();
		}

		private async void btnKeepRemote_Click(object sender, EventArgs e)
		{
			if (lvConflicts.SelectedItems.Count == 0) return;
			var ans = MessageBox.Show(
				"Download the remote copy and overwrite the local file? " +
                "The local file is moved to a sibling .sync-tmp staging file first to avoid half-writes.",
				"Keep remote", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			if (ans != DialogResult.OK) return;

			btnKeepRemote.Enabled = false;
			int success = 0, fail = 0;
			try
			{
				// Items are resolved one at a time, awaiting each download before the next. Only
				// this button is disabled meanwhile.
				foreach (ListViewItem sel in lvConflicts.SelectedItems)
				{
					int fid = sel.Tag is int v ? v : 0;
					if (fid <= 0) continue;
					bool ok = await Task.Run(() => SyncWorker.ResolveConflictKeepRemote(fid));
					if (ok) success++; else fail++;
				}
			}
			finally { btnKeepRemote.Enabled = true; }
			lblStatus.Text = $"Replaced {success} local file(s); {fail} failed.";
			Reload();
		}

		private static string SafeStr(object v) => v == null || v is DBNull ? string.Empty : v.ToString();
		/// <summary>
		/// An int passes through and a long in int range is narrowed; anything else is parsed as
		/// text. For example, "42" gives 42, while 5000000000L fails the parse and gives 0.
		/// </summary>
		private static int SafeInt(object v)
		{
			if (v == null || v is DBNull) return 0;
			if (v is int iv) return iv;
			if (v is long lv && lv >= int.MinValue && lv <= int.MaxValue) return (int)lv;
			return int.TryParse(v.ToString(), out int x) ? x : 0;
		}
		private static string FormatDate(object v)
		{
			string s = SafeStr(v);
			if (string.IsNullOrEmpty(s)) return string.Empty;
			// Unparseable text is shown as it is. ToLocalTime treats a parsed value of unspecified
			// kind as UTC.
			if (!DateTime.TryParse(s, out DateTime dt)) return s;
			return dt.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		}

		// === Designer-fixture ===
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adding the list before both panels lets the panels claim the top and bottom edges before
		/// the list fills the rest. The Close button is repositioned on every bottom-panel resize
		/// to sit 12 px from the right edge.
		/// </summary>
		private void InitializeComponent()
		{
			this.panTop = new System.Windows.Forms.Panel();
			this.btnScan = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lvConflicts = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colRemote = new System.Windows.Forms.ColumnHeader();
			this.colDetected = new System.Windows.Forms.ColumnHeader();
			this.colReason = new System.Windows.Forms.ColumnHeader();
			this.panBottom = new System.Windows.Forms.Panel();
			this.btnKeepLocal = new System.Windows.Forms.Button();
			this.btnKeepRemote = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();

			this.panTop.SuspendLayout();
			this.panBottom.SuspendLayout();
			this.SuspendLayout();

			this.panTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panTop.Height = 44;
			this.panTop.Padding = new System.Windows.Forms.Padding(8);
			this.panTop.Controls.Add(this.progressBar);
			this.panTop.Controls.Add(this.lblStatus);
			this.panTop.Controls.Add(this.btnScan);

			this.btnScan.Location = new System.Drawing.Point(12, 6);
			this.btnScan.Size = new System.Drawing.Size(140, 25);
			this.btnScan.Text = "Scan for conflicts";
			this.btnScan.UseVisualStyleBackColor = true;
			this.btnScan.Click += new System.EventHandler(this.btnScan_Click);

			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(160, 12);
			this.lblStatus.Text = "";

			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Height = 6;
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.Visible = false;

			this.lvConflicts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvConflicts.View = System.Windows.Forms.View.Details;
			this.lvConflicts.FullRowSelect = true;
			this.lvConflicts.GridLines = true;
			this.lvConflicts.MultiSelect = true;
			this.lvConflicts.HideSelection = false;
			this.lvConflicts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colName, this.colRemote, this.colDetected, this.colReason });
			this.colName.Text = "Name"; this.colName.Width = 240;
			this.colRemote.Text = "Remote path"; this.colRemote.Width = 280;
			this.colDetected.Text = "Detected"; this.colDetected.Width = 130;
			this.colReason.Text = "Reason"; this.colReason.Width = 240;

			this.panBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panBottom.Height = 40;
			this.panBottom.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
			this.panBottom.Controls.Add(this.btnKeepLocal);
			this.panBottom.Controls.Add(this.btnKeepRemote);
			this.panBottom.Controls.Add(this.btnClose);

			this.btnKeepLocal.Location = new System.Drawing.Point(12, 6);
			this.btnKeepLocal.Size = new System.Drawing.Size(180, 25);
			this.btnKeepLocal.Text = "Keep local (re-upload)";
			this.btnKeepLocal.UseVisualStyleBackColor = true;
			this.btnKeepLocal.Click += new System.EventHandler(this.btnKeepLocal_Click);

			this.btnKeepRemote.Location = new System.Drawing.Point(200, 6);
			this.btnKeepRemote.Size = new System.Drawing.Size(220, 25);
			this.btnKeepRemote.Text = "Keep remote (overwrite local)";
			this.btnKeepRemote.UseVisualStyleBackColor = true;
			this.btnKeepRemote.Click += new System.EventHandler(this.btnKeepRemote_Click);

			this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnClose.Size = new System.Drawing.Size(80, 25);
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler((s, e) => Close());
			this.panBottom.Resize += (s, e) =>
			{
				this.btnClose.Location = new System.Drawing.Point(this.panBottom.Width - this.btnClose.Width - 12, 6);
			};

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(960, 520);
			this.MinimumSize = new System.Drawing.Size(720, 360);
			this.Controls.Add(this.lvConflicts);
			this.Controls.Add(this.panTop);
			this.Controls.Add(this.panBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.Name = "FormSyncConflicts";
			this.Text = "Sync conflicts";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

			this.panTop.ResumeLayout(false);
			this.panTop.PerformLayout();
			this.panBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
