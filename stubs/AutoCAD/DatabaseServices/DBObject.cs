// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum AnnotativeStates { False = 0, True = 1, NotApplicable = 2 }

    /// <summary>
    /// Base of everything stored in a Database. A database keeps one live instance per object: GetObject
    /// returns that instance, and Transactions track which objects they opened.
    ///
    /// Hooks for the object types of other helpers (entities are helper "ent"'s):
    /// - DwgOutFields/DwgInFields (public, as in the host): override both in every class with fields of its
    ///   own, call base first, then write/read the fields in the same order (see DwgFiler for the id kinds).
    ///   They are the only way the stand-in copies state: undo snapshots (a transaction takes one when an
    ///   object is first opened ForWrite or first changed in it, and reads it back on Abort), Clone,
    ///   DeepClone/WblockClone and SaveAs/ReadDwgFile all go through them. A class must keep a parameterless
    ///   constructor (it may be non-public) so that files and clones can create it.
    /// - AssertWriteEnabled(): call it at the start of every setter/mutator of a stored field. For an object
    ///   in a database it takes the undo snapshot (if it wasn't open for write, it is upgraded silently).
    /// - OnAddedToDatabase(db): called when the object gets its id (append, clone, file read excluded).
    /// - AnnotativeCapable: whether Annotative can be True (default: text, mtext, mleader, leader, hatch,
    ///   dimensions, block references, attributes, block definitions and styles).
    /// - Object overrules: ObjectOverrule (ent) sets OpenHook/CloseHook/EraseHook/DeepCloneHook/WblockCloneHook;
    ///   each returns false when no overrule applies. The overrule's base implementation calls the
    ///   matching *Core method below (OpenCore, CloseCore, EraseCore, DeepCloneCore, WblockCloneCore).
    /// </summary>
    public abstract class DBObject : GraphicsInterface.Drawable
    {
        internal DbEntry Entry;
        internal ObjectId _ownerId;
        internal ObjectId _extDict;
        internal List<TypedValue> _xdata;
        internal List<string> _contexts;
        internal bool _annotative;
        internal bool _writeEnabled = true;   // a new object is open for write until it is closed
        internal int _openRefs;
        internal Transaction _openedIn;
        internal Transaction _createdIn;
        internal bool _wasClosed;
        internal bool _notifying;   // while its modified notices go out: a handler's change is made in place and sends no new notice
        [ThreadStatic] internal static int s_filing;  // > 0 while the stand-in itself reads fields back

        internal static Func<DBObject, OpenMode, bool> OpenHook;
        internal static Func<DBObject, bool> CloseHook;
        internal static Func<DBObject, bool, bool> EraseHook;
        internal delegate bool CloneHook(DBObject obj, RXObject owner, IdMapping idMap, bool isPrimary, out DBObject clone);
        internal static CloneHook DeepCloneHook, WblockCloneHook;

        protected DBObject() { }

        public ObjectId ObjectId => new ObjectId(Entry);
        public ObjectId Id => new ObjectId(Entry);
        public ObjectId OwnerId => _ownerId;
        public Database Database => Entry?.Db;
        public Handle Handle => new Handle(Entry?.Handle ?? 0);
        public bool IsPersistent => Entry != null;
        public bool IsErased => Entry != null && (Entry.Erased || Entry.Removed);
        public bool IsWriteEnabled => _writeEnabled;

        #region Open state

        /// <summary>Call before changing a stored field (see the class comment). Never throws: an object in a
        /// database that isn't open for write is upgraded, as the stand-in is lenient here.</summary>
        public void AssertWriteEnabled()
        {
            if (s_filing > 0 || Entry == null) return;
            if (!_writeEnabled || _openedIn == null || !_openedIn.WasWritten(this)) UpgradeOpen();
        }

        public void UpgradeOpen()
        {
            if (Entry == null || _notifying) { _writeEnabled = true; return; }
            var t = _openedIn != null && !_openedIn.Ended ? _openedIn : (Entry.Db.TransactionManager.TopTransaction ?? Entry.Db.TransactionManager.Loose);
            t.MarkWrite(this);
        }

        public void DowngradeOpen() { if (Entry != null) _writeEnabled = false; }

        /// <summary>Closes an object opened without a transaction (ObjectId.Open / GetObject with none active).</summary>
        public void Close() { if (Entry != null) Entry.Db.TransactionManager.Loose.CloseOne(this); }

        protected override void Dispose(bool disposing)
        {
            // A database-resident object belongs to its database and stays usable.
            if (Entry == null) MarkDisposed();
            else if (_openedIn == Entry.Db.TransactionManager.Loose) Entry.Db.TransactionManager.Loose.CloseOne(this);
        }

        internal void OpenCore(OpenMode mode) { }
        internal void CloseCore() { }
        #endregion

        #region Erase
        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (EraseHook != null && EraseHook(this, erasing)) return;
            EraseCore(erasing);
        }

        internal void EraseCore(bool erasing)
        {
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (Entry.Erased == erasing) return;
            AssertWriteEnabled();
            Entry.Erased = erasing;
            foreach (var id in OwnedIds()) if (id.Entry?.Object != null && !id.Entry.Removed) id.Entry.Object.EraseChild(erasing);
            Erased?.Invoke(this, new ObjectErasedEventArgs(this, erasing));
            Entry.Db.OnObjectErased(this, erasing);
        }

        private void EraseChild(bool erasing)
        {
            if (Entry.Erased == erasing) return;
            var t = Entry.Db.TransactionManager.TopTransaction ?? Entry.Db.TransactionManager.Loose;
            t.MarkWrite(this);
            EraseCore(erasing);
        }

        /// <summary>Ids of the objects this one owns (its extension dictionary and what its fields write as ownership ids).</summary>
        internal IEnumerable<ObjectId> OwnedIds()
        {
            var f = new ListFiler(FilerType.IdFiler);
            DwgOutFields(f);
            foreach (var v in f.Items)
                if (v is IdItem it && it.IsOwner && !it.Id.IsNull && it.Id.Database == Database) yield return it.Id;
        }
        #endregion

        #region Fields
        /// <summary>Writes the object's state. Override in every class with fields (call base first).</summary>
        public virtual ErrorStatus DwgOutFields(DwgFiler filer)
        {
            filer.WriteSoftPointerId(_ownerId);
            filer.WriteHardOwnershipId(_extDict);
            var lf = filer as ListFiler;
            int n = _xdata?.Count ?? 0;
            filer.WriteInt32(n);
            for (int i = 0; i < n; i++) { filer.WriteInt16(_xdata[i].TypeCode); lf.WriteValue(_xdata[i].Value); }
            filer.WriteBoolean(_annotative);
            n = _contexts?.Count ?? 0;
            filer.WriteInt32(n);
            for (int i = 0; i < n; i++) filer.WriteString(_contexts[i]);
            return ErrorStatus.OK;
        }

        /// <summary>Reads what DwgOutFields wrote, in the same order. Override in every class with fields.</summary>
        public virtual ErrorStatus DwgInFields(DwgFiler filer)
        {
            _ownerId = filer.ReadSoftPointerId();
            _extDict = filer.ReadHardOwnershipId();
            var lf = filer as ListFiler;
            int n = filer.ReadInt32();
            _xdata = n == 0 ? null : new List<TypedValue>(n);
            for (int i = 0; i < n; i++) { short code = filer.ReadInt16(); _xdata.Add(new TypedValue(code, lf.ReadValue())); }
            _annotative = filer.ReadBoolean();
            n = filer.ReadInt32();
            _contexts = n == 0 ? null : new List<string>(n);
            for (int i = 0; i < n; i++) _contexts.Add(filer.ReadString());
            return ErrorStatus.OK;
        }

        internal ListFiler OutFields(FilerType type)
        {
            var f = new ListFiler(type);
            DwgOutFields(f);
            return f;
        }

        internal void InFields(ListFiler f)
        {
            f.Rewind();
            s_filing++;
            try { DwgInFields(f); }
            finally { s_filing--; }
        }

        /// <summary>Called when the object is added to a database (not when a file is read).</summary>
        internal virtual void OnAddedToDatabase(Database db)
        {
            if (_annotative && (_contexts == null || _contexts.Count == 0) && db.Cannoscale != null) AddContextName(db.Cannoscale.Name);
        }

        public void RecordGraphicsModified(bool setModified) { if (setModified) AssertWriteEnabled(); }
        #endregion

        #region XData and extension dictionary
        public ResultBuffer XData
        {
            get => _xdata == null || _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            set
            {
                AssertWriteEnabled();
                if (value == null) return;
                var list = _xdata ?? new List<TypedValue>();
                string app = null; List<TypedValue> group = null;
                void Flush()
                {
                    if (app == null) return;
                    int at = RemoveApp(list, app);
                    if (group.Count > 1) list.InsertRange(at < 0 ? list.Count : at, group);
                }
                foreach (TypedValue tv in value)
                {
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        Flush();
                        app = Convert.ToString(tv.Value); group = new List<TypedValue> { new TypedValue(1001, app) };
                    }
                    else if (app == null) throw new Runtime.Exception(ErrorStatus.BadDxfSequence);
                    else if (tv.TypeCode < 1000 || tv.TypeCode > 1071) throw new Runtime.Exception(ErrorStatus.InvalidResBuf);
                    else group.Add(TypedValue.Normalize(tv));
                }
                Flush();
                _xdata = list.Count == 0 ? null : list;
            }
        }

        private static int RemoveApp(List<TypedValue> list, string app)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].TypeCode != 1001 || !string.Equals((string)list[i].Value, app, StringComparison.OrdinalIgnoreCase)) continue;
                int j = i + 1;
                while (j < list.Count && list[j].TypeCode != 1001) j++;
                list.RemoveRange(i, j - i);
                return i;
            }
            return -1;
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            if (_xdata == null) return null;
            for (int i = 0; i < _xdata.Count; i++)
            {
                if (_xdata[i].TypeCode != 1001 || !string.Equals((string)_xdata[i].Value, applicationName, StringComparison.OrdinalIgnoreCase)) continue;
                var rb = new ResultBuffer();
                rb.Add(_xdata[i]);
                for (int j = i + 1; j < _xdata.Count && _xdata[j].TypeCode != 1001; j++) rb.Add(_xdata[j]);
                return rb;
            }
            return null;
        }

        public ObjectId ExtensionDictionary => _extDict.IsErased ? ObjectId.Null : _extDict;

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            AssertWriteEnabled();
            var d = new DBDictionary();
            _extDict = Entry.Db.AddObjectInternal(d, ObjectId, true);
            d.CloseIfNew();
        }

        #endregion

        #region Annotative
        internal virtual bool AnnotativeCapable
        {
            get
            {
                for (var t = GetType(); t != null && t != typeof(DBObject); t = t.BaseType)
                    if (Array.IndexOf(s_annoTypes, t.Name) >= 0) return true;
                return false;
            }
        }
        private static readonly string[] s_annoTypes = { "DBText", "MText", "MLeader", "Leader", "Hatch", "Dimension", "BlockReference",
            "AttributeDefinition", "FeatureControlFrame", "BlockTableRecord", "MLeaderStyle", "DimStyleTableRecord", "TextStyleTableRecord" };

        public AnnotativeStates Annotative
        {
            get => !AnnotativeCapable ? AnnotativeStates.NotApplicable : _annotative ? AnnotativeStates.True : AnnotativeStates.False;
            set
            {
                if (value == AnnotativeStates.NotApplicable || !AnnotativeCapable) return;
                AssertWriteEnabled();
                _annotative = value == AnnotativeStates.True;
                if (!_annotative) { _contexts = null; return; }
                var db = Database ?? HostApplicationServices.WorkingDatabase;
                if ((_contexts == null || _contexts.Count == 0) && db?.Cannoscale != null) AddContextName(db.Cannoscale.Name);
            }
        }

        public bool HasContext(ObjectContext context) => context != null && _contexts != null && _contexts.Any(n => string.Equals(n, context.Name, StringComparison.OrdinalIgnoreCase));
        internal void AddContextName(string name) { (_contexts ?? (_contexts = new List<string>())).Add(name); }
        internal IEnumerable<string> ContextNames => _contexts ?? Enumerable.Empty<string>();
        #endregion

        #region Cloning
        /// <summary>A copy that is in no database (same fields, xdata; no owner, no extension dictionary).</summary>
        public override object Clone()
        {
            var c = NewOfSameType();
            c.InFields(OutFields(FilerType.CopyFiler));
            c._ownerId = ObjectId.Null;
            c._extDict = ObjectId.Null;
            return c;
        }

        internal DBObject NewOfSameType() => (DBObject)Activator.CreateInstance(GetType(), true);

        public DBObject DeepClone(DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            if (DeepCloneHook != null && DeepCloneHook(this, ownerObject, idMap, isPrimary, out var c)) return c;
            return DeepCloneCore(ownerObject, idMap, isPrimary);
        }

        public DBObject WblockClone(RXObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            if (WblockCloneHook != null && WblockCloneHook(this, ownerObject, idMap, isPrimary, out var c)) return c;
            return WblockCloneCore(ownerObject, idMap, isPrimary);
        }

        internal DBObject DeepCloneCore(DBObject ownerObject, IdMapping idMap, bool isPrimary) => Cloner.CloneObject(this, ownerObject, idMap, isPrimary, false);
        internal DBObject WblockCloneCore(RXObject ownerObject, IdMapping idMap, bool isPrimary) => Cloner.CloneObject(this, ownerObject, idMap, isPrimary, true);

        /// <summary>Swaps the ids (and handles) of this object and another one of the same database.</summary>
        public void SwapIdWith(ObjectId otherId, bool swapXdata, bool swapExtDicts)
        {
            if (Entry == null || otherId.Entry == null || otherId.Database != Database) throw new Runtime.Exception(ErrorStatus.WrongDatabase);
            var other = otherId.Entry.Object;
            AssertWriteEnabled(); other.AssertWriteEnabled();
            DbEntry a = Entry, b = otherId.Entry;
            a.Object = other; other.Entry = a;
            b.Object = this; Entry = b;
            bool er = a.Erased; a.Erased = b.Erased; b.Erased = er;
            var own = _ownerId; _ownerId = other._ownerId; other._ownerId = own;
            if (swapXdata) { var x = _xdata; _xdata = other._xdata; other._xdata = x; }
            if (swapExtDicts) { var d = _extDict; _extDict = other._extDict; other._extDict = d; }
        }
        #endregion

        #region Events
        public event EventHandler Modified;
        public event ObjectErasedEventHandler Erased;
        public event ObjectEventHandler SubObjectModified;
        public event EventHandler OpenedForModify;

        internal void FireModified() => Modified?.Invoke(this, EventArgs.Empty);
        internal void FireSubObjectModified(DBObject sub) => SubObjectModified?.Invoke(this, new ObjectEventArgs(sub));
        internal void FireOpenedForModify() => OpenedForModify?.Invoke(this, EventArgs.Empty);
        #endregion

        internal void CloseIfNew()
        {
            // Objects the stand-in creates on its own are closed at once unless a transaction takes them.
            if (_createdIn == null) { _writeEnabled = false; _wasClosed = true; }
        }
    }

    public sealed class DBObjectCollection : DisposableWrapper, IList
    {
        private readonly List<DBObject> _items = new List<DBObject>();
        public DBObjectCollection() { }

        public int Count => _items.Count;
        public DBObject this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Add(DBObject value) { _items.Add(value); return _items.Count - 1; }
        public void Insert(int index, DBObject value) => _items.Insert(index, value);
        public void Remove(DBObject value) => _items.Remove(value);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public bool Contains(DBObject value) => _items.Contains(value);
        public int IndexOf(DBObject value) => _items.IndexOf(value);
        public void Clear() => _items.Clear();
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        object IList.this[int index] { get => _items[index]; set => _items[index] = (DBObject)value; }
        int IList.Add(object value) => Add((DBObject)value);
        bool IList.Contains(object value) => Contains(value as DBObject);
        int IList.IndexOf(object value) => IndexOf(value as DBObject);
        void IList.Insert(int index, object value) => Insert(index, (DBObject)value);
        void IList.Remove(object value) => Remove(value as DBObject);
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public sealed class ObjectErasedEventArgs : EventArgs
    {
        public ObjectErasedEventArgs(DBObject obj, bool erased) { DBObject = obj; Erased = erased; }
        public DBObject DBObject { get; }
        public bool Erased { get; }
    }
}
