/*
 * Custom grip glyphs for Telrarex entities, drawn in the entity's own coordinate system and sized
 * from the grip size in pixels so they look the same at any zoom. Both classes work the same way:
 * each ViewportDraw call reads the ECS through GetECS, turns the pixel size into drawing units for
 * the current viewport, and builds polygons around GripPoint from fixed multiples of that unit.
 * Both also override OnHotGrip in the same way, so what AutoCAD does after a grip is clicked is
 * handled identically for both shapes.
 */
using System.Drawing.Design;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;


namespace Telrarex.GripPoints
{
    /// <summary>
    /// Grip drawn as two opposite filled arrowheads along the ECS X axis, with a black outline.
    /// </summary>
    class TelrarexDoubleArrowGripData : TelrarexGripData
    {
        public Vector3d Direction { get; set; }

        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);
            // GetNumPixelsInUnitSquare gives pixels per drawing unit at the grip, so d is the grip
            // size in drawing units. For example, a 10 pixel grip in a viewport showing 20 pixels
            // per unit gives d = 0.5, which puts each arrow tip 0.75 units from the grip point.
            Point2d numPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(this.GripPoint);
            double d = gripSizeInPixels / numPixels.X;

            Point3dCollection pointsAr, pointsBr;

            pointsAr = new Point3dCollection();
            // Right-hand triangle: tip at +1.5d on X, base at +0.25d running from +0.75d to -0.75d
            // on Y. The second triangle below is its mirror image across the ECS Y axis.
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.5 + d * ecs.Yaxis * 0);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.25 + d * ecs.Yaxis * 0.75);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.25 - d * ecs.Yaxis * 0.75);

            pointsBr = new Point3dCollection();
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.5 + d * ecs.Yaxis * 0);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.25 + d * ecs.Yaxis * 0.75);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.25 - d * ecs.Yaxis * 0.75);

            // Each triangle is drawn twice: first filled in the current trait colour, then
            // unfilled in black as an outline. The order matters, because an outline drawn first
            // would be covered by the fill.
            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pointsAr);
            worldDraw.Geometry.Polygon(pointsBr);

            worldDraw.SubEntityTraits.FillType = FillType.FillNever;
            // The black colour set here stays on the sub-entity traits until this call returns.
            worldDraw.SubEntityTraits.TrueColor = new Autodesk.AutoCAD.Colors.EntityColor(0, 0, 0);
            worldDraw.Geometry.Polygon(pointsAr);
            worldDraw.Geometry.Polygon(pointsBr);

            return true;
        }

        /// <summary>
        /// Any context flag other than the default makes AutoCAD ask for a fresh set of grip
        /// points. Only a click in the default context is passed on to the base class.
        /// </summary>
        public override ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags)
        {
            if (contextFlags != default(Context))
            {
                return ReturnValue.GetNewGripPoints;
            }

            return base.OnHotGrip(entityId, contextFlags);
        }
    }

    /// <summary>
    /// Grip drawn as two filled ten-vertex hooked arrows that wind round the grip point, forming a
    /// rotation symbol. Unlike the double arrow, it has no outline.
    /// </summary>
    class TelrarexRotateObjectGripData : TelrarexGripData
    {
        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);
            Point2d numPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(this.GripPoint);
            double d = gripSizeInPixels / numPixels.X;

            Point2d location = new Point2d(this.GripPoint.X, this.GripPoint.Y);

            Point3dCollection pointsAr, pointsBr;

            pointsAr = new Point3dCollection();

            // Upper arrow, vertex by vertex: a bar along +Y at 0.9d to 1.1d, turning down the
            // right side at X 0.9d to 1.1d, and ending in a head whose tip is at (1.0d, -1.0d).
            // Its widest point is at X = 1.5d.
            pointsAr.Add(this.GripPoint - d * ecs.Xaxis * 0.25 + d * ecs.Yaxis * 1.1);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.0 + d * ecs.Yaxis * 1.1);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.1 + d * ecs.Yaxis * 1.0);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.1 - d * ecs.Yaxis * 0);//Эта точка в центре
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.5 - d * ecs.Yaxis * 0);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 1.0 - d * ecs.Yaxis * 1.0);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.5 - d * ecs.Yaxis * 0);//Эта точка в центре
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.9 - d * ecs.Yaxis * 0);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.9 + d * ecs.Yaxis * 0.9);
            pointsAr.Add(this.GripPoint + d * ecs.Xaxis * 0.25 + d * ecs.Yaxis * 0.9);

            pointsBr = new Point3dCollection();

            // Each vertex here is the matching vertex above with both offsets negated. This turns
            // the first arrow 180° about the grip point, so the two arrows chase each other round
            // it.
            pointsBr.Add(this.GripPoint + d * ecs.Xaxis * 0.25 - d * ecs.Yaxis * 1.1);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.0 - d * ecs.Yaxis * 1.1);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.1 - d * ecs.Yaxis * 1.0);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.1 + d * ecs.Yaxis * 0);//Эта точка в центре
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.5 + d * ecs.Yaxis * 0);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 1.0 + d * ecs.Yaxis * 1.0);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.5 + d * ecs.Yaxis * 0);//Эта точка в центре
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.9 + d * ecs.Yaxis * 0);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.9 - d * ecs.Yaxis * 0.9);
            pointsBr.Add(this.GripPoint - d * ecs.Xaxis * 0.25 - d * ecs.Yaxis * 0.9);

            // Only the filled pass is drawn, so the arrows take the current trait colour and get
            // no black border.
            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pointsAr);
            worldDraw.Geometry.Polygon(pointsBr);

            return true;
        }

        /// <summary>
        /// Same rule as the double arrow grip: a non-default context asks for new grip points, and
        /// the default context goes to the base class.
        /// </summary>
        public override ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags)
        {
            if (contextFlags != default(Context))
            {
                return ReturnValue.GetNewGripPoints;
            }
            return base.OnHotGrip(entityId, contextFlags);
        }
    }
}
