// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A plane given by an origin and two axes; the normal is their cross product.</summary>
    public abstract class PlanarEntity : Surface
    {
        private protected Point3d origin = Point3d.Origin;
        private protected Vector3d uAxis = Vector3d.XAxis, vAxis = Vector3d.YAxis, normal = Vector3d.ZAxis;

        internal void GetAxes(out Point3d o, out Vector3d u, out Vector3d v) { o = origin; u = uAxis; v = vAxis; }

        /// <summary>Axes from the normal with the host's arbitrary axis algorithm.</summary>
        private protected void SetFromNormal(Point3d o, Vector3d n)
        {
            origin = o; normal = n.GetNormal();
            uAxis = normal.GetPerpendicularVector().GetNormal();
            vAxis = normal.CrossProduct(uAxis);
        }
        private protected void SetFromAxes(Point3d o, Vector3d u, Vector3d v)
        {
            origin = o; uAxis = u; vAxis = v; normal = u.CrossProduct(v).GetNormal();
        }

        public Vector3d Normal => normal;
        public Point3d PointOnPlane => origin;
        public CoordinateSystem3d GetCoordinateSystem() => new CoordinateSystem3d(origin, uAxis, vAxis, normal);

        public double GetSignedDistanceTo(Point3d point) => (point - origin).DotProduct(normal);
        public double DistanceTo(Point3d point) => Math.Abs(GetSignedDistanceTo(point));
        public Point3d ClosestPointTo(Point3d point) => point - normal * GetSignedDistanceTo(point);
        public override bool IsOn(Point3d point, Tolerance tolerance) => DistanceTo(point) <= tolerance.EqualPoint;

        public bool IsParallelTo(PlanarEntity plane, Tolerance tolerance) => normal.IsParallelTo(plane.normal, tolerance);
        public bool IsCoplanarTo(PlanarEntity plane) => IsCoplanarTo(plane, Tolerance.Global);
        public bool IsCoplanarTo(PlanarEntity plane, Tolerance tolerance) =>
            IsParallelTo(plane, tolerance) && plane.IsOn(origin, tolerance);

        public override string ToString() => "(" + origin + "," + normal + ")";
    }

    public class Plane : PlanarEntity
    {
        /// <summary>The XY plane of the world.</summary>
        public Plane() { }
        public Plane(Point3d origin, Vector3d normal) => SetFromNormal(origin, normal);
        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) => SetFromAxes(origin, uAxis, vAxis);

        public Line3d IntersectWith(Plane plane, Tolerance tolerance)
        {
            var dir = normal.CrossProduct(plane.normal);
            if (dir.IsZeroLength(tolerance) || IsParallelTo(plane, tolerance)) return null;
            // the point of both planes closest to this plane's origin
            var inPlane = normal.CrossProduct(dir);
            var hit = new Line3d(origin, inPlane).IntersectWith(plane, tolerance);
            return hit.Length == 0 ? null : new Line3d(hit[0], dir.GetNormal());
        }
    }
}
