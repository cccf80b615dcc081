// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Dimensions: their definition points, the measured value and a text. Until TextPosition is set the
    /// text sits at the middle of the dimension line; RecomputeDimensionBlock puts it back there unless it was set.</summary>
    public abstract class Dimension : Entity
    {
        private Point3d _textPos;
        private bool _textSet;
        private Vector3d _normal = Vector3d.ZAxis;
        private ObjectId _style;
        private string _text = "";
        private double _dimscale = 1, _textHeight = 2.5, _textRotation;

        protected Dimension() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_textPos); filer.WriteBoolean(_textSet); filer.WriteVector3d(_normal); filer.WriteHardPointerId(_style);
            filer.WriteString(_text); filer.WriteDouble(_dimscale); filer.WriteDouble(_textHeight); filer.WriteDouble(_textRotation);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _textPos = filer.ReadPoint3d(); _textSet = filer.ReadBoolean(); _normal = filer.ReadVector3d(); _style = filer.ReadHardPointerId();
            _text = filer.ReadString(); _dimscale = filer.ReadDouble(); _textHeight = filer.ReadDouble(); _textRotation = filer.ReadDouble();
            return ErrorStatus.OK;
        }

        public Point3d TextPosition { get => _textSet ? _textPos : DefaultTextPosition; set { AssertWriteEnabled(); _textPos = value; _textSet = true; } }
        public Vector3d Normal { get => _normal; set { AssertWriteEnabled(); _normal = value.GetNormal(); } }
        public ObjectId DimensionStyle { get => _style; set { AssertWriteEnabled(); _style = value; } }
        public string DimensionStyleName => _style.IsNull ? "" : ((Entity.Peek(_style) as SymbolTableRecord)?.Name ?? "");
        public string DimensionText { get => _text; set { AssertWriteEnabled(); _text = value ?? ""; } }
        public double Dimscale { get => _dimscale; set { AssertWriteEnabled(); _dimscale = value; } }
        public abstract double Measurement { get; }

        internal override void SubSetDatabaseDefaults(Database db)
        {
            if (_style.IsNull) _style = db.Dimstyle;
            _dimscale = db.Dimscale;
        }

        public void RecomputeDimensionBlock(bool forceUpdate) { if (forceUpdate && !_textSet) AssertWriteEnabled(); }

        /// <summary>The text shown: DimensionText with "&lt;&gt;" replaced by the measurement (empty text = measurement).</summary>
        internal string FormattedText
        {
            get
            {
                string m = FormatMeasurement(Measurement);
                return string.IsNullOrEmpty(_text) ? m : _text.Replace("<>", m);
            }
        }

        internal virtual string FormatMeasurement(double v) => Math.Round(v, 4).ToString("0.####", CultureInfo.InvariantCulture);

        internal abstract Point3d DefaultTextPosition { get; }
        /// <summary>The lines of the dimension (extension lines, dimension line or arc).</summary>
        internal abstract IEnumerable<Seg> DimSegs();

        internal override IEnumerable<Seg> Pieces() => DimSegs();
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            foreach (var s in DimSegs()) foreach (var p in s.ExtentPoints()) yield return p;
            string t = FormattedText;
            double h = _textHeight * _dimscale, w = TextMetrics.Width(t, h, 1);
            var x = Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis; var y = _normal.CrossProduct(x);
            var tp = TextPosition;
            yield return tp - x * (w / 2) - y * (h / 2); yield return tp + x * (w / 2) + y * (h / 2);
        }
        internal override Plane PlainPlane() => new Plane(TextPosition, _normal);

        internal void TransformCommon(Matrix3d m)
        {
            if (_textSet) _textPos = _textPos.TransformBy(m);
            var n = _normal.TransformBy(m); if (!n.IsZeroLength()) _normal = n.GetNormal();
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            foreach (var s in DimSegs())
            {
                if (!s.IsArc) wd.Geometry.WorldLine(s.A, s.B);
                else wd.Geometry.CircularArc(s.A, s.PointAt(0.5), s.B, ArcType.ArcSimple);
            }
            string t = FormattedText;
            double h = _textHeight * _dimscale;
            var x = Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis.RotateBy(_textRotation, _normal); var y = _normal.CrossProduct(x);
            wd.Geometry.Text(TextPosition - x * (TextMetrics.Width(t, h, 1) / 2) - y * (h / 2), _normal, x, h, 1, 0, t);
            return true;
        }

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            foreach (var s in DimSegs())
            {
                Curve c = s.IsArc ? (Curve)Arc.FromSeg(s) : new Line(s.A, s.B);
                c.SetPropertiesFrom(this); entitySet.Add(c);
            }
            var t = new MText();
            t.SetPropertiesFrom(this);
            t.Normal = _normal; t.Location = TextPosition; t.Attachment = AttachmentPoint.MiddleCenter; t.TextHeight = _textHeight * _dimscale; t.Contents = FormattedText;
            entitySet.Add(t);
        }

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Measurement: ").Append(FormatMeasurement(Measurement)).Append('\n');
            sb.Append("                  Text position: ").Append(Pt(TextPosition)).Append('\n');
        }
    }

    /// <summary>A linear dimension measured along the direction of Rotation (in the plane of Normal).</summary>
    public class RotatedDimension : Dimension
    {
        private double _rotation, _oblique;
        private Point3d _x1, _x2, _dimLine;

        public RotatedDimension() { }
        public RotatedDimension(double rotation, Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
            _rotation = rotation; _x1 = line1Point; _x2 = line2Point; _dimLine = dimensionLinePoint;
            DimensionText = dimensionText; DimensionStyle = dimensionStyle;
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteDouble(_rotation); filer.WriteDouble(_oblique); filer.WritePoint3d(_x1); filer.WritePoint3d(_x2); filer.WritePoint3d(_dimLine);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _rotation = filer.ReadDouble(); _oblique = filer.ReadDouble(); _x1 = filer.ReadPoint3d(); _x2 = filer.ReadPoint3d(); _dimLine = filer.ReadPoint3d();
            return ErrorStatus.OK;
        }

        public double Rotation { get => _rotation; set { AssertWriteEnabled(); _rotation = value; } }
        public Point3d XLine1Point { get => _x1; set { AssertWriteEnabled(); _x1 = value; } }
        public Point3d XLine2Point { get => _x2; set { AssertWriteEnabled(); _x2 = value; } }
        public Point3d DimLinePoint { get => _dimLine; set { AssertWriteEnabled(); _dimLine = value; } }

        private Vector3d Dir => Matrix3d.PlaneToWorld(Normal).CoordinateSystem3d.Xaxis.RotateBy(_rotation, Normal);
        public override double Measurement => Math.Abs((_x2 - _x1).DotProduct(Dir));

        /// <summary>Feet of the extension lines on the dimension line.</summary>
        private (Point3d, Point3d) Feet()
        {
            var d = Dir;
            return (_dimLine + d * (_x1 - _dimLine).DotProduct(d), _dimLine + d * (_x2 - _dimLine).DotProduct(d));
        }

        internal override Point3d DefaultTextPosition { get { var (a, b) = Feet(); return a + (b - a) / 2; } }

        internal override IEnumerable<Seg> DimSegs()
        {
            var (a, b) = Feet();
            if (!_x1.IsEqualTo(a)) yield return Seg.Line(_x1, a);
            if (!_x2.IsEqualTo(b)) yield return Seg.Line(_x2, b);
            if (!a.IsEqualTo(b)) yield return Seg.Line(a, b);
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var d = Dir.TransformBy(m);
            _x1 = _x1.TransformBy(m); _x2 = _x2.TransformBy(m); _dimLine = _dimLine.TransformBy(m);
            TransformCommon(m);
            if (!d.IsZeroLength()) _rotation = Matrix3d.PlaneToWorld(Normal).CoordinateSystem3d.Xaxis.GetAngleTo(d, Normal);
        }

        internal override List<Point3d> GripPointList() => new List<Point3d> { _x1, _x2, _dimLine, TextPosition };
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(0)) _x1 += offset;
            if (idx.Contains(1)) _x2 += offset;
            if (idx.Contains(2)) _dimLine += offset;
            if (idx.Contains(3)) TextPosition += offset;
        }
    }

    /// <summary>An angular dimension from a center point and two extension line points; ArcPoint places the arc.</summary>
    public class Point3AngularDimension : Dimension
    {
        private Point3d _center, _x1, _x2, _arc;

        public Point3AngularDimension() { }
        public Point3AngularDimension(Point3d centerPoint, Point3d xLine1Point, Point3d xLine2Point, Point3d arcPoint, string dimensionText, ObjectId dimensionStyle)
        {
            _center = centerPoint; _x1 = xLine1Point; _x2 = xLine2Point; _arc = arcPoint;
            DimensionText = dimensionText; DimensionStyle = dimensionStyle;
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_center); filer.WritePoint3d(_x1); filer.WritePoint3d(_x2); filer.WritePoint3d(_arc);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _center = filer.ReadPoint3d(); _x1 = filer.ReadPoint3d(); _x2 = filer.ReadPoint3d(); _arc = filer.ReadPoint3d();
            return ErrorStatus.OK;
        }

        public Point3d CenterPoint { get => _center; set { AssertWriteEnabled(); _center = value; } }
        public Point3d XLine1Point { get => _x1; set { AssertWriteEnabled(); _x1 = value; } }
        public Point3d XLine2Point { get => _x2; set { AssertWriteEnabled(); _x2 = value; } }
        public Point3d ArcPoint { get => _arc; set { AssertWriteEnabled(); _arc = value; } }

        public override double Measurement
        {
            get
            {
                var a = _x1 - _center; var b = _x2 - _center;
                if (a.IsZeroLength() || b.IsZeroLength()) return 0;
                return a.GetAngleTo(b);
            }
        }

        internal override string FormatMeasurement(double v) => base.FormatMeasurement(v * 180 / Math.PI) + "°";

        private Seg? ArcSeg()
        {
            var a = _x1 - _center; var b = _x2 - _center;
            double r = _center.DistanceTo(_arc);
            if (a.IsZeroLength() || b.IsZeroLength() || r <= 0) return null;
            var n = a.CrossProduct(b);
            if (n.IsZeroLength()) n = Normal;
            return Seg.Arc(_center, r, n, a, 0, a.GetAngleTo(b));
        }

        internal override Point3d DefaultTextPosition => ArcSeg()?.PointAt(0.5) ?? _center;

        internal override IEnumerable<Seg> DimSegs()
        {
            var s = ArcSeg();
            if (!s.HasValue) yield break;
            if (!_x1.IsEqualTo(s.Value.A)) yield return Seg.Line(_x1, s.Value.A);
            if (!_x2.IsEqualTo(s.Value.B)) yield return Seg.Line(_x2, s.Value.B);
            if (s.Value.Sweep > 0) yield return s.Value;
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            _center = _center.TransformBy(m); _x1 = _x1.TransformBy(m); _x2 = _x2.TransformBy(m); _arc = _arc.TransformBy(m);
            TransformCommon(m);
        }

        internal override List<Point3d> GripPointList() => new List<Point3d> { _center, _x1, _x2, _arc, TextPosition };
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(0)) _center += offset;
            if (idx.Contains(1)) _x1 += offset;
            if (idx.Contains(2)) _x2 += offset;
            if (idx.Contains(3)) _arc += offset;
            if (idx.Contains(4)) TextPosition += offset;
        }
    }
}
