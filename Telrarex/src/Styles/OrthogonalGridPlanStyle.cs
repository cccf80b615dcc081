/*
 * Holds the layout values of an orthogonal grid plan style and the identifier of a separate axis
 * style it refers to. Whenever that identifier or the style's own Id changes, the class calls
 * StyleManager.Instance.ReferencedStyles at the moment of change, passing the style's Id with the
 * axis style ID. The numeric properties and the dimension style name are stored without checks.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления ортогональной координатной сетки
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("OrthogonalGridPlan")]
    internal class OrthogonalGridPlanStyle : CommonStyle, IOrthogonalGridPlanStyle
    {
        private double cog = 5;
        private double dimensionOffset = 20;
        private double dimStep = 7;
        private double fractureOffset = 5;
        private double minAxesStep = 3;
        /// <summary>
        /// Field initializers run before the base constructor, so this default is already set if
        /// SetId is reached during base construction.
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
                    // Update is called before the field is overwritten so that it receives the old
                    // ID as well as the new one; setting the same ID skips the call.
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
            // An unchanged id skips both base.SetId and the Add call.
            if (id != this.Id)
            {
                base.SetId(id);
                // Runs after base.SetId, so this.Id already holds the new identifier when it is
                // paired with the current separate axis style ID.
                StyleManager.Instance.ReferencedStyles.Add(this.Id, this.separateAxisStyleId);
            }
        }
    }

    [Serializable]
    [PredefinedStyle("D70309AC-0F40-435a-8708-B7C7FF684328")]
    [ReadOnly(true)]
    internal class PredefinedOrthogonalGridPlanStyle : OrthogonalGridPlanStyle
    {
    }
}
