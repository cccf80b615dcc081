using System.Drawing;
using System.Windows.Forms;
using Telrarex.Properties;

namespace Telrarex.UI
{
    /// <summary>
    /// Message box with a "don't show again" check box, for warnings the user can switch off.
    /// The buttons follow MessageBoxButtons and take their texts from the resources named after
    /// their DialogResult (OK, Cancel, Yes, No, Abort, Retry, Ignore).
    /// </summary>
    internal class MessageForm : Form
    {
        private CheckBox dontShowCheckBox;

        private MessageForm(string text, string caption, MessageBoxButtons buttons)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new[] { DialogResult.OK }; break;
            }

            Text = caption;
            Name = "MessageForm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            Label messageLabel = new Label { Name = "messageLabel", Text = text, AutoSize = true, MaximumSize = new Size(400, 0), Margin = new Padding(3, 3, 3, 12) };
            dontShowCheckBox = new CheckBox { Name = "dontShowCheckBox", Text = "Don't show this message again", AutoSize = true };
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };

            // The first button is the default one; Esc presses Cancel, or the last button when
            // there is no Cancel (No for YesNo, Ignore for AbortRetryIgnore, OK for OK alone).
            Button button = null;
            foreach (DialogResult result in results)
            {
                button = new Button { Name = result.ToString().ToLower() + "Button", Text = Resources.ResourceManager.GetString(result.ToString()), DialogResult = result };
                buttonPanel.Controls.Add(button);
                if (AcceptButton == null)
                    AcceptButton = button;
                if (result == DialogResult.Cancel)
                    CancelButton = button;
            }
            if (CancelButton == null)
                CancelButton = button;

            panel.Controls.Add(messageLabel);
            panel.Controls.Add(dontShowCheckBox);
            panel.Controls.Add(buttonPanel);
            Controls.Add(panel);
        }

        /// <summary>
        /// Shows the message modally over the host window and returns the pressed button;
        /// dontShow tells whether the user ticked "don't show again", whichever button closed it.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, out bool dontShow)
        {
            using (MessageForm form = new MessageForm(text, caption, buttons))
            {
                DialogResult result = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
                dontShow = form.dontShowCheckBox.Checked;
                return result;
            }
        }
    }
}
