using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  /// <summary>
  /// Separate axis with up to three markers; each marker has prefix, name and suffix.
  /// </summary>
  public interface ISeparateAxis : IMoniker, ITextualLeader
  {
    //number of markers for this axis
    int NumberOfMarkers { get; set; }

    //axis prefix1 for S1
    string AxisPrefix1 { get; set; }
    string AxisName1 { get; set; }      //axis number or name for S1
    string AxisSuffix1 { get; set; }    //axis suffix for S1

    //axis prefix2 for S2
    string AxisPrefix2 { get; set; }
    string AxisName2 { get; set; }      //axis number or name for S2
    string AxisSuffix2 { get; set; }    //axis suffix for S2

    //axis prefix3 for S3
    string AxisPrefix3 { get; set; }
    string AxisName3 { get; set; }      //axis number or name for S3
    string AxisSuffix3 { get; set; }    //axis suffix for S3

    //маркеры осей
    SAShowMarkersType ShowMarkers { get; set; }
    SAMarkerDecoration MarkerDecoration1 { get; set; }
    SAMarkerDecoration MarkerDecoration2 { get; set; }
    SAMarkerDecoration MarkerDecoration3 { get; set; }
    SAMarkerDecoration MarkerDecorationOrientation1 { get; set; }
    SAMarkerDecoration MarkerDecorationOrientation2 { get; set; }

    /// <summary>
    /// Radius and angles describe arc axes; the points describe straight ones.
    /// </summary>
    double Overhang { get; set; }
    double Radius { get; set; }
    double StartAngle { get; set; }
    double EndAngle { get; set; }
    Point3d FirstPoint { get; set; }
    Point3d SecondPoint { get; set; }
    Point3d MarkerPoint { get; set; }
    double FirstFractureOffset { get; set; }
    double SecondFractureOffset { get; set; }
    double OrientationMarkerOffsetFirst { get; set; }
    double OrientationMarkerOffsetSecond { get; set; }
    string OrientationMarkerPrefixFirst { get; set; }
    string OrientationMarkerPrefixSecond { get; set; }
    string OrientationMarkerNameFirst { get; set; }
    string OrientationMarkerNameSecond { get; set; }
    string OrientationMarkerSuffixFirst { get; set; }
    string OrientationMarkerSuffixSecond { get; set; }
  }
}
