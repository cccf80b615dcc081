// Stand-in for the CAD host program (dialogs): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// Shows a form for real and answers it from ONE input line: <c>Name=value;Name=value;ok</c> or <c>cancel</c>.
    /// The settings go, in order, to the controls found with <c>Controls.Find</c> (a tree view selects the node of that
    /// name, path or text, or renames the node whose label is being edited), else to the tool strip item of that name, else to the form's context menu of that name or held in the form's field of that name (its item of that
    /// text or #index is clicked), else to the property of that name or label in a property
    /// grid (set as typed into the grid). A bare word other than <c>ok</c>/<c>cancel</c> presses the button or tool strip
    /// item of that name or text (<c>yes</c>, <c>no</c> in a message box), or clicks the selected item of the list box of that
    /// name at its right end (where an owner-drawn list shows an item's button). <c>ok</c> presses the AcceptButton (else the button showing OK, else closes
    /// with DialogResult.OK), <c>cancel</c> the CancelButton (else the button showing Cancel, else closes with DialogResult.Cancel); a line of settings alone
    /// is <c>ok</c>, a line that pressed a button without <c>ok</c>/<c>cancel</c> leaves the form open. A form still open
    /// after its line reads a further line; the end of input cancels. A modeless form (ShowModelessDialog) stays open after
    /// a line without <c>ok</c>/<c>cancel</c> (an empty line too) and the command goes on; at a later prompt <c>'DIALOG</c>
    /// works in it with one more line, as <c>'PALETTE</c> (<c>cancel</c> closes it).
    /// Every modal form that opens while the host runs (one the add-in shows itself, one inside a dialog, a message box)
    /// is answered the same way from the next input line.
    /// </summary>
    internal static class DialogDriver
    {
        public static (Dictionary<string, string> Settings, bool Ok) Read(string title)
        {
            var line = Host.Prompt("Dialog " + title + " [ok/cancel]: ");
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (Host.IsCancel(line)) return (settings, false);
            bool ok = true;
            foreach (var (name, value) in Steps(line))
                if (value != null) settings[name] = value;
                else ok = !name.Equals("cancel", StringComparison.OrdinalIgnoreCase);
            return (settings, ok);
        }

        static IEnumerable<(string Name, string Value)> Steps(string line)
        {
            foreach (var part in line.Split(';'))
            {
                var p = part.Trim();
                int eq = p.IndexOf('=');
                if (eq > 0) yield return (p.Substring(0, eq).Trim(), p.Substring(eq + 1));
                else if (p.Length > 0) yield return (p, null);
            }
        }

        static readonly HashSet<Form> answering = new HashSet<Form>(), endOfInput = new HashSet<Form>();
        static bool watching;

        /// <summary>From now on, each modal form that is shown is answered from the next input line (checked whenever the UI is idle).</summary>
        internal static void Watch()
        {
            if (watching) return;
            watching = true;
            System.Windows.Forms.Application.Idle += (s, e) =>
            {
                foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    if (f.Modal && f.Visible && f.IsHandleCreated && answering.Add(f))
                        f.BeginInvoke((Action)(() => { try { if (!f.IsDisposed && f.Visible) Answer(f); } finally { answering.Remove(f); } }));
            };
        }

        public static DialogResult Show(Form form, bool modal)
        {
            if (!modal)
            {
                if (!form.Visible) form.Show();
                System.Windows.Forms.Application.DoEvents();
                if (Answer(form) && !form.IsDisposed && form.Visible) { modeless = form; return DialogResult.None; }
                if (!form.IsDisposed && form.Visible) form.Close();
                return form.IsDisposed ? DialogResult.None : form.DialogResult;
            }
            form.StartPosition = FormStartPosition.CenterScreen;
            // As in .NET, a closing that a handler cancels leaves the dialog open with no result.
            form.FormClosing += (s, e) => { if (e.Cancel) form.DialogResult = DialogResult.None; };
            Watch();
            return form.ShowDialog();
        }

        /// <summary>Answers the form from one input line; true when that line left it open (waiting for more).</summary>
        static bool Answer(Form form)
        {
            form.Refresh(); System.Windows.Forms.Application.DoEvents(); // painted before the host waits for its line
            // Mono names a grid's generated columns after the properties' display names; .NET, as in the host, after the properties.
            foreach (var c in All(form).OfType<DataGridView>().SelectMany(g => g.Columns.Cast<DataGridViewColumn>()).Where(c => c.IsDataBound)) c.Name = c.DataPropertyName;
            var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
            var line = Host.Prompt("Dialog " + form.Text + (text != null ? " (" + text + ")" : "") + " [ok/cancel]: ");
            if (line == null && !endOfInput.Add(form)) { form.Dispose(); return false; }
            bool? ok = Host.IsCancel(line) ? false : (bool?)null;
            bool pressed = false;
            foreach (var (name, value) in ok == false ? Enumerable.Empty<(string, string)>() : Steps(line))
            {
                if (value != null) Apply(form, name, value);
                else if (name.Equals("ok", StringComparison.OrdinalIgnoreCase) || name.Equals("cancel", StringComparison.OrdinalIgnoreCase)) { ok = name.Equals("ok", StringComparison.OrdinalIgnoreCase); break; }
                else pressed |= Press(form, name);
                if (form.IsDisposed || !form.Visible) return false;
            }
            if (ok == null && (pressed || !form.Modal)) return true;
            form.DialogResult = DialogResult.None;
            var button = (ok != false ? form.AcceptButton : form.CancelButton)
                ?? All(form).OfType<Button>().FirstOrDefault(b => Plain(b.Text).Equals(ok != false ? "OK" : "Cancel", StringComparison.OrdinalIgnoreCase));
            bool refused = false;
            if (button != null) refused = Click(form, button);
            else form.DialogResult = ok != false ? DialogResult.OK : DialogResult.Cancel;
            if (ok == false && !refused && !form.IsDisposed && form.Visible && form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.Cancel;
            return !form.IsDisposed && form.Visible && form.DialogResult == DialogResult.None;
        }

        static Form modeless;

        /// <summary><c>'DIALOG</c>: one line of work in the modeless form left open last; <c>cancel</c> closes it.</summary>
        internal static void WorkModeless()
        {
            if (modeless == null || modeless.IsDisposed || !modeless.Visible) { Host.WriteLine("No dialog is open."); return; }
            if (!Work(modeless, "Dialog ") && !modeless.IsDisposed) modeless.Close();
        }

        /// <summary>One line of work in a window that stays open (a palette): its settings and presses; false after <c>cancel</c>.</summary>
        internal static bool Work(Form form, string kind = "Palette ")
        {
            form.Refresh(); System.Windows.Forms.Application.DoEvents();
            var line = Host.Prompt(kind + form.Text + " [ok/cancel]: ");
            if (Host.IsCancel(line)) return false;
            foreach (var (name, value) in Steps(line))
                if (value != null) Apply(form, name, value);
                else if (name.Equals("cancel", StringComparison.OrdinalIgnoreCase)) return false;
                else if (!name.Equals("ok", StringComparison.OrdinalIgnoreCase)) Press(form, name);
            return true;
        }

        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? Items(d.DropDownItems) : Enumerable.Empty<ToolStripItem>()));

        /// <summary>The items of the form's tool strips, menus and context menus.</summary>
        static IEnumerable<ToolStripItem> ToolItems(Form form) =>
            new Control[] { form }.Concat(All(form)).SelectMany(c => (c is ToolStrip t ? Items(t.Items) : Enumerable.Empty<ToolStripItem>())
                .Concat(c.ContextMenuStrip != null ? Items(c.ContextMenuStrip.Items) : Enumerable.Empty<ToolStripItem>()));

        static string Plain(string text) => (text ?? "").Replace("&", "");

        /// <summary>
        /// Presses a button as .NET does: on a modal form its DialogResult is only stored, its Click handlers run, and the
        /// form closes once after them unless they closed it (Mono's setter raises the closing at once, and again on
        /// Close). True when a closing was cancelled.
        /// </summary>
        static bool Click(Form form, IButtonControl button)
        {
            bool refused = false, clicked = false;
            FormClosingEventHandler kept = (s, e) => refused |= e.Cancel;
            EventHandler click = (s, e) => clicked = true;
            form.FormClosing += kept;
            ((Control)button).Click += click;
            var result = button.DialogResult;
            var field = typeof(Form).GetField("dialog_result", BindingFlags.Instance | BindingFlags.NonPublic);
            bool deferred = form.Modal && result != DialogResult.None;
            if (deferred)
            {
                button.DialogResult = DialogResult.None;
                field.SetValue(form, result);
            }
            ((Control)button).Select(); button.PerformClick();
            button.DialogResult = result;
            // A click that validation refused sets no result.
            if (deferred && !clicked && !form.IsDisposed) field.SetValue(form, DialogResult.None);
            else if (deferred && !refused && !form.IsDisposed && form.Visible && form.DialogResult != DialogResult.None) form.DialogResult = form.DialogResult;
            ((Control)button).Click -= click;
            form.FormClosing -= kept;
            return refused;
        }

        /// <summary>Presses the button (a control of that name, or a button showing that text) or clicks the tool strip item of that name.</summary>
        static bool Press(Form form, string name)
        {
            var button = form.Controls.Find(name, true).OfType<Button>().FirstOrDefault()
                ?? All(form).OfType<Button>().FirstOrDefault(b => Plain(b.Text).Equals(name, StringComparison.OrdinalIgnoreCase));
            if (button != null)
            {
                Click(form, button);
                // A context menu the button showed with Show(button, x, y) has it as its SourceControl, as in .NET (Mono doesn't set it).
                foreach (var menu in Strips(form).OfType<ContextMenuStrip>().Where(m => m.Visible && m.SourceControl == null))
                    typeof(ContextMenuStrip).GetField("source_control", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(menu, button);
                return true;
            }
            var item = ToolItems(form).FirstOrDefault(i => i.Name == name)
                ?? ToolItems(form).FirstOrDefault(i => Plain(i.Text).Equals(name, StringComparison.OrdinalIgnoreCase));
            if (item != null) { item.PerformClick(); return true; }
            if (form.Controls.Find(name, true).FirstOrDefault() is ListBox list && list.SelectedIndex >= 0)
            {
                var r = list.GetItemRectangle(list.SelectedIndex);
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.Right - 8, r.Top + r.Height / 2, 0) });
                return true;
            }
            Host.WriteLine("Dialog: no button named " + name);
            return false;
        }

        static void Apply(Form form, string name, string value)
        {
            int at = name.IndexOf('[');
            if (at > 0 && name.EndsWith("]")) { TypeCell(form, name.Substring(0, at), name.Substring(at + 1, name.Length - at - 2), value); return; }
            var control = form.Controls.Find(name, true).FirstOrDefault();
            if (control == null)
            {
                var item = ToolItems(form).FirstOrDefault(i => i.Name == name);
                if (item is ToolStripControlHost host) control = host.Control;
                else if (item != null) { item.Text = value; return; }
                else if ((Strips(form).FirstOrDefault(t => t.Name == name) ?? form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(form) as ToolStrip) is ToolStrip strip) { Pick(strip, value); return; }
                else if (!SetProperty(form, name, value)) { Host.WriteLine("Dialog: no control named " + name); return; }
                else return;
            }
            switch (control)
            {
                case CheckBox c: c.Select(); c.Checked = Flag(value); break; // clicked, so it has the focus: its bound value is written when the focus leaves
                case RadioButton r: r.Checked = Flag(value); break;
                case NumericUpDown n: n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, decimal.Parse(value, CultureInfo.InvariantCulture))); break;
                case ComboBox cb:
                    int i = IndexOf(cb.Items, cb.GetItemText, value);
                    if (i >= 0) cb.SelectedIndex = i;
                    else if (cb.DropDownStyle != ComboBoxStyle.DropDownList) cb.Text = value;
                    else Host.WriteLine("Dialog: " + name + " has no item " + value);
                    break;
                case ListBox lb:
                    int j = IndexOf(lb.Items, lb.GetItemText, value);
                    if (j >= 0) lb.SelectedIndex = j; else Host.WriteLine("Dialog: " + name + " has no item " + value);
                    break;
                case TreeView tv when tv.SelectedNode != null && tv.SelectedNode.IsEditing:
                    var box = tv.Controls.OfType<TextBox>().FirstOrDefault();
                    if (box != null) box.Text = value; else Host.WriteLine("Dialog: " + name + " has no label editor");
                    tv.SelectedNode.EndEdit(false);
                    break;
                case TreeView tv:
                    var nodes = Nodes(tv.Nodes).ToList();
                    var node = nodes.FirstOrDefault(n => n.Name == value) ?? nodes.FirstOrDefault(n => n.FullPath == value) ?? nodes.FirstOrDefault(n => n.Text == value);
                    if (node != null) tv.SelectedNode = node; else Host.WriteLine("Dialog: " + name + " has no node " + value);
                    break;
                default: control.Select(); control.Text = value; break;
            }
        }

        /// <summary><c>Grid[row,Column]=value</c>: types the value into that cell (column by name) of the data grid
        /// of that name, or the one inside the control of that name, as a user does: the cell's editor takes the text, the grid parses and commits it.</summary>
        static void TypeCell(Form form, string name, string cell, string value)
        {
            var control = form.Controls.Find(name, true).FirstOrDefault();
            var grid = control as DataGridView ?? (control == null ? null : All(control).OfType<DataGridView>().FirstOrDefault());
            var rc = cell.Split(',');
            var column = grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => rc.Length == 2 && c.Name == rc[1].Trim());
            if (column == null || !int.TryParse(rc[0], out int row) || row < 0 || row >= grid.RowCount) { Host.WriteLine("Dialog: no cell " + name + "[" + cell + "]"); return; }
            grid.Select();
            grid.CurrentCell = grid.Rows[row].Cells[column.Index];
            if (!grid.BeginEdit(true) || grid.EditingControl == null) { Host.WriteLine("Dialog: " + name + "[" + cell + "] is read-only"); return; }
            grid.EditingControl.Text = value;
            grid.EndEdit();
        }

        /// <summary>The tool strips the form holds in its fields (context menus a button shows itself).</summary>
        static IEnumerable<ToolStrip> Strips(Form form) =>
            form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Select(f => f.GetValue(form)).OfType<ToolStrip>();

        /// <summary>Clicks the item (text, or #index) of the menu, raising the menu's ItemClicked as a click in the host does (Mono's PerformClick doesn't).</summary>
        static void Pick(ToolStrip strip, string value)
        {
            int k = IndexOf(strip.Items, o => Plain(((ToolStripItem)o).Text), value);
            if (k < 0) { Host.WriteLine("Dialog: " + strip.Name + " has no item " + value); return; }
            strip.Items[k].PerformClick();
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(strip.Items[k]) });
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        static IEnumerable<GridItem> GridItems(GridItem item) =>
            item.GridItems.Cast<GridItem>().SelectMany(i => new[] { i }.Concat(GridItems(i)));

        /// <summary>Types the value into the property of that name (or label) of a property grid of the form, as a user does.</summary>
        static bool SetProperty(Form form, string name, string value)
        {
            foreach (var grid in All(form).OfType<PropertyGrid>().Where(g => g.Visible && g.SelectedGridItem != null))
            {
                var root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                var item = GridItems(root).FirstOrDefault(i => i.GridItemType == GridItemType.Property && (i.PropertyDescriptor?.Name == name || i.Label == name));
                if (item == null) continue;
                grid.Select();
                grid.SelectedGridItem = item;
                var args = new object[] { value, null };
                var set = item.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(object), typeof(string).MakeByRefType() }, null);
                if (!(bool)set.Invoke(item, args) && args[1] != null) Host.WriteLine("Dialog: " + name + ": " + args[1]);
                return true;
            }
            return false;
        }

        static int IndexOf(System.Collections.IList items, Func<object, string> text, string value)
        {
            for (int k = 0; k < items.Count; k++)
                if (string.Equals(text(items[k]), value, StringComparison.OrdinalIgnoreCase)) return k;
            return value.StartsWith("#") && int.TryParse(value.Substring(1), out int n) && n >= 0 && n < items.Count ? n : -1;
        }

        static bool Flag(string v) => new[] { "1", "true", "yes", "on", "checked" }.Contains(v.Trim().ToLowerInvariant());
    }
}
