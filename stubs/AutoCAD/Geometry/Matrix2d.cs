// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>3x3 affine matrix of the plane, row-major (translation in column 2).</summary>
    public struct Matrix2d
    {
        private readonly double[] m;

        public Matrix2d(double[] data)
        {
            if (data == null || data.Length != 9) throw new ArgumentException("9 elements expected", nameof(data));
            m = (double[])data.Clone();
        }

        public double this[int row, int column] => m == null ? 0 : m[row * 3 + column];

        public double GetDeterminant() =>
            this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
            - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0])
            + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);

        public double[] ToArray() { var r = new double[9]; if (m != null) Array.Copy(m, r, 9); return r; }
        public override string ToString() => Point3d.Format(ToArray());
    }
}
