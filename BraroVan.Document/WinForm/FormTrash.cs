/*
 * Shows the soft-deleted rows of T_File in a list and lets the user restore them, purge selected
 * ones, or purge everything past the grace period. Each action goes through DuplicateScanner and
 * then calls Refresh_, which queries again and rebuilds the whole list. Each list item keeps its
 * file id in Tag, and the purge and restore handlers read it from there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Trash view. Lists every soft-deleted file with its deletion time, reason,
    /// size and path. Selected files can be restored or permanently removed from
    /// the database, and the whole trash can be emptied of entries older than the
    /// grace period. Files on disk are never touched.
    /// </summary>
    public class FormTrash : Form
    {
        /// <summary>
        /// Used for the stale test, the status text and the EmptyTrash argument. The Empty button's
        /// label repeats the number as literal text, so a change here must also be made there.
        /// </summary>
        const int GraceDays = 30;

        System.ComponentModel.IContainer components;
        Panel panTop;
        Label lblStatus;
        Button btnEmpty;
        ListView lvTrash;
        ColumnHeader colName;
        ColumnHeader colDeleted;
        ColumnHeader colReason;
        ColumnHeader colSize;
        ColumnHeader colPath;
        Panel panBottom;
        Button btnRestore;
        Button btnPurgeOne;
        Button btnClose;

        public FormTrash()
        {
            InitializeComponent();
            Load += (s, e) => Refresh_();
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
        }

        /// <summary>
        /// Rebuilds the list from scratch and sets the status line. Both the empty case and the
        /// filled case write lblStatus, so it always reflects the last query.
        /// </summary>
        void Refresh_()
        {
            // The finally block runs EndUpdate even on the early return for an empty trash, so the
            // list is never left frozen.
            lvTrash.BeginUpdate();
            try
            {
                lvTrash.Items.Clear();
                DataTable dt = null;
                try
                {
                    // Rows with a non-null, non-empty DeletedAt count as trashed. The newest
                    // deletions come first.
                    dt = Db.GetDataTable(
                        "SELECT FileId, FileName, FilePath, FileSize, DeletedAt, DeletedReason " +
                        "FROM T_File WHERE DeletedAt IS NOT NULL AND DeletedAt <> '' " +
                        "ORDER BY DeletedAt DESC");
                }
                catch (Exception)
                {
                }
                // If the query fails, dt stays null and the form shows the same message as for an
                // empty trash.
                if (dt == null || dt.Rows.Count == 0)
                {
                    lblStatus.Text = "Trash is empty.";
                    return;
                }
                var nowUtc = DateTime.UtcNow;
                int stale = 0;
                foreach (DataRow r in dt.Rows)
                {
                    var paddingDays = ParseDate(r["DeletedAt"]);
                    // An unparseable date becomes MinValue and is never counted as stale. Example:
                    // deleted 31 days ago gives 31 > 30, which is stale and greyed. Exactly 30.0
                    // days is not stale.
                    bool isStale = paddingDays != DateTime.MinValue && (nowUtc - paddingDays).TotalDays > GraceDays;
                    if (isStale) stale++;
                    var item = new ListViewItem(SafeStr(r["FileName"]));
                    item.SubItems.Add(FormatDate(paddingDays));
                    item.SubItems.Add(SafeStr(r["DeletedReason"]));
                    item.SubItems.Add(FormatSize(SafeLong(r["FileSize"])));
                    item.SubItems.Add(SafeStr(r["FilePath"]));
                    // An unreadable id becomes 0, and both action handlers skip it through their
                    // id > 0 check.
                    item.Tag = SafeInt(r["FileId"]);
                    if (isStale) item.ForeColor = Color.Gray;
                    lvTrash.Items.Add(item);
                }
                lblStatus.Text = $"{dt.Rows.Count} files in trash — {stale} past the {GraceDays}-day grace period.";
            }
            finally
            {
                lvTrash.EndUpdate();
            }
        }

        void btnRestore_Click(object sender, EventArgs e)
        {
            if (lvTrash.SelectedItems.Count == 0) return;
            int restored = 0;
            foreach (ListViewItem it in lvTrash.SelectedItems)
            {
                // Only positive int tags are acted on, so the count can be lower than the number
                // of selected items.
                if (it.Tag is int id && id > 0)
                {
                    DuplicateScanner.RestoreFile(id);
                    restored++;
                }
            }
            lblStatus.Text = $"Restored {restored} file(s). They'll reappear in the tree on the next project reload.";
            Refresh_();
        }

        void btnPurgeOne_Click(object sender, EventArgs e)
        {
            if (lvTrash.SelectedItems.Count == 0) return;
            if (MessageBox.Show(
                    $"Permanently delete {lvTrash.SelectedItems.Count} file(s) from the database? " +
                    "The files on disk are NOT removed.",
                    "Delete permanently",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning) != DialogResult.OK)
                return;
            int purged = 0;
            foreach (ListViewItem it in lvTrash.SelectedItems)
            {
                if (it.Tag is int id && id > 0)
                {
                    DuplicateScanner.HardDeleteFile(id);
                    purged++;
                }
            }
            lblStatus.Text = $"Permanently deleted {purged} file(s) from the database.";
            Refresh_();
        }

        void btnEmpty_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(
                    $"Permanently delete all files older than {GraceDays} days from the database? " +
                    "The files on disk are NOT removed.",
                    "Empty trash",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning) != DialogResult.OK)
                return;
            // The status text treats the return value as the number of rows removed.
            var n = DuplicateScanner.EmptyTrash(GraceDays);
            lblStatus.Text = $"Emptied trash — {n} file(s) permanently removed from the database.";
            Refresh_();
        }

        static string SafeStr(object v) => v == null || v == DBNull.Value ? string.Empty : v.ToString();
        /// <summary>
        /// Example: a long 5 gives 5. A long above int.MaxValue fails the range check, then fails
        /// int.TryParse on its text, and gives 0.
        /// </summary>
        static int SafeInt(object v) =>
            v == null || v == DBNull.Value ? 0 :
            v is int i ? i : (v is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : (int.TryParse(v.ToString(), out var ii) ? ii : 0));
        static long SafeLong(object v) =>
            v == null || v == DBNull.Value ? 0L :
            v is long l ? l : (v is int i ? i : (long.TryParse(v.ToString(), out var ll) ? ll : 0L));
        static DateTime ParseDate(object v) =>
            DateTime.TryParse(SafeStr(v), out var d) ? d : DateTime.MinValue;
        /// <summary>
        /// DateTime.ToLocalTime treats a time with no kind as UTC before it converts the value.
        /// </summary>
        static string FormatDate(DateTime d) =>
            d == DateTime.MinValue ? string.Empty : d.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        /// <summary>
        /// Example: 1536 bytes gives "1.5 KB", 1024 gives "1 KB", and 0 or a negative size gives a
        /// dash.
        /// </summary>
        static string FormatSize(long bytes)
        {
            if (bytes <= 0) return "—";
            if (bytes < 1024) return bytes + " B";
            if (bytes < 1024 * 1024) return (bytes / 1024.0).ToString("0.#") + " KB";
            if (bytes < 1024L * 1024 * 1024) return (bytes / (1024.0 * 1024)).ToString("0.#") + " MB";
            return (bytes / (1024.0 * 1024 * 1024)).ToString("0.##") + " GB";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// WinForms docks controls in reverse order of addition. Because lvTrash is added first, it
        /// fills whatever space the two panels leave. The Resize handler keeps Close pinned 12 px
        /// from the bottom panel's right edge.
        /// </summary>
        void InitializeComponent()
        {
            panTop = new Panel();
            lblStatus = new Label();
            btnEmpty = new Button();
            lvTrash = new ListView();
            colName = new ColumnHeader();
            colDeleted = new ColumnHeader();
            colReason = new ColumnHeader();
            colSize = new ColumnHeader();
            colPath = new ColumnHeader();
            panBottom = new Panel();
            btnRestore = new Button();
            btnPurgeOne = new Button();
            btnClose = new Button();
            panTop.SuspendLayout();
            panBottom.SuspendLayout();
            SuspendLayout();

            panTop.Dock = DockStyle.Top;
            panTop.Height = 40;
            panTop.Padding = new Padding(8, 8, 8, 4);
            panTop.Controls.Add(lblStatus);
            panTop.Controls.Add(btnEmpty);

            btnEmpty.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnEmpty.Size = new Size(180, 25);
            btnEmpty.Text = "Empty trash (>30 days)";
            btnEmpty.UseVisualStyleBackColor = true;
            btnEmpty.Click += btnEmpty_Click;

            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(12, 12);
            lblStatus.Text = "";

            lvTrash.Dock = DockStyle.Fill;
            lvTrash.View = View.Details;
            lvTrash.FullRowSelect = true;
            lvTrash.GridLines = true;
            lvTrash.MultiSelect = true;
            lvTrash.HideSelection = false;
            lvTrash.Columns.AddRange(new[] { colName, colDeleted, colReason, colSize, colPath });

            colName.Text = "Name";
            colName.Width = 220;
            colDeleted.Text = "Deleted";
            colDeleted.Width = 130;
            colReason.Text = "Reason";
            colReason.Width = 220;
            colSize.Text = "Size";
            colSize.Width = 80;
            colSize.TextAlign = HorizontalAlignment.Right;
            colPath.Text = "Path";
            colPath.Width = 320;

            panBottom.Dock = DockStyle.Bottom;
            panBottom.Height = 40;
            panBottom.Padding = new Padding(8, 6, 8, 6);
            panBottom.Controls.Add(btnRestore);
            panBottom.Controls.Add(btnPurgeOne);
            panBottom.Controls.Add(btnClose);

            btnRestore.Location = new Point(12, 6);
            btnRestore.Size = new Size(120, 25);
            btnRestore.Text = "Restore";
            btnRestore.UseVisualStyleBackColor = true;
            btnRestore.Click += btnRestore_Click;

            btnPurgeOne.Location = new Point(140, 6);
            btnPurgeOne.Size = new Size(160, 25);
            btnPurgeOne.Text = "Delete permanently";
            btnPurgeOne.UseVisualStyleBackColor = true;
            btnPurgeOne.Click += btnPurgeOne_Click;

            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.Size = new Size(80, 25);
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += (s, e) => Close();

            panBottom.Resize += (s, e) =>
                btnClose.Location = new Point(panBottom.Width - btnClose.Width - 12, 6);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(960, 540);
            MinimumSize = new Size(720, 360);
            Controls.Add(lvTrash);
            Controls.Add(panTop);
            Controls.Add(panBottom);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            Name = "FormTrash";
            Text = "Trash";
            StartPosition = FormStartPosition.CenterScreen;
            panTop.ResumeLayout(false);
            panTop.PerformLayout();
            panBottom.ResumeLayout(false);
            panBottom.PerformLayout();
            ResumeLayout(false);
        }
    }
}
