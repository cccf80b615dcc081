using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.UI
{
    /// <summary>
    /// Drop-down property editor for line weights: a list of every LineWeight value, each drawn as
    /// a line of that weight beside its text from LineWeightConverter. A click picks the weight and
    /// closes the list. The grid shows the same line sample beside the value.
    /// </summary>
    class LineWeightEditor : UITypeEditor
    {
        /// <summary>
        /// Width of the line sample in front of each list item.
        /// </summary>
        private const int SampleWidth = 40;

        private LineWeightConverter m_converter = new LineWeightConverter();

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a provider or an editor service, the value comes back unchanged.
            if (provider != null)
            {
                IWindowsFormsEditorService editorService =
                  (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService == null)
                    return value;

                using (ListBox list = new ListBox())
                {
                    list.BorderStyle = BorderStyle.None;
                    list.DrawMode = DrawMode.OwnerDrawFixed;
                    list.ItemHeight = 18;
                    list.IntegralHeight = false;
                    foreach (LineWeight lineWeight in Enum.GetValues(typeof(LineWeight)))
                        list.Items.Add(lineWeight);
                    list.Height = Math.Min(list.Items.Count, 15) * list.ItemHeight;
                    list.SelectedItem = value;

                    list.DrawItem += (sender, e) =>
                    {
                        if (e.Index < 0)
                            return;
                        e.DrawBackground();
                        LineWeight lineWeight = (LineWeight)list.Items[e.Index];
                        Rectangle sample = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, SampleWidth, e.Bounds.Height);
                        using (Brush brush = new SolidBrush(e.ForeColor))
                        {
                            DrawSample(e.Graphics, brush, sample, lineWeight);
                            e.Graphics.DrawString(GetText(lineWeight), e.Font, brush,
                              e.Bounds.Left + SampleWidth + 6, e.Bounds.Top + (e.Bounds.Height - e.Font.Height) / 2);
                        }
                    };
                    list.Click += (sender, e) => editorService.CloseDropDown();

                    // Blocks until the drop-down closes.
                    editorService.DropDownControl(list);
                    if (list.SelectedItem != null)
                        value = list.SelectedItem;
                }
            }

            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value is LineWeight)
                DrawSample(e.Graphics, Brushes.Black, e.Bounds, (LineWeight)e.Value);
        }

        private string GetText(LineWeight lineWeight)
        {
            return (string)m_converter.ConvertTo(null, System.Globalization.CultureInfo.CurrentCulture, lineWeight, typeof(string));
        }

        /// <summary>
        /// Draws a horizontal line across the middle of bounds, as thick as the weight at 96 dpi
        /// (weights are in hundredths of a millimetre) and at least one pixel; ByLayer, ByBlock
        /// and the default weight are drawn one pixel thick.
        /// </summary>
        private static void DrawSample(Graphics graphics, Brush brush, Rectangle bounds, LineWeight lineWeight)
        {
            int thickness = Math.Max(1, (int)Math.Round((int)lineWeight * 96 / 2540.0));
            thickness = Math.Min(thickness, Math.Max(1, bounds.Height - 2));
            graphics.FillRectangle(brush, bounds.Left + 1, bounds.Top + (bounds.Height - thickness) / 2, bounds.Width - 2, thickness);
        }
    }
}
