/*
 * Carries the geometry settings of a breaking line style: zigzag length and width, wave ratio and
 * overhang, with defaults 5, 10, 10 and 3. All four are "Global" category properties that store
 * any value as given, with no range checks. The layer name comes from CommonStyle.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable, TypeConverter(typeof(PropertiesSubgroupConverter)), SibClassName("Breaking")]
    internal class BreakingStyle : CommonStyle, IBreakingStyle, ICommonStyle, IStyle
    {
        [SibCategory("Global"), SibDisplayName("ZigzagLength")]
        public double ZigzagLength
        {
            get
            {
                return this.zigzagLength;
            }
            set
            {
                this.zigzagLength = value;
            }
        }

        [SibDisplayName("ZigzagWidth"), SibCategory("Global")]
        public double ZigzagWidth
        {
            get
            {
                return this.zigzagWidth;
            }
            set
            {
                this.zigzagWidth = value;
            }
        }

        [SibDisplayName("WaveRatio"), SibCategory("Global")]
        public double WaveRatio
        {
            get
            {
                return this.waveRatio;
            }
            set
            {
                this.waveRatio = value;
            }
        }

        [SibCategory("Global"), SibDisplayName("Overhang")]
        public double Overhang
        {
            get
            {
                return this.overhang;
            }
            set
            {
                this.overhang = value;
            }
        }

        /// <summary>
        /// These integer literals widen to double and form the starting state of each new instance;
        /// none of the setters checks for zero or negative values.
        /// </summary>
        private double zigzagLength = 5;
        private double zigzagWidth = 10;
        private double waveRatio = 10;
        private double overhang = 3;
    }
}
