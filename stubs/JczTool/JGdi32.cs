// Replacement for the JczTool GDI helper, which no registry serves, done with System.Drawing instead of gdi32: a pen and a current point per device context from Graphics.GetHdc, lines on it, rubber-band boxes, pick handles and bitmap copies.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace JczTool
{
    public enum PenStyles
    {
        PS_SOLID = 0,
    }

    /// <summary>
    /// Draws on the device context HDC, a handle from Graphics.GetHdc that the caller sets and
    /// releases. Each handle keeps the pen chosen by SetPen and the current point of MoveToEx and
    /// LineTo, as a GDI device context does; the lines go through Graphics.FromHdc. System.Drawing
    /// has no raster operations, so the XOR and invert calls draw their colours over the target
    /// instead: each caller draws them over a fresh copy of the background, so none needs a second
    /// draw to erase them.
    /// </summary>
    public class JGdi32
    {
        /// <summary>SRCINVERT: the source XOR-ed onto the destination.</summary>
        public const int SRCINVERT = 0x00660046;

        class DcState
        {
            public Pen Pen = new Pen(Color.Black, 1);
            public Point Pos;
        }

        static readonly Dictionary<IntPtr, DcState> s_dcs = new Dictionary<IntPtr, DcState>();

        IntPtr m_hdc = IntPtr.Zero;

        /// <summary>The device context this helper's pen goes to; IntPtr.Zero is none.</summary>
        public IntPtr HDC
        {
            get { return m_hdc; }
            set
            {
                // A released handle may come back for another Graphics, so its pen and point go.
                lock (s_dcs)
                    s_dcs.Remove(m_hdc);
                m_hdc = value;
            }
        }

        static DcState State(IntPtr hdc)
        {
            lock (s_dcs)
            {
                DcState dc;
                if (!s_dcs.TryGetValue(hdc, out dc))
                    s_dcs[hdc] = dc = new DcState();
                return dc;
            }
        }

        /// <summary>Selects a one-pixel pen of the colour into HDC; false without a device context.</summary>
        public bool SetPen(PenStyles style, Color color)
        {
            if (m_hdc == IntPtr.Zero)
                return false;
            State(m_hdc).Pen = new Pen(color, 1);
            return true;
        }

        /// <summary>Moves the current point of the device context; lpPoint (the old point) is not filled.</summary>
        public static bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint)
        {
            if (hdc == IntPtr.Zero)
                return false;
            State(hdc).Pos = new Point(x, y);
            return true;
        }

        /// <summary>Draws from the current point to (x, y) with the selected pen and moves there.</summary>
        public static bool LineTo(IntPtr hdc, int x, int y)
        {
            if (hdc == IntPtr.Zero)
                return false;
            DcState dc = State(hdc);
            using (Graphics g = Graphics.FromHdc(hdc))
                g.DrawLine(dc.Pen, dc.Pos, new Point(x, y));
            dc.Pos = new Point(x, y);
            return true;
        }

        static Rectangle Span(Point pt1, Point pt2)
        {
            return Rectangle.FromLTRB(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));
        }

        /// <summary>The box spanned by two corners (in any order), outlined or filled in the colour.</summary>
        public static void XorDrawBox(Graphics g, Point pt1, Point pt2, Color color, bool bFill)
        {
            Rectangle rc = Span(pt1, pt2);
            if (bFill)
            {
                using (SolidBrush brush = new SolidBrush(color))
                    g.FillRectangle(brush, rc);
            }
            else
            {
                using (Pen pen = new Pen(color, 1))
                    g.DrawRectangle(pen, rc);
            }
        }

        public static void XorDrawLine(Graphics g, Point pt1, Point pt2, Color color)
        {
            using (Pen pen = new Pen(color, 1))
                g.DrawLine(pen, pt1, pt2);
        }

        /// <summary>
        /// The rotation centre of the pick: a ring of 7 pixels with a cross of 11, in black, the
        /// inverse of the view's white ground.
        /// </summary>
        public static void InvertPickCen(Graphics g, Point pt)
        {
            g.DrawEllipse(Pens.Black, pt.X - 3, pt.Y - 3, 6, 6);
            g.DrawLine(Pens.Black, pt.X - 5, pt.Y, pt.X + 5, pt.Y);
            g.DrawLine(Pens.Black, pt.X, pt.Y - 5, pt.X, pt.Y + 5);
        }

        /// <summary>A scale handle of the pick: a black 7 x 7 square centred on the point.</summary>
        public static void InvertPickCorner(Graphics g, Point pt)
        {
            g.FillRectangle(Brushes.Black, pt.X - 3, pt.Y - 3, 7, 7);
        }

        /// <summary>
        /// Copies the w x h part of bmp at (xSrc, ySrc) to (x, y). For SRCINVERT the target can't
        /// be read, so the black source pixels, which XOR leaves the target unchanged under, are
        /// left out and the others drawn as they are; any other rop copies.
        /// </summary>
        public static bool BitBlt(Graphics g, int x, int y, int w, int h, Bitmap bmp, int xSrc, int ySrc, int rop)
        {
            using (ImageAttributes attr = new ImageAttributes())
            {
                if (rop == SRCINVERT)
                    attr.SetColorKey(Color.Black, Color.Black);
                g.DrawImage(bmp, new Rectangle(x, y, w, h), xSrc, ySrc, w, h, GraphicsUnit.Pixel, attr);
            }
            return true;
        }
    }
}
