/*
 * Fixed ViewLabelStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("55D9CC77-8650-4c90-84D6-9352F0736AFF")]
	internal class PredefinedViewLabelStyle : ViewLabelStyle
	{
		public PredefinedViewLabelStyle()
		{
		}
	}
}
