/*
 * Shows the rows of the T_FileType table in an editable grid and writes the edited grid back to
 * that table. On load, Db.GetDataTable reads the rows in SortOrder, then FileTypeId order, and
 * cleans up the template kind and both flag columns for display. On save, the grid becomes one SQL
 * batch: a delete of every row, then one insert per grid row that has an extension. The batch runs
 * on a new SQLite connection to Db.CurrentDbFile. A failed load disables Save, so an empty grid
 * cannot delete every stored row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;

namespace BraroVan.Document.WinForm;

/// <summary>
/// 编辑新建资源菜单（T_FileType）。
/// </summary>
public class FormFileTypes : Form
{
    /// <summary>
    /// This fixed list fills the kind combo column and is also the set that load and save check
    /// against; any other value is replaced by "empty".
    /// </summary>
    static readonly string[] TemplateKinds = new[] { "empty", "text", "openxml-doc", "openxml-sheet", "openxml-presentation", "blob" };

    private DataGridView _grid;
    private Button _btnSave;
    private Button _btnCancel;

    public FormFileTypes()
    {
        InitializeComponent();
        // Loading runs on the Load event, after InitializeComponent has created _grid and
        // _btnSave, which Load_ uses.
        Load += (s, e) => Load_();
    }

    private void InitializeComponent()
    {
        Text = BraroVan.Document.Properties.Strings.FileTypes_Title;
        ClientSize = new Size(780, 380);
        MinimumSize = new Size(620, 280);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;

        _grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = true,
            AllowUserToDeleteRows = true,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            RowHeadersWidth = 24,
        };

        var colExt = new DataGridViewTextBoxColumn { Name = "Extension", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_Extension, FillWeight = 60f };
        var colName = new DataGridViewTextBoxColumn { Name = "DisplayName", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_DisplayName, FillWeight = 110f };
        var colDefault = new DataGridViewTextBoxColumn { Name = "DefaultName", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_DefaultName, FillWeight = 130f };
        var colKind = new DataGridViewComboBoxColumn
        {
            Name = "TemplateKind",
            HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_TemplateKind,
            FillWeight = 90f,
            FlatStyle = FlatStyle.Flat,
        };
        colKind.Items.AddRange(TemplateKinds);
        var colText = new DataGridViewTextBoxColumn { Name = "TemplateText", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_TemplateText, FillWeight = 110f };
        var colOrder = new DataGridViewTextBoxColumn { Name = "SortOrder", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_SortOrder, FillWeight = 40f };
        var colEnabled = new DataGridViewCheckBoxColumn { Name = "Enabled", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_Enabled, FillWeight = 45f };
        var colOpenExt = new DataGridViewCheckBoxColumn { Name = "OpenExternal", HeaderText = BraroVan.Document.Properties.Strings.FileTypes_Col_OpenExternal, FillWeight = 55f };
        var colTemplateBlob = new DataGridViewTextBoxColumn { Name = "TemplateBlob", Visible = false };

        _grid.Columns.AddRange(colExt, colName, colDefault, colKind, colText, colOrder, colEnabled, colOpenExt, colTemplateBlob);

        _grid.DataError += (s, e) => { e.ThrowException = false; };

        var buttonPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            FlowDirection = FlowDirection.RightToLeft,
            Height = 40,
            Padding = new Padding(8, 6, 8, 6),
        };
        _btnCancel = new Button { Text = BraroVan.Document.Properties.Strings.FileTypes_CancelBtn, DialogResult = DialogResult.Cancel };
        _btnSave = new Button { Text = BraroVan.Document.Properties.Strings.FileTypes_SaveBtn };
        _btnSave.Click += btnSave_Click;
        buttonPanel.Controls.Add(_btnCancel);
        buttonPanel.Controls.Add(_btnSave);

        Controls.Add(_grid);
        Controls.Add(buttonPanel);
        AcceptButton = _btnSave;
        CancelButton = _btnCancel;
    }

    private void Load_()
    {
        DataTable? dt = null;
        try { dt = Db.GetDataTable("SELECT Extension, DisplayName, DefaultName, TemplateKind, TemplateText, TemplateBlob, SortOrder, Enabled, OpenExternal FROM T_FileType ORDER BY SortOrder, FileTypeId"); }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, BraroVan.Document.Properties.Strings.FileTypes_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Saving deletes all rows before inserting the grid's rows, so saving after a failed
            // read would leave the table empty.
            _btnSave.Enabled = false;
        }
        if (dt == null) return;
        foreach (DataRow row in dt.Rows)
        {
            var kind = Convert.ToString(row["TemplateKind"]);
            // Unknown kinds are mapped to "empty" because the combo column only accepts listed
            // items and would otherwise raise a DataError.
            if (Array.IndexOf(TemplateKinds, kind) < 0) kind = "empty";
            bool enabled;
            // A NULL Enabled is read as 0, so NULL or a failed conversion gives false, the
            // opposite of OpenExternal's default.
            try { enabled = Convert.ToInt64(row["Enabled"] is DBNull ? 0 : row["Enabled"]) != 0L; }
            catch { enabled = false; }
            // OpenExternal 为 NULL 或读取失败时默认 true
            bool openExt;
            // A NULL OpenExternal short-circuits to true before conversion; any conversion failure
            // also yields true, matching the save side's default.
            try { openExt = row["OpenExternal"] == DBNull.Value || Convert.ToInt64(row["OpenExternal"]) != 0L; }
            catch { openExt = true; }
            // Values go in column order, with TemplateBlob in the hidden last column so save can
            // write it back. Convert.ToString turns DBNull into an empty string, which save turns
            // back into SQL NULL for text and blob.
            _grid.Rows.Add(
                Convert.ToString(row["Extension"]),
                Convert.ToString(row["DisplayName"]),
                Convert.ToString(row["DefaultName"]),
                kind,
                Convert.ToString(row["TemplateText"]),
                Convert.ToString(row["SortOrder"]),
                enabled,
                openExt,
                Convert.ToString(row["TemplateBlob"]));
        }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        // EndEdit commits the cell being edited, so a value still being typed is included in what
        // gets saved.
        _grid.EndEdit();
        try
        {
            // The delete and every insert run as one transaction, so a failure partway through
            // leaves the table as it was.
            var sql = new System.Text.StringBuilder("DELETE FROM T_FileType; ");
            var seq = 0;
            foreach (DataGridViewRow row in _grid.Rows)
            {
                // The placeholder row that the grid adds at the bottom holds no data.
                if (row.IsNewRow) continue;
                // seq counts every non-new row, including ones skipped for an empty extension, so
                // the fallback sort order is the row's position in the grid, e.g. the third row
                // with no valid SortOrder gets 3.
                seq++;
                var ext = (Convert.ToString(row.Cells["Extension"].Value) ?? "").Trim();
                // A row with a blank extension is left out of the batch, so it is gone from the
                // table after saving.
                if (ext.Length == 0) continue;
                // Extensions are stored with a leading dot, so "txt" becomes ".txt".
                if (!ext.StartsWith(".")) ext = "." + ext;
                var name = (Convert.ToString(row.Cells["DisplayName"].Value) ?? "").Trim();
                // Blank display names fall back to the extension, and blank default names fall
                // back to the display name.
                if (name.Length == 0) name = ext;
                var defName = (Convert.ToString(row.Cells["DefaultName"].Value) ?? "").Trim();
                // For example, extension "md" with both names blank gives ".md" as the extension,
                // the display name and the default name.
                if (defName.Length == 0) defName = name;
                var kind = Convert.ToString(row.Cells["TemplateKind"].Value);
                if (Array.IndexOf(TemplateKinds, kind) < 0) kind = "empty";
                var text = Convert.ToString(row.Cells["TemplateText"].Value);
                var blob = Convert.ToString(row.Cells["TemplateBlob"].Value);
                // Blank or non-numeric sort orders fall back to seq.
                if (!int.TryParse(Convert.ToString(row.Cells["SortOrder"].Value), out var order)) order = seq;
                // An Enabled cell that isn't a bool counts as unchecked, while a non-bool
                // OpenExternal cell counts as checked.
                var enabled = row.Cells["Enabled"].Value is bool b && b;
                var openExt = row.Cells["OpenExternal"].Value is bool be ? be : true; // 默认外部打开
                // An empty template text or blob is written as NULL, other strings are quoted
                // through Esc, and the order and both flags are written as bare numbers.
                sql.Append("INSERT INTO T_FileType (Extension, DisplayName, DefaultName, TemplateKind, TemplateText, TemplateBlob, SortOrder, Enabled, OpenExternal) VALUES ('"
                    + Esc(ext) + "', '" + Esc(name) + "', '" + Esc(defName) + "', '" + Esc(kind) + "', "
                    + (string.IsNullOrEmpty(text) ? "NULL" : "'" + Esc(text!) + "'") + ", "
                    + (string.IsNullOrEmpty(blob) ? "NULL" : "'" + Esc(blob!) + "'") + ", " + order + ", " + (enabled ? 1 : 0)
                    + ", " + (openExt ? 1 : 0) + "); ");
            }
            using (var conn = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Db.CurrentDbFile))
            {
                conn.Open();
                using (var tx = conn.BeginTransaction())
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.Transaction = tx;
                        cmd.CommandText = sql.ToString();
                        // The whole batch runs as one command under tx; if it throws, Commit is
                        // never reached and the catch below reports the error.
                        cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, string.Format(BraroVan.Document.Properties.Strings.FileTypes_SaveFailed_Format, ex.Message), BraroVan.Document.Properties.Strings.FileTypes_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // On failure the dialog stays open with the edits kept, so the user can retry or
            // cancel.
            return;
        }
        // An OK result tells the caller that the table was rewritten.
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Doubles single quotes so values can sit inside SQL string literals; null becomes an empty
    /// string.
    /// </summary>
    private static string Esc(string s) => (s ?? "").Replace("'", "''");
}
