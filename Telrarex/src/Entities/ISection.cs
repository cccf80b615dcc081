/*
 * Declares a section's look direction, text style, and two text positions, each paired with a
 * Manual flag. Its style holds line length, mid-line length, arrow position, line width and arrow
 * length.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface ISection : IMoniker, ITextualLeader, ISectionViewBase
  {
    //Общие свойства
    SectionLookDirection Direction { get; set; }
    //свойства обозначения Text Element
    ObjectId TextStyleId { get; set; }
    Point3d TextPosition { get; set; }
    Point3d SecondTextPosition { get; set; }
    bool ManualTextPosition { get; set; }
    bool ManualSecondTextPosition { get; set; }
  }

  /// <summary>
  /// Unlike the other styles in these files, ISectionStyle extends no other interface.
  /// </summary>
  public interface ISectionStyle
  {
    double SectionLineLength { get; set; }
    double SectionMidLineLength { get; set; }
    double ArrowPosition { get; set; }
    double SectionLineWidth { get; set; }
    double ArrowLength { get; set; }
  }

}
