/*
 * Text settings for specifications, a text style name and a text height, held in protected fields
 * that subclasses can read directly.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("Specifications")]
	internal class SpecificationsStyle : CommonStyle, ITextualSubStyle
	{
		protected string _textStyleName = "GOST-2.304_Type-B";
		protected double _textHeight = 3.5;

		[SibCategory("Overridable")]
        [SibDisplayName("TextStyleName")]
		[TypeConverter(typeof(TextStyleNameConverter))]
		public string TextStyleName
		{
			get
			{
			    return _textStyleName;
            }
			set
			{
			    _textStyleName = value;
            }
		}

		[SibCategory("Overridable")]
        [SibDisplayName("TextHeight")]
		public double TextHeight
		{
			get
			{
			    return _textHeight;
            }
			set
			{
				// Zero, negatives and NaN are ignored, so the height stays at its current value,
				// 3.5 by default, unless the new value is larger than double.Epsilon.
				if (value > double.Epsilon) _textHeight = value;
			}
		}
	}
}
