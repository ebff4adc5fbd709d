/*
 * Shows two members of a duplicate group side by side and lets the user settle the group. On load
 * the member rows are fetched once into a DataTable, and both combo boxes list them in row order,
 * so a combo index is also a row index. Each selection change re-renders the pair. Images go to
 * picture boxes. Text and office or PDF formats go through a DiffPlex line diff into colored
 * RichTextBoxes whose vertical scrolling is mirrored, and anything else falls back to a metadata
 * list. The resolution buttons write per-member decisions, may soft-delete one file, mark the
 * group resolved and close with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;

#pragma warning disable CS8632

namespace BraroVan.Document.WinForm
{
    public class FormCompare : Form
    {
        /// <summary>
        /// Identifies the group whose members are loaded on Load and which is passed back to
        /// DuplicateScanner when resolving.
        /// </summary>
        private readonly int _groupId;
        /// <summary>
        /// Member rows in the same order as the combo items, so cmbLeft/cmbRight indexes address
        /// these rows directly; null if loading failed.
        /// </summary>
        private DataTable _members;
        /// <summary>
        /// Re-entrancy guard shared by RenderTextDiff and MirrorScroll, so a scroll caused by
        /// filling or syncing one box does not bounce back into the other.
        /// </summary>
        private bool _syncingScroll;

        /// <summary>
        /// Compared case-insensitively, so ".TXT" and ".txt" both qualify for a raw-text diff.
        /// </summary>
        private static readonly HashSet<string> _diffableTextExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".md", ".html", ".htm", ".xml", ".json", ".csv", ".log",
            ".css", ".js", ".ts", ".jsx", ".tsx", ".py", ".cs", ".vb",
            ".yaml", ".yml", ".sql", ".sh", ".ps1", ".bat", ".cmd",
            ".cfg", ".ini", ".config", ".props", ".targets", ".csproj", ".rtf"
        };

        /// <summary>
        /// Formats whose text comes from SmartPreviewExtractor rather than a direct file read, but
        /// which are still diffed line by line.
        /// </summary>
        private static readonly HashSet<string> _binaryDocExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".docx", ".docm", ".xlsx", ".xlsm", ".pptx", ".pptm", ".pdf"
        };

        private static readonly HashSet<string> _imageExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".tiff", ".tif"
        };

        public FormCompare(int groupId)
        {
            InitializeComponent();
            _groupId = groupId;
            this.Load += FormCompare_Load;
            // Escape anywhere the form receives the key closes it without setting a result.
            this.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
        }

        private void FormCompare_Load(object sender, EventArgs e)
        {
            // A failure here leaves _members null, which the check below treats the same as a
            // group that is too small.
            try { _members = DuplicateScanner.GetMembers(_groupId); }
            catch { /* will report below */ }

            if (_members == null || _members.Rows.Count < 2)
            {
                MessageBox.Show("This group has fewer than two members to compare.", "Compare",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
                return;
            }

            cmbLeft.Items.Clear();
            cmbRight.Items.Clear();
            foreach (DataRow r in _members.Rows)
            {
                // Label is the file name plus its folder, e.g. "a.txt  (Docs)"; duplicate labels
                // are possible, so selection always goes by index, never by text.
                string label = SafeStr(r["FileName"]) + "  (" + SafeStr(r["FolderName"]) + ")";
                cmbLeft.Items.Add(label);
                cmbRight.Items.Add(label);
            }
            // Each assignment raises SelectedIndexChanged. When left becomes 0, right is still -1,
            // so the first Render shows the empty state; the assignment to right then draws the
            // real pair.
            cmbLeft.SelectedIndex  = 0;
            cmbRight.SelectedIndex = 1;
            lblGroupInfo.Text      = $"Group #{_groupId} — {_members.Rows.Count} files";

            Render();
        }

        private void cmb_SelectedIndexChanged(object sender, EventArgs e) => Render();

        private void btnSwap_Click(object sender, EventArgs e)
        {
            int oldLeft  = cmbLeft.SelectedIndex;
            int oldRight = cmbRight.SelectedIndex;
            // After this first assignment both combos hold the same index, so the intermediate
            // Render briefly shows the "(pick a different file)" state until the next line
            // completes the swap.
            cmbLeft.SelectedIndex  = oldRight;
            cmbRight.SelectedIndex = oldLeft;
        }

        private void Render()
        {
            if (_members == null) return;
            int li = cmbLeft.SelectedIndex, ri = cmbRight.SelectedIndex;
            // Comparing a file with itself or with nothing is refused; ShowMode(Empty) hides all
            // three body views and leaves only the hint headers.
            if (li < 0 || ri < 0 || li == ri) { lblLeftHdr.Text = "(pick a file)"; lblRightHdr.Text = "(pick a different file)"; ShowMode(ViewMode.Empty); return; }

            DataRow lr = _members.Rows[li];
            DataRow rr = _members.Rows[ri];

            lblLeftHdr.Text  = HeaderFor(lr);
            lblRightHdr.Text = HeaderFor(rr);

            string leftPath  = ResolvePath(lr);
            string rightPath = ResolvePath(rr);

            // The view mode is chosen from the left file's extension only; the right file is
            // loaded with the same rules even if its own extension differs.
            string ext = Path.GetExtension(SafeStr(lr["FileName"])) ?? "";
            if (_imageExts.Contains(ext))
            {
                LoadImage(leftPath,  pbLeft);
                LoadImage(rightPath, pbRight);
                ShowMode(ViewMode.Image);
                return;
            }

            string leftText  = LoadTextOrPreview(leftPath,  ext);
            string rightText = LoadTextOrPreview(rightPath, ext);

            // LoadTextOrPreview returns an empty string rather than null on every path, so this
            // test mainly requires that at least one side produced text and that the extension is
            // one of the two text-capable sets.
            bool canDiff = leftText != null && rightText != null
                        && (leftText.Length + rightText.Length) > 0
                        && (_diffableTextExts.Contains(ext) || _binaryDocExts.Contains(ext));

            if (canDiff)
            {
                RenderTextDiff(leftText, rightText);
                ShowMode(ViewMode.Text);
                return;
            }

            // Fallback: side-by-side metadata table.
            FillMetadata(lr, lvLeftMeta);
            FillMetadata(rr, lvRightMeta);
            ShowMode(ViewMode.Metadata);
        }

        private static string HeaderFor(DataRow r)
        {
            string name = SafeStr(r["FileName"]);
            string folder = SafeStr(r["FolderName"]);
            // Each header is two lines, name then folder, date and size, shown in a label with
            // ellipsis.
            string date = FormatDate(r["FileDate"]);
            string size = FormatSize(SafeLong(r["FileSize"]));
            return $"{name}\n{folder}    {date}    {size}";
        }

        private static string ResolvePath(DataRow r)
        {
            string rel = SafeStr(r["FilePath"]);
            // If resolving the stored path throws, the raw stored value is used as is, and the
            // later File.Exists checks decide whether it is usable.
            try { return DocNodeData.GetFullPath(rel); }
            catch { return rel; }
        }

        private static void LoadImage(string path, PictureBox box)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) { box.Image = null; return; }
                // The stream is opened read-only with read sharing, so a file open elsewhere can
                // still be previewed.
                using var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The previous bitmap is released before loading; if the load below throws, the
                // catch clears the reference so the box never keeps a disposed image.
                box.Image?.Dispose();
                using var loaded = Image.FromStream(s);
                // Copying into a new Bitmap detaches the image from the stream, which the using
                // statements close as soon as this method returns.
                box.Image = new Bitmap(loaded);
            }
            catch (Exception) { box.Image = null; }
        }

        private static string LoadTextOrPreview(string fullPath, string ext)
        {
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath)) return string.Empty;
            try
            {
                if (_diffableTextExts.Contains(ext))
                {
                    var fi = new FileInfo(fullPath);
                    // The 2 MiB test is on bytes: a 1.5 MB file is read whole, while a 5 MB file
                    // goes to the branch below.
                    if (fi.Length <= 2 * 1024 * 1024)
                        return File.ReadAllText(fullPath);
                    // Very large text — read just the head.
                    using var sr = new StreamReader(fullPath);
                    char[] buf = new char[2 * 1024 * 1024];
                    // Only the head is kept: at most 2,097,152 chars, taking whatever this single
                    // Read call returns.
                    int read = sr.Read(buf, 0, buf.Length);
                    return new string(buf, 0, read);
                }
                if (_binaryDocExts.Contains(ext))
                {
                    string preview = SmartPreviewExtractor.ExtractPreview(fullPath, 200_000);
                    // The extractor's NOT_EXIST_FILE marker and null both become "", so they count
                    // as no text rather than as content to diff.
                    return preview == SmartPreviewExtractor.NOT_EXIST_FILE ? "" : (preview ?? "");
                }
            }
            catch (Exception) { }
            return string.Empty;
        }

        private void RenderTextDiff(string leftText, string rightText)
        {
            // Whitespace-only differences are ignored and case differences are not. The
            // side-by-side model pads the sides with Imaginary lines so both have equal line
            // counts, which lets MirrorScroll align them by line number.
            SideBySideDiffModel diff = SideBySideDiffBuilder.Diff(leftText ?? "", rightText ?? "",
                                                                  ignoreWhiteSpace: true, ignoreCase: false);
            // Set while both boxes are refilled so the VScroll events raised by Clear and
            // AppendText do not start scroll mirroring mid-render.
            _syncingScroll = true;
            try
            {
                RenderDiffSide(diff.OldText.Lines, txtLeft);
                RenderDiffSide(diff.NewText.Lines, txtRight);
            }
            finally { _syncingScroll = false; }
        }

        private static void RenderDiffSide(IList<DiffPiece> lines, RichTextBox box)
        {
            box.SuspendLayout();
            box.Clear();
            foreach (var line in lines)
            {
                Color bg;
                switch (line.Type)
                {
                    // Added lines are green, removed ones red, changed ones yellow, and Imaginary
                    // padding lines light grey; unchanged lines stay white.
                    case ChangeType.Inserted: bg = Color.FromArgb(220, 255, 220); break;
                    case ChangeType.Deleted:  bg = Color.FromArgb(255, 220, 220); break;
                    case ChangeType.Modified: bg = Color.FromArgb(255, 250, 200); break;
                    case ChangeType.Imaginary:bg = Color.FromArgb(245, 245, 245); break;
                    default:                  bg = Color.White; break;
                }
                // Each line is appended first and then its own span, including the newline, is
                // selected and tinted; the text offset before the append marks where that span
                // starts.
                int start = box.TextLength;
                string toAppend = (line.Text ?? string.Empty) + Environment.NewLine;
                box.AppendText(toAppend);
                box.Select(start, toAppend.Length);
                box.SelectionBackColor = bg;
            }
            // Collapsing the selection to the start leaves the caret at the top and the current
            // selection color at white.
            box.Select(0, 0);
            box.SelectionBackColor = Color.White;
            box.ResumeLayout();
        }

        private void txtLeft_VScroll(object sender, EventArgs e) => MirrorScroll(txtLeft, txtRight);
        private void txtRight_VScroll(object sender, EventArgs e) => MirrorScroll(txtRight, txtLeft);

        private void MirrorScroll(RichTextBox source, RichTextBox target)
        {
            if (_syncingScroll) return;
            _syncingScroll = true;
            try
            {
                // Use the first visible character index in source to attempt to align target.
                int srcFirstVisible = source.GetCharIndexFromPosition(new Point(1, 1));
                int line = source.GetLineFromCharIndex(srcFirstVisible);
                // The target has matching line numbers because of the diff padding; a line beyond
                // the target's end is left alone rather than clamped.
                if (line < 0 || line >= target.Lines.Length) return;
                int tgtCharIndex = target.GetFirstCharIndexFromLine(line);
                if (tgtCharIndex < 0) return;
                target.SelectionStart = tgtCharIndex;
                target.ScrollToCaret();
            }
            catch (Exception) { /* swallow — best-effort scroll sync */ }
            finally { _syncingScroll = false; }
        }

        private static void FillMetadata(DataRow r, ListView lv)
        {
            lv.Items.Clear();
            // Each row is a Property/Value pair matching the two columns set up in
            // InitializeComponent.
            void AddRow(string k, string v) => lv.Items.Add(new ListViewItem(new[] { k, v }));
            AddRow("Name",      SafeStr(r["FileName"]));
            AddRow("Folder",    SafeStr(r["FolderName"]));
            AddRow("Path",      SafeStr(r["FilePath"]));
            AddRow("Modified",  FormatDate(r["FileDate"]));
            AddRow("Size",      FormatSize(SafeLong(r["FileSize"])));
        }

        private void ShowMode(ViewMode mode)
        {
            // Exactly one body pair is visible for Text, Image or Metadata, and none for Empty;
            // the headers are not affected.
            txtLeft.Visible = txtRight.Visible = (mode == ViewMode.Text);
            pbLeft.Visible  = pbRight.Visible  = (mode == ViewMode.Image);
            lvLeftMeta.Visible = lvRightMeta.Visible = (mode == ViewMode.Metadata);
        }

        // ---- resolution buttons ----------------------------------------

        private void btnKeepLeft_Click(object sender, EventArgs e)  => ResolvePair(true);
        private void btnKeepRight_Click(object sender, EventArgs e) => ResolvePair(false);

        private void btnKeepBoth_Click(object sender, EventArgs e)
        {
            ApplyDecisionToAllMembers("keep");
            // Unlike the keep-one path there is no confirmation and no file is deleted; every
            // member is marked "keep" first, then the group is resolved.
            DuplicateScanner.ResolveGroup(_groupId, "compared_kept_both");
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ResolvePair(bool keepLeft)
        {
            int li = cmbLeft.SelectedIndex, ri = cmbRight.SelectedIndex;
            // Guards against the same states Render refuses, so the buttons do nothing unless two
            // different members are selected.
            if (li < 0 || ri < 0 || li == ri) return;

            int leftFid  = SafeInt(_members.Rows[li]["FileId"]);
            int rightFid = SafeInt(_members.Rows[ri]["FileId"]);
            int leftMid  = SafeInt(_members.Rows[li]["MemberId"]);
            int rightMid = SafeInt(_members.Rows[ri]["MemberId"]);

            // With keepLeft = true, left member 7 and right member 9, member 7 gets "keep", member
            // 9 gets "delete", and the right row's FileId is soft-deleted; the names of the two
            // sides simply swap when keepLeft is false.
            int trashFid = keepLeft ? rightFid : leftFid;
            int keepMid  = keepLeft ? leftMid  : rightMid;
            int trashMid = keepLeft ? rightMid : leftMid;

            string label = keepLeft ? "Keep the left file and move the right one to Trash? You can restore within 30 days."
                                    : "Keep the right file and move the left one to Trash? You can restore within 30 days.";

            if (MessageBox.Show(label, "Resolve duplicate",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;

            // One round-trip ISO 8601 UTC timestamp is shared by both decisions so they carry
            // identical times; members other than the two shown are not updated.
            string now = DateTime.UtcNow.ToString("o");
            UpdateMemberDecision(keepMid,  "keep",   now);
            UpdateMemberDecision(trashMid, "delete", now);

            DuplicateScanner.SoftDeleteFile(trashFid, "compare group " + _groupId);
            // The group is closed with a reason naming which side was kept, and the OK result
            // tells the caller something changed.
            DuplicateScanner.ResolveGroup(_groupId, keepLeft ? "compared_kept_left" : "compared_kept_right");
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ApplyDecisionToAllMembers(string decisionForAll)
        {
            string now = DateTime.UtcNow.ToString("o");
            foreach (DataRow r in _members.Rows)
                UpdateMemberDecision(SafeInt(r["MemberId"]), decisionForAll, now);
        }

        private static void UpdateMemberDecision(int memberId, string decision, string nowIso)
        {
            // A MemberId of 0 is what SafeInt yields for a missing or unparseable value, so such
            // rows are skipped; update errors are swallowed and the dialog still closes.
            if (memberId <= 0) return;
            try
            {
                Common.AdoNet.Db.Update(
                    "UPDATE T_DuplicateMember SET " +
                    "  Decision = '" + Esc(decision) + "', " +
                    "  DecidedAt = '" + Esc(nowIso) + "' " +
                    "WHERE MemberId = " + memberId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal, e.g. "o'k" becomes
        /// "o''k".
        /// </summary>
        private static string Esc(string s) => (s ?? "").Replace("'", "''");
        private static string SafeStr(object v) => v == null || v == DBNull.Value ? string.Empty : v.ToString();
        /// <summary>
        /// DBNull and null give 0; an int or an in-range long is taken directly; a long outside int
        /// range falls to parsing its text, which fails and gives 0; a string such as "12" parses
        /// to 12.
        /// </summary>
        private static int SafeInt(object v) => v == null || v == DBNull.Value ? 0 : (v is int i ? i : (v is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : (int.TryParse(v.ToString(), out int x) ? x : 0)));
        /// <summary>
        /// Same conversion as SafeInt but to long, so int and long values and numeric strings are
        /// accepted and anything else gives 0.
        /// </summary>
        private static long SafeLong(object v) => v == null || v == DBNull.Value ? 0L : (v is long l ? l : (v is int i ? i : (long.TryParse(v.ToString(), out long x) ? x : 0)));

        private static string FormatDate(object v)
        {
            string s = SafeStr(v);
            if (string.IsNullOrEmpty(s)) return string.Empty;
            DateTime dt;
            // Text that does not parse as a date under the current culture is shown unchanged
            // rather than hidden.
            if (!DateTime.TryParse(s, out dt)) return s;
            return dt.ToString("yyyy-MM-dd HH:mm");
        }

        private static string FormatSize(long bytes)
        {
            // Zero or negative sizes, including the 0 from a missing value, show a dash.
            if (bytes <= 0) return "—";
            if (bytes < 1024)               return bytes + " B";
            // Units are binary: 1536 bytes gives "1.5 KB" and 5,000,000 bytes gives 4.77 MB, shown
            // as "4.8 MB".
            if (bytes < 1024L * 1024)        return (bytes / 1024.0).ToString("0.#") + " KB";
            if (bytes < 1024L * 1024 * 1024) return (bytes / 1048576.0).ToString("0.#") + " MB";
            return (bytes / 1073741824.0).ToString("0.##") + " GB";
        }

        // ---- Designer-friendly InitializeComponent ---------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private Panel panTop;
        private Label lblGroupInfo;
        private Label lblLeftPick;
        private ComboBox cmbLeft;
        private Label lblRightPick;
        private ComboBox cmbRight;
        private Button btnSwap;
        private SplitContainer splitMain;
        private Panel panLeftHdr;
        private Label lblLeftHdr;
        private RichTextBox txtLeft;
        private PictureBox pbLeft;
        private ListView lvLeftMeta;
        private Panel panRightHdr;
        private Label lblRightHdr;
        private RichTextBox txtRight;
        private PictureBox pbRight;
        private ListView lvRightMeta;
        private Panel panBottom;
        private Button btnKeepLeft;
        private Button btnKeepRight;
        private Button btnKeepBoth;
        private Button btnCancel;

        /// <summary>
        /// Builds the layout. Within each split panel the header is added last so it docks to the
        /// top first, and the three body views stack in the remaining space with only one made
        /// visible by ShowMode. On the form, panTop and panBottom dock before splitMain fills what
        /// is left. btnCancel is repositioned on every panBottom resize to stay 12 px from the
        /// right edge, and as CancelButton it also answers Escape with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panTop = new Panel();
            this.lblLeftPick = new Label();
            this.cmbLeft = new ComboBox();
            this.lblRightPick = new Label();
            this.cmbRight = new ComboBox();
            this.btnSwap = new Button();
            this.lblGroupInfo = new Label();

            this.splitMain = new SplitContainer();
            this.panLeftHdr = new Panel();
            this.lblLeftHdr = new Label();
            this.txtLeft = new RichTextBox();
            this.pbLeft = new PictureBox();
            this.lvLeftMeta = new ListView();

            this.panRightHdr = new Panel();
            this.lblRightHdr = new Label();
            this.txtRight = new RichTextBox();
            this.pbRight = new PictureBox();
            this.lvRightMeta = new ListView();

            this.panBottom = new Panel();
            this.btnKeepLeft = new Button();
            this.btnKeepRight = new Button();
            this.btnKeepBoth = new Button();
            this.btnCancel = new Button();

            this.panTop.SuspendLayout();
            ((ISupportInitialize)this.splitMain).BeginInit();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            this.panLeftHdr.SuspendLayout();
            this.panRightHdr.SuspendLayout();
            this.panBottom.SuspendLayout();
            ((ISupportInitialize)this.pbLeft).BeginInit();
            ((ISupportInitialize)this.pbRight).BeginInit();
            this.SuspendLayout();

            // panTop
            this.panTop.Dock = DockStyle.Top;
            this.panTop.Height = 64;
            this.panTop.Padding = new Padding(8);
            this.panTop.Controls.Add(this.lblGroupInfo);
            this.panTop.Controls.Add(this.lblLeftPick);
            this.panTop.Controls.Add(this.cmbLeft);
            this.panTop.Controls.Add(this.lblRightPick);
            this.panTop.Controls.Add(this.cmbRight);
            this.panTop.Controls.Add(this.btnSwap);

            this.lblGroupInfo.AutoSize = true;
            this.lblGroupInfo.Location = new Point(12, 8);
            this.lblGroupInfo.Text = "";
            this.lblGroupInfo.Font = new Font("Segoe UI", 9F, FontStyle.Bold);

            this.lblLeftPick.AutoSize = true;
            this.lblLeftPick.Location = new Point(12, 36);
            this.lblLeftPick.Text = "Left:";
            this.cmbLeft.Location = new Point(60, 33);
            this.cmbLeft.Width = 360;
            this.cmbLeft.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbLeft.SelectedIndexChanged += cmb_SelectedIndexChanged;

            this.lblRightPick.AutoSize = true;
            this.lblRightPick.Location = new Point(432, 36);
            this.lblRightPick.Text = "Right:";
            this.cmbRight.Location = new Point(485, 33);
            this.cmbRight.Width = 360;
            this.cmbRight.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbRight.SelectedIndexChanged += cmb_SelectedIndexChanged;

            this.btnSwap.Location = new Point(855, 32);
            this.btnSwap.Size = new Size(70, 25);
            this.btnSwap.Text = "Swap";
            this.btnSwap.UseVisualStyleBackColor = true;
            this.btnSwap.Click += btnSwap_Click;

            // splitMain
            this.splitMain.Dock = DockStyle.Fill;
            this.splitMain.Orientation = Orientation.Vertical;
            this.splitMain.SplitterDistance = 480;

            // Left header panel
            this.panLeftHdr.Dock = DockStyle.Top;
            this.panLeftHdr.Height = 48;
            this.panLeftHdr.Padding = new Padding(8, 6, 8, 6);
            this.panLeftHdr.Controls.Add(this.lblLeftHdr);

            this.lblLeftHdr.Dock = DockStyle.Fill;
            this.lblLeftHdr.AutoEllipsis = true;
            this.lblLeftHdr.Text = "";

            // Left body
            this.txtLeft.Dock = DockStyle.Fill;
            this.txtLeft.WordWrap = false;
            this.txtLeft.ReadOnly = true;
            this.txtLeft.ScrollBars = RichTextBoxScrollBars.Both;
            this.txtLeft.Font = new Font("Consolas", 9F);
            this.txtLeft.VScroll += txtLeft_VScroll;

            this.pbLeft.Dock = DockStyle.Fill;
            this.pbLeft.SizeMode = PictureBoxSizeMode.Zoom;
            this.pbLeft.Visible = false;

            this.lvLeftMeta.Dock = DockStyle.Fill;
            this.lvLeftMeta.View = View.Details;
            this.lvLeftMeta.FullRowSelect = true;
            this.lvLeftMeta.GridLines = true;
            this.lvLeftMeta.Columns.Add("Property", 140);
            this.lvLeftMeta.Columns.Add("Value", 330);
            this.lvLeftMeta.Visible = false;

            this.splitMain.Panel1.Controls.Add(this.lvLeftMeta);
            this.splitMain.Panel1.Controls.Add(this.pbLeft);
            this.splitMain.Panel1.Controls.Add(this.txtLeft);
            this.splitMain.Panel1.Controls.Add(this.panLeftHdr);

            // Right header
            this.panRightHdr.Dock = DockStyle.Top;
            this.panRightHdr.Height = 48;
            this.panRightHdr.Padding = new Padding(8, 6, 8, 6);
            this.panRightHdr.Controls.Add(this.lblRightHdr);

            this.lblRightHdr.Dock = DockStyle.Fill;
            this.lblRightHdr.AutoEllipsis = true;
            this.lblRightHdr.Text = "";

            this.txtRight.Dock = DockStyle.Fill;
            this.txtRight.WordWrap = false;
            this.txtRight.ReadOnly = true;
            this.txtRight.ScrollBars = RichTextBoxScrollBars.Both;
            this.txtRight.Font = new Font("Consolas", 9F);
            this.txtRight.VScroll += txtRight_VScroll;

            this.pbRight.Dock = DockStyle.Fill;
            this.pbRight.SizeMode = PictureBoxSizeMode.Zoom;
            this.pbRight.Visible = false;

            this.lvRightMeta.Dock = DockStyle.Fill;
            this.lvRightMeta.View = View.Details;
            this.lvRightMeta.FullRowSelect = true;
            this.lvRightMeta.GridLines = true;
            this.lvRightMeta.Columns.Add("Property", 140);
            this.lvRightMeta.Columns.Add("Value", 330);
            this.lvRightMeta.Visible = false;

            this.splitMain.Panel2.Controls.Add(this.lvRightMeta);
            this.splitMain.Panel2.Controls.Add(this.pbRight);
            this.splitMain.Panel2.Controls.Add(this.txtRight);
            this.splitMain.Panel2.Controls.Add(this.panRightHdr);

            // Bottom toolbar
            this.panBottom.Dock = DockStyle.Bottom;
            this.panBottom.Height = 40;
            this.panBottom.Padding = new Padding(8, 6, 8, 6);
            this.panBottom.Controls.Add(this.btnKeepLeft);
            this.panBottom.Controls.Add(this.btnKeepRight);
            this.panBottom.Controls.Add(this.btnKeepBoth);
            this.panBottom.Controls.Add(this.btnCancel);

            this.btnKeepLeft.Location = new Point(12, 6);
            this.btnKeepLeft.Size = new Size(180, 25);
            this.btnKeepLeft.Text = "Keep left, trash right";
            this.btnKeepLeft.UseVisualStyleBackColor = true;
            this.btnKeepLeft.Click += btnKeepLeft_Click;

            this.btnKeepRight.Location = new Point(200, 6);
            this.btnKeepRight.Size = new Size(180, 25);
            this.btnKeepRight.Text = "Keep right, trash left";
            this.btnKeepRight.UseVisualStyleBackColor = true;
            this.btnKeepRight.Click += btnKeepRight_Click;

            this.btnKeepBoth.Location = new Point(388, 6);
            this.btnKeepBoth.Size = new Size(120, 25);
            this.btnKeepBoth.Text = "Keep both";
            this.btnKeepBoth.UseVisualStyleBackColor = true;
            this.btnKeepBoth.Click += btnKeepBoth_Click;

            this.btnCancel.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            this.btnCancel.Size = new Size(80, 25);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.panBottom.Resize += (s, ev) => btnCancel.Location = new Point(panBottom.Width - btnCancel.Width - 12, 6);

            // Form properties
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 640);
            this.MinimumSize = new Size(820, 480);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.panTop);
            this.Controls.Add(this.panBottom);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.Name = "FormCompare";
            this.Text = "Compare duplicates";
            this.StartPosition = FormStartPosition.CenterParent;
            this.CancelButton = this.btnCancel;

            this.panTop.ResumeLayout(false);
            this.panTop.PerformLayout();
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitMain).EndInit();
            this.splitMain.ResumeLayout(false);
            this.panLeftHdr.ResumeLayout(false);
            this.panRightHdr.ResumeLayout(false);
            this.panBottom.ResumeLayout(false);
            this.panBottom.PerformLayout();
            ((ISupportInitialize)this.pbLeft).EndInit();
            ((ISupportInitialize)this.pbRight).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Empty hides every body view and is used when no valid pair is selected.
        /// </summary>
        private enum ViewMode { Empty, Text, Image, Metadata }
    }
}
