using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document.WinForm
{
    /// <summary>Edits the list of weather cities (one tab each on the Home page). Cities holds the list after OK.</summary>
    public class FormWeatherCities : Form
    {
        private readonly ListBox _lst;
        private readonly TextBox _txt;

        public List<string> Cities { get; private set; }

        public FormWeatherCities(List<string> cities)
        {
            // Works on a copy, so adds and removals made before Cancel never reach the caller's
            // list. A null list starts empty.
            Cities = new List<string>(cities ?? new List<string>());
            Text = Strings.Cities_Title;
            ClientSize = new Size(360, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;

            var hint = new Label { Text = Strings.Cities_Hint, Location = new Point(12, 10), Size = new Size(336, 32) };
            _lst = new ListBox { Location = new Point(12, 44), Size = new Size(336, 150), IntegralHeight = false };
            // Cities and the list box are kept index for index. The Remove handler depends on that
            // to delete the same entry from both.
            _lst.Items.AddRange(Cities.ToArray());
            _txt = new TextBox { Location = new Point(12, 204), Size = new Size(226, 23) };
            var btnAdd = new Button { Text = Strings.Cities_AddBtn, Location = new Point(244, 203), Size = new Size(104, 25) };
            btnAdd.Click += (s, e) =>
            {
                string c = _txt.Text.Trim();
                // Blank names and names already listed (any case) are not added twice.
                if (c.Length == 0 || Cities.Exists(x => string.Equals(x, c, System.StringComparison.OrdinalIgnoreCase))) return;
                Cities.Add(c);
                _lst.Items.Add(c);
                _txt.Clear();
            };
            var btnRemove = new Button { Text = Strings.Dash_RemoveBtn, Location = new Point(12, 262), Size = new Size(90, 26) };
            btnRemove.Click += (s, e) =>
            {
                if (_lst.SelectedIndex < 0) return;
                // Cities is updated first, while SelectedIndex still names the entry. Removing the
                // list box item changes the selection.
                Cities.RemoveAt(_lst.SelectedIndex);
                _lst.Items.RemoveAt(_lst.SelectedIndex);
            };
            var ok = new Button { Text = Strings.Dash_Save, DialogResult = DialogResult.OK, Location = new Point(192, 262), Size = new Size(75, 26) };
            // A city typed but not yet added is taken along by OK.
            ok.Click += (s, e) => btnAdd.PerformClick();
            var cancel = new Button { Text = Strings.Dash_Cancel, DialogResult = DialogResult.Cancel, Location = new Point(273, 262), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { hint, _lst, _txt, btnAdd, btnRemove, ok, cancel });
            // Enter in the text box also triggers OK. That adds the typed city and closes the
            // dialog in one step.
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
