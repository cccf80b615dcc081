/*
 * Fixed RevisionMarkStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier;
 * all defaults come from RevisionMarkStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
	[PredefinedStyle("FEAFDD12-1FEA-496a-88E5-A59BFD77AA11")]
	internal class PredefinedRevisionMarkStyle : RevisionMarkStyle
	{
		public PredefinedRevisionMarkStyle()
		{
		}
	}
}
