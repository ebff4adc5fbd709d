/*
 * Modal box pre-filled with the given text; afterwards the caller reads HTML and checks Accepted.
 */
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    public partial class TextInsertForm : Form
    {
        /// <summary>
        /// Only OK sets this; closing through Cancel or the window leaves it false.
        /// </summary>
        private bool _accepted;

        public TextInsertForm(string text)
        {
            InitializeComponent();
            this.textBox1.Text = text;
        }

        public string HTML
        {
            get { return this.textBox1.Text; }
        }

        public bool Accepted
        {
            get { return _accepted; }
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            _accepted = true;
            Close();
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
