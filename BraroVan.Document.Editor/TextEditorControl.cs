/*
 * Hosts a multi-line text box under a toolbar and context menu, and connects it to the editor and
 * search contracts. Display loads the node's file as UTF-8 into the box. Each text change then
 * sets HasChanged, which enables the save button, and caret moves refresh the row/column label.
 * The control writes nothing to storage itself: both save buttons check the shared expiry flag and
 * then pass the current text to the SaveToDisk or SaveToDb delegate the host has set. The search
 * dialog calls back into Search to find and select text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Text;

namespace BraroVan.Document.Editor
{
    public partial class TextEditorControl : UserControl, IEditorInterface, SearchableBrowser
    {
        /// <summary>
        /// 属性
        /// </summary>
        public SaveTextToFile? SaveToDisk { get; set; }          //返回保存到磁盘中的请求
        /// <summary>
        /// Called by the database save button with this control and the full text; when left null,
        /// that button does nothing after the expiry check.
        /// </summary>
        public SaveTextToFile? SaveToDb { get; set; }  //返回保存到数据的请求
        public FileDocNodeData? TreeNodeFileInfo { get; set; }
        public EditorControlClass? EditorInfo { get; set; }
        public TextEditorControl()
        {
            InitializeComponent();
        }
        public void Create()
        {
            return;
        }
        public void Close()
        {
            return;
        }

        #region IEditorInterface 成员

        public void Copy(int m_newId, int m_oldId)
        {
            return;
        }
        public void Display()
        {
            // Nothing loads when no node is attached. An empty path, or a read that fails with an
            // I/O or access error, shows the same not-found message and leaves the box's text
            // unchanged.
            if (TreeNodeFileInfo != null)
            {
                //先从文件中读据
                if (!string.IsNullOrEmpty(TreeNodeFileInfo.FilePath))
                {
                    try
                    {
                        this.textBox1.Text = File.ReadAllText(DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath),Encoding.UTF8);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        MessageBox.Show("该文件不存在", "停止", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("该文件不存在", "停止", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                //取消编辑栏选定的内容
                this.textBox1.SelectedText = "";
            }
        }
        public bool LoadControl
        {
            get { return true; }
        }

        public string TextContent
        {
            get
            {
                return this.textBox1.Text;
            }
            set
            {
                this.textBox1.Text = value;
            }
        }

        /// <summary>
        /// Always reports loaded, and assignments are ignored.
        /// </summary>
        public bool DocumentLoaded { get { return true; } set { } }
        public void Play()
        {
            return;
        }
        public void Stop()
        {
            return;
        }
        /// <summary>
        /// Set by every text change, including assignments made in code that change the text;
        /// nothing in this control clears it.
        /// </summary>
        public bool HasChanged
        {
            get;
            set;
        }
        #endregion
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            //显示位置
            showLocation();
            this.HasChanged = true;
            EnableSaveButton();
        }

        /// <summary>
        /// Copies HasChanged onto the disk save button only; the database save button is not tied
        /// to it.
        /// </summary>
        public void EnableSaveButton()
        {
            this.butSave.Enabled = this.HasChanged;
        }

        /// <summary>
        /// The column is one-based from the start of the caret's line. Example: caret at index 12
        /// on line index 1, which starts at index 10, gives m_Line 1 and m_Number 12-10+1 = 3,
        /// shown as 行2 列3.
        /// </summary>
        private void showLocation()
        {
            int m_Start = this.textBox1.SelectionStart;
            int m_Line = this.textBox1.GetLineFromCharIndex(m_Start);
            int m_Number = m_Start - this.textBox1.GetFirstCharIndexFromLine(m_Line)+1;
            this.labLocation.Text = "行" + (m_Line + 1).ToString() + " 列" + m_Number.ToString();
        }

        public string MissingInstalledMessage
        {
            get { return ""; }
        }

        /// <summary>
        /// Disables the save button at load; the first text change turns it on through
        /// EnableSaveButton.
        /// </summary>
        private void TextEditorControl_Load(object sender, EventArgs e)
        {
            showLocation();
            // Places the box just below the 25-pixel toolbar; Resize repeats the same placement so
            // the box keeps filling the rest of the height.
            this.textBox1.Top = 28;
            this.textBox1.Height = this.Height - 28;
            //保存按钮为不可用
            this.butSave.Enabled = false;
        }

        public string EditorText
        {
            get
            {
                return this.textBox1.Text;
            }
        }

        private void TextEditorControl_Resize(object sender, EventArgs e)
        {
            this.textBox1.Top = 28;
            this.textBox1.Height = this.Height - 28;
        }

        private void butFont_Click(object sender, EventArgs e)
        {
            fontDialog1.ShowColor = true;
            fontDialog1.ShowApply = true;
            fontDialog1.Font = textBox1.Font;

            fontDialog1.MinSize = 6;
            fontDialog1.MaxSize = 96;

            fontDialog1.Apply += new EventHandler(fontDialog1_Apply);

            // Apply can change the box's font and colour while the dialog is still open, so the
            // originals are kept and restored on Cancel.
            Font oldFont = this.textBox1.Font;
            Color oldColor = this.textBox1.ForeColor;
            if (fontDialog1.ShowDialog() == DialogResult.OK)
            {
                // OK reuses the Apply handler, so both paths set the font, colour and location
                // label the same way.
                fontDialog1_Apply(fontDialog1, null);
            }
            else
            {
                textBox1.Font = oldFont;
                textBox1.ForeColor = oldColor;
            }
        }

        void fontDialog1_Apply(object sender, EventArgs e)
        {
            this.textBox1.Font = fontDialog1.Font;
            this.textBox1.ForeColor = fontDialog1.Color;
            this.showLocation();
        }

        private void butWrap_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            this.textBox1.WordWrap = !this.textBox1.WordWrap;
        }

        private void textBox1_MouseCaptureChanged(object sender, EventArgs e)
        {
            showLocation();
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            showLocation();
        }

        /// <summary>
        /// A set expiry flag blocks saving and shows its message instead; otherwise the text goes
        /// to the host's delegate, if one is set.
        /// </summary>
        private void butSave_Click(object sender, EventArgs e)
        {
            if (DocNodeData.IsExpired)
            {
                DocNodeData.DisplayExpiredMessage();
                return;
            }

            if (this.SaveToDisk != null)
            {
                this.SaveToDisk(this, this.textBox1.Text);
            }
        }

        private void butSaveDb_Click(object sender, EventArgs e)
        {
            if (DocNodeData.IsExpired)
            {
                DocNodeData.DisplayExpiredMessage();
                return;
            }

            if (this.SaveToDb != null)
            {

                this.SaveToDb(this, this.textBox1.Text);
            }

        }
        private void toolStripWordWrap_Click(object sender, EventArgs e)
        {
            this.textBox1.WordWrap = !this.textBox1.WordWrap;
        }

        private void toolStripFontBig_Click(object sender, EventArgs e)
        {
            // Steps by one point, e.g. 9 becomes 10. A step that would go past 100 is refused and
            // the font stays as it is.
            float fSize = this.textBox1.Font.Size + 1;
            if (fSize > 100)
                return;
            this.textBox1.Font = new Font(this.textBox1.Font.FontFamily, fSize);
        }

        private void toolStripFontSmall_Click(object sender, EventArgs e)
        {
            // Counterpart of the enlarge step, with a floor of 6 that matches the font dialog's
            // minimum: 7 goes to 6, and 6 stays at 6.
            float fSize = this.textBox1.Font.Size - 1;
            if (fSize < 6)
                return;
            this.textBox1.Font = new Font(this.textBox1.Font.FontFamily, fSize);
        }

        #region SearchableBrowser 成员

        /// <summary>
        /// Splits the query on spaces, commas and semicolons and looks for each piece in the whole
        /// text, from the start when forward and from the end otherwise, selecting each hit.
        /// Without matchWholeWord, the first piece found ends the loop with true. With it, every
        /// piece is tried and the result follows the last one, so "alpha beta" returns false when
        /// beta is missing, even though alpha was selected.
        /// </summary>
        public bool Search(string text, bool forward, bool matchWholeWord, bool matchCase)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            string[] words = text.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            int[] found = new int[words.Length];
            bool foundall = false;
            int n = 0;

            foreach (string word in words)
            {
                found[n] = -1;

                if (forward)
                {
                    if (!matchCase)
                    {
                        found[n] = this.textBox1.Text.IndexOf(word, 0, StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        found[n] = this.textBox1.Text.IndexOf(word, 0);
                    }
                }
                else
                {
                    if (matchCase)
                        found[n] = this.textBox1.Text.LastIndexOf(word);
                    else
                        found[n] = this.textBox1.Text.LastIndexOf(word, StringComparison.CurrentCultureIgnoreCase);
                }

                if (found[n] >= 0)
                {
                    this.textBox1.Select(found[n], word.Length);

                    foundall = true;

                    if (matchWholeWord == false)
                        break;
                }
                else
                    foundall = false;

                n++;
            }

            return foundall;
        }
        #endregion

        private void toolStripFinder_Click(object sender, EventArgs e)
        {
            // Modal dialog that receives this control as its SearchableBrowser and is disposed
            // when it closes.
            using (SearchDialog f = new SearchDialog(this))
            {
                f.ShowDialog(this);
            }

        }

        /// <summary>
        /// Cut is a clipboard copy followed by replacing the selection with nothing.
        /// </summary>
        private void cutToolStripMenuItemCut_Click(object sender, EventArgs e)
        {
            this.textBox1.Copy();
            this.textBox1.SelectedText = "";
        }

        private void copyToolStripMenuItemCopy_Click(object sender, EventArgs e)
        {
            this.textBox1.Copy();
        }

        private void deleteToolStripMenuItemDelete_Click(object sender, EventArgs e)
        {
            this.textBox1.SelectedText = "";
        }

        private void pasteToolStripMenuItemPaste_Click(object sender, EventArgs e)
        {
            this.textBox1.Paste();
        }
    }
}
