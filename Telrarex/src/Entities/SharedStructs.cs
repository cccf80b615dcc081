using System.ComponentModel;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Shown by SibEnum2Converter with the names of the E_FormatDesignation resource.
  /// </summary>
  [TypeConverter(typeof(SibEnum2Converter))]
  public enum FormatDesignation
  {
    A0,
    A1,
    A2,
    A3,
    A4,
    A5
  }

  [TypeConverter(typeof(SibEnum2Converter))]
  public enum FormatOrientation
  {
    Landscape,
    Portrait
  }

  /// <summary>
  /// Ends of a grid axis that get markers.
  /// </summary>
  public enum GridShowMarkersType
  {
    Start,
    End,
    Both
  }

  public enum GridShowDimensionsType
  {
    Start,
    End
  }
}
