// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An insert of a block definition: position, rotation, scale and normal give BlockTransform; its
    /// attribute references are owned by it.</summary>
    public class BlockReference : Entity
    {
        private Point3d _position;
        private ObjectId _block;
        private double _rotation;
        private Scale3d _scale = new Scale3d(1, 1, 1);
        private Vector3d _normal = Vector3d.ZAxis;
        internal List<ObjectId> _attributes = new List<ObjectId>();

        protected BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { _position = position; _block = blockTableRecord; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_position); filer.WriteHardPointerId(_block); filer.WriteDouble(_rotation);
            filer.WriteDouble(_scale.X); filer.WriteDouble(_scale.Y); filer.WriteDouble(_scale.Z); filer.WriteVector3d(_normal);
            filer.WriteInt32(_attributes.Count); foreach (var id in _attributes) filer.WriteHardOwnershipId(id);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _position = filer.ReadPoint3d(); _block = filer.ReadHardPointerId(); _rotation = filer.ReadDouble();
            _scale = new Scale3d(filer.ReadDouble(), filer.ReadDouble(), filer.ReadDouble()); _normal = filer.ReadVector3d();
            int n = filer.ReadInt32(); _attributes = new List<ObjectId>(n); for (int i = 0; i < n; i++) _attributes.Add(filer.ReadHardOwnershipId());
            return ErrorStatus.OK;
        }

        public Point3d Position { get => _position; set { AssertWriteEnabled(); _position = value; } }
        public ObjectId BlockTableRecord { get => _block; set { AssertWriteEnabled(); _block = value; } }
        public double Rotation { get => _rotation; set { AssertWriteEnabled(); _rotation = value; } }
        public Scale3d ScaleFactors { get => _scale; set { AssertWriteEnabled(); _scale = value; } }
        public Vector3d Normal { get => _normal; set { AssertWriteEnabled(); _normal = value.GetNormal(); } }
        public string Name => Block?.Name ?? "";

        internal BlockTableRecord Block => _block.IsNull || _block.IsErased ? null : Entity.Peek(_block) as BlockTableRecord;

        public Matrix3d BlockTransform
        {
            get
            {
                var origin = Block?.Origin ?? Point3d.Origin;
                var s = new Matrix3d(new[] { _scale.X, 0, 0, 0, 0, _scale.Y, 0, 0, 0, 0, _scale.Z, 0, 0, 0, 0, 1.0 });
                return Matrix3d.Displacement(_position.GetAsVector()) * Matrix3d.PlaneToWorld(_normal) * Matrix3d.Rotation(_rotation, Vector3d.ZAxis, Point3d.Origin)
                    * s * Matrix3d.Displacement(Point3d.Origin - origin);
            }
            set
            {
                AssertWriteEnabled();
                var origin = Block?.Origin ?? Point3d.Origin;
                SetFromTransform(value * Matrix3d.Displacement(origin.GetAsVector()));
            }
        }

        /// <summary>Position, normal, rotation and scale from a transform of the block's own axes.</summary>
        private void SetFromTransform(Matrix3d t)
        {
            var x = Vector3d.XAxis.TransformBy(t); var y = Vector3d.YAxis.TransformBy(t); var z = Vector3d.ZAxis.TransformBy(t);
            _position = Point3d.Origin.TransformBy(t);
            var n = x.CrossProduct(y);
            double sz = z.Length * Math.Sign(n.DotProduct(z) == 0 ? 1 : n.DotProduct(z));
            if (!n.IsZeroLength()) _normal = n.GetNormal();
            var ocsX = Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis;
            _rotation = ocsX.GetAngleTo(x, _normal);
            _scale = new Scale3d(x.Length, y.Length, sz == 0 ? 1 : sz);
        }

        private IEnumerable<Entity> BlockEntities()
        {
            var b = Block;
            if (b == null) yield break;
            foreach (ObjectId id in b)
                if (Entity.Peek(id) is Entity e && !(e is AttributeDefinition)) yield return e;
        }

        private IEnumerable<AttributeReference> Attributes()
        {
            foreach (var id in _attributes)
                if (!id.IsNull && !id.IsErased && Entity.Peek(id) is AttributeReference a) yield return a;
        }

        internal override IEnumerable<Seg> Pieces()
        {
            var t = BlockTransform;
            return BlockEntities().SelectMany(e => e.Pieces()).Select(s => s.Transform(t)).ToList();
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var t = BlockTransform;
            var pts = new List<Point3d>();
            foreach (var e in BlockEntities()) pts.AddRange(e.ExtentPoints().Select(p => p.TransformBy(t)));
            foreach (var a in Attributes()) pts.AddRange(a.ExtentPoints());
            if (pts.Count == 0) pts.Add(_position);
            return pts;
        }

        internal override Plane PlainPlane() => new Plane(_position, _normal);

        internal override void SubTransformBy(Matrix3d m)
        {
            var origin = Block?.Origin ?? Point3d.Origin;
            SetFromTransform(m * BlockTransform * Matrix3d.Displacement(origin.GetAsVector()));
            foreach (var a in Attributes()) { a.AssertWriteEnabled(); a.SubTransformBy(m); }
        }

        internal override List<Point3d> GripPointList() => new List<Point3d> { _position };
        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            if (mode == ObjectSnapModes.ModeIns) return new[] { _position };
            var t = BlockTransform;
            return BlockEntities().SelectMany(e => e.SnapPointList(mode, pick.TransformBy(t.Inverse()), last.TransformBy(t.Inverse()))).Select(p => p.TransformBy(t)).ToList();
        }

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Block Name: \"").Append(Name).Append("\"\n");
            sb.Append("                  at point, ").Append(Pt(_position)).Append('\n');
            sb.Append("   X scale factor:    ").Append(Line.F(_scale.X)).Append('\n');
            sb.Append("   Y scale factor:    ").Append(Line.F(_scale.Y)).Append('\n');
            sb.Append("   rotation angle:    ").Append(Line.F(_rotation * 180 / Math.PI)).Append('\n');
            sb.Append("   Z scale factor:    ").Append(Line.F(_scale.Z)).Append('\n');
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.PushModelTransform(BlockTransform);
            try { foreach (var e in BlockEntities()) wd.Geometry.Draw(e); }
            finally { wd.Geometry.PopModelTransform(); }
            foreach (var a in Attributes()) wd.Geometry.Draw(a);
            return true;
        }

        /// <summary>Copies of the block's entities in place (attribute definitions become texts of the attributes' values).</summary>
        internal override void SubExplode(DBObjectCollection entitySet)
        {
            var b = Block;
            if (b != null && !b.Explodable) throw new Runtime.Exception(ErrorStatus.NotApplicable);
            var t = BlockTransform;
            foreach (var e in BlockEntities())
            {
                var c = e.PlainTransformedCopy(t);
                entitySet.Add(c);
            }
            foreach (var a in Attributes())
            {
                var txt = new DBText();
                txt.SetPropertiesFrom(a);
                txt.Position = a.Position; txt.Height = a.Height; txt.TextString = a.TextString; txt.Rotation = a.Rotation; txt.Normal = a.Normal;
                txt.WidthFactor = a.WidthFactor; txt.Oblique = a.Oblique; txt.TextStyleId = a.TextStyleId;
                txt.HorizontalMode = a.HorizontalMode; txt.VerticalMode = a.VerticalMode; txt.AlignmentPoint = a.AlignmentPoint;
                entitySet.Add(txt);
            }
        }
    }

    /// <summary>A table: rows downwards and columns along Direction from Position (the top left corner); each
    /// cell holds a text. Merged ranges show the text of their top left cell.</summary>
    public class Table : BlockReference
    {
        private List<double> _heights = new List<double>(), _widths = new List<double>();
        private List<string> _text = new List<string>();
        private List<double> _textHeight = new List<double>();
        private List<int[]> _merged = new List<int[]>();
        private Vector3d _dir = Vector3d.XAxis;
        private ObjectId _style;

        public Table() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteVector3d(_dir); filer.WriteHardPointerId(_style);
            filer.WriteInt32(_heights.Count); foreach (var h in _heights) filer.WriteDouble(h);
            filer.WriteInt32(_widths.Count); foreach (var w in _widths) filer.WriteDouble(w);
            for (int i = 0; i < _text.Count; i++) { filer.WriteString(_text[i]); filer.WriteDouble(_textHeight[i]); }
            filer.WriteInt32(_merged.Count); foreach (var m in _merged) foreach (var v in m) filer.WriteInt32(v);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _dir = filer.ReadVector3d(); _style = filer.ReadHardPointerId();
            int r = filer.ReadInt32(); _heights = new List<double>(); for (int i = 0; i < r; i++) _heights.Add(filer.ReadDouble());
            int c = filer.ReadInt32(); _widths = new List<double>(); for (int i = 0; i < c; i++) _widths.Add(filer.ReadDouble());
            _text = new List<string>(); _textHeight = new List<double>();
            for (int i = 0; i < r * c; i++) { _text.Add(filer.ReadString()); _textHeight.Add(filer.ReadDouble()); }
            int m = filer.ReadInt32(); _merged = new List<int[]>(); for (int i = 0; i < m; i++) _merged.Add(new[] { filer.ReadInt32(), filer.ReadInt32(), filer.ReadInt32(), filer.ReadInt32() });
            return ErrorStatus.OK;
        }

        public ObjectId TableStyle { get => _style; set { AssertWriteEnabled(); _style = value; } }
        public Vector3d Direction { get => _dir; set { AssertWriteEnabled(); var v = value - Normal * value.DotProduct(Normal); if (!v.IsZeroLength()) _dir = v.GetNormal(); } }
        public int NumRows => _heights.Count;
        public int NumColumns => _widths.Count;
        public double Height => _heights.Sum();
        public double Width => _widths.Sum();
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);
        public CellRange Cells => new CellRange(this, 0, 0, NumRows - 1, NumColumns - 1);

        public void SetSize(int rows, int columns)
        {
            if (rows < 1 || columns < 1) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            AssertWriteEnabled();
            var old = _text.ToList(); var oldH = _textHeight.ToList(); int oc = _widths.Count, or = _heights.Count;
            double h = _heights.Count > 0 ? _heights[_heights.Count - 1] : 1, w = _widths.Count > 0 ? _widths[_widths.Count - 1] : 1;
            while (_heights.Count < rows) _heights.Add(h);
            while (_widths.Count < columns) _widths.Add(w);
            _heights.RemoveRange(rows, _heights.Count - rows); _widths.RemoveRange(columns, _widths.Count - columns);
            _text = new List<string>(); _textHeight = new List<double>();
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    bool had = r < or && c < oc;
                    _text.Add(had ? old[r * oc + c] : ""); _textHeight.Add(had ? oldH[r * oc + c] : 0.18);
                }
            _merged.RemoveAll(m => m[2] >= rows || m[3] >= columns);
        }

        internal double GetRowHeight(int row) => _heights[row];
        internal void SetRowHeight(int row, double h) { AssertWriteEnabled(); _heights[row] = h; }
        internal double GetColumnWidth(int col) => _widths[col];
        internal void SetColumnWidth(int col, double w) { AssertWriteEnabled(); _widths[col] = w; }

        internal int Idx(int r, int c)
        {
            if (r < 0 || r >= NumRows || c < 0 || c >= NumColumns) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return r * NumColumns + c;
        }
        internal string GetText(int r, int c) => _text[Idx(r, c)];
        internal void SetText(int r, int c, string s) { int i = Idx(r, c); AssertWriteEnabled(); _text[i] = s ?? ""; }
        internal double GetTextHeight(int r, int c) => _textHeight[Idx(r, c)];
        internal void SetTextHeight(int r, int c, double h) { int i = Idx(r, c); AssertWriteEnabled(); _textHeight[i] = h; }

        public CellRange GetMergeRange(int row, int column)
        {
            var m = _merged.FirstOrDefault(x => row >= x[0] && row <= x[2] && column >= x[1] && column <= x[3]);
            return m == null ? new CellRange(this, row, column, row, column) : new CellRange(this, m[0], m[1], m[2], m[3]);
        }

        private Vector3d Down => -Normal.CrossProduct(_dir);

        /// <summary>Cell corner: top left of cell (row, col).</summary>
        private Point3d Corner(int row, int col)
            => Position + _dir * _widths.Take(col).Sum() + Down * _heights.Take(row).Sum();

        internal override IEnumerable<Seg> Pieces()
        {
            int r = NumRows, c = NumColumns;
            if (r == 0 || c == 0) yield break;
            for (int i = 0; i < r; i++)
                for (int j = 0; j < c; j++)
                {
                    var g = GetMergeRange(i, j);
                    // the right and bottom edges of each cell, unless inside a merged range
                    if (j == g.RightColumn) yield return Seg.Line(Corner(i, j + 1), Corner(i + 1, j + 1));
                    if (i == g.BottomRow) yield return Seg.Line(Corner(i + 1, j), Corner(i + 1, j + 1));
                }
            yield return Seg.Line(Corner(0, 0), Corner(0, c));
            yield return Seg.Line(Corner(0, 0), Corner(r, 0));
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            if (NumRows == 0 || NumColumns == 0) return new[] { Position };
            return new[] { Corner(0, 0), Corner(0, NumColumns), Corner(NumRows, 0), Corner(NumRows, NumColumns) };
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var d = _dir.TransformBy(m); var dn = Down.TransformBy(m);
            base.SubTransformBy(m);
            double sx = d.Length, sy = dn.Length;
            if (!d.IsZeroLength()) _dir = d.GetNormal();
            for (int i = 0; i < _widths.Count; i++) _widths[i] *= sx;
            for (int i = 0; i < _heights.Count; i++) _heights[i] *= sy;
            for (int i = 0; i < _textHeight.Count; i++) _textHeight[i] *= sy;
        }

        internal override List<Point3d> GripPointList() => ExtentPoints().ToList();
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(0)) { Position += offset; return; }
            // other corners: stretch the last column / row
            double dx = offset.DotProduct(_dir), dy = offset.DotProduct(Down);
            if ((idx.Contains(1) || idx.Contains(3)) && _widths.Count > 0) _widths[_widths.Count - 1] = Math.Max(1e-6, _widths[_widths.Count - 1] + dx);
            if ((idx.Contains(2) || idx.Contains(3)) && _heights.Count > 0) _heights[_heights.Count - 1] = Math.Max(1e-6, _heights[_heights.Count - 1] + dy);
        }
        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
            => mode == ObjectSnapModes.ModeIns ? new[] { Position } : base.SnapPointList(mode, pick, last);

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            foreach (var s in Pieces()) wd.Geometry.WorldLine(s.A, s.B);
            for (int i = 0; i < NumRows; i++)
                for (int j = 0; j < NumColumns; j++)
                {
                    var g = GetMergeRange(i, j);
                    if (g.TopRow != i || g.LeftColumn != j) continue;
                    string s = GetText(i, j);
                    if (s.Length == 0) continue;
                    double h = GetTextHeight(i, j);
                    var tl = Corner(i, j); var br = Corner(g.BottomRow + 1, g.RightColumn + 1);
                    var center = tl + (br - tl) / 2;
                    double w = TextMetrics.Width(TextMetrics.Strip(s), h, 1);
                    var p = center - _dir * (w / 2) - Down * (h / 2);
                    wd.Geometry.Text(p, Normal, _dir, h, 1, 0, TextMetrics.Strip(s));
                }
            return true;
        }

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            foreach (var s in Pieces()) { var l = new Line(s.A, s.B); l.SetPropertiesFrom(this); entitySet.Add(l); }
            for (int i = 0; i < NumRows; i++)
                for (int j = 0; j < NumColumns; j++)
                {
                    var g = GetMergeRange(i, j);
                    if (g.TopRow != i || g.LeftColumn != j || GetText(i, j).Length == 0) continue;
                    var tl = Corner(i, j); var br = Corner(g.BottomRow + 1, g.RightColumn + 1);
                    var t = new MText();
                    t.SetPropertiesFrom(this);
                    t.Normal = Normal; t.Direction = _dir; t.Location = tl + (br - tl) / 2; t.Attachment = AttachmentPoint.MiddleCenter;
                    t.TextHeight = GetTextHeight(i, j); t.Contents = GetText(i, j);
                    entitySet.Add(t);
                }
        }
    }

    public sealed class Row
    {
        private readonly Table _t; private readonly int _i;
        internal Row(Table t, int i) { _t = t; _i = i; }
        public double Height { get => _t.GetRowHeight(_i); set => _t.SetRowHeight(_i, value); }
    }

    public sealed class Column
    {
        private readonly Table _t; private readonly int _i;
        internal Column(Table t, int i) { _t = t; _i = i; }
        public double Width { get => _t.GetColumnWidth(_i); set => _t.SetColumnWidth(_i, value); }
    }

    public sealed class RowsCollection : IEnumerable
    {
        private readonly Table _t;
        internal RowsCollection(Table t) { _t = t; }
        public int Count => _t.NumRows;
        public Row this[int index] => index >= 0 && index < Count ? new Row(_t, index) : throw new Runtime.Exception(ErrorStatus.InvalidIndex);
        public IEnumerator GetEnumerator() { for (int i = 0; i < Count; i++) yield return new Row(_t, i); }
    }

    public sealed class ColumnsCollection : IEnumerable
    {
        private readonly Table _t;
        internal ColumnsCollection(Table t) { _t = t; }
        public int Count => _t.NumColumns;
        public Column this[int index] => index >= 0 && index < Count ? new Column(_t, index) : throw new Runtime.Exception(ErrorStatus.InvalidIndex);
        public IEnumerator GetEnumerator() { for (int i = 0; i < Count; i++) yield return new Column(_t, i); }
    }

    public sealed class Cell
    {
        private readonly Table _t; private readonly int _r, _c;
        internal Cell(Table t, int r, int c) { _t = t; _r = r; _c = c; }
        public string TextString { get => _t.GetText(_r, _c); set => _t.SetText(_r, _c, value); }
        public double? TextHeight { get => _t.GetTextHeight(_r, _c); set { if (value.HasValue) _t.SetTextHeight(_r, _c, value.Value); } }
    }

    /// <summary>A rectangular block of cells (also the cell indexer of Table.Cells).</summary>
    public sealed class CellRange
    {
        private readonly Table _t;
        internal CellRange(Table t, int top, int left, int bottom, int right) { _t = t; TopRow = top; LeftColumn = left; BottomRow = bottom; RightColumn = right; }
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
        public Cell this[int row, int column] => new Cell(_t, row, column);
    }

    /// <summary>A paper space viewport: a window of the given size on the layout showing model space around ViewCenter.</summary>
    public class Viewport : Entity
    {
        private Point3d _center, _target;
        private double _width = 1, _height = 1, _viewHeight = 1, _twist;
        private Point2d _viewCenter;
        private Vector3d _viewDir = Vector3d.ZAxis;
        private bool _on = true, _locked;
        private int _number = -1;

        public Viewport() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_center); filer.WritePoint3d(_target); filer.WriteDouble(_width); filer.WriteDouble(_height); filer.WriteDouble(_viewHeight);
            filer.WriteDouble(_twist); filer.WritePoint2d(_viewCenter); filer.WriteVector3d(_viewDir); filer.WriteBoolean(_on); filer.WriteBoolean(_locked); filer.WriteInt32(_number);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _center = filer.ReadPoint3d(); _target = filer.ReadPoint3d(); _width = filer.ReadDouble(); _height = filer.ReadDouble(); _viewHeight = filer.ReadDouble();
            _twist = filer.ReadDouble(); _viewCenter = filer.ReadPoint2d(); _viewDir = filer.ReadVector3d(); _on = filer.ReadBoolean(); _locked = filer.ReadBoolean(); _number = filer.ReadInt32();
            return ErrorStatus.OK;
        }

        /// <summary>Paper units per model unit.</summary>
        public double CustomScale { get => _viewHeight == 0 ? 1 : _height / _viewHeight; set { AssertWriteEnabled(); if (value > 0) _viewHeight = _height / value; } }

        private Point3d[] Frame()
        {
            var dx = Vector3d.XAxis * (_width / 2); var dy = Vector3d.YAxis * (_height / 2);
            return new[] { _center - dx - dy, _center + dx - dy, _center + dx + dy, _center - dx + dy };
        }
        internal override IEnumerable<Seg> Pieces() { var f = Frame(); for (int i = 0; i < 4; i++) yield return Seg.Line(f[i], f[(i + 1) % 4]); }
        internal override Plane PlainPlane() => new Plane(_center, Vector3d.ZAxis);
        internal override void SubTransformBy(Matrix3d m)
        {
            var x = Vector3d.XAxis.TransformBy(m);
            _center = _center.TransformBy(m); _width *= x.Length; _height *= Vector3d.YAxis.TransformBy(m).Length;
        }
        internal override List<Point3d> GripPointList() => Frame().ToList();
        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var f = Frame();
            wd.Geometry.Polyline(new Point3dCollection(new[] { f[0], f[1], f[2], f[3], f[0] }), Vector3d.ZAxis, IntPtr.Zero);
            return true;
        }
    }
}
