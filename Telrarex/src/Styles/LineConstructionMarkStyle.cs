/*
 * Names a text style type that adds no members to TextualStyle and keeps its defaults.
 */
using System;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [SibClassName("LineConstructionMarkStyle")]
	internal class LineConstructionMarkStyle : TextualStyle
	{
		public LineConstructionMarkStyle()
		{
		}
	}
}
