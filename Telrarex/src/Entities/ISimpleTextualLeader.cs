/*
 * Adds main and secondary text to a textual leader; IPositionalLeader declares the same two
 * members on its own.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  public interface ISimpleTextualLeader : ITextualLeader
  {
    //свойства, стандартные для обычной выноски
    string MainText { get; set; }
    string SecondaryText { get; set; }
  }
}
