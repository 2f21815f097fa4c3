namespace Cleaner.Win.Controls
{
    using Cleaner.Lib.Helper;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// TextBox that shows a grey cue banner while the text is empty, looked up from WatermarkKey,
    /// and keeps InnerMargin pixels free on its right for a button laid over it.
    /// </summary>
    internal class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// String overload for EM_SETCUEBANNER, whose lParam must be a Unicode string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hwnd, uint wMsg, int wParam, int lParam);

        /// <summary>
        /// ECM_FIRST is 0x1500.
        /// </summary>
        private const uint EM_SETCUEBANNER = 0x1500 + 1;
        private const uint EM_SETMARGINS = 0xD3;
        private const int EC_RIGHTMARGIN = 0x2;

        private string _watermark;
        private string _watermarkKey;
        private int _innerMargin;
        private bool _showWatermarkWhenFocused;

        /// <summary>
        /// The subscription lets the banner follow a change of language.
        /// </summary>
        public WatermarkTextBox()
        {
            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += (s, e) => InitWatermark();
        }

        public string Watermark
        {
            get { return _watermark; }
            set
            {
                _watermark = value;
                SetCueBanner();
            }
        }

        /// <summary>
        /// Setting the key replaces Watermark with the looked-up text straight away.
        /// </summary>
        [DefaultValue(null)]
        public string WatermarkKey
        {
            get { return _watermarkKey; }
            set
            {
                _watermarkKey = value;
                InitWatermark();
            }
        }

        public bool ShowWatermarkWhenFocused
        {
            get { return _showWatermarkWhenFocused; }
            set
            {
                _showWatermarkWhenFocused = value;
                SetCueBanner();
            }
        }

        public int InnerMargin
        {
            get { return _innerMargin; }
            set
            {
                _innerMargin = value;
                SetMargin();
            }
        }

        private void InitWatermark()
        {
            // Without a key, a Watermark set directly is left as it is.
            if (WatermarkKey == null) return;
            // Falls back to the key when the lookup returns null, as CleanerLabel does.
            Watermark = ServiceLocator.CultureManager == null ? WatermarkKey : (ServiceLocator.CultureManager.GetString(WatermarkKey) ?? WatermarkKey);
        }

        private void SetCueBanner()
        {
            // Before the handle exists, the value is only stored; OnHandleCreated sends it later.
            if (IsHandleCreated)
                SendMessage(Handle, EM_SETCUEBANNER, ShowWatermarkWhenFocused ? 1u : 0u, Watermark);
        }

        private void SetMargin()
        {
            if (IsHandleCreated)
                SendMessage(Handle, EM_SETMARGINS, EC_RIGHTMARGIN, InnerMargin << 16);
        }

        /// <summary>
        /// A recreated handle loses the native settings, so both are sent again every time a handle
        /// is created.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SetCueBanner();
            SetMargin();
        }
    }
}
