// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector2d : IEquatable<Vector2d>
    {
        public Vector2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }
        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y);
        public double LengthSqrd => X * X + Y * Y;
        /// <summary>Angle from the X axis, in [0, 2pi).</summary>
        public double Angle { get { var a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; } }

        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static Vector2d operator *(Vector2d a, double s) => new Vector2d(a.X * s, a.Y * s);
        public static Vector2d operator /(Vector2d a, double s) => new Vector2d(a.X / s, a.Y / s);
        public static bool operator ==(Vector2d a, Vector2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);

        public Vector2d Negate() => -this;
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public Vector2d GetNormal() => GetNormal(Tolerance.Global);
        public Vector2d GetNormal(Tolerance tol) { var l = Length; return l <= tol.EqualVector ? this : this / l; }
        /// <summary>This vector turned a quarter turn counter-clockwise.</summary>
        public Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);
        public double GetAngleTo(Vector2d v) => Math.Abs(Math.Atan2(X * v.Y - Y * v.X, DotProduct(v)));
        public Vector2d RotateBy(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Vector2d(X * c - Y * s, X * s + Y * c);
        }

        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tol) => Length <= tol.EqualVector;
        public bool IsParallelTo(Vector2d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol)) return false;
            var a = GetNormal(); var b = v.GetNormal();
            return Math.Abs(a.X * b.Y - a.Y * b.X) <= tol.EqualVector;
        }
        public bool IsCodirectionalTo(Vector2d v) => IsCodirectionalTo(v, Tolerance.Global);
        public bool IsCodirectionalTo(Vector2d v, Tolerance tol) => IsParallelTo(v, tol) && DotProduct(v) > 0;

        public bool Equals(Vector2d v) => this == v;
        public override bool Equals(object o) => o is Vector2d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => Point3d.Format(X, Y);
    }
}
