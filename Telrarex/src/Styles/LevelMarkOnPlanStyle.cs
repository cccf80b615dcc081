/*
 * Holds the settings for a level mark on a plan: decimal separator, text gap, text style name,
 * text height, marker radius, and whether a plus sign is shown. It derives from CommonStyle, which
 * supplies the layer name. Only TextHeight validates its input; the other setters keep whatever
 * they receive.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable, SibClassName("LevelMarkOnPlan"), TypeConverter(typeof(PropertiesSubgroupConverter))]
    internal class LevelMarkOnPlanStyle : CommonStyle, ILevelMarkOnPlanStyle, ICommonStyle, IStyle
    {
        /// <summary>
        /// Starting values. _showPlusSign is left at false, so the plus sign is off until it is
        /// set.
        /// </summary>
        private string _decimalSeparator = ",";
        private double gap = 0.9;
        private string _textStyleName = "GOST-2.304_Type-B";
        private double textHeight = 3.5;
        private double markerRadius = 0.75;
        private bool _showPlusSign;

        [SibDisplayName("DecimalSeparator"), SibCategory("Global")]
        public string DecimalSeparator
        {
            get
            {
                return this._decimalSeparator;
            }
            set
            {
                this._decimalSeparator = value;
            }
        }

        [SibCategory("Global"), SibDisplayName("TextGap")]
        public double Gap
        {
            get
            {
                return this.gap;
            }
            set
            {
                this.gap = value;
            }
        }

        [SibCategory("Overridable"), TypeConverter(typeof(TextStyleNameConverter)), SibDisplayName("TextStyleName")]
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
                // A height at or below double.Epsilon is ignored, so setting 0 leaves the current
                // value, which is 3.5 by default.
                if (value > double.Epsilon)
                {
                    this.textHeight = value;
                }
            }
        }

        /// <summary>
        /// This style's radius defaults to 0.75, separate from the 6.0 in AreaMarkStyle and the 5.0
        /// in SeparateAxisStyle, and is stored unchecked.
        /// </summary>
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

        /// <summary>
        /// Displayed through YesNoConverter; the stored value is a plain bool that defaults to
        /// false.
        /// </summary>
        [TypeConverter(typeof(YesNoConverter)), SibCategory("Overridable"), SibDisplayName("S_LevelMarkShowPlusSign")]
        public bool ShowPlusSign
        {
            get
            {
                return this._showPlusSign;
            }
            set
            {
                this._showPlusSign = value;
            }
        }
    }
}
