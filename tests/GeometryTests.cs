/*
 * Checks the 2D curve and point-set geometry: splitting curve groups and point groups over a list
 * of boxes (fields) with a tolerance, widening, shrinking and a start field; transforms and copies
 * that must carry the stored split centre along; grouping by Z; turning a curve to start on a
 * chosen side; and moving a closed curve's start. Curves are built by Line from flat x, y lists
 * and collected with Group. Split results are read per field, by count, by exact points, or as
 * strings from Pieces and BoxOf. The last test checks the pen's frequency conversion and its data
 * string.
 */
using System.Collections;
using System.Linq;
using JczMath;
using JczTool.Calibrater;
using LanveVio;
using Xunit;

namespace LanveVio.Tests
{
    public class GeometryTests
    {
        static Curve2d Line(params double[] xy)
        {
            // Packs the flat x, y list into an n x 2 array, one row per point, so Line(0, 0, 2, 0)
            // is a segment from the origin to (2, 0).
            double[,] pts = new double[xy.Length / 2, 2];
            for (int i = 0; i < xy.Length / 2; i++)
            {
                pts[i, 0] = xy[2 * i];
                pts[i, 1] = xy[2 * i + 1];
            }
            return new Curve2d(1, 0, xy.Length / 2, 0, 0, pts);
        }

        static Curve2dGroup Group(params Curve2d[] curves)
        {
            // Adds the curves themselves, so split tests can use Assert.Same to show an unsplit
            // curve is passed on rather than copied.
            Curve2dGroup g = new Curve2dGroup();
            foreach (Curve2d c in curves)
                g.AddCurve(c);
            return g;
        }

        [Fact]
        public void SplitToBoxList_PutsWholeCurvesInTheirFieldAndCutsCrossingOnes()
        {
            // Two 10 mm fields side by side, sharing the edge x = 10.
            Box2d[] fields = { new Box2d(0, 0, 10, 10), new Box2d(10, 0, 20, 10) };
            Curve2d inside = Line(1, 1, 2, 2);
            Curve2d across = Line(5, 5, 15, 5);
            Curve2dGroup[] result = null;
            string err = null;

            // After the fields come the tolerance 0.001 and the widening 0; result gets one group
            // per field, in field order.
            Curve2dGroup.SplitToBoxList(new[] { Group(inside, across) }, fields, 0.001, 0, ref result, ref err);

            Assert.Equal(2, result.Length);
            Assert.Equal(2, result[0].CurveCount);
            // A curve wholly inside one field is handed on as the same object.
            Assert.Same(inside, result[0].Curve(0));
            // The crossing curve is cut at x = 10: its part from 5 to 10 follows the inside curve
            // in field 0, its part from 10 to 15 goes to field 1.
            Curve2d left = result[0].Curve(1);
            Assert.Equal(5, left.Points[0].X, 6);
            Assert.Equal(10, left.Points[left.Points.Length - 1].X, 6);
            Assert.Equal(1, result[1].CurveCount);
            Curve2d right = result[1].Curve(0);
            Assert.Equal(10, right.Points[0].X, 6);
            Assert.Equal(15, right.Points[right.Points.Length - 1].X, 6);
        }

        [Fact]
        public void SplitToBoxList_WidenedFieldTakesANearCurveWhole()
        {
            Box2d[] fields = { new Box2d(0, 0, 10, 10), new Box2d(10, 0, 20, 10) };
            Curve2d nearEdge = Line(5, 5, 10.5, 5);
            Curve2dGroup[] result = null;
            string err = null;

            // Widening by 1 lets field 0 reach x = 11, so the curve ending at 10.5 lies wholly
            // inside it and is not cut; field 1 gets nothing.
            Curve2dGroup.SplitToBoxList(new[] { Group(nearEdge) }, fields, 0.001, 1, ref result, ref err);

            Assert.Equal(1, result[0].CurveCount);
            Assert.Same(nearEdge, result[0].Curve(0));
            Assert.Equal(0, result[1].CurveCount);
        }

        [Fact]
        public void GetIntersectPtsWithBox_NCrossingsGiveNPlusOnePieces()
        {
            // Enters and leaves the field: two crossings, three pieces, the middle one inside.
            Curve2d c = Line(-5, 5, 15, 5);
            // The crossings are at x = 0 and x = 10.
            ArrayList crossings = c.GetIntersectPtsWithBox(new Box2d(0, 0, 10, 10));
            Assert.Equal(2, crossings.Count);

            // Field 0 is the box crossed; fields 1 and 2 catch the outer pieces, -5 to 0 and 10 to
            // 15.
            Box2d[] fields = { new Box2d(0, 0, 10, 10), new Box2d(-10, 0, 0, 10), new Box2d(10, 0, 20, 10) };
            Curve2dGroup[] groups = { new Curve2dGroup(), new Curve2dGroup(), new Curve2dGroup() };
            // SplitByBox fills the given groups, one per field; 0 is the field the split starts
            // from and 0.0001 the tolerance.
            Group(c).SplitByBox(fields, groups, 0, 0.0001);

            Assert.Equal(1, groups[0].CurveCount);
            Assert.Equal(1, groups[1].CurveCount);
            Assert.Equal(1, groups[2].CurveCount);
            // The inside piece keeps only the two crossing points, (0, 5) and (10, 5).
            Assert.Equal(0, groups[0].Curve(0).Points[0].X, 6);
            Assert.Equal(10, groups[0].Curve(0).Points[1].X, 6);
        }

        [Fact]
        public void SplitByBoxWithOffset_KeepsOnlyThePieceCutAtTheShrunkField()
        {
            Box2d[] fields = { new Box2d(0, 0, 10, 10) };
            Curve2dGroup[] groups = { new Curve2dGroup() };
            // The last argument, 1, moves the cutting edge in from x = 0 to x = 1 for the piece
            // that is kept.
            Group(Line(-5, 5, 5, 5)).SplitByBox(fields, groups, 0, 0.0001, 1);

            // The shrunk field keeps the piece from 1 to 5; the full field's cut goes to a copy.
            Assert.Equal(1, groups[0].CurveCount);
            Assert.Equal(1, groups[0].Curve(0).Points[0].X, 6);
            Assert.Equal(5, groups[0].Curve(0).Points[1].X, 6);
        }

        [Fact]
        public void GroupSplitFromALaterField_SplitsEveryItem()
        {
            Box2d[] fields = { new Box2d(0, 0, 10, 10), new Box2d(10, 0, 20, 10) };
            Curve2dGroup[] groups = { new Curve2dGroup(), new Curve2dGroup() };
            // Both curves lie in field 1 and the split starts at field 1, so both land there and
            // field 0 gets none.
            Group(Line(11, 1, 12, 1), Line(13, 1, 14, 1)).SplitByBox(fields, groups, 1, 0.0001);
            Assert.Equal((0, 2), (groups[0].CurveCount, groups[1].CurveCount));

            Point2dGroup all = new Point2dGroup();
            all.AddPoint2d(new Point2d(0, 0, 0, 0, new[] { new Pt2d(11, 1) }));
            all.AddPoint2d(new Point2d(0, 0, 0, 0, new[] { new Pt2d(13, 1) }));
            Point2dGroup[] points = { new Point2dGroup(), new Point2dGroup() };
            // Point sets follow the same start-field rule.
            all.SplitByBox(fields, points, 1, 0.0001);
            Assert.Equal((0, 2), (points[0].PointCount, points[1].PointCount));
        }

        [Fact]
        public void SplitByBox_TakesACurveJustPastTheEdgeWholeWithinTheTolerance()
        {
            Box2d[] fields = { new Box2d(0, 0, 10, 10) };
            Curve2dGroup[] loose = { new Curve2dGroup() };
            Curve2d c = Line(1, 1, 10.005, 1);
            // The end at 10.005 is within 0.01 of the edge, so the curve is taken whole, as the
            // same object.
            Group(c).SplitByBox(fields, loose, 0, 0.01);
            Assert.Same(c, loose[0].Curve(0));

            Curve2dGroup[] tight = { new Curve2dGroup() };
            // With 0.001 the 0.005 overshoot counts, and the curve is cut at x = 10.
            Group(Line(1, 1, 10.005, 1)).SplitByBox(fields, tight, 0, 0.001);
            Assert.Equal(10, tight[0].Curve(0).Points[1].X, 6);
        }

        [Fact]
        public void CurveOutsideEveryFieldIsDropped()
        {
            Box2d[] fields = { new Box2d(0, 0, 10, 10) };
            Curve2dGroup[] groups = { new Curve2dGroup() };
            // A curve in no field appears in no group.
            Group(Line(20, 20, 30, 30)).SplitByBox(fields, groups, 0, 0.0001);
            Assert.Equal(0, groups[0].CurveCount);
        }

        [Fact]
        public void PointSetsSplitByContainment()
        {
            // One point set with points in both fields.
            Point2d pts = new Point2d(0, 0, 0, 0, new[] { new Pt2d(1, 1), new Pt2d(12, 1), new Pt2d(3, 3) });
            Point2dGroup all = new Point2dGroup();
            all.AddPoint2d(pts);
            Box2d[] fields = { new Box2d(0, 0, 10, 10), new Box2d(10, 0, 20, 10) };
            Point2dGroup[] groups = { new Point2dGroup(), new Point2dGroup() };

            // The set is split point by point: (1, 1) and (3, 3) stay together in field 0's set,
            // (12, 1) goes to field 1.
            all.SplitByBox(fields, groups, 0, 0.001);

            Assert.Equal(2, groups[0].Point2d(0).Points.Length);
            Assert.Equal(12, groups[1].Point2d(0).Points[0].X);
        }

        /// <summary>
        /// Four 10 mm fields: 0 lower left, 1 lower right, 2 upper left, 3 upper right.
        /// </summary>
        static readonly Box2d[] Grid = { new Box2d(0, 0, 10, 10), new Box2d(10, 0, 20, 10), new Box2d(0, 10, 10, 20), new Box2d(10, 10, 20, 20) };

        /// <summary>
        /// Up to three decimals with no trailing zeros, so (10, 6) prints as (10,6).
        /// </summary>
        static string P(Pt2d p) => $"({p.X:0.###},{p.Y:0.###})";

        static string Pieces(Curve2dGroup g)
        {
            // The pieces of one group separated by spaces, each written as its points run
            // together.
            return string.Join(" ", Enumerable.Range(0, g.CurveCount).Select(i => string.Concat(g.Curve(i).Points.Select(P))));
        }

        [Fact]
        public void SplitToBoxList_PiecesEndAtTheCurvesOwnEndWithNoRepeat()
        {
            Curve2dGroup[] result = null;
            string err = null;
            // An open path round three sides of (4, 6)-(16, 16) crosses x = 10 at (10, 6), y = 10
            // at (16, 10) and x = 10 again at (10, 16); each piece starts at a crossing or the
            // curve's start and ends at the next crossing or the curve's end.
            Curve2dGroup.SplitToBoxList(new[] { Group(Line(4, 6, 16, 6, 16, 16, 4, 16)) }, Grid, 0.001, 0, ref result, ref err);
            Assert.Equal(new[] { "(4,6)(10,6)", "(10,6)(16,6)(16,10)", "(10,16)(4,16)", "(16,10)(16,16)(10,16)" }, result.Select(Pieces));

            // The last crossing is the curve's end (5,10): no zero-length piece is left there.
            Curve2dGroup.SplitToBoxList(new[] { Group(Line(5, 5, 15, 5, 15, 15, 5, 15, 5, 5)) }, Grid, 0.001, 0, ref result, ref err);
            // A closed loop starting in field 0 leaves it and comes back, so field 0 holds two
            // pieces: the start up to (10, 5), and the return from (5, 10) to the end at (5, 5).
            Assert.Equal(new[] { "(5,5)(10,5) (5,10)(5,5)", "(10,5)(15,5)(15,10)", "(10,15)(5,15)(5,10)", "(15,10)(15,15)(10,15)" }, result.Select(Pieces));
        }

        static Point2dGroup PointSets()
        {
            Point2dGroup all = new Point2dGroup();
            // Set one lies in field 0; set two has (15, 5) in field 1 and (5, 15) in field 2.
            all.AddPoint2d(new Point2d(0, 0, 0, 0, new[] { new Pt2d(1, 1), new Pt2d(9, 5) }));
            all.AddPoint2d(new Point2d(0, 0, 0, 0, new[] { new Pt2d(15, 5), new Pt2d(5, 15) }));
            return all;
        }

        static string[] SplitBoxes(Point2dGroup all)
        {
            // One empty group per grid field.
            Point2dGroup[] groups = Grid.Select(b => new Point2dGroup()).ToArray();
            all.SplitByBox(Grid, groups, 0, 0.001);
            return groups.Select(BoxOf).ToArray();
        }

        static string BoxOf(Point2dGroup g)
        {
            // The box is updated before it is read; a group with no points prints none.
            g.UpdateBox(true);
            return g.PointCount == 0 ? "none" : P(g.Box.A) + "-" + P(g.Box.B) + " " + P(g.CenOfSplitBox);
        }

        /// <summary>
        /// Field 0 gets only set one, box (1, 1)-(9, 5) with centre (5, 3); fields 1 and 2 each get
        /// one point, so box and centre coincide; field 3 gets nothing.
        /// </summary>
        [Fact]
        public void PointSplit_EveryFieldGroupHasTheBoxAndCentreOfItsPoints()
        {
            // The second set overlaps field 0 with none of its points there.
            Assert.Equal(new[] { "(1,1)-(9,5) (5,3)", "(15,5)-(15,5) (15,5)", "(5,15)-(5,15) (5,15)", "none" },
                SplitBoxes(PointSets()));
        }

        [Fact]
        public void PointGroupCopy_HasTheOriginalsBoxAndSplitsAlike()
        {
            Point2dGroup all = PointSets();
            // The copy must report the same box and split the same way as the original.
            Point2dGroup copy = all.GetCopy();
            Assert.Equal(BoxOf(all), BoxOf(copy));
            Assert.Equal(SplitBoxes(all), SplitBoxes(copy));
        }

        [Fact]
        public void TransformMovesCurvesAndTheStoredCentre()
        {
            Curve2dGroup g = Group(Line(0, 0, 2, 0));
            // The centre is set by hand far from the curve, so a changed value can only come from
            // the transform.
            g.CenOfSplitBox = new Pt2d(100, 100);
            // Scaling by 2 in x and 3 in y about the origin takes (2, 0) to (4, 0) and the centre
            // (100, 100) to (200, 300), and the box follows the curve.
            g.Transform(Matrix2d.Scale(0, 0, 2, 3));

            Assert.Equal(4, g.Curve(0).Points[1].X);
            Assert.Equal(200, g.CenOfSplitBox.X);
            Assert.Equal(300, g.CenOfSplitBox.Y);
            Assert.Equal(4, g.Box.B.X);

            Point2dGroup pg = new Point2dGroup();
            pg.AddPoint2d(new Point2d(0, 0, 0, 0, new[] { new Pt2d(1, 1) }));
            // The point group's centre was never set and ends at (1, 2), the shift applied to the
            // origin.
            pg.Transform(Matrix2d.Move(1, 2));
            Assert.Equal(new Pt2d(2, 3), pg.Point2d(0).Points[0]);
            Assert.Equal(new Pt2d(1, 2), pg.CenOfSplitBox);
        }

        [Fact]
        public void AffineTransformMovesTheStoredCentre()
        {
            Curve2dGroup g = Group(Line(0, 0, 2, 2));
            g.CenOfSplitBox = new Pt2d(100, 100);
            // The coefficients act as x' = x + 10, y' = y + 20: the curve's (2, 2) goes to (12,
            // 22) and the centre to (110, 120).
            g.AffineTransform(new QAffineTran2d(1, 0, 10, 0, 1, 20));

            Assert.Equal(new Pt2d(12, 22), g.Curve(0).Points[1]);
            Assert.Equal(new Pt2d(110, 120), g.CenOfSplitBox);
            // Given an E3_ID of 0, AffineTransform leaves the centre where it was.
            g.AffineTransform((JczEz3Base.Ez3Kernel.E3_ID)0);
            Assert.Equal(new Pt2d(110, 120), g.CenOfSplitBox);

            Point2dGroup pg = PointSets();
            pg.CenOfSplitBox = new Pt2d(100, 100);
            pg.AffineTransform(new QAffineTran2d(1, 0, 10, 0, 1, 20));
            Assert.Equal(new Pt2d(110, 120), pg.CenOfSplitBox);
            pg.AffineTransform((JczEz3Base.Ez3Kernel.E3_ID)0);
            Assert.Equal(new Pt2d(110, 120), pg.CenOfSplitBox);
        }

        [Fact]
        public void GroupByZ_TreatsZWithin1e5AsEqual()
        {
            Curve2d a = Line(0, 0, 1, 1); a.Z = 1.000004;
            Curve2d b = Line(0, 0, 1, 1); b.Z = 1.000009;
            Curve2d c = Line(0, 0, 1, 1); c.Z = 1.00002;
            // a and b differ by 0.000005 and share a group; c is 0.000016 above a and starts a
            // second group.
            Curve2dGroup[] groups = Group(a, b, c).GroupByZ();

            Assert.Equal(2, groups.Length);
            Assert.Equal(2, groups[0].CurveCount);
            Assert.Same(c, groups[1].Curve(0));
        }

        [Fact]
        public void GetCopyCopiesTheCurves()
        {
            Curve2dGroup g = Group(Line(0, 0, 1, 1));
            Curve2dGroup copy = g.GetCopy();
            copy.Curve(0).Points[0] = new Pt2d(5, 5);
            // Changing the copy's point leaves the original's, so GetCopy copies the points, not
            // just the list.
            Assert.Equal(0, g.Curve(0).Points[0].X);
        }

        [Theory]
        [InlineData(1, true, 0)]
        [InlineData(1, false, 3)]
        [InlineData(2, true, 3)]
        [InlineData(3, true, 0)]
        [InlineData(4, true, 3)]
        public void OrderData_PutsTheStartOnTheAskedSide(int mode, bool smallToBig, double expectedStartX)
        {
            // From (3, 0) to (0, 1): X falls, Y rises, X+Y falls, Y-X rises.
            Curve2d c = Line(3, 0, 0, 1);
            // Mode 1 compares X, 2 Y, 3 X + Y and 4 Y - X at the two ends, and smallToBig puts the
            // smaller end first; in mode 3 X + Y is 3 at (3, 0) and 1 at (0, 1), so the curve
            // turns to start at X 0.
            c.OrderData(mode, smallToBig);
            Assert.Equal(expectedStartX, c.Points[0].X);
        }

        [Fact]
        public void ChangeStartPtToMaxLengthPart_StartsInTheLongestSegment()
        {
            // A closed 10 x 1 rectangle that starts and ends at the origin.
            Curve2d c = Line(0, 0, 10, 0, 10, 1, 0, 1, 0, 0);
            Assert.True(c.IsClosedCurve(0.01));
            // The start moves to the middle of the first longest segment, (5, 0); that point is
            // inserted and closes the curve, giving 6 points: (5, 0), (10, 0), (10, 1), (0, 1),
            // (0, 0), (5, 0).
            Assert.True(c.ChangeStartPtToMaxLengthPart(2, 0.5));
            Assert.Equal(new Pt2d(5, 0), c.Points[0]);
            Assert.Equal(new Pt2d(5, 0), c.Points[c.Points.Length - 1]);
            Assert.Equal(6, c.Points.Length);

            // Even segments shorter than the minimum length are left alone.
            Curve2d square = Line(0, 0, 1, 0, 1, 1.2, 0, 1.2, 0, 0);
            Assert.False(square.ChangeStartPtToMaxLengthPart(6, 3));
        }

        [Fact]
        public void IsClosedCurve_NeedsThreePointsAndAShortGap()
        {
            // Two coinciding points are not a closed curve; nor are three points whose end is 7.07
            // from the start, more than the 1 allowed.
            Assert.False(Line(0, 0, 0, 0).IsClosedCurve(1));
            Assert.False(Line(0, 0, 1, 0, 5, 5).IsClosedCurve(1));
        }

        [Fact]
        public void MarkPenDataStringWritesFrequencyInKHz()
        {
            LorroviaMarkPen pen = new LorroviaMarkPen { PenNo = 3 };
            // FreqKHz is stored in Freq multiplied by 1000.
            pen.FreqKHz = 30;
            Assert.Equal(30000, pen.Freq);
            Assert.Equal(30, pen.FreqKHz);
            // The data string begins with the pen-number line and writes the frequency in kHz.
            string s = pen.GetDataString();
            Assert.StartsWith("笔号,3\r\n", s);
            Assert.Contains("(KHz),30\r\n", s);
        }
    }
}
