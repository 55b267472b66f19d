/*
 * Stores a polyline as an array of Pt2d, with type, pen, Z and A values and a cached Box2d of its
 * points, and cuts it into pieces that fit inside a list of rectangles. Splitting runs from the
 * public SplitByBox into the private one, once per rectangle. A curve wholly inside a rectangle
 * goes to that rectangle's group. A crossing curve is cut at its edge hits from
 * GetIntersectPtsWithBox, sorted by ComparerTagPt and built into pieces by GetSubSegCopy, and
 * pieces still outside go on to later rectangles. The split tests read the cached box, which only
 * UpdateBox recomputes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JczEz3Base;
using JczMath;

namespace LanveVio
{
    public class Curve2d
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
        /// <summary>
        /// True only for more than two points whose last point lies closer than dMinDis to the
        /// first. With dMinDis 0.01, a gap of 0.005 counts as closed and a gap of 0.02 does not.
        /// </summary>
        public bool IsClosedCurve(double dMinDis)
        {
            bool bRst = false;
            if (points != null && points.Length > 2)
            {
                if (points[points.Length - 1].Dist(points[0]) < dMinDis)
                    bRst = true;
            }
            return bRst;
        }
        /// <summary>
        /// Rotates a closed polyline so that it starts and ends at the midpoint of its longest
        /// segment. It returns false and leaves points alone when no segment is longer than the
        /// closing gap, or when both the ratio and length limits fail. Needs a non-empty points
        /// array. The box is not recomputed here.
        /// </summary>
        public bool ChangeStartPtToMaxLengthPart(double dLimitMinScale,double dMinLineLength)
        {
            int nIndex = 0;
            double max = 0;
            double min = 0;
            for (int i = 0; i < points.Length; i++)
            {
                if(i == 0)
                {
                    // The first pass seeds max and min with the gap from the last point back to
                    // the first, which is 0 when the curve is closed exactly.
                    max = points[0].Dist(points[points.Length - 1]);
                    min = max;
                }
                else
                {
                    double dis = points[i].Dist(points[i - 1]);
                    // Zero-length segments are skipped, and min 0 means no length has been
                    // recorded yet. When nIndex ends above 0, max came from a non-zero length, so
                    // min is above 0 and the ratio below never divides by zero.
                    if (dis != 0)
                    {
                        if (dis > max)
                        {
                            max = dis;
                            nIndex = i;
                        }
                        if (min == 0)
                            min = dis;
                        else if (dis < min)
                            min = dis;
                    }
                }                
            }
            // nIndex stays 0 when no segment is longer than the seed (for example, when all points
            // are equal), so there is no segment to start from.
            if (nIndex == 0)
                return false;
            // Rejects only when both hold: the longest segment is less than dLimitMinScale times
            // the shortest, and the shortest is under dMinLineLength. Example: max 4, min 2,
            // dLimitMinScale 3 and dMinLineLength 5 give a ratio of 2, which is below 3, and 2 is
            // below 5, so the result is false.
            if (max/min < dLimitMinScale && min<dMinLineLength)
                return false;
            //置新起终点
            Pt2d ptStart = (points[nIndex - 1] + points[nIndex]) / 2;
            // The new list has points.Length + 1 entries: the midpoint, then points.Length - 1
            // original points taken from nIndex onward with wrap-around, then the midpoint again
            // to close it.
            List<Pt2d> ptlist = new List<Pt2d>();
            ptlist.Add(ptStart);
            for (int i = 0; i < points.Length-1; i++)
            {
                int index = i + nIndex;
                // Wrapping maps index points.Length to 1, not 0, so point 0 is left out; on an
                // exactly closed curve it equals the last point, which is already in the list.
                // Example: 5 points with nIndex 2 give M, P2, P3, P4, P1, M.
                if (index > points.Length-1)
                    index = index-points.Length+1;
                ptlist.Add(points[index]);
            }
            ptlist.Add(ptStart);
            points = ptlist.ToArray();
            return true;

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
        /// Copies the first nPt rows of pts, column 0 as X and column 1 as Y, so pts needs at least
        /// nPt rows and two columns. With nPt 0, the box is a fresh Box2d with no points added.
        /// </summary>
        public Curve2d(int nType, int nPen, int  nPt,double dz,double da,double[,] pts) 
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
        /// Takes num points from curve starting at nStartIndex. Slots that would read past the
        /// source's end keep the default Pt2d. GetSubSegCopy uses this and then overwrites the
        /// first and last slot.
        /// </summary>
        Curve2d(Curve2d curve, int num, int nStartIndex)
        {
            type = curve.Type;
            pen = curve.Pen;
            z = curve.Z;
            a = curve.A;
            points = new Pt2d[num];
            for (int i = 0; i < num; ++i)
            {
                if (nStartIndex + i < curve.points.Length)
                    points[i] = curve.points[nStartIndex + i];
            }
            UpdateBox();
        }
        /// <summary>
        /// The points array is copied, but the Box2d reference is shared with the source. UpdateBox
        /// assigns a new box rather than editing the shared one, so a later transform of either
        /// curve leaves the other's box as it was. A null source array leaves points null.
        /// </summary>
        public Curve2d(Curve2d curve)
        {
            type = curve.Type;
            pen = curve.Pen;
            z = curve.Z;
            a = curve.A;
            box = curve.box;
            if (curve.Points != null)
            {
                points = new Pt2d[curve.Points.Length];
                Array.Copy(curve.Points, points, points.Length);
            }

        }
        /// <summary>
        /// Seeds the box with the first point and grows it with AddPoint for each later one. An
        /// empty array leaves a fresh Box2d.
        /// </summary>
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
        /// <summary>
        /// Each point becomes point * mtx. The box is then rebuilt, because the matrix can move,
        /// grow or shrink it.
        /// </summary>
        public void Transform(Matrix2d mtx)
        {
            for (int k = 0; k < points.Length; ++k)
            {
                points[k] = points[k] * mtx;
            }
            UpdateBox();
        }
        /// <summary>
        /// Maps each point from standard to real coordinates through the kernel affine transform
        /// identified by idAffineTran, then rebuilds the box.
        /// </summary>
        public void AffineTransform(Ez3Kernel.E3_ID idAffineTran)
        {
            for (int k = 0; k < points.Length; ++k)
            {
                points[k] = Ez3KernelPrime.E3_AffineTranStdToReal(idAffineTran, points[k]);
            }
            UpdateBox();
        }
        /// <summary>
        /// Does the same as the kernel overload but through a QAffineTran2d. x and y are reused as
        /// output values for each point.
        /// </summary>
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
        /// Clamps nSeg to the range 0 to points.Length - 2 and interpolates at t between that
        /// segment's two end points, so at least two points are needed. Example: with 4 points,
        /// nSeg 7 becomes 2, the last segment.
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
        /// Returns the piece from parameter fTS on segment nStartSeg to fTE on segment nEndSeg, or
        /// null when both lie on the same segment within 0.0001 of each other. Example: start
        /// segment 1 at t 0.5 and end segment 3 at t 0.25 copy P1 to P4 and replace the ends,
        /// giving S, P2, P3, E, where S lies on P1-P2 and E on P3-P4.
        /// </summary>
        public Curve2d GetSubSegCopy(int nStartSeg, double fTS, int nEndSeg, double fTE)
        {
            if (nStartSeg == nEndSeg && Math.Abs(fTS - fTE) < 0.0001)
                return null;

            int num = nEndSeg - nStartSeg;
            // num + 2 slots hold the two cut ends plus every original point strictly between them.
            Curve2d curve = new Curve2d(this, num + 2, nStartSeg);

            curve.Points[0] = GetPoint(fTS,nStartSeg);
            curve.Points[curve.Points.Length - 1] = GetPoint(fTE,nEndSeg);
            curve.UpdateBox();
            return curve;
        }
        /// <summary>
        /// Tries boxes from nStartIndex onward, skipping null boxes or groups. A curve wholly
        /// inside a box stops the loop there. If there are leftover pieces, each continues from the
        /// next box and this loop ends. A curve that misses a box, or whose cut pieces all fit
        /// inside it, moves on whole to the next box. Pieces that no box takes are not kept
        /// anywhere.
        /// </summary>
        public void SplitByBox(Box2d[] boxes,Curve2dGroup[] curveGroups,int nStartIndex,double dError)
        {
            for (int i = nStartIndex; i < boxes.Length; i++)
            {
                if (boxes[i] != null && curveGroups[i] != null)
                {
                    bool bFinish = false;
                    ArrayList arrayRest = SplitByBox(boxes[i], curveGroups[i], dError, ref bFinish);
                    if (arrayRest != null)
                    {
                        for (int j = 0; j < arrayRest.Count; j++)
                        {
                            ((Curve2d)arrayRest[j]).SplitByBox(boxes, curveGroups, i + 1, dError);
                        }
                        return;
                    }
                    else if (bFinish)
                        return;
                }
            }
        }
        /// <summary>
        /// Returns null with bFinish set when the whole curve fits boxSplit within dError. Returns
        /// null when the curve misses the box or no edge crossing is found. Otherwise it adds the
        /// cut pieces that fit to curveGroups and returns the rest, or null if every piece fits.
        /// </summary>
        ArrayList SplitByBox(Box2d boxSplit, Curve2dGroup curveGroups, double dError, ref bool bFinish)
        {
            if (boxSplit.IsInclude(box, dError))
            {
                curveGroups.AddCurve(this);
                bFinish = true;
                return null;
            }
            if (boxSplit.IsIntersect(box, dError))
            {
                ArrayList arayPts = GetIntersectPtsWithBox(boxSplit);
                if (arayPts != null)
                {

                    for (int j = 0; j < arayPts.Count; j++)
                    {
                        Curve2dTagPt pt = (Curve2dTagPt)arayPts[j];
                        // Parameters are clamped to 0..1 so that GetPoint stays on the segment
                        // where the crossing was found.
                        if (pt.T > 1)
                            pt.T = 1;
                        else if (pt.T < 0)
                            pt.T = 0;
                    }
                    // Sorting by segment and then by t puts the cuts in order along the curve, so
                    // each pair of consecutive cuts bounds one piece.
                    arayPts.Sort(new ComparerTagPt());
                    ArrayList arayCurves = null;
                    // k cuts give k + 1 pieces: the curve start to the first cut, each cut to the
                    // next, and the last cut to the end. Example: one cut at segment 2, t 0.4
                    // gives segment 0 t 0 to segment 2 t 0.4, and segment 2 t 0.4 to the last
                    // segment at t 1.
                    for (int i = 0; i <= arayPts.Count; i++)
                    {
                        Curve2d curve = null;
                        if (i == 0)
                        {
                            Curve2dTagPt pt0 = (Curve2dTagPt)arayPts[i];
                            curve = GetSubSegCopy(0, 0, pt0.SegIndex, pt0.T);
                        }
                        else if (i == arayPts.Count)
                        {
                            Curve2dTagPt pt0 = (Curve2dTagPt)arayPts[i - 1];
                            // The last segment is Points.Length-2. With t 1 the piece ends at
                            // the last point.
                            curve = GetSubSegCopy(pt0.SegIndex, pt0.T, Points.Length - 2, 1);
                        }
                        else
                        {
                            Curve2dTagPt pt0 = (Curve2dTagPt)arayPts[i - 1];
                            Curve2dTagPt pt1 = (Curve2dTagPt)arayPts[i];
                            curve = GetSubSegCopy(pt0.SegIndex, pt0.T, pt1.SegIndex, pt1.T);
                        }
                        if (curve != null)
                        {
                            // Each piece is tested against boxSplit using its own rebuilt box.
                            // Pieces that do not fit are collected for the caller.
                            if (boxSplit.IsInclude(curve.Box, dError))
                                curveGroups.AddCurve(curve);
                            else
                            {
                                if (arayCurves == null)
                                    arayCurves = new ArrayList();
                                arayCurves.Add(curve);
                            }
                        }
                    }
                    return arayCurves;
                }
            }
            return null;
        }
        /// <summary>
        /// With dOffset 0, this is the plain split. Otherwise a copy of the curve is split against
        /// the box shrunk by dOffset, and its inside pieces go into curveGroups. The full-size
        /// split writes into a copy of the group that is then dropped, so only its returned pieces
        /// and bFinish reach the caller.
        /// </summary>
        ArrayList SplitByBox(Box2d boxSplit, Curve2dGroup curveGroups, double dError, double dOffset, ref bool bFinish)
        {
            if (dOffset == 0)
                return SplitByBox(boxSplit, curveGroups, dError, ref bFinish);
            // A moves up by dOffset in X and Y, and B moves down by it. Example: A (0,0), B
            // (10,10) and dOffset 1 give A (1,1), B (9,9).
            Box2d boxn = new Box2d(boxSplit.A.X + dOffset, boxSplit.A.Y + dOffset, boxSplit.B.X - dOffset, boxSplit.B.Y - dOffset);
            Curve2dGroup curveGroupsn = curveGroups.GetCopy();
            Curve2d curve = new Curve2d(this);
            curve.SplitByBox(boxn, curveGroups, dError, ref bFinish);
            return SplitByBox(boxSplit, curveGroupsn, dError, ref bFinish);
        }
        /// <summary>
        /// Unlike the four-argument overload, every box from nStartIndex onward is tried with no
        /// early stop, and the returned pieces are not passed on, so a curve can land in several
        /// groups.
        /// </summary>
        public void SplitByBox(Box2d[] boxes, Curve2dGroup[] curveGroups, int nStartIndex, double dError,double dOffset)
        {
            for (int i = nStartIndex; i < boxes.Length; i++)
            {
                if (boxes[i] != null && curveGroups[i] != null)
                {
                    bool bFinish = false;
                    SplitByBox(boxes[i], curveGroups[i], dError, dOffset, ref bFinish);
                }
            }
        }
        /// <summary>
        /// Reverses the point order when needed, so that the start has the smaller key
        /// (bSmallToBig) or the larger key than the end. Mode 1 uses X, mode 2 Y, mode 3 X + Y and
        /// mode 4 Y - X; mode 0 and other values change nothing. Example: mode 1 with bSmallToBig,
        /// start X 5 and end X 2 reverses the array. Ties never reverse.
        /// </summary>
        public void OrderData(int nMode, bool bSmallToBig)
        {
            // Both ends are read before the mode test, so even mode 0 needs a non-empty points
            // array.
            Pt2d ptstart = points[0];
            Pt2d ptend = points[points.Length - 1];
            if (nMode == 0)
            {
                return;
            }
            if (nMode == 1)
            {
                if (bSmallToBig)
                {
                    if (ptend.X < ptstart.X)
                        Array.Reverse(this.points);
                }
                else
                {
                    if (ptend.X > ptstart.X)
                        Array.Reverse(this.points);
                }
            }
            else if (nMode == 2)
            {
                if (bSmallToBig)
                {
                    if (ptend.Y < ptstart.Y)
                        Array.Reverse(this.points);
                }
                else
                {
                    if (ptend.Y > ptstart.Y)
                        Array.Reverse(this.points);
                }
            }
            else if (nMode == 3)
            {
                if (bSmallToBig)
                {
                    if (ptend.Y + ptend.X < ptstart.Y + ptstart.X)
                        Array.Reverse(this.points);
                }
                else if (ptend.Y + ptend.X > ptstart.Y + ptstart.X)
                {
                    Array.Reverse(this.points);
                }
            }
            else if (nMode == 4)
            {
                if (bSmallToBig)
                {
                    if ((ptstart.Y - ptstart.X) > (ptend.Y - ptend.X))
                        Array.Reverse(this.points);
                }
                else if ((ptstart.Y - ptstart.X) < (ptend.Y - ptend.X))
                {
                    Array.Reverse(this.points);
                }
            }
        }
        /// <summary>
        /// Tests every segment against each of the four box edges with JMath.GetIntPtOfTwoLineSeg.
        /// For each call that returns 1 it records a tag with segment index i and t1, which the
        /// split uses as the position along segment i. A segment crossing two edges gives two tags.
        /// Returns null, not an empty list, when nothing is hit.
        /// </summary>
        public ArrayList GetIntersectPtsWithBox(Box2d boxSplit)
        {
            ArrayList arrayTagPt = null;
            double t1 = 0;
            double t2 = 0;
            Pt2d pt = new Pt2d();
            // The corners are taken in turn as A, (B.X, A.Y), B and (A.X, B.Y), so the four tests
            // cover the rectangle's four sides.
            Pt2d ptLeftUp = boxSplit.A;
            Pt2d ptLeftDown = boxSplit.B;
            Pt2d ptRightUp = new Pt2d(ptLeftDown.X,ptLeftUp.Y);
            Pt2d ptRightDown = new Pt2d(ptLeftUp.X, ptLeftDown.Y);
            for (int i = 0; i < points.Length - 1; i++)
            {
                if (JMath.GetIntPtOfTwoLineSeg(points[i], points[i + 1], ptLeftUp, ptRightUp, ref t1, ref t2, ref pt) == 1)
                {
                    if (arrayTagPt == null)
                        arrayTagPt = new ArrayList();
                    arrayTagPt.Add(new Curve2dTagPt(this,pt, t1, i));
                }
                if (JMath.GetIntPtOfTwoLineSeg(points[i], points[i + 1], ptRightUp, ptLeftDown, ref t1, ref t2, ref pt) == 1)
                {
                    if (arrayTagPt == null)
                        arrayTagPt = new ArrayList();
                    arrayTagPt.Add(new Curve2dTagPt(this, pt, t1, i));
                }
                if (JMath.GetIntPtOfTwoLineSeg(points[i], points[i + 1], ptLeftDown, ptRightDown, ref t1, ref t2, ref pt) == 1)
                {
                    if (arrayTagPt == null)
                        arrayTagPt = new ArrayList();
                    arrayTagPt.Add(new Curve2dTagPt(this, pt, t1, i));
                }
                if (JMath.GetIntPtOfTwoLineSeg(points[i], points[i + 1], ptRightDown, ptLeftUp, ref t1, ref t2, ref pt) == 1)
                {
                    if (arrayTagPt == null)
                        arrayTagPt = new ArrayList();
                    arrayTagPt.Add(new Curve2dTagPt(this, pt, t1, i));
                }


            }
            return arrayTagPt;
        }
        /// <summary>
        /// box is a cache of the bounds of points. Setting Points or calling
        /// ChangeStartPtToMaxLengthPart does not refresh it; only UpdateBox does.
        /// </summary>
        private int type;
        private int pen;
        private Pt2d[] points;
        private Box2d box;
        private double z;
        private double  a;
    }
}
