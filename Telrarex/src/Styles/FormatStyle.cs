/*
 * Holds the settings of a drawing format: two line weights, a format number exposed as a
 * FormatDesignation, orientation, a multiplicity, a short-side flag and a surname text.
 * Designation and Multiplicity each store their value first, then run Format.IsValidMultiplicity
 * on the number and multiplicity pair and drop the multiplicity back to 1 when the check fails, so
 * the two properties depend on each other.
 */
using System;
using System.Drawing.Design;

using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
    /// <summary>
    /// Класс, описывагошй структуру формата.
    /// </summary>
    [Serializable()]
	[SibClassName("FormatStyle")]
	internal class FormatStyle : CommonStyle
	{
		private LineWeight m_externalLineWeight = LineWeight.LineWeight015;
		private string m_surname = "";
		private LineWeight m_internalLineWeight = LineWeight.LineWeight060;
		/// <summary>
		/// Format number; Designation reads and writes it by casting between int and
		/// FormatDesignation.
		/// </summary>
		private int m_number = 0;
        /// <summary>
        /// True means landscape; Orientation maps it to and from FormatOrientation.
        /// </summary>
        private bool m_isLandscape = true;
	    private int m_multiplicity = 1;
		private bool m_byShortSide = true;

        [SibCategory("Global")]
        [Editor(typeof(LineWeightEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(UI.LineWeightConverter))]
        [SibDisplayName("ExternalLineWeight")]
		public LineWeight ExternalLineWeight {
			get {
				return m_externalLineWeight;
			}
			set {
				m_externalLineWeight = value;
			}
		}

        [SibCategory("Global")]
        [Editor(typeof(LineWeightEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(UI.LineWeightConverter))]
        [SibDisplayName("InternalLineWeight")]
		public LineWeight InternalLineWeight {
			get {
				return m_internalLineWeight;
			}
			set {
				m_internalLineWeight = value;
			}
		}

		/// <summary>
		/// Read-only views of the same fields that Designation and Orientation edit.
		/// </summary>
		internal int Number
		{
			get
			{
				return m_number;
			}
		}

		internal bool IsLandscape
		{
			get
			{
				return m_isLandscape;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("S_FormatDesignation")]
		public FormatDesignation Designation
		{
			get
			{
				return (FormatDesignation)m_number;
			}
			set
			{
				// Stored first so the multiplicity check below uses the new number; a multiplicity
				// valid for the old number may become 1 here.
				m_number = (int)value;

                if (!Format.IsValidMultiplicity(m_number, m_multiplicity))
                    m_multiplicity = 1;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("S_FormatOrientation")]
		public FormatOrientation Orientation
		{
			get
			{
				return m_isLandscape ? FormatOrientation.Landscape : FormatOrientation.Portrait;
			}
			set
			{
				// Any value other than Landscape, an undefined enum value included, yields
				// portrait.
				m_isLandscape = value == FormatOrientation.Landscape;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("S_FormatMultiplicity")]
		[TypeConverter(typeof(MultiplicityConverter))]
		public int Multiplicity
		{
			get
			{
				return m_multiplicity;
			}
			set
			{
				// When assigning both, set Designation before Multiplicity; in the other order the
				// multiplicity is checked against the old number and may be reset to 1.
				m_multiplicity = value;

                if (!Format.IsValidMultiplicity(m_number, m_multiplicity))
					m_multiplicity = 1;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("S_FormatByShortSide")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool ByShortSide
		{
			get
			{
				return m_byShortSide;
			}
			set
			{
				m_byShortSide = value;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("S_FormatSurname")]
		public string Surname {
			get {
				return m_surname;
			}
			set {
				m_surname = value;
			}
		}
	}
}
