/*
 * Fixed WeldAssemblyStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier;
 * it adds no members and changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
    [Serializable()]
    [ReadOnly(true)]
    [PredefinedStyle("75D76445-F475-439c-9540-B863906A0AD3")]
    internal class PredefinedWeldAssemblyStyle : WeldAssemblyStyle
    {
        public PredefinedWeldAssemblyStyle()
        {
        }
    }
}
