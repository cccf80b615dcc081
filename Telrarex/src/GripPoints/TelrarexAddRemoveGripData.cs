/*
 * Draws a grip as a filled plus or minus sign and returns GetNewGripPoints when it is hot-gripped
 * in a non-default context. Drawing uses the base class's ECS lookup to orient the shape and
 * scales the grip size from pixels to drawing units. DisplaySign selects which outline is built.
 * The outline is filled first and then traced again in black.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.GripPoints
{
    internal class TelrarexAddRemoveGripData : TelrarexGripData
    {
        public enum DisplaySignType
        {
            Plus,
            Minus
        }
        public TelrarexAddRemoveGripData() : base()
        {
            // Every instance starts with the rubber-band line switched off.
            RubberBandLineDisabled = true;
        }

        public DisplaySignType DisplaySign { get; set; }

        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // Converts the grip size from pixels to drawing units. For example, 5 px grips at 20
            // px per unit at the grip point give sizeCoeff 0.25.
            double sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();

            // Twelve vertices trace a plus, starting at the right arm's upper edge and going
            // counter-clockwise. Each arm reaches sizeCoeff from the centre and is 2/3·sizeCoeff
            // wide.
            if (DisplaySign == DisplaySignType.Plus)
            {
                pt.Add(GripPoint + sizeCoeff * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint + (sizeCoeff / 3) * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint + (sizeCoeff / 3) * ecs.Xaxis + sizeCoeff * ecs.Yaxis);
                pt.Add(GripPoint - (sizeCoeff / 3) * ecs.Xaxis + sizeCoeff * ecs.Yaxis);
                pt.Add(GripPoint - (sizeCoeff / 3) * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint - sizeCoeff * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint - sizeCoeff * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint - (sizeCoeff / 3) * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint - (sizeCoeff / 3) * ecs.Xaxis - sizeCoeff * ecs.Yaxis);
                pt.Add(GripPoint + (sizeCoeff / 3) * ecs.Xaxis - sizeCoeff * ecs.Yaxis);
                pt.Add(GripPoint + (sizeCoeff / 3) * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint + sizeCoeff * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
            }
            else if (DisplaySign == DisplaySignType.Minus)
            {
                // The minus is one bar 2·sizeCoeff long and 2/3·sizeCoeff tall, matching the plus
                // sign's horizontal arm.
                pt.Add(GripPoint - sizeCoeff * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint + sizeCoeff * ecs.Xaxis + (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint + sizeCoeff * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
                pt.Add(GripPoint - sizeCoeff * ecs.Xaxis - (sizeCoeff / 3) * ecs.Yaxis);
            }

            // The fill uses the colour that is current on entry. Black is set only after the fill,
            // so setting it earlier would turn the whole sign black.
            worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
            worldDraw.Geometry.Polygon(pt);

            worldDraw.SubEntityTraits.FillType = FillType.FillNever;
            worldDraw.SubEntityTraits.TrueColor = new EntityColor(0, 0, 0);
            worldDraw.Geometry.Polygon(pt);

            return true;
        }

        public override Autodesk.AutoCAD.DatabaseServices.GripData.ReturnValue OnHotGrip(
            ObjectId entityId, GripData.Context contextFlags)
        {

            // Any non-default context flag returns GetNewGripPoints instead of the base result.
            // The default context is left to base handling.
            if (contextFlags != default(GripData.Context))
            {
                return ReturnValue.GetNewGripPoints;
            }
            return base.OnHotGrip(entityId, contextFlags);
        }
    }
}
