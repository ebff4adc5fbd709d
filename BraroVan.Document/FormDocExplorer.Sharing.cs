/*
 * Shows a tree folder's direct children in a sortable details list inside the editor pane, and
 * adds per-file context-menu items (rename, send, stop sharing, history, backup, restore) whose
 * visibility is recomputed from T_File each time the menu opens. Backup and restore run SyncWorker
 * on a thread-pool task and marshal the result back to the UI thread with BeginInvoke. Sending to
 * a person goes through IPeerShareService: it picks online peers, ensures a share token, records
 * the share group, then sends a SharedFileRef to each chosen device. Outgoing shares are marked by
 * walking the whole tree. Incoming shares from T_IncomingShare are rebuilt under a "Shared with
 * me" root node with its own context menu, whose target node is stored in _swmMenuNode when that
 * menu opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Editor.ChartForm;
using BraroVan.Document.Properties;
using BraroVan.Document.WinForm;
using BraroVan.Document.Services;
using Microsoft.Win32;
using BelmeTra;
using Velopack;
using BraroVan.Document.Services.Share;
namespace BraroVan.Document;

public partial class FormDocExplorer : Form, IForm, IHostFileShare
{
    /// <summary>True for a folder with no content viewer of its own.</summary>
    private static bool IsPlainFolder(EditorControlClass doc) =>
        doc == null || (doc.IsFolder && doc.Viewer() == null);
    /// <summary>
    /// Builds the list view on the first call only, then refills it from the node's children on
    /// every call. It then swaps the list in as _activeEditControl, hiding the previous editor,
    /// textBox1 and the summary header, and relays the right pane.
    /// </summary>
    private void ShowFolderListView(TreeNode node)
    {
        try
        {
            if (this.panEditorBody == null || node == null)
                return;
            if (_folderListView == null)
            {
                // Created hidden and bound to _folderListSorter, so ordering comes from that
                // sorter. The list is shown only after it has been filled.
                _folderListView = new ListView
                {
                                View = System.Windows.Forms.View.Details,
                                FullRowSelect = true,
                                MultiSelect = false,
                                HideSelection = false,
                                Dock = System.Windows.Forms.DockStyle.Fill,
                                Visible = false,
                                BorderStyle = System.Windows.Forms.BorderStyle.None,
                                Sorting = System.Windows.Forms.SortOrder.None,
                                ListViewItemSorter = _folderListSorter
                };
                // Column order fixes the subitem indices 0 to 4 (Name, Type, Path, Date, Size).
                // The sorter's Column value refers to these indices through ColumnClick.
                _folderListView.Columns.Add(Strings.FolderList_Col_Name, 240);
                _folderListView.Columns.Add(Strings.FolderList_Col_Type, 90);
                _folderListView.Columns.Add(Strings.FolderList_Col_Path, 320);
                _folderListView.Columns.Add(Strings.FolderList_Col_Date, 140);
                _folderListView.Columns.Add(Strings.FolderList_Col_Size, 90).TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                _folderListView.SmallImageList = this.imageList1;
                // Handlers are attached only inside this one-time creation block, so repeated
                // calls don't stack them.
                _folderListView.ItemActivate += new System.EventHandler(this.FolderListView_ItemActivate);
                _folderListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.FolderListView_ColumnClick);
                // The list stays in panEditorBody for the life of the form and is shown or hidden,
                // never removed.
                this.panEditorBody.Controls.Add(_folderListView);
            }
            // EndUpdate sits in the finally block, so redrawing resumes even if filling the list
            // throws.
            _folderListView.BeginUpdate();
            try
            {
                _folderListView.Items.Clear();
                // Only direct children are listed, not deeper levels. Children whose Tag isn't
                // DocNodeData are skipped.
                foreach (TreeNode child in node.Nodes)
                {
                    DocNodeData d = child.Tag as DocNodeData;
                    if (d == null)
                        continue;
                    // Falls back to the node text only when FileName is null. An empty FileName is
                    // shown as it is.
                    ListViewItem item = new ListViewItem(d.FileName ?? child.Text)
                    {
                        ImageKey = child.ImageKey,
                        Tag = child
                    };
                    item.SubItems.Add(FolderListTypeText(d));
                    item.SubItems.Add(FolderListPathText(d));
                    // An unset (default) date shows blank. "g" gives the short date and time in
                    // the current culture.
                    item.SubItems.Add(d.ModifiedDate == default ? "" : d.ModifiedDate.ToString("g"));
                    // Only file nodes get a size. Folders leave the Size column blank.
                    item.SubItems.Add(d is FileDocNodeData fd ? FolderListSize(fd.FileSize) : "");
                    _folderListView.Items.Add(item);
                }
                // Re-sorts with the sorter's current column and order, so the chosen sort carries
                // over to the next folder shown.
                _folderListView.Sort();
            }
            finally
            {
                _folderListView.EndUpdate();
            }
            // Hides the previous editor only if it is a different control and still alive.
            // Touching a disposed control would throw.
            if (_activeEditControl != null && _activeEditControl != _folderListView && !_activeEditControl.IsDisposed)
                _activeEditControl.Visible = false;
            if (textBox1 != null)
                textBox1.Visible = false;
            // Recording the list as active lets the next editor switch hide it the same way.
            _activeEditControl = _folderListView;
            _folderListView.Visible = true;
            _folderListView.BringToFront();
            this.panSummaryHeader.Visible = false;
            LayoutRightPane();
        }
        catch (Exception exception)
        {

        }
    }

    /// <summary>
    /// Activating an item, for example with a double-click or Enter, sets treeView1.SelectedNode to
    /// the item's node. Navigation then runs through the tree's own selection handling.
    /// </summary>
    private void FolderListView_ItemActivate(object sender, System.EventArgs e)
    {
        try
        {
            // With no list, `?.` yields null, and null != 1 is true, so the handler returns.
            // Several selected items also return.
            if (_folderListView?.SelectedItems.Count != 1)
                return;
            TreeNode n = _folderListView.SelectedItems[0].Tag as TreeNode;
            if (n != null)
                treeView1.SelectedNode = n;
        }
        catch (Exception exception)
        {

        }
    }

    /// <summary>
    /// Clicking the current sort column flips its order; clicking another column sorts it
    /// ascending. Example: clicking Size (4) twice gives Column 4 Ascending, then Column 4
    /// Descending.
    /// </summary>
    private void FolderListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
    {
        try
        {
            if (_folderListView == null)
                return;
            if (e.Column == _folderListSorter.Column)
                _folderListSorter.Order = _folderListSorter.Order == System.Windows.Forms.SortOrder.Ascending ? System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.Ascending;
            else
            {
                _folderListSorter.Column = e.Column;
                _folderListSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }
            _folderListView.Sort();
        }
        catch
        {
        }
    }
    /// <summary>
    /// Folders show Library when SaveType is "db", otherwise Folder. Files show the extension
    /// without its dot in upper case (".docx" gives "DOCX"), then the upper-cased ImageKey, and
    /// otherwise an empty string.
    /// </summary>
    private static string FolderListTypeText(DocNodeData d)
    {
        if (d.ItemType == "folder")
            return d.SaveType == "db" ? Strings.Status_Library : Strings.Status_Folder;
        if (d is FileDocNodeData fdd)
        {
            if (!string.IsNullOrEmpty(fdd.FileExt))
                return fdd.FileExt.TrimStart('.').ToUpperInvariant();
            if (!string.IsNullOrEmpty(fdd.ImageKey))
                return fdd.ImageKey.ToUpperInvariant();
        }
        return "";
    }
    /// <summary>
    /// Disk-saved entries show the path expanded by DocNodeData.GetFullPath. Other save types show
    /// FilePath as stored.
    /// </summary>
    private static string FolderListPathText(DocNodeData d)
    {
        if (string.IsNullOrEmpty(d.FilePath))
            return "";
        if (d.SaveType == "disk")
            return DocNodeData.GetFullPath(d.FilePath);
        return d.FilePath;
    }
    /// <summary>
    /// Uses 1024-based steps. Zero or negative sizes show blank. Examples: 512 gives "512 B", 1536
    /// gives "1.5 KB", 1048576 gives "1 MB" ("0.#" drops a trailing zero), and GB values keep two
    /// decimals.
    /// </summary>
    private static string FolderListSize(long bytes)
    {
        if (bytes <= 0)
            return "";
        if (bytes < 1024)
            return bytes + " B";
        if (bytes < 1048576)
            return (bytes / 1024d).ToString("0.#") + " KB";
        if (bytes < 1073741824)
            return (bytes / 1048576d).ToString("0.#") + " MB";
        return (bytes / 1073741824d).ToString("0.##") + " GB";
    }

    /// <summary>
    /// Adds the per-file rename, share, history, backup and restore items
    /// to contextMenuStrip3.
    /// </summary>
    private void InstallShareMenus()
    {
        // Rename goes to the top of contextMenuStrip3. The other items are appended at its end.
        try
        {
            _sendFilePersonItem = new ToolStripMenuItem(Strings.Share_SendToPerson);
            _sendFilePersonItem.Click += SendFileToPerson_Click;
            _unshareFileItem = new ToolStripMenuItem(Strings.Share_StopSharingFile);
            _unshareFileItem.Click += UnshareFile_Click;
            _historyFileItem = new ToolStripMenuItem(Strings.History_MenuItem);
            _historyFileItem.Click += FileHistory_Click;
            _backupFileItem = new ToolStripMenuItem(Strings.Backup_FileNow);
            _backupFileItem.Click += BackupFileNow_Click;
            _restoreFileItem = new ToolStripMenuItem(Strings.Restore_FileNow);
            _restoreFileItem.Click += RestoreFileNow_Click;
            _renameFileItem = new ToolStripMenuItem(Strings.Rename_MenuItem);
            _renameFileItem.Click += RenameFile_Click;
            contextMenuStrip3.Items.Insert(0, _renameFileItem);
            contextMenuStrip3.Items.Add(_sendFilePersonItem);
            contextMenuStrip3.Items.Add(_unshareFileItem);
            contextMenuStrip3.Items.Add(_historyFileItem);
            contextMenuStrip3.Items.Add(_backupFileItem);
            contextMenuStrip3.Items.Add(_restoreFileItem);
            // Visibility is recomputed on every opening, because the selected node and its
            // database state can change between openings.
            contextMenuStrip3.Opening += (s, e) => UpdateShareFileItems();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>Visibility of the Share-file items for the selected node.</summary>
    private void UpdateShareFileItems()
    {
        try
        {
            // Both flags stay false unless the selection is a FileDocNodeData with a positive Id.
            // Only such nodes have a T_File row to act on, so every item is hidden otherwise.
            bool shared = false, hasDb = false;
            var fdd = treeView1.SelectedNode?.Tag as FileDocNodeData;
            if (fdd != null && fdd.Id > 0)
            {
                hasDb = true;
                // Queries the database each time the menu opens.
                shared = IsFileShared(fdd.Id);
            }
            if (_sendFilePersonItem != null) _sendFilePersonItem.Visible = hasDb;
            if (_unshareFileItem != null) _unshareFileItem.Visible = hasDb && shared;
            // History also needs FileHistory.HasHistory for the file, so files without recorded
            // history don't offer it.
            if (_historyFileItem != null)
                _historyFileItem.Visible = hasDb && (treeView1.SelectedNode?.Tag is FileDocNodeData fh && FileHistory.HasHistory(fh.Id));
            if (_backupFileItem != null) _backupFileItem.Visible = hasDb;
            if (_restoreFileItem != null) _restoreFileItem.Visible = hasDb;
            if (_renameFileItem != null) _renameFileItem.Visible = hasDb;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A file counts as shared when either ShareToken or ShareGroup is non-empty. Convert.ToString
    /// turns DBNull into an empty string, so NULL columns count as unshared. A missing row or any
    /// error gives false.
    /// </summary>
    private static bool IsFileShared(int fileId)
    {
        try
        {
            var dt = Db.GetDataTable("SELECT ShareGroup, ShareToken FROM T_File WHERE FileId = " + fileId);
            if (dt == null || dt.Rows.Count == 0)
                return false;
            return !string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["ShareToken"]))
                || !string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["ShareGroup"]));
        }
        catch { return false; }
    }

    /// <summary>True if <paramref name="fileId"/> was received through a share
    /// with read-only permission and has no share group of its own.</summary>
    private static bool IsReadOnlyReceivedShare(int fileId)
    {
        // Non-positive ids are not stored files, so they return false without querying.
        if (fileId <= 0)
            return false;
        try
        {
            DataTable dt = Db.GetDataTable(
                "SELECT ShareGroup, SharePermission, RemotePath, SharedBy FROM T_File WHERE FileId = " + fileId);
            if (dt == null || dt.Rows.Count == 0)
                return false;
            DataRow r = dt.Rows[0];
            string group = Convert.ToString(r["ShareGroup"]) ?? "";
            // A file with its own share group is one this user shares out, so it is never treated
            // as a read-only received copy.
            if (!string.IsNullOrEmpty(group))
                return false;
            // Received means RemotePath or SharedBy is filled in.
            bool shared = !string.IsNullOrEmpty(Convert.ToString(r["RemotePath"]))
                          || !string.IsNullOrEmpty(Convert.ToString(r["SharedBy"]));
            string perm = Convert.ToString(r["SharePermission"]);
            // Compares the whole value without regard to case. "READ" matches, but "readwrite"
            // does not.
            return shared && string.Equals(perm, "read", StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    /// <summary>
    /// Opens the history dialog for the selected stored file with its id, node text, full path and
    /// the current share user. The node is refreshed only when the dialog reports that a version
    /// was restored.
    /// </summary>
    private void FileHistory_Click(object sender, EventArgs e)
    {
        var node = treeView1.SelectedNode;
        if (!(node?.Tag is FileDocNodeData fdd) || fdd.Id <= 0)
            return;
        // Despite its name, root holds the file's full path as resolved by GetFullPath.
        string root = DocNodeData.GetFullPath(fdd.FilePath);
        string name = node.Text;
        try
        {
            using (var frm = new FormFileHistory(fdd.Id, name, root, ShareIdentity.User))
            {
                frm.ShowDialog(this);
                if (frm.Restored)
                    RefreshSharedFileNode(fdd.Id);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// When the user isn't signed in, this only offers the sign-in flow and returns. The backup
    /// starts on a later click, once signed in.
    /// </summary>
    private void BackupFileNow_Click(object sender, EventArgs e)
    {
        var node = treeView1.SelectedNode;
        if (!(node?.Tag is FileDocNodeData fdd) || fdd.Id <= 0)
            return;
        if (!SyncWorker.IsSignedIn())
        {
            if (MessageBox.Show(this,
                    "You need to sign in to back up your files (they're stored under your account). Sign in now?",
                    Strings.Backup_FileNow, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                AccountSignIn_Click(sender, e);
            return;
        }
        // Copies the id into a local, so the background work doesn't read the tree node after the
        // selection may have changed.
        int id = fdd.Id;
        UseWaitCursor = true;
        // The backup runs on the thread pool so the UI stays responsive. The task is discarded, so
        // the result comes back only through BeginInvoke.
        _ = Task.Run(() =>
        {
            var (ok, msg) = SyncWorker.BackupFileNow(id);
            try
            {
                // If the form has no window handle, for example because it closed during the
                // backup, BeginInvoke would throw, so the result is dropped.
                if (!IsHandleCreated)
                    return;
                // Runs on the UI thread. The wait cursor is cleared here whatever the outcome.
                BeginInvoke(new Action(() =>
                {
                    UseWaitCursor = false;
                    if (ok)
                    {
                        try
                        {
                            // Updates the node's sync state only after a successful backup.
                            ApplySyncStateToNode(id);
                        }
                        catch
                        {
                        }
                    }
                    MessageBox.Show(this, msg, Strings.Backup_FileNow, MessageBoxButtons.OK,
                        ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                }));
            }
            catch
            {
            }
        });
    }

    /// <summary>
    /// Works like backup, but adds an OK/Cancel confirmation first, because a restore replaces the
    /// local copy.
    /// </summary>
    private void RestoreFileNow_Click(object sender, EventArgs e)
    {
        var node = treeView1.SelectedNode;
        if (!(node?.Tag is FileDocNodeData fdd) || fdd.Id <= 0)
            return;
        if (!SyncWorker.IsSignedIn())
        {
            if (MessageBox.Show(this,
                    "Sign in to restore from your backup. Sign in now?",
                    Strings.Restore_FileNow, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                AccountSignIn_Click(sender, e);
            return;
        }
        if (MessageBox.Show(this,
                "Replace this file's local copy with the version from your cloud backup?", Strings.Restore_FileNow,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            return;
        int id = fdd.Id;
        UseWaitCursor = true;
        _ = Task.Run(() =>
        {
            var (ok, msg) = SyncWorker.RestoreFileNow(id);
            try
            {
                if (!IsHandleCreated)
                    return;
                BeginInvoke(new Action(() =>
                {
                    UseWaitCursor = false;
                    if (ok)
                    {
                        try
                        {
                            // On success the node is refreshed, because the file's contents may
                            // have changed.
                            RefreshSharedFileNode(id);
                        }
                        catch
                        {
                        }
                    }
                    MessageBox.Show(this, msg, Strings.Restore_FileNow, MessageBoxButtons.OK,
                        ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                }));
            }
            catch
            {
            }
        });
    }

    /// <summary>
    /// Records the file in the "default" share group with the given permission and colors its node
    /// as shared. No share token is created here.
    /// </summary>
    private void ShareSelectedFile(string permission)
    {
        var node = treeView1.SelectedNode;
        if (!(node?.Tag is FileDocNodeData fdd) || fdd.Id <= 0)
            return;
        BusinessDbClass.SetFileShareGroup(fdd.Id, "default", permission);
        try
        {
            node.ForeColor = SharedNodeColor;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Flow: make the LAN service ready, fetch online peers, let the user pick, mark the node,
    /// ensure a token, set the share group, then send one SharedFileRef to each chosen device.
    /// </summary>
    private void SendFileToPerson_Click(object sender, EventArgs e)
    {
        var node = treeView1.SelectedNode;
        if (!(node?.Tag is FileDocNodeData fdd) || fdd.Id <= 0)
            return;
        LanShareService.Instance.EnsureReady(this);
        IPeerShareService svc = HostServices.Get<IPeerShareService>();
        if (svc == null)
            return;
        var onlinePeers = svc.GetOnlinePeers();
        if (onlinePeers == null || onlinePeers.Count == 0)
        {
            MessageBox.Show(this, Strings.Share_NoPeers, Strings.Share_Title, MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }

        var peerNames = new List<string>();
        foreach (var p in onlinePeers)
            peerNames.Add(p.ToString());
        // The returned indices point into peerNames, which was built in the same order as
        // onlinePeers, so they also index onlinePeers.
        var picked = PickManyFromList(this, Strings.Share_PickPersonTitle, peerNames, out bool allowRead);
        if (picked == null || picked.Count == 0)
            return;
        // A true flag maps to "readwrite" and false to "read". The same value goes into T_File and
        // into the sent reference.
        var perm = allowRead ? "readwrite" : "read";

        try
        {
            MarkNodeShared(treeView1.SelectedNode);
        }
        catch
        {
        }

        // Without a token nothing is sent and no confirmation is shown.
        string token = EnsureShareToken(fdd.Id);
        if (string.IsNullOrEmpty(token))
            return;
        try
        {
            BusinessDbClass.SetFileShareGroup(fdd.Id, "default", perm);
        }
        catch
        {
        }

        // The size is read from disk only when the path exists. Otherwise it stays 0.
        long size = 0;
        try
        {
            if (!string.IsNullOrEmpty(fdd.FilePath) && File.Exists(fdd.FilePath))
                size = new FileInfo(fdd.FilePath).Length;
        }
        catch
        {
        }

        var info = new SharedFileRef
        {
            Key = token,
            FileName = WithExt(fdd.FileName, fdd.FilePath),
            Size = size,
            Permission = perm,
            SharedBy = DocNodeData.UserName
        };

        foreach (int idx in picked)
        {
            // Indices outside the peer list are skipped.
            if (idx >= 0 && idx < onlinePeers.Count)
                svc.SendFileToPeer(onlinePeers[idx].Device, info, null);
        }

        MessageBox.Show(this, string.Format(Strings.Share_SharedWithCount_Format, picked.Count), Strings.Share_Title,
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
    /// <summary>
    /// Builds the "Shared with me" menu once. Its handlers read _swmMenuNode, which the Opening
    /// handler sets from the node under the cursor rather than the selected node.
    /// </summary>
    private void EnsureSharedWithMeMenu()
    {
        if (_swmMenu != null)
            return;
        var open = new ToolStripMenuItem(Strings.SharedWithMe_Open);
        open.Click += (s, e) =>
        {
            if (_swmMenuNode?.Tag is ReferenceFileNodeData n)
                OpenSharedReference(n);
        };
        var remove = new ToolStripMenuItem(Strings.SharedWithMe_Remove);
        remove.Click += (s, e) => RemoveSharedReference(_swmMenuNode);
        var refresh = new ToolStripMenuItem(Strings.SharedWithMe_Refresh);
        refresh.Click += (s, e) => EnsureSharedWithMeNode();
        var history = new ToolStripMenuItem(Strings.History_MenuItem);
        history.Click += (s, e) =>
        {
            if (_swmMenuNode?.Tag is ReferenceFileNodeData n)
                try
                {
                    // A received reference's history is looked up by file name, sender device and
                    // share token, not by a local file id.
                    using (var frm = new FormFileHistory(n.FileName, n.SenderDevice, n.ShareToken))
                        frm.ShowDialog(this);
                }
                catch (Exception)
                {
                }
        };
        _swmMenu = new ContextMenuStrip();
        // Refresh stays visible on any node, including the root. Open, History and Remove appear
        // only on reference nodes.
        _swmMenu.Items.AddRange(new ToolStripItem[] { open, history, remove, refresh });
        _swmMenu.Opening += (s, e) =>
        {
            _swmMenuNode = treeView1.GetNodeAt(treeView1.PointToClient(Cursor.Position));
            bool n = _swmMenuNode?.Tag is ReferenceFileNodeData;
            open.Visible = n;
            history.Visible = n;
            remove.Visible = n;
        };
    }
    /// <summary>
    /// Marks every tree node whose file has a share token as shared.
    /// Incoming references ("Shared with me") are built in
    /// EnsureSharedWithMeNode.
    /// </summary>
    private void RecolorSharedOutNodes()
    {
        // Only nodes whose file has a non-empty ShareToken are marked. If no rows match, the
        // method returns without touching any node.
        try
        {
            // Sets up the state images before any node is given a state image index.
            EnsureSyncStateImages();
            DataTable dt = Db.GetDataTable(
                "SELECT FileId FROM T_File WHERE ShareToken IS NOT NULL AND ShareToken <> ''");
            if (dt == null || dt.Rows.Count == 0)
                return;
            var ids = new HashSet<int>();
            foreach (DataRow r in dt.Rows)
                ids.Add(Convert.ToInt32(r["FileId"]));
            ColorSharedNodes(treeView1.Nodes, ids);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Walks the whole tree depth-first, matching file nodes by Id. Reference nodes are skipped
    /// explicitly, so received files are never marked as shared out.
    /// </summary>
    private void ColorSharedNodes(TreeNodeCollection nodes, HashSet<int> ids)
    {
        foreach (TreeNode child in nodes)
        {
            if (child.Tag is FileDocNodeData fdd && !(child.Tag is ReferenceFileNodeData) && fdd.Id > 0
                && ids.Contains(fdd.Id))
                MarkNodeShared(child);
            ColorSharedNodes(child.Nodes, ids);
        }
    }

    // Style a node "shared": dark-green text + shared state image, one place.
    private void MarkNodeShared(TreeNode n)
    {
        if (n == null)
            return;
        EnsureSyncStateImages();
        n.ForeColor = SharedNodeColor;
        try
        {
            // The text color is applied even if setting the state image fails.
            n.StateImageIndex = 7;
        }
        catch
        {
        }
    }

    // Right-click > Remove on a "Shared with me" reference: drops the local entry.
    private void RemoveSharedReference(TreeNode node)
    {
        // Deletes the incoming-share row matching both sender device and token, with null values
        // passed as empty strings. The tree is then rebuilt from the table whether or not the
        // delete succeeded.
        if (!(node?.Tag is ReferenceFileNodeData fdd))
            return;
        try
        {
            Db.ExecuteNonQuery("DELETE FROM T_IncomingShare WHERE SenderDevice = @dev AND Token = @tok", ("dev", fdd.SenderDevice ?? ""), ("tok", fdd.ShareToken ?? ""));
        }
        catch
        {
        }

        EnsureSharedWithMeNode();
    }

    /// <summary>
    /// Rebuild the tree's own "Shared with me" root node from T_IncomingShare,
    /// listing each received file as a browse-only reference node. The node is
    /// removed when nothing has been shared.
    /// </summary>
    private void EnsureSharedWithMeNode()
    {
        // Finds the existing root among top-level nodes by its SaveType and reloads its children
        // from T_IncomingShare. The root is created when shares exist and removed when there are
        // none.
        try
        {
            if (treeView1 == null || treeView1.IsDisposed)
                return;
            EnsureSharedWithMeMenu();
            TreeNode swm = null;
            foreach (TreeNode child in treeView1.Nodes)
            {
                if (child.Tag is DocNodeData nd && string.Equals(nd.SaveType, SharedWithMeType, StringComparison.OrdinalIgnoreCase))
                {
                    swm = child;
                    break;
                }
            }

            DataTable dt = Db.GetDataTable("SELECT SenderDevice, SenderName, Token, FileName, Permission FROM T_IncomingShare ORDER BY FileName");
            if (dt == null || dt.Rows.Count == 0)
            {
                // Nothing shared with us — remove the Shared with me header so it doesn't linger.
                if (swm != null)
                    treeView1.Nodes.Remove(swm);
                return;
            }

            // Expanded state is read before the children are cleared. A new root counts as
            // expanded (null gives true).
            bool expanded = swm?.IsExpanded ?? true;
            bool isNew = swm == null;
            if (swm == null)
            {
                // The root carries DocNodeData with id 0 and SaveType SharedWithMeType, which is
                // how later rebuilds find it.
                swm = new TreeNode(Strings.SharedWithMe_Node) { Tag = new DocNodeData(0, Strings.SharedWithMe_Node, 0, "folder", SharedWithMeType, "", "") };
            }
            // Children are cleared and recreated on each call, so added or removed rows show up.
            // Each node gets the shared menu.
            swm.ContextMenuStrip = _swmMenu;
            swm.Nodes.Clear();
            foreach (DataRow r in dt.Rows)
            {
                string fileName = Convert.ToString(r["FileName"]);
                string sender = Convert.ToString(r["SenderName"]);
                // Reference nodes are browse-only ReferenceFileNodeData.
                var refData = new ReferenceFileNodeData(fileName, Path.GetExtension(fileName ?? ""))
                {
                    SenderDevice = Convert.ToString(r["SenderDevice"]), ShareToken = Convert.ToString(r["Token"]), Permission = Convert.ToString(r["Permission"]), ImageKey = GetFileImagekey(fileName ?? "")
                };
                // The label is the file name, followed by " — sender" only when a sender name is
                // present.
                swm.Nodes.Add(new TreeNode(fileName + (string.IsNullOrEmpty(sender) ? "" : "  — " + sender)) { Tag = refData, ContextMenuStrip = _swmMenu });
            }

            // Only a new root is appended, at the end of the top-level nodes. An existing one
            // keeps its position.
            if (isNew)
                treeView1.Nodes.Add(swm);
            if (expanded)
                swm.Expand();
        }
        catch (Exception exception)
        {

        }
    }
}
