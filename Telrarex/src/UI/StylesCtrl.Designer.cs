namespace Telrarex.UI
{
  partial class StylesCtrl
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StylesCtrl));
      this.splitContainerChild = new System.Windows.Forms.SplitContainer();
      this.pictureBoxRight = new System.Windows.Forms.PictureBox();
      this.splitContainerMain = new System.Windows.Forms.SplitContainer();
      this.splitContainerMainLeft = new System.Windows.Forms.SplitContainer();
      this.splitContainerMainLeftTree = new System.Windows.Forms.SplitContainer();
      this.treeView = new System.Windows.Forms.TreeView();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addToUserProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
      this.setDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
      this.showMainMenuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showStatusBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.panel_Tools = new System.Windows.Forms.Panel();
      this.toolStrip_Tree = new System.Windows.Forms.ToolStrip();
      this.toolStripButton_Search = new System.Windows.Forms.ToolStripButton();
      this.toolStripTextBox_Search = new System.Windows.Forms.ToolStripTextBox();
      this.toolStripButton_StandardOnly = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_ShowUserStyles = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_ShowDrawingStyles = new System.Windows.Forms.ToolStripButton();
      this.pictureBoxLeft = new System.Windows.Forms.PictureBox();
      this.splitContainerMainLeftProperty = new System.Windows.Forms.SplitContainer();
      this.pictureBoxCenter = new System.Windows.Forms.PictureBox();
      this.toolStrip_Common = new System.Windows.Forms.ToolStrip();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton_New = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_Delete = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_ToProfile = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton_Import = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_Export = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton_FullTree = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_TreeWithoutGroups = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton_FlatList = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton_ShowExample = new System.Windows.Forms.ToolStripDropDownButton();
      this.leftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.centerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.offToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton_Help = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButtonMask = new System.Windows.Forms.ToolStripButton();
      this.contextMenuStrip_Debug = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.initDemoModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.updateTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearNonpredefinedStylesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.saveUserProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.loadUserProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
      this.realModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.demoModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.menuStrip = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.newStyleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteStyleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.saveStyleToUserProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
      this.importStylesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportStylesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.statusBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
      this.fullTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.treeWithoutGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.flatListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.propertyCtrl = new PropertyCtrl();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerChild)).BeginInit();
      this.splitContainerChild.Panel1.SuspendLayout();
      this.splitContainerChild.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
      this.splitContainerMain.Panel1.SuspendLayout();
      this.splitContainerMain.Panel2.SuspendLayout();
      this.splitContainerMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeft)).BeginInit();
      this.splitContainerMainLeft.Panel1.SuspendLayout();
      this.splitContainerMainLeft.Panel2.SuspendLayout();
      this.splitContainerMainLeft.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeftTree)).BeginInit();
      this.splitContainerMainLeftTree.Panel1.SuspendLayout();
      this.splitContainerMainLeftTree.Panel2.SuspendLayout();
      this.splitContainerMainLeftTree.SuspendLayout();
      this.contextMenuStrip.SuspendLayout();
      this.panel_Tools.SuspendLayout();
      this.toolStrip_Tree.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeftProperty)).BeginInit();
      this.splitContainerMainLeftProperty.Panel1.SuspendLayout();
      this.splitContainerMainLeftProperty.Panel2.SuspendLayout();
      this.splitContainerMainLeftProperty.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCenter)).BeginInit();
      this.toolStrip_Common.SuspendLayout();
      this.contextMenuStrip_Debug.SuspendLayout();
      this.menuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainerChild
      // 
      resources.ApplyResources(this.splitContainerChild, "splitContainerChild");
      this.splitContainerChild.Name = "splitContainerChild";
      // 
      // splitContainerChild.Panel1
      // 
      this.splitContainerChild.Panel1.Controls.Add(this.pictureBoxRight);
      // 
      // splitContainerChild.Panel2
      // 
      this.splitContainerChild.Panel2.BackColor = System.Drawing.SystemColors.ControlLight;
      resources.ApplyResources(this.splitContainerChild.Panel2, "splitContainerChild.Panel2");
      this.splitContainerChild.Panel2Collapsed = true;
      // 
      // pictureBoxRight
      // 
      resources.ApplyResources(this.pictureBoxRight, "pictureBoxRight");
      this.pictureBoxRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxRight.Name = "pictureBoxRight";
      this.pictureBoxRight.TabStop = false;
      // 
      // splitContainerMain
      // 
      resources.ApplyResources(this.splitContainerMain, "splitContainerMain");
      this.splitContainerMain.Name = "splitContainerMain";
      // 
      // splitContainerMain.Panel1
      // 
      this.splitContainerMain.Panel1.Controls.Add(this.splitContainerMainLeft);
      // 
      // splitContainerMain.Panel2
      // 
      this.splitContainerMain.Panel2.Controls.Add(this.splitContainerChild);
      // 
      // splitContainerMainLeft
      // 
      resources.ApplyResources(this.splitContainerMainLeft, "splitContainerMainLeft");
      this.splitContainerMainLeft.Name = "splitContainerMainLeft";
      // 
      // splitContainerMainLeft.Panel1
      // 
      this.splitContainerMainLeft.Panel1.Controls.Add(this.splitContainerMainLeftTree);
      // 
      // splitContainerMainLeft.Panel2
      // 
      this.splitContainerMainLeft.Panel2.Controls.Add(this.splitContainerMainLeftProperty);
      // 
      // splitContainerMainLeftTree
      // 
      resources.ApplyResources(this.splitContainerMainLeftTree, "splitContainerMainLeftTree");
      this.splitContainerMainLeftTree.Name = "splitContainerMainLeftTree";
      // 
      // splitContainerMainLeftTree.Panel1
      // 
      this.splitContainerMainLeftTree.Panel1.Controls.Add(this.treeView);
      this.splitContainerMainLeftTree.Panel1.Controls.Add(this.panel_Tools);
      // 
      // splitContainerMainLeftTree.Panel2
      // 
      this.splitContainerMainLeftTree.Panel2.Controls.Add(this.pictureBoxLeft);
      // 
      // treeView
      // 
      this.treeView.ContextMenuStrip = this.contextMenuStrip;
      resources.ApplyResources(this.treeView, "treeView");
      this.treeView.HideSelection = false;
      this.treeView.ItemHeight = 18;
      this.treeView.Name = "treeView";
      this.treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
      this.treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterExpand);
      this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
      this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.addToUserProfileToolStripMenuItem,
            this.toolStripMenuItem8,
            this.setDefaultToolStripMenuItem,
            this.toolStripMenuItem1,
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripMenuItem6,
            this.showMainMenuToolStripMenuItem,
            this.showStatusBarToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
      // 
      // newToolStripMenuItem
      // 
      this.newToolStripMenuItem.Image = global::Telrarex.Properties.Resources.NewStyle;
      resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
      this.newToolStripMenuItem.Name = "newToolStripMenuItem";
      this.newToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_New_Click);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Image = global::Telrarex.Properties.Resources.DeleteStyle;
      resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      this.deleteToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Delete_Click);
      // 
      // addToUserProfileToolStripMenuItem
      // 
      this.addToUserProfileToolStripMenuItem.Image = global::Telrarex.Properties.Resources.SaveStyle;
      resources.ApplyResources(this.addToUserProfileToolStripMenuItem, "addToUserProfileToolStripMenuItem");
      this.addToUserProfileToolStripMenuItem.Name = "addToUserProfileToolStripMenuItem";
      this.addToUserProfileToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_ToProfile_Click);
      // 
      // toolStripMenuItem8
      // 
      this.toolStripMenuItem8.Name = "toolStripMenuItem8";
      resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
      // 
      // setDefaultToolStripMenuItem
      // 
      this.setDefaultToolStripMenuItem.Name = "setDefaultToolStripMenuItem";
      resources.ApplyResources(this.setDefaultToolStripMenuItem, "setDefaultToolStripMenuItem");
      this.setDefaultToolStripMenuItem.Click += new System.EventHandler(this.setDefaultToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // importToolStripMenuItem
      // 
      this.importToolStripMenuItem.Image = global::Telrarex.Properties.Resources.ImportFile;
      resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
      this.importToolStripMenuItem.Name = "importToolStripMenuItem";
      this.importToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Import_Click);
      // 
      // exportToolStripMenuItem
      // 
      this.exportToolStripMenuItem.Image = global::Telrarex.Properties.Resources.ExportFile;
      resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
      this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
      this.exportToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Export_Click);
      // 
      // toolStripMenuItem6
      // 
      this.toolStripMenuItem6.Name = "toolStripMenuItem6";
      resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
      // 
      // showMainMenuToolStripMenuItem
      // 
      this.showMainMenuToolStripMenuItem.Checked = true;
      this.showMainMenuToolStripMenuItem.CheckOnClick = true;
      this.showMainMenuToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.showMainMenuToolStripMenuItem.Name = "showMainMenuToolStripMenuItem";
      resources.ApplyResources(this.showMainMenuToolStripMenuItem, "showMainMenuToolStripMenuItem");
      this.showMainMenuToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showMainMenuToolStripMenuItem_CheckedChanged);
      // 
      // showStatusBarToolStripMenuItem
      // 
      this.showStatusBarToolStripMenuItem.Checked = true;
      this.showStatusBarToolStripMenuItem.CheckOnClick = true;
      this.showStatusBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.showStatusBarToolStripMenuItem.Name = "showStatusBarToolStripMenuItem";
      resources.ApplyResources(this.showStatusBarToolStripMenuItem, "showStatusBarToolStripMenuItem");
      this.showStatusBarToolStripMenuItem.Click += new System.EventHandler(this.showStatusBarToolStripMenuItem_Click);
      // 
      // panel_Tools
      // 
      this.panel_Tools.Controls.Add(this.toolStrip_Tree);
      resources.ApplyResources(this.panel_Tools, "panel_Tools");
      this.panel_Tools.Name = "panel_Tools";
      // 
      // toolStrip_Tree
      // 
      this.toolStrip_Tree.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip_Tree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Search,
            this.toolStripTextBox_Search,
            this.toolStripButton_StandardOnly,
            this.toolStripButton_ShowUserStyles,
            this.toolStripButton_ShowDrawingStyles});
      resources.ApplyResources(this.toolStrip_Tree, "toolStrip_Tree");
      this.toolStrip_Tree.Name = "toolStrip_Tree";
      this.toolStrip_Tree.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      // 
      // toolStripButton_Search
      // 
      this.toolStripButton_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton_Search, "toolStripButton_Search");
      this.toolStripButton_Search.Name = "toolStripButton_Search";
      // 
      // toolStripTextBox_Search
      // 
      this.toolStripTextBox_Search.Name = "toolStripTextBox_Search";
      resources.ApplyResources(this.toolStripTextBox_Search, "toolStripTextBox_Search");
      // 
      // toolStripButton_StandardOnly
      // 
      this.toolStripButton_StandardOnly.CheckOnClick = true;
      this.toolStripButton_StandardOnly.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton_StandardOnly, "toolStripButton_StandardOnly");
      this.toolStripButton_StandardOnly.Name = "toolStripButton_StandardOnly";
      this.toolStripButton_StandardOnly.Click += new System.EventHandler(this.toolStripButton_StandardOnly_Click);
      // 
      // toolStripButton_ShowUserStyles
      // 
      this.toolStripButton_ShowUserStyles.CheckOnClick = true;
      this.toolStripButton_ShowUserStyles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton_ShowUserStyles, "toolStripButton_ShowUserStyles");
      this.toolStripButton_ShowUserStyles.Name = "toolStripButton_ShowUserStyles";
      this.toolStripButton_ShowUserStyles.Click += new System.EventHandler(this.toolStripButton_ShowUserStyles_Click);
      // 
      // toolStripButton_ShowDrawingStyles
      // 
      this.toolStripButton_ShowDrawingStyles.CheckOnClick = true;
      this.toolStripButton_ShowDrawingStyles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton_ShowDrawingStyles, "toolStripButton_ShowDrawingStyles");
      this.toolStripButton_ShowDrawingStyles.Name = "toolStripButton_ShowDrawingStyles";
      this.toolStripButton_ShowDrawingStyles.Click += new System.EventHandler(this.toolStripButton_ShowDrawingStyles_Click);
      // 
      // pictureBoxLeft
      // 
      resources.ApplyResources(this.pictureBoxLeft, "pictureBoxLeft");
      this.pictureBoxLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxLeft.Name = "pictureBoxLeft";
      this.pictureBoxLeft.TabStop = false;
      // 
      // splitContainerMainLeftProperty
      // 
      resources.ApplyResources(this.splitContainerMainLeftProperty, "splitContainerMainLeftProperty");
      this.splitContainerMainLeftProperty.Name = "splitContainerMainLeftProperty";
      // 
      // splitContainerMainLeftProperty.Panel1
      // 
      this.splitContainerMainLeftProperty.Panel1.Controls.Add(this.propertyCtrl);
      // 
      // splitContainerMainLeftProperty.Panel2
      // 
      this.splitContainerMainLeftProperty.Panel2.Controls.Add(this.pictureBoxCenter);
      // 
      // pictureBoxCenter
      // 
      resources.ApplyResources(this.pictureBoxCenter, "pictureBoxCenter");
      this.pictureBoxCenter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxCenter.Name = "pictureBoxCenter";
      this.pictureBoxCenter.TabStop = false;
      // 
      // toolStrip_Common
      // 
      this.toolStrip_Common.ContextMenuStrip = this.contextMenuStrip;
      this.toolStrip_Common.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip_Common.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.toolStripButton_New,
            this.toolStripButton_Delete,
            this.toolStripButton_ToProfile,
            this.toolStripSeparator4,
            this.toolStripButton_Import,
            this.toolStripButton_Export,
            this.toolStripSeparator2,
            this.toolStripButton_FullTree,
            this.toolStripButton_TreeWithoutGroups,
            this.toolStripButton_FlatList,
            this.toolStripSeparator3,
            this.toolStripButton_ShowExample,
            this.toolStripSeparator5,
            this.toolStripButton_Help,
            this.toolStripSeparator6,
            this.toolStripButtonMask});
      resources.ApplyResources(this.toolStrip_Common, "toolStrip_Common");
      this.toolStrip_Common.Name = "toolStrip_Common";
      this.toolStrip_Common.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripButton_New
      // 
      this.toolStripButton_New.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_New.Image = global::Telrarex.Properties.Resources.NewStyle;
      resources.ApplyResources(this.toolStripButton_New, "toolStripButton_New");
      this.toolStripButton_New.Name = "toolStripButton_New";
      this.toolStripButton_New.Click += new System.EventHandler(this.toolStripButton_New_Click);
      // 
      // toolStripButton_Delete
      // 
      this.toolStripButton_Delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_Delete.Image = global::Telrarex.Properties.Resources.DeleteStyle;
      resources.ApplyResources(this.toolStripButton_Delete, "toolStripButton_Delete");
      this.toolStripButton_Delete.Name = "toolStripButton_Delete";
      this.toolStripButton_Delete.Click += new System.EventHandler(this.toolStripButton_Delete_Click);
      // 
      // toolStripButton_ToProfile
      // 
      this.toolStripButton_ToProfile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_ToProfile.Image = global::Telrarex.Properties.Resources.SaveStyle;
      resources.ApplyResources(this.toolStripButton_ToProfile, "toolStripButton_ToProfile");
      this.toolStripButton_ToProfile.Name = "toolStripButton_ToProfile";
      this.toolStripButton_ToProfile.Click += new System.EventHandler(this.toolStripButton_ToProfile_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      // 
      // toolStripButton_Import
      // 
      this.toolStripButton_Import.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_Import.Image = global::Telrarex.Properties.Resources.ImportFile;
      resources.ApplyResources(this.toolStripButton_Import, "toolStripButton_Import");
      this.toolStripButton_Import.Name = "toolStripButton_Import";
      this.toolStripButton_Import.Click += new System.EventHandler(this.toolStripButton_Import_Click);
      // 
      // toolStripButton_Export
      // 
      this.toolStripButton_Export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_Export.Image = global::Telrarex.Properties.Resources.ExportFile;
      resources.ApplyResources(this.toolStripButton_Export, "toolStripButton_Export");
      this.toolStripButton_Export.Name = "toolStripButton_Export";
      this.toolStripButton_Export.Click += new System.EventHandler(this.toolStripButton_Export_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // toolStripButton_FullTree
      // 
      this.toolStripButton_FullTree.CheckOnClick = true;
      this.toolStripButton_FullTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_FullTree.Image = global::Telrarex.Properties.Resources.TreeA1;
      resources.ApplyResources(this.toolStripButton_FullTree, "toolStripButton_FullTree");
      this.toolStripButton_FullTree.Name = "toolStripButton_FullTree";
      this.toolStripButton_FullTree.Click += new System.EventHandler(this.toolStripButton_FullTree_Click);
      // 
      // toolStripButton_TreeWithoutGroups
      // 
      this.toolStripButton_TreeWithoutGroups.Checked = true;
      this.toolStripButton_TreeWithoutGroups.CheckOnClick = true;
      this.toolStripButton_TreeWithoutGroups.CheckState = System.Windows.Forms.CheckState.Checked;
      this.toolStripButton_TreeWithoutGroups.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_TreeWithoutGroups.Image = global::Telrarex.Properties.Resources.TreeA2;
      resources.ApplyResources(this.toolStripButton_TreeWithoutGroups, "toolStripButton_TreeWithoutGroups");
      this.toolStripButton_TreeWithoutGroups.Name = "toolStripButton_TreeWithoutGroups";
      this.toolStripButton_TreeWithoutGroups.Click += new System.EventHandler(this.toolStripButton_TreeWithoutGroups_Click);
      // 
      // toolStripButton_FlatList
      // 
      this.toolStripButton_FlatList.CheckOnClick = true;
      this.toolStripButton_FlatList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_FlatList.Image = global::Telrarex.Properties.Resources.TreeAFlat;
      resources.ApplyResources(this.toolStripButton_FlatList, "toolStripButton_FlatList");
      this.toolStripButton_FlatList.Name = "toolStripButton_FlatList";
      this.toolStripButton_FlatList.Click += new System.EventHandler(this.toolStripButton_FlatList_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // toolStripButton_ShowExample
      // 
      this.toolStripButton_ShowExample.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_ShowExample.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftToolStripMenuItem,
            this.centerToolStripMenuItem,
            this.rightToolStripMenuItem,
            this.offToolStripMenuItem});
      resources.ApplyResources(this.toolStripButton_ShowExample, "toolStripButton_ShowExample");
      this.toolStripButton_ShowExample.Name = "toolStripButton_ShowExample";
      // 
      // leftToolStripMenuItem
      // 
      resources.ApplyResources(this.leftToolStripMenuItem, "leftToolStripMenuItem");
      this.leftToolStripMenuItem.Name = "leftToolStripMenuItem";
      this.leftToolStripMenuItem.Click += new System.EventHandler(this.leftToolStripMenuItem_Click);
      // 
      // centerToolStripMenuItem
      // 
      resources.ApplyResources(this.centerToolStripMenuItem, "centerToolStripMenuItem");
      this.centerToolStripMenuItem.Name = "centerToolStripMenuItem";
      this.centerToolStripMenuItem.Click += new System.EventHandler(this.centerToolStripMenuItem_Click);
      // 
      // rightToolStripMenuItem
      // 
      resources.ApplyResources(this.rightToolStripMenuItem, "rightToolStripMenuItem");
      this.rightToolStripMenuItem.Name = "rightToolStripMenuItem";
      this.rightToolStripMenuItem.Click += new System.EventHandler(this.rightToolStripMenuItem_Click);
      // 
      // offToolStripMenuItem
      // 
      this.offToolStripMenuItem.Name = "offToolStripMenuItem";
      resources.ApplyResources(this.offToolStripMenuItem, "offToolStripMenuItem");
      this.offToolStripMenuItem.Click += new System.EventHandler(this.offToolStripMenuItem_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // toolStripButton_Help
      // 
      this.toolStripButton_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_Help.Image = global::Telrarex.Properties.Resources.Help;
      resources.ApplyResources(this.toolStripButton_Help, "toolStripButton_Help");
      this.toolStripButton_Help.Name = "toolStripButton_Help";
      this.toolStripButton_Help.Click += new System.EventHandler(this.toolStripButton_Help_Click);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
      // 
      // toolStripButtonMask
      // 
      this.toolStripButtonMask.Checked = true;
      this.toolStripButtonMask.CheckState = System.Windows.Forms.CheckState.Checked;
      this.toolStripButtonMask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonMask, "toolStripButtonMask");
      this.toolStripButtonMask.Name = "toolStripButtonMask";
      this.toolStripButtonMask.Click += new System.EventHandler(this.toolStripButtonMask_Click);
      // 
      // contextMenuStrip_Debug
      // 
      this.contextMenuStrip_Debug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.initDemoModeToolStripMenuItem,
            this.updateTreeToolStripMenuItem,
            this.clearNonpredefinedStylesToolStripMenuItem,
            this.toolStripMenuItem2,
            this.saveUserProfileToolStripMenuItem,
            this.loadUserProfileToolStripMenuItem,
            this.toolStripMenuItem7,
            this.realModeToolStripMenuItem,
            this.demoModeToolStripMenuItem});
      this.contextMenuStrip_Debug.Name = "contextMenuStrip_Debug";
      resources.ApplyResources(this.contextMenuStrip_Debug, "contextMenuStrip_Debug");
      // 
      // initDemoModeToolStripMenuItem
      // 
      this.initDemoModeToolStripMenuItem.Name = "initDemoModeToolStripMenuItem";
      resources.ApplyResources(this.initDemoModeToolStripMenuItem, "initDemoModeToolStripMenuItem");
      // 
      // updateTreeToolStripMenuItem
      // 
      this.updateTreeToolStripMenuItem.Name = "updateTreeToolStripMenuItem";
      resources.ApplyResources(this.updateTreeToolStripMenuItem, "updateTreeToolStripMenuItem");
      // 
      // clearNonpredefinedStylesToolStripMenuItem
      // 
      this.clearNonpredefinedStylesToolStripMenuItem.Name = "clearNonpredefinedStylesToolStripMenuItem";
      resources.ApplyResources(this.clearNonpredefinedStylesToolStripMenuItem, "clearNonpredefinedStylesToolStripMenuItem");
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      // 
      // saveUserProfileToolStripMenuItem
      // 
      this.saveUserProfileToolStripMenuItem.Name = "saveUserProfileToolStripMenuItem";
      resources.ApplyResources(this.saveUserProfileToolStripMenuItem, "saveUserProfileToolStripMenuItem");
      // 
      // loadUserProfileToolStripMenuItem
      // 
      this.loadUserProfileToolStripMenuItem.Name = "loadUserProfileToolStripMenuItem";
      resources.ApplyResources(this.loadUserProfileToolStripMenuItem, "loadUserProfileToolStripMenuItem");
      // 
      // toolStripMenuItem7
      // 
      this.toolStripMenuItem7.Name = "toolStripMenuItem7";
      resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
      // 
      // realModeToolStripMenuItem
      // 
      this.realModeToolStripMenuItem.Name = "realModeToolStripMenuItem";
      resources.ApplyResources(this.realModeToolStripMenuItem, "realModeToolStripMenuItem");
      // 
      // demoModeToolStripMenuItem
      // 
      this.demoModeToolStripMenuItem.Name = "demoModeToolStripMenuItem";
      resources.ApplyResources(this.demoModeToolStripMenuItem, "demoModeToolStripMenuItem");
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Magenta;
      this.imageList.Images.SetKeyName(0, "FolderClosed");
      this.imageList.Images.SetKeyName(1, "FolderOpen");
      this.imageList.Images.SetKeyName(2, "TreeView");
      this.imageList.Images.SetKeyName(3, "Empty");
      // 
      // statusStrip
      // 
      resources.ApplyResources(this.statusStrip, "statusStrip");
      this.statusStrip.Name = "statusStrip";
      // 
      // menuStrip
      // 
      this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
      resources.ApplyResources(this.menuStrip, "menuStrip");
      this.menuStrip.Name = "menuStrip";
      this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newStyleToolStripMenuItem,
            this.deleteStyleToolStripMenuItem,
            this.saveStyleToUserProfileToolStripMenuItem,
            this.toolStripMenuItem3,
            this.importStylesToolStripMenuItem,
            this.exportStylesToolStripMenuItem,
            this.toolStripMenuItem4,
            this.exitToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
      // 
      // newStyleToolStripMenuItem
      // 
      this.newStyleToolStripMenuItem.Image = global::Telrarex.Properties.Resources.NewStyle;
      resources.ApplyResources(this.newStyleToolStripMenuItem, "newStyleToolStripMenuItem");
      this.newStyleToolStripMenuItem.Name = "newStyleToolStripMenuItem";
      this.newStyleToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_New_Click);
      // 
      // deleteStyleToolStripMenuItem
      // 
      this.deleteStyleToolStripMenuItem.Image = global::Telrarex.Properties.Resources.DeleteStyle;
      resources.ApplyResources(this.deleteStyleToolStripMenuItem, "deleteStyleToolStripMenuItem");
      this.deleteStyleToolStripMenuItem.Name = "deleteStyleToolStripMenuItem";
      this.deleteStyleToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Delete_Click);
      // 
      // saveStyleToUserProfileToolStripMenuItem
      // 
      this.saveStyleToUserProfileToolStripMenuItem.Image = global::Telrarex.Properties.Resources.SaveStyle;
      resources.ApplyResources(this.saveStyleToUserProfileToolStripMenuItem, "saveStyleToUserProfileToolStripMenuItem");
      this.saveStyleToUserProfileToolStripMenuItem.Name = "saveStyleToUserProfileToolStripMenuItem";
      this.saveStyleToUserProfileToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_ToProfile_Click);
      // 
      // toolStripMenuItem3
      // 
      this.toolStripMenuItem3.Name = "toolStripMenuItem3";
      resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
      // 
      // importStylesToolStripMenuItem
      // 
      this.importStylesToolStripMenuItem.Image = global::Telrarex.Properties.Resources.ImportFile;
      resources.ApplyResources(this.importStylesToolStripMenuItem, "importStylesToolStripMenuItem");
      this.importStylesToolStripMenuItem.Name = "importStylesToolStripMenuItem";
      this.importStylesToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Import_Click);
      // 
      // exportStylesToolStripMenuItem
      // 
      this.exportStylesToolStripMenuItem.Image = global::Telrarex.Properties.Resources.ExportFile;
      resources.ApplyResources(this.exportStylesToolStripMenuItem, "exportStylesToolStripMenuItem");
      this.exportStylesToolStripMenuItem.Name = "exportStylesToolStripMenuItem";
      this.exportStylesToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Export_Click);
      // 
      // toolStripMenuItem4
      // 
      this.toolStripMenuItem4.Name = "toolStripMenuItem4";
      resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // viewToolStripMenuItem
      // 
      this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuToolStripMenuItem,
            this.statusBarToolStripMenuItem,
            this.toolStripMenuItem5,
            this.fullTreeToolStripMenuItem,
            this.treeWithoutGroupsToolStripMenuItem,
            this.flatListToolStripMenuItem});
      this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
      resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
      // 
      // menuToolStripMenuItem
      // 
      this.menuToolStripMenuItem.Checked = true;
      this.menuToolStripMenuItem.CheckOnClick = true;
      this.menuToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.menuToolStripMenuItem.Name = "menuToolStripMenuItem";
      resources.ApplyResources(this.menuToolStripMenuItem, "menuToolStripMenuItem");
      this.menuToolStripMenuItem.CheckedChanged += new System.EventHandler(this.menuToolStripMenuItem_CheckedChanged);
      // 
      // statusBarToolStripMenuItem
      // 
      this.statusBarToolStripMenuItem.Checked = true;
      this.statusBarToolStripMenuItem.CheckOnClick = true;
      this.statusBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.statusBarToolStripMenuItem.Name = "statusBarToolStripMenuItem";
      resources.ApplyResources(this.statusBarToolStripMenuItem, "statusBarToolStripMenuItem");
      this.statusBarToolStripMenuItem.CheckedChanged += new System.EventHandler(this.statusBarToolStripMenuItem_CheckedChanged);
      // 
      // toolStripMenuItem5
      // 
      this.toolStripMenuItem5.Name = "toolStripMenuItem5";
      resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
      // 
      // fullTreeToolStripMenuItem
      // 
      this.fullTreeToolStripMenuItem.Image = global::Telrarex.Properties.Resources.TreeA1;
      resources.ApplyResources(this.fullTreeToolStripMenuItem, "fullTreeToolStripMenuItem");
      this.fullTreeToolStripMenuItem.Name = "fullTreeToolStripMenuItem";
      this.fullTreeToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_FullTree_Click);
      // 
      // treeWithoutGroupsToolStripMenuItem
      // 
      this.treeWithoutGroupsToolStripMenuItem.Checked = true;
      this.treeWithoutGroupsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.treeWithoutGroupsToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.treeWithoutGroupsToolStripMenuItem.Image = global::Telrarex.Properties.Resources.TreeA2;
      resources.ApplyResources(this.treeWithoutGroupsToolStripMenuItem, "treeWithoutGroupsToolStripMenuItem");
      this.treeWithoutGroupsToolStripMenuItem.Name = "treeWithoutGroupsToolStripMenuItem";
      this.treeWithoutGroupsToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_TreeWithoutGroups_Click);
      // 
      // flatListToolStripMenuItem
      // 
      this.flatListToolStripMenuItem.Image = global::Telrarex.Properties.Resources.TreeAFlat;
      resources.ApplyResources(this.flatListToolStripMenuItem, "flatListToolStripMenuItem");
      this.flatListToolStripMenuItem.Name = "flatListToolStripMenuItem";
      this.flatListToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_FlatList_Click);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.aboutToolStripMenuItem});
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
      // 
      // contentsToolStripMenuItem
      // 
      this.contentsToolStripMenuItem.Image = global::Telrarex.Properties.Resources.Help;
      resources.ApplyResources(this.contentsToolStripMenuItem, "contentsToolStripMenuItem");
      this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
      this.contentsToolStripMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
      // 
      // aboutToolStripMenuItem
      // 
      this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
      resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
      // 
      // openFileDialog
      // 
      this.openFileDialog.DefaultExt = "xml";
      resources.ApplyResources(this.openFileDialog, "openFileDialog");
      // 
      // saveFileDialog
      // 
      this.saveFileDialog.DefaultExt = "xml";
      resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
      // 
      // propertyCtrl
      // 
      this.propertyCtrl.ApplyToAllChecked = true;
      this.propertyCtrl.ApplyToAllEnabled = false;
      this.propertyCtrl.ApplyToAllVisible = false;
      this.propertyCtrl.CancelButtonEnabled = true;
      this.propertyCtrl.ComboText = "";
      resources.ApplyResources(this.propertyCtrl, "propertyCtrl");
      this.propertyCtrl.MinimumSize = new System.Drawing.Size(260, 100);
      this.propertyCtrl.Name = "propertyCtrl";
      this.propertyCtrl.RegenOnSave = true;
      this.propertyCtrl.SaveButtonEnabled = true;
      this.propertyCtrl.SelectedComboItem = null;
      this.propertyCtrl.ShowComboGroup = true;
      this.propertyCtrl.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyCtrl_PropertyValueChanged);
      this.propertyCtrl.OnSave += new System.EventHandler(this.propertyCtrl_OnSave);
      this.propertyCtrl.OnCancel += new System.EventHandler(this.propertyCtrl_OnCancel);
      this.propertyCtrl.OnChangeValidating += new System.ComponentModel.CancelEventHandler(this.propertyCtrl_OnChangeValidating);
      // 
      // StylesCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.toolStrip_Common);
      this.Controls.Add(this.menuStrip);
      this.Controls.Add(this.splitContainerMain);
      this.MinimumSize = new System.Drawing.Size(540, 360);
      this.Name = "StylesCtrl";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StylesCtrl_KeyDown);
      this.splitContainerChild.Panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerChild)).EndInit();
      this.splitContainerChild.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).EndInit();
      this.splitContainerMain.Panel1.ResumeLayout(false);
      this.splitContainerMain.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
      this.splitContainerMain.ResumeLayout(false);
      this.splitContainerMainLeft.Panel1.ResumeLayout(false);
      this.splitContainerMainLeft.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeft)).EndInit();
      this.splitContainerMainLeft.ResumeLayout(false);
      this.splitContainerMainLeftTree.Panel1.ResumeLayout(false);
      this.splitContainerMainLeftTree.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeftTree)).EndInit();
      this.splitContainerMainLeftTree.ResumeLayout(false);
      this.contextMenuStrip.ResumeLayout(false);
      this.panel_Tools.ResumeLayout(false);
      this.panel_Tools.PerformLayout();
      this.toolStrip_Tree.ResumeLayout(false);
      this.toolStrip_Tree.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).EndInit();
      this.splitContainerMainLeftProperty.Panel1.ResumeLayout(false);
      this.splitContainerMainLeftProperty.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainLeftProperty)).EndInit();
      this.splitContainerMainLeftProperty.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCenter)).EndInit();
      this.toolStrip_Common.ResumeLayout(false);
      this.toolStrip_Common.PerformLayout();
      this.contextMenuStrip_Debug.ResumeLayout(false);
      this.menuStrip.ResumeLayout(false);
      this.menuStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private PropertyCtrl propertyCtrl;
    private System.Windows.Forms.SplitContainer splitContainerMain;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
    private System.Windows.Forms.ToolStrip toolStrip_Common;
    private System.Windows.Forms.ToolStripButton toolStripButton_Delete;
    private System.Windows.Forms.ToolStripButton toolStripButton_ToProfile;
    private System.Windows.Forms.ToolStripButton toolStripButton_New;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Debug;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.ToolStripButton toolStripButton_FullTree;
    private System.Windows.Forms.ToolStripButton toolStripButton_TreeWithoutGroups;
    private System.Windows.Forms.ToolStripButton toolStripButton_FlatList;
    private System.Windows.Forms.ToolStripMenuItem addToUserProfileToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripButton toolStripButton_Export;
    private System.Windows.Forms.ToolStripButton toolStripButton_Import;
    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.MenuStrip menuStrip;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem newStyleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteStyleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveStyleToUserProfileToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem importStylesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportStylesToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem menuToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem statusBarToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem fullTreeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem treeWithoutGroupsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem flatListToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
    private System.Windows.Forms.ToolStripMenuItem showMainMenuToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton toolStripButton_Help;
    private System.Windows.Forms.ToolStripMenuItem showStatusBarToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem realModeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem demoModeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem initDemoModeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem updateTreeToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem saveUserProfileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loadUserProfileToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
    private System.Windows.Forms.ToolStripMenuItem clearNonpredefinedStylesToolStripMenuItem;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.SaveFileDialog saveFileDialog;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
    private System.Windows.Forms.ToolStripMenuItem setDefaultToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.SplitContainer splitContainerChild;
    private System.Windows.Forms.PictureBox pictureBoxRight;
    private System.Windows.Forms.SplitContainer splitContainerMainLeft;
    private System.Windows.Forms.SplitContainer splitContainerMainLeftTree;
    private System.Windows.Forms.TreeView treeView;
    private System.Windows.Forms.Panel panel_Tools;
    private System.Windows.Forms.ToolStrip toolStrip_Tree;
    private System.Windows.Forms.ToolStripButton toolStripButton_Search;
    private System.Windows.Forms.ToolStripTextBox toolStripTextBox_Search;
    private System.Windows.Forms.ToolStripButton toolStripButton_StandardOnly;
    private System.Windows.Forms.ToolStripButton toolStripButton_ShowUserStyles;
    private System.Windows.Forms.ToolStripButton toolStripButton_ShowDrawingStyles;
    private System.Windows.Forms.PictureBox pictureBoxLeft;
    private System.Windows.Forms.SplitContainer splitContainerMainLeftProperty;
    private System.Windows.Forms.PictureBox pictureBoxCenter;
    private System.Windows.Forms.ToolStripDropDownButton toolStripButton_ShowExample;
    private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem centerToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem offToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripButton toolStripButtonMask;
  }
}
