/*
 * Prompts for a new album's title and optional description, which the caller reads back trimmed
 * after the dialog closes with OK. OK is refused while the title is blank. No existing album is
 * loaded, so the dialog always starts empty.
 */
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor;

/// <summary>
/// Lightweight prompt for collecting a new album's title (and optional description).
/// </summary>
public class AlbumPickerForm : Form
{
    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label lblTitle = null!;
    private System.Windows.Forms.TextBox txtTitle = null!;
    private System.Windows.Forms.Label lblDescription = null!;
    private System.Windows.Forms.TextBox txtDescription = null!;
    private System.Windows.Forms.Button btnOk = null!;
    private System.Windows.Forms.Button btnCancel = null!;

    public string AlbumTitle => txtTitle.Text.Trim();
    public string AlbumDescription => txtDescription.Text.Trim();

    public AlbumPickerForm()
    {
        InitializeComponent();
        Text = Strings.BelmeTra_NewAlbum_Title;
        lblTitle.Text = Strings.BelmeTra_NewAlbum_Prompt;
        // The description caption is set to empty, so the description box shows no label of its
        // own.
        lblDescription.Text = "";
        btnOk.Text = "OK";
        btnCancel.Text = Strings.BelmeTra_Cancel;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(txtTitle.Text))
        {
            // Setting None stops btnOk's OK result from closing the form. The warning reuses the
            // prompt text rather than a separate message.
            DialogResult = DialogResult.None;
            MessageBox.Show(Strings.BelmeTra_NewAlbum_Prompt, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txtTitle.Focus();
            return;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblTitle = new Label();
        txtTitle = new TextBox();
        lblDescription = new Label();
        txtDescription = new TextBox();
        btnOk = new Button();
        btnCancel = new Button();
        SuspendLayout();

        lblTitle.Location = new Point(12, 14);
        lblTitle.AutoSize = true;

        txtTitle.Location = new Point(12, 32);
        txtTitle.Size = new Size(360, 22);

        lblDescription.Location = new Point(12, 64);
        lblDescription.AutoSize = true;

        txtDescription.Location = new Point(12, 82);
        txtDescription.Size = new Size(360, 60);
        txtDescription.Multiline = true;

        btnOk.Location = new Point(204, 158);
        btnOk.Size = new Size(80, 28);
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Click += btnOk_Click;

        btnCancel.Location = new Point(292, 158);
        btnCancel.Size = new Size(80, 28);
        btnCancel.DialogResult = DialogResult.Cancel;

        AcceptButton = btnOk;
        CancelButton = btnCancel;
        ClientSize = new Size(384, 198);
        Controls.Add(lblTitle);
        Controls.Add(txtTitle);
        Controls.Add(lblDescription);
        Controls.Add(txtDescription);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AlbumPickerForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Create album";
        ResumeLayout(false);
        PerformLayout();
    }
}
