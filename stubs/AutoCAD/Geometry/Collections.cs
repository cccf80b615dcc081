// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Point3dCollection : Collection<Point3d>, IDisposable
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] values) { AddRange(values); }
        public new int Add(Point3d value) { base.Add(value); return Count - 1; }
        public void AddRange(IEnumerable<Point3d> values) { foreach (var v in values) Add(v); }
        public void Dispose() { }
    }

    public class Point2dCollection : Collection<Point2d>, IDisposable
    {
        public Point2dCollection() { }
        public Point2dCollection(int capacity) { }
        public Point2dCollection(Point2d[] values) { AddRange(values); }
        public new int Add(Point2d value) { base.Add(value); return Count - 1; }
        public void AddRange(IEnumerable<Point2d> values) { foreach (var v in values) Add(v); }
        public void Dispose() { }
    }

    public class IntegerCollection : Collection<int>, IDisposable
    {
        public IntegerCollection() { }
        public void Dispose() { }
    }
}
