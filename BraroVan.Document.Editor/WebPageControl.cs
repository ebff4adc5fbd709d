using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Viewer/editor of a web page node (.webtag/.xtag): the page is a set of tags (T_PageTag rows
    /// of the file, named by T_WebTag); the chosen tag is edited in an AddNewsPageControl, and Save
    /// writes the tag back and generates the page's .html from the page template.
    /// </summary>
    public class WebPageControl : UserControl, IEditorInterface
    {
        private readonly ToolStripComboBox boxTags = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly AddNewsPageControl editor = new AddNewsPageControl { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        private readonly WebPageTemplateConfig _config = new WebPageTemplateConfig();
        private DataTable _tags;

        public WebPageControl()
        {
            var bar = new ToolStrip();
            var butSave = new ToolStripButton(Strings.WebPage_Save);
            butSave.Click += (s, e) => SaveCurrentTag();
            var butTags = new ToolStripButton(Strings.WebPage_Tags);
            butTags.Click += (s, e) => { using (var f = new FormWebTag()) f.ShowDialog(this); Display(); };
            bar.Items.AddRange(new ToolStripItem[] { boxTags, butSave, butTags });
            boxTags.SelectedIndexChanged += (s, e) => SetCurrentTagtoContent();
            var status = new StatusStrip();
            status.Items.Add(statusLabel);
            Controls.Add(editor);
            Controls.Add(bar);
            Controls.Add(status);
            editor.CurrentWebPageControl = this;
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

        public ToolStripStatusLabel StatusLabel => statusLabel;

        /// <summary>The news editor of this page.</summary>
        public AddNewsPageControl GetEditor => editor;

        private string PagePath => DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath);

        private string ConfigPath(TreeNode node)
        {
            string path = node?.Tag is DocNodeData d && !string.IsNullOrEmpty(d.FilePath) ? DocNodeData.GetFullPath(d.FilePath) : PagePath;
            return Path.Combine(Path.GetDirectoryName(path) ?? "", "template.xml");
        }

        public void Display()
        {
            if (TreeNodeFileInfo == null) return;
            int fileId = TreeNodeFileInfo.Id;
            // A page gets one row per defined tag the first time it is shown.
            Db.ExecuteNonQuery("insert into T_PageTag (FileId, TagId, WebContent) select @f, TagId, '' from T_WebTag " +
                "where TagId not in (select TagId from T_PageTag where FileId=@f)", ("f", fileId));
            _tags = Db.GetDataTable("select p.PageTagId, p.TagId, p.WebContent, t.TagName from T_PageTag p " +
                "join T_WebTag t on t.TagId=p.TagId where p.FileId=@f order by t.TagNo", ("f", fileId));
            boxTags.Items.Clear();
            if (_tags == null) return;
            foreach (DataRow r in _tags.Rows) boxTags.Items.Add(Convert.ToString(r["TagName"]));
            editor.CurrentNode = DocNodeData.CurrentNode;
            editor.InitialControlTemplate();
            if (boxTags.Items.Count > 0) boxTags.SelectedIndex = 0;
            DocumentLoaded = true;
        }

        private DataRow CurrentTagRow => _tags != null && boxTags.SelectedIndex >= 0 ? _tags.Rows[boxTags.SelectedIndex] : null;

        /// <summary>Shows the selected tag's stored content in the editor.</summary>
        public void SetCurrentTagtoContent()
        {
            DataRow r = CurrentTagRow;
            if (r == null) return;
            editor.CleaarUp("");
            editor.SplitContent(Convert.ToString(r["WebContent"]));
        }

        /// <summary>Stores the editor's content in the selected tag and regenerates the page.</summary>
        public void SaveCurrentTag()
        {
            DataRow r = CurrentTagRow;
            if (r == null) return;
            string content = editor.Content;
            Db.ExecuteNonQuery("update T_PageTag set WebContent=@c where PageTagId=@id", ("c", content), ("id", r["PageTagId"]));
            r["WebContent"] = content;
            statusLabel.Text = GeneratePage();
        }

        /// <summary>Writes the page's .html: the page template with each {TagName} replaced by the tag's content.</summary>
        public string GeneratePage()
        {
            _config.Clear();
            _config.Load(ConfigPath(DocNodeData.CurrentNode));
            string tpl = _config.GetTemplateFullPath(_config.PageTemplateId);
            var sb = new StringBuilder(File.Exists(tpl) ? File.ReadAllText(tpl, Encoding.UTF8) : "");
            foreach (DataRow r in _tags.Rows)
            {
                if (sb.Length == 0) sb.Append(Convert.ToString(r["WebContent"]));
                else sb.Replace("{" + r["TagName"] + "}", Convert.ToString(r["WebContent"]));
            }
            string html = Path.ChangeExtension(PagePath, ".html");
            File.WriteAllText(html, sb.ToString(), Encoding.UTF8);
            return html;
        }

        /// <summary>
        /// Fills the box with the template files (.htm/.html) of the node's folder, after a
        /// "no template" entry, and selects the one stored for news content or news list.
        /// </summary>
        public void GetContentTemplate(TreeNode node, ComboBox box, bool content)
        {
            _config.Clear();
            _config.Load(ConfigPath(node));
            int selected = content ? _config.NewsContentTemplateId : _config.NewsListTemplateId;
            box.DisplayMember = "FileName";
            box.Items.Clear();
            box.Items.Add(new TemplateFile { FileId = 0, FileName = Strings.No_Template, FilePath = "" });
            int folderId = node?.Parent?.Tag is DocNodeData f ? f.Id : 0;
            DataTable dt = Db.GetDataTable("select FileId, FileName, FilePath from T_File where FolderId=@d and (FileExt='.htm' or FileExt='.html')", ("d", folderId));
            if (dt == null) return;
            foreach (DataRow r in dt.Rows)
            {
                var t = new TemplateFile { FileId = Convert.ToInt32(r["FileId"]), FileName = Convert.ToString(r["FileName"]), FilePath = DocNodeData.GetFullPath(Convert.ToString(r["FilePath"])) };
                box.Items.Add(t);
            }
            foreach (TemplateFile t in box.Items)
                if (t.FileId == selected) box.SelectedItem = t;
        }

        /// <summary>Stores the chosen news content and news list templates.</summary>
        public void SaveTemplateOptions(object contentTemplate, object listTemplate)
        {
            string path = ConfigPath(DocNodeData.CurrentNode);
            _config.Clear();
            _config.Load(path);
            if (contentTemplate is TemplateFile c) _config.NewsContentTemplateId = c.FileId;
            if (listTemplate is TemplateFile l) _config.NewsListTemplateId = l.FileId;
            _config.Save(path);
        }

        /// <summary>Stores one chosen template: news content when content is true, else news list.</summary>
        public void SaveTempToFile(object template, bool content)
        {
            if (content) SaveTemplateOptions(template, null);
            else SaveTemplateOptions(null, template);
        }

        /// <summary>
        /// Expands a menu template over the pages of parent: the part between {LOOP} and {END} is
        /// repeated per page with {URL}, {NAME}, {LINK}; {FIRST}/{MIDDLE}/{LAST} give the item's
        /// place; if the item holds {CURRENT}, the part after it is used for the current page.
        /// </summary>
        public string GenerateMainMenu(TreeNode root, TreeNode parent, TreeNode current, string model)
        {
            parent = parent ?? root;
            int loop = model.IndexOf(TempMenuTag.LOOP);
            int end = loop < 0 ? -1 : model.IndexOf(TempMenuTag.END, loop);
            if (parent == null || end < 0) return model;
            string item = model.Substring(loop + TempMenuTag.LOOP.Length, end - loop - TempMenuTag.LOOP.Length);
            var pages = new List<TreeNode>();
            foreach (TreeNode n in parent.Nodes)
                if (n.Tag is FileDocNodeData) pages.Add(n);
            var sb = new StringBuilder(model.Substring(0, loop));
            for (int i = 0; i < pages.Count; i++)
            {
                string s = item;
                int cur = s.IndexOf(TempMenuTag.CURRENT);
                if (cur >= 0)
                    s = pages[i] == current ? s.Substring(cur + TempMenuTag.CURRENT.Length) : s.Substring(0, cur);
                string url = Path.GetFileNameWithoutExtension(((FileDocNodeData)pages[i].Tag).FilePath) + ".html";
                string name = pages[i].Text;
                sb.Append(s.Replace(TempMenuTag.FIRST, i == 0 ? "first" : "")
                    .Replace(TempMenuTag.LAST, i == pages.Count - 1 ? "last" : "")
                    .Replace(TempMenuTag.MIDDLE, i > 0 && i < pages.Count - 1 ? "middle" : "")
                    .Replace(TempMenuTag.URL, url).Replace(TempMenuTag.NAME, name)
                    .Replace(TempMenuTag.LINK, "<a href=\"" + url + "\">" + name + "</a>"));
            }
            sb.Append(model.Substring(end + TempMenuTag.END.Length));
            return sb.ToString();
        }

        /// <summary>
        /// Writes the "current position" tag of page pageId: the position template with {0}
        /// folder name, {1} page name, {2} folder description, {3} page description.
        /// </summary>
        public void UpdateCurPositionString(string curPosTag, string curPosTemp, string folderName, string pageName,
            string folderDesc, string pageDesc, int pageId)
        {
            if (string.IsNullOrEmpty(curPosTag)) return;
            string text = (curPosTemp ?? "").Replace("{0}", folderName).Replace("{1}", pageName)
                .Replace("{2}", folderDesc).Replace("{3}", pageDesc);
            Db.ExecuteNonQuery("update T_PageTag set WebContent=@c where FileId=@f and TagId in (select TagId from T_WebTag where TagName=@t)",
                ("c", text), ("f", pageId), ("t", curPosTag));
        }

        /// <summary>Copies the page's tags to a copied page.</summary>
        public void Copy(int m_newId, int m_oldId)
        {
            Db.ExecuteNonQuery("insert into T_PageTag (FileId, TagId, WebContent, Description) select @n, TagId, WebContent, Description " +
                "from T_PageTag where FileId=@o", ("n", m_newId), ("o", m_oldId));
            Db.ExecuteNonQuery("insert into T_WebPage (FileId, PageName, TempName, Description) select @n, PageName, TempName, Description " +
                "from T_WebPage where FileId=@o", ("n", m_newId), ("o", m_oldId));
        }
    }
}
