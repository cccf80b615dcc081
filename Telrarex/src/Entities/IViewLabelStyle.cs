namespace Telrarex.Entities
{
  /// <summary>
  /// View label style has no settings beyond the aligned textual ones with a smaller second height.
  /// </summary>
  public interface IViewLabelStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualAlignedSubStyle, ITextualSecondarySubStyle
  {
  }
}
