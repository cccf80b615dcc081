/*
 * Fixed FormatStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; all
 * defaults come from FormatStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("CC6E3882-6D51-4e09-AB4F-1F9565DD327A")]
	internal class PredefinedFormatStyle : FormatStyle
	{
		public PredefinedFormatStyle()
		{
		}
	}
}
