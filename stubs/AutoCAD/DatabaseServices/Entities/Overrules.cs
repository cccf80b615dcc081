// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Security.Cryptography;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Each base implementation goes on to the next applicable overrule of its kind, then to the object's plain behaviour.

    public class TransformOverrule : Overrule
    {
        public virtual void TransformBy(Entity entity, Matrix3d transform)
            => Run<TransformOverrule>(entity, nameof(TransformBy), this, o => o.TransformBy(entity, transform), () => entity.PlainTransformBy(transform));
        public virtual Entity GetTransformedCopy(Entity entity, Matrix3d transform)
            => Run<TransformOverrule, Entity>(entity, nameof(GetTransformedCopy), this, o => o.GetTransformedCopy(entity, transform), () => entity.PlainTransformedCopy(transform));
        public virtual void Explode(Entity entity, DBObjectCollection entitySet)
            => Run<TransformOverrule>(entity, nameof(Explode), this, o => o.Explode(entity, entitySet), () => entity.SubExplode(entitySet));
        public virtual bool CloneMeForDragging(Entity entity)
            => Run<TransformOverrule, bool>(entity, nameof(CloneMeForDragging), this, o => o.CloneMeForDragging(entity), () => true);
        public virtual bool HideMeForDragging(Entity entity)
            => Run<TransformOverrule, bool>(entity, nameof(HideMeForDragging), this, o => o.HideMeForDragging(entity), () => true);
    }

    public class GripOverrule : Overrule
    {
        public virtual void GetGripPoints(Entity entity, Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
            => Run<GripOverrule>(entity, nameof(GetGripPoints) + "1", this, o => o.GetGripPoints(entity, gripPoints, snapModes, geometryIds),
                () => { foreach (var p in entity.GripPointList()) gripPoints.Add(p); });
        public virtual void GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
            => Run<GripOverrule>(entity, nameof(GetGripPoints) + "2", this, o => o.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags),
                () => entity.PlainGripData(grips));
        public virtual void MoveGripPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
            => Run<GripOverrule>(entity, nameof(MoveGripPointsAt) + "1", this, o => o.MoveGripPointsAt(entity, indices, offset),
                () => entity.PlainMoveGrips(indices, offset));
        public virtual void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
            => Run<GripOverrule>(entity, nameof(MoveGripPointsAt) + "2", this, o => o.MoveGripPointsAt(entity, grips, offset, bitFlags),
                () => entity.PlainMoveGrips(entity.GripIndexes(grips), offset));
        public virtual void GetStretchPoints(Entity entity, Point3dCollection stretchPoints)
            => Run<GripOverrule>(entity, nameof(GetStretchPoints), this, o => o.GetStretchPoints(entity, stretchPoints),
                () => { foreach (var p in entity.StretchPointList()) stretchPoints.Add(p); });
        public virtual void MoveStretchPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
            => Run<GripOverrule>(entity, nameof(MoveStretchPointsAt), this, o => o.MoveStretchPointsAt(entity, indices, offset),
                () => entity.PlainMoveStretch(indices, offset));
        public virtual void OnGripStatusChanged(Entity entity, GripStatus status)
            => Run<GripOverrule>(entity, nameof(OnGripStatusChanged), this, o => o.OnGripStatusChanged(entity, status), () => { });
    }

    public class ObjectOverrule : Overrule
    {
        static ObjectOverrule()
        {
            DBObject.OpenHook = (obj, mode) => Run<ObjectOverrule, bool>(obj, "Open", null, o => { o.Open(obj, mode); return true; }, () => false);
            DBObject.CloseHook = obj => Run<ObjectOverrule, bool>(obj, "Close", null, o => { o.Close(obj); return true; }, () => false);
            DBObject.EraseHook = (obj, erasing) => Run<ObjectOverrule, bool>(obj, "Erase", null, o => { o.Erase(obj, erasing); return true; }, () => false);
            DBObject.DeepCloneHook = (DBObject obj, RXObject owner, IdMapping map, bool primary, out DBObject clone) =>
            {
                DBObject c = null;
                bool done = Run<ObjectOverrule, bool>(obj, "DeepClone", null, o => { c = o.DeepClone(obj, owner as DBObject, map, primary); return true; }, () => false);
                clone = c; return done;
            };
            DBObject.WblockCloneHook = (DBObject obj, RXObject owner, IdMapping map, bool primary, out DBObject clone) =>
            {
                DBObject c = null;
                bool done = Run<ObjectOverrule, bool>(obj, "WblockClone", null, o => { c = o.WblockClone(obj, owner, map, primary); return true; }, () => false);
                clone = c; return done;
            };
        }

        public virtual void Open(DBObject dbObject, OpenMode mode)
            => Run<ObjectOverrule>(dbObject, "Open", this, o => o.Open(dbObject, mode), () => dbObject.OpenCore(mode));
        public virtual void Close(DBObject dbObject)
            => Run<ObjectOverrule>(dbObject, "Close", this, o => o.Close(dbObject), () => dbObject.CloseCore());
        public virtual void Cancel(DBObject dbObject)
            => Run<ObjectOverrule>(dbObject, "Cancel", this, o => o.Cancel(dbObject), () => { });
        public virtual void Erase(DBObject dbObject, bool erasing)
            => Run<ObjectOverrule>(dbObject, "Erase", this, o => o.Erase(dbObject, erasing), () => dbObject.EraseCore(erasing));
        public virtual DBObject DeepClone(DBObject dbObject, DBObject ownerObject, IdMapping idMap, bool isPrimary)
            => Run<ObjectOverrule, DBObject>(dbObject, "DeepClone", this, o => o.DeepClone(dbObject, ownerObject, idMap, isPrimary), () => dbObject.DeepCloneCore(ownerObject, idMap, isPrimary));
        public virtual DBObject WblockClone(DBObject dbObject, RXObject ownerObject, IdMapping idMap, bool isPrimary)
            => Run<ObjectOverrule, DBObject>(dbObject, "WblockClone", this, o => o.WblockClone(dbObject, ownerObject, idMap, isPrimary), () => dbObject.WblockCloneCore(ownerObject, idMap, isPrimary));
    }

    public class PropertiesOverrule : Overrule
    {
        public virtual void List(Entity entity)
            => Run<PropertiesOverrule>(entity, nameof(List), this, o => o.List(entity), entity.PlainList);
        public virtual Guid GetClassID(DBObject entity)
            => Run<PropertiesOverrule, Guid>(entity, nameof(GetClassID), this, o => o.GetClassID(entity), () => ClassIdOf(entity));

        /// <summary>The stand-in's class id of a type: a fixed GUID made from the class name.</summary>
        internal static Guid ClassIdOf(DBObject obj)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(obj.GetRXClass().Name)));
        }
    }

    public class OsnapOverrule : Overrule
    {
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint,
            Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
            => Run<OsnapOverrule>(entity, nameof(GetObjectSnapPoints), this,
                o => o.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds),
                () => { foreach (var p in entity.SnapPointList(snapMode, pickPoint, lastPoint)) snapPoints.Add(p); });
        public virtual bool IsContentSnappable(Entity entity)
            => Run<OsnapOverrule, bool>(entity, nameof(IsContentSnappable), this, o => o.IsContentSnappable(entity), () => false);
    }

    public class GeometryOverrule : Overrule
    {
        public virtual Extents3d GetGeomExtents(Entity entity)
            => Run<GeometryOverrule, Extents3d>(entity, nameof(Entity.GeometricExtents), this, o => o.GetGeomExtents(entity), entity.PlainExtents);
    }
}
