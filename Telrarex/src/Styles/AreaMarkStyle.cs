/*
 * Keeps the settings for an area mark style: main and small text heights, a text style name,
 * vertical and horizontal text offsets, arrowhead size, decimal separator and marker radius.
 * Through CommonStyle it also carries a layer name. Each property wraps a plain field with a
 * default. Only the two text heights and the arrow size check their input, and they drop a
 * rejected value instead of throwing.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable, TypeConverter(typeof(PropertiesSubgroupConverter)), SibClassName("AreaMark")]
    internal class AreaMarkStyle : CommonStyle, IAreaMarkStyle, ICommonStyle, IStyle
    {
        private double textHeight = 3.5;
        private double _textSmallHeight = 2.5;
        private string _textStyleName = "GOST-2.304_Type-B";
        private double _textElevation = 0.9;
        private double _textIndent = 0.9;
        private double _arrowSize = 2.0;
        private string _decimalSeparator = ",";

        [SibCategory("Overridable"), SibDisplayName("TextHeight")]
        public double TextHeight
        {
            get
            {
                return this.textHeight;
            }
            set
            {
                // Any value not above double.Epsilon is ignored and the previous height stays;
                // this covers zero, negatives and NaN. For example, setting 0 after 3.5 leaves
                // 3.5.
                if (value > double.Epsilon)
                {
                    this.textHeight = value;
                }
            }
        }

        [SibCategory("Overridable"), SibDisplayName("TextHeightSmall")]
        public double TextHeightSmall
        {
            get
            {
                return this._textSmallHeight;
            }
            set
            {
                // Uses the same guard as TextHeight, so a non-positive value keeps the default 2.5
                // or the last accepted height.
                if (value > double.Epsilon)
                {
                    this._textSmallHeight = value;
                }
            }
        }

        [SibCategory("Overridable"), SibDisplayName("TextStyleName"), TypeConverter(typeof(TextStyleNameConverter))]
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

        /// <summary>
        /// The display name is "VerticalTextOffset" while the property is TextElevation; the value
        /// is stored unchecked.
        /// </summary>
        [SibDisplayName("VerticalTextOffset"), SibCategory("Global")]
        public double TextElevation
        {
            get
            {
                return this._textElevation;
            }
            set
            {
                this._textElevation = value;
            }
        }

        /// <summary>
        /// The display name is "HorizontalTextOffset" while the property is TextIndent; any value
        /// is stored.
        /// </summary>
        [SibDisplayName("HorizontalTextOffset"), SibCategory("Global")]
        public double TextIndent
        {
            get
            {
                return this._textIndent;
            }
            set
            {
                this._textIndent = value;
            }
        }

        [SibDisplayName("ArrowHeadSize"), SibCategory("Overridable")]
        public double ArrowSize
        {
            get
            {
                return this._arrowSize;
            }
            set
            {
                // Zero is kept and only a negative size is ignored, so -2 leaves the arrow at 2.0.
                if (value >= 0.0)
                {
                    this._arrowSize = value;
                }
            }
        }

        [SibCategory("Global"), SibDisplayName("DecimalSeparator")]
        public string DecimalSeparator
        {
            get
            {
                return this._decimalSeparator;
            }
            set
            {
                // Stored as given, with no check for null or empty text.
                this._decimalSeparator = value;
            }
        }

        /// <summary>
        /// This field is declared next to its property rather than with the others, and it starts
        /// at 6.0.
        /// </summary>
        private double markerRadius = 6.0;
        [SibDisplayName("MarkerRadius"), SibCategory("Global")]
        public double MarkerRadius
        {
            get
            {
                return this.markerRadius;
            }
            set
            {
                this.markerRadius = value;
            }
        }
    }
}
