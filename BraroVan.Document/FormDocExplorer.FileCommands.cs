/*
 * Provides the document explorer's file, folder and project commands: creating, renaming, editing,
 * deleting and sorting tree entries, and creating, opening or saving a project under a new name.
 * Almost every handler works on treeView1.SelectedNode, whose Tag is a DocNodeData (a
 * FileDocNodeData for files), and writes changes through BusinessDbClass, the TableFile and
 * TableFolder tables or Db. Lookups in the editor registry (this.editor) store their results in
 * the shared fields m_document, m_editor and m_viewer, so later code reads whatever the last
 * lookup left there. Deletes first offer the node to the editor registered for it through
 * RemoveCurrentNode, and fall back to a built-in Yes/No prompt when that returns false. The
 * editing handlers return at once when IsExpired() reports true.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Collections.Generic;
using BraroVan.Document.Editor;
using BraroVan.Common.AdoNet;
using System.ComponentModel;
using Microsoft.Web.WebView2.WinForms;

namespace BraroVan.Document
{
    public partial class FormDocExplorer : System.Windows.Forms.Form, IForm, IHostFileShare
	{
        #region Methods
        /// <summary>
        /// Finds the viewer registered for the file's ImageKey and, if its actor holds unsaved
        /// edits, asks whether to save them. It returns quietly when there is no tag, no document
        /// for the key, or no viewer class.
        /// </summary>
        private void UpdateUnsavedContent(FileDocNodeData m_tag)
        {
            if (m_tag == null)
            {
                return;
            }

            string m_ext = "txt";
            m_ext = m_tag.ImageKey;

            // Sets the shared m_document field; it keeps this value after the method returns.
            this.m_document = this.editor[m_ext];

            if (this.m_document == null)
            {
                return;
            }

            this.m_viewer = this.m_document.Viewer();

            if (this.m_viewer == null || this.m_viewer.TheClass == null)
            {
                return;
            }
            // When the viewer class is marked Dispose, its actor is closed before HasChanged is
            // read.
            if (this.m_viewer.TheClass.Dispose)
            {
                this.m_viewer.TheClass.Actor.Close();
            }
            if (this.m_viewer.TheClass.Actor.HasChanged)
            {

                if (MessageBox.Show(Properties.Strings.SaveFile_PromptModified_Message, Properties.Strings.SaveFile_PromptModified_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    FormDocExplorer_OnSaveDisk(this.m_viewer.TheClass.Actor, m_viewer.TheClass.Actor.TextContent);
                }
                // The flag is cleared whether the user answered Yes or No, so the same change is
                // not prompted for again.
                this.m_viewer.TheClass.Actor.HasChanged = false;
            }


        }

        /// <summary>
        /// Lets the node's editor plugin confirm and carry out the delete. It returns true only
        /// when an editor was found, offered the matching delete menu, and its confirm call
        /// returned true; callers treat false as "not handled" and show their own prompt.
        /// </summary>
        private bool RemoveCurrentNode(DocNodeData tag, bool m_fromdisk)
        {
            ClassInfo m_class;

            // Any SaveType other than "disk" or "db" is used directly as the registry key, and
            // that document's first editor is taken.
            if (string.Compare(tag.SaveType, "disk") != 0 && string.Compare(tag.SaveType, "db") != 0)
            {
                this.m_document = this.editor[tag.SaveType];

                if (this.m_document == null)
                {
                    return false;
                }
                this.m_editor = this.m_document.FirstEditor();
            }
            else
            {
                FileDocNodeData m_fileInfo = tag as FileDocNodeData;
                if (m_fileInfo == null)
                {
                    return false;
                }
                this.m_document = this.editor[m_fileInfo.ImageKey];
                // No editor from an earlier call or folder stays in use for this file.
                m_editor = null;

                if (this.m_document != null)
                {
                    m_editor = this.m_document.Editor(m_fileInfo.ImageKey);
                }
            }
            if (this.m_editor == null)
            {
                return false;
            }

            m_class = this.editor.GetClass(this.m_editor.AssemblyId, this.m_editor.ClassId);
            if (m_class != null)
            {
                if (m_class.EditForm != null && m_class.Editor != null)
                {
                    // Short-circuit order matters: DeleteConfirm is called only for a normal
                    // removal (m_fromdisk false) when the editor defines DeleteMenu, and
                    // DeleteFromDiskConfirm only for a disk delete when it defines DeleteDiskMenu.
                    // For example, a disk delete on an editor with no DeleteDiskMenu returns false
                    // without asking.
                    if (((string.IsNullOrEmpty(this.m_editor.DeleteMenu) == false && m_fromdisk == false) && m_class.Editor.DeleteConfirm(this.treeView1.SelectedNode)) ||
                       ((string.IsNullOrEmpty(this.m_editor.DeleteDiskMenu) == false && m_fromdisk == true) && m_class.Editor.DeleteFromDiskConfirm(this.treeView1.SelectedNode)))
                    {
                        // The red hint is shown and repainted before the database work, which runs
                        // on the UI thread.
                        SetDeleteRedTextDisplay();

                        // Plugin-typed nodes are removed as folder rows keyed by the selected
                        // node's Id; "disk" and "db" nodes are removed as single file rows.
                        if (string.Compare(tag.SaveType, "disk") != 0 && string.Compare(tag.SaveType, "db") != 0)
                        {
                            BusinessDbClass.DeleteFolderInfoFromDatabase(((DocNodeData)this.treeView1.SelectedNode.Tag).Id);
                        }
                        else
                        {
                            BusinessDbClass.DeleteOneFileInfoFromDatabase(tag.Id);

                        }
                        // The plugin gets the node while it is still in the tree, and the node is
                        // removed from the tree afterwards.
                        m_class.Editor.DeleteNode(this.treeView1.SelectedNode);
                        this.treeView1.SelectedNode.Remove();

                        return true;

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            



            return false;

        }

        /// <summary>
        /// Removes the file's record from the project; the built-in prompt does not touch the file
        /// on disk.
        /// </summary>
        private void menuRemoveFromDb_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            FileDocNodeData m_tag = this.treeView1.SelectedNode.Tag as FileDocNodeData;
            if (m_tag == null)
            {
                return;
            }

            // True means the editor plugin already deleted the record and removed the node.
            if (RemoveCurrentNode(m_tag, false) == true)
            {
                return;
            }
            // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter does not
            // delete.
            if (System.Windows.Forms.MessageBox.Show(Properties.Strings.Delete_RemoveFromDb_Message, Properties.Strings.SaveFile_PromptModified_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {

                BusinessDbClass.DeleteOneFileInfoFromDatabase(m_tag.Id);

                this.treeView1.SelectedNode.Remove();

            }

        }

        private void menuDeleteCurrentFile_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            FileDocNodeData m_tag = this.treeView1.SelectedNode.Tag as FileDocNodeData;
            if (m_tag == null)
            {
                return;
            }
            // Files received through a read-only share cannot be deleted; the user gets an
            // information box instead.
            if (IsReadOnlyReceivedShare(m_tag.Id))
            {
                System.Windows.Forms.MessageBox.Show(this, Properties.Strings.Share_ReadOnlyBlocked_Message, Properties.Strings.Share_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (RemoveCurrentNode(m_tag, true) == true)
            {
                this.textBox1.Text = Properties.Strings.Status_DeletedSuccessfully;
                return;
            }

            if (System.Windows.Forms.MessageBox.Show(string.Format(Properties.Strings.Delete_RemoveFromDisk_Format, m_tag.FilePath), Properties.Strings.SaveFile_PromptModified_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The row goes to the Trash (soft delete), where it can be restored within the
                // grace period; the file stays on disk until the Trash is emptied.
                Services.DuplicateScanner.SoftDeleteFile(m_tag.Id, Properties.Strings.Menu_DeleteFromDisk);
                // The node leaves the tree at once, even though the row is only soft-deleted.
                this.treeView1.SelectedNode.Remove();

                this.textBox1.Text = Properties.Strings.Status_DeletedSuccessfully;

            }

        }

        /// <summary>
        /// Closes every actor and edit form held by each registered editor and viewer. It then
        /// drops the references so the registry keeps no closed instances before the form is
        /// closed.
        /// </summary>
        private void mainExit_Click(object sender, System.EventArgs e)
        {
            foreach (EditorControlClass m_class in this.editor.GetEditorList)
            {
                foreach (KeyValuePair<string, BraroVan.Document.Editor.EditorInfo> m_editor1 in m_class.EditorList)
                {
                    if (m_editor1.Value.TheClass != null)
                    {
                        if (m_editor1.Value.TheClass.Actor != null)
                        {
                            m_editor1.Value.TheClass.Actor.Close();
                            m_editor1.Value.TheClass.Actor = null;
                        }
                        if (m_editor1.Value.TheClass.EditForm != null)
                        {
                            m_editor1.Value.TheClass.EditForm.Close();
                            m_editor1.Value.TheClass.EditForm = null;
                        }
                        m_editor1.Value.TheClass.Editor = null;
                    }
                }
                foreach (KeyValuePair<string, BraroVan.Document.Editor.ViewerInfo> m_viewer1 in m_class.ViewerList)
                {
                    if (m_viewer1.Value.TheClass != null)
                    {
                        if (m_viewer1.Value.TheClass.Actor != null)
                        {
                            m_viewer1.Value.TheClass.Actor.Close();
                            m_viewer1.Value.TheClass.Actor = null;
                        }
                        if (m_viewer1.Value.TheClass.EditForm != null)
                        {
                            m_viewer1.Value.TheClass.EditForm.Close();
                            m_viewer1.Value.TheClass.EditForm = null;
                        }
                        m_viewer1.Value.TheClass.Editor = null;
                    }
                }

            }
            try
            {
                // Any exception from disposing the browser control is ignored, so Close still
                // runs.
                this.webBrowser1.Dispose();
            }
            catch
            {
            }
            this.Close();
        }

        /// <summary>
        /// Edits the selected folder's title and description. Nodes with a plugin SaveType (not
        /// "folder" or "db") use their editor's own form; the rest, and plugin types whose class
        /// has no EditForm, use the generic folder dialog.
        /// </summary>
        private void menuUpdateFolder_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            DocNodeData m_tag = this.treeView1.SelectedNode.Tag as DocNodeData;
            if (string.Compare(m_tag.SaveType, "folder") != 0 && string.Compare(m_tag.SaveType, "db") != 0)
            {
                this.m_document = editor[m_tag.SaveType];
                this.m_editor = this.m_document?.FirstEditor();
                // If no editor is registered for the plugin type, the user is told and nothing is
                // edited.
                if (this.m_editor == null)
                {
                    MessageBox.Show(Properties.Strings.CannotEditBasedOn_Message, Properties.Strings.CannotEditBasedOn_Title);

                    return;
                }
                ClassInfo m_class = editor.GetClass(this.m_editor.AssemblyId, this.m_editor.ClassId);
                if (m_class != null)
                {
                    if (m_class.EditForm != null)
                    {
                        // The editor works on CurrentNode and may replace it, so it is read back
                        // after the dialog.
                        m_class.Editor.CurrentNode = this.treeView1.SelectedNode;
                        m_class.EditForm.ShowDialog();
                        if (m_class.Editor.Succeed)
                        {
                            this.treeView1.SelectedNode = m_class.Editor.CurrentNode;
                            statusModifyDate.Text = ((DocNodeData)this.treeView1.SelectedNode.Tag).ModifiedDate.ToShortDateString();
                            this.treeView1.SelectedNode.ToolTipText = ((DocNodeData)this.treeView1.SelectedNode.Tag).Description;

                        }
                        // Returns even when the editor reports no success, so the generic dialog
                        // is never shown for a plugin node that has an edit form.
                        return;
                    }
                }
            }
            // The dialog is prefilled from the node and tag, with NewId and FolderType passing the
            // folder's identity. On success the node text, tooltip, tag and status date here are
            // updated from the dialog's values.
            using (FormNewOpenFolder m_open = new FormNewOpenFolder())
            {

                m_open.DefaultTitle = this.treeView1.SelectedNode.Text;
                m_open.DefaultDescription = m_tag.Description;
                m_open.NewId = m_tag.Id;
                m_open.FolderType = m_tag.SaveType;

                m_open.Text = Properties.Strings.ModifyFolderInfo_Title;

                m_open.ShowDialog();
                if (m_open.Succeed)
                {
                    this.treeView1.SelectedNode.ToolTipText = m_open.DefaultDescription;
                    this.treeView1.SelectedNode.Text = m_open.DefaultTitle;

                    m_tag.FileName = m_open.DefaultTitle;
                    m_tag.ModifiedDate = DateTime.Now;
                    m_tag.Description = m_open.DefaultDescription;
                    statusModifyDate.Text = ((DocNodeData)this.treeView1.SelectedNode.Tag).ModifiedDate.ToShortDateString();
                    this.treeView1.SelectedNode.ToolTipText = m_tag.Description;
                }
            }
        }

        /// <summary>
        /// Creates a child folder under the selected node from the FormNewOpenFolder dialog, then
        /// selects and displays it.
        /// </summary>
        private void menuCreateNewFolder_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            FormNewOpenFolder m_open = new FormNewOpenFolder();
            // A root node has no parent, so its children are saved with ParentId 0; otherwise the
            // selected node's Id is the parent.
            if (this.treeView1.SelectedNode.Parent == null)
            {
                m_open.ParentId = 0;
            }
            else
            {
                m_open.ParentId = ((DocNodeData)this.treeView1.SelectedNode.Tag).Id;
            }
            // The new folder goes last: with 3 existing children, FolderOrder is 4.
            m_open.FolderOrder = this.treeView1.SelectedNode.Nodes.Count + 1;


            m_open.ShowDialog();
            if (m_open.Succeed)
            {
                // The node is built with SaveType "db" from the Id the dialog returns in NewId.
                TreeNode m_node = BusinessDbClass.GengerateOneTreeNode(m_open.NewId, m_open.DefaultTitle, m_open.FolderOrder, "", m_open.DefaultDescription, "db");
                ((DocNodeData)m_node.Tag).ModifiedDate = DateTime.Now;
                treeView1.SelectedNode.Nodes.Add(m_node);
                treeView1.SelectedNode = m_node;

                DisplayDocumentContent(this.treeView1.SelectedNode);

            }
        }

        /// <summary>
        /// Deletes the selected folder. Plugin-typed nodes are offered to their editor first;
        /// "disk" and "db" nodes go straight to the generic prompt, which again defaults to No.
        /// </summary>
        private void menuDeleteFolder_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }
            if (this.treeView1.SelectedNode == null)
            {
                return;
            }

            DocNodeData m_tag = this.treeView1.SelectedNode.Tag as DocNodeData;
            if (m_tag == null)
            {
                return;
            }

            if (string.Compare(m_tag.SaveType, "disk") != 0 && string.Compare(m_tag.SaveType, "db") != 0)
            {
                if (RemoveCurrentNode(m_tag, false) == true)
                {
                    ResetTextDisplayAfterDelete();
                    return;
                }


            }

            if (System.Windows.Forms.MessageBox.Show(Properties.Strings.Delete_Folder_Message, Properties.Strings.SaveFile_PromptModified_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                SetDeleteRedTextDisplay();

                BusinessDbClass.DeleteFolderInfoFromDatabase(((DocNodeData)this.treeView1.SelectedNode.Tag).Id);

                this.treeView1.SelectedNode.Remove();

                ResetTextDisplayAfterDelete();
            }
        }
        /// <summary>
        /// Application.DoEvents forces the hint to paint before the caller goes on with blocking
        /// work.
        /// </summary>
        private void SetDeleteRedTextDisplay()
        {
            textBox1.BringToFront();
            this.textBox1.Text = Properties.Strings.Status_DeletingHint;
            textBox1.ForeColor = System.Drawing.Color.Red;
            Application.DoEvents();
        }
        private void ResetTextDisplayAfterDelete()
        {
            textBox1.BringToFront();
            this.textBox1.Text = Properties.Strings.Status_DeletedComplete;
            textBox1.ForeColor = System.Drawing.Color.Black;
            Application.DoEvents();
        }

        /// <summary>
        /// Asks for a new file's name, path, title and description, adds the database row and tree
        /// node, then writes starter content to the file. It returns true once the node is added,
        /// even if writing the file fails.
        /// </summary>
        private bool CreateNewFileNode(string m_filter, string m_defext, string m_type)
        {
            if (IsExpired())
            {
                return false;
            }


            using (FormNewOpenWindow m_new = new FormNewOpenWindow())
            {
                m_new.Filter = m_filter;

                // "webtag" stands for the current document's first extension, so m_document must
                // already be set before this call.
                if (m_defext == "webtag")
                {
                    m_defext = this.m_document.GetFirstExtension();
                }

                m_new.DefaultExt = m_defext;
                // Derive the default file name from the selected tree node's folder path.
                string m_selPath = (this.treeView1.SelectedNode?.Tag as DocNodeData)?.FilePath;
                // When the selected node's FilePath is an existing directory, the name prompt is
                // placed inside it; otherwise it is a bare name.
                m_new.FileName = (!string.IsNullOrWhiteSpace(m_selPath) && Directory.Exists(m_selPath))
                    ? Path.Combine(m_selPath, Properties.Strings.NewFile_NamePrompt)
                    : Properties.Strings.NewFile_NamePrompt;
                m_new.EnableFilePath = true;

                m_new.ShowDialog();

                if (m_new.Succeed == true)
                {
                    string m_ext = Path.GetExtension(m_new.FileName);
                    // With no extension typed, the default one is appended: "notes" with m_defext
                    // "txt" becomes "notes.txt" and m_ext becomes ".txt".
                    if (m_ext == "")
                    {
                        m_new.FileName = m_new.FileName + "." + m_defext;
                        m_ext = "." + m_defext;
                    }

                    if (CreateNewTreeNodeForNewFile(m_new.FileName, m_ext, m_new.Title, m_new.Description) == true)
                    {
                        // Seed the new file with initial content, except for .ol files.
                        if (!string.Equals(m_defext, "ol", StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // RTF files are written through WriteRTFFileToDisk with one space;
                                // all other types get two spaces as UTF-8 text. Write errors are
                                // swallowed.
                                if (m_type == "rtf")
                                {
                                    WriteRTFFileToDisk(m_new.FileName, " ", Encoding.UTF8);
                                }
                                else
                                {
                                    File.WriteAllText(m_new.FileName, "  ", Encoding.UTF8);
                                }
                            }
                            catch
                            {
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Inserts a T_File row under the selected node and returns the new FileId from
        /// TableFile.Insert; callers treat a value above 0 as success.
        /// </summary>
        private int SaveNewFileToDatabase(string m_filename, string m_ext, string m_title, string m_desc, string m_imageKey)
        {
            Dictionary<string, object> m_values = new Dictionary<string, object>();
            m_values.Add("FileName", m_title);
            m_values.Add("FileDesc", m_desc);

            // FilePath and FileExt are added only when non-empty, so those columns are not set in
            // the insert otherwise.
            if (string.IsNullOrEmpty(m_filename) == false)
            {
                m_values.Add("FilePath", m_filename);
            }
            if (string.IsNullOrEmpty(m_ext) == false)
            {
                m_values.Add("FileExt", m_ext);
            }

            // The selected node must be the containing folder when this runs, since its Id becomes
            // FolderId.
            int m_folderId = ((DocNodeData)this.treeView1.SelectedNode.Tag).Id;
            m_values.Add("FolderId", m_folderId);
            // The file goes last: with 2 children, FileOrder is 3.
            m_values.Add("FileOrder", this.treeView1.SelectedNode.Nodes.Count + 1);
            m_values.Add("ImageKey", m_imageKey);
            m_values.Add("FileDate", DateTime.Now);

            int m_id = BraroVan.Common.BusinessClass.Instance.TableFile.Insert(m_values, true);

            return m_id;
        }


        /// <summary>
        /// Creates the row for a newly named file and, if the insert returns an Id, adds a matching
        /// child node and selects it.
        /// </summary>
        private bool CreateNewTreeNodeForNewFile(string m_filename, string m_ext, string m_title, string m_desc)
        {
            string m_imageKey = GetFileImagekey(m_filename);

            int m_id = SaveNewFileToDatabase(m_filename, m_ext, m_title, m_desc, m_imageKey);

            if (m_id > 0)
            {
                TreeNode m_node = BusinessDbClass.GengerateOneTreeNode(m_id, m_title, this.treeView1.SelectedNode.Nodes.Count, 
                    m_filename, m_desc, m_imageKey, "", 0);
                m_node.Text = m_title;
                ((FileDocNodeData)m_node.Tag).FileExt = m_ext;
                ((FileDocNodeData)m_node.Tag).EditStatus = "new";
                treeView1.SelectedNode.Nodes.Add(m_node);
                // Selecting the new node changes the target of any later SelectedNode-based call.
                treeView1.SelectedNode = m_node;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a node built elsewhere to the selected node. For a file it first inserts the T_File
        /// row; a folder's Id must already be positive, since no row is created for it here.
        /// </summary>
        private bool CreateNewTreeNodeForNewFile(TreeNode m_node, bool m_isFolder)
        {
            if (m_node == null)
            {
                return false;
            }

            DocNodeData m_doc = m_node.Tag as DocNodeData;
            if (m_doc == null)
            {
                return false;
            }


            // Reads the shared m_document, which must be set for the node's type before the call.
            string m_imageKey = m_document.GetIconByExt(this.GetInternalExtentsion(m_doc.FilePath));

            if (!m_isFolder)
            {

                FileDocNodeData m_fileInfo = m_node.Tag as FileDocNodeData;
                if (m_fileInfo == null)
                {
                    // A tag that is a DocNodeData but not a FileDocNodeData returns true without
                    // adding the node.
                    return true;
                }

                int m_id = 0;

                // FilePath holds a URL entry's address or another file's path.
                m_id = SaveNewFileToDatabase(m_fileInfo.FilePath, Path.GetExtension(m_fileInfo.FilePath), m_fileInfo.FileName, m_fileInfo.Description, m_imageKey);
                m_fileInfo.FileExt = Path.GetExtension(m_fileInfo.FilePath);
                m_fileInfo.ImageKey = m_imageKey;
                m_doc.Id = m_id;
            }

            // An Id of 0, for example from a failed insert, means nothing is added and false is
            // returned.
            if (m_doc.Id > 0)
            {
                // Order is the child count before the add, so with 2 children the node gets order
                // 2.
                m_doc.Order = this.treeView1.SelectedNode.Nodes.Count;
                m_node.SelectedImageKey = m_imageKey;
                m_node.ImageKey = m_imageKey;
                if (m_isFolder == true)
                {
                    m_node.ContextMenuStrip = this.contextMenuStrip2;
                    m_node.SelectedImageKey = this.m_document.OpenIcon;
                    // For folders, the order is written to T_Folder using the integer Id and Order
                    // values.
                    BraroVan.Common.BusinessClass.Instance.TableFolder.Update("UPDATE T_Folder SET FolderOrder=" + m_doc.Order.ToString() + " WHERE FolderId=" + m_doc.Id.ToString());
                }
                else
                {
                    m_node.ContextMenuStrip = this.contextMenuStrip3;
                }
                this.treeView1.SelectedNode.Nodes.Add(m_node);
                this.treeView1.SelectedNode = m_node;

                return true;
            }

            return false;
        }

        /// <summary>
        /// On success the whole tree is rebuilt from the database for the new project and the sort
        /// status is reset. The backup checkbox is cleared before the dialog opens.
        /// </summary>
        private void mainNewProject_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            FormNewProject m_new = new FormNewProject();
            m_new.chkBackup.Checked = false;
            m_new.ShowDialog();
            if (m_new.NewId > 0)
            {
                this.treeView1.Nodes.Clear();
                BusinessDbClass.FillParentNode(this.treeView1.Nodes);
                ExpandNodes();
                TreeNodesSortedClass.InitStatus();
            }

        }

        /// <summary>
        /// Rebuilds the tree for the chosen project and expands only the root node.
        /// </summary>
        private void mainOpenProject_Click(object sender, System.EventArgs e)
        {
            FormOpenProject m_open = new FormOpenProject();
            m_open.ShowDialog();
            if (m_open.NewId > 0)
            {
                this.treeView1.Nodes.Clear();
                BusinessDbClass.FillParentNode(this.treeView1.Nodes);
                treeView1.Nodes[0].Expand();

                TreeNodesSortedClass.InitStatus();
            }
        }

        /// <summary>
        /// Saves the project under a new name. The dialog gets the current ProjectId and returns
        /// the new project's Id in NewId, and can also back up the files.
        /// </summary>
        private void mainSaveAsProject_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            using (FormNewProject m_new = new FormNewProject())
            {
                m_new.Text = Properties.Strings.SaveAs_NewProject_Title;
                m_new.DefaultTitle = this.treeView1.Nodes[0].Text;
                m_new.DefaultDescription = this.treeView1.Nodes[0].ToolTipText;

                m_new.NewId = DocNodeData.ProjectId;
                m_new.ShowDialog();
                if (m_new.NewId > 0)
                {
                    // ExistingProjectId holds the old project id while FillParentNode rebuilds the
                    // tree, and is reset to 0 afterwards.
                    DocNodeData.ExistingProjectId = DocNodeData.ProjectId;

                    this.treeView1.Nodes.Clear();

                    // DocRootFolder is saved before the reload and restored after it, so the root
                    // folder in use before the reload is kept.
                    string m_reservefol = DocNodeData.DocRootFolder;

                    BusinessDbClass.FillParentNode(this.treeView1.Nodes);
                    DocNodeData.ExistingProjectId = 0;
                    DocNodeData.DocRootFolder = m_reservefol;
                    ExpandNodes();
                    TreeNodesSortedClass.InitStatus();
                    if (m_new.chkBackup.Checked == true)
                    {
                        // The backup starts from the rebuilt root node and runs only if the user
                        // ticked the checkbox.
                        BusinessDbClass.FilesBackup(treeView1.Nodes[0], m_new.BackupFolder);
                    }

                }
            }
        }

        /// <summary>
        /// Writes a new RootFolder for the current ProjectId through a parameterized update.
        /// </summary>
        private static void UpdateProjectRootFolder(string m_rfolder)
        {
            Db.ExecuteNonQuery("update T_Project set RootFolder=@root where ProjectId=@id",
                ("root", m_rfolder),
                ("id", DocNodeData.ProjectId));
        }
        #endregion

        private void menuSortByType_Click(object sender, System.EventArgs e)
        {
            TreeNodesSortedClass.SortByType(this.treeView1.SelectedNode);
        }

        private void menuSortBySize_Click(object sender, System.EventArgs e)
        {
            TreeNodesSortedClass.SortBySize(this.treeView1.SelectedNode);
        }

        private void menuSortByDate_Click(object sender, System.EventArgs e)
        {
            TreeNodesSortedClass.SortByDate(this.treeView1.SelectedNode);
        }

        /// <summary>
        /// Runs the same steps as the Create New Folder command.
        /// </summary>
        private void menuNewFolder_Click(object sender, System.EventArgs e)
        {
            this.menuCreateNewFolder_Click(sender, e);
        }

        private void toolStripMenuFileName_Click(object sender, System.EventArgs e)
        {
            TreeNodesSortedClass.SortByName(this.treeView1.SelectedNode);
        }

        // Renames the selected file within its folder, moving it on disk and updating
        // T_File.FileName + FilePath.
        private void RenameFile_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            // Only saved files (Id above 0) can be renamed.
            FileDocNodeData m_tag = this.treeView1.SelectedNode?.Tag as FileDocNodeData;
            if (m_tag == null || m_tag.Id <= 0)
            {
                return;
            }

            TreeNode m_node = this.treeView1.SelectedNode;
            string m_fullPath = m_tag.FilePath ?? "";
            string m_absolutePath = DocNodeData.GetFullPath(m_fullPath);
            string m_currentExt = Path.GetExtension(m_fullPath);
            // With no FilePath, the shown name is built from FileName plus the extension, which is
            // then empty.
            string m_currentLeafName = !string.IsNullOrEmpty(m_fullPath)
                ? Path.GetFileName(m_fullPath)
                : m_tag.FileName + m_currentExt;

            string m_newName = PromptForFileName(m_currentLeafName);
            // A null result means the prompt was cancelled.
            if (m_newName == null)
            {
                return;
            }
            m_newName = SanitizeFileName(m_newName);
            // A name that sanitizes to nothing cancels the rename.
            if (m_newName.Length == 0)
            {
                return;
            }

            // A name typed without an extension keeps the old one: "report" for "a.docx" becomes
            // "report.docx".
            if (string.IsNullOrEmpty(Path.GetExtension(m_newName)) && !string.IsNullOrEmpty(m_currentExt))
            {
                m_newName += m_currentExt;
            }

            // FileName is stored without the extension, while the path keeps the file in the same
            // folder: "Docs\a.txt" renamed to "b" gives FileName "b" and path "Docs\b.txt".
            string m_finalLeafName = Path.GetFileNameWithoutExtension(m_newName);
            string m_folderPath = Path.GetDirectoryName(m_fullPath) ?? "";
            string m_newRealFilePath = string.IsNullOrEmpty(m_folderPath) ? m_newName : Path.Combine(m_folderPath, m_newName);
            string m_newAbsolutePath = DocNodeData.GetFullPath(m_newRealFilePath);

            // The check is ordinal, so a change only in letter case still goes on.
            if (string.Equals(m_fullPath, m_newRealFilePath, StringComparison.Ordinal))
            {
                return;
            }

            try
            {
                // The file is moved only when the old one exists and the absolute paths differ
                // ignoring case, so a rename that only changes case updates the record without
                // moving the file.
                if (!string.IsNullOrEmpty(m_absolutePath) && File.Exists(m_absolutePath) &&
                    !string.Equals(m_absolutePath, m_newAbsolutePath, StringComparison.OrdinalIgnoreCase))
                {
                    // An existing target is never overwritten; the rename stops with a warning.
                    if (File.Exists(m_newAbsolutePath))
                    {
                        System.Windows.Forms.MessageBox.Show(this, Properties.Strings.Rename_Exists,
                            Properties.Strings.Rename_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    File.Move(m_absolutePath, m_newAbsolutePath);
                }

                // File.Move runs before this update, so if the update throws, the file has already
                // moved while the row and tag keep the old path. RemotePath and RemoteHash are
                // cleared along with the rename.
                Db.ExecuteNonQuery(
                    "UPDATE T_File SET FileName=@name, FilePath=@path, RemotePath=NULL, RemoteHash=NULL WHERE FileId=@id",
                    ("name", m_finalLeafName),
                    ("path", m_newRealFilePath),
                    ("id", m_tag.Id));

                m_tag.FileName = m_finalLeafName;
                m_tag.FilePath = m_newRealFilePath;
                m_node.Text = m_finalLeafName;
                try { m_node.ToolTipText = m_newRealFilePath; } catch { }

                // Shows the renamed file again if it is still the selected node.
                if (this.treeView1.SelectedNode == m_node)
                {
                    DisplayDocumentContent(m_node);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this,
                    string.Format(Properties.Strings.Rename_Failed_Format, ex.GetBaseException().Message),
                    Properties.Strings.Rename_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits a file's title and description, and its path for non-URL entries, with the path
        /// box in the dialog disabled.
        /// </summary>
        private void toolStripModifyFile_Click(object sender, System.EventArgs e)
        {
            if (IsExpired())
            {
                return;
            }

            FileDocNodeData m_fileInfo = this.treeView1.SelectedNode.Tag as FileDocNodeData;
            if (m_fileInfo == null)
            {
                return;
            }
            using (FormNewOpenWindow m_new = new FormNewOpenWindow())
            {
                m_new.Text = Properties.Strings.Modify_DocumentInfo_Title;
                m_new.EnableFilePath = false;
                m_new.Title = m_fileInfo.FileName;

                m_new.FileName = m_fileInfo.FilePath;

                m_new.Description = m_fileInfo.Description;

                // For entries with ImageKey "url" (case-insensitive), the dialog shows only the
                // address, and saving updates the favorite through UpdateFavorite with the new and
                // old addresses.
                if (string.Compare(m_fileInfo.ImageKey, "url", true) == 0)
                {
                    m_new.SetToHaveUrlOnly(m_fileInfo.FilePath);
                }


                m_new.ShowDialog();

                if (m_new.Succeed == true)
                {
                    Dictionary<string, object> m_values = new Dictionary<string, object>();
                    m_values.Add("FileName", m_new.Title);
                    m_values.Add("FileDesc", m_new.Description);
                    m_values.Add("FileId", m_fileInfo.Id);

                    string m_sql = "UPDATE T_File set FileName=@name";
                    m_sql = m_sql + ",FileDesc=@desc";


                    try
                    {
                        if (string.Compare(m_fileInfo.ImageKey, "url", true) == 0)
                        {
                            DocNodeData.UpdateFavorite(m_new.FileName, m_fileInfo.FilePath);

                        }
                        else
                        {

                            // A path change is done by copying and then deleting the old file.
                            // File.Copy throws if the target exists, and the empty catch then
                            // skips adding the FilePath clause, so only the name and description
                            // are saved.
                            if (m_fileInfo.FilePath != m_new.FileName)
                            {
                                if (File.Exists(DocNodeData.GetFullPath(m_fileInfo.FilePath)))
                                {
                                    System.IO.File.Copy(DocNodeData.GetFullPath(m_fileInfo.FilePath), DocNodeData.GetFullPath(m_new.FileName));
                                    System.IO.File.Delete(DocNodeData.GetFullPath(m_fileInfo.FilePath));
                                }
                            }
                            // Reached only when the copy succeeded or was not needed; only then is
                            // the FilePath clause added to the SQL.
                            m_values["FilePath"] = m_new.FileName;
                            m_fileInfo.FilePath = m_new.FileName;
                            m_sql = m_sql + ",FilePath=@path";


                        }
                    }
                    catch
                    {


                    }

                    // The "path" parameter is always passed, but the statement uses it only when
                    // the FilePath clause was appended.
                    m_sql = m_sql + " WHERE FileID=@id";

                    Db.ExecuteNonQuery(m_sql,
                        ("name", m_new.Title),
                        ("desc", m_new.Description),
                        ("path", m_new.FileName),
                        ("id", m_fileInfo.Id));
                    // The tag and node are updated after the SQL runs, so if it throws they keep
                    // their old values.
                    m_fileInfo.FileName = m_new.Title;
                    m_fileInfo.Description = m_new.Description;
                    this.treeView1.SelectedNode.ToolTipText = m_fileInfo.Description;
                    this.treeView1.SelectedNode.Text = m_new.Title;
                }
            }
        }
    }
}
