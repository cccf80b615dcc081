/*
 * Holds the numeric parameters of a bounding-form drawing style as plain double fields with
 * defaults. Each field is exposed through a property tagged with the "Overridable" category and
 * its own display-name key. The properties fall into three groups: the main stripe and line
 * measures, a hatch stripe set, and a ground stripe set, each of the last two with its own height,
 * step and angle. No setter checks its input, so zero, negative or NaN values are stored as given.
 * PredefinedBoundingFormStyle adds no members; it differs only by its PredefinedStyle identifier
 * and the class-level ReadOnly(true) attribute.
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
    [SibClassName("BoundingForm")]
    internal class BoundingFormStyle : CommonStyle, IBoundingFormStyle
    {
        #region fields
        /// <summary>
        /// The fields have no access modifier and so are private. Because the class is
        /// [Serializable], these fields, not the properties, make up its runtime-serialized state,
        /// so renaming a field changes that form.
        /// </summary>
        double m_stripeHeight = 10.0;
        double m_stripeStep = 5.0;
        double m_elementHeight = 10.0;
        double m_stepCoefficient = 1.5;
        double m_bulgeCoefficient = 0.2;
        double m_stripeLength = 8.0;
        double m_spaceLength = 6.0;
        double m_lineWidth = 2.0;
        
        /// <summary>
        /// The hatch group and the ground group start with identical defaults (4.0, 4.5 and 0.0)
        /// but are separate fields, so editing one group never changes the other.
        /// </summary>
        double m_hatchStripeHeight = 4.0;
        double m_hatchStripeStep = 4.5;
        double m_hatchStripeAngle = 0.0;

        double m_groundStripeHeight = 4.0;
        double m_groundStripeStep = 4.5;
        double m_groundStripeAngle = 0.0;
        #endregion

        #region properties
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormStripeHeight")]
        public double StripeHeight
        {
            get { return m_stripeHeight; }
            // Any double is accepted, including 0 or a negative value; unlike the guarded setters
            // in LevelMarkStyle or NodeMarkStyle, there is no range check here.
            set { m_stripeHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormStripeStep")]
        public double StripeStep
        {
            get { return m_stripeStep; }
            set { m_stripeStep = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormElementHeight")]
        public double ElementHeight
        {
            get { return m_elementHeight; }
            set { m_elementHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormStepCoefficient")]
        public double StepCoefficient
        {
            get { return m_stepCoefficient; }
            set { m_stepCoefficient = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormBulgeCoefficient")]
        public double BulgeCoefficient
        {
            get { return m_bulgeCoefficient; }
            set { m_bulgeCoefficient = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormStripeLength")]
        public double StripeLength
        {
            get { return m_stripeLength; }
            set { m_stripeLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormSpaceLength")]
        public double SpaceLength
        {
            get { return m_spaceLength; }
            set { m_spaceLength = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormLineWidth")]
        public double LineWidth
        {
            get { return m_lineWidth; }
            set { m_lineWidth = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormHatchStripeHeight")]
        public double HatchStripeHeight
        {
            get { return m_hatchStripeHeight; }
            set { m_hatchStripeHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormHatchStripeStep")]
        public double HatchStripeStep
        {
            get { return m_hatchStripeStep; }
            set { m_hatchStripeStep = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormHatchStripeAngle")]
        [TypeConverter(typeof(DegreeConverter))]
        public double HatchStripeAngle
        {
            // HatchStripeAngle and GroundStripeAngle are the only properties here with
            // DegreeConverter attached. The field stores whatever number the setter receives, and
            // the 0.0 default reads the same in any angle unit.
            get { return m_hatchStripeAngle; }
            set { m_hatchStripeAngle = value; }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormGroundStripeHeight")]
        public double GroundStripeHeight
        {
            get { return m_groundStripeHeight; }
            set { m_groundStripeHeight = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormGroundStripeStep")]
        public double GroundStripeStep
        {
            get { return m_groundStripeStep; }
            set { m_groundStripeStep = value; }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("BoundingFormGroundStripeAngle")]
        [TypeConverter(typeof(DegreeConverter))]
        public double GroundStripeAngle
        {
            get { return m_groundStripeAngle; }
            set { m_groundStripeAngle = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the same data as BoundingFormStyle. ReadOnly(true) is a System.ComponentModel
    /// attribute read through TypeDescriptor; it does not stop code from calling the inherited
    /// setters.
    /// </summary>
    [Serializable]
    [PredefinedStyle("FC571101-0DC7-4821-A212-067984EAC76E")]
    [ReadOnly(true)]
    internal class PredefinedBoundingFormStyle : BoundingFormStyle
    {
    }
}
