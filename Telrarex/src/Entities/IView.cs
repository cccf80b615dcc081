namespace Telrarex.Entities
{
  /// <summary>
  /// View designation with two arrows; arrow kind and size mirror IViewStyle.
  /// </summary>
  public interface IView : IMoniker, ITextualLeader, ISectionViewBase, IArrowLeader
  {
  }
}
