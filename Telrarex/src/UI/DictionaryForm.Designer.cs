using Telrarex.Controls;

namespace Telrarex.UI
{
    partial class DictionaryForm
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DictionaryForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dictionaryTree = new DataTreeView();
            this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newFolderItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.renameFolderItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFolderItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.importDictionaryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportDictionaryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.itemFolderMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.itemFolderMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.folderToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolAddFolder = new System.Windows.Forms.ToolStripButton();
            this.toolRemoveFolder = new System.Windows.Forms.ToolStripButton();
            this.importButton = new System.Windows.Forms.ToolStripButton();
            this.exportButton = new System.Windows.Forms.ToolStripButton();
            this.toolFolderMoveUp = new System.Windows.Forms.ToolStripButton();
            this.toolFolderMoveDown = new System.Windows.Forms.ToolStripButton();
            this.textItemsListBox = new TextListBox();
            this.listContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.editItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.removeItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolNewText = new System.Windows.Forms.ToolStripButton();
            this.toolRemoveText = new System.Windows.Forms.ToolStripButton();
            this.openDictionaryDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveDictionaryDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.treeContextMenu.SuspendLayout();
            this.folderToolStrip.SuspendLayout();
            this.listContextMenu.SuspendLayout();
            this.textToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dictionaryTree);
            this.splitContainer1.Panel1.Controls.Add(this.folderToolStrip);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.textItemsListBox);
            this.splitContainer1.Panel2.Controls.Add(this.textToolStrip);
            // 
            // dictionaryTree
            // 
            this.dictionaryTree.ContextMenuStrip = this.treeContextMenu;
            this.dictionaryTree.DataSource = null;
            resources.ApplyResources(this.dictionaryTree, "dictionaryTree");
            this.dictionaryTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.dictionaryTree.FullRowSelect = true;
            this.dictionaryTree.HideSelection = false;
            this.dictionaryTree.ItemDefaultImage = ((System.Drawing.Image)(resources.GetObject("dictionaryTree.ItemDefaultImage")));
            this.dictionaryTree.ItemExpandedImage = ((System.Drawing.Image)(resources.GetObject("dictionaryTree.ItemExpandedImage")));
            this.dictionaryTree.ItemExpandedSelectedImage = ((System.Drawing.Image)(resources.GetObject("dictionaryTree.ItemExpandedSelectedImage")));
            this.dictionaryTree.ItemFilter = null;
            this.dictionaryTree.ItemImage = null;
            this.dictionaryTree.ItemName = null;
            this.dictionaryTree.ItemSelectedImage = ((System.Drawing.Image)(resources.GetObject("dictionaryTree.ItemSelectedImage")));
            this.dictionaryTree.ItemsSourcePath = "Children";
            this.dictionaryTree.Name = "dictionaryTree";
            this.dictionaryTree.SelectedObject = null;
            this.dictionaryTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.dictionaryTree_AfterLabelEdit);
            this.dictionaryTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dictionaryTree_AfterSelect);
            this.dictionaryTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dictionaryTree_MouseDoubleClick);
            // 
            // treeContextMenu
            // 
            this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newFolderItem,
            this.toolStripMenuItem4,
            this.renameFolderItem,
            this.toolStripMenuItem6,
            this.removeFolderItem,
            this.toolStripMenuItem1,
            this.importDictionaryItem,
            this.exportDictionaryItem,
            this.toolStripSeparator1,
            this.itemFolderMoveUp,
            this.itemFolderMoveDown});
            this.treeContextMenu.Name = "treeContextMenu";
            resources.ApplyResources(this.treeContextMenu, "treeContextMenu");
            // 
            // newFolderItem
            // 
            resources.ApplyResources(this.newFolderItem, "newFolderItem");
            this.newFolderItem.Name = "newFolderItem";
            this.newFolderItem.Click += new System.EventHandler(this.toolAddFolder_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // renameFolderItem
            // 
            this.renameFolderItem.Name = "renameFolderItem";
            resources.ApplyResources(this.renameFolderItem, "renameFolderItem");
            this.renameFolderItem.Click += new System.EventHandler(this.renameToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // removeFolderItem
            // 
            resources.ApplyResources(this.removeFolderItem, "removeFolderItem");
            this.removeFolderItem.Name = "removeFolderItem";
            this.removeFolderItem.Click += new System.EventHandler(this.toolRemoveFolder_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // importDictionaryItem
            // 
            resources.ApplyResources(this.importDictionaryItem, "importDictionaryItem");
            this.importDictionaryItem.Name = "importDictionaryItem";
            this.importDictionaryItem.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exportDictionaryItem
            // 
            resources.ApplyResources(this.exportDictionaryItem, "exportDictionaryItem");
            this.exportDictionaryItem.Name = "exportDictionaryItem";
            this.exportDictionaryItem.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // itemFolderMoveUp
            // 
            resources.ApplyResources(this.itemFolderMoveUp, "itemFolderMoveUp");
            this.itemFolderMoveUp.Name = "itemFolderMoveUp";
            this.itemFolderMoveUp.Click += new System.EventHandler(this.toolFolderMoveUp_Click);
            // 
            // itemFolderMoveDown
            // 
            resources.ApplyResources(this.itemFolderMoveDown, "itemFolderMoveDown");
            this.itemFolderMoveDown.Name = "itemFolderMoveDown";
            this.itemFolderMoveDown.Click += new System.EventHandler(this.toolFolderMoveDown_Click);
            // 
            // folderToolStrip
            // 
            this.folderToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.folderToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolAddFolder,
            this.toolRemoveFolder,
            this.importButton,
            this.exportButton,
            this.toolFolderMoveUp,
            this.toolFolderMoveDown});
            resources.ApplyResources(this.folderToolStrip, "folderToolStrip");
            this.folderToolStrip.Name = "folderToolStrip";
            // 
            // toolAddFolder
            // 
            resources.ApplyResources(this.toolAddFolder, "toolAddFolder");
            this.toolAddFolder.Name = "toolAddFolder";
            this.toolAddFolder.Click += new System.EventHandler(this.toolAddFolder_Click);
            // 
            // toolRemoveFolder
            // 
            resources.ApplyResources(this.toolRemoveFolder, "toolRemoveFolder");
            this.toolRemoveFolder.Name = "toolRemoveFolder";
            this.toolRemoveFolder.Click += new System.EventHandler(this.toolRemoveFolder_Click);
            // 
            // importButton
            // 
            resources.ApplyResources(this.importButton, "importButton");
            this.importButton.Name = "importButton";
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exportButton
            // 
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // toolFolderMoveUp
            // 
            resources.ApplyResources(this.toolFolderMoveUp, "toolFolderMoveUp");
            this.toolFolderMoveUp.Name = "toolFolderMoveUp";
            this.toolFolderMoveUp.Click += new System.EventHandler(this.toolFolderMoveUp_Click);
            // 
            // toolFolderMoveDown
            // 
            resources.ApplyResources(this.toolFolderMoveDown, "toolFolderMoveDown");
            this.toolFolderMoveDown.Name = "toolFolderMoveDown";
            this.toolFolderMoveDown.Click += new System.EventHandler(this.toolFolderMoveDown_Click);
            // 
            // textItemsListBox
            // 
            this.textItemsListBox.ActionButtonSize = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.textItemsListBox, "textItemsListBox");
            this.textItemsListBox.ContextMenuStrip = this.listContextMenu;
            this.textItemsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.textItemsListBox.FormattingEnabled = true;
            this.textItemsListBox.HoverItemColor1 = System.Drawing.SystemColors.ButtonShadow;
            this.textItemsListBox.HoverItemColor2 = System.Drawing.SystemColors.ButtonFace;
            this.textItemsListBox.Name = "textItemsListBox";
            this.textItemsListBox.SelectedItemColor = System.Drawing.SystemColors.ButtonFace;
            this.textItemsListBox.ShowActionButton = true;
            this.textItemsListBox.ShowItemIndex = true;
            this.textItemsListBox.ActionClick += new TextListBox.ActionButtonEventHandler(this.textItemsListBox_ActionClick);
            this.textItemsListBox.SelectedValueChanged += new System.EventHandler(this.textItemsListBox_SelectedValueChanged);
            this.textItemsListBox.Leave += new System.EventHandler(this.textItemsListBox_Leave);
            // 
            // listContextMenu
            // 
            this.listContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newItem,
            this.toolStripMenuItem5,
            this.editItem,
            this.toolStripMenuItem3,
            this.removeItem});
            this.listContextMenu.Name = "listContextMenu";
            resources.ApplyResources(this.listContextMenu, "listContextMenu");
            // 
            // newItem
            // 
            resources.ApplyResources(this.newItem, "newItem");
            this.newItem.Name = "newItem";
            this.newItem.Click += new System.EventHandler(this.toolNewText_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // editItem
            // 
            this.editItem.Name = "editItem";
            resources.ApplyResources(this.editItem, "editItem");
            this.editItem.Click += new System.EventHandler(this.editItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // removeItem
            // 
            resources.ApplyResources(this.removeItem, "removeItem");
            this.removeItem.Name = "removeItem";
            this.removeItem.Click += new System.EventHandler(this.toolRemoveText_Click);
            // 
            // textToolStrip
            // 
            this.textToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.textToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolNewText,
            this.toolRemoveText});
            resources.ApplyResources(this.textToolStrip, "textToolStrip");
            this.textToolStrip.Name = "textToolStrip";
            // 
            // toolNewText
            // 
            resources.ApplyResources(this.toolNewText, "toolNewText");
            this.toolNewText.Name = "toolNewText";
            this.toolNewText.Click += new System.EventHandler(this.toolNewText_Click);
            // 
            // toolRemoveText
            // 
            resources.ApplyResources(this.toolRemoveText, "toolRemoveText");
            this.toolRemoveText.Name = "toolRemoveText";
            this.toolRemoveText.Click += new System.EventHandler(this.toolRemoveText_Click);
            // 
            // openDictionaryDialog
            // 
            resources.ApplyResources(this.openDictionaryDialog, "openDictionaryDialog");
            // 
            // saveDictionaryDialog
            // 
            this.saveDictionaryDialog.DefaultExt = "xml";
            resources.ApplyResources(this.saveDictionaryDialog, "saveDictionaryDialog");
            // 
            // DictionaryForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "DictionaryForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.treeContextMenu.ResumeLayout(false);
            this.folderToolStrip.ResumeLayout(false);
            this.folderToolStrip.PerformLayout();
            this.listContextMenu.ResumeLayout(false);
            this.textToolStrip.ResumeLayout(false);
            this.textToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private DataTreeView dictionaryTree;
        private TextListBox textItemsListBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStrip folderToolStrip;
        private System.Windows.Forms.ToolStripButton toolAddFolder;
        private System.Windows.Forms.ToolStripButton toolRemoveFolder;
        private System.Windows.Forms.ToolStrip textToolStrip;
        private System.Windows.Forms.ToolStripButton toolNewText;
        private System.Windows.Forms.ToolStripButton toolRemoveText;
        private System.Windows.Forms.ToolStripButton exportButton;
        private System.Windows.Forms.ToolStripButton importButton;
        private System.Windows.Forms.OpenFileDialog openDictionaryDialog;
        private System.Windows.Forms.SaveFileDialog saveDictionaryDialog;
        private System.Windows.Forms.ContextMenuStrip treeContextMenu;
        private System.Windows.Forms.ToolStripMenuItem newFolderItem;
        private System.Windows.Forms.ToolStripMenuItem removeFolderItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportDictionaryItem;
        private System.Windows.Forms.ToolStripMenuItem importDictionaryItem;
        private System.Windows.Forms.ContextMenuStrip listContextMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem editItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem removeItem;
        private System.Windows.Forms.ToolStripMenuItem newItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem renameFolderItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripButton toolFolderMoveUp;
        private System.Windows.Forms.ToolStripButton toolFolderMoveDown;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem itemFolderMoveUp;
        private System.Windows.Forms.ToolStripMenuItem itemFolderMoveDown;
    }
}
