/*
 * Declares a plan level mark whose Value is settable, unlike ILevelMark's read-only one, plus its
 * style's gap, marker radius, text and decimal separator settings.
 */
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface ILevelMarkOnPlan : IMoniker
  {
    double Value { get; set; }
    bool ShowPlusSign { get; set; }
    Point3d InsertionPoint { get; set; }
    LevelMarkOnPlaneBorderType BorderType { get; set; }
    string TextStyleName { get; set; }
    double TextHeight { get; set; }
  }

  public interface ILevelMarkOnPlanStyle : ICommonStyle, IStyle
  {
    double Gap { get; set; }
    double TextHeight { get; set; }
    string TextStyleName { get; set; }
    double MarkerRadius { get; set; }
    string DecimalSeparator { get; set; }
    bool ShowPlusSign { get; set; }
  }
}
