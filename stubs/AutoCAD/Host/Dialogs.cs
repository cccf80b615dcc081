// Stand-in for the CAD host program (dialogs): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// Shows a form for real and answers it from ONE input line: <c>Name=value;Name=value;ok</c> or <c>cancel</c>.
    /// The settings go to the controls found with <c>Controls.Find</c>; <c>ok</c> presses the AcceptButton (or closes
    /// with DialogResult.OK), <c>cancel</c> the CancelButton (or closes with DialogResult.Cancel). A form that stays
    /// open after <c>ok</c> (its handler refused) reads a further line; the end of input cancels.
    /// </summary>
    internal static class DialogDriver
    {
        public static (Dictionary<string, string> Settings, bool Ok) Read(string title)
        {
            var line = Host.Prompt("Dialog " + title + " [ok/cancel]: ");
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (Host.IsCancel(line)) return (settings, false);
            bool ok = true;
            foreach (var part in line.Split(';'))
            {
                var p = part.Trim();
                int eq = p.IndexOf('=');
                if (eq > 0) settings[p.Substring(0, eq).Trim()] = p.Substring(eq + 1);
                else if (p.Length > 0) ok = !p.Equals("cancel", StringComparison.OrdinalIgnoreCase);
            }
            return (settings, ok);
        }

        public static DialogResult Show(Form form, bool modal)
        {
            if (!modal)
            {
                if (!form.Visible) form.Show();
                System.Windows.Forms.Application.DoEvents();
                Answer(form);
                if (!form.IsDisposed && form.Visible) form.Close();
                return form.IsDisposed ? DialogResult.None : form.DialogResult;
            }
            form.StartPosition = FormStartPosition.CenterScreen;
            EventHandler shown = null;
            shown = (s, e) => { form.Shown -= shown; form.BeginInvoke((Action)(() => Answer(form))); };
            form.Shown += shown;
            return form.ShowDialog();
        }

        static void Answer(Form form)
        {
            while (true)
            {
                var (settings, ok) = Read(form.Text);
                foreach (var s in settings) Apply(form, s.Key, s.Value);
                form.DialogResult = DialogResult.None;
                var button = ok ? form.AcceptButton : form.CancelButton;
                if (button != null) button.PerformClick();
                else form.DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
                if (form.IsDisposed || !form.Visible || form.DialogResult != DialogResult.None) return;
                if (!ok) { form.DialogResult = DialogResult.Cancel; return; }
            }
        }

        static void Apply(Form form, string name, string value)
        {
            var control = form.Controls.Find(name, true).FirstOrDefault();
            if (control == null) { Host.WriteLine("Dialog: no control named " + name); return; }
            switch (control)
            {
                case CheckBox c: c.Checked = Flag(value); break;
                case RadioButton r: r.Checked = Flag(value); break;
                case NumericUpDown n: n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, decimal.Parse(value, CultureInfo.InvariantCulture))); break;
                case ComboBox cb:
                    int i = IndexOf(cb.Items, value);
                    if (i >= 0) cb.SelectedIndex = i;
                    else if (cb.DropDownStyle != ComboBoxStyle.DropDownList) cb.Text = value;
                    else Host.WriteLine("Dialog: " + name + " has no item " + value);
                    break;
                case ListBox lb:
                    int j = IndexOf(lb.Items, value);
                    if (j >= 0) lb.SelectedIndex = j; else Host.WriteLine("Dialog: " + name + " has no item " + value);
                    break;
                default: control.Text = value; break;
            }
        }

        static int IndexOf(System.Collections.IList items, string value)
        {
            for (int k = 0; k < items.Count; k++)
                if (string.Equals(Convert.ToString(items[k], CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase)) return k;
            return value.StartsWith("#") && int.TryParse(value.Substring(1), out int n) && n >= 0 && n < items.Count ? n : -1;
        }

        static bool Flag(string v) => new[] { "1", "true", "yes", "on", "checked" }.Contains(v.Trim().ToLowerInvariant());
    }
}
