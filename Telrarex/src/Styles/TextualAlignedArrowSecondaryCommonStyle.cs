/*
 * Adds a small text height, default 2.5, to the arrowhead and aligned text settings. The setter
 * ignores any value not above double.Epsilon, so 0 or a negative leaves the height unchanged.
 */
namespace Telrarex.Styles
{
    using Telrarex.UI;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    internal class TextualAlignedArrowSecondaryCommonStyle : TextualAlignedArrowCommonStyle
    {
        protected double _textHeightSmall = 2.5;

        [SibCategory("Overridable"), SibDisplayName("TextHeightSmall")]
        public double TextHeightSmall
        {
            get
            {
                return this._textHeightSmall;
            }
            set
            {
                if (value > double.Epsilon)
                {
                    this._textHeightSmall = value;
                }
            }
        }
    }
}
