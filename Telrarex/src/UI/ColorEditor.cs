using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Telrarex.UI
{
    /// <summary>
    /// Drop-down property editor for the host colour: the drop-down holds a ColorSelectCtrl, whose
    /// colour list opens at once and closes the drop-down when a colour is picked. The grid shows a
    /// swatch of the colour beside its name.
    /// </summary>
    class ColorEditor : UITypeEditor
    {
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

                using (ColorSelectCtrl control = new ColorSelectCtrl())
                {
                    Autodesk.AutoCAD.Colors.Color color = value as Autodesk.AutoCAD.Colors.Color;
                    if (color != null)
                        control.AcadColor = color;

                    // Blocks until the drop-down closes; Esc leaves the picker on the colour it
                    // started with.
                    editorService.DropDownControl(control);
                    value = control.AcadColor;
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
            Autodesk.AutoCAD.Colors.Color color = e.Value as Autodesk.AutoCAD.Colors.Color;
            if (color == null)
                return;

            using (SolidBrush brush = new SolidBrush(color.ColorValue))
                e.Graphics.FillRectangle(brush, e.Bounds);
        }
    }
}
