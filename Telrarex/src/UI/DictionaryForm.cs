/*
 * Editing form for the technical dictionary. A tree on the left shows folder items wrapped around
 * dictionary nodes, and a list on the right shows the text entries of the folder selected in the
 * tree. Selecting a folder builds a DictionaryTextItems for its node and binds the list to it, and
 * every edit dialog is shown through the AutoCAD host's ShowModalDialog. After most actions
 * UpdateFolderTools or UpdateTextTools recomputes which toolbar buttons and context-menu items are
 * enabled. Import merges a file into the shared TechnicalDictionary.Instance and rebuilds the
 * tree, while export writes that whole instance to a file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Telrarex.Common.TechnicalDictionary;
using Telrarex.Controls;
using Telrarex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Telrarex.UI
{
    public partial class DictionaryForm : Form
    {
        /// <summary>
        /// Wraps the folder hierarchy, and its Children are the tree's data source. Import replaces
        /// it so that the tree rebinds to the merged dictionary.
        /// </summary>
        DictionaryFolderRoot _root = new DictionaryFolderRoot();
        /// <summary>
        /// Holds the text entries of the folder last selected in the tree. It is null until
        /// AfterSelect first sees a non-null node. New and Remove on the text list act through it.
        /// </summary>
        DictionaryTextItems _textItems;

        /// <summary>
        /// This field is static, so it is shared by every DictionaryForm instance, and 0 means no
        /// default has been chosen yet. It is only set while it is 0, so later forms and tree
        /// rebuilds select the same node again.
        /// </summary>
        static long _defaultNodeId = 0;

        /// <summary>
        /// InitializeComponent must create the controls before InitializeTree binds data to them.
        /// The two tool updates then set the enabled states for the initial selection.
        /// </summary>
        public DictionaryForm()
        {
            InitializeComponent();
            InitializeTree();
            UpdateFolderTools(true);
            UpdateTextTools(true);
        }

        void InitializeTree()
        {
            // Both delegates cast each bound item to DictionaryFolderItem, so the data source may
            // only contain those. Logical folders get the folder icon and everything else gets the
            // page icon.
            dictionaryTree.ItemName = delegate(object item) {
                return ((DictionaryFolderItem)item).Name;
            };
            dictionaryTree.ItemsSourcePath = "Children";
            dictionaryTree.ItemImage = delegate(object item) {
                return ((DictionaryFolderItem)item).IsLogicalFolder ? Resources.folder_16x16 : Resources.page_16x16;
            };
            dictionaryTree.DataSource = _root.Children;

            // If TechnicalNotes has children whose first ID is 12, the default becomes 12. With no
            // children it is TechnicalNotes' own ID. If TechnicalNotes is null the value stays 0
            // and the lookup below matches only a node with ID 0.
            if (_defaultNodeId == 0)
            {
                var root = TechnicalDictionary.Instance.TechnicalNotes;
                if (root != null)
                {
                    // Default to the first child of the technical notes node, or to the node itself when it has no children.
                    _defaultNodeId = (root.Children.Count > 0) ? root.Children.FirstOrDefault().ID : root.ID;
                }
            }
            // Matching on Node.ID rather than on the object reference still finds the node after
            // _root has been recreated by import.
            dictionaryTree.SelectObject(x => x is DictionaryFolderItem && (x as DictionaryFolderItem).Node.ID == _defaultNodeId);
        }

        /// <summary>
        /// Remove and rename both require IsEditableFolder, and the moves require IsMovableUp or
        /// IsMovableDown on the selected item. Add stays enabled even without a selection, and its
        /// handler returns early in that case. Every caller in this form passes true for bFocus.
        /// </summary>
        void UpdateFolderTools(bool bFocus)
        {
            bool canRemove = dictionaryTree.SelectedNode != null;
            bool canRename = dictionaryTree.SelectedNode != null;

            if (canRemove)
                canRemove = ((DictionaryFolderItem)dictionaryTree.SelectedNode.Tag).IsEditableFolder;

            if (canRename)
                canRename = ((DictionaryFolderItem)dictionaryTree.SelectedNode.Tag).IsEditableFolder;

            folderToolStrip.Items["toolAddFolder"].Enabled = true;
            folderToolStrip.Items["toolRemoveFolder"].Enabled = bFocus & canRemove;

            treeContextMenu.Items["newFolderItem"].Enabled = true;
            treeContextMenu.Items["removeFolderItem"].Enabled = bFocus & canRemove;
            treeContextMenu.Items["renameFolderItem"].Enabled = bFocus & canRename;

            bool bCanMoveUp   = dictionaryTree.SelectedNode != null;
            bool bCanMoveDown = dictionaryTree.SelectedNode != null;

            if (bCanMoveUp)
            {
                bCanMoveUp = ((DictionaryFolderItem)(dictionaryTree.SelectedNode).Tag).IsMovableUp;
            }

            if (bCanMoveDown)
            {
                bCanMoveDown = ((DictionaryFolderItem)(dictionaryTree.SelectedNode).Tag).IsMovableDown;
            }

            folderToolStrip.Items["toolFolderMoveUp"].Enabled   = bFocus & bCanMoveUp;
            folderToolStrip.Items["toolFolderMoveDown"].Enabled = bFocus & bCanMoveDown;

            treeContextMenu.Items["itemFolderMoveUp"].Enabled   = bFocus & bCanMoveUp;
            treeContextMenu.Items["itemFolderMoveDown"].Enabled = bFocus & bCanMoveDown;
        }

        /// <summary>
        /// New needs a selected folder whose IsEditableItem is true, and this does not depend on
        /// focus. Edit and remove need a selected entry and focus. The Leave handler passes false,
        /// so those two grey out when the list loses focus.
        /// </summary>
        void UpdateTextTools(bool bFocus)
        {
            bool bItemSelected = (this.textItemsListBox.SelectedIndex != -1);
            bool canAdd = (this.dictionaryTree.SelectedNode != null);

            if (canAdd)
                canAdd = ((DictionaryFolderItem)this.dictionaryTree.SelectedNode.Tag).IsEditableItem;

            textToolStrip.Items["toolNewText"].Enabled    = canAdd;
            textToolStrip.Items["toolRemoveText"].Enabled = bFocus & bItemSelected;
            this.listContextMenu.Items["newItem"].Enabled    = canAdd;
            this.listContextMenu.Items["editItem"].Enabled   = bFocus & bItemSelected;
            this.listContextMenu.Items["removeItem"].Enabled = bFocus & bItemSelected;
        }

        /// <summary>
        /// DisplayMember is set before DataSource so entries are shown by DisplayName. If the
        /// folder item has no node, the list keeps showing the previous folder's entries.
        /// </summary>
        private void dictionaryTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Node _node = ((DictionaryFolderItem)(e.Node.Tag)).Node;
            if (_node != null)
            {
                _textItems = new DictionaryTextItems(_node);
                this.textItemsListBox.DisplayMember = "DisplayName";
                this.textItemsListBox.DataSource = _textItems.Items;
                if (this.textItemsListBox.CanFocus)
                    this.textItemsListBox.Focus();
            }

            UpdateFolderTools(true);
        }

        /// <summary>
        /// The action button on a list row opens the same editor as the Edit menu item.
        /// </summary>
        private void textItemsListBox_ActionClick(object sender, object listBoxItem)
        {
            this.EditTextItem(listBoxItem);
        }

        private void textItemsListBox_Leave(object sender, System.EventArgs e)
        {
            UpdateTextTools(false);
        }

        private void textItemsListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateTextTools(true);
        }

        /// <summary>
        /// On OK the typed display and content text are added through _textItems, and a cancel adds
        /// nothing.
        /// </summary>
        private void toolNewText_Click(object sender, EventArgs e)
        {
            TextEditForm dialog;
            dialog = new TextEditForm();
            dialog.Text = Resources.NewDictionaryItem;

            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dialog) == DialogResult.OK)
                _textItems.AddNew(dialog.DisplayText, dialog.ContentText);
        }

        /// <summary>
        /// This does nothing when no entry is selected. Otherwise the entry's display text is
        /// formatted into the confirmation message, and the entry is removed only on Yes.
        /// </summary>
        private void toolRemoveText_Click(object sender, EventArgs e)
        {
            DictionaryTextItem _textItem = (DictionaryTextItem)this.textItemsListBox.SelectedValue;
            if (_textItem == null) return;

            string message = String.Format(Resources.ConfirmDeleteTextItem, _textItem.DisplayText);
            if (DialogResult.Yes == MessageBox.Show(message, Resources.TextDictionary, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                _textItems.Remove(_textItem);
        }

        /// <summary>
        /// The new folder is added as a child of the selected folder using the name entered in
        /// FolderEditForm. A cancel leaves the tree unchanged.
        /// </summary>
        private void toolAddFolder_Click(object sender, EventArgs e)
        {
            if (this.dictionaryTree.SelectedNode == null)
                return;
            DictionaryFolderItem _folderItem = (DictionaryFolderItem)this.dictionaryTree.SelectedNode.Tag;
            if (_folderItem == null)
                return;
            
            FolderEditForm form = new FolderEditForm();
            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form) == DialogResult.OK)
            {
                _folderItem.AddChild(form.FolderName);
            }

            UpdateFolderTools(true);
        }

        /// <summary>
        /// IsEditableFolder is checked again here, independent of the button's enabled state,
        /// before asking for confirmation.
        /// </summary>
        private void toolRemoveFolder_Click(object sender, EventArgs e)
        {
            DictionaryFolderItem _folderItem = (DictionaryFolderItem)this.dictionaryTree.SelectedNode.Tag;
            if (_folderItem == null)
                return;
            if (!_folderItem.IsEditableFolder)
                return;

            string message = String.Format(Resources.ConfirmDeleteFolderItem, _folderItem.Name);
            if (DialogResult.Yes == MessageBox.Show(message, Resources.TextDictionary, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                _folderItem.Remove();

            UpdateFolderTools(true);
        }

        /// <summary>
        /// A null Label means the edit ended without a new text, so nothing is renamed. A non-null
        /// label is stored on the folder item only if it is non-empty and passes ValidateName.
        /// Otherwise, for example with "", the edit is cancelled, which restores the old text, and
        /// reopened so the user must enter a valid name or cancel.
        /// </summary>
        private void dictionaryTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Label.Length > 0 &&
                    DictionaryFolderItem.ValidateName(e.Label))
                {
                    e.Node.EndEdit(false);
                    ((DictionaryFolderItem)e.Node.Tag).Name = e.Label;
                }
                else
                {
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                }
            }
            UpdateFolderTools(true);
        }

        /// <summary>
        /// A double-click on empty space gives a null node, which EditTreeNode ignores.
        /// </summary>
        private void dictionaryTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode selectedTreeNode = this.dictionaryTree.GetNodeAt(e.X, e.Y);
            EditTreeNode(selectedTreeNode);
        }

        /// <summary>
        /// The dialog starts in the user's Personal folder. A successful load is merged into the
        /// shared instance, and then _root is recreated and InitializeTree reruns so the tree shows
        /// the merged content. Any exception is reported in a message box, and the current tree is
        /// left as it was.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            this.openDictionaryDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            this.openDictionaryDialog.FilterIndex = 0;
            this.openDictionaryDialog.RestoreDirectory = true;

            if (this.openDictionaryDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    TechnicalDictionary dictionary = TechnicalDictionary.LoadDictionary(this.openDictionaryDialog.FileName);
                    TechnicalDictionary.Instance.Merge(dictionary);

                    _root = new DictionaryFolderRoot();
                    InitializeTree();
                    Update();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not import external dictionary. Error: " + ex.Message);
                }
            }

            UpdateFolderTools(true);
        }

        /// <summary>
        /// This exports the whole shared dictionary, not just the selected folder. A failure is
        /// shown in a message box.
        /// </summary>
        private void exportButton_Click(object sender, EventArgs e)
        {
            this.saveDictionaryDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (this.saveDictionaryDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    TechnicalDictionary.SaveDictionary(this.saveDictionaryDialog.FileName, TechnicalDictionary.Instance);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not export technical dictionary. Error: " + ex.Message);
                }
            }

            UpdateFolderTools(true);
        }

        private void editItem_Click(object sender, System.EventArgs e)
        {
            if (this.textItemsListBox.SelectedItem != null)
            {
                EditTextItem(this.textItemsListBox.SelectedItem);
            }
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditTreeNode(dictionaryTree.SelectedNode);
        }


        /// <summary>
        /// Only editable folders can be renamed. The node is selected and LabelEdit is switched on
        /// before BeginEdit, and BeginEdit is skipped if the node is already being edited.
        /// </summary>
        private void EditTreeNode(TreeNode treeNode)
        {
            if (treeNode != null)
            {
                if (((DictionaryFolderItem)treeNode.Tag).IsEditableFolder)
                {
                    this.dictionaryTree.SelectedNode = treeNode;
                    this.dictionaryTree.LabelEdit = true;
                    if (!treeNode.IsEditing)
                    {
                        treeNode.BeginEdit();
                    }
                }
            }
        }


        /// <summary>
        /// The entry's current texts are copied into the dialog and written back only on OK. Any
        /// exception, including a failed cast of the list item, is caught and ignored.
        /// </summary>
        private void EditTextItem(object listBoxItem)
        {
            try
            {
                DictionaryTextItem textItem = (DictionaryTextItem)listBoxItem;

                TextEditForm form = new TextEditForm();
                form.DisplayText = textItem.DisplayText;
                form.ContentText = textItem.ContentText;
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form) == DialogResult.OK)
                {
                    textItem.DisplayText = form.DisplayText;
                    textItem.ContentText = form.ContentText;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This swaps the stored Position with the previous sibling, then moves the tree node to
        /// match. For example, positions 5 and 4 become 4 and 5. Because the previous node comes
        /// before this node, removing this node leaves prev.Index unchanged, so inserting at that
        /// index places the node in front of it. The node is then selected again.
        /// </summary>
        private void toolFolderMoveUp_Click(object sender, System.EventArgs e)
        {
            long lPosition;
            DictionaryFolderItem folderTreeItem = (DictionaryFolderItem) (this.dictionaryTree.SelectedNode).Tag;
            DictionaryFolderItem folderTreeItemUp = (DictionaryFolderItem) (this.dictionaryTree.SelectedNode).PrevNode.Tag;

            lPosition = folderTreeItemUp.Node.Position;
            folderTreeItemUp.Node.Position = folderTreeItem.Node.Position;
            folderTreeItem.Node.Position = lPosition;

            var parent = this.dictionaryTree.SelectedNode.Parent;
            var node = this.dictionaryTree.SelectedNode;
            var prev = node.PrevNode;

            if (prev != null)
            {
                node.Remove();

                if (parent != null)
                {
                    parent.Nodes.Insert(prev.Index, node);
                }
                else
                {
                    this.dictionaryTree.Nodes.Insert(prev.Index, node);
                }

                this.dictionaryTree.SelectedNode = node;
            }

            UpdateFolderTools(true);
        }

        /// <summary>
        /// This swaps Position with the next sibling, then moves that sibling in front of the
        /// selected node. For example, with the node at index 2 and the next node at 3, the next
        /// node is removed and inserted at 2, which pushes the selected node to 3.
        /// </summary>
        private void toolFolderMoveDown_Click(object sender, System.EventArgs e)
        {
            long lPosition;
            DictionaryFolderItem folderTreeItem = (DictionaryFolderItem) (this.dictionaryTree.SelectedNode).Tag;
            DictionaryFolderItem folderTreeItemDown = (DictionaryFolderItem) (this.dictionaryTree.SelectedNode).NextNode.Tag;

            lPosition = folderTreeItemDown.Node.Position;
            folderTreeItemDown.Node.Position = folderTreeItem.Node.Position;
            folderTreeItem.Node.Position = lPosition;

            var parent = this.dictionaryTree.SelectedNode.Parent;
            var node = this.dictionaryTree.SelectedNode;
            var next = node.NextNode;

            if (next != null)
            {
                next.Remove();

                if (parent != null)
                {
                    parent.Nodes.Insert(node.Index, next);
                }
                else
                {
                    this.dictionaryTree.Nodes.Insert(node.Index, next);
                }

                this.dictionaryTree.SelectedNode = node;
            }

            UpdateFolderTools(true);
        }
    }
}
