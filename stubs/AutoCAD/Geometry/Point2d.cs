// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public Point2d(double[] xy) : this(xy[0], xy[1]) { }

        public double X { get; }
        public double Y { get; }
        public double this[int i] => i == 0 ? X : Y;
        public static Point2d Origin => new Point2d(0, 0);

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator *(Point2d p, double s) => new Point2d(p.X * s, p.Y * s);
        public static Point2d operator *(double s, Point2d p) => p * s;
        public static Point2d operator /(Point2d p, double s) => new Point2d(p.X / s, p.Y / s);
        public static Point2d operator *(Matrix2d m, Point2d p) => p.TransformBy(m);
        public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);

        public Point2d Add(Vector2d v) => this + v;
        public Point2d Subtract(Vector2d v) => this - v;
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public Vector2d GetAsVector() => new Vector2d(X, Y);
        public double GetDistanceTo(Point2d p) => (p - this).Length;
        public Point2d TransformBy(Matrix2d m) => new Point2d(m[0, 0] * X + m[0, 1] * Y + m[0, 2], m[1, 0] * X + m[1, 1] * Y + m[1, 2]);
        public Point2d RotateBy(double angle, Point2d center) => center + (this - center).RotateBy(angle);

        public bool IsEqualTo(Point2d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point2d p, Tolerance tol) => GetDistanceTo(p) <= tol.EqualPoint;
        public double[] ToArray() => new[] { X, Y };
        public bool Equals(Point2d p) => this == p;
        public override bool Equals(object o) => o is Point2d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => Point3d.Format(X, Y);
    }
}
