// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Named entries (keys compare without case) owning other objects.</summary>
    public class DBDictionary : DBObject, IEnumerable
    {
        private List<KeyValuePair<string, ObjectId>> _items = new List<KeyValuePair<string, ObjectId>>();
        private bool _hard, _withErased;
        private DuplicateRecordCloning _merge = DuplicateRecordCloning.Ignore;

        public DBDictionary() { }

        private bool Visible(ObjectId id) => id.Entry != null && !id.Entry.Removed && id.Entry.Object != null && (_withErased || !id.Entry.Erased);
        private int IndexOf(string key) => _items.FindIndex(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase) && Visible(kv.Value));
        internal IEnumerable<KeyValuePair<string, ObjectId>> Entries => _items.Where(kv => Visible(kv.Value));

        public bool Contains(string key) => key != null && IndexOf(key) >= 0;
        public bool Contains(ObjectId id) => Entries.Any(kv => kv.Value == id);
        public string NameAt(ObjectId id) => Entries.Where(kv => kv.Value == id).Select(kv => kv.Key).FirstOrDefault() ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound);

        public ObjectId GetAt(string entryName)
        {
            int i = entryName == null ? -1 : IndexOf(entryName);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + entryName);
            return _items[i].Value;
        }

        public object this[string key] => GetAt(key);

        /// <summary>Adds or replaces the entry (a replaced object is erased); an object not yet in the
        /// database is added to it, owned by the dictionary.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            AssertWriteEnabled();
            return SetAtInternal(searchKey, newValue);
        }

        internal ObjectId SetAtInternal(string key, DBObject value)
        {
            if (value == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (string.IsNullOrEmpty(key)) throw new Runtime.Exception(ErrorStatus.InvalidKey);
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            int i = IndexOf(key);
            if (i >= 0 && _items[i].Value == value.ObjectId) return value.ObjectId;
            ObjectId id;
            if (value.Entry == null || value.Entry.Removed) id = Database.AddObjectInternal(value, ObjectId, true);
            else
            {
                id = value.ObjectId;
                int j = _items.FindIndex(kv => kv.Value == id);
                if (j >= 0) { _items.RemoveAt(j); if (j < i) i--; }
                if (value.OwnerId != ObjectId) { value.AssertWriteEnabled(); value._ownerId = ObjectId; }
            }
            if (i >= 0)
            {
                var old = _items[i].Value.Entry?.Object;
                _items[i] = new KeyValuePair<string, ObjectId>(key, id);
                if (old != null && !old.IsErased) old.Erase();
            }
            else _items.Add(new KeyValuePair<string, ObjectId>(key, id));
            return id;
        }

        /// <summary>Removes the entry (the object stays, without owner) and returns its id.</summary>
        public ObjectId Remove(string key)
        {
            int i = key == null ? -1 : IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + key);
            return RemoveAt(i);
        }

        private ObjectId RemoveAt(int i)
        {
            AssertWriteEnabled();
            var id = _items[i].Value;
            _items.RemoveAt(i);
            var obj = id.Entry?.Object;
            if (obj != null && obj.OwnerId == ObjectId) { obj.AssertWriteEnabled(); obj._ownerId = ObjectId.Null; }
            return id;
        }

        public void SetName(string oldName, string newName)
        {
            int i = IndexOf(oldName);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            if (Contains(newName) && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase)) throw new Runtime.Exception(ErrorStatus.DuplicateKey);
            AssertWriteEnabled();
            _items[i] = new KeyValuePair<string, ObjectId>(newName, _items[i].Value);
        }

        /// <summary>When true, entries are hard-owned: a wblock clone of the dictionary brings them along.</summary>
        public bool TreatElementsAsHard { get => _hard; set { AssertWriteEnabled(); _hard = value; } }

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Entries.Select(kv => new DBDictionaryEntry(kv.Key, kv.Value)).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteBoolean(_hard);
            filer.WriteInt32((int)_merge);
            filer.WriteInt32(_items.Count);
            foreach (var kv in _items)
            {
                filer.WriteString(kv.Key);
                if (_hard) filer.WriteHardOwnershipId(kv.Value); else filer.WriteSoftOwnershipId(kv.Value);
            }
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _hard = filer.ReadBoolean();
            _merge = (DuplicateRecordCloning)filer.ReadInt32();
            int n = filer.ReadInt32();
            _items = new List<KeyValuePair<string, ObjectId>>(n);
            for (int i = 0; i < n; i++)
            {
                string key = filer.ReadString();
                var id = _hard ? filer.ReadHardOwnershipId() : filer.ReadSoftOwnershipId();
                if (!id.IsNull) _items.Add(new KeyValuePair<string, ObjectId>(key, id));
            }
            return ErrorStatus.OK;
        }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public sealed class DbDictionaryEnumerator : IEnumerator
    {
        private readonly List<DBDictionaryEntry> _items;
        private int _i = -1;
        internal DbDictionaryEnumerator(List<DBDictionaryEntry> items) { _items = items; }
        public DBDictionaryEntry Current => _items[_i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_i < _items.Count;
        public void Reset() { _i = -1; }
    }

    /// <summary>A record of typed values (group codes below 1000) in a dictionary.</summary>
    public class Xrecord : DBObject
    {
        private List<TypedValue> _data = new List<TypedValue>();
        private bool _xlate = true;
        private DuplicateRecordCloning _merge = DuplicateRecordCloning.Ignore;

        public Xrecord() { }

        public ResultBuffer Data
        {
            get => _data.Count == 0 ? null : new ResultBuffer(_data.ToArray());
            set { AssertWriteEnabled(); _data = value == null ? new List<TypedValue>() : value.AsArray().Select(TypedValue.Normalize).ToList(); }
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteBoolean(_xlate);
            filer.WriteInt32((int)_merge);
            filer.WriteInt32(_data.Count);
            var lf = (ListFiler)filer;
            foreach (var tv in _data)
            {
                filer.WriteInt16(tv.TypeCode);
                if (tv.Value is ObjectId id) lf.Items.Add(new IdItem(id, IdKind(tv.TypeCode)));
                else lf.WriteValue(tv.Value);
            }
            return ErrorStatus.OK;
        }

        private static byte IdKind(int code) =>
            code >= 360 && code < 370 ? IdItem.HardOwner : code >= 350 && code < 360 ? IdItem.SoftOwner :
            (code >= 340 && code < 350) || (code >= 390 && code < 400) ? IdItem.HardPointer : IdItem.SoftPointer;

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _xlate = filer.ReadBoolean();
            _merge = (DuplicateRecordCloning)filer.ReadInt32();
            int n = filer.ReadInt32();
            var lf = (ListFiler)filer;
            _data = new List<TypedValue>(n);
            for (int i = 0; i < n; i++) { short code = filer.ReadInt16(); _data.Add(new TypedValue(code, lf.ReadValue())); }
            return ErrorStatus.OK;
        }
    }

    public sealed class ResultBuffer : DisposableWrapper, IEnumerable
    {
        private readonly List<TypedValue> _items = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { if (values != null) _items.AddRange(values); }

        public void Add(TypedValue value) => _items.Add(value);
        public TypedValue[] AsArray() => _items.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_items.ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => "(" + string.Join(",", _items) + ")";
        public override bool Equals(object obj) => obj is ResultBuffer rb && rb._items.SequenceEqual(_items);
        public override int GetHashCode() => _items.Count;
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly TypedValue[] _items;
        private int _i = -1;
        internal ResultBufferEnumerator(TypedValue[] items) { _items = items; }
        public TypedValue Current => _i >= 0 && _i < _items.Length ? _items[_i] : throw new InvalidOperationException();
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_i < _items.Length;
        public void Reset() { _i = -1; }
    }

    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }

        public short TypeCode { get; }
        public object Value { get; }

        public bool Equals(TypedValue other) => TypeCode == other.TypeCode && Equals(Value, other.Value);
        public override bool Equals(object obj) => obj is TypedValue tv && Equals(tv);
        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);
        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";

        /// <summary>The value converted to the type the drawing stores for its group code (as the host
        /// returns it when read back), e.g. an enum given for 1071 becomes an Int32.</summary>
        internal static TypedValue Normalize(TypedValue tv)
        {
            object v = tv.Value;
            if (v == null) return tv;
            var inv = CultureInfo.InvariantCulture;
            try
            {
                switch (Kind(tv.TypeCode))
                {
                    case 's': v = v is ObjectId id ? id.Handle.ToString() : Convert.ToString(v, inv); break;
                    case 'd': v = Convert.ToDouble(v, inv); break;
                    case 'h': v = Convert.ToInt16(v, inv); break;
                    case 'i': v = Convert.ToInt32(v, inv); break;
                    case 'l': v = Convert.ToInt64(v, inv); break;
                    case 'p':
                        v = v is Point2d p2 ? new Point3d(p2.X, p2.Y, 0) : v is Vector3d v3 ? new Point3d(v3.X, v3.Y, v3.Z) : (Point3d)v;
                        break;
                    case 'b': v = (byte[])v; break;
                    case 'o': v = (ObjectId)v; break;
                }
            }
            catch (System.Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidResBuf, "eInvalidResBuf: group code " + tv.TypeCode);
            }
            return new TypedValue(tv.TypeCode, v);
        }

        private static char Kind(int c)
        {
            if (c < 0) return ' ';
            if (c < 10 || (c >= 100 && c <= 105) || (c >= 300 && c < 310) || (c >= 410 && c < 420) || (c >= 430 && c < 440) || (c >= 470 && c < 480) || c == 999 || (c >= 1000 && c <= 1003) || c == 1005) return 's';
            if (c < 40 || (c >= 110 && c <= 112) || (c >= 210 && c < 220) || (c >= 1010 && c <= 1013)) return 'p';
            if (c < 60 || (c >= 113 && c < 150) || (c >= 220 && c < 240) || (c >= 460 && c < 470) || (c >= 1040 && c <= 1042)) return 'd';
            if (c < 80 || (c >= 170 && c < 180) || (c >= 270 && c < 290) || (c >= 370 && c < 390) || (c >= 400 && c < 410) || c == 1070) return 'h';
            if ((c >= 90 && c < 100) || (c >= 420 && c < 430) || (c >= 440 && c < 460) || c == 1071) return 'i';
            if (c >= 160 && c < 170) return 'l';
            if ((c >= 310 && c < 320) || c == 1004) return 'b';
            if ((c >= 320 && c < 370) || (c >= 390 && c < 400) || (c >= 480 && c < 482)) return 'o';
            return ' ';
        }
    }

    public enum DxfCode
    {
        Invalid = -9999, XDictionary = -6, PReactors = -5, Operator = -4, XDataStart = -3, FirstEntityId = -2, HeaderId = -2, End = -1,
        Start = 0, Text = 1, XRefPath = 1, ShapeName = 2, BlockName = 2, AttributeTag = 2, SymbolTableName = 2, MlineStyleName = 2,
        SymbolTableRecordName = 2, AttributePrompt = 3, DimStyleName = 3, LinetypeProse = 3, TextFontFile = 3, Description = 3,
        DimPostString = 3, TextBigFontFile = 4, DimensionAlternativePrefixSuffix = 4, CLShapeName = 4, SymbolTableRecordComments = 4,
        Handle = 5, DimensionBlock = 5, DimBlk1 = 6, LinetypeName = 6, DimBlk2 = 7, TextStyleName = 7, LayerName = 8, CLShapeText = 9,
        XCoordinate = 10, YCoordinate = 20, ZCoordinate = 30, Elevation = 38, Thickness = 39, Real = 40, TxtSize = 40, TxtStyleXScale = 41,
        ViewWidth = 41, ViewportAspect = 41, TxtStylePSize = 42, ViewLensLength = 42, ViewFrontClip = 43, ViewBackClip = 44,
        ShapeXOffset = 44, ShapeYOffset = 45, ViewHeight = 45, ShapeScale = 46, PixelScale = 47, LinetypeScale = 48, DashLength = 49,
        MlineOffset = 49, LinetypeElement = 49, Angle = 50, ViewportSnapAngle = 50, ViewportTwist = 51, Visibility = 60, LayerLinetype = 61,
        Color = 62, HasSubentities = 66, ViewportVisibility = 67, ViewportActive = 68, ViewportNumber = 69, Int16 = 70, ViewMode = 71,
        TxtStyleFlags = 71, RegAppFlags = 71, CircleSides = 72, LinetypeAlign = 72, ViewportZoom = 73, LinetypePdc = 73, ViewportIcon = 74,
        ViewportSnap = 75, ViewportGrid = 76, ViewportSnapStyle = 77, ViewportSnapPair = 78, Int32 = 90, Subclass = 100,
        EmbeddedObjectStart = 101, ControlString = 102, DimVarHandle = 105, UcsOrg = 110, UcsOrientationX = 111, UcsOrientationY = 112,
        XReal = 140, ViewBrightness = 141, ViewContrast = 142, Int64 = 160, XInt16 = 170, NormalX = 210, NormalY = 220, NormalZ = 230,
        XXInt16 = 270, Int8 = 280, RenderMode = 281, Bool = 290, XTextString = 300, BinaryChunk = 310, ArbitraryHandle = 320,
        SoftPointerId = 330, HardPointerId = 340, SoftOwnershipId = 350, HardOwnershipId = 360, LineWeight = 370, PlotStyleNameType = 380,
        PlotStyleNameId = 390, ExtendedInt16 = 400, LayoutName = 410, ColorRgb = 420, ColorName = 430, Alpha = 440, GradientObjType = 450,
        GradientPatType = 451, GradientTintType = 452, GradientColCount = 453, GradientAngle = 460, GradientShift = 461,
        GradientTintVal = 462, GradientColVal = 463, GradientName = 470, Comment = 999,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002, ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004, ExtendedDataHandle = 1005, ExtendedDataXCoordinate = 1010, ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXDisp = 1012, ExtendedDataWorldXDir = 1013, ExtendedDataYCoordinate = 1020, ExtendedDataWorldYCoordinate = 1021,
        ExtendedDataWorldYDisp = 1022, ExtendedDataWorldYDir = 1023, ExtendedDataZCoordinate = 1030, ExtendedDataWorldZCoordinate = 1031,
        ExtendedDataWorldZDisp = 1032, ExtendedDataWorldZDir = 1033, ExtendedDataReal = 1040, ExtendedDataDist = 1041,
        ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071,
    }
}
