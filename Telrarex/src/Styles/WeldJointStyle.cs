/*
 * Holds the drawing measures of a weld joint style: stripe heights and step, series, space and
 * interval lengths, cross heights and steps, and a joint type value. Every property is tagged
 * "Overridable", and every setter assigns without a range check, so zero, negative or NaN values
 * pass through. PredefinedWeldJointStyle adds no members and is marked ReadOnly(true).
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("WeldJoint")]
    internal class WeldJointStyle : CommonStyle, IWeldJointStyle
    {
        #region Fields
        /// <summary>
        /// The fields have no access modifier and are therefore private. As the class is
        /// [Serializable], these field names make up its runtime-serialized state.
        /// </summary>
        double m_smallStripeHeight = 2.0;
        double m_largeStripeHalfHeight = 2.0;
        double m_stripeStep = 2.0;
        /// <summary>
        /// Three series lengths coexist: a general one (4.0) and angular (5.0) and butt (9.0)
        /// variants, each with its own property; nothing in this class picks between them.
        /// </summary>
        double m_seriesLength = 4.0;
        double m_angularSeriesLength = 5.0;
        double m_buttSeriesLength = 9.0;
        double m_spaceLength = 3.0;
        double m_seriesInterval = 3.0;
        /// <summary>
        /// m_jointType has no initializer, so a new style starts with the WeldJointType value whose
        /// underlying number is 0, even if no named member has that value.
        /// </summary>
        WeldJointType m_jointType;

        double m_largeCrossHalfHeight = 2.0;
        double m_largeCrossStep = 4.5;
        double m_smallCrossHeight = 2.0;
        double m_smallCrossStep = 2.5;
        #endregion

        #region Properties
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSmallStripeHeight")]
        public double SmallStripeHeight
        {
            get { return m_smallStripeHeight; }
            // There is no validation: setting SmallStripeHeight to -2 stores -2.
            set { m_smallStripeHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointLargeStripeHalfHeight")]
        public double LargeStripeHalfHeight
        {
            get { return m_largeStripeHalfHeight; }
            set { m_largeStripeHalfHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointStripeStep")]
        public double StripeStep
        {
            get { return m_stripeStep; }
            set { m_stripeStep = value; }
        }
        /// <summary>
        /// AngularSeriesLength and ButtSeriesLength use display keys without the "S_" prefix that
        /// the neighboring keys carry; the keys must match exactly as written.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("WeldJointAngularSeriesLength")]
        public double AngularSeriesLength
        {
            get { return m_angularSeriesLength; }
            set { m_angularSeriesLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("WeldJointButtSeriesLength")]
        public double ButtSeriesLength
        {
            get { return m_buttSeriesLength; }
            set { m_buttSeriesLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSeriesLength")]
        public double SeriesLength
        {
            get { return m_seriesLength; }
            set { m_seriesLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSpaceLength")]
        public double SpaceLength
        {
            get { return m_spaceLength; }
            set { m_spaceLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSeriesInterval")]
        public double SeriesInterval
        {
            get { return m_seriesInterval; }
            set { m_seriesInterval = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointLargeCrossHalfHeight")]
        public double LargeCrossHalfHeight
        {
            get { return m_largeCrossHalfHeight; }
            set { m_largeCrossHalfHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointLargeCrossStep")]
        public double LargeCrossStep
        {
            get { return m_largeCrossStep; }
            set { m_largeCrossStep = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSmallCrossHeight")]
        public double SmallCrossHeight
        {
            get { return m_smallCrossHeight; }
            set { m_smallCrossHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointSmallCrossStep")]
        public double SmallCrossStep
        {
            get { return m_smallCrossStep; }
            set { m_smallCrossStep = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldJointJointType")]
        public WeldJointType JointType
        {
            get { return m_jointType; }
            // Accepts any WeldJointType, including a cast number outside the enum's named members,
            // since C# enums do not check their range.
            set { m_jointType = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the same data as WeldJointStyle; ReadOnly(true) is read through TypeDescriptor, not
    /// enforced on setter calls.
    /// </summary>
    [Serializable]
    [PredefinedStyle("C7DBFA84-99BF-4f33-A92A-8B4732C1D4EA")]
    [ReadOnly(true)]
    internal class PredefinedWeldJointStyle : WeldJointStyle
    {

    }
}
