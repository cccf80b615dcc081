// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>4x4 affine matrix, row-major, acting on column vectors (translation in column 3).</summary>
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        private readonly double[] m; // null: the zero matrix of a default-constructed struct

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("16 elements expected", nameof(data));
            m = (double[])data.Clone();
        }

        public double this[int row, int column] => m == null ? 0 : m[row * 4 + column];
        public double get_ElementAt(int row, int column) => this[row, column];

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        private static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) => new Matrix3d(new[] {
            x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1.0 });

        public static Matrix3d Displacement(Vector3d v) => FromAxes(new Point3d(v.X, v.Y, v.Z), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        public static Matrix3d Scaling(double s, Point3d center) =>
            FromAxes(center - (center.GetAsVector() * s), Vector3d.XAxis * s, Vector3d.YAxis * s, Vector3d.ZAxis * s);
        /// <summary>Counter-clockwise rotation (right-hand rule) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var a = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new double[] {
                t * a.X * a.X + c, t * a.X * a.Y - s * a.Z, t * a.X * a.Z + s * a.Y, 0,
                t * a.X * a.Y + s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z - s * a.X, 0,
                t * a.X * a.Z - s * a.Y, t * a.Y * a.Z + s * a.X, t * a.Z * a.Z + c, 0,
                0, 0, 0, 1 };
            var rot = new Matrix3d(r);
            var d = center - center.TransformBy(rot);
            r[3] = d.X; r[7] = d.Y; r[11] = d.Z;
            return new Matrix3d(r);
        }

        /// <summary>Maps the 'from' coordinate system onto the 'to' coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            FromAxes(toOrigin, toXAxis, toYAxis, toZAxis) * FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        /// <summary>From the coordinate system of a plane through the origin (arbitrary axis algorithm) to the world.</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var z = normal.GetNormal(); var x = z.GetPerpendicularVector().GetNormal();
            return FromAxes(Point3d.Origin, x, z.CrossProduct(x), z);
        }
        public static Matrix3d PlaneToWorld(PlanarEntity plane)
        {
            plane.GetAxes(out var o, out var u, out var v);
            return FromAxes(o, u, v, plane.Normal);
        }
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;
        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;


        public double GetDeterminant()
        {
            var a = ToArray(); double det = 1;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (a[p * 4 + c] == 0) return 0;
                if (p != c) { det = -det; for (int k = 0; k < 4; k++) { var t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t; } }
                det *= a[c * 4 + c];
                for (int r = c + 1; r < 4; r++)
                {
                    var f = a[r * 4 + c] / a[c * 4 + c];
                    for (int k = c; k < 4; k++) a[r * 4 + k] -= f * a[c * 4 + k];
                }
            }
            return det;
        }

        /// <summary>Gauss-Jordan inverse; a singular matrix gives itself back unchanged, as the host does.</summary>
        public Matrix3d Inverse()
        {
            var a = ToArray(); var b = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) return this;
                for (int k = 0; k < 4; k++)
                {
                    (a[c * 4 + k], a[p * 4 + k]) = (a[p * 4 + k], a[c * 4 + k]);
                    (b[c * 4 + k], b[p * 4 + k]) = (b[p * 4 + k], b[c * 4 + k]);
                }
                var d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; b[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    var f = a[r * 4 + c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; b[r * 4 + k] -= f * b[c * 4 + k]; }
                }
            }
            return new Matrix3d(b);
        }

        /// <summary>The largest scale factor of the three axes.</summary>
        public double GetScale()
        {
            var cs = CoordinateSystem3d;
            return Math.Max(cs.Xaxis.Length, Math.Max(cs.Yaxis.Length, cs.Zaxis.Length));
        }

        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
            new Vector3d(this[0, 0], this[1, 0], this[2, 0]), new Vector3d(this[0, 1], this[1, 1], this[2, 1]), new Vector3d(this[0, 2], this[1, 2], this[2, 2]));

        public double[] ToArray() { var r = new double[16]; if (m != null) Array.Copy(m, r, 16); return r; }
        public bool Equals(Matrix3d o) { for (int i = 0; i < 16; i++) if (this[i / 4, i % 4] != o[i / 4, i % 4]) return false; return true; }
        public override bool Equals(object o) => o is Matrix3d x && Equals(x);
        public override int GetHashCode() { int h = 17; for (int i = 0; i < 16; i++) h = h * 31 + this[i / 4, i % 4].GetHashCode(); return h; }
        public override string ToString()
        {
            var rows = new string[4];
            for (int i = 0; i < 4; i++) rows[i] = Point3d.Format(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
            return "(" + string.Join(",", rows) + ")";
        }
    }
}
