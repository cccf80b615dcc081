namespace Telrarex.Entities
{
  /// <summary>
  /// Marks leaders that keep several leader lines (one arrow per line); TextualLeader keeps all of
  /// their lines instead of trimming them to the first one.
  /// </summary>
  public interface IMultiLeader
  {
  }
}
