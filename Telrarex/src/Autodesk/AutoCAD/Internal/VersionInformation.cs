/*
 * Holds one internal string constant, "24", for code in this assembly.
 */
namespace Autodesk.AutoCAD.Internal
{
  internal static class VersionInformation
  {
    public const string AcadMajorString = "24";
  }
}
