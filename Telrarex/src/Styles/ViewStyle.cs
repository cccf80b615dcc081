/*
 * View style that adds an arrow length, an arrowhead size and an arrowhead type to TextualStyle;
 * the two sizes reject negatives, and the type setter rewrites two arrow kinds.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("View")]
	internal class ViewStyle : TextualStyle, IViewStyle
	{
        private double _arrowLength = 10;
        private double _arrowHeadSize = 5;
        private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;

        [SibCategory("Overridable")]
        [SibDisplayName("ViewArrowLength")]
		public double ArrowLength
		{
			get
			{
			    return _arrowLength;
            }
			set
			{
				// Negative and NaN values are ignored; zero is accepted.
				if (value >= 0)
				{
					_arrowLength = value;
                }
			}
		}

		[SibCategory("Overridable")]
        [SibDisplayName("ArrowHeadSize")]
		public double ArrowHeadSize
		{
			get
			{
			    return _arrowHeadSize;
            }
			set
			{
				if (value >= 0)
				{
                    _arrowHeadSize = value;
                }
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("ArrowHeadType")]
		public ArrowHeadType ArrowHeadType
		{
			get
			{
				return _arrowType;
			}
			set
			{
				// Arrow becomes ViewType1 and OpenArrow becomes ViewType2, so after any assignment
				// the stored type is neither of those two.
				if (ArrowHeadType.Arrow == value)
					_arrowType = ArrowHeadType.ViewType1;
				else if (ArrowHeadType.OpenArrow == value)
					_arrowType = ArrowHeadType.ViewType2;
				else
					_arrowType = value;
			}
		}

		public ViewStyle()
		{
		}
	}
}
