/*
 * Holds a list of Point2d point sets with a union box and a stored centre point, mirroring
 * Curve2dGroup for points. SplitByBox sends each set through Point2d.SplitByBox, so its points are
 * shared out among a list of boxes and their groups. The transforms move every set, rebuild the
 * union box and map the stored centre with the same transform. GroupByZ buckets sets by Z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JczEz3Base;
using JczMath;
using JczMath.JGeom;

namespace LanveVio
{
    public class Point2dGroup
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
        public int PointCount
        {
            get
            {
                return m_arrayPoint.Count;
            }
        }
        private List<Point2d> m_arrayPoint = new List<Point2d>();
        private Pt2d m_ptCenOfSplitBox = new Pt2d(0,0);
        /// <summary>
        /// Each set is copied with the Point2d copy constructor, while box and the centre point are
        /// taken as they are, so the Box2d reference is shared.
        /// </summary>
        public Point2dGroup GetCopy()
        {
            Point2dGroup group = new Point2dGroup();
            group.m_ptCenOfSplitBox = m_ptCenOfSplitBox;
            group.box = box;
            if (m_arrayPoint.Count > 0)
            {
                for (int i = 0; i < m_arrayPoint.Count; i++)
                {
                    Point2d point2d = m_arrayPoint[i];
                    group.AddPoint2d(new Point2d(point2d));
                }
            }
            return group;
        }
        public Point2d Point2d(int i)
        {
            
            return m_arrayPoint[i];
        }
        /// <summary>
        /// Adds cg's Point2d objects themselves, not copies. A null cg does nothing.
        /// </summary>
        public void AddGroup(Point2dGroup cg)
        {
            if (cg != null)
            {
                for (int i = 0; i < cg.PointCount; i++)
                {
                    m_arrayPoint.Add(cg.m_arrayPoint[i]);
                }
            }
        }
        public void AddPoint2d(Point2d pointList)
        {
            m_arrayPoint.Add(pointList);
        }
        
        /// <summary>
        /// Builds a new Box2d from the first set's box and unions in the rest. An empty group
        /// leaves box and centre unchanged. The centre moves to the box centre only when
        /// bUpdateCenOfSplit is true.
        /// </summary>
        public void UpdateBox(bool bUpdateCenOfSplit)
        {
            if (m_arrayPoint.Count > 0)
            {
                box = new Box2d(Point2d(0).Box);
                for (int i = 1; i < m_arrayPoint.Count; i++)
                {
                    box.Union(Point2d(i).Box);
                }
                if(bUpdateCenOfSplit)
                    m_ptCenOfSplitBox = box.GetCenterPt();
            }
        }
        /// <summary>
        /// Every item is split from field nStartIndex on.
        /// </summary>
        public void SplitByBox(Box2d[] boxes, Point2dGroup[] PointGroups, int nStartIndex, double dError)
        {
            for (int i = 0; i < m_arrayPoint.Count; i++)
            {
                m_arrayPoint[i].SplitByBox(boxes, PointGroups, nStartIndex, dError);
            }
        }

        /// <summary>
        /// The old centre is kept by UpdateBox(false) and multiplied by the same matrix, so it
        /// follows the points.
        /// </summary>
        public void Transform(Matrix2d mtx)
        {
            for (int index = 0; index < m_arrayPoint.Count; index++)
            {
                m_arrayPoint[index].Transform(mtx);
            }
            UpdateBox(false);
            m_ptCenOfSplitBox *= mtx;
        }
        /// <summary>
        /// The stored centre goes through the same kernel transform as the points.
        /// </summary>
        public void AffineTransform(Ez3Kernel.E3_ID idAffineTran)
        {
            for (int index = 0; index < m_arrayPoint.Count; index++)
            {
                m_arrayPoint[index].AffineTransform(idAffineTran);
            }

            UpdateBox(false);
            m_ptCenOfSplitBox = Ez3KernelPrime.E3_AffineTranStdToReal(idAffineTran, m_ptCenOfSplitBox);
        }
        /// <summary>
        /// The stored centre goes through the same calibrater transform as the points.
        /// </summary>
        public void AffineTransform(JczTool.Calibrater.QAffineTran2d idAffineTran)
        {
            for (int index = 0; index < m_arrayPoint.Count; index++)
            {
                m_arrayPoint[index].AffineTransform(idAffineTran);
            }

            UpdateBox(false);
            double x = 0, y = 0;
            idAffineTran.StdToRealPt(m_ptCenOfSplitBox.X, m_ptCenOfSplitBox.Y, ref x, ref y);
            m_ptCenOfSplitBox = new Pt2d(x, y);
        }
        /// <summary>
        /// Buckets sets by (int)(Z * 100000), so 1.234561 and 1.234569 both give key 123456 and
        /// share a group. Groups follow the order in which keys first appear, each gets its box and
        /// centre set, and an empty group yields an empty array.
        /// </summary>
        public Point2dGroup[] GroupByZ()
        {
            ArrayList arrayZ = new ArrayList();
            for (int i = 0; i < m_arrayPoint.Count; i++)
            {
                int Z = (int)(m_arrayPoint[i].Z * 100000);
                if (arrayZ.IndexOf(Z) < 0)
                    arrayZ.Add(Z);
            }
            Point2dGroup[] rstGroup = new Point2dGroup[arrayZ.Count];
            for (int i = 0; i < m_arrayPoint.Count; i++)
            {
                Point2d point2d = m_arrayPoint[i];
                int Z = (int)(point2d.Z * 100000);
                int index = arrayZ.IndexOf(Z);
                if (rstGroup[index] == null)
                    rstGroup[index] = new Point2dGroup();
                rstGroup[index].AddPoint2d(point2d);
            }
            for (int i = 0; i < rstGroup.Length; i++)
            {
                rstGroup[i].UpdateBox(true);
            }
            return rstGroup;
        }
    }
}
