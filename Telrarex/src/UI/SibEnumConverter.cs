/*
 * Two enum converters that show enum values under localized names taken from the project
 * resources. SibEnumConverter looks up one resource per member, first as "<TypeName>_<Member>" and
 * then as "<Member>". SibEnum2Converter reads a single resource "E_<TypeName>" holding all names
 * separated by ';'. Each builds its lookup tables in the constructor and falls back to
 * EnumConverter for any value or text it cannot map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using Telrarex.Properties;



namespace Telrarex.UI
{
	class SibEnumConverter : EnumConverter
	{
        private System.Type m_enumType;
        private string m_typePrefix;
        private Dictionary<string, string> m_map = new Dictionary<string, string>(); // localized <-> real

        public SibEnumConverter(System.Type enumType)
            : base(enumType)
        {
            m_enumType = enumType;   
            string[] realNames = Enum.GetNames(enumType);
            m_typePrefix = m_enumType.Name + "_";
            // Example: for a member Left of an enum Align, the keys tried are "Align_Left" and
            // then "Left". Members with neither resource are left out. A localized name already
            // taken by an earlier member makes Add throw and is skipped, so the first member keeps
            // it.
            foreach (string realName in realNames)
            {
                try
                {
                    string localizedName = m_typePrefix + realName;
                    // Lookups use the current UI culture at construction time, so the map holds
                    // names in that language only.
                    string localized = Resources.ResourceManager.GetString(localizedName);
                    if ( localized == null )
                        localized = Resources.ResourceManager.GetString(realName);
                    if (localized != null)
                        m_map.Add(localized, realName);
                }
                catch (Exception)
                { }
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string realName;
            // Text is matched exactly, case included, against the names gathered at construction;
            // a match is turned back into the enum value by name.
            if ( value is string && m_map.TryGetValue((string)value, out realName) )
            {
                return Enum.Parse( m_enumType, realName);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            // Only values of exactly this enum type are handled here. The resource is looked up
            // again at call time instead of through the map, and the member name is returned when
            // neither resource exists.
            if ( value != null && value.GetType() == m_enumType && destinationType == typeof(string) )
            {
                string realName = value.ToString();
                string localized = Resources.ResourceManager.GetString(m_typePrefix + realName);
                if ( localized == null ) 
                    localized = Resources.ResourceManager.GetString(realName);
                if (localized != null)
                    return localized;
                return realName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

	class SibEnum2Converter : EnumConverter
	{
        private System.Type m_enumType;
        private Dictionary<string, Enum> m_localToGlobal = new Dictionary<string, Enum>(); // localized <-> real
        private Dictionary<Enum, string> m_globalToLocal = new Dictionary<Enum, string>(); // localized <-> real

        public SibEnum2Converter(System.Type enumType)
            : base(enumType)
        {
            try
            {
                m_enumType = enumType;   
                Array globals = Enum.GetValues(enumType);
                // Names in the resource are matched to Enum.GetValues by position, which lists
                // values in ascending order of their underlying numbers. For example, three values
                // and "a;b;c" pair the smallest value with a. A missing resource or a count
                // mismatch returns early with both tables empty, so every conversion falls through
                // to EnumConverter.
                string name = "E_" + enumType.Name;
                string str = Resources.ResourceManager.GetString(name);
                if ( str == null)   return;
                string[] locals = str.Split(new Char[] {';'});
                if ( globals.Length != locals.Length) return;
                for (int i = 0; i < globals.Length; i++)
                {
                    // If an Add throws, the pair is skipped. With a repeated local name the first
                    // Add throws, so that value is missing from both tables.
                    try
                    {
                        Enum realVal = (Enum)globals.GetValue(i);
                        string localName = locals[i];
                        m_localToGlobal.Add(localName, realVal);
                        m_globalToLocal.Add(realVal, localName);
                    }
                    catch (Exception)
                    { }
                }
            }
            catch (Exception)
            { }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            Enum realName;
            if (value is string && m_localToGlobal.TryGetValue((string)value, out realName))
            {
                return realName;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            string localized;
            // Only values of exactly the converter's enum type that have a local name are
            // converted here; all others go to the base converter.
            if (value.GetType() == m_enumType && destinationType == typeof(string) && m_globalToLocal.TryGetValue((Enum)value, out localized))
            {
                return localized;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
