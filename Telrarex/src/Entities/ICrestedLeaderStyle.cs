namespace Telrarex.Entities
{
  /// <summary>
  /// Crested leader style has no settings beyond the aligned arrow textual ones.
  /// </summary>
  public interface ICrestedLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ILeaderArrowSubStyle
  {
  }
}
