using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Properties;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Edits the world clocks shown in the Home masthead: a label and a time zone from
    /// TimeZoneCatalog (or the local time) per clock. Clocks holds the list after OK.
    /// </summary>
    public class FormClocks : Form
    {
        private readonly List<(string name, string tz)> _zones = TimeZoneCatalog.Common;
        private ListView _lv;
        private TextBox _txtLabel;
        private ComboBox _cmbZone;

        public List<WorldClock> Clocks { get; private set; }

        public FormClocks(List<WorldClock> clocks)
        {
            Clocks = new List<WorldClock>(clocks ?? new List<WorldClock>());
            _zones.Insert(0, (Strings.Clocks_LocalTime, ""));
            Text = Strings.Clocks_Title;
            ClientSize = new Size(440, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;

            var hint = new Label { Text = Strings.Clocks_Hint, Location = new Point(12, 10), Size = new Size(416, 32) };
            _lv = new ListView { Location = new Point(12, 44), Size = new Size(416, 180), View = View.Details, FullRowSelect = true, MultiSelect = false };
            _lv.Columns.Add(Strings.Clocks_LabelCol, 180);
            _lv.Columns.Add(Strings.Clocks_ZoneCol, 210);
            foreach (var c in Clocks) AddRow(c);

            _txtLabel = new TextBox { Location = new Point(12, 234), Size = new Size(140, 23) };
            _cmbZone = new ComboBox { Location = new Point(158, 234), Size = new Size(160, 23), DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (var z in _zones) _cmbZone.Items.Add(z.name);
            _cmbZone.SelectedIndex = 0;
            var btnAdd = new Button { Text = Strings.Cities_AddBtn, Location = new Point(324, 233), Size = new Size(104, 25) };
            btnAdd.Click += (s, e) =>
            {
                var z = _zones[Math.Max(0, _cmbZone.SelectedIndex)];
                // A clock without a typed label is named after its zone.
                var c = new WorldClock { Label = _txtLabel.Text.Trim().Length > 0 ? _txtLabel.Text.Trim() : z.name, TimeZone = z.tz };
                Clocks.Add(c);
                AddRow(c);
                _txtLabel.Clear();
            };
            var btnRemove = new Button { Text = Strings.Dash_RemoveBtn, Location = new Point(12, 292), Size = new Size(90, 26) };
            btnRemove.Click += (s, e) =>
            {
                if (_lv.SelectedItems.Count == 0) return;
                Clocks.Remove((WorldClock)_lv.SelectedItems[0].Tag);
                _lv.Items.Remove(_lv.SelectedItems[0]);
            };
            var ok = new Button { Text = Strings.Dash_Save, DialogResult = DialogResult.OK, Location = new Point(272, 292), Size = new Size(75, 26) };
            var cancel = new Button { Text = Strings.Dash_Cancel, DialogResult = DialogResult.Cancel, Location = new Point(353, 292), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { hint, _lv, _txtLabel, _cmbZone, btnAdd, btnRemove, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddRow(WorldClock c)
        {
            var zone = _zones.Find(z => string.Equals(z.tz, c.TimeZone ?? "", StringComparison.OrdinalIgnoreCase));
            var li = new ListViewItem(c.Label ?? "") { Tag = c };
            li.SubItems.Add(zone.name ?? c.TimeZone);
            _lv.Items.Add(li);
        }
    }
}
