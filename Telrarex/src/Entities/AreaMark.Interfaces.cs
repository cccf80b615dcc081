using System;
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Area mark entity contract; TotalArea and LivingArea are plain numbers, formatting happens
  /// elsewhere.
  /// </summary>
  public interface IAreaMark : IMoniker
  {
    //свойства стандартные для маркера площади
    double TotalArea { get; set; }
    double LivingArea { get; set; }
    string ObjectNomination { get; set; }
    Point3d InsertionPoint { get; set; }
    //AreaMark properties
    AreaMarkType Type { get; set; }
  }

  /// <summary>
  /// Style settings shared by area marks; DecimalSeparator is a string, so any character can be
  /// set.
  /// </summary>
  public interface IAreaMarkStyle : ICommonStyle, IStyle
  {
    //высота основного текста
    double TextHeight { get; set; }
    //имя текстового стиля AxesFontName
    string TextStyleName { get; set; }
    //высота текста наименования помещения
    double TextHeightSmall { get; set; }
    //вертикальный отступ надписей от основной линии отметки
    double TextElevation { get; set; }
    //отступ текста вертикального короткого сегмента слева/справа
    double TextIndent { get; set; }
    //высота завершающей стрелки маркера площади
    double ArrowSize { get; set; }
    //десятичный разделитель, символ
    string DecimalSeparator { get; set; }
  }

  /// <summary>
  /// Layout variants of the area mark; the names carry no meaning beyond their order.
  /// </summary>
  public enum AreaMarkType
  {
    Type1,
    Type2,
    Type3,
    Type4,
    Type5
  }
}
