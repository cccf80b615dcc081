// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotRotation { Degrees000 = 0, Degrees090 = 1, Degrees180 = 2, Degrees270 = 3 }
    public enum PlotPaperUnit { Inches = 0, Millimeters = 1, Pixels = 2 }

    /// <summary>Page setup of a layout: paper size and printable margins in millimetres (ISO A3 landscape
    /// by default), plot origin and rotation.</summary>
    public class PlotSettings : DBObject
    {
        private string _name = "", _media = "ISO_A3_(420.00_x_297.00_MM)", _device = "None";
        private Point2d _paper = new Point2d(420, 297), _origin = Point2d.Origin;
        private Point2d _marginMin = Point2d.Origin, _marginMax = Point2d.Origin;
        private PlotRotation _rotation = PlotRotation.Degrees000;
        private PlotPaperUnit _units = PlotPaperUnit.Millimeters;
        internal bool ModelTypeInternal;

        public PlotSettings() { }

        public bool ModelType => ModelTypeInternal;
        public Point2d PlotOrigin => _origin;
        public PlotRotation PlotRotation => _rotation;
        public PlotPaperUnit PlotPaperUnits => _units;
        /// <summary>MinPoint: left and bottom margin; MaxPoint: right and top margin (millimetres).</summary>
        public Extents2d PlotPaperMargins => new Extents2d(_marginMin, _marginMax);

        /// <summary>Size of the printable area as seen on the sheet (rotation applied).</summary>
        internal Point2d PrintableSize
        {
            get
            {
                double w = _paper.X - _marginMin.X - _marginMax.X, h = _paper.Y - _marginMin.Y - _marginMax.Y;
                bool turned = _rotation == PlotRotation.Degrees090 || _rotation == PlotRotation.Degrees270;
                double k = _units == PlotPaperUnit.Inches ? 1 / 25.4 : 1;
                return turned ? new Point2d(h * k, w * k) : new Point2d(w * k, h * k);
            }
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_name); filer.WriteString(_media); filer.WriteString(_device);
            filer.WritePoint2d(_paper); filer.WritePoint2d(_origin); filer.WritePoint2d(_marginMin); filer.WritePoint2d(_marginMax);
            filer.WriteInt32((int)_rotation); filer.WriteInt32((int)_units); filer.WriteBoolean(ModelTypeInternal);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _name = filer.ReadString(); _media = filer.ReadString(); _device = filer.ReadString();
            _paper = filer.ReadPoint2d(); _origin = filer.ReadPoint2d(); _marginMin = filer.ReadPoint2d(); _marginMax = filer.ReadPoint2d();
            _rotation = (PlotRotation)filer.ReadInt32(); _units = (PlotPaperUnit)filer.ReadInt32(); ModelTypeInternal = filer.ReadBoolean();
            return ErrorStatus.OK;
        }
    }

    public sealed class Layout : PlotSettings
    {
        private string _layoutName = "";
        private int _tabOrder;
        internal ObjectId BlockTableRecordIdInternal;

        public Layout() { }

        public string LayoutName { get => _layoutName; set { AssertWriteEnabled(); _layoutName = value ?? ""; } }
        public int TabOrder { get => _tabOrder; set { AssertWriteEnabled(); _tabOrder = value; } }
        public ObjectId BlockTableRecordId => BlockTableRecordIdInternal;

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_layoutName); filer.WriteInt32(_tabOrder); filer.WriteSoftPointerId(BlockTableRecordIdInternal);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _layoutName = filer.ReadString(); _tabOrder = filer.ReadInt32(); BlockTableRecordIdInternal = filer.ReadSoftPointerId();
            return ErrorStatus.OK;
        }
    }

    /// <summary>The layouts of the working database; CurrentLayout switches between model space ("Model") and
    /// the paper space layouts.</summary>
    public sealed class LayoutManager : RXObject
    {
        private static readonly LayoutManager s_current = new LayoutManager();
        private LayoutManager() { }
        public static LayoutManager Current => s_current;

        private static Database Db => HostApplicationServices.WorkingDatabase ?? throw new Runtime.Exception(ErrorStatus.NoDatabase);

        internal static ObjectId FindLayout(Database db, string name)
        {
            var dict = db.LayoutDictionaryId.Entry?.Object as DBDictionary;
            if (dict == null) return ObjectId.Null;
            foreach (var kv in dict.Entries)
                if (kv.Value.Entry.Object is Layout l && string.Equals(l.LayoutName, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return ObjectId.Null;
        }

        public string CurrentLayout
        {
            get
            {
                var db = Db;
                if (db.TileMode) return (FindLayout(db, "Model").Entry?.Object as Layout)?.LayoutName ?? "Model";
                return (FindLayout(db, db.CurrentPaperLayout).Entry?.Object as Layout)?.LayoutName ?? db.CurrentPaperLayout;
            }
            set
            {
                var db = Db;
                var id = FindLayout(db, value);
                if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + value);
                var layout = (Layout)id.Entry.Object;
                if (layout.ModelType) db.TileMode = true;
                else { db.TileMode = false; db.CurrentPaperLayout = layout.LayoutName; }
                LayoutSwitched?.Invoke(this, EventArgs.Empty);
            }
        }

        public ObjectId GetLayoutId(string name) => FindLayout(Db, name);

        public event EventHandler LayoutSwitched;
    }

    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
        LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18,
        LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50,
        LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211,
    }

    /// <summary>Shows a LineWeight as the host's property palette does ("0.25 mm", "ByLayer", ...).</summary>
    public class LineWeightConverter : TypeConverter
    {
        public LineWeightConverter() { }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => new StandardValuesCollection(Enum.GetValues(typeof(LineWeight)));

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is LineWeight lw)
            {
                switch (lw)
                {
                    case LineWeight.ByLayer: return "ByLayer";
                    case LineWeight.ByBlock: return "ByBlock";
                    case LineWeight.ByLineWeightDefault: return "Default";
                    default: return ((int)lw / 100.0).ToString("0.00", culture ?? CultureInfo.CurrentCulture) + " mm";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                s = s.Trim();
                foreach (LineWeight lw in Enum.GetValues(typeof(LineWeight)))
                    if (string.Equals((string)ConvertTo(context, culture, lw, typeof(string)), s, StringComparison.OrdinalIgnoreCase)) return lw;
                var num = new string(s.TakeWhile(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(',', '.');
                if (double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out var mm))
                {
                    int v = (int)Math.Round(mm * 100);
                    foreach (LineWeight lw in Enum.GetValues(typeof(LineWeight))) if ((int)lw == v) return lw;
                }
                throw new FormatException("Not a line weight: " + s);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>A table style: a name and a description (the stand-in's tables keep their own cell formats).</summary>
    public sealed class TableStyle : DBObject
    {
        private string _name = "", _description = "";
        public TableStyle() { }
        public string Name { get => _name; set { AssertWriteEnabled(); _name = value ?? ""; } }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_name); filer.WriteString(_description);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _name = filer.ReadString(); _description = filer.ReadString();
            return ErrorStatus.OK;
        }
    }

    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3, Mline = 4, Class = 6, Axis = 7 }

    public struct SubentityId : IEquatable<SubentityId>
    {
        public static SubentityId Null => default(SubentityId);
        public SubentityType Type { get; }
        public IntPtr IndexPtr { get; }
        public bool Equals(SubentityId o) => Type == o.Type && IndexPtr == o.IndexPtr;
        public override bool Equals(object obj) => obj is SubentityId s && Equals(s);
        public override int GetHashCode() => (int)Type ^ IndexPtr.GetHashCode();
        public static bool operator ==(SubentityId a, SubentityId b) => a.Equals(b);
        public static bool operator !=(SubentityId a, SubentityId b) => !a.Equals(b);
    }

    /// <summary>A path to a (sub)entity: the ids from the outermost container (a block reference) down to the entity.</summary>
    public struct FullSubentityPath : IEquatable<FullSubentityPath>
    {
        private readonly ObjectId[] _ids;
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { _ids = (ObjectId[])objectIds?.Clone() ?? new ObjectId[0]; SubentId = subentId; }
        public static FullSubentityPath Null => default(FullSubentityPath);
        public bool IsNull => _ids == null || _ids.Length == 0;
        public SubentityId SubentId { get; }
        public ObjectId[] GetObjectIds() => (ObjectId[])(_ids ?? new ObjectId[0]).Clone();
        public bool Equals(FullSubentityPath o) => SubentId == o.SubentId && (_ids ?? new ObjectId[0]).SequenceEqual(o._ids ?? new ObjectId[0]);
        public override bool Equals(object obj) => obj is FullSubentityPath p && Equals(p);
        public override int GetHashCode() => IsNull ? 0 : _ids[0].GetHashCode() ^ SubentId.GetHashCode();
        public static bool operator ==(FullSubentityPath a, FullSubentityPath b) => a.Equals(b);
        public static bool operator !=(FullSubentityPath a, FullSubentityPath b) => !a.Equals(b);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Base of the drawing's spatial and layer filters (only declared: the add-in names the namespace).</summary>
    public abstract class Filter : DBObject { }
}
