namespace BraroVan.Document.Editor
{
    partial class MediaPlayerControl
    {
        private System.ComponentModel.IContainer components;

        private LibVLCSharp.WinForms.VideoView videoView;
        private System.Windows.Forms.Panel toolBar;
        private System.Windows.Forms.Button btnPlayPause;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.TrackBar seekBar;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Label lblVolume;
        private System.Windows.Forms.TrackBar volumeBar;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer uiTimer;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager? resources =
                new System.ComponentModel.ComponentResourceManager(typeof(MediaPlayerControl));

            this.videoView = new LibVLCSharp.WinForms.VideoView();
            this.toolBar = new System.Windows.Forms.Panel();
            this.btnPlayPause = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.seekBar = new System.Windows.Forms.TrackBar();
            this.lblTime = new System.Windows.Forms.Label();
            this.lblVolume = new System.Windows.Forms.Label();
            this.volumeBar = new System.Windows.Forms.TrackBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uiTimer = new System.Windows.Forms.Timer(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.videoView)).BeginInit();
            this.toolBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.seekBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).BeginInit();
            this.SuspendLayout();

            // videoView
            this.videoView.BackColor = System.Drawing.Color.Black;
            this.videoView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoView.Location = new System.Drawing.Point(0, 0);
            this.videoView.MediaPlayer = null;
            this.videoView.Name = "videoView";
            this.videoView.Size = new System.Drawing.Size(640, 324);
            this.videoView.TabIndex = 0;
            this.videoView.Text = "videoView";

            // toolBar
            this.toolBar.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.toolBar.Controls.Add(this.btnPlayPause);
            this.toolBar.Controls.Add(this.btnStop);
            this.toolBar.Controls.Add(this.seekBar);
            this.toolBar.Controls.Add(this.lblTime);
            this.toolBar.Controls.Add(this.lblVolume);
            this.toolBar.Controls.Add(this.volumeBar);
            this.toolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolBar.Location = new System.Drawing.Point(0, 324);
            this.toolBar.Name = "toolBar";
            this.toolBar.Size = new System.Drawing.Size(640, 36);
            this.toolBar.TabIndex = 1;

            // btnPlayPause
            this.btnPlayPause.FlatAppearance.BorderSize = 0;
            this.btnPlayPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPlayPause.Font = new System.Drawing.Font("Segoe UI Symbol", 11F);
            this.btnPlayPause.ForeColor = System.Drawing.Color.White;
            this.btnPlayPause.Location = new System.Drawing.Point(4, 4);
            this.btnPlayPause.Name = "btnPlayPause";
            this.btnPlayPause.Size = new System.Drawing.Size(36, 28);
            this.btnPlayPause.TabIndex = 0;
            this.btnPlayPause.TabStop = false;
            this.btnPlayPause.Text = "▶";
            this.btnPlayPause.UseVisualStyleBackColor = false;
            this.btnPlayPause.Click += new System.EventHandler(BtnPlayPause_Click);

            // btnStop
            this.btnStop.FlatAppearance.BorderSize = 0;
            this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStop.Font = new System.Drawing.Font("Segoe UI Symbol", 11F);
            this.btnStop.ForeColor = System.Drawing.Color.White;
            this.btnStop.Location = new System.Drawing.Point(42, 4);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(36, 28);
            this.btnStop.TabIndex = 1;
            this.btnStop.TabStop = false;
            this.btnStop.Text = "■";
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Click += new System.EventHandler(BtnStop_Click);

            // seekBar
            this.seekBar.Anchor = System.Windows.Forms.AnchorStyles.Top |
                                  System.Windows.Forms.AnchorStyles.Bottom |
                                  System.Windows.Forms.AnchorStyles.Left |
                                  System.Windows.Forms.AnchorStyles.Right;
            this.seekBar.AutoSize = false;
            this.seekBar.LargeChange = 50;
            this.seekBar.Location = new System.Drawing.Point(82, 4);
            this.seekBar.Maximum = 1000;
            this.seekBar.Name = "seekBar";
            this.seekBar.Size = new System.Drawing.Size(330, 28);
            this.seekBar.SmallChange = 10;
            this.seekBar.TabIndex = 2;
            this.seekBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.seekBar.Scroll += new System.EventHandler(SeekBar_Scroll);
            this.seekBar.MouseUp += new System.Windows.Forms.MouseEventHandler(SeekBar_MouseUp);

            // lblTime
            this.lblTime.Anchor = System.Windows.Forms.AnchorStyles.Top |
                                  System.Windows.Forms.AnchorStyles.Right;
            this.lblTime.AutoSize = false;
            this.lblTime.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblTime.ForeColor = System.Drawing.Color.White;
            this.lblTime.Location = new System.Drawing.Point(418, 10);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(96, 18);
            this.lblTime.TabIndex = 3;
            this.lblTime.Text = "00:00 / 00:00";
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // lblVolume
            this.lblVolume.Anchor = System.Windows.Forms.AnchorStyles.Top |
                                    System.Windows.Forms.AnchorStyles.Right;
            this.lblVolume.AutoSize = false;
            this.lblVolume.Font = new System.Drawing.Font("Segoe UI Symbol", 11F);
            this.lblVolume.ForeColor = System.Drawing.Color.White;
            this.lblVolume.Location = new System.Drawing.Point(516, 7);
            this.lblVolume.Name = "lblVolume";
            this.lblVolume.Size = new System.Drawing.Size(20, 22);
            this.lblVolume.TabIndex = 4;
            this.lblVolume.Text = "🔊";
            this.lblVolume.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // volumeBar
            this.volumeBar.Anchor = System.Windows.Forms.AnchorStyles.Top |
                                    System.Windows.Forms.AnchorStyles.Right;
            this.volumeBar.AutoSize = false;
            this.volumeBar.Location = new System.Drawing.Point(538, 4);
            this.volumeBar.Maximum = 100;
            this.volumeBar.Name = "volumeBar";
            this.volumeBar.Size = new System.Drawing.Size(98, 28);
            this.volumeBar.TabIndex = 5;
            this.volumeBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.volumeBar.Value = 80;
            this.volumeBar.Scroll += new System.EventHandler(VolumeBar_Scroll);

            // uiTimer
            this.uiTimer.Interval = 250;
            this.uiTimer.Tick += new System.EventHandler(UiTimer_Tick);

            // MediaPlayerControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.videoView);
            this.Controls.Add(this.toolBar);
            this.Name = "MediaPlayerControl";
            this.Size = new System.Drawing.Size(640, 360);

            ((System.ComponentModel.ISupportInitialize)(this.videoView)).EndInit();
            this.toolBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.seekBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.volumeBar)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
