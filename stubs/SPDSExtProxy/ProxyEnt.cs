// Stand-in for the add-in's proxy module (SPDSExtProxy): not the real module.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace SPDSExtProxy
{
    /// <summary>
    /// Stands in a drawing for an entity of the add-in while the drawing is saved. The wrapped entity (the
    /// master) itself stays in the drawing, in the proxy block; the proxy keeps its id, the id of that block
    /// and the master's version, writes them with its own fields (so they survive a save and a read), and
    /// draws the master's graphics. Swapping ids back with the master restores the original entity.
    /// </summary>
    public class ProxyEnt : Entity
    {
        /// <summary>Application name of the proxy resurrection notices (the add-in takes those starting with "SPDSExtApp").</summary>
        public const string AppName = "SPDSExtApp";

        private ObjectId _masterId, _masterBlockId;
        private uint _version;

        // Proxies read from a drawing file before FlushProxyEvents, by database.
        private static readonly Dictionary<Database, ObjectIdCollection> s_pending = new Dictionary<Database, ObjectIdCollection>();
        private static bool s_flushed;

        public ProxyEnt() { }

        /// <summary>The wrapped entity (in the proxy block).</summary>
        public ObjectId MasterId { get => _masterId; set { AssertWriteEnabled(); _masterId = value; } }

        /// <summary>The anonymous block that holds the wrapped entities.</summary>
        public ObjectId MasterBlockId { get => _masterBlockId; set { AssertWriteEnabled(); _masterBlockId = value; } }

        /// <summary>The wrapped entity's version (major part).</summary>
        public uint Version { get => _version; set { AssertWriteEnabled(); _version = value; } }

        /// <summary>
        /// Delivers the proxy resurrection notices held back so far: for each drawing that had proxies read into
        /// it, the database's ProxyResurrectionCompleted event with those ids. Later reads notify no more (the
        /// add-in unwraps a drawing when it is opened).
        /// </summary>
        public static void FlushProxyEvents()
        {
            List<KeyValuePair<Database, ObjectIdCollection>> pending;
            lock (s_pending)
            {
                s_flushed = true;
                pending = new List<KeyValuePair<Database, ObjectIdCollection>>(s_pending);
                s_pending.Clear();
            }
            foreach (var kv in pending)
                if (!kv.Key.IsDisposed) kv.Key.FireProxyResurrectionCompleted(AppName, kv.Value);
        }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardPointerId(_masterId);
            filer.WriteHardPointerId(_masterBlockId);
            filer.WriteUInt32(_version);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _masterId = filer.ReadHardPointerId();
            _masterBlockId = filer.ReadHardPointerId();
            _version = filer.ReadUInt32();
            if (filer.FilerType == FilerType.FileFiler && Database != null)
                lock (s_pending)
                    if (!s_flushed)
                    {
                        if (!s_pending.TryGetValue(Database, out var ids)) s_pending[Database] = ids = new ObjectIdCollection();
                        ids.Add(ObjectId);
                    }
            return ErrorStatus.OK;
        }

        /// <summary>The master, when the proxy is in a drawing and the master is another live entity there.</summary>
        private Entity Master => IsPersistent && _masterId != ObjectId && Peek(_masterId) is Entity e && !e.IsErased ? e : null;

        internal override bool SubWorldDraw(WorldDraw wd) => Master?.WorldDraw(wd) ?? true;
        internal override Plane PlainPlane() => Master?.GetPlane() ?? new Plane(Point3d.Origin, Vector3d.ZAxis);
        internal override void SubTransformBy(Matrix3d m) => Master?.TransformBy(m);
    }
}
