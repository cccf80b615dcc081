// Stand-in for the host's API (Autodesk.AutoCAD.Colors): not the real host.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Converts a Color to and from its text: ByLayer, ByBlock, a colour name, an ACI index or "R,G,B".</summary>
    public class ColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string s)) return base.ConvertFrom(context, culture, value);
            s = s.Trim();
            if (s.StartsWith("RGB:", StringComparison.OrdinalIgnoreCase)) s = s.Substring(4);
            if (s.Equals("ByLayer", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByLayer, 256);
            if (s.Equals("ByBlock", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByBlock, 0);
            if (s.Equals("black", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByAci, 7);
            int name = Array.FindIndex(Color.Names, n => n.Equals(s, StringComparison.OrdinalIgnoreCase));
            if (name >= 0) return Color.FromColorIndex(ColorMethod.ByAci, (short)(name + 1));
            if (short.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) && index >= 0 && index <= 256)
                return Color.FromColorIndex(index == 256 ? ColorMethod.ByLayer : index == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, index);
            var parts = s.Split(',');
            if (parts.Length == 3 && byte.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r)
                && byte.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var g)
                && byte.TryParse(parts[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var b))
                return Color.FromRgb(r, g, b);
            throw new FormatException("'" + s + "' is not a colour.");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Color c) return c.ColorNameForDisplay;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
