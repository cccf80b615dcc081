/*
 * Declares a hole filling's quarter set, position, direction, diameter and screw display, plus its
 * style's axis overhang and screw angle.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface IHoleFilling : IMoniker
  {
    //расширенный тип заделки
    HoleFillingType FillingType { get; set; }
    Point3d Position { get; set; }
    Point3d Direction { get; set; }
    double Diameter { get; set; }
    bool ShowScrew { get; set; }
    double ScrewOffset { get; set; }
  }

  public interface IHoleFillingStyle : ICommonStyle, IStyle
  {
    double AxisOverhang { get; set; }
    double ScrewAngle { get; set; }
  }

  /// <summary>
  /// Quarters are bit flags, so they combine: TLQuarter | BRQuarter is 9, all four together make
  /// 15, and None is 0.
  /// </summary>
  [Flags]
  public enum HoleFillingType
  {
    None=0,
    TLQuarter = 1,
    TRQuarter = 2,
    BLQuarter = 4,
    BRQuarter = 8
  }
}
