/*
 * Stores four sizes for an end marker style: A1 and B1 for the start end, backed by aStart and
 * bStart, and A2 and B2 for the finishing end, backed by aEnd and bEnd. Both ends default to 3 and
 * 3.5, and every setter takes any value without checking it.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable, TypeConverter(typeof(PropertiesSubgroupConverter)), SibClassName("EndMarker")]
    internal class EndMarkerStyle : CommonStyle, IEndMarkerStyle, ICommonStyle, IStyle
    {
        double aStart = 3;
        double bStart = 3.5;
        double aEnd = 3;
        double bEnd = 3.5;

        /// <summary>
        /// These four properties carry only a category attribute and no display name attribute.
        /// </summary>
        [SibCategory("Overridable")]
        public double A1
        {
            get
            {
                return this.aStart;
            }
            set
            {
                this.aStart = value;
            }
        }

        [SibCategory("Overridable")]
        public double B1
        {
            get
            {
                return this.bStart;
            }
            set
            {
                this.bStart = value;
            }
        }

        [SibCategory("Overridable")]
        public double A2
        {
            get
            {
                return this.aEnd;
            }
            set
            {
                this.aEnd = value;
            }
        }

        [SibCategory("Overridable")]
        public double B2
        {
            get
            {
                return this.bEnd;
            }
            set
            {
                this.bEnd = value;
            }
        }
    }
}
