using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  /// <summary>
  /// Boundary symbol entity; its sizes mirror IBoundingFormStyle so a style can seed them.
  /// </summary>
  public interface IBoundingForm : IMoniker
  {
    //BoundingForm
    BoundingFormType BoundaryType { get; set; }
    double StripeHeight { get; set; }
    double StripeStep { get; set; }
    double ElementHeight { get; set; }
    double StepCoefficient { get; set; }
    double BulgeCoefficient { get; set; }
    double StripeLength { get; set; }
    double SpaceLength { get; set; }
    double LineWidth { get; set; }
    double HatchStripeHeight { get; set; }
    double HatchStripeStep { get; set; }
    double HatchStripeAngle { get; set; }
    double GroundStripeHeight { get; set; }
    double GroundStripeStep { get; set; }
    double GroundStripeAngle { get; set; }
    /// <summary>
    /// Int rather than enum, so any integer value is accepted here.
    /// </summary>
    int StripeDirection { get; set; }
  }

  /// <summary>
  /// Style values for boundary forms; each pair of stripe height, step and angle drives one hatch
  /// variant.
  /// </summary>
  public interface IBoundingFormStyle : ICommonStyle, IStyle
  {
//высота текстовых баннеров
    double StripeHeight { get; set; }
//шаг текстовых баннеров
    double StripeStep { get; set; }
//высота изделия
    double ElementHeight { get; set; }
//длина шага линии излома гидроизоляции
    double StepCoefficient { get; set; }
//длина выпуска для гидроизоляции
    double BulgeCoefficient { get; set; }
//длина штриха линии отсутствующей гидроизоляции
    double StripeLength { get; set; }
//длина пробела линии отсутствующий гидроизоляции
    double SpaceLength { get; set; }
//ширина линии изделия
    double LineWidth { get; set; }
//длина и шаг штриха тек. банера Zазделки
    double HatchStripeHeight { get; set; }
    double HatchStripeStep { get; set; }
    double HatchStripeAngle { get; set; }
//длина и шаг штриха тек. банера основания
    double GroundStripeHeight { get; set; }
    double GroundStripeStep { get; set; }
    double GroundStripeAngle { get; set; }
  }

  /// <summary>
  /// Wrong is the first value and therefore the default of the enum.
  /// </summary>
  public enum BoundingFormType
  {
    Wrong,
    Waterproofing,
    GroundBoundary,
    BoundaryHatching,
    ThermoInsulation,
    HatchStrip   //плоская штриховка по периметру Размеры неопределенны
  }
}
