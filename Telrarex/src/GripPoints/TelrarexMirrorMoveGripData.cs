/*
 * Draws a grip as a pair of vertical arrows: one left of the grip point pointing up the entity's Y
 * axis, and one to the right pointing down. It returns GetNewGripPoints when hot-gripped in a
 * non-default context. It shares the base class's ECS lookup, its pixel-to-unit scaling, and its
 * fill-then-black-outline order.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.GripPoints
{
    internal class TelrarexMirrorMoveGripData : TelrarexGripData
    {
        public Vector3d Direction { get; set; }

        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // Gives the grip size in drawing units. For example, 8 px at 16 px per unit gives 0.5,
            // which places the left arrow's tip 0.625 units above the grip point.
            var sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();
            // Left arrow, in sizeCoeff units: a head based on y = -0.25 from x = 0 to -1.5, with
            // its tip at (-0.75, 1.25). Its shaft runs from x = -1 to -0.5, down to y = -1.25.
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0 - sizeCoeff * ecs.Yaxis * 0.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.75 + sizeCoeff * ecs.Yaxis * 1.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.5 - sizeCoeff * ecs.Yaxis * 0.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1 - sizeCoeff * ecs.Yaxis * 0.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1 - sizeCoeff * ecs.Yaxis * 1.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.5 - sizeCoeff * ecs.Yaxis * 1.25);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.5 - sizeCoeff * ecs.Yaxis * 0.25);

            Point3dCollection pt1 = new Point3dCollection();
            // Right arrow: each left-arrow vertex negated, a 180° turn about the grip point.
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0 + sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.75 - sizeCoeff * ecs.Yaxis * 1.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.5 + sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1 + sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1 + sizeCoeff * ecs.Yaxis * 1.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.5 + sizeCoeff * ecs.Yaxis * 1.25);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.5 + sizeCoeff * ecs.Yaxis * 0.25);

            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pt);
            worldDraw.Geometry.Polygon(pt1);

            // Black is set only after both fills, so only the outlines turn black.
            worldDraw.SubEntityTraits.FillType = FillType.FillNever;
            worldDraw.SubEntityTraits.TrueColor = new EntityColor(0, 0, 0);
            worldDraw.Geometry.Polygon(pt);
            worldDraw.Geometry.Polygon(pt1);

            return true;
        }

        public override Autodesk.AutoCAD.DatabaseServices.GripData.ReturnValue OnHotGrip(
            ObjectId entityId, GripData.Context contextFlags)
        {

            // A non-default context returns GetNewGripPoints; the default context keeps the base
            // result.
            if (contextFlags != default(GripData.Context))
            {
                return ReturnValue.GetNewGripPoints;
            }
            return base.OnHotGrip(entityId, contextFlags);
        }
    }
}
