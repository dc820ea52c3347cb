/*
 * Screenshots the window from HostApp.DrawnWindow and checks pixel colours of its button, date
 * control and two paging buttons, before and after simulated clicks and forced repaints. Shot
 * pumps the message loop so pending paints are handled, then copies the control's screen area into
 * a bitmap. Near compares colours per channel within a tolerance, and Dark flags pixels below 90
 * on every channel. The one test ends by requiring the bridge's open DC count to be zero, so every
 * paint path it exercises must release its device context.
 */
using System.Drawing;
using System.Windows.Forms;
using LyncHost;
using LyncplusProxy;
using TangramCLR;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class DrawnControlsTests
    {
        /// <summary>
        /// The fixture is taken only so xUnit starts the shared host first; it is not stored.
        /// </summary>
        public DrawnControlsTests(HostFixture fx) { }

        static Bitmap Shot(Control c)
        {
            HostApp.Pump(300);
            var bmp = new Bitmap(c.Width, c.Height);
            // Copying from the screen, rather than rendering into a bitmap, checks what was
            // actually painted, so the control must be visible and not covered.
            using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, c.Size);
            return bmp;
        }

        /// <summary>
        /// Passes when each of R, G and B differs by at most the tolerance, and alpha is ignored;
        /// with the default 6, (100,100,100) against (105,94,100) passes.
        /// </summary>
        static void Near(Color expected, Color actual, int tolerance = 6)
        {
            Assert.True(System.Math.Abs(expected.R - actual.R) <= tolerance && System.Math.Abs(expected.G - actual.G) <= tolerance && System.Math.Abs(expected.B - actual.B) <= tolerance,
                "expected " + expected + ", got " + actual);
        }

        static bool Dark(Color c) { return c.R < 90 && c.G < 90 && c.B < 90; }

        [Fact]
        public void TheDrawnControls_PaintThroughTheWindowDC_AndReleaseEveryDC()
        {
            using (Form f = HostApp.DrawnWindow())
            {
                f.Show();
                var button = (UCButton)f.Controls["button"];
                var date = (UCDateTime)f.Controls["date"];
                Control next = f.Controls["next"], prev = f.Controls["prev"];

                using (Bitmap b = Shot(button))
                {
                    // Samples the padding for the back colour and the left edge at mid-height for
                    // the border, then scans row 15 from x 20 to 59 for at least one dark text
                    // pixel.
                    Near(button.MyBackColor, b.GetPixel(6, 6));
                    Near(button.MyBorderColor, b.GetPixel(0, 15));
                    bool text = false;
                    for (int x = 20; x < 60; x++) text |= Dark(b.GetPixel(x, 15));
                    Assert.True(text);
                }
                // 0x0201 is WM_LBUTTONDOWN with wParam 1 (MK_LBUTTON), sent straight to the
                // button's window.
                Module1.SendMessageW((int)button.Handle, 0x0201, 1, 0);
                using (Bitmap b = Shot(button))
                {
                    // the back colour under a blue overlay of alpha 25
                    Color back = button.MyBackColor;
                    // Red and green are scaled by 230/255, and blue also gains 25; with integer
                    // division, a back colour of (200,200,200) gives (180,180,205), checked within
                    // 3.
                    Near(Color.FromArgb(back.R * 230 / 255, back.G * 230 / 255, (back.B * 230 + 255 * 25) / 255), b.GetPixel(6, 6), 3);
                }
                // a repaint with the mouse still in the button keeps the hover look
                button.Invalidate();
                using (Bitmap b = Shot(button))
                {
                    // After the repaint the back is plain again, but the text must have a pixel
                    // with red above 200 and green below 90.
                    Near(button.MyBackColor, b.GetPixel(6, 6));
                    bool text = false;
                    for (int x = 20; x < 60; x++) text |= b.GetPixel(x, 15).R > 200 && b.GetPixel(x, 15).G < 90;
                    Assert.True(text);
                }

                using (Bitmap b = Shot(date))
                {
                    // Two dark points near the right edge at mid-height hit the glyph there, and
                    // more than 20 dark pixels in the 68 by 16 block from (2,4) stand for the date
                    // text.
                    Near(date.MyBorderColor, b.GetPixel(0, 12));
                    Near(date.MyBackColor, b.GetPixel(date.Width - 30, 5));
                    Assert.True(Dark(b.GetPixel(date.Width - 9, date.Height / 2 + 1)));
                    Assert.True(Dark(b.GetPixel(date.Width - 12, date.Height / 2 - 2)));
                    int dark = 0;
                    for (int x = 2; x < 70; x++) for (int y = 4; y < 20; y++) if (Dark(b.GetPixel(x, y))) dark++;
                    Assert.True(dark > 20, "the date text, dark pixels: " + dark);
                }

                using (Bitmap b = Shot(next))
                {
                    // The white pixels at (13,17) and (16,20) with a non-white (17,17) tell this
                    // glyph from prev's, which is white at (17,17) and not at (13,17).
                    Near(Color.FromArgb(240, 240, 240), b.GetPixel(15, 3));
                    Near(Color.FromArgb(120, 120, 120), b.GetPixel(2, 20));
                    Near(Color.White, b.GetPixel(13, 17));
                    Near(Color.White, b.GetPixel(16, 20));
                    Assert.NotEqual(Color.White.ToArgb(), b.GetPixel(17, 17).ToArgb());
                }
                using (Bitmap b = Shot(prev))
                {
                    Near(Color.White, b.GetPixel(15, 3));
                    Near(Color.White, b.GetPixel(17, 17));
                    Near(Color.White, b.GetPixel(14, 20));
                    Assert.NotEqual(Color.White.ToArgb(), b.GetPixel(13, 17).ToArgb());
                }
                // so does the paging button: its bar and arrow are drawn again
                Module1.SendMessageW((int)next.Handle, 0x0201, 1, 0);
                // Invalidate only queues the paint, and the pump inside Shot is what runs it.
                next.Invalidate();
                using (Bitmap b = Shot(next))
                {
                    Near(Color.FromArgb(120, 120, 120), b.GetPixel(2, 20));
                    Near(Color.White, b.GetPixel(13, 17));
                }
                // Read last, after every paint above, so a DC that was taken and never released
                // leaves a non-zero count.
                Assert.Equal(0, W32Bridge.OpenDCs);
            }
        }
    }
}
