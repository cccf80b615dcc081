/*
 * Fixed HoleFillingStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("F194437C-CAA4-4721-B995-A6141F2D77B4")]
	internal class PredefinedHoleFillingStyle : HoleFillingStyle
	{
		public PredefinedHoleFillingStyle()
		{
		}
	}
}
