using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
    /// <summary>
    /// A transform into a local system and back: Direct maps local points to the world, Inverse
    /// maps world points to local ones.
    /// </summary>
    public class Transform
    {
        public Matrix3d Direct { get; set; }
        public Matrix3d Inverse { get; set; }
    }
}
