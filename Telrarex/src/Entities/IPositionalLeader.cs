using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Does not extend IMoniker, unlike most entity contracts.
  /// </summary>
  public interface IPositionalLeader : ITextualLeader
  {
    //свойства стандартные для выноски позиционного номера
    string MainText { get; set; }
    string SecondaryText { get; set; }
    //размер завершающей стрелки
    double ArrowHeadSize { get; set; }
  }
}
