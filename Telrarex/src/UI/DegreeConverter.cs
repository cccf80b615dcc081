/*
 * Converts a double property between radians, which is the stored value, and degree text, which is
 * what the user sees and types. ConvertFrom turns typed degree text into radians, and ConvertTo
 * turns radians back into degree text. Other types and directions go to DoubleConverter unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Telrarex.UI
{
    internal class DegreeConverter : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string stringValue = value as string;
                double degreeValue;
                // Text that fails this parse is not converted and falls through to the base
                // converter.
                if (double.TryParse(stringValue, out degreeValue))
                {
                    // Convert to radians
                    double radianValue = degreeValue * Math.PI / 180;
                    return radianValue;
                }

            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && value.GetType() == typeof(double) && destinationType == typeof(string))
            {
                double radians = (double)value;
                double degree = radians * 180.0 / Math.PI;
                double deviation = Math.Abs(degree - Math.Round(degree));
                // This snaps values within 1e-6 of a whole degree, so a round trip such as 30° →
                // π/6 → 29.999999999999996 is shown as "30".
                if (deviation != 0.0 && deviation < 1.0e-6)
                {
                    degree = Math.Round(degree);
                }
                return degree.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
