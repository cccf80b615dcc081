using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  /// <summary>
  /// Marker sizing shared by separate axes.
  /// </summary>
  public interface ISeparateAxisStyle : ICommonStyle, IStyle, ITextualSubStyle
  {
//Общие стили
    //Стиль маркера. Окружность
    double MarkerRadius { get; set; }
    //Стиль маркера. Смещение
    double MarkerOffset { get; set; }
    //Стиль маркера. Размер стрелки маркера ориентации
    double ArrowheadSize { get; set; }
    //Стиль маркера. Минимальная длина оси после маркера ориентации
    double MinOrientationMarkerOffset { get; set; }
  }
}
