using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Orthogonal grid adds a maximum step and an angle snap step in degrees.
  /// </summary>
  public interface IOrthogonalGridPlanStyle : IGridPlanStyle, IStyle
  {
    //максимальный шаг осей при расчете чертежа
    double MaxAxesStep { get; set; }
    //шаг кратности углов в градусах
    double AngleEnlargeStep { get; set; }
  }

}
