// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Opens objects and closes them at Commit (then ObjectModified fires for those opened ForWrite) or Abort
    /// (then every object changed in it is read back from the snapshot taken when it was first opened ForWrite
    /// or changed in it, and objects added to the database in it are dropped). Nested transactions commit into
    /// their parent.
    /// </summary>
    public class Transaction : DisposableWrapper
    {
        internal readonly TransactionManager Manager;
        internal Transaction Parent;
        internal bool Ended;
        private readonly bool _loose;
        private readonly List<DBObject> _order = new List<DBObject>();
        private readonly Dictionary<DBObject, bool> _opened = new Dictionary<DBObject, bool>();
        private readonly Dictionary<DBObject, ListFiler> _snaps = new Dictionary<DBObject, ListFiler>();
        private readonly Dictionary<DBObject, bool> _snapErased = new Dictionary<DBObject, bool>();
        private readonly List<DBObject> _created = new List<DBObject>();

        internal Transaction(TransactionManager manager, bool loose = false) { Manager = manager; _loose = loose; }

        public TransactionManager TransactionManager => Manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (Ended) throw new Runtime.Exception(ErrorStatus.InvalidOpenState, "eInvalidOpenState: the transaction has ended");
            var e = id.Entry;
            if (e == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (e.Removed || e.Object == null || (e.Erased && !openErased)) throw new Runtime.Exception(ErrorStatus.WasErased);
            var obj = e.Object;
            Register(obj);
            obj._openedIn = this;
            if (mode == OpenMode.ForWrite) MarkWrite(obj);
            if (DBObject.OpenHook == null || !DBObject.OpenHook(obj, mode)) obj.OpenCore(mode);
            return obj;
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (!add) { Forget(obj); return; }
            if (obj._createdIn == this) return;
            obj._createdIn?.Forget(obj);
            RegisterCreated(obj);
        }

        public virtual void Commit() => Finish(true);
        public virtual void Abort() => Finish(false);

        protected override void Dispose(bool disposing)
        {
            if (!Ended && !_loose) Finish(false);
            MarkDisposed();
        }

        #region Bookkeeping
        internal bool WasWritten(DBObject obj) => _opened.TryGetValue(obj, out var w) && w;

        private void Register(DBObject obj)
        {
            if (_opened.ContainsKey(obj)) return;
            _opened[obj] = false;
            _order.Add(obj);
            if (obj._openRefs++ == 0 && obj.Entry != null) obj._writeEnabled = false;
        }

        internal void RegisterCreated(DBObject obj)
        {
            Register(obj);
            _opened[obj] = true;
            obj._writeEnabled = true;
            _created.Add(obj);
            obj._createdIn = this;
            obj._openedIn = this;
        }

        /// <summary>The object is (being) changed in this transaction: take its snapshot once.</summary>
        internal void MarkWrite(DBObject obj)
        {
            if (Ended)
            {
                var tm = obj.Database?.TransactionManager;
                if (tm != null) (tm.TopTransaction ?? tm.Loose).MarkWrite(obj); else obj._writeEnabled = true;
                return;
            }
            Register(obj);
            obj._writeEnabled = true;
            if (obj._openedIn == null || obj._openedIn.Ended) obj._openedIn = this;
            if (_opened[obj]) return;
            _opened[obj] = true;
            if (obj.Entry == null || _created.Contains(obj)) return;
            if (!_loose && !_snaps.ContainsKey(obj))
            {
                _snaps[obj] = obj.OutFields(FilerType.UndoFiler);
                _snapErased[obj] = obj.Entry.Erased;
            }
            obj.FireOpenedForModify();
            obj.Entry.Db.OnObjectOpenedForModify(obj);
        }

        private void Forget(DBObject obj)
        {
            if (!_opened.Remove(obj)) return;
            _order.Remove(obj);
            _created.Remove(obj);
            _snaps.Remove(obj); _snapErased.Remove(obj);
            if (--obj._openRefs < 0) obj._openRefs = 0;
            if (obj._createdIn == this) obj._createdIn = null;
            if (obj._openedIn == this) obj._openedIn = null;
        }

        internal void Finish(bool commit)
        {
            if (Ended) return;
            if (Manager != null && !_loose)
            {
                int at = Manager.Stack.IndexOf(this);
                while (at >= 0 && Manager.Stack.Count > at + 1) Manager.Stack[Manager.Stack.Count - 1].Finish(false);
            }
            if (Parent != null && !Parent.Ended)
            {
                if (commit) MergeIntoParent(); else RollBack();
                foreach (var obj in _order)
                {
                    if (obj._openedIn == this) obj._openedIn = Parent._opened.ContainsKey(obj) ? Parent : null;
                    if (commit) continue;
                    if (--obj._openRefs <= 0) { obj._openRefs = 0; obj._writeEnabled = false; obj._wasClosed = true; }
                }
                End();
                return;
            }
            if (commit)
            {
                for (int i = 0; i < _order.Count; i++)
                    if (DBObject.CloseHook == null || !DBObject.CloseHook(_order[i])) _order[i].CloseCore();
            }
            else RollBack();
            var written = new List<DBObject>();
            foreach (var obj in _order)
            {
                if (commit && _opened[obj] && !_created.Contains(obj) && obj.Entry != null && !obj.Entry.Removed) written.Add(obj);
                Release(obj);
            }
            End();
            if (!commit) return;
            FireModified(written);
            if (Manager != null && Manager.Stack.Count == 0) Manager.Loose.CloseAll();
        }

        private void End()
        {
            if (_loose) { _order.Clear(); _opened.Clear(); _created.Clear(); return; }
            Ended = true;
            Manager?.Stack.Remove(this);
        }

        private void Release(DBObject obj)
        {
            if (obj._openedIn == this) obj._openedIn = null;
            if (obj._createdIn == this) obj._createdIn = null;
            if (--obj._openRefs <= 0) { obj._openRefs = 0; obj._writeEnabled = false; obj._wasClosed = true; }
        }

        private static void FireModified(List<DBObject> written)
        {
            foreach (var obj in written)
            {
                if (obj.Entry == null || obj._notifying) continue;
                obj._notifying = true;
                try
                {
                    obj.FireModified();
                    obj.Entry.Db.OnObjectModified(obj);
                    var owner = obj.OwnerId.Entry?.Object;
                    if (owner != null && !(owner is BlockTableRecord) && !(owner is SymbolTable) && !(owner is DBDictionary))
                        owner.FireSubObjectModified(obj);
                }
                finally { obj._notifying = false; if (obj._openedIn == null) obj._writeEnabled = false; }
            }
        }

        private void MergeIntoParent()
        {
            var p = Parent;
            foreach (var obj in _order)
            {
                bool w = _opened[obj];
                if (p._opened.TryGetValue(obj, out var pw)) { p._opened[obj] = pw || w; obj._openRefs--; }
                else { p._opened[obj] = w; p._order.Add(obj); }
            }
            foreach (var kv in _snaps)
                if (!p._snaps.ContainsKey(kv.Key) && !p._created.Contains(kv.Key)) { p._snaps[kv.Key] = kv.Value; p._snapErased[kv.Key] = _snapErased[kv.Key]; }
            foreach (var obj in _created) { p._created.Add(obj); obj._createdIn = p; }
        }

        private void RollBack()
        {
            foreach (var kv in _snaps)
            {
                if (kv.Key.Entry == null) continue;
                kv.Key.InFields(kv.Value);
                kv.Key.Entry.Erased = _snapErased[kv.Key];
            }
            for (int i = _created.Count - 1; i >= 0; i--)
            {
                var e = _created[i].Entry;
                if (e != null) { e.Removed = true; e.Erased = true; }
            }
        }

        /// <summary>Closes one object of the transaction that holds objects opened without a transaction.</summary>
        internal void CloseOne(DBObject obj)
        {
            if (!_opened.TryGetValue(obj, out var w)) return;
            if (DBObject.CloseHook == null || !DBObject.CloseHook(obj)) obj.CloseCore();
            bool created = _created.Contains(obj);
            Forget(obj);
            if (obj._openRefs == 0) { obj._writeEnabled = false; obj._wasClosed = true; }
            if (w && !created && obj.Entry != null && !obj.Entry.Removed) FireModified(new List<DBObject> { obj });
        }

        internal void CloseAll()
        {
            while (_order.Count > 0) CloseOne(_order[0]);
        }
        #endregion
    }

    public sealed class OpenCloseTransaction : Transaction
    {
        public OpenCloseTransaction() : base(null) { }
        internal OpenCloseTransaction(TransactionManager looseOwner) : base(looseOwner, true) { }
    }

    public class TransactionManager : RXObject
    {
        internal readonly Database Db;
        internal readonly List<Transaction> Stack = new List<Transaction>();
        /// <summary>Holds objects opened or added while no transaction was active.</summary>
        internal readonly OpenCloseTransaction Loose;

        protected internal TransactionManager(Database database) { Db = database; Loose = new OpenCloseTransaction(this); }

        public Transaction TopTransaction => Stack.Count == 0 ? null : Stack[Stack.Count - 1];
        public int NumberOfActiveTransactions => Stack.Count;

        public virtual Transaction StartTransaction()
        {
            var t = new Transaction(this) { Parent = TopTransaction };
            Stack.Add(t);
            return t;
        }

        public virtual OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction();

        private Transaction Top => TopTransaction ?? throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
        public DBObject GetObject(ObjectId id, OpenMode mode) => Top.GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => Top.GetObject(id, mode, openErased, false);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => Top.AddNewlyCreatedDBObject(obj, add);

        /// <summary>Asks for a screen update of the changed objects; the stand-in draws only on REGEN, so it
        /// just counts the requests.</summary>
        public virtual void QueueForGraphicsFlush() { GraphicsFlushRequests++; }
        internal int GraphicsFlushRequests;
    }
}
