// Plain stand-in for the marking kernel's picking calls (JczEz3Base): the pick of the current
// layer's entities by box, index, flag and point, the pick's parameters, locks, nodes and snap
// points. Hidden and locked entities are never picked.
using System;
using System.Collections.Generic;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3KernelPrime
    {
        /// <summary>The snap types, as DrawSnapPoint draws them.</summary>
        internal const int SNAP_NODE = 1, SNAP_MIDPOINT = 2, SNAP_CENTER = 8, SNAP_GUIDELINE = 4096, SNAP_GUIDECROSS = 8192;

        /// <summary>
        /// The pick's count and box, the z, a and pen of its first entity and that entity's id.
        /// With nothing picked the count is 0, the id 0 and the pen is left as it was.
        /// </summary>
        public static E3_ERR E3_GetPickParam(E3_ID idEM, ref int nCount, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY,
            ref double dPosZ, ref double dHighLowLevel, ref double dPosA, ref double dFocalLevel, ref int nPenNo, ref E3_ID idFirst)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            List<E3Ent> picked = doc.Picked();
            nCount = picked.Count;
            idFirst = (E3_ID)0;
            if (nCount == 0)
                return E3_ERR.noerr;
            Box2d box = new Box2d();
            foreach (E3Ent ent in picked)
                box.Union(BoxOf(ent));
            dMinX = box.A.X; dMinY = box.A.Y; dMaxX = box.B.X; dMaxY = box.B.Y;
            dPosZ = picked[0].Z;
            dPosA = picked[0].A;
            nPenNo = picked[0].Pen;
            idFirst = picked[0].Id;
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Picks the entities whose box lies inside the box; a box no bigger than dPickTol picks
        /// those whose outline passes within dPickTol of it. Ctrl toggles them, shift adds them,
        /// neither makes them the pick.
        /// </summary>
        public static E3_ERR E3_PickByBox(E3_ID idEM, double x1, double y1, double x2, double y2, double dPickTol, bool bCtrlDown, bool bShiftDown)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            Box2d box = new Box2d(x1, y1, x2, y2);
            bool bPoint = box.Width <= dPickTol && box.Height <= dPickTol;
            double dReach = Math.Max(dPickTol, box.A.Dist(box.B) / 2);
            foreach (E3Ent ent in doc.Ents)
            {
                bool bHit = ent.CanPick && ent.HasOutline
                    && (bPoint ? E3Geom.DistToLines(ent.AllLines(), box.GetCenterPt()) <= dReach : box.IsInclude(ent.GetBox()));
                if (bCtrlDown)
                    ent.IsPick ^= bHit;
                else if (bShiftDown)
                    ent.IsPick |= bHit;
                else
                    ent.IsPick = bHit;
            }
            return E3_ERR.noerr;
        }

        /// <summary>Picks entity i of the current layer when bufPick[i] is non-zero, unpicks it otherwise.</summary>
        public static E3_ERR E3_PickEntByIndex(E3_ID idEM, int nCount, int[] bufPick)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (bufPick == null || nCount > bufPick.Length || nCount > doc.Ents.Count)
                return E3_ERR.E3_ERR_PARAM;
            for (int i = 0; i < doc.Ents.Count; i++)
                doc.Ents[i].IsPick = i < nCount && bufPick[i] != 0 && (doc.Ents[i].IsPick || doc.Ents[i].CanPick);
            return E3_ERR.noerr;
        }

        /// <summary>nFlag: 0 pick all, 1 invert the pick, 2 pick none, 3 pick exactly the entities of pen nParam.</summary>
        public static E3_ERR E3_PcikEntity(E3_ID idEM, int nFlag, int nParam)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nFlag < 0 || nFlag > 3)
                return E3_ERR.E3_ERR_PARAM;
            foreach (E3Ent ent in doc.Ents)
            {
                if (nFlag == 2)
                    ent.IsPick = false;
                else if (nFlag == 1)
                    ent.IsPick = !ent.IsPick && ent.CanPick;
                else
                    ent.IsPick = (ent.IsPick || ent.CanPick) && (nFlag == 0 || ent.Pen == nParam);
            }
            return E3_ERR.noerr;
        }

        /// <summary>Locks or unlocks an entity. A locked one stays as picked as it was but is not picked anew.</summary>
        public static E3_ERR E3_SetEntityLock(E3_ID idEnt, bool bLock)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            ent.Lock = bLock;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_IsEntityLock(E3_ID idEnt, ref bool bLock)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            bLock = ent.Lock;
            return E3_ERR.noerr;
        }

        /// <summary>The pickable entity of the current layer (only picked ones if asked) nearest to the point within dTol; 0 if none.</summary>
        public static E3_ID E3_GetEntityByPickPoint(E3_ID idEM, bool bOnlyCheckPick, Pt2d ptPick, double dTol)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return (E3_ID)0;
            E3_ID id = (E3_ID)0;
            double dBest = dTol;
            foreach (E3Ent ent in doc.Ents)
            {
                if (!ent.CanPick || (bOnlyCheckPick && !ent.IsPick))
                    continue;
                double d = E3Geom.DistToLines(ent.AllLines(), ptPick);
                if (d <= dBest)
                {
                    dBest = d;
                    id = ent.Id;
                }
            }
            return id;
        }

        /// <summary>
        /// The node (polyline vertex) of the entity or its children nearest to pt within dTol:
        /// the entity that holds it and the node's index among that entity's nodes. The model
        /// has no section objects, so the chain and section ids are 0.
        /// </summary>
        public static E3_ERR E3_GetPickPtNodeParamOnEnt(E3_ID idEnt, Pt2d pt, double dTol, ref E3_ID idEntity, ref E3_ID idSectChain, ref E3_ID idSect, ref int nNodeIndex)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            E3Ent best = null;
            int nBest = -1;
            double dBest = dTol;
            NearestNode(ent, pt, ref dBest, ref best, ref nBest);
            if (best == null)
                return E3_ERR.E3_ERR_NOTFOUND;
            idEntity = best.Id;
            idSectChain = idSect = (E3_ID)0;
            nNodeIndex = nBest;
            return E3_ERR.noerr;
        }

        static void NearestNode(E3Ent ent, Pt2d pt, ref double dBest, ref E3Ent best, ref int nBest)
        {
            int n = 0;
            foreach (Pt2d[] line in ent.Lines)
                foreach (Pt2d node in line)
                {
                    if (pt.Dist(node) <= dBest)
                    {
                        dBest = pt.Dist(node);
                        best = ent;
                        nBest = n;
                    }
                    n++;
                }
            foreach (E3Ent child in ent.Children)
                NearestNode(child, pt, ref dBest, ref best, ref nBest);
        }

        /// <summary>
        /// The snap point nearest to param.m_ptPick within param.m_dTol among the nodes, segment
        /// midpoints and box centres of the current layer's visible entities and the current
        /// layer's guide lines (the foot on one, the crossing of two). Out: m_ptSnap and
        /// m_nSnapType; with nothing near, the pick point and 0, and the call fails.
        /// </summary>
        public static E3_ERR E3_GetSnapPoint(E3_ID idEM, ref JczSnapPointParam param)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null || param == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            Pt2d pt = param.m_ptPick;
            double dBest = param.m_dTol;
            param.m_ptSnap = pt;
            param.m_nSnapType = 0;
            List<KeyValuePair<int, Pt2d>> cands = new List<KeyValuePair<int, Pt2d>>();
            foreach (E3Ent ent in doc.Ents)
            {
                if (ent.IsHide || !ent.HasOutline)
                    continue;
                foreach (Pt2d[] line in ent.AllLines())
                    for (int i = 0; i < line.Length; i++)
                    {
                        cands.Add(new KeyValuePair<int, Pt2d>(SNAP_NODE, line[i]));
                        if (i > 0)
                            cands.Add(new KeyValuePair<int, Pt2d>(SNAP_MIDPOINT, (line[i - 1] + line[i]) / 2));
                    }
                cands.Add(new KeyValuePair<int, Pt2d>(SNAP_CENTER, ent.GetBox().GetCenterPt()));
            }
            List<GuideLine> guides = doc.CurLayer.LayerParam.GuideLines;
            foreach (GuideLine g in guides)
            {
                cands.Add(new KeyValuePair<int, Pt2d>(SNAP_GUIDELINE, g.bHori ? new Pt2d(pt.X, g.dPos) : new Pt2d(g.dPos, pt.Y)));
                foreach (GuideLine v in guides)
                    if (g.bHori && !v.bHori)
                        cands.Add(new KeyValuePair<int, Pt2d>(SNAP_GUIDECROSS, new Pt2d(v.dPos, g.dPos)));
            }
            foreach (KeyValuePair<int, Pt2d> c in cands)
                if (pt.Dist(c.Value) < dBest || (param.m_nSnapType == 0 && pt.Dist(c.Value) <= dBest))
                {
                    dBest = pt.Dist(c.Value);
                    param.m_ptSnap = c.Value;
                    param.m_nSnapType = c.Key;
                }
            return param.m_nSnapType == 0 ? E3_ERR.E3_ERR_NOTFOUND : E3_ERR.noerr;
        }
    }
}
