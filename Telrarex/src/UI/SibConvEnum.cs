/*
 * Declares an attribute that stores display text for an enum value, read back through Name, and a
 * holder with public description, category and display name fields.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using attributesCE = Telrarex.UI.SibConvEnumProps;

namespace Telrarex.UI
{
  /// <summary>
  /// Display text of an enum value.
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

  public class SibConvEnumProps
  {
    public String m_shortDescription;
    public String m_category;
    public String m_displayName;
  }
}
