/*
 * Lets the user mark an album private or public and shows the given public URL only while public
 * is selected. The radio buttons drive ApplyUrlVisibility through CheckedChanged. Result is filled
 * only when OK is clicked, so a cancel or close leaves it null.
 */
using BraroVan.Document.Editor.Properties;
using BelmeTra.Common.Models;

namespace BraroVan.Document.Editor;

/// <summary>
/// Modal that lets the user toggle whether an album is public. Switching to public
/// shows the public URL (read-only) with a copy button. Switching back to private
/// hides it.
/// </summary>
public class AlbumShareDialog : Form
{
    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label lblHeader = null!;
    private System.Windows.Forms.RadioButton radPrivate = null!;
    private System.Windows.Forms.RadioButton radPublic = null!;
    private System.Windows.Forms.Label lblUrl = null!;
    private System.Windows.Forms.TextBox txtUrl = null!;
    private System.Windows.Forms.Button btnCopy = null!;
    private System.Windows.Forms.Button btnOk = null!;
    private System.Windows.Forms.Button btnCancel = null!;

    /// <summary>
    /// A null URL argument is stored as empty, so the URL box and Copy button have nothing to show
    /// or copy.
    /// </summary>
    private readonly string _publicUrlIfPublic;

    /// <summary>Final sharing settings chosen by the user. Null if cancelled.</summary>
    public SharingSettings? Result { get; private set; }

    public AlbumShareDialog(Album album, SharingSettings? current, string publicUrlIfPublic)
    {
        InitializeComponent();
        _publicUrlIfPublic = publicUrlIfPublic ?? string.Empty;

        Text = Strings.BelmeTra_AlbumShare_Title;
        // The header falls back from title to album id to an empty string, so a null album or an
        // album with no title still formats.
        lblHeader.Text = string.Format(Strings.BelmeTra_AlbumShare_Header_Format, album?.Title ?? album?.AlbumId ?? "");
        radPrivate.Text = Strings.BelmeTra_AlbumShare_Private;
        radPublic.Text = Strings.BelmeTra_AlbumShare_Public;
        lblUrl.Text = Strings.BelmeTra_AlbumShare_UrlLabel;
        btnCopy.Text = Strings.BelmeTra_AlbumShare_Copy;
        btnOk.Text = Strings.BelmeTra_Album_Save;
        btnCancel.Text = Strings.BelmeTra_Cancel;

        // Null settings count as private. The explicit call afterwards brings the URL row in line
        // with the starting choice, whatever CheckedChanged events fired while the radios were
        // set.
        var isPublic = current?.IsPublic ?? false;
        radPrivate.Checked = !isPublic;
        radPublic.Checked = isPublic;
        ApplyUrlVisibility();
    }

    private void Visibility_CheckedChanged(object? sender, EventArgs e)
    {
        ApplyUrlVisibility();
    }

    private void ApplyUrlVisibility()
    {
        var isPublic = radPublic.Checked;
        lblUrl.Visible = isPublic;
        txtUrl.Visible = isPublic;
        btnCopy.Visible = isPublic;
        // Clearing the box when private means a hidden URL never lingers. Selecting all when
        // public readies it for manual copying.
        txtUrl.Text = isPublic ? _publicUrlIfPublic : string.Empty;
        if (isPublic)
        {
            txtUrl.SelectAll();
        }
    }

    private void btnCopy_Click(object? sender, EventArgs e)
    {
        try
        {
            // An empty URL copies nothing, and any exception from the clipboard is discarded, so
            // the dialog stays open.
            if (!string.IsNullOrEmpty(txtUrl.Text)) Clipboard.SetText(txtUrl.Text);
        }
        catch
        {
            // Clipboard sometimes throws RPC failures in unusual sessions; just swallow.
        }
    }

    private void btnOk_Click(object? sender, EventArgs e)
    {
        // Only IsPublic is set here, taken from the radio state at the moment OK is pressed.
        Result = new SharingSettings
        {
            IsPublic = radPublic.Checked
        };
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both radio buttons sit directly on the form, which makes them one mutually exclusive group.
    /// </summary>
    private void InitializeComponent()
    {
        lblHeader = new Label();
        radPrivate = new RadioButton();
        radPublic = new RadioButton();
        lblUrl = new Label();
        txtUrl = new TextBox();
        btnCopy = new Button();
        btnOk = new Button();
        btnCancel = new Button();
        SuspendLayout();

        lblHeader.Location = new Point(14, 14);
        lblHeader.AutoSize = false;
        lblHeader.Size = new Size(440, 38);
        lblHeader.Font = new Font("Segoe UI", 10F);

        radPrivate.Location = new Point(20, 64);
        radPrivate.AutoSize = true;
        radPrivate.CheckedChanged += Visibility_CheckedChanged;

        radPublic.Location = new Point(20, 92);
        radPublic.AutoSize = true;
        radPublic.CheckedChanged += Visibility_CheckedChanged;

        lblUrl.Location = new Point(20, 130);
        lblUrl.AutoSize = true;

        txtUrl.Location = new Point(20, 150);
        txtUrl.Size = new Size(340, 23);
        txtUrl.ReadOnly = true;

        btnCopy.Location = new Point(366, 149);
        btnCopy.Size = new Size(90, 26);
        btnCopy.Click += btnCopy_Click;

        btnOk.Location = new Point(282, 198);
        btnOk.Size = new Size(86, 30);
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Click += btnOk_Click;

        btnCancel.Location = new Point(374, 198);
        btnCancel.Size = new Size(82, 30);
        btnCancel.DialogResult = DialogResult.Cancel;

        AcceptButton = btnOk;
        CancelButton = btnCancel;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(470, 242);
        Controls.Add(lblHeader);
        Controls.Add(radPrivate);
        Controls.Add(radPublic);
        Controls.Add(lblUrl);
        Controls.Add(txtUrl);
        Controls.Add(btnCopy);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AlbumShareDialog";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Share album";
        ResumeLayout(false);
        PerformLayout();
    }
}
