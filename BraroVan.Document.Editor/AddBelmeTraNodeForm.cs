/*
 * Collects a title and description for a new BelmeTra photo uploader and turns them into a tree
 * node. A caller can pre-fill the boxes through the CurrentNode setter, show the dialog, and check
 * Succeed after it closes. Reading CurrentNode then rebuilds the node's Tag, text and icons from
 * whatever the boxes hold at that moment. The OK button keeps the dialog open while the title is
 * blank. The getter still substitutes a default name when it is read without passing that check.
 */
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor;

/// <summary>
/// Dialog for adding a new BelmeTra photo uploader
/// </summary>
public class AddBelmeTraNodeForm : Form, IFormEditor
{
    /// <summary>
    /// Holds the node given to the setter, or one the getter creates lazily; every read of the
    /// getter changes this same instance and returns it.
    /// </summary>
    private TreeNode? _node;
    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label lblTitle = null!;
    private System.Windows.Forms.TextBox txtTitle = null!;
    private System.Windows.Forms.Label lblDescription = null!;
    private System.Windows.Forms.TextBox txtDescription = null!;
    private System.Windows.Forms.Label lblHint = null!;
    private System.Windows.Forms.Button btnOk = null!;
    private System.Windows.Forms.Button btnCancel = null!;

    public AddBelmeTraNodeForm()
    {
        InitializeComponent();
        Text = Strings.BelmeTra_NewNode_Title;
        lblTitle.Text = Strings.BelmeTra_NewNode_TitlePrompt;
        lblDescription.Text = Strings.BelmeTra_NewNode_DescriptionPrompt;
        lblHint.Text = Strings.BelmeTra_NewNode_Hint;
        btnOk.Text = Strings.BelmeTra_NewNode_OK;
        btnCancel.Text = Strings.BelmeTra_Cancel;
    }

    public int ProjectId { get; set; }
    public int ParentId { get; set; }
    public bool Succeed { get; set; }

    /// <summary>
    /// Both confirmations return true without prompting, and DeleteNode leaves the node untouched.
    /// </summary>
    public bool DeleteConfirm(TreeNode node) => true;
    public bool DeleteFromDiskConfirm(TreeNode node) => true;
    public void DeleteNode(TreeNode node)
    {
    }

    /// <summary>
    /// Builds the tree node from the entered title and description.
    /// </summary>
    public TreeNode? CurrentNode
    {
        // Each read replaces the Tag with new data built from the current text boxes. For example,
        // a title of "  Trip  " becomes "Trip" with file name "Trip.ol", while a blank title uses
        // the default-name string plus ".ol".
        get
        {
            _node ??= new TreeNode();

            var title = string.IsNullOrWhiteSpace(txtTitle.Text)
                ? Strings.BelmeTra_NewNode_DefaultName
                : txtTitle.Text.Trim();
            var description = txtDescription.Text?.Trim() ?? string.Empty;
            var fileName = title + ".ol";

            var docData = new FileDocNodeData(
                0, title, 0, "file", "disk",
                fileName,
                description)
            {
                FileExt = ".ol",
                ImageKey = "ol",
                EditStatus = "new"
            };
            // The timestamp is taken on every read, so two reads of CurrentNode give two different
            // modified dates.
            docData.ModifiedDate = DateTime.Now;

            _node.Tag = docData;
            _node.Text = title;
            _node.ToolTipText = description;
            _node.ImageKey = "ol";
            _node.SelectedImageKey = "ol";

            return _node;
        }
        set
        {
            _node = value;
            // A null node clears both boxes and resets Succeed, so an earlier acceptance is not
            // carried into the next use.
            if (_node == null)
            {
                txtTitle.Text = string.Empty;
                txtDescription.Text = string.Empty;
                Succeed = false;
                return;
            }

            // If the Tag is not DocNodeData, the boxes keep whatever text they already had.
            if (_node.Tag is DocNodeData docData)
            {
                // A name stored with the ".ol" that the getter adds shows without it.
                txtTitle.Text = docData.FileName?.EndsWith(".ol", StringComparison.OrdinalIgnoreCase) == true
                    ? docData.FileName.Substring(0, docData.FileName.Length - 3) : docData.FileName;
                txtDescription.Text = docData.Description;
            }
        }
    }

    /// <summary>
    /// btnOk's DialogResult is OK, so clicking it closes the form unless the handler sets None. A
    /// blank title therefore keeps the dialog open and leaves Succeed unchanged.
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(txtTitle.Text))
        {
            MessageBox.Show(Strings.BelmeTra_NewNode_TitleRequired, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            DialogResult = DialogResult.None;
            txtTitle.Focus();
            return;
        }
        Succeed = true;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        Succeed = false;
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
    /// AcceptButton sends Enter through btnOk_Click, so the blank-title check also applies to
    /// keyboard acceptance. The constructor runs after this and overwrites the literal Text with
    /// the localized title.
    /// </summary>
    private void InitializeComponent()
    {
        lblTitle = new Label();
        txtTitle = new TextBox();
        lblDescription = new Label();
        txtDescription = new TextBox();
        lblHint = new Label();
        btnOk = new Button();
        btnCancel = new Button();
        SuspendLayout();

        lblTitle.Location = new Point(14, 16);
        lblTitle.AutoSize = true;

        txtTitle.Location = new Point(14, 36);
        txtTitle.Size = new Size(420, 23);

        lblDescription.Location = new Point(14, 70);
        lblDescription.AutoSize = true;

        txtDescription.Location = new Point(14, 90);
        txtDescription.Size = new Size(420, 72);
        txtDescription.Multiline = true;
        txtDescription.ScrollBars = ScrollBars.Vertical;

        lblHint.Location = new Point(14, 170);
        lblHint.Size = new Size(420, 32);
        lblHint.AutoSize = false;
        lblHint.ForeColor = Color.DimGray;

        btnOk.Location = new Point(258, 212);
        btnOk.Size = new Size(86, 30);
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Click += btnOk_Click;

        btnCancel.Location = new Point(350, 212);
        btnCancel.Size = new Size(86, 30);
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Click += btnCancel_Click;

        AcceptButton = btnOk;
        CancelButton = btnCancel;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(450, 256);
        Controls.Add(lblTitle);
        Controls.Add(txtTitle);
        Controls.Add(lblDescription);
        Controls.Add(txtDescription);
        Controls.Add(lblHint);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AddBelmeTraNodeForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "New BelmeTra photo uploader";
        ResumeLayout(false);
        PerformLayout();
    }
}
