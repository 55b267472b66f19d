// Plain stand-in for the marking kernel's entry points (JczEz3Base.Ez3Kernel / Ez3KernelPrime),
// written from LanveVio's calls: documents, entities, picking, layers, files, guide lines, fonts
// and pens over the in-memory model of Ez3Model.cs.
using System;
using System.Drawing;
using System.Text;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        // ---- documents
        public static E3_ID E3_CreateEntMgr(int nUnitType)
        {
            return new E3Doc { UnitType = nUnitType }.Id;
        }

        public static E3_ERR E3_FreeEntMgr(E3_ID idEM)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            doc.Free();
            return E3_ERR.noerr;
        }

        // ---- creating entities: each goes to the current layer; bPick makes it the only pick
        public static E3_ERR E3_CreateLines(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo)
        {
            Pt2d[] pts = ToPts(ptList, nPtCount);
            if (pts == null || pts.Length < 2)
                return E3_ERR.E3_ERR_PARAM;
            return AddShape(idEM, nPen, JEntType.CURVE2D, bPick, null, pts);
        }

        /// <summary>Cubic Bezier segments through 3k+1 points (start, two controls, end, …), sampled.</summary>
        public static E3_ERR E3_CreateBeziers(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo)
        {
            Pt2d[] pts = ToPts(ptList, nPtCount);
            Pt2d[] curve = pts == null ? null : E3Geom.Beziers(pts);
            if (curve == null)
                return E3_ERR.E3_ERR_PARAM;
            return AddShape(idEM, nPen, JEntType.CURVE2D, bPick, null, curve);
        }

        /// <summary>One point entity; each point is a one-point polyline.</summary>
        public static E3_ERR E3_CreatePoints(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo)
        {
            Pt2d[] pts = ToPts(ptList, nPtCount);
            if (pts == null || pts.Length == 0)
                return E3_ERR.E3_ERR_PARAM;
            Pt2d[][] lines = new Pt2d[pts.Length][];
            for (int i = 0; i < pts.Length; i++)
                lines[i] = new Pt2d[] { pts[i] };
            return AddShape(idEM, nPen, JEntType.POINT2D, bPick, null, lines);
        }

        public static E3_ERR E3_CreateRect(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo)
        {
            Box2d box = new Box2d(pt1.x, pt1.y, pt2.x, pt2.y);
            return AddShape(idEM, nPen, JEntType.RECT2D, bPick, e => e.Values["Box"] = new double[] { box.A.X, box.A.Y, box.B.X, box.B.Y }, box.GetPoints());
        }

        /// <summary>A circle about ptCen through ptOn, starting at ptOn, counter-clockwise.</summary>
        public static E3_ERR E3_CreateCircle(E3_ID idEM, int nPen, PT_2D ptCen, PT_2D ptOn, bool bPick, bool bUndo, string strUndo)
        {
            Pt2d cen = ToPt(ptCen), on = ToPt(ptOn);
            double r = cen.Dist(on);
            if (r <= 0)
                return E3_ERR.E3_ERR_PARAM;
            double a0 = Math.Atan2(on.Y - cen.Y, on.X - cen.X);
            return AddShape(idEM, nPen, JEntType.CIRCLE2D, bPick, e =>
            {
                e.Values["Center"] = new double[] { cen.X, cen.Y };
                e.Values["Radius"] = r;
                e.Values["StartAng"] = a0;
                e.Values["DirCW"] = false;
            }, E3Geom.Arc(cen, r, r, a0, 2 * Math.PI));
        }

        /// <summary>The full ellipse in the box of the two points.</summary>
        public static E3_ERR E3_CreateEllipse(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo)
        {
            Box2d box = new Box2d(pt1.x, pt1.y, pt2.x, pt2.y);
            Pt2d cen = box.GetCenterPt();
            return AddShape(idEM, nPen, JEntType.ELLIPSE2D, bPick, e =>
            {
                e.Values["Center"] = new double[] { cen.X, cen.Y };
                e.Values["RadiusX"] = box.Width / 2;
                e.Values["RadiusY"] = box.Height / 2;
                e.Values["StartAng"] = 0.0;
                e.Values["EndAng"] = 2 * Math.PI;
                e.Values["DirCW"] = false;
            }, E3Geom.Arc(cen, box.Width / 2, box.Height / 2, 0, 2 * Math.PI));
        }

        /// <summary>A regular hexagon (the default edge count) in the box of the two points.</summary>
        public static E3_ERR E3_CreatePolygon(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo)
        {
            Box2d box = new Box2d(pt1.x, pt1.y, pt2.x, pt2.y);
            Pt2d cen = box.GetCenterPt();
            const int nEdge = 6;
            return AddShape(idEM, nPen, JEntType.POLYGON2D, bPick, e =>
            {
                e.Values["Center"] = new double[] { cen.X, cen.Y };
                e.Values["RadiusX"] = box.Width / 2;
                e.Values["RadiusY"] = box.Height / 2;
                e.Values["Edges"] = nEdge;
                e.Values["Star"] = false;
            }, E3Geom.Polygon(cen, box.Width / 2, box.Height / 2, nEdge, false));
        }

        /// <summary>A spiral from ptCen out to ptOut's radius in five turns.</summary>
        public static E3_ERR E3_CreateSpiral(E3_ID idEM, int nPen, PT_2D ptCen, PT_2D ptOut, bool bPick, bool bUndo, string strUndo)
        {
            Pt2d cen = ToPt(ptCen);
            double r = cen.Dist(ToPt(ptOut));
            if (r <= 0)
                return E3_ERR.E3_ERR_PARAM;
            return AddShape(idEM, nPen, JEntType.SPIRAL2D, bPick, e =>
            {
                e.Values["Center"] = new double[] { cen.X, cen.Y };
                e.Values["Radius"] = r;
                e.Values["MinRadius"] = 0.0;
                e.Values["Pitch"] = r / 5;
            }, E3Geom.Spiral(cen, 0, r, r / 5));
        }

        /// <summary>A bitmap entity with its lower left corner at ptBase, sized from the image's pixels and dpi.</summary>
        public static E3_ERR E3_CreateBitmap(E3_ID idEM, int nPen, string strBmpFile, int nBmpAttrib, int nScanAttrib, PT_2D ptBase, bool bPick, bool bUndo, string strUndo)
        {
            double w, h;
            if (!ImageSizeMm(strBmpFile, out w, out h))
                return E3_ERR.E3_ERR_FILE;
            Pt2d pt = ToPt(ptBase);
            return AddShape(idEM, nPen, JEntType.BITMAP, bPick, e =>
            {
                e.Values["File"] = strBmpFile;
                e.Values["BmpAttrib"] = nBmpAttrib;
                e.Values["ScanAttrib"] = nScanAttrib;
                e.Values["Base"] = new double[] { pt.X, pt.Y };
            }, new Box2d(pt.X, pt.Y, pt.X + w, pt.Y + h).GetPoints());
        }

        /// <summary>A control entity (timer, IO, axis …) of the JEntType nControlType names, with no outline.</summary>
        public static E3_ERR E3_CreateControl(E3_ID idEM, int nPen, int nControlType, bool bPick, bool bUndo, string strUndo)
        {
            if (nControlType < (int)JEntType.TIMERDELAY || nControlType > (int)JEntType.JUMPINDEX)
                return E3_ERR.E3_ERR_PARAM;
            return AddShape(idEM, nPen, (JEntType)nControlType, bPick, null);
        }

        /// <summary>A text (a variable one is SUPERTEXT); its outline is the box TextOutline gives.</summary>
        public static E3_ERR E3_CreateText(E3_ID idEM, int nPen, PT_2D ptBase, string str, int nFontId, double dTextHeight, double dTextWidthRatio,
            int nTextSpaceType, double dTextSpace, double dTextAngle, int nAlignType, double dNullCharWidthRatio, double dLineSpace,
            bool bVerText, bool bBold, bool bItalic, bool bEnableVarText, bool bPick, bool bUndo, string strUndo)
        {
            if (str == null || dTextHeight <= 0 || dTextWidthRatio <= 0)
                return E3_ERR.E3_ERR_PARAM;
            return AddShape(idEM, nPen, bEnableVarText ? JEntType.SUPERTEXT : JEntType.TEXT, bPick, e =>
            {
                e.Values["Base"] = new double[] { ptBase.x, ptBase.y };
                e.Values["Text"] = str;
                e.Values["FontId"] = nFontId;
                e.Values["Height"] = dTextHeight;
                e.Values["WidthRatio"] = dTextWidthRatio;
                e.Values["SpaceType"] = nTextSpaceType;
                e.Values["Space"] = dTextSpace;
                e.Values["Angle"] = dTextAngle;
                e.Values["AlignType"] = nAlignType;
                e.Values["NullCharWidthRatio"] = dNullCharWidthRatio;
                e.Values["LineSpace"] = dLineSpace;
                e.Values["Vertical"] = bVerText;
                e.Values["Bold"] = bBold;
                e.Values["Italic"] = bItalic;
                TextOutline(e);
            });
        }

        static E3_ERR AddShape(E3_ID idEM, int nPen, JEntType type, bool bPick, Action<E3Ent> setValues, params Pt2d[][] lines)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nPen < 0 || nPen > 255)
                return E3_ERR.E3_ERR_PARAM;
            E3Ent ent = new E3Ent(type) { Pen = nPen };
            ent.Lines.AddRange(lines);
            setValues?.Invoke(ent);
            doc.AddEnt(ent, bPick);
            return E3_ERR.noerr;
        }

        /// <summary>
        /// A text's outline: the box at its base point, as high as the text and as wide as its
        /// characters (each height * width ratio); an empty text has none.
        /// </summary>
        internal static void TextOutline(E3Ent ent)
        {
            ent.Lines.Clear();
            string str = (string)ent.Values["Text"];
            if (str.Length == 0)
                return;
            double[] pt = (double[])ent.Values["Base"];
            double h = Convert.ToDouble(ent.Values["Height"]);
            double w = str.Length * h * Convert.ToDouble(ent.Values["WidthRatio"]);
            ent.Lines.Add(new Box2d(pt[0], pt[1], pt[0] + w, pt[1] + h).GetPoints());
        }

        /// <summary>An image file's size in mm from its pixels and resolution; false when it cannot be read.</summary>
        internal static bool ImageSizeMm(string strFile, out double w, out double h)
        {
            w = h = 0;
            try
            {
                using (Image img = Image.FromFile(strFile))
                {
                    w = img.Width / (img.HorizontalResolution > 0 ? img.HorizontalResolution : 96) * 25.4;
                    h = img.Height / (img.VerticalResolution > 0 ? img.VerticalResolution : 96) * 25.4;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static Pt2d ToPt(PT_2D pt)
        {
            return new Pt2d(pt.x, pt.y);
        }

        /// <summary>The first nCount points; null when there are fewer.</summary>
        static Pt2d[] ToPts(PT_2D[] ptList, int nCount)
        {
            if (ptList == null || nCount < 0 || nCount > ptList.Length)
                return null;
            Pt2d[] pts = new Pt2d[nCount];
            for (int i = 0; i < nCount; i++)
                pts[i] = ToPt(ptList[i]);
            return pts;
        }

        // ---- entities by id
        public static E3_ERR E3_GetEntityName(E3_ID idEnt, StringBuilder strName)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            strName.Clear().Append(ent.Name);
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetEntityName(E3_ID idEnt, string strName)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            ent.Name = strName ?? "";
            return E3_ERR.noerr;
        }

        /// <summary>Sets the entity's pen; nFlag bit 0 sets its children's pens too.</summary>
        public static E3_ERR E3_SetEntPen2(E3_ID idEnt, int nPen, int nFlag)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nPen < 0 || nPen > 255)
                return E3_ERR.E3_ERR_PARAM;
            ent.Pen = nPen;
            if ((nFlag & 1) != 0)
                foreach (E3Ent child in ent.Children)
                    E3_SetEntPen2(child.Id, nPen, nFlag);
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetEntityIO(E3_ID idEnt, ref ushort wIoHigh, ref ushort wIoLow)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            wIoHigh = ent.IoHigh;
            wIoLow = ent.IoLow;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetEntityIO(E3_ID idEM, E3_ID idEnt, ushort wIoHigh, ushort wIoLow, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = Ez3KernelPrime.EntOf(idEM, idEnt, out ent);
            if (err != E3_ERR.noerr)
                return err;
            ent.IoHigh = wIoHigh;
            ent.IoLow = wIoLow;
            return E3_ERR.noerr;
        }

        /// <summary>Type, pen, name and box. The model keeps no scale or rotation, so those are 1 and 0.</summary>
        public static E3_ERR E3_GetEntBaseInfo(E3_ID idEnt, ref int nType, ref int nPen, StringBuilder strName, ref BOX_2D box, ref double dScale, ref double dAngle)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            nType = (int)ent.Type;
            nPen = ent.Pen;
            strName.Clear().Append(ent.Name);
            Box2d b = BoxOf(ent);
            box.A = new PT_2D(b.A.X, b.A.Y);
            box.B = new PT_2D(b.B.X, b.B.Y);
            dScale = 1;
            dAngle = 0;
            return E3_ERR.noerr;
        }

        /// <summary>The box, the z range of the entity and its children, and the type.</summary>
        public static E3_ERR E3_GetEntParam(E3_ID idEnt, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY, ref double dMinZ, ref double dMaxZ, ref int nType)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            Box2d box = BoxOf(ent);
            dMinX = box.A.X; dMinY = box.A.Y; dMaxX = box.B.X; dMaxY = box.B.Y;
            dMinZ = dMaxZ = ent.Z;
            ZRange(ent, ref dMinZ, ref dMaxZ);
            nType = (int)ent.Type;
            return E3_ERR.noerr;
        }

        static void ZRange(E3Ent ent, ref double dMinZ, ref double dMaxZ)
        {
            dMinZ = Math.Min(dMinZ, ent.Z);
            dMaxZ = Math.Max(dMaxZ, ent.Z);
            foreach (E3Ent child in ent.Children)
                ZRange(child, ref dMinZ, ref dMaxZ);
        }

        /// <summary>The box of every entity of every layer; bIsEmpty when none has an outline.</summary>
        public static E3_ERR E3_GetEntityRange(E3_ID idEM, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY, ref bool bIsEmpty)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            Box2d box = new Box2d();
            foreach (E3Ent layer in doc.Layers)
                if (layer.HasOutline)
                    box.Union(layer.GetBox());
            bIsEmpty = box.Width < 0;
            if (bIsEmpty)
                box = new Box2d(0, 0, 0, 0);
            dMinX = box.A.X; dMinY = box.A.Y; dMaxX = box.B.X; dMaxY = box.B.Y;
            return E3_ERR.noerr;
        }

        /// <summary>Renames the current layer's entity nIndex and sets its hide and pick bits.</summary>
        public static E3_ERR E3_ChangeEntProp(E3_ID idEM, int nIndex, string strName, uint nStatus, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nIndex < 0 || nIndex >= doc.Ents.Count)
                return E3_ERR.E3_ERR_PARAM;
            E3Ent ent = doc.Ents[nIndex];
            ent.Name = strName ?? "";
            ent.Status = nStatus & (E3Ent.STATUS_HIDE | E3Ent.STATUS_PICK);
            return E3_ERR.noerr;
        }

        /// <summary>The box of the entity's outline; a zero box at the origin when it has none.</summary>
        internal static Box2d BoxOf(E3Ent ent)
        {
            return ent.HasOutline ? ent.GetBox() : new Box2d(0, 0, 0, 0);
        }
    }

    public static partial class Ez3KernelPrime
    {
        /// <summary>
        /// Maps a point through the kernel's std-to-real map with that id. LanveVio creates no
        /// such map, so an id the kernel never made leaves the point as it is.
        /// </summary>
        public static Pt2d E3_AffineTranStdToReal(E3_ID idAffineTran, Pt2d pt)
        {
            return pt;
        }

        public static PT_2D Pt2d_To_PT_2D(Pt2d pt) { return new PT_2D(pt.X, pt.Y); }

        public static PT_2D[] Pt2d_To_PT_2D(Pt2d[] ptList)
        {
            if (ptList == null)
                return null;
            PT_2D[] pts = new PT_2D[ptList.Length];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = Pt2d_To_PT_2D(ptList[i]);
            return pts;
        }

        // ---- the current layer's entities in order
        /// <summary>The count of the current layer's entities and the box of those with an outline (zeros when none).</summary>
        public static E3_ERR E3_GetAllEntCount(E3_ID idEM, ref int nCount, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            nCount = doc.Ents.Count;
            Box2d box = BoxOf(doc.CurLayer);
            dMinX = box.A.X; dMinY = box.A.Y; dMaxX = box.B.X; dMaxY = box.B.Y;
            return E3_ERR.noerr;
        }

        /// <summary>The list records of the current layer's first nCount entities; null for an unknown document.</summary>
        public static LorroviaEntListInfo[] E3_GetAllEntInfo(E3_ID idEM, int nCount)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return null;
            LorroviaEntListInfo[] infos = new LorroviaEntListInfo[Math.Max(0, Math.Min(nCount, doc.Ents.Count))];
            for (int i = 0; i < infos.Length; i++)
            {
                E3Ent ent = doc.Ents[i];
                Box2d box = BoxOf(ent);
                infos[i] = new LorroviaEntListInfo
                {
                    name = new byte[200], type = (uint)ent.Type, status = ent.Status,
                    dMinx = box.A.X, dMiny = box.A.Y, dMaxx = box.B.X, dMaxy = box.B.Y,
                    z = ent.Z, a = ent.A, penNo = ent.Pen, idEnt = (ulong)ent.Id,
                };
                byte[] name = Encoding.Unicode.GetBytes(ent.Name);
                Array.Copy(name, infos[i].name, Math.Min(name.Length, 200));
            }
            return infos;
        }

        /// <summary>1 for each picked one of the current layer's first nCount entities, else 0.</summary>
        public static E3_ERR E3_GetAllEntPickInfo(E3_ID idEM, int nCount, uint[] bufPick)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (bufPick == null || nCount > bufPick.Length)
                return E3_ERR.E3_ERR_PARAM;
            for (int i = 0; i < nCount; i++)
                bufPick[i] = i < doc.Ents.Count && doc.Ents[i].IsPick ? 1u : 0u;
            return E3_ERR.noerr;
        }

        /// <summary>
        /// The model derives every box and count from the entities when asked, so there is no
        /// layer cache to bring up to date: the call only checks the document.
        /// </summary>
        public static E3_ERR E3_UpdateCurLayerAllInfo(E3_ID idEM)
        {
            return E3Doc.Find(idEM) == null ? E3_ERR.E3_ERR_INVALID_ID : E3_ERR.noerr;
        }

        // ---- entities by id
        public static E3_ERR E3_GetEntChildCount(E3_ID idEnt, ref int nCount)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            nCount = ent.Children.Count;
            return E3_ERR.noerr;
        }

        /// <summary>The number of points of a point entity.</summary>
        public static E3_ERR E3_GetPointEntInfo1(E3_ID idEnt, ref int nPtCount)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Type != JEntType.POINT2D)
                return E3_ERR.E3_ERR_ENTTYPE;
            nPtCount = 0;
            foreach (Pt2d[] line in ent.Lines)
                nPtCount += line.Length;
            return E3_ERR.noerr;
        }

        /// <summary>The first nPtCount points of a point entity as rows of x, y.</summary>
        public static E3_ERR E3_GetPointEntInfo2(E3_ID idEnt, int nPtCount, double[,] ptBuf)
        {
            int nHave = 0;
            E3_ERR err = E3_GetPointEntInfo1(idEnt, ref nHave);
            if (err != E3_ERR.noerr)
                return err;
            if (nPtCount < 0 || nPtCount > nHave || ptBuf.GetLength(0) < nPtCount)
                return E3_ERR.E3_ERR_PARAM;
            int i = 0;
            foreach (Pt2d[] line in E3Ent.Find(idEnt).Lines)
                foreach (Pt2d pt in line)
                {
                    if (i == nPtCount)
                        return E3_ERR.noerr;
                    ptBuf[i, 0] = pt.X;
                    ptBuf[i++, 1] = pt.Y;
                }
            return E3_ERR.noerr;
        }

        /// <summary>Re-reads a text entity's text and rebuilds its box from it.</summary>
        public static E3_ERR E3_VariableEntRefresh(E3_ID idEM, E3_ID idEnt)
        {
            E3Ent ent;
            E3_ERR err = Ez3KernelPrime.EntOf(idEM, idEnt, out ent);
            if (err != E3_ERR.noerr)
                return err;
            if (!ent.IsText)
                return E3_ERR.E3_ERR_ENTTYPE;
            Ez3Kernel.TextOutline(ent);
            return E3_ERR.noerr;
        }
    }
}
