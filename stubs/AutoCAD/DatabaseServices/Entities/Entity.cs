// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Base of the drawable database objects. The public operations (transform, explode, grips, snap, list,
    /// extents, drawing) go through the applicable overrules first and end in the entity's plain behaviour, the
    /// internal virtual members below, which each entity type fills in.</summary>
    public abstract class Entity : DBObject
    {
        private Color _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private string _layer = "0", _linetype = "ByLayer", _plotStyle = "ByLayer", _material = "ByLayer";
        private ObjectId _layerId, _linetypeId, _materialId;
        private double _ltScale = 1.0;
        private LineWeight _lineWeight = LineWeight.ByLayer;
        private Transparency _transparency;
        private bool _visible = true;

        protected Entity() { }

        #region Display properties
        public Color Color { get => _color; set { AssertWriteEnabled(); _color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256); } }
        public int ColorIndex
        {
            get => _color.ColorIndex;
            set { AssertWriteEnabled(); _color = Color.FromColorIndex(value == 256 ? ColorMethod.ByLayer : value == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, (short)value); }
        }
        public EntityColor EntityColor => _color.EntityColor;

        public string Layer
        {
            get => _layerId.IsNull ? _layer : NameOf(_layerId, _layer);
            set { AssertWriteEnabled(); var id = Lookup(value, db => db.LayerTableId); if (!id.IsNull) _layerId = id; _layer = value; }
        }
        public ObjectId LayerId { get => _layerId; set { AssertWriteEnabled(); _layerId = value; _layer = NameOf(value, _layer); } }

        public string Linetype
        {
            get => _linetypeId.IsNull ? _linetype : NameOf(_linetypeId, _linetype);
            set { AssertWriteEnabled(); var id = Lookup(value, db => db.LinetypeTableId); if (!id.IsNull) _linetypeId = id; _linetype = value; }
        }
        public ObjectId LinetypeId { get => _linetypeId; set { AssertWriteEnabled(); _linetypeId = value; _linetype = NameOf(value, _linetype); } }

        public double LinetypeScale { get => _ltScale; set { AssertWriteEnabled(); _ltScale = value; } }
        public LineWeight LineWeight { get => _lineWeight; set { AssertWriteEnabled(); _lineWeight = value; } }
        public Transparency Transparency { get => _transparency; set { AssertWriteEnabled(); _transparency = value; } }
        public bool Visible { get => _visible; set { AssertWriteEnabled(); _visible = value; } }
        public string BlockName => NameOf(OwnerId, "");

        /// <summary>The object of an id as the stand-in holds it (no open, no transaction); null for null or removed ids.</summary>
        internal static DBObject Peek(ObjectId id) => id.Entry == null || id.Entry.Removed ? null : id.Entry.Object;

        private static string NameOf(ObjectId id, string fallback)
        {
            if (id.IsNull) return fallback;
            try { return (Entity.Peek(id) as SymbolTableRecord)?.Name ?? fallback; } catch { return fallback; }
        }

        private ObjectId Lookup(string name, Func<Database, ObjectId> table)
        {
            var db = Database ?? HostApplicationServices.WorkingDatabase;
            if (db == null || string.IsNullOrEmpty(name)) return ObjectId.Null;
            try
            {
                var t = Peek(table(db)) as SymbolTable;
                return t != null && t.Has(name) ? t[name] : ObjectId.Null;
            }
            catch { return ObjectId.Null; }
        }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(Database ?? HostApplicationServices.WorkingDatabase);

        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            LayerId = db.Clayer;
            LinetypeId = db.Celtype;
            LinetypeScale = db.Celtscale;
            LineWeight = db.Celweight;
            SubSetDatabaseDefaults(db);
        }

        internal virtual void SubSetDatabaseDefaults(Database db) { }

        public void SetPropertiesFrom(Entity entity)
        {
            if (entity == null) return;
            AssertWriteEnabled();
            _color = entity._color; _layer = entity._layer; _layerId = entity._layerId; _linetype = entity._linetype; _linetypeId = entity._linetypeId;
            _ltScale = entity._ltScale; _lineWeight = entity._lineWeight; _transparency = entity._transparency; _visible = entity._visible;
            _plotStyle = entity._plotStyle; _material = entity._material; _materialId = entity._materialId;
        }
        #endregion

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            var c = _color.EntityColor;
            filer.WriteInt16((short)c.ColorMethod);
            filer.WriteInt16(c.ColorMethod == ColorMethod.ByColor ? (short)0 : c.ColorIndex);
            filer.WriteInt32(c.TrueColor);
            filer.WriteHardPointerId(_layerId); filer.WriteString(_layer);
            filer.WriteHardPointerId(_linetypeId); filer.WriteString(_linetype);
            filer.WriteDouble(_ltScale); filer.WriteInt32((int)_lineWeight); filer.WriteBoolean(_visible);
            filer.WriteString(_plotStyle); filer.WriteString(_material); filer.WriteHardPointerId(_materialId);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            var m = (ColorMethod)filer.ReadInt16(); short i = filer.ReadInt16(); int rgb = filer.ReadInt32();
            _color = m == ColorMethod.ByColor ? Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb) : Color.FromColorIndex(m, i);
            _layerId = filer.ReadHardPointerId(); _layer = filer.ReadString();
            _linetypeId = filer.ReadHardPointerId(); _linetype = filer.ReadString();
            _ltScale = filer.ReadDouble(); _lineWeight = (LineWeight)filer.ReadInt32(); _visible = filer.ReadBoolean();
            _plotStyle = filer.ReadString(); _material = filer.ReadString(); _materialId = filer.ReadHardPointerId();
            return ErrorStatus.OK;
        }

        #region Geometry, through the overrules
        public Extents3d GeometricExtents
            => Overrule.Run<GeometryOverrule, Extents3d>(this, nameof(GeometricExtents), null, o => o.GetGeomExtents(this), PlainExtents);

        public Extents3d? Bounds
        {
            get { try { return GeometricExtents; } catch (Runtime.Exception) { return null; } }
        }

        internal Extents3d PlainExtents()
        {
            var pts = ExtentPoints().ToList();
            if (pts.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidExtents);
            var e = new Extents3d(pts[0], pts[0]);
            foreach (var p in pts) e.AddPoint(p);
            return e;
        }

        public bool IsPlanar => PlainIsPlanar;
        internal virtual bool PlainIsPlanar => true;

        public Plane GetPlane()
        {
            if (!PlainIsPlanar) throw new Runtime.Exception(ErrorStatus.NonPlanarEntity);
            return PlainPlane();
        }

        public void TransformBy(Matrix3d transform)
            => Overrule.Run<TransformOverrule>(this, nameof(TransformBy), null, o => o.TransformBy(this, transform), () => PlainTransformBy(transform));

        internal void PlainTransformBy(Matrix3d transform) { AssertWriteEnabled(); SubTransformBy(transform); }

        internal Entity PlainTransformedCopy(Matrix3d transform)
        {
            var c = (Entity)Clone();
            c.SubTransformBy(transform);
            return c;
        }

        public void Explode(DBObjectCollection entitySet)
            => Overrule.Run<TransformOverrule>(this, nameof(Explode), null, o => o.Explode(this, entitySet), () => SubExplode(entitySet));

        public void List() => Overrule.Run<PropertiesOverrule>(this, nameof(List), null, o => o.List(this), PlainList);

        internal void PlainList()
        {
            var sb = new StringBuilder();
            sb.Append("\n                  ").Append(GetRXClass().DxfName).Append("  Layer: \"").Append(Layer).Append("\"\n");
            sb.Append("                            Space: ").Append(BlockName).Append('\n');
            if (!ObjectId.IsNull) sb.Append("                   Handle = ").Append(Handle.ToString()).Append('\n');
            SubList(sb);
            Host.Write(sb.ToString());
        }

        internal static string Pt(Point3d p) => "X=" + DrawnPrimitive.F(p.X) + "  Y=" + DrawnPrimitive.F(p.Y) + "  Z=" + DrawnPrimitive.F(p.Z);
        #endregion

        #region Grips, stretch points, object snap
        public void GetGripPoints(Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
            => Overrule.Run<GripOverrule>(this, nameof(GetGripPoints) + "1", null, o => o.GetGripPoints(this, gripPoints, snapModes, geometryIds),
                () => { foreach (var p in GripPointList()) gripPoints.Add(p); });

        public void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
            => Overrule.Run<GripOverrule>(this, nameof(GetGripPoints) + "2", null, o => o.GetGripPoints(this, grips, curViewUnitSize, gripSize, curViewDir, bitFlags),
                () => PlainGripData(grips));

        internal void PlainGripData(GripDataCollection grips)
        {
            int i = 0;
            foreach (var p in GripPointList()) grips.Add(new GripData { GripPoint = p, AppData = new IntPtr(i++) });
        }

        public void MoveGripPointsAt(IntegerCollection indices, Vector3d offset)
            => Overrule.Run<GripOverrule>(this, nameof(MoveGripPointsAt) + "1", null, o => o.MoveGripPointsAt(this, indices, offset),
                () => PlainMoveGrips(indices, offset));

        public void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
            => Overrule.Run<GripOverrule>(this, nameof(MoveGripPointsAt) + "2", null, o => o.MoveGripPointsAt(this, grips, offset, bitFlags),
                () => PlainMoveGrips(GripIndexes(grips), offset));

        internal List<int> GripIndexes(GripDataCollection grips)
        {
            var pts = GripPointList();
            var res = new List<int>();
            foreach (GripData g in grips)
            {
                int i = (int)g.AppData.ToInt64();
                if (i < 0 || i >= pts.Count || !pts[i].IsEqualTo(g.GripPoint)) i = pts.FindIndex(p => p.IsEqualTo(g.GripPoint));
                if (i >= 0) res.Add(i);
            }
            return res;
        }

        internal void PlainMoveGrips(IEnumerable<int> indices, Vector3d offset)
        {
            var list = indices.Distinct().ToList();
            if (list.Count == 0) return;
            AssertWriteEnabled();
            SubMoveGripPoints(list, offset);
        }

        internal void PlainMoveStretch(IEnumerable<int> indices, Vector3d offset)
        {
            var list = indices.Distinct().ToList();
            if (list.Count == 0) return;
            AssertWriteEnabled();
            SubMoveStretchPoints(list, offset);
        }

        public void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform,
            Point3dCollection snapPoints, IntegerCollection geometryIds)
            => Overrule.Run<OsnapOverrule>(this, nameof(GetObjectSnapPoints), null,
                o => o.GetObjectSnapPoints(this, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds),
                () => { foreach (var p in SnapPointList(snapMode, pickPoint, lastPoint)) snapPoints.Add(p); });

        #endregion

        #region Drawing
        internal override int SubSetAttributes(DrawableTraits traits)
        {
            traits.SetupForEntity(this);
            return 0;
        }

        public void Draw() { }
        #endregion

        #region Plain behaviour each entity type fills in
        internal abstract Plane PlainPlane();
        internal abstract void SubTransformBy(Matrix3d m);
        /// <summary>Curve pieces of the entity, in world coordinates (empty for non-curves).</summary>
        internal virtual IEnumerable<Seg> Pieces() => Enumerable.Empty<Seg>();
        internal virtual IEnumerable<Point3d> ExtentPoints() => Pieces().SelectMany(s => s.ExtentPoints());
        internal virtual List<Point3d> GripPointList() => new List<Point3d>();
        internal virtual void SubMoveGripPoints(List<int> indices, Vector3d offset) => SubTransformBy(Matrix3d.Displacement(offset));
        internal virtual List<Point3d> StretchPointList() => GripPointList();
        internal virtual void SubMoveStretchPoints(List<int> indices, Vector3d offset) => SubMoveGripPoints(indices, offset);
        internal virtual void SubExplode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        internal virtual void SubList(StringBuilder sb) { }

        internal virtual IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            var pieces = Pieces().ToList();
            switch (mode)
            {
                case ObjectSnapModes.ModeEnd:
                    foreach (var s in pieces) { yield return s.A; yield return s.B; }
                    break;
                case ObjectSnapModes.ModeMid:
                    foreach (var s in pieces) yield return s.PointAt(0.5);
                    break;
                case ObjectSnapModes.ModeCenter:
                    foreach (var s in pieces) if (s.IsArc) yield return s.C;
                    break;
                case ObjectSnapModes.ModeNear:
                    if (pieces.Count > 0) yield return pieces.Select(s => s.PointAt(s.Closest(pick))).OrderBy(p => p.DistanceTo(pick)).First();
                    break;
                case ObjectSnapModes.ModePerp:
                    foreach (var s in pieces)
                    {
                        double t = s.Closest(last, !s.IsArc);
                        if (s.IsArc || (t >= 0 && t <= 1)) yield return s.PointAt(t);
                    }
                    break;
                case ObjectSnapModes.ModeQuad:
                    foreach (var s in pieces.Where(x => x.IsArc))
                        for (int q = 0; q < 4; q++)
                        {
                            var p = s.C + s.X * (s.R * Math.Cos(q * Math.PI / 2)) + s.Y * (s.R * Math.Sin(q * Math.PI / 2));
                            if (s.Contains(p)) yield return p;
                        }
                    break;
            }
        }

        #endregion
    }

}
