/*
 * Declares a level mark with a read-only Value, marker direction, override and comment text, three
 * placement points, arrow size, measurement scale, precision and plus-sign flag, plus its style's
 * text, leg, baseline and arrow sizes and decimal separator.
 */
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface ILevelMark : IMoniker
  {
    double Value { get; }
    LevelMarkMarkerDir MarkerDir { get; set; }
    string OverrideText { get; set; }
    string CommentText { get; set; }
    Point3d InsertionPoint { get; set; }
    Point3d LeaderPoint { get; set; }
    Point3d TextPosition { get; set; }
    double ArrowSize { get; set; }
    double MeasurementScale { get; set; }
    int Prec { get; set; }
    bool ShowPlusSign { get; set; }
    double SymbolHeight { get; set; }
  }

  public interface ILevelMarkStyle : ICommonStyle, IStyle
  {
    double TextHeight { get; set; }
    string TextStyleName { get; set; }
    double TextHeightSmall { get; set; }
    double TextElevation { get; set; }
    double TextIndent { get; set; }
    double ContinueLeg { get; set; }
    double MinLegElevation { get; set; }
    double ContinueBaseLine { get; set; }
    double ArrowWidth { get; set; }
    double ArrowSize { get; set; }
    /// <summary>
    /// ShowPlusSign appears on both the mark and its style, and this interface does not say which
    /// one takes effect.
    /// </summary>
    bool ShowPlusSign { get; set; }
    string DecimalSeparator { get; set; }
  }
}
