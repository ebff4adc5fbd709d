// Stand-in for LibVLCSharp.WinForms.VideoView (that package is not served). A Control whose
// MediaPlayer setter hands the control's native window to the player, so the real LibVLCSharp
// (through Debian's libvlc) draws video into it: the X11 window here, the HWND on Windows.
using System.ComponentModel;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WinForms
{
    public class VideoView : Control, ISupportInitialize
    {
        private MediaPlayer _mediaPlayer;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MediaPlayer MediaPlayer
        {
            get => _mediaPlayer;
            set
            {
                if (ReferenceEquals(_mediaPlayer, value)) return;
                Detach();
                _mediaPlayer = value;
                Attach();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Attach();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Detach();
            base.OnHandleDestroyed(e);
        }

        private void Attach()
        {
            if (_mediaPlayer == null || !IsHandleCreated) return;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) _mediaPlayer.Hwnd = Handle;
            else _mediaPlayer.XWindow = (uint)Handle.ToInt64();
        }

        private void Detach()
        {
            if (_mediaPlayer == null) return;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) _mediaPlayer.Hwnd = IntPtr.Zero;
            else _mediaPlayer.XWindow = 0;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
