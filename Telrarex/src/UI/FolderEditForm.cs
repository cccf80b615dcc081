/*
 * Dialog for entering a folder name. The caller sets FolderName, Load copies it into the text box,
 * and each text change copies the text back into FolderName and revalidates it with
 * DictionaryFolderItem.ValidateName. An invalid name shows the error label, tints the box pink and
 * disables OK. Validating also keeps focus in the box, while the Cancel button skips validation
 * because its CausesValidation is false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telrarex.UI
{
    /// <summary>
    /// Форма для создания/редактирования имени группировщика
    /// </summary>
    public partial class FolderEditForm : Form
    {
        //----------------------------------------------------------------------------------
        #region Constructors
        //----------------------------------------------------------------------------------
        public FolderEditForm()
        {
            InitializeComponent();
        }
        //----------------------------------------------------------------------------------
        #endregion Constructors
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Public properties
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Признак "Имя группировщика"
        /// </summary>
        public string FolderName
        {
            // This is both the dialog's input and its output. It follows the text box on every
            // change, so after the dialog closes it holds the last text typed, valid or not, even
            // after Cancel.
            set;
            get;
        }

        //----------------------------------------------------------------------------------
        #endregion Public properties
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Private methods
        //----------------------------------------------------------------------------------
        private bool ValidateFolderName()
        {
            // Empty text, or a name containing '@', '.', ',' or '!', is invalid. The same result
            // drives the label, the colour and the OK button.
            bool isValid = true;

            if (string.IsNullOrEmpty(nameTextBox.Text) || !DictionaryFolderItem.ValidateName(nameTextBox.Text))
            {
                isValid = false;
            }
            
            errorLabel.Visible = !isValid;

            nameTextBox.BackColor = isValid ? SystemColors.Window : Color.LightPink;

            okButton.Enabled = isValid;

            return isValid;
        }
        //----------------------------------------------------------------------------------
        #endregion Private methods
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Event handlers
        //----------------------------------------------------------------------------------
        private void nameTextBox_Validated(object sender, EventArgs e)
        {
        }

        private void nameTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Cancelling the event keeps focus in the text box while the name is invalid.
            e.Cancel = !ValidateFolderName();
        }

        private void FolderEditForm_Load(object sender, EventArgs e)
        {
            // When this changes the text, TextChanged fires and the initial name is validated at
            // once.
            nameTextBox.Text = FolderName;
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            FolderName = nameTextBox.Text;
            ValidateFolderName();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // OK closes the form only for a valid name; the button's DialogResult is set to OK in
            // the designer.
            if (ValidateFolderName())
            {
                Close();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        //----------------------------------------------------------------------------------
        #endregion Event handlers
        //----------------------------------------------------------------------------------
    }
}
