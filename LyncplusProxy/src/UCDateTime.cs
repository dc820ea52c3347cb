/*
 * A DateTimePicker whose WM_PAINT handling lets the native control paint, then covers the whole
 * window through GetWindowDC. On top it draws a MyBackColor fill, the selected date, a 2-pixel
 * MyBorderColor frame and a small arrow at the right. All other messages go to the base control
 * unchanged.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using LyncplusProxy;
namespace LyncplusProxy
{
    /// <summary>
    /// 自定义消息日期查询控件
    /// </summary>
    public class UCDateTime : System.Windows.Forms.DateTimePicker
    {
        /// <summary>
        /// Reset to (0,0,Width,Height) on every message, so painting always covers the control's
        /// current size.
        /// </summary>
        private Rectangle m_rect = new Rectangle(2, 6, 20, 20);
        private const int WM_ERASEBKGND = 0x0014;
        private Color m_MyBackColor;
        private Color m_MyBorderColor;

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
        public Color MyBorderColor
        {
            get { return m_MyBorderColor; }
            set { m_MyBorderColor = value; }
        }

        protected override void WndProc(ref Message m)
        {
            m_rect = new Rectangle(0, 0, Width, Height);
            if (m.Msg == 0x000F)//重绘消息
            {
                base.WndProc(ref m);

                // The fill below spans the full window rectangle, so it hides everything the
                // native paint just drew; only what follows stays visible.
                IntPtr hdc = GetWindowDC(m.HWnd);
                Graphics g = Graphics.FromHdc(hdc);
                //填充下拉框的颜色
                g.FillRectangle(new SolidBrush(m_MyBackColor), m_rect);

                StringFormat stft = new StringFormat();
                stft.Alignment = StringAlignment.Near;
                stft.LineAlignment = StringAlignment.Center;
                // Only the date part is printed. The '/' in this custom format stands for the
                // current culture's date separator, so a culture using '-' shows '-' instead.
                g.DrawString(this.Value.Date.ToString("yyyy/MM/dd"), this.Font, new SolidBrush(Color.Black),
                    m_rect, stft);

                //填充外边框 
                g.DrawRectangle(new Pen(m_MyBorderColor, 2), m_rect);
                //填充2个下拉小箭头
                g.DrawLine(new Pen(Color.Black, 1), new Point(this.Width - 12, this.Height / 2 - 2), new Point(this.Width - 5, this.Height / 2 - 2));
                // Together with the line above, these draw rows 8, 6, 4 and 2 pixels wide, each
                // one pixel narrower at both ends, forming a downward triangle. For example, at
                // Width 100 and Height 20 the rows run from x 88–95 at y 8 down to x 91–92 at y
                // 11.
                g.DrawLine(new Pen(Color.Black, 1), new Point(this.Width - 11, this.Height / 2 - 1), new Point(this.Width - 6, this.Height / 2 - 1));
                g.DrawLine(new Pen(Color.Black, 1), new Point(this.Width - 10, this.Height / 2), new Point(this.Width - 7, this.Height / 2));
                g.DrawLine(new Pen(Color.Black, 1), new Point(this.Width - 9, this.Height / 2 + 1), new Point(this.Width - 8, this.Height / 2 + 1));
                // The Graphics draws through hdc, so it is disposed before the DC is released.
                g.Dispose();

                ReleaseDC(m.HWnd, hdc);
            }
            else
                base.WndProc(ref m);
        }
    }
}
