/*
 * View label style with no members of its own; all settings and defaults come from
 * TextualAlignedSecondaryCommonStyle.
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
    [SibClassName("ViewLabel")]
	internal class ViewLabelStyle : TextualAlignedSecondaryCommonStyle, IViewLabelStyle
	{
		public ViewLabelStyle()
		{
		}
	}
}
