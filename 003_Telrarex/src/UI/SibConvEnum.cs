using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using attributesCE = Telrarex.UI.SibConvEnumProps;

namespace Telrarex.UI
{
  /// <summary>
  /// Shows an enum value by its SibEnumText attribute.
  /// </summary>
  public class SibEnumConverter : EnumConverter
  {
    public SibEnumConverter(Type type) : base(type)
    {
    }

    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object objval,
      Type destType)
    {
      if (destType == typeof(String))
      {
        Enum val = (Enum)objval;
        // Takes every attribute on the field, not only SibEnumText.
        object[] objs = val.GetType().GetField(val.ToString()).
            GetCustomAttributes(false);
        if (objs.Length == 0)
          return val.ToString();
        else
        {
          // Casts the first attribute; a value carrying another attribute, such as ArrowHead or
          // Browsable, throws InvalidCastException here.
          SibEnumText at = (SibEnumText)objs[0];
          return at.Name;
        }
      }
      else
        return base.ConvertTo(context, culture, objval, destType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      if (destType == typeof(String))
        return true;
      else
        return base.CanConvertTo(context, destType);
    }
  }

  /// <summary>
  /// Maps fixed texts to display names; unknown values pass through as ToString.
  /// </summary>
  public class SibEnum2Converter : EnumConverter
  {
    public SibEnum2Converter(Type type) : base(type)
    {
    }

    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
    {
      if (destinationType == typeof(String))
      {
        // Matches on the value's text, so an enum gives "A0", not "0"; the digit cases fire only
        // for numeric input.
        switch (value.ToString())
        {
          case "0":
            return "A0";
          case "1":
            return "A1";
          case "2":
            return "A2";
          case "3":
            return "A3";
          case "4":
            return "A4";
          case "5":
            return "A5";
          // Landscape and portrait shown with Russian labels.
          case "Landscape":
            return "Альбомная";
          case "Portrait":
            return "Книжная";
          default:
            return value.ToString();
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool CanConvertTo(
        ITypeDescriptorContext context,
      Type destinationType)
    {
      if (destinationType == typeof(String))
        return true;
      return base.CanConvertTo(context, destinationType);
    }
  }

  /// <summary>
  /// Supplies the display text for SibEnumConverter.
  /// </summary>
  public class SibEnumText : Attribute
  {
    string m_text;
    public string Name
    {
      get { return m_text; }
    }
    public SibEnumText(string enumText)
    {
      m_text = enumText;
    }
  }

  /// <summary>
  /// Plain holder for descriptive texts of a property.
  /// </summary>
  public class SibConvEnumProps
  {
    public String m_shortDescription;
    public String m_category;
    public String m_displayName;
  }
}
