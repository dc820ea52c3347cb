/*
 * A small arrow button that paints itself. WndProc runs the same state dispatch as a hover button,
 * picking a resting, hover or pressed drawing from isMouseInControl and isDown. Each drawing is
 * built from helpers that paint a band shaded toward a solid middle line and a white triangle
 * straight onto the window. Text only picks the direction: ">" gives a right-pointing triangle on
 * a light gray back, and any other text gives a left-pointing one on white. m_rect is reset to the
 * full size on each message before DrawLineGradient reads it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using LyncplusProxy;

namespace LyncplusProxy
{
    public class UCSAHButton : Control
    {
        private const int WM_ERASEBKGND = 0x0014;
        /// <summary>
        /// This color starts as Color.Empty (alpha 0), but defaultAction overwrites it from Text
        /// each time it runs.
        /// </summary>
        private Color m_MyBackColor;
        private Color m_MyBorderColor;
        private Color m_MyOverFontColor;
        private Color m_MyForeColor;
        private bool isMouseInControl = false;
        private bool isDown = false;
        [DllImport("User32.dll ")]
        private static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("User32.dll ")]
        private static extern Int32 ReleaseDC(IntPtr hwnd, IntPtr hdc);
        [DllImport("Kernel32.dll ")]
        private static extern Int32 GetLastError();
        /// <summary>
        /// GetDC gives a client-area DC, used only for the single SetPixel call in each triangle
        /// helper; 0xffffff as a COLORREF is white.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("Gdi32.dll")]
        private static extern UInt32 SetPixel(IntPtr hdc, int X, int Y, UInt32 crColor);

        public Color MyForeColor
        {
            get { return m_MyForeColor; }
            set { m_MyForeColor = value; }
        }
        public Color MyBackColor
        {
            get { return m_MyBackColor; }
            set { m_MyBackColor = value; }
        }
        public Color MyOverFontColor
        {
            get { return m_MyOverFontColor; }
            set { m_MyOverFontColor = value; }
        }
        public Color MyBorderColor
        {
            get { return m_MyBorderColor; }
            set { m_MyBorderColor = value; }
        }



        /// <summary>
        /// Draws through its own window DC taken from Handle, independent of any Graphics the
        /// caller holds. The top and bottom quarters of the control are left untouched; the middle
        /// half gets two shaded bands meeting at a solid MyForeColor line.
        /// </summary>
        private void DrawLineGradient()
        {
            IntPtr hdc = GetWindowDC(this.Handle);
            Graphics g = Graphics.FromHdc(hdc);

            // Worked example at Height 40: iLineHigh is 10. The upper band covers rows 10–19,
            // shading from MyBackColor at y 10 to MyForeColor at y 20. The lower band covers rows
            // 20–29, shading from MyForeColor at y 20 back to MyBackColor at y 30. Rows 18–21 are
            // then overdrawn by the solid line.
            int iLineHigh = this.Height / 4;
            int X1 = m_rect.X;
            int Y1 = m_rect.Y;
            Point P1 = new Point(X1, Y1 + iLineHigh);
            Point P2 = new Point(m_rect.Width, Y1 + iLineHigh);
            Point P3 = new Point(X1, Y1 + m_rect.Height / 2);
            Point P5 = new Point(m_rect.Width, m_rect.Height - iLineHigh);

            //渐变上半部分
            Rectangle rect = new Rectangle(P1.X, P1.Y, m_rect.Width, iLineHigh);
            Point p1 = P1;
            Point p2 = new Point(P3.X, P3.Y);
            LinearGradientBrush b = new LinearGradientBrush(p1, p2, this.MyBackColor, this.MyForeColor);
            g.FillRectangle(b, rect);

            //渐变下半部分
            Rectangle rect1 = new Rectangle(P3.X, P3.Y, m_rect.Width, iLineHigh);
            Point p3 = new Point(X1, P5.Y);
            Point p4 = new Point(P3.X, P3.Y);
            // p3 sits below p4, so this ramp runs the opposite way to the upper one, with
            // MyForeColor at the middle fading to MyBackColor downward.
            LinearGradientBrush b1 = new LinearGradientBrush(p3, p4, this.MyBackColor, this.MyForeColor);
            g.FillRectangle(b1, rect1);

            //中间直线
            Rectangle rect2 = new Rectangle(X1, P3.Y - 2, m_rect.Width, 4);
            // The 4-pixel line is centered on P3.Y, so it covers the seam where the two ramps
            // meet.
            g.FillRectangle(new SolidBrush(this.MyForeColor), rect2);

            g.Dispose();
            ReleaseDC(this.Handle, hdc);
        }

        /// <summary>
        /// Draws a right-pointing white triangle around the control's center: a tip pixel at
        /// center.X+1, then columns 3, 5 and 7 pixels tall at one, two and three pixels to its
        /// left. For example, at 20×30 the tip is (11,15) and the columns are x 10 (y 14–16), x 9
        /// (y 13–17) and x 8 (y 12–18).
        /// </summary>
        private void DrawRightTriangle()
        {
            IntPtr hdc = GetWindowDC(this.Handle);
            Graphics g = Graphics.FromHdc(hdc);

            Point center = new Point(this.Width / 2, this.Height / 2);
            //中心点右移出1像素，原因是Height是偶数，这样会使得向中心靠拢的2像素相同，所以：
            Point PointN = new Point(center.X + 1, center.Y);
            IntPtr hdcPixel = GetDC(this.Handle);
            SetPixel(hdcPixel, PointN.X, PointN.Y, 0xffffff);
            ReleaseDC(this.Handle, hdcPixel);

            g.DrawLine(new Pen(Color.White), new Point(center.X + 1, center.Y), new Point(center.X + 1, center.Y));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X - 1, PointN.Y - 1), new Point(PointN.X - 1, PointN.Y + 1));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X - 2, PointN.Y - 2), new Point(PointN.X - 2, PointN.Y + 2));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X - 3, PointN.Y - 3), new Point(PointN.X - 3, PointN.Y + 3));

            g.Dispose();
            ReleaseDC(this.Handle, hdc);
        }

        /// <summary>
        /// Mirror of DrawRightTriangle: the tip is at center.X-1 and the columns grow to its right.
        /// For example, at 20×30 the tip is (9,15) and the columns are x 10 (y 14–16), x 11 (y
        /// 13–17) and x 12 (y 12–18).
        /// </summary>
        private void DrawLeftTriangle()
        {
            IntPtr hdc = GetWindowDC(this.Handle);
            Graphics g = Graphics.FromHdc(hdc);

            Point center = new Point(this.Width / 2, this.Height / 2);
            Point PointN = new Point(center.X - 1, center.Y);
            IntPtr hdcPixel = GetDC(this.Handle);
            SetPixel(hdcPixel, PointN.X, PointN.Y, 0xffffff);
            ReleaseDC(this.Handle, hdcPixel);

            g.DrawLine(new Pen(Color.White), new Point(center.X - 1, center.Y), new Point(center.X - 1, center.Y));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X + 1, PointN.Y - 1), new Point(PointN.X + 1, PointN.Y + 1));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X + 2, PointN.Y - 2), new Point(PointN.X + 2, PointN.Y + 2));
            g.DrawLine(new Pen(Color.White), new Point(PointN.X + 3, PointN.Y - 3), new Point(PointN.X + 3, PointN.Y + 3));

            g.Dispose();
            ReleaseDC(this.Handle, hdc);
        }

        /// <summary>
        /// MyBackColor is reset from Text on every resting repaint, so a value set through the
        /// property lasts only until then. The fill, the band and the arrow follow in that order,
        /// so each draws over the one before it. The band reads the back color just set, so its
        /// outer edges match the fill.
        /// </summary>
        private void defaultAction(ref Message m)
        {
            if (this.Text == ">")
            {
                m_MyBackColor = Color.FromArgb(240, 240, 240);
            }
            else
            {
                m_MyBackColor = Color.White;
            }

            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);
            //填充区域的颜色
            g.FillRectangle(new SolidBrush(MyBackColor), m_rect);
            DrawLineGradient();

            if (this.Text == ">")
            {
                DrawRightTriangle();
            }
            else
            {
                DrawLeftTriangle();
            }
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }

        /// <summary>
        /// No background fill here, so the band and arrow are redrawn over whatever the base
        /// handling left.
        /// </summary>
        private void HoverAction(ref Message m)
        {
            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);
            DrawLineGradient();

            if (this.Text == ">")
            {
                DrawRightTriangle();
            }
            else
            {
                DrawLeftTriangle();
            }
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }

        /// <summary>
        /// Only the arrow is redrawn; the band and background stay as they were last painted.
        /// </summary>
        private void MouseDownAction(ref Message m)
        {
            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);

            if (this.Text == ">")
            {
                DrawRightTriangle();
            }
            else
            {
                DrawLeftTriangle();
            }
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }

        /// <summary>
        /// Each branch records the mouse state, lets base.WndProc run first, then draws the
        /// matching look on top. For WM_PAINT the base call raises OnPaint, so its white frame is
        /// drawn before the custom look.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // For example, a 24×40 control gets (0,0,24,40), which DrawLineGradient and both
            // triangle helpers then use for their positions.
            m_rect = new Rectangle(0, 0, Width, Height);

            #region WM_PAINT = 0x000F ，重绘
            // Inside the control a repaint keeps the hover look, or the pressed look while down.
            if (m.Msg == 0x000F)
            {
                base.WndProc(ref m);
                if (!isMouseInControl)
                {
                    defaultAction(ref m);
                }
                else if (!isDown && isMouseInControl)
                {
                    HoverAction(ref m);
                }

                else if (isDown && isMouseInControl)
                {
                    MouseDownAction(ref m);
                }
            }
            #endregion WM_PAINT = 0x000F ，重绘

            #region WM_MOUSEHOVER = 0x02A1, 鼠标滑入
            else if (m.Msg == 0x02A1)
            {
                isMouseInControl = true;
                base.WndProc(ref m);
                HoverAction(ref m);
            }
            #endregion WM_MOUSEHOVER = 0x02A1, 鼠标滑入

            #region WM_MOUSELEAVE = 0x02A3，鼠标滑出
            else if (m.Msg == 0x02A3)
            {
                // Clearing the flag first makes the resting look, with its gray or white fill, the
                // one that later repaints choose too.
                isMouseInControl = false;
                base.WndProc(ref m);
                defaultAction(ref m);
            }
            #endregion WM_MOUSELEAVE = 0x02A3，鼠标滑出

            #region WM_LBUTTONDOWN = 0x0201 鼠标摁下
            else if (m.Msg == 0x0201)
            {
                isMouseInControl = true;
                base.WndProc(ref m);
                MouseDownAction(ref m);
            }
            #endregion WM_LBUTTONDOWN = 0x0201 鼠标摁下

            #region WM_LBUTTONUP = 0x0202 鼠标松开
            else if (m.Msg == 0x0202)
            {
                // A release while isMouseInControl is still true leaves the pressed drawing until
                // the next paint, hover or leave message.
                base.WndProc(ref m);
                if (!isMouseInControl)
                {
                    defaultAction(ref m);
                }
            }
            #endregion WM_LBUTTONUP = 0x0202 鼠标松开

            #region WM_MOUSEMOVE = 0x0200 不处理
            else if (m.Msg == 0x0200)
            {
                // The base handling asks for the hover and leave messages handled above.
                base.WndProc(ref m);
            }

            #endregion WM_MOUSEMOVE = 0x0200 不处理

            #region WM_ERASEBKGND = 0x0014 ，重绘背景
            else if (m.Msg == WM_ERASEBKGND)
            {
                // The base erase paints over the custom drawing, so the look chosen for WM_PAINT
                // is drawn again right after it.
                base.WndProc(ref m);
                if (!isMouseInControl)
                {
                    defaultAction(ref m);
                }
                else if (!isDown && isMouseInControl)
                {
                    HoverAction(ref m);
                }

                else if (isDown && isMouseInControl)
                {
                    MouseDownAction(ref m);
                }
            }
            #endregion WM_ERASEBKGND = 0x0014 ，重绘背景

            #region WM_MOUSEACTIVATE = 0x0021
            else if (m.Msg == 0x0021)
            {
                // Activation by the mouse is treated like a left press: the flag is set and the
                // arrow is redrawn.
                isMouseInControl = true;
                base.WndProc(ref m);
                MouseDownAction(ref m);
            }
            #endregion WM_MOUSEACTIVATE = 0x0021
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// This is only a starting value; WndProc replaces it before any helper reads it.
        /// </summary>
        private Rectangle m_rect = new Rectangle(2, 6, 20, 20);

        /// <summary>
        /// Draws a 3-pixel white frame along the control's edges, with the pen centered on the
        /// outline. In the WM_PAINT path this runs before the custom drawing. The full fill in
        /// defaultAction covers the frame, while the hover and pressed drawings, which fill no
        /// background, leave parts of it showing.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //笔的颜色
            Color p = Color.White;
            base.OnPaint(e);
            Pen pen01 = new Pen(p, 3);

            //画外边框
            e.Graphics.DrawRectangle(pen01, 0, 0, Width, Height);
            pen01.Dispose();
        }
    }
}
