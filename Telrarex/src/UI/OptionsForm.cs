using System.Reflection;
using System.Windows.Forms;
using Telrarex.Common;
using Telrarex.Properties;

namespace Telrarex.UI
{
    /// <summary>
    /// Options dialog for UserOptions: a text box for the user profile path and one check box per
    /// option flag, each control named after the UserOptions property it edits. The controls are
    /// filled once, when the form is created, so edits left after Cancel are still there the next
    /// time the cached form is shown. OK copies every control to UserOptions.Instance and saves the
    /// options file; Cancel only closes the form.
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// The boolean UserOptions properties shown as check boxes, with their texts.
        /// </summary>
        private static readonly string[,] s_flags =
        {
            { "ApplyToAllDrawings", "Apply style changes to all open drawings" },
            { "AddStylesImmediately", "Add text and dimension styles to new drawings" },
            { "SaveProxyGraphics", "Save proxy graphics" },
            { "ShowChangedStyleIsUsed", "Warn when a changed style is in use" },
            { "ShowDeletingStyleIsUsed", "Warn before deleting a style that is in use" },
            { "ShowStyleWillBeDeleted", "Warn before deleting a style from the user profile" },
            { "DialogOverForm", "Use dialog boxes for weld joints and end markers" },
            { "ShowRLang", "Switch the keyboard to Russian for Cyrillic text" },
            { "TraceSelectedEntityStyle", "Trace the style of the selected entity" },
            { "UseNewEntityStyleEditing", "Edit the style of a new entity in the styles palette" },
            { "UseNewEntityStyleEditingWithPoint", "Ask for a point while editing the style of a new entity" },
        };

        private TextBox userProfilePathTextBox;
        private CheckBox[] flagCheckBoxes = new CheckBox[s_flags.GetLength(0)];

        public OptionsForm()
        {
            UserOptions options = UserOptions.Instance;

            Text = "Options";
            Name = "OptionsForm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            panel.Controls.Add(new Label { Text = Resources.UserProfileStr, AutoSize = true });
            userProfilePathTextBox = new TextBox { Name = "UserProfilePath", Width = 400, Text = options.UserProfilePath };
            panel.Controls.Add(userProfilePathTextBox);

            for (int i = 0; i < flagCheckBoxes.Length; i++)
            {
                flagCheckBoxes[i] = new CheckBox
                {
                    Name = s_flags[i, 0],
                    Text = s_flags[i, 1],
                    AutoSize = true,
                    Checked = (bool)GetOption(i).GetValue(options, null)
                };
                panel.Controls.Add(flagCheckBoxes[i]);
            }

            Button okButton = new Button { Name = "okButton", Text = Resources.OK, DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Name = "cancelButton", Text = Resources.Cancel, DialogResult = DialogResult.Cancel };
            okButton.Click += okButton_Click;
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Margin = new Padding(3, 12, 3, 3) };
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            panel.Controls.Add(buttonPanel);

            Controls.Add(panel);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private static PropertyInfo GetOption(int index)
        {
            return typeof(UserOptions).GetProperty(s_flags[index, 0]);
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            UserOptions options = UserOptions.Instance;
            options.UserProfilePath = userProfilePathTextBox.Text;
            for (int i = 0; i < flagCheckBoxes.Length; i++)
                GetOption(i).SetValue(options, flagCheckBoxes[i].Checked, null);
            options.Save();
        }
    }
}
