// Stand-in for the host's API (Autodesk.AutoCAD.Colors): not the real host.
using System;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>A colour as an entity stores it: a method with either an ACI index or an RGB value.</summary>
    public struct EntityColor : IEquatable<EntityColor>
    {
        private readonly ColorMethod method;
        private readonly short index;
        private readonly byte r, g, b;

        public EntityColor(byte red, byte green, byte blue) { method = ColorMethod.ByColor; index = 0; r = red; g = green; b = blue; }
        public EntityColor(ColorMethod colorMethod) : this(colorMethod,
            (short)(colorMethod == ColorMethod.ByLayer ? 256 : colorMethod == ColorMethod.ByBlock ? 0 : colorMethod == ColorMethod.Foreground ? 7 : 0)) { }
        public EntityColor(ColorMethod colorMethod, short colorIndex)
        {
            method = colorMethod == 0 ? ColorMethod.ByLayer : colorMethod; index = colorIndex;
            int rgb = method == ColorMethod.ByAci || method == ColorMethod.Foreground ? LookUpRgb(colorIndex) : 0xFFFFFF;
            r = (byte)(rgb >> 16); g = (byte)(rgb >> 8); b = (byte)rgb;
        }

        public ColorMethod ColorMethod => method == 0 ? ColorMethod.ByLayer : method;
        public short ColorIndex => method == 0 ? (short)256 : method == ColorMethod.ByColor ? LookUpAci(r, g, b) : index;
        public byte Red => method == 0 ? (byte)255 : r;
        public byte Green => method == 0 ? (byte)255 : g;
        public byte Blue => method == 0 ? (byte)255 : b;
        /// <summary>RGB packed as 0xRRGGBB.</summary>
        public int TrueColor => (Red << 16) | (Green << 8) | Blue;
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;

        internal static int LookUpRgb(short i)
        {
            if (i <= 0 || i >= 256) return 0xFFFFFF;
            if (i <= 9) return new[] { 0, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 }[i];
            if (i >= 250) { int v = new[] { 51, 80, 105, 130, 190, 255 }[i - 250]; return v * 0x010101; }
            // 10..249: 24 hues 15 degrees apart; last digit: brightness level (pairs) and full or half saturation (even, odd)
            double h = (i / 10 - 1) * 15 / 60.0, f = h - Math.Floor(h);
            double[] c;
            switch ((int)h)
            {
                case 0: c = new[] { 1, f, 0 }; break;
                case 1: c = new[] { 1 - f, 1, 0 }; break;
                case 2: c = new[] { 0, 1, f }; break;
                case 3: c = new[] { 0, 1 - f, 1 }; break;
                case 4: c = new[] { f, 0, 1 }; break;
                default: c = new[] { 1, 0, 1 - f }; break;
            }
            int d = i % 10; double val = new[] { 255, 165, 127, 76, 38 }[d / 2];
            int rgb = 0;
            foreach (var x in c) rgb = (rgb << 8) | (int)Math.Floor(val * (d % 2 == 0 ? x : 0.5 + 0.5 * x) + 1e-9);
            return rgb;
        }

        /// <summary>The ACI index (1..255) nearest to an RGB value.</summary>
        public static short LookUpAci(byte red, byte green, byte blue)
        {
            short best = 7; long bestD = long.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                int rgb = LookUpRgb(i);
                long dr = ((rgb >> 16) & 255) - red, dg = ((rgb >> 8) & 255) - green, db = (rgb & 255) - blue;
                long dist = dr * dr + dg * dg + db * db;
                if (dist < bestD) { bestD = dist; best = i; }
            }
            return best;
        }

        public static bool operator ==(EntityColor a, EntityColor b) => a.Equals(b);
        public static bool operator !=(EntityColor a, EntityColor b) => !a.Equals(b);
        public bool Equals(EntityColor o) => ColorMethod == o.ColorMethod && (ColorMethod == ColorMethod.ByColor ? TrueColor == o.TrueColor : ColorIndex == o.ColorIndex);
        public override bool Equals(object o) => o is EntityColor e && Equals(e);
        public override int GetHashCode() => ((int)ColorMethod << 24) ^ (ColorMethod == ColorMethod.ByColor ? TrueColor : ColorIndex);
        public override string ToString() => Color.FromEntityColor(this).ToString();
    }
}
