/*
 * Adds prefix, number and sheet number text to a textual leader.
 */
using System.Drawing.Design;

namespace Telrarex.Entities
{
  public interface ISectionViewBase: ITextualLeader
  {
    //свойства обозначения
    string Prefix { get; set; }
    string Number { get; set; }
    string SheetNumber { get; set; }
  }
}
