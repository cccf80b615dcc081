/*
 * Declares a read-only entity name and GOST reference, plus a settable style name.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Entities
{
  public interface IMoniker
  {
    string EntityName { get; }
    string ReferenceToGOST { get; }
    string StyleName { get; set; }
  }
}
