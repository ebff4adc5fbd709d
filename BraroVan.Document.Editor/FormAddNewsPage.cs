using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Asks for a new news page made from the selected page: its name, its news title, and which
    /// tag holds the "current position" line with the template of that line.
    /// </summary>
    public class FormAddNewsPage : Form
    {
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtTitle = new TextBox();
        private readonly ComboBox boxPosTag = new ComboBox();
        /// <summary>
        /// {0} and {1} are filled by the caller. The separator is the HTML entity for '&gt;'.
        /// </summary>
        private readonly TextBox txtPosTemp = new TextBox { Text = "{0} &gt; {1}" };

        public FormAddNewsPage()
        {
            Text = Strings.NewsPage_Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 190);
            string[] labels = { Strings.NewsPage_NameLabel, Strings.NewsPage_NewsTitleLabel, Strings.NewsPage_PosTagLabel, Strings.NewsPage_PosTempLabel };
            Control[] boxes = { txtName, txtTitle, boxPosTag, txtPosTemp };
            // Labels and boxes are paired by index, one row every 32 px. For example, row 2 puts
            // its label at y 80 and its box at y 76.
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new Point(12, 16 + i * 32) });
                boxes[i].SetBounds(150, 12 + i * 32, 258, 23);
                Controls.Add(boxes[i]);
            }
            var butOk = new Button { Text = Strings.Button_OK };
            butOk.SetBounds(236, 150, 80, 28);
            butOk.Click += butOk_Click;
            var butCancel = new Button { Text = Strings.Button_Cancel, DialogResult = DialogResult.Cancel };
            butCancel.SetBounds(328, 150, 80, 28);
            Controls.Add(butOk);
            Controls.Add(butCancel);
            AcceptButton = butOk;
            CancelButton = butCancel;
            // Tag names are listed in TagNo order. A null table leaves the list empty. The combo
            // keeps the default editable style, so a name not in the list can still be typed.
            DataTable tags = Db.GetDataTable("select TagName from T_WebTag order by TagNo");
            if (tags != null)
                foreach (DataRow r in tags.Rows) boxPosTag.Items.Add(Convert.ToString(r["TagName"]));
        }

        public string FolderName { get => txtName.Text; set => txtName.Text = value; }
        public string NewTitle { get => txtTitle.Text; set => txtTitle.Text = value; }
        public string CurPosTag { get => boxPosTag.Text; set => boxPosTag.Text = value; }
        public string CurPosTemp { get => txtPosTemp.Text; set => txtPosTemp.Text = value; }
        public bool Succeed { get; private set; }

        private void butOk_Click(object sender, EventArgs e)
        {
            // Only the name is required; the title, tag and template may be empty. Cancel or
            // closing the window leaves Succeed false.
            if (string.IsNullOrWhiteSpace(FolderName))
            {
                MessageBox.Show(this, Strings.Empty_FileName_Message, Strings.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Succeed = true;
            Close();
        }
    }
}
