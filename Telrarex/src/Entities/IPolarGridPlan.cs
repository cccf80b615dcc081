/*
 * Declares the properties of a polar grid plan: where it is inserted, how markers and dimensions
 * are shown, and which text and dimension styles it uses.
 */
#region Using directives

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcGe = Autodesk.AutoCAD.Geometry;

#endregion

namespace Telrarex.Entities
{
    public interface IPolarGridPlan : IMoniker
    {
        AcGe.Point3d InsertionPoint { get; set; }
        GridShowMarkersType ShowMarkers { get; set; }
        GridShowDimensionsType ShowDimensions { get; set; }
        string TextStyleName { get; set; }
        double TextHeight { get; set; }
        string DimensionsStyleName { get; set; }
    }
}
