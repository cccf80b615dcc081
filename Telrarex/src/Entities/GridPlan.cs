using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Common members of orthogonal and polar grid plans.
  /// </summary>
  public interface IGridPlan : IMoniker
  {
    //Базовая точка отрисовки элемента
    Point3d InsertionPoint { get; set; }
    //имя текстового стиля AxesFontName
    string TextStyleName { get; set; }
    //высота текста осей
    double TextHeight { get; set; }
    //имя стиля размеров осей
    string DimensionsStyleName { get; set; }
  }

  /// <summary>
  /// Does not extend IStyle; derived style interfaces add it.
  /// </summary>
  public interface IGridPlanStyle
  {
    /// <summary>
    /// Read-only link to the separate-axis style used for each axis.
    /// </summary>
    Guid SeparateAxisStyleId { get;}
    double Cog { get; set; }
    //размер смещения размеров относительно выноски
    double DimensionOffset { get; set; }
    //размер смещения приращений размеров
    double DimensionStep { get; set; }
    //размер смещения обрыва осевой
    double FractureOffset { get; set; }
    //минимальный шаг осей при расчете чертежа
    double MinAxesStep { get; set; }
    //Имя стиля с размерами осей
    string DimensionsStyleName { get; set; }
  }

}
