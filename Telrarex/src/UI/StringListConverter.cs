/*
 * Gives property grid fields a drop-down of names, with each subclass supplying the list for its
 * context. Editing stays limited to the listed values. The text style and dimension style
 * subclasses read names from the DWG template manager and fall back to "Standard" when it has
 * none.
 */
using SC = System.ComponentModel;
using dbg=System.Diagnostics;
using sysw = System.Windows;
using System.Collections.Generic;
using Telrarex.Entities;
using Telrarex.Styles;
using System.ComponentModel;

namespace Telrarex.UI
{
  abstract class StringListConverter : SC.TypeConverter
  {
    /// <summary>
    /// Nothing in this class sets it, so GetStandardValuesExclusive returns true and the grid
    /// accepts only listed values.
    /// </summary>
    private bool m_enableEdit = false;

    public abstract List<string> GetStringList(SC.ITypeDescriptorContext context);

    public override SC.TypeConverter.StandardValuesCollection
      GetStandardValues(SC.ITypeDescriptorContext context)
    {
      var lst = GetStringList(context);
      return new  SC.TypeConverter.StandardValuesCollection(lst);
    }

    public override bool GetStandardValuesSupported(SC.ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(SC.ITypeDescriptorContext context)
    {
      return !m_enableEdit;
    }
  }

  class TextStyleNameConverter : StringListConverter
  {
    public override List<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = Telrarex.Styles.DWGTemplateManager.Instance.GetTemplateStyles(DWGStyleType.TextStyle);
      // The fallback keeps the drop-down from being empty when the template has no text styles.
      if(lst.Count == 0)
        lst.Add("Standard");
      return lst;
    }
  }

  class DimStyleNameConverter : StringListConverter
  {
    public override List<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = Telrarex.Styles.DWGTemplateManager.Instance.GetTemplateStyles(DWGStyleType.DimensionStyle);
      if(lst.Count == 0)
        lst.Add("Standard");
      return lst;
    }
  }
}
