/*
 * Holds a set of points with type, pen, Z and A values and their bounding box. It shares Curve2d's
 * transform and copy code but splits by point membership instead of cutting segments. When a point
 * set overlaps a box, its points inside the box go to that box's group as a new Point2d, and the
 * points outside are returned and passed on to the following boxes. The transforms and the
 * building constructors refresh the box through UpdateBox.
 */
using System;
using JczEz3Base;
using JczMath;
using System.Collections;

namespace LanveVio
{
    public class Point2d
    {
        public double Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }
        public double A
        {
            get
            {
                return a;
            }
            set
            {
                a = value;
            }
        }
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
        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        public int Pen
        {
            get
            {
                return pen;
            }
            set
            {
                pen = value;
            }
        }
        public Pt2d[] Points
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
            }
        }
        /// <summary>
        /// Copies nPt rows of pts as the Curve2d constructor does, so pts needs at least nPt rows
        /// and two columns.
        /// </summary>
        public Point2d(int nType, int nPen, int  nPt,double dz,double da,double[,] pts) 
        {
            type = nType;
            pen = nPen;
            z = dz;
            a = da;
            points = new Pt2d[nPt];
            
            box = new Box2d();
            for (int i = 0; i < nPt; ++i)
            {
                points[i].X = pts[i, 0];
                points[i].Y = pts[i, 1];
                if (i == 0)
                {
                    box.A = points[i];
                    box.B = points[i];
                }
                else
                {
                    box.AddPoint(points[i]);
                }
            }
            UpdateBox();
        }

        /// <summary>
        /// Keeps pts itself, not a copy, so later transforms also change the caller's array. An
        /// empty pts leaves a fresh box.
        /// </summary>
        public Point2d(int nType, int nPen, double dz, double da, Pt2d[] pts)
        {
            type = nType;
            pen = nPen;
            z = dz;
            a = da;
            points = pts;

            box = new Box2d();
            UpdateBox();
        }

        /// <summary>
        /// Used by GetSubSegCopy. Slots past the end of the source keep the default Pt2d.
        /// </summary>
        Point2d(Point2d pointList, int num, int nStartIndex)
        {
            type = pointList.Type;
            pen = pointList.Pen;
            z = pointList.Z;
            a = pointList.A;
            points = new Pt2d[num];
            for (int i = 0; i < num; ++i)
            {
                if (nStartIndex + i < pointList.points.Length)
                    points[i] = pointList.points[nStartIndex + i];
            }
            UpdateBox();
        }
        /// <summary>
        /// The copy takes the source's box, as Curve2d(Curve2d) does.
        /// </summary>
        public Point2d(Point2d pointList)
        {
            type = pointList.Type;
            pen = pointList.Pen;
            z = pointList.Z;
            a = pointList.A;
            box = pointList.box;
            if (pointList.Points != null)
            {
                points = new Pt2d[pointList.Points.Length];
                Array.Copy(pointList.Points, points, points.Length);
            }

        }
        public void UpdateBox()
        {
            box = new Box2d();
            for (int i = 0; i < points.Length; ++i)
            {
                if (i == 0)
                {
                    box.A = points[i];
                    box.B = points[i];
                }
                else
                {
                    box.AddPoint(points[i]);
                }
            }
        }
        public void Transform(Matrix2d mtx)
        {
            for (int k = 0; k < points.Length; ++k)
            {
                points[k] = points[k] * mtx;
            }
            UpdateBox();
        }
        public void AffineTransform(Ez3Kernel.E3_ID idAffineTran)
        {
            for (int k = 0; k < points.Length; ++k)
            {
                points[k] = Ez3KernelPrime.E3_AffineTranStdToReal(idAffineTran, points[k]);
            }
            UpdateBox();
        }
        public void AffineTransform(JczTool.Calibrater.QAffineTran2d idAffineTran)
        {
            double x=0, y=0;
            for (int k = 0; k < points.Length; ++k)
            {
                idAffineTran.StdToRealPt(points[k].X, points[k].Y, ref x, ref y);
                points[k] = new Pt2d(x, y);
            }
            UpdateBox();
        }
        /// <summary>
        /// Clamps nSeg to the range 0 to points.Length - 2 and interpolates along that segment, so
        /// at least two points are needed.
        /// </summary>
        public Pt2d GetPoint(double t, int nSeg)
        {
            double x = 0, y = 0;
            if (nSeg >= points.Length - 1)
                nSeg = points.Length - 2;
            if (nSeg < 0)
                nSeg = 0;
            JMath.GetPtOnLine(points[nSeg].X, points[nSeg].Y, points[nSeg + 1].X, points[nSeg + 1].Y, t, ref x, ref y);
            return new Pt2d(x, y);
        }
        /// <summary>
        /// Returns null for a piece that starts and ends on the same segment within 0.0001.
        /// Otherwise the copy's two end slots are replaced with the interpolated cut points.
        /// </summary>
        public Point2d GetSubSegCopy(int nStartSeg, double fTS, int nEndSeg, double fTE)
        {
            if (nStartSeg == nEndSeg && Math.Abs(fTS - fTE) < 0.0001)
                return null;

            int num = nEndSeg - nStartSeg;
            Point2d point2d = new Point2d(this, num + 2, nStartSeg);

            point2d.Points[0] = GetPoint(fTS,nStartSeg);
            point2d.Points[point2d.Points.Length - 1] = GetPoint(fTE,nEndSeg);
            point2d.UpdateBox();
            return point2d;
        }
        /// <summary>
        /// After a partial overlap, the outside points always come back, so they continue from the
        /// next box and this loop stops. A set wholly inside a box stops it too. A set that misses
        /// a box moves on to the next one.
        /// </summary>
        public void SplitByBox(Box2d[] boxes,Point2dGroup[] PointGroups,int nStartIndex,double dError)
        {
            for (int i = nStartIndex; i < boxes.Length; i++)
            {
                if (boxes[i] != null && PointGroups[i] != null)
                {
                    bool bFinish = false;
                    ArrayList arrayRest = SplitByBox(boxes[i], PointGroups[i], dError, ref bFinish);
                    if (arrayRest != null)
                    {
                        for (int j = 0; j < arrayRest.Count; j++)
                        {
                            ((Point2d)arrayRest[j]).SplitByBox(boxes, PointGroups, i + 1, dError);
                        }
                        return;
                    }
                    else if (bFinish)
                        return;
                }
            }
        }
        /// <summary>
        /// A set wholly inside boxSplit within dError is added as is. An overlapping set is divided
        /// point by point with IsContains: points inside go into PointGroups as a new Point2d, and
        /// the rest are returned as one Point2d. Both parts keep the original order, type, pen, Z
        /// and A. Either part may be empty and is still added or returned. Example: 5 points with 2
        /// inside give a 2-point entry and a returned 3-point set.
        /// </summary>
        ArrayList SplitByBox(Box2d boxSplit, Point2dGroup PointGroups, double dError, ref bool bFinish)
        {
            if (boxSplit.IsInclude(box, dError))
            {
                PointGroups.AddPoint2d(this);
                bFinish = true;
                return null;
            }
            if (boxSplit.IsIntersect(box, dError))
            {
                int nCount1 = 0;
                int nCount2 = 0;
                // The first pass counts both sides so the two arrays can be sized exactly, and the
                // second pass fills them.
                bool[] bVisit = new bool[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    bVisit[i] = boxSplit.IsContains(points[i], dError);
                    if (bVisit[i])
                        nCount2++;
                    else
                        nCount1++;
                }
                Pt2d[] ptsOut = new Pt2d[nCount1];
                Pt2d[] ptsIn = new Pt2d[nCount2];
                int m, n;
                m = 0;
                n = 0;
                for (int i = 0; i < points.Length; i++)
                {
                    if (bVisit[i])
                    {
                        ptsIn[n] = points[i];
                        n++;
                    }
                    else
                    {
                        ptsOut[m] = points[i];
                        m++;
                    }
                }
                
                PointGroups.AddPoint2d(new Point2d(type, pen, Z, A, ptsIn));
                ArrayList arayCurves = new ArrayList();
                arayCurves.Add(new Point2d(type, pen, Z, A, ptsOut));
                return arayCurves;
            }
            return null;
        }

        /// <summary>
        /// box is refreshed only by UpdateBox. Setting Points leaves it unchanged.
        /// </summary>
        private int type;
        private int pen;
        private Pt2d[] points;
        private Box2d box;
        private double z;
        private double  a;
    }
}
