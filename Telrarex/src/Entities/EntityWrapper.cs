using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.Overrules;
using Telrarex.Styles;
using Telrarex.UI;

namespace Telrarex.Entities
{
    /// <summary>
    /// Base of every entity wrapper. A wrapper stands for one host entity and keeps its own
    /// properties in the entity's xdata under the application name: the application name item, the
    /// type name, the Int32 version, the style GUID string, then every property marked with
    /// XPropertyAttribute and, last, the handles of the related entities. The stored properties are
    /// read on first access (OnProperty), so a wrapper built by an overrule costs nothing until it
    /// is used.
    /// </summary>
    public class EntityWrapper
    {
        #region Fields

        protected Entity _acadEnt;

        /// <summary>
        /// The overrule that built the wrapper, or null for a wrapper made by hand. The default
        /// behaviour of every overruled member is reached through it.
        /// </summary>
        private readonly Overrule _overrule;

        /// <summary>
        /// -1 until the scale is known: loaded from xdata, set by SetToDefault or by a caller.
        /// </summary>
        protected double _overallScale = -1;

        private Guid _styleId = Guid.Empty;
        private Style _style;
        private readonly List<ObjectId> _relations = new List<ObjectId>();

        private bool _xPropLoaded;
        private bool _isLoading;
        private bool _setToDefaultContext;

        /// <summary>
        /// The marked properties of each wrapper type, in their stored order.
        /// </summary>
        private static readonly Dictionary<Type, List<KeyValuePair<PropertyInfo, XPropertyAttribute>>> s_xProperties =
            new Dictionary<Type, List<KeyValuePair<PropertyInfo, XPropertyAttribute>>>();

        /// <summary>
        /// Longest binary chunk one xdata item can hold.
        /// </summary>
        private const int MaxChunkSize = 127;

        #endregion

        #region Construction

        public EntityWrapper(Entity acadEnt)
            : this(acadEnt, null)
        {
        }

        public EntityWrapper(Entity acadEnt, Overrule overrule)
        {
            _acadEnt = acadEnt;
            _overrule = overrule;
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Builds the wrapper named by the entity's xdata header, or returns null for an entity
        /// that is not one of ours.
        /// </summary>
        public static EntityWrapper GetWrapper(Entity ent)
        {
            return OverrulesHelper.GetWrapper(ent, null);
        }

        public static EntityWrapper OpenWrapper(Transaction tr, ObjectId id, OpenMode mode, bool openErased = false, bool forceOpenOnLockedLayer = false)
        {
            return GetWrapper(tr.GetObject(id, mode, openErased, forceOpenOnLockedLayer) as Entity);
        }

        /// <summary>
        /// Makes the layer of the style current, creating it when the drawing lacks it, so entities
        /// created next land on it. A style that keeps the current layer changes nothing.
        /// </summary>
        public static void InitLayer(Database db, Style style)
        {
            ICommonStyle commonStyle = style as ICommonStyle;
            if (db == null || commonStyle == null || string.IsNullOrEmpty(commonStyle.LayerName)
                || commonStyle.LayerName == LayerNameConverter.Current)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                ObjectId layerId;
                if (layers.Has(commonStyle.LayerName))
                {
                    layerId = layers[commonStyle.LayerName];
                }
                else
                {
                    layers.UpgradeOpen();
                    LayerTableRecord layer = new LayerTableRecord { Name = commonStyle.LayerName };
                    layerId = layers.Add(layer);
                    tr.AddNewlyCreatedDBObject(layer, true);
                }
                db.Clayer = layerId;
                tr.Commit();
            }
        }

        /// <summary>
        /// Names of the layers of the active document; empty without a document.
        /// </summary>
        public static List<string> GetActiveDocumentLayers()
        {
            List<string> names = new List<string>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return names;

            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                LayerTable layers = (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in layers)
                {
                    names.Add(((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name);
                }
                tr.Commit();
            }
            return names;
        }

        /// <summary>
        /// Brings the entities of an opened drawing whose stored version is older than their
        /// wrapper's CurrentVersion up to date: first the raw xdata (ConvertOldXData, after which
        /// the properties are read again), then the properties (ConvertOldVersion). A failing
        /// entity is traced and skipped.
        /// </summary>
        public static void ConvertProperties(Database db)
        {
            if (db == null)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The ids are collected first, because converting may add entities to the block
                // records being walked.
                List<ObjectId> ids = new List<ObjectId>();
                BlockTable blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId blockId in blocks)
                {
                    BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                    foreach (ObjectId id in block)
                        ids.Add(id);
                }

                foreach (ObjectId id in ids)
                {
                    try
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        OverrulesHelper.EntityHeader header = OverrulesHelper.GetEntityHeader(ent);
                        if (header == null)
                            continue;
                        EntityWrapper wrapper = GetWrapper(ent);
                        if (wrapper == null || header.Version >= wrapper.CurrentVersion)
                            continue;
                        if (wrapper.ConvertOldXData(header.Version, db))
                            wrapper.LoadXProp();
                        wrapper.ConvertOldVersion(header.Version, db);
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine("ConvertProperties: " + ex.ToString());
                    }
                }
                tr.Commit();
            }
        }

        #endregion

        #region Properties

        public Entity BaseEntity
        {
            get { return _acadEnt; }
        }

        public virtual string EntityName
        {
            get { return GetType().Name; }
        }

        public virtual string ReferenceToGOST
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Written into the xdata header; the major version sits in the high byte.
        /// </summary>
        public virtual int CurrentVersion
        {
            get { return 0x0100; }
        }

        public Guid StyleId
        {
            get
            {
                OnProperty();
                return _styleId;
            }
            set
            {
                OnProperty();
                _styleId = value;
            }
        }

        /// <summary>
        /// The drawing's copy of the style when the entity is in a drawing, else the shared style
        /// of that id.
        /// </summary>
        public virtual Style Style
        {
            get
            {
                OnProperty();
                if ((_style == null || _style.Id != _styleId) && _styleId != Guid.Empty && StyleManager.Instance != null)
                {
                    Database db = _acadEnt.Database;
                    _style = (db != null ? StyleManager.Instance.GetStyle(db, _styleId) : null) ?? StyleManager.Instance[_styleId];
                }
                return _style;
            }
            set
            {
                OnProperty();
                _style = value;
                _styleId = value == null ? Guid.Empty : value.Id;
            }
        }

        /// <summary>
        /// Setting a name picks the style of that name among those available for this entity type;
        /// an unknown name changes nothing.
        /// </summary>
        public string StyleName
        {
            get
            {
                Style style = Style;
                return style == null ? string.Empty : style.Name;
            }
            set
            {
                Database db = _acadEnt.Database ?? HostApplicationServices.WorkingDatabase;
                Style style = StyleManager.Instance.GetAvailableStylesForEntity(db, GetType()).FirstOrDefault(s => s.Name == value);
                if (style != null)
                    Style = style;
            }
        }

        /// <summary>
        /// Drawing scale of the entity's sizes. Zero and negative scales are rejected.
        /// </summary>
        [XProperty(1040, 1.0)]
        public virtual double OverallScale
        {
            get
            {
                OnProperty();
                return _overallScale;
            }
            set
            {
                OnProperty();
                if (value <= double.Epsilon)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NonPlanarEntity);
                }
                double oldOverallScale = _overallScale;
                _overallScale = value;
                SubOverallScaleChanged(oldOverallScale, _overallScale);
            }
        }

        public Color Color
        {
            get
            {
                OnProperty();
                return _acadEnt.Color;
            }
            set
            {
                OnProperty();
                _acadEnt.Color = value;
            }
        }

        /// <summary>
        /// True while LoadXProp fills the properties from xdata.
        /// </summary>
        protected internal bool IsLoading
        {
            get { return _isLoading; }
        }

        /// <summary>
        /// True while SetToDefault assigns the default values.
        /// </summary>
        protected bool SetToDefaultContext
        {
            get { return _setToDefaultContext; }
        }

        #endregion

        #region Stored properties

        /// <summary>
        /// Called by every stored property before it is read or written: the first call reads the
        /// xdata.
        /// </summary>
        protected void OnProperty()
        {
            if (_xPropLoaded)
                return;
            _xPropLoaded = true;
            LoadXProp();
        }

        /// <summary>
        /// Writes the header, the marked properties and the relations into the entity's xdata.
        /// </summary>
        public virtual void SaveXProp()
        {
            OnProperty();

            ResultBuffer rb = new ResultBuffer(
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, TelrarexApp.RegAppName(_acadEnt.Database)),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, GetType().Name),
                new TypedValue((int)DxfCode.ExtendedDataInteger32, CurrentVersion),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, _styleId == Guid.Empty ? string.Empty : _styleId.ToString()));

            foreach (KeyValuePair<PropertyInfo, XPropertyAttribute> prop in GetXProperties(GetType()))
            {
                if (!prop.Key.CanRead)
                    continue;
                short code = prop.Value.TypeCode;
                object value = prop.Key.GetValue(this, null);
                if (code == (short)DxfCode.ExtendedDataBinaryChunk)
                {
                    // A buffer longer than one item is split into consecutive chunks.
                    byte[] data = value as byte[] ?? new byte[0];
                    for (int pos = 0; pos == 0 || pos < data.Length; pos += MaxChunkSize)
                    {
                        byte[] chunk = new byte[Math.Min(MaxChunkSize, data.Length - pos)];
                        Array.Copy(data, pos, chunk, 0, chunk.Length);
                        rb.Add(new TypedValue(code, chunk));
                    }
                    continue;
                }
                rb.Add(new TypedValue(code, ToXDataValue(code, value)));
            }

            foreach (ObjectId id in _relations)
            {
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, id.Handle.Value.ToString("X")));
            }

            _acadEnt.XData = rb;
            // The drawing keeps a copy of each style its entities use (a style made for this entity alone is known nowhere else).
            if (_styleId != Guid.Empty && _acadEnt.Database != null)
                StyleManager.Instance.UseStyle(_acadEnt.Database, _styleId);
        }

        /// <summary>
        /// Reads the style and the marked properties back from the xdata, in the order SaveXProp
        /// wrote them. Data of another version is read while its items still match the marked
        /// properties; the properties after the first mismatch take their defaults. Without xdata
        /// (a new entity) every property takes its default and the entity the default style.
        /// </summary>
        public virtual void LoadXProp()
        {
            _xPropLoaded = true;

            ResultBuffer rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);
            if (rb == null)
            {
                SetDefaults();
                return;
            }

            TypedValue[] items = rb.AsArray();
            _isLoading = true;
            try
            {
                if (items.Length > 3 && items[3].TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                {
                    // An empty or malformed string leaves the entity without a style.
                    Guid.TryParse(items[3].Value as string, out _styleId);
                }

                int pos = 4;
                bool inOrder = true;
                foreach (KeyValuePair<PropertyInfo, XPropertyAttribute> prop in GetXProperties(GetType()))
                {
                    short code = prop.Value.TypeCode;
                    object value;
                    if (inOrder && pos < items.Length && items[pos].TypeCode == code)
                    {
                        if (code == (short)DxfCode.ExtendedDataBinaryChunk)
                        {
                            List<byte> data = new List<byte>();
                            while (pos < items.Length && items[pos].TypeCode == code)
                                data.AddRange((byte[])items[pos++].Value);
                            value = data.ToArray();
                        }
                        else
                        {
                            value = items[pos++].Value;
                        }
                    }
                    else
                    {
                        inOrder = false;
                        if (!prop.Value.HasDefValue)
                            continue;
                        value = prop.Value.DefaultValue;
                    }

                    if (!prop.Key.CanWrite)
                        continue;
                    try
                    {
                        prop.Key.SetValue(this, ToPropertyType(value, prop.Key.PropertyType), null);
                    }
                    catch (System.Exception ex)
                    {
                        // A stored value the setter refuses leaves the property as it was.
                        Trace.WriteLine("LoadXProp " + prop.Key.Name + ": " + ex.ToString());
                    }
                }

                _relations.Clear();
                Database db = _acadEnt.Database;
                for (; pos < items.Length && db != null; pos++)
                {
                    if (items[pos].TypeCode != (short)DxfCode.ExtendedDataHandle)
                        continue;
                    Handle handle = new Handle(Convert.ToInt64(items[pos].Value.ToString(), 16));
                    _relations.Add(db.GetObjectId(false, handle, 0));
                }
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Gives every marked property its default value and the entity the default style of its
        /// type, then brings the entity into the shape the wrapper expects (Validate).
        /// </summary>
        public void SetToDefault()
        {
            SetDefaults();
            Validate();
        }

        private void SetDefaults()
        {
            OnProperty();
            _setToDefaultContext = true;
            try
            {
                foreach (KeyValuePair<PropertyInfo, XPropertyAttribute> prop in GetXProperties(GetType()))
                {
                    if (prop.Value.HasDefValue && prop.Key.CanWrite)
                        prop.Key.SetValue(this, ToPropertyType(prop.Value.DefaultValue, prop.Key.PropertyType), null);
                }
                InitDefaultStyle();
            }
            finally
            {
                _setToDefaultContext = false;
            }
        }

        /// <summary>
        /// Gives the entity the default style of its type.
        /// </summary>
        protected void InitDefaultStyle()
        {
            OnProperty();
            _style = StyleManager.GetDefaultStyle(GetType());
            _styleId = _style == null ? Guid.Empty : _style.Id;
        }

        /// <summary>
        /// Copies every style property of the "Overridable" category to the entity property of the
        /// same name and type.
        /// </summary>
        public virtual void LoadDefaultsFromStyle()
        {
            Style style = Style;
            if (style == null)
                return;

            string overridable = new SibCategoryAttribute("Overridable").Category;
            foreach (PropertyInfo styleProp in style.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                CategoryAttribute category = (CategoryAttribute)Attribute.GetCustomAttribute(styleProp, typeof(CategoryAttribute), true);
                if (category == null || category.Category != overridable || !styleProp.CanRead)
                    continue;
                try
                {
                    PropertyInfo prop = GetType().GetProperty(styleProp.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (prop == null || !prop.CanWrite || !prop.PropertyType.IsAssignableFrom(styleProp.PropertyType))
                        continue;
                    prop.SetValue(this, styleProp.GetValue(style, null), null);
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("LoadDefaultsFromStyle " + styleProp.Name + ": " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Stores the properties and marks the graphics modified, so the entity is drawn anew.
        /// </summary>
        public void Redraw()
        {
            SaveXProp();
            _acadEnt.RecordGraphicsModified(true);
        }

        /// <summary>
        /// Repairs the host entity into the shape the wrapper expects; false if it cannot.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Converts the raw xdata of an older version; true when it was rewritten.
        /// </summary>
        protected virtual bool ConvertOldXData(int oldVersion, Database db)
        {
            return false;
        }

        /// <summary>
        /// Converts the properties of an older version, after they have been read.
        /// </summary>
        protected virtual void ConvertOldVersion(int oldVersion, Database db)
        {
        }

        /// <summary>
        /// Called whenever OverallScale changes; dOld is -1 when the old scale was not known.
        /// </summary>
        protected internal virtual void SubOverallScaleChanged(double dOld, double dNew)
        {
        }

        /// <summary>
        /// Marked properties, most derived type first, each type in declaration order; an
        /// overridden property counts once.
        /// </summary>
        private static List<KeyValuePair<PropertyInfo, XPropertyAttribute>> GetXProperties(Type type)
        {
            lock (s_xProperties)
            {
                List<KeyValuePair<PropertyInfo, XPropertyAttribute>> list;
                if (s_xProperties.TryGetValue(type, out list))
                    return list;

                list = new List<KeyValuePair<PropertyInfo, XPropertyAttribute>>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    PropertyInfo[] props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    foreach (PropertyInfo prop in props.OrderBy(p => p.MetadataToken))
                    {
                        if (!names.Add(prop.Name))
                            continue;
                        XPropertyAttribute attr = (XPropertyAttribute)Attribute.GetCustomAttribute(prop, typeof(XPropertyAttribute), true);
                        if (attr != null)
                            list.Add(new KeyValuePair<PropertyInfo, XPropertyAttribute>(prop, attr));
                    }
                }
                s_xProperties[type] = list;
                return list;
            }
        }

        /// <summary>
        /// The value in the type the DXF code stores: enums and booleans as integers.
        /// </summary>
        private static object ToXDataValue(short code, object value)
        {
            switch (code)
            {
                case (short)DxfCode.ExtendedDataAsciiString:
                    return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
                case (short)DxfCode.ExtendedDataReal:
                case (short)DxfCode.ExtendedDataDist:
                case (short)DxfCode.ExtendedDataScale:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case (short)DxfCode.ExtendedDataInteger16:
                    return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case (short)DxfCode.ExtendedDataInteger32:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        /// <summary>
        /// A stored or default value in the type of the property.
        /// </summary>
        private static object ToPropertyType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type == typeof(bool))
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Relations

        /// <summary>
        /// Links another entity to this one; the link is stored with the properties.
        /// </summary>
        public void AddRelation(ObjectId id)
        {
            OnProperty();
            if (!_relations.Contains(id))
                _relations.Add(id);
        }

        public int CountRelation()
        {
            OnProperty();
            return _relations.Count;
        }

        public ObjectId GetRelation(int index)
        {
            OnProperty();
            return _relations[index];
        }

        /// <summary>
        /// Queues the related entities, so each runs DoActionRelation once the change is done.
        /// </summary>
        public void InitActionRelation()
        {
            OnProperty();
            foreach (ObjectId id in _relations)
                RelationManager.Instance.Relations.Add(id);
        }

        /// <summary>
        /// Follows a change of a related entity.
        /// </summary>
        public virtual void DoActionRelation()
        {
        }

        #endregion

        #region Overruled members

        // Each default goes to the overrule's own default (its public base* method). A wrapper
        // built by hand, or by an overrule of another kind, uses a private overrule of the needed
        // kind.

        private T Ovr<T>() where T : Overrule, new()
        {
            return _overrule as T ?? DefaultOverrule<T>.Instance;
        }

        private static class DefaultOverrule<T> where T : Overrule, new()
        {
            internal static readonly T Instance = new T();
        }

        #region Drawable

        public virtual bool WorldDraw(WorldDraw wd)
        {
            return Ovr<DrawableOverruleEx>().baseWorldDraw(_acadEnt, wd);
        }

        public virtual void ViewportDraw(ViewportDraw vd)
        {
            Ovr<DrawableOverruleEx>().baseViewportDraw(_acadEnt, vd);
        }

        public virtual int ViewportDrawLogicalFlags(ViewportDraw vd)
        {
            return Ovr<DrawableOverruleEx>().baseViewportDrawLogicalFlags(_acadEnt, vd);
        }

        public virtual int SetAttributes(DrawableTraits traits)
        {
            return Ovr<DrawableOverruleEx>().baseSetAttributes(_acadEnt, traits);
        }

        #endregion

        #region Grips

        public virtual void GetGripPoints(Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
        {
            Ovr<GripOverruleEx>().baseGetGripPoints(_acadEnt, gripPoints, snapModes, geometryIds);
        }

        public virtual void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            Ovr<GripOverruleEx>().baseGetGripPoints(_acadEnt, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
        }

        public virtual void MoveGripPointsAt(IntegerCollection indices, Vector3d offset)
        {
            Ovr<GripOverruleEx>().baseMoveGripPointsAt(_acadEnt, indices, offset);
        }

        public virtual void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            Ovr<GripOverruleEx>().baseMoveGripPointsAt(_acadEnt, grips, offset, bitFlags);
        }

        public virtual void OnGripStatusChanged(GripStatus status)
        {
            Ovr<GripOverruleEx>().baseOnGripStatusChanged(_acadEnt, status);
        }

        public virtual void GetStretchPoints(Point3dCollection stretchPoints)
        {
            Ovr<GripOverruleEx>().baseGetStretchPoints(_acadEnt, stretchPoints);
        }

        public virtual void MoveStretchPointsAt(IntegerCollection indices, Vector3d offset)
        {
            Ovr<GripOverruleEx>().baseMoveStretchPointsAt(_acadEnt, indices, offset);
        }

        #endregion

        #region Transform

        /// <summary>
        /// Transforms the entity, folds the scale of the transform into OverallScale and queues
        /// the related entities.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform)
        {
            Ovr<TransformOverruleEx>().baseTransformBy(_acadEnt, transform);

            double scale = Math.Abs(transform.GetScale());
            if (OverallScale > 0 && Math.Abs(scale - 1.0) > Tolerance.Global.EqualPoint)
            {
                OverallScale *= scale;
                SaveXProp();
            }
            InitActionRelation();
        }

        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            return Ovr<TransformOverruleEx>().baseGetTransformedCopy(_acadEnt, transform);
        }

        public virtual void Explode(DBObjectCollection entitySet)
        {
            Ovr<TransformOverruleEx>().baseExplode(_acadEnt, entitySet);
        }

        public virtual bool CloneMeForDragging()
        {
            return Ovr<TransformOverruleEx>().baseCloneMeForDragging(_acadEnt);
        }

        public virtual bool HideMeForDragging()
        {
            return Ovr<TransformOverruleEx>().baseHideMeForDragging(_acadEnt);
        }

        #endregion

        #region Object

        public virtual DBObject DeepClone(DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            return Ovr<ObjectOverruleEx>().baseDeepClone(_acadEnt, ownerObject, idMap, isPrimary);
        }

        public virtual DBObject WblockClone(RXObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            return Ovr<ObjectOverruleEx>().baseWblockClone(_acadEnt, ownerObject, idMap, isPrimary);
        }

        public virtual void Open(OpenMode mode)
        {
            Ovr<ObjectOverruleEx>().baseOpen(_acadEnt, mode);
        }

        public virtual void Close()
        {
            Ovr<ObjectOverruleEx>().baseClose(_acadEnt);
        }

        public virtual void Erase(bool erasing)
        {
            Ovr<ObjectOverruleEx>().baseErase(_acadEnt, erasing);
        }

        public virtual void Cancel()
        {
            Ovr<ObjectOverruleEx>().baseCancel(_acadEnt);
        }

        #endregion

        #region Properties, snaps and extents

        public virtual Guid GetClassID()
        {
            return Ovr<PropertiesOverruleEx>().baseGetClassID(_acadEnt);
        }

        public virtual void List()
        {
            Ovr<PropertiesOverruleEx>().baseList(_acadEnt);
        }

        public virtual bool IsContentSnappable()
        {
            return Ovr<OsnapOverruleEx>().baseIsContentSnappable(_acadEnt);
        }

        public virtual void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            Ovr<OsnapOverruleEx>().baseGetObjectSnapPoints(_acadEnt, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
        }

        public virtual Extents3d GetGeomExtents()
        {
            return Ovr<GeometryOverruleEx>().baseGetGeomExtents(_acadEnt);
        }

        #endregion

        #endregion
    }
}
