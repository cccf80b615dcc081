/*
 * A BooleanConverter that shows bool values as the localized Yes and No words and parses those
 * words back, case-insensitively; other input is left to the base converter.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Telrarex.Properties;
using System.Globalization;

namespace Telrarex.UI
{
  class YesNoConverter: BooleanConverter
  {
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        string s = value as string;
        // Both sides are lower-cased with the current culture before comparing.
        if (s.ToLower() == Resources.Yes.ToLower())
          return true;
        if (s.ToLower() == Resources.No.ToLower())
          return false;
      }
      // Strings that match neither word, and non-strings, fall through to the base parsing.
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if ((destinationType == typeof(string)) && (value is bool))
      {
        bool b = (bool)value;
        if (b)
          return Resources.Yes;
        else
          return Resources.No;
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    
  }
}
