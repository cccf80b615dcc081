/*
 * Fixed StageLeaderStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; it
 * keeps the centred alignment StageLeaderStyle sets.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("014D64F8-4EE7-4660-87AF-D0E6E7EC15E4")]
	internal class PredefinedStageLeaderStyle : StageLeaderStyle
	{
		public PredefinedStageLeaderStyle()
		{
		}
	}
}
