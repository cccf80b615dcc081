namespace Telrarex.Entities
{
  /// <summary>
  /// Positional mark style: text style and a single text height.
  /// </summary>
  public interface IPositionalMarkStyle : ICommonStyle, IStyle, ITextualSubStyle
  {
  }
}
