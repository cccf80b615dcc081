// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host. Curve pieces shared by the entities.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One piece of a curve: a straight segment, or a circular arc (center, radius, in-plane axes,
    /// start angle and signed sweep). Local parameter t runs 0..1.</summary>
    internal struct Seg
    {
        public bool IsArc;
        public Point3d A, B, C;          // start, end, center (arcs)
        public Vector3d X, Y, N;         // arc frame: X, Y in the plane, N normal
        public double R, A0, Sweep;

        public static Seg Line(Point3d a, Point3d b) => new Seg { A = a, B = b, N = Vector3d.ZAxis };

        public static Seg Arc(Point3d c, double r, Vector3d n, Vector3d x, double a0, double sweep)
        {
            n = n.GetNormal(); x = x.GetNormal();
            var s = new Seg { IsArc = true, C = c, R = r, N = n, X = x, Y = n.CrossProduct(x), A0 = a0, Sweep = sweep };
            s.A = s.PointAt(0); s.B = s.PointAt(1);
            return s;
        }

        /// <summary>Arc of a polyline segment from a to b with the given bulge (tan of a quarter of the included angle; positive = counter-clockwise about n).</summary>
        public static Seg Bulge(Point3d a, Point3d b, double bulge, Vector3d n)
        {
            if (Math.Abs(bulge) < 1e-12 || a.IsEqualTo(b)) return Line(a, b);
            n = n.GetNormal();
            double sweep = 4 * Math.Atan(bulge);
            double chord = a.DistanceTo(b);
            double r = chord / (2 * Math.Sin(Math.Abs(sweep) / 2));
            var mid = a + (b - a) / 2;
            var toLeft = n.CrossProduct(b - a).GetNormal();
            // center left of the chord for a ccw arc under a half turn (cos turns negative past it)
            var c = mid + toLeft * (Math.Sign(bulge) * r * Math.Cos(Math.Abs(sweep) / 2));
            var x = (a - c).GetNormal();
            var s = new Seg { IsArc = true, C = c, R = r, N = n, X = x, Y = n.CrossProduct(x), A0 = 0, Sweep = sweep, A = a, B = b };
            return s;
        }

        public Point3d PointAt(double t)
        {
            if (!IsArc) return A + (B - A) * t;
            double a = A0 + Sweep * t;
            return C + X * (R * Math.Cos(a)) + Y * (R * Math.Sin(a));
        }

        /// <summary>Derivative with respect to t.</summary>
        public Vector3d Deriv(double t)
        {
            if (!IsArc) return B - A;
            double a = A0 + Sweep * t;
            return (X * (-R * Math.Sin(a)) + Y * (R * Math.Cos(a))) * Sweep;
        }

        public double Length => IsArc ? Math.Abs(Sweep) * R : A.DistanceTo(B);

        /// <summary>Local parameter of the point of this piece closest to p (clamped to the piece unless extend).</summary>
        public double Closest(Point3d p, bool extend = false)
        {
            if (!IsArc)
            {
                var d = B - A;
                double l2 = d.LengthSqrd;
                if (l2 < 1e-24) return 0;
                double t = (p - A).DotProduct(d) / l2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            var v = p - C;
            double ang = Math.Atan2(v.DotProduct(Y), v.DotProduct(X)) - A0;
            double tt = AngleToT(ang);
            if (tt >= 0 && tt <= 1) return tt;
            if (extend) return tt;
            return PointAt(0).DistanceTo(p) <= PointAt(1).DistanceTo(p) ? 0 : 1;
        }

        /// <summary>Maps an angle (relative to A0) to t, preferring the value inside 0..1.</summary>
        private double AngleToT(double ang)
        {
            if (Math.Abs(Sweep) < 1e-15) return 0;
            double twoPi = 2 * Math.PI;
            ang = ang % twoPi;
            if (Sweep > 0) { if (ang < 0) ang += twoPi; }
            else { if (ang > 0) ang -= twoPi; }
            double t = ang / Sweep;
            if (t > 1 + 1e-9)
            {
                // outside: pick the nearer end in parameter space
                double over = (Math.Abs(ang) - Math.Abs(Sweep)) / Math.Abs(Sweep), under = (twoPi - Math.Abs(ang)) / Math.Abs(Sweep);
                return over <= under ? t : -under;
            }
            return Math.Min(t, 1);
        }

        public bool Contains(Point3d p, double tol = 1e-6)
        {
            double t = Closest(p);
            return PointAt(t).DistanceTo(p) <= tol;
        }

        public Seg Transform(Matrix3d m)
        {
            if (!IsArc) return Line(A.TransformBy(m), B.TransformBy(m));
            var c = C.TransformBy(m);
            var x = X.TransformBy(m);
            var y = Y.TransformBy(m);
            var n = x.CrossProduct(y);
            double r = R * x.Length;
            var s = Arc(c, r, n, x, A0, Sweep);
            return s;
        }

        public Seg Reversed()
        {
            if (!IsArc) return Line(B, A);
            var s = this; s.A0 = A0 + Sweep; s.Sweep = -Sweep; s.A = B; s.B = A; return s;
        }

        /// <summary>Points for extents: the ends and, for arcs, the axis-aligned extreme points on the arc.</summary>
        public IEnumerable<Point3d> ExtentPoints()
        {
            yield return A; yield return B;
            if (!IsArc) yield break;
            for (int i = 0; i < 3; i++)
            {
                var e = i == 0 ? Vector3d.XAxis : i == 1 ? Vector3d.YAxis : Vector3d.ZAxis;
                double ex = e.DotProduct(X), ey = e.DotProduct(Y);
                if (Math.Abs(ex) < 1e-15 && Math.Abs(ey) < 1e-15) continue;
                double a = Math.Atan2(ey, ex);
                foreach (var ang in new[] { a, a + Math.PI })
                {
                    double t = AngleToT(ang - A0);
                    if (t >= 0 && t <= 1) yield return PointAt(t);
                }
            }
        }

    }
}
