namespace BraroVan.Document.WinForm
{
    partial class FormFirstRunImport
    {
        /// <summary> Required designer variable. </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> Clean up any resources being used. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> Required method for Designer support. </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            // Top-right language picker. Populated from LocalizationService.
            this.lblLanguage = new System.Windows.Forms.Label();
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(370, 18);
            this.lblLanguage.Font = new System.Drawing.Font("Segoe UI", 9F);

            this.cboLanguage = new System.Windows.Forms.ComboBox();
            this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLanguage.Location = new System.Drawing.Point(440, 14);
            this.cboLanguage.Size = new System.Drawing.Size(120, 23);
            this.cboLanguage.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);

            // Welcome title — first thing the user reads.
            this.lblWelcome = new System.Windows.Forms.Label();
            this.lblWelcome.AutoSize = false;
            this.lblWelcome.Location = new System.Drawing.Point(20, 16);
            this.lblWelcome.Size = new System.Drawing.Size(340, 28);
            this.lblWelcome.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.lblWelcome.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // Intro paragraph.
            this.lblIntro = new System.Windows.Forms.Label();
            this.lblIntro.AutoSize = false;
            this.lblIntro.Location = new System.Drawing.Point(20, 50);
            this.lblIntro.Size = new System.Drawing.Size(540, 40);
            this.lblIntro.Font = new System.Drawing.Font("Segoe UI", 9F);

            // Project name field — full width below intro.
            this.lblProjectName = new System.Windows.Forms.Label();
            this.lblProjectName.AutoSize = true;
            this.lblProjectName.Location = new System.Drawing.Point(20, 102);
            this.lblProjectName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);

            this.txtProjectName = new System.Windows.Forms.TextBox();
            this.txtProjectName.Location = new System.Drawing.Point(20, 124);
            this.txtProjectName.Size = new System.Drawing.Size(540, 23);
            this.txtProjectName.Font = new System.Drawing.Font("Segoe UI", 10F);

            // Folders checkbox list — fills the middle.
            this.lblFoldersHeader = new System.Windows.Forms.Label();
            this.lblFoldersHeader.AutoSize = true;
            this.lblFoldersHeader.Location = new System.Drawing.Point(20, 162);
            this.lblFoldersHeader.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);

            this.lstSources = new System.Windows.Forms.CheckedListBox();
            this.lstSources.Location = new System.Drawing.Point(20, 184);
            this.lstSources.Size = new System.Drawing.Size(540, 140);
            this.lstSources.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lstSources.CheckOnClick = true;
            this.lstSources.IntegralHeight = false;
            this.lstSources.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstSources.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSources_ItemCheck);

            // Reassurance footnote — sits just above the action row, doesn't disrupt flow.
            this.lblReassure = new System.Windows.Forms.Label();
            this.lblReassure.AutoSize = false;
            this.lblReassure.Location = new System.Drawing.Point(20, 327);
            this.lblReassure.Size = new System.Drawing.Size(540, 18);
            this.lblReassure.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic);
            this.lblReassure.ForeColor = System.Drawing.Color.FromArgb(90, 110, 90);

            // Add folder button (left).
            this.btnAddFolder = new System.Windows.Forms.Button();
            this.btnAddFolder.Location = new System.Drawing.Point(20, 352);
            this.btnAddFolder.Size = new System.Drawing.Size(140, 28);
            this.btnAddFolder.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnAddFolder.UseVisualStyleBackColor = true;
            this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);

            // Right-aligned action buttons.
            this.btnImport = new System.Windows.Forms.Button();
            this.btnImport.Location = new System.Drawing.Point(370, 352);
            this.btnImport.Size = new System.Drawing.Size(95, 30);
            this.btnImport.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);

            this.btnSkip = new System.Windows.Forms.Button();
            this.btnSkip.Location = new System.Drawing.Point(471, 352);
            this.btnSkip.Size = new System.Drawing.Size(95, 30);
            this.btnSkip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnSkip.UseVisualStyleBackColor = true;
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);

            // Form.
            this.AcceptButton = this.btnImport;
            this.CancelButton = this.btnSkip;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 400);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.Add(this.lblWelcome);
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.lblProjectName);
            this.Controls.Add(this.txtProjectName);
            this.Controls.Add(this.lblFoldersHeader);
            this.Controls.Add(this.lstSources);
            this.Controls.Add(this.lblReassure);
            this.Controls.Add(this.btnAddFolder);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnSkip);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cboLanguage);
            this.Name = "FormFirstRunImport";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblWelcome;
        private System.Windows.Forms.Label lblIntro;
        private System.Windows.Forms.Label lblProjectName;
        private System.Windows.Forms.TextBox txtProjectName;
        private System.Windows.Forms.Label lblFoldersHeader;
        private System.Windows.Forms.CheckedListBox lstSources;
        private System.Windows.Forms.Label lblReassure;
        private System.Windows.Forms.Button btnAddFolder;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnSkip;
        private System.Windows.Forms.ComboBox cboLanguage;
        private System.Windows.Forms.Label lblLanguage;
    }
}
