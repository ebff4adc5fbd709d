/*
 * Shows a fixed-size, centred splash window filled by a single picture, choosing the Chinese or
 * English splash image from the current UI culture. The constructor runs InitializeComponent first
 * and then overrides the image, title and icon that it set. Application.DoEvents pumps pending
 * messages in the constructor and again when the picture finishes loading.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document.WinForm
{
	public class FormSplash : Form
	{
		private System.ComponentModel.IContainer components;

		private PictureBox pictureBox1;

		public FormSplash()
		{
			InitializeComponent();
			// Splash image defaults to the Chinese variant;
			// swap to the English variant when the UI culture isn't Chinese.
			bool isChinese = System.Globalization.CultureInfo.CurrentUICulture.Name
				.StartsWith("zh", System.StringComparison.OrdinalIgnoreCase);
			pictureBox1.Image = isChinese ? Properties.Resources.document_splash : Properties.Resources.document_splash_en;
			Text = Strings.Splash_Title;
			// The empty catch means a failure to load the icon resource keeps the designer icon
			// instead of aborting the splash.
			try { Icon = Resources.AppIcon; } catch { }
			Application.DoEvents();
		}

		private void pictureBox1_LoadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			Application.DoEvents();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSplash));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();

			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Image = Properties.Resources.document_splash;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(802, 282);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(this.pictureBox1_LoadCompleted);

			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(802, 282);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.MaximizeBox = false;
			this.Name = "FormSplash";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "系统正在载入相关信息，请等待！";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
