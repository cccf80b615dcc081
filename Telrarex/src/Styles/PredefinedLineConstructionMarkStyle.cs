/*
 * Fixed LineConstructionMarkStyle variant, marked ReadOnly and tagged with a PredefinedStyle
 * identifier; it changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("BEE42973-6D2A-4169-8E2F-B90335B98939")]
	internal class PredefinedLineConstructionMarkStyle : LineConstructionMarkStyle
	{
		public PredefinedLineConstructionMarkStyle()
		{
		}
	}
}
