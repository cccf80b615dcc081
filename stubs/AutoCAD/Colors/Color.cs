// Stand-in for the host's API (Autodesk.AutoCAD.Colors): not the real host.
using System;
using System.ComponentModel;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>An immutable colour: ByLayer, ByBlock, an ACI index or a true (RGB) colour.</summary>
    [Serializable]
    public sealed class Color : MarshalByRefObject, ICloneable
    {
        private readonly EntityColor value;
        private Color(EntityColor value) { this.value = value; }

        internal static readonly string[] Names = { "red", "yellow", "green", "cyan", "blue", "magenta", "white" };

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(new EntityColor(red, green, blue));
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorMethod == ColorMethod.ByAci && colorIndex == 256) colorMethod = ColorMethod.ByLayer;
            if (colorMethod == ColorMethod.ByAci && colorIndex == 0) colorMethod = ColorMethod.ByBlock;
            return new Color(new EntityColor(colorMethod, colorMethod == ColorMethod.ByLayer ? (short)256 : colorMethod == ColorMethod.ByBlock ? (short)0 : colorIndex));
        }
        public static Color FromColor(System.Drawing.Color color) => FromRgb(color.R, color.G, color.B);
        public static Color FromEntityColor(EntityColor color) => new Color(color);

        public ColorMethod ColorMethod => value.ColorMethod;
        /// <summary>The ACI index: 256 ByLayer, 0 ByBlock, the nearest index for a true colour.</summary>
        public short ColorIndex => value.ColorIndex;
        public byte Red => value.Red;
        public byte Green => value.Green;
        public byte Blue => value.Blue;
        public EntityColor EntityColor => value;
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(value.Red, value.Green, value.Blue);

        /// <summary>"ByLayer", "ByBlock", "red".."white" for ACI 1 to 7, the index for other ACI colours, "R,G,B" for true colours.</summary>
        public string ColorNameForDisplay
        {
            get
            {
                switch (ColorMethod)
                {
                    case ColorMethod.ByLayer: return "ByLayer";
                    case ColorMethod.ByBlock: return "ByBlock";
                    case ColorMethod.ByColor: return Red + "," + Green + "," + Blue;
                    default: return ColorIndex >= 1 && ColorIndex <= 7 ? Names[ColorIndex - 1] : ColorIndex.ToString();
                }
            }
        }

        public object Clone() => new Color(value);
        public override bool Equals(object obj) => obj is Color c && c.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public static bool operator ==(Color a, Color b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override string ToString() => ColorNameForDisplay;
    }
}
