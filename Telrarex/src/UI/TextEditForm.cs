using System;
using System.Windows.Forms;
using Telrarex.Properties;
using Telrarex.Common;
using Telrarex.NativeMethods;
using System.IO;
using System.Text;

namespace Telrarex.UI
{
    public partial class TextEditForm : Form
    {
        public TextEditForm()
        {
            InitializeComponent();
            errorLabel.Visible = false;
        }

        public string ContentText { get; set; }
        public string DisplayText { get; set; }

        /// <summary>
        /// Check if display name is valid (empty means it is not valid).
        /// </summary>
        private bool ValidateDisplayName()
        {
            bool isValid = true;

            // Only null or empty fails the check. A name made only of spaces passes.
            if (string.IsNullOrEmpty(tbName.Text))
            {
                isValid = false;
            }

            // The error label, the field colour and the OK button always change together.
            errorLabel.Visible = !isValid;
            tbName.BackColor = isValid ? System.Drawing.SystemColors.Window : System.Drawing.Color.LightPink;
            okButton.Enabled = isValid;
            return isValid;
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            // Updated on every keystroke, so the property holds the typed name even if the dialog
            // is cancelled.
            this.DisplayText = tbName.Text;
            ValidateDisplayName();
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog1.Filter = "Text files (*.txt)|*.txt|RTF files (*.rtf)|*.rtf|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 0;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if ((myStream = openFileDialog1.OpenFile()) != null)
                    {
                        using (myStream)
                        {
                            // A byte order mark selects its own encoding. Files without one are
                            // read with the system ANSI code page.
                            StreamReader sr = new StreamReader(myStream, Encoding.Default, true);
                            string strFile = sr.ReadToEnd();

                            string mimeType = Win32.FindMimeFromStream(myStream);
                            // Compared without regard to case. RTF is converted to text before it
                            // is added. Imported text is appended to the box, never replacing its
                            // content.
                            if (string.Compare(mimeType, "text/richtext", true) == 0) // RTF file
                            {
                                string strFileConverted = TextEditor.ConvertRTF(strFile);
                                tbContent.Text += strFileConverted;
                            }
                            else
                            {
                                tbContent.Text += strFile;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not read text file from disk. Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Cancel and Import have CausesValidation off, so they still work while the name is empty.
        /// </summary>
        private void tbName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !ValidateDisplayName();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The designer gives OK the DialogResult OK. Closing happens only with a valid name.
            if (ValidateDisplayName())
            {
                Close();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void TextEditForm_Load(object sender, EventArgs e)
        {
            this.tbName.Text = DisplayText;
            if (ContentText != null)
            {
                // Each piece split at '\n' becomes one line of the box.
                this.tbContent.Lines = ContentText.Split('\n');
            }
        }

        private void tbContent_TextChanged(object sender, EventArgs e)
        {
            ContentText = tbContent.Text;
        }
    }
}
