/*
 * Declares the CrestedLeader style, which adds no members and keeps all defaults of
 * TextualAlignedArrowCommonStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("CrestedLeader")]
	internal class CrestedLeaderStyle : TextualAlignedArrowCommonStyle, ICrestedLeaderStyle
	{
		public CrestedLeaderStyle()
		{
		}
	}
}
