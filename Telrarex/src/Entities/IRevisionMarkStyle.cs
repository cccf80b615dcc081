namespace Telrarex.Entities
{
  /// <summary>
  /// Revision mark style: the textual settings plus a smaller text height.
  /// </summary>
  public interface IRevisionMarkStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualOffsetsSubStyle, ITextualSecondarySubStyle
  {
  }
}
