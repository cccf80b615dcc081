/*
 * Names fifteen hatch patterns; HatchesCL.GOSTIndex maps each one to a table row.
 */
namespace Telrarex.Entities
{
  public enum HatchPattern
  {
    Ansi31,
    Ansi32,
    Ansi34,
    Ansi37,
    Dots,
    Net,
    Solid,
    Angle,
    ArConc,
    ArSand,
    ArHbone,
    Earth,
    GOSTGround,
    Gravel,
    ArB816
  }
}
