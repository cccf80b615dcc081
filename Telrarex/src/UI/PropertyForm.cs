/*
 * Tool window that fills itself with one PropertyCtrl, created along with the form, and exposes
 * that control and its grid to callers.
 */
using System.Windows.Forms;

namespace Telrarex.UI
{
    partial class PropertyForm : Form
    {
        private PropertyCtrl m_propertyCtrl = new PropertyCtrl();

        public PropertyForm()
        {
            InitializeComponent();
            m_propertyCtrl.Dock = DockStyle.Fill;
            this.Controls.Add(m_propertyCtrl);
        }

        public PropertyCtrl PropertyControl
        {
            get { return m_propertyCtrl; }
        }

        public PropertyGrid Grid
        {
            get { return m_propertyCtrl.Grid; }
        }
    }
}
