using System;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Title plus HTML body editor used by AddNewsPageControl; the caret position is shown in
    /// StatusBar and "Insert HTML" opens TextInsertForm.
    /// </summary>
    public class ContentEditorControl : UserControl
    {
        private readonly TextBox txtTitle = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox txtContent = new TextBox
        {
            Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true, AcceptsReturn = true, Dock = DockStyle.Fill
        };

        public ContentEditorControl()
        {
            var top = new Panel { Dock = DockStyle.Top, Height = 28, Padding = new Padding(2) };
            var lbl = new Label { Text = Strings.Content_TitleLabel, Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
            var butInsert = new Button { Text = Strings.Content_InsertHtml, Dock = DockStyle.Right, AutoSize = true };
            butInsert.Click += butInsert_Click;
            // A docked control added earlier is laid out later, so the title box, added first,
            // fills whatever width the label (left) and the button (right) leave.
            top.Controls.Add(txtTitle);
            top.Controls.Add(lbl);
            top.Controls.Add(butInsert);
            // The same docking rule applies here: txtContent is added before the top panel, so it
            // fills the area under the panel.
            Controls.Add(txtContent);
            Controls.Add(top);
            // Both keyboard and mouse caret moves refresh the status text.
            txtContent.KeyUp += (s, e) => ShowLocation();
            txtContent.MouseUp += (s, e) => ShowLocation();
        }

        public string Title { get => txtTitle.Text; set => txtTitle.Text = value ?? ""; }

        public string Content { get => txtContent.Text; set => txtContent.Text = value ?? ""; }

        public bool EnableTitle { get => txtTitle.Enabled; set => txtTitle.Enabled = value; }

        public WebPageControl CurrentWebPageControl { get; set; }

        /// <summary>Status label that receives the caret's line and column.</summary>
        public ToolStripStatusLabel StatusBar { get; set; }

        private void ShowLocation()
        {
            if (StatusBar == null) return;
            int pos = txtContent.SelectionStart;
            int line = txtContent.GetLineFromCharIndex(pos);
            int col = pos - txtContent.GetFirstCharIndexFromLine(line);
            StatusBar.Text = string.Format(Strings.Status_LineColumn_Format, line + 1, col + 1);
        }

        private void butInsert_Click(object sender, EventArgs e)
        {
            // The current selection is handed to TextInsertForm. When the form is accepted, its
            // HTML replaces the selection, or is inserted at the caret when nothing is selected.
            using (var f = new TextInsertForm(txtContent.SelectedText))
            {
                f.ShowDialog(this);
                if (f.Accepted) txtContent.SelectedText = f.HTML;
            }
        }
    }
}
