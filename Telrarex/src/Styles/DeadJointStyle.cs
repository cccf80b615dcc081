/*
 * Holds the settings for a dead joint annotation: arrowhead shape and size, a small text height,
 * and a set of joint parameters kept mostly as free text. Each setting is a private field with a
 * default, reached through a property tagged for the Overridable category. Only ArrowHeadSize,
 * TextHeightSmall and ArrowHeadType act on their input; the string, flag and enum properties store
 * whatever they receive, null included. ArrowHeadType rewrites two arrow kinds on assignment, so
 * reading it back can differ from what was written.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    [Serializable()]
    [SibClassName("DeadJointStyle")]
    internal class DeadJointStyle : TextualStyle
    {
        /// <summary>
        /// Starts as HalfArrow; after any assignment through ArrowHeadType it never holds Arrow or
        /// OpenArrow.
        /// </summary>
        private ArrowHeadType _arrowheadType = ArrowHeadType.HalfArrow;
		/// <summary>
		/// Default size 3; the setter keeps it at zero or above.
		/// </summary>
		private double _arrowheadSize = 3;
        /// <summary>
        /// Default 2.5; the setter keeps it strictly above double.Epsilon.
        /// </summary>
        private double _textHeightSmall = 2.5;

        /// <summary>
        /// Text fields start empty, except the index, which starts as "1", and the standard and
        /// designation, which get fixed text defaults below.
        /// </summary>
        private string m_countJoints = "";
        private string m_indexJoints = "1";
        private string m_controlCategory = "";
        private bool m_circulation = false;
        private bool m_assemblyJoint = false;
        /// <summary>
        /// Default text for StandardJoint; the setter replaces it with any text without checking it
        /// against a list.
        /// </summary>
        private string m_standard = "ГОСТ 5264-80";
        private string m_designation = "С";
        private string m_type = "";
        private string m_catetLenght = "";
        private string m_jointLenght = "";
        /// <summary>
        /// Enum fields start at their zero value, whatever member that is.
        /// </summary>
        private KindJointSymbol m_kindJointSymbol = 0;
        private string m_jointStepSize = "";
        private string m_technicalRequirements = "";
        /// <summary>
        /// External and internal variants of the sign and roughness text each have their own field,
        /// so setting one never changes the other.
        /// </summary>
        private SubsidiarySign m_subsidiarySignExt = 0;
        private SubsidiarySign m_subsidiarySignInt = 0;
        private string m_roughnessTextExt = "";
        private string m_roughnessTextInt = "";


        [SibCategory("Overridable")]
        [SibDisplayName("ArrowHeadType")]
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                return _arrowheadType;
            }
            set
            {
                // Arrow is stored as ViewType1 and OpenArrow as ViewType2; any other value is kept
                // as given. Example: assigning Arrow and then reading the property returns
                // ViewType1.
                if (ArrowHeadType.Arrow == value)
                    _arrowheadType = ArrowHeadType.ViewType1;
                else if (ArrowHeadType.OpenArrow == value)
                    _arrowheadType = ArrowHeadType.ViewType2;
                else
                    _arrowheadType = value;
            }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("ArrowHeadSize")]
        public double ArrowHeadSize
        {
            get
            {
                return _arrowheadSize;
            }
            set
            {
                // Negative values are dropped silently and the old size stays; NaN also fails the
                // comparison and is dropped, while zero is accepted.
                if (value >= 0)
                {
                    _arrowheadSize = value;
                }
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("TextHeightSmall")]
        public double TextHeightSmall
        {
            get
            {
                return _textHeightSmall;
            }
            set
            {
                // Zero, negatives, NaN and values no larger than double.Epsilon are ignored, so
                // assigning 0 leaves the current height, 2.5 by default.
                if (value > double.Epsilon) _textHeightSmall = value;
            }
        }

        /// <summary>
        /// The count is kept as text, so no numeric check is made; an empty string is the default.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointCountJoints")]
        public string CountJoints
        {
            get
            {
                return m_countJoints;
            }
            set
            {
                m_countJoints = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointIndexJoint")]
        public string IndexJoint
        {
            get
            {
                return m_indexJoints;
            }
            set
            {
                m_indexJoints = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointControlCategory")]
        public string ControlCategory
        {
            get
            {
                return m_controlCategory;
            }
            set
            {
                m_controlCategory = value;
            }
        }
        /// <summary>
        /// Shown through YesNoConverter rather than as a raw bool, as AssemblyJoint is below.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointCirculation")]
        [TypeConverter(typeof(YesNoConverter))]
        public bool Circulation
        {
            get
            {
                return m_circulation;
            }
            set
            {
                m_circulation = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointAssemblyJoint")]
        [TypeConverter(typeof(YesNoConverter))]
        public bool AssemblyJoint
        {
            get
            {
                return m_assemblyJoint;
            }
            set
            {
                m_assemblyJoint = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointStandardJoint")]
        public string StandardJoint
        {
            get
            {
                return m_standard;
            }
            set
            {
                m_standard = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointDesignation")]
        public string Designation
        {
            get
            {
                return m_designation;
            }
            set
            {
                m_designation = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointType")]
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }
        /// <summary>
        /// Lengths are held as text exactly as typed; no parsing or range check is done here.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointCatetLenght")]
        public string CatetLenght
		{
		    get
		    {
		        return m_catetLenght;
            }
		    set
		    {
		        m_catetLenght = value;
		    }
		}
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointJointLenght")]
        public string JointLenght
		{
		    get
		    {
		        return m_jointLenght;
            }
		    set
		    {
		        m_jointLenght = value;
		    }
		}
        /// <summary>
        /// The setter does not check that the value is a defined member of KindJointSymbol, so a
        /// cast from any integer is stored as is.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointKindJointSymbol")]
        public KindJointSymbol KindJointSymbol
        {
            get
            {
                return m_kindJointSymbol;
            }
            set
            {
                m_kindJointSymbol = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointJointStepSize")]
        public string JointStepSize
        {
            get
            {
                return m_jointStepSize;
            }
            set
            {
                m_jointStepSize = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointTechnicalRequirements")]
        public string TechnicalRequirements
        {
            get
            {
                return m_technicalRequirements;
            }
            set
            {
                m_technicalRequirements = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointSubsidiarySignExternal")]
        public SubsidiarySign SubsidiarySignExternal
        {
            get
            {
                return m_subsidiarySignExt;
            }
            set
            {
                m_subsidiarySignExt = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointSubsidiarySignInternal")]
        public SubsidiarySign SubsidiarySignInternal
        {
            get
            {
                return m_subsidiarySignInt;
            }
            set
            {
                m_subsidiarySignInt = value;
            }
        }
        /// <summary>
        /// Stored as given; the internal counterpart below uses a separate field.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointRoughnessTextExternal")]
        public string RoughnessTextExternal
        {
            get
            {
                return m_roughnessTextExt;
            }
            set
            {
                m_roughnessTextExt = value;
            }
        }
        [SibCategory("Overridable")]
        [SibDisplayName("S_DeadJointRoughnessTextInternal")]
        public string RoughnessTextInternal
        {
            get
            {
                return m_roughnessTextInt;
            }
            set
            {
                m_roughnessTextInt = value;
            }
        }
    }
}
