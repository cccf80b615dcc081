/*
 * Declares a slope mark's gradient value, baseline direction, plan flag and units, plus its
 * style's arrow size and decimal separator, and five unit choices.
 */
using System;
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// GradientValue is get-only here, so callers using this interface can read it but never set it.
  /// </summary>
  public interface IDipKey : IMoniker, ITextualLeader
  {
    //свойства
    double GradientValue { get; }
    Vector3d BaselineDirection { get; set; }
    bool IsOnPlan { get; set; }
    DipKeyUnits Units { get; set; }
  }

  public interface IDipKeyStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle
  {
    double ArrowHeadSize { get; set; }
    string DecimalSeparator { get; set; }
  }

  public enum DipKeyUnits
  {
    Ratio,  // Численное значение
    Decimal,   // Десятичные %
    Percent,   // %
    Permille,  // ‰
    Degree  // Градусы
  }
}
