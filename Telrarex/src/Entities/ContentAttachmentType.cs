/*
 * Declares two attachment choices, First and Last, valued 0 and 1.
 */
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  public enum ContentAttachmentType
  {
    First,
    Last
  }
}
