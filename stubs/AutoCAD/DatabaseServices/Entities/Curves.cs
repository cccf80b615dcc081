// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Curves are made of pieces (Seg). Parameters: a line runs 0..length, arcs and circles by angle,
    /// a polyline by vertex index (segment i covers i..i+1).</summary>
    public abstract class Curve : Entity
    {
        protected Curve() { }

        internal virtual double ParamStart(int piece) => piece;
        internal virtual double ParamLength(int piece) => 1;

        public virtual double StartParam => Pieces().Any() ? ParamStart(0) : 0;
        public virtual double EndParam { get { int n = Pieces().Count(); return n == 0 ? 0 : ParamStart(n - 1) + ParamLength(n - 1); } }
        public Point3d StartPoint => PieceList().Count == 0 ? PlainStart() : PieceList()[0].A;
        public Point3d EndPoint => PieceList().Count == 0 ? PlainStart() : PieceList()[PieceList().Count - 1].B;
        internal virtual Point3d PlainStart() => Point3d.Origin;
        public virtual bool Closed => PieceList().Count > 0 && StartPoint.IsEqualTo(EndPoint);

        internal List<Seg> PieceList() => Pieces().ToList();

        private (Seg seg, int i, double t) Locate(double param)
        {
            var ps = PieceList();
            if (ps.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            double tol = 1e-9 * Math.Max(1, Math.Abs(EndParam));
            if (param < StartParam - tol || param > EndParam + tol) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            for (int i = 0; i < ps.Count; i++)
            {
                double p0 = ParamStart(i), l = ParamLength(i);
                if (param <= p0 + l + tol || i == ps.Count - 1)
                    return (ps[i], i, l == 0 ? 0 : Math.Max(0, Math.Min(1, (param - p0) / l)));
            }
            return (ps[ps.Count - 1], ps.Count - 1, 1);
        }

        public Point3d GetPointAtParameter(double value) => Locate(value).seg.PointAt(Locate(value).t);

        public double GetParameterAtPoint(Point3d point)
        {
            var ps = PieceList();
            for (int i = 0; i < ps.Count; i++)
            {
                double t = ps[i].Closest(point);
                if (ps[i].PointAt(t).DistanceTo(point) <= 1e-6) return ParamStart(i) + t * ParamLength(i);
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }

        public double GetDistanceAtParameter(double value)
        {
            var l = Locate(value);
            var ps = PieceList();
            double d = 0;
            for (int i = 0; i < l.i; i++) d += ps[i].Length;
            return d + l.seg.Length * l.t;
        }

        public double GetParameterAtDistance(double dist)
        {
            var ps = PieceList();
            double total = ps.Sum(s => s.Length);
            if (dist < -1e-9 || dist > total + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            for (int i = 0; i < ps.Count; i++)
            {
                double len = ps[i].Length;
                if (dist <= len + 1e-12 || i == ps.Count - 1) return ParamStart(i) + (len == 0 ? 0 : Math.Min(1, dist / len)) * ParamLength(i);
                dist -= len;
            }
            return EndParam;
        }

        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        public Vector3d GetFirstDerivative(double value)
        {
            var l = Locate(value);
            double pl = ParamLength(l.i);
            return pl == 0 ? l.seg.Deriv(l.t) : l.seg.Deriv(l.t) / pl;
        }

        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => Closest(PieceList(), givenPoint, extend);

        internal static Point3d Closest(List<Seg> ps, Point3d p, bool extend)
        {
            if (ps.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            Point3d best = ps[0].A; double bd = double.MaxValue;
            for (int i = 0; i < ps.Count; i++)
            {
                bool ext = extend && !ps[i].IsArc && (i == 0 || i == ps.Count - 1);
                double t = ps[i].Closest(p, ext);
                if (ext && ps.Count > 1) t = i == 0 ? Math.Min(t, 1) : Math.Max(t, 0);
                var q = ps[i].PointAt(t);
                double d = q.DistanceTo(p);
                if (d < bd) { bd = d; best = q; }
            }
            return best;
        }

        /// <summary>Area enclosed by the curve (closed by the chord from end to start).</summary>
        public virtual double Area
        {
            get
            {
                var ps = PieceList();
                if (ps.Count == 0) return 0;
                var n = PlainIsPlanar ? PlainPlane().Normal : Vector3d.ZAxis;
                var o = ps[0].A;
                double a = 0;
                foreach (var s in ps)
                {
                    a += 0.5 * (s.A - o).CrossProduct(s.B - o).DotProduct(n);
                    if (s.IsArc)
                    {
                        double th = s.Sweep * Math.Sign(s.N.DotProduct(n));
                        a += 0.5 * s.R * s.R * (th - Math.Sin(th));
                    }
                }
                return Math.Abs(a);
            }
        }

        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            if (mode == ObjectSnapModes.ModeEnd)
            {
                var ps = PieceList();
                if (ps.Count == 0) return Enumerable.Empty<Point3d>();
                var l = new List<Point3d> { ps[0].A };
                foreach (var s in ps) l.Add(s.B);
                return l.Distinct();
            }
            return base.SnapPointList(mode, pick, last);
        }
    }

    public class Line : Curve
    {
        private Point3d _start, _end;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _thickness;

        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { _start = pointer1; _end = pointer2; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_start); filer.WritePoint3d(_end); filer.WriteVector3d(_normal); filer.WriteDouble(_thickness);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _start = filer.ReadPoint3d(); _end = filer.ReadPoint3d(); _normal = filer.ReadVector3d(); _thickness = filer.ReadDouble();
            return ErrorStatus.OK;
        }

        public new Point3d StartPoint { get => _start; set { AssertWriteEnabled(); _start = value; } }
        public new Point3d EndPoint { get => _end; set { AssertWriteEnabled(); _end = value; } }
        public Vector3d Delta => _end - _start;
        public double Length => _start.DistanceTo(_end);
        public double Angle { get { var v = Delta.TransformBy(Matrix3d.WorldToPlane(_normal)); double a = Math.Atan2(v.Y, v.X); return a < 0 ? a + 2 * Math.PI : a; } }

        internal override double ParamStart(int piece) => 0;
        internal override double ParamLength(int piece) => Length;
        internal override IEnumerable<Seg> Pieces() { yield return Seg.Line(_start, _end); }
        internal override Point3d PlainStart() => _start;
        internal override Plane PlainPlane()
        {
            var d = Delta;
            if (d.IsZeroLength() || d.IsPerpendicularTo(_normal)) return new Plane(_start, _normal);
            return new Plane(_start, d.CrossProduct(d.GetPerpendicularVector()).GetNormal());
        }
        internal override void SubTransformBy(Matrix3d m)
        {
            _start = _start.TransformBy(m); _end = _end.TransformBy(m);
            var n = _normal.TransformBy(m); if (!n.IsZeroLength()) _normal = n.GetNormal();
        }
        internal override List<Point3d> GripPointList() => new List<Point3d> { _start, _start + Delta / 2, _end };
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(1) || (idx.Contains(0) && idx.Contains(2))) { _start += offset; _end += offset; return; }
            if (idx.Contains(0)) _start += offset;
            if (idx.Contains(2)) _end += offset;
        }
        internal override List<Point3d> StretchPointList() => new List<Point3d> { _start, _end };
        internal override void SubMoveStretchPoints(List<int> idx, Vector3d offset) { if (idx.Contains(0)) _start += offset; if (idx.Contains(1)) _end += offset; }
        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  from point, ").Append(Pt(_start)).Append('\n');
            sb.Append("                    to point, ").Append(Pt(_end)).Append('\n');
            sb.Append("          Length = ").Append(F(Length)).Append(",  Angle in XY Plane = ").Append(F(Angle * 180 / Math.PI)).Append('\n');
        }
        internal static string F(double d) => GraphicsInterface.DrawnPrimitive.F(d);

        internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.WorldLine(_start, _end);
            return true;
        }
    }

    public class Circle : Curve
    {
        private Point3d _center;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _radius, _thickness;

        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { _center = center; _normal = normal.GetNormal(); _radius = radius; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_center); filer.WriteVector3d(_normal); filer.WriteDouble(_radius); filer.WriteDouble(_thickness);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _center = filer.ReadPoint3d(); _normal = filer.ReadVector3d(); _radius = filer.ReadDouble(); _thickness = filer.ReadDouble();
            return ErrorStatus.OK;
        }

        public Point3d Center { get => _center; set { AssertWriteEnabled(); _center = value; } }
        public Vector3d Normal { get => _normal; set { AssertWriteEnabled(); _normal = value.GetNormal(); } }
        public double Radius
        {
            get => _radius;
            set { if (value <= 0) throw new Runtime.Exception(ErrorStatus.InvalidInput); AssertWriteEnabled(); _radius = value; }
        }
        public double Circumference { get => 2 * Math.PI * _radius; set => Radius = value / (2 * Math.PI); }
        public override bool Closed => true;
        public override double Area => Math.PI * _radius * _radius;

        internal Vector3d RefX => Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis;
        internal override double ParamStart(int piece) => 0;
        internal override double ParamLength(int piece) => 2 * Math.PI;
        internal override IEnumerable<Seg> Pieces() { yield return Seg.Arc(_center, _radius, _normal, RefX, 0, 2 * Math.PI); }
        internal override Plane PlainPlane() => new Plane(_center, _normal);
        internal override void SubTransformBy(Matrix3d m)
        {
            var x = RefX.TransformBy(m);
            _center = _center.TransformBy(m);
            _radius *= x.Length;
            var n = _normal.TransformBy(m); if (!n.IsZeroLength()) _normal = n.GetNormal();
        }
        internal override List<Point3d> GripPointList()
        {
            var x = RefX * _radius; var y = _normal.CrossProduct(RefX) * _radius;
            return new List<Point3d> { _center, _center + x, _center + y, _center - x, _center - y };
        }
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(0)) { _center += offset; return; }
            var p = GripPointList()[idx[0]] + offset;
            var v = p - _center; v -= _normal * v.DotProduct(_normal);
            if (!v.IsZeroLength()) _radius = v.Length;
        }
        internal override List<Point3d> StretchPointList() => new List<Point3d> { _center };
        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
            => mode == ObjectSnapModes.ModeEnd || mode == ObjectSnapModes.ModeMid ? Enumerable.Empty<Point3d>() : base.SnapPointList(mode, pick, last);
        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  center point, ").Append(Pt(_center)).Append('\n');
            sb.Append("                  radius ").Append(Line.F(_radius)).Append('\n');
            sb.Append("                  circumference ").Append(Line.F(Circumference)).Append('\n');
            sb.Append("                  area ").Append(Line.F(Area)).Append('\n');
        }
        internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.Circle(_center, _radius, _normal);
            return true;
        }
    }

    public class Arc : Curve
    {
        private Point3d _center;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _radius, _start, _end, _thickness;

        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        { _center = center; _normal = normal.GetNormal(); _radius = radius; _start = Norm(startAngle); _end = Norm(endAngle); }

        private static double Norm(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_center); filer.WriteVector3d(_normal); filer.WriteDouble(_radius);
            filer.WriteDouble(_start); filer.WriteDouble(_end); filer.WriteDouble(_thickness);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _center = filer.ReadPoint3d(); _normal = filer.ReadVector3d(); _radius = filer.ReadDouble();
            _start = filer.ReadDouble(); _end = filer.ReadDouble(); _thickness = filer.ReadDouble();
            return ErrorStatus.OK;
        }

        public double TotalAngle { get { double s = _end - _start; return s <= 0 ? s + 2 * Math.PI : s; } }
        public double Length => TotalAngle * _radius;

        internal static Arc FromSeg(Seg s)
        {
            var n = s.Sweep >= 0 ? s.N : -s.N;
            var x = Matrix3d.PlaneToWorld(n).CoordinateSystem3d.Xaxis; var y = n.CrossProduct(x);
            Func<Point3d, double> ang = p => { var v = p - s.C; return Math.Atan2(v.DotProduct(y), v.DotProduct(x)); };
            return new Arc(s.C, n, s.R, ang(s.A), ang(s.B));
        }

        internal Vector3d RefX => Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis;
        internal override double ParamStart(int piece) => _start;
        internal override double ParamLength(int piece) => TotalAngle;
        internal override IEnumerable<Seg> Pieces() { yield return Seg.Arc(_center, _radius, _normal, RefX, _start, TotalAngle); }
        internal override Plane PlainPlane() => new Plane(_center, _normal);
        internal override void SubTransformBy(Matrix3d m)
        {
            var s = Pieces().First().Transform(m);
            if (m.GetDeterminant() < 0) s = s.Reversed();
            var a = FromSeg(s);
            _center = a._center; _normal = a._normal; _radius = a._radius; _start = a._start; _end = a._end;
        }
        internal override List<Point3d> GripPointList() { var s = Pieces().First(); return new List<Point3d> { s.A, s.PointAt(0.5), s.B, _center }; }
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(3) || idx.Count > 1) { _center += offset; return; }
            var g = GripPointList();
            var pts = new[] { g[0], g[1], g[2] };
            pts[idx[0]] += offset;
            var ge = new CircularArc3d(pts[0], pts[1], pts[2]);
            var na = FromSeg(Seg.Arc(ge.Center, ge.Radius, _normal, RefX, 0, 0));
            _center = ge.Center; _radius = ge.Radius;
            var x = RefX; var y = _normal.CrossProduct(x);
            Func<Point3d, double> ang = p => { var v = p - _center; return Norm(Math.Atan2(v.DotProduct(y), v.DotProduct(x))); };
            double a0 = ang(pts[0]), a1 = ang(pts[1]), a2 = ang(pts[2]);
            // keep the arc passing through the middle point
            if (Norm(a1 - a0) <= Norm(a2 - a0)) { _start = a0; _end = a2; } else { _start = a2; _end = a0; }
        }
        internal override List<Point3d> StretchPointList() { var s = Pieces().First(); return new List<Point3d> { s.A, s.B }; }
        internal override void SubMoveStretchPoints(List<int> idx, Vector3d offset) => SubMoveGripPoints(idx.Select(i => i == 0 ? 0 : 2).ToList(), offset);
        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  center point, ").Append(Pt(_center)).Append('\n');
            sb.Append("                  radius ").Append(Line.F(_radius)).Append('\n');
            sb.Append("             start angle ").Append(Line.F(_start * 180 / Math.PI)).Append('\n');
            sb.Append("               end angle ").Append(Line.F(_end * 180 / Math.PI)).Append('\n');
            sb.Append("                  length ").Append(Line.F(Length)).Append('\n');
        }
        internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            var x = RefX.RotateBy(_start, _normal);
            wd.Geometry.CircularArc(_center, _radius, _normal, x, TotalAngle, GraphicsInterface.ArcType.ArcSimple);
            return true;
        }
    }

    /// <summary>A leader (the old, single-line kind): its vertices drawn as a polyline.</summary>
    public class Leader : Curve
    {
        private List<Point3d> _v = new List<Point3d>();
        private Vector3d _normal = Vector3d.ZAxis;

        private bool _arrow = true;
        private ObjectId _dimStyle;

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteVector3d(_normal); filer.WriteBoolean(_arrow); filer.WriteHardPointerId(_dimStyle);
            filer.WriteInt32(_v.Count); foreach (var p in _v) filer.WritePoint3d(p);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _normal = filer.ReadVector3d(); _arrow = filer.ReadBoolean(); _dimStyle = filer.ReadHardPointerId();
            int n = filer.ReadInt32(); _v = new List<Point3d>(n); for (int i = 0; i < n; i++) _v.Add(filer.ReadPoint3d());
            return ErrorStatus.OK;
        }

        internal override IEnumerable<Seg> Pieces() { for (int i = 0; i + 1 < _v.Count; i++) yield return Seg.Line(_v[i], _v[i + 1]); }
        internal override Plane PlainPlane() => new Plane(_v.Count > 0 ? _v[0] : Point3d.Origin, _normal);
        internal override void SubTransformBy(Matrix3d m)
        {
            for (int i = 0; i < _v.Count; i++) _v[i] = _v[i].TransformBy(m);
            var n = _normal.TransformBy(m); if (!n.IsZeroLength()) _normal = n.GetNormal();
        }
        internal override List<Point3d> GripPointList() => new List<Point3d>(_v);
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset) { foreach (var i in idx) _v[i] += offset; }
        internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            if (_v.Count > 1) wd.Geometry.Polyline(new Point3dCollection(_v.ToArray()), _normal, IntPtr.Zero);
            return true;
        }
    }
}
