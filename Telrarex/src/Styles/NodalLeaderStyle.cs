/*
 * Declares the NodalLeader style, adding no members and keeping the defaults of NodalCommonStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("NodalLeader")]
	internal class NodalLeaderStyle : NodalCommonStyle, INodalLeaderStyle
	{
		public NodalLeaderStyle()
		{
		}
	}
}
