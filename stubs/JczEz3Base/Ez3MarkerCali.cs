// Plain stand-in for the marking controller's galvo calibration in JczEz3Base.Ez3KernelPrime:
// test patterns marked on the simulated controller of Ez3Marker.cs, correction tables kept in it,
// and correction files in the stand-in's own text format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3KernelPrime
    {
        /// <summary>Crosses (or circles) of size dLen at the centres, with a dot at each centre if asked.</summary>
        static List<E3MarkCmd> CrossCmds(IList<Pt2d> cens, double dLen, bool bMarkCenter, bool bCircleMode, LorroviaMarkPen pen)
        {
            List<E3MarkCmd> cmds = new List<E3MarkCmd>();
            double h = dLen / 2;
            foreach (Pt2d c in cens)
            {
                if (bCircleMode)
                {
                    Pt2d[] circle = new Pt2d[73];
                    for (int i = 0; i < circle.Length; i++)
                        circle[i] = new Pt2d(c.X + h * Math.Cos(i * Math.PI / 36), c.Y + h * Math.Sin(i * Math.PI / 36));
                    cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Path, Pts = circle, Pen = pen });
                }
                else
                {
                    cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Path, Pts = new[] { new Pt2d(c.X - h, c.Y), new Pt2d(c.X + h, c.Y) }, Pen = pen });
                    cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Path, Pts = new[] { new Pt2d(c.X, c.Y - h), new Pt2d(c.X, c.Y + h) }, Pen = pen });
                }
                if (bMarkCenter)
                    cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Points, Pts = new[] { c }, Pen = pen });
            }
            return cmds;
        }

        /// <summary>The 3x3 standard points, dHalf apart, as crosses of size dPoint.</summary>
        static E3_ERR MarkStdPoints(E3_ID idMarker, double dHalf, double dPoint)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            List<Pt2d> cens = new List<Pt2d>();
            for (int i = 0; i < 9; i++)
                cens.Add(new Pt2d((i % 3 - 1) * dHalf, (i / 3 - 1) * dHalf));
            m.RunParts(CrossCmds(cens, dPoint, false, false, m.CaliPen), new Pt2d(), 1, true);
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>The standard points in DA units: 65535 DA span the controller's field.</summary>
        public static E3_ERR E3_MarkCorStdPoint(E3_ID idMarker, int nRectSizeDa, int nPointSizeDa)
        {
            return MarkStdPoints(idMarker, nRectSizeDa * E3Marker.FIELD_SIZE / 65535, nPointSizeDa * E3Marker.FIELD_SIZE / 65535);
        }

        /// <summary>The standard points in mm: half the calibration field apart, a tenth of that in size.</summary>
        public static E3_ERR E3_MarkCorStdPoint2(E3_ID idMarker, double dScanField, double dCaliField)
        {
            if (dCaliField <= 0 || dCaliField > dScanField)
                return E3Marker.Find(idMarker) == null ? E3_ERR.E3_ERR_IO_INVALID_IO : E3_ERR.E3_ERR_PARAM;
            return MarkStdPoints(idMarker, dCaliField / 2, dCaliField / 20);
        }

        /// <summary>A square of half the field with its two centre lines.</summary>
        public static E3_ERR E3_MarkStdCheckLines(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            double h = E3Marker.FIELD_SIZE / 4;
            List<E3MarkCmd> cmds = CrossCmds(new[] { new Pt2d() }, 2 * h, false, false, m.CaliPen);
            cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Path, Pts = new Box2d(-h, -h, h, h).GetPoints(), Pen = m.CaliPen });
            m.RunParts(cmds, new Pt2d(), 1, true);
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkCrossLines(E3_ID idMarker, int nPt, double[,] ptCoor, double dLen, bool bMarkCenter, bool bCircleMode)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (nPt < 0 || nPt > ptCoor.GetLength(0))
                return E3_ERR.E3_ERR_PARAM;
            List<Pt2d> cens = new List<Pt2d>();
            for (int i = 0; i < nPt; i++)
                cens.Add(new Pt2d(ptCoor[i, 0], ptCoor[i, 1]));
            m.RunParts(CrossCmds(cens, dLen, bMarkCenter, bCircleMode, m.CaliPen), new Pt2d(), 1, true);
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Stores the 3x3 table (9 centre-relative points, in DA size nDaSize).</summary>
        public static E3_ERR E3_Set3x3PointCor(E3_ID idMarker, int nDaSize, int nMode, double[,] ptCoor)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (ptCoor.GetLength(0) != 9 || ptCoor.GetLength(1) != 2)
                return E3_ERR.E3_ERR_PARAM;
            m.Cor3x3 = (double[,])ptCoor.Clone();
            m.Cor3x3DaSize = nDaSize;
            m.Cor3x3Mode = nMode;
            return E3_ERR.E3_ERR_NOERROR;
        }

        static E3_ERR StoreGrid(E3_ID idMarker, double dField, int nRow, int nCol, double[,] ptCoor)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (nRow < 2 || nCol < 2 || ptCoor.GetLength(0) != nRow * nCol || ptCoor.GetLength(1) != 2)
                return E3_ERR.E3_ERR_PARAM;
            m.Grid = (double[,])ptCoor.Clone();
            m.GridRows = nRow;
            m.GridCols = nCol;
            m.GridField = dField;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Stores the measured grid of nRow x nCol points (row by row) over the field.</summary>
        public static E3_ERR E3_SetMultiPointCor(E3_ID idMarker, double dFieldSize, int nRow, int nCol, double[,] ptCoor)
        {
            return StoreGrid(idMarker, dFieldSize, nRow, nCol, ptCoor);
        }

        /// <summary>Stores the fine grid of 65 x 65 points.</summary>
        public static E3_ERR E3_SetFineMultiPointCor(E3_ID idMarker, double[,] ptCoor)
        {
            return StoreGrid(idMarker, 0, 65, 65, ptCoor);
        }

        /// <summary>Kxy: the X step over the Y step of the stored grid, whose nominal steps are equal.</summary>
        public static E3_ERR E3_GetFineMultiPointParam(E3_ID idMarker, ref double dKxy)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (m.Grid == null)
                return E3_ERR.E3_ERR_NOTFOUND;
            Box2d box = new Box2d();
            for (int i = 0; i < m.Grid.GetLength(0); i++)
                box.AddPoint(new Pt2d(m.Grid[i, 0], m.Grid[i, 1]));
            dKxy = (box.Width / (m.GridCols - 1)) / (box.Height / (m.GridRows - 1));
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Writes a correction file: the header lines, then "nominal x y  measured x y" per point.</summary>
        static bool WriteCorFile(string strPath, IEnumerable<string> header, Pt2d[] ptNominal, Pt2d[] ptMeasured)
        {
            try
            {
                List<string> lines = new List<string> { "LanveVio stand-in correction file" };
                lines.AddRange(header);
                for (int i = 0; i < ptNominal.Length; i++)
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", ptNominal[i].X, ptNominal[i].Y, ptMeasured[i].X, ptMeasured[i].Y));
                string strDir = Path.GetDirectoryName(strPath);
                if (!string.IsNullOrEmpty(strDir))
                    Directory.CreateDirectory(strDir);
                File.WriteAllLines(strPath, lines);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Writes the 3x3 correction file: nominal points half the calibration field apart.</summary>
        public static bool E3_FunCF9(E3_ID idMarker, string strPath, int nMode, Pt2d[] ptCoor, double dScanField, double dCaliField)
        {
            if (E3Marker.Find(idMarker) == null || ptCoor == null || ptCoor.Length < 9)
                return false;
            Pt2d[] ptNominal = new Pt2d[9];
            for (int i = 0; i < 9; i++)
                ptNominal[i] = new Pt2d((i % 3 - 1) * dCaliField / 2, (i / 3 - 1) * dCaliField / 2);
            string strHead = string.Format(CultureInfo.InvariantCulture, "3x3 scan {0} cali {1} mode {2}", dScanField, dCaliField, nMode);
            return WriteCorFile(strPath, new[] { strHead }, ptNominal, ptCoor);
        }

        /// <summary>
        /// Writes the multi-point correction file over the base file (a named base must exist):
        /// nominal point (r, c) is (x0 + c*dx, y0 + r*dy), measured points row by row.
        /// </summary>
        public static bool E3_SetMultiPointCor2(string strBaseFile, string strPath, Pt2d[] ptCoor, int nRow, int nCol, double x0, double y0, double dx, double dy)
        {
            if (!string.IsNullOrEmpty(strBaseFile) && !File.Exists(strBaseFile))
                return false;
            if (ptCoor == null || nRow < 1 || nCol < 1 || ptCoor.Length < nRow * nCol)
                return false;
            Pt2d[] ptNominal = new Pt2d[nRow * nCol];
            for (int i = 0; i < ptNominal.Length; i++)
                ptNominal[i] = new Pt2d(x0 + (i % nCol) * dx, y0 + (i / nCol) * dy);
            string strHead = string.Format(CultureInfo.InvariantCulture, "grid {0} x {1} base {2}", nRow, nCol, strBaseFile ?? "");
            return WriteCorFile(strPath, new[] { strHead }, ptNominal, ptCoor);
        }
    }
}
