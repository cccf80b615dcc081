/*
 * Fixed CrestedLeaderStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier;
 * it changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("05A48DBD-31FD-49a8-BDDC-6097F0391645")]
	internal class PredefinedCrestedLeaderStyle : CrestedLeaderStyle
	{
		public PredefinedCrestedLeaderStyle()
		{
		}
	}
}
