/*
 * Shows a dialog that lists files the user has shared and shares received from other devices, read
 * from two database tables when the form loads. Reload fills a grouped ListView in which each
 * owned row keeps its file id as an int in Tag and each received row keeps an IncomingRef.
 * Double-click or Enter calls OpenSelected, which picks a path by the Tag's type: owned ids go to
 * the caller's callback, and received shares go to OpenIncoming. Database errors become empty
 * results rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using BraroVan.Document.Properties;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Lists the files the user shares and the files shared with the user.
    /// Double-click opens the selected file.
    /// </summary>
    public class FormSharedFiles : Form
    {
        /// <summary>
        /// Called with an owned file's id; when null, choosing an owned file only closes the
        /// dialog.
        /// </summary>
        private readonly Action<int> _openFile;
        /// <summary>
        /// Lives as long as the form; missing or failed lookups are stored as an empty string, so
        /// each folder id is queried at most once.
        /// </summary>
        private readonly Dictionary<int, string> _folderNames = new Dictionary<int, string>();
        private ListView _list;
        private Label _status;

        /// <summary>
        /// Device and Token identify the share to the host and peer services; Name is the display
        /// name and is also passed along when fetching a temp copy.
        /// </summary>
        private sealed class IncomingRef
        {
            public string Device, Token, Name;
        }

        public FormSharedFiles(Action<int> openFile)
        {
            _openFile = openFile;
            InitializeComponent();
            Load += (s, e) => Reload();
        }

        private void InitializeComponent()
        {
            Text = Strings.SharedFiles_Title;
            ClientSize = new Size(700, 440);
            MinimumSize = new Size(520, 320);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            _status = new Label
            {
                Dock = DockStyle.Top,
                Height = 22,
                Padding = new Padding(8, 4, 8, 0),
                AutoEllipsis = true
            };

            _list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false
            };
            _list.Columns.Add(Strings.SharedFiles_Col_Name, 240);
            _list.Columns.Add(Strings.SharedFiles_Col_Folder, 180);
            _list.Columns.Add(Strings.SharedFiles_Col_Permission, 110);
            _list.Columns.Add(Strings.SharedFiles_Col_Sharer, 150);
            _list.DoubleClick += (s, e) => OpenSelected();
            _list.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) OpenSelected();
            };

            Controls.Add(_list);
            Controls.Add(_status);
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) Close();
            };
        }

        private void Reload()
        {
            // Clearing both items and groups lets Reload run again without duplicate rows or
            // groups.
            _list.Items.Clear();
            _list.Groups.Clear();

            // DeletedAt may be NULL or an empty string for live rows, so both count as not
            // deleted.
            DataTable owned = Query(
                "SELECT FileId, FileName, FolderId, SharePermission, SharedAt FROM T_File " +
                "WHERE ShareGroup IS NOT NULL AND ShareGroup <> '' " +
                "  AND (DeletedAt IS NULL OR DeletedAt = '') ORDER BY FileName");

            DataTable incoming = Query(
                "SELECT SenderDevice, SenderName, Token, FileName, Permission FROM T_IncomingShare ORDER BY FileName");

            // Query returns null on a database error, so a failed query is counted the same as an
            // empty one.
            int ownedCount = owned == null ? 0 : owned.Rows.Count;
            int incomingCount = incoming == null ? 0 : incoming.Rows.Count;

            // When both counts are zero, only the empty message is shown and no groups are added.
            if (ownedCount == 0 && incomingCount == 0)
            {
                _status.Text = Strings.SharedFiles_Empty;
                return;
            }
            _status.Text = "";

            var gOut = new ListViewGroup(string.Format(Strings.SharedFiles_GroupSharedOut_Format, ownedCount));
            var gIn = new ListViewGroup(string.Format(Strings.SharedFiles_GroupReceived_Format, incomingCount));
            _list.Groups.Add(gOut);
            _list.Groups.Add(gIn);

            // Painting is suspended until EndUpdate below while rows are added.
            _list.BeginUpdate();

            if (owned != null)
                foreach (DataRow r in owned.Rows)
                {
                    var item = new ListViewItem(SafeStr(r["FileName"]), gOut);
                    // OpenSelected treats an int Tag as an owned file; SafeInt turns a bad id into
                    // 0, which is ignored when opening.
                    item.Tag = SafeInt(r["FileId"]);
                    item.ForeColor = Color.FromArgb(0, 120, 120);
                    item.SubItems.Add(FolderName(SafeInt(r["FolderId"])));
                    item.SubItems.Add(PermissionLabel(SafeStr(r["SharePermission"])));
                    // Owned files leave the sharer column blank.
                    item.SubItems.Add("");
                    _list.Items.Add(item);
                }

            // Without a peer service every received share shows as offline and gray.
            IPeerShareService peers = HostServices.Get<IPeerShareService>();
            if (incoming != null)
                foreach (DataRow r in incoming.Rows)
                {
                    string device = SafeStr(r["SenderDevice"]);
                    string name = SafeStr(r["FileName"]);
                    var item = new ListViewItem(name, gIn);
                    item.Tag = new IncomingRef
                    {
                        Device = device,
                        Token = SafeStr(r["Token"]),
                        Name = name
                    };
                    bool online = peers != null && peers.IsPeerOnline(device);
                    // For received rows the second column holds the sender's online state, not a
                    // folder name.
                    item.SubItems.Add(online ? Strings.SharedFiles_Online : Strings.SharedFiles_Offline);
                    item.SubItems.Add(PermissionLabel(SafeStr(r["Permission"])));
                    string sharer = SafeStr(r["SenderName"]);
                    if (string.IsNullOrEmpty(sharer)) sharer = Strings.SharedFiles_UnknownSharer;
                    item.SubItems.Add(sharer);
                    if (!online) item.ForeColor = Color.Gray;
                    _list.Items.Add(item);
                }

            _list.EndUpdate();
        }

        private void OpenSelected()
        {
            if (_list.SelectedItems.Count == 0) return;
            var item = _list.SelectedItems[0];
            object tag = item.Tag;
            // The Tag's type decides how the item is opened.
            if (tag is int)
            {
                int fileId = (int)tag;
                // An id of 0 or less does nothing and leaves the dialog open.
                if (fileId > 0)
                {
                    _openFile?.Invoke(fileId);
                    Close();
                }
                return;
            }
            var inc = tag as IncomingRef;
            if (inc != null) OpenIncoming(inc);
        }

        /// <summary>
        /// Read-only open of the owner's file.
        /// </summary>
        private void OpenIncoming(IncomingRef r)
        {
            var host = HostServices.Get<IHostFileShare>();
            // Without the host share service received items cannot be opened, and nothing is
            // shown.
            if (host == null) return;
            try
            {
                UseWaitCursor = true;
                // The host is tried first; on success the dialog closes without fetching a copy.
                bool opened = host.OpenSharedByToken(r.Device, r.Token);
                UseWaitCursor = false;
                if (opened)
                {
                    Close();
                    return;
                }
                // Fallback: the peer copies the file to a temp path, which the host opens
                // read-only under the shared name.
                string path = null;
                var peers = HostServices.Get<IPeerShareService>();
                if (peers != null) path = peers.FetchSharedFileToTemp(r.Device, r.Token, r.Name);
                if (!string.IsNullOrEmpty(path))
                {
                    host.OpenLocalFileReadOnly(path, r.Name);
                    Close();
                }
                else
                {
                    // Say why the fetch failed, if a reason is available.
                    string why = null;
                    try { why = peers != null ? peers.DiagnoseFetch(r.Device, r.Token) : null; }
                    catch { }
                    MessageBox.Show(this,
                        string.IsNullOrEmpty(why) ? Strings.SharedFiles_OwnerOffline : why,
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                // Also reached when OpenSharedByToken throws, where the reset after the call is
                // skipped.
                UseWaitCursor = false;
            }
        }

        private string FolderName(int folderId)
        {
            // Ids of 0 or less mean no folder and skip the query and the cache.
            if (folderId <= 0) return "";
            string cached;
            if (_folderNames.TryGetValue(folderId, out cached)) return cached;
            string name = "";
            try
            {
                DataTable dt = Db.GetDataTable("SELECT FolderName FROM T_Folder WHERE FolderId = " + folderId);
                // Only the first row is used; an exception leaves the name empty.
                if (dt != null && dt.Rows.Count > 0) name = SafeStr(dt.Rows[0]["FolderName"]);
            }
            catch { }
            _folderNames[folderId] = name;
            return name;
        }

        private static string PermissionLabel(string perm)
        {
            // Only "readwrite", in any case, means editing; every other value, including empty,
            // shows as review-only.
            return string.Equals(perm, "readwrite", StringComparison.OrdinalIgnoreCase)
                ? Strings.Share_AllowEditing
                : Strings.Share_ReviewOnly;
        }

        private static DataTable Query(string sql)
        {
            try
            {
                return Db.GetDataTable(sql);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string SafeStr(object v)
        {
            // Null and DBNull both map to an empty string.
            return v == null || v == DBNull.Value ? string.Empty : v.ToString();
        }

        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int) return (int)v;
            if (v is long)
            {
                long l = (long)v;
                // A long outside int range falls through to parsing its text, which fails:
                // 5000000000 gives 0.
                if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
            }
            int p;
            // Other types are parsed from their text, so a string "12" gives 12 but "12.0" gives
            // 0.
            return int.TryParse(v.ToString(), out p) ? p : 0;
        }
    }
}
