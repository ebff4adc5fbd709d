namespace BraroVan.Document.Editor
{
    partial class TextEditorControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.butFont = new System.Windows.Forms.ToolStripButton();
            this.toolStripFontBig = new System.Windows.Forms.ToolStripButton();
            this.toolStripFontSmall = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripFinder = new System.Windows.Forms.ToolStripButton();
            this.toolStripWordWrap = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.butSave = new System.Windows.Forms.ToolStripButton();
            this.butSaveDb = new System.Windows.Forms.ToolStripButton();
            this.labLocation = new System.Windows.Forms.ToolStripLabel();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cutToolStripMenuItemCut = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butFont,
            this.toolStripFontBig,
            this.toolStripFontSmall,
            this.toolStripSeparator1,
            this.toolStripFinder,
            this.toolStripWordWrap,
            this.toolStripSeparator2,
            this.butSave,
            this.butSaveDb,
            this.labLocation});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(585, 25);
            this.toolStrip1.TabIndex = 29;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // butFont
            // 
            this.butFont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butFont.Image = Properties.Resources.font;
            this.butFont.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butFont.Name = "butFont";
            this.butFont.Size = new System.Drawing.Size(23, 22);
            this.butFont.Text = "改变字体";
            this.butFont.Click += new System.EventHandler(this.butFont_Click);
            // 
            // toolStripFontBig
            // 
            this.toolStripFontBig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFontBig.Image = Properties.Resources.FontBig;
            this.toolStripFontBig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFontBig.Name = "toolStripFontBig";
            this.toolStripFontBig.Size = new System.Drawing.Size(23, 22);
            this.toolStripFontBig.Text = "字号变大";
            this.toolStripFontBig.Click += new System.EventHandler(this.toolStripFontBig_Click);
            // 
            // toolStripFontSmall
            // 
            this.toolStripFontSmall.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFontSmall.Image = Properties.Resources.FontSmall;
            this.toolStripFontSmall.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFontSmall.Name = "toolStripFontSmall";
            this.toolStripFontSmall.Size = new System.Drawing.Size(23, 22);
            this.toolStripFontSmall.Text = "字号变小";
            this.toolStripFontSmall.Click += new System.EventHandler(this.toolStripFontSmall_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripFinder
            // 
            this.toolStripFinder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFinder.Image = Properties.Resources.finder;
            this.toolStripFinder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFinder.Name = "toolStripFinder";
            this.toolStripFinder.Size = new System.Drawing.Size(23, 22);
            this.toolStripFinder.Text = "查询";
            this.toolStripFinder.Click += new System.EventHandler(this.toolStripFinder_Click);
            // 
            // toolStripWordWrap
            // 
            this.toolStripWordWrap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripWordWrap.Image = Properties.Resources.fit;
            this.toolStripWordWrap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripWordWrap.Name = "toolStripWordWrap";
            this.toolStripWordWrap.Size = new System.Drawing.Size(23, 22);
            this.toolStripWordWrap.Text = "自动换行 (Word Wrap)";
            this.toolStripWordWrap.Click += new System.EventHandler(this.toolStripWordWrap_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // butSave
            // 
            this.butSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butSave.Image = Properties.Resources.save;
            this.butSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butSave.Name = "butSave";
            this.butSave.Size = new System.Drawing.Size(23, 22);
            this.butSave.Text = "保存";
            this.butSave.ToolTipText = "同时保存到本地硬盘";
            this.butSave.Click += new System.EventHandler(this.butSave_Click);
            // 
            // butSaveDb
            // 
            this.butSaveDb.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butSaveDb.Image = Properties.Resources.save;
            this.butSaveDb.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butSaveDb.Name = "butSaveDb";
            this.butSaveDb.Size = new System.Drawing.Size(23, 22);
            this.butSaveDb.Text = "保存到数据库";
            this.butSaveDb.Click += new System.EventHandler(this.butSaveDb_Click);
            // 
            // labLocation
            // 
            this.labLocation.AutoSize = false;
            this.labLocation.Name = "labLocation";
            this.labLocation.Size = new System.Drawing.Size(200, 22);
            this.labLocation.Text = "1,1";
            // 
            // textBox1
            // 
            this.textBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textBox1.Location = new System.Drawing.Point(0, 25);
            this.textBox1.MaxLength = 3276700;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(585, 238);
            this.textBox1.TabIndex = 30;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.MouseCaptureChanged += new System.EventHandler(this.textBox1_MouseCaptureChanged);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItemCut,
            this.copyToolStripMenuItemCopy,
            this.pasteToolStripMenuItemPaste,
            this.deleteToolStripMenuItemDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(143, 92);
            // 
            // cutToolStripMenuItemCut
            // 
            this.cutToolStripMenuItemCut.Image = Properties.Resources.cut;
            this.cutToolStripMenuItemCut.Name = "cutToolStripMenuItemCut";
            this.cutToolStripMenuItemCut.Size = new System.Drawing.Size(142, 22);
            this.cutToolStripMenuItemCut.Text = "剪除 (Cut)";
            this.cutToolStripMenuItemCut.ToolTipText = "剪除 (Cut)";
            this.cutToolStripMenuItemCut.Click += new System.EventHandler(this.cutToolStripMenuItemCut_Click);
            // 
            // copyToolStripMenuItemCopy
            // 
            this.copyToolStripMenuItemCopy.Image = Properties.Resources.copy;
            this.copyToolStripMenuItemCopy.Name = "copyToolStripMenuItemCopy";
            this.copyToolStripMenuItemCopy.Size = new System.Drawing.Size(142, 22);
            this.copyToolStripMenuItemCopy.Text = "复制 (Copy)";
            this.copyToolStripMenuItemCopy.ToolTipText = "复制 (Copy)";
            this.copyToolStripMenuItemCopy.Click += new System.EventHandler(this.copyToolStripMenuItemCopy_Click);
            // 
            // pasteToolStripMenuItemPaste
            // 
            this.pasteToolStripMenuItemPaste.Image = Properties.Resources.paste;
            this.pasteToolStripMenuItemPaste.Name = "pasteToolStripMenuItemPaste";
            this.pasteToolStripMenuItemPaste.Size = new System.Drawing.Size(142, 22);
            this.pasteToolStripMenuItemPaste.Text = "粘贴 (Paste)";
            this.pasteToolStripMenuItemPaste.ToolTipText = "粘贴 (Paste)";
            this.pasteToolStripMenuItemPaste.Click += new System.EventHandler(this.pasteToolStripMenuItemPaste_Click);
            // 
            // deleteToolStripMenuItemDelete
            // 
            this.deleteToolStripMenuItemDelete.Image = Properties.Resources.delete1;
            this.deleteToolStripMenuItemDelete.Name = "deleteToolStripMenuItemDelete";
            this.deleteToolStripMenuItemDelete.Size = new System.Drawing.Size(142, 22);
            this.deleteToolStripMenuItemDelete.Text = "删除 (Delete)";
            this.deleteToolStripMenuItemDelete.ToolTipText = "删除 (Delete)";
            this.deleteToolStripMenuItemDelete.Click += new System.EventHandler(this.deleteToolStripMenuItemDelete_Click);
            // 
            // TextEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "TextEditorControl";
            this.Size = new System.Drawing.Size(585, 263);
            this.Load += new System.EventHandler(this.TextEditorControl_Load);
            this.Resize += new System.EventHandler(this.TextEditorControl_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton butSave;
        private System.Windows.Forms.ToolStripButton butSaveDb;
        private System.Windows.Forms.ToolStripLabel labLocation;
        private System.Windows.Forms.ToolStripButton butFont;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.Windows.Forms.ToolStripButton toolStripWordWrap;
        private System.Windows.Forms.ToolStripButton toolStripFontBig;
        private System.Windows.Forms.ToolStripButton toolStripFontSmall;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ToolStripButton toolStripFinder;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItemCut;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItemPaste;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItemDelete;
    }
}
