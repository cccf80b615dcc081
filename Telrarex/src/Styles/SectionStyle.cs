/*
 * Section style that adds line lengths, a line width, an arrow offset and an arrow length to its
 * base, and replaces the inherited arrowhead size default with 5. Only ArrowLength filters its
 * input; the other setters store any value.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("Section")]
	internal class SectionStyle : TextualAlignedArrowSecondaryCommonStyle, ISectionStyle
	{
		private double _sectionLineLength = 10;
		private double _sectionMidLineLength = 8;
		private double _arrowOffset = 2;
		private double _sectionLineWidth = 0.5;
        private double _arrowLength = 10;

		public SectionStyle()
		{
			// Overrides the inherited _arrowheadSize after the base constructor has run, so this
			// value wins over the base default.
			_arrowheadSize = 5;
		}

		[SibCategory("Global")]
        [SibDisplayName("SectionLineLength")]
		public double SectionLineLength {
			get {
				return _sectionLineLength;
			}
			set {
				_sectionLineLength = value;
			}
		}

		[SibCategory("Global")]
        [SibDisplayName("SectionMiddleLineLength")]
		public double SectionMidLineLength {
			get {
				return _sectionMidLineLength;
			}
			set {
				_sectionMidLineLength = value;
			}
		}

		[SibCategory("Global")]
        [SibDisplayName("SectionArrowOffset")]
		public double ArrowPosition {
			get {
				return _arrowOffset;
			}
			set {
				_arrowOffset = value;
			}
		}

		[SibCategory("Global")]
        [SibDisplayName("SectionLineWidth")]
		public double SectionLineWidth {
			get {
				return _sectionLineWidth;
			}
			set	{
				_sectionLineWidth = value;
			}
		}

		[SibCategory("Global")]
        [SibDisplayName("SectionArrowLength")]
		public double ArrowLength {
			get {
				return _arrowLength;
			}
			set {
				// Negative or NaN lengths are ignored and the old length stays; zero is kept.
				if (value >= 0) _arrowLength = value;
			}
		}
	}
}
