/*
 * Loads an image file's bytes once, shows a live preview of them after rotation, flips and an
 * optional long-edge size cap, and writes the result as JPEG or PNG to a path the user picks.
 * Every rotate, flip, format, size or quality change ends in RefreshPreview, which disposes the
 * last preview and calls RenderOutput on the original image again, so edits never pile up on the
 * image itself. Saving renders once more through the same RenderOutput, so the file matches the
 * preview. The caller reads SavedPath after the dialog closes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BraroVan.Document.Editor.Properties;
using BelmeTra.Common.Models;

namespace BraroVan.Document.Editor
{
	/// <summary> Photo → picture transform: choose format + size + JPEG quality,
	/// optionally rotate / flip, save to a user-selected path. </summary>
	public class PhotoSaveAsDialog : Form
	{
		private readonly Photo _photo;
		private readonly byte[] _sourceBytes;
		/// <summary>
		/// Decoded once from _sourceBytes and never modified; each render starts from a fresh copy
		/// of it.
		/// </summary>
		private Image _originalImage;
		private Image _previewImage;
		/// <summary>
		/// Always one of 0, 90, 180 or 270, kept that way by the modulo in both rotate handlers.
		/// </summary>
		private int _rotation;
		private bool _flipH;
		private bool _flipV;

		/// <summary>
		/// Reads the file before the form is built, so a missing path throws here. The default name
		/// is the cleaned file stem plus a suffix, and the default folder is the source file's own
		/// folder.
		/// </summary>
		public PhotoSaveAsDialog(string localFilePath)
			: this(
				ReadAllBytesOrThrow(localFilePath),
				(MakeSafeFileName(Path.GetFileNameWithoutExtension(localFilePath)) ?? "photo") + Strings.BelmeTra_EditBeforeUpload_Suffix,
				Path.GetDirectoryName(Path.GetFullPath(localFilePath)))
		{
		}

		/// <summary>
		/// True while the constructor fills the combo boxes, because setting SelectedIndex raises
		/// events that would otherwise render the preview several times.
		/// </summary>
		private bool _initialising = true;

		private PhotoSaveAsDialog(byte[] sourceBytes, string defaultStem, string defaultDir)
		{
			this.InitializeComponent();

			_sourceBytes = sourceBytes ?? throw new ArgumentNullException(nameof(sourceBytes));
			this.Text = Strings.BelmeTra_SaveAs_Title;
			this.lblFileName.Text = Strings.BelmeTra_SaveAs_FileLabel;
			this.btnBrowse.Text = "…";
			this.lblFormat.Text = Strings.BelmeTra_SaveAs_FormatLabel;
			this.lblSize.Text = Strings.BelmeTra_SaveAs_SizeLabel;
			this.lblQuality.Text = Strings.BelmeTra_SaveAs_QualityLabel;
			this.lblRotation.Text = Strings.BelmeTra_SaveAs_RotationLabel;
			this.btnRotateCcw.Text = "⟲ 90°";
			this.btnRotateCw.Text = "⟳ 90°";
			this.btnFlipH.Text = "↔";
			this.btnFlipV.Text = "↕";
			this.btnSave.Text = Strings.BelmeTra_Album_Save;
			this.btnCancel.Text = Strings.BelmeTra_Cancel;

			try
			{
				// GDI+ needs the source stream to stay open for as long as the Image lives, so the
				// stream is kept reachable through Tag.
				var ms = new MemoryStream(_sourceBytes);
				_originalImage = Image.FromStream(ms);
				_originalImage.Tag = ms; // keep the stream alive
			}
			catch (Exception ex)
			{
				// If decoding fails, _originalImage stays null. RefreshPreview then does nothing,
				// and a later save fails inside RenderOutput, where btnSave_Click's handler
				// reports it.
				MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			this.cmbFormat.Items.Add(new FormatItem("JPEG", "jpg", ImageFormat.Jpeg));
			this.cmbFormat.Items.Add(new FormatItem("PNG", "png", ImageFormat.Png));
			this.cmbFormat.SelectedIndex = 0;

			this.cmbSize.Items.Add(new SizeItem(Strings.BelmeTra_SaveAs_Size_Original, 0));
			this.cmbSize.Items.Add(new SizeItem("2560 px " + Strings.BelmeTra_SaveAs_LongEdgeSuffix, 2560));
			this.cmbSize.Items.Add(new SizeItem("1920 px " + Strings.BelmeTra_SaveAs_LongEdgeSuffix, 1920));
			this.cmbSize.Items.Add(new SizeItem("1280 px " + Strings.BelmeTra_SaveAs_LongEdgeSuffix, 1280));
			this.cmbSize.Items.Add(new SizeItem("640 px " + Strings.BelmeTra_SaveAs_LongEdgeSuffix, 640));
			this.cmbSize.SelectedIndex = 0;

			var baseName = string.IsNullOrWhiteSpace(defaultStem) ? "photo" : defaultStem;
			var dir = string.IsNullOrWhiteSpace(defaultDir)
				? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
				: defaultDir;
			// This runs after the format selection above, so it sets the starting name regardless
			// of what that event handler did.
			this.txtFileName.Text = Path.Combine(dir, baseName + ".jpg");

			// The flag is cleared before the single explicit render, so later control events go
			// through AnyChange normally.
			_initialising = false;
			this.RefreshPreview();
		}

		private static byte[] ReadAllBytesOrThrow(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException(nameof(path));
			}
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("File not found: " + path, path);
			}
			return File.ReadAllBytes(path);
		}

		private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			var f = this.cmbFormat.SelectedItem as FormatItem;
			bool isJpeg = (f?.Format == ImageFormat.Jpeg);
			this.trkQuality.Enabled = isJpeg;
			this.lblQuality.Enabled = isJpeg;
			this.lblQualityValue.Enabled = isJpeg;
			// Suggest new extension on the filename.
			try
			{
				// GetDirectoryName returns null for a root path, and "" keeps Combine working.
				var dir = Path.GetDirectoryName(this.txtFileName.Text) ?? "";
				var stem = Path.GetFileNameWithoutExtension(this.txtFileName.Text);
				var ext = "." + ((FormatItem)this.cmbFormat.SelectedItem).Extension;
				this.txtFileName.Text = Path.Combine(dir, stem + ext);
			}
			catch
			{
				// keep the existing name if the path is broken; we'll validate on save.
			}
			this.AnyChange(sender, e);
		}

		private void AnyChange(object sender, EventArgs e)
		{
			if (_initialising)
			{
				return;
			}
			this.lblQualityValue.Text = this.trkQuality.Value.ToString();
			this.RefreshPreview();
		}

		private void btnRotateCcw_Click(object sender, EventArgs e)
		{
			// Adding 270 instead of subtracting 90 keeps the value non-negative. For example, 0
			// becomes 270, and 90 becomes 0.
			_rotation = (_rotation + 270) % 360;
			this.RefreshPreview();
		}

		private void btnRotateCw_Click(object sender, EventArgs e)
		{
			_rotation = (_rotation + 90) % 360;
			this.RefreshPreview();
		}

		private void btnFlipH_Click(object sender, EventArgs e)
		{
			_flipH = !_flipH;
			this.RefreshPreview();
		}

		private void btnFlipV_Click(object sender, EventArgs e)
		{
			_flipV = !_flipV;
			this.RefreshPreview();
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			var f = this.cmbFormat.SelectedItem as FormatItem;
			this.saveDialog.Filter = f?.Format == ImageFormat.Png
				? "PNG image|*.png|All files|*.*"
				: "JPEG image|*.jpg;*.jpeg|All files|*.*";
			this.saveDialog.FileName = this.txtFileName.Text;
			if (this.saveDialog.ShowDialog(this) == DialogResult.OK)
			{
				this.txtFileName.Text = this.saveDialog.FileName;
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(this.txtFileName.Text))
			{
				// btnSave carries DialogResult.OK, so without this reset the form would close even
				// though nothing was written.
				this.DialogResult = DialogResult.None;
				return;
			}
			try
			{
				using (var outputImage = RenderOutput())
				{
					var outPath = this.txtFileName.Text.Trim();
					var outDir = Path.GetDirectoryName(outPath);
					// CreateDirectory does nothing if the folder already exists. A bare file name
					// has no directory part, so it falls back to the current directory.
					Directory.CreateDirectory(string.IsNullOrEmpty(outDir) ? "." : outDir);

					var f = this.cmbFormat.SelectedItem as FormatItem;
					var fmt = f?.Format ?? ImageFormat.Jpeg;
					if (fmt == ImageFormat.Jpeg)
					{
						var codec = ImageCodecInfo.GetImageDecoders()
							.FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
						var encoderParams = new EncoderParameters(1);
						// The trackbar holds the quality value, which the encoder takes as a long.
						encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, (long)this.trkQuality.Value);
						outputImage.Save(outPath, codec, encoderParams);
					}
					else
					{
						outputImage.Save(outPath, fmt);
					}
					// Set only after a successful write, so it stays null if the user cancels or
					// the save fails.
					this.SavedPath = outPath;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Keeps the dialog open after an error so the user can change the path or
				// settings.
				this.DialogResult = DialogResult.None;
			}
		}

		private void RefreshPreview()
		{
			if (_originalImage == null)
			{
				return;
			}
			try
			{
				// The previous preview is released before it is replaced, because each render
				// allocates a new full bitmap.
				_previewImage?.Dispose();
				_previewImage = RenderOutput();
				this.picPreview.Image = _previewImage;
				this.lblOutputSize.Text = string.Format(
					Strings.BelmeTra_SaveAs_OutputSize_Format,
					_previewImage.Width, _previewImage.Height);
			}
			catch (Exception ex)
			{
				// A render error is shown in the size label instead of a message box, because this
				// runs on every slider movement.
				this.lblOutputSize.Text = ex.Message;
			}
		}

		/// <summary> Apply rotation, flip, then resize (longest-edge cap). The
		/// returned image is owned by the caller. </summary>
		private Image RenderOutput()
		{
			// Copies the original so that RotateFlip, which works in place, never changes
			// _originalImage.
			var bmp = new Bitmap(_originalImage);

			// Combine rotation + flip into one RotateFlipType.
			RotateFlipType rf;
			// Rotation and both flips map to one RotateFlipType value. For example, 90 with only
			// _flipH set gives Rotate90FlipX, which rotates first and then mirrors.
			switch (_rotation)
			{
				case 90: rf = _flipH ? (_flipV ? RotateFlipType.Rotate90FlipXY : RotateFlipType.Rotate90FlipX) : (_flipV ? RotateFlipType.Rotate90FlipY : RotateFlipType.Rotate90FlipNone); break;
				case 180: rf = _flipH ? (_flipV ? RotateFlipType.Rotate180FlipXY : RotateFlipType.Rotate180FlipX) : (_flipV ? RotateFlipType.Rotate180FlipY : RotateFlipType.Rotate180FlipNone); break;
				case 270: rf = _flipH ? (_flipV ? RotateFlipType.Rotate270FlipXY : RotateFlipType.Rotate270FlipX) : (_flipV ? RotateFlipType.Rotate270FlipY : RotateFlipType.Rotate270FlipNone); break;
				default: rf = _flipH ? (_flipV ? RotateFlipType.RotateNoneFlipXY : RotateFlipType.RotateNoneFlipX) : (_flipV ? RotateFlipType.RotateNoneFlipY : RotateFlipType.RotateNoneFlipNone); break;
			}
			if (rf != RotateFlipType.RotateNoneFlipNone)
			{
				bmp.RotateFlip(rf);
			}

			// Resizing happens after rotation, so the cap applies to the long edge as it is
			// displayed.
			int longEdge = ((SizeItem)this.cmbSize.SelectedItem).LongEdgePixels;
			int w = bmp.Width, h = bmp.Height;
			if (longEdge > 0 && Math.Max(w, h) > longEdge)
			{
				// Both sides scale by the same factor, which keeps the aspect ratio. For 4000×3000
				// with a 1920 cap, the scale is 0.48 and the result is 1920×1440. With a 640 cap
				// it is 640×480.
				double scale = (double)longEdge / Math.Max(w, h);
				// Truncating can reach zero for very thin images, so each side is held at one
				// pixel or more.
				int nw = Math.Max(1, (int)(w * scale));
				int nh = Math.Max(1, (int)(h * scale));
				var resized = new Bitmap(nw, nh);
				using (var g = Graphics.FromImage(resized))
				{
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					g.DrawImage(bmp, 0, 0, nw, nh);
				}
				// The unscaled copy is no longer needed, and the caller owns only the resized
				// bitmap.
				bmp.Dispose();
				return resized;
			}
			return bmp;
		}

		private static string MakeSafeFileName(string s)
		{
			// Null or empty input gives null. A name made only of dots or spaces trims down to an
			// empty string instead, which the caller's null fallback does not catch.
			if (string.IsNullOrEmpty(s))
			{
				return null;
			}
			var invalid = Path.GetInvalidFileNameChars();
			var sb = new System.Text.StringBuilder(s.Length);
			foreach (var c in s)
			{
				// Each character that is not allowed in a file name becomes '_'. For example,
				// "a:b." becomes "a_b" after the trailing dot is trimmed.
				sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
			}
			var t = sb.ToString().Trim().TrimEnd('.');
			// Long stems are cut to 80 characters so the suggested path stays short.
			return t.Length <= 80 ? t : t.Substring(0, 80);
		}

		/// <summary>
		/// Its ToString supplies the combo box text, and Extension is used to rewrite the file name
		/// when the format changes.
		/// </summary>
		private sealed class FormatItem
		{
			public string Display { get; }
			public string Extension { get; }
			public ImageFormat Format { get; }
			public FormatItem(string display, string extension, ImageFormat format)
			{ Display = display; Extension = extension; Format = format; }
			public override string ToString() => Display;
		}

		private sealed class SizeItem
		{
			public string Display { get; }
			public int LongEdgePixels { get; }
			/// <summary>
			/// A LongEdgePixels value of 0 means no cap, so RenderOutput's resize branch is
			/// skipped.
			/// </summary>
			public SizeItem(string display, int longEdge) { Display = display; LongEdgePixels = longEdge; }
			public override string ToString() => Display;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Releases the preview and the source image. Errors are swallowed so that a
				// failure here cannot stop base.Dispose from running.
				try { _previewImage?.Dispose(); } catch { }
				try { _originalImage?.Dispose(); } catch { }
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.picPreview = new System.Windows.Forms.PictureBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblFormat = new System.Windows.Forms.Label();
			this.cmbFormat = new System.Windows.Forms.ComboBox();
			this.lblSize = new System.Windows.Forms.Label();
			this.cmbSize = new System.Windows.Forms.ComboBox();
			this.lblQuality = new System.Windows.Forms.Label();
			this.trkQuality = new System.Windows.Forms.TrackBar();
			this.lblQualityValue = new System.Windows.Forms.Label();
			this.lblRotation = new System.Windows.Forms.Label();
			this.btnRotateCcw = new System.Windows.Forms.Button();
			this.btnRotateCw = new System.Windows.Forms.Button();
			this.btnFlipH = new System.Windows.Forms.Button();
			this.btnFlipV = new System.Windows.Forms.Button();
			this.lblOutputSize = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.saveDialog = new System.Windows.Forms.SaveFileDialog();

			((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkQuality)).BeginInit();
			this.SuspendLayout();

			this.picPreview.Location = new System.Drawing.Point(14, 14);
			this.picPreview.Size = new System.Drawing.Size(220, 220);
			this.picPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picPreview.BackColor = System.Drawing.Color.WhiteSmoke;

			this.lblFileName.Location = new System.Drawing.Point(250, 14);
			this.lblFileName.AutoSize = true;

			this.txtFileName.Location = new System.Drawing.Point(250, 34);
			this.txtFileName.Size = new System.Drawing.Size(290, 23);

			this.btnBrowse.Location = new System.Drawing.Point(546, 33);
			this.btnBrowse.Size = new System.Drawing.Size(36, 26);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

			this.lblFormat.Location = new System.Drawing.Point(250, 66);
			this.lblFormat.AutoSize = true;

			this.cmbFormat.Location = new System.Drawing.Point(250, 86);
			this.cmbFormat.Size = new System.Drawing.Size(160, 23);
			this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFormat_SelectedIndexChanged);

			this.lblSize.Location = new System.Drawing.Point(250, 118);
			this.lblSize.AutoSize = true;

			this.cmbSize.Location = new System.Drawing.Point(250, 138);
			this.cmbSize.Size = new System.Drawing.Size(290, 23);
			this.cmbSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSize.SelectedIndexChanged += new System.EventHandler(this.AnyChange);

			this.lblQuality.Location = new System.Drawing.Point(250, 170);
			this.lblQuality.AutoSize = true;

			this.trkQuality.Location = new System.Drawing.Point(250, 190);
			this.trkQuality.Size = new System.Drawing.Size(260, 45);
			this.trkQuality.Minimum = 30;
			this.trkQuality.Maximum = 100;
			this.trkQuality.Value = 85;
			this.trkQuality.TickFrequency = 10;
			this.trkQuality.ValueChanged += new System.EventHandler(this.AnyChange);

			this.lblQualityValue.Location = new System.Drawing.Point(516, 200);
			this.lblQualityValue.AutoSize = false;
			this.lblQualityValue.Size = new System.Drawing.Size(64, 24);
			this.lblQualityValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

			this.lblRotation.Location = new System.Drawing.Point(14, 246);
			this.lblRotation.AutoSize = true;

			this.btnRotateCcw.Location = new System.Drawing.Point(14, 268);
			this.btnRotateCcw.Size = new System.Drawing.Size(48, 32);
			this.btnRotateCcw.Click += new System.EventHandler(this.btnRotateCcw_Click);

			this.btnRotateCw.Location = new System.Drawing.Point(68, 268);
			this.btnRotateCw.Size = new System.Drawing.Size(48, 32);
			this.btnRotateCw.Click += new System.EventHandler(this.btnRotateCw_Click);

			this.btnFlipH.Location = new System.Drawing.Point(122, 268);
			this.btnFlipH.Size = new System.Drawing.Size(48, 32);
			this.btnFlipH.Click += new System.EventHandler(this.btnFlipH_Click);

			this.btnFlipV.Location = new System.Drawing.Point(176, 268);
			this.btnFlipV.Size = new System.Drawing.Size(48, 32);
			this.btnFlipV.Click += new System.EventHandler(this.btnFlipV_Click);

			this.lblOutputSize.Location = new System.Drawing.Point(250, 248);
			this.lblOutputSize.AutoSize = false;
			this.lblOutputSize.Size = new System.Drawing.Size(330, 24);
			this.lblOutputSize.ForeColor = System.Drawing.Color.DimGray;

			this.btnSave.Location = new System.Drawing.Point(396, 312);
			this.btnSave.Size = new System.Drawing.Size(90, 30);
			this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

			this.btnCancel.Location = new System.Drawing.Point(490, 312);
			this.btnCancel.Size = new System.Drawing.Size(90, 30);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.AcceptButton = this.btnSave;
			this.CancelButton = this.btnCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 356);
			this.Controls.Add(this.picPreview);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblFormat);
			this.Controls.Add(this.cmbFormat);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.cmbSize);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.trkQuality);
			this.Controls.Add(this.lblQualityValue);
			this.Controls.Add(this.lblRotation);
			this.Controls.Add(this.btnRotateCcw);
			this.Controls.Add(this.btnRotateCw);
			this.Controls.Add(this.btnFlipH);
			this.Controls.Add(this.btnFlipV);
			this.Controls.Add(this.lblOutputSize);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PhotoSaveAsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save photo as";

			((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkQuality)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox picPreview;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblFormat;
		private System.Windows.Forms.ComboBox cmbFormat;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.ComboBox cmbSize;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.TrackBar trkQuality;
		private System.Windows.Forms.Label lblQualityValue;
		private System.Windows.Forms.Label lblRotation;
		private System.Windows.Forms.Button btnRotateCcw;
		private System.Windows.Forms.Button btnRotateCw;
		private System.Windows.Forms.Button btnFlipH;
		private System.Windows.Forms.Button btnFlipV;
		private System.Windows.Forms.Label lblOutputSize;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.SaveFileDialog saveDialog;

		public string SavedPath { get; private set; }
	}
}
