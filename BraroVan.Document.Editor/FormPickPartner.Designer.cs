using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    partial class FormPickPartner
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblHint;
        private System.Windows.Forms.TreeView tvFolders;
        private System.Windows.Forms.Button butOk;
        private System.Windows.Forms.Button butCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHint = new System.Windows.Forms.Label();
            this.tvFolders = new System.Windows.Forms.TreeView();
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();

            // lblHint
            this.lblHint.AutoSize = false;
            this.lblHint.Location = new System.Drawing.Point(12, 9);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(360, 30);
            this.lblHint.TabIndex = 0;

            // tvFolders
            this.tvFolders.HideSelection = false;
            this.tvFolders.Location = new System.Drawing.Point(12, 45);
            this.tvFolders.Name = "tvFolders";
            this.tvFolders.Size = new System.Drawing.Size(360, 330);
            this.tvFolders.TabIndex = 1;
            this.tvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterSelect);

            // butOk
            this.butOk.Location = new System.Drawing.Point(196, 385);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(85, 27);
            this.butOk.TabIndex = 2;
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);

            // butCancel
            this.butCancel.Location = new System.Drawing.Point(287, 385);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(85, 27);
            this.butCancel.TabIndex = 3;
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);

            // FormPickPartner
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 424);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.tvFolders);
            this.Controls.Add(this.lblHint);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPickPartner";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.FormPickPartner_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
