// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(PlanarEntity plane, Vector2d v)
        {
            plane.GetAxes(out _, out var u, out var w);
            this = u * v.X + w * v.Y;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double LengthSqrd => X * X + Y * Y + Z * Z;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator *(double s, Vector3d a) => a * s;
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public static Vector3d operator *(Matrix3d m, Vector3d v) => v.TransformBy(m);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public Vector3d Negate() => -this;
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public Vector3d GetNormal() => GetNormal(Tolerance.Global);
        public Vector3d GetNormal(Tolerance tol) { var l = Length; return l <= tol.EqualVector ? this : this / l; }

        /// <summary>The host's arbitrary-axis choice: Y x this when this is near the Z axis, otherwise Z x this; of unit length, as the host's.</summary>
        public Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            return (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis.CrossProduct(n) : ZAxis.CrossProduct(n)).GetNormal();
        }

        public double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            var c = CrossProduct(v);
            var a = Math.Atan2(c.Length, DotProduct(v));
            return c.DotProduct(reference) < 0 ? 2 * Math.PI - a : a;
        }

        /// <summary>Angle of the projection into the plane, from the arbitrary axis of the plane's normal, in [0, 2pi).</summary>
        public double AngleOnPlane(PlanarEntity plane)
        {
            var n = plane.Normal;
            var x = n.GetPerpendicularVector().GetNormal();
            var y = n.CrossProduct(x);
            var a = Math.Atan2(DotProduct(y), DotProduct(x));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public Vector2d Convert2d(PlanarEntity plane)
        {
            plane.GetAxes(out _, out var u, out var w);
            return new Vector2d(DotProduct(u) / u.LengthSqrd, DotProduct(w) / w.LengthSqrd);
        }

        public Vector3d TransformBy(Matrix3d m) => new Vector3d(
            m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
            m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
            m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public Vector3d Mirror(Vector3d normalToPlane) { var n = normalToPlane.GetNormal(); return this - n * (2 * DotProduct(n)); }

        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tol) => Length <= tol.EqualVector;
        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol)) return false;
            return GetNormal().CrossProduct(v.GetNormal()).Length <= tol.EqualVector;
        }
        public bool IsCodirectionalTo(Vector3d v) => IsCodirectionalTo(v, Tolerance.Global);
        public bool IsCodirectionalTo(Vector3d v, Tolerance tol) => IsParallelTo(v, tol) && DotProduct(v) > 0;
        public bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);
        public bool IsPerpendicularTo(Vector3d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol)) return false;
            return Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= tol.EqualVector;
        }

        public bool Equals(Vector3d v) => this == v;
        public override bool Equals(object o) => o is Vector3d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Point3d.Format(X, Y, Z);
    }
}
