/*
 * Adds a node name and a mark form to the naming and textual mark members.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  public interface IPositionalMark : IMoniker, ITextualMark
  {
    //собственныве свойства позиционного маркера
    string NodeName { get; set; }
    PositionalMarkForm MarkForm { get; set; }
  }
}
