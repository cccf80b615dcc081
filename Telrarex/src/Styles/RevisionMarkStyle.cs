/*
 * Revision mark text style that adds one small text height, filtered on assignment, to
 * TextualStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("RevisionMark")]
	internal class RevisionMarkStyle : TextualStyle, IRevisionMarkStyle
	{
		private double _textHeightSmall = 2.5;


		[SibCategory("Overridable")]
        [SibDisplayName("TextHeightSmall")]
		public double TextHeightSmall {
			get {
				return _textHeightSmall;
			}
			set {
				// Values not above double.Epsilon, zero and NaN included, are ignored, and the
				// height stays at its current value, 2.5 by default.
				if (value > double.Epsilon) _textHeightSmall = value;
			}
		}

		public RevisionMarkStyle()
		{
		}
	}
}
