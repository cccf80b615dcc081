using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Orthogonal grid style: the members of IGridPlanStyle only.
  /// </summary>
  public interface IOrthogonalGridPlanStyle : IGridPlanStyle, IStyle
  {
  }

}
