using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    // Tree jobs of the main window: imports, showing a node in the right pane, and the helpers the
    // tree, search and reconcile code share.
    public partial class FormDocExplorer : Form, IForm, IHostFileShare
    {
        #region Imports

        // Project root menu (and Home > Import local folder): the chosen folder becomes a new
        // top-level folder of the project.
        private void menuImportLocalFolder_Click(object sender, EventArgs e)
        {
            if (treeView1.Nodes.Count > 0) ImportFolderInto(treeView1.Nodes[0]);
        }

        // Folder menu: the chosen folder becomes a subfolder of the selected folder.
        private void menuImport_Click(object sender, EventArgs e)
        {
            ImportFolderInto(treeView1.SelectedNode);
        }

        private void ImportFolderInto(TreeNode m_parent)
        {
            if (IsExpired() || m_parent == null || m_parent.Tag is FileDocNodeData) return;

            folderBrowserDialog1.Description = Strings.Import_ChooseFolder_Description;
            if (folderBrowserDialog1.ShowDialog(this) != DialogResult.OK) return;
            string m_folder = folderBrowserDialog1.SelectedPath;
            if (string.IsNullOrEmpty(m_folder) || !Directory.Exists(m_folder)) return;

            m_import.FilesNum = 0;
            m_import.FolderNum = 0;
            m_import.StartFolder = m_folder;
            m_import.SetMessageInfoWindow(false, Strings.Import_Counting_Message);
            m_import.Show(this);
            m_import.CalculateFoldersFiles(m_folder);
            if (MessageBox.Show(this, string.Format(Strings.Import_Confirm_Format, m_import.FolderNum, m_import.FilesNum, m_folder),
                    Strings.Confirm_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                m_import.Hide();
                return;
            }

            m_import.SetMessageInfoWindow(true, Strings.Import_InProgress_Message);
            m_totalFilesNum = 0;
            m_totalFolderNum = 0;
            int m_count = m_parent.Nodes.Count;
            AddFilesToTreeView(m_parent, m_folder, m_count + 1, "");
            m_import.Hide();

            m_parent.Expand();
            if (m_parent.Nodes.Count > m_count) treeView1.SelectedNode = m_parent.Nodes[m_parent.Nodes.Count - 1];
            textBox1.Text = Strings.Status_ImportedSuccessfully;
            try { Services.FileIndexWorker.Instance?.Kick(); } catch { }
        }

        // The Favorites folder is empty ("") where the system has none (Linux, Mono); say so.
        private bool FavoritesFolderExists(string m_folder)
        {
            if (!string.IsNullOrEmpty(m_folder) && Directory.Exists(m_folder)) return true;
            MessageBox.Show(this, Strings.Filter_WebFavorite + ": " + Strings.FirstRun_NotFound, Strings.Hint_Title,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        // Folder menu (and Home > Import files): the picked files are added to the selected folder,
        // or to the folder of the selected file.
        private void menuImportFiles_Click(object sender, EventArgs e)
        {
            if (IsExpired()) return;
            TreeNode m_parent = treeView1.SelectedNode;
            if (m_parent?.Tag is FileDocNodeData) m_parent = m_parent.Parent;
            if (!(m_parent?.Tag is DocNodeData m_folder))
            {
                MessageBox.Show(this, Strings.Sync_SelectFile_Message, Strings.Sync_SelectFile_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            openFileDialog1.Title = Strings.OpenDialog_MultipleFiles;
            openFileDialog1.FileName = "";
            if (openFileDialog1.ShowDialog(this) != DialogResult.OK) return;

            TreeNode m_last = null;
            foreach (string m_path in openFileDialog1.FileNames)
            {
                string m_imageKey = GetFileImagekey(m_path);
                TreeNode m_node = BusinessDbClass.GengerateOneTreeNode(0, Path.GetFileName(m_path), m_parent.Nodes.Count + 1,
                    m_path, "", m_imageKey, Path.GetExtension(m_path), 0);
                FileDocNodeData m_data = (FileDocNodeData)m_node.Tag;
                m_data.GetFileSizeFromFile();
                BusinessDbClass.InsertFileInfoToDatabase(m_data, m_folder.Id, m_imageKey);
                if (m_data.Id <= 0) continue;
                m_parent.Nodes.Add(m_node);
                m_last = m_node;
            }
            if (m_last == null) return;
            m_parent.Expand();
            treeView1.SelectedNode = m_last;
            DocNodeData.CurrentNode = m_last;
            DisplayDocumentContent(m_last);
            try { Services.FileIndexWorker.Instance?.Kick(); } catch { }
        }

        #endregion

        #region Right pane

        /// <summary>
        /// Shows a node in the right pane: a file in the default viewer of its type's editor, a
        /// folder in its type's viewer or, for plain folders and the project root, as a list of its
        /// children. Missing files and types without a viewer show a message in textBox1.
        /// </summary>
        private void DisplayDocumentContent(TreeNode m_node)
        {
            if (m_node == null) return;
            FileDocNodeData m_file = m_node.Tag as FileDocNodeData;
            DocNodeData m_tag = m_node.Tag as DocNodeData;
            statusFullPath.Text = m_node.FullPath;

            if (m_file == null)
            {
                m_document = null;
                if (m_tag != null)
                {
                    GetEditorBasedOnFolderType(m_tag);
                    DisplayDifferentImageBasedOnSaveType(m_tag.SaveType);
                    statusModifyDate.Text = m_tag.ModifiedDate == default ? "" : m_tag.ModifiedDate.ToShortDateString();
                }
                statusFileSize.Text = string.Format(Strings.Status_FileCount_Format, m_node.Nodes.Count);
                if (m_tag == null || IsPlainFolder(m_document))
                {
                    ShowFolderListView(m_node);
                    return;
                }
            }
            else
            {
                GetEditorBasedOnFileType(m_file);
                DisplayDifferentImageBasedOnSaveType(m_file.SaveType);
                UpdateFileDescHeader(m_file);
                statusFileType.Text = m_document == null ? Strings.Status_UnknownType : m_document.DocType;
                statusFileSize.Text = string.Format(Strings.Status_FileSize_BytesFormat, m_file.FileSize);
                statusModifyDate.Text = m_file.ModifiedDate.ToShortDateString();
                string m_full = DocNodeData.GetFullPath(m_file.FilePath);
                // A node of a folder type (a photo album) keeps no file on disk.
                if (m_file.SaveType == "disk" && m_document?.IsFolder != true && m_full.Length > 0 && !File.Exists(m_full))
                {
                    ShowTextInPanel(string.Format(Strings.OpenFile_NotFound_Message, m_full));
                    return;
                }
            }

            m_viewer = m_document?.Viewer();
            ClassInfo m_class = m_viewer?.TheClass;
            if (m_class == null || m_class.Actor == null || m_class.EditControl == null)
            {
                if (m_file == null) ShowFolderListView(m_node);
                else ShowTextInPanel(string.Format(Strings.Status_NotSupported_FileType, m_file.FileExt));
                return;
            }

            if (m_file != null)
            {
                m_file.EditorInfo ??= m_document;
                m_document.TreeNodeFileInfo = m_file;
                m_class.Actor.TreeNodeFileInfo = m_file;
            }
            m_class.Actor.EditorInfo = m_document;
            m_class.Actor.Display();
            m_class.Actor.HasChanged = false;
            (m_class.Actor as TextEditorControl)?.EnableSaveButton();

            if (m_file != null)
            {
                m_document.AttachContextMenus(contextMenuStrip3);
                m_document.OnContextMenuClicked -= DocumentMenu_Clicked;
                m_document.OnContextMenuClicked += DocumentMenu_Clicked;
            }
            ShowEditorInPanel(m_class.EditControl, m_file != null && EditorWantsDescHeader(m_document));

            foreach (DisplayedFileHistory m_old in _history.Values) m_old.IsCurrent = false;
            _history[m_class.EditControl] = new DisplayedFileHistory
            {
                Control = m_class.EditControl,
                Node = m_node,
                IsCurrent = true,
                FileType = m_file != null ? m_file.ImageKey : m_tag?.SaveType ?? ""
            };
        }

        // A viewer or editor item that AttachContextMenus put on the file menu: the selected file
        // is shown in that class's control, or its edit form is opened.
        private void DocumentMenu_Clicked(object m_sender, string m_key)
        {
            ClassInfo m_class = (m_sender as ViewerInfo)?.TheClass;
            FileDocNodeData m_file = treeView1.SelectedNode?.Tag as FileDocNodeData;
            if (m_class == null || m_file == null) return;
            if (m_class.Actor != null && m_class.EditControl != null)
            {
                m_class.Actor.TreeNodeFileInfo = m_file;
                m_class.Actor.EditorInfo = m_document;
                m_class.Actor.Display();
                ShowEditorInPanel(m_class.EditControl, EditorWantsDescHeader(m_document));
            }
            else if (m_class.EditForm != null)
            {
                if (m_class.Editor != null) m_class.Editor.CurrentNode = treeView1.SelectedNode;
                m_class.EditForm.ShowDialog(this);
            }
        }

        private void ShowTextInPanel(string m_text)
        {
            textBox1.ForeColor = System.Drawing.Color.Black;
            textBox1.Text = m_text;
            ShowEditorInPanel(textBox1, false);
        }

        /// <summary>
        /// Makes m_control the one visible control of the editor body (moving it there if it sits
        /// elsewhere), with the description header above it when m_descHeader.
        /// </summary>
        private void ShowEditorInPanel(Control m_control, bool m_descHeader)
        {
            if (panEditorBody == null || m_control == null || m_control.IsDisposed) return;
            if (m_control.Parent != panEditorBody)
            {
                m_control.Parent?.Controls.Remove(m_control);
                panEditorBody.Controls.Add(m_control);
                m_control.Dock = DockStyle.Fill;
            }
            foreach (Control m_other in panEditorBody.Controls)
                if (m_other != m_control) m_other.Visible = false;
            _activeEditControl = m_control;
            m_control.Visible = true;
            m_control.BringToFront();
            panSummaryHeader.Visible = m_descHeader;
            LayoutRightPane();
        }

        /// <summary>File editors get the description header; folder types don't.</summary>
        private static bool EditorWantsDescHeader(EditorControlClass m_doc)
        {
            return m_doc != null && !m_doc.IsFolder;
        }

        /// <summary>
        /// The summary header takes the top DescHeaderHeight pixels of the right pane when it is
        /// shown; the editor body fills the rest.
        /// </summary>
        private void LayoutRightPane()
        {
            if (panEditorBody == null || splitContainer1 == null) return;
            var m_size = splitContainer1.Panel2.ClientSize;
            int m_top = 0;
            if (panSummaryHeader.Visible)
            {
                panSummaryHeader.SetBounds(0, 0, m_size.Width, DescHeaderHeight);
                m_top = DescHeaderHeight;
            }
            panEditorBody.SetBounds(0, m_top, m_size.Width, Math.Max(0, m_size.Height - m_top));
        }

        private void UpdateFileDescHeader(FileDocNodeData m_file)
        {
            txtFileDesc.Tag = m_file;
            txtFileDesc.Text = m_file?.Description ?? "";
        }

        // Saves an edited description of the file the header shows.
        private void txtFileDesc_Leave(object sender, EventArgs e)
        {
            FileDocNodeData m_file = txtFileDesc.Tag as FileDocNodeData;
            if (m_file == null || m_file.Id <= 0 || txtFileDesc.Text == (m_file.Description ?? "")) return;
            try
            {
                Db.ExecuteNonQuery("UPDATE T_File SET FileDesc=@desc WHERE FileId=@id", ("desc", txtFileDesc.Text), ("id", m_file.Id));
                m_file.Description = txtFileDesc.Text;
                TreeNode m_node = FindFileNode(treeView1.Nodes, m_file.Id);
                if (m_node != null) m_node.ToolTipText = m_file.Description;
            }
            catch (Exception) { }
        }

        #endregion

        #region Tree helpers

        private void ExpandNodes()
        {
            if (treeView1.Nodes.Count > 0) treeView1.Nodes[0].Expand();
        }

        /// <summary>Rebuilds a folder node's children from the database.</summary>
        private void ReloadFolderChildren(TreeNode m_node)
        {
            if (!(m_node?.Tag is DocNodeData m_tag) || m_tag is FileDocNodeData) return;
            treeView1.BeginUpdate();
            try
            {
                m_node.Nodes.Clear();
                BusinessDbClass.GetFileInfoFromDatabase(m_node, m_tag.Id, m_tag.Id);
            }
            finally
            {
                treeView1.EndUpdate();
            }
        }

        private void RunOnUi(Action m_action)
        {
            if (m_action == null || IsDisposed) return;
            if (!InvokeRequired)
            {
                m_action();
                return;
            }
            try { if (IsHandleCreated) BeginInvoke(m_action); }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Drops characters no file system accepts (those of Windows included, so names travel),
        /// then surrounding spaces and dots. Gives "" when nothing is left.
        /// </summary>
        private static string SanitizeFileName(string m_name)
        {
            if (string.IsNullOrEmpty(m_name)) return "";
            char[] m_bad = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            var m_clean = new string(m_name.Where(c => !m_bad.Contains(c) && !char.IsControl(c)).ToArray());
            return m_clean.Trim().Trim('.').Trim();
        }

        /// <summary>Image key of a file's type in the editor registry; "unknown" when no type has it.</summary>
        private static string GetFileImagekey(string m_path)
        {
            return Services.Sync.SyncPullReconciler.ResolveImageKey(m_path);
        }

        /// <summary>
        /// The extension as the editor registry keys it: lower case without the dot, cut to three
        /// letters (".docx" gives "doc"); ".xtag" stays as it is.
        /// </summary>
        private string GetInternalExtentsion(string m_path)
        {
            string m_ext = Path.GetExtension(m_path ?? "") ?? "";
            if (m_ext.Length == 0 || string.Compare(m_ext, ".xtag", true) == 0) return m_ext;
            m_ext = m_ext.ToLower();
            return m_ext.Length > 4 ? m_ext.Substring(1, 3) : m_ext.Substring(1);
        }

        private static TreeNode FindFileNode(TreeNodeCollection m_nodes, int m_fileId)
        {
            if (m_nodes == null || m_fileId <= 0) return null;
            foreach (TreeNode m_node in m_nodes)
            {
                if (m_node.Tag is FileDocNodeData m_file && m_file.Id == m_fileId) return m_node;
                TreeNode m_hit = FindFileNode(m_node.Nodes, m_fileId);
                if (m_hit != null) return m_hit;
            }
            return null;
        }

        /// <summary>Reads the file's size and write time from disk into the node data and its T_File row.</summary>
        private static void GetFileDateSizeAndRefreshDatabase(FileDocNodeData m_file)
        {
            string m_full = DocNodeData.GetFullPath(m_file.FilePath);
            if (!File.Exists(m_full)) return;
            var m_info = new FileInfo(m_full);
            m_file.FileSize = m_info.Length;
            m_file.ModifiedDate = m_info.LastWriteTime;
            if (m_file.Id > 0)
                Db.ExecuteNonQuery("UPDATE T_File SET FileSize=@size, FileDate=@date WHERE FileId=@id",
                    ("size", m_file.FileSize), ("date", m_file.ModifiedDate), ("id", m_file.Id));
        }

        /// <summary>
        /// Walks a folder's subtree for Reconcile: tracked gets each file's full path → FileId,
        /// trackedNode each FileId → node, folderByDisk each subfolder's normalized disk path → node.
        /// </summary>
        private static void CollectReconcileSubtree(TreeNode m_node, string m_rootNorm, Dictionary<string, int> m_tracked,
            Dictionary<int, TreeNode> m_trackedNode, Dictionary<string, TreeNode> m_folderByDisk)
        {
            foreach (TreeNode m_child in m_node.Nodes)
            {
                if (m_child.Tag is FileDocNodeData m_file)
                {
                    if (m_file.Id <= 0 || string.IsNullOrEmpty(m_file.FilePath)) continue;
                    m_tracked[DocNodeData.GetFullPath(m_file.FilePath)] = m_file.Id;
                    m_trackedNode[m_file.Id] = m_child;
                }
                else if (m_child.Tag is DocNodeData m_folder)
                {
                    if (!string.IsNullOrEmpty(m_folder.FilePath))
                    {
                        string m_norm = WinForm.FormDiskReconcile.Normalize(DocNodeData.GetFullPath(m_folder.FilePath));
                        if (!m_folderByDisk.ContainsKey(m_norm)) m_folderByDisk[m_norm] = m_child;
                    }
                    CollectReconcileSubtree(m_child, m_rootNorm, m_tracked, m_trackedNode, m_folderByDisk);
                }
            }
        }

        /// <summary>
        /// The tree folder for a disk directory under the reconciled root, creating the missing
        /// "disk" folders of the chain (tree and T_Folder) on the way. Null outside the root.
        /// </summary>
        private TreeNode EnsureReconcileFolderNode(string m_dir, string m_rootNorm, Dictionary<string, TreeNode> m_folderByDisk)
        {
            if (string.IsNullOrEmpty(m_dir)) return null;
            string m_norm = WinForm.FormDiskReconcile.Normalize(m_dir);
            if (m_folderByDisk.TryGetValue(m_norm, out TreeNode m_found)) return m_found;
            if (!m_norm.StartsWith(m_rootNorm.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return null;

            TreeNode m_parent = EnsureReconcileFolderNode(Path.GetDirectoryName(m_dir), m_rootNorm, m_folderByDisk);
            if (m_parent == null) return null;
            int m_parentId = (m_parent.Tag as DocNodeData)?.Id ?? 0;
            TreeNode m_node = GenerateOneTreeNodeAndSaveToDB(Path.GetFileName(m_dir), m_parentId, m_dir, m_parent.Nodes.Count + 1, "disk", "");
            m_parent.Nodes.Add(m_node);
            m_folderByDisk[m_norm] = m_node;
            return m_node;
        }

        #endregion

        #region Search

        private void OpenSearchWithQuery(string m_query, bool m_autoRun)
        {
            var frm = new FormSearch(OpenFileFromSearch) { CurrentNode = treeView1.SelectedNode, InitialQuery = m_query, AutoRun = m_autoRun };
            frm.Show(this);
        }

        /// <summary>Up to three distinctive words of the file's name and description, stop words left out.</summary>
        private static string BuildFindSimilarSeed(FileDocNodeData m_file)
        {
            var m_words = new List<string>();
            string m_text = Path.GetFileNameWithoutExtension(m_file.FileName ?? "") + " " + (m_file.Description ?? "");
            foreach (string m_word in System.Text.RegularExpressions.Regex.Split(m_text, @"[^\p{L}\p{N}]+"))
            {
                if (m_word.Length < 3 || _seedStopWords.Contains(m_word)) continue;
                if (m_words.Contains(m_word, StringComparer.OrdinalIgnoreCase)) continue;
                m_words.Add(m_word);
                if (m_words.Count == 3) break;
            }
            return string.Join(" ", m_words);
        }

        #endregion
    }
}
