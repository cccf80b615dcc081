using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;
using System.Reflection;
using System.Windows.Forms;

namespace Telrarex.UI
{
    /// <summary>
    /// ColorSelectCtrl - the AutoCAD True Color picker control
    /// </summary>
    internal partial class ColorSelectCtrl : System.Windows.Forms.UserControl
    {
        #region Attributes
        /// <summary>
        /// Win32 combo box message: wParam 1 opens the drop-down list and 0 closes it.
        /// </summary>
        private const int CB_SHOWDROPDOWN = 0x014F;
        #endregion

        private TrueColorPicker m_picker =
            new TrueColorPicker();

        /// <summary>
        /// Creates a new instance of the ColorSelectCtrl wrapper control.
        /// </summary>
        public ColorSelectCtrl()
        {

            InitializeComponent();

            //Initial height must to be zero to keep only the drop-down list 
            //visible.
            this.Height = 0;

            //Hide the TrueColorPicker control behind this control.
            m_picker.Top = -(m_picker.Height);
            m_picker.Left = 0;

            //Attach to the SelectionChanged event  
            m_picker.SelectionChanged += new EventHandler(ProcessSelectChanged);

            this.Controls.Add(m_picker);
        }

        /// <summary>
        /// Disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the handler before the picker is disposed.
                m_picker.SelectionChanged -= new EventHandler(ProcessSelectChanged);
                this.Controls.Remove(m_picker);
                m_picker.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color AcadColor
        {
            get
            {
                return (m_picker.GetCurrentItemColor());
            }
            set
            {
                m_picker.SetCurrentByColor(value);
            }
        }

        /// <summary>
        /// Launches the color picker.
        /// </summary>
        /// <param name="bDrop">drop down if true; otherwise closes the control.</param>
        public void DropDown(bool bDrop)
        {
            try
            {
                int wParam = bDrop ? 1 : 0;
                Message msg = new Message();
                msg.HWnd = m_picker.Handle;
                msg.Msg = CB_SHOWDROPDOWN;
                msg.WParam = new System.IntPtr(wParam);
                System.Type type = typeof(TrueColorPicker);
                // WndProc is not public, so the message is delivered through reflection. Any
                // failure, such as a missing method, is swallowed and the call does nothing.
                MethodInfo mInfo = type.GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                mInfo.Invoke(m_picker, new object[] { msg });
            }
            catch (Exception) { }
        }

        //adjust the size, position and drop-down the color picker
        private void ShowControl()
        {
            //Make sure the TrueColorPicker control remains off-screen
            m_picker.Top = -(m_picker.Height);
            m_picker.Left = 0;
            // The drop-down is at least 100 pixels wide. With the designer width of 43 the picker
            // gets 100.
            m_picker.Width = Math.Max(100, this.Width);
            DropDown(/*bDrop*/true);
        }

        private void ColorSelectCtrl_DoubleClick(object sender, EventArgs e)
        {
            ShowControl();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabled first so each Enter opens the list only once, after the Enter event has
            // finished.
            timer.Enabled = false;
            ShowControl();
        }

        private void ColorSelectCtrl_Load(object sender, EventArgs e)
        {
        }

        private void ColorSelectCtrl_Enter(object sender, System.EventArgs e)
        {
            timer.Start();
        }

        private void ProcessSelectChanged(object sender, EventArgs e)
        {
            // Sends Return up the dialog-key chain, as if the user had pressed Enter after picking
            // a colour.
            this.ProcessDialogKey(Keys.Return);
        }
    }
}
