// Stand-in for the host's API (Autodesk.AutoCAD.Internal): not the real host.
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>True when the named command is running (CMDNAMES lists the running commands, nested ones joined by apostrophes).</summary>
        public static bool IsCommandActive(string name)
        {
            var names = (ApplicationServices.Application.GetSystemVariable("CMDNAMES") as string ?? "").Split('\'');
            return names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The host's color drop-down: ByLayer, ByBlock, the seven standard colors and any color set on it.</summary>
    public class TrueColorPicker : ComboBox
    {
        Color current = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public TrueColorPicker()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Add(Color.FromColorIndex(ColorMethod.ByLayer, 256));
            Items.Add(Color.FromColorIndex(ColorMethod.ByBlock, 0));
            for (short i = 1; i <= 7; i++) Items.Add(Color.FromColorIndex(ColorMethod.ByAci, i));
            SelectedIndex = 0;
        }

        public event EventHandler SelectionChanged;

        public Color GetCurrentItemColor() => current;

        public void SetCurrentByColor(Color color)
        {
            if (color == null) return;
            current = color;
            int i = Items.IndexOf(color);
            if (i < 0) i = Items.Add(color);
            if (SelectedIndex != i) SelectedIndex = i;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedIndex >= 0 && Items[SelectedIndex] is Color c && c != current) { current = c; SelectionChanged?.Invoke(this, EventArgs.Empty); }
        }
    }
}
