/*
 * Runs the explorer form's Home dashboard and the folder tree's mouse, keyboard and drag-and-drop
 * handling. The dashboard is a WebView2 made on first use and placed in the editor pane. It is
 * rendered from the caches, rendered again after background refreshes, and the JSON messages its
 * page posts are sent to the form's open, import and settings commands. A tree click saves the
 * outgoing node's edits and stops the old viewer, then reuses a cached editor from _history or
 * loads the content again. A drop reorders siblings or, with Ctrl alone, moves a node into a
 * folder, then writes the change to the file and folder tables; the shared flag m_dropBegin links
 * DragEnter, MouseMove, DragDrop and ItemDrag.
 */
#pragma warning disable

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

using System.Data;


using BraroVan.Document.Editor;
using BraroVan.Document.Editor.ChartForm;
using System.Linq;
using BraroVan.Common;
using System.Drawing.Imaging;

namespace BraroVan.Document
{
    /// <summary>
    /// Cache entry for an editor control already shown, stored as a value in _history keyed by that
    /// control; a click reuses it only when Node is the clicked node and FileType still equals the
    /// node's ImageKey.
    /// </summary>
    public class DisplayedFileHistory
    {
        public UserControl Control;
        public TreeNode Node;
        public bool IsCurrent;
        public string FileType = "";
    }

    public partial class FormDocExplorer : Form, IForm, IHostFileShare
    {
        private delegate void ActualFuncForSaveToDisk(string m_path, string m_content, System.Text.Encoding m_encoder);
        private delegate void FinishLoading();
        private static readonly HashSet<string> _seedStopWords = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
        {
            "the","and","for","with","that","this","are","was","will","you","your","our",
            "his","her","its","but","not","can","has","have","had","all","any","get","got",
            "from","into","over","when","what","where","which","while","there","their","they","them","than"
        };

        static readonly Color SharedNodeColor = Color.FromArgb(0, 120, 120);

        // -- TreeView view helpers -------------------------------------------
        private void OnRightPaneLayout(object s, EventArgs e) { LayoutRightPane(); }
        // -------------------------------------------------------------------
        // Shared-with-me section
        // -------------------------------------------------------------------
        private void OnSharedWithMeChanged(object s2, EventArgs e2)
        {
            // May fire on a background thread.
            try { if (this.IsHandleCreated) this.BeginInvoke(new Action(EnsureSharedWithMeNode)); }
            catch { }
        }
        /// <summary>
        /// Like the handler above, this moves the refresh of one shared file node onto the UI
        /// thread; if the window handle doesn't exist yet the change is dropped, and any failure
        /// from BeginInvoke is swallowed.
        /// </summary>
        private void OnSharedFileChanged(object s2, int fileId)
        {
            try { if (this.IsHandleCreated) this.BeginInvoke(new Action(() => RefreshSharedFileNode(fileId))); }
            catch { }
        }

        // -----------------------------------------------------------------
        // Home ribbon: push the current counts to the rendered Home page.
        // -----------------------------------------------------------------
        private async System.Threading.Tasks.Task RefreshRibbonCountsAsync()
        {
            try
            {
                // An empty script means there is nothing to push; the check on CoreWebView2 also
                // skips the call when the page's WebView has not finished initialising.
                string js = Services.HomeDashboard.RibbonCountsScript();
                if (!string.IsNullOrEmpty(js) && _homeView?.CoreWebView2 != null && !this.IsDisposed)
                    await _homeView.CoreWebView2.ExecuteScriptAsync(js);
            }
            catch { }
        }

        // -----------------------------------------------------------------
        // Home page: the dashboard in the right pane and the messages its page posts.
        // -----------------------------------------------------------------
        private async void ShowHomeDashboard()
        {
            try
            {
                // The WebView is created once, lazily, and kept hidden until the first display
                // below; the message handler is attached only after EnsureCoreWebView2Async,
                // because CoreWebView2 is null before that.
                if (_homeView == null)
                {
                    _homeView = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Fill, Visible = false };
                    panEditorBody.Controls.Add(_homeView);
                    await _homeView.EnsureCoreWebView2Async();
                    _homeView.CoreWebView2.WebMessageReceived += HomeView_WebMessageReceived;
                }
                // The page takes the pane the way an opened file does.
                if (_activeEditControl != null && _activeEditControl != _homeView && !_activeEditControl.IsDisposed)
                    _activeEditControl.Visible = false;
                // The placeholder text box would otherwise show through or take layout space next
                // to the dashboard.
                if (textBox1 != null) textBox1.Visible = false;
                // Recording the WebView as the active editor lets the next opened file hide it
                // through the same path that hid the previous editor above.
                _activeEditControl = _homeView;
                _homeView.Visible = true;
                _homeView.BringToFront();
                // The description header belongs to files; it is hidden so the page fills the
                // pane.
                panSummaryHeader.Visible = false;
                LayoutRightPane();
                // The first render uses whatever weather, news and counts are already cached, so
                // the page appears at once.
                _homeView.CoreWebView2.NavigateToString(Services.HomeDashboard.BuildHtml());

                // Weather, news and the ribbon counts load in the background; then today's
                // snapshot is archived and the page is built again from the fresh caches.
                await System.Threading.Tasks.Task.WhenAll(Services.HomeDashboard.RefreshWeatherAsync(),
                    Services.HomeDashboard.RefreshNewsAsync(), Services.OnboardingRibbon.RefreshCountsAsync());
                // Archiving runs after all three refreshes complete, so the stored snapshot holds
                // the fresh data.
                Services.DashboardArchive.CaptureToday();
                // This is an async void method, so the form may have closed during the awaits;
                // navigating a disposed WebView would throw.
                if (IsDisposed) return;
                _homeView.CoreWebView2.NavigateToString(Services.HomeDashboard.BuildHtml());
                // The counts are pushed by script after navigation; this method can also be
                // re-entered by the page's "refresh" message.
                await RefreshRibbonCountsAsync();
            }
            catch (Exception) { }
        }

        private void HomeView_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // The page posts JSON.stringify({action:...}), so the message is a string holding JSON.
                using var doc = System.Text.Json.JsonDocument.Parse(e.TryGetWebMessageAsString());
                // Any parse error, missing "action" or missing required property throws and is
                // swallowed by the catch below, so a malformed message does nothing.
                var m = doc.RootElement;
                string action = m.GetProperty("action").GetString();
                // id falls back to 0 when the property is absent or not a number; for "launchTile"
                // the id is a string, so id is 0 there and the tile name is read separately.
                int id = m.TryGetProperty("id", out var idv) && idv.ValueKind == System.Text.Json.JsonValueKind.Number ? idv.GetInt32() : 0;
                switch (action)
                {
                    case "openFile": OpenFileFromSearch(id); break;
                    case "openEvent": OpenEventFolder(id); break;
                    case "addEvent": QuickAddEventFromText(); break;
                    case "openUrl":
                        // UseShellExecute is set so the URL opens in the default handler instead
                        // of being run as a program.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m.GetProperty("url").GetString()) { UseShellExecute = true });
                        break;
                    case "openSettings": OpenDashboardSettings(); break;
                    case "openHistory": OpenDashboardHistory(); break;
                    case "refresh": ShowHomeDashboard(); break;
                    case "addFolders": ShowImportFoldersWizard(); break;
                    case "launchTile":
                        string tile = m.GetProperty("id").GetString();
                        // Notes and calendar share one launcher; any other tile name is ignored.
                        if (tile == "notes" || tile == "calendar") NotesCalendar_Click(this, EventArgs.Empty);
                        else if (tile == "ai") AiSettings_Click(this, EventArgs.Empty);
                        break;
                    case "startImport": StartRibbonImport(m.GetProperty("ids")); break;
                    case "ribbonToggle":
                    case "premiumToggle":
                        // Both toggles store the collapsed state of a page section; settings are
                        // loaded, changed and saved in one pass so the state outlasts a restart.
                        var settings = Services.DashboardSettings.Load();
                        bool collapsed = m.GetProperty("collapsed").GetBoolean();
                        if (action == "ribbonToggle") settings.RibbonCollapsed = collapsed;
                        else settings.PremiumCollapsed = collapsed;
                        settings.Save();
                        break;
                    case "signIn": AccountSignIn_Click(this, EventArgs.Empty); break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>Imports the ribbon cards the page had checked into the project root.</summary>
        private void StartRibbonImport(System.Text.Json.JsonElement ids)
        {
            // Card ids are matched case-insensitively; a null or non-array "ids" throws and is
            // caught by the message handler's catch.
            var wanted = new HashSet<string>(ids.EnumerateArray().Select(x => x.GetString()), StringComparer.OrdinalIgnoreCase);
            var sources = new List<WinForm.FormFirstRunImport.ImportSource>();
            foreach (var c in Services.OnboardingRibbon.BuildCards())
                if (wanted.Contains(c.Id))
                    sources.Add(new WinForm.FormFirstRunImport.ImportSource
                    {
                        DisplayName = c.Title, Path = c.Path, IsDefault = true,
                        ShortName = c.IsBookmark ? char.ToUpperInvariant(c.Id[0]) + c.Id.Substring(1) : null,
                        Kind = c.IsBookmark ? WinForm.FormFirstRunImport.ImportSourceKind.ChromiumBookmarks : WinForm.FormFirstRunImport.ImportSourceKind.LocalFolder
                    });
            // With nothing selected, or no root node to import into, the user is sent to the full
            // wizard instead.
            if (sources.Count == 0 || treeView1.Nodes.Count == 0) { ShowImportFoldersWizard(); return; }
            // Imports always go under the first root node.
            RunSourceImports(treeView1.Nodes[0], sources);
            // The ribbon cache is invalidated before the re-render so the rebuilt page no longer
            // offers the imported cards.
            Services.OnboardingRibbon.Invalidate();
            ShowHomeDashboard();
        }

        private void OpenDashboardSettings()
        {
            using (var f = new WinForm.FormDashboardSettings())
            {
                // The dashboard is rebuilt only when settings were confirmed; Cancel leaves the
                // page as it was.
                if (f.ShowDialog(this) == DialogResult.OK) ShowHomeDashboard();
            }
        }

        /// <summary>A document picked in the history opens in the tree; a folder reminder opens its folder.</summary>
        private void OpenDashboardHistory()
        {
            using (var f = new WinForm.FormDashboardHistory())
            {
                if (f.ShowDialog(this) != DialogResult.OK) return;
                // A file id takes precedence; ids of 0 or less mean that kind of result was not
                // picked.
                if (f.ResultFileId > 0) OpenFileFromSearch(f.ResultFileId);
                else if (f.ResultFolderId > 0) OpenEventFolder(f.ResultFolderId);
            }
        }
        
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Shared reference nodes get their own dispatch; the node is selected first.
                if (e.Node?.Tag is BraroVan.Document.Services.Share.ReferenceFileNodeData info)
                {
                    // Shared reference nodes skip the save-and-switch logic below; a right click
                    // only selects them.
                    treeView1.SelectedNode = e.Node;
                    if (e.Button == MouseButtons.Left) OpenSharedReference(info);
                    return;
                }
                // Clicking the node that is already selected does nothing, so no save or reload
                // happens.
                if (treeView1.SelectedNode == e.Node) { return; }
                TreeNodesSortedClass.InitStatus();
                FileDocNodeData m_tag = treeView1.SelectedNode?.Tag as FileDocNodeData;
                // EditStatus is set to "update" only while the outgoing node's unsaved content is
                // written, then put back to "file".
                if (m_tag != null) m_tag.EditStatus = "update";
                UpdateUnsavedContent(m_tag);
                if (m_tag != null) m_tag.EditStatus = "file";

                // m_document is chosen from the outgoing node's ImageKey here, so the previous
                // editor's context menu items are detached and its viewer's actor stopped before
                // the selection changes.
                GetEditorBasedOnFileType(m_tag);
                if (m_document != null)
                {
                    m_document.DetachMenuItems(contextMenuStrip3);
                    m_viewer = m_document.Viewer();
                    if (m_viewer != null && m_viewer.TheClass != null && m_viewer.TheClass.Actor != null)
                    {
                        m_viewer.TheClass.Actor.Stop();
                    }
                }

                treeView1.SelectedNode = e.Node;
                DocNodeData.CurrentNode = e.Node;
                // When right-click selection is off, a right click moves the selection but loads
                // no content.
                if ((e.Button == MouseButtons.Right) && (!chkSelectByRight.Checked))
                {
                    return;
                }
                foreach (KeyValuePair<UserControl, DisplayedFileHistory> kvpFile in _history)
                {
                    m_tag = treeView1.SelectedNode.Tag as FileDocNodeData;
                    if (m_tag != null)
                    {
                        if (kvpFile.Value.Node == e.Node)
                        {
                            if (kvpFile.Value.FileType != m_tag.ImageKey) continue;
                            // A cached control that was disposed cannot be shown again; the loop
                            // ends and the content is loaded anew below.
                            if ((kvpFile.Value.Control == null) || (kvpFile.Value.Control.IsDisposed)) break;

                            ShowEditorInPanel(kvpFile.Value.Control, EditorWantsDescHeader(m_document));
                            // DoEvents lets the pane repaint before the handler returns.
                            Application.DoEvents();
                            return;
                        }
                    }
                }
                // Reached when no reusable cached editor matched the clicked node.
                DisplayDocumentContent(treeView1.SelectedNode);
            }
            catch
            {
            }

            return;

        }
        private void GetEditorBasedOnFileType(FileDocNodeData m_tag)
        {
            // A null tag leaves m_document as it was.
            if (m_tag == null) return;
            string m_key = "txt";
            m_key = m_tag.ImageKey;
            m_document = editor[m_key];
        }

        /// <summary>
        /// Show only the menu commands that belong to the current folder (SaveType):
        /// hide them for an OneLife (ol) folder, show them for every other folder.
        /// The delete command stays visible in both cases.
        /// </summary>
        /// <param name="saveType">Current folder SaveType, e.g. "ot", "log", "ol".</param>
        private void ApplyFolderTypeMenuVisibility(string saveType)
        {
            // isOl is true for every SaveType other than "ol" (case-insensitive), so each item
            // below is shown for those folders and hidden for an ol folder.
            bool isOl = !string.Equals(saveType, "ol", StringComparison.OrdinalIgnoreCase);

            // File-management commands (Import through Search).
            menuImport.Visible = isOl;
            menuImportFiles.Visible = isOl;
            toolStripSeparator5.Visible = isOl;
            toolStripMenuItemSearch.Visible = isOl;

            // Context-menu Paste (clipboard file import).
            toolStripMenuPaste.Visible = isOl;

            // Edit / Sort / Delete block and its trailing separator.
            toolStripSeparator2.Visible = isOl;
            menuCurrentSort.Visible = isOl;
            menuUpdateFolder.Visible = isOl;
            toolStripSeparator3.Visible = isOl;
            toolStripSeparator1.Visible = isOl;
            // Delete is forced visible regardless of folder type.
            menuDeleteFolder.Visible = true;

            // Catch-all: every item following the separator.
            int m_sepInx = contextMenuStrip2.Items.IndexOf(toolStripSeparator1);
            // Items after toolStripSeparator1 follow the same rule, so items added to the menu
            // later are covered without being listed here.
            if (m_sepInx >= 0)
            {
                for (int i = m_sepInx + 1; i < contextMenuStrip2.Items.Count; i++)
                    contextMenuStrip2.Items[i].Visible = isOl;
            }

            // The favourites submenu is hidden for every folder type.
            try { subImportMyFavorite.Visible = false; } catch { }
        }

        private void GetEditorBasedOnFolderType(DocNodeData m_tag)
        {
            if (m_tag == null) return;
            string m_key = "disk";
            m_key = m_tag.SaveType;
            // The editor is looked up by SaveType first and, when none is registered, by ItemType.
            m_document = editor[m_key];
            if (m_document == null)
            {
                m_document = editor[m_tag.ItemType];
            }
            if (m_document != null)
            {
                m_editor = m_document.FirstEditor();
                if (m_editor != null)
                {
                    // Each menu label is replaced only when the editor supplies a non-empty one;
                    // otherwise the label set by an earlier folder stays.
                    if (!string.IsNullOrEmpty(m_editor.SortMenu))
                    {
                        menuCurrentSort.Text = m_editor.SortMenu;
                    }
                    if (!string.IsNullOrEmpty(m_editor.DeleteMenu))
                    {
                        menuDeleteFolder.Text = m_editor.DeleteMenu;
                    }
                    if (!string.IsNullOrEmpty(m_editor.EditMenu))
                    {
                        menuUpdateFolder.Text = m_editor.EditMenu;
                    }
                }

                ApplyFolderTypeMenuVisibility(m_tag.SaveType);
                // Sort by date and by size are offered only when the folder's document uses the
                // "folder" icon, compared case-insensitively.
                if (string.Compare(m_document.Icon, "folder", true) == 0)
                {
                    menuSortByDate.Visible = true;
                    menuSortBySize.Visible = true;
                }
                else
                {
                    menuSortByDate.Visible = false;
                    menuSortBySize.Visible = false;
                }
                m_viewer = m_document.Viewer();
            }
            else
            {
                // With no editor for this folder, the viewer is cleared so a stale one from
                // another folder is not used.
                m_viewer = null;
            }

        }

        private void treeView1_DragOver(object sender, DragEventArgs e)
        {
            TreeNode hoverNode = treeView1.GetNodeAt(treeView1.PointToClient(new Point(e.X, e.Y)));
            if (hoverNode == null) return;
            // Scrolling the hovered node into view lets the user drag onto nodes outside the
            // visible area.
            hoverNode.EnsureVisible();
        }

        /// <summary>
        /// Drop target: dragged node lands on another node.
        /// - If Ctrl is held and the target is a folder: move the node into the target folder.
        /// - Otherwise insert as sibling before the target at its index.
        /// </summary>
        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode draggedNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
            if (draggedNode == null) return;

            Point clientPoint = treeView1.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = treeView1.GetNodeAt(clientPoint);
            // Root nodes cannot be drop targets, so a dragged node never becomes a root; any early
            // return clears m_dropBegin so ItemDrag won't restore the old selection.
            if (targetNode == null || targetNode.Parent == null || targetNode == draggedNode)
            {
                m_dropBegin = false;
                return;
            }

            // A drop inside the dragged node's own subtree is ignored too; the node would be
            // detached together with its target.
            for (TreeNode p = targetNode.Parent; p != null; p = p.Parent)
            {
                if (p == draggedNode)
                {
                    m_dropBegin = false;
                    return;
                }
            }

            try
            {
                // The node is detached first so the Add or Insert below puts it in its new place
                // rather than failing on a node that already has a parent.
                draggedNode.Remove();
                DocNodeData targetData = targetNode.Tag as DocNodeData;
                // This is an equality test, not a bit test. Only Ctrl alone (key state 8) moves
                // the node into a folder. Ctrl with Shift or Alt gives a different value, and like
                // a target that is no folder falls through to the sibling reorder below.
                if (targetData != null && draggedNode.Tag is DocNodeData draggedData && e.KeyState == 8/*ctrl*/ && String.Compare(targetData.ItemType,"folder",true) == 0)    // 增加新節點
                {
                    targetNode.Nodes.Add(draggedNode);
                    if (String.Compare(draggedData.ItemType,"folder",true) == 0)
                    {
                        // A moved folder gets a new ParentFolder; a moved file, in the else
                        // branch, gets a new FolderId. Order columns are not renumbered on this
                        // path.
                        BusinessClass.Instance.TableFolder.Update("update T_Folder set ParentFolder=" + targetData.Id.ToString() + " where FolderId=" + draggedData.Id.ToString());
                    }
                    else
                    {
                        BusinessClass.Instance.TableFolder.Update("update T_File set FolderId=" + targetData.Id.ToString() + " where FileId=" + draggedData.Id.ToString());
                    }
                }
                else
                {
                    // Inserting at the target's current index puts the dragged node just before
                    // the target, e.g. a drop on the third child makes the dragged node the new
                    // third child.
                    targetNode.Parent.Nodes.Insert(targetNode.Index, draggedNode);
                    // The parent's children are renumbered so the stored order matches the new
                    // tree order.
                    AdjustNodesOrder(targetNode.Parent);
                    if (targetNode.Parent != draggedNode.Parent) AdjustNodesOrder(draggedNode.Parent);
                    treeView1.SelectedNode = draggedNode;
                }
            }
            catch (Exception)
            {
            }

            // Runs whether or not the move succeeded, so the chart always reflects the tree as it
            // now stands.
            NotifyChartOfTreeChange();
            m_dropBegin = false;
        }

        /// <summary>
        /// After a drag/drop move, refresh the embedded chart panel from the tree.
        /// No-ops if the chart panel isn't embedded.
        /// </summary>
        private void NotifyChartOfTreeChange()
        {
            try
            {
                // The chart view is found by class name and role; when it isn't loaded or isn't a
                // ChartViewControl nothing happens.
                ClassInfo coa = editor.GetClass("chart", "view");
                if (coa == null) return;
                ChartViewControl chart = coa.EditControl as ChartViewControl;
                if (chart == null) return;
                chart.RebuildFromHost();        // reload from the (now updated) tree
            }
            catch { }
        }

        private void AdjustNodesOrder(TreeNode m_pnode)
        {
            // With fewer than two children there is no order to write.
            if (m_pnode.Nodes.Count < 2) return;
            for (int i = 0; i < m_pnode.Nodes.Count; i++)
            {
                DocNodeData m_tag = m_pnode.Nodes[i].Tag as DocNodeData;

                // The loop stops at the first child without DocNodeData, so siblings after it keep
                // their stored order.
                if (m_tag == null) return;
                if (m_tag is FileDocNodeData)
                {
                    // Orders are 1-based by position: children A, B, C get FileOrder or
                    // FolderOrder 1, 2 and 3, each written to its own table.
                    BusinessClass.Instance.TableFile.Update(String.Format("update T_File set FileOrder={0} where FileId={1}", i + 1, m_tag.Id));

                }
                else
                {
                    BusinessClass.Instance.TableFolder.Update(String.Format("update T_Folder set FolderOrder={0} where FolderId={1}", i + 1, m_tag.Id));
                }

            }
            return;
        }
       

        /// <summary>
        /// Drag source enters the target tree view. Accepts TreeNode payloads only.
        /// </summary>
        private void treeView1_DragEnter(object sender, DragEventArgs e)
        {
            // Other payloads, such as files dragged from the shell, get no effect set here.
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode;
                if (node != null)
                {
                    e.Effect = DragDropEffects.Move;
                    // Selecting the dragged node and raising m_dropBegin lets MouseMove move the
                    // highlight while the drag is in progress.
                    treeView1.SelectedNode = node;
                    m_dropBegin = true;
                }
                else e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Initiated from the drag-source TreeView. Snapshot and restore SelectedNode around
        /// DoDragDrop because nested pointer moves can otherwise clobber selection.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode draggedNode = e.Item as TreeNode;
            if (draggedNode == null) return;
            if (draggedNode.Parent == null) return;  // Root drag is a no-op.

            TreeNode priorSelection = treeView1.SelectedNode;
            // DoDragDrop blocks until the drag ends; the DragEnter, DragDrop and MouseMove
            // handlers run during it.
            DoDragDrop(draggedNode, DragDropEffects.Copy | DragDropEffects.Move);
            // Restore prior selection if DoDragDrop hijacked it.
            if (m_dropBegin)
            {
                m_dropBegin = false;
                try { if (priorSelection != null && priorSelection.TreeView != null) treeView1.SelectedNode = priorSelection; }
                catch { }
            }
        }
        private void treeView1_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside a drag, mouse movement leaves the selection alone.
            if (!m_dropBegin) return;

            Point clientPoint = treeView1.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = treeView1.GetNodeAt(clientPoint);
            if (targetNode != null) treeView1.SelectedNode = targetNode;
        }
        private void treeView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter (13) always opens the selected node; Down (40) and Up (38) open it only when
            // key selection is checked.
            if (e.KeyValue == 13 || (chkKeySelection.Checked && (e.KeyValue == 40 || e.KeyValue == 38)))
            {
                DisplayDocumentContent(treeView1.SelectedNode);
            }
             
        }

        /// <summary>
        /// Sorts ListView rows by the DocNodeData behind each row's TreeNode tag; used as an
        /// IComparer, so Column and Order are set before sorting.
        /// </summary>
        sealed class FolderListComparer : System.Collections.IComparer
        {
            public int Column;                                   // 3 modified, 4 size, otherwise display text
            public SortOrder Order = SortOrder.Ascending;

            public int Compare(object x, object y)
            {
                var lx = x as System.Windows.Forms.ListViewItem; var ly = y as System.Windows.Forms.ListViewItem;
                // Rows that are not ListViewItems compare equal and keep their relative place.
                if (lx == null || ly == null) return 0;
                var dx = (lx.Tag as System.Windows.Forms.TreeNode)?.Tag as BraroVan.Document.Editor.DocNodeData;
                var dy = (ly.Tag as System.Windows.Forms.TreeNode)?.Tag as BraroVan.Document.Editor.DocNodeData;
                // folders always group first
                bool fx = dx != null && dx.ItemType == "folder", fy = dy != null && dy.ItemType == "folder";
                // Folders are placed ahead of files before Order is applied, so even a descending
                // sort keeps folders on top.
                if (fx != fy) return fx ? -1 : 1;

                int c;
                switch (Column)
                {
                    // A row with no data compares as DateTime's default value, the earliest date,
                    // so it sorts first in ascending order.
                    case 3: c = System.DateTime.Compare(dx?.ModifiedDate ?? default, dy?.ModifiedDate ?? default); break;   // date modified
                    case 4: c = SizeOf(dx).CompareTo(SizeOf(dy)); break;                                                    // size
                    default: c = string.Compare(SubText(lx, Column), SubText(ly, Column), System.StringComparison.CurrentCultureIgnoreCase); break;  // display text
                }
                // Descending order flips the result, e.g. sizes 10 and 20 give -1 ascending and 1
                // descending.
                return Order == System.Windows.Forms.SortOrder.Descending ? -c : c;
            }
            /// <summary>
            /// Folders and rows without file data count as size 0.
            /// </summary>
            static long SizeOf(BraroVan.Document.Editor.DocNodeData d) =>
                d is BraroVan.Document.Editor.FileDocNodeData f ? f.FileSize : 0;
            /// <summary>
            /// A column past the row's last subitem compares as empty text.
            /// </summary>
            static string SubText(System.Windows.Forms.ListViewItem it, int col) =>
                col < it.SubItems.Count ? it.SubItems[col].Text : "";
        }
    }

}
#pragma warning restore
