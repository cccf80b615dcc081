namespace Telrarex.UI
{
    partial class WeldJointForm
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AF_solvis);
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AF_solinv);
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AF_intvis);
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AF_intinv);
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AM_solvis);
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AM_solinv);
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AM_intvis);
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.AM_intinv);
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BF_solvis);
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BF_solinv);
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BF_intvis);
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BF_intinv);
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BM_solvis);
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BM_solinv);
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BM_intvis);
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode(global::Telrarex.Properties.Resources.BM_intinv);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WeldJointForm));
            this.tvWeldJoint = new System.Windows.Forms.TreeView();
            this.imlIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvWeldJoint
            // 
            this.tvWeldJoint.ImageIndex = 0;
            this.tvWeldJoint.ImageList = this.imlIcons;
            this.tvWeldJoint.Location = new System.Drawing.Point(13, 13);
            this.tvWeldJoint.Margin = new System.Windows.Forms.Padding(3, 3, 3, 35);
            this.tvWeldJoint.Name = "tvWeldJoint";
            treeNode1.ImageKey = "AF_solvis.ico";
            treeNode1.Name = "0";
            treeNode1.SelectedImageKey = "AF_solvis.ico";
            treeNode1.Tag = "1";
            treeNode1.Text = global::Telrarex.Properties.Resources.AF_solvis;
            treeNode2.ImageKey = "AF_solinv.ico";
            treeNode2.Name = "1";
            treeNode2.SelectedImageKey = "AF_solinv.ico";
            treeNode2.Tag = "2";
            treeNode2.Text = global::Telrarex.Properties.Resources.AF_solinv;
            treeNode3.ImageKey = "AF_intvis.ico";
            treeNode3.Name = "2";
            treeNode3.SelectedImageKey = "AF_intvis.ico";
            treeNode3.Tag = "3";
            treeNode3.Text = global::Telrarex.Properties.Resources.AF_intvis;
            treeNode4.ImageKey = "AF_intinv.ico";
            treeNode4.Name = "3";
            treeNode4.SelectedImageKey = "AF_intinv.ico";
            treeNode4.Tag = "4";
            treeNode4.Text = global::Telrarex.Properties.Resources.AF_intinv;
            treeNode5.ImageKey = "AM_solvis.ico";
            treeNode5.Name = "4";
            treeNode5.SelectedImageKey = "AM_solvis.ico";
            treeNode5.Tag = "5";
            treeNode5.Text = global::Telrarex.Properties.Resources.AM_solvis;
            treeNode6.ImageKey = "AM_solinv.ico";
            treeNode6.Name = "5";
            treeNode6.SelectedImageKey = "AM_solinv.ico";
            treeNode6.Tag = "6";
            treeNode6.Text = global::Telrarex.Properties.Resources.AM_solinv;
            treeNode7.ImageKey = "AM_intvis.ico";
            treeNode7.Name = "6";
            treeNode7.SelectedImageKey = "AM_intvis.ico";
            treeNode7.Tag = "7";
            treeNode7.Text = global::Telrarex.Properties.Resources.AM_intvis;
            treeNode8.ImageKey = "AM_intinv.ico";
            treeNode8.Name = "7";
            treeNode8.SelectedImageKey = "AM_intinv.ico";
            treeNode8.Tag = "8";
            treeNode8.Text = global::Telrarex.Properties.Resources.AM_intinv;
            treeNode9.ImageKey = "BF_solvis.ico";
            treeNode9.Name = "8";
            treeNode9.SelectedImageKey = "BF_solvis.ico";
            treeNode9.Tag = "9";
            treeNode9.Text = global::Telrarex.Properties.Resources.BF_solvis;
            treeNode10.ImageKey = "BF_solinv.ico";
            treeNode10.Name = "9";
            treeNode10.SelectedImageKey = "BF_solinv.ico";
            treeNode10.Tag = "10";
            treeNode10.Text = global::Telrarex.Properties.Resources.BF_solinv;
            treeNode11.ImageKey = "BF_intvis.ico";
            treeNode11.Name = "10";
            treeNode11.SelectedImageKey = "BF_intvis.ico";
            treeNode11.Tag = "11";
            treeNode11.Text = global::Telrarex.Properties.Resources.BF_intvis;
            treeNode12.ImageKey = "BF_intinv.ico";
            treeNode12.Name = "11";
            treeNode12.SelectedImageKey = "BF_intinv.ico";
            treeNode12.Tag = "12";
            treeNode12.Text = global::Telrarex.Properties.Resources.BF_intinv;
            treeNode13.ImageKey = "BM_solvis.ico";
            treeNode13.Name = "12";
            treeNode13.SelectedImageKey = "BM_solvis.ico";
            treeNode13.Tag = "13";
            treeNode13.Text = global::Telrarex.Properties.Resources.BM_solvis;
            treeNode14.ImageKey = "BM_solinv.ico";
            treeNode14.Name = "13";
            treeNode14.SelectedImageKey = "BM_solinv.ico";
            treeNode14.Tag = "14";
            treeNode14.Text = global::Telrarex.Properties.Resources.BM_solinv;
            treeNode15.ImageKey = "BM_intvis.ico";
            treeNode15.Name = "14";
            treeNode15.SelectedImageKey = "BM_intvis.ico";
            treeNode15.Tag = "15";
            treeNode15.Text = global::Telrarex.Properties.Resources.BM_intvis;
            treeNode16.ImageKey = "BM_intinv.ico";
            treeNode16.Name = "15";
            treeNode16.SelectedImageKey = "BM_intinv.ico";
            treeNode16.Tag = "16";
            treeNode16.Text = global::Telrarex.Properties.Resources.BM_intinv;
            this.tvWeldJoint.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16});
            this.tvWeldJoint.SelectedImageIndex = 0;
            this.tvWeldJoint.ShowPlusMinus = false;
            this.tvWeldJoint.ShowRootLines = false;
            this.tvWeldJoint.Size = new System.Drawing.Size(460, 264);
            this.tvWeldJoint.TabIndex = 0;
            this.tvWeldJoint.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvWeldJoint_AfterSelect);
            this.tvWeldJoint.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvWeldJoint_NodeMouseDoubleClick);
            // 
            // imlIcons
            // 
            this.imlIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlIcons.ImageStream")));
            this.imlIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imlIcons.Images.SetKeyName(0, "AF_solvis.ico");
            this.imlIcons.Images.SetKeyName(1, "AF_solinv.ico");
            this.imlIcons.Images.SetKeyName(2, "AF_intvis.ico");
            this.imlIcons.Images.SetKeyName(3, "AF_intinv.ico");
            this.imlIcons.Images.SetKeyName(4, "AM_solvis.ico");
            this.imlIcons.Images.SetKeyName(5, "AM_solinv.ico");
            this.imlIcons.Images.SetKeyName(6, "AM_intvis.ico");
            this.imlIcons.Images.SetKeyName(7, "AM_intinv.ico");
            this.imlIcons.Images.SetKeyName(8, "BF_solvis.ico");
            this.imlIcons.Images.SetKeyName(9, "BF_solinv.ico");
            this.imlIcons.Images.SetKeyName(10, "BF_intvis.ico");
            this.imlIcons.Images.SetKeyName(11, "BF_intinv.ico");
            this.imlIcons.Images.SetKeyName(12, "BM_solvis.ico");
            this.imlIcons.Images.SetKeyName(13, "BM_solinv.ico");
            this.imlIcons.Images.SetKeyName(14, "BM_intvis.ico");
            this.imlIcons.Images.SetKeyName(15, "BM_intinv.ico");
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(313, 288);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(77, 30);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(396, 288);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(77, 30);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // WeldJointForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(485, 330);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tvWeldJoint);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WeldJointForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Weld Joint Type";
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TreeView tvWeldJoint;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ImageList imlIcons;
        private System.Windows.Forms.Button btnCancel;
    }
}
