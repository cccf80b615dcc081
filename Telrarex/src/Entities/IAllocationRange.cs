/*
 * Declares an allocation range's insertion point, base direction and two boundary values, plus its
 * style's arrowhead size, circle radius and bar length.
 */
using System.Drawing.Design;
using System.Security.Cryptography;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;


namespace Telrarex.Entities
{
  public interface IAllocationRange : IMoniker
  {
    Point3d InsertionPoint { get; set; }
    Vector3d BaseDirection {get; set;}
    /// <summary>
    /// Both boundaries are plain doubles, and this interface sets no order between them.
    /// </summary>
    double FirstBoundary { get; set; }
    double SecondBoundary { get; set; }
  }

  public interface IAllocationRangeStyle : ICommonStyle, IStyle
  {
    double ArrowheadSize {get; set;}
    double CircleRadius {get; set;}
    double BarLength {get; set;}
  }
}
