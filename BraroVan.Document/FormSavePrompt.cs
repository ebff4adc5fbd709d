using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// Modeless progress window of BusinessDbClass.FilesBackup: label1 says what is being copied,
    /// labFiles names the current step, labSize the current file, progressBar counts the files.
    /// </summary>
    public class FormSavePrompt : Form
    {
        public Label label1 = new Label { Location = new Point(12, 12), Size = new Size(396, 20) };
        public Label labFiles = new Label { Location = new Point(12, 38), Size = new Size(396, 18) };
        public Label labSize = new Label { Location = new Point(12, 60), Size = new Size(396, 18), AutoEllipsis = true };
        public ProgressBar progressBar = new ProgressBar { Location = new Point(12, 86), Size = new Size(396, 18) };

        public FormSavePrompt()
        {
            Text = Strings.SaveAs_NewProject_Title;
            label1.Text = Strings.Prog_CopyingProject;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 116);
            Controls.AddRange(new Control[] { label1, labFiles, labSize, progressBar });
        }
    }
}
