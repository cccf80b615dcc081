using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;


namespace Telrarex.Entities
{
  /// <summary>
  /// Revision mark with separate change and comment texts.
  /// </summary>
  public interface IRevisionMark : IMoniker, ITextualLeader
  {
    //свойства стандартные для выноски
    //текст изменения
    string MainText { get; set; }
    //текст пояснения
    string CommentText { get; set; }
  }
}
