namespace Telrarex.Entities
{
  /// <summary>
  /// Title block style has only the common layer and colour.
  /// </summary>
  public interface IBasicInscriptionStyle : ICommonStyle, IStyle
  {
  }
}
