// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, XrefMangleName = 3, MangleName = 4, UnmangleName = 5 }
    public enum DeepCloneType { Copy = 0, Explode = 1, Block = 2, XrefBind = 3, SymbolTableMerge = 4, Insert = 6, Wblock = 7, Objects = 8, XrefInsert = 9, InsertCopy = 10, WblockObjects = 11 }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned) : this(key, value, isCloned, false, false) { }
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        { Key = key; Value = value; IsCloned = isCloned; IsPrimary = isPrimary; IsOwnerXlated = isOwnerXlated; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
        public bool IsPrimary { get; }
        public bool IsOwnerXlated { get; }
    }

    /// <summary>Source id to clone id, filled by a clone operation.</summary>
    public sealed class IdMapping : DisposableWrapper, IEnumerable
    {
        private readonly Dictionary<ObjectId, IdPair> _pairs = new Dictionary<ObjectId, IdPair>();
        private readonly List<ObjectId> _order = new List<ObjectId>();
        internal readonly List<(DBObject clone, ListFiler fields, ObjectId owner)> Pending = new List<(DBObject, ListFiler, ObjectId)>();
        internal int Operations;

        public IdMapping() { }

        public DeepCloneType DeepCloneContext { get; internal set; } = DeepCloneType.Copy;
        public DuplicateRecordCloning DuplicateRecordCloning { get; internal set; } = DuplicateRecordCloning.Ignore;
        public Database OriginalDatabase { get; internal set; }
        public Database DestinationDatabase { get; set; }

        public void Add(IdPair pair) { if (!_pairs.ContainsKey(pair.Key)) _order.Add(pair.Key); _pairs[pair.Key] = pair; }
        public bool Contains(ObjectId key) => _pairs.ContainsKey(key);
        internal bool TryGet(ObjectId key, out IdPair pair) => _pairs.TryGetValue(key, out pair);

        /// <summary>The pair of the source id; its Value is Null when the id wasn't mapped.</summary>
        public IdPair Lookup(ObjectId key) => _pairs.TryGetValue(key, out var p) ? p : new IdPair(key, ObjectId.Null, false);

        public IEnumerator GetEnumerator() => _order.Select(k => _pairs[k]).ToList().GetEnumerator();
    }

    /// <summary>
    /// Deep and wblock cloning. A clone is made from the source's DwgOutFields (read into a new object of the
    /// same type), added to the destination database, and the objects the source owns are cloned with it
    /// (hard and soft ownership for a deep clone, hard ownership for a wblock clone). A wblock clone into
    /// another drawing also brings what the source points at with hard pointers: symbol table records and
    /// dictionary entries are matched by name in the destination (DuplicateRecordCloning decides), other
    /// objects are cloned. In the translation step every clone reads its fields again with its ids mapped
    /// through the IdMapping; ids left unmapped stay (same drawing) or become null (other drawing).
    /// </summary>
    internal static class Cloner
    {
        internal static void CloneObjects(Database src, ObjectIdCollection ids, ObjectId ownerId, IdMapping map, DuplicateRecordCloning drc, bool wblock, bool defer)
        {
            if (map == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            var owner = ownerId.Entry?.Object ?? throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var dst = owner.Database;
            map.OriginalDatabase = src;
            map.DestinationDatabase = dst;
            map.DuplicateRecordCloning = wblock ? drc : DuplicateRecordCloning.Ignore;
            map.DeepCloneContext = wblock ? DeepCloneType.WblockObjects : DeepCloneType.Copy;
            map.Operations++;
            try
            {
                src.OnBeginDeepClone(map);
                if (dst != src) dst.OnBeginDeepClone(map);
                foreach (ObjectId id in ids)
                {
                    var obj = id.Entry?.Object;
                    if (obj == null || obj.IsErased || map.Contains(id)) continue;
                    if (PlaceByName(obj, owner, map, true)) continue;
                    var clone = wblock ? obj.WblockClone(owner, map, true) : obj.DeepClone(owner, map, true);
                    if (clone != null) AddToOwner(obj, clone, owner);
                }
                dst.OnBeginDeepCloneTranslation(map);
                if (dst != src) src.OnBeginDeepCloneTranslation(map);
                var appended = Translate(map, wblock);
                foreach (var c in appended) dst.OnObjectAppended(c);
                src.OnDeepCloneEnded(map);
                if (dst != src) dst.OnDeepCloneEnded(map);
            }
            finally { map.Operations--; }
        }

        internal static DBObject CloneObject(DBObject src, RXObject ownerObject, IdMapping map, bool isPrimary, bool wblock)
        {
            if (map == null) throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (map.TryGet(src.ObjectId, out var done) && done.IsCloned) return done.Value.Entry?.Object;
            var owner = ownerObject as DBObject;
            var dst = ownerObject as Database ?? owner?.Database ?? src.Database ?? throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (map.OriginalDatabase == null) map.OriginalDatabase = src.Database;
            if (map.DestinationDatabase == null) map.DestinationDatabase = dst;

            var fields = src.OutFields(wblock ? FilerType.WblockCloneFiler : FilerType.DeepCloneFiler);
            var clone = src.NewOfSameType();
            clone.InFields(fields);
            clone._extDict = ObjectId.Null;
            var ownerId = owner?.ObjectId ?? ObjectId.Null;
            if (!src.ObjectId.IsNull)
            {
                dst.AddObjectInternal(clone, ownerId, false);
                map.Add(new IdPair(src.ObjectId, clone.ObjectId, true, isPrimary, owner != null));
            }
            map.Pending.Add((clone, fields, ownerId));

            foreach (var v in fields.Items)
            {
                if (!(v is IdItem it) || it.Id.IsNull || it.Id.Database != src.Database || map.Contains(it.Id)) continue;
                var child = it.Id.Entry.Object;
                if (child == null || child.IsErased) continue;
                if (it.Kind == IdItem.HardOwner || (it.Kind == IdItem.SoftOwner && !wblock))
                {
                    if (wblock) child.WblockClone(clone, map, false); else child.DeepClone(clone, map, false);
                }
                else if (it.Kind == IdItem.HardPointer && wblock && dst != src.Database) ResolveHardPointer(child, map, dst);
            }
            if (map.Operations == 0 && isPrimary) Translate(map, wblock);
            return clone;
        }

        /// <summary>Brings an object the wblocked objects need: by name into the matching table or dictionary of
        /// the destination (an existing one is kept unless the mapping says Replace), or else as a plain clone.</summary>
        private static void ResolveHardPointer(DBObject obj, IdMapping map, Database dst)
        {
            var counterpart = Counterpart(obj.OwnerId.Entry?.Object, dst);
            if (counterpart != null && PlaceByName(obj, counterpart, map, false)) return;
            var clone = obj.WblockClone((RXObject)counterpart ?? dst, map, false);
            if (clone != null && counterpart != null) AddToOwner(obj, clone, counterpart);
        }

        /// <summary>The destination's table or dictionary that corresponds to the source's container.</summary>
        private static DBObject Counterpart(DBObject container, Database dst)
        {
            switch (container)
            {
                case BlockTable _: return dst.BlockTableId.Entry?.Object;
                case LayerTable _: return dst.LayerTableId.Entry?.Object;
                case TextStyleTable _: return dst.TextStyleTableId.Entry?.Object;
                case LinetypeTable _: return dst.LinetypeTableId.Entry?.Object;
                case DimStyleTable _: return dst.DimStyleTableId.Entry?.Object;
                case RegAppTable _: return dst.RegAppTableId.Entry?.Object;
                case DBDictionary d:
                    var src = d.Database;
                    if (d.ObjectId == src.NamedObjectsDictionaryId) return dst.NamedObjectsDictionaryId.Entry?.Object;
                    var parent = d.OwnerId.Entry?.Object as DBDictionary;
                    var dstParent = parent == null ? null : Counterpart(parent, dst) as DBDictionary;
                    if (dstParent == null) return null;
                    string key = parent.Entries.Where(kv => kv.Value == d.ObjectId).Select(kv => kv.Key).FirstOrDefault();
                    return key != null && dstParent.Contains(key) ? dstParent.GetAt(key).Entry?.Object : null;
                default: return null;
            }
        }

        private static string NameIn(DBObject obj, DBObject container) =>
            container is SymbolTable ? (obj as SymbolTableRecord)?.Name
            : container is DBDictionary ? (obj.OwnerId.Entry?.Object as DBDictionary)?.Entries.Where(kv => kv.Value == obj.ObjectId).Select(kv => kv.Key).FirstOrDefault()
            : null;

        private static DBObject FindByName(DBObject container, string name) =>
            container is SymbolTable t ? t.Find(name).Entry?.Object
            : container is DBDictionary d && d.Contains(name) ? d.GetAt(name).Entry?.Object : null;

        /// <summary>For a record or entry whose name already exists in the destination container: maps it to the
        /// existing one (Ignore) or overwrites the existing one with its fields (Replace). True when handled.</summary>
        private static bool PlaceByName(DBObject obj, DBObject container, IdMapping map, bool isPrimary)
        {
            string name = NameIn(obj, container);
            if (name == null) return false;
            var existing = FindByName(container, name);
            if (existing == null || existing == obj) return existing == obj && Map(obj, obj, map, isPrimary, false);
            if (map.DuplicateRecordCloning == DuplicateRecordCloning.Replace && !(existing is BlockTableRecord btr && btr.IsLayout))
            {
                existing.AssertWriteEnabled();
                map.Add(new IdPair(obj.ObjectId, existing.ObjectId, true, isPrimary, true));
                var fields = obj.OutFields(FilerType.WblockCloneFiler);
                map.Pending.Add((existing, fields, existing.OwnerId));
                foreach (var v in fields.Items)
                    if (v is IdItem it && it.Kind == IdItem.HardOwner && !it.Id.IsNull && !map.Contains(it.Id) && it.Id.Entry.Object != null && !it.Id.IsErased)
                        it.Id.Entry.Object.WblockClone(existing, map, false);
                return true;
            }
            if (map.DuplicateRecordCloning == DuplicateRecordCloning.MangleName || map.DuplicateRecordCloning == DuplicateRecordCloning.XrefMangleName) return false;
            return Map(obj, existing, map, isPrimary, false);
        }

        private static bool Map(DBObject obj, DBObject to, IdMapping map, bool isPrimary, bool cloned)
        {
            map.Add(new IdPair(obj.ObjectId, to.ObjectId, cloned, isPrimary, true));
            return true;
        }

        /// <summary>Puts a clone into its new owner: a block's entities, a table's records (under a free name) or
        /// a dictionary's entries (under the source's key).</summary>
        private static void AddToOwner(DBObject src, DBObject clone, DBObject owner)
        {
            switch (owner)
            {
                case BlockTableRecord btr when clone is Entity:
                    if (!btr._ents.Contains(clone.ObjectId)) { btr.AssertWriteEnabled(); btr._ents.Add(clone.ObjectId); }
                    break;
                case SymbolTable table when clone is SymbolTableRecord rec:
                    if (table._records.Contains(clone.ObjectId)) break;
                    string name = rec.Name;
                    for (int i = 0; table.Has(name); i++) name = "$" + i + "$" + rec.Name;
                    rec._name = name;
                    table.AssertWriteEnabled();
                    table._records.Add(clone.ObjectId);
                    break;
                case DBDictionary dict:
                    string key = (src.OwnerId.Entry?.Object as DBDictionary)?.Entries.Where(kv => kv.Value == src.ObjectId).Select(kv => kv.Key).FirstOrDefault();
                    if (key == null || dict.Contains(clone.ObjectId)) break;
                    for (int i = 0; dict.Contains(key); i++) key = "$" + i + "$" + key;
                    dict.AssertWriteEnabled();
                    dict.SetAtInternal(key, clone);
                    break;
            }
        }

        /// <summary>Handles (1005) in xdata that name cloned objects are changed to the clones' handles.</summary>
        private static void TranslateXDataHandles(DBObject clone, IdMapping map)
        {
            var x = clone._xdata;
            if (x == null || map.OriginalDatabase == null) return;
            for (int i = 0; i < x.Count; i++)
            {
                if (x[i].TypeCode != 1005 || !long.TryParse(x[i].Value as string, System.Globalization.NumberStyles.HexNumber, null, out long h)) continue;
                var e = map.OriginalDatabase.EntryOf(h, false);
                if (e != null && map.TryGet(new ObjectId(e), out var p) && !p.Value.IsNull) x[i] = new TypedValue(1005, p.Value.Handle.ToString());
            }
        }

        /// <summary>Reads every pending clone's fields again with its ids mapped; returns the new objects.</summary>
        private static List<DBObject> Translate(IdMapping map, bool wblock)
        {
            var done = new List<DBObject>();
            while (map.Pending.Count > 0)
            {
                var (clone, fields, ownerId) = map.Pending[0];
                map.Pending.RemoveAt(0);
                var dst = clone.Database;
                fields.Translate = it =>
                {
                    if (it.Id.IsNull) return ObjectId.Null;
                    if (map.TryGet(it.Id, out var p)) return p.Value;
                    if (it.Id.Database == dst || !wblock) return it.IsOwner && dst == it.Id.Database && it.Id != ownerId ? ObjectId.Null : it.Id;
                    var target = it.Id.Entry?.Object;
                    if (it.Kind == IdItem.HardPointer && target != null && !target.IsErased)
                    {
                        ResolveHardPointer(target, map, dst);
                        if (map.TryGet(it.Id, out p)) return p.Value;
                    }
                    return ObjectId.Null;
                };
                bool keepExtDict = clone._wasClosed;
                var extDict = clone._extDict;
                clone.InFields(fields);
                fields.Translate = null;
                clone._ownerId = ownerId;
                if (keepExtDict && clone._extDict.IsNull) clone._extDict = extDict;
                TranslateXDataHandles(clone, map);
                if (!done.Contains(clone)) done.Add(clone);
            }
            return done;
        }
    }
}
