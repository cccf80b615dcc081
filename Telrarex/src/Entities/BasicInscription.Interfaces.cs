/*
 * Declares a basic inscription's position and six anchor choices: four corners plus shifted
 * bottom-left and top-left variants.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Telrarex.Entities
{
  public interface IBasicInscription : IMoniker
  {
    //позиция базового блока основной надписи
    Point3d Position { get; set; }
  }

  public enum BasicInscriptionAnchorType
  {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    BottomLeftShifted,
    TopLeftShifted
  }
}
