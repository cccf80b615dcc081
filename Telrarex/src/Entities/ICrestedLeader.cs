/*
 * Combines multi-leader, arrow, naming and textual leader members, and adds crest and leaders
 * directions as plain doubles.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface ICrestedLeader : IMultiLeader, IArrowLeader, IMoniker, ISimpleTextualLeader, ITextualLeader //свойства стандартные для гребенчатой выноски
  {
    double CrestDirection { get; set; }
    double LeadersDirection { get; set; }
  }
}
