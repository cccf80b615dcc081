/*
 * Draws a grip as three stacked bars of different lengths that share a left edge. It returns
 * GetNewGripPoints when hot-gripped in a non-default context. The bars follow the entity's ECS and
 * use the base class's grip size in drawing units. They are filled first, then outlined in black.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.GripPoints
{
    internal class TelrarexTextAlignGripData : TelrarexGripData
    {
        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // For example, 4 px grips at 8 px per unit give sizeCoeff 0.5, so every bar starts 0.5
            // units left of the grip point.
            var sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();
            // Top bar, in sizeCoeff units: full width from x = -1 to 1, between y = 0.5 and 1.
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 + sizeCoeff * ecs.Yaxis * 1.0);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.0 + sizeCoeff * ecs.Yaxis * 1.0);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis * 1.0 + sizeCoeff * ecs.Yaxis * 0.5);
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 + sizeCoeff * ecs.Yaxis * 0.5);

            Point3dCollection pt1 = new Point3dCollection();
            // Middle bar: from x = -1 to -0.2, centred on the grip point's height with a
            // half-height of 0.25.
            pt1.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 + sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.2 + sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint - sizeCoeff * ecs.Xaxis * 0.2 - sizeCoeff * ecs.Yaxis * 0.25);
            pt1.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 - sizeCoeff * ecs.Yaxis * 0.25);

            Point3dCollection pt2 = new Point3dCollection();
            // Bottom bar: from x = -1 to 0.4, between y = -1 and -0.5.
            pt2.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 - sizeCoeff * ecs.Yaxis * 0.5);
            pt2.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.4 - sizeCoeff * ecs.Yaxis * 0.5);
            pt2.Add(GripPoint + sizeCoeff * ecs.Xaxis * 0.4 - sizeCoeff * ecs.Yaxis * 1.0);
            pt2.Add(GripPoint - sizeCoeff * ecs.Xaxis * 1.0 - sizeCoeff * ecs.Yaxis * 1.0);

            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pt);
            worldDraw.Geometry.Polygon(pt1);
            worldDraw.Geometry.Polygon(pt2);

            // Black applies only to the outlines, because all three fills were drawn before it was
            // set.
            worldDraw.SubEntityTraits.FillType = FillType.FillNever;
            worldDraw.SubEntityTraits.TrueColor = new EntityColor(0, 0, 0);
            worldDraw.Geometry.Polygon(pt);
            worldDraw.Geometry.Polygon(pt1);
            worldDraw.Geometry.Polygon(pt2);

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
