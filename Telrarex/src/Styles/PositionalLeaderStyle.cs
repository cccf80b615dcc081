/*
 * Declares a positional leader style whose data all comes from TextualAlignedArrowCommonStyle,
 * plus a read-only predefined subclass; neither class adds members.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("PositionalLeader")]
    internal class PositionalLeaderStyle : TextualAlignedArrowCommonStyle, IPositionalLeaderStyle
    { }

    [Serializable]
    [PredefinedStyle("16F0907F-AA8E-41b8-BEC8-DEDCCCB9E81A")]
    [ReadOnly(true)]
    internal class PredefinedPositionalLeaderStyle : PositionalLeaderStyle
    {
    }
}
