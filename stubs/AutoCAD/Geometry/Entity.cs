// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Entity3d : Autodesk.AutoCAD.Runtime.DisposableWrapper, ICloneable
    {
        public bool IsOn(Point3d point) => IsOn(point, Tolerance.Global);
        public abstract bool IsOn(Point3d point, Tolerance tolerance);
        public virtual object Clone() => MemberwiseClone();
    }

    public abstract class Entity2d : Autodesk.AutoCAD.Runtime.DisposableWrapper, ICloneable
    {
        public abstract bool IsOn(Point2d point, Tolerance tolerance);
        public virtual object Clone() => MemberwiseClone();
    }

    public abstract class Surface : Entity3d { }

    public abstract class PointEntity3d : Entity3d
    {
        public abstract Point3d Point { get; }
    }

    public class PointOnCurve3d : PointEntity3d
    {
        public PointOnCurve3d(Curve3d curve, double parameter) { Curve = curve; Parameter = parameter; }
        public Curve3d Curve { get; private set; }
        public double Parameter { get; private set; }
        public override Point3d Point => Curve.EvaluatePoint(Parameter);
        public override bool IsOn(Point3d point, Tolerance tolerance) => Point.IsEqualTo(point, tolerance);
    }

    public class PointOnCurve2d : Entity2d
    {
        public PointOnCurve2d(Curve2d curve, double parameter) { Curve = curve; Parameter = parameter; }
        public Curve2d Curve { get; private set; }
        public double Parameter { get; private set; }
        public Point2d Point => Curve.EvaluatePoint(Parameter);
        public override bool IsOn(Point2d point, Tolerance tolerance) => Point.IsEqualTo(point, tolerance);
    }
}
