/*
 * Declares a break's placement points, kind, masking side and which lines to draw. The style adds
 * zigzag, overhang and wave sizes, and three enums give the kind, masking and line choices.
 */
using System;
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface IBreaking : IMoniker
  {
    //свойства специфические для разрыва
    Point3d FirstPoint { get; set; }
    Point3d OutPoint { get; set; }
    BreakingMaskingType MaskingType { get; set; }
    Point3d SecondPoint { get; set; }
    Point3d Skew { get; set; }
    BreakingType Type { get; set; }
    BreakingLines Lines { get; set; }

  }

  public interface IBreakingStyle : ICommonStyle, IStyle
  {
    double ZigzagLength { get; set; }
    double ZigzagWidth { get; set; }
    double Overhang { get; set; }
    double WaveRatio { get; set; }
  }

  public enum BreakingType
  {
    Linear,
    Curvilinear,
    Cylindrical
  }

  public enum BreakingMaskingType
  {
    Inner,
    Outer
  }

  /// <summary>
  /// Both selects the first and second lines together, while First and Second select one each.
  /// </summary>
  public enum BreakingLines
  {
    First,
    Second,
    Both
  }
}
