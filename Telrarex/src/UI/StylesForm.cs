using System;
using System.Windows.Forms;
using Telrarex.Common;
using Telrarex.Styles;

namespace Telrarex.UI
{
    internal partial class StylesForm : Form
    {
        StylesCtrl stylesCtrl;
        internal StylesCtrl Control
        {
            get { return stylesCtrl; }
        }

        public StylesForm()
        {
            InitializeComponent();
            try
            {
                this.ShowInTaskbar = false;
                stylesCtrl = new StylesCtrl();
                stylesCtrl.Dock = DockStyle.Fill;
                Controls.Add(stylesCtrl);
                stylesCtrl.BringToFront();
            }
            catch (System.Exception)
            {
            }
        }

        private void StylesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // May prompt the user about unsaved style changes. Cancel keeps the form open and
                // skips saving.
                DialogResult res = stylesCtrl.CheckForStyleChanges();
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                // Released only when the form really closes, so the edits stay pending when it
                // stays open.
                stylesCtrl.CurrentStyleChanger = null;
                // Serialize all parameters before exit
                UserProfile.Default.SaveByCurrentPath(StyleManager.Instance);

            }
            catch (System.Exception ex)
            {
                // The error is only reported. e.Cancel is untouched, so the form still closes.
                MessageBox.Show(ex.Message, Properties.Resources.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void StylesForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Every time the form is shown, the entity style editor is turned off. The tree is
                // rebuilt only when the reset reports that something changed.
                Style.UseEntityStyleEditor = false;
                if (Control.ResetCurrentNonHashProperties())
                {
                    Control.UpdateTree(StyleSelector.SelectedStyle);
                }
            }
        }
    }
}
