using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>Tells the user a player component is missing and where to download it.</summary>
    public class FormPlayerDownloadInfo : Form
    {
        private readonly Label _lblMessage = new Label { Location = new Point(12, 12), Size = new Size(396, 70) };
        private readonly LinkLabel _link = new LinkLabel { Location = new Point(12, 88), Size = new Size(396, 20) };

        public FormPlayerDownloadInfo()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 150);
            var butClose = new Button { Text = Strings.Button_Close, DialogResult = DialogResult.OK };
            butClose.SetBounds(328, 114, 80, 26);
            // The link opens its own text, which is LinkUrl.
            _link.LinkClicked += (s, e) => BraroVan.Common.Utility.Instance.ExecuteOrOpenDocument(LinkUrl);
            Controls.AddRange(new Control[] { _lblMessage, _link, butClose });
            // One button is both Accept and Cancel, so Enter and Esc both close with OK.
            AcceptButton = CancelButton = butClose;
        }

        public string PlayerName
        {
            get => _playerName;
            // The title is a format pattern with the player name as {0}.
            set { _playerName = value; Text = string.Format(Strings.PlayerDownload_Title, value); }
        }
        private string _playerName;

        public string DisplayMessage { get => _lblMessage.Text; set => _lblMessage.Text = value; }

        public string LinkUrl { get => _link.Text; set => _link.Text = value; }
    }
}
