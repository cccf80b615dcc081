namespace Telrarex.Entities
{
  /// <summary>
  /// Mounting weld assembly; its type and texts are its own and have no style counterpart.
  /// </summary>
  public interface IWeldAssembly : IMoniker
  {
  }

  /// <summary>
  /// Weld assembly style has only the common layer and colour.
  /// </summary>
  public interface IWeldAssemblyStyle : ICommonStyle, IStyle
  {
  }
}
