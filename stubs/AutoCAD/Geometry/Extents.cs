// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices extents, kept with the geometry): not the real host.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An axis-aligned box. A default-constructed one is the point box at the origin, as in the host.</summary>
    public struct Extents3d : IEquatable<Extents3d>
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }

        public bool Equals(Extents3d e) => MinPoint == e.MinPoint && MaxPoint == e.MaxPoint;
        public override bool Equals(object o) => o is Extents3d e && Equals(e);
        public override int GetHashCode() => MinPoint.GetHashCode() ^ (MaxPoint.GetHashCode() * 397);
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public struct Extents2d : IEquatable<Extents2d>
    {
        public Extents2d(Point2d min, Point2d max) { MinPoint = min; MaxPoint = max; }

        public Point2d MinPoint { get; private set; }
        public Point2d MaxPoint { get; private set; }

        public bool Equals(Extents2d e) => MinPoint == e.MinPoint && MaxPoint == e.MaxPoint;
        public override bool Equals(object o) => o is Extents2d e && Equals(e);
        public override int GetHashCode() => MinPoint.GetHashCode() ^ (MaxPoint.GetHashCode() * 397);
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }
}
