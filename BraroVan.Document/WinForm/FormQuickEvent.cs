/*
 * A fixed-size modal dialog that collects free text, with OK and Cancel wired to the Enter and
 * Escape keys.
 */
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Modal text-entry dialog used by the calendar's day-cell context menu.
    /// The user types one or more lines of free text; the caller reads
    /// EventText after DialogResult == OK.
    /// </summary>
    public class FormQuickEvent : Form
    {
        private TextBox _txt;

        /// <summary>
        /// Returns an empty string, not null, when the text box does not exist.
        /// </summary>
        public string EventText => _txt?.Text ?? "";

        public FormQuickEvent()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Text = Strings.QuickEvent_Title;
            ClientSize = new Size(460, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            var font = new Font("Segoe UI", 9f);

            var lbl = new Label
            {
                Text = Strings.QuickEvent_Prompt,
                Location = new Point(12, 12),
                AutoSize = true,
                Font = font,
            };

            _txt = new TextBox
            {
                Location = new Point(12, 36),
                Size = new Size(436, 90),
                Multiline = true,
                Font = font,
                AcceptsReturn = true,
            };

            var hintLbl = new Label
            {
                Text = Strings.QuickEvent_Hint,
                Location = new Point(12, 132),
                AutoSize = true,
                Font = font,
                ForeColor = SystemColors.GrayText,
            };

            var btnOK = new Button
            {
                Text = Strings.QuickEvent_Add,
                DialogResult = DialogResult.OK,
                Location = new Point(292, 162),
                Size = new Size(75, 26),
                Font = font,
            };
            var btnCancel = new Button
            {
                Text = Strings.QuickEvent_Cancel,
                DialogResult = DialogResult.Cancel,
                Location = new Point(373, 162),
                Size = new Size(75, 26),
                Font = font,
            };

            Controls.AddRange(new Control[] { lbl, _txt, hintLbl, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
