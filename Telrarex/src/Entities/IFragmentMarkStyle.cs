using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  /// <summary>
  /// Style limits stated in the comments below are not enforced by this interface.
  /// </summary>
  public interface IFragmentMarkStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle
  {
    //минимальный размер выноски. параметр не может быть меньше высоты текста+отступ, или равно 0
    double MinimalLeaderOffset { get; set; }
    //макс. размер фигурной скобки(радиус), параметр не может быть больше ДлинаЭлемента и меньше ВысотаАрабскойЦифры + отступ
    double BraceRadius { get; set; }
  }
}
