/*
 * Declares the arrowhead type and size that leaders and leader substyles both carry. It also
 * declares the enum of arrowhead kinds, whose attributes attach a predefined block name and, for
 * Dot, a scale factor.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Schema;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.UI;

namespace Telrarex.Entities
{
  public interface IArrowLeader : IMoniker
  {
    ArrowHeadType ArrowHeadType { get; set; }
    double ArrowHeadSize { get; set; }
  }

  public interface ILeaderArrowSubStyle
  {
    ArrowHeadType ArrowHeadType { get; set; }
    double ArrowHeadSize { get; set; }
  }

  /// <summary>
  /// Values are fixed at 0 to 10, so stored numbers keep their meaning even if members are
  /// reordered.
  /// </summary>
  [TypeConverter(typeof(SibEnumConverter))]
  public enum ArrowHeadType
  {
    [ArrowHead(PredefinedBlockName = "_None")]
    None = 0,
    /// <summary>
    /// Browsable(false) hides Arrow, OpenArrow and Custom from property grids, but they stay valid
    /// values.
    /// </summary>
    [ArrowHead(PredefinedBlockName = "")]
    [Browsable(false)]
    Arrow = 1,
    [ArrowHead(PredefinedBlockName = "_Open")]
    [Browsable(false)]
    OpenArrow = 2,
    [ArrowHead]
    HalfArrow = 3,
    [ArrowHead(PredefinedBlockName = "_Dot", ScaleFactor = 0.5)]
    Dot = 4,
    /// <summary>
    /// Cut is the only member shown in property grids that has no ArrowHead attribute.
    /// </summary>
    Cut = 5,
    [ArrowHead(PredefinedBlockName = "_Open90")]
    Corner = 6,
    [ArrowHead(PredefinedBlockName = "_ViewType1")]
    ViewType1 = 7,
    [ArrowHead(PredefinedBlockName = "_ViewType2")]
    ViewType2 = 8,
    [ArrowHead(PredefinedBlockName = "_ViewType3")]
    ViewType3 = 9,
    [Browsable(false)]
    Custom = 10
  }
}
