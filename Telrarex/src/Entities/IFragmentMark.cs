using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Fragment mark contract; the text sits at ContentsPosition, optionally joined by a leader.
  /// </summary>
  public interface IFragmentMark : IMoniker
  {
    // Имя элемента для отображения
    string FragmentName { get; set; }
    // Определяющие точки элемента
    Point3d StartPoint { get; set; }
    Point3d EndPoint { get; set; }
    // Точка надписи
    Point3d ContentsPosition { get; set; }
    // Использовать выноску
    bool UseLeader { get; set; }
    // имя текстового стиля AxesFontName
    string TextStyleName { get; set; }
    // высота текста
    double TextHeight { get; set; }
    // Очищает фон символа под облаком
    bool MaskBackground { get; set; }
  }
}
