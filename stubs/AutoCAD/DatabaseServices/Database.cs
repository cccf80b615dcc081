// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        MicroInches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
        Dekameters = 15, Hectometers = 16, Gigameters = 17, Astronomical = 18, LightYears = 19, Parsecs = 20,
    }
    public enum MeasurementValue { English = 0, Metric = 1 }
    public enum DwgVersion { Current = 0, AC1015 = 23, AC1018 = 25, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33, Newest = 33 }

    /// <summary>An in-memory drawing: a store of objects with ids and handles, its symbol tables, the named
    /// objects dictionary and the header variables.</summary>
    public sealed class Database : RXObject
    {
        private readonly Dictionary<long, DbEntry> _entries = new Dictionary<long, DbEntry>();
        private long _handseed = 1;
        internal bool Loading;

        public Database() : this(true, false) { }
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            ObjectContextManager = new ObjectContextManager(this);
            Cannoscale = ObjectContextManager.Scales.GetContext("1:1") as AnnotationScale;
            if (buildDefaultDrawing) BuildDefaultDrawing();
            DatabaseConstructed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The drawing's transactions. The host part may replace it by a derived manager.</summary>
        public TransactionManager TransactionManager { get; internal set; }
        public ObjectContextManager ObjectContextManager { get; }
        public string Filename { get; private set; } = "";
        public string OriginalFileName { get; private set; } = "";
        public bool UndoRecording { get; private set; } = true;
        public void DisableUndoRecording(bool disable) { UndoRecording = !disable; }

        #region Store
        internal DbEntry EntryOf(long handle, bool create)
        {
            if (_entries.TryGetValue(handle, out var e)) return e;
            if (!create) return null;
            e = new DbEntry(this, handle);
            _entries[handle] = e;
            if (handle >= _handseed) _handseed = handle + 1;
            return e;
        }

        internal IEnumerable<DBObject> LiveObjects => _entries.Values.Where(e => e.Object != null && !e.Removed && !e.Erased).Select(e => e.Object).ToList();

        /// <summary>Adds an object: gives it an id and a handle, registers it with the top transaction
        /// (or as opened without one) and fires ObjectAppended.</summary>
        internal ObjectId AddObjectInternal(DBObject obj, ObjectId owner, bool fire)
        {
            if (obj == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (obj.Entry != null && !obj.Entry.Removed) throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            var e = EntryOf(_handseed, true);
            e.Object = obj;
            obj.Entry = e;
            obj._ownerId = owner;
            if (obj._createdIn == null || obj._createdIn.Ended) (TransactionManager.TopTransaction ?? TransactionManager.Loose).RegisterCreated(obj);
            obj.OnAddedToDatabase(this);
            if (fire && !Loading) ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            var e = EntryOf(objHandle.Value, false);
            if (e == null || e.Object == null)
            {
                if (!createIfNotFound) throw new Runtime.Exception(ErrorStatus.UnknownHandle);
                e = EntryOf(objHandle.Value, true);
            }
            return new ObjectId(e);
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            var e = EntryOf(handle.Value, false);
            id = e != null && e.Object != null && !e.Removed ? new ObjectId(e) : ObjectId.Null;
            return !id.IsNull;
        }

        private T Get<T>(ObjectId id) where T : DBObject => id.Entry?.Object as T;
        #endregion

        #region Tables and header
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId DimStyleTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }

        private ObjectId NodEntry(string key)
        {
            var nod = Get<DBDictionary>(NamedObjectsDictionaryId);
            return nod != null && nod.Contains(key) ? nod.GetAt(key) : ObjectId.Null;
        }
        public ObjectId LayoutDictionaryId => NodEntry("ACAD_LAYOUT");
        public ObjectId MLeaderStyleDictionaryId => NodEntry("ACAD_MLEADERSTYLE");
        public ObjectId TableStyleDictionaryId => NodEntry("ACAD_TABLESTYLE");

        public ObjectId Clayer { get; set; }
        public ObjectId Celtype { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Dimstyle { get; set; }
        public ObjectId Tablestyle { get; set; }
        public ObjectId MLeaderstyle { get; set; }
        public LineWeight Celweight { get; set; } = LineWeight.ByLayer;
        public double Celtscale { get; set; } = 1.0;
        public double Ltscale { get; set; } = 1.0;
        public double Textsize { get; set; } = 2.5;
        public double Dimscale { get; set; } = 1.0;
        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;
        public MeasurementValue Measurement { get; set; } = MeasurementValue.Metric;
        public Point3d Ucsorg { get; set; } = Point3d.Origin;
        public Vector3d Ucsxdir { get; set; } = new Vector3d(1, 0, 0);
        public Vector3d Ucsydir { get; set; } = new Vector3d(0, 1, 0);
        public bool AnnoAllVisible { get; set; } = true;
        public int Pdmode { get; set; }
        public double Pdsize { get; set; }

        /// <summary>The current annotation scale (CANNOSCALE).</summary>
        public AnnotationScale Cannoscale
        {
            get => ObjectContextManager.Scales.CurrentContext as AnnotationScale;
            set { if (value != null) ObjectContextManager.Scales.CurrentContext = value; }
        }

        /// <summary>True while model space is current (the "Model" layout), false in a paper space layout.</summary>
        public bool TileMode { get; set; } = true;
        internal string CurrentPaperLayout = "Layout1";

        public ObjectId CurrentSpaceId
        {
            get
            {
                var bt = Get<BlockTable>(BlockTableId);
                if (bt == null) return ObjectId.Null;
                if (TileMode) return bt.Has(BlockTableRecord.ModelSpace) ? bt[BlockTableRecord.ModelSpace] : ObjectId.Null;
                var layout = Get<Layout>(LayoutManager.FindLayout(this, CurrentPaperLayout));
                return layout != null ? layout.BlockTableRecordId : bt.Has(BlockTableRecord.PaperSpace) ? bt[BlockTableRecord.PaperSpace] : ObjectId.Null;
            }
        }

        private Layout CurrentPaperLayoutObject => Get<Layout>(LayoutManager.FindLayout(this, CurrentPaperLayout));

        /// <summary>Paper space limits: the printable area of the current paper layout.</summary>
        public Point2d Plimmin => Point2d.Origin;
        public Point2d Plimmax
        {
            get
            {
                var l = CurrentPaperLayoutObject;
                if (l == null) return new Point2d(420, 297);
                var s = l.PrintableSize;
                return new Point2d(s.X, s.Y);
            }
        }

        /// <summary>Ids of the viewports of the current layout (paper space: the overall viewport first).</summary>
        public ObjectIdCollection GetViewports(bool bGetPaperspaceVports)
        {
            var ids = new ObjectIdCollection();
            var space = Get<BlockTableRecord>(CurrentSpaceId);
            if (space == null || TileMode) return ids;
            foreach (ObjectId id in space)
                if (id.Entry?.Object?.GetType().Name == "Viewport") ids.Add(id);
            return ids;
        }

        private void BuildDefaultDrawing()
        {
            Loading = true;
            try
            {
                BlockTableId = AddRoot(new BlockTable());
                LayerTableId = AddRoot(new LayerTable());
                TextStyleTableId = AddRoot(new TextStyleTable());
                LinetypeTableId = AddRoot(new LinetypeTable());
                DimStyleTableId = AddRoot(new DimStyleTable());
                RegAppTableId = AddRoot(new RegAppTable());
                NamedObjectsDictionaryId = AddRoot(new DBDictionary());

                var lt = Get<LinetypeTable>(LinetypeTableId);
                lt.AddInternal(new LinetypeTableRecord { Name = "ByBlock" });
                lt.AddInternal(new LinetypeTableRecord { Name = "ByLayer" });
                Celtype = lt.AddInternal(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
                var continuous = Celtype;
                Celtype = lt["ByLayer"];
                Clayer = Get<LayerTable>(LayerTableId).AddInternal(new LayerTableRecord { Name = "0", LinetypeObjectId = continuous });
                Textstyle = Get<TextStyleTable>(TextStyleTableId).AddInternal(new TextStyleTableRecord { Name = "Standard", FileName = "txt", TextSize = 0 });
                Dimstyle = Get<DimStyleTable>(DimStyleTableId).AddInternal(new DimStyleTableRecord { Name = "Standard", Dimtxsty = Textstyle });
                Get<RegAppTable>(RegAppTableId).AddInternal(new RegAppTableRecord { Name = "ACAD" });

                var nod = Get<DBDictionary>(NamedObjectsDictionaryId);
                ObjectId NewDict(string key) { var d = new DBDictionary(); var id = nod.SetAtInternal(key, d); d.CloseIfNew(); return id; }
                var layouts = Get<DBDictionary>(NewDict("ACAD_LAYOUT"));
                NewDict("ACAD_GROUP");
                var mls = Get<DBDictionary>(NewDict("ACAD_MLEADERSTYLE"));
                var tss = Get<DBDictionary>(NewDict("ACAD_TABLESTYLE"));

                var bt = Get<BlockTable>(BlockTableId);
                var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
                var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
                bt.AddInternal(ms); bt.AddInternal(ps);
                var model = new Layout { LayoutName = "Model", TabOrder = 0, ModelTypeInternal = true, BlockTableRecordIdInternal = ms.ObjectId };
                var layout1 = new Layout { LayoutName = "Layout1", TabOrder = 1, BlockTableRecordIdInternal = ps.ObjectId };
                ms.LayoutIdInternal = layouts.SetAtInternal("Model", model);
                ps.LayoutIdInternal = layouts.SetAtInternal("Layout1", layout1);
                model.CloseIfNew(); layout1.CloseIfNew();

                var mlstyle = NewStyleObject("MLeaderStyle");
                if (mlstyle != null) { MLeaderstyle = mls.SetAtInternal("Standard", mlstyle); mlstyle.CloseIfNew(); }
                var tstyle = new TableStyle { Name = "Standard" };
                Tablestyle = tss.SetAtInternal("Standard", tstyle);
                tstyle.CloseIfNew();
            }
            finally { Loading = false; }
        }

        private static DBObject NewStyleObject(string typeName)
        {
            var t = DwgText.FindType(typeName);
            try
            {
                if (t == null || t.IsAbstract) return null;
                var obj = (DBObject)Activator.CreateInstance(t, true);
                var name = t.GetProperty("Name");
                if (name != null && name.CanWrite && name.PropertyType == typeof(string)) name.SetValue(obj, "Standard");
                return obj;
            }
            catch (System.Exception) { return null; }
        }

        private ObjectId AddRoot(DBObject obj)
        {
            var id = AddObjectInternal(obj, ObjectId.Null, false);
            obj.CloseIfNew();
            return id;
        }

        /// <summary>Header variables as named values, for the drawing file.</summary>
        private Dictionary<string, object> HeaderItems()
        {
            IdItem Id(ObjectId id) => new IdItem(id, IdItem.SoftPointer);
            var scales = string.Join("|", ObjectContextManager.Scales.OfType<AnnotationScale>().Select(s => s.Name + ";" + s.PaperUnits.ToString("R") + ";" + s.DrawingUnits.ToString("R")));
            return new Dictionary<string, object>
            {
                ["BLOCKTABLE"] = Id(BlockTableId), ["LAYERTABLE"] = Id(LayerTableId), ["STYLETABLE"] = Id(TextStyleTableId),
                ["LTYPETABLE"] = Id(LinetypeTableId), ["DIMSTYLETABLE"] = Id(DimStyleTableId), ["APPIDTABLE"] = Id(RegAppTableId),
                ["NOD"] = Id(NamedObjectsDictionaryId), ["CLAYER"] = Id(Clayer), ["CELTYPE"] = Id(Celtype), ["TEXTSTYLE"] = Id(Textstyle),
                ["DIMSTYLE"] = Id(Dimstyle), ["CTABLESTYLE"] = Id(Tablestyle), ["CMLEADERSTYLE"] = Id(MLeaderstyle),
                ["CELWEIGHT"] = (int)Celweight, ["CELTSCALE"] = Celtscale, ["LTSCALE"] = Ltscale, ["TEXTSIZE"] = Textsize,
                ["DIMSCALE"] = Dimscale, ["INSUNITS"] = (int)Insunits, ["MEASUREMENT"] = (int)Measurement, ["UCSORG"] = Ucsorg,
                ["UCSXDIR"] = Ucsxdir, ["UCSYDIR"] = Ucsydir, ["ANNOALLVISIBLE"] = AnnoAllVisible, ["PDMODE"] = Pdmode, ["PDSIZE"] = Pdsize,
                ["TILEMODE"] = TileMode, ["CTAB"] = CurrentPaperLayout, ["SCALES"] = scales, ["CANNOSCALE"] = Cannoscale?.Name ?? "",
            };
        }

        private void ReadHeader(Dictionary<string, object> h)
        {
            T V<T>(string k, T def) => h.TryGetValue(k, out var v) && v is T t ? t : def;
            ObjectId I(string k) => h.TryGetValue(k, out var v) && v is IdItem it ? it.Id : ObjectId.Null;
            BlockTableId = I("BLOCKTABLE"); LayerTableId = I("LAYERTABLE"); TextStyleTableId = I("STYLETABLE");
            LinetypeTableId = I("LTYPETABLE"); DimStyleTableId = I("DIMSTYLETABLE"); RegAppTableId = I("APPIDTABLE");
            NamedObjectsDictionaryId = I("NOD"); Clayer = I("CLAYER"); Celtype = I("CELTYPE"); Textstyle = I("TEXTSTYLE");
            Dimstyle = I("DIMSTYLE"); Tablestyle = I("CTABLESTYLE"); MLeaderstyle = I("CMLEADERSTYLE");
            Celweight = (LineWeight)V("CELWEIGHT", (int)LineWeight.ByLayer); Celtscale = V("CELTSCALE", 1.0); Ltscale = V("LTSCALE", 1.0);
            Textsize = V("TEXTSIZE", 2.5); Dimscale = V("DIMSCALE", 1.0); Insunits = (UnitsValue)V("INSUNITS", (int)UnitsValue.Millimeters);
            Measurement = (MeasurementValue)V("MEASUREMENT", 1); Ucsorg = V("UCSORG", Point3d.Origin);
            Ucsxdir = V("UCSXDIR", new Vector3d(1, 0, 0)); Ucsydir = V("UCSYDIR", new Vector3d(0, 1, 0));
            AnnoAllVisible = V("ANNOALLVISIBLE", true); Pdmode = V("PDMODE", 0); Pdsize = V("PDSIZE", 0.0);
            TileMode = V("TILEMODE", true); CurrentPaperLayout = V("CTAB", "Layout1");
            foreach (var s in V("SCALES", "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var p = s.Split(';');
                if (p.Length == 3 && !ObjectContextManager.Scales.HasContext(p[0]))
                    ObjectContextManager.Scales.AddContext(new AnnotationScale { Name = p[0], PaperUnits = double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture), DrawingUnits = double.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) });
            }
            var cs = V("CANNOSCALE", "");
            if (ObjectContextManager.Scales.HasContext(cs)) Cannoscale = (AnnotationScale)ObjectContextManager.Scales.GetContext(cs);
        }
        #endregion

        #region Files
        public void SaveAs(string fileName, DwgVersion version) => SaveAs(fileName, false, version, null);

        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security)
        {
            BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
            try
            {
                long HandleOf(ObjectId id) => id.Entry != null && id.Entry.Db == this && !id.Entry.Removed && !id.Entry.Erased && id.Entry.Object != null ? id.Entry.Handle : 0;
                var sb = new StringBuilder();
                sb.Append(DwgText.Magic).Append('\n');
                foreach (var kv in HeaderItems()) sb.Append('$').Append(kv.Key).Append(' ').Append(DwgText.Format(kv.Value, HandleOf)).Append('\n');
                foreach (var e in _entries.Values.OrderBy(x => x.Handle))
                {
                    if (e.Object == null || e.Removed || e.Erased) continue;
                    sb.Append("OBJECT ").Append(e.Handle.ToString("X")).Append(' ').Append(DwgText.TypeName(e.Object.GetType())).Append('\n');
                    foreach (var v in e.Object.OutFields(FilerType.FileFiler).Items) sb.Append(DwgText.Format(v, HandleOf)).Append('\n');
                }
                if (bBakAndRename && File.Exists(fileName)) File.Copy(fileName, Path.ChangeExtension(fileName, ".bak"), true);
                File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false));
                Filename = Path.GetFullPath(fileName);
            }
            catch (System.Exception)
            {
                AbortSave?.Invoke(this, EventArgs.Empty);
                throw;
            }
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        }

        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password) => ReadFile(fileName);

        private void ReadFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
            var bytes = File.ReadAllBytes(fileName);
            var lines = DwgText.ReadEncoding(bytes).GetString(bytes).Split('\n');
            if (lines.Length == 0 || lines[0].Trim().TrimStart('\uFEFF') != DwgText.Magic)
                throw new Runtime.Exception(ErrorStatus.DwgNotRecoverable, "eDwgNotRecoverable: not a drawing of the stand-in: " + fileName);

            foreach (var e in _entries.Values) { e.Removed = true; e.Erased = true; }
            _entries.Clear();
            _handseed = 1;
            ObjectId IdOf(long h) => h == 0 ? ObjectId.Null : new ObjectId(EntryOf(h, true));
            var header = new Dictionary<string, object>();
            var objects = new List<(DBObject obj, ListFiler f)>();
            ListFiler cur = null;
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    if (line.StartsWith("$"))
                    {
                        int sp = line.IndexOf(' ');
                        header[line.Substring(1, sp - 1)] = DwgText.Parse(line.Substring(sp + 1), IdOf);
                    }
                    else if (line.StartsWith("OBJECT "))
                    {
                        var p = line.Split(new[] { ' ' }, 3);
                        var type = DwgText.FindType(p[2].Trim()) ?? throw new Runtime.Exception(ErrorStatus.WrongObjectType, "unknown object type '" + p[2].Trim() + "'");
                        var obj = (DBObject)Activator.CreateInstance(type, true);
                        var e = EntryOf(Convert.ToInt64(p[1], 16), true);
                        e.Object = obj; obj.Entry = e;
                        obj._writeEnabled = false; obj._wasClosed = true;
                        cur = new ListFiler(FilerType.FileFiler);
                        objects.Add((obj, cur));
                    }
                    else if (cur != null) cur.Items.Add(DwgText.Parse(line, IdOf));
                }
                catch (System.Exception ex) when (!(ex is Runtime.Exception))
                {
                    throw new Runtime.Exception(ErrorStatus.DwgNotRecoverable, "eDwgNotRecoverable: " + fileName + " line " + (i + 1) + ": " + ex.Message);
                }
            }
            Loading = true;
            try
            {
                ReadHeader(header);
                foreach (var (obj, f) in objects) obj.InFields(f);
            }
            finally { Loading = false; }
            Filename = OriginalFileName = Path.GetFullPath(fileName);
        }
        #endregion

        #region Cloning, linetypes, purge
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferXlation)
            => Cloner.CloneObjects(this, identifiers, id, mapping, DuplicateRecordCloning.Ignore, false, deferXlation);

        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
            => Cloner.CloneObjects(this, identifiers, id, mapping, cloning, true, deferTranslation);

        /// <summary>Loads linetypes (all with "*") from a .lin file found by HostApplicationServices.FindFile.</summary>
        public void LoadLineTypeFile(string ltName, string filename) => LinetypeFile.Load(this, ltName, filename);

        #endregion

        #region Events
        public static event EventHandler DatabaseConstructed;
        public event EventHandler DatabaseToBeDestroyed;
        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;
        public event ObjectEventHandler ObjectOpenedForModify;
        public event IdMappingEventHandler BeginDeepClone;
        public event IdMappingEventHandler BeginDeepCloneTranslation;
        public event IdMappingEventHandler DeepCloneEnded;
        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;
        public event EventHandler AbortSave;
        public event EventHandler InitialDwgFileOpenComplete;
        public event ProxyResurrectionCompletedEventHandler ProxyResurrectionCompleted;

        internal void OnObjectModified(DBObject obj) { if (!Loading) ObjectModified?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void OnObjectErased(DBObject obj, bool erased) { if (!Loading) ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased)); }
        internal void OnObjectOpenedForModify(DBObject obj) { if (!Loading) ObjectOpenedForModify?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void OnBeginDeepClone(IdMapping m) => BeginDeepClone?.Invoke(this, new IdMappingEventArgs(m));
        internal void OnBeginDeepCloneTranslation(IdMapping m) => BeginDeepCloneTranslation?.Invoke(this, new IdMappingEventArgs(m));
        internal void OnDeepCloneEnded(IdMapping m) => DeepCloneEnded?.Invoke(this, new IdMappingEventArgs(m));
        internal void OnObjectAppended(DBObject obj) { if (!Loading) ObjectAppended?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void FireProxyResurrectionCompleted(string appName, ObjectIdCollection ids) => ProxyResurrectionCompleted?.Invoke(this, new ProxyResurrectionCompletedEventArgs(appName, ids));
        #endregion

        protected override void Dispose(bool disposing)
        {
            DatabaseToBeDestroyed?.Invoke(this, EventArgs.Empty);
            foreach (var e in _entries.Values) e.Removed = true;
            if (HostApplicationServices.WorkingDatabase == this) HostApplicationServices.WorkingDatabase = null;
            MarkDisposed();
        }
    }

    /// <summary>The host application's services. The host part sets WorkingDatabase (and may replace Current).</summary>
    public class HostApplicationServices
    {
        private static Database s_working;
        public static HostApplicationServices Current { get; set; } = new HostApplicationServices();
        public static Database WorkingDatabase { get => s_working; set => s_working = value; }

        public virtual string UserRegistryProductRootKey => @"Software\Autodesk\AutoCAD\R24.3\ACAD-7101:409";

        /// <summary>Finds a support file as the host does: as given, next to the drawing, in the folders of the
        /// support path (Preferences.Files.SupportPath, as the add-ins set it) and in the current folder.</summary>
        public virtual string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (string.IsNullOrEmpty(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound);
            var name = fileName.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(name)) return Path.GetFullPath(name);
            var dirs = new List<string>();
            if (!string.IsNullOrEmpty(database?.Filename)) dirs.Add(Path.GetDirectoryName(database.Filename));
            var support = ((ApplicationServices.HostPreferences)ApplicationServices.Application.Preferences).Files.SupportPath;
            dirs.AddRange(support.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(d => d.Trim().Replace('\\', Path.DirectorySeparatorChar)));
            dirs.Add(Directory.GetCurrentDirectory());
            foreach (var d in dirs.Distinct())
            {
                var p = Path.Combine(d, Path.GetFileName(name));
                if (File.Exists(p)) return Path.GetFullPath(p);
            }
            throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
        }
    }

    public enum FindFileHint { Default = 0, FontFile = 1, CompiledShapeFile = 2, TrueTypeFontFile = 3, EmbeddedImageFile = 4, XRefDrawing = 5, PatternFile = 6, ArxApplication = 7, FontMapFile = 8, UnderlayFile = 9 }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);
    public delegate void IdMappingEventHandler(object sender, IdMappingEventArgs e);
    public delegate void ProxyResurrectionCompletedEventHandler(object sender, ProxyResurrectionCompletedEventArgs e);

    public sealed class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public sealed class IdMappingEventArgs : EventArgs
    {
        public IdMappingEventArgs(IdMapping idMapping) { IdMapping = idMapping; }
        public IdMapping IdMapping { get; }
    }

    public sealed class ProxyResurrectionCompletedEventArgs : EventArgs
    {
        public ProxyResurrectionCompletedEventArgs(string applicationName, ObjectIdCollection ids) { ApplicationName = applicationName; Ids = ids; }
        public string ApplicationName { get; }
        public ObjectIdCollection Ids { get; }
    }
}
