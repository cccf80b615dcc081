/*
 * Text style for fragment marks adding a minimal leader offset, default 4, and a brace radius,
 * default 5.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("FragmentMark")]
	internal class FragmentMarkStyle : TextualStyle, IFragmentMarkStyle
	{
		private double _minimalLeaderOffset = 4;
		private double _braceRadius = 5;


		[SibCategory("Global")]
        [SibDisplayName("MinimalLeaderOffset")]
		public double MinimalLeaderOffset {
			get {
				return _minimalLeaderOffset;
			}
			// No range check is made here, so negative or zero values are stored as well.
			set {
				_minimalLeaderOffset = value;
			}
		}

		[SibCategory("Global")]
        [SibDisplayName("BraceRadius")]
		public double BraceRadius {
			get {
				return _braceRadius;
			}
			set {
				_braceRadius = value;
			}
		}
	}
}
