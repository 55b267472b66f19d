// Plain stand-in for the marking kernel's renderer (JczEz3Base): draws a document's entities as their outlines, and their nodes, into a device context from Graphics.GetHdc.
using System;
using System.Collections.Generic;
using System.Drawing;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3KernelPrime
    {
        /// <summary>Half the side, in pixels, of the square drawn at each node.</summary>
        const int NODE_HALF = 2;

        /// <summary>
        /// Draws the entity idEnt (a layer: each of its entities) into hdc, each visible entity as
        /// its outline in its pen's colour, mapped as JczLogWndControl maps logical to device
        /// points: origin (dLogOriginX, dLogOriginY) at the bottom-left of a bitmap nBmpHeight
        /// high, dLogScale mm per pixel, y up. bOnlyPick keeps the picked entities only; mtxValues
        /// (Matrix2d.Values) moves the outlines first. Flag 1 marks a layer that is not the
        /// current one, drawn dimmed (DrawPickEntInDC passes it too, so its preview is dimmed).
        /// </summary>
        public static E3_ERR E3_DrawEnt(IntPtr hdc, E3_ID idEnt, int nFlags, int nBmpWidth, int nBmpHeight, double dLogOriginX, double dLogOriginY,
            double dLogScale, bool bOnlyPick, double[] mtxValues)
        {
            E3Doc doc;
            E3Ent ent = DrawTarget(hdc, idEnt, dLogScale, mtxValues, out doc);
            if (ent == null)
                return hdc == IntPtr.Zero || dLogScale <= 0 ? E3_ERR.E3_ERR_PARAM : E3_ERR.E3_ERR_INVALID_ID;
            List<E3Ent> ents = ent.Type == JEntType.LAYER ? ent.Children : new List<E3Ent> { ent };
            Matrix2d mtx = mtxValues == null ? null : new Matrix2d { Values = mtxValues };
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                foreach (E3Ent e in ents)
                    if (!e.IsHide && (!bOnlyPick || e.IsPick))
                        DrawOutline(g, doc, e, (nFlags & 1) != 0, nBmpHeight, dLogOriginX, dLogOriginY, dLogScale, mtx);
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>
        /// Draws a square of 2 * NODE_HALF + 1 pixels in the entity's pen colour at each point of
        /// its outline (mapped and moved as in E3_DrawEnt); flag 1, as in E3_DrawEnt, dims them.
        /// A hidden entity shows none.
        /// </summary>
        public static E3_ERR E3_DrawEntNodeInDC(IntPtr hdc, E3_ID idEnt, int nFlag, int nBmpWidth, int nBmpHeight, double dLogOriginX, double dLogOriginY,
            double dLogScale, double[] mtxValues)
        {
            E3Doc doc;
            E3Ent ent = DrawTarget(hdc, idEnt, dLogScale, mtxValues, out doc);
            if (ent == null)
                return hdc == IntPtr.Zero || dLogScale <= 0 ? E3_ERR.E3_ERR_PARAM : E3_ERR.E3_ERR_INVALID_ID;
            if (ent.IsHide)
                return E3_ERR.E3_ERR_NOERROR;
            Matrix2d mtx = mtxValues == null ? null : new Matrix2d { Values = mtxValues };
            using (Graphics g = Graphics.FromHdc(hdc))
            using (Pen pen = new Pen(PenColor(doc, ent, (nFlag & 1) != 0)))
            {
                foreach (Pt2d[] line in ent.AllLines())
                    foreach (Point pt in ToDevice(line, nBmpHeight, dLogOriginX, dLogOriginY, dLogScale, mtx))
                        g.DrawRectangle(pen, pt.X - NODE_HALF, pt.Y - NODE_HALF, 2 * NODE_HALF, 2 * NODE_HALF);
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>The entity or layer to draw and its document; null for a bad call or an unknown id.</summary>
        static E3Ent DrawTarget(IntPtr hdc, E3_ID idEnt, double dLogScale, double[] mtxValues, out E3Doc doc)
        {
            doc = null;
            if (hdc == IntPtr.Zero || dLogScale <= 0 || (mtxValues != null && mtxValues.Length < 6))
                return null;
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return null;
            foreach (E3Doc d in E3Store.All<E3Doc>())
                if (d.LayerOf(ent) != null)
                    doc = d;
            return doc == null ? null : ent;
        }

        /// <summary>The entity's pen colour (black for a pen out of range), halfway to white when dimmed.</summary>
        static Color PenColor(E3Doc doc, E3Ent ent, bool bDim)
        {
            LorroviaMarkPen pen = doc.GetPen(ent.Pen);
            Color c = pen != null ? pen.PenColor : Color.Black;
            return bDim ? Color.FromArgb((c.R + 255) / 2, (c.G + 255) / 2, (c.B + 255) / 2) : Color.FromArgb(c.R, c.G, c.B);
        }

        /// <summary>Its own polylines in its pen's colour, then its visible children in theirs.</summary>
        static void DrawOutline(Graphics g, E3Doc doc, E3Ent ent, bool bDim, int nBmpHeight, double dLogOriginX, double dLogOriginY, double dLogScale, Matrix2d mtx)
        {
            using (Pen pen = new Pen(PenColor(doc, ent, bDim)))
            {
                foreach (Pt2d[] line in ent.Lines)
                {
                    Point[] pts = ToDevice(line, nBmpHeight, dLogOriginX, dLogOriginY, dLogScale, mtx);
                    if (pts.Length == 1)
                        g.FillRectangle(pen.Brush, pts[0].X - 1, pts[0].Y - 1, 3, 3);
                    else if (pts.Length > 1)
                        g.DrawLines(pen, pts);
                }
            }
            foreach (E3Ent child in ent.Children)
                if (!child.IsHide)
                    DrawOutline(g, doc, child, bDim, nBmpHeight, dLogOriginX, dLogOriginY, dLogScale, mtx);
        }

        /// <summary>
        /// The points moved by mtx and mapped to pixels as JczLogWndControl.LPtoDP does, held
        /// within a million pixels so that a far point stays a valid coordinate.
        /// </summary>
        static Point[] ToDevice(Pt2d[] line, int nBmpHeight, double dLogOriginX, double dLogOriginY, double dLogScale, Matrix2d mtx)
        {
            Point[] pts = new Point[line.Length];
            for (int i = 0; i < line.Length; i++)
            {
                Pt2d pt = mtx == null ? line[i] : line[i] * mtx;
                double x = Math.Max(-1e6, Math.Min(1e6, (pt.X - dLogOriginX) / dLogScale + 0.5));
                double y = Math.Max(-1e6, Math.Min(1e6, (pt.Y - dLogOriginY) / dLogScale + 0.5));
                pts[i] = new Point((int)x, nBmpHeight - (int)y);
            }
            return pts;
        }
    }
}
