using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// Modeless progress window for imports, tree loads and album downloads. DisplayMessages holds
    /// six texts: the folder progress and file progress labels (shown as "label: n / total"), the
    /// working message, the counting message, and the folder and file count labels ("label: n").
    /// </summary>
    public class FormImportMessage : Form
    {
        private readonly Label labMessage = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly Label labFolder = new Label { Dock = DockStyle.Top, Height = 20 };
        private readonly ProgressBar barFolder = new ProgressBar { Dock = DockStyle.Top, Height = 16 };
        private readonly Label labFile = new Label { Dock = DockStyle.Top, Height = 20 };
        private readonly ProgressBar barFile = new ProgressBar { Dock = DockStyle.Top, Height = 16 };

        public FormImportMessage()
        {
            Text = Strings.ImportMessage_RunningTitle;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ControlBox = false;
            ClientSize = new Size(420, 130);
            Padding = new Padding(10);
            Controls.AddRange(new Control[] { barFile, labFile, barFolder, labFolder, labMessage });
            DisplayMessages = new[] { Strings.ImportMessage_FolderProgress, Strings.ImportMessage_FilesCount, Strings.ImportMessage_Importing,
                Strings.ImportMessage_Calculating, Strings.ImportMessage_FolderCount, Strings.ImportMessage_FilesCountDetail };
        }

        /// <summary>Total number of folders; the folder bar's maximum after ResetProgressMax.</summary>
        public long FolderNum { get; set; }

        /// <summary>Total number of files; the file bar's maximum after ResetProgressMax.</summary>
        public long FilesNum { get; set; }

        public string[] DisplayMessages { get; set; }

        /// <summary>The folder the import starts from, shown under the message while counting.</summary>
        public string StartFolder { get; set; }

        public void ResetProgressMax()
        {
            barFolder.Maximum = (int)Math.Min(int.MaxValue, Math.Max(1, FolderNum));
            barFile.Maximum = (int)Math.Min(int.MaxValue, Math.Max(1, FilesNum));
            barFolder.Value = 0;
            barFile.Value = 0;
        }

        /// <summary>
        /// true: working mode (bars shown, m_msg or the working message); false: counting mode
        /// (bars hidden, m_msg or the counting message).
        /// </summary>
        public void SetMessageInfoWindow(bool m_progress, string m_msg)
        {
            labMessage.Text = string.IsNullOrEmpty(m_msg) ? Message(m_progress ? 2 : 3) : m_msg;
            barFolder.Visible = barFile.Visible = m_progress;
            if (!m_progress)
            {
                labFolder.Text = StartFolder ?? "";
                labFile.Text = "";
            }
            Pump();
        }

        /// <summary>Position of the folder being processed, 1-based.</summary>
        public long SetFolderNum
        {
            set
            {
                labFolder.Text = Message(0) + ": " + value + " / " + FolderNum;
                barFolder.Value = (int)Math.Max(0, Math.Min(barFolder.Maximum, value));
                Pump();
            }
        }

        /// <summary>Position of the file being processed, 1-based.</summary>
        public long SetFileNum
        {
            set
            {
                labFile.Text = Message(1) + ": " + value + " / " + FilesNum;
                barFile.Value = (int)Math.Max(0, Math.Min(barFile.Maximum, value));
                Pump();
            }
        }

        /// <summary>
        /// Counts the folders and files under m_folder (subfolders included) into FolderNum and
        /// FilesNum and resets the bars. A missing or empty path counts as 0 and 0.
        /// </summary>
        public void CalculateFoldersFiles(string m_folder)
        {
            FolderNum = 0;
            FilesNum = 0;
            if (!string.IsNullOrEmpty(m_folder) && Directory.Exists(m_folder))
                Count(m_folder);
            labFolder.Text = Message(4) + ": " + FolderNum;
            labFile.Text = Message(5) + ": " + FilesNum;
            ResetProgressMax();
            Pump();
        }

        private void Count(string m_dir)
        {
            try
            {
                FilesNum += Directory.GetFiles(m_dir).Length;
                foreach (string m_sub in Directory.GetDirectories(m_dir))
                {
                    FolderNum++;
                    Count(m_sub);
                }
            }
            catch (Exception) { }
        }

        private string Message(int i)
        {
            return DisplayMessages != null && i < DisplayMessages.Length ? DisplayMessages[i] ?? "" : "";
        }

        // Repaints only while shown, so the background tree load never pumps messages.
        private void Pump()
        {
            if (Visible) Application.DoEvents();
        }
    }
}
