/*
 * Fixed ViewStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("9BF0B480-1AE1-411e-A115-8205E12C625E")]
	internal class PredefinedViewStyle : ViewStyle
	{
		public PredefinedViewStyle()
		{
		}
	}
}
