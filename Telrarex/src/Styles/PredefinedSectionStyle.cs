/*
 * Fixed SectionStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("FAF663BB-754F-46a6-9533-9A8B12208AA0")]
	internal class PredefinedSectionStyle : SectionStyle
	{
		public PredefinedSectionStyle()
		{
		}
	}
}
