// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One slot of a database's object store: what an ObjectId points at.</summary>
    internal sealed class DbEntry
    {
        private static readonly Dictionary<IntPtr, DbEntry> s_byPtr = new Dictionary<IntPtr, DbEntry>();
        private static long s_next = 0x7F0000001000;

        internal DbEntry(Database db, long handle)
        {
            Db = db; Handle = handle;
            lock (s_byPtr) { Ptr = new IntPtr(s_next); s_next += 16; s_byPtr[Ptr] = this; }
        }

        internal Database Db;
        internal long Handle;
        internal DBObject Object;
        internal bool Erased;
        /// <summary>Dropped from the store (its creation was aborted, or its database went away).</summary>
        internal bool Removed;
        internal readonly IntPtr Ptr;

        internal static DbEntry FromPtr(IntPtr p) { lock (s_byPtr) return s_byPtr.TryGetValue(p, out var e) ? e : null; }
    }

    public struct ObjectId : IComparable<ObjectId>, IEquatable<ObjectId>
    {
        internal readonly DbEntry Entry;
        internal ObjectId(DbEntry entry) { Entry = entry; }
        /// <summary>Rebuilds an id from its OldIdPtr.</summary>
        public ObjectId(IntPtr value) { Entry = value == IntPtr.Zero ? null : DbEntry.FromPtr(value); }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Entry == null;
        public bool IsValid => Entry != null && !Entry.Removed && Entry.Object != null;
        public bool IsErased => Entry != null && (Entry.Erased || Entry.Removed);
        public Database Database => Entry?.Db;
        public Handle Handle => new Handle(Entry?.Handle ?? 0);
        public RXClass ObjectClass => Entry?.Object == null ? null : RXClass.Of(Entry.Object.GetType());
        public IntPtr OldIdPtr => Entry?.Ptr ?? IntPtr.Zero;
        public long OldId => OldIdPtr.ToInt64();

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        /// <summary>Opens the object in the top transaction of its database; without one it is
        /// opened like ObjectId.Open (closed again by the next commit in that database).</summary>
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (Entry == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var top = Entry.Db.TransactionManager.TopTransaction;
            if (top != null) return top.GetObject(this, mode, openErased, forceOpenOnLockedLayer);
            return Entry.Db.TransactionManager.Loose.GetObject(this, mode, openErased, forceOpenOnLockedLayer);
        }

        public int CompareTo(ObjectId other) => OldId.CompareTo(other.OldId);
        public bool Equals(ObjectId other) => Entry == other.Entry;
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => Entry == null ? 0 : Entry.Ptr.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Entry == b.Entry;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Entry != b.Entry;
        public override string ToString() => "(" + OldId + ")";
    }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    public sealed class ObjectIdCollection : DisposableWrapper, IList
    {
        private readonly List<ObjectId> _items = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) { _items.AddRange(values); }

        public int Count => _items.Count;
        public ObjectId this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Add(ObjectId value) { _items.Add(value); return _items.Count - 1; }
        public void Insert(int index, ObjectId value) => _items.Insert(index, value);
        public void Remove(ObjectId value) => _items.Remove(value);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public bool Contains(ObjectId value) => _items.Contains(value);
        public int IndexOf(ObjectId value) => _items.IndexOf(value);
        public void Clear() => _items.Clear();
        public void CopyTo(ObjectId[] array, int index) => _items.CopyTo(array, index);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        object IList.this[int index] { get => _items[index]; set => _items[index] = (ObjectId)value; }
        int IList.Add(object value) => Add((ObjectId)value);
        bool IList.Contains(object value) => value is ObjectId id && Contains(id);
        int IList.IndexOf(object value) => value is ObjectId id ? IndexOf(id) : -1;
        void IList.Insert(int index, object value) => Insert(index, (ObjectId)value);
        void IList.Remove(object value) { if (value is ObjectId id) Remove(id); }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }
}
