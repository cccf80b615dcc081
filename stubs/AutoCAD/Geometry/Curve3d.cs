// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A parametric curve on the interval [StartParameter, EndParameter] (infinite ends for unbounded lines).</summary>
    public abstract class Curve3d : Entity3d
    {
        internal abstract double StartParameter { get; }
        internal abstract double EndParameter { get; }
        public abstract Point3d EvaluatePoint(double parameter);
        internal abstract Vector3d DerivativeAt(double parameter);
        /// <summary>Parameter of the point of the curve nearest to the given point.</summary>
        internal abstract double NearestParameter(Point3d point);

        public virtual Point3d StartPoint => EvaluatePoint(double.IsInfinity(StartParameter) ? 0 : StartParameter);
        public virtual Point3d EndPoint => EvaluatePoint(double.IsInfinity(EndParameter) ? 1 : EndParameter);

        public double GetParameterOf(Point3d point) => NearestParameter(point);
        public PointOnCurve3d GetClosestPointTo(Point3d point) => new PointOnCurve3d(this, NearestParameter(point));
        public double GetDistanceTo(Point3d point) => EvaluatePoint(NearestParameter(point)).DistanceTo(point);
        public override bool IsOn(Point3d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        public abstract double GetLength(double fromParameter, double toParameter, double tolerance);

        /// <summary>The tangent line at the curve point nearest to the given point.</summary>
        public Line3d GetTangent(Point3d point) => GetTangent(NearestParameter(point));
        public Line3d GetTangent(double parameter) => new Line3d(EvaluatePoint(parameter), DerivativeAt(parameter).GetNormal());

        internal static Point3d[] Filter(IEnumerable<Point3d> candidates, Curve3d a, Curve3d b, Tolerance tol)
        {
            var res = new List<Point3d>();
            foreach (var p in candidates)
                if (a.IsOn(p, tol) && b.IsOn(p, tol) && !res.Exists(q => q.IsEqualTo(p, tol))) res.Add(p);
            return res.ToArray();
        }
    }

    /// <summary>Points PointOnLine + t * (vector given at construction).</summary>
    public abstract class LinearEntity3d : Curve3d
    {
        private protected Point3d point;
        private protected Vector3d vector = Vector3d.XAxis;

        public Point3d PointOnLine => point;
        /// <summary>Unit vector of the line's direction.</summary>
        public Vector3d Direction => vector.GetNormal();

        public override Point3d EvaluatePoint(double parameter) => point + vector * parameter;
        internal override Vector3d DerivativeAt(double parameter) => vector;
        internal override double NearestParameter(Point3d p)
        {
            var t = vector.IsZeroLength() ? 0 : (p - point).DotProduct(vector) / vector.LengthSqrd;
            return Math.Min(EndParameter, Math.Max(StartParameter, t));
        }
        public override double GetLength(double fromParameter, double toParameter, double tolerance) => Math.Abs(toParameter - fromParameter) * vector.Length;

        /// <summary>The intersection point, or an empty array when there is none (or the lines overlap).</summary>
        public Point3d[] IntersectWith(LinearEntity3d line) => IntersectWith(line, Tolerance.Global);
        public Point3d[] IntersectWith(LinearEntity3d line, Tolerance tolerance)
        {
            var w = vector.CrossProduct(line.vector);
            if (w.IsZeroLength() || vector.IsParallelTo(line.vector, tolerance)) return new Point3d[0];
            var d = line.point - point;
            var t = d.CrossProduct(line.vector).DotProduct(w) / w.LengthSqrd;
            var s = d.CrossProduct(vector).DotProduct(w) / w.LengthSqrd;
            Point3d p = EvaluatePoint(t), q = line.EvaluatePoint(s);
            if (!p.IsEqualTo(q, tolerance)) return new Point3d[0];
            return Filter(new[] { p }, this, line, tolerance);
        }
        public Point3d[] IntersectWith(PlanarEntity plane) => IntersectWith(plane, Tolerance.Global);
        public Point3d[] IntersectWith(PlanarEntity plane, Tolerance tolerance)
        {
            var n = plane.Normal;
            var dn = vector.DotProduct(n);
            if (Math.Abs(dn) <= tolerance.EqualVector * vector.Length) return new Point3d[0];
            var p = EvaluatePoint((plane.PointOnPlane - point).DotProduct(n) / dn);
            return IsOn(p, tolerance) ? new[] { p } : new Point3d[0];
        }

    }

    public class Line3d : LinearEntity3d
    {
        public Line3d() { }
        public Line3d(Point3d point, Vector3d vector) { this.point = point; this.vector = vector; }
        public Line3d(Point3d point1, Point3d point2) { point = point1; vector = point2 - point1; }
        internal override double StartParameter => double.NegativeInfinity;
        internal override double EndParameter => double.PositiveInfinity;
    }

    public class Ray3d : LinearEntity3d
    {
        public Ray3d() { }
        public Ray3d(Point3d point1, Point3d point2) { point = point1; vector = point2 - point1; }
        internal override double StartParameter => 0;
        internal override double EndParameter => double.PositiveInfinity;
    }

    public class LineSegment3d : LinearEntity3d
    {
        public LineSegment3d() { }
        public LineSegment3d(Point3d point1, Point3d point2) { point = point1; vector = point2 - point1; }
        public LineSegment3d(Point3d point, Vector3d vector) { this.point = point; this.vector = vector; }
        internal override double StartParameter => 0;
        internal override double EndParameter => 1;
        public override Point3d StartPoint => point;
        public override Point3d EndPoint => point + vector;
        public Point3d MidPoint => point + vector * 0.5;
        public double Length => vector.Length;
        /// <summary>(1 - blend) * StartPoint + blend * EndPoint.</summary>
        public Point3d BaryComb(double blendCoefficient) => point + vector * blendCoefficient;
    }
}
