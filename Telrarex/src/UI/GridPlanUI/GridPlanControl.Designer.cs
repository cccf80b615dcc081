namespace Telrarex.UI.GridPlanUI
{
    partial class GridPlanControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridPlanControl));
            this.dataGridPlan = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolAdd = new System.Windows.Forms.ToolStripButton();
            this.toolRemove = new System.Windows.Forms.ToolStripButton();
            this.toolAuto = new System.Windows.Forms.ToolStripButton();
            this.toolStep = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPlan)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridPlan
            // 
            this.dataGridPlan.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridPlan, "dataGridPlan");
            this.dataGridPlan.Name = "dataGridPlan";
            this.dataGridPlan.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridPlan_CellEndEdit);
            this.dataGridPlan.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridPlan_CellFormatting);
            this.dataGridPlan.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridPlan_CellValidating);
            this.dataGridPlan.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dataGridPlan_DataBindingComplete);
            this.dataGridPlan.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridPlan_DataError);
            this.dataGridPlan.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridPlan_RowsRemoved);
            this.dataGridPlan.SelectionChanged += new System.EventHandler(this.dataGridPlan_SelectionChanged);
            this.dataGridPlan.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridPlan_UserAddedRow);
            this.dataGridPlan.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dataGridPlan_UserDeletingRow);
            this.dataGridPlan.Validating += new System.ComponentModel.CancelEventHandler(this.dataGridPlan_Validating);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolAdd,
            this.toolRemove,
            this.toolAuto,
            this.toolStep});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolAdd
            // 
            resources.ApplyResources(this.toolAdd, "toolAdd");
            this.toolAdd.Name = "toolAdd";
            this.toolAdd.Click += new System.EventHandler(this.toolAdd_Click);
            // 
            // toolRemove
            // 
            resources.ApplyResources(this.toolRemove, "toolRemove");
            this.toolRemove.Name = "toolRemove";
            this.toolRemove.Click += new System.EventHandler(this.toolRemove_Click);
            // 
            // toolAuto
            // 
            resources.ApplyResources(this.toolAuto, "toolAuto");
            this.toolAuto.Name = "toolAuto";
            this.toolAuto.Click += new System.EventHandler(this.toolAuto_Click);
            // 
            // toolStep
            // 
            resources.ApplyResources(this.toolStep, "toolStep");
            this.toolStep.Name = "toolStep";
            this.toolStep.Click += new System.EventHandler(this.toolStep_Click);
            // 
            // GridPlanControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridPlan);
            this.Controls.Add(this.toolStrip1);
            this.Name = "GridPlanControl";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPlan)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolAuto;
        private System.Windows.Forms.ToolStripButton toolStep;
        private System.Windows.Forms.ToolStripButton toolAdd;
        private System.Windows.Forms.ToolStripButton toolRemove;
        public System.Windows.Forms.DataGridView dataGridPlan;
    }
}
