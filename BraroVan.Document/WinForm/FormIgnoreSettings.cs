/*
 * Lets the user edit the auto-upload ignore patterns as plain text, one pattern per line, stored
 * in the T_IgnorePattern table. When the form loads, enabled rows are read in Id order into the
 * text box. Save cleans the text, replaces every row with the cleaned list, tells IgnoreFilter to
 * reload, and closes with OK. Reset only refills the text box with the built-in defaults, and
 * nothing is written until Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Settings dialog for the auto-upload ignore patterns. One pattern per
    /// line; behaviour matches BraroVan.Document.Services.IgnoreFilter:
    ///
    ///   *       any chars within a segment
    ///   ?       single char
    ///   /       separates segments (anchors at root)
    ///   trailing /  directory match
    ///   leading !   negation
    ///   #       comment line
    /// </summary>
    public class FormIgnoreSettings : Form
    {
        /// <summary>
        /// These patterns are used only by Reset, which puts them into the text box rather than the
        /// database.
        /// </summary>
        private static readonly string[] Defaults = new[]
        {
            "~$*",
            "~*.tmp",
            ".~*",
            "obj/",
            "bin/",
            ".vs/",
            "node_modules/",
            ".git/",
            "Thumbs.db",
            ".DS_Store",
            "desktop.ini",
        };

        public FormIgnoreSettings()
        {
            InitializeComponent();
            Load += (s, e) => Load_();
        }

        private void Load_()
        {
            DataTable dt = null;
            // A NULL Enabled counts as enabled, and ordering by Id gives back the order in which
            // Save inserted the rows.
            try { dt = Db.GetDataTable("SELECT Pattern FROM T_IgnorePattern WHERE Enabled = 1 OR Enabled IS NULL ORDER BY Id"); }
            catch (Exception) { /* table missing — first boot pre-migration */ }
            var sb = new StringBuilder();
            // If the query threw, dt is still null and the box starts empty.
            if (dt != null)
            {
                foreach (DataRow r in dt.Rows)
                {
                    var p = r["Pattern"]?.ToString();
                    if (!string.IsNullOrWhiteSpace(p)) sb.AppendLine(p.Trim());
                }
            }
            txtPatterns.Text = sb.ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Normalize: strip CR, trim blank lines, dedupe.
            var raw = (txtPatterns.Text ?? "").Replace("\r\n", "\n").Split('\n');
            // Duplicates are matched case-insensitively, so of "Obj/" and "obj/" only the first
            // one seen is kept.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var clean = new List<string>(raw.Length);
            foreach (var line in raw)
            {
                var p = line.Trim();
                if (p.Length == 0) continue;
                // Lines starting with # are dropped, so comment lines typed in the box are never
                // stored.
                if (p.StartsWith("#")) continue;
                if (seen.Add(p)) clean.Add(p);
            }
            try
            {
                // The table is cleared and rebuilt, so rows missing from the box, including
                // disabled ones, are removed, and every saved row gets Enabled = 1 and the same
                // timestamp.
                Db.Update("DELETE FROM T_IgnorePattern");
                var now = DateTime.UtcNow.ToString("o");
                foreach (var p in clean)
                {
                    Db.Update("INSERT INTO T_IgnorePattern (Pattern, Enabled, CreatedAt) VALUES ('" + Esc(p) + "', 1, '" + Esc(now) + "')");
                }
                // Reload runs only after all inserts, so the filter picks up the complete new
                // list. On any exception the error is shown and the dialog stays open.
                IgnoreFilter.Reload();
            }
            catch (Exception ex) { MessageBox.Show("Save failed: " + ex.Message, "Ignore patterns", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Replace the current pattern list with the built-in defaults?",
                "Reset to defaults", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
            var sb = new StringBuilder();
            foreach (var p in Defaults) sb.AppendLine(p);
            txtPatterns.Text = sb.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a pattern fits inside a SQL string literal, e.g. it's becomes
        /// it''s; null becomes empty.
        /// </summary>
        private static string Esc(string s) => (s ?? "").Replace("'", "''");

        #region Designer
        private System.ComponentModel.IContainer components;
        private Panel panTop;
        private Label lblHint;
        private TextBox txtPatterns;
        private Panel panBottom;
        private Button btnReset;
        private Button btnSave;
        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Save and Cancel get no Location here; the panBottom Resize handler places Cancel 12 px
        /// from the right edge and Save 8 px left of it.
        /// </summary>
        private void InitializeComponent()
        {
            this.panTop    = new Panel();
            this.lblHint   = new Label();
            this.txtPatterns = new TextBox();
            this.panBottom = new Panel();
            this.btnReset  = new Button();
            this.btnSave   = new Button();
            this.btnCancel = new Button();
            this.panTop.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.SuspendLayout();

            // panTop
            this.panTop.Dock = DockStyle.Top;
            this.panTop.Height = 84;
            this.panTop.Padding = new Padding(12, 10, 12, 6);
            this.panTop.Controls.Add(this.lblHint);

            this.lblHint.Dock = DockStyle.Fill;
            this.lblHint.Text =
                "One pattern per line. * matches any chars in a segment, ? one char, trailing "
                + "/ matches directories, leading ! negates. Examples: ~$*  obj/  *.log  !keep.log  /Project/secret.txt";
            this.lblHint.TextAlign = ContentAlignment.TopLeft;

            // txtPatterns
            this.txtPatterns.Dock = DockStyle.Fill;
            this.txtPatterns.Multiline = true;
            this.txtPatterns.ScrollBars = ScrollBars.Vertical;
            this.txtPatterns.WordWrap = false;
            this.txtPatterns.AcceptsReturn = true;
            this.txtPatterns.AcceptsTab = false;
            this.txtPatterns.Font = new Font("Consolas", 10f);

            // panBottom
            this.panBottom.Dock = DockStyle.Bottom;
            this.panBottom.Height = 40;
            this.panBottom.Padding = new Padding(12, 6, 12, 6);
            this.panBottom.Controls.Add(this.btnReset);
            this.panBottom.Controls.Add(this.btnSave);
            this.panBottom.Controls.Add(this.btnCancel);

            this.btnReset.Location = new Point(12, 6);
            this.btnReset.Size = new Size(150, 25);
            this.btnReset.Text = "Reset to defaults";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);

            this.btnSave.Size = new Size(80, 25);
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

            this.btnCancel.Size = new Size(80, 25);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;

            // Layout the right-side buttons after panBottom has its size.
            this.panBottom.Resize += (s, e) =>
            {
                this.btnCancel.Location = new Point(this.panBottom.Width - this.btnCancel.Width - 12, 6);
                this.btnSave.Location  = new Point(this.btnCancel.Left - this.btnSave.Width - 8, 6);
            };

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(520, 460);
            this.MinimumSize = new Size(420, 320);
            this.Controls.Add(this.txtPatterns);
            this.Controls.Add(this.panTop);
            this.Controls.Add(this.panBottom);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.Name = "FormIgnoreSettings";
            this.Text = "Ignore patterns";
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.panTop.ResumeLayout(false);
            this.panBottom.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
