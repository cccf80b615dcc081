// Stand-in for the host's API (Autodesk.AutoCAD.BoundaryRepresentation): not the real host.
namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    /// <summary>Only the namespace is named by the add-in; the boundary representation itself is not used.</summary>
    public sealed class Brep { }
}
