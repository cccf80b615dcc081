// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A parametric curve of the plane on [StartParameter, EndParameter] (infinite ends for unbounded lines).</summary>
    public abstract class Curve2d : Entity2d
    {
        internal abstract double StartParameter { get; }
        internal abstract double EndParameter { get; }
        public abstract Point2d EvaluatePoint(double parameter);
        internal abstract double NearestParameter(Point2d point);

        public virtual Point2d StartPoint => EvaluatePoint(double.IsInfinity(StartParameter) ? 0 : StartParameter);
        public virtual Point2d EndPoint => EvaluatePoint(double.IsInfinity(EndParameter) ? 1 : EndParameter);

        public double GetParameterOf(Point2d point) => NearestParameter(point);
        public PointOnCurve2d GetClosestPointTo(Point2d point) => new PointOnCurve2d(this, NearestParameter(point));
        public double GetDistanceTo(Point2d point) => EvaluatePoint(NearestParameter(point)).GetDistanceTo(point);
        public override bool IsOn(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        public double GetLength(double fromParameter, double toParameter) => GetLength(fromParameter, toParameter, Tolerance.Global.EqualPoint);
        public abstract double GetLength(double fromParameter, double toParameter, double tolerance);

        internal static Point2d[] Filter(IEnumerable<Point2d> candidates, Curve2d a, Curve2d b, Tolerance tol)
        {
            var res = new List<Point2d>();
            foreach (var p in candidates)
                if (a.IsOn(p, tol) && b.IsOn(p, tol) && !res.Exists(q => q.IsEqualTo(p, tol))) res.Add(p);
            return res.ToArray();
        }
    }

    /// <summary>Points PointOnLine + t * (vector given at construction).</summary>
    public abstract class LinearEntity2d : Curve2d
    {
        private protected Point2d point;
        private protected Vector2d vector = Vector2d.XAxis;

        public Point2d PointOnLine => point;
        /// <summary>Unit vector of the line's direction.</summary>
        public Vector2d Direction => vector.GetNormal();

        public override Point2d EvaluatePoint(double parameter) => point + vector * parameter;
        internal override double NearestParameter(Point2d p)
        {
            var t = vector.IsZeroLength() ? 0 : (p - point).DotProduct(vector) / vector.LengthSqrd;
            return Math.Min(EndParameter, Math.Max(StartParameter, t));
        }
        public override double GetLength(double fromParameter, double toParameter, double tolerance) => Math.Abs(toParameter - fromParameter) * vector.Length;

        /// <summary>The intersection point, or an empty array when there is none (or the lines overlap).</summary>
        public Point2d[] IntersectWith(LinearEntity2d line) => IntersectWith(line, Tolerance.Global);
        public Point2d[] IntersectWith(LinearEntity2d line, Tolerance tolerance)
        {
            var den = vector.X * line.vector.Y - vector.Y * line.vector.X;
            if (den == 0 || vector.IsParallelTo(line.vector, tolerance)) return new Point2d[0];
            var d = line.point - point;
            var t = (d.X * line.vector.Y - d.Y * line.vector.X) / den;
            return Filter(new[] { EvaluatePoint(t) }, this, line, tolerance);
        }

    }

    public class Line2d : LinearEntity2d
    {
        public Line2d() { }
        public Line2d(Point2d point, Vector2d vector) { this.point = point; this.vector = vector; }
        public Line2d(Point2d point1, Point2d point2) { point = point1; vector = point2 - point1; }
        internal override double StartParameter => double.NegativeInfinity;
        internal override double EndParameter => double.PositiveInfinity;
    }

    public class Ray2d : LinearEntity2d
    {
        public Ray2d() { }
        public Ray2d(Point2d point, Vector2d vector) { this.point = point; this.vector = vector; }
        internal override double StartParameter => 0;
        internal override double EndParameter => double.PositiveInfinity;
    }

    public class LineSegment2d : LinearEntity2d
    {
        public LineSegment2d() { }
        public LineSegment2d(Point2d point1, Point2d point2) { point = point1; vector = point2 - point1; }
        internal override double StartParameter => 0;
        internal override double EndParameter => 1;
        public override Point2d StartPoint => point;
        public override Point2d EndPoint => point + vector;
        public double Length => vector.Length;
    }

    /// <summary>Points Center + Radius * (ReferenceVector turned by t, clockwise when IsClockWise), t from StartAngle to EndAngle.</summary>
    public class CircularArc2d : Curve2d
    {
        private Point2d center;
        private Vector2d refVec = Vector2d.XAxis;
        private double radius, startAngle, endAngle = 2 * Math.PI;
        private bool clockWise;

        public CircularArc2d() { }
        public CircularArc2d(Point2d center, double radius) { this.center = center; this.radius = radius; }
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            this.center = center; this.radius = radius; clockWise = isClockWise;
            refVec = referenceVector.IsZeroLength() ? Vector2d.XAxis : referenceVector.GetNormal();
            SetAngles(startAngle, endAngle);
        }
        /// <summary>The arc from startPoint to endPoint with the polyline bulge (tangent of a quarter of the included angle, negative: clockwise).</summary>
        public CircularArc2d(Point2d startPoint, Point2d endPoint, double bulge, bool bulgeFlag)
        {
            var chord = endPoint - startPoint;
            if (!bulgeFlag) bulge = 2 * bulge / chord.Length;
            var sweep = 4 * Math.Atan(Math.Abs(bulge));
            radius = chord.Length / (2 * Math.Sin(sweep / 2));
            var mid = startPoint + chord * 0.5;
            var toCenter = chord.GetPerpendicularVector().GetNormal() * (radius * Math.Cos(sweep / 2));
            clockWise = bulge < 0;
            center = clockWise ? mid - toCenter : mid + toCenter;
            // As the host's: the reference vector points at the start, so the angles run from 0 to the sweep.
            refVec = (startPoint - center).GetNormal();
            startAngle = 0; endAngle = sweep;
        }

        public void SetAngles(double startAngle, double endAngle)
        {
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            while (this.endAngle < this.startAngle) this.endAngle += 2 * Math.PI;
        }

        public Point2d Center { get => center; set => center = value; }
        public double Radius { get => radius; set => radius = value; }
        public Vector2d ReferenceVector => refVec;
        public double StartAngle => startAngle;
        public double EndAngle => endAngle;
        public bool IsClockWise => clockWise;
        public override Point2d StartPoint => EvaluatePoint(startAngle);
        public override Point2d EndPoint => EvaluatePoint(endAngle);

        internal override double StartParameter => startAngle;
        internal override double EndParameter => endAngle;
        public override Point2d EvaluatePoint(double parameter) => center + refVec.RotateBy(clockWise ? -parameter : parameter) * radius;
        /// <summary>Angle of the point from the reference vector in the arc's sense, in [StartAngle, StartAngle + 2pi).</summary>
        private double AngleOf(Point2d p)
        {
            var d = p - center;
            var a = Math.Atan2(refVec.X * d.Y - refVec.Y * d.X, refVec.DotProduct(d));
            if (clockWise) a = -a;
            while (a < startAngle) a += 2 * Math.PI;
            while (a >= startAngle + 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }
        internal override double NearestParameter(Point2d point)
        {
            var a = AngleOf(point);
            if (a <= endAngle) return a;
            return EvaluatePoint(startAngle).GetDistanceTo(point) <= EvaluatePoint(endAngle).GetDistanceTo(point) ? startAngle : endAngle;
        }
        public override double GetLength(double fromParameter, double toParameter, double tolerance) => Math.Abs(toParameter - fromParameter) * radius;

        public Point2d[] IntersectWith(LinearEntity2d line) => IntersectWith(line, Tolerance.Global);
        public Point2d[] IntersectWith(LinearEntity2d line, Tolerance tolerance)
        {
            var cand = new List<Point2d>();
            var dir = line.Direction; var p0 = line.PointOnLine;
            var foot = p0 + dir * (center - p0).DotProduct(dir);
            var h = foot.GetDistanceTo(center);
            if (h <= radius + tolerance.EqualPoint)
            {
                var half = Math.Sqrt(Math.Max(0, radius * radius - h * h));
                cand.Add(foot - dir * half);
                if (half > tolerance.EqualPoint) cand.Add(foot + dir * half);
            }
            return Filter(cand, this, line, tolerance);
        }
        public Point2d[] IntersectWith(CircularArc2d arc) => IntersectWith(arc, Tolerance.Global);
        public Point2d[] IntersectWith(CircularArc2d arc, Tolerance tolerance)
        {
            var cand = new List<Point2d>();
            var d = center.GetDistanceTo(arc.center);
            if (d > tolerance.EqualPoint && d <= radius + arc.radius + tolerance.EqualPoint && d >= Math.Abs(radius - arc.radius) - tolerance.EqualPoint)
            {
                var u = (arc.center - center) / d;
                var a = (d * d + radius * radius - arc.radius * arc.radius) / (2 * d);
                var h = Math.Sqrt(Math.Max(0, radius * radius - a * a));
                var m = center + u * a; var w = u.GetPerpendicularVector();
                cand.Add(m + w * h);
                if (h > tolerance.EqualPoint) cand.Add(m - w * h);
            }
            return Filter(cand, this, arc, tolerance);
        }

    }
}
