/*
 * A scrollable WinForms panel that moves its content live while a scroll thumb is dragged, can
 * mirror its window into right-to-left layout, and builds its font from settings shared by all
 * instances. SetFontProperties fills static font fields, and each constructor call reads them
 * through SetFont, so the settings must be in place before panels are created. WndProc intercepts
 * scroll, wheel and mouse-activate messages, calls the Win32 scroll-info functions through
 * P/Invoke, and then lets the base panel handle each message. Right2Left feeds CreateParams, which
 * adds the mirroring styles when the window is built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace panel_template
{
    public class CPanelTemplate:System.Windows.Forms.Panel 
    {
        /// <summary>
        /// Mirrors the Win32 SCROLLINFO layout field for field in sequential order. cbSize must be
        /// set to the marshalled size, which is 28 bytes for seven ints, before the struct is
        /// passed to GetScrollInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ScrollInfoStruct
        {
            public int cbSize;
            public int fMask;
            public int nMin;
            public int nMax;
            public int nPage;
            public int nPos;
            public int nTrackPos;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetScrollInfo(IntPtr hWnd, int fnBar, ref ScrollInfoStruct lpScrollInfo);

        [DllImport("User32")]
        private static extern bool SetScrollInfo(IntPtr hWnd, int fnBar, ref ScrollInfoStruct lpScrollInfo, bool redraw);

        public int LocationX;
        public int LocationY;
        public int vBoxCount;
        public int hBoxCount;
        public bool processNeeded;
        private bool isRight2Left;
        public int spacer;
        public int offset;
        public bool isSpinFocus;
        public delegate void DeleOnMouseActivate();
        public DeleOnMouseActivate deleOnMouseActivate = null;

        /// <summary>
        /// Turns a ScrollEventType back into its Win32 scroll-code number, the inverse of
        /// GetScrollEventType. Every named enum value is mapped, so -1 comes back only for an
        /// integer cast to the enum that has no name.
        /// </summary>
        private int GetSBFromScrollEventType(ScrollEventType type)
        {
            int result = -1;

            switch (type)
            {
                case ScrollEventType.SmallDecrement:
                    result = 0;
                    break;
                case ScrollEventType.SmallIncrement:
                    result = 1;
                    break;
                case ScrollEventType.LargeDecrement:
                    result = 2;
                    break;
                case ScrollEventType.LargeIncrement:
                    result = 3;
                    break;
                case ScrollEventType.ThumbTrack:
                    result = 5;
                    break;
                case ScrollEventType.First:
                    result = 6;
                    break;
                case ScrollEventType.Last:
                    result = 7;
                    break;
                case ScrollEventType.ThumbPosition:
                    result = 4;
                    break;
                case ScrollEventType.EndScroll:
                    result = 8;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reads the scroll code from the low word of a scroll message's wParam. The numbers follow
        /// the Win32 codes, so 4 is ThumbPosition and 5 is ThumbTrack even though the cases are not
        /// in numeric order, and any unknown code is treated as EndScroll.
        /// </summary>
        private ScrollEventType GetScrollEventType(int wParam)
        {
            ScrollEventType type = ScrollEventType.SmallDecrement;

            switch (LoWord(wParam))
            {
                case 0:
                    type = ScrollEventType.SmallDecrement;
                    break;
                case 1:
                    type = ScrollEventType.SmallIncrement;
                    break;
                case 2:
                    type = ScrollEventType.LargeDecrement;
                    break;
                case 3:
                    type = ScrollEventType.LargeIncrement;
                    break;
                case 5:
                    type = ScrollEventType.ThumbTrack;
                    break;
                case 6:
                    type = ScrollEventType.First;
                    break;
                case 7:
                    type = ScrollEventType.Last;
                    break;
                case 4:
                    type = ScrollEventType.ThumbPosition;
                    break;
                case 8:
                    type = ScrollEventType.EndScroll;
                    break;
                default:
                    type = ScrollEventType.EndScroll;
                    break;
            }

            return type;
        }
        /// <summary>
        /// Returns the high 16 bits and keeps their sign when the top bit is set. For example, a
        /// value whose high word holds -120 gives -120 through the arithmetic shift, while a
        /// positive value is masked to 0 through 0xffff.
        /// </summary>
        static int HiWord(int number)
        {
            if ((number & 0x80000000) == 0x80000000)
                return (number >> 16);
            else
                return (number >> 16) & 0xffff;
        }

        /// <summary>
        /// Always returns the unsigned low 16 bits, from 0 to 0xffff.
        /// </summary>
        static int LoWord(int number)
        {
            return number & 0xffff;
        }

        /// <summary>
        /// Extended window styles: the first mirrors the panel's layout, and the second stops child
        /// windows from inheriting that mirroring.
        /// </summary>
        private const int WS_EX_LAYOUTRTL = 0x400000;
        private const int WS_EX_NOINHERITLAYOUT = 0x100000;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WM_VSCROLL = 0x115;
        private const int WM_MOUSEACTIVATE = 0x21;
        /// <summary>
        /// Setting this value raises the RightToLeftChanged notification even when the value is
        /// unchanged.
        /// </summary>
        [Description("Change to the right-to-left layout."), Category("Appearance"), DefaultValue(false), Browsable(true), Localizable(true)]
        public bool Right2Left
        {
            get { return isRight2Left; }
            set
            {
                if (isRight2Left != value)
                {
                    isRight2Left = value;
                }
                base.OnRightToLeftChanged(EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// WinForms reads CreateParams when it creates the window handle, so the right-to-left
        /// styles apply to handles created after Right2Left is set. Design mode leaves them out so
        /// the designer shows an unmirrored panel.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                if (Right2Left && !base.DesignMode)
                {
                    createParams.ExStyle |= (WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT);
                }
                
                return createParams;
            }
        }
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Font panelFont = null;
        /// <summary>
        /// InitializeComponent runs before SetFont, so the components container exists before the
        /// font is assigned. The two styles turn on double buffering to reduce flicker while the
        /// content scrolls.
        /// </summary>
        public CPanelTemplate()
        {
            LocationX = 0;
            LocationY = 0;

            vBoxCount = 0;
            hBoxCount = 0;
            offset = 0;

            processNeeded = false;
            isRight2Left = false;
            isSpinFocus = false;
            spacer = 0;
            InitializeComponent();

            SetFont();
            deleOnMouseActivate = null;
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
        protected override void WndProc(ref Message msg)
        {
            try
            {
                // A message addressed to another window is dropped here, and the base handler
                // never sees it.
                if (msg.HWnd != this.Handle)
                    return;
                switch (msg.Msg)
                {
                    case WM_MOUSEACTIVATE:
                        // The callback runs before default activation processing, so a subscriber
                        // sees each click-activation first.
                        if(deleOnMouseActivate != null)
                            deleOnMouseActivate();
                        base.WndProc(ref msg);
                        break;

                    case WM_MOUSEWHEEL:
                        // While isSpinFocus is true, wheel messages are swallowed, so the panel
                        // does not scroll under the wheel.
                        if (isSpinFocus)
                            return;
                        base.WndProc(ref msg);
                        break;

                    case WM_VSCROLL: //Vertical
                    ScrollInfoStruct vSi = new ScrollInfoStruct();
                        vSi.fMask = 0x17; //SIF_TRACKPOS|SIF_RANGE|SIF_PAGE|SIF_POS
                        vSi.cbSize = Marshal.SizeOf(vSi);
                        // Bar 1 selects the vertical scroll bar and bar 0 the horizontal one, as
                        // in the Win32 SB_VERT and SB_HORZ values.
                        GetScrollInfo(msg.HWnd, 1, ref vSi);
                        ScrollEventType vSEvent = GetScrollEventType(msg.WParam.ToInt32());
                        // During a thumb drag, the committed position lags behind the thumb.
                        // Copying nTrackPos into nPos and writing it back moves the content with
                        // the thumb. The display rectangle takes a negative offset, so a track
                        // position of 120 puts the content at y = -120.
                        if (vSEvent == ScrollEventType.ThumbTrack && vSi.nPos != vSi.nTrackPos)
                        {
                            if (vSi.nPos < vSi.nMin) vSi.nPos = vSi.nMin;
                            else if (vSi.nPos > vSi.nMax) vSi.nPos = vSi.nMax;
                            vSi.nPos= vSi.nTrackPos;
                            SetScrollInfo(this.Handle, 1, ref vSi, true);
                            this.SetDisplayRectLocation(this.AutoScrollPosition.X, -vSi.nPos);
                        }
                        // The default handler still runs after the live update, so the framework's
                        // own scroll processing and events go on as usual.
                        base.WndProc(ref msg);
                        break;

                    case 0x114: //Horizontal
                        ScrollInfoStruct hSi = new ScrollInfoStruct();
                        hSi.fMask = 0x17; //SIF_TRACKPOS|SIF_RANGE|SIF_PAGE|SIF_POS
                        hSi.cbSize = Marshal.SizeOf(hSi);
                        GetScrollInfo(msg.HWnd, 0, ref hSi);
                        ScrollEventType hSEvent = GetScrollEventType(msg.WParam.ToInt32());
                        // Does the same live-drag update as the vertical case, but on the
                        // horizontal bar. Here the X offset follows the thumb, and the current Y
                        // scroll position is kept.
                        if (hSEvent == ScrollEventType.ThumbTrack && hSi.nPos != hSi.nTrackPos)
                        {
                            if (hSi.nPos < hSi.nMin) hSi.nPos = hSi.nMin;
                            else if (hSi.nPos > hSi.nMax) hSi.nPos = hSi.nMax;
                            hSi.nPos= hSi.nTrackPos;
                            SetScrollInfo(this.Handle, 0, ref hSi, true);
                            this.SetDisplayRectLocation(-hSi.nPos, this.AutoScrollPosition.Y);
                        }
                        base.WndProc(ref msg);
                        break;

                    default:
                        base.WndProc(ref msg);
                        break;
                }
            }
            catch (Exception)
            {
                // If the custom handling throws an exception, the message falls through to the
                // default handler instead of passing the exception on.
                base.WndProc(ref msg);
            }
        }
        /// <summary>
        /// A shared family is used only when the shared size is nonzero too, and otherwise both
        /// fall back to the defaults. The new Font is kept in panelFont so that Dispose can release
        /// it.
        /// </summary>
        protected void SetFont()
        {
            if (FONT_FAMILY != null && 0 != FONT_SIZE)
            {
                this.Font = panelFont = new Font(FONT_FAMILY, FONT_SIZE);
            }
            else
            {
                this.Font = panelFont = new Font(DEFAULT_FONT_FAMILY, DEFAULT_FONT_SIZE);
            }
        }
        private const string DEFAULT_FONT_FAMILY = "Arial Unicode MS";
        private const float DEFAULT_FONT_SIZE = 8.25F;
        private const float DEFAULT_TOPIC_FONT_SIZE = 12F;
        private const float DEFAULT_TITLE_FONT_SIZE = 16F;
        public static string FONT_FAMILY;
        public static float FONT_SIZE;
        public static float TOPIC_FONT_SIZE;
        public static float TITLE_FONT_SIZE;

        /// <summary>
        /// Family and size are stored only together and only when the name is not empty and the
        /// size is nonzero, and otherwise the earlier values stay. The topic and title sizes are
        /// set as a pair. For example, a call with topic size 0 and title size 14 resets both to 12
        /// and 16.
        /// </summary>
        public static void SetFontProperties(string fontFamily, float fontSize, float topicFontSize, float titleFontSize)
        {
            if (fontFamily != null && !fontFamily.Equals(string.Empty) && 0 != fontSize)
            {
                FONT_FAMILY = fontFamily;
                FONT_SIZE = fontSize;
            }
            if (topicFontSize > 0 && titleFontSize > 0)
            {
                TOPIC_FONT_SIZE = topicFontSize;
                TITLE_FONT_SIZE = titleFontSize;
            }
            else
            {
                TOPIC_FONT_SIZE = DEFAULT_TOPIC_FONT_SIZE;
                TITLE_FONT_SIZE = DEFAULT_TITLE_FONT_SIZE;
            }
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Controls do not dispose a font they are given, so the panel releases its own.
                panelFont.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion


    }
}
