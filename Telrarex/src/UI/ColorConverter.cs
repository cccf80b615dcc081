/*
 * Converts AutoCAD colors to and from strings for property grids. A string that the base converter
 * cannot parse becomes ByLayer instead of an exception. Invariant-culture output is the numeric
 * color index for ByLayer, ByBlock and ACI colors. Other cultures get localized names for ByLayer,
 * ByBlock and index 7, and the base name with a capital first letter for other ACI colors.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telrarex.UI
{
    /// <summary>
    /// Converter converts Autodesk.AutoCAD.Colors.Color objects and 
    ///    corresponding string representations.
    /// </summary>
    internal class ColorConverter : Autodesk.AutoCAD.Colors.ColorConverter
    {
        /// <summary>
        /// Converts from String to Autodesk.AutoCAD.Colors.Color.
        /// </summary>
        public override object ConvertFrom(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value)
        {
            try
            {
                // Any exception from the base parser is caught, so bad input such as an unknown
                // name never reaches the caller.
                return (base.ConvertFrom(context, culture, value));
            }
            catch (Exception)
            {
                // Index 256 paired with ByLayer is the color returned for every string that fails
                // to convert.
                return (Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                    Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256));
            }
        }
        /// <summary>
        /// Converts from Autodesk.AutoCAD.Colors.Color to string.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (value is Autodesk.AutoCAD.Colors.Color && destinationType == typeof(string))
            {
                if (culture == CultureInfo.InvariantCulture)
                {
                    Autodesk.AutoCAD.Colors.Color acadColor = (Autodesk.AutoCAD.Colors.Color)value;
                    // Other color methods fall through to the base conversion, even under the
                    // invariant culture.
                    if (acadColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer ||
                        acadColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByBlock ||
                        acadColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByAci)
                    {
                        return (acadColor.ColorIndex.ToString());
                    }
                }
                else
                {
                    Autodesk.AutoCAD.Colors.Color acadColor = (Autodesk.AutoCAD.Colors.Color)value;
                    switch (acadColor.ColorMethod)
                    {
                        case Autodesk.AutoCAD.Colors.ColorMethod.ByAci:
                            // Index 7 is shown as the localized Black resource instead of the base
                            // converter's name for it.
                            if (acadColor.ColorIndex == 7) return (Properties.Resources.Black);

                            string ret = (string)base.ConvertTo(context, culture, value, destinationType);
                            if (!string.IsNullOrEmpty(ret))
                            {
                                // Only a letter is capitalized, so a base name such as "red"
                                // becomes "Red" while a numeric string stays unchanged.
                                char c = ret[0];
                                if (char.IsLetter(c))
                                    ret = char.ToUpper(c) + ret.Substring(1);
                            }
                            return (ret);

                        case Autodesk.AutoCAD.Colors.ColorMethod.ByLayer:
                            return (Properties.Resources.ByLayer);
                        case Autodesk.AutoCAD.Colors.ColorMethod.ByBlock:
                            return (Properties.Resources.ByBlock);
                    }
                }
            }
            return (
                base.ConvertTo(context, culture, value, destinationType));
        }
    }
}
