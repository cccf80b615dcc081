/*
 * A user control that shows a PickPoint's X, Y and Z values in three text boxes and its
 * SpecifyOnScreen flag in a check box, all through data binding. Assigning Point rebuilds the
 * bindings. The pick button raises the PickPoint event with the current value, writes back
 * whatever the handlers leave in the event args, and rebinds so the boxes show the result. Each
 * coordinate box is revalidated on every text change and on Validating. While the check box is
 * both checked and visible, the boxes and the button are disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;



namespace Telrarex.UI
{
    // Class PickPointControl
    public class PickPointControl : System.Windows.Forms.UserControl
    {
        // saved point
        private Telrarex.UI.GridViewModel.PickPoint _pickPoint;

        /// <summary>
        /// Owns the three error providers, so disposing it in Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxPickPoint;
        private System.Windows.Forms.TextBox textBoxZ;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxY;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxX;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonPickPoint;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Each box has its own provider, because ValidateCoordinate calls Clear(), which wipes
        /// every error on a provider; a shared provider would erase the other boxes' errors.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProviderX;
        private System.Windows.Forms.ErrorProvider errorProviderY;
        private System.Windows.Forms.ErrorProvider errorProviderZ;
        /// <summary>
        /// Its Enabled state is what ShowSpecifyOnScreen returns, so the check box also stores that
        /// setting.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxOnScreen;


        // Handler for the pick point event
        public delegate void PickPointEventHandler(object sender, Telrarex.UI.GridViewModel.PickPointEventArgs e);

        // The pickpoint event
        [CategoryAttribute("Pick Point")]
        public event PickPointEventHandler PickPoint;

        /// <summary>
        /// Set the Point whose points are displayed
        /// </summary>
        public Telrarex.UI.GridViewModel.PickPoint Point
        {
            set
            {
                _pickPoint = value;
                // Initialize does nothing for null, so assigning null leaves the boxes bound to
                // the previous point.
                Initialize();
            }

            get
            {
                return _pickPoint;
            }
        }


        public bool ShowSpecifyOnScreen
        {
            get
            {
                return this.checkBoxOnScreen.Enabled;
            }

            set
            {
                this.checkBoxOnScreen.Enabled = value;
                this.checkBoxOnScreen.Visible = value;
                // UpdateControls treats a hidden check box as unchecked. For example, hiding a
                // checked box re-enables the coordinate boxes and the button.
                UpdateControls();
                this.Invalidate();
                // Invalidate followed by Update repaints the control now rather than on a later
                // paint cycle.
                this.Update();
            }
        }

        /// <summary>
        /// Initialize the control
        /// </summary>
        private void Initialize()
        {
            if (Point != null)
            {
                // Old bindings are cleared first, because adding a second binding to the same
                // property throws, and rebinding happens on every Point assignment and pick.
                textBoxX.DataBindings.Clear();
                textBoxY.DataBindings.Clear();
                textBoxZ.DataBindings.Clear();

                // With formatting enabled, the double values are converted to and from text by the
                // binding.
                textBoxX.DataBindings.Add(new Binding("Text", Point, "X", true));
                textBoxY.DataBindings.Add(new Binding("Text", Point, "Y", true));
                textBoxZ.DataBindings.Add(new Binding("Text", Point, "Z", true));

                checkBoxOnScreen.DataBindings.Clear();
                checkBoxOnScreen.DataBindings.DefaultDataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
                checkBoxOnScreen.DataBindings.Add(new Binding("Checked", Point, "SpecifyOnScreen", true));

            }
        }

      
        /// <summary>
        /// Pick point button click - Raise the point pick event
        /// </summary>
        private void buttonPickPoint_Click(object sender, System.EventArgs e)
        {
            // With no subscribers the click does nothing, and Point is never read.
            if (PickPoint != null)
            {
                // The args start with the current value; a handler may replace PointValue, which
                // is copied back into the point next.
                Telrarex.UI.GridViewModel.PickPointEventArgs evnt = new Telrarex.UI.GridViewModel.PickPointEventArgs(Point.Value);
                PickPoint(this, evnt);
                Point.Value = evnt.PointValue;
                // Rebinding shows the new value (Mono's bindings miss the point's PropertyChanged).
                Initialize();
            }
        }

        /// <summary>
        /// Validate the x coordinate
        /// </summary>
        private void textBoxX_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidateCoordinate(textBoxX, errorProviderX, Properties.Resources.PointInvalidX);
        }

        /// <summary>
        /// Validate the y coordinate
        /// </summary>
        private void textBoxY_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidateCoordinate(textBoxY, errorProviderY, Properties.Resources.PointInvalidY);
        }

        /// <summary>
        /// Validate the z coordinate
        /// </summary>
        private void textBoxZ_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidateCoordinate(textBoxZ, errorProviderZ, Properties.Resources.PointInvalidZ);
        }

        /// <summary>
        /// Validate the entered coordinate
        /// </summary>
        private static void ValidateCoordinate(TextBox textBox, ErrorProvider errorProvider, string errMsg)
        {
            double x = 0;

            // Text that does not parse, including an empty box, is flagged.
            if (!Double.TryParse(textBox.Text, out x))
            {
                errorProvider.SetError(textBox, errMsg);
                textBox.BackColor = Color.LightPink;
            }
            else
            {
                 // Clearing is enough here because this provider only ever holds this one box's
                 // error.
                 errorProvider.Clear();
                textBox.BackColor = SystemColors.Window;
            }
        }

        // Revalidate the coordinate whenever its text changes.
        private void textBoxX_TextChanged(object sender, EventArgs e)
        {
            // Because TextChanged also fires when a binding writes the text, each rebind
            // revalidates the box as well.
            ValidateCoordinate(textBoxX, errorProviderX, Properties.Resources.PointInvalidX);
       }

        private void textBoxY_TextChanged(object sender, EventArgs e)
        {
            ValidateCoordinate(textBoxY, errorProviderY, Properties.Resources.PointInvalidY);
        }
        private void textBoxZ_TextChanged(object sender, EventArgs e)
        {
            ValidateCoordinate(textBoxZ, errorProviderZ, Properties.Resources.PointInvalidZ);
        }

        // Update control state when checkbox changes
        private void checkBoxOnScreen_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
            // ValidateChildren raises Validating on the child controls, so the boxes are rechecked
            // after the mode changes.
            this.ValidateChildren();
        }

        private void UpdateControls()
        {
            // For example, Checked=true and Visible=true gives on-screen mode, and all four inputs
            // are disabled; if either is false, they stay enabled.
            bool bOnScreenMode = checkBoxOnScreen.Checked && checkBoxOnScreen.Visible;
            buttonPickPoint.Enabled = !bOnScreenMode;
            textBoxX.Enabled        = !bOnScreenMode;
            textBoxY.Enabled        = !bOnScreenMode;
            textBoxZ.Enabled        = !bOnScreenMode;
          

        }



        // constructor
        public PickPointControl()
            : base()
        {
            InitializeComponent();
            // Point is still null here, so no bindings exist until Point is assigned.
            Initialize();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true, not from a finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Telrarex.UI.PickPointControl));
            this.groupBoxPickPoint = new System.Windows.Forms.GroupBox();
            this.checkBoxOnScreen = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonPickPoint = new System.Windows.Forms.Button();
            this.textBoxZ = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxY = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxX = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.errorProviderX = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderY = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderZ = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxPickPoint.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderZ)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxPickPoint
            // 
            this.groupBoxPickPoint.AccessibleDescription = null;
            this.groupBoxPickPoint.AccessibleName = null;
            resources.ApplyResources(this.groupBoxPickPoint, "groupBoxPickPoint");
            this.groupBoxPickPoint.BackgroundImage = null;
            this.groupBoxPickPoint.Controls.Add(this.checkBoxOnScreen);
            this.groupBoxPickPoint.Controls.Add(this.label4);
            this.groupBoxPickPoint.Controls.Add(this.buttonPickPoint);
            this.groupBoxPickPoint.Controls.Add(this.textBoxZ);
            this.groupBoxPickPoint.Controls.Add(this.label3);
            this.groupBoxPickPoint.Controls.Add(this.textBoxY);
            this.groupBoxPickPoint.Controls.Add(this.label2);
            this.groupBoxPickPoint.Controls.Add(this.textBoxX);
            this.groupBoxPickPoint.Controls.Add(this.label1);
            this.errorProviderY.SetError(this.groupBoxPickPoint, resources.GetString("groupBoxPickPoint.Error"));
            this.errorProviderZ.SetError(this.groupBoxPickPoint, resources.GetString("groupBoxPickPoint.Error1"));
            this.errorProviderX.SetError(this.groupBoxPickPoint, resources.GetString("groupBoxPickPoint.Error2"));
            this.groupBoxPickPoint.Font = null;
            this.errorProviderZ.SetIconAlignment(this.groupBoxPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxPickPoint.IconAlignment"))));
            this.errorProviderX.SetIconAlignment(this.groupBoxPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxPickPoint.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.groupBoxPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxPickPoint.IconAlignment2"))));
            this.errorProviderY.SetIconPadding(this.groupBoxPickPoint, ((int)(resources.GetObject("groupBoxPickPoint.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this.groupBoxPickPoint, ((int)(resources.GetObject("groupBoxPickPoint.IconPadding1"))));
            this.errorProviderX.SetIconPadding(this.groupBoxPickPoint, ((int)(resources.GetObject("groupBoxPickPoint.IconPadding2"))));
            this.groupBoxPickPoint.Name = "groupBoxPickPoint";
            this.groupBoxPickPoint.TabStop = false;
            // 
            // checkBoxOnScreen
            // 
            this.checkBoxOnScreen.AccessibleDescription = null;
            this.checkBoxOnScreen.AccessibleName = null;
            resources.ApplyResources(this.checkBoxOnScreen, "checkBoxOnScreen");
            this.checkBoxOnScreen.BackgroundImage = null;
            this.errorProviderX.SetError(this.checkBoxOnScreen, resources.GetString("checkBoxOnScreen.Error"));
            this.errorProviderY.SetError(this.checkBoxOnScreen, resources.GetString("checkBoxOnScreen.Error1"));
            this.errorProviderZ.SetError(this.checkBoxOnScreen, resources.GetString("checkBoxOnScreen.Error2"));
            this.checkBoxOnScreen.Font = null;
            this.errorProviderZ.SetIconAlignment(this.checkBoxOnScreen, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxOnScreen.IconAlignment"))));
            this.errorProviderY.SetIconAlignment(this.checkBoxOnScreen, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxOnScreen.IconAlignment1"))));
            this.errorProviderX.SetIconAlignment(this.checkBoxOnScreen, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxOnScreen.IconAlignment2"))));
            this.errorProviderZ.SetIconPadding(this.checkBoxOnScreen, ((int)(resources.GetObject("checkBoxOnScreen.IconPadding"))));
            this.errorProviderX.SetIconPadding(this.checkBoxOnScreen, ((int)(resources.GetObject("checkBoxOnScreen.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this.checkBoxOnScreen, ((int)(resources.GetObject("checkBoxOnScreen.IconPadding2"))));
            this.checkBoxOnScreen.Name = "checkBoxOnScreen";
            this.checkBoxOnScreen.UseVisualStyleBackColor = true;
            this.checkBoxOnScreen.CheckedChanged += new System.EventHandler(this.checkBoxOnScreen_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.errorProviderZ.SetError(this.label4, resources.GetString("label4.Error"));
            this.errorProviderX.SetError(this.label4, resources.GetString("label4.Error1"));
            this.errorProviderY.SetError(this.label4, resources.GetString("label4.Error2"));
            this.label4.Font = null;
            this.errorProviderX.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment2"))));
            this.errorProviderX.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding2"))));
            this.label4.Name = "label4";
            // 
            // buttonPickPoint
            // 
            this.buttonPickPoint.AccessibleDescription = null;
            this.buttonPickPoint.AccessibleName = null;
            resources.ApplyResources(this.buttonPickPoint, "buttonPickPoint");
            this.buttonPickPoint.BackgroundImage = null;
            this.errorProviderZ.SetError(this.buttonPickPoint, resources.GetString("buttonPickPoint.Error"));
            this.errorProviderX.SetError(this.buttonPickPoint, resources.GetString("buttonPickPoint.Error1"));
            this.errorProviderY.SetError(this.buttonPickPoint, resources.GetString("buttonPickPoint.Error2"));
            this.buttonPickPoint.Font = null;
            this.errorProviderX.SetIconAlignment(this.buttonPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonPickPoint.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.buttonPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonPickPoint.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.buttonPickPoint, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonPickPoint.IconAlignment2"))));
            this.errorProviderY.SetIconPadding(this.buttonPickPoint, ((int)(resources.GetObject("buttonPickPoint.IconPadding"))));
            this.errorProviderX.SetIconPadding(this.buttonPickPoint, ((int)(resources.GetObject("buttonPickPoint.IconPadding1"))));
            this.errorProviderZ.SetIconPadding(this.buttonPickPoint, ((int)(resources.GetObject("buttonPickPoint.IconPadding2"))));
            this.buttonPickPoint.Name = "buttonPickPoint";
            this.buttonPickPoint.UseVisualStyleBackColor = true;
            this.buttonPickPoint.Click += new System.EventHandler(this.buttonPickPoint_Click);
            // 
            // textBoxZ
            // 
            this.textBoxZ.AccessibleDescription = null;
            this.textBoxZ.AccessibleName = null;
            resources.ApplyResources(this.textBoxZ, "textBoxZ");
            this.textBoxZ.BackgroundImage = null;
            this.errorProviderX.SetError(this.textBoxZ, resources.GetString("textBoxZ.Error"));
            this.errorProviderZ.SetError(this.textBoxZ, resources.GetString("textBoxZ.Error1"));
            this.errorProviderY.SetError(this.textBoxZ, resources.GetString("textBoxZ.Error2"));
            this.textBoxZ.Font = null;
            this.errorProviderY.SetIconAlignment(this.textBoxZ, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxZ.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.textBoxZ, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxZ.IconAlignment1"))));
            this.errorProviderX.SetIconAlignment(this.textBoxZ, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxZ.IconAlignment2"))));
            this.errorProviderY.SetIconPadding(this.textBoxZ, ((int)(resources.GetObject("textBoxZ.IconPadding"))));
            this.errorProviderX.SetIconPadding(this.textBoxZ, ((int)(resources.GetObject("textBoxZ.IconPadding1"))));
            this.errorProviderZ.SetIconPadding(this.textBoxZ, ((int)(resources.GetObject("textBoxZ.IconPadding2"))));
            this.textBoxZ.Name = "textBoxZ";
            this.textBoxZ.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxZ_Validating);
            this.textBoxZ.TextChanged += new System.EventHandler(this.textBoxZ_TextChanged);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.errorProviderZ.SetError(this.label3, resources.GetString("label3.Error"));
            this.errorProviderX.SetError(this.label3, resources.GetString("label3.Error1"));
            this.errorProviderY.SetError(this.label3, resources.GetString("label3.Error2"));
            this.label3.Font = null;
            this.errorProviderX.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment2"))));
            this.errorProviderX.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding2"))));
            this.label3.Name = "label3";
            // 
            // textBoxY
            // 
            this.textBoxY.AccessibleDescription = null;
            this.textBoxY.AccessibleName = null;
            resources.ApplyResources(this.textBoxY, "textBoxY");
            this.textBoxY.BackgroundImage = null;
            this.errorProviderX.SetError(this.textBoxY, resources.GetString("textBoxY.Error"));
            this.errorProviderZ.SetError(this.textBoxY, resources.GetString("textBoxY.Error1"));
            this.errorProviderY.SetError(this.textBoxY, resources.GetString("textBoxY.Error2"));
            this.textBoxY.Font = null;
            this.errorProviderY.SetIconAlignment(this.textBoxY, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxY.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.textBoxY, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxY.IconAlignment1"))));
            this.errorProviderX.SetIconAlignment(this.textBoxY, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxY.IconAlignment2"))));
            this.errorProviderY.SetIconPadding(this.textBoxY, ((int)(resources.GetObject("textBoxY.IconPadding"))));
            this.errorProviderX.SetIconPadding(this.textBoxY, ((int)(resources.GetObject("textBoxY.IconPadding1"))));
            this.errorProviderZ.SetIconPadding(this.textBoxY, ((int)(resources.GetObject("textBoxY.IconPadding2"))));
            this.textBoxY.Name = "textBoxY";
            this.textBoxY.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxY_Validating);
            this.textBoxY.TextChanged += new System.EventHandler(this.textBoxY_TextChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.errorProviderZ.SetError(this.label2, resources.GetString("label2.Error"));
            this.errorProviderX.SetError(this.label2, resources.GetString("label2.Error1"));
            this.errorProviderY.SetError(this.label2, resources.GetString("label2.Error2"));
            this.label2.Font = null;
            this.errorProviderX.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment2"))));
            this.errorProviderX.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding2"))));
            this.label2.Name = "label2";
            // 
            // textBoxX
            // 
            this.textBoxX.AccessibleDescription = null;
            this.textBoxX.AccessibleName = null;
            resources.ApplyResources(this.textBoxX, "textBoxX");
            this.textBoxX.BackgroundImage = null;
            this.errorProviderX.SetError(this.textBoxX, resources.GetString("textBoxX.Error"));
            this.errorProviderZ.SetError(this.textBoxX, resources.GetString("textBoxX.Error1"));
            this.errorProviderY.SetError(this.textBoxX, resources.GetString("textBoxX.Error2"));
            this.textBoxX.Font = null;
            this.errorProviderY.SetIconAlignment(this.textBoxX, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxX.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.textBoxX, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxX.IconAlignment1"))));
            this.errorProviderX.SetIconAlignment(this.textBoxX, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxX.IconAlignment2"))));
            this.errorProviderY.SetIconPadding(this.textBoxX, ((int)(resources.GetObject("textBoxX.IconPadding"))));
            this.errorProviderX.SetIconPadding(this.textBoxX, ((int)(resources.GetObject("textBoxX.IconPadding1"))));
            this.errorProviderZ.SetIconPadding(this.textBoxX, ((int)(resources.GetObject("textBoxX.IconPadding2"))));
            this.textBoxX.Name = "textBoxX";
            this.textBoxX.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxX_Validating);
            this.textBoxX.TextChanged += new System.EventHandler(this.textBoxX_TextChanged);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.errorProviderZ.SetError(this.label1, resources.GetString("label1.Error"));
            this.errorProviderX.SetError(this.label1, resources.GetString("label1.Error1"));
            this.errorProviderY.SetError(this.label1, resources.GetString("label1.Error2"));
            this.label1.Font = null;
            this.errorProviderX.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.errorProviderZ.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment1"))));
            this.errorProviderY.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment2"))));
            this.errorProviderX.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding2"))));
            this.label1.Name = "label1";
            // 
            // errorProviderX
            // 
            this.errorProviderX.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProviderX.ContainerControl = this;
            resources.ApplyResources(this.errorProviderX, "errorProviderX");
            // 
            // errorProviderY
            // 
            this.errorProviderY.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProviderY.ContainerControl = this;
            resources.ApplyResources(this.errorProviderY, "errorProviderY");
            // 
            // errorProviderZ
            // 
            this.errorProviderZ.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProviderZ.ContainerControl = this;
            resources.ApplyResources(this.errorProviderZ, "errorProviderZ");
            // 
            // $this
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBoxPickPoint);
            this.errorProviderZ.SetError(this, resources.GetString("$this.Error"));
            this.errorProviderX.SetError(this, resources.GetString("$this.Error1"));
            this.errorProviderY.SetError(this, resources.GetString("$this.Error2"));
            this.Font = null;
            this.errorProviderY.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.errorProviderX.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment1"))));
            this.errorProviderZ.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment2"))));
            this.errorProviderX.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.errorProviderZ.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding1"))));
            this.errorProviderY.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding2"))));
            this.Name = "PickPointControl";
            this.groupBoxPickPoint.ResumeLayout(false);
            this.groupBoxPickPoint.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderZ)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
