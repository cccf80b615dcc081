/*
 * Dialog that shows the executing assembly's file version in lbVersion and closes on its OK
 * button.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Telrarex.Properties;

namespace Telrarex.UI
{
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();

            object[] mycustomAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (AssemblyFileVersionAttribute), false);
            // Reads element 0 without a length check, so the assembly must carry
            // AssemblyFileVersionAttribute.
            lbVersion.Text = ((AssemblyFileVersionAttribute) mycustomAttributes.GetValue(0)).Version;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
