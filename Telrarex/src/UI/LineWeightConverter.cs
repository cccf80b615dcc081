/*
 * Extends AutoCAD's line-weight converter so that text is parsed against the base converter's own
 * labels. The match ignores letter case and treats Cyrillic 'м' and Latin 'm' as the same letter.
 * Conversion to text is left entirely to the base converter.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System;
using Telrarex.Properties;
using System.Globalization;


namespace Telrarex.UI
{
    class LineWeightConverter : Autodesk.AutoCAD.DatabaseServices.LineWeightConverter
    {
        string m_enMM;
        string m_ruMM;
        CultureInfo m_ruCulture;
        CultureInfo m_enCulture;
        public LineWeightConverter(): base()
        {
            m_ruCulture = CultureInfo.GetCultureInfo("ru-RU");
            m_enCulture = CultureInfo.GetCultureInfo("en-US");
            m_ruMM = Resources.ResourceManager.GetString("mm", m_ruCulture);
            m_enMM = Resources.ResourceManager.GetString("mm", m_enCulture);
        }
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            String s = value as String;
            if (s != null)
            {
                // The input and each candidate label are normalized the same way and then compared
                // case-insensitively. The first LineWeight value whose label, rendered by the base
                // in the caller's culture, matches is returned; anything else falls to the base
                // parser.
                s = s.Replace('м', 'm'); // для русской буквы; при вводе вручную не будет. А ЛТ2008 возвращает так

                Array all = Enum.GetValues(typeof(LineWeight));
                for (int i = 0; i < all.Length; ++i)
                {
                    String s1 = (String)base.ConvertTo(context, culture, all.GetValue(i), typeof(String));
                    s1 = s1.Replace('м', 'm'); // для русской буквы; при вводе вручную не будет. А ЛТ2008 возвращает так
                    if (String.Compare(s1, s, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return all.GetValue(i);
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
