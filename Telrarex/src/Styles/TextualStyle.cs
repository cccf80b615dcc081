/*
 * Base text settings shared by the aligned styles: text style name, text height, and horizontal
 * and vertical text offsets, on top of the layer name from CommonStyle. The backing fields are
 * protected, so subclasses can write them directly without passing through the height check in the
 * setter.
 */
namespace Telrarex.Styles
{
    using Telrarex.UI;
    using System;
    using System.ComponentModel;

    [Serializable]
    public class TextualStyle : CommonStyle
    {
        [SibDisplayName("TextStyleName"), TypeConverter(typeof(TextStyleNameConverter)), SibCategory("Overridable")]
        public string TextStyleName
        {
            get
            {
                return this._textStyleName;
            }
            set
            {
                this._textStyleName = value;
            }
        }

        [SibDisplayName("TextHeight"), SibCategory("Overridable")]
        public double TextHeight
        {
            get
            {
                return this._textHeight;
            }
            set
            {
                // Zero, negatives and NaN are rejected and the previous height is kept; for
                // example, 3.5 stays after setting -1.
                if (value > double.Epsilon)
                {
                    this._textHeight = value;
                }
            }
        }

        [SibDisplayName("HorizontalTextOffset"), SibCategory("Global")]
        public double HorizontalTextOffset
        {
            get
            {
                return this._horizontalTextOffset;
            }
            set
            {
                this._horizontalTextOffset = value;
            }
        }

        [SibDisplayName("VerticalTextOffset"), SibCategory("Global")]
        public double VerticalTextOffset
        {
            get
            {
                return this._verticalTextOffset;
            }
            set
            {
                this._verticalTextOffset = value;
            }
        }

        /// <summary>
        /// Starting values of a new instance. Only the height is guarded, so either offset can be
        /// set to any value, negative included.
        /// </summary>
        protected string _textStyleName = "GOST-2.304_Type-B";
        protected double _textHeight = 3.5;
        protected double _horizontalTextOffset = 1.5;
        protected double _verticalTextOffset = 0.9;
    }
}
