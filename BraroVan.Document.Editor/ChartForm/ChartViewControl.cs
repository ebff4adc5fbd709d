using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor.ChartForm
{
    /// <summary>
    /// Viewer of a chart or family folder: draws the person folders under it (T_Folder rows with
    /// their T_Member names); a union row (FolderType "union", under the primary adult, with
    /// PartnerFolderId) puts the partner beside the adult and holds the couple's children. The
    /// toolbar adds a branch below or above, adds or links a partner, or edits the selected node.
    /// </summary>
    public class ChartViewControl : UserControl, IEditorInterface
    {
        private const int BoxW = 130, BoxH = 40, GapX = 16, GapY = 46;

        /// <summary>One drawn person, with the partners drawn beside it and the children below.</summary>
        private sealed class ChartNode
        {
            public int Id, ParentId;
            public string Type, Text;
            public readonly List<int> Partners = new List<int>();
            public readonly List<ChartNode> Children = new List<ChartNode>();
            public int Width;
        }

        private readonly Panel canvas = new DoubleBufferedPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.White };
        private readonly Dictionary<int, DataRow> _rows = new Dictionary<int, DataRow>();
        private readonly Dictionary<int, Rectangle> _boxes = new Dictionary<int, Rectangle>();
        private ChartNode _root;
        private int _rootId, _selectedId;
        private TreeNode _rootTreeNode;

        private class DoubleBufferedPanel : Panel
        {
            public DoubleBufferedPanel() { DoubleBuffered = true; ResizeRedraw = true; }
        }

        public ChartViewControl()
        {
            var bar = new ToolStrip();
            AddButton(bar, Strings.Chart_AddUnder, (s, e) => AddBranch(ChartNodeMode.InsertBranchUnder));
            AddButton(bar, Strings.Chart_AddAbove, (s, e) => AddBranch(ChartNodeMode.InsertBranchUp));
            AddButton(bar, Strings.Chart_AddPartner, (s, e) => AddBranch(ChartNodeMode.AddPartner));
            AddButton(bar, Strings.Chart_LinkPartner, (s, e) => LinkPartner());
            AddButton(bar, Strings.Chart_Edit, (s, e) => AddBranch(ChartNodeMode.Update));
            AddButton(bar, Strings.Chart_Refresh, (s, e) => RebuildFromHost());
            canvas.Paint += canvas_Paint;
            canvas.MouseDown += (s, e) => { SelectAt(e.Location); };
            canvas.MouseDoubleClick += (s, e) => { if (SelectAt(e.Location)) AddBranch(ChartNodeMode.Update); };
            Controls.Add(canvas);
            Controls.Add(bar);
        }

        private static void AddButton(ToolStrip bar, string text, EventHandler click)
        {
            var b = new ToolStripButton(text);
            b.Click += click;
            bar.Items.Add(b);
        }

        public SaveTextToFile SaveToDisk { get; set; }
        public SaveTextToFile SaveToDb { get; set; }
        public FileDocNodeData TreeNodeFileInfo { get; set; }
        public EditorControlClass EditorInfo { get; set; }
        public bool HasChanged { get; set; }
        public string TextContent { get; set; }
        public bool DocumentLoaded { get; set; }
        public string MissingInstalledMessage => "";
        public bool LoadControl => true;
        public void Create() { }
        public void Close() { }
        public void Play() { }
        public void Stop() { }
        public void Copy(int m_newId, int m_oldId) { }

        /// <summary>The selected person's folder id, 0 when none.</summary>
        public int SelectedFolderId { get => _selectedId; set { _selectedId = value; canvas.Invalidate(); } }

        /// <summary>The chart's root folder id.</summary>
        public int RootFolderId => _rootId;

        private BranchType CurrentBranchType =>
            _rows.TryGetValue(_rootId, out DataRow r) && string.Equals(Convert.ToString(r["FolderType"]), "family", StringComparison.OrdinalIgnoreCase)
                ? BranchType.FamilyTree : BranchType.OrgChart;

        private static bool IsChartType(string type) =>
            type == "chart" || type == "family" || type == "union";

        /// <summary>Shows the chart that holds the host's selected node.</summary>
        public void Display()
        {
            TreeNode node = DocNodeData.CurrentNode;
            // Walks up while the parent is a chart, family or union folder, so the chart shown is
            // the topmost one that holds the selected node.
            while (node?.Parent?.Tag is DocNodeData p && IsChartType((p.SaveType ?? "").ToLowerInvariant()))
                node = node.Parent;
            _rootTreeNode = node;
            ShowChart(node?.Tag is DocNodeData d ? d.Id : 0);
        }

        /// <summary>Draws the chart rooted at folder rootId.</summary>
        public void ShowChart(int rootId)
        {
            _rootId = rootId;
            RebuildFromHost();
        }

        /// <summary>Reloads the chart's rows and redraws it.</summary>
        public void RebuildFromHost()
        {
            _rows.Clear();
            _names.Clear();
            _root = null;
            // Loads every folder of the project, plus the root row even if it belongs to another
            // project.
            DataTable dt = Db.GetDataTable("select * from T_Folder where ProjectId=@p or FolderId=@r", ("p", DocNodeData.ProjectId), ("r", _rootId));
            DataTable members = Db.GetDataTable("select FolderId, MemberName from T_Member");
            var names = new Dictionary<int, string>();
            if (members != null)
                foreach (DataRow m in members.Rows)
                    if (m["FolderId"] != DBNull.Value) names[Convert.ToInt32(m["FolderId"])] = Convert.ToString(m["MemberName"]);
            if (dt != null)
                foreach (DataRow r in dt.Rows) _rows[Convert.ToInt32(r["FolderId"])] = r;
            if (_rows.ContainsKey(_rootId))
                _root = Build(_rootId, names, new HashSet<int>());
            if (_root != null) Measure(_root);
            DocumentLoaded = _root != null;
            // Adds a GapX margin on each side. Each level is BoxH + GapY tall: with depth 2 that
            // is 3 * 86 = 258.
            canvas.AutoScrollMinSize = _root == null ? Size.Empty : new Size(_root.Width + GapX * 2, (Depth(_root) + 1) * (BoxH + GapY));
            canvas.Invalidate();
        }

        private static int ParentOf(DataRow r) => r["ParentFolder"] == DBNull.Value ? 0 : Convert.ToInt32(r["ParentFolder"]);

        private static int PartnerOf(DataRow r) =>
            r.Table.Columns.Contains("PartnerFolderId") && r["PartnerFolderId"] != DBNull.Value ? Convert.ToInt32(r["PartnerFolderId"]) : 0;

        /// <summary>
        /// seen stops the walk on ParentFolder cycles and keeps a folder that is reached twice from
        /// being drawn twice.
        /// </summary>
        private ChartNode Build(int id, Dictionary<int, string> names, HashSet<int> seen)
        {
            seen.Add(id);
            DataRow row = _rows[id];
            string name = names.TryGetValue(id, out string mn) ? mn : "";
            var node = new ChartNode { Id = id, ParentId = ParentOf(row), Type = Convert.ToString(row["FolderType"]), Text = (Convert.ToString(row["FolderName"]) + " " + name).Trim() };
            var kids = _rows.Values.Where(r => ParentOf(r) == id).ToList();
            // A partner drawn beside this person is not drawn again among its siblings.
            var partnerIds = new HashSet<int>(_rows.Values.Where(r => Convert.ToString(r["FolderType"]) == "union" && kids.Any(k => Convert.ToInt32(k["FolderId"]) == ParentOf(r)))
                .Select(PartnerOf));
            foreach (DataRow k in kids)
            {
                int kid = Convert.ToInt32(k["FolderId"]);
                if (seen.Contains(kid) || partnerIds.Contains(kid)) continue;
                string type = Convert.ToString(k["FolderType"]);
                // A union row is never drawn itself. Its partner goes beside this person, and the
                // union's children become this person's children.
                if (type == "union")
                {
                    int partner = PartnerOf(k);
                    // A partner id of 0, or one missing from the loaded rows, is ignored;
                    // duplicates are added only once.
                    if (partner > 0 && _rows.ContainsKey(partner) && !node.Partners.Contains(partner)) node.Partners.Add(partner);
                    seen.Add(kid);
                    foreach (DataRow uk in _rows.Values.Where(r => ParentOf(r) == kid).ToList())
                        if (!seen.Contains(Convert.ToInt32(uk["FolderId"])))
                            node.Children.Add(Build(Convert.ToInt32(uk["FolderId"]), names, seen));
                }
                else if (IsChartType(type) || string.IsNullOrEmpty(type))
                    node.Children.Add(Build(kid, names, seen));
            }
            // Partners have no ChartNode, so their labels are kept in _names for Draw.
            foreach (int p in node.Partners)
                if (!_names.ContainsKey(p)) _names[p] = (Convert.ToString(_rows[p]["FolderName"]) + " " + (names.TryGetValue(p, out string pn) ? pn : "")).Trim();
            return node;
        }

        private readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        /// <summary>
        /// Example: one partner gives 2 * 130 + 16 = 276.
        /// </summary>
        private static int UnitWidth(ChartNode n) => (n.Partners.Count + 1) * BoxW + n.Partners.Count * GapX;

        private static void Measure(ChartNode n)
        {
            foreach (ChartNode c in n.Children) Measure(c);
            // Example: two leaf children take 130 + 130 + 16 = 276. Width is the larger of this
            // and the couple's own width.
            int kids = n.Children.Sum(c => c.Width) + Math.Max(0, n.Children.Count - 1) * GapX;
            n.Width = Math.Max(UnitWidth(n), kids);
        }

        private static int Depth(ChartNode n) => n.Children.Count == 0 ? 0 : 1 + n.Children.Max(Depth);

        private void canvas_Paint(object sender, PaintEventArgs e)
        {
            // Boxes are rebuilt on each paint, so hit testing matches what was drawn last.
            _boxes.Clear();
            if (_root == null)
            {
                TextRenderer.DrawText(e.Graphics, Strings.Empty_Chart_Hint, Font, new Point(10, 10), Color.Gray);
                return;
            }
            // AutoScrollPosition is negative when scrolled; SelectAt removes the same offset to
            // get content coordinates.
            e.Graphics.TranslateTransform(canvas.AutoScrollPosition.X, canvas.AutoScrollPosition.Y);
            Draw(e.Graphics, _root, GapX, GapY / 2);
        }

        private void Draw(Graphics g, ChartNode n, int left, int top)
        {
            // Centres the person and partners within the subtree's width.
            int x = left + (n.Width - UnitWidth(n)) / 2;
            var own = new Rectangle(x, top, BoxW, BoxH);
            DrawBox(g, n.Id, n.Text, own);
            for (int i = 0; i < n.Partners.Count; i++)
            {
                var pr = new Rectangle(x + (i + 1) * (BoxW + GapX), top, BoxW, BoxH);
                g.DrawLine(Pens.DarkRed, pr.Left - GapX, top + BoxH / 2, pr.Left, top + BoxH / 2);
                DrawBox(g, n.Partners[i], _names.TryGetValue(n.Partners[i], out string pn) ? pn : "", pr);
            }
            int kidsWidth = n.Children.Sum(c => c.Width) + Math.Max(0, n.Children.Count - 1) * GapX;
            // The children block is centred too; each line starts from the middle of the couple.
            int cx = left + (n.Width - kidsWidth) / 2;
            int fromX = x + UnitWidth(n) / 2, fromY = top + BoxH;
            foreach (ChartNode c in n.Children)
            {
                int childTop = top + BoxH + GapY;
                g.DrawLine(Pens.Gray, fromX, fromY, cx + c.Width / 2, childTop);
                Draw(g, c, cx, childTop);
                cx += c.Width + GapX;
            }
        }

        private void DrawBox(Graphics g, int id, string text, Rectangle r)
        {
            _boxes[id] = r;
            g.FillRectangle(id == _selectedId ? Brushes.LightSkyBlue : Brushes.AliceBlue, r);
            g.DrawRectangle(Pens.SteelBlue, r);
            TextRenderer.DrawText(g, text, Font, r, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        private bool SelectAt(Point p)
        {
            p.Offset(-canvas.AutoScrollPosition.X, -canvas.AutoScrollPosition.Y);
            foreach (var b in _boxes)
                if (b.Value.Contains(p)) { SelectedFolderId = b.Key; return true; }
            return false;
        }

        /// <summary>Opens FormChartNodeDetail for the selected node in the given mode and redraws.</summary>
        public bool AddBranch(ChartNodeMode mode)
        {
            // Falls back to the root when no valid node is selected.
            int sel = _selectedId > 0 && _rows.ContainsKey(_selectedId) ? _selectedId : _rootId;
            if (!_rows.ContainsKey(sel)) return false;
            int parentOfSel = ParentOf(_rows[sel]);
            // The root has no parent inside the chart, so nothing can be inserted above it.
            if (mode == ChartNodeMode.InsertBranchUp && sel == _rootId) return false;
            int folderId = mode == ChartNodeMode.Update ? sel : 0;
            // Update edits sel in place; InsertBranchUp creates the new node under sel's parent;
            // the other modes create it under sel.
            int parentId = mode == ChartNodeMode.Update || mode == ChartNodeMode.InsertBranchUp ? parentOfSel : sel;
            using (var f = new FormChartNodeDetail(folderId, parentId, DocNodeData.ProjectId, mode, CurrentBranchType))
            {
                f.ShowDialog(this);
                if (!f.Succeed) return false;
                // A branch above takes the selected node as its child.
                if (mode == ChartNodeMode.InsertBranchUp)
                    Db.ExecuteNonQuery("update T_Folder set ParentFolder=@p where FolderId=@id", ("p", f.FolderId), ("id", sel));
                // The host tree mirrors only new folders; when inserting above, sel's tree node is
                // moved under the new one.
                if (mode != ChartNodeMode.Update) SyncHostTree(f.InsertedUnderFolderId, f.FolderId, mode == ChartNodeMode.InsertBranchUp ? sel : 0);
                _selectedId = f.FolderId;
            }
            RebuildFromHost();
            return true;
        }

        /// <summary>Links an existing person (FormPickPartner) as partner of the selected person.</summary>
        public bool LinkPartner()
        {
            // Needs a selected person other than the root.
            if (_selectedId <= 0 || _selectedId == _rootId) return false;
            using (var f = new FormPickPartner(DocNodeData.ProjectId, _selectedId))
            {
                if (f.ShowDialog(this) != DialogResult.OK || f.SelectedFolderId <= 0) return false;
                var union = new Dictionary<string, object>
                {
                    { "FolderName", "" }, { "FolderDesc", "" }, { "FolderDate", DateTime.Now }, { "FolderType", "union" },
                    { "ProjectId", DocNodeData.ProjectId }, { "ParentFolder", _selectedId }, { "PartnerFolderId", f.SelectedFolderId },
                };
                // The union row hangs under the selected person; the rebuild then draws the picked
                // partner beside them.
                BusinessClass.Instance.TableFolder.Insert(union, true);
            }
            RebuildFromHost();
            return true;
        }

        /// <summary>Mirrors a new person folder in the host's tree, under its parent's node.</summary>
        private void SyncHostTree(int parentId, int newId, int movedId)
        {
            TreeNode parent = FindTreeNode(_rootTreeNode, parentId);
            if (parent == null) return;
            DataRow row = Db.GetDataTable("select * from T_Folder where FolderId=@id", ("id", newId))?.Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null) return;
            string type = Convert.ToString(row["FolderType"]);
            var node = new TreeNode(Convert.ToString(row["FolderName"]))
            {
                Tag = new DocNodeData(newId, Convert.ToString(row["FolderName"]), 0, "folder", type, "", Convert.ToString(row["FolderDesc"])) { ModifiedDate = DateTime.Now },
                ImageKey = parent.ImageKey, SelectedImageKey = parent.SelectedImageKey, ContextMenuStrip = parent.ContextMenuStrip,
            };
            parent.Nodes.Add(node);
            // moved is only searched under parent; a movedId of 0 finds nothing.
            TreeNode moved = FindTreeNode(parent, movedId);
            if (moved != null && moved != parent) { moved.Remove(); node.Nodes.Add(moved); }
        }

        private static TreeNode FindTreeNode(TreeNode from, int id)
        {
            if (from == null || id <= 0) return null;
            // File nodes are skipped so that a file whose Id equals a folder id never matches.
            if (from.Tag is DocNodeData d && !(d is FileDocNodeData) && d.Id == id) return from;
            foreach (TreeNode c in from.Nodes)
            {
                TreeNode f = FindTreeNode(c, id);
                if (f != null) return f;
            }
            return null;
        }
    }
}
