/*
 * Builds the node leaders in layers. INodalTextualLeader adds node name, sheet number and address;
 * INodalLeader adds a centre with separate X and Y radii; INodalSecantLeader adds a dash type. The
 * secant style joins five text substyles with line sizes.
 */
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
  public interface INodalTextualLeader : ITextualLeader
  {
    string NodeName { get; set; }
    string SheetNumber { get; set; }
    string NodeAddress { get; set; }
  }

  public interface INodalLeader : INodalTextualLeader, ITextualLeader
  {
    Point3d NodeCenter { get; set; }
    double NodeXRadius { get; set; }
    double NodeYRadius { get; set; }
  }

  public interface INodalSecantLeader : INodalTextualLeader, ITextualLeader
  {
    NodalSecantLeaderDashType DashType { get; set; }
  }

  public interface INodalSecantLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ITextualSecondarySubStyle, ITextualGapSubStyle
  {
    double LineOutdent { get; set; }
    double LineLength { get; set; }
    double LineThickness { get; set; }
    double TextLocationIndent { get; set; }
  }
}
