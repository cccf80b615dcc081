/*
 * Stage leader style that differs from its base only by a centred text alignment default.
 */
using System;
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("StageLeaderStyle")]
	internal class StageLeaderStyle : TextualAlignedArrowCommonStyle, IStageLeaderStyle
	{
		public StageLeaderStyle()
		{
			// Replaces the inherited alignment after the base constructor has run.
			_textAlignment = TextAlignmentType.CenterAlignment;
		}
	}
}
