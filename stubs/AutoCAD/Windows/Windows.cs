// Stand-in for the host's API (Autodesk.AutoCAD.Windows): not the real host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { NameEditable = 1, ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, Snappable = 16, ShowTabForSingle = 64, UsePaletteNameAsTitleForSingle = 128, SingleRowDock = 512, SingleColDock = 4096 }

    public enum StateEventIndex { Show = 0, Hide = 1, ThemeChange = 2, ShowOnBeforeAutoHide = 3 }

    public delegate void PaletteSetSizeEventHandler(object sender, PaletteSetSizeEventArgs e);
    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteSetSizeEventArgs : EventArgs
    {
        public PaletteSetSizeEventArgs(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public class Palette
    {
        internal Palette(string name, Control control) { Name = name; Control = control; }
        public string Name { get; set; }
        internal Control Control { get; }
    }

    /// <summary>A dockable window of the host: the stand-in hosts the palettes' controls in a real (modeless) form.</summary>
    public class PaletteSet : Runtime.DisposableWrapper
    {
        readonly List<Palette> palettes = new List<Palette>();
        Form form;

        // Palettes live until the host ends. Mono finalizes leftover WinForms components at exit on its finalizer
        // thread, where a tool-strip combo box throws (its font is gone by then), so palette controls are kept from it.
        static readonly List<Control> hosted = new List<Control>();
        static PaletteSet() { AppDomain.CurrentDomain.ProcessExit += (s, e) => { foreach (var c in hosted) KeepFromFinalizer(c); }; }
        static void KeepFromFinalizer(Control c)
        {
            GC.SuppressFinalize(c);
            if (c is ToolStrip ts)
                foreach (ToolStripItem i in ts.Items) { GC.SuppressFinalize(i); if (i is ToolStripControlHost h) KeepFromFinalizer(h.Control); }
            foreach (Control child in c.Controls) KeepFromFinalizer(child);
        }

        public PaletteSet(string name) { Name = name; }

        public string Name { get; set; }
        public PaletteSetStyles Style { get; set; }
        public Size MinimumSize { get; set; }
        public Size Size { get; set; } = new Size(300, 400);

        public event PaletteSetSizeEventHandler SizeChanged;
        public event PaletteSetStateEventHandler StateChanged;

        public Palette Add(string name, Control control)
        {
            var p = new Palette(name, control);
            palettes.Add(p);
            hosted.Add(control);
            if (form != null) Place(control);
            return p;
        }

        public bool Visible
        {
            get => form != null && form.Visible;
            set
            {
                if (value == Visible) return;
                if (value)
                {
                    if (form == null)
                    {
                        form = new Form { Text = Name, ShowInTaskbar = false, Size = Size, MinimumSize = MinimumSize, Tag = this };
                        foreach (var p in palettes) Place(p.Control);
                        form.SizeChanged += (s, e) => { Size = form.Size; SizeChanged?.Invoke(this, new PaletteSetSizeEventArgs(form.Width, form.Height)); };
                    }
                    form.Show();
                    System.Windows.Forms.Application.DoEvents();
                }
                else form.Hide();
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        void Place(Control control) { control.Dock = DockStyle.Fill; form.Controls.Add(control); }

        protected override void Dispose(bool disposing) { if (disposing) form?.Dispose(); form = null; }
    }

    public class MenuItemCollection : List<MenuItem> { }

    public class MenuItem
    {
        public MenuItem(string value) { Text = value; }
        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public event EventHandler Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ContextMenuExtension
    {
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public event EventHandler Popup;
        internal void OnPopup() => Popup?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The host's linetype dialog: reads one input line (see <see cref="ApplicationServices.DialogDriver"/>), e.g. <c>Linetype=DASHED;ok</c>.</summary>
    public class LinetypeDialog
    {
        public bool IncludeByBlockByLayer { get; set; } = true;
        public ObjectId Linetype { get; set; }

        public DialogResult ShowDialog()
        {
            var (settings, ok) = ApplicationServices.DialogDriver.Read("Linetype");
            if (!ok) return DialogResult.Cancel;
            settings.TryGetValue("Linetype", out var name);
            Linetype = Host.FindLinetype(name, IncludeByBlockByLayer, Linetype);
            return DialogResult.OK;
        }
    }
}
