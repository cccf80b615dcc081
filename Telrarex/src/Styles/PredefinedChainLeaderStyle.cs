/*
 * Fixed ChainLeaderStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("4C9FF6B1-A3F5-4765-8C1E-A8ACCA0BCAB5")]
	internal class PredefinedChainLeaderStyle : ChainLeaderStyle
	{
		public PredefinedChainLeaderStyle()
		{
		}
	}
}
