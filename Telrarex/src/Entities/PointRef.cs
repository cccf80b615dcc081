using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
    /// <summary>
    /// A point picked on an object: the object's path, the point, and the viewport it was picked
    /// in (null in model space) with its layout's overall viewport.
    /// </summary>
    public class PointRef
    {
        public FullSubentityPath Path { get; set; }
        public Point3d Point { get; set; }
        public ObjectId ViewportId { get; set; }
        public ObjectId OverallViewportId { get; set; }
    }
}
