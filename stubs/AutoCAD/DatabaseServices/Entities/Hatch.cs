// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags]
    public enum HatchLoopTypes
    {
        Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16, NotClosed = 32, SelfIntersecting = 64,
        TextIsland = 128, Duplicate = 256, IsAnnotative = 512, DoesNotSupportScale = 1024, ForceAnnoAllVisible = 2048, OrientToPaper = 4096, IsAnnotativeBlock = 8192,
    }
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }
        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }

    public class BulgeVertexCollection : Collection<BulgeVertex>, IDisposable
    {
        public BulgeVertexCollection() { }
        public new int Add(BulgeVertex value) { base.Add(value); return Count - 1; }
        public void Dispose() { }
    }

    /// <summary>A hatch boundary loop given as bulge vertices in the hatch's plane (2D, its OCS).</summary>
    public class HatchLoop
    {
        public HatchLoop() : this(HatchLoopTypes.Default) { }
        public HatchLoop(HatchLoopTypes loopType) { LoopType = loopType; }
        public HatchLoopTypes LoopType { get; set; }
        public BulgeVertexCollection Polyline { get; set; } = new BulgeVertexCollection();

        internal HatchLoop Copy()
        {
            var l = new HatchLoop(LoopType);
            foreach (var v in Polyline) l.Polyline.Add(new BulgeVertex(v.Vertex, v.Bulge));
            return l;
        }
    }

    public class Hatch : Entity
    {
        private List<HatchLoop> _loops = new List<HatchLoop>();
        private HatchPatternType _ptype = HatchPatternType.PreDefined;
        private string _pname = "ANSI31";
        private double _angle, _scale = 1, _space = 1, _elevation;
        private bool _double, _assoc;
        private Vector3d _normal = Vector3d.ZAxis;

        public Hatch() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32((int)_ptype); filer.WriteString(_pname); filer.WriteDouble(_angle); filer.WriteDouble(_scale); filer.WriteDouble(_space);
            filer.WriteDouble(_elevation); filer.WriteBoolean(_double); filer.WriteBoolean(_assoc); filer.WriteVector3d(_normal);
            filer.WriteInt32(_loops.Count);
            foreach (var l in _loops)
            {
                filer.WriteInt32((int)l.LoopType); filer.WriteInt32(l.Polyline.Count);
                foreach (var v in l.Polyline) { filer.WritePoint2d(v.Vertex); filer.WriteDouble(v.Bulge); }
            }
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _ptype = (HatchPatternType)filer.ReadInt32(); _pname = filer.ReadString(); _angle = filer.ReadDouble(); _scale = filer.ReadDouble(); _space = filer.ReadDouble();
            _elevation = filer.ReadDouble(); _double = filer.ReadBoolean(); _assoc = filer.ReadBoolean(); _normal = filer.ReadVector3d();
            int n = filer.ReadInt32();
            _loops = new List<HatchLoop>(n);
            for (int i = 0; i < n; i++)
            {
                var l = new HatchLoop((HatchLoopTypes)filer.ReadInt32());
                int k = filer.ReadInt32();
                for (int j = 0; j < k; j++) l.Polyline.Add(new BulgeVertex(filer.ReadPoint2d(), filer.ReadDouble()));
                _loops.Add(l);
            }
            return ErrorStatus.OK;
        }

        public bool IsSolidFill => string.Equals(_pname, "SOLID", StringComparison.OrdinalIgnoreCase);
        public void SetHatchPattern(HatchPatternType patType, string patName) { AssertWriteEnabled(); _ptype = patType; _pname = patName ?? ""; }
        public double PatternAngle { get => _angle; set { AssertWriteEnabled(); _angle = value; } }
        public double PatternScale { get => _scale; set { AssertWriteEnabled(); _scale = value; } }
        public bool Associative { get => _assoc; set { AssertWriteEnabled(); _assoc = value; } }

        public void AppendLoop(HatchLoop loop) { AssertWriteEnabled(); _loops.Add(loop.Copy()); }
        /// <summary>A loop from boundary curves: polylines give their vertices and bulges, circles two half arcs, other curves their end points.</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var loop = new HatchLoop(loopType | HatchLoopTypes.Polyline);
            foreach (ObjectId id in dbObjIds)
            {
                var e = id.GetObject(OpenMode.ForRead);
                if (e is Polyline pl)
                    for (int i = 0; i < pl.NumberOfVertices; i++) loop.Polyline.Add(new BulgeVertex(pl.GetPoint2dAt(i), pl.GetBulgeAt(i)));
                else if (e is Circle c)
                {
                    loop.Polyline.Add(new BulgeVertex(new Point2d(c.Center.X - c.Radius, c.Center.Y), 1));
                    loop.Polyline.Add(new BulgeVertex(new Point2d(c.Center.X + c.Radius, c.Center.Y), 1));
                }
                else if (e is Curve cv)
                {
                    loop.Polyline.Add(new BulgeVertex(new Point2d(cv.StartPoint.X, cv.StartPoint.Y), 0));
                    loop.Polyline.Add(new BulgeVertex(new Point2d(cv.EndPoint.X, cv.EndPoint.Y), 0));
                }
            }
            AppendLoop(loop);
        }

        /// <summary>The stand-in keeps no pattern lines; the loops are the hatch's geometry.</summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }

        private Matrix3d Ocs => Matrix3d.PlaneToWorld(_normal);

        private IEnumerable<List<Seg>> LoopSegs()
        {
            var m = Ocs;
            foreach (var l in _loops)
            {
                var segs = new List<Seg>();
                int n = l.Polyline.Count;
                for (int i = 0; i < n; i++)
                {
                    var a = l.Polyline[i]; var b = l.Polyline[(i + 1) % n];
                    if (i == n - 1 && a.Vertex.IsEqualTo(l.Polyline[0].Vertex)) break;
                    var pa = new Point3d(a.Vertex.X, a.Vertex.Y, _elevation).TransformBy(m);
                    var pb = new Point3d(b.Vertex.X, b.Vertex.Y, _elevation).TransformBy(m);
                    if (pa.IsEqualTo(pb)) continue;
                    segs.Add(Seg.Bulge(pa, pb, a.Bulge, _normal));
                }
                yield return segs;
            }
        }

        internal override IEnumerable<Seg> Pieces() => LoopSegs().SelectMany(s => s);
        internal override Plane PlainPlane() => new Plane(Point3d.Origin + _normal * _elevation, _normal);

        /// <summary>Area of the outer loops less the inner ones (loops flagged External/Outermost count positive,
        /// the rest alternate by nesting order: first loop positive).</summary>
        public double Area
        {
            get
            {
                double total = 0; int i = 0;
                foreach (var segs in LoopSegs())
                {
                    double a = 0; if (segs.Count == 0) { i++; continue; }
                    var o = segs[0].A;
                    foreach (var s in segs)
                    {
                        a += 0.5 * (s.A - o).CrossProduct(s.B - o).DotProduct(_normal);
                        if (s.IsArc) { double th = s.Sweep * Math.Sign(s.N.DotProduct(_normal)); a += 0.5 * s.R * s.R * (th - Math.Sin(th)); }
                    }
                    var type = _loops[i].LoopType;
                    bool outer = i == 0 || (type & (HatchLoopTypes.External | HatchLoopTypes.Outermost)) != 0;
                    total += outer ? Math.Abs(a) : -Math.Abs(a);
                    i++;
                }
                return Math.Abs(total);
            }
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var ocs = Ocs;
            var wcsLoops = _loops.Select(l => l.Polyline.Select(v => new Point3d(v.Vertex.X, v.Vertex.Y, _elevation).TransformBy(ocs).TransformBy(m)).ToList()).ToList();
            var x = ocs.CoordinateSystem3d.Xaxis.RotateBy(_angle, _normal).TransformBy(m);
            var n = _normal.TransformBy(m);
            if (!n.IsZeroLength()) _normal = n.GetNormal();
            bool mirror = m.GetDeterminant() < 0;
            _scale *= _normal.GetPerpendicularVector().TransformBy(m).Length;
            var inv = Ocs.Inverse();
            for (int i = 0; i < _loops.Count; i++)
            {
                var l = _loops[i];
                for (int j = 0; j < l.Polyline.Count; j++)
                {
                    var q = wcsLoops[i][j].TransformBy(inv);
                    _elevation = q.Z;
                    l.Polyline[j] = new BulgeVertex(new Point2d(q.X, q.Y), mirror ? -l.Polyline[j].Bulge : l.Polyline[j].Bulge);
                }
            }
            if (!x.IsZeroLength()) _angle = Ocs.CoordinateSystem3d.Xaxis.GetAngleTo(x, _normal);
        }

        internal override List<Point3d> GripPointList()
        {
            var pts = ExtentPoints().ToList();
            if (pts.Count == 0) return new List<Point3d>();
            var e = new Extents3d(pts[0], pts[0]);
            foreach (var p in pts) e.AddPoint(p);
            return new List<Point3d> { e.MinPoint + (e.MaxPoint - e.MinPoint) / 2 };
        }

        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last) => Enumerable.Empty<Point3d>();

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Hatch pattern ").Append(_pname).Append('\n');
            sb.Append("                  Hatch scale ").Append(Line.F(_scale)).Append('\n');
            sb.Append("                  Hatch angle ").Append(Line.F(_angle * 180 / Math.PI)).Append('\n');
            sb.Append("                  Loops ").Append(_loops.Count).Append('\n');
            sb.Append("                  Area ").Append(Line.F(Area)).Append('\n');
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var ft = wd.SubEntityTraits.FillType;
            if (IsSolidFill) wd.SubEntityTraits.FillType = FillType.FillAlways;
            foreach (var segs in LoopSegs())
            {
                var pts = new Point3dCollection();
                foreach (var s in segs)
                {
                    if (pts.Count == 0) pts.Add(s.A);
                    int k = s.IsArc ? Math.Max(2, (int)Math.Ceiling(Math.Abs(s.Sweep) / (Math.PI / 16))) : 1;
                    for (int j = 1; j <= k; j++) pts.Add(s.PointAt((double)j / k));
                }
                if (pts.Count > 2) wd.Geometry.Polygon(pts);
            }
            wd.SubEntityTraits.FillType = ft;
            return true;
        }

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            foreach (var segs in LoopSegs())
            {
                if (segs.Count == 0) continue;
                var pl = Polyline.FromSegs(segs, _normal, true);
                pl.SetPropertiesFrom(this);
                entitySet.Add(pl);
            }
        }
    }

    /// <summary>A wipeout: a frame given in its plane; its image space is one pixel, with the clip boundary in pixel
    /// coordinates (origin at the image center, y down) and PixelToModelTransform mapping them to the drawing.</summary>
    public class Wipeout : Entity
    {
        private Point3d _origin;
        private Vector3d _u = Vector3d.XAxis, _v = Vector3d.YAxis;
        private List<Point2d> _clip = new List<Point2d>();
        private bool _frame = true;

        public Wipeout() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_origin); filer.WriteVector3d(_u); filer.WriteVector3d(_v); filer.WriteBoolean(_frame);
            filer.WriteInt32(_clip.Count); foreach (var p in _clip) filer.WritePoint2d(p);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _origin = filer.ReadPoint3d(); _u = filer.ReadVector3d(); _v = filer.ReadVector3d(); _frame = filer.ReadBoolean();
            int n = filer.ReadInt32(); _clip = new List<Point2d>(n); for (int i = 0; i < n; i++) _clip.Add(filer.ReadPoint2d());
            return ErrorStatus.OK;
        }

        /// <summary>Sets the frame from points in the plane of the normal through the origin (its arbitrary-axis axes).</summary>
        public void SetFrom(Point2dCollection points, Vector3d normal)
        {
            if (points == null || points.Count < 2) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            AssertWriteEnabled();
            var m = Matrix3d.PlaneToWorld(normal);
            double x0 = points.Min(p => p.X), y0 = points.Min(p => p.Y), x1 = points.Max(p => p.X), y1 = points.Max(p => p.Y);
            double w = x1 - x0, h = y1 - y0;
            if (w <= 0) w = 1; if (h <= 0) h = 1;
            var cs = m.CoordinateSystem3d;
            _origin = new Point3d(x0, y0, 0).TransformBy(m);
            _u = cs.Xaxis * w; _v = cs.Yaxis * h;
            _clip = points.Select(p => new Point2d((p.X - x0) / w - 0.5, 0.5 - (p.Y - y0) / h)).ToList();
            if (!_clip[0].IsEqualTo(_clip[_clip.Count - 1])) _clip.Add(_clip[0]);
        }

        public CoordinateSystem3d Orientation
        {
            get => new CoordinateSystem3d(_origin, _u, _v);
            set { AssertWriteEnabled(); _origin = value.Origin; _u = value.Xaxis; _v = value.Yaxis; }
        }

        public Point2dCollection GetClipBoundary() => new Point2dCollection(_clip.ToArray());

        public Matrix3d PixelToModelTransform
        {
            get
            {
                var n = _u.CrossProduct(_v).GetNormal();
                var t = _origin + _u * 0.5 + _v * 0.5;
                return new Matrix3d(new[] { _u.X, -_v.X, n.X, t.X, _u.Y, -_v.Y, n.Y, t.Y, _u.Z, -_v.Z, n.Z, t.Z, 0, 0, 0, 1.0 });
            }
        }

        private List<Point3d> Corners() => _clip.Select(p => new Point3d(p.X, p.Y, 0).TransformBy(PixelToModelTransform)).ToList();

        internal override IEnumerable<Seg> Pieces()
        {
            var c = Corners();
            for (int i = 0; i + 1 < c.Count; i++) yield return Seg.Line(c[i], c[i + 1]);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Corners();
        internal override Plane PlainPlane() => new Plane(_origin, _u.CrossProduct(_v).GetNormal());
        internal override void SubTransformBy(Matrix3d m) { _origin = _origin.TransformBy(m); _u = _u.TransformBy(m); _v = _v.TransformBy(m); }
        internal override List<Point3d> GripPointList() { var c = Corners(); if (c.Count > 1 && c[0].IsEqualTo(c[c.Count - 1])) c.RemoveAt(c.Count - 1); return c; }
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            var c = GripPointList();
            foreach (int i in idx) c[i] += offset;
            var n = _u.CrossProduct(_v).GetNormal();
            var inv = Matrix3d.PlaneToWorld(n).Inverse();
            var pts = new Point2dCollection(c.Select(p => { var q = p.TransformBy(inv); return new Point2d(q.X, q.Y); }).ToArray());
            SetFrom(pts, n);
        }
        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var c = Corners();
            var ft = wd.SubEntityTraits.FillType;
            wd.SubEntityTraits.FillType = FillType.FillAlways;
            if (c.Count > 2) wd.Geometry.Polygon(new Point3dCollection(c.ToArray()));
            wd.SubEntityTraits.FillType = ft;
            if (_frame && c.Count > 1) wd.Geometry.Polyline(new Point3dCollection(c.ToArray()), _u.CrossProduct(_v).GetNormal(), IntPtr.Zero);
            return true;
        }
        internal override void SubExplode(DBObjectCollection entitySet)
        {
            var c = Corners();
            for (int i = 0; i + 1 < c.Count; i++) { var l = new Line(c[i], c[i + 1]); l.SetPropertiesFrom(this); entitySet.Add(l); }
        }
    }

    /// <summary>A filled triangle or quadrilateral (points 0,1,3,2 go round).</summary>
    public class Solid : Entity
    {
        private Point3d[] _p = new Point3d[4];
        private Vector3d _normal = Vector3d.ZAxis;
        private double _thickness;

        public Solid() { }
        public Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3) : this(pointer1, pointer2, pointer3, pointer3) { }
        public Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4) { _p = new[] { pointer1, pointer2, pointer3, pointer4 }; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            foreach (var p in _p) filer.WritePoint3d(p);
            filer.WriteVector3d(_normal); filer.WriteDouble(_thickness);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _p = new Point3d[4]; for (int i = 0; i < 4; i++) _p[i] = filer.ReadPoint3d();
            _normal = filer.ReadVector3d(); _thickness = filer.ReadDouble();
            return ErrorStatus.OK;
        }

        public void SetPointAt(short index, Point3d point) { if (index < 0 || index > 3) throw new Runtime.Exception(ErrorStatus.InvalidIndex); AssertWriteEnabled(); _p[index] = point; }
        public Vector3d Normal { get => _normal; set { AssertWriteEnabled(); _normal = value.GetNormal(); } }

        private Point3d[] Ring => new[] { _p[0], _p[1], _p[3], _p[2] };
        internal override IEnumerable<Seg> Pieces() { var r = Ring; for (int i = 0; i < 4; i++) if (!r[i].IsEqualTo(r[(i + 1) % 4])) yield return Seg.Line(r[i], r[(i + 1) % 4]); }
        internal override IEnumerable<Point3d> ExtentPoints() => _p;
        internal override Plane PlainPlane() => new Plane(_p[0], _normal);
        internal override void SubTransformBy(Matrix3d m)
        {
            for (int i = 0; i < 4; i++) _p[i] = _p[i].TransformBy(m);
            var n = _normal.TransformBy(m); if (!n.IsZeroLength()) _normal = n.GetNormal();
        }
        internal override List<Point3d> GripPointList() => _p.ToList();
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset) { foreach (int i in idx) _p[i] += offset; }
        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var ft = wd.SubEntityTraits.FillType;
            wd.SubEntityTraits.FillType = FillType.FillAlways;
            wd.Geometry.Polygon(new Point3dCollection(Ring));
            wd.SubEntityTraits.FillType = ft;
            return true;
        }
    }
}
