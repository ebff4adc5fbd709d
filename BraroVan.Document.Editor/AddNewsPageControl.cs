/*
 * The control edits one or more news entries for a tree node and renders them into HTML from a
 * content template and a menu (list) template chosen in two combo boxes. The first tab holds the
 * main title and body editor, and each further tab holds another editor added on demand. The
 * Content getter fills the template once per tab and joins the results with SepModel. SplitContent
 * reverses this: it splits on SepModel and reads the text between paired marker comments back into
 * the editors. CurrentWebPageControl and CurrentNode must be set before InitialControlTemplate,
 * Content, adding tabs or changing a template selection, since all of these call into them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// 类别新闻内容模型 control
    /// </summary>
    public class AddNewsPageControl : UserControl
    {
        private WebPageTemplateConfig _template = new WebPageTemplateConfig();
        /// <summary>
        /// Split on commas from a resource; GetTabPageTitle indexes entries 0 to 9, so at least ten
        /// entries are needed for tab numbers up to 99.
        /// </summary>
        string[] m_ModelNum = Strings.ModelOrdinals.Split(',');		//模型序数数组

        /// <summary>
        /// 类别新闻 默认构造函数
        /// </summary>
        public AddNewsPageControl()
        {
            InitializeComponent();
            // Each marker is written in pairs around a generated section so SplitContent can find
            // that section again; content built with other marker values cannot be split back.
            SepTitle = "<!--$TITLE$-->";
            SepList = "<!--$LIST$-->";
            SepCategory = "<!--$CATEGORY$-->";
            SepDetail = "<!--$DETAIL$-->";
            ListTag = "{LIST}";
            CategoryTag = "{CATEGORY}";
            DetailTag = "{DETAIL}";
            TitleTag = "{TITLE}";
            // Extra tabs get the names Key_2, Key_3 and so on; EnableTitle removes tabs by these
            // names.
            KeyTemp = "Key_{0}";	//页签KEY值的模版
            SepModel = "<!--$MOREMODEL-->";
            // Filled by GetModelStrings and read only by SplitContent.
            m_modelList = new List<string>();
        }
        /// <summary>
        /// 模型之间分隔符
        /// </summary>
        public string SepModel { get; set; }
        /// <summary>
        /// 新闻标题标识
        /// </summary>
        public string TitleTag { get; set; }
        /// <summary>
        /// 主菜单标记
        /// </summary>
        public string ListTag { get; set; }
        /// <summary>
        /// 模型数量
        /// </summary>
        public int ModelCount { get; set; }
        /// <summary>
        /// 新闻正文标记
        /// </summary>
        public string DetailTag { get; set; }
        /// <summary>
        /// 当前栏目标记
        /// </summary>
        public string CategoryTag { get; set; }

        /// <summary>
        /// 当前选中树节点
        /// </summary>
        public TreeNode CurrentNode { get; set; }
        /// <summary>
        /// 当前网页编辑控件
        /// </summary>
        public WebPageControl CurrentWebPageControl { get; set; }
        private void butCancel_Click(object sender, EventArgs e)
        {

            Succeed = false;
        }

        /// <summary>
        /// 类别新闻名称
        /// </summary>
        public string FolderName { get; set; }
        private void butOK_Click(object sender, EventArgs e)
        {
            Succeed = true;
        }
        /// <summary>
        /// 新闻标题
        /// </summary>
        public string NewsTitle
        {

            get
            {
                return contentEditorControl1.Title;
            }
            set { contentEditorControl1.Title = value; }
        }

        /// <summary>
        /// 新闻正文
        /// </summary>
        public string NewsContent
        {
            get
            {
                return contentEditorControl1.Content;
            }
            set
            {
                contentEditorControl1.Content = value;
            }
        }

        /// <summary>
        /// 使能内容模型和菜单模型
        /// </summary>
        public bool EnableContentTemp
        {

            set
            {
                boxContent.Enabled = value;
                boxList.Enabled = value;
            }
        }
        /// <summary>
        /// 允许输入新闻标题
        /// </summary>

        public bool EnableTitle
        {
            set
            {
                contentEditorControl1.EnableTitle = value;

                //清空多余页面
                if (!value)
                {
                    // Turning the title off removes tabs named Key_2 up to Key_N, where N is the
                    // tab count before removal. The designer tab is named tabPage2, matches no key
                    // and stays; with three tabs, Key_2 and Key_3 are removed.
                    int m_num = tabControl2.TabPages.Count;
                    for (int i = 2; i <= m_num; i++)
                    {
                        tabControl2.TabPages.RemoveByKey(string.Format(KeyTemp, i));
                    }
                }
            }
        }
        /// <summary>
        /// 获取新闻编辑控件
        /// </summary>
        public ContentEditorControl GetEditor
        {

            get
            {
                return contentEditorControl1;
            }
        }
        /// <summary>
        /// 模型选择
        /// </summary>
        public object TemplateSelection
        {

            get
            {
                return boxContent.SelectedItem;
            }
            set { boxContent.SelectedItem = value; }
        }
        /// <summary>
        /// 菜单模型选择
        /// </summary>
        public object ListTemplateSelection
        {

            get
            {
                return boxList.SelectedItem;
            }
            set { boxList.SelectedItem = value; }
        }

        /// <summary>
        /// 是否操作成功
        /// </summary>
        public bool Succeed { get; set; }
        /// <summary>
        /// 清空
        /// </summary>
        public void CleaarUp(string m_newtitle)
        {

            // Only the first editor is reset; editors on extra tabs keep their text.
            contentEditorControl1.Title = m_newtitle;
            contentEditorControl1.Content = "";
        }
        private void chkReplace_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 初始化模型控件
        /// </summary>
        public void InitialControlTemplate()
        {
            if (CurrentWebPageControl != null)
            {
                // The last argument picks the list to fill: true for content templates into
                // boxContent, false for menu templates into boxList. Filling may raise the
                // SelectedIndexChanged handlers, which also use CurrentWebPageControl.
                CurrentWebPageControl.GetContentTemplate(CurrentNode, boxContent, true);
                CurrentWebPageControl.GetContentTemplate(CurrentNode, boxList, false);
            }
            if (contentEditorControl1 != null && CurrentWebPageControl != null)
            {
                CurrentWebPageControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tabControl2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // The main editor shares the page control and its status label, like editors
                // created in AddMoreControlTab.
                contentEditorControl1.CurrentWebPageControl = CurrentWebPageControl;
                contentEditorControl1.StatusBar = CurrentWebPageControl.StatusLabel;
                contentEditorControl1.Dock = DockStyle.Fill;
                contentEditorControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
        }

        private void AddNewsPageControl_Load(object sender, EventArgs e)
        {
            // Places the tab control just below the template group box.
            tabControl2.Location = new System.Drawing.Point(4, 62);
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// 新闻正文
        /// </summary>
        public string Content
        {

            get
            {
                // Example: the main editor plus two filled extra tabs gives "A" + SepModel + "B" +
                // SepModel + "C". An extra tab whose GenerateContent result is empty is skipped.
                // The first tab's result is used even when it is empty.
                try
                {
                    //读取内容模型
                    string m_txt = File.ReadAllText((boxContent.SelectedItem as TemplateFile).FilePath, Encoding.UTF8);

                    //检查是否多内容模型		
                    string m_string = GenerateContent(contentEditorControl1, m_txt);
                    if (tabControl2.TabPages.Count > 1)
                    {
                        string m_result = "";
                        for (int i = 1; i < tabControl2.TabPages.Count; i++)
                        {
                            // Relies on each extra tab holding its editor as its first child,
                            // which AddMoreControlTab ensures.
                            ContentEditorControl m_content = tabControl2.TabPages[i].Controls[0] as ContentEditorControl;	//一级内容模型
                            m_result = GenerateContent(m_content, m_txt);
                            if (!string.IsNullOrEmpty(m_result))
                            {
                                m_string += SepModel + m_result;
                            }
                        }
                    }
                    // Template choices are saved only when the selected content template is not
                    // the first entry.
                    if (boxContent.SelectedIndex > 0)
                    {
                        CurrentWebPageControl.SaveTemplateOptions(boxContent.SelectedItem, boxList.SelectedItem);
                    }
                    return m_string;
                }
                catch (Exception)
                {
                    // Any failure, such as no selected template (a null cast result) or an
                    // unreadable file, falls back to the raw body of the main editor without any
                    // template.
                    return NewsContent;
                }
            }
        }

        /// <summary>
        /// 根据编辑框内容产生内容模型
        /// </summary>
        string GenerateContent(ContentEditorControl m_contentControl, string m_txt)
        {
            // A tab needs both a title and a body after trimming; otherwise it contributes an
            // empty string.
            if (string.IsNullOrEmpty(m_contentControl.Title.Trim()) || string.IsNullOrEmpty(m_contentControl.Content.Trim()))
            {
                return "";
            }
            // The menu is built only when ListTag occurs after the first character of the
            // template.
            if (m_txt.IndexOf(ListTag) > 0)
            {
                // The menu template path goes through DocNodeData.GetFullPath, while the content
                // template path is read as it is stored.
                string m_menuModel = File.ReadAllText(DocNodeData.GetFullPath((boxList.SelectedItem as TemplateFile).FilePath), Encoding.UTF8);
                string m_menuHtml = CurrentWebPageControl.GenerateMainMenu(CurrentNode, CurrentNode.Parent, CurrentNode, m_menuModel);
                // Replace substitutes every occurrence, and each one is wrapped in its own SepList
                // pair.
                m_txt = m_txt.Replace(ListTag, SepList + m_menuHtml + SepList);
            }

            if (m_txt.IndexOf(TitleTag) >= 0)
            {
                // Title and body are wrapped in marker pairs; GetContentWithinTag later reads the
                // text between the first pair.
                m_txt = m_txt.Replace(TitleTag, SepTitle + m_contentControl.Title + SepTitle);
            }
            if (m_txt.IndexOf(DetailTag) >= 0)
            {
                m_txt = m_txt.Replace(DetailTag, SepDetail + m_contentControl.Content + SepDetail);
            }
            return m_txt;
        }
        /// <summary>
        /// 获取模型集合的所有模型字符串
        /// </summary>		
        void GetModelStrings(string m_str)
        {
            // The function calls itself on the remainder after each separator and appends to
            // m_modelList without clearing it. "a" + SepModel + "b" gives ["a","b"], a trailing
            // separator adds an empty last entry, and text without a separator gives one entry.
            int m_index = m_str.IndexOf(SepModel);
            if (m_index >= 0)
            {
                m_modelList.Add(m_str.Substring(0, m_index));
                m_str = m_str.Substring(m_index + SepModel.Length);
                GetModelStrings(m_str);
            }
            else
            {
                m_modelList.Add(m_str);
            }
        }
        List<string> m_modelList;
        /// <summary>
        /// 分隔字符串设置标题和正文
        /// </summary>
        public void SplitContent(string m_str)
        {

            // Clearing first keeps segments from a previous call from being added again.
            m_modelList.Clear();
            GetModelStrings(m_str);
            int i = 0;
            foreach (string s in m_modelList)
            {
                if (i == 0)
                {
                    // The first segment fills the main editor. If it has no SepDetail pair, the
                    // body is empty and the whole segment becomes the body below.
                    NewsContent = GetContentWithinTag(s, SepDetail);
                    // A title is read only when SepTitle appears after position 0.
                    if (s.IndexOf(SepTitle) > 0)
                    {
                        NewsTitle = GetContentWithinTag(s, SepTitle);
                    }

                    if (NewsContent == "")
                    {
                        NewsContent = s;
                    }
                }
                else
                {
                    // Each later segment gets a newly appended tab; tabs already present are not
                    // removed first.
                    ContentEditorControl m_newControl = AddMoreControlTab();
                    m_newControl.Content = GetContentWithinTag(s, SepDetail);
                    if (s.IndexOf(SepTitle) > 0)
                    {
                        m_newControl.Title = GetContentWithinTag(s, SepTitle);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// 获取标签内的内容
        /// </summary>
        string GetContentWithinTag(string m_str, string m_sep)
        {

            // Returns the text between the first and second occurrences of the marker. For "x" +
            // SepDetail + "body" + SepDetail + "y" it returns "body". If either occurrence is
            // missing, it returns an empty string.
            int m_index = m_str.IndexOf(m_sep);
            if (m_index < 0)
            {
                return "";
            }
            int n = m_str.IndexOf(m_sep, m_index + m_sep.Length);
            if (n < 0)
            {
                return "";
            }

            return m_str.Substring(m_index + m_sep.Length, n - m_index - m_sep.Length);

        }


        /// <summary>
        /// 新闻标题标识
        /// </summary>
        public string SepTitle { get; set; }

        /// <summary>
        /// 菜单标题标识
        /// </summary>
        public string SepList { get; set; }

        /// <summary>
        /// 快捷方向标识
        /// </summary>
        public string SepCategory { get; set; }

        /// <summary>
        /// 新闻正文标识
        /// </summary>
        public string SepDetail { get; set; }

        private void boxContent_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, for example while the list is being cleared, is ignored. true
            // writes a content template and false a menu template.
            if (boxContent.SelectedItem != null)
            {
                CurrentWebPageControl.SaveTempToFile(boxContent.SelectedItem, true);
            }
        }

        private void boxList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (boxList.SelectedItem != null)
            {
                CurrentWebPageControl.SaveTempToFile(boxList.SelectedItem, false);
            }
        }
        /// <summary>
        /// 页签KEY值的模版
        /// </summary>
        public string KeyTemp { get; set; }
        private void butAddMoreContent_Click(object sender, EventArgs e)
        {

            // Limits tabs to 99, the highest number GetTabPageTitle can name.
            if (tabControl2.TabPages.Count >= 99)
            {
                return;
            }
            AddMoreControlTab();
        }

        /// <summary>
        /// 添加包含编辑控件的tab
        /// </summary>
        ContentEditorControl AddMoreControlTab()
        {

            // ModelCount becomes the 1-based position of the new tab, so its key and caption
            // match: with one tab present, the new tab is number 2 and is named Key_2.
            ModelCount = tabControl2.TabPages.Count + 1;
            TabPage m_TabPage = new TabPage(GetTabPageTitle());
            m_TabPage.Name = String.Format(KeyTemp, ModelCount);
            tabControl2.TabPages.Add(m_TabPage);
            ContentEditorControl m_editControl = new ContentEditorControl();
            m_TabPage.Controls.Add(m_editControl);
            m_editControl.Dock = DockStyle.Fill;
            m_editControl.CurrentWebPageControl = CurrentWebPageControl;
            m_editControl.StatusBar = CurrentWebPageControl.StatusLabel;
            // The new tab is selected so the user can edit it straight away.
            tabControl2.SelectedTab = m_TabPage;
            return m_editControl;
        }
        /// <summary>
        /// 获取页面签的标题
        /// </summary>
        private string GetTabPageTitle()
        {

            // The caption is built from m_ModelNum by number n. For 1 to 10 it uses entry n-1. For
            // 11 to 19 it uses entry 9 then entry n%10-1, so 15 uses entries 9 and 4. For
            // multiples of ten up to 90 it uses entry n/10-1 then entry 9, so 30 uses 2 and 9.
            // Other values below 100 use n/10-1, 9 and n%10-1, so 47 uses 3, 9 and 6.
            string m_sfo = Strings.Module_NumberFormat;
            string m_result = "";
            if (ModelCount < 11)
            {
                m_result = m_ModelNum[ModelCount - 1];
            }
            else if (ModelCount < 20)
            {
                m_result = m_ModelNum[9] + m_ModelNum[ModelCount % 10 - 1];
            }
            else if (ModelCount < 100)
            {
                if (ModelCount % 10 == 0)
                {
                    m_result = m_ModelNum[ModelCount / 10 - 1] + m_ModelNum[9];
                }
                else
                {
                    m_result = m_ModelNum[ModelCount / 10 - 1] + m_ModelNum[9] + m_ModelNum[ModelCount % 10 - 1];
                }
            }
            else
            {
                // From 100 up, the caption is empty and the format string is not applied.
                return "";
            }
            return string.Format(m_sfo, m_result);
        }

        private IContainer components = null;
        private GroupBox grpNews;
        private Button butAddMoreContent;
        private Label label7;
        private ComboBox boxContent;
        private TabControl tabControl2;
        private TabPage tabPage2;
        private ContentEditorControl contentEditorControl1;
        private Label label1;
        private ComboBox boxList;

        /// <summary>
        /// Disposes the designer component container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also wires the combo SelectedIndexChanged handlers, the add-tab
        /// button Click and the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddNewsPageControl));
            this.grpNews = new GroupBox();
            this.label1 = new Label();
            this.boxList = new ComboBox();
            this.butAddMoreContent = new Button();
            this.label7 = new Label();
            this.boxContent = new ComboBox();
            this.tabControl2 = new TabControl();
            this.tabPage2 = new TabPage();
            this.contentEditorControl1 = new ContentEditorControl();
            this.grpNews.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpNews
            // 
            this.grpNews.Controls.Add(this.label1);
            this.grpNews.Controls.Add(this.boxList);
            this.grpNews.Controls.Add(this.butAddMoreContent);
            this.grpNews.Controls.Add(this.label7);
            this.grpNews.Controls.Add(this.boxContent);
            this.grpNews.Location = new Point(4, 3);
            this.grpNews.Margin = new Padding(4, 3, 4, 3);
            this.grpNews.Name = "grpNews";
            this.grpNews.Padding = new Padding(4, 3, 4, 3);
            this.grpNews.Size = new Size(618, 53);
            this.grpNews.TabIndex = 71;
            this.grpNews.TabStop = false;
            resources.ApplyResources(this.grpNews, "grpNews");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(288, 25);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(55, 15);
            this.label1.TabIndex = 63;
            resources.ApplyResources(this.label1, "label1");
            // 
            // boxList
            // 
            this.boxList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.boxList.FormattingEnabled = true;
            this.boxList.Location = new Point(359, 23);
            this.boxList.Margin = new Padding(4, 3, 4, 3);
            this.boxList.Name = "boxList";
            this.boxList.Size = new Size(137, 23);
            this.boxList.TabIndex = 64;
            this.boxList.SelectedIndexChanged += new EventHandler(this.boxList_SelectedIndexChanged);
            // 
            // butAddMoreContent
            // 
            this.butAddMoreContent.Location = new Point(504, 22);
            this.butAddMoreContent.Margin = new Padding(4, 3, 4, 3);
            this.butAddMoreContent.Name = "butAddMoreContent";
            this.butAddMoreContent.Size = new Size(107, 24);
            this.butAddMoreContent.TabIndex = 62;
            resources.ApplyResources(this.butAddMoreContent, "butAddMoreContent");
            this.butAddMoreContent.UseVisualStyleBackColor = true;
            this.butAddMoreContent.Click += new EventHandler(this.butAddMoreContent_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 25);
            this.label7.Margin = new Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(55, 15);
            this.label7.TabIndex = 59;
            resources.ApplyResources(this.label7, "label7");
            // 
            // boxContent
            // 
            this.boxContent.DropDownStyle = ComboBoxStyle.DropDownList;
            this.boxContent.FormattingEnabled = true;
            this.boxContent.Location = new Point(83, 20);
            this.boxContent.Margin = new Padding(4, 3, 4, 3);
            this.boxContent.Name = "boxContent";
            this.boxContent.Size = new Size(198, 23);
            this.boxContent.TabIndex = 60;
            this.boxContent.SelectedIndexChanged += new EventHandler(this.boxContent_SelectedIndexChanged);
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPage2);
            this.tabControl2.Dock = DockStyle.Bottom;
            this.tabControl2.Location = new Point(0, 63);
            this.tabControl2.Margin = new Padding(4, 3, 4, 3);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new Size(695, 378);
            this.tabControl2.TabIndex = 66;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.contentEditorControl1);
            this.tabPage2.Location = new Point(4, 24);
            this.tabPage2.Margin = new Padding(4, 3, 4, 3);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(4, 3, 4, 3);
            this.tabPage2.Size = new Size(687, 350);
            this.tabPage2.TabIndex = 0;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // contentEditorControl1
            // 
            this.contentEditorControl1.AutoSize = true;
            this.contentEditorControl1.Content = "";
            this.contentEditorControl1.CurrentWebPageControl = null;
            this.contentEditorControl1.Dock = DockStyle.Fill;
            this.contentEditorControl1.Location = new Point(4, 3);
            this.contentEditorControl1.Margin = new Padding(5, 3, 5, 3);
            this.contentEditorControl1.Name = "contentEditorControl1";
            this.contentEditorControl1.Size = new Size(679, 344);
            this.contentEditorControl1.StatusBar = null;
            this.contentEditorControl1.TabIndex = 0;
            this.contentEditorControl1.Title = "";
            // 
            // AddNewsPageControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grpNews);
            this.Controls.Add(this.tabControl2);
            this.Margin = new Padding(4, 3, 4, 3);
            this.Name = "AddNewsPageControl";
            this.Size = new Size(695, 441);
            this.Load += new EventHandler(this.AddNewsPageControl_Load);
            this.grpNews.ResumeLayout(false);
            this.grpNews.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
