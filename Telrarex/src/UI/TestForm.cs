using System;
using System.Windows.Forms;
using Telrarex.NativeMethods;
using Telrarex.Properties;

namespace Telrarex.UI
{
    internal partial class TestForm : Form
    {
        private ColorSelectCtrl m_colorCtrl = new ColorSelectCtrl();

        public TestForm()
        {
            InitializeComponent();
        }

        private void abortRetryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty caption is passed, so the box shows no title text.
            MessageBox.Show("AbortRetryIgnore", "", MessageBoxButtons.AbortRetryIgnore);
        }

        private void messageBoxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Simple message");
        }

        /// <summary>
        /// The flag returned by MessageForm is discarded. The text typed into the box becomes the
        /// message.
        /// </summary>
        private void ShowMessageForm(MessageBoxButtons buttons)
        {
            bool flag;

            MessageForm.Show(richTextBox_Text.Text, Resources.Message, buttons, out flag);
        }

        private void oKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMessageForm(MessageBoxButtons.OK);
        }

        private void oKCancelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMessageForm(MessageBoxButtons.OKCancel);
        }

        private void yesNoCancelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMessageForm(MessageBoxButtons.YesNoCancel);
        }

        private void yesNoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMessageForm(MessageBoxButtons.YesNo);
        }
    }
}
