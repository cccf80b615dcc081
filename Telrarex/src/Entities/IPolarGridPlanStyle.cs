using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Entities
{
  /// <summary>
  /// Polar grid adds a minimum angular step.
  /// </summary>
  public interface IPolarGridPlanStyle : IGridPlanStyle, ICommonStyle, IStyle
  {
    //минимальный шаг углов при расчете чертежа
    double MinAngleStep { get; set; }
  }
}
