namespace Telrarex.Entities
{
  /// <summary>
  /// Nodal leader style has no settings beyond the nodal textual ones.
  /// </summary>
  public interface INodalLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ITextualSecondarySubStyle, ITextualGapSubStyle
  {
  }
}
