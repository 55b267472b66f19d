/*
 * Holds a list of Curve2d with a union box and a stored centre point, and drives the splitting of
 * curve sets across a list of rectangles. SplitToBoxList puts each input curve into the first
 * rectangle that, grown by dOffset, fully holds it. It cuts the remaining curves against the
 * original rectangles through Curve2d.SplitByBox. The transforms move every curve, rebuild the
 * union box and map the stored centre the same way. GroupByZ buckets curves by Z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JczEz3Base;
using JczMath;
using JczMath.JGeom;
using JczTool.Calibrater;

namespace LanveVio
{
    public class Curve2dGroup
    {
        private Box2d box;
        public Box2d Box
        {
            get
            {
                return box;
            }
            set
            {
                box = value;
            }
        }
        public Pt2d CenOfSplitBox
        {
            get
            {
                return m_ptCenOfSplitBox;
            }
            set
            {
                m_ptCenOfSplitBox = value;
            }
        }
        public int CurveCount
        {
            get
            {
                return m_arrayCurves.Count;
            }
        }
        private List<Curve2d> m_arrayCurves = new List<Curve2d>();
        private Pt2d m_ptCenOfSplitBox = new Pt2d(0,0);
        /// <summary>
        /// Curves are copied with the Curve2d copy constructor, while box and the centre point are
        /// taken as they are, so the Box2d reference is shared with this group.
        /// </summary>
        public Curve2dGroup GetCopy()
        {
            Curve2dGroup group = new Curve2dGroup();
            group.m_ptCenOfSplitBox = m_ptCenOfSplitBox;
            group.box = box;
            if (m_arrayCurves.Count > 0)
            {
                for (int i = 0; i < m_arrayCurves.Count; i++)
                {
                    Curve2d curve = m_arrayCurves[i];
                    group.AddCurve(new Curve2d(curve));
                }
            }
            return group;
        }
        public Curve2d Curve(int i)
        {
            
            return m_arrayCurves[i];
        }
        /// <summary>
        /// Adds cg's curve objects themselves, not copies, so a transform through either group
        /// moves them in both. A null cg does nothing.
        /// </summary>
        public void AddGroup(Curve2dGroup cg)
        {
            if (cg != null)
            {
                for (int i = 0; i < cg.CurveCount; i++)
                {
                    m_arrayCurves.Add(cg.m_arrayCurves[i]);
                }
            }
        }
        /// <summary>
        /// An Index at or past the count is ignored. A negative one reaches the List indexer, which
        /// throws.
        /// </summary>
        public void Replace(Curve2d cur,int Index)
        {
            if (Index < m_arrayCurves.Count)
            {
                m_arrayCurves[Index] = cur;
            }
        }
        public void AddCurve(Curve2d cur)
        {
            m_arrayCurves.Add(cur);
        }
        /// <summary>
        /// Builds a new Box2d from the first curve's box and unions in the rest. An empty group
        /// leaves box and centre as they were. The centre is reset to the box centre only when
        /// asked; the transforms pass false and map the stored centre themselves.
        /// </summary>
        public void UpdateBox(bool bUpdateCenOfSplit)
        {
            if (m_arrayCurves.Count > 0)
            {
                box = new Box2d(Curve(0).Box);
                for (int i = 1; i < m_arrayCurves.Count; i++)
                {
                    box.Union(Curve(i).Box);
                }
                if(bUpdateCenOfSplit)
                    m_ptCenOfSplitBox = box.GetCenterPt();
            }
        }
        /// <summary>
        /// Every curve is split from field nStartIndex on.
        /// </summary>
        public void SplitByBox(Box2d[] boxes, Curve2dGroup[] curveGroups, int nStartIndex, double dError)
        {
            for (int i = 0; i < m_arrayCurves.Count; i++)
            {
                m_arrayCurves[i].SplitByBox(boxes, curveGroups, nStartIndex, dError);
            }
        }
        public void SplitByBox(Box2d[] boxes, Curve2dGroup[] curveGroups, int nStartIndex, double dError,double dOffset)
        {
            for (int i = 0; i < m_arrayCurves.Count; i++)
            {
                m_arrayCurves[i].SplitByBox(boxes, curveGroups, nStartIndex,dError,dOffset);
            }
        }

        /// <summary>
        /// Gives curveResultGroups one new group per rectangle. Each curve, after its box is
        /// refreshed, goes whole into the first rectangle that holds it once the rectangle is grown
        /// by dOffset on every side. Curves that no grown rectangle holds are cut against the
        /// original rectangles from index 0 with tolerance 0.0001. Null input groups are skipped,
        /// curves are placed by reference rather than copied, and strErr is not written.
        /// </summary>
        public static void SplitToBoxList(Curve2dGroup[] curveBaseGroups, Box2d[] Box2dList, double dError,double dOffset,ref Curve2dGroup[] curveResultGroups, ref string strErr)
        {
            curveResultGroups = null;
            Curve2dGroup[] curveGroups = new Curve2dGroup[Box2dList.Length];
            int num = curveBaseGroups.Length;
            Curve2dGroup group = new Curve2dGroup();
            Box2d[] boxn = new Box2d[Box2dList.Length];
            for (int w = 0; w < Box2dList.Length; w++)
            {
                curveGroups[w] = new Curve2dGroup();
                // Example: A (0,0), B (10,10) and dOffset 0.5 give A (-0.5,-0.5), B (10.5,10.5).
                boxn[w] = new Box2d(Box2dList[w].A.X - dOffset, Box2dList[w].A.Y - dOffset, Box2dList[w].B.X + dOffset, Box2dList[w].B.Y + dOffset);

            }
            for (int i = 0; i < num; i++)
            {
                if (curveBaseGroups[i] != null)
                {
                    Curve2dGroup group2 = curveBaseGroups[i];
                    for (int j = 0; j < group2.CurveCount; j++)
                    {
                        Curve2d curve = group2.Curve(j);
                        curve.UpdateBox();
                        bool bAdd = false;
                        for (int k = 0; k < boxn.Length; k++)
                        {
                            // The break keeps a curve in only the first rectangle that holds it,
                            // even when rectangles overlap.
                            if (boxn[k].IsInclude(curve.Box))
                            {
                                curveGroups[k].AddCurve(curve);
                                bAdd = true;
                                break;
                            }
                        }
                        if (!bAdd)
                        {
                            group.AddCurve(curve);
                        }
                    }
                }
            }
            if (group.CurveCount > 0)
            {
                group.SplitByBox(Box2dList, curveGroups, 0, 0.0001);
            }
            curveResultGroups = curveGroups;
        }
        /// <summary>
        /// UpdateBox(false) keeps the old centre, which is then multiplied by the same matrix so it
        /// moves with the curves instead of being recomputed from the new box.
        /// </summary>
        public void Transform(Matrix2d mtx)
        {

            
            for (int index = 0; index < m_arrayCurves.Count; index++)
            {
                m_arrayCurves[index].Transform(mtx);
            }
            UpdateBox(false);
            m_ptCenOfSplitBox *= mtx;
        }
        /// <summary>
        /// The kernel transform maps every curve and then the stored centre, for the same reason as
        /// in Transform.
        /// </summary>
        public void AffineTransform(Ez3Kernel.E3_ID idAffineTran)
        {
            for (int index = 0; index < m_arrayCurves.Count; index++)
            {
                m_arrayCurves[index].AffineTransform(idAffineTran);
            }
           
            UpdateBox(false);
            m_ptCenOfSplitBox = Ez3KernelPrime.E3_AffineTranStdToReal(idAffineTran, m_ptCenOfSplitBox);
        }
        /// <summary>
        /// The calibrater transform maps the stored centre with its own StdToRealPt call after the
        /// curves.
        /// </summary>
        public void AffineTransform(JczTool.Calibrater.QAffineTran2d idAffineTran)
        {
            for (int index = 0; index < m_arrayCurves.Count; index++)
            {
                m_arrayCurves[index].AffineTransform(idAffineTran);
            }

            UpdateBox(false);
            double x = 0, y = 0;
            idAffineTran.StdToRealPt(m_ptCenOfSplitBox.X, m_ptCenOfSplitBox.Y, ref x, ref y);
            m_ptCenOfSplitBox = new Pt2d(x, y);
        }
        /// <summary>
        /// Buckets curves by (int)(Z * 100000), so Z values that match after truncation share a
        /// group; for example, 1.234561 and 1.234569 both give 123456. Groups follow the order in
        /// which keys first appear, each gets its box and its centre set to the box centre, and an
        /// empty group yields an empty array.
        /// </summary>
        public Curve2dGroup[] GroupByZ()
        {
            ArrayList arrayZ = new ArrayList();
            for (int i = 0; i < m_arrayCurves.Count; i++)
            {
                int Z = (int)(m_arrayCurves[i].Z * 100000);
                if (arrayZ.IndexOf(Z) < 0)
                    arrayZ.Add(Z);
            }
            Curve2dGroup[] rstGroup = new Curve2dGroup[arrayZ.Count];
            for (int i = 0; i < m_arrayCurves.Count; i++)
            {
                Curve2d curve = m_arrayCurves[i];
                int Z = (int)(curve.Z*100000);
                int index = arrayZ.IndexOf(Z);
                // Every key index has at least one curve, so each array slot is filled before the
                // UpdateBox pass below.
                if (rstGroup[index] == null)
                    rstGroup[index] = new Curve2dGroup();
                rstGroup[index].AddCurve(curve);
            }
            for (int i = 0; i < rstGroup.Length; i++)
            {
                rstGroup[i].UpdateBox(true);
            }
            return rstGroup;
        }
    }
}
