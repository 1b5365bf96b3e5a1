/*
 * Tests the panel by building it, sometimes inside a shown form, and checking its scrolling,
 * shared font settings, right-to-left styles and handling of raw window messages.
 * ShowScrollingPanel gives a hosted panel whose content is larger than its window, and Send hands
 * it messages directly. The font test changes static values and resets them at its end, so tests
 * that run later start from the defaults.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The font settings are static, so no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace panel_template
{
    public class CPanelTemplateTests
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;

        /// <summary>
        /// Returns the form for the caller to dispose, with the panel through the out argument. A
        /// 600 by 900 label inside a 200 by 150 client area makes both scroll bars needed.
        /// </summary>
        private static Form ShowScrollingPanel(out CPanelTemplate panel)
        {
            Form form = new Form();
            form.ClientSize = new Size(200, 150);
            panel = new CPanelTemplate();
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            Label content = new Label();
            content.Location = new Point(0, 0);
            content.Size = new Size(600, 900);
            panel.Controls.Add(content);
            form.Controls.Add(panel);
            // Showing the form and pumping events creates the handles and lays out the panel
            // before any test reads its scroll state.
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static void Send(CPanelTemplate panel, IntPtr hWnd, int msg, int wParam)
        {
            Message message = Message.Create(hWnd, msg, new IntPtr(wParam), IntPtr.Zero);
            // Going through WindowTarget delivers the message at once, without the message queue,
            // so its effect can be checked on the next line.
            panel.WindowTarget.OnMessage(ref message);
        }

        [Fact]
        public void HostedPanelScrollsItsLargerContent()
        {
            CPanelTemplate panel;
            using (Form form = ShowScrollingPanel(out panel))
            {
                Assert.True(panel.VerticalScroll.Visible);
                Assert.True(panel.HorizontalScroll.Visible);
                panel.AutoScrollPosition = new Point(100, 300);
                // WinForms reports AutoScrollPosition as negative offsets even though it was set
                // with positive ones.
                Assert.Equal(new Point(-100, -300), panel.AutoScrollPosition);
            }
        }

        [Fact]
        public void SharedFontSettingsApplyToPanelsMadeAfterwards()
        {
            CPanelTemplate.FONT_FAMILY = null;
            CPanelTemplate.FONT_SIZE = 0;
            using (CPanelTemplate panel = new CPanelTemplate())
            {
                // With the family cleared and the size at zero, a new panel takes these defaults.
                Assert.Equal("Arial Unicode MS", panel.Font.OriginalFontName);
                Assert.Equal(8.25F, panel.Font.Size);
            }

            CPanelTemplate.SetFontProperties("Courier New", 10F, 14F, 20F);
            Assert.Equal(14F, CPanelTemplate.TOPIC_FONT_SIZE);
            Assert.Equal(20F, CPanelTemplate.TITLE_FONT_SIZE);

            // Each of these three calls carries at least one empty, null, zero or negative value.
            // Together they leave the panel font at Courier New 10, while topic and title sizes
            // end at 12 and 16.
            CPanelTemplate.SetFontProperties("", 11F, 0F, 20F);
            CPanelTemplate.SetFontProperties(null, 11F, 14F, -1F);
            CPanelTemplate.SetFontProperties("Verdana", 0F, -1F, 20F);
            Assert.Equal(12F, CPanelTemplate.TOPIC_FONT_SIZE);
            Assert.Equal(16F, CPanelTemplate.TITLE_FONT_SIZE);
            using (CPanelTemplate panel = new CPanelTemplate())
            {
                Assert.Equal("Courier New", panel.Font.OriginalFontName);
                Assert.Equal(10F, panel.Font.Size);
            }
            CPanelTemplate.FONT_FAMILY = null;
            CPanelTemplate.FONT_SIZE = 0;
        }

        [Fact]
        public void Right2LeftRaisesChangeAndSetsLayoutStyles()
        {
            // CreateParams is protected, so it is read through reflection.
            PropertyInfo createParams = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);
            using (CPanelTemplate panel = new CPanelTemplate())
            {
                int raised = 0;
                panel.RightToLeftChanged += (sender, e) => raised++;
                panel.Right2Left = true;
                Assert.Equal(1, raised);
                Assert.Equal(0x500000, ((CreateParams)createParams.GetValue(panel)).ExStyle & 0x500000);
                panel.Right2Left = false;
                Assert.Equal(2, raised);
                Assert.Equal(0, ((CreateParams)createParams.GetValue(panel)).ExStyle & 0x500000);
            }
        }

        [Fact]
        public void MouseActivateCallsDelegateForOwnWindowOnly()
        {
            using (CPanelTemplate panel = new CPanelTemplate())
            using (Control other = new Control())
            {
                // This message goes out before any delegate is assigned, so the panel must handle
                // it without one.
                Send(panel, panel.Handle, WM_MOUSEACTIVATE, 0);
                int calls = 0;
                panel.deleOnMouseActivate = () => calls++;
                Send(panel, panel.Handle, WM_MOUSEACTIVATE, 0);
                Assert.Equal(1, calls);
                // A message whose handle is another window's does not reach the delegate.
                Send(panel, other.Handle, WM_MOUSEACTIVATE, 0);
                Assert.Equal(1, calls);
            }
        }

        [Fact]
        public void WheelScrollsUnlessSpinControlHasFocus()
        {
            CPanelTemplate panel;
            using (Form form = ShowScrollingPanel(out panel))
            {
                panel.isSpinFocus = true;
                // The high word of wParam holds the wheel delta; a negative 120 is one notch
                // toward the user.
                Send(panel, panel.Handle, WM_MOUSEWHEEL, -120 << 16);
                Assert.Equal(0, panel.AutoScrollPosition.Y);
                panel.isSpinFocus = false;
                Send(panel, panel.Handle, WM_MOUSEWHEEL, -120 << 16);
                // A negative Y shows that the content scrolled down.
                Assert.True(panel.AutoScrollPosition.Y < 0);
            }
        }

        [Fact]
        public void ThumbTrackIsHandedOnWhereUser32IsMissing()
        {
            CPanelTemplate panel;
            using (Form form = ShowScrollingPanel(out panel))
            {
                // The low word holds the scroll code 5 and the high word the position 40. The test
                // passes as long as neither message throws.
                Send(panel, panel.Handle, WM_VSCROLL, (40 << 16) | 5);
                Send(panel, panel.Handle, WM_HSCROLL, (40 << 16) | 5);
            }
        }
    }
}
