/*
 * Defines a dip-key style that extends TextualStyle with an arrowhead size and a decimal separator
 * string, plus a read-only predefined subclass that adds no members.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("DipMark")]
    internal class DipKeyStyle : TextualStyle, IDipKeyStyle
    {
        private double _arrowheadSize = 3;

        [SibCategory("Overridable")]
        [SibDisplayName("ArrowHeadSize")]
        public double ArrowHeadSize
        {
            get { return this._arrowheadSize; }
            set
            {
                // Negative values are ignored silently, leaving the previous size. 0 is accepted,
                // and NaN fails the comparison, so it is ignored too.
                if (value >= 0)
                {
                    this._arrowheadSize = value;
                }
            }
        }

        private string _decimalSeparator = ",";

        [SibCategory("Global")]
        [SibDisplayName("DecimalSeparator")]
        public string DecimalSeparator
        {
            get { return this._decimalSeparator; }
            // No check is made, so null or a multi-character string is stored as given.
            set { this._decimalSeparator = value; }
        }
    }

    [Serializable]
    [PredefinedStyle("356519F2-CFBA-4032-A8C4-9191084579E5")]
    [ReadOnly(true)]
    internal class PredefinedDipKeyStyle : DipKeyStyle
    {
    }
}
