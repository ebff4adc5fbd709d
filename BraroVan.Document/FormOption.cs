/*
 * Edits two settings: the document root folder and the user-interface language. On load the folder
 * box is filled from Editor.DocNodeData.DocRootFolder; OK checks or creates the directory, writes
 * it back to DocRootFolder and then persists it through PluginPaths, while GetLocalRootPathFile
 * reads the persisted value the other way. The language list is filled from
 * LocalizationService.SupportedLanguages in array order, so a combo index maps straight to an
 * array entry. A language change applies at once through LocalizationService.ChangeLanguage, and
 * _languageBound plus detaching the handler during the fill keep loading from triggering it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using BelmeTra.Common;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// 系統參數設定表單
    /// </summary>
    public class FormOption : Form
    {
        /// <summary>
        /// Stays false until the language list has been filled, and the change handler ignores
        /// events until then.
        /// </summary>
        private bool _languageBound;
        private IContainer components = null;
        private Label label1;
        private Button butFolder;
        private TextBox txtFolder;
        private Label labFolder;
        private TextBox txtDoc;
        private Button butCancel;
        private Button butOk;
        private Label labLanguage;
        private ComboBox cmbLanguage;

        /// <summary>
        /// 建構子
        /// </summary>
        public FormOption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 選擇根目錄的路徑
        /// </summary>
        private void butFolder_Click(object sender, EventArgs e)
        {
            // The using block disposes the folder dialog however it is closed.
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                folderDialog.Description = Strings.Folder_SelectRootDescription;
                // Starting from the computer root lets the user browse every drive; SelectedPath
                // then picks the folder shown first.
                folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                // Browsing starts at the current entry, or at the process working directory when
                // the box is empty.
                if (txtFolder.Text != "")
                {
                    folderDialog.SelectedPath = txtFolder.Text;
                }
                else
                {
                    folderDialog.SelectedPath = System.Environment.CurrentDirectory;
                }
                //是否顯示新增資料夾按鈕
                folderDialog.ShowNewFolderButton = true;
                //b.調用ShowDialog方法來顯示該對話框，該方法的返回值就是用戶在對話框中的選擇
                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    // Cancelling the browse leaves the text box unchanged.
                    txtFolder.Text = folderDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// 儲存根目錄路徑
        /// </summary>
        private void butOk_Click(object sender, EventArgs e)
        {
            // A blank entry clears the root in memory, then returns without saving, showing a
            // message or closing.
            if (string.IsNullOrWhiteSpace(txtFolder.Text))
            {
                Editor.DocNodeData.DocRootFolder = "";
                return;
            }
            else
            {
                if (Directory.Exists(txtFolder.Text) == false)
                {
                    // Only a missing path is created; an existing directory is accepted as typed.
                    int result = BelmeTra.Common.CommonUtility.CreateNewDirectory(txtFolder.Text); // 建立新目錄
                    // A negative result keeps the previous root and leaves the dialog open.
                    if (result < 0)
                    {
                        MessageBox.Show(Strings.Folder_InvalidName_Message,
                                        Strings.Folder_InvalidName_Title);
                        return;
                    }
                }
                // The path is stored exactly as entered, without being normalized or made
                // absolute.
                Editor.DocNodeData.DocRootFolder = txtFolder.Text; //記錄根目錄
            }
            // This runs after DocRootFolder is assigned because SaveLocalRootPathFile reads the
            // path from there.
            SaveLocalRootPathFile();
            MessageBox.Show(Strings.SaveSuccess_Message,
                            Strings.SaveSuccess_Title, MessageBoxButtons.OK);
            // The form closes only after the user dismisses the success message.
            this.Close();
        }

        /// <summary>
        /// 離開表單
        /// </summary>
        private void butCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 取得本機根目錄路徑
        /// </summary>
        public void GetLocalRootPathFile()
        {
            // Reads back the value written by SaveLocalRootPathFile, so the two form a save and
            // restore pair through PluginPaths.
            string root = PluginPaths.UserDataRoot;
            // A blank stored value leaves the current root unchanged.
            if (string.IsNullOrWhiteSpace(root) == false)
            {
                Editor.DocNodeData.DocRootFolder = root; // 記錄根目錄
            }
        }

        /// <summary>
        /// 儲存本機根目錄路徑
        /// </summary>
        private void SaveLocalRootPathFile()
        {
            // Persists whatever DocRootFolder holds at call time, which is why butOk_Click assigns
            // it first.
            PluginPaths.SetUserDataRoot(Editor.DocNodeData.DocRootFolder);
        }

        private void FormOption_Load(object sender, EventArgs e)
        {
            this.txtDoc.Text = Strings.Notes_RootFolder;
            // The box shows the in-memory root, so a root cleared by a blank OK appears empty here
            // even if a saved value exists.
            this.txtFolder.Text = Editor.DocNodeData.DocRootFolder;
            // The language list is filled last, after both text boxes are set.
            BindLanguageDropdown();
        }

        /// <summary>填充語言下拉選單，並選取目前語言</summary>
        private void BindLanguageDropdown()
        {
            // Guards against being called before InitializeComponent has created the combo.
            if (cmbLanguage == null) return;
            // The handler is detached while refilling, so clearing the items and setting
            // SelectedIndex cannot switch the language.
            cmbLanguage.SelectedIndexChanged -= cmbLanguage_SelectedIndexChanged;
            cmbLanguage.Items.Clear();
            // Falls back to the first entry when no supported language matches.
            int selectedIndex = 0;
            // The null fallback keeps StartsWith below from being called on a null string.
            var current = LocalizationService.CurrentLanguage ?? string.Empty;
            for (int i = 0; i < LocalizationService.SupportedLanguages.Length; i++)
            {
                var lang = LocalizationService.SupportedLanguages[i];
                // Items are added in array order, so item i and SupportedLanguages[i] always name
                // the same language.
                cmbLanguage.Items.Add(lang.DisplayName);
                // The prefix test lets a regional culture select its base entry, for example
                // current "zh-TW" matches an entry "zh". When several entries match, the last one
                // in the list wins.
                if (string.Equals(current, lang.CultureName, StringComparison.OrdinalIgnoreCase) ||
                    current.StartsWith(lang.CultureName, StringComparison.OrdinalIgnoreCase))
                    selectedIndex = i;
            }
            // With no supported languages the list stays empty and no index is set.
            if (cmbLanguage.Items.Count > 0)
                cmbLanguage.SelectedIndex = selectedIndex;
            // The flag is set before the handler is reattached, so the first real user change is
            // honoured.
            _languageBound = true;
            cmbLanguage.SelectedIndexChanged += cmbLanguage_SelectedIndexChanged;
        }

        /// <summary>語言選單變更時立即套用語言</summary>
        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_languageBound) return;
            // The index maps to SupportedLanguages because BindLanguageDropdown added the items in
            // the same order.
            int idx = cmbLanguage.SelectedIndex;
            // Index -1 means nothing is selected.
            if (idx < 0 || idx >= LocalizationService.SupportedLanguages.Length) return;
            string cultureName = LocalizationService.SupportedLanguages[idx].CultureName;
            // Picking the language that is already active does nothing, which avoids a needless
            // reapply.
            if (string.Equals(cultureName, LocalizationService.CurrentLanguage, StringComparison.OrdinalIgnoreCase))
                return;
            // The form itself is passed along with the culture name.
            LocalizationService.ChangeLanguage(cultureName, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cmbLanguage gets no SelectedIndexChanged handler here; BindLanguageDropdown attaches it
        /// after filling the list, so it is absent until the form has loaded.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormOption));
            this.label1 = new Label();
            this.txtFolder = new TextBox();
            this.labFolder = new Label();
            this.butFolder = new Button();
            this.txtDoc = new TextBox();
            this.butCancel = new Button();
            this.butOk = new Button();
            this.labLanguage = new Label();
            this.cmbLanguage = new ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("SimSun", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = SystemColors.ActiveCaption;
            this.label1.Location = new Point(86, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(189, 19);
            this.label1.TabIndex = 0;
            resources.ApplyResources(this.label1, "label1");
            // 
            // txtFolder
            // 
            this.txtFolder.ImeMode = ImeMode.On;
            this.txtFolder.Location = new Point(88, 75);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new Size(353, 20);
            this.txtFolder.TabIndex = 12;
            // 
            // labFolder
            // 
            this.labFolder.AutoSize = true;
            this.labFolder.Location = new Point(15, 78);
            this.labFolder.Name = "labFolder";
            this.labFolder.Size = new Size(67, 13);
            this.labFolder.TabIndex = 11;
            resources.ApplyResources(this.labFolder, "labFolder");
            // 
            // butFolder
            // 
            this.butFolder.Image = Resources.openfolder;
            this.butFolder.Location = new Point(447, 75);
            this.butFolder.Name = "butFolder";
            this.butFolder.Size = new Size(28, 23);
            this.butFolder.TabIndex = 13;
            this.butFolder.Text = "...";
            this.butFolder.UseVisualStyleBackColor = true;
            this.butFolder.Click += new EventHandler(this.butFolder_Click);
            // 
            // txtDoc
            // 
            this.txtDoc.Location = new Point(88, 117);
            this.txtDoc.Multiline = true;
            this.txtDoc.Name = "txtDoc";
            this.txtDoc.ReadOnly = true;
            this.txtDoc.ScrollBars = ScrollBars.Both;
            this.txtDoc.Size = new Size(353, 94);
            this.txtDoc.TabIndex = 15;
            // 
            // butCancel
            // 
            this.butCancel.Location = new Point(366, 256);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new Size(75, 23);
            this.butCancel.TabIndex = 17;
            resources.ApplyResources(this.butCancel, "butCancel");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new EventHandler(this.butCancel_Click);
            // 
            // butOk
            // 
            this.butOk.Location = new Point(88, 256);
            this.butOk.Name = "butOk";
            this.butOk.Size = new Size(75, 23);
            this.butOk.TabIndex = 16;
            resources.ApplyResources(this.butOk, "butOk");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new EventHandler(this.butOk_Click);
            // 
            // labLanguage
            // 
            this.labLanguage.AutoSize = true;
            this.labLanguage.Location = new Point(15, 224);
            this.labLanguage.Name = "labLanguage";
            this.labLanguage.Size = new Size(67, 13);
            this.labLanguage.TabIndex = 18;
            resources.ApplyResources(this.labLanguage, "labLanguage");
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Location = new Point(88, 221);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new Size(180, 21);
            this.cmbLanguage.TabIndex = 19;
            // 
            // FormOption
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(491, 301);
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.labLanguage);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.txtDoc);
            this.Controls.Add(this.butFolder);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.labFolder);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormOption";
            this.StartPosition = FormStartPosition.CenterParent;
            resources.ApplyResources(this, "$this");
            this.Load += new EventHandler(this.FormOption_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
