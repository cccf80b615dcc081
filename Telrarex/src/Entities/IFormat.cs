namespace Telrarex.Entities
{
  /// <summary>
  /// Drawing sheet format; every member has a default of the same name in the format style.
  /// </summary>
  public interface IFormat : IMoniker
  {
    FormatDesignation Designation { get; set; }
    int Multiplicity { get; set; }
    FormatOrientation Orientation { get; set; }
    bool ByShortSide { get; set; }
    string Surname { get; set; }
  }
}
