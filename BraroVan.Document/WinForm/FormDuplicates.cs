/*
 * Shows the open duplicate-file groups that DuplicateScanner reports, one ListView group per
 * duplicate group with its member files as rows. The list is rebuilt from scratch by Refresh_ when
 * the form loads and after each scan, dismiss, bulk keep or accepted compare. Each row carries a
 * MemberTag, so the one selected row gives both the file id for the open-file callback and the
 * group id for the group actions. Actions ask for confirmation first, then call DuplicateScanner
 * or FormCompare, then refresh.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    public class FormDuplicates : Form
    {
        /// <summary>
        /// Called with the selected file id by Open in tree and by double-click. It is null when
        /// the parameterless constructor is used, and then those actions do nothing.
        /// </summary>
        private readonly Action<int> _onOpenFile;

        public FormDuplicates()
            : this(onOpenFile: null)
        {
        }

        public FormDuplicates(Action<int> onOpenFile)
        {
            InitializeComponent();
            _onOpenFile = onOpenFile;
            // The first refresh runs on Load rather than here, so the list is filled only once the
            // form is about to be shown.
            Load += FormDuplicates_Load;
            // Esc closes the form. Without a CancelButton WinForms does not
            // wire Esc automatically, so it is handled here.
            this.KeyPreview = true;
            this.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
        }

        private void FormDuplicates_Load(object sender, EventArgs e)
        {
            Refresh_();
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            // Disabling the button blocks a second scan from starting while this one runs on the
            // UI thread.
            btnScan.Enabled = false;
            lblStatus.Text = "Scanning…";
            // Lets the label repaint with "Scanning…" before the blocking Scan call starts.
            Application.DoEvents();
            try
            {
                var r = DuplicateScanner.Scan();
                lblStatus.Text = $"Scan complete — {r.GroupsFound} groups, {r.FilesFlagged} files.";
                Refresh_();
            }
            finally
            {
                // Runs in finally, so the button comes back even if Scan throws. The exception
                // itself still propagates.
                btnScan.Enabled = true;
            }
        }

        /// <summary>
        /// Clears and repopulates the whole list between BeginUpdate and EndUpdate. EndUpdate sits
        /// in finally so the early return on no groups does not leave the control suspended.
        /// </summary>
        private void Refresh_()
        {
            lvGroups.BeginUpdate();
            try
            {
                lvGroups.Items.Clear();
                lvGroups.Groups.Clear();
                DataTable groups = null;
                // Any failure while loading groups is swallowed and shown as "No open duplicate
                // groups."
                try { groups = DuplicateScanner.GetOpenGroups(); } catch { }
                if (groups == null || groups.Rows.Count == 0)
                {
                    lblStatus.Text = "No open duplicate groups.";
                    return;
                }

                long totalReclaim = 0;
                foreach (DataRow g in groups.Rows)
                {
                    int groupId = SafeInt(g["GroupId"]);
                    string kind = SafeStr(g["DetectionType"]);
                    int variants = SafeInt(g["variants"]);
                    long totalSize = SafeLong(g["total_size"]);
                    long biggest = SafeLong(g["biggest"]);
                    // Space freed by keeping only the largest copy. For example, files of 100, 300
                    // and 600 bytes give a total of 1000 and a biggest of 600, so 400 is
                    // reclaimable. Math.Max keeps bad data from producing a negative value.
                    long reclaim = Math.Max(0, totalSize - biggest);
                    totalReclaim += reclaim;

                    string kindLabel = Pretty(kind) + " — " + variants + " files, " + FormatSize(totalSize) + " total, ~" + FormatSize(reclaim) + " reclaimable";

                    var grp = new ListViewGroup("g" + groupId, kindLabel) { Tag = groupId };
                    lvGroups.Groups.Add(grp);

                    DataTable members = null;
                    // If members fail to load, the group header stays but has no rows.
                    try { members = DuplicateScanner.GetMembers(groupId); } catch { }
                    if (members == null) continue;
                    foreach (DataRow m in members.Rows)
                    {
                        // The empty text fills the narrow unlabeled first column. The sub-items
                        // follow the column order set in InitializeComponent.
                        var lvi = new ListViewItem(string.Empty, grp);
                        lvi.SubItems.Add(SafeStr(m["FileName"]));
                        lvi.SubItems.Add(SafeStr(m["FolderName"]));
                        lvi.SubItems.Add(FormatDate(m["FileDate"]));
                        lvi.SubItems.Add(FormatSize(SafeLong(m["FileSize"])));
                        lvi.SubItems.Add(SafeStr(m["FilePath"]));
                        lvi.Tag = new MemberTag
                        {
                            FileId = SafeInt(m["FileId"]),
                            GroupId = groupId,
                            MemberId = SafeInt(m["MemberId"]),
                        };
                        lvGroups.Items.Add(lvi);
                    }
                }

                lblStatus.Text = lvGroups.Groups.Count + " open groups, " + lvGroups.Items.Count + " files, " +
                                 "~" + FormatSize(totalReclaim) + " reclaimable.";
            }
            finally
            {
                lvGroups.EndUpdate();
            }
        }

        // ---------------------------------------------------------------------
        // Button handlers
        // ---------------------------------------------------------------------

        private void btnOpenInTree_Click(object sender, EventArgs e)
        {
            var fileId = SelectedFileId();
            // A file id of 0 means no row is selected or the row has no tag.
            if (fileId > 0 && _onOpenFile != null) _onOpenFile(fileId);
        }

        private void btnDismiss_Click(object sender, EventArgs e)
        {
            var groupId = SelectedGroupId();
            // Without a selected row there is no group to act on, so this returns silently.
            if (groupId <= 0) return;
            var ans = MessageBox.Show(
                "Mark this group as an intentional duplicate? It won't re-surface on future scans.",
                "Mark as intentional",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question);
            if (ans != DialogResult.OK) return;
            DuplicateScanner.ResolveGroup(groupId, "dismissed");
            Refresh_();
        }

        private void btnKeepNewest_Click(object sender, EventArgs e) => BulkResolve("newest");
        private void btnKeepLargest_Click(object sender, EventArgs e) => BulkResolve("largest");
        private void btnKeepOldest_Click(object sender, EventArgs e) => BulkResolve("oldest");

        private void BulkResolve(string policy)
        {
            int groupId = SelectedGroupId();
            if (groupId <= 0)
            {
                MessageBox.Show("Pick any row in the group first.", "Bulk resolve",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // This value is used only in the prompt and status text. Any policy other than newest
            // or largest is worded as "oldest", while the raw policy string is what goes to
            // BulkResolveGroup.
            string label = policy == "newest" ? "newest" : policy == "largest" ? "largest" : "oldest";
            if (MessageBox.Show(
                "Keep the " + label + " file in this group and move the others to Trash? " +
                "You can restore them within 30 days.",
                "Keep " + label,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            // Returns how many files were moved, which is reported in the status line.
            int trashed = DuplicateScanner.BulkResolveGroup(groupId, policy);
            lblStatus.Text = "Kept " + label + " — " + trashed + " file(s) moved to Trash.";
            Refresh_();
        }

        private void btnCompare_Click(object sender, EventArgs e)
        {
            int groupId = SelectedGroupId();
            if (groupId <= 0) return;
            using (var dlg = new FormCompare(groupId))
            {
                // The list is rebuilt only when the compare dialog closes with OK.
                if (dlg.ShowDialog(this) == DialogResult.OK) Refresh_();
            }
        }

        private void lvGroups_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a row behaves exactly like the Open in tree button.
            btnOpenInTree_Click(sender, e);
        }

        // ---------------------------------------------------------------------
        // Helpers
        // ---------------------------------------------------------------------

        private int SelectedFileId()
        {
            if (lvGroups.SelectedItems.Count == 0) return 0;
            // MultiSelect is off, so at most one item is selected. Returning 0 is the "nothing
            // usable" signal that callers check for.
            var tag = lvGroups.SelectedItems[0].Tag as MemberTag;
            return tag != null ? tag.FileId : 0;
        }

        private int SelectedGroupId()
        {
            if (lvGroups.SelectedItems.Count == 0) return 0;
            var tag = lvGroups.SelectedItems[0].Tag as MemberTag;
            return tag != null ? tag.GroupId : 0;
        }

        private static string Pretty(string detectionType)
        {
            switch (detectionType)
            {
                case "hash": return "Byte-identical";
                case "name": return "Same name, different content";
                // Unknown detection types are shown as they are, and a null type becomes "Group".
                default: return detectionType ?? "Group";
            }
        }

        private static string SafeStr(object v) => v == null || v == DBNull.Value ? string.Empty : v.ToString();

        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            // A long outside the int range falls through to TryParse, which also fails, so the
            // result is 0.
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out var p) ? p : 0;
        }

        private static long SafeLong(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is long l) return l;
            if (v is int i) return i;
            // Other types are parsed from their text, so a decimal 12.5 gives "12.5", which
            // long.TryParse rejects, and the result is 0.
            return long.TryParse(v.ToString(), out var p) ? p : 0;
        }

        private static string FormatDate(object v)
        {
            var s = SafeStr(v);
            if (string.IsNullOrEmpty(s)) return string.Empty;
            // Parses with the current culture. Text that does not parse is shown unchanged rather
            // than blanked.
            return DateTime.TryParse(s, out var d) ? d.ToShortDateString() : s;
        }

        private static string FormatSize(long bytes)
        {
            // Zero or negative sizes show a dash. For example, 1536 bytes becomes 1536 / 1024.0 =
            // 1.5, which prints as "1.5 KB" in the current culture's number format.
            if (bytes <= 0) return "—";
            if (bytes < 1024) return bytes + " B";
            if (bytes < 1024L * 1024) return (bytes / 1024.0).ToString("0.#") + " KB";
            if (bytes < 1024L * 1024 * 1024) return (bytes / (1024.0 * 1024)).ToString("0.#") + " MB";
            return (bytes / (1024.0 * 1024 * 1024)).ToString("0.##") + " GB";
        }

        // designer
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the top scan panel, the grouped details list that fills the middle, and the
        /// two-row bottom button panel. The Close button's position is set only by the panel Resize
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.panTop = new Panel();
            this.btnScan = new Button();
            this.lblStatus = new Label();
            this.lvGroups = new ListView();
            this.colSelector = new ColumnHeader();
            this.colName = new ColumnHeader();
            this.colFolder = new ColumnHeader();
            this.colModified = new ColumnHeader();
            this.colSize = new ColumnHeader();
            this.colPath = new ColumnHeader();
            this.panBottom = new Panel();
            this.btnOpenInTree = new Button();
            this.btnCompare = new Button();
            this.btnKeepNewest = new Button();
            this.btnKeepLargest = new Button();
            this.btnKeepOldest = new Button();
            this.btnDismiss = new Button();
            this.btnClose = new Button();
            this.panTop.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.SuspendLayout();

            this.panTop.Dock = DockStyle.Top;
            this.panTop.Height = 40;
            this.panTop.Padding = new Padding(8, 8, 8, 4);
            this.panTop.Controls.Add(this.btnScan);
            this.panTop.Controls.Add(this.lblStatus);

            this.btnScan.Location = new System.Drawing.Point(12, 6);
            this.btnScan.Size = new System.Drawing.Size(100, 25);
            this.btnScan.Text = "Scan now";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new EventHandler(this.btnScan_Click);

            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(124, 12);
            this.lblStatus.Text = "";

            this.lvGroups.Dock = DockStyle.Fill;
            this.lvGroups.View = View.Details;
            this.lvGroups.FullRowSelect = true;
            this.lvGroups.GridLines = true;
            this.lvGroups.MultiSelect = false;
            this.lvGroups.HideSelection = false;
            this.lvGroups.ShowGroups = true;
            this.lvGroups.Columns.AddRange(new[] { this.colSelector, this.colName, this.colFolder, this.colModified, this.colSize, this.colPath });
            this.lvGroups.DoubleClick += new EventHandler(this.lvGroups_DoubleClick);

            this.colSelector.Text = ""; this.colSelector.Width = 20;
            this.colName.Text = "Name"; this.colName.Width = 220;
            this.colFolder.Text = "Folder"; this.colFolder.Width = 160;
            this.colModified.Text = "Modified"; this.colModified.Width = 100;
            this.colSize.Text = "Size"; this.colSize.Width = 80; this.colSize.TextAlign = HorizontalAlignment.Right;
            this.colPath.Text = "Path"; this.colPath.Width = 320;

            this.panBottom.Dock = DockStyle.Bottom;
            this.panBottom.Height = 76;
            this.panBottom.Padding = new Padding(8, 6, 8, 6);
            this.panBottom.Controls.Add(this.btnKeepNewest);
            this.panBottom.Controls.Add(this.btnKeepLargest);
            this.panBottom.Controls.Add(this.btnKeepOldest);
            this.panBottom.Controls.Add(this.btnCompare);
            this.panBottom.Controls.Add(this.btnOpenInTree);
            this.panBottom.Controls.Add(this.btnDismiss);
            this.panBottom.Controls.Add(this.btnClose);

            this.btnKeepNewest.Location = new System.Drawing.Point(12, 6);
            this.btnKeepNewest.Size = new System.Drawing.Size(110, 25);
            this.btnKeepNewest.Text = "Keep newest";
            this.btnKeepNewest.UseVisualStyleBackColor = true;
            this.btnKeepNewest.Click += new EventHandler(this.btnKeepNewest_Click);

            this.btnKeepLargest.Location = new System.Drawing.Point(128, 6);
            this.btnKeepLargest.Size = new System.Drawing.Size(110, 25);
            this.btnKeepLargest.Text = "Keep largest";
            this.btnKeepLargest.UseVisualStyleBackColor = true;
            this.btnKeepLargest.Click += new EventHandler(this.btnKeepLargest_Click);

            this.btnKeepOldest.Location = new System.Drawing.Point(244, 6);
            this.btnKeepOldest.Size = new System.Drawing.Size(110, 25);
            this.btnKeepOldest.Text = "Keep oldest";
            this.btnKeepOldest.UseVisualStyleBackColor = true;
            this.btnKeepOldest.Click += new EventHandler(this.btnKeepOldest_Click);

            this.btnCompare.Location = new System.Drawing.Point(360, 6);
            this.btnCompare.Size = new System.Drawing.Size(100, 25);
            this.btnCompare.Text = "Compare...";
            this.btnCompare.UseVisualStyleBackColor = true;
            this.btnCompare.Click += new EventHandler(this.btnCompare_Click);

            this.btnOpenInTree.Location = new System.Drawing.Point(12, 40);
            this.btnOpenInTree.Size = new System.Drawing.Size(120, 25);
            this.btnOpenInTree.Text = "Open in tree";
            this.btnOpenInTree.UseVisualStyleBackColor = true;
            this.btnOpenInTree.Click += new EventHandler(this.btnOpenInTree_Click);

            this.btnDismiss.Location = new System.Drawing.Point(140, 40);
            this.btnDismiss.Size = new System.Drawing.Size(160, 25);
            this.btnDismiss.Text = "Mark as intentional";
            this.btnDismiss.UseVisualStyleBackColor = true;
            this.btnDismiss.Click += new EventHandler(this.btnDismiss_Click);

            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Size = new System.Drawing.Size(80, 25);
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += (s, e) => Close();

            // keep Close button right-anchored and repositioned on resize
            this.panBottom.Resize += (s, e) =>
            {
                btnClose.Location = new System.Drawing.Point(panBottom.Width - btnClose.Width - 12, 40);
            };

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.MinimumSize = new System.Drawing.Size(720, 400);
            this.Controls.Add(this.lvGroups);
            this.Controls.Add(this.panTop);
            this.Controls.Add(this.panBottom);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.Name = "FormDuplicates";
            this.Text = "Duplicate files";
            this.StartPosition = FormStartPosition.CenterParent;
            this.panTop.ResumeLayout(false);
            this.panTop.PerformLayout();
            this.panBottom.ResumeLayout(false);
            this.panBottom.PerformLayout();
            this.ResumeLayout(false);
        }

        private Panel panTop;
        private Button btnScan;
        private Label lblStatus;
        private ListView lvGroups;
        private ColumnHeader colSelector;
        private ColumnHeader colName;
        private ColumnHeader colFolder;
        private ColumnHeader colModified;
        private ColumnHeader colSize;
        private ColumnHeader colPath;
        private Panel panBottom;
        private Button btnOpenInTree;
        private Button btnCompare;
        private Button btnKeepNewest;
        private Button btnKeepLargest;
        private Button btnKeepOldest;
        private Button btnDismiss;
        private Button btnClose;

        /// <summary>
        /// The per-row payload read by SelectedFileId and SelectedGroupId. GroupId repeats the
        /// ListViewGroup's Tag so that a single selected row is enough to find its group.
        /// </summary>
        private sealed class MemberTag
        {
            public int FileId;
            public int GroupId;
            public int MemberId;
        }
    }
}
