using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.UI;

namespace Telrarex.Entities
{
  /// <summary>
  /// Layer and colour applied to every entity that uses this style.
  /// </summary>
  public interface ICommonStyle : IStyle
  {
    //свойства слоя на котором расположен примитив
    String LayerName { get; set; }
    //свойства основыне для всех примитивов, Color
    Color Color { get; set; }
  }
}
