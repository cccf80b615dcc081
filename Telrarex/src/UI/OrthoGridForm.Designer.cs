namespace Telrarex.UI
{
    partial class OrthoGridForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrthoGridForm));
            this.tabControlAxes = new System.Windows.Forms.TabControl();
            this.tabPageHorizontal = new System.Windows.Forms.TabPage();
            this.gridPlanHorizontal = new Telrarex.UI.GridPlanUI.GridPlanControl();
            this.tabPageVertical = new System.Windows.Forms.TabPage();
            this.gridPlanVertical = new Telrarex.UI.GridPlanUI.GridPlanControl();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.indexGroupBox = new System.Windows.Forms.GroupBox();
            this.indexCheckBox = new System.Windows.Forms.CheckBox();
            this.insertPointControl = new Telrarex.UI.PickPointControl();
            this.tabControlAxes.SuspendLayout();
            this.tabPageHorizontal.SuspendLayout();
            this.tabPageVertical.SuspendLayout();
            this.indexGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlAxes
            // 
            resources.ApplyResources(this.tabControlAxes, "tabControlAxes");
            this.tabControlAxes.Controls.Add(this.tabPageHorizontal);
            this.tabControlAxes.Controls.Add(this.tabPageVertical);
            this.tabControlAxes.Name = "tabControlAxes";
            this.tabControlAxes.SelectedIndex = 0;
            this.tabControlAxes.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControlAxes_Selected);
            // 
            // tabPageHorizontal
            // 
            this.tabPageHorizontal.Controls.Add(this.gridPlanHorizontal);
            resources.ApplyResources(this.tabPageHorizontal, "tabPageHorizontal");
            this.tabPageHorizontal.Name = "tabPageHorizontal";
            this.tabPageHorizontal.UseVisualStyleBackColor = true;
            // 
            // gridPlanHorizontal
            // 
            this.gridPlanHorizontal.AllowUserToAddRows = false;
            this.gridPlanHorizontal.CanRemoveFilter = null;
            this.gridPlanHorizontal.DataSource = null;
            this.gridPlanHorizontal.DisableFirstRowOffsetEdit = true;
            this.gridPlanHorizontal.DisableFirstRowStepEdit = true;
            resources.ApplyResources(this.gridPlanHorizontal, "gridPlanHorizontal");
            this.gridPlanHorizontal.DoubleFormatString = "0.###";
            this.gridPlanHorizontal.MaxRowCount = 50;
            this.gridPlanHorizontal.MinRowCount = 0;
            this.gridPlanHorizontal.Name = "gridPlanHorizontal";
            // 
            // tabPageVertical
            // 
            this.tabPageVertical.Controls.Add(this.gridPlanVertical);
            resources.ApplyResources(this.tabPageVertical, "tabPageVertical");
            this.tabPageVertical.Name = "tabPageVertical";
            this.tabPageVertical.UseVisualStyleBackColor = true;
            // 
            // gridPlanVertical
            // 
            this.gridPlanVertical.AllowUserToAddRows = false;
            this.gridPlanVertical.CanRemoveFilter = null;
            this.gridPlanVertical.DataSource = null;
            this.gridPlanVertical.DisableFirstRowOffsetEdit = true;
            this.gridPlanVertical.DisableFirstRowStepEdit = true;
            resources.ApplyResources(this.gridPlanVertical, "gridPlanVertical");
            this.gridPlanVertical.DoubleFormatString = "0.###";
            this.gridPlanVertical.MaxRowCount = 50;
            this.gridPlanVertical.MinRowCount = 0;
            this.gridPlanVertical.Name = "gridPlanVertical";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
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
            // insertPointControl
            // 
            resources.ApplyResources(this.insertPointControl, "insertPointControl");
            this.insertPointControl.Name = "insertPointControl";
            this.insertPointControl.Point = null;
            this.insertPointControl.ShowSpecifyOnScreen = true;
            this.insertPointControl.PickPoint += new Telrarex.UI.PickPointControl.PickPointEventHandler(this.insertPointControl_PickPoint);
            // 
            // OrthoGridForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.indexGroupBox);
            this.Controls.Add(this.insertPointControl);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.tabControlAxes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "OrthoGridForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OrthoGridForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OrthoGridForm_FormClosed);
            this.tabControlAxes.ResumeLayout(false);
            this.tabPageHorizontal.ResumeLayout(false);
            this.tabPageVertical.ResumeLayout(false);
            this.indexGroupBox.ResumeLayout(false);
            this.indexGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlAxes;
        private System.Windows.Forms.TabPage tabPageHorizontal;
        private System.Windows.Forms.TabPage tabPageVertical;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private GridPlanUI.GridPlanControl gridPlanHorizontal;
        private GridPlanUI.GridPlanControl gridPlanVertical;
        private PickPointControl insertPointControl;
        private System.Windows.Forms.GroupBox indexGroupBox;
        private System.Windows.Forms.CheckBox indexCheckBox;

    }
}
