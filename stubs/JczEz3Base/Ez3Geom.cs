// Plain stand-in for the marking kernel's shape geometry (JczEz3Base): the outlines of the
// shapes as polylines in mm, and the distances picking and snapping measure.
using System;
using System.Collections.Generic;
using JczMath;

namespace JczEz3Base
{
    internal static class E3Geom
    {
        /// <summary>Segments per full turn of a sampled arc.</summary>
        public const int ARC_STEPS = 64;

        /// <summary>An elliptic arc about cen with radii rx, ry from angle a0 (radians) over sweep.</summary>
        public static Pt2d[] Arc(Pt2d cen, double rx, double ry, double a0, double sweep)
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / (2 * Math.PI) * ARC_STEPS));
            Pt2d[] pts = new Pt2d[n + 1];
            for (int i = 0; i <= n; i++)
            {
                double a = a0 + sweep * i / n;
                pts[i] = new Pt2d(cen.X + rx * Math.Cos(a), cen.Y + ry * Math.Sin(a));
            }
            return pts;
        }

        /// <summary>A closed regular polygon (or star, every second corner at half radius) in the ellipse rx, ry.</summary>
        public static Pt2d[] Polygon(Pt2d cen, double rx, double ry, int nEdge, bool bStar)
        {
            int n = bStar ? 2 * nEdge : nEdge;
            Pt2d[] pts = new Pt2d[n + 1];
            for (int i = 0; i < n; i++)
            {
                double a = Math.PI / 2 + 2 * Math.PI * i / n;
                double k = bStar && i % 2 == 1 ? 0.5 : 1;
                pts[i] = new Pt2d(cen.X + k * rx * Math.Cos(a), cen.Y + k * ry * Math.Sin(a));
            }
            pts[n] = pts[0];
            return pts;
        }

        /// <summary>An Archimedean spiral about cen from radius rMin out to rMax, dPitch apart per turn.</summary>
        public static Pt2d[] Spiral(Pt2d cen, double rMin, double rMax, double dPitch)
        {
            List<Pt2d> pts = new List<Pt2d>();
            double step = 2 * Math.PI / ARC_STEPS;
            for (double a = 0; ; a += step)
            {
                double r = Math.Min(rMin + dPitch * a / (2 * Math.PI), rMax);
                pts.Add(new Pt2d(cen.X + r * Math.Cos(a), cen.Y + r * Math.Sin(a)));
                if (r >= rMax)
                    break;
            }
            return pts.ToArray();
        }

        /// <summary>Cubic Bezier segments p0 c1 c2 p1 c3 c4 p2 …, each sampled in 16 steps; null unless 3k+1 points.</summary>
        public static Pt2d[] Beziers(Pt2d[] p)
        {
            if (p.Length < 4 || (p.Length - 1) % 3 != 0)
                return null;
            const int steps = 16;
            List<Pt2d> pts = new List<Pt2d> { p[0] };
            for (int s = 0; s + 3 < p.Length; s += 3)
                for (int i = 1; i <= steps; i++)
                {
                    double t = (double)i / steps, u = 1 - t;
                    pts.Add(p[s] * (u * u * u) + p[s + 1] * (3 * u * u * t) + p[s + 2] * (3 * u * t * t) + p[s + 3] * (t * t * t));
                }
            return pts.ToArray();
        }

        public static double DistToSeg(Pt2d pt, Pt2d a, Pt2d b)
        {
            Pt2d ab = b - a;
            double len2 = ab.X * ab.X + ab.Y * ab.Y;
            double t = len2 <= 0 ? 0 : Math.Max(0, Math.Min(1, ((pt.X - a.X) * ab.X + (pt.Y - a.Y) * ab.Y) / len2));
            return pt.Dist(a + ab * t);
        }

        /// <summary>The distance from pt to the nearest of the polylines (a one-point line is a point).</summary>
        public static double DistToLines(IEnumerable<Pt2d[]> lines, Pt2d pt)
        {
            double d = double.MaxValue;
            foreach (Pt2d[] line in lines)
            {
                if (line.Length == 1)
                    d = Math.Min(d, pt.Dist(line[0]));
                for (int i = 1; i < line.Length; i++)
                    d = Math.Min(d, DistToSeg(pt, line[i - 1], line[i]));
            }
            return d;
        }
    }
}
