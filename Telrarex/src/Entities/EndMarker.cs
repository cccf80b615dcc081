using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  /// <summary>
  /// End marker contract; A/B pairs size the element at each end separately.
  /// </summary>
  public interface IEndMarker : IMoniker
  {
    //стили текущие концевого маркера
    EndMarkerType StartType { get; set; }
    EndMarkerType EndType { get; set; }
    //высота штриха (элемента) концевого маркера для S1
    double A1 { get; set; }
    //длина штриха (элемента) концевого маркера для S1
    double B1 { get; set; }
    //высота штриха (элемента) концевого маркера для S2
    double A2 { get; set; }
    //длина штриха (элемента) концевого маркера для S2
    double B2 { get; set; }
  }

  /// <summary>
  /// Default element sizes, copied per end as in IEndMarker.
  /// </summary>
  public interface IEndMarkerStyle : ICommonStyle, IStyle
  {
    //высота штриха (элемента) концевого маркера для S1
    double A1 { get; set; }
    //длина штриха (элемента) концевого маркера для S1
    double B1 { get; set; }
    //высота штриха (элемента) концевого маркера для S2
    double A2 { get; set; }
    //длина штриха (элемента) концевого маркера для S2
    double B2 { get; set; }
  }

  /// <summary>
  /// Groups by shape: open, then not-open, then closed markers.
  /// </summary>
  public enum EndMarkerType
  {
//открытые и не открытые маркеры
    Simple,      //простой штрих
    HookLeft,    //крючок влево
    HookRight,   //крючок вправо
    FoldLeft,    //перелом влево 45
    FoldRight,   //перелом вправо 45
    Fold45Left,  //перелом 45 влево и вправо
    Fold45Right, //перелом 45 вправо и влево
    /// <summary>
    /// Order matters if values are stored as numbers; add new kinds only at the end.
    /// </summary>
    FoldTo,      //перелом милиметровки
    FoldOfType1, //перемычка типа чертеж
    FoldOfType2, //перемычка типа фотокопия
    Plate,       //штамп выреза
//не открытые маркеры
    Hoop,        //обруч
    AnchorStrain,   //анкерная опора под натяжением
    AnchorSealed,   //анкерная опора закрепленная
//замкнутые маркеры
    Break,          //>---<
    Circle,    // О    
    CircleFilled,
    Square,     // []    
    SquareFilled,
    TriangleIn,     // >    
    TriangleInFilled,
    TriangleOut,     // <    
    TriangleOutFilled,
    Arrow45,     //-> 45
    Arrow10,     //~-> 10      
    ArrowSkewLeft,    //< )     
    ArrowSkewRight,     // ( >     
    ArrowFilledNotch,     // )-)     
    ArrowFilled,   // )-( 
  }
}
