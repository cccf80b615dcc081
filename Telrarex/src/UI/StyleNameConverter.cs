/*
 * Converts between style Guid ids and style names for the property grid. StyleNameConverter learns
 * its entity type from the first Style or known Guid it converts to text and caches it.
 * StyleNameConverterDb takes the type from the edited object whenever that is a Style. From text,
 * a name is looked up in that type's style group, then parsed as a Guid string, and otherwise left
 * to the base converter. The first lists only predefined or user-profile styles, the second every
 * style in the group.
 */
using D = System.Data;
using dbg =System.Diagnostics;
using sysw = System.Windows;
using SC = System.ComponentModel;
using ss = System.Security;
using ssp = System.Security.Permissions;
using System.Collections.Generic;
using Telrarex.Styles;
using System;
using System.Windows.Forms.Design;
using System.Globalization;

namespace Telrarex.UI
{
  class StyleNameConverter : StringListConverter
  {
    /// <summary>
    /// Null until InitEntityType sees a Style or known Guid, then fixed for this converter
    /// instance; until then names can't be resolved and the list is empty.
    /// </summary>
    protected Type m_entityType;

    public override bool CanConvertFrom(SC.ITypeDescriptorContext context, Type sourceType)
    {
      if(sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(SC.ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if(value is string)
      {
        var strName = value as string;
        if(m_entityType != null)
        {
          var group = StyleManager.Instance.GetStyleGroup(m_entityType);
          if(group != null)
          {
            var id = group.GetStyleIdByName(strName);
            if(id != Guid.Empty)
              return id;
          }
          try
          {
            // Lets a raw id string, such as the one base ConvertTo produces for an unknown Guid,
            // be converted back; a string that is not a Guid falls through to the base converter.
            return new Guid(strName);
          }
          catch
          {
          }
        }
      }
      return base.ConvertFrom (context, culture, value);
    }

    public override object ConvertTo(SC.ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
      object value, Type destinationType)
    {
      // Runs before the destination check, so converting to any type can set the cached entity
      // type.
      InitEntityType(value);

      if (destinationType == typeof(string))
      {
        if(value is Style)
          return (value as Style).Name;
        if(value is Guid)
        {
          var id = (Guid)value;
          // A Guid unknown to StyleManager falls through to the base converter, which writes it
          // out as its plain text.
          var style = StyleManager.Instance[id];
          if(style != null)
            return style.Name;
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override List<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = new List<string>();
      if (m_entityType != null)
      {
        var group = StyleManager.Instance.GetStyleGroup(m_entityType);
        if (group != null)
        {
          var styles = group.GetStyles();
          foreach (var style in styles)
          {
            // Styles that are neither predefined nor from the user profile are kept out of the
            // drop-down.
            if (style.IsPredefined || style.FromUserProfile)
              lst.Add(style.Name);
          }
        }
      }

      return lst;
    }

    private void InitEntityType(object value)
    {
      if(m_entityType != null)
        return;
      if (value is Style)
      {
        var style = value as Style;
        m_entityType = StyleManager.GetEntityType(style.GetType());
        return;
      }
      if (value is Guid)
      {
        var id = (Guid)value;
        var style = StyleManager.Instance[id];
        if (style != null)
        {
          m_entityType = StyleManager.GetEntityType(style.GetType());
          return;
        }
      }
    }
  }

  class StyleNameConverterDb : StringListConverter
  {
    public override bool CanConvertFrom(SC.ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(SC.ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        var strName = value as string;
        // The type comes from the object being edited, so context must not be null and its
        // Instance must be a Style for names to resolve.
        Type type = (context.Instance is Style) ? 
          StyleManager.GetEntityType((context.Instance as Style).GetType()) : null;
        if (type != null)
        {
          var group = StyleManager.Instance.GetStyleGroup(type);
          if (group != null)
          {
            var id = group.GetStyleIdByName(strName);
            if (id != Guid.Empty)
              return id;
          }
          try
          {
            return new Guid(strName);
          }
          catch
          {
          }
        }
      }
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(SC.ITypeDescriptorContext context, CultureInfo culture,
      object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        if (value is Guid)
        {
          var id = (Guid)value;
          var style = StyleManager.Instance[id];
          if (style != null)
            return style.Name;
        }
        if (value is Style)
          return (value as Style).Name;
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override List<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = new List<string>();
      // Without a Style being edited the list stays empty.
      Type type = (context.Instance is Style) ?
        StyleManager.GetEntityType((context.Instance as Style).GetType()) : null;
      if(type != null)
      {
        var group = StyleManager.Instance.GetStyleGroup(type);
        if (group != null)
        {
          var styles = group.GetStyles();
          // Unlike StyleNameConverter, every style of the group is listed.
          foreach (var style in styles)
            lst.Add(style.Name);
        }
      }

      return lst;
    }

  }

}
