namespace BraroVan.Document.WinForm
{
    partial class FormAiSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the note-worker settings layout: worker and AI switches, the
        /// backend's API key, URL and models, and the short-content threshold.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblHeader = new System.Windows.Forms.Label();
            this.chkWorkerEnabled = new System.Windows.Forms.CheckBox();
            this.chkAiEnabled = new System.Windows.Forms.CheckBox();
            this.lblApiKey = new System.Windows.Forms.Label();
            this.txtApiKey = new System.Windows.Forms.TextBox();
            this.lblApiUrl = new System.Windows.Forms.Label();
            this.txtApiUrl = new System.Windows.Forms.TextBox();
            this.lblModel = new System.Windows.Forms.Label();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.lblVisionModel = new System.Windows.Forms.Label();
            this.txtVisionModel = new System.Windows.Forms.TextBox();
            this.lblShortThreshold = new System.Windows.Forms.Label();
            this.numShortThreshold = new System.Windows.Forms.NumericUpDown();
            this.lblShortThresholdHint = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numShortThreshold)).BeginInit();
            this.SuspendLayout();

            // lblHeader
            this.lblHeader.AutoSize = false;
            this.lblHeader.Location = new System.Drawing.Point(16, 14);
            this.lblHeader.Size = new System.Drawing.Size(500, 38);
            this.lblHeader.Font = new System.Drawing.Font("Segoe UI", 9F);

            // chkWorkerEnabled — master switch for the whole background pipeline
            this.chkWorkerEnabled.AutoSize = true;
            this.chkWorkerEnabled.Location = new System.Drawing.Point(16, 56);
            this.chkWorkerEnabled.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);

            // chkAiEnabled
            this.chkAiEnabled.AutoSize = true;
            this.chkAiEnabled.Location = new System.Drawing.Point(16, 82);
            this.chkAiEnabled.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.chkAiEnabled.CheckedChanged += new System.EventHandler(this.chkAiEnabled_CheckedChanged);

            // lblApiKey
            this.lblApiKey.AutoSize = true;
            this.lblApiKey.Location = new System.Drawing.Point(16, 116);
            this.lblApiKey.Font = new System.Drawing.Font("Segoe UI", 9F);

            // txtApiKey
            this.txtApiKey.Location = new System.Drawing.Point(140, 113);
            this.txtApiKey.Size = new System.Drawing.Size(376, 23);
            this.txtApiKey.UseSystemPasswordChar = true;
            this.txtApiKey.Font = new System.Drawing.Font("Segoe UI", 9F);

            // lblApiUrl
            this.lblApiUrl.AutoSize = true;
            this.lblApiUrl.Location = new System.Drawing.Point(16, 148);
            this.lblApiUrl.Font = new System.Drawing.Font("Segoe UI", 9F);

            // txtApiUrl
            this.txtApiUrl.Location = new System.Drawing.Point(140, 145);
            this.txtApiUrl.Size = new System.Drawing.Size(376, 23);
            this.txtApiUrl.Font = new System.Drawing.Font("Segoe UI", 9F);

            // lblModel
            this.lblModel.AutoSize = true;
            this.lblModel.Location = new System.Drawing.Point(16, 180);
            this.lblModel.Font = new System.Drawing.Font("Segoe UI", 9F);

            // txtModel
            this.txtModel.Location = new System.Drawing.Point(140, 177);
            this.txtModel.Size = new System.Drawing.Size(376, 23);
            this.txtModel.Font = new System.Drawing.Font("Segoe UI", 9F);

            // lblVisionModel
            this.lblVisionModel.AutoSize = true;
            this.lblVisionModel.Location = new System.Drawing.Point(16, 212);
            this.lblVisionModel.Font = new System.Drawing.Font("Segoe UI", 9F);

            // txtVisionModel
            this.txtVisionModel.Location = new System.Drawing.Point(140, 209);
            this.txtVisionModel.Size = new System.Drawing.Size(376, 23);
            this.txtVisionModel.Font = new System.Drawing.Font("Segoe UI", 9F);

            // lblShortThreshold
            this.lblShortThreshold.AutoSize = true;
            this.lblShortThreshold.Location = new System.Drawing.Point(16, 252);
            this.lblShortThreshold.Font = new System.Drawing.Font("Segoe UI", 9F);

            // numShortThreshold
            this.numShortThreshold.Location = new System.Drawing.Point(140, 249);
            this.numShortThreshold.Size = new System.Drawing.Size(80, 23);
            this.numShortThreshold.Minimum = 0;
            this.numShortThreshold.Maximum = 5000;
            this.numShortThreshold.Increment = 10;
            this.numShortThreshold.Value = 100;

            // lblShortThresholdHint
            this.lblShortThresholdHint.AutoSize = false;
            this.lblShortThresholdHint.Location = new System.Drawing.Point(230, 252);
            this.lblShortThresholdHint.Size = new System.Drawing.Size(286, 36);
            this.lblShortThresholdHint.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblShortThresholdHint.Font = new System.Drawing.Font("Segoe UI", 8.25F);

            // btnOk
            this.btnOk.Location = new System.Drawing.Point(330, 302);
            this.btnOk.Size = new System.Drawing.Size(90, 30);
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

            // btnCancel
            this.btnCancel.Location = new System.Drawing.Point(426, 302);
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // FormAiSettings
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 350);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.chkWorkerEnabled);
            this.Controls.Add(this.chkAiEnabled);
            this.Controls.Add(this.lblApiKey);
            this.Controls.Add(this.txtApiKey);
            this.Controls.Add(this.lblApiUrl);
            this.Controls.Add(this.txtApiUrl);
            this.Controls.Add(this.lblModel);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.lblVisionModel);
            this.Controls.Add(this.txtVisionModel);
            this.Controls.Add(this.lblShortThreshold);
            this.Controls.Add(this.numShortThreshold);
            this.Controls.Add(this.lblShortThresholdHint);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Name = "FormAiSettings";
            ((System.ComponentModel.ISupportInitialize)(this.numShortThreshold)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.CheckBox chkWorkerEnabled;
        private System.Windows.Forms.CheckBox chkAiEnabled;
        private System.Windows.Forms.Label lblApiKey;
        private System.Windows.Forms.TextBox txtApiKey;
        private System.Windows.Forms.Label lblApiUrl;
        private System.Windows.Forms.TextBox txtApiUrl;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.Label lblVisionModel;
        private System.Windows.Forms.TextBox txtVisionModel;
        private System.Windows.Forms.Label lblShortThreshold;
        private System.Windows.Forms.NumericUpDown numShortThreshold;
        private System.Windows.Forms.Label lblShortThresholdHint;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
