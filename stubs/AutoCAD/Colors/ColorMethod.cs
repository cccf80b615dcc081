// Stand-in for the host's API (Autodesk.AutoCAD.Colors): not the real host.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195,
        ByPen = 196, Foreground = 197, LayerOff = 198, LayerFrozen = 199, None = 200,
    }
}
