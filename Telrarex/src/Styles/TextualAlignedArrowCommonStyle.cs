/*
 * Adds an arrowhead type and size, with defaults ViewType1 and 3, to the aligned text settings
 * inherited from TextualAlignedCommonStyle.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    internal class TextualAlignedArrowCommonStyle : TextualAlignedCommonStyle
    {
        protected ArrowHeadType _arrowheadType = ArrowHeadType.ViewType1;
        protected double _arrowheadSize = 3;

        [SibDisplayName("ArrowHeadType"), SibCategory("Overridable")]
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                return this._arrowheadType;
            }
            set
            {
                // Arrow is stored as ViewType1 and OpenArrow as ViewType2, so reading back never
                // returns those two. For example, setting OpenArrow and then getting the value
                // gives ViewType2. Any other value is kept as given.
                if (ArrowHeadType.Arrow == value)
                {
                    this._arrowheadType = ArrowHeadType.ViewType1;
                }
                else if (ArrowHeadType.OpenArrow == value)
                {
                    this._arrowheadType = ArrowHeadType.ViewType2;
                }
                else
                {
                    this._arrowheadType = value;
                }
            }
        }

        [SibCategory("Overridable"), SibDisplayName("ArrowHeadSize")]
        public double ArrowHeadSize
        {
            get
            {
                return this._arrowheadSize;
            }
            set
            {
                // Zero is kept and negatives are ignored, so -1 leaves the size at 3.
                if (value >= 0.0)
                {
                    this._arrowheadSize = value;
                }
            }
        }
    }
}
