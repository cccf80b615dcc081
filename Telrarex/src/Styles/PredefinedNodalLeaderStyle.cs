/*
 * Fixed NodalLeaderStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("CB39AE83-ED0D-4ee4-9485-608277DB59BE")]
	internal class PredefinedNodalLeaderStyle : NodalLeaderStyle
	{
		public PredefinedNodalLeaderStyle()
		{
		}
	}
}
