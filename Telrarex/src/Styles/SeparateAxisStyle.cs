namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Defines its own text fields instead of inheriting TextualStyle; text height rejects
    /// non-positive values, arrowhead size rejects negative ones.
    /// </summary>
    [Serializable, TypeConverter(typeof(PropertiesSubgroupConverter)), SibClassName("SeparateAxis")]
    internal class SeparateAxisStyle : CommonStyle, ISeparateAxisStyle, ICommonStyle, IStyle, ITextualSubStyle
    {
        private double markerRadius = 5.0;
        /// <summary>
        /// The default marker offset equals the default minimum orientation marker offset, both 10.
        /// </summary>
        private double markerOffset = 10.0;
        private string _textStyleName = "GOST-2.304_Type-B";
        private double textHeight = 3.5;
        private double arrowheadSize = 3.0;
        private double minOrientationMarkerOffset = 10;

        [SibCategory("Global"), SibDisplayName("MarkerRadius")]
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

        [SibDisplayName("MarkerOffset"), SibCategory("Global")]
        public double MarkerOffset
        {
            get
            {
                return this.markerOffset;
            }
            set
            {
                this.markerOffset = value;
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

        [SibDisplayName("TextHeight"), SibCategory("Overridable")]
        public double TextHeight
        {
            get
            {
                return this.textHeight;
            }
            set
            {
                if (value > double.Epsilon)
                {
                    this.textHeight = value;
                }
            }
        }

        [SibCategory("Global"), SibDisplayName("ArrowHeadSize")]
        public double ArrowheadSize
        {
            get
            {
                return this.arrowheadSize;
            }
            // Negative sizes are ignored; zero is kept.
            set
            {
                if (value >= 0.0)
                {
                    this.arrowheadSize = value;
                }
            }
        }

        [SibCategory("Global"), SibDisplayName("MinOrientationMarkerOffset")]
        public double MinOrientationMarkerOffset
        {
            get
            {
                return this.minOrientationMarkerOffset;
            }
            set
            {
                this.minOrientationMarkerOffset = value;
            }
        }
    }
}
