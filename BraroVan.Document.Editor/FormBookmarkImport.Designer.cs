namespace BraroVan.Document.Editor;

partial class FormBookmarkImport
{
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label lblSource;
    private System.Windows.Forms.ComboBox cmbSource;
    private System.Windows.Forms.Button btnBrowse;
    private System.Windows.Forms.TextBox txtPath;
    private System.Windows.Forms.Button btnLoad;
    private System.Windows.Forms.Label lblPreview;
    private System.Windows.Forms.TreeView tree;
    private System.Windows.Forms.Label lblStatus;
    private System.Windows.Forms.Button btnImport;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.FolderBrowserDialog folderDialog;

    private void InitializeComponent()
    {
        this.lblSource = new System.Windows.Forms.Label();
        this.cmbSource = new System.Windows.Forms.ComboBox();
        this.btnBrowse = new System.Windows.Forms.Button();
        this.txtPath = new System.Windows.Forms.TextBox();
        this.btnLoad = new System.Windows.Forms.Button();
        this.tree = new System.Windows.Forms.TreeView();
        this.lblPreview = new System.Windows.Forms.Label();
        this.lblStatus = new System.Windows.Forms.Label();
        this.btnImport = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
        this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
        this.SuspendLayout();

        // --- lblSource
        this.lblSource.AutoSize = true;
        this.lblSource.Location = new System.Drawing.Point(14, 14);

        // --- cmbSource
        this.cmbSource.Location = new System.Drawing.Point(14, 34);
        this.cmbSource.Size = new System.Drawing.Size(280, 23);
        this.cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbSource.SelectedIndexChanged += new System.EventHandler(this.cmbSource_SelectedIndexChanged);

        // --- btnBrowse
        this.btnBrowse.Location = new System.Drawing.Point(300, 33);
        this.btnBrowse.Size = new System.Drawing.Size(86, 26);
        this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

        // --- txtPath
        this.txtPath.Location = new System.Drawing.Point(14, 66);
        this.txtPath.Size = new System.Drawing.Size(372, 23);

        // --- btnLoad
        this.btnLoad.Location = new System.Drawing.Point(392, 65);
        this.btnLoad.Size = new System.Drawing.Size(86, 26);
        this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);

        // --- tree
        this.tree.Location = new System.Drawing.Point(14, 122);
        this.tree.Size = new System.Drawing.Size(464, 330);
        this.tree.CheckBoxes = true;
        this.tree.HideSelection = false;
        this.tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterCheck);

        // --- lblPreview
        this.lblPreview.AutoSize = true;
        this.lblPreview.Location = new System.Drawing.Point(14, 102);

        // --- lblStatus
        this.lblStatus.AutoSize = false;
        this.lblStatus.Location = new System.Drawing.Point(14, 462);
        this.lblStatus.Size = new System.Drawing.Size(464, 38);
        this.lblStatus.ForeColor = System.Drawing.Color.DimGray;
        this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        // --- btnImport
        this.btnImport.Location = new System.Drawing.Point(298, 510);
        this.btnImport.Size = new System.Drawing.Size(90, 30);
        this.btnImport.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnImport.Click += new System.EventHandler(this.btnImport_Click);

        // --- btnCancel
        this.btnCancel.Location = new System.Drawing.Point(392, 510);
        this.btnCancel.Size = new System.Drawing.Size(86, 30);
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

        // --- openFileDialog
        this.openFileDialog.Filter = "Bookmark files|*.html;*.htm;Bookmarks|All files|*.*";

        // --- form
        this.AcceptButton = this.btnImport;
        this.CancelButton = this.btnCancel;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(496, 552);
        this.Controls.Add(this.lblSource);
        this.Controls.Add(this.cmbSource);
        this.Controls.Add(this.btnBrowse);
        this.Controls.Add(this.txtPath);
        this.Controls.Add(this.btnLoad);
        this.Controls.Add(this.lblPreview);
        this.Controls.Add(this.tree);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.btnImport);
        this.Controls.Add(this.btnCancel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FormBookmarkImport";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Import browser bookmarks";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
