namespace Telrarex.UI
{
    partial class DeadJointForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeadJointForm));
            this.labelEdition = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelParameters = new System.Windows.Forms.Label();
            this.buttonAssemblyJoint = new System.Windows.Forms.CheckBox();
            this.buttonCirculation = new System.Windows.Forms.CheckBox();
            this.labelRequirements = new System.Windows.Forms.Label();
            this.labelRequirementsLine = new System.Windows.Forms.Label();
            this.labelParametersLine = new System.Windows.Forms.Label();
            this.textIndexJoint = new System.Windows.Forms.TextBox();
            this.textCountJoint = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textCategory = new System.Windows.Forms.TextBox();
            this.textGostNameExternal = new System.Windows.Forms.ComboBox();
            this.textJointDesignationExternal = new System.Windows.Forms.TextBox();
            this.textJointMethodExternal = new System.Windows.Forms.TextBox();
            this.textCatetLenghtExternal = new System.Windows.Forms.TextBox();
            this.textJointLenghtExternal = new System.Windows.Forms.TextBox();
            this.labelLineCommon = new System.Windows.Forms.Label();
            this.textBoxTechRequirements = new System.Windows.Forms.TextBox();
            this.buttonJointKindExternal = new System.Windows.Forms.Button();
            this.textJointStepExternal = new System.Windows.Forms.TextBox();
            this.buttonSubsidiarySignExternal = new System.Windows.Forms.Button();
            this.buttonSubsidiarySignInternal = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.labelLineBottom = new System.Windows.Forms.Label();
            this.MenuJointKind = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolSizeNone = new System.Windows.Forms.ToolStripMenuItem();
            this.toolSizeIntermittent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolSizeZigzag = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSubsidiarySign = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolAddSignNone = new System.Windows.Forms.ToolStripMenuItem();
            this.toolRequiredDissection = new System.Windows.Forms.ToolStripMenuItem();
            this.toolNoClosedContour = new System.Windows.Forms.ToolStripMenuItem();
            this.toolSmoothTransition = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSubsidiarySignInternal = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolAddSignNoneReverse = new System.Windows.Forms.ToolStripMenuItem();
            this.toolRequiredDissectionReverse = new System.Windows.Forms.ToolStripMenuItem();
            this.toolNoClosedContourReverse = new System.Windows.Forms.ToolStripMenuItem();
            this.toolSmoothTransitionReverse = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipWeld = new System.Windows.Forms.ToolTip(this.components);
            this.buttonArrowType = new System.Windows.Forms.Button();
            this.buttonSides = new System.Windows.Forms.CheckBox();
            this.MenuJointType = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Welding = new System.Windows.Forms.ToolStripMenuItem();
            this.Soldering = new System.Windows.Forms.ToolStripMenuItem();
            this.Gluing = new System.Windows.Forms.ToolStripMenuItem();
            this.Stitching = new System.Windows.Forms.ToolStripMenuItem();
            this.BracketsOverlap = new System.Windows.Forms.ToolStripMenuItem();
            this.BracketsCorner = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuRoughness = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TreatmentIsNotSet = new System.Windows.Forms.ToolStripMenuItem();
            this.RemovalOfALayer = new System.Windows.Forms.ToolStripMenuItem();
            this.NoRemovalOfALayer = new System.Windows.Forms.ToolStripMenuItem();
            this.None = new System.Windows.Forms.ToolStripMenuItem();
            this.textJointDesignationInternal = new System.Windows.Forms.TextBox();
            this.textJointMethodInternal = new System.Windows.Forms.TextBox();
            this.textCatetLenghtInternal = new System.Windows.Forms.TextBox();
            this.textJointLenghtInternal = new System.Windows.Forms.TextBox();
            this.textJointStepInternal = new System.Windows.Forms.TextBox();
            this.buttonJointKindInternal = new System.Windows.Forms.Button();
            this.textRoughnessTextInternal = new System.Windows.Forms.TextBox();
            this.textRoughnessTextExternal = new System.Windows.Forms.TextBox();
            this.buttonRoughnessTypeExternal = new System.Windows.Forms.Button();
            this.buttonRoughnessTypeInternal = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.MenuArrowType = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.textGostNameInternal = new System.Windows.Forms.ComboBox();
            this.labelSide = new System.Windows.Forms.Label();
            this.labelGOST = new System.Windows.Forms.Label();
            this.panelExternalCommon = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.CatetImageExternal = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panelInternalCommon = new System.Windows.Forms.Panel();
            this.label12 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.CatetImageInternal = new System.Windows.Forms.PictureBox();
            this.buttonJointType = new System.Windows.Forms.PictureBox();
            this.panelExternalWeld = new System.Windows.Forms.Panel();
            this.panelInternalWeld = new System.Windows.Forms.Panel();
            this.labelLineWeld = new System.Windows.Forms.Label();
            this.panelWeld = new System.Windows.Forms.Panel();
            this.imageListArrowType = new System.Windows.Forms.ImageList(this.components);
            this.imageListJointType = new System.Windows.Forms.ImageList(this.components);
            this.imageListRoughness = new System.Windows.Forms.ImageList(this.components);
            this.MenuJointKind.SuspendLayout();
            this.MenuSubsidiarySign.SuspendLayout();
            this.MenuSubsidiarySignInternal.SuspendLayout();
            this.MenuJointType.SuspendLayout();
            this.MenuRoughness.SuspendLayout();
            this.panelExternalCommon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CatetImageExternal)).BeginInit();
            this.panelInternalCommon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CatetImageInternal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonJointType)).BeginInit();
            this.panelExternalWeld.SuspendLayout();
            this.panelInternalWeld.SuspendLayout();
            this.panelWeld.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelEdition
            // 
            resources.ApplyResources(this.labelEdition, "labelEdition");
            this.labelEdition.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelEdition.Name = "labelEdition";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // labelParameters
            // 
            resources.ApplyResources(this.labelParameters, "labelParameters");
            this.labelParameters.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelParameters.Name = "labelParameters";
            // 
            // buttonAssemblyJoint
            // 
            resources.ApplyResources(this.buttonAssemblyJoint, "buttonAssemblyJoint");
            this.buttonAssemblyJoint.Name = "buttonAssemblyJoint";
            this.buttonAssemblyJoint.UseVisualStyleBackColor = true;
            this.buttonAssemblyJoint.CheckedChanged += new System.EventHandler(this.buttonsClick_CheckedChanged);
            // 
            // buttonCirculation
            // 
            resources.ApplyResources(this.buttonCirculation, "buttonCirculation");
            this.buttonCirculation.Image = global::Telrarex.Properties.Resources.NodeAoffCoff;
            this.buttonCirculation.Name = "buttonCirculation";
            this.buttonCirculation.UseVisualStyleBackColor = true;
            this.buttonCirculation.CheckedChanged += new System.EventHandler(this.buttonsClick_CheckedChanged);
            // 
            // labelRequirements
            // 
            resources.ApplyResources(this.labelRequirements, "labelRequirements");
            this.labelRequirements.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelRequirements.Name = "labelRequirements";
            // 
            // labelRequirementsLine
            // 
            resources.ApplyResources(this.labelRequirementsLine, "labelRequirementsLine");
            this.labelRequirementsLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelRequirementsLine.MaximumSize = new System.Drawing.Size(0, 3);
            this.labelRequirementsLine.MinimumSize = new System.Drawing.Size(100, 3);
            this.labelRequirementsLine.Name = "labelRequirementsLine";
            // 
            // labelParametersLine
            // 
            resources.ApplyResources(this.labelParametersLine, "labelParametersLine");
            this.labelParametersLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelParametersLine.MaximumSize = new System.Drawing.Size(0, 3);
            this.labelParametersLine.MinimumSize = new System.Drawing.Size(100, 3);
            this.labelParametersLine.Name = "labelParametersLine";
            // 
            // textIndexJoint
            // 
            resources.ApplyResources(this.textIndexJoint, "textIndexJoint");
            this.textIndexJoint.Name = "textIndexJoint";
            this.toolTipWeld.SetToolTip(this.textIndexJoint, resources.GetString("textIndexJoint.ToolTip"));
            this.textIndexJoint.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textCountJoint
            // 
            resources.ApplyResources(this.textCountJoint, "textCountJoint");
            this.textCountJoint.Name = "textCountJoint";
            this.toolTipWeld.SetToolTip(this.textCountJoint, resources.GetString("textCountJoint.ToolTip"));
            this.textCountJoint.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textCategory
            // 
            resources.ApplyResources(this.textCategory, "textCategory");
            this.textCategory.Name = "textCategory";
            this.toolTipWeld.SetToolTip(this.textCategory, resources.GetString("textCategory.ToolTip"));
            this.textCategory.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textGostNameExternal
            // 
            this.textGostNameExternal.FormattingEnabled = true;
            resources.ApplyResources(this.textGostNameExternal, "textGostNameExternal");
            this.textGostNameExternal.Name = "textGostNameExternal";
            this.textGostNameExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointDesignationExternal
            // 
            resources.ApplyResources(this.textJointDesignationExternal, "textJointDesignationExternal");
            this.textJointDesignationExternal.Name = "textJointDesignationExternal";
            this.textJointDesignationExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointMethodExternal
            // 
            resources.ApplyResources(this.textJointMethodExternal, "textJointMethodExternal");
            this.textJointMethodExternal.Name = "textJointMethodExternal";
            this.textJointMethodExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textCatetLenghtExternal
            // 
            resources.ApplyResources(this.textCatetLenghtExternal, "textCatetLenghtExternal");
            this.textCatetLenghtExternal.Name = "textCatetLenghtExternal";
            this.textCatetLenghtExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointLenghtExternal
            // 
            resources.ApplyResources(this.textJointLenghtExternal, "textJointLenghtExternal");
            this.textJointLenghtExternal.Name = "textJointLenghtExternal";
            this.textJointLenghtExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // labelLineCommon
            // 
            this.labelLineCommon.BackColor = System.Drawing.Color.Black;
            this.labelLineCommon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.labelLineCommon, "labelLineCommon");
            this.labelLineCommon.Name = "labelLineCommon";
            // 
            // textBoxTechRequirements
            // 
            resources.ApplyResources(this.textBoxTechRequirements, "textBoxTechRequirements");
            this.textBoxTechRequirements.Name = "textBoxTechRequirements";
            this.toolTipWeld.SetToolTip(this.textBoxTechRequirements, resources.GetString("textBoxTechRequirements.ToolTip"));
            // 
            // buttonJointKindExternal
            // 
            resources.ApplyResources(this.buttonJointKindExternal, "buttonJointKindExternal");
            this.buttonJointKindExternal.Name = "buttonJointKindExternal";
            this.buttonJointKindExternal.UseVisualStyleBackColor = true;
            this.buttonJointKindExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            this.buttonJointKindExternal.Click += new System.EventHandler(this.JointKindButton_Click);
            // 
            // textJointStepExternal
            // 
            resources.ApplyResources(this.textJointStepExternal, "textJointStepExternal");
            this.textJointStepExternal.Name = "textJointStepExternal";
            this.textJointStepExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // buttonSubsidiarySignExternal
            // 
            resources.ApplyResources(this.buttonSubsidiarySignExternal, "buttonSubsidiarySignExternal");
            this.buttonSubsidiarySignExternal.Name = "buttonSubsidiarySignExternal";
            this.buttonSubsidiarySignExternal.UseVisualStyleBackColor = true;
            this.buttonSubsidiarySignExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            this.buttonSubsidiarySignExternal.Click += new System.EventHandler(this.SubsidiarySignButton_Click);
            // 
            // buttonSubsidiarySignInternal
            // 
            resources.ApplyResources(this.buttonSubsidiarySignInternal, "buttonSubsidiarySignInternal");
            this.buttonSubsidiarySignInternal.Name = "buttonSubsidiarySignInternal";
            this.buttonSubsidiarySignInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            this.buttonSubsidiarySignInternal.Click += new System.EventHandler(this.SubsidiarySignButton_Click);
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // labelLineBottom
            // 
            resources.ApplyResources(this.labelLineBottom, "labelLineBottom");
            this.labelLineBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLineBottom.MaximumSize = new System.Drawing.Size(0, 3);
            this.labelLineBottom.MinimumSize = new System.Drawing.Size(100, 3);
            this.labelLineBottom.Name = "labelLineBottom";
            // 
            // MenuJointKind
            // 
            resources.ApplyResources(this.MenuJointKind, "MenuJointKind");
            this.MenuJointKind.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolSizeNone,
            this.toolSizeIntermittent,
            this.toolSizeZigzag});
            this.MenuJointKind.Name = "contextMenuSizeType";
            this.MenuJointKind.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.MenuJointKind.ShowImageMargin = false;
            this.MenuJointKind.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuJointKind_ItemClicked);
            // 
            // toolSizeNone
            // 
            this.toolSizeNone.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolSizeNone, "toolSizeNone");
            this.toolSizeNone.MergeIndex = 0;
            this.toolSizeNone.Name = "toolSizeNone";
            // 
            // toolSizeIntermittent
            // 
            this.toolSizeIntermittent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolSizeIntermittent, "toolSizeIntermittent");
            this.toolSizeIntermittent.MergeIndex = 1;
            this.toolSizeIntermittent.Name = "toolSizeIntermittent";
            // 
            // toolSizeZigzag
            // 
            this.toolSizeZigzag.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolSizeZigzag, "toolSizeZigzag");
            this.toolSizeZigzag.MergeIndex = 2;
            this.toolSizeZigzag.Name = "toolSizeZigzag";
            // 
            // MenuSubsidiarySign
            // 
            resources.ApplyResources(this.MenuSubsidiarySign, "MenuSubsidiarySign");
            this.MenuSubsidiarySign.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolAddSignNone,
            this.toolRequiredDissection,
            this.toolNoClosedContour,
            this.toolSmoothTransition});
            this.MenuSubsidiarySign.Name = "contextMenuAddSign";
            this.MenuSubsidiarySign.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.MenuSubsidiarySign.ShowImageMargin = false;
            this.MenuSubsidiarySign.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuSubsidiarySign_ItemClicked);
            // 
            // toolAddSignNone
            // 
            resources.ApplyResources(this.toolAddSignNone, "toolAddSignNone");
            this.toolAddSignNone.Name = "toolAddSignNone";
            // 
            // toolRequiredDissection
            // 
            resources.ApplyResources(this.toolRequiredDissection, "toolRequiredDissection");
            this.toolRequiredDissection.Name = "toolRequiredDissection";
            // 
            // toolNoClosedContour
            // 
            resources.ApplyResources(this.toolNoClosedContour, "toolNoClosedContour");
            this.toolNoClosedContour.Name = "toolNoClosedContour";
            // 
            // toolSmoothTransition
            // 
            resources.ApplyResources(this.toolSmoothTransition, "toolSmoothTransition");
            this.toolSmoothTransition.Name = "toolSmoothTransition";
            // 
            // MenuSubsidiarySignInternal
            // 
            resources.ApplyResources(this.MenuSubsidiarySignInternal, "MenuSubsidiarySignInternal");
            this.MenuSubsidiarySignInternal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolAddSignNoneReverse,
            this.toolRequiredDissectionReverse,
            this.toolNoClosedContourReverse,
            this.toolSmoothTransitionReverse});
            this.MenuSubsidiarySignInternal.Name = "contextMenuAddSign";
            this.MenuSubsidiarySignInternal.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.MenuSubsidiarySignInternal.ShowImageMargin = false;
            this.MenuSubsidiarySignInternal.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuSubsidiarySign_ItemClicked);
            // 
            // toolAddSignNoneReverse
            // 
            resources.ApplyResources(this.toolAddSignNoneReverse, "toolAddSignNoneReverse");
            this.toolAddSignNoneReverse.Name = "toolAddSignNoneReverse";
            // 
            // toolRequiredDissectionReverse
            // 
            resources.ApplyResources(this.toolRequiredDissectionReverse, "toolRequiredDissectionReverse");
            this.toolRequiredDissectionReverse.Name = "toolRequiredDissectionReverse";
            // 
            // toolNoClosedContourReverse
            // 
            resources.ApplyResources(this.toolNoClosedContourReverse, "toolNoClosedContourReverse");
            this.toolNoClosedContourReverse.Name = "toolNoClosedContourReverse";
            // 
            // toolSmoothTransitionReverse
            // 
            resources.ApplyResources(this.toolSmoothTransitionReverse, "toolSmoothTransitionReverse");
            this.toolSmoothTransitionReverse.Name = "toolSmoothTransitionReverse";
            // 
            // toolTipWeld
            // 
            this.toolTipWeld.AutomaticDelay = 300;
            this.toolTipWeld.IsBalloon = true;
            this.toolTipWeld.ShowAlways = true;
            // 
            // buttonArrowType
            // 
            this.buttonArrowType.Image = global::Telrarex.Properties.Resources.Line;
            resources.ApplyResources(this.buttonArrowType, "buttonArrowType");
            this.buttonArrowType.Name = "buttonArrowType";
            this.toolTipWeld.SetToolTip(this.buttonArrowType, resources.GetString("buttonArrowType.ToolTip"));
            this.buttonArrowType.UseVisualStyleBackColor = true;
            this.buttonArrowType.Click += new System.EventHandler(this.buttonArrowType_Click);
            // 
            // buttonSides
            // 
            resources.ApplyResources(this.buttonSides, "buttonSides");
            this.buttonSides.Name = "buttonSides";
            this.toolTipWeld.SetToolTip(this.buttonSides, resources.GetString("buttonSides.ToolTip"));
            this.buttonSides.UseVisualStyleBackColor = true;
            this.buttonSides.Click += new System.EventHandler(this.checkBoxSides_Click);
            // 
            // MenuJointType
            // 
            this.MenuJointType.ImageScalingSize = new System.Drawing.Size(36, 36);
            this.MenuJointType.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Welding,
            this.Soldering,
            this.Gluing,
            this.Stitching,
            this.BracketsOverlap,
            this.BracketsCorner});
            this.MenuJointType.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.MenuJointType.Name = "contextMenuJointType";
            this.MenuJointType.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            resources.ApplyResources(this.MenuJointType, "MenuJointType");
            this.toolTipWeld.SetToolTip(this.MenuJointType, resources.GetString("MenuJointType.ToolTip"));
            this.MenuJointType.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuJointType_ItemClicked);
            // 
            // Welding
            // 
            this.Welding.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Welding, "Welding");
            this.Welding.Name = "Welding";
            // 
            // Soldering
            // 
            this.Soldering.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Soldering, "Soldering");
            this.Soldering.Name = "Soldering";
            // 
            // Gluing
            // 
            this.Gluing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Gluing, "Gluing");
            this.Gluing.Name = "Gluing";
            // 
            // Stitching
            // 
            this.Stitching.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Stitching, "Stitching");
            this.Stitching.Name = "Stitching";
            // 
            // BracketsOverlap
            // 
            this.BracketsOverlap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.BracketsOverlap, "BracketsOverlap");
            this.BracketsOverlap.Name = "BracketsOverlap";
            // 
            // BracketsCorner
            // 
            this.BracketsCorner.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.BracketsCorner, "BracketsCorner");
            this.BracketsCorner.Name = "BracketsCorner";
            // 
            // MenuRoughness
            // 
            this.MenuRoughness.ImageScalingSize = new System.Drawing.Size(36, 36);
            this.MenuRoughness.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TreatmentIsNotSet,
            this.RemovalOfALayer,
            this.NoRemovalOfALayer,
            this.None});
            this.MenuRoughness.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.MenuRoughness.Name = "contextMenuJointType";
            this.MenuRoughness.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            resources.ApplyResources(this.MenuRoughness, "MenuRoughness");
            this.toolTipWeld.SetToolTip(this.MenuRoughness, resources.GetString("MenuRoughness.ToolTip"));
            this.MenuRoughness.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuRoughness_ItemClicked);
            // 
            // TreatmentIsNotSet
            // 
            this.TreatmentIsNotSet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TreatmentIsNotSet, "TreatmentIsNotSet");
            this.TreatmentIsNotSet.Name = "TreatmentIsNotSet";
            // 
            // RemovalOfALayer
            // 
            this.RemovalOfALayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.RemovalOfALayer, "RemovalOfALayer");
            this.RemovalOfALayer.Name = "RemovalOfALayer";
            // 
            // NoRemovalOfALayer
            // 
            this.NoRemovalOfALayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.NoRemovalOfALayer, "NoRemovalOfALayer");
            this.NoRemovalOfALayer.Name = "NoRemovalOfALayer";
            // 
            // None
            // 
            this.None.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.None, "None");
            this.None.Name = "None";
            // 
            // textJointDesignationInternal
            // 
            resources.ApplyResources(this.textJointDesignationInternal, "textJointDesignationInternal");
            this.textJointDesignationInternal.Name = "textJointDesignationInternal";
            this.textJointDesignationInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointMethodInternal
            // 
            resources.ApplyResources(this.textJointMethodInternal, "textJointMethodInternal");
            this.textJointMethodInternal.Name = "textJointMethodInternal";
            this.textJointMethodInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textCatetLenghtInternal
            // 
            resources.ApplyResources(this.textCatetLenghtInternal, "textCatetLenghtInternal");
            this.textCatetLenghtInternal.Name = "textCatetLenghtInternal";
            this.textCatetLenghtInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointLenghtInternal
            // 
            resources.ApplyResources(this.textJointLenghtInternal, "textJointLenghtInternal");
            this.textJointLenghtInternal.Name = "textJointLenghtInternal";
            this.textJointLenghtInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textJointStepInternal
            // 
            resources.ApplyResources(this.textJointStepInternal, "textJointStepInternal");
            this.textJointStepInternal.Name = "textJointStepInternal";
            this.textJointStepInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // buttonJointKindInternal
            // 
            resources.ApplyResources(this.buttonJointKindInternal, "buttonJointKindInternal");
            this.buttonJointKindInternal.Name = "buttonJointKindInternal";
            this.buttonJointKindInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            this.buttonJointKindInternal.Click += new System.EventHandler(this.JointKindButton_Click);
            // 
            // textRoughnessTextInternal
            // 
            resources.ApplyResources(this.textRoughnessTextInternal, "textRoughnessTextInternal");
            this.textRoughnessTextInternal.Name = "textRoughnessTextInternal";
            this.textRoughnessTextInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // textRoughnessTextExternal
            // 
            resources.ApplyResources(this.textRoughnessTextExternal, "textRoughnessTextExternal");
            this.textRoughnessTextExternal.Name = "textRoughnessTextExternal";
            this.textRoughnessTextExternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // buttonRoughnessTypeExternal
            // 
            resources.ApplyResources(this.buttonRoughnessTypeExternal, "buttonRoughnessTypeExternal");
            this.buttonRoughnessTypeExternal.Name = "buttonRoughnessTypeExternal";
            this.buttonRoughnessTypeExternal.UseVisualStyleBackColor = true;
            this.buttonRoughnessTypeExternal.Click += new System.EventHandler(this.buttonRoughnessTypeExternal_Click);
            // 
            // buttonRoughnessTypeInternal
            // 
            resources.ApplyResources(this.buttonRoughnessTypeInternal, "buttonRoughnessTypeInternal");
            this.buttonRoughnessTypeInternal.Name = "buttonRoughnessTypeInternal";
            this.buttonRoughnessTypeInternal.Click += new System.EventHandler(this.buttonRoughnessTypeExternal_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // MenuArrowType
            // 
            this.MenuArrowType.ImageScalingSize = new System.Drawing.Size(36, 36);
            this.MenuArrowType.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.MenuArrowType.Name = "contextMenuArrowType";
            this.MenuArrowType.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.MenuArrowType.ShowItemToolTips = false;
            resources.ApplyResources(this.MenuArrowType, "MenuArrowType");
            this.MenuArrowType.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuArrowType_ItemClicked);
            // 
            // textGostNameInternal
            // 
            this.textGostNameInternal.FormattingEnabled = true;
            resources.ApplyResources(this.textGostNameInternal, "textGostNameInternal");
            this.textGostNameInternal.Name = "textGostNameInternal";
            this.textGostNameInternal.DockChanged += new System.EventHandler(this.textFieldsDockChanged);
            // 
            // labelSide
            // 
            resources.ApplyResources(this.labelSide, "labelSide");
            this.labelSide.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelSide.Name = "labelSide";
            // 
            // labelGOST
            // 
            resources.ApplyResources(this.labelGOST, "labelGOST");
            this.labelGOST.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelGOST.Name = "labelGOST";
            // 
            // panelExternalCommon
            // 
            this.panelExternalCommon.Controls.Add(this.textGostNameExternal);
            resources.ApplyResources(this.panelExternalCommon, "panelExternalCommon");
            this.panelExternalCommon.Name = "panelExternalCommon";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label6.MaximumSize = new System.Drawing.Size(2, 4);
            this.label6.MinimumSize = new System.Drawing.Size(10, 4);
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Black;
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label5.MaximumSize = new System.Drawing.Size(2, 4);
            this.label5.MinimumSize = new System.Drawing.Size(10, 4);
            this.label5.Name = "label5";
            // 
            // CatetImageExternal
            // 
            this.CatetImageExternal.Image = global::Telrarex.Properties.Resources.Catet32;
            resources.ApplyResources(this.CatetImageExternal, "CatetImageExternal");
            this.CatetImageExternal.Name = "CatetImageExternal";
            this.CatetImageExternal.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Black;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label4.MaximumSize = new System.Drawing.Size(2, 4);
            this.label4.MinimumSize = new System.Drawing.Size(10, 4);
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Black;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label2.MaximumSize = new System.Drawing.Size(2, 4);
            this.label2.MinimumSize = new System.Drawing.Size(10, 4);
            this.label2.Name = "label2";
            // 
            // panelInternalCommon
            // 
            this.panelInternalCommon.Controls.Add(this.textGostNameInternal);
            resources.ApplyResources(this.panelInternalCommon, "panelInternalCommon");
            this.panelInternalCommon.Name = "panelInternalCommon";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.BackColor = System.Drawing.Color.Black;
            this.label12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label12.MaximumSize = new System.Drawing.Size(2, 4);
            this.label12.MinimumSize = new System.Drawing.Size(10, 4);
            this.label12.Name = "label12";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.Color.Black;
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label7.MaximumSize = new System.Drawing.Size(2, 4);
            this.label7.MinimumSize = new System.Drawing.Size(10, 4);
            this.label7.Name = "label7";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.BackColor = System.Drawing.Color.Black;
            this.label10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label10.MaximumSize = new System.Drawing.Size(2, 4);
            this.label10.MinimumSize = new System.Drawing.Size(10, 4);
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.BackColor = System.Drawing.Color.Black;
            this.label11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label11.MaximumSize = new System.Drawing.Size(2, 4);
            this.label11.MinimumSize = new System.Drawing.Size(10, 4);
            this.label11.Name = "label11";
            // 
            // CatetImageInternal
            // 
            this.CatetImageInternal.Image = global::Telrarex.Properties.Resources.Catet32;
            resources.ApplyResources(this.CatetImageInternal, "CatetImageInternal");
            this.CatetImageInternal.Name = "CatetImageInternal";
            this.CatetImageInternal.TabStop = false;
            // 
            // buttonJointType
            // 
            this.buttonJointType.Image = global::Telrarex.Properties.Resources.Line;
            resources.ApplyResources(this.buttonJointType, "buttonJointType");
            this.buttonJointType.Name = "buttonJointType";
            this.buttonJointType.TabStop = false;
            this.buttonJointType.Click += new System.EventHandler(this.buttonJointType_Click_1);
            // 
            // panelExternalWeld
            // 
            this.panelExternalWeld.Controls.Add(this.label6);
            this.panelExternalWeld.Controls.Add(this.textJointStepExternal);
            this.panelExternalWeld.Controls.Add(this.label2);
            this.panelExternalWeld.Controls.Add(this.buttonJointKindExternal);
            this.panelExternalWeld.Controls.Add(this.label4);
            this.panelExternalWeld.Controls.Add(this.textJointLenghtExternal);
            this.panelExternalWeld.Controls.Add(this.CatetImageExternal);
            this.panelExternalWeld.Controls.Add(this.label5);
            this.panelExternalWeld.Controls.Add(this.textCatetLenghtExternal);
            this.panelExternalWeld.Controls.Add(this.textJointDesignationExternal);
            this.panelExternalWeld.Controls.Add(this.textJointMethodExternal);
            resources.ApplyResources(this.panelExternalWeld, "panelExternalWeld");
            this.panelExternalWeld.Name = "panelExternalWeld";
            // 
            // panelInternalWeld
            // 
            this.panelInternalWeld.Controls.Add(this.label12);
            this.panelInternalWeld.Controls.Add(this.textJointStepInternal);
            this.panelInternalWeld.Controls.Add(this.label7);
            this.panelInternalWeld.Controls.Add(this.textJointDesignationInternal);
            this.panelInternalWeld.Controls.Add(this.label10);
            this.panelInternalWeld.Controls.Add(this.textJointMethodInternal);
            this.panelInternalWeld.Controls.Add(this.label11);
            this.panelInternalWeld.Controls.Add(this.textCatetLenghtInternal);
            this.panelInternalWeld.Controls.Add(this.textJointLenghtInternal);
            this.panelInternalWeld.Controls.Add(this.CatetImageInternal);
            this.panelInternalWeld.Controls.Add(this.buttonJointKindInternal);
            resources.ApplyResources(this.panelInternalWeld, "panelInternalWeld");
            this.panelInternalWeld.Name = "panelInternalWeld";
            // 
            // labelLineWeld
            // 
            resources.ApplyResources(this.labelLineWeld, "labelLineWeld");
            this.labelLineWeld.BackColor = System.Drawing.Color.Black;
            this.labelLineWeld.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelLineWeld.Name = "labelLineWeld";
            // 
            // panelWeld
            // 
            this.panelWeld.Controls.Add(this.buttonSubsidiarySignInternal);
            this.panelWeld.Controls.Add(this.panelInternalWeld);
            this.panelWeld.Controls.Add(this.textRoughnessTextInternal);
            this.panelWeld.Controls.Add(this.buttonRoughnessTypeInternal);
            this.panelWeld.Controls.Add(this.buttonRoughnessTypeExternal);
            this.panelWeld.Controls.Add(this.textRoughnessTextExternal);
            this.panelWeld.Controls.Add(this.buttonSubsidiarySignExternal);
            this.panelWeld.Controls.Add(this.labelLineWeld);
            this.panelWeld.Controls.Add(this.textBoxTechRequirements);
            this.panelWeld.Controls.Add(this.panelExternalWeld);
            resources.ApplyResources(this.panelWeld, "panelWeld");
            this.panelWeld.Name = "panelWeld";
            // 
            // imageListArrowType
            // 
            this.imageListArrowType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListArrowType.ImageStream")));
            this.imageListArrowType.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListArrowType.Images.SetKeyName(0, "ArrowNone.png");
            this.imageListArrowType.Images.SetKeyName(1, "ArrowHalf.png");
            this.imageListArrowType.Images.SetKeyName(2, "ArrowDot.png");
            this.imageListArrowType.Images.SetKeyName(3, "ArrowNotch.png");
            this.imageListArrowType.Images.SetKeyName(4, "ArrowAngle.png");
            this.imageListArrowType.Images.SetKeyName(5, "ArrowClosedFill.png");
            this.imageListArrowType.Images.SetKeyName(6, "ArrowOpen.png");
            this.imageListArrowType.Images.SetKeyName(7, "ArrowClosed.png");
            // 
            // imageListJointType
            // 
            this.imageListJointType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListJointType.ImageStream")));
            this.imageListJointType.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListJointType.Images.SetKeyName(0, "LineWeld.png");
            this.imageListJointType.Images.SetKeyName(1, "LineSolder.png");
            this.imageListJointType.Images.SetKeyName(2, "LineGlue.png");
            this.imageListJointType.Images.SetKeyName(3, "LineStitch.png");
            this.imageListJointType.Images.SetKeyName(4, "LineBracketsOverlap.png");
            this.imageListJointType.Images.SetKeyName(5, "LineBracketsCorner.png");
            // 
            // imageListRoughness
            // 
            this.imageListRoughness.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRoughness.ImageStream")));
            this.imageListRoughness.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListRoughness.Images.SetKeyName(0, "RoughnessSimple.png");
            this.imageListRoughness.Images.SetKeyName(1, "RoughnessDeleteLayer.png");
            this.imageListRoughness.Images.SetKeyName(2, "RoughnessSaveLayer.png");
            // 
            // DeadJointForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelWeld);
            this.Controls.Add(this.buttonJointType);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonArrowType);
            this.Controls.Add(this.labelRequirements);
            this.Controls.Add(this.labelLineBottom);
            this.Controls.Add(this.panelExternalCommon);
            this.Controls.Add(this.panelInternalCommon);
            this.Controls.Add(this.labelSide);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.labelParameters);
            this.Controls.Add(this.labelLineCommon);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelEdition);
            this.Controls.Add(this.labelGOST);
            this.Controls.Add(this.labelRequirementsLine);
            this.Controls.Add(this.buttonSides);
            this.Controls.Add(this.labelParametersLine);
            this.Controls.Add(this.textCategory);
            this.Controls.Add(this.buttonCirculation);
            this.Controls.Add(this.buttonAssemblyJoint);
            this.Controls.Add(this.textIndexJoint);
            this.Controls.Add(this.textCountJoint);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DeadJointForm";
            this.Load += new System.EventHandler(this.DeadJointForm_Load);
            this.MenuJointKind.ResumeLayout(false);
            this.MenuSubsidiarySign.ResumeLayout(false);
            this.MenuSubsidiarySignInternal.ResumeLayout(false);
            this.MenuJointType.ResumeLayout(false);
            this.MenuRoughness.ResumeLayout(false);
            this.panelExternalCommon.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CatetImageExternal)).EndInit();
            this.panelInternalCommon.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CatetImageInternal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonJointType)).EndInit();
            this.panelExternalWeld.ResumeLayout(false);
            this.panelExternalWeld.PerformLayout();
            this.panelInternalWeld.ResumeLayout(false);
            this.panelInternalWeld.PerformLayout();
            this.panelWeld.ResumeLayout(false);
            this.panelWeld.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelEdition;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelParameters;
        private System.Windows.Forms.CheckBox buttonAssemblyJoint;
        private System.Windows.Forms.CheckBox buttonCirculation;
        private System.Windows.Forms.Label labelRequirements;
        private System.Windows.Forms.Label labelRequirementsLine;
        private System.Windows.Forms.Label labelParametersLine;
        private System.Windows.Forms.TextBox textIndexJoint;
        private System.Windows.Forms.TextBox textCountJoint;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textCategory;
        private System.Windows.Forms.ComboBox textGostNameExternal;
        private System.Windows.Forms.TextBox textJointDesignationExternal;
        private System.Windows.Forms.TextBox textJointMethodExternal;
        private System.Windows.Forms.TextBox textCatetLenghtExternal;
        private System.Windows.Forms.TextBox textJointLenghtExternal;
        private System.Windows.Forms.Label labelLineCommon;
        private System.Windows.Forms.TextBox textBoxTechRequirements;
        private System.Windows.Forms.Button buttonJointKindExternal;
        private System.Windows.Forms.TextBox textJointStepExternal;
        private System.Windows.Forms.Button buttonSubsidiarySignExternal;
        private System.Windows.Forms.Button buttonSubsidiarySignInternal;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Label labelLineBottom;
        private System.Windows.Forms.ContextMenuStrip MenuJointKind;
        private System.Windows.Forms.ToolStripMenuItem toolSizeNone;
        private System.Windows.Forms.ToolStripMenuItem toolSizeIntermittent;
        private System.Windows.Forms.ToolStripMenuItem toolSizeZigzag;
        private System.Windows.Forms.ContextMenuStrip MenuSubsidiarySign;
        private System.Windows.Forms.ToolStripMenuItem toolAddSignNone;
        private System.Windows.Forms.ToolStripMenuItem toolRequiredDissection;
        private System.Windows.Forms.ToolStripMenuItem toolNoClosedContour;
        private System.Windows.Forms.ToolStripMenuItem toolSmoothTransition;
        private System.Windows.Forms.ContextMenuStrip MenuSubsidiarySignInternal;
        private System.Windows.Forms.ToolStripMenuItem toolAddSignNoneReverse;
        private System.Windows.Forms.ToolStripMenuItem toolRequiredDissectionReverse;
        private System.Windows.Forms.ToolStripMenuItem toolNoClosedContourReverse;
        private System.Windows.Forms.ToolStripMenuItem toolSmoothTransitionReverse;
        private System.Windows.Forms.ToolTip toolTipWeld;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button buttonArrowType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ContextMenuStrip MenuArrowType;
        private System.Windows.Forms.ImageList imageListArrowType;
        private System.Windows.Forms.ComboBox textGostNameInternal;
        private System.Windows.Forms.TextBox textJointDesignationInternal;
        private System.Windows.Forms.TextBox textJointMethodInternal;
        private System.Windows.Forms.TextBox textCatetLenghtInternal;
        private System.Windows.Forms.TextBox textJointLenghtInternal;
        private System.Windows.Forms.TextBox textJointStepInternal;
        private System.Windows.Forms.Button buttonJointKindInternal;
        private System.Windows.Forms.CheckBox buttonSides;
        private System.Windows.Forms.TextBox textRoughnessTextInternal;
        private System.Windows.Forms.TextBox textRoughnessTextExternal;
        private System.Windows.Forms.Label labelSide;
        private System.Windows.Forms.Label labelGOST;
        private System.Windows.Forms.ContextMenuStrip MenuJointType;
        private System.Windows.Forms.ImageList imageListJointType;
        private System.Windows.Forms.Button buttonRoughnessTypeExternal;
        private System.Windows.Forms.Button buttonRoughnessTypeInternal;
        private System.Windows.Forms.ToolStripMenuItem Welding;
        private System.Windows.Forms.ToolStripMenuItem Soldering;
        private System.Windows.Forms.ToolStripMenuItem Gluing;
        private System.Windows.Forms.ToolStripMenuItem Stitching;
        private System.Windows.Forms.ToolStripMenuItem BracketsOverlap;
        private System.Windows.Forms.ToolStripMenuItem BracketsCorner;
        private System.Windows.Forms.ImageList imageListRoughness;
        private System.Windows.Forms.ContextMenuStrip MenuRoughness;
        private System.Windows.Forms.ToolStripMenuItem TreatmentIsNotSet;
        private System.Windows.Forms.ToolStripMenuItem RemovalOfALayer;
        private System.Windows.Forms.ToolStripMenuItem NoRemovalOfALayer;
        private System.Windows.Forms.Panel panelExternalCommon;
        private System.Windows.Forms.Panel panelInternalCommon;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.PictureBox CatetImageExternal;
        private System.Windows.Forms.PictureBox CatetImageInternal;
        private System.Windows.Forms.ToolStripMenuItem None;
        private System.Windows.Forms.PictureBox buttonJointType;
        private System.Windows.Forms.Panel panelExternalWeld;
        private System.Windows.Forms.Panel panelInternalWeld;
        private System.Windows.Forms.Label labelLineWeld;
        private System.Windows.Forms.Panel panelWeld;
    }
}
