/*
 * Sends AutoCAD overrule callbacks for objects that carry xdata under TelrarexApp.AppName to
 * EntityWrapper subclasses, chosen by a type name stored in that xdata. Each overrule class's
 * IsApplicable tests only that the xdata exists. Each override then calls
 * OverrulesHelper.GetWrapper, which builds a new wrapper by reflection on every call, and hands
 * the operation to it, or runs the base behaviour when no wrapper comes back. The public
 * base-prefixed methods expose each default implementation so other code can call it directly.
 * GetEntityHeader reads the same xdata into a small record without building a wrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Entities;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Reactors;
using Exception = System.Exception;

namespace Telrarex.Overrules
{
    /// <summary>
    /// GetWrapper and GetEntityHeader return null instead of throwing when the xdata is absent or
    /// malformed.
    /// </summary>
    static class OverrulesHelper
    {
        public static EntityWrapper GetWrapper(object obj, Overrule ovr)
        {
            bool bCheckID = !(ovr is GripOverrule);

            return GetWrapper(obj, ovr, bCheckID);
        }

        /// <summary>
        /// Expects the xdata to hold the application name, then the type name, then an Int32
        /// version. The type name selects a class in Telrarex.Entities, which needs a constructor
        /// taking exactly (Entity, Overrule), public or not; that constructor receives obj and ovr.
        /// Missing xdata, fewer than three entries, a non-Int32 third entry, an unknown type, a
        /// missing constructor or any exception all give null.
        /// </summary>
        public static EntityWrapper GetWrapper(object obj, Overrule ovr, bool bCheckID)
        {
            EntityWrapper entWrapper = null;

            try
            {
                // A non-DBObject input leaves dbObj null. The NullReferenceException on the next
                // line falls into the empty catch, so the method returns null.
                DBObject dbObj = obj as DBObject;

                ResultBuffer resBuf = dbObj.GetXDataForApplication(TelrarexApp.AppName);
                if (resBuf == null)
                    return null;

                ResultBufferEnumerator en = resBuf.GetEnumerator();

                // The first MoveNext lands on the application-name entry and the second on the
                // type name.
                if (en.MoveNext() && en.MoveNext())
                {
                    // A non-string value becomes null here. Type.GetType then receives only
                    // "Telrarex.Entities.", finds nothing, and no wrapper is built.
                    string TypeName = (en.Current.Value) as string;

                    if (!en.MoveNext() || en.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32) return null;

                    int version = (int)en.Current.Value;

                    // The type name is resolved only inside the Telrarex.Entities namespace of this
                    // assembly; an unknown name yields no wrapper.
                    Type entType = Type.GetType("Telrarex.Entities." + TypeName);
                    if (entType != null)
                    {
                        ConstructorInfo entityCtor = entType.GetConstructor(
                            BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic,
                            null, new Type[] { typeof(Entity), typeof(Overrule) }, null);

                        if (entityCtor != null)
                        {
                            // Invoke throws if obj is a DBObject that is not an Entity, or if the
                            // constructor itself throws. The catch swallows either case and the
                            // result stays null.
                            entWrapper = (EntityWrapper)entityCtor.Invoke(new Object[] { obj, ovr });
                        }
                    }
                }
            }
            catch
            {
            }

            return entWrapper;
        }

        /// <summary>
        /// Reads a fixed four-entry layout: application name, type name, Int32 version and an ASCII
        /// style GUID string. For example, the entries app name, "A", 2 and an empty string give
        /// TypeName "A", Version 2 and Style Guid.Empty. A missing or mistyped entry returns null.
        /// A style string that is not a valid GUID throws FormatException, and the catch turns that
        /// into null as well.
        /// </summary>
        public static EntityHeader GetEntityHeader(DBObject dbO)
        {
            if (dbO == null)
            {
                return null;
            }

            try
            {
                ResultBuffer resBuf = dbO.GetXDataForApplication(TelrarexApp.AppName);
                if (resBuf == null)
                    return null;

                ResultBufferEnumerator en = resBuf.GetEnumerator();

                if (!en.MoveNext() || !en.MoveNext()) return null;

                // ToString throws on a null value, unlike the as-cast in GetWrapper; the catch
                // then makes the result null.
                string TypeName = ((en.Current.Value).ToString());
                if (!en.MoveNext() || en.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32) return null;

                int version = (int)en.Current.Value;

                if (!en.MoveNext() || en.Current.TypeCode != (int)DxfCode.ExtendedDataAsciiString) return null;

                string styleGuid = ((en.Current.Value).ToString());
                Guid style = Guid.Empty;
                if (!string.IsNullOrEmpty(styleGuid))
                    style = new Guid(styleGuid);

                return new EntityHeader { TypeName = TypeName, Version = version, Style = style };
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Checks only that xdata for the application exists, not that it names a known type. Such
        /// objects are overruled even when GetWrapper later returns null, and each override then
        /// falls back to base behaviour.
        /// </summary>
        public static bool IsApplicable(RXObject overruledSubject)
        {
            DBObject dbObj = overruledSubject as DBObject;
            if (dbObj == null)
                return false;

            ResultBuffer resBuf = dbObj.GetXDataForApplication(TelrarexApp.AppName);

            return (resBuf != null);
        }

        #region EntityHeader class
        public class EntityHeader
        {
            public string TypeName { get; set; }
            public int Version { get; set; }
            public Guid Style { get; set; }
        }
        #endregion
    }

    #region TransformOverrule class
    /// <summary>
    /// Each override builds a wrapper, uses the base call when none exists, and otherwise lets the
    /// wrapper decide. Only Explode and TransformBy catch and log exceptions from the wrapper; the
    /// others let them reach AutoCAD.
    /// </summary>
    class TransformOverruleEx : TransformOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public bool baseCloneMeForDragging(Entity entity)
        {
            return base.CloneMeForDragging(entity);
        }
        public override bool CloneMeForDragging(Entity entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.CloneMeForDragging(entity);
            }

            return entWrapper.CloneMeForDragging();
        }

        public void baseExplode(Entity entity, DBObjectCollection entitySet)
        {
            base.Explode(entity, entitySet);
        }
        public override void Explode(Entity entity, DBObjectCollection entitySet)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.Explode(entity, entitySet);

                return;
            }

            try
            {

                using (DBObjectCollection dbObjects = new DBObjectCollection())
                {
                    entWrapper.Explode(dbObjects);

                    // Registration happens while the exploded objects are still held by the
                    // temporary collection, before they are handed over below.
                    DBManager.Instance.AddExplodedEnts(entWrapper, dbObjects);

                    foreach (DBObject dbObject in dbObjects)
                    {
                        // Hands the native object to entitySet. SuppressFinalize stops the old
                        // managed wrapper's finalizer from acting on it, and RXObject.Create with
                        // autoDelete false makes a fresh wrapper that will not delete it either.
                        IntPtr unmanagedPointer = dbObject.UnmanagedObject;
                        System.GC.SuppressFinalize(dbObject);
                        entitySet.Add((DBObject)RXObject.Create(unmanagedPointer, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure, entitySet keeps whatever objects were added before it, possibly
                // none.
                Trace.WriteLine("Exception in Explode: " + ex.ToString());
            }

        }

        public Entity baseGetTransformedCopy(Entity entity, Matrix3d transform)
        {
            return base.GetTransformedCopy(entity, transform);
        }
        public override Entity GetTransformedCopy(Entity entity, Matrix3d transform)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.GetTransformedCopy(entity, transform);
            }

            return entWrapper.GetTransformedCopy(transform);
        }

        public bool baseHideMeForDragging(Entity entity)
        {
            return base.HideMeForDragging(entity);
        }
        public override bool HideMeForDragging(Entity entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.HideMeForDragging(entity);
            }


            return entWrapper.HideMeForDragging();
        }

        public void baseTransformBy(Entity entity, Matrix3d transform)
        {
            base.TransformBy(entity, transform);
        }
        public override void TransformBy(Entity entity, Matrix3d transform)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.TransformBy(entity, transform);
                return;
            }
            try
            {
                entWrapper.TransformBy(transform);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so AutoCAD sees the transform succeed with
                // the entity in whatever state the wrapper left it.
                Trace.WriteLine("Exception in TransformBy: " + ex.ToString());
            }

        }
    }
    #endregion
    
    #region GripOverrule class
    /// <summary>
    /// Only the GripDataCollection overloads of GetGripPoints and MoveGripPointsAt catch wrapper
    /// exceptions. The index-based overloads, GetStretchPoints, MoveStretchPointsAt and
    /// OnGripStatusChanged let them reach AutoCAD.
    /// </summary>
    class GripOverruleEx : GripOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public void baseGetGripPoints(Entity entity, Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
        {
            base.GetGripPoints(entity, gripPoints, snapModes, geometryIds);
        }
        public override void GetGripPoints(Entity entity, Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.GetGripPoints(entity, gripPoints, snapModes, geometryIds);
                return;
            }

            entWrapper.GetGripPoints(gripPoints, snapModes, geometryIds);
        }

        public void baseGetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            base.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
        }
        public override void GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
                return;
            }

            try
            {
                entWrapper.GetGripPoints(grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
            }
            catch (Exception ex)
            {
                // A logged failure leaves grips holding whatever the wrapper added before
                // throwing.
                Trace.WriteLine("Exception in GetGripPoints: " + ex.ToString());
            }

        }

        public void baseGetStretchPoints(Entity entity, Point3dCollection stretchPoints)
        {
            base.GetStretchPoints(entity, stretchPoints);
        }
        public override void GetStretchPoints(Entity entity, Point3dCollection stretchPoints)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.GetStretchPoints(entity, stretchPoints);
                return;
            }

            entWrapper.GetStretchPoints(stretchPoints);
        }

        public void baseMoveGripPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
        {
            base.MoveGripPointsAt(entity, indices, offset);
        }
        public override void MoveGripPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.MoveGripPointsAt(entity, indices, offset);
                return;
            }

            entWrapper.MoveGripPointsAt(indices, offset);
        }

        public void baseMoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            base.MoveGripPointsAt(entity, grips, offset, bitFlags);
        }
        public override void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.MoveGripPointsAt(entity, grips, offset, bitFlags);
                return;
            }

            try
            {
                entWrapper.MoveGripPointsAt(grips, offset, bitFlags);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in MoveGripPointsAt: " + ex.ToString());
            }
        }

        public void baseMoveStretchPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
        {
            base.MoveStretchPointsAt(entity, indices, offset);
        }
        public override void MoveStretchPointsAt(Entity entity, IntegerCollection indices, Vector3d offset)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.MoveStretchPointsAt(entity, indices, offset);
                return;
            }

            entWrapper.MoveStretchPointsAt(indices, offset);
        }

        public void baseOnGripStatusChanged(Entity entity, GripStatus status)
        {
            base.OnGripStatusChanged(entity, status);
        }
        public override void OnGripStatusChanged(Entity entity, GripStatus status)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.OnGripStatusChanged(entity, status);
                return;
            }

            entWrapper.OnGripStatusChanged(status);
        }

    }

    #endregion

    #region ObjectOverrule class
    /// <summary>
    /// Overrides only Close, DeepClone and WblockClone. Cancel, Erase and Open have base-prefixed
    /// pass-throughs but no override, so AutoCAD uses the default behaviour for them.
    /// </summary>
    class ObjectOverruleEx : ObjectOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public void baseCancel(DBObject dbObject)
        {
            base.Cancel(dbObject);
        }

        public void baseClose(DBObject dbObject)
        {
            base.Close(dbObject);
        }
        public override void Close(DBObject dbObject)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(dbObject, this);

            if (entWrapper == null)
            {
                base.Close(dbObject);
                return;
            }

            // When a wrapper exists, base.Close is not called from here.
            entWrapper.Close();
        }

        public DBObject baseDeepClone(DBObject dbObject, DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            return base.DeepClone(dbObject, ownerObject, idMap, isPrimary);
        }
        public override DBObject DeepClone(DBObject dbObject, DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(dbObject, this);

            if (entWrapper == null)
            {
                return base.DeepClone(dbObject, ownerObject, idMap, isPrimary);
            }


            // The wrapper's clone is returned as is, so a null from it is not replaced by the base
            // clone.
            return entWrapper.DeepClone(ownerObject, idMap, isPrimary);
        }

        public void baseErase(DBObject dbObject, bool erasing)
        {
            base.Erase(dbObject, erasing);
        }

        public void baseOpen(DBObject dbObject, OpenMode mode)
        {
            base.Open(dbObject, mode);
        }

        public DBObject baseWblockClone(DBObject dbObject, RXObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            return base.WblockClone(dbObject, ownerObject, idMap, isPrimary);
        }
        public override DBObject WblockClone(DBObject dbObject, RXObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(dbObject, this);

            if (entWrapper == null)
            {
                return base.WblockClone(dbObject, ownerObject, idMap, isPrimary);
            }


            return entWrapper.WblockClone(ownerObject, idMap, isPrimary);
        }

    }

    #endregion

    #region DrawableOverrule class
    /// <summary>
    /// The draw callbacks pass !IsDragging as the check flag, so it is false while the entity is
    /// being dragged. SetAttributes uses the two-argument form, which gives true for this non-grip
    /// overrule.
    /// </summary>
    class DrawableOverruleEx : DrawableOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public int baseSetAttributes(Drawable drawable, DrawableTraits traits)
        {
            return base.SetAttributes(drawable, traits);
        }
        public override int SetAttributes(Drawable drawable, DrawableTraits traits)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(drawable, this);

            if (entWrapper == null)
            {
                return base.SetAttributes(drawable, traits);
            }


            return entWrapper.SetAttributes(traits);
        }

        public void baseViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            base.ViewportDraw(drawable, vd);
        }
        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(drawable, this, !vd.IsDragging);

            if (entWrapper == null)
            {
                base.ViewportDraw(drawable, vd);
                return;
            }

            try
            {
                entWrapper.ViewportDraw(vd);
            }
            catch (Exception ex)
            {
                // A failed viewport draw is logged, and any geometry the wrapper emitted before
                // throwing stays drawn.
                Trace.WriteLine("Exception in ViewportDraw: " + ex.ToString());
            }


        }

        public int baseViewportDrawLogicalFlags(Drawable drawable, ViewportDraw vd)
        {
            return base.ViewportDrawLogicalFlags(drawable, vd);
        }
        public override int ViewportDrawLogicalFlags(Drawable drawable, ViewportDraw vd)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(drawable, this, !vd.IsDragging);

            if (entWrapper == null)
            {
                return base.ViewportDrawLogicalFlags(drawable, vd);
            }

            return entWrapper.ViewportDrawLogicalFlags(vd);
        }

        public bool baseWorldDraw(Drawable drawable, WorldDraw wd)
        {
            return base.WorldDraw(drawable, wd);
        }
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(drawable, this, !wd.IsDragging);

            if (entWrapper == null)
            {
                return base.WorldDraw(drawable, wd);
            }

            try
            {
                return entWrapper.WorldDraw(wd);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in WorldDraw: " + ex.ToString());
            }

            // Reached only after a logged failure. Returning true tells AutoCAD the drawing is
            // complete, so no ViewportDraw is requested for this entity on that pass.
            return true;
        }
    }

    #endregion

    #region PropertiesOverrule class
    class PropertiesOverruleEx : PropertiesOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public Guid baseGetClassID(DBObject entity)
        {
            return base.GetClassID(entity);
        }
        /// <summary>
        /// With a wrapper, the wrapper's GUID replaces the native class ID for the properties
        /// display. Neither override here catches wrapper exceptions.
        /// </summary>
        public override Guid GetClassID(DBObject entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.GetClassID(entity);
            }

            return entWrapper.GetClassID();
        }

        public void baseList(Entity entity)
        {
            base.List(entity);
        }
        public override void List(Entity entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.List(entity);
                return;
            }

            entWrapper.List();
        }
    }

    #endregion

    #region OsnapOverrule class
    class OsnapOverruleEx : OsnapOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public bool baseIsContentSnappable(Entity entity)
        {
            return base.IsContentSnappable(entity);
        }
        public override bool IsContentSnappable(Entity entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.IsContentSnappable(entity);
            }

            return entWrapper.IsContentSnappable();
        }

        /// <summary>
        /// This pass-through swallows AutoCAD runtime exceptions and leaves snapPoints as the base
        /// call left it. The base call inside the override below lets such exceptions propagate
        /// instead.
        /// </summary>
        public void baseGetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            try
            {
                base.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }
        public override void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                base.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
                return;
            }

            try
            {
                entWrapper.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so snapPoints keeps any points the wrapper added before
                // the exception.
                Trace.WriteLine("Exception in GetObjectSnapPoints: " + ex.ToString());
            }
        }
    }
    #endregion

    #region GeometryOverrule class
    class GeometryOverruleEx : GeometryOverrule
    {
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return OverrulesHelper.IsApplicable(overruledSubject);
        }

        public Extents3d baseGetGeomExtents(Entity entity)
        {
            return base.GetGeomExtents(entity);
        }
        public override Extents3d GetGeomExtents(Entity entity)
        {
            EntityWrapper entWrapper = OverrulesHelper.GetWrapper(entity, this);

            if (entWrapper == null)
            {
                return base.GetGeomExtents(entity);
            }

            // Exceptions from the wrapper are not caught here and reach AutoCAD.
            return entWrapper.GetGeomExtents();
        }
    }
    #endregion
}
