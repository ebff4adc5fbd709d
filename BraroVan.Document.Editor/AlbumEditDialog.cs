/*
 * Shows one dialog in two modes, chosen by whether an Album is passed in. With an album, it copies
 * the album's id, title and description in and relabels the dialog for renaming. Without one, it
 * starts empty. After OK, the caller reads the trimmed AlbumTitle and AlbumDescription, and OK
 * cannot close the dialog while the title is blank.
 */
using BraroVan.Document.Editor.Properties;
using BelmeTra.Common.Models;

namespace BraroVan.Document.Editor;

/// <summary>
/// Modal dialog that creates a new or edits an existing <see cref="Album"/>.
/// Returns DialogResult.OK with the entered Title / Description, otherwise Cancel.
/// </summary>
public class AlbumEditDialog : Form
{
    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label lblTitle = null!;
    private System.Windows.Forms.TextBox txtTitle = null!;
    private System.Windows.Forms.Label lblDescription = null!;
    private System.Windows.Forms.TextBox txtDescription = null!;
    private System.Windows.Forms.Button btnOk = null!;
    private System.Windows.Forms.Button btnCancel = null!;

    /// <summary>
    /// Both values are trimmed again on each read from the live text boxes, so they reflect any
    /// edits up to the moment they are read.
    /// </summary>
    public string AlbumTitle => txtTitle.Text.Trim();
    public string AlbumDescription => txtDescription.Text.Trim();

    /// <summary>Album id of the album being edited, or null for a brand-new album.</summary>
    public string? AlbumId { get; }

    public AlbumEditDialog(Album? existing)
    {
        InitializeComponent();

        // In new-album mode AlbumId is never assigned and stays null, which is how callers can
        // tell creation from editing.
        if (existing == null)
        {
            Text = Strings.BelmeTra_NewAlbum_Title;
            btnOk.Text = Strings.BelmeTra_NewNode_OK;
        }
        else
        {
            AlbumId = existing.AlbumId;
            Text = Strings.BelmeTra_Album_Rename;
            btnOk.Text = Strings.BelmeTra_Album_Save;
            txtTitle.Text = existing.Title ?? string.Empty;
            txtDescription.Text = existing.Description ?? string.Empty;
        }

        lblTitle.Text = Strings.BelmeTra_NewNode_TitlePrompt;
        lblDescription.Text = Strings.BelmeTra_NewNode_DescriptionPrompt;
        btnCancel.Text = Strings.BelmeTra_Cancel;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(txtTitle.Text))
        {
            MessageBox.Show(Strings.BelmeTra_NewNode_TitleRequired, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Setting None overrides the OK result that btnOk would otherwise apply, so the form
            // stays open and focus returns to the empty title.
            DialogResult = DialogResult.None;
            txtTitle.Focus();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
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

        lblTitle.Location = new Point(14, 14);
        lblTitle.AutoSize = true;

        txtTitle.Location = new Point(14, 34);
        txtTitle.Size = new Size(380, 23);

        lblDescription.Location = new Point(14, 66);
        lblDescription.AutoSize = true;

        txtDescription.Location = new Point(14, 86);
        txtDescription.Size = new Size(380, 84);
        txtDescription.Multiline = true;
        txtDescription.ScrollBars = ScrollBars.Vertical;

        btnOk.Location = new Point(220, 184);
        btnOk.Size = new Size(86, 30);
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Click += btnOk_Click;

        btnCancel.Location = new Point(312, 184);
        btnCancel.Size = new Size(82, 30);
        btnCancel.DialogResult = DialogResult.Cancel;

        AcceptButton = btnOk;
        CancelButton = btnCancel;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(408, 228);
        Controls.Add(lblTitle);
        Controls.Add(txtTitle);
        Controls.Add(lblDescription);
        Controls.Add(txtDescription);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AlbumEditDialog";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Album";
        ResumeLayout(false);
        PerformLayout();
    }
}
