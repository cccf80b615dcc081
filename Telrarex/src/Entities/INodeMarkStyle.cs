namespace Telrarex.Entities
{
  /// <summary>
  /// Node mark style: text style, text height and the smaller height that INodeMark mirrors.
  /// </summary>
  public interface INodeMarkStyle : ICommonStyle, IStyle, ITextualSubStyle, ITextualSecondarySubStyle
  {
  }
}
