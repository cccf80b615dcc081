namespace Telrarex.UI
{
    partial class PropertyCtrl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyCtrl));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_ShowHelpPanel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBox_Entity = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton_Select = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip_Debug = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.manyStylesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.differentTypeStylesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel_Buttons = new System.Windows.Forms.Panel();
            this.checkBox_ApplyToAll = new System.Windows.Forms.CheckBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.toolStrip.SuspendLayout();
            this.contextMenuStrip_Debug.SuspendLayout();
            this.panel_Buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_ShowHelpPanel,
            this.toolStripSeparator2,
            this.toolStripComboBox_Entity,
            this.toolStripButton_Select});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripButton_ShowHelpPanel
            // 
            this.toolStripButton_ShowHelpPanel.Checked = true;
            this.toolStripButton_ShowHelpPanel.CheckOnClick = true;
            this.toolStripButton_ShowHelpPanel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton_ShowHelpPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_ShowHelpPanel, "toolStripButton_ShowHelpPanel");
            this.toolStripButton_ShowHelpPanel.Name = "toolStripButton_ShowHelpPanel";
            this.toolStripButton_ShowHelpPanel.Click += new System.EventHandler(this.toolStripButton_ShowHelpPanel_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripComboBox_Entity
            // 
            this.toolStripComboBox_Entity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_Entity.Name = "toolStripComboBox_Entity";
            resources.ApplyResources(this.toolStripComboBox_Entity, "toolStripComboBox_Entity");
            this.toolStripComboBox_Entity.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_Entity_SelectedIndexChanged);
            // 
            // toolStripButton_Select
            // 
            this.toolStripButton_Select.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_Select, "toolStripButton_Select");
            this.toolStripButton_Select.Name = "toolStripButton_Select";
            // 
            // contextMenuStrip_Debug
            // 
            this.contextMenuStrip_Debug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manyStylesToolStripMenuItem,
            this.differentTypeStylesToolStripMenuItem});
            this.contextMenuStrip_Debug.Name = "contextMenuStrip_Debug";
            resources.ApplyResources(this.contextMenuStrip_Debug, "contextMenuStrip_Debug");
            // 
            // manyStylesToolStripMenuItem
            // 
            this.manyStylesToolStripMenuItem.Name = "manyStylesToolStripMenuItem";
            resources.ApplyResources(this.manyStylesToolStripMenuItem, "manyStylesToolStripMenuItem");
            this.manyStylesToolStripMenuItem.Click += new System.EventHandler(this.manyStylesToolStripMenuItem_Click);
            // 
            // differentTypeStylesToolStripMenuItem
            // 
            this.differentTypeStylesToolStripMenuItem.Name = "differentTypeStylesToolStripMenuItem";
            resources.ApplyResources(this.differentTypeStylesToolStripMenuItem, "differentTypeStylesToolStripMenuItem");
            this.differentTypeStylesToolStripMenuItem.Click += new System.EventHandler(this.differentTypeStylesToolStripMenuItem_Click);
            // 
            // panel_Buttons
            // 
            this.panel_Buttons.Controls.Add(this.checkBox_ApplyToAll);
            this.panel_Buttons.Controls.Add(this.button_Cancel);
            this.panel_Buttons.Controls.Add(this.button_Save);
            resources.ApplyResources(this.panel_Buttons, "panel_Buttons");
            this.panel_Buttons.Name = "panel_Buttons";
            // 
            // checkBox_ApplyToAll
            // 
            resources.ApplyResources(this.checkBox_ApplyToAll, "checkBox_ApplyToAll");
            this.checkBox_ApplyToAll.Name = "checkBox_ApplyToAll";
            this.checkBox_ApplyToAll.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            this.propertyGrid.Validating += new System.ComponentModel.CancelEventHandler(this.propertyGrid_Validating);
            // 
            // PropertyCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.panel_Buttons);
            this.Controls.Add(this.toolStrip);
            this.MinimumSize = new System.Drawing.Size(0, 100);
            this.Name = "PropertyCtrl";
            this.Resize += new System.EventHandler(this.PropertyCtrl_Resize);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.contextMenuStrip_Debug.ResumeLayout(false);
            this.panel_Buttons.ResumeLayout(false);
            this.panel_Buttons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_Entity;
        private System.Windows.Forms.ToolStripButton toolStripButton_Select;
        private System.Windows.Forms.ToolStripButton toolStripButton_ShowHelpPanel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Debug;
        private System.Windows.Forms.ToolStripMenuItem manyStylesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem differentTypeStylesToolStripMenuItem;
        private System.Windows.Forms.Panel panel_Buttons;
        private System.Windows.Forms.CheckBox checkBox_ApplyToAll;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.PropertyGrid propertyGrid;

    }
}
