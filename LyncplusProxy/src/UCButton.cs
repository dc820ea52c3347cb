/*
 * A button-like control that paints itself on top of the native drawing. Its WndProc intercepts
 * paint, erase, mouse and activation messages, lets the base handling run first, then draws one of
 * three looks straight onto the window DC: resting, hover or pressed. The look is picked from the
 * isMouseInControl and isDown flags. Hover, leave, press and activation messages update
 * isMouseInControl, so later repaints keep the matching look. m_rect is reset to the full control
 * size at the start of every message, and all three drawing helpers read it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using LyncplusProxy;
namespace LyncplusProxy
{
    public class UCButton : Control
    {
        private const int WM_ERASEBKGND = 0x0014;
        /// <summary>
        /// These colors start as Color.Empty, whose alpha is 0, so fills, text and frames drawn
        /// with them stay invisible until a caller sets the properties.
        /// </summary>
        private Color m_MyBackColor;
        private Color m_MyBorderColor;
        private Color m_MyOverFontColor;
        /// <summary>
        /// Set by hover, press and activation messages and cleared only by the leave message;
        /// WndProc reads it to choose which look a repaint uses.
        /// </summary>
        private bool isMouseInControl = false;
        private bool isDown = false;
        /// <summary>
        /// GetWindowDC gives a DC for the whole window, so drawing at (0,0) starts at the window's
        /// outer corner.
        /// </summary>
        [DllImport("User32.dll ")]
        private static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("User32.dll ")]
        private static extern Int32 ReleaseDC(IntPtr hwnd, IntPtr hdc);
        [DllImport("Kernel32.dll ")]
        private static extern Int32 GetLastError();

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
        /// Draws the resting look: it fills m_rect with MyBackColor, centers Text in black both
        /// ways, then puts a 2-pixel MyBorderColor frame on top. The Graphics is disposed before
        /// ReleaseDC because it draws through that DC.
        /// </summary>
        private void defaultAction(ref Message m)
        {
            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);
            //填充区域的颜色
            g.FillRectangle(new SolidBrush(MyBackColor), m_rect);
            StringFormat stft = new StringFormat();
            stft.Alignment = StringAlignment.Center;
            stft.LineAlignment = StringAlignment.Center;
            g.DrawString(this.Text, this.Font, new SolidBrush(Color.Black),
            m_rect, stft);
            //填充外边框     
            g.DrawRectangle(new Pen(MyBorderColor, 2), m_rect);
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }
        /// <summary>
        /// Identical to defaultAction except that the text uses MyOverFontColor, which is the only
        /// visible change between the resting and hover looks.
        /// </summary>
        private void HoverAction(ref Message m)
        {
            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);
            //填充区域的颜色
            g.FillRectangle(new SolidBrush(MyBackColor), m_rect);
            StringFormat stft = new StringFormat();
            stft.Alignment = StringAlignment.Center;
            stft.LineAlignment = StringAlignment.Center;
            g.DrawString(this.Text, this.Font, new SolidBrush(MyOverFontColor),
            m_rect, stft);
            //填充外边框     
            g.DrawRectangle(new Pen(MyBorderColor, 2), m_rect);
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }
        /// <summary>
        /// Draws the pressed look: the back color is covered by pure blue at alpha 25 of 255, about
        /// a 10% tint. For example, a white back becomes about (230,230,255). The text is then
        /// drawn in MyOverFontColor.
        /// </summary>
        private void MouseDownAction(ref Message m)
        {
            IntPtr hdc = GetWindowDC(m.HWnd);
            Graphics g = Graphics.FromHdc(hdc);
            //填充区域的颜色
            g.FillRectangle(new SolidBrush(MyBackColor), m_rect);
            //覆盖一层淡蓝色
            g.FillRectangle(new SolidBrush(Color.FromArgb(25, 0, 0, 255)), m_rect);
            StringFormat stft = new StringFormat();
            stft.Alignment = StringAlignment.Center;
            stft.LineAlignment = StringAlignment.Center;
            g.DrawString(this.Text, this.Font, new SolidBrush(MyOverFontColor),
            m_rect, stft);
            //填充外边框     
            g.DrawRectangle(new Pen(MyBorderColor, 2), m_rect);
            g.Dispose();
            ReleaseDC(m.HWnd, hdc);
        }

        /// <summary>
        /// Each handled branch calls base.WndProc before drawing. The native handling therefore
        /// runs first, including OnPaint for WM_PAINT, and the custom look is laid over its result.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // For example, a 75×23 control gets the rectangle (0,0,75,23), so the starting value
            // of m_rect is never what the helpers draw with.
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
                // WM_MOUSEHOVER arrives once hover tracking has been requested, which the base
                // handling of WM_MOUSEMOVE does.
                isMouseInControl = true;
                base.WndProc(ref m);
                HoverAction(ref m);
            }
            #endregion WM_MOUSEHOVER = 0x02A1, 鼠标滑入

            #region WM_MOUSELEAVE = 0x02A3，鼠标滑出
            else if (m.Msg == 0x02A3)
            {
                // The flag is cleared before drawing, so later paint and erase messages also pick
                // the resting look.
                isMouseInControl = false;
                base.WndProc(ref m); defaultAction(ref m);
            }
            #endregion WM_MOUSELEAVE = 0x02A3，鼠标滑出

            #region WM_LBUTTONDOWN = 0x0201 鼠标摁下
            else if (m.Msg == 0x0201)
            {
                // A left press counts as being inside the control, and the pressed look is drawn
                // right after the base handling.
                isMouseInControl = true;
                base.WndProc(ref m);
                MouseDownAction(ref m);
            }
            #endregion WM_LBUTTONDOWN = 0x0201 鼠标摁下

            #region WM_LBUTTONUP = 0x0202 鼠标松开
            else if (m.Msg == 0x0202)
            {
                // A release while isMouseInControl is still true leaves the pressed drawing in
                // place until the next paint, hover or leave message. Only when the flag is false
                // does it redraw the resting look.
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
                // The base erase paints over the custom drawing, so the same state-based choice as
                // for WM_PAINT is drawn again right after it.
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
                // Mouse activation is handled like a left press: the flag is set and the pressed
                // look is drawn.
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
        /// This is only a starting value; WndProc replaces it with the full control size before any
        /// helper reads it.
        /// </summary>
        private Rectangle m_rect = new Rectangle(2, 6, 20, 20);
    }
}
