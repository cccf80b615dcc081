namespace Telrarex.Entities
{
  /// <summary>
  /// Positional leader style has no settings beyond the aligned arrow textual ones.
  /// </summary>
  public interface IPositionalLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ILeaderArrowSubStyle
  {
  }
}
