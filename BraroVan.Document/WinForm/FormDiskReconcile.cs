/*
 * Lets the user reconcile a caller-supplied map of tracked file paths and ids with what actually
 * exists under a root folder. When the form loads, a background task walks the folder tree and
 * collects two lists: files on disk that are neither tracked nor excluded, and tracked entries
 * whose file is gone. The results are passed back to the UI thread and shown as checkable items in
 * two groups. Paths are matched in normalized form, while the original strings are kept for
 * display and for existence checks. After an OK result, the caller reads SelectedImports and
 * SelectedDeletes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using BraroVan.Document.Properties;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    public class FormDiskReconcile : Form
    {
        private readonly string _rootPath;
        /// <summary>
        /// Key is the normalized path and value is the caller's id; _trackedDisplay uses the same
        /// keys to hold the caller's original path string.
        /// </summary>
        private readonly Dictionary<string, int> _trackedFiles;
        private readonly Dictionary<string, string> _trackedDisplay;
        private readonly HashSet<string> _excludedPaths;

        private ListView _list;
        private Label _status;
        private ProgressBar _progress;
        private Button _btnApply;
        private Button _btnCancel;

        public List<string> SelectedImports { get; } = new List<string>();
        public List<int> SelectedDeletes { get; } = new List<int>();

        public FormDiskReconcile(string rootPath, IDictionary<string, int> trackedFiles, IEnumerable<string> excludedPaths)
        {
            _rootPath = rootPath;
            _trackedFiles = new Dictionary<string, int>();
            _trackedDisplay = new Dictionary<string, string>();
            // Keys that differ only by case, trailing separator or relative form collapse into one
            // entry, and the last one enumerated wins in both maps.
            foreach (var kv in trackedFiles)
            {
                var norm = Normalize(kv.Key);
                _trackedFiles[norm] = kv.Value;
                _trackedDisplay[norm] = kv.Key;
            }
            _excludedPaths = new HashSet<string>();
            if (excludedPaths != null)
            {
                foreach (var p in excludedPaths)
                    _excludedPaths.Add(Normalize(p));
            }

            InitializeComponent();
            // The scan waits for Load so the window handle exists by the time SafeInvoke posts
            // results back.
            Load += (s, e) => BeginScan();
        }

        private void InitializeComponent()
        {
            Text = Strings.Reconcile_Title;
            ClientSize = new Size(680, 420);
            MinimumSize = new Size(520, 300);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;

            var top = new Panel { Dock = DockStyle.Top, Height = 52, Padding = new Padding(10, 8, 10, 4) };
            _status = new Label { Text = Strings.Reconcile_Scanning, Dock = DockStyle.Top, AutoEllipsis = true, Height = 18 };
            _progress = new ProgressBar { Dock = DockStyle.Bottom, Style = ProgressBarStyle.Marquee, Height = 14 };
            top.Controls.Add(_status);
            top.Controls.Add(_progress);

            _list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                CheckBoxes = true,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.None,
                Enabled = false
            };
            _list.Columns.Add("", -2);
            _list.Resize += (s, e) =>
            {
                if (_list.Columns.Count > 0)
                    _list.Columns[0].Width = _list.ClientSize.Width - 4;
            };

            var bottom = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Height = 40,
                Padding = new Padding(8, 6, 8, 6)
            };
            _btnCancel = new Button { Text = Strings.Reconcile_CancelBtn, DialogResult = DialogResult.Cancel };
            _btnApply = new Button { Text = Strings.Reconcile_ApplyBtn, Enabled = false };
            _btnApply.Click += btnApply_Click;
            bottom.Controls.Add(_btnCancel);
            bottom.Controls.Add(_btnApply);

            Controls.Add(_list);
            Controls.Add(top);
            Controls.Add(bottom);
            CancelButton = _btnCancel;
        }

        // ------------------------- scanning -------------------------

        private void BeginScan()
        {
            // Scan runs on a thread-pool thread, so every control update is posted back through
            // SafeInvoke. A failure shows its message in the status label, and the list and Apply
            // button stay disabled.
            Task.Run(() =>
            {
                List<string> untracked;
                List<KeyValuePair<int, string>> missing;
                try
                {
                    Scan(out untracked, out missing);
                }
                catch (Exception ex)
                {
                    SafeInvoke(() =>
                    {
                        _progress.Visible = false;
                        _status.Text = string.Format(Strings.Reconcile_ScanFailed_Format, ex.Message);
                    });
                    return;
                }
                SafeInvoke(() => ShowResults(untracked, missing));
            });
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack. A folder whose listing throws is
        /// skipped silently. Its files are added only after its subfolders are listed, so a failure
        /// there also drops that folder's own files.
        /// </summary>
        private void Scan(out List<string> untracked, out List<KeyValuePair<int, string>> missing)
        {
            var allFiles = new List<string>();
            var stack = new Stack<string>();
            stack.Push(_rootPath);

            while (stack.Count > 0)
            {
                string dir = stack.Pop();
                try
                {
                    var files = Directory.GetFiles(dir);
                    // Companion names come from this folder's own files, so a folder is skipped
                    // only when it sits beside the matching html file.
                    var companions = HtmlCompanionFolders(files);

                    foreach (var sub in Directory.GetDirectories(dir))
                    {
                        if (companions != null && companions.Contains(Path.GetFileName(sub)))
                            continue; // html save-as companion folder
                        stack.Push(sub);
                    }
                    foreach (var f in files)
                    {
                        if (IgnoreFilter.ShouldIgnore(f))
                            continue;
                        allFiles.Add(f);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            untracked = new List<string>();
            foreach (var f in allFiles)
            {
                var norm = Normalize(f);
                // Excluded paths are hidden from the untracked list only; they have no effect on
                // which tracked entries count as missing.
                if (_trackedFiles.ContainsKey(norm) || _excludedPaths.Contains(norm))
                    continue;
                untracked.Add(f);
            }
            untracked.Sort(StringComparer.OrdinalIgnoreCase);

            missing = new List<KeyValuePair<int, string>>();
            foreach (var kv in _trackedFiles)
            {
                var display = _trackedDisplay[kv.Key];
                // The check uses the caller's original string rather than the lowercased key. A
                // tracked path that names a directory reports as missing, because File.Exists is
                // false for directories.
                if (!File.Exists(display))
                    missing.Add(new KeyValuePair<int, string>(kv.Value, display));
            }
            missing.Sort((a, b) => string.Compare(a.Value, b.Value, StringComparison.OrdinalIgnoreCase));
        }

        private void ShowResults(List<string> untracked, List<KeyValuePair<int, string>> missing)
        {
            _progress.Visible = false;

            // With nothing to show, the list and Apply button stay disabled, so only Cancel can
            // close the dialog.
            if (untracked.Count == 0 && missing.Count == 0)
            {
                _status.Text = Strings.Reconcile_InSync;
                return;
            }

            _status.Text = "";
            var gUntracked = new ListViewGroup(string.Format(Strings.Reconcile_GroupUntracked_Format, untracked.Count));
            var gMissing = new ListViewGroup(string.Format(Strings.Reconcile_GroupMissing_Format, missing.Count));
            _list.Groups.Add(gUntracked);
            _list.Groups.Add(gMissing);

            _list.BeginUpdate();
            foreach (var f in untracked)
            {
                var item = new ListViewItem(ToRelative(f), gUntracked);
                item.Checked = true; // untracked import defaults checked
                item.Tag = f; // full path = import request
                _list.Items.Add(item);
            }
            foreach (var kv in missing)
            {
                var item = new ListViewItem(ToRelative(kv.Value), gMissing);
                item.Checked = false; // tombstone delete defaults unchecked
                item.Tag = kv.Key; // id = delete request
                _list.Items.Add(item);
            }
            _list.EndUpdate();
            _list.Enabled = true;
            _btnApply.Enabled = true;
        }

        /// <summary>
        /// The Tag type decides the action: a string full path becomes an import, and an int id
        /// becomes a delete. Unchecked items are ignored.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem it in _list.Items)
            {
                if (!it.Checked)
                    continue;
                var path = it.Tag as string;
                if (path != null)
                    SelectedImports.Add(path);
                else if (it.Tag is int id)
                    SelectedDeletes.Add(id);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        // ------------------------- helpers -------------------------

        private void SafeInvoke(Action a)
        {
            try
            {
                // The handle and disposal checks avoid posting to a closed form. The catch covers
                // the form closing between the check and BeginInvoke.
                if (!IsDisposed && IsHandleCreated)
                    BeginInvoke(a);
            }
            catch
            {
                // form closed
            }
        }

        private string ToRelative(string fullPath)
        {
            try
            {
                // A path under the root shows without the root; anything else (the root itself
                // included) shows in full.
                string root = _rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // For example, a root of C:\Docs\ becomes C:\Docs plus one separator, so
                // C:\Docs\a\b.txt shows as a\b.txt.
                return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(root.Length) : fullPath;
            }
            catch
            {
                return fullPath;
            }
        }

        /// <summary>
        /// Returns the set of folder names that are save-as companions for html/htm in this dir listing.
        /// </summary>
        internal static HashSet<string> HtmlCompanionFolders(string[] files)
        {
            // Stays null when the listing has no .html or .htm file, which Scan checks for before
            // using the set.
            HashSet<string> set = null;
            foreach (var f in files)
            {
                var ext = Path.GetExtension(f);
                if (string.Compare(ext, ".html", true) != 0 && string.Compare(ext, ".htm", true) != 0)
                    continue;
                if (set == null)
                    set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // For example, page.htm adds page_files and page.files to the set, and the
                // comparer makes those matches case-insensitive.
                var stem = Path.GetFileNameWithoutExtension(f);
                set.Add(stem + "_files"); // Chromium, IE
                set.Add(stem + ".files"); // Firefox
                set.Add(stem + "_文件"); // Chromium zh
            }
            return set;
        }

        /// <summary>
        /// For example, C:\Docs\A.TXT\ becomes c:\docs\a.txt. Null or empty input gives an empty
        /// string. If GetFullPath throws, the input is kept but is still trimmed and lowercased.
        /// </summary>
        internal static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            try
            {
                path = Path.GetFullPath(path);
            }
            catch
            {
                // keep as-is
            }
            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToLowerInvariant();
        }
    }
}
