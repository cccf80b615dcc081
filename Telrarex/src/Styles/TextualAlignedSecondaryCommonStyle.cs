/*
 * Adds a small text height, default 2.5, to the aligned text settings. A height at or below
 * double.Epsilon is ignored, so setting 0 keeps the previous value.
 */
namespace Telrarex.Styles
{
    using Telrarex.UI;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    internal class TextualAlignedSecondaryCommonStyle : TextualAlignedCommonStyle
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
