namespace Telrarex.UI
{
    partial class PolarGridForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolarGridForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.tabControlAxes = new System.Windows.Forms.TabControl();
            this.tabPagePolar = new System.Windows.Forms.TabPage();
            this.gridPlanPolar = new Telrarex.UI.GridPlanUI.GridPlanControl();
            this.tabPageRadial = new System.Windows.Forms.TabPage();
            this.gridPlanRadial = new Telrarex.UI.GridPlanUI.GridPlanControl();
            this.insertPointControl = new Telrarex.UI.PickPointControl();
            this.indexGroupBox = new System.Windows.Forms.GroupBox();
            this.indexCheckBox = new System.Windows.Forms.CheckBox();
            this.tabControlAxes.SuspendLayout();
            this.tabPagePolar.SuspendLayout();
            this.tabPageRadial.SuspendLayout();
            this.indexGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // tabControlAxes
            // 
            resources.ApplyResources(this.tabControlAxes, "tabControlAxes");
            this.tabControlAxes.Controls.Add(this.tabPagePolar);
            this.tabControlAxes.Controls.Add(this.tabPageRadial);
            this.tabControlAxes.Name = "tabControlAxes";
            this.tabControlAxes.SelectedIndex = 0;
            this.tabControlAxes.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControlAxes_Selected);
            // 
            // tabPagePolar
            // 
            this.tabPagePolar.Controls.Add(this.gridPlanPolar);
            resources.ApplyResources(this.tabPagePolar, "tabPagePolar");
            this.tabPagePolar.Name = "tabPagePolar";
            this.tabPagePolar.UseVisualStyleBackColor = true;
            // 
            // gridPlanPolar
            // 
            this.gridPlanPolar.AllowUserToAddRows = false;
            this.gridPlanPolar.CanRemoveFilter = null;
            this.gridPlanPolar.DataSource = null;
            this.gridPlanPolar.DisableFirstRowOffsetEdit = false;
            this.gridPlanPolar.DisableFirstRowStepEdit = true;
            resources.ApplyResources(this.gridPlanPolar, "gridPlanPolar");
            this.gridPlanPolar.DoubleFormatString = "0.###";
            this.gridPlanPolar.MaxRowCount = 50;
            this.gridPlanPolar.MinRowCount = 2;
            this.gridPlanPolar.Name = "gridPlanPolar";
            // 
            // tabPageRadial
            // 
            this.tabPageRadial.Controls.Add(this.gridPlanRadial);
            resources.ApplyResources(this.tabPageRadial, "tabPageRadial");
            this.tabPageRadial.Name = "tabPageRadial";
            this.tabPageRadial.UseVisualStyleBackColor = true;
            // 
            // gridPlanRadial
            // 
            this.gridPlanRadial.AllowUserToAddRows = false;
            this.gridPlanRadial.CanRemoveFilter = null;
            this.gridPlanRadial.DataSource = null;
            this.gridPlanRadial.DisableFirstRowOffsetEdit = false;
            this.gridPlanRadial.DisableFirstRowStepEdit = true;
            resources.ApplyResources(this.gridPlanRadial, "gridPlanRadial");
            this.gridPlanRadial.DoubleFormatString = "0.###";
            this.gridPlanRadial.MaxRowCount = 50;
            this.gridPlanRadial.MinRowCount = 1;
            this.gridPlanRadial.Name = "gridPlanRadial";
            // 
            // insertPointControl
            // 
            resources.ApplyResources(this.insertPointControl, "insertPointControl");
            this.insertPointControl.Name = "insertPointControl";
            this.insertPointControl.Point = null;
            this.insertPointControl.ShowSpecifyOnScreen = true;
            this.insertPointControl.PickPoint += new Telrarex.UI.PickPointControl.PickPointEventHandler(this.insertPointControl_PickPoint);
            // 
            // indexGroupBox
            // 
            resources.ApplyResources(this.indexGroupBox, "indexGroupBox");
            this.indexGroupBox.Controls.Add(this.indexCheckBox);
            this.indexGroupBox.Name = "indexGroupBox";
            this.indexGroupBox.TabStop = false;
            // 
            // indexCheckBox
            // 
            resources.ApplyResources(this.indexCheckBox, "indexCheckBox");
            this.indexCheckBox.Name = "indexCheckBox";
            this.indexCheckBox.UseVisualStyleBackColor = true;
            this.indexCheckBox.CheckedChanged += new System.EventHandler(this.indexCheckBox_CheckedChanged);
            // 
            // PolarGridForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.indexGroupBox);
            this.Controls.Add(this.insertPointControl);
            this.Controls.Add(this.tabControlAxes);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PolarGridForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PolarGridForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PolarGridForm_FormClosed);
            this.tabControlAxes.ResumeLayout(false);
            this.tabPagePolar.ResumeLayout(false);
            this.tabPageRadial.ResumeLayout(false);
            this.indexGroupBox.ResumeLayout(false);
            this.indexGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TabControl tabControlAxes;
        private System.Windows.Forms.TabPage tabPagePolar;
        private System.Windows.Forms.TabPage tabPageRadial;
        private GridPlanUI.GridPlanControl gridPlanRadial;
        private GridPlanUI.GridPlanControl gridPlanPolar;
        private PickPointControl insertPointControl;
        private System.Windows.Forms.GroupBox indexGroupBox;
        private System.Windows.Forms.CheckBox indexCheckBox;

    }
}
