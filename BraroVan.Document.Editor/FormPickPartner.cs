using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Modal dialog that lets the user pick the FolderId of the new partner,
    /// when in Family layout.
    ///
    /// The whole forest of person folders of the project is loaded and
    /// expanded on Load. The folder we're picking a partner for (its
    /// "primary adult") and its entire descendant chain are greyed out and
    /// can't be confirmed -- you can't be your own partner. The primary
    /// folder's node is scrolled into view and bolded.
    /// </summary>
    public partial class FormPickPartner : Form
    {
        private readonly int _projectId;
        private readonly int _excludeFolderId;
        private readonly string _primaryName;
        // Only folders of these types are person folders shown in the tree.
        private const string PersonFolderFilter =
            "(FolderType is null or FolderType='' or LOWER(FolderType)='chart' or LOWER(FolderType)='family')";

        /// <summary>
        /// Stays -1 on Cancel or when the dialog is closed without a valid pick.
        /// </summary>
        public int SelectedFolderId { get; private set; } = -1;

        // Every folderId in the "no" set -- the primary adult plus every
        // person folder that walks up to the primary via ParentFolder.
        private readonly HashSet<int> _excludeIds = new HashSet<int>();

        public FormPickPartner(int projectId, int primaryAdultFolderId)
        {
            InitializeComponent();

            _projectId = projectId;
            _excludeFolderId = primaryAdultFolderId;
            // The primary is added before the walk, so a child chain that leads back to it stops
            // there too.
            _excludeIds.Add(primaryAdultFolderId);
            _primaryName = LookupFolderName(primaryAdultFolderId);

            // Pre-build the excluded set from the *whole* descendant tree of
            // the primary folder, not just direct children.
            CollectExclusions(primaryAdultFolderId);

            Text = Strings.LinkPartner_Title;
            string hintFormat = Strings.LinkPartner_Hint;
            try
            {
                // string.Format throws FormatException when the localized hint has bad
                // placeholders. In that case the raw hint text is shown instead.
                lblHint.Text = string.Format(hintFormat, _primaryName);
            }
            catch
            {
                lblHint.Text = hintFormat;
            }
            butOk.Text = Strings.LinkPartner_OkButton;
            butCancel.Text = Strings.LinkPartner_CancelButton;
        }

        /// <summary>
        /// Returns "(unnamed)" when the row is missing, the name is DBNull, or the query fails.
        /// </summary>
        private static string LookupFolderName(int folderId)
        {
            try
            {
                object name = BusinessClass.Instance.TableFolder.GetScalar(
                    "select FolderName from T_Folder where FolderId=" + folderId);
                if (name != null && name != DBNull.Value)
                    return name.ToString();
            }
            catch
            {
                // ignore -- the dialog still works, just without the nicer hint text.
            }
            return "(unnamed)";
        }

        private void CollectExclusions(int folderId)
        {
            DataTable children = BusinessClass.Instance.TableFolder.GetDataTable(
                "select FolderId from T_Folder where ParentFolder=" + folderId +
                " and " + PersonFolderFilter);
            if (children == null) return;

            foreach (DataRow row in children.Rows)
            {
                int childId = Convert.ToInt32(row["FolderId"]);
                // HashSet.Add returns false for an id already collected, so recursion only
                // descends into new folders. This also stops it from looping forever if
                // ParentFolder links form a cycle.
                if (_excludeIds.Add(childId))
                    CollectExclusions(childId);
            }
        }

        #region Service call handler ==============================================

        private void FormPickPartner_Load(object sender, EventArgs e)
        {
            // BeginUpdate suppresses repaints while the whole forest is added. The finally block
            // restores painting even if loading throws.
            tvFolders.BeginUpdate();
            try
            {
                tvFolders.Nodes.Clear();
                LoadForest();
                tvFolders.ExpandAll();
            }
            finally
            {
                tvFolders.EndUpdate();
            }

            // OK starts disabled until AfterSelect sees a pickable node.
            butOk.Enabled = false;

            // Make sure the existing node itself is visible and bolded as
            // the "primary" marker.
            TreeNode primaryNode = FindNodeByTag(tvFolders.Nodes, _excludeFolderId);
            if (primaryNode != null)
            {
                // This runs after ExpandAll and EndUpdate, so scrolling uses the final, fully
                // expanded tree.
                primaryNode.EnsureVisible();
                primaryNode.NodeFont = new Font(tvFolders.Font, FontStyle.Bold);
                primaryNode.Text = primaryNode.Text + "  "
                    + Strings.LinkPartner_PrimaryMarker;
            }
        }

        /// <summary>
        /// Depth-first search that returns the first node whose Tag matches, or null.
        /// </summary>
        private static TreeNode FindNodeByTag(TreeNodeCollection nodes, int folderId)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is int nodeFolderId && nodeFolderId == folderId)
                    return node;

                TreeNode found = FindNodeByTag(node.Nodes, folderId);
                if (found != null)
                    return found;
            }
            return null;
        }

        // Loads every person folder of the project in one query and builds
        // the tree from it. A row whose parent isn't in the result is a root.
        private void LoadForest()
        {
            // When _projectId is 0 or less, folders of every project are loaded. The "1=1" keeps
            // the following " and " valid.
            string projectClause = _projectId > 0 ? "ProjectId=" + _projectId : "1=1";
            DataTable folders = BusinessClass.Instance.TableFolder.GetDataTable(
                "select FolderId, FolderName, ParentFolder from T_Folder where " + projectClause +
                " and " + PersonFolderFilter + " order by FolderOrder, FolderId");
            if (folders == null || folders.Rows.Count == 0) return;

            Dictionary<int, List<DataRow>> childrenByParent = new Dictionary<int, List<DataRow>>();
            HashSet<int> loadedIds = new HashSet<int>();
            // Rows are appended in query order, so each sibling list keeps the FolderOrder,
            // FolderId sort.
            foreach (DataRow r in folders.Rows)
            {
                loadedIds.Add(Convert.ToInt32(r["FolderId"]));
                int parentId = ReadInt(r, "ParentFolder");
                if (!childrenByParent.TryGetValue(parentId, out List<DataRow> siblings))
                {
                    siblings = new List<DataRow>();
                    childrenByParent[parentId] = siblings;
                }
                siblings.Add(r);
            }

            List<DataRow> roots = new List<DataRow>();
            foreach (DataRow r in folders.Rows)
            {
                // A row is a root when its parent is not in this result. That covers ParentFolder
                // null or 0, and parents that are not person folders or belong to another project.
                // For example, folder 7 under non-person folder 3 shows as a top-level node.
                if (!loadedIds.Contains(ReadInt(r, "ParentFolder")))
                    roots.Add(r);
            }

            foreach (DataRow r in roots)
                AppendNode(tvFolders.Nodes, r, childrenByParent);
        }

        private static int ReadInt(DataRow r, string col)
        {
            object v = r[col];
            // Null, DBNull and unconvertible values all read as 0, so such rows are grouped under
            // parent 0.
            if (v == null || v == DBNull.Value) return 0;
            try { return Convert.ToInt32(v); } catch { return 0; }
        }

        // Adds the node for r and, recursively, the nodes of all its children.
        private void AppendNode(TreeNodeCollection parentCollection, DataRow r,
            Dictionary<int, List<DataRow>> byParent)
        {
            int folderId = Convert.ToInt32(r["FolderId"]);
            string name = r["FolderName"] == DBNull.Value ? "" : r["FolderName"].ToString();

            TreeNode node = new TreeNode(string.IsNullOrEmpty(name) ? "(unnamed)" : name)
            { Tag = folderId };
            parentCollection.Add(node);

            // Excluded nodes stay selectable and are only greyed. AfterSelect and butOk_Click are
            // what block them.
            if (_excludeIds.Contains(folderId))
                node.ForeColor = Color.Gray;

            if (byParent.TryGetValue(folderId, out List<DataRow> children))
            {
                foreach (DataRow child in children)
                    AppendNode(node.Nodes, child, byParent);
            }
        }

        private void tvFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            butOk.Enabled = e.Node?.Tag is int selectedFolderId
                && !_excludeIds.Contains(selectedFolderId);
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // This repeats the AfterSelect test, so SelectedFolderId stays -1 unless a
            // non-excluded folder was confirmed.
            if (tvFolders.SelectedNode?.Tag is int selectedFolderId
                && !_excludeIds.Contains(selectedFolderId))
            {
                SelectedFolderId = selectedFolderId;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion
    }
}
