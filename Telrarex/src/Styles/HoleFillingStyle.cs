/*
 * Style for hole filling holding an axis overhang and a screw angle; neither setter checks its
 * input.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("HoleFilling")]
	internal class HoleFillingStyle : CommonStyle, IHoleFillingStyle
	{
		private double _axisOverhang = 2;
		/// <summary>
		/// Kept in radians: 10 * (π / 180) is about 0.1745, and ScrewAngle returns this raw value.
		/// </summary>
		private double _screwAngle = 10 * (Math.PI / 180);


		[SibCategory("Global")]
		[SibDisplayName("S_HoleFillingAxisOverhang")]
		public double AxisOverhang {
			get {
				return _axisOverhang;
			}
			set {
				_axisOverhang = value;
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("S_HoleFillingScrewAngle")]
		[TypeConverter(typeof(DegreeConverter))]
		public double ScrewAngle {
			get {
				return _screwAngle;
			}
			set {
				_screwAngle = value;
			}
		}
	}
}
