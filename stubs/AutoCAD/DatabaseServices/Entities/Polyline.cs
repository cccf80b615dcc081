// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    /// <summary>Lightweight polyline: 2D vertices in its plane (OCS of Normal, at Elevation), with bulges and widths.</summary>
    public class Polyline : Curve
    {
        private struct Vtx { public Point2d P; public double Bulge, W0, W1; }

        private List<Vtx> _v = new List<Vtx>();
        private bool _closed, _plinegen;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _elevation, _thickness;

        public Polyline() { }
        public Polyline(int vertices) { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteBoolean(_closed); filer.WriteBoolean(_plinegen); filer.WriteVector3d(_normal); filer.WriteDouble(_elevation); filer.WriteDouble(_thickness);
            filer.WriteInt32(_v.Count);
            foreach (var v in _v) { filer.WritePoint2d(v.P); filer.WriteDouble(v.Bulge); filer.WriteDouble(v.W0); filer.WriteDouble(v.W1); }
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _closed = filer.ReadBoolean(); _plinegen = filer.ReadBoolean(); _normal = filer.ReadVector3d(); _elevation = filer.ReadDouble(); _thickness = filer.ReadDouble();
            int n = filer.ReadInt32();
            _v = new List<Vtx>(n);
            for (int i = 0; i < n; i++) _v.Add(new Vtx { P = filer.ReadPoint2d(), Bulge = filer.ReadDouble(), W0 = filer.ReadDouble(), W1 = filer.ReadDouble() });
            return ErrorStatus.OK;
        }

        #region Properties
        public int NumberOfVertices => _v.Count;
        public new bool Closed { get => _closed; set { AssertWriteEnabled(); _closed = value; } }
        public Vector3d Normal
        {
            get => _normal;
            set { AssertWriteEnabled(); _normal = value.GetNormal(); }
        }
        public double Elevation { get => _elevation; set { AssertWriteEnabled(); _elevation = value; } }
        public double Length => PieceList().Sum(s => s.Length);
        public bool HasBulges => _v.Any(v => v.Bulge != 0);
        public bool IsOnlyLines => !HasBulges;

        /// <summary>The common width of all segments (0 when they differ); setting it sets every width.</summary>
        public double ConstantWidth
        {
            get
            {
                if (_v.Count == 0) return 0;
                double w = _v[0].W0;
                return _v.All(v => v.W0 == w && v.W1 == w) ? w : 0;
            }
            set
            {
                AssertWriteEnabled();
                for (int i = 0; i < _v.Count; i++) { var v = _v[i]; v.W0 = v.W1 = value; _v[i] = v; }
            }
        }
        #endregion

        #region Vertices
        private Matrix3d Ocs => Matrix3d.PlaneToWorld(_normal);
        private Point3d ToWcs(Point2d p) => new Point3d(p.X, p.Y, _elevation).TransformBy(Ocs);

        private void Check(int index, int count)
        {
            if (index < 0 || index >= count) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > _v.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            AssertWriteEnabled();
            _v.Insert(index, new Vtx { P = pt, Bulge = bulge, W0 = startWidth, W1 = endWidth });
        }

        public void RemoveVertexAt(int index)
        {
            Check(index, _v.Count);
            AssertWriteEnabled();
            _v.RemoveAt(index);
        }

        public Point2d GetPoint2dAt(int index) { Check(index, _v.Count); return _v[index].P; }
        public Point3d GetPoint3dAt(int value) { Check(value, _v.Count); return ToWcs(_v[value].P); }
        public double GetBulgeAt(int index) { Check(index, _v.Count); return _v[index].Bulge; }
        public double GetStartWidthAt(int index) { Check(index, _v.Count); return _v[index].W0; }

        private void Set(int index, Func<Vtx, Vtx> f) { Check(index, _v.Count); AssertWriteEnabled(); _v[index] = f(_v[index]); }
        public void SetPointAt(int index, Point2d pt) => Set(index, v => { v.P = pt; return v; });
        public void SetBulgeAt(int index, double bulge) => Set(index, v => { v.Bulge = bulge; return v; });
        public void SetStartWidthAt(int index, double startWidth) => Set(index, v => { v.W0 = startWidth; return v; });

        #endregion

        #region Segments
        private int SegmentCount => _v.Count < 2 ? 0 : (_closed ? _v.Count : _v.Count - 1);

        private Seg? SegAt(int i)
        {
            if (i < 0 || i >= _v.Count) return null;
            if (i == _v.Count - 1 && !_closed) return null;
            if (_v.Count < 2) return null;
            var a = ToWcs(_v[i].P); var b = ToWcs(_v[(i + 1) % _v.Count].P);
            return Seg.Bulge(a, b, _v[i].Bulge, _normal);
        }

        public SegmentType GetSegmentType(int index)
        {
            if (index < 0 || index >= _v.Count) return SegmentType.Empty;
            if (_v.Count == 1) return SegmentType.Point;
            if (index == _v.Count - 1 && !_closed) return SegmentType.Empty;
            var a = _v[index].P; var b = _v[(index + 1) % _v.Count].P;
            if (a.IsEqualTo(b)) return SegmentType.Coincident;
            return _v[index].Bulge != 0 ? SegmentType.Arc : SegmentType.Line;
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Line && GetSegmentType(index) != SegmentType.Coincident) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            var s = SegAt(index).Value;
            return new LineSegment3d(s.A, s.B);
        }

        public LineSegment2d GetLineSegment2dAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Line && GetSegmentType(index) != SegmentType.Coincident) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return new LineSegment2d(_v[index].P, _v[(index + 1) % _v.Count].P);
        }

        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            var s = SegAt(index).Value;
            return new CircularArc3d(s.A, s.PointAt(0.5), s.B);
        }

        public CircularArc2d GetArcSegment2dAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return new CircularArc2d(_v[index].P, _v[(index + 1) % _v.Count].P, _v[index].Bulge, false);
        }

        internal override IEnumerable<Seg> Pieces()
        {
            int n = SegmentCount;
            for (int i = 0; i < n; i++) yield return SegAt(i).Value;
        }

        internal override Point3d PlainStart() => _v.Count > 0 ? ToWcs(_v[0].P) : Point3d.Origin;
        public override double EndParam => SegmentCount;
        internal override IEnumerable<Point3d> ExtentPoints() => _v.Count == 1 ? new[] { ToWcs(_v[0].P) } : base.ExtentPoints();
        internal override Plane PlainPlane() => new Plane(Point3d.Origin + _normal * _elevation, _normal);
        #endregion

        /// <summary>A polyline through the given pieces (in the plane of normal).</summary>
        internal static Polyline FromSegs(List<Seg> segs, Vector3d normal, bool closed)
        {
            var pl = new Polyline { _normal = normal.GetNormal(), _closed = closed };
            var m = Matrix3d.PlaneToWorld(pl._normal).Inverse();
            if (segs.Count > 0) pl._elevation = segs[0].A.TransformBy(m).Z;
            Func<Point3d, Point2d> p2 = p => { var q = p.TransformBy(m); return new Point2d(q.X, q.Y); };
            foreach (var s in segs)
                pl._v.Add(new Vtx { P = p2(s.A), Bulge = s.IsArc ? Math.Tan(s.Sweep / 4) * Math.Sign(s.N.DotProduct(pl._normal)) : 0 });
            if (!closed && segs.Count > 0) pl._v.Add(new Vtx { P = p2(segs[segs.Count - 1].B) });
            return pl;
        }

        internal static Polyline FromPoints(Point3d[] pts, Vector3d normal, bool closed, Entity props)
        {
            var segs = new List<Seg>();
            for (int i = 0; i + 1 < pts.Length; i++) segs.Add(Seg.Line(pts[i], pts[i + 1]));
            var pl = FromSegs(segs, normal, false);
            pl._closed = closed;
            if (props != null) pl.SetPropertiesFrom(props);
            return pl;
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var pts = _v.Select(v => ToWcs(v.P).TransformBy(m)).ToList();
            var n = _normal.TransformBy(m);
            if (!n.IsZeroLength()) _normal = n.GetNormal();
            double s = _normal.GetPerpendicularVector().TransformBy(m).Length;
            bool mirror = m.GetDeterminant() < 0;
            var inv = Ocs.Inverse();
            if (pts.Count > 0) _elevation = pts[0].TransformBy(inv).Z;
            for (int i = 0; i < _v.Count; i++)
            {
                var q = pts[i].TransformBy(inv);
                var v = _v[i];
                v.P = new Point2d(q.X, q.Y); v.W0 *= s; v.W1 *= s;
                if (mirror) v.Bulge = -v.Bulge;
                _v[i] = v;
            }
        }

        internal override List<Point3d> GripPointList()
        {
            var l = _v.Select(v => ToWcs(v.P)).ToList();
            int n = SegmentCount;
            for (int i = 0; i < n; i++) l.Add(SegAt(i).Value.PointAt(0.5));
            return l;
        }

        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            var mids = GripPointList();
            var ocsOff = offset.TransformBy(Ocs.Inverse());
            var d = new Vector2d(ocsOff.X, ocsOff.Y);
            var moved = new HashSet<int>();
            foreach (int i in idx)
            {
                if (i < _v.Count) moved.Add(i);
                else
                {
                    int seg = i - _v.Count;
                    var s = SegAt(seg);
                    if (s.HasValue && s.Value.IsArc)
                    {
                        // the arc keeps its ends and passes through the moved middle point
                        var a = s.Value.A; var b = s.Value.B; var mid = mids[i] + offset;
                        var ge = new CircularArc3d(a, mid, b);
                        var chord = b - a; var toMid = mid - a;
                        double side = chord.CrossProduct(toMid).DotProduct(_normal);
                        double sweepAbs = (a - ge.Center).GetAngleTo(b - ge.Center);
                        bool major = (mid - ge.Center).DotProduct((a - ge.Center) + (b - ge.Center)) < 0;
                        if (major) sweepAbs = 2 * Math.PI - sweepAbs;
                        var v = _v[seg]; v.Bulge = Math.Tan(sweepAbs / 4) * (side < 0 ? 1 : -1); _v[seg] = v;
                    }
                    else { moved.Add(seg); moved.Add((seg + 1) % _v.Count); }
                }
            }
            foreach (int i in moved) { var v = _v[i]; v.P = v.P + d; _v[i] = v; }
        }

        internal override List<Point3d> StretchPointList() => _v.Select(v => ToWcs(v.P)).ToList();
        internal override void SubMoveStretchPoints(List<int> idx, Vector3d offset) => SubMoveGripPoints(idx.Where(i => i < _v.Count).ToList(), offset);

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            foreach (var s in Pieces())
            {
                Curve c = s.IsArc ? (Curve)Arc.FromSeg(s) : new Line(s.A, s.B);
                c.SetPropertiesFrom(this);
                entitySet.Add(c);
            }
        }

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  ").Append(_closed ? "Closed" : "Open").Append('\n');
            sb.Append("          Constant width    ").Append(Line.F(ConstantWidth)).Append('\n');
            sb.Append("                  area   ").Append(Line.F(Area)).Append('\n');
            sb.Append("                  length ").Append(Line.F(Length)).Append('\n');
            for (int i = 0; i < _v.Count; i++)
            {
                sb.Append("          at point  ").Append(Pt(GetPoint3dAt(i))).Append('\n');
                if (_v[i].Bulge != 0) sb.Append("                  bulge  ").Append(Line.F(_v[i].Bulge)).Append('\n');
            }
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var pts = new Point3dCollection();
            int n = SegmentCount;
            if (_v.Count == 1) { pts.Add(ToWcs(_v[0].P)); wd.Geometry.Polyline(pts, _normal, IntPtr.Zero); return true; }
            foreach (var s in Pieces())
            {
                if (pts.Count == 0) pts.Add(s.A);
                if (s.IsArc)
                {
                    int k = Math.Max(2, (int)Math.Ceiling(Math.Abs(s.Sweep) / (Math.PI / 16)));
                    for (int j = 1; j <= k; j++) pts.Add(s.PointAt((double)j / k));
                }
                else pts.Add(s.B);
            }
            if (pts.Count > 0) wd.Geometry.Polyline(pts, _normal, IntPtr.Zero);
            return true;
        }
    }
}
