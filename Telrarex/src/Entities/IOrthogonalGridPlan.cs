/*
 * Declares settable text placement, text style, text height and dimension style members, on top of
 * IMoniker.
 */
namespace Telrarex.Entities
{ 
    using Autodesk.AutoCAD.Geometry;

    public interface IOrthogonalGridPlan : IMoniker
    {
        /// <summary>
        /// Точка вставки текста
        /// </summary>
        Point3d InsertionPoint {get; set;}
        string TextStyleName {get; set;}
        double TextHeight {get; set;}
        /// <summary>
        /// Dimension style is held as a name string, like the text style above.
        /// </summary>
        string DimensionsStyleName {get; set;}
     
    }
}; // Telrarex.Entities 
