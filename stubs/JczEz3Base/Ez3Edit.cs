// Plain stand-in for the marking kernel's editing calls (JczEz3Base): editing the pick, entity
// parameters, bitmaps, barcodes, hatch, E3_Fun, copy and paste, arrays, replace.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        /// <summary>Turns the entity by dRotateAng (radians) about (dCenX, dCenY), then moves it by (dMoveX, dMoveY).</summary>
        public static E3_ERR E3_MoveRotateEnt(E3_ID idEnt, double dMoveX, double dMoveY, double dCenX, double dCenY, double dRotateAng)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            double c = Math.Cos(dRotateAng), s = Math.Sin(dRotateAng);
            MoveEnt(ent, new Matrix2d { Values = new[] { c, s, -s, c, dCenX - c * dCenX + s * dCenY + dMoveX, dCenY - s * dCenX - c * dCenY + dMoveY } });
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Maps the entity and its children through the matrix: their lines, and the centre,
        /// base point and box they keep; their radii, pitch and text height scale by the
        /// matrix's mean scale (a uniform scale stays exact).
        /// </summary>
        internal static void MoveEnt(E3Ent ent, Matrix2d mtx)
        {
            ent.Transform(mtx);
            MoveValues(ent, mtx, Math.Sqrt(Math.Abs(mtx.Values[0] * mtx.Values[3] - mtx.Values[1] * mtx.Values[2])));
        }

        static void MoveValues(E3Ent ent, Matrix2d mtx, double k)
        {
            foreach (string key in new List<string>(ent.Values.Keys))
            {
                object v = ent.Values[key];
                if ((key == "Center" || key == "Base") && v is double[] pt)
                {
                    Pt2d p = new Pt2d(pt[0], pt[1]) * mtx;
                    ent.Values[key] = new[] { p.X, p.Y };
                }
                else if (key == "Box" && v is double[] b)
                {
                    Box2d box = new Box2d(new Pt2d(b[0], b[1]) * mtx, new Pt2d(b[2], b[3]) * mtx);
                    ent.Values[key] = new[] { box.A.X, box.A.Y, box.B.X, box.B.Y };
                }
                else if (v is double d && Array.IndexOf(new[] { "Radius", "RadiusX", "RadiusY", "MinRadius", "Pitch", "Height" }, key) >= 0)
                    ent.Values[key] = d * k;
            }
            foreach (E3Ent child in ent.Children)
                MoveValues(child, mtx, k);
        }

        public static E3_ERR E3_SetEntFlyMoveDistInfo(E3_ID idEM, E3_ID idEnt, double dFlyMoveDist, bool bUndo, string strUndo)
        {
            return Ez3KernelPrime.SetValues(idEM, idEnt, JEntType.FLYMOVEDIST, "FlyMoveDist", dFlyMoveDist);
        }

        /// <summary>
        /// Stores a text's barcode values (the first nParamCount ints and dParamCount doubles,
        /// the font names and the three fills) and sets its text, rebuilding its box.
        /// </summary>
        public static E3_ERR E3_SetTextBarcodeInfo(E3_ID idEM, E3_ID idEnt, int nParamCount, int[] nParam, int dParamCount, double[] dParam,
            string strBarcodeFontName, string strTextFontName, Ez3HatchParam hatchFill1, Ez3HatchParam hatchFill2, Ez3HatchParam hatchFill3,
            string strText, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = Ez3KernelPrime.EntOf(idEM, idEnt, out ent);
            if (err != E3_ERR.noerr)
                return err;
            if (!ent.IsText)
                return E3_ERR.E3_ERR_ENTTYPE;
            if (strText == null || nParam == null || dParam == null || nParamCount < 0 || nParamCount > nParam.Length
                || dParamCount < 0 || dParamCount > dParam.Length)
                return E3_ERR.E3_ERR_PARAM;
            ent.Values["BarcodeN"] = nParam.Take(nParamCount).ToArray();
            ent.Values["BarcodeD"] = dParam.Take(dParamCount).ToArray();
            ent.Values["BarcodeFont"] = strBarcodeFontName ?? "";
            ent.Values["BarcodeTextFont"] = strTextFontName ?? "";
            ent.Values["BarcodeFill1"] = hatchFill1;
            ent.Values["BarcodeFill2"] = hatchFill2;
            ent.Values["BarcodeFill3"] = hatchFill3;
            ent.Values["Text"] = strText;
            TextOutline(ent);
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Hatches one entity: it goes into a new HATCH_GROUP in its place, or, when it is a hatch
        /// group or in one already, that group takes the new values.
        /// </summary>
        public static E3_ERR E3_SetEntHatchParam(E3_ID idEM, E3_ID idEnt, bool bEnableContour, bool bContourFirst,
            Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = Ez3KernelPrime.EntOf(idEM, idEnt, out ent);
            if (err != E3_ERR.noerr)
                return err;
            if (ent.Type == JEntType.LAYER)
                return E3_ERR.E3_ERR_ENTTYPE;
            E3Ent group = Ez3KernelPrime.HatchOf(ent) ?? Ez3KernelPrime.Hatch(new List<E3Ent> { ent });
            Ez3KernelPrime.SetHatchValues(group, bEnableContour, false, bContourFirst, param1, param2, param3);
            return E3_ERR.noerr;
        }

        /// <summary>Takes the hatch off one entity: the hatch group it is, or the one it is in, gives its entities back in its place.</summary>
        public static E3_ERR E3_DelEntHatchParam(E3_ID idEM, E3_ID idEnt, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = Ez3KernelPrime.EntOf(idEM, idEnt, out ent);
            if (err != E3_ERR.noerr)
                return err;
            E3Ent group = Ez3KernelPrime.HatchOf(ent);
            if (group == null)
                return E3_ERR.E3_ERR_ENTTYPE;
            Ez3KernelPrime.Unhatch(group);
            return E3_ERR.noerr;
        }
    }

    public static partial class Ez3KernelPrime
    {
        // ---- editing the pick: with nothing picked each of these changes nothing and fails with E3_ERR_NOTFOUND
        /// <summary>The document and its current layer's picked entities.</summary>
        static E3_ERR PickOf(E3_ID idEM, out E3Doc doc, out List<E3Ent> picked)
        {
            doc = E3Doc.Find(idEM);
            picked = doc?.Picked();
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            return picked.Count == 0 ? E3_ERR.E3_ERR_NOTFOUND : E3_ERR.noerr;
        }

        /// <summary>
        /// Takes the picked entities out of the current layer's list and puts them back, in their
        /// order, so that the first of them stands at nIndex (0 to the count of the others).
        /// </summary>
        public static E3_ERR E3_MovePickEntToIndex(E3_ID idEM, int nIndex, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            if (nIndex < 0 || nIndex > doc.Ents.Count - picked.Count)
                return E3_ERR.E3_ERR_PARAM;
            doc.Ents.RemoveAll(e => e.IsPick);
            doc.Ents.InsertRange(nIndex, picked);
            return E3_ERR.noerr;
        }

        /// <summary>Sets the pen of every picked entity and, unless bCtrl, of their children too.</summary>
        public static E3_ERR E3_SetAllPickEntPen(E3_ID idEM, int nPenNo, bool bUndo, string strUndo, bool bCtrl)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            if (nPenNo < 0 || nPenNo > 255)
                return E3_ERR.E3_ERR_PARAM;
            foreach (E3Ent ent in picked)
                E3_SetEntPen2(ent.Id, nPenNo, bCtrl ? 0 : 1);
            return E3_ERR.noerr;
        }

        /// <summary>Sets z and a of every picked entity and its children.</summary>
        public static E3_ERR E3_SetAllPickEntPosZA(E3_ID idEM, double z, double a, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err == E3_ERR.noerr)
                picked.ForEach(ent => SetZA(ent, z, a));
            return err;
        }

        static void SetZA(E3Ent ent, double z, double a)
        {
            ent.Z = z;
            ent.A = a;
            ent.Children.ForEach(child => SetZA(child, z, a));
        }

        /// <summary>
        /// Maps the picked entities through the matrix (its six values). With bCopy the originals
        /// stay and the mapped copies are added and become the pick. The model keeps points
        /// only, so a move (nTranMode 1) and a stretch (0) map them alike.
        /// </summary>
        public static E3_ERR E3_TransormAllPickEnt(E3_ID idEM, double[] mtxValues, int nTranMode, bool bUndo, string strUndo, bool bCopy)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            if (mtxValues == null || mtxValues.Length != 6)
                return E3_ERR.E3_ERR_PARAM;
            Matrix2d mtx = new Matrix2d { Values = (double[])mtxValues.Clone() };
            if (bCopy)
            {
                picked = picked.ConvertAll(ent => ent.Clone());
                AddCopies(doc, picked, true);
            }
            picked.ForEach(ent => MoveEnt(ent, mtx));
            return E3_ERR.noerr;
        }

        /// <summary>Adds the copies to the current layer, picked (unless hidden or locked); with bOnly nothing else stays picked.</summary>
        static void AddCopies(E3Doc doc, List<E3Ent> copies, bool bOnly)
        {
            if (bOnly)
                doc.Ents.ForEach(ent => ent.IsPick = false);
            foreach (E3Ent ent in copies)
            {
                doc.AddEnt(ent, false);
                ent.IsPick = ent.CanPick;
            }
        }

        /// <summary>Copies the picked entities to the document's clipboard (replacing what it held); bCut deletes them.</summary>
        public static E3_ERR E3_CopyAllPickEnt(E3_ID idEM, bool bCut, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            doc.Clipboard.ForEach(ent => ent.Delete());
            doc.Clipboard = picked.ConvertAll(ent => ent.Clone());
            if (bCut)
                picked.ForEach(ent => ent.Delete());
            return E3_ERR.noerr;
        }

        /// <summary>Adds copies of the clipboard's entities to the current layer; they become the pick.</summary>
        public static E3_ERR E3_Paste(E3_ID idEM, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (doc.Clipboard.Count == 0)
                return E3_ERR.E3_ERR_NOTFOUND;
            AddCopies(doc, doc.Clipboard.ConvertAll(ent => ent.Clone()), true);
            return E3_ERR.noerr;
        }

        public static bool E3_IsCanPaste(E3_ID idEM)
        {
            E3Doc doc = E3Doc.Find(idEM);
            return doc != null && doc.Clipboard.Count > 0;
        }

        public static E3_ERR E3_DeleteAllPickEnt(E3_ID idEM, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err == E3_ERR.noerr)
                picked.ForEach(ent => ent.Delete());
            return err;
        }

        /// <summary>
        /// Puts the new entity (a loose copy or one from elsewhere in the document) in the old
        /// one's place, picked as the old one was, and deletes the old one.
        /// </summary>
        public static E3_ERR E3_ReplacePickEntPickEnt(E3_ID idEM, E3_ID idOldEnt, E3_ID idNewEnt, bool bUndo, string strUndo)
        {
            E3Ent entOld, entNew = E3Ent.Find(idNewEnt);
            E3_ERR err = EntOf(idEM, idOldEnt, out entOld);
            if (err != E3_ERR.noerr || entNew == null)
                return err != E3_ERR.noerr ? err : E3_ERR.E3_ERR_INVALID_ID;
            if (entOld.Type == JEntType.LAYER || entNew.Type == JEntType.LAYER || IsWithin(entOld, entNew))
                return E3_ERR.E3_ERR_PARAM;
            PutInPlaceOf(entOld, entNew);
            entNew.IsPick = entOld.IsPick;
            entOld.Delete();
            return E3_ERR.noerr;
        }

        /// <summary>True when ent is within (or is) the entity outer.</summary>
        static bool IsWithin(E3Ent ent, E3Ent outer)
        {
            for (; ent != null; ent = ent.Parent)
                if (ent == outer)
                    return true;
            return false;
        }

        /// <summary>Takes ent off its parent and puts it just before old, in old's parent.</summary>
        static void PutInPlaceOf(E3Ent old, E3Ent ent)
        {
            ent.Parent?.Children.Remove(ent);
            ent.Parent = old.Parent;
            old.Parent.Children.Insert(old.Parent.Children.IndexOf(old), ent);
        }

        /// <summary>
        /// Arrays the pick in xCount x yCount cells, xDist x yDist apart (ARRAY_SPACINGEDGE: that
        /// far between the pick's boxes): every cell but the first gets a copy of each picked
        /// entity, added in the cell order JczEntMgr.ArrayPickEnt2 walks (ARRAY_YFIRST: x runs
        /// fastest; ARRAY_BIDIR: the slower index turns back on odd cells of the faster).
        /// Originals and copies are picked. The other ARRAY_* flags steer marking, not copying.
        /// </summary>
        public static E3_ERR E3_ArrayPickEnt(E3_ID idEM, int nArrayFlag, int xCount, int yCount, double xDist, double yDist, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            if (xCount < 1 || yCount < 1)
                return E3_ERR.E3_ERR_PARAM;
            if ((nArrayFlag & JczEntMgr.ARRAY_SPACINGEDGE) != 0)
            {
                Box2d box = new Box2d();
                picked.ForEach(ent => box.Union(BoxOf(ent)));
                xDist += box.Width;
                yDist += box.Height;
            }
            bool bYFirst = (nArrayFlag & JczEntMgr.ARRAY_YFIRST) != 0, bBidir = (nArrayFlag & JczEntMgr.ARRAY_BIDIR) != 0;
            for (int i = 1; i < xCount * yCount; i++)
            {
                int x = bYFirst ? i % xCount : i / yCount, y = bYFirst ? i / xCount : i % yCount;
                if (bBidir && bYFirst && x % 2 == 1)
                    y = yCount - 1 - y;
                else if (bBidir && !bYFirst && y % 2 == 1)
                    x = xCount - 1 - x;
                List<E3Ent> copies = picked.ConvertAll(ent => ent.Clone());
                copies.ForEach(ent => MoveEnt(ent, Matrix2d.Move(x * xDist, y * yDist)));
                AddCopies(doc, copies, false);
            }
            return E3_ERR.noerr;
        }

        /// <summary>Makes the entity (not a layer) the last child of a layer or entity of the document.</summary>
        public static E3_ERR E3_AddEntityToChild(E3_ID idEM, E3_ID idEnt, E3_ID idParent, bool bUndo)
        {
            E3Ent parent, ent = E3Ent.Find(idEnt);
            E3_ERR err = EntOf(idEM, idParent, out parent);
            if (err != E3_ERR.noerr || ent == null)
                return err != E3_ERR.noerr ? err : E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Type == JEntType.LAYER || IsWithin(parent, ent))
                return E3_ERR.E3_ERR_PARAM;
            parent.AddChild(ent);
            return E3_ERR.noerr;
        }

        /// <summary>LanveVio names no function number, so the stand-in knows none: every number is refused.</summary>
        public static E3_ERR E3_Fun(E3_ID idEM, int nFun, bool bUndo, string strUndo)
        {
            return E3Doc.Find(idEM) == null ? E3_ERR.E3_ERR_INVALID_ID : E3_ERR.E3_ERR_PARAM;
        }

        // ---- entity parameters
        /// <summary>The entity of the document with that id, at any depth.</summary>
        internal static E3_ERR EntOf(E3_ID idEM, E3_ID idEnt, out E3Ent ent)
        {
            E3Doc doc = E3Doc.Find(idEM);
            ent = doc?.FindEnt(idEnt);
            return ent == null ? E3_ERR.E3_ERR_INVALID_ID : E3_ERR.noerr;
        }

        /// <summary>The entity of the document with that id, which must be of that type.</summary>
        static E3_ERR EntOf(E3_ID idEM, E3_ID idEnt, JEntType type, out E3Ent ent)
        {
            E3_ERR err = EntOf(idEM, idEnt, out ent);
            return err == E3_ERR.noerr && ent.Type != type ? E3_ERR.E3_ERR_ENTTYPE : err;
        }

        /// <summary>Stores the values (name, value, name, value …) on the entity.</summary>
        static void Store(E3Ent ent, params object[] values)
        {
            for (int i = 0; i < values.Length; i += 2)
                ent.Values[(string)values[i]] = values[i + 1];
        }

        /// <summary>Stores the values on the document's entity of that type.</summary>
        internal static E3_ERR SetValues(E3_ID idEM, E3_ID idEnt, JEntType type, params object[] values)
        {
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, type, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Store(ent, values);
            return err;
        }

        static T Val<T>(E3Ent ent, string key, T def)
        {
            object v;
            return ent.Values.TryGetValue(key, out v) && v is T ? (T)v : def;
        }

        static Pt2d Center(E3Ent ent)
        {
            double[] pt = (double[])ent.Values["Center"];
            return new Pt2d(pt[0], pt[1]);
        }

        static void SetOutline(E3Ent ent, Pt2d[] line)
        {
            ent.Lines.Clear();
            ent.Lines.Add(line);
        }

        /// <summary>Rounds the rectangle's corners: each radius is that percent (0 to 100) of half its shorter side.</summary>
        public static E3_ERR E3_SetEntRectInfo(E3_ID idEM, E3_ID idEnt, int nCornerLT, int nCornerRT, int nCornerLB, int nCornerRB, bool bUndo, string strUndo)
        {
            int[] pct = { nCornerLB, nCornerRB, nCornerRT, nCornerLT };
            if (Array.Exists(pct, n => n < 0 || n > 100))
                return E3_ERR.E3_ERR_PARAM;
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.RECT2D, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Store(ent, "CornerLT", nCornerLT, "CornerRT", nCornerRT, "CornerLB", nCornerLB, "CornerRB", nCornerRB);
            double[] b = (double[])ent.Values["Box"];
            double rMax = Math.Min(b[2] - b[0], b[3] - b[1]) / 2;
            double[] xs = { b[0], b[2], b[2], b[0] }, ys = { b[1], b[1], b[3], b[3] };
            List<Pt2d> pts = new List<Pt2d>();
            for (int k = 0; k < 4; k++) // counter-clockwise from the lower left corner
            {
                double r = rMax * pct[k] / 100;
                if (r <= 0)
                    pts.Add(new Pt2d(xs[k], ys[k]));
                else
                    pts.AddRange(E3Geom.Arc(new Pt2d(xs[k] + (k == 1 || k == 2 ? -r : r), ys[k] + (k >= 2 ? -r : r)), r, r, Math.PI * (1 + k * 0.5), Math.PI / 2));
            }
            pts.Add(pts[0]);
            SetOutline(ent, pts.ToArray());
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetEntCircleInfo(E3_ID idEM, E3_ID idEnt, double dRadius, double dStartAng, bool bDirCW, bool bUndo, string strUndo)
        {
            if (dRadius <= 0)
                return E3_ERR.E3_ERR_PARAM;
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.CIRCLE2D, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Store(ent, "Radius", dRadius, "StartAng", dStartAng, "DirCW", bDirCW);
            SetOutline(ent, E3Geom.Arc(Center(ent), dRadius, dRadius, dStartAng, bDirCW ? -2 * Math.PI : 2 * Math.PI));
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Stores the spiral's values; its outline runs from dMinRadius out to its radius (or in,
        /// when bInsideToOutside is 0) at the pitch dSpiralPitchDistMin.
        /// </summary>
        public static E3_ERR E3_SetEntSpiralInfo(E3_ID idEM, E3_ID idEnt, int nSpiralMode, int bInsideToOutside, int nOutsideLoop, int nInsideLoop,
            double dSpiralPitchDistMin, double dSpiralPitchDistMax, double dSpiralPitchDistInc, double dMinRadius, double dTolError, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.SPIRAL2D, out ent);
            if (err != E3_ERR.noerr)
                return err;
            double r = (double)ent.Values["Radius"];
            if (dSpiralPitchDistMin <= 0 || dMinRadius < 0 || dMinRadius >= r)
                return E3_ERR.E3_ERR_PARAM;
            Store(ent, "SpiralMode", nSpiralMode, "InsideToOutside", bInsideToOutside, "OutsideLoop", nOutsideLoop,
                "InsideLoop", nInsideLoop, "Pitch", dSpiralPitchDistMin, "PitchMax", dSpiralPitchDistMax, "PitchInc", dSpiralPitchDistInc,
                "MinRadius", dMinRadius, "TolError", dTolError);
            Pt2d[] pts = E3Geom.Spiral(Center(ent), dMinRadius, r, dSpiralPitchDistMin);
            if (bInsideToOutside == 0)
                Array.Reverse(pts);
            SetOutline(ent, pts);
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetEntPolygonInfo(E3_ID idEM, E3_ID idEnt, int nEdge, bool bStar, bool bUndo, string strUndo)
        {
            if (nEdge < 3)
                return E3_ERR.E3_ERR_PARAM;
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.POLYGON2D, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Store(ent, "Edges", nEdge, "Star", bStar);
            SetOutline(ent, E3Geom.Polygon(Center(ent), (double)ent.Values["RadiusX"], (double)ent.Values["RadiusY"], nEdge, bStar));
            return E3_ERR.noerr;
        }

        /// <summary>The ellipse's arc from dStartAng to dEndAng (radians; equal angles: the whole ellipse), counter-clockwise unless bDirCW.</summary>
        public static E3_ERR E3_SetEntEllipseInfo(E3_ID idEM, E3_ID idEnt, double dStartAng, double dEndAng, bool bDirCW, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.ELLIPSE2D, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Store(ent, "StartAng", dStartAng, "EndAng", dEndAng, "DirCW", bDirCW);
            double sweep = ((dEndAng - dStartAng) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            if (sweep == 0)
                sweep = 2 * Math.PI;
            if (bDirCW)
                sweep = sweep == 2 * Math.PI ? -sweep : sweep - 2 * Math.PI;
            SetOutline(ent, E3Geom.Arc(Center(ent), (double)ent.Values["RadiusX"], (double)ent.Values["RadiusY"], dStartAng, sweep));
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetEntTimerInfo(E3_ID idEM, E3_ID idEnt, double dTimeDelay, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.TIMERDELAY, "TimeDelay", dTimeDelay);
        }

        public static E3_ERR E3_SetEntAxisInfo(E3_ID idEM, E3_ID idEnt, int nUnit, int nAxisId, int nMoveFlag, bool bRelative, double dPulsePerUnit, double dDist,
            double dMinSpeed, double dMaxSpeed, double dAxisAccTime, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.EXTAXIS, "Unit", nUnit, "AxisId", nAxisId, "MoveFlag", nMoveFlag, "Relative", bRelative,
                "PulsePerUnit", dPulsePerUnit, "Dist", dDist, "MinSpeed", dMinSpeed, "MaxSpeed", dMaxSpeed, "AccTime", dAxisAccTime);
        }

        public static E3_ERR E3_SetEntCCDInfo(E3_ID idEM, E3_ID idEnt, bool bReset, bool bMoveToStartPos, bool bEnableCalibrate, bool bEnableChangeModel,
            int nModelIndex, int nFailMode, bool bRepeatTry, int nRepeatCount, int nFailJumpIndex, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.CCD, "Reset", bReset, "MoveToStartPos", bMoveToStartPos, "EnableCalibrate", bEnableCalibrate,
                "EnableChangeModel", bEnableChangeModel, "ModelIndex", nModelIndex, "FailMode", nFailMode, "RepeatTry", bRepeatTry,
                "RepeatCount", nRepeatCount, "FailJumpIndex", nFailJumpIndex);
        }

        public static E3_ERR E3_SetEntJumpIndexInfo(E3_ID idEM, E3_ID idEnt, int nJumpIndex, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.JUMPINDEX, "JumpIndex", nJumpIndex);
        }

        public static E3_ERR E3_SetEntIoInputJumpInfo(E3_ID idEM, E3_ID idEnt, int nJumpIndex, int wIoHigh, int wIoLow, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.IOINPUTJUMP, "JumpIndex", nJumpIndex, "IoHigh", wIoHigh, "IoLow", wIoLow);
        }

        public static E3_ERR E3_SetEntIoInputInfo(E3_ID idEM, E3_ID idEnt, bool bEnablePrompt, string strPrompt, int wIoHigh, int wIoLow, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.IOINPUT, "EnablePrompt", bEnablePrompt, "Prompt", strPrompt ?? "", "IoHigh", wIoHigh, "IoLow", wIoLow);
        }

        public static E3_ERR E3_SetEntIoOutputInfo(E3_ID idEM, E3_ID idEnt, bool bAllOutMode, int wOutValue, int nOutPutBit, bool bHigh, bool bPulse, double dPulseTimeMs, bool bUndo, string strUndo)
        {
            return SetValues(idEM, idEnt, JEntType.IOOUTPUT, "AllOutMode", bAllOutMode, "OutValue", wOutValue, "OutPutBit", nOutPutBit,
                "High", bHigh, "Pulse", bPulse, "PulseTimeMs", dPulseTimeMs);
        }

        /// <summary>Reads the plot file into the entity's outline and stores the values; a file ReadPlt cannot read is refused.</summary>
        public static E3_ERR E3_SetEntVectorFileInfo(E3_ID idEM, E3_ID idEnt, string strFileName, bool bOptimize, bool bAutoConnect, bool bDynFile, bool bFixedX, bool bFixedY,
            double dSizeX, double dSizeY, bool bFixedCoor, double dFixedCoorX, double dFixedCoorY, int nFixedPos, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.VECTORFILE, out ent);
            if (err != E3_ERR.noerr)
                return err;
            Pt2d[][] lines = ReadPlt(strFileName);
            if (lines == null)
                return E3_ERR.E3_ERR_FILE;
            ent.Lines.Clear();
            ent.Lines.AddRange(lines);
            Store(ent, "File", strFileName, "Optimize", bOptimize, "AutoConnect", bAutoConnect,
                "DynFile", bDynFile, "FixedX", bFixedX, "FixedY", bFixedY, "SizeX", dSizeX, "SizeY", dSizeY, "FixedCoor", bFixedCoor,
                "FixedCoorX", dFixedCoorX, "FixedCoorY", dFixedCoorY, "FixedPos", nFixedPos);
            return err;
        }

        // ---- bitmaps
        static readonly string[] s_bmpImage = { "ImageW", "ImageH", "ImageScanW", "ImageBitCount", "ImageData" };

        /// <summary>
        /// Stores a bitmap's file values; the file must be a readable image. The outline is the
        /// image's size at its base point, or dSizeX / dSizeY on a fixed axis. A new file drops
        /// pixel data set before.
        /// </summary>
        public static E3_ERR E3_SetEntBmpFileInfo(E3_ID idEM, E3_ID idEnt, string strFileName, bool bBidir, double dBiDirOffset, bool bDrillmode, double dDrillTime, bool bScanY,
            bool bPixelPower, bool bFixedDPI, int nDpiX, int nDpiY, bool bDynFile, bool bFixedX, bool bFixedY, double dSizeX, double dSizeY, int nFixedPosition,
            bool bGray, bool bInvert, bool bDither, bool bOptimize, bool bLineOffset, bool bLineIncrement, int nLineIncrement,
            int nMinLowGrayPt, bool bDisableMarkLowGrayPt, double dAccDist, double dDecDist,
            int nGrayCurvePt, Point[] ptGrayCurveBuf, byte[] bGrayScaleBuf, bool bUndo, string strUndo)
        {
            E3Ent ent;
            E3_ERR err = EntOf(idEM, idEnt, JEntType.BITMAP, out ent);
            if (err != E3_ERR.noerr)
                return err;
            double w, h;
            if (!ImageSizeMm(strFileName, out w, out h))
                return E3_ERR.E3_ERR_FILE;
            if (nGrayCurvePt < 0 || nGrayCurvePt > (ptGrayCurveBuf?.Length ?? 0) || (bFixedX && dSizeX <= 0) || (bFixedY && dSizeY <= 0))
                return E3_ERR.E3_ERR_PARAM;
            if (strFileName != Val(ent, "File", ""))
                Array.ForEach(s_bmpImage, key => ent.Values.Remove(key));
            int[] curve = new int[2 * nGrayCurvePt];
            for (int i = 0; i < nGrayCurvePt; i++)
            {
                curve[2 * i] = ptGrayCurveBuf[i].X;
                curve[2 * i + 1] = ptGrayCurveBuf[i].Y;
            }
            Store(ent, "File", strFileName, "Bidir", bBidir, "BiDirOffset", dBiDirOffset, "Drillmode", bDrillmode,
                "DrillTime", dDrillTime, "ScanY", bScanY, "PixelPower", bPixelPower, "FixedDPI", bFixedDPI, "DpiX", nDpiX, "DpiY", nDpiY,
                "DynFile", bDynFile, "FixedX", bFixedX, "FixedY", bFixedY, "SizeX", dSizeX, "SizeY", dSizeY, "FixedPosition", nFixedPosition,
                "Gray", bGray, "Invert", bInvert, "Dither", bDither, "Optimize", bOptimize, "LineOffset", bLineOffset,
                "LineIncrement", bLineIncrement, "LineIncrementCount", nLineIncrement, "MinLowGrayPt", nMinLowGrayPt,
                "DisableMarkLowGrayPt", bDisableMarkLowGrayPt, "AccDist", dAccDist, "DecDist", dDecDist, "GrayCurve", curve,
                "GrayScale", bGrayScaleBuf == null ? new byte[0] : (byte[])bGrayScaleBuf.Clone());
            double[] pt = (double[])ent.Values["Base"];
            SetOutline(ent, new Box2d(pt[0], pt[1], pt[0] + (bFixedX ? dSizeX : w), pt[1] + (bFixedY ? dSizeY : h)).GetPoints());
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Gives back a bitmap's file values (those never set as they were made: false and 0).
        /// The gray curve and gray scale go into the caller's buffers; a curve longer than its
        /// buffer is an error.
        /// </summary>
        public static E3_ERR E3_GetEntBmpFileInfo(E3_ID idEnt, ref string strFileName, ref bool bBidir, ref double dBiDirOffset, ref bool bDrillmode, ref double dDrillTime, ref bool bScanY,
            ref bool bPixelPower, ref bool bFixedDPI, ref int nDpiX, ref int nDpiY, ref bool bDynFile, ref bool bFixedX, ref bool bFixedY, ref double dSizeX, ref double dSizeY, ref int nFixedPosition,
            ref bool bGray, ref bool bInvert, ref bool bDither, ref bool bOptimize, ref bool bLineOffset, ref bool bLineIncrement, ref int nLineIncrement,
            ref int nMinLowGrayPt, ref bool bDisableMarkLowGrayPt, ref double dAccDist, ref double dDecDist,
            ref int nGrayCurvePt, Point[] ptGrayCurveBuf, byte[] bGrayScaleBuf)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Type != JEntType.BITMAP)
                return E3_ERR.E3_ERR_ENTTYPE;
            int[] curve = Val(ent, "GrayCurve", new int[0]);
            if (curve.Length / 2 > (ptGrayCurveBuf?.Length ?? 0))
                return E3_ERR.E3_ERR_PARAM;
            strFileName = Val(ent, "File", ""); bBidir = Val(ent, "Bidir", false); dBiDirOffset = Val(ent, "BiDirOffset", 0.0);
            bDrillmode = Val(ent, "Drillmode", false); dDrillTime = Val(ent, "DrillTime", 0.0); bScanY = Val(ent, "ScanY", false);
            bPixelPower = Val(ent, "PixelPower", false); bFixedDPI = Val(ent, "FixedDPI", false); nDpiX = Val(ent, "DpiX", 0); nDpiY = Val(ent, "DpiY", 0);
            bDynFile = Val(ent, "DynFile", false); bFixedX = Val(ent, "FixedX", false); bFixedY = Val(ent, "FixedY", false);
            dSizeX = Val(ent, "SizeX", 0.0); dSizeY = Val(ent, "SizeY", 0.0); nFixedPosition = Val(ent, "FixedPosition", 0);
            bGray = Val(ent, "Gray", false); bInvert = Val(ent, "Invert", false); bDither = Val(ent, "Dither", false);
            bOptimize = Val(ent, "Optimize", false); bLineOffset = Val(ent, "LineOffset", false); bLineIncrement = Val(ent, "LineIncrement", false);
            nLineIncrement = Val(ent, "LineIncrementCount", 0); nMinLowGrayPt = Val(ent, "MinLowGrayPt", 0);
            bDisableMarkLowGrayPt = Val(ent, "DisableMarkLowGrayPt", false); dAccDist = Val(ent, "AccDist", 0.0); dDecDist = Val(ent, "DecDist", 0.0);
            nGrayCurvePt = curve.Length / 2;
            for (int i = 0; i < nGrayCurvePt; i++)
                ptGrayCurveBuf[i] = new Point(curve[2 * i], curve[2 * i + 1]);
            byte[] scale = Val(ent, "GrayScale", new byte[0]);
            if (bGrayScaleBuf != null)
                Array.Copy(scale, bGrayScaleBuf, Math.Min(scale.Length, bGrayScaleBuf.Length));
            return E3_ERR.noerr;
        }

        /// <summary>
        /// A bitmap's pixels: those set by E3_SetEntBmpFileData, or else its image file's as
        /// 32-bit ARGB rows.
        /// </summary>
        public static E3_ERR E3_GetEntBmpFileData(E3_ID idEnt, ref int nImageW, ref int nImageH, ref int nImageScanW, ref int nImageBitCount, ref byte[] imageData)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Type != JEntType.BITMAP)
                return E3_ERR.E3_ERR_ENTTYPE;
            if (ent.Values.ContainsKey("ImageData"))
            {
                nImageW = (int)ent.Values["ImageW"];
                nImageH = (int)ent.Values["ImageH"];
                nImageScanW = (int)ent.Values["ImageScanW"];
                nImageBitCount = (int)ent.Values["ImageBitCount"];
                imageData = (byte[])((byte[])ent.Values["ImageData"]).Clone();
                return E3_ERR.noerr;
            }
            try
            {
                using (Bitmap bmp = new Bitmap(Val(ent, "File", "")))
                {
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    byte[] bytes = new byte[data.Stride * data.Height];
                    Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
                    bmp.UnlockBits(data);
                    nImageW = bmp.Width;
                    nImageH = bmp.Height;
                    nImageScanW = data.Stride;
                    nImageBitCount = 32;
                    imageData = bytes;
                }
                return E3_ERR.noerr;
            }
            catch (Exception)
            {
                return E3_ERR.E3_ERR_FILE;
            }
        }

        /// <summary>Replaces a bitmap's pixels: nImageH rows of nImageScanW bytes, each holding nImageW pixels of nImageBitCount bits.</summary>
        public static E3_ERR E3_SetEntBmpFileData(E3_ID idEnt, int nImageW, int nImageH, int nImageScanW, int nImageBitCount, byte[] imageData)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Type != JEntType.BITMAP)
                return E3_ERR.E3_ERR_ENTTYPE;
            if (nImageW <= 0 || nImageH <= 0 || nImageBitCount <= 0 || (long)nImageW * nImageBitCount > 8L * nImageScanW
                || imageData == null || imageData.Length < (long)nImageScanW * nImageH)
                return E3_ERR.E3_ERR_PARAM;
            object[] values = { nImageW, nImageH, nImageScanW, nImageBitCount, imageData.Take(nImageScanW * nImageH).ToArray() };
            for (int i = 0; i < values.Length; i++)
                ent.Values[s_bmpImage[i]] = values[i];
            return E3_ERR.noerr;
        }

        // ---- barcodes
        /// <summary>Gives back a text's barcode values into the caller's arrays (as many as both hold); a text with none is not found.</summary>
        public static E3_ERR E3_GetTextBarcodeInfo(E3_ID idEnt, int nParamCount, int[] nParam, int dParamCount, double[] dParam,
            StringBuilder strBarcodeFontName, StringBuilder strTextFontName,
            ref Ez3HatchParam hatchFill1, ref Ez3HatchParam hatchFill2, ref Ez3HatchParam hatchFill3)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (!ent.IsText)
                return E3_ERR.E3_ERR_ENTTYPE;
            if (!ent.Values.ContainsKey("BarcodeN"))
                return E3_ERR.E3_ERR_NOTFOUND;
            int[] n = (int[])ent.Values["BarcodeN"];
            double[] d = (double[])ent.Values["BarcodeD"];
            Array.Copy(n, nParam, Math.Min(n.Length, Math.Min(nParamCount, nParam.Length)));
            Array.Copy(d, dParam, Math.Min(d.Length, Math.Min(dParamCount, dParam.Length)));
            strBarcodeFontName.Clear().Append((string)ent.Values["BarcodeFont"]);
            strTextFontName.Clear().Append((string)ent.Values["BarcodeTextFont"]);
            // A fill has no field of its own to keep, so one read back from a file is a new one.
            hatchFill1 = Val(ent, "BarcodeFill1", new Ez3HatchParam());
            hatchFill2 = Val(ent, "BarcodeFill2", new Ez3HatchParam());
            hatchFill3 = Val(ent, "BarcodeFill3", new Ez3HatchParam());
            return E3_ERR.noerr;
        }

        // ---- hatch
        /// <summary>
        /// Hatches the pick: the picked entities become the children of one HATCH_GROUP in the
        /// first one's place (bHatchOneByOne: each of its own), which keeps the flags and the
        /// three fills and is picked.
        /// </summary>
        public static E3_ERR E3_HatchCurPickEnt(E3_ID idEM, bool bEnableContour, bool bHatchOneByOne, bool bContourFirst,
            Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            List<List<E3Ent>> parts = bHatchOneByOne ? picked.ConvertAll(ent => new List<E3Ent> { ent }) : new List<List<E3Ent>> { picked };
            foreach (List<E3Ent> part in parts)
                SetHatchValues(Hatch(part), bEnableContour, bHatchOneByOne, bContourFirst, param1, param2, param3);
            return E3_ERR.noerr;
        }

        /// <summary>Takes the hatch off the picked hatch groups: their entities go back in their place, picked.</summary>
        public static E3_ERR E3_NoHatchCurPickEnt(E3_ID idEM, bool bUndo, string strUndo)
        {
            E3Doc doc;
            List<E3Ent> picked;
            E3_ERR err = PickOf(idEM, out doc, out picked);
            if (err != E3_ERR.noerr)
                return err;
            picked = picked.FindAll(ent => ent.Type == JEntType.HATCH_GROUP);
            picked.ForEach(Unhatch);
            return picked.Count == 0 ? E3_ERR.E3_ERR_ENTTYPE : E3_ERR.noerr;
        }

        /// <summary>The hatch group the entity is, or the one it is directly in; null if neither.</summary>
        internal static E3Ent HatchOf(E3Ent ent)
        {
            if (ent.Type == JEntType.HATCH_GROUP)
                return ent;
            return ent.Parent != null && ent.Parent.Type == JEntType.HATCH_GROUP ? ent.Parent : null;
        }

        /// <summary>A new HATCH_GROUP in the first entity's place, with the entities as its children; picked if any of them was.</summary>
        internal static E3Ent Hatch(List<E3Ent> ents)
        {
            E3Ent group = new E3Ent(JEntType.HATCH_GROUP) { Pen = ents[0].Pen };
            PutInPlaceOf(ents[0], group);
            group.IsPick = ents.Exists(ent => ent.IsPick);
            foreach (E3Ent ent in ents)
            {
                group.AddChild(ent);
                ent.IsPick = false;
            }
            return group;
        }

        internal static void SetHatchValues(E3Ent group, bool bEnableContour, bool bHatchOneByOne, bool bContourFirst,
            Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3)
        {
            group.Values["EnableContour"] = bEnableContour;
            group.Values["HatchOneByOne"] = bHatchOneByOne;
            group.Values["ContourFirst"] = bContourFirst;
            group.Values["Fill1"] = param1;
            group.Values["Fill2"] = param2;
            group.Values["Fill3"] = param3;
        }

        /// <summary>Puts the group's entities in its place, picked as it was, and deletes it.</summary>
        internal static void Unhatch(E3Ent group)
        {
            foreach (E3Ent ent in group.Children.ToArray())
            {
                PutInPlaceOf(group, ent);
                ent.IsPick = group.IsPick;
            }
            group.Delete();
        }
    }
}
