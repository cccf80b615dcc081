namespace Telrarex.Entities
{
  /// <summary>
  /// Chain leader: one text with several leader lines, each ending in an arrow.
  /// </summary>
  public interface IChainLeader : IMultiLeader, IArrowLeader, IMoniker, ISimpleTextualLeader, ITextualLeader
  {
  }

  /// <summary>
  /// Chain leader style has no settings beyond the aligned arrow textual ones.
  /// </summary>
  public interface IChainLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ILeaderArrowSubStyle
  {
  }
}
