using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using BelmeTra.Common;

namespace BraroVan.Document
{
    public partial class FormDocExplorer : Form, IForm, IHostFileShare
    {
        private void CreateAlbumTreeNodes(TreeNode _node, string m_rpath, DownloadPhoto _download)
        {
            try
            {
                DocNodeData _categoryData = _node.Tag as DocNodeData;
                int _cateid = _categoryData.Id;

                DataTable _dt = this.GetAlbumListByCategoryId(
                    int.Parse(_categoryData.FilePath), m_username);

                if (_dt != null && _dt.Rows.Count > 0)
                {
                    string _albumname;
                    foreach (DataRow _row in _dt.Rows)
                    {
                        string _albumid = TreeNodesSortedClass.GetString(_row, "AlbumId");
                        _albumname = System.IO.Path.Combine(m_rpath, _albumid);

                        // The album's local folder is created before its photos are downloaded
                        // into it.
                        CreateSubDirForPhotos(_albumname);
                        TreeNode _photonode = this.GenerateOneTreeNodeAndSaveToDB(
                            TreeNodesSortedClass.GetString(_row, "Title"),
                            _cateid,
                            _albumid,
                            TreeNodesSortedClass.GetInt(_row, "DisOrder"),
                            "Album",
                            TreeNodesSortedClass.GetString(_row, "Description"));

                        CreatePhotoTreeNodes(_photonode, _albumname, _download);
                        // The album node is attached only after its photos are downloaded, so it
                        // is added to the tree already filled.
                        _node.Nodes.Add(_photonode);
                    }
                }//end if dt
            }
            catch { }
        }



        private void CreatePhotoTreeNodes(TreeNode _node, string m_rpath, DownloadPhoto _download)
        {
            try
            {
                DocNodeData _albumData = _node.Tag as DocNodeData;

                // For album nodes, FilePath holds the album id. Download errors are swallowed, so
                // the album node is still added.
                _download.DownloadOneAlbum(_albumData.FilePath, m_rpath);
            }
            catch { }
        }
        private bool CheckIfThisCustomCategoryHasAlbum(int _cateid, string m_username)
        {
            try
            {
                string _usraspnetcount = CommonUtility.GetSingleDataByAdapter(
                    string.Format("select COUNT(a.albumid) from BBAlbum a inner join OLAlbumCategory b on a.OLCategoryID=b.OLTypeId inner join aspnet_Users d on d.UserId=a.UserId  where a.OLCategoryID={0} and d.UserName='{1}'",
                    _cateid, m_username?.Replace("'", "''")));

                // int.Parse throws on a null or non-numeric result, and the catch then reports
                // false.
                if (int.Parse(_usraspnetcount) > 0)
                    return true;
            }
            catch { }
            return false;
        }
        private DataTable GetAlbumListByCategoryId(int _cateid, string m_username)
        {
            try
            {
                return CommonUtility.GetDataTableByAdapter(
                    string.Format("select a.AlbumId,a.Title,a.DisOrder,a.ShareWay,a.Description,a.OLCategoryId from BBAlbum a inner join OLAlbumCategory b on a.OLCategoryID=b.OLTypeId inner join aspnet_Users d on d.UserId=a.UserId  where b.OLTypeId={0} and d.UserName='{1}'",
                    _cateid, m_username?.Replace("'", "''")));
            }
            catch { }
            return null;
        }
        
        // Once the main form is shown, start a backstop timer that closes the startup splash
        // if it has not been closed yet.
        private void FormDocExplorer_Shown(object sender, EventArgs e)
        {
            if (!_startupSplashClosed && _splashSafetyTimer == null)
            {
                _splashSafetyTimer = new System.Windows.Forms.Timer();
                // After 12 s the timer forces CloseStartupSplash, so the splash cannot outlive a
                // startup that never closes it.
                _splashSafetyTimer.Interval = 12000;
                _splashSafetyTimer.Tick += (s, ev) => { CloseStartupSplash(); };
                _splashSafetyTimer.Start();
            }
            VerifyMembershipAtStart();
        }


        private void chkKeySelection_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void toolStripMenuItemSearch_Click(object sender, EventArgs e)
        {
            var frm = new FormSearch(OpenFileFromSearch) { CurrentNode = treeView1.SelectedNode };
            frm.Show(this);
        }

        // Locate the file's node in the tree and open it like a normal selection.
        private void OpenFileFromSearch(int fileId)
        {
            if (fileId <= 0) return;

            var node = FindFileNode(treeView1?.Nodes, fileId);
            if (node == null) return;

            try
            {
                // Leaving the current file goes through the normal switch path. The node is
                // flagged "update" so UpdateUnsavedContent saves pending edits, then reset to
                // "file", and the old viewer's player is stopped before the search hit is shown.
                if (treeView1.SelectedNode != node)
                {
                    var currentNodeData = treeView1.SelectedNode?.Tag as FileDocNodeData;
                    if (currentNodeData != null) currentNodeData.EditStatus = "update";
                    UpdateUnsavedContent(currentNodeData);
                    if (currentNodeData != null) currentNodeData.EditStatus = "file";

                    GetEditorBasedOnFileType(currentNodeData);

                    if (m_document != null)
                    {
                        m_document.DetachMenuItems(contextMenuStrip3);
                        m_viewer = m_document.Viewer();

                        if (m_viewer != null && m_viewer.TheClass != null && m_viewer.TheClass.Actor != null)
                        {
                            m_viewer.TheClass.Actor.Stop();
                        }
                    }
                }

                treeView1.SelectedNode = node;
                DocNodeData.CurrentNode = node;
                DisplayDocumentContent(node);
            }
            catch (Exception) { }

            try { node.EnsureVisible(); } catch { }
            // Activate brings the main window in front of the modeless search form that made the
            // call.
            Activate();
        }

        // Recursive search for a FOLDER tree node (DocNodeData.ItemType == "folder") by its T_Folder id.
        // File rows are FileDocNodeData (ItemType "file"), so the id spaces don't collide.
        private static TreeNode FindFolderNode(TreeNodeCollection nodes, int folderId)
        {
            if (nodes == null || folderId <= 0) return null;
            foreach (TreeNode n in nodes)
            {
                // The FileDocNodeData exclusion is needed because a file node is also a
                // DocNodeData, and its Id could equal a folder id.
                if (n.Tag is DocNodeData data && !(data is FileDocNodeData)
                    && string.Equals(data.ItemType, "folder", StringComparison.OrdinalIgnoreCase)
                    && data.Id == folderId)
                {
                    return n;
                }
                var hit = FindFolderNode(n.Nodes, folderId);
                if (hit != null) return hit;
            }
            return null;
        }

        // Pin the select checkbox, the label and the queue dropdown to the top right of the form,
        // left of the space kept clear at the right edge.
        private void RepositionTopBarControls()
        {
            try
            {
                if (chkSelectByRight == null || label1 == null || comWaiting == null) return;
                chkSelectByRight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                comWaiting.Anchor = AnchorStyles.Top | AnchorStyles.Right;

                // The controls are laid out right to left from this edge, with gaps of 4px and
                // 14px between them.
                int right = ClientSize.Width - 290;   // keep 290px clear at the right edge
                comWaiting.Left = right - comWaiting.Width;
                label1.Left = comWaiting.Left - label1.Width - 4;
                chkSelectByRight.Left = label1.Left - chkSelectByRight.Width - 14;

                chkSelectByRight.BringToFront();
                label1.BringToFront();
                comWaiting.BringToFront();
            }
            catch (Exception) { }
        }

        // Quick search on the top menu bar: a "Search:" label + a wide text box, both right-aligned on the
        // MenuStrip. Pressing Enter opens the Search form with the text already shown.
        private void InstallSearchToolbar()
        {
            try
            {
                var lbl = new ToolStripLabel(Strings.QuickSearch_Label) { Alignment = ToolStripItemAlignment.Right };
                _quickSearchBox = new ToolStripTextBox("quickSearch") { Alignment = ToolStripItemAlignment.Right, AutoSize = false, Size = new Size(200, 22), ToolTipText = Strings.QuickSearch_Tooltip };
                // Mono lays a fixed-size box out at its control's preferred width, which is 0.
                _quickSearchBox.TextBox.MinimumSize = _quickSearchBox.Size;
                _quickSearchBox.KeyDown += (s, e) =>
                {
                    // SuppressKeyPress stops the Enter key from beeping or reaching the menu. The
                    // box is cleared before the search form opens, so the next query starts empty.
                    if (e.KeyCode != Keys.Enter) return;
                    e.SuppressKeyPress = true;
                    string q = _quickSearchBox.Text;
                    _quickSearchBox.Clear();
                    OpenSearchWithQuery(q, true);
                };

                // Right-aligned items are laid out from the right edge in the order they are
                // added, so adding the box first puts the label to its left.
                menuStrip1.Items.Add(_quickSearchBox);
                menuStrip1.Items.Add(lbl);
            }
            catch (Exception) { }
        }

        // Open the Search form with a query seeded from the selected file, to find similar documents.
        private void InstallFindSimilarMenu()
        {
            try
            {
                var item = new ToolStripMenuItem(Strings.FindSimilar_MenuItem);
                item.Click += (s, e) =>
                {
                    var current = treeView1.SelectedNode?.Tag as FileDocNodeData;
                    if (current != null) OpenSearchWithQuery(BuildFindSimilarSeed(current), true);
                };

                contextMenuStrip3.Items.Add(new ToolStripSeparator());
                contextMenuStrip3.Items.Add(item);
            }
            catch (Exception) { }
        }

        /// <summary>Folder menu: import a bookmarks file as .url files under the selected folder.</summary>
        private void InstallBookmarkMenus()
        {
            try
            {
                var item = new ToolStripMenuItem(Strings.FirstRun_BookmarksFolder);
                item.Click += (s, e) =>
                {
                    TreeNode target = treeView1.SelectedNode;
                    if (target == null || IsExpired()) return;
                    using (var dlg = new Editor.FormBookmarkImport())
                    {
                        if (dlg.ShowDialog(this) != DialogResult.OK || dlg.SelectedRoot == null) return;
                        string baseDir = string.IsNullOrEmpty(DocNodeData.DocRootFolder) ? Application.StartupPath : DocNodeData.DocRootFolder;
                        string path = Path.Combine(baseDir, "Bookmarks", SanitizeFileName(dlg.SelectedRoot.Name));
                        WriteBookmarkFiles(dlg.SelectedRoot, path);
                        AddFilesToTreeView(target, path, target.Nodes.Count, ".url");
                        textBox1.Text = string.Format(Strings.ImportFolders_Done_Format, dlg.SelectedRoot.TotalItemCount);
                    }
                };
                contextMenuStrip2.Items.Add(item);
            }
            catch (Exception) { }
        }

        /// <summary>Main menu: the import-folders wizard.</summary>
        private void InstallImportFoldersMenu()
        {
            try
            {
                var item = new ToolStripMenuItem(Strings.ImportFolders_MenuItem);
                item.Click += (s, e) => ShowImportFoldersWizard();
                contextMenuStrip1.Items.Add(item);
            }
            catch (Exception) { }
        }

        // ---- New-file support: left-panel "New" cascade built from T_FileType ----

        private void InstallNewFileMenu()
        {
            try
            {
                _newFileMenu = new ToolStripMenuItem(Strings.NewFile_Menu);
                // The list is rebuilt on every open so that changes to T_FileType show without a
                // restart. The first call fills it so the submenu arrow appears before the first
                // open.
                _newFileMenu.DropDownOpening += (s, e) => PopulateNewFileMenu();
                PopulateNewFileMenu();

                contextMenuStrip2.Items.Add(new ToolStripSeparator());
                contextMenuStrip2.Items.Add(_newFileMenu);

                // Remember which folder node the left-panel (folder) context menu was opened on.
                contextMenuStrip2.Opening += (s, e) =>
                {
                    try
                    {
                        TreeNode node = treeView1.GetNodeAt(treeView1.PointToClient(Cursor.Position));
                        // The node is taken from the mouse position because right-click does not
                        // change SelectedNode. Anything other than a folder, or empty space,
                        // clears it, so NewFileItem_Click falls back to the selection.
                        _ctxFolderNode = (node?.Tag as DocNodeData) is DocNodeData d
                            && string.Equals(d.ItemType, "folder", StringComparison.OrdinalIgnoreCase) ? node : null;
                    }
                    catch { _ctxFolderNode = null; }
                };
            }
            catch (Exception) { }
        }

        private void PopulateNewFileMenu()
        {
            _newFileMenu.DropDownItems.Clear();
            try
            {
                DataTable dt = Common.AdoNet.Db.GetDataTable(
                    "SELECT Extension, DisplayName, DefaultName, TemplateKind, TemplateText, TemplateBlob, OpenExternal FROM T_FileType WHERE Enabled = 1 ORDER BY SortOrder, FileTypeId");
                if (dt != null)
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        string ext = Convert.ToString(r["Extension"])?.Trim();
                        string display = Convert.ToString(r["DisplayName"]);
                        string defaultName = Convert.ToString(r["DefaultName"]);
                        string kind = Convert.ToString(r["TemplateKind"]);
                        string text = Convert.ToString(r["TemplateText"]);
                        string blob = Convert.ToString(r["TemplateBlob"]);
                        // A NULL OpenExternal counts as external, so only an explicit zero keeps
                        // the file in the built-in editor.
                        bool external = r["OpenExternal"] == DBNull.Value || Convert.ToInt64(r["OpenExternal"]) != 0;

                        if (string.IsNullOrEmpty(ext) || string.IsNullOrEmpty(display)) continue;
                        if (!ext.StartsWith(".")) ext = "." + ext;

                        ToolStripMenuItem mi = new ToolStripMenuItem(display);
                        mi.Click += (s, e) => NewFileItem_Click(ext, defaultName, kind, text, blob, external);
                        _newFileMenu.DropDownItems.Add(mi);
                    }
                }
            }
            catch (Exception) { }

            // The separator goes in only when at least one template row was added, so "Other..."
            // never sits under a lone separator.
            if (_newFileMenu.DropDownItems.Count > 0) _newFileMenu.DropDownItems.Add(new ToolStripSeparator());

            var other = new ToolStripMenuItem(Strings.NewFile_OtherMenu);
            // "Other..." passes a null extension, so the suggested name is used whole and no
            // extension is forced on what the user types.
            other.Click += (s, e) => NewFileItem_Click(null, Strings.NewFile_PromptTitle + ".txt", "empty", null, null, openExternal: true);
            _newFileMenu.DropDownItems.Add(other);
        }

        // ext == null => "Other...": ask the user for a full name+extension. Otherwise prompt for the base name only.
        private void NewFileItem_Click(string ext, string defaultNameWithExt, string templateKind, string templateText, string templateBlobB64, bool openExternal)
        {
            try
            {
                if (IsExpired()) return;

                TreeNode folderNode = _ctxFolderNode ?? treeView1.SelectedNode;
                if (folderNode == null || !(folderNode.Tag is DocNodeData folderData)
                    || !string.Equals(folderData.ItemType, "folder", StringComparison.OrdinalIgnoreCase)) return;
                // Selecting the folder comes first because CreateNewTreeNodeForNewFile works from
                // the selected node.
                if (treeView1.SelectedNode != folderNode) treeView1.SelectedNode = folderNode;

                string folderPath = DocNodeData.GetFullPath(folderData.FilePath);
                if (string.IsNullOrWhiteSpace(folderPath) || !Directory.Exists(folderPath))
                {
                    MessageBox.Show(this, Strings.NewFile_FolderNotOnDisk, Strings.NewFile_PromptTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Example: DefaultName "Note {date}" with ".md" becomes "Note {date}.md", then
                // "Note 2024-05-01.md".
                string suggested = ext == null ? defaultNameWithExt : defaultNameWithExt + ext;
                suggested = ExpandNamePlaceholders(suggested);
                string entered = PromptForFileName(suggested);
                if (string.IsNullOrEmpty(entered)) return;

                string safe = SanitizeFileName(entered);
                if (safe.Length == 0) return;
                // A typed extension is kept even if it differs from the template type. Only a name
                // with no extension gets the template's extension.
                if (string.IsNullOrEmpty(Path.GetExtension(safe)) && !string.IsNullOrEmpty(ext)) safe += ext;   // user typed no ext

                string fullPath = ResolveNonCollidingPath(folderPath, safe);

                // Materialise the file on disk first.
                try
                {
                    Services.FileTemplateFactory.CreateOnDisk(fullPath, templateKind, templateText, Services.FileTemplateFactory.DecodeBlob(templateBlobB64));
                }
                catch (Exception createEx)
                {
                    MessageBox.Show(this, string.Format(Strings.NewFile_CreateFailed_Format, createEx.Message), Strings.NewFile_PromptTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string titleNoExt = Path.GetFileNameWithoutExtension(fullPath);
                // Add the tree node and database entry for the new file.
                if (!CreateNewTreeNodeForNewFile(fullPath, Path.GetExtension(fullPath), titleNoExt, "")) return;

                if (openExternal)
                {
                    try
                    {
                        var psi = new ProcessStartInfo(fullPath) { UseShellExecute = true };
                        var proc = Process.Start(psi);
                        // Refresh the right form when the external editor exits, so it shows the saved changes.
                        if (proc != null)
                        {
                            // CreateNewTreeNodeForNewFile leaves the new node selected, so it is
                            // captured here before the external editor can run and the user can
                            // change the selection.
                            TreeNode newNode = treeView1.SelectedNode; // = the node CreateNewTreeNodeForNewFile just added & selected
                            try
                            {
                                proc.EnableRaisingEvents = true;
                                // Exited is raised on a thread-pool thread, so the refresh is
                                // marshalled back to the UI thread. If the form is already
                                // disposed, BeginInvoke throws and the refresh is dropped.
                                proc.Exited += (ps, pe) => { try { BeginInvoke(new Action(() => RefreshAfterExternalEdit(newNode))); } catch { } };
                            }
                            catch { }
                        }
                    }
                    catch (Exception exOpen)
                    {
                        MessageBox.Show(this, string.Format(Strings.NewFile_OpenFailed_Format, exOpen.Message), Strings.NewFile_PromptTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    TreeNode newNode = treeView1.SelectedNode;
                    if (newNode != null) DisplayDocumentContent(newNode);      // built-in editor handles this type
                }

                try { Services.FileIndexWorker.Instance?.Kick(); } catch { }
            }
            catch (Exception) { }
        }

        // After an external program edited a file: drop any stale cached viewer (which still holds the pre-edit
        // content), re-read the file's date/size into the tree + DB, and re-render the new one — so the form shows
        // the latest saved text instead of the old.
        private void RefreshSharedFileNode(int fileId)
        {
            try
            {
                var node = FindFileNode(treeView1?.Nodes, fileId);
                if (node == null) return;

                var stale = new List<UserControl>();
                // Stale entries are collected first and removed afterwards, because removing from
                // _history while enumerating it would throw.
                foreach (var kv in _history) if (kv.Value.Node == node) stale.Add(kv.Key);
                foreach (var v in stale) _history.Remove(v);

                RefreshAfterExternalEdit(node);
            }
            catch (Exception) { }
        }

        private void RefreshAfterExternalEdit(TreeNode node)
        {
            try
            {
                // Once the node has been removed from the tree, TreeView is null, so a late Exited
                // callback does nothing.
                if (node == null || node.TreeView == null) return;

                // New mtime/size -> refresh the tree node and the T_File row.
                if (node.Tag is FileDocNodeData data) { try { GetFileDateSizeAndRefreshDatabase(data); } catch { } }

                // Re-render if the node is still selected; otherwise the next open does it.
                if (treeView1.SelectedNode == node) DisplayDocumentContent(node);

                try { Services.FileIndexWorker.Instance?.Kick(); } catch { }
            }
            catch (Exception) { }
        }

        // Substitute {date} / {time} in a filename. Done client-side so the typed name shows the real values too.
        //   {date} -> yyyy-MM-dd   {time} -> HH.mm
        private static string ExpandNamePlaceholders(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            var now = DateTime.Now;
            // Colons are invalid in Windows file names, so the time uses dots, for example 14.05.
            return name.Replace("{date}", now.ToString("yyyy-MM-dd")).Replace("{time}", now.ToString("HH.mm"));
        }

        private string PromptForFileName(string suggested)
        {
            using (var dlg = new Form())
            {
                dlg.Text = Strings.NewFile_PromptTitle;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MinimizeBox = false; dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false; dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ClientSize = new Size(380, 104);

                var lbl = new Label { Text = Strings.NewFile_NameLabel, AutoSize = true, Location = new Point(12, 12) };
                var txt = new TextBox { Location = new Point(12, 34), Width = 356, Text = suggested ?? "" };
                var ok = new Button { Text = Strings.NewFile_OkBtn, DialogResult = DialogResult.OK, Location = new Point(212, 68) };
                var cancel = new Button { Text = Strings.NewFile_CancelBtn, DialogResult = DialogResult.Cancel, Location = new Point(293, 68) };
                dlg.Controls.AddRange(new Control[] { lbl, txt, ok, cancel });
                dlg.AcceptButton = ok; dlg.CancelButton = cancel;

                dlg.Shown += (s, e) =>
                {
                    // preselect just the name (before the last '.')
                    int dot = txt.Text.LastIndexOf('.');
                    // The selection covers the text before the last dot, so typing replaces the
                    // name but keeps the extension. A leading dot such as ".gitignore", or no dot
                    // at all, selects the whole text.
                    txt.Select(0, dot > 0 ? dot : txt.Text.Length);
                    txt.Focus();
                };

                if (dlg.ShowDialog(this) != DialogResult.OK) return null;
                string v = txt.Text?.Trim();
                return string.IsNullOrEmpty(v) ? null : v;
            }
        }

        // name.ext -> name (2).ext, name (3).ext ... if the disk path already exists OR is already a tracked T_File row.
        private static string ResolveNonCollidingPath(string folderPath, string fileName)
        {
            string baseName = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            string candidate = Path.Combine(folderPath, baseName + ext);
            int n = 2;
            // Both checks must pass, so a file deleted from disk but still tracked in T_File is
            // not reused. Example: with report.txt on disk and "report (2).txt" tracked, the
            // result is "report (3).txt".
            while (File.Exists(candidate) || PathTrackedInDb(candidate))
            {
                candidate = Path.Combine(folderPath, baseName + " (" + (n++) + ")" + ext);
            }
            return candidate;
        }

        private static bool PathTrackedInDb(string fullPath)
        {
            try
            {
                DataTable dt = Common.AdoNet.Db.GetDataTable("SELECT COUNT(*) AS n FROM T_File WHERE FilePath = '" + fullPath.Replace("'", "''") + "' AND DeletedAt IS NULL");
                return dt != null && dt.Rows.Count > 0 && Convert.ToInt64(dt.Rows[0]["n"]) > 0;
            }
            catch { return false; }   // fall back to the disk check only
        }

        // ---- Disk<->DB reconciliation ------------------------------------------------

        // "Re-index this file" on a file node; "Reconcile with folder disk…" on the folder node (left-panel folder menu).
        private void InstallReconcileMenus()
        {
            try
            {
                var reindex = new ToolStripMenuItem(Strings.Reindex_MenuItem);
                reindex.Click += ReindexFile_Click;
                contextMenuStrip3.Items.Add(reindex);

                var reconcile = new ToolStripMenuItem(Strings.Reconcile_MenuItem);
                reconcile.Click += ReconcileFolder_Click;
                contextMenuStrip2.Items.Add(reconcile);
            }
            catch (Exception) { }
        }

        // Mark the selected file for re-index: clear its watermarks + kick the worker.
        private void ReindexFile_Click(object sender, EventArgs e)
        {
            try
            {
                var data = treeView1.SelectedNode?.Tag as FileDocNodeData;
                if (data == null || data.Id <= 0) return;
                Common.BusinessClass.Instance.TableFile.Update("UPDATE T_File SET LastIndexedAt = NULL, IndexedMtime = NULL WHERE FileId = " + data.Id);
                Services.FileIndexWorker.Instance?.Kick();
            }
            catch (Exception) { }
        }

        // Reconcile the right-clicked (else the selected) folder's SUBTREE against its folder on disk:
        // import NEW files (not yet in T_File), delete MISSING ones (in T_File but removed from disk).
        private void ReconcileFolder_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode folderNode = _ctxFolderNode ?? treeView1.SelectedNode;
                if (folderNode == null || !(folderNode.Tag is DocNodeData folderData)
                    || !string.Equals(folderData.ItemType, "folder", StringComparison.OrdinalIgnoreCase)) return;

                string diskRoot = DocNodeData.GetFullPath(folderData.FilePath);
                if (string.IsNullOrWhiteSpace(diskRoot) || !Directory.Exists(diskRoot))
                {
                    MessageBox.Show(this, Strings.NewFile_FolderNotOnDisk, Strings.Reconcile_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string rootNorm = Document.WinForm.FormDiskReconcile.Normalize(diskRoot);

                // Build the subtree snapshot: tracked-by-normalized-disk-path (folder node + descendants)
                // and a normalized-disk-path -> existing tree folder node map so we can attach imports.
                var tracked = new Dictionary<string, int>();
                var trackedNode = new Dictionary<int, TreeNode>();
                // The root is seeded so that imports directly in this folder resolve to
                // folderNode without creating a new folder.
                var folderByDisk = new Dictionary<string, TreeNode>() { [rootNorm] = folderNode };
                CollectReconcileSubtree(folderNode, rootNorm, tracked, trackedNode, folderByDisk);

                var trackedAncestors = new List<string>();   // disk paths of soft-deleted files
                try
                {
                    // Only soft-deleted rows go in the list. The dialog gets their full disk
                    // paths, which it can use to tell previously deleted files apart from new
                    // ones.
                    DataTable fp = Common.AdoNet.Db.GetDataTable("SELECT FilePath FROM T_File WHERE DeletedAt IS NOT NULL AND DeletedAt <> ''");
                    if (fp != null) foreach (DataRow q in fp.Rows) { string p = Convert.ToString(q["FilePath"]); if (!string.IsNullOrEmpty(p)) trackedAncestors.Add(DocNodeData.GetFullPath(p)); }
                }
                catch { }

                using (var dlg = new Document.WinForm.FormDiskReconcile(diskRoot, tracked, trackedAncestors))
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;

                    int imported = 0, deleted = 0;

                    // Import NEW files along their disk-relative path: materialize any missing folder chain in
                    // the tree+DB, then add the file node under the deepest (existing or new) folder.
                    foreach (string importPath in dlg.SelectedImports)
                    {
                        try
                        {
                            // This builds any missing folder chain between the reconciled root and
                            // the file's directory and records it in folderByDisk, so later
                            // imports in the same directory reuse it. A null result skips this
                            // file only.
                            TreeNode parent = EnsureReconcileFolderNode(Path.GetDirectoryName(importPath), rootNorm, folderByDisk);
                            if (parent == null) continue;

                            string imageKey = GetFileImagekey(importPath);
                            // Passing parent.Nodes.Count as the order appends the file after the
                            // existing children. Id 0 marks a node that is not yet in the
                            // database.
                            TreeNode newNode = BusinessDbClass.GengerateOneTreeNode(0, Path.GetFileName(importPath), parent.Nodes.Count,
                                importPath, importPath, imageKey, Path.GetExtension(importPath), 0);
                            FileDocNodeData d = (FileDocNodeData)newNode.Tag;
                            d.GetFileSizeFromFile();
                            parent.Nodes.Add(newNode);
                            // The node is added to the tree before the database insert. If the
                            // insert throws, the node stays visible, but imported is not
                            // incremented.
                            BusinessDbClass.InsertFileInfoToDatabase(d, ((DocNodeData)parent.Tag).Id, newNode.ImageKey);
                            imported++;
                        }
                        catch (Exception) { }
                    }
                    // Soft-delete MISSING files and drop their tree nodes.
                    foreach (int fid in dlg.SelectedDeletes)
                    {
                        Document.Services.DuplicateScanner.SoftDeleteFile(fid, "refresh from disk");
                        // The soft delete runs even when the file has no node in the snapshot.
                        // Only tracked nodes are removed from the tree.
                        if (trackedNode.TryGetValue(fid, out var node)) { try { node.Remove(); } catch { } }
                        deleted++;
                    }
                    // The index worker is kicked only for imports, because soft deletes need no
                    // indexing.
                    if (imported > 0) { try { Services.FileIndexWorker.Instance?.Kick(); } catch { } }

                    folderNode.Expand();
                    MessageBox.Show(this, string.Format(Strings.Reconcile_Summary_Format, imported, deleted), Strings.Reconcile_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception exR) { MessageBox.Show(this, exR.Message, Strings.Reconcile_Title, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
    }
}
