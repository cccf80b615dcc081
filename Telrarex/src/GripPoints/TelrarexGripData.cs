/*
 * Base grip that draws a filled square aligned to the owning entity's plane and carries an integer
 * Id plus an alternate base point. Subclasses reuse GetECS and the same pixel-to-unit scaling to
 * draw their own shapes. Setting an alternate base point pins a copy of it and writes its address
 * into the native object. That pinned handle stays alive until the point is cleared or the grip is
 * disposed.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Runtime.InteropServices;

namespace Telrarex.GripPoints
{
    public class TelrarexGripData : GripData
    {		
		/// <summary>
		/// Stays -1 until a caller assigns an id.
		/// </summary>
		private int _id = -1;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Pinned handle to the boxed point whose address sits in the native object. It must stay
        /// allocated for as long as that address can be read.
        /// </summary>
        private GCHandle _altBP;

        /// <summary>
        /// Hides the base property rather than overriding it, so the pinning path runs only for
        /// setters called through this type. The getter reads back through the base.
        /// </summary>
        public unsafe Point3d? AlternateBasePoint
        {
            get
            {
                return base.AlternateBasePoint;
            }
            set
            {
                if (value.HasValue)
                {
                    var previous = _altBP;
                    // Pins the new point and writes its address into the pointer slot 24 bytes
                    // into the native object. The old handle is freed only afterwards, so the slot
                    // never refers to freed memory.
                    _altBP = GCHandle.Alloc(value.Value, GCHandleType.Pinned);
                    var p = (void**)((byte*)UnmanagedObject.ToPointer() + 24);
                    *p = _altBP.AddrOfPinnedObject().ToPointer();
                    if (previous.IsAllocated) previous.Free();
                }
                else
                {
                    // Clearing goes through the base setter first and frees the pinned point only
                    // afterwards.
                    base.AlternateBasePoint = value;
                    if (_altBP.IsAllocated) _altBP.Free();
                }
            }
        }

        protected override void Dispose(bool __p1)
        {
            // Releases the pinned point before the native object is disposed.
            AlternateBasePoint = null;
            base.Dispose(__p1);
        }

        protected CoordinateSystem3d GetECS(ObjectId entityId)
        {
            // World XY is the result for a null id or for an entity that matches neither case
            // below.
            CoordinateSystem3d result = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

            if (!entityId.IsNull)
            {
                using (var trans = new OpenCloseTransaction())
                {
                    Entity ent = (Entity)trans.GetObject(entityId, OpenMode.ForRead);

                    if (ent != null)
                    {
                        // Only the plane's point and normal are kept, so the in-plane X and Y axes
                        // come from Plane itself rather than from the entity's rotation.
                        if (ent.IsPlanar || ent is MLeader)
                        {
                            var entPlane = ent.GetPlane();
                            Plane plane3D = new Plane(entPlane.PointOnPlane, entPlane.Normal);
                            result = plane3D.GetCoordinateSystem();
                        }
                        // A wipeout replaces any plane found above with one built from its
                        // orientation's origin and unit Z axis.
                        if (ent is Wipeout)
                        {
                            var wipeout = ent as Wipeout;
                            var orey = wipeout.Orientation;

                            Plane wpPlane = new Plane(orey.Origin, orey.Zaxis.GetNormal());
                            result = wpPlane.GetCoordinateSystem();
                        }
                    }

                    trans.Commit();
                }
            }

            return result;
        }

        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type,
            Point3d? imageGripPoint, int gripSizeInPixels
            )
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // Builds a square of side 2·sizeCoeff centred on the grip point. For example, 5 px
            // grips at 20 px per unit give sizeCoeff 0.25, a square 0.5 units or 10 pixels wide.
            var sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis - sizeCoeff * ecs.Yaxis);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis + sizeCoeff * ecs.Yaxis);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis + sizeCoeff * ecs.Yaxis);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis - sizeCoeff * ecs.Yaxis);

            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pt);

            // The outline is drawn in black after the fill, which keeps whatever colour was
            // current.
            worldDraw.SubEntityTraits.FillType = FillType.FillNever;
            worldDraw.SubEntityTraits.TrueColor = new EntityColor(0, 0, 0);
            worldDraw.Geometry.Polygon(pt);
            return true;
        }
    }
}
