// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A table of named records; names compare without case. Erased records are skipped unless the
    /// table is taken IncludingErased.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> _records = new List<ObjectId>();
        internal bool _withErased;

        public ObjectId this[string key]
        {
            get
            {
                var id = Find(key);
                if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + key);
                return id;
            }
        }

        public bool Has(string key) => !Find(key).IsNull;

        public ObjectId Add(SymbolTableRecord value)
        {
            AssertWriteEnabled();
            return AddInternal(value);
        }

        internal ObjectId AddInternal(SymbolTableRecord rec)
        {
            if (rec == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (string.IsNullOrEmpty(rec.Name)) throw new Runtime.Exception(ErrorStatus.InvalidSymbolTableName);
            if (rec is BlockTableRecord && IsAnonymousName(rec.Name) && rec.Name.Length == 2) rec._name = UniqueAnonymousName(rec.Name);
            if (Has(rec.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + rec.Name);
            var id = Database.AddObjectInternal(rec, ObjectId, true);
            _records.Add(id);
            return id;
        }

        internal static bool IsAnonymousName(string name) => name.Length >= 2 && name[0] == '*' && "UuEeXxDdAaTt".IndexOf(name[1]) >= 0 && name.Skip(2).All(char.IsDigit);

        private string UniqueAnonymousName(string prefix)
        {
            var used = new HashSet<string>(_records.Select(r => (r.Entry?.Object as SymbolTableRecord)?.Name ?? ""), StringComparer.OrdinalIgnoreCase);
            for (int i = 1; ; i++) if (!used.Contains(prefix + i)) return prefix + i;
        }

        private bool Visible(ObjectId id) => id.Entry != null && !id.Entry.Removed && id.Entry.Object != null && (_withErased || !id.Entry.Erased);

        internal ObjectId Find(string name)
        {
            if (name == null) return ObjectId.Null;
            for (int i = _records.Count - 1; i >= 0; i--)
            {
                var id = _records[i];
                if (Visible(id) && !id.Entry.Erased && string.Equals(((SymbolTableRecord)id.Entry.Object).Name, name, StringComparison.OrdinalIgnoreCase)) return id;
            }
            return ObjectId.Null;
        }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(_records.Where(Visible).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal T WithErased<T>() where T : SymbolTable
        {
            var view = (T)MemberwiseClone();
            view._withErased = true;
            return view;
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(_records.Count);
            foreach (var id in _records) filer.WriteHardOwnershipId(id);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            int n = filer.ReadInt32();
            _records = new List<ObjectId>(n);
            for (int i = 0; i < n; i++) { var id = filer.ReadHardOwnershipId(); if (!id.IsNull) _records.Add(id); }
            return ErrorStatus.OK;
        }
    }

    public sealed class SymbolTableEnumerator : IEnumerator
    {
        private readonly List<ObjectId> _ids;
        private int _i = -1;
        internal SymbolTableEnumerator(List<ObjectId> ids) { _ids = ids; }
        public ObjectId Current => _ids[_i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_i < _ids.Count;
        public void Reset() { _i = -1; }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        internal string _name = "";

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                if (string.IsNullOrEmpty(value)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                var table = OwnerId.Entry?.Object as SymbolTable;
                if (table != null && !string.Equals(_name, value, StringComparison.OrdinalIgnoreCase) && table.Has(value))
                    throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + value);
                AssertWriteEnabled();
                _name = value;
            }
        }

        public bool IsDependent => _name.IndexOf('|') > 0;

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_name);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _name = filer.ReadString();
            return ErrorStatus.OK;
        }
    }

    public sealed class BlockTable : SymbolTable
    {
        public new BlockTable IncludingErased => WithErased<BlockTable>();
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator
    {
        private readonly List<ObjectId> _ids;
        private int _i = -1;
        internal BlockTableRecordEnumerator(List<ObjectId> ids) { _ids = ids; }
        public ObjectId Current => _ids[_i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_i < _ids.Count;
        public void Reset() { _i = -1; }
    }

    /// <summary>A block definition: model space, a paper space layout block, or a named/anonymous block.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public static readonly string ModelSpace = "*Model_Space";
        public static readonly string PaperSpace = "*Paper_Space";

        internal List<ObjectId> _ents = new List<ObjectId>();
        private bool _withErased;
        private Point3d _origin = Point3d.Origin;
        private string _comments = "", _pathName = "";
        private bool _explodable = true, _overlay, _unloaded;
        private UnitsValue _units = UnitsValue.Undefined;
        internal ObjectId LayoutIdInternal;

        public BlockTableRecord() { }

        public ObjectId AppendEntity(Entity entity)
        {
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            AssertWriteEnabled();
            var id = Database.AddObjectInternal(entity, ObjectId, true);
            _ents.Add(id);
            return id;
        }

        private bool Visible(ObjectId id) => id.Entry != null && !id.Entry.Removed && id.Entry.Object != null && (_withErased || !id.Entry.Erased);
        internal IEnumerable<ObjectId> EntityIds => _ents.Where(Visible);

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(_ents.Where(Visible).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public BlockTableRecord IncludingErased
        {
            get { var view = (BlockTableRecord)MemberwiseClone(); view._withErased = true; return view; }
        }

        public ObjectId LayoutId { get => LayoutIdInternal; set { AssertWriteEnabled(); LayoutIdInternal = value; } }
        public bool IsLayout => !LayoutIdInternal.IsNull || string.Equals(_name, ModelSpace, StringComparison.OrdinalIgnoreCase) || _name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => _name.StartsWith("*") && !IsLayout;
        public bool IsFromExternalReference => _pathName.Length > 0;
        public bool IsFromOverlayReference { get => _overlay; set { AssertWriteEnabled(); _overlay = value; } }
        public bool IsDynamicBlock => false;
        public Point3d Origin { get => _origin; set { AssertWriteEnabled(); _origin = value; } }
        public bool Explodable { get => _explodable; set { AssertWriteEnabled(); _explodable = value; } }

        /// <summary>The block references (objects deriving from BlockReference) that point at this block.</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            if (Database == null) return ids;
            foreach (var obj in Database.LiveObjects)
                if (obj is BlockReference && obj.OutFields(FilerType.IdFiler).Items.Any(v => v is IdItem it && it.Kind == IdItem.HardPointer && it.Id == ObjectId))
                    ids.Add(obj.ObjectId);
            return ids;
        }

        /// <summary>The draw order of the block's entities (kept in its extension dictionary as ACAD_SORTENTS).</summary>
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (ExtensionDictionary.IsNull) CreateExtensionDictionary();
                var d = (DBDictionary)ExtensionDictionary.Entry.Object;
                if (d.Contains("ACAD_SORTENTS")) return d.GetAt("ACAD_SORTENTS");
                var t = new DrawOrderTable();
                var id = d.SetAtInternal("ACAD_SORTENTS", t);
                t._block = ObjectId;
                return id;
            }
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_origin); filer.WriteString(_comments); filer.WriteString(_pathName);
            filer.WriteBoolean(_explodable); filer.WriteBoolean(_overlay); filer.WriteBoolean(_unloaded); filer.WriteInt32((int)_units);
            filer.WriteSoftPointerId(LayoutIdInternal);
            filer.WriteInt32(_ents.Count);
            foreach (var id in _ents) filer.WriteHardOwnershipId(id);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _origin = filer.ReadPoint3d(); _comments = filer.ReadString(); _pathName = filer.ReadString();
            _explodable = filer.ReadBoolean(); _overlay = filer.ReadBoolean(); _unloaded = filer.ReadBoolean(); _units = (UnitsValue)filer.ReadInt32();
            LayoutIdInternal = filer.ReadSoftPointerId();
            int n = filer.ReadInt32();
            _ents = new List<ObjectId>(n);
            for (int i = 0; i < n; i++) { var id = filer.ReadHardOwnershipId(); if (!id.IsNull) _ents.Add(id); }
            return ErrorStatus.OK;
        }
    }

    /// <summary>The draw order of a block's entities: entities it lists come first, in its order.</summary>
    public sealed class DrawOrderTable : DBObject
    {
        private List<ObjectId> _order = new List<ObjectId>();
        internal ObjectId _block;

        public ObjectIdCollection GetFullDrawOrder(byte honorSortentsMask)
        {
            var all = (_block.Entry?.Object as BlockTableRecord)?.EntityIds.ToList() ?? new List<ObjectId>();
            var ordered = _order.Where(all.Contains).ToList();
            return new ObjectIdCollection(ordered.Concat(all.Where(id => !ordered.Contains(id))).ToArray());
        }

        private void Reorder(ObjectIdCollection ids, bool toBottom)
        {
            AssertWriteEnabled();
            var moved = ids.Cast<ObjectId>().ToList();
            var rest = GetFullDrawOrder(0).Cast<ObjectId>().Where(id => !moved.Contains(id)).ToList();
            _order = toBottom ? moved.Concat(rest).ToList() : rest.Concat(moved).ToList();
        }

        public void MoveToBottom(ObjectIdCollection ids) => Reorder(ids, true);

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteSoftPointerId(_block);
            filer.WriteInt32(_order.Count);
            foreach (var id in _order) filer.WriteSoftPointerId(id);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _block = filer.ReadSoftPointerId();
            int n = filer.ReadInt32();
            _order = new List<ObjectId>(n);
            for (int i = 0; i < n; i++) _order.Add(filer.ReadSoftPointerId());
            return ErrorStatus.OK;
        }
    }

    public sealed class LayerTable : SymbolTable
    {
    }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        private Color _color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private ObjectId _linetype;
        private LineWeight _lineWeight = LineWeight.ByLineWeightDefault;
        private bool _off, _frozen, _locked, _hidden, _plottable = true;
        private string _description = "";

        public ObjectId LinetypeObjectId { get => _linetype; set { AssertWriteEnabled(); _linetype = value; } }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            FilerColors.WriteColor(filer, _color);
            filer.WriteHardPointerId(_linetype); filer.WriteInt32((int)_lineWeight);
            filer.WriteBoolean(_off); filer.WriteBoolean(_frozen); filer.WriteBoolean(_locked); filer.WriteBoolean(_hidden); filer.WriteBoolean(_plottable);
            filer.WriteString(_description);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _color = FilerColors.ReadColor(filer);
            _linetype = filer.ReadHardPointerId(); _lineWeight = (LineWeight)filer.ReadInt32();
            _off = filer.ReadBoolean(); _frozen = filer.ReadBoolean(); _locked = filer.ReadBoolean(); _hidden = filer.ReadBoolean(); _plottable = filer.ReadBoolean();
            _description = filer.ReadString();
            return ErrorStatus.OK;
        }
    }

    public sealed class TextStyleTable : SymbolTable
    {
    }

    public sealed class TextStyleTableRecord : SymbolTableRecord
    {
        private string _fileName = "txt", _bigFont = "";
        private double _size, _xscale = 1.0, _oblique, _prior = 2.5;
        private bool _vertical, _shapeFile;
        private byte _flagBits;

        public string FileName { get => _fileName; set { AssertWriteEnabled(); _fileName = value ?? ""; } }
        public double TextSize { get => _size; set { AssertWriteEnabled(); _size = value; } }
        public double XScale { get => _xscale; set { AssertWriteEnabled(); _xscale = value; } }
        public double ObliquingAngle { get => _oblique; set { AssertWriteEnabled(); _oblique = value; } }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_fileName); filer.WriteString(_bigFont);
            filer.WriteDouble(_size); filer.WriteDouble(_xscale); filer.WriteDouble(_oblique); filer.WriteDouble(_prior);
            filer.WriteBoolean(_vertical); filer.WriteBoolean(_shapeFile); filer.WriteByte(_flagBits);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _fileName = filer.ReadString(); _bigFont = filer.ReadString();
            _size = filer.ReadDouble(); _xscale = filer.ReadDouble(); _oblique = filer.ReadDouble(); _prior = filer.ReadDouble();
            _vertical = filer.ReadBoolean(); _shapeFile = filer.ReadBoolean(); _flagBits = filer.ReadByte();
            return ErrorStatus.OK;
        }
    }

    public sealed class LinetypeTable : SymbolTable
    {
    }

    /// <summary>A linetype: a pattern of dashes (positive), gaps (negative) and dots (0); a dash may carry a
    /// text or a shape drawn at its end.</summary>
    public sealed class LinetypeTableRecord : SymbolTableRecord
    {
        internal sealed class Dash
        {
            internal double Length, Scale = 1, Rotation;
            internal ObjectId Style;
            internal short Shape;
            internal Vector2d Offset;
            internal string Text = "";
            internal bool UcsOriented;
        }

        private string _ascii = "", _comments = "";
        private double _patternLength;
        private bool _scaledToFit;
        private List<Dash> _dashes = new List<Dash>();

        public string AsciiDescription { get => _ascii; set { AssertWriteEnabled(); _ascii = value ?? ""; } }
        public double PatternLength { get => _patternLength; set { AssertWriteEnabled(); _patternLength = value; } }
        public int NumDashes
        {
            get => _dashes.Count;
            set
            {
                AssertWriteEnabled();
                while (_dashes.Count < value) _dashes.Add(new Dash());
                if (_dashes.Count > value) _dashes.RemoveRange(value, _dashes.Count - value);
            }
        }

        private Dash At(int i) => i >= 0 && i < _dashes.Count ? _dashes[i] : throw new Runtime.Exception(ErrorStatus.InvalidIndex);
        public void SetDashLengthAt(int index, double value) { AssertWriteEnabled(); At(index).Length = value; }
        public void SetShapeStyleAt(int index, ObjectId value) { AssertWriteEnabled(); At(index).Style = value; }
        public void SetShapeNumberAt(int index, int value) { AssertWriteEnabled(); At(index).Shape = (short)value; }
        public void SetShapeOffsetAt(int index, Vector2d value) { AssertWriteEnabled(); At(index).Offset = value; }
        public void SetShapeScaleAt(int index, double value) { AssertWriteEnabled(); At(index).Scale = value; }
        public void SetShapeRotationAt(int index, double value) { AssertWriteEnabled(); At(index).Rotation = value; }
        public void SetShapeIsUcsOrientedAt(int index, bool value) { AssertWriteEnabled(); At(index).UcsOriented = value; }
        public void SetTextAt(int index, string value) { AssertWriteEnabled(); At(index).Text = value ?? ""; }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_ascii); filer.WriteString(_comments); filer.WriteDouble(_patternLength); filer.WriteBoolean(_scaledToFit);
            filer.WriteInt32(_dashes.Count);
            foreach (var d in _dashes)
            {
                filer.WriteDouble(d.Length); filer.WriteDouble(d.Scale); filer.WriteDouble(d.Rotation); filer.WriteHardPointerId(d.Style);
                filer.WriteInt16(d.Shape); filer.WriteVector2d(d.Offset); filer.WriteString(d.Text); filer.WriteBoolean(d.UcsOriented);
            }
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _ascii = filer.ReadString(); _comments = filer.ReadString(); _patternLength = filer.ReadDouble(); _scaledToFit = filer.ReadBoolean();
            int n = filer.ReadInt32();
            _dashes = new List<Dash>(n);
            for (int i = 0; i < n; i++)
                _dashes.Add(new Dash
                {
                    Length = filer.ReadDouble(), Scale = filer.ReadDouble(), Rotation = filer.ReadDouble(), Style = filer.ReadHardPointerId(),
                    Shape = filer.ReadInt16(), Offset = filer.ReadVector2d(), Text = filer.ReadString(), UcsOriented = filer.ReadBoolean(),
                });
            return ErrorStatus.OK;
        }
    }

    public sealed class DimStyleTable : SymbolTable
    {
    }

    /// <summary>A dimension style with the dimension variables the stand-in keeps.</summary>
    public sealed class DimStyleTableRecord : SymbolTableRecord
    {
        private double _asz = 2.5, _txt = 2.5, _scale = 1, _gap = 0.625, _exe = 1.25, _exo = 0.625, _lfac = 1, _cen = 2.5;
        private int _dec = 2;
        private ObjectId _txsty, _blk;

        public ObjectId Dimtxsty { get => _txsty; set { AssertWriteEnabled(); _txsty = value; } }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            foreach (var d in new[] { _asz, _txt, _scale, _gap, _exe, _exo, _lfac, _cen }) filer.WriteDouble(d);
            filer.WriteInt32(_dec); filer.WriteHardPointerId(_txsty); filer.WriteHardPointerId(_blk);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _asz = filer.ReadDouble(); _txt = filer.ReadDouble(); _scale = filer.ReadDouble(); _gap = filer.ReadDouble();
            _exe = filer.ReadDouble(); _exo = filer.ReadDouble(); _lfac = filer.ReadDouble(); _cen = filer.ReadDouble();
            _dec = filer.ReadInt32(); _txsty = filer.ReadHardPointerId(); _blk = filer.ReadHardPointerId();
            return ErrorStatus.OK;
        }
    }

    public sealed class RegAppTable : SymbolTable
    {
    }

    public sealed class RegAppTableRecord : SymbolTableRecord
    {
    }

    public static class SymbolUtilityServices
    {
        public const string LinetypeContinuousName = "Continuous";
        public static readonly string BlockModelSpaceName = BlockTableRecord.ModelSpace;

        private static ObjectId Lookup(ObjectId tableId, string name) => (tableId.Entry?.Object as SymbolTable)?.Find(name) ?? ObjectId.Null;
        public static ObjectId GetBlockModelSpaceId(Database db) => Lookup(db.BlockTableId, BlockModelSpaceName);
    }

    /// <summary>Writes a Color to a filer as method, index and true color (also for entity classes).</summary>
    internal static class FilerColors
    {
        internal static void WriteColor(DwgFiler f, Color c)
        {
            c = c ?? Color.FromColorIndex(ColorMethod.ByLayer, 256);
            f.WriteInt16((short)c.ColorMethod); f.WriteInt16(c.ColorIndex); f.WriteInt32(c.EntityColor.TrueColor);
        }

        internal static Color ReadColor(DwgFiler f)
        {
            var m = (ColorMethod)f.ReadInt16(); short i = f.ReadInt16(); int rgb = f.ReadInt32();
            return m == ColorMethod.ByColor ? Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb) : Color.FromColorIndex(m, i);
        }
    }
}
