// Replacement for the JczMath geometry library, which no registry serves: the points, boxes,
// matrices and helpers that LanveVio calls, written from their callers.
using System;

namespace JczMath
{
    /// <summary>A point or vector in mm.</summary>
    public struct Pt2d
    {
        public double X;
        public double Y;

        public Pt2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Dist(Pt2d pt)
        {
            double dx = pt.X - X, dy = pt.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Rotates about the origin by dAng radians, counter-clockwise.</summary>
        public void Rotate(double dAng)
        {
            double c = Math.Cos(dAng), s = Math.Sin(dAng);
            double x = X * c - Y * s;
            Y = X * s + Y * c;
            X = x;
        }

        /// <summary>Scales to unit length; a zero vector stays zero.</summary>
        public void Normalize()
        {
            double len = Math.Sqrt(X * X + Y * Y);
            if (len > 0)
            {
                X /= len;
                Y /= len;
            }
        }

        /// <summary>The angle in radians (-pi..pi) of this point seen from ptCen.</summary>
        public double GetAngle(Pt2d ptCen)
        {
            return Math.Atan2(Y - ptCen.Y, X - ptCen.X);
        }

        public static Pt2d operator +(Pt2d a, Pt2d b) { return new Pt2d(a.X + b.X, a.Y + b.Y); }
        public static Pt2d operator -(Pt2d a, Pt2d b) { return new Pt2d(a.X - b.X, a.Y - b.Y); }
        public static Pt2d operator *(Pt2d a, double d) { return new Pt2d(a.X * d, a.Y * d); }
        public static Pt2d operator /(Pt2d a, double d) { return new Pt2d(a.X / d, a.Y / d); }

        public static Pt2d operator *(Pt2d pt, Matrix2d mtx)
        {
            double[] v = mtx.Values;
            return new Pt2d(pt.X * v[0] + pt.Y * v[2] + v[4], pt.X * v[1] + pt.Y * v[3] + v[5]);
        }
    }

    /// <summary>An axis-aligned box: A is the min corner, B the max corner. A new box is empty.</summary>
    public class Box2d
    {
        public Pt2d A = new Pt2d(double.MaxValue, double.MaxValue);
        public Pt2d B = new Pt2d(-double.MaxValue, -double.MaxValue);

        public Box2d() { }

        public Box2d(Box2d box)
        {
            A = box.A;
            B = box.B;
        }

        public Box2d(double x1, double y1, double x2, double y2)
        {
            A = new Pt2d(Math.Min(x1, x2), Math.Min(y1, y2));
            B = new Pt2d(Math.Max(x1, x2), Math.Max(y1, y2));
        }

        public Box2d(Pt2d pt1, Pt2d pt2) : this(pt1.X, pt1.Y, pt2.X, pt2.Y) { }

        public double Width { get { return B.X - A.X; } }
        public double Height { get { return B.Y - A.Y; } }

        public void AddPoint(Pt2d pt)
        {
            A = new Pt2d(Math.Min(A.X, pt.X), Math.Min(A.Y, pt.Y));
            B = new Pt2d(Math.Max(B.X, pt.X), Math.Max(B.Y, pt.Y));
        }

        /// <summary>Grows the box to hold the other; an empty box (A past B) changes nothing.</summary>
        public void Union(Box2d box)
        {
            if (box.A.X > box.B.X || box.A.Y > box.B.Y)
                return;
            AddPoint(box.A);
            AddPoint(box.B);
        }

        public Pt2d GetCenterPt()
        {
            return new Pt2d((A.X + B.X) / 2, (A.Y + B.Y) / 2);
        }

        /// <summary>The outline as a closed polyline: the first corner repeated at the end.</summary>
        public Pt2d[] GetPoints()
        {
            return new Pt2d[] { A, new Pt2d(B.X, A.Y), B, new Pt2d(A.X, B.Y), A };
        }

        public bool IsInclude(Box2d box)
        {
            return IsInclude(box, 0);
        }

        /// <summary>True when box lies inside this box widened by dError on every side.</summary>
        public bool IsInclude(Box2d box, double dError)
        {
            return box.A.X >= A.X - dError && box.A.Y >= A.Y - dError
                && box.B.X <= B.X + dError && box.B.Y <= B.Y + dError;
        }

        /// <summary>True when the two boxes overlap or lie within dError of each other.</summary>
        public bool IsIntersect(Box2d box, double dError)
        {
            return box.A.X <= B.X + dError && box.B.X >= A.X - dError
                && box.A.Y <= B.Y + dError && box.B.Y >= A.Y - dError;
        }

        public bool IsContains(Pt2d pt, double dError)
        {
            return pt.X >= A.X - dError && pt.X <= B.X + dError
                && pt.Y >= A.Y - dError && pt.Y <= B.Y + dError;
        }
    }

    /// <summary>
    /// A 2D affine matrix. Values holds {m11, m12, m21, m22, dx, dy}: x' = x*m11 + y*m21 + dx,
    /// y' = x*m12 + y*m22 + dy. The kernel takes the same six values.
    /// </summary>
    public class Matrix2d
    {
        public double[] Values = new double[] { 1, 0, 0, 1, 0, 0 };

        public static Matrix2d Move(double dx, double dy)
        {
            return new Matrix2d { Values = new double[] { 1, 0, 0, 1, dx, dy } };
        }

        /// <summary>Scales by sx, sy about the point (dCenX, dCenY).</summary>
        public static Matrix2d Scale(double dCenX, double dCenY, double sx, double sy)
        {
            return new Matrix2d { Values = new double[] { sx, 0, 0, sy, dCenX - dCenX * sx, dCenY - dCenY * sy } };
        }
    }

    public static class JMath
    {
        public static double ANG_TO_RAD(double dAng)
        {
            return dAng * Math.PI / 180;
        }

        /// <summary>The point at parameter t on the line from (x1, y1) to (x2, y2).</summary>
        public static void GetPtOnLine(double x1, double y1, double x2, double y2, double t, ref double x, ref double y)
        {
            x = x1 + (x2 - x1) * t;
            y = y1 + (y2 - y1) * t;
        }

        /// <summary>
        /// Returns 1 when segment p1-p2 crosses segment q1-q2, with t1 and t2 the parameters on
        /// each and pt the crossing; 0 when they do not cross or are parallel.
        /// </summary>
        public static int GetIntPtOfTwoLineSeg(Pt2d p1, Pt2d p2, Pt2d q1, Pt2d q2, ref double t1, ref double t2, ref Pt2d pt)
        {
            const double eps = 1e-10;
            double rx = p2.X - p1.X, ry = p2.Y - p1.Y;
            double sx = q2.X - q1.X, sy = q2.Y - q1.Y;
            double den = rx * sy - ry * sx;
            if (Math.Abs(den) < eps)
                return 0;
            double qpx = q1.X - p1.X, qpy = q1.Y - p1.Y;
            double u1 = (qpx * sy - qpy * sx) / den;
            double u2 = (qpx * ry - qpy * rx) / den;
            if (u1 < -eps || u1 > 1 + eps || u2 < -eps || u2 > 1 + eps)
                return 0;
            t1 = u1;
            t2 = u2;
            pt = new Pt2d(p1.X + rx * u1, p1.Y + ry * u1);
            return 1;
        }

        /// <summary>
        /// Least-squares circle through the points (algebraic fit of x²+y²+Dx+Ey+F=0). False for
        /// fewer than three points or points on one line.
        /// </summary>
        public static bool CircleFit(Pt2d[] pts, ref Pt2d ptCen, ref double dR)
        {
            if (pts == null || pts.Length < 3)
                return false;
            double sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0, sxz = 0, syz = 0, sz = 0;
            int n = pts.Length;
            foreach (Pt2d p in pts)
            {
                double z = p.X * p.X + p.Y * p.Y;
                sx += p.X; sy += p.Y; sxx += p.X * p.X; syy += p.Y * p.Y; sxy += p.X * p.Y;
                sxz += p.X * z; syz += p.Y * z; sz += z;
            }
            // Normal equations for D, E, F.
            double[,] m = { { sxx, sxy, sx, -sxz }, { sxy, syy, sy, -syz }, { sx, sy, n, -sz } };
            for (int c = 0; c < 3; c++)
            {
                int piv = c;
                for (int r = c + 1; r < 3; r++)
                    if (Math.Abs(m[r, c]) > Math.Abs(m[piv, c])) piv = r;
                if (Math.Abs(m[piv, c]) < 1e-12)
                    return false;
                for (int k = 0; k < 4; k++) { double t = m[c, k]; m[c, k] = m[piv, k]; m[piv, k] = t; }
                for (int r = 0; r < 3; r++)
                {
                    if (r == c) continue;
                    double f = m[r, c] / m[c, c];
                    for (int k = c; k < 4; k++) m[r, k] -= f * m[c, k];
                }
            }
            double D = m[0, 3] / m[0, 0], E = m[1, 3] / m[1, 1], F = m[2, 3] / m[2, 2];
            ptCen = new Pt2d(-D / 2, -E / 2);
            double r2 = ptCen.X * ptCen.X + ptCen.Y * ptCen.Y - F;
            if (r2 <= 0)
                return false;
            dR = Math.Sqrt(r2);
            return true;
        }
    }

    /// <summary>A point in single precision.</summary>
    public struct Pt2df
    {
        public float X;
        public float Y;

        public Pt2df(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A box in single precision: A the min corner, B the max corner.</summary>
    public class Box2df
    {
        public Pt2df A;
        public Pt2df B;
    }
}

namespace JczMath.JGeom
{
    /// <summary>A geometry curve; Ez3EntCurve only creates and carries one.</summary>
    public class JGeomCurve
    {
    }
}
