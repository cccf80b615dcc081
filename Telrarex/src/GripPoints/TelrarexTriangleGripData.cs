using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.GripPoints
{
    /// <summary>
    /// Grip drawn as a triangle pointing down, for grips that offer a choice from a list.
    /// </summary>
    internal class TelrarexTriangleGripData : TelrarexGripData
    {
        public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, GripData.DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            CoordinateSystem3d ecs = GetECS(entityId);

            Point2d ptInPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
            // Pixel grip size turned into drawing units, e.g. 6 pixels at 3 pixels per unit gives
            // 2.
            var sizeCoeff = (double)gripSizeInPixels / ptInPixels.X;

            Point3dCollection pt = new Point3dCollection();
            // Base along the top, half a size above the grip point; apex a full size below it.
            pt.Add(GripPoint - sizeCoeff * ecs.Xaxis + sizeCoeff * ecs.Yaxis * 0.5);
            pt.Add(GripPoint + sizeCoeff * ecs.Xaxis + sizeCoeff * ecs.Yaxis * 0.5);
            pt.Add(GripPoint - sizeCoeff * ecs.Yaxis);

            // Filled shape first, then a black outline over it.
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
            // A non-default context asks for new grip points; only a plain click goes to the base.
            if (contextFlags != default(GripData.Context))
            {
                return ReturnValue.GetNewGripPoints;
            }
            return base.OnHotGrip(entityId, contextFlags);
        }
    }
}
