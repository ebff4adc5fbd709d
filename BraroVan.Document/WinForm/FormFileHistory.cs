/*
 * Shows a file's version history in a dialog and draws a colour-coded, line-by-line diff of any
 * two entries in two side-by-side panes. The list always starts with a "current" row tagged with a
 * string, followed by one row per version tagged with its FileHistory.Version record. Versions
 * come either from local FileHistory storage or, in the remote view, from a paired device through
 * LanShareService; remote files are fetched to temp paths only when a compare needs them.
 * Selection changes drive UpdateButtons, and compare and restore read the list's selection. A
 * successful restore sets Restored, which the caller can check after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraroVan.Document.Services.Share;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// File version history: the current file plus all recorded versions.
    /// Picking two shows a side-by-side diff; a single recorded version can
    /// be restored.
    /// </summary>
    public sealed class FormFileHistory : Form
    {
        private readonly int _fileId; // 0 for remote peer view
        private string _currentPath;  // empty for remote until fetched
        private readonly string _fileName;
        /// <summary>
        /// Name passed to FileHistory.Restore; a blank or null value becomes "me".
        /// </summary>
        private readonly string _whoAmI;
        /// <summary>
        /// Set only by the remote constructor; it chooses LanShareService over local FileHistory in
        /// Reload and EnsureLocalPath.
        /// </summary>
        private readonly bool _remote;
        private readonly string _peerDevice;
        private readonly string _token;
        private readonly ListView _list;
        private readonly RichTextBox _left;
        private readonly RichTextBox _right;
        private readonly Label _lblL;
        private readonly Label _lblR;
        private readonly Button _btnCompare;
        private readonly Button _btnRestore;

        /// <summary>
        /// Local history view: entries come from FileHistory.List(fileId), and restore is
        /// available.
        /// </summary>
        public FormFileHistory(int fileId, string fileName, string currentPath, string whoAmI)
            : this(fileName)
        {
            // The chained private constructor has already built every control, so these fields are
            // in place before the Load handler calls Reload.
            _fileId = fileId;
            _currentPath = currentPath ?? "";
            _whoAmI = string.IsNullOrWhiteSpace(whoAmI) ? "me" : whoAmI;
        }

        /// <summary>Read-only view of a paired device's history for a shared
        /// file, by share token (no local entry, no restore).</summary>
        public FormFileHistory(string fileName, string peerDevice, string token)
            : this(fileName)
        {
            // In this view restore stays hidden, and _currentPath stays empty until the first
            // compare fetches the shared file.
            _remote = true;
            _peerDevice = peerDevice;
            _token = token;
            _whoAmI = "me";
            _btnRestore.Visible = false;
        }

        /// <summary>
        /// Builds the layout and wires events for both public constructors; the data is not touched
        /// until Load.
        /// </summary>
        private FormFileHistory(string fileName)
        {
            _fileName = fileName ?? "";
            Text = BraroVan.Document.Properties.Strings.History_Title + " — " + _fileName;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 600);
            MinimumSize = new Size(640, 420);
            ShowInTaskbar = false;

            _list = new ListView
            {
                Dock = DockStyle.Top,
                Height = 170,
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                MultiSelect = true,
                HideSelection = false,
            };
            _list.Columns.Add(BraroVan.Document.Properties.Strings.History_Col_When, 200);
            _list.Columns.Add(BraroVan.Document.Properties.Strings.History_Col_Editor, 240);
            _list.Columns.Add(BraroVan.Document.Properties.Strings.History_Col_Size, 90);
            // Enabling the buttons depends on the selection count and on whether the picked row is
            // a recorded version.
            _list.SelectedIndexChanged += (s, e) => UpdateButtons();
            _list.DoubleClick += (s, e) => CompareSelected();

            // Side-by-side diff panes; close/restore live in a bottom bar
            var split = new SplitContainer
            {
                Dock = DockStyle.Fill,
                Orientation = Orientation.Vertical,
            };
            _left = NewDiffBox();
            _right = NewDiffBox();
            _lblL = NewHeader();
            _lblR = NewHeader();
            split.Panel1.Controls.Add(_left);
            split.Panel1.Controls.Add(_lblL);
            split.Panel2.Controls.Add(_right);
            split.Panel2.Controls.Add(_lblR);

            var bar = new Panel { Dock = DockStyle.Bottom, Height = 46 };
            _btnCompare = new Button { Text = BraroVan.Document.Properties.Strings.History_Compare, Location = new Point(12, 9), Size = new Size(110, 28) };
            _btnRestore = new Button { Text = BraroVan.Document.Properties.Strings.History_Restore, Location = new Point(130, 9), Size = new Size(170, 28) };
            var btnClose = new Button { Text = BraroVan.Document.Properties.Strings.History_Close, Size = new Size(90, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            bar.Controls.Add(_btnCompare);
            bar.Controls.Add(_btnRestore);
            bar.Controls.Add(btnClose);
            // btnClose is anchored right but placed by hand, so it is moved again whenever the bar
            // is resized.
            bar.Resize += (s, e) =>
            {
                btnClose.Location = new Point(bar.Width - btnClose.Width - 12, 9);
            };
            btnClose.Location = new Point(bar.Width - btnClose.Width - 12, 9);
            _btnCompare.Click += (s, e) => CompareSelected();
            _btnRestore.Click += (s, e) => RestoreSelected();
            btnClose.Click += (s, e) => Close();

            // WinForms docks controls in reverse z-order, so the Fill split is added first and
            // receives the space left after the Bottom bar and Top list.
            Controls.Add(split);
            Controls.Add(bar);
            Controls.Add(_list);

            Load += (s, e) =>
            {
                // Reload selects the default rows, so the CompareSelected call that follows shows
                // a diff as soon as the dialog opens.
                Reload();
                // split after the form is laid out
                split.SplitterDistance = split.Width / 2;
                CompareSelected();
            };
        }

        private RichTextBox NewDiffBox()
        {
            // Read-only, unwrapped and monospaced, so the diff lines stay aligned and can be
            // scrolled sideways.
            var rtb = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                WordWrap = false,
                Font = new Font("Consolas", 9.5f),
                BorderStyle = BorderStyle.None,
                BackColor = Color.White,
            };
            return rtb;
        }

        private Label NewHeader()
        {
            return new Label
            {
                Dock = DockStyle.Top,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font(Font, FontStyle.Bold),
                BackColor = Color.FromArgb(240, 240, 240),
                Padding = new Padding(4, 0, 0, 0),
            };
        }

        // ---- data ----

        private void Reload()
        {
            // The remote call goes to the peer's history for the share token; the local one reads
            // the stored versions for _fileId.
            var versions = _remote ? LanShareService.Instance.GetRemoteHistory(_peerDevice, _token) : FileHistory.List(_fileId);
            _list.Items.Clear();

            // Row 0 is always the current file; CompareSelected and UpdateButtons rely on that
            // index.
            var current = new ListViewItem(BraroVan.Document.Properties.Strings.History_Current);
            current.SubItems.Add("");
            // A remote current file has no local path yet, so its size stays blank.
            current.SubItems.Add(_remote ? "" : SizeStr(SafeLen(_currentPath)));
            current.Tag = "current";
            _list.Items.Add(current);

            foreach (var v in versions)
            {
                var it = new ListViewItem(v.Utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                it.SubItems.Add(v.Editor);
                it.SubItems.Add(SizeStr(v.Size));
                // The Version object is kept on the row so that later fetches can cache their temp
                // path in it.
                it.Tag = v;
                _list.Items.Add(it);
            }

            // default selection: current plus the first recorded version
            if (_list.Items.Count >= 2)
            {
                _list.Items[0].Selected = true;
                _list.Items[1].Selected = true;
            }
            else if (_list.Items.Count == 1)
            {
                _list.Items[0].Selected = true;
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            int n = _list.SelectedItems.Count;
            _btnCompare.Enabled = n >= 1;
            // Restore needs exactly one row, and it must be a recorded version; the current row
            // has a string Tag and fails the type test.
            _btnRestore.Enabled = n == 1 && _list.SelectedItems[0].Tag is FileHistory.Version;
        }

        // Absolute path of a list entry, fetching remote ones on demand
        private (string path, string label) EnsureLocalPath(ListViewItem it)
        {
            if (it.Tag is FileHistory.Version v)
            {
                // Example label: "alice · " followed by the local short date and time; an empty
                // editor drops the prefix and the separator.
                string label = (string.IsNullOrEmpty(v.Editor) ? "" : v.Editor + " · ") + v.Utc.ToLocalTime().ToString("g");
                if (string.IsNullOrEmpty(v.Path) && _remote)
                    v.Path = LanShareService.Instance.FetchRemoteVersionToTemp(_peerDevice, _token, v.Name, _fileName);
                return (v.Path, label);
            }
            // current file
            if (_remote && string.IsNullOrEmpty(_currentPath))
                _currentPath = LanShareService.Instance.FetchSharedFileToTemp(_peerDevice, _token, _fileName);
            return (_currentPath, BraroVan.Document.Properties.Strings.History_Current);
        }

        private void CompareSelected()
        {
            var sel = _list.SelectedItems;
            // nothing selected clears both panes
            if (sel.Count == 0)
            {
                _left.Clear(); _right.Clear();
                _lblL.Text = _lblR.Text = "";
                return;
            }
            ListViewItem newer, older;
            if (sel.Count == 1)
            {
                // one pick → that version vs current (current vs the first version)
                var one = sel[0];
                // Picking the current row compares it with row 1; picking any other row compares
                // it with row 0, the current file. If only the current row exists, it is compared
                // with itself.
                var next = one.Index == 0 && _list.Items.Count > 1 ? _list.Items[1] : _list.Items[0];
                newer = one; older = next;
            }
            else
            {
                // With two or more rows selected, only the first and last in the selection are
                // compared; the rows in between are ignored.
                newer = sel[0]; older = sel[sel.Count - 1];
            }
            // the item with the higher list index goes on the left
            if (newer.Index < older.Index) { var t = newer; newer = older; older = t; }

            try
            {
                // Remote fetches can block, so the wait cursor covers the fetches and the render,
                // and the finally block clears it even if one of them throws.
                UseWaitCursor = true;
                var (lp, ll) = EnsureLocalPath(newer);
                var (rp, rl) = EnsureLocalPath(older);
                RenderDiff(lp, ll, rp, rl);
            }
            finally { UseWaitCursor = false; }
        }

        // Text-ish formats are read raw; binary office/pdf get a best-effort
        // extracted text layer. Any other format renders as a binary note.
        private static readonly HashSet<string> _textExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { ".txt", ".md", ".html", ".htm", ".xml", ".json", ".csv", ".log", ".css", ".js", ".ts", ".py", ".cs", ".vb", ".sql", ".ini", ".cfg", ".config", ".yaml", ".yml", ".bat", ".cmd", ".ps1", ".sh", ".rtf" };
        /// <summary>
        /// Formats run through SmartPreviewExtractor instead of being read as raw text.
        /// </summary>
        private static readonly HashSet<string> _binaryDocExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { ".docx", ".docm", ".xlsx", ".xlsm", ".pptx", ".pptm", ".pdf" };

        private void RenderDiff(string leftPath, string leftLabel, string rightPath, string rightLabel)
        {
            _lblL.Text = "A · " + leftLabel;
            _lblR.Text = "B · " + rightLabel;

            // The extension is taken from the right path first, then the left, then the file's own
            // name, so a path without an extension still picks a format.
            string ext = Path.GetExtension(rightPath);
            if (string.IsNullOrEmpty(ext)) ext = Path.GetExtension(leftPath);
            if (string.IsNullOrEmpty(ext)) ext = Path.GetExtension(_fileName);

            string lt, rt;
            // An empty extension matches neither set and falls through to the binary note.
            if (_textExts.Contains(ext))
            {
                lt = SafeReadText(leftPath);
                rt = SafeReadText(rightPath);
            }
            else if (_binaryDocExts.Contains(ext))
            {
                lt = ExtractText(leftPath);
                rt = ExtractText(rightPath);
            }
            else
            {
                _left.Clear(); _right.Clear();
                // For other formats only a note and the two file sizes are shown; no diff is
                // built.
                _left.Text = string.Format(BraroVan.Document.Properties.Strings.History_BinaryNote, ext) + Environment.NewLine + SizeStr(SafeLen(leftPath));
                _right.Text = SizeStr(SafeLen(rightPath));
                return;
            }

            // Left text is passed as the old text and right as the new; the flags ignore
            // whitespace but keep case. Imaginary rows pad each side so the panes line up.
            var model = DiffPlex.DiffBuilder.SideBySideDiffBuilder.Diff(lt, rt, true, false);
            RenderDiffSide(model.OldText.Lines, _left);
            RenderDiffSide(model.NewText.Lines, _right);
        }

        private static string ExtractText(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return "";
                string r = Services.SmartPreviewExtractor.ExtractPreview(path, 200000);
                // The extractor's NOT_EXIST_FILE marker and a null result both become empty text;
                // 200000 is passed as the extractor's second argument.
                return r == Services.SmartPreviewExtractor.NOT_EXIST_FILE ? "" : r ?? "";
            }
            catch { return ""; }
        }

        // One pane: each line tinted by its change type, placeholders
        // grey. Lines are appended one at a time.
        private static void RenderDiffSide(IList<DiffPlex.DiffBuilder.Model.DiffPiece> lines, RichTextBox box)
        {
            box.SuspendLayout();
            box.Clear();
            foreach (var line in lines)
            {
                Color back;
                switch (line.Type)
                {
                    // Green marks inserted lines, red deleted, yellow modified, and light grey the
                    // padding rows; unchanged lines stay white.
                    case DiffPlex.DiffBuilder.Model.ChangeType.Inserted: back = Color.FromArgb(220, 255, 220); break;
                    case DiffPlex.DiffBuilder.Model.ChangeType.Deleted: back = Color.FromArgb(255, 220, 220); break;
                    case DiffPlex.DiffBuilder.Model.ChangeType.Modified: back = Color.FromArgb(255, 250, 200); break;
                    case DiffPlex.DiffBuilder.Model.ChangeType.Imaginary: back = Color.FromArgb(245, 245, 245); break;
                    default: back = Color.White; break;
                }
                // The append position is noted before AppendText so that exactly the new line can
                // be selected and given its background.
                int start = box.TextLength;
                string s = (line.Text ?? string.Empty) + Environment.NewLine;
                box.AppendText(s);
                box.Select(start, s.Length);
                box.SelectionBackColor = back;
            }
            // Clearing the selection at the end leaves the caret at the top with nothing
            // highlighted.
            box.Select(0, 0);
            box.SelectionBackColor = Color.White;
            box.ResumeLayout();
        }

        private void RestoreSelected()
        {
            // Same check as UpdateButtons, repeated here because this runs on click.
            if (_list.SelectedItems.Count != 1 || !(_list.SelectedItems[0].Tag is FileHistory.Version v))
                return;
            // The confirmation shows the version's local time and editor; anything but OK cancels
            // the restore.
            if (MessageBox.Show(this, string.Format(BraroVan.Document.Properties.Strings.History_RestoreConfirm, v.Utc.ToLocalTime().ToString("g"), v.Editor), BraroVan.Document.Properties.Strings.History_Restore, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;

            // Restore receives the current path and _whoAmI, so it always targets the local file.
            if (FileHistory.Restore(_fileId, v, _currentPath, _whoAmI))
            {
                Restored = true;
                // Reload rebuilds the list and resets the selection to its default.
                Reload();
                MessageBox.Show(this, BraroVan.Document.Properties.Strings.History_RestoreDone, BraroVan.Document.Properties.Strings.History_Restore, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else MessageBox.Show(this, BraroVan.Document.Properties.Strings.History_RestoreFailed, BraroVan.Document.Properties.Strings.History_Restore, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool Restored { get; private set; }

        private static long SafeLen(string path)
        {
            // A missing path, an unreadable file or an exception all give 0, and SizeStr shows
            // that as blank.
            try { return File.Exists(path) ? new FileInfo(path).Length : 0; } catch { return 0; }
        }

        private static string SafeReadText(string path)
        {
            // Read errors come back as text in the pane, not as an exception.
            try { return File.Exists(path) ? File.ReadAllText(path) : ""; }
            catch (Exception ex) { return "(could not read: " + ex.Message + ")"; }
        }

        private static string SizeStr(long bytes)
        {
            // Example: 500 → "500 B", 1536 → "1.5 KB", 1048576 → "1 MB"; zero or negative gives an
            // empty string.
            if (bytes <= 0) return "";
            if (bytes < 1024) return bytes + " B";
            if (bytes < 1048576) return (bytes / 1024.0).ToString("0.#") + " KB";
            return (bytes / 1048576.0).ToString("0.#") + " MB";
        }
    }
}
