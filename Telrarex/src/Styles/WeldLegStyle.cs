/*
 * Holds a single leg length for a weld leg style, with a read-only predefined subclass that adds
 * no members.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления сварного шва.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("WeldLeg")]
    internal class WeldLegStyle : CommonStyle, IWeldLegStyle
    {
        private double _legLength = 5;

        #region Properties
        /// <summary>
        ///   Длина катета сварного шва.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("S_WeldLegLength")]
        public double LegLength
        {
            get { return this._legLength; }
            // The setter stores any value, so 0 or a negative length is kept; the default is 5.
            set { this._legLength = value; }
        }
        #endregion
    }

    /// <summary>
    /// Only the PredefinedStyle identifier and ReadOnly(true) distinguish it from WeldLegStyle.
    /// </summary>
    [Serializable]
    [PredefinedStyle("23E107FB-CC4F-4fc7-B840-737D7BC5ADF6")]
    [ReadOnly(true)]
    internal class PredefinedWeldLegStyle : WeldLegStyle
    {

    }
}
