/*
 * Draws a grip as two opposite arrows: one above the grip point pointing along the entity's X
 * axis, and one below pointing back. It returns GetNewGripPoints when hot-gripped in a non-default
 * context. Orientation comes from the base class's ECS lookup and size from the same pixel-to-unit
 * scaling. Both arrows are filled, then outlined in black.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.GripPoints
{
    internal class TelrarexDirectedGripData : TelrarexGripData
    {
        public Vector3d Direction { get; set; }

        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // Gives the grip size in drawing units. For example, 6 px at 12 px per unit gives 0.5,
            // which puts the upper arrow's tip 0.625 units right of the grip point.
            var sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();
            // Upper arrow, in sizeCoeff units: a head from (-0.25, 0) to (-0.25, 1.5) with its tip
            // at (1.25, 0.75). Its tail runs from x = -1.25 to -0.25, between y = 0.5 and 1.
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.25 + sizeCoeff * ecs.Yaxis * 0);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.25 + sizeCoeff * ecs.Yaxis * 0.75);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.25 + sizeCoeff * ecs.Yaxis * 1.5);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.25 + sizeCoeff * ecs.Yaxis * 1);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.25 + sizeCoeff * ecs.Yaxis * 1);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.25 + sizeCoeff * ecs.Yaxis * 0.5);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.25 + sizeCoeff * ecs.Yaxis * 0.5);

            Point3dCollection pt1 = new Point3dCollection();
            // Lower arrow: every vertex of the upper arrow negated, which turns it 180° about the
            // grip point so it points the other way.
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.25 + sizeCoeff * ecs.Yaxis * 0);
            pt1.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.25 - sizeCoeff * ecs.Yaxis * 0.75);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.25 - sizeCoeff * ecs.Yaxis * 1.5);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.25 - sizeCoeff * ecs.Yaxis * 1);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.25 - sizeCoeff * ecs.Yaxis * 1);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.25 - sizeCoeff * ecs.Yaxis * 0.5);
            pt1.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.25 - sizeCoeff * ecs.Yaxis * 0.5);

            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pt);
            worldDraw.Geometry.Polygon(pt1);

            // Black is set only after both fills, so the arrows keep the incoming colour and only
            // their outlines turn black.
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
