/*
 * Holds the drawing settings of an allocation range style: arrowhead size, bar length and circle
 * radius. Each is a "Global" category property with a default value, and the layer name comes from
 * CommonStyle.
 */
namespace Telrarex.Styles
{
    using Telrarex.Entities;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable, TypeConverter(typeof(PropertiesSubgroupConverter)), SibClassName("AllocationRange")]
    internal class AllocationRangeStyle : CommonStyle, IAllocationRangeStyle, ICommonStyle, IStyle
    {
        [SibDisplayName("ArrowHeadSize"), SibCategory("Global")]
        public double ArrowheadSize
        {
            get
            {
                return this.arrowheadSize;
            }
            set
            {
                // A negative size is dropped and the old value is kept, while zero is accepted;
                // setting -1 after 3.0 leaves 3.0.
                if (value >= 0.0)
                {
                    this.arrowheadSize = value;
                }
            }
        }

        [SibDisplayName("BarLength"), SibCategory("Global")]
        public double BarLength
        {
            get
            {
                return this.barLength;
            }
            // This setter has no range check, so any value is stored, negatives included.
            set
            {
                this.barLength = value;
            }
        }

        [SibDisplayName("CircleRadius"), SibCategory("Global")]
        public double CircleRadius
        {
            get
            {
                return this.circleRadius;
            }
            set
            {
                this.circleRadius = value;
            }
        }

        /// <summary>
        /// Starting values of a new instance until a setter changes them.
        /// </summary>
        private double arrowheadSize = 3.0;
        private double barLength = 4.5;
        private double circleRadius = 0.75;
    }
}
