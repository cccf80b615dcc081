namespace Telrarex.Entities
{
  /// <summary>
  /// Stage leader style has no settings beyond the aligned arrow textual ones; the stage leader
  /// reads its text offsets through it.
  /// </summary>
  public interface IStageLeaderStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ILeaderArrowSubStyle
  {
  }
}
