// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Scale3d : IEquatable<Scale3d>
    {
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Scale3d operator *(Scale3d s, double f) => new Scale3d(s.X * f, s.Y * f, s.Z * f);
        public bool Equals(Scale3d s) => X == s.X && Y == s.Y && Z == s.Z;
        public override bool Equals(object o) => o is Scale3d s && Equals(s);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Point3d.Format(X, Y, Z);
    }
}
