using System;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>A control whose text SearchDialog can search.</summary>
    public interface SearchableBrowser
    {
        /// <summary>
        /// Returns whether a match was found. forward false searches backwards.
        /// </summary>
        bool Search(string text, bool forward, bool matchWholeWord, bool matchCase);
    }

    /// <summary>Find dialog: find next / previous in a SearchableBrowser, with whole-word and match-case options.</summary>
    public class SearchDialog : Form
    {
        private readonly SearchableBrowser _browser;
        private readonly TextBox _txtFind = new TextBox();
        private readonly CheckBox _chkWholeWord = new CheckBox { AutoSize = true };
        private readonly CheckBox _chkCase = new CheckBox { AutoSize = true };

        public SearchDialog(SearchableBrowser browser)
        {
            _browser = browser;
            Text = Strings.Search_Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(400, 110);
            var lbl = new Label { Text = Strings.Search_FindWhat, AutoSize = true, Location = new Point(10, 14) };
            _txtFind.SetBounds(90, 10, 200, 23);
            _chkWholeWord.Text = Strings.Search_MatchWholeWord;
            _chkWholeWord.Location = new Point(10, 46);
            _chkCase.Text = Strings.Search_MatchCase;
            _chkCase.Location = new Point(10, 72);
            var butNext = new Button { Text = Strings.Search_FindNext };
            butNext.SetBounds(300, 8, 90, 26);
            butNext.Click += (s, e) => Find(true);
            var butPrev = new Button { Text = Strings.Search_FindPrevious };
            butPrev.SetBounds(300, 40, 90, 26);
            butPrev.Click += (s, e) => Find(false);
            // DialogResult.Cancel closes the form when it is shown with ShowDialog, with no click
            // handler needed.
            var butClose = new Button { Text = Strings.Button_Close, DialogResult = DialogResult.Cancel };
            butClose.SetBounds(300, 72, 90, 26);
            Controls.AddRange(new Control[] { lbl, _txtFind, _chkWholeWord, _chkCase, butNext, butPrev, butClose });
            // Enter runs Find Next; Esc triggers Close.
            AcceptButton = butNext;
            CancelButton = butClose;
        }

        /// <summary>Text to look for.</summary>
        public string FindText { get => _txtFind.Text; set => _txtFind.Text = value; }

        /// <summary>
        /// The text is passed on unchanged, including when empty. A message is shown when nothing
        /// is found, and the result is returned so callers can run the search without the buttons.
        /// </summary>
        public bool Find(bool forward)
        {
            bool found = _browser.Search(_txtFind.Text, forward, _chkWholeWord.Checked, _chkCase.Checked);
            if (!found)
                MessageBox.Show(this, Strings.Find_NotFound_Message, Strings.Find_NotFound_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return found;
        }
    }
}
