// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Points Center + Radius * (cos t * ReferenceVector + sin t * (Normal x ReferenceVector)), t from StartAngle to EndAngle.</summary>
    public class CircularArc3d : Curve3d
    {
        private Point3d center;
        private Vector3d normal = Vector3d.ZAxis, refVec = Vector3d.XAxis;
        private double radius, startAngle, endAngle = 2 * Math.PI;

        public CircularArc3d() { }
        public CircularArc3d(Point3d center, Vector3d normal, double radius) => Set(center, normal, radius);
        /// <summary>The arc from point1 through point2 to point3.</summary>
        public CircularArc3d(Point3d point1, Point3d point2, Point3d point3) => Set(point1, point2, point3);

        private void Set(Point3d center, Vector3d normal, double radius)
        {
            this.center = center; this.normal = normal.GetNormal(); this.radius = radius;
            refVec = this.normal.GetPerpendicularVector().GetNormal();
            startAngle = 0; endAngle = 2 * Math.PI;
        }
        private void Set(Point3d point1, Point3d point2, Point3d point3)
        {
            Vector3d a = point1 - point3, b = point2 - point3, axb = a.CrossProduct(b);
            if (axb.IsZeroLength()) throw new ArgumentException("The points are collinear.");
            center = point3 + (b * a.LengthSqrd - a * b.LengthSqrd).CrossProduct(axb) / (2 * axb.LengthSqrd);
            normal = (point2 - point1).CrossProduct(point3 - point2).GetNormal();
            radius = center.DistanceTo(point1);
            refVec = (point1 - center).GetNormal();
            startAngle = 0; endAngle = AngleOf(point3);
        }

        public Point3d Center { get => center; set => center = value; }
        public Vector3d Normal => normal;
        public double Radius { get => radius; set => radius = value; }
        public double StartAngle => startAngle;
        public double EndAngle => endAngle;
        public override Point3d StartPoint => EvaluatePoint(startAngle);
        public override Point3d EndPoint => EvaluatePoint(endAngle);

        internal override double StartParameter => startAngle;
        internal override double EndParameter => endAngle;
        private Vector3d Axis2 => normal.CrossProduct(refVec);
        public override Point3d EvaluatePoint(double parameter) => center + (refVec * Math.Cos(parameter) + Axis2 * Math.Sin(parameter)) * radius;
        internal override Vector3d DerivativeAt(double parameter) => (Axis2 * Math.Cos(parameter) - refVec * Math.Sin(parameter)) * radius;
        /// <summary>Angle of the point around the normal from the reference vector, in [StartAngle, StartAngle + 2pi).</summary>
        private double AngleOf(Point3d p)
        {
            var d = p - center;
            var a = Math.Atan2(d.DotProduct(Axis2), d.DotProduct(refVec));
            while (a < startAngle) a += 2 * Math.PI;
            while (a >= startAngle + 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }
        internal override double NearestParameter(Point3d point)
        {
            var a = AngleOf(point);
            if (a <= endAngle) return a;
            return EvaluatePoint(startAngle).DistanceTo(point) <= EvaluatePoint(endAngle).DistanceTo(point) ? startAngle : endAngle;
        }
        public override double GetLength(double fromParameter, double toParameter, double tolerance) => Math.Abs(toParameter - fromParameter) * radius;

        /// <summary>Points of the full circle on an unbounded line.</summary>
        private IEnumerable<Point3d> CircleWithLine(LinearEntity3d line, Tolerance tol)
        {
            var dir = line.Direction; var p0 = line.PointOnLine;
            var dn = dir.DotProduct(normal);
            if (Math.Abs(dn) > tol.EqualVector)
            {
                var p = p0 + dir * ((center - p0).DotProduct(normal) / dn);
                if (Math.Abs(p.DistanceTo(center) - radius) <= tol.EqualPoint) yield return p;
                yield break;
            }
            if (Math.Abs((p0 - center).DotProduct(normal)) > tol.EqualPoint) yield break;
            var foot = p0 + dir * (center - p0).DotProduct(dir);
            var h = foot.DistanceTo(center);
            if (h > radius + tol.EqualPoint) yield break;
            var half = Math.Sqrt(Math.Max(0, radius * radius - h * h));
            yield return foot - dir * half;
            if (half > tol.EqualPoint) yield return foot + dir * half;
        }

        public Point3d[] IntersectWith(LinearEntity3d line) => IntersectWith(line, Tolerance.Global);
        public Point3d[] IntersectWith(LinearEntity3d line, Tolerance tolerance) => Filter(CircleWithLine(line, tolerance), this, line, tolerance);

        public Point3d[] IntersectWith(CircularArc3d arc) => IntersectWith(arc, Tolerance.Global);
        public Point3d[] IntersectWith(CircularArc3d arc, Tolerance tolerance)
        {
            var cand = new List<Point3d>();
            if (normal.IsParallelTo(arc.normal, tolerance))
            {
                if (Math.Abs((arc.center - center).DotProduct(normal)) > tolerance.EqualPoint) return new Point3d[0];
                var d = center.DistanceTo(arc.center);
                if (d <= tolerance.EqualPoint || d > radius + arc.radius + tolerance.EqualPoint || d < Math.Abs(radius - arc.radius) - tolerance.EqualPoint)
                    return new Point3d[0];
                var u = (arc.center - center) / d;
                var a = (d * d + radius * radius - arc.radius * arc.radius) / (2 * d);
                var h = Math.Sqrt(Math.Max(0, radius * radius - a * a));
                var m = center + u * a; var w = normal.CrossProduct(u);
                cand.Add(m + w * h);
                if (h > tolerance.EqualPoint) cand.Add(m - w * h);
            }
            else
            {
                var line = new Plane(center, normal).IntersectWith(new Plane(arc.center, arc.normal), tolerance);
                if (line != null) cand.AddRange(CircleWithLine(line, tolerance));
            }
            return Filter(cand, this, arc, tolerance);
        }

    }
}
