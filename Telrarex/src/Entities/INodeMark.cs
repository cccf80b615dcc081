/*
 * Adds a node name, a sheet name and a small text height to a textual mark.
 */
namespace Telrarex.Entities
{
  public interface INodeMark : IMoniker, ITextualMark
  {
    string NodeName { get; set; }
    string SheetName { get; set; }
    double TextHeightSmall { get; set; }
  }
}
