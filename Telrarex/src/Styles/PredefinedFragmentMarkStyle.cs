/*
 * Fixed FragmentMarkStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier;
 * it changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("61AF810A-3106-416e-836A-E09BF44E90D6")]
	internal class PredefinedFragmentMarkStyle : FragmentMarkStyle
	{
		public PredefinedFragmentMarkStyle()
		{
		}
	}
}
