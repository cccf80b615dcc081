/*
 * Holds the layout values of a polar grid plan style, including a minimum angle step, and the
 * identifier of a separate axis style it refers to. Changes to that identifier and to the style's
 * own Id are passed to StyleManager.Instance.ReferencedStyles, in the same way as in
 * OrthogonalGridPlanStyle. The numeric properties and the dimension style name take any value.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("PolarGridPlan")]
    internal class PolarGridPlanStyle : CommonStyle, IPolarGridPlanStyle
    {
        private double cog = 5;
        private double dimensionOffset = 20;
        private double dimStep = 7;
        private double fractureOffset = 5;
        private double minAxesStep = 3;
        /// <summary>
        /// minAngleStep has the same default as minAxesStep (3) but is a separate field with an
        /// unguarded setter.
        /// </summary>
        private double minAngleStep = 3;
        /// <summary>
        /// Field initializers run before the base constructor, so this ID is already set if SetId
        /// is reached during base construction.
        /// </summary>
        private Guid separateAxisStyleId = new Guid("C1A5CAEE-22A2-4470-A6C3-C0FFF5772CDC");
        private string _dimStyleName = "SPDS_units-mm";

        [SibCategory("Overridable")]
        [SibDisplayName("Cog")]
        public double Cog
        {
            get { return this.cog; }
            set { this.cog = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("DimensionOffset")]
        public double DimensionOffset
        {
            get { return this.dimensionOffset; }
            set { this.dimensionOffset = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("DimensionStep")]
        public double DimensionStep
        {
            get { return this.dimStep; }
            set { this.dimStep = value; }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("FractureOffset")]
        public double FractureOffset
        {
            get { return this.fractureOffset; }
            set { this.fractureOffset = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("MinAxesStep")]
        public double MinAxesStep
        {
            get { return minAxesStep; }
            set { minAxesStep = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("MinAngleStep")]
        public double MinAngleStep
        {
            get { return minAngleStep; }
            set { minAngleStep = value; }
        }

        [SibDisplayName("SeparateAxisStyleName")]
        [SibCategory("Global")]
        [TypeConverter(typeof(StyleNameConverter))]
        [ReferencedStyle]
        public Guid SeparateAxisStyleId
        {
            get { return separateAxisStyleId; }
            set
            {
                if (separateAxisStyleId != value)
                {
                    // The old ID is passed to Update before it is replaced; assigning the current
                    // ID again makes no call.
                    StyleManager.Instance.ReferencedStyles.Update(this.Id, separateAxisStyleId, value);
                    separateAxisStyleId = value;
                }
            }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("DimensionsStyleName")]
        [TypeConverter(typeof(DimStyleNameConverter))]
        public string DimensionsStyleName
        {
            get { return this._dimStyleName; }
            set { this._dimStyleName = value; }
        }

        protected override void SetId(Guid id)
        {
            // A repeated id leaves both the base Id and the registry untouched.
            if (id != this.Id)
            {
                base.SetId(id);
                // Registers the pair only after base.SetId, so the new Id, not the previous one,
                // is used.
                StyleManager.Instance.ReferencedStyles.Add(this.Id, this.separateAxisStyleId);
            }
        }
    }

    [Serializable]
    [PredefinedStyle("5CF5B9E5-819F-447f-9CB9-1C63C1D803E1")]
    [ReadOnly(true)]
    internal class PredefinedPolarGridPlanStyle : PolarGridPlanStyle
    {
    }
}
