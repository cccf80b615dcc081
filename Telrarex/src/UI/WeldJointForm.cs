/*
 * Shows a fixed list of sixteen weld joint types, built in the designer as leaf nodes named "0" to
 * "15". The Name of the one confirmed through OK or a double-click is returned in SelectedItem.
 * Unlike FormatForm, it closes itself rather than hiding.
 */
using SPDSExtProxy;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telrarex.UI
{
    internal partial class WeldJointForm : Form
    {
        public WeldJointForm()
        {
            // These are set after InitializeComponent so the localized resources replace the
            // designer values.
            InitializeComponent();
            btnOK.Text = global::Telrarex.Properties.Resources.OK;
            btnCancel.Text = global::Telrarex.Properties.Resources.Cancel;
            this.Text = global::Telrarex.Properties.Resources.WeldJointFormTitle;
        }
        /// <summary>
        /// Holds a node Name such as "4" for the fifth entry, and is null until a choice is
        /// confirmed.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
        }


        private const string FolderImageKey = "folder";
        private const string PageImageKey = "page";

        private List<TreeNode> m_expandedList;
        string m_selectedItem;

        /// <summary>
        /// Every designer node is a leaf, so any selected node is stored. With nothing selected,
        /// DialogResult is still OK but SelectedItem stays unchanged.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            if (tvWeldJoint.SelectedNode != null)
            {
                if (tvWeldJoint.SelectedNode.Nodes.Count == 0)
                {
                    m_selectedItem = tvWeldJoint.SelectedNode.Name;
                }
            }
            SaveAndExit();
        }
        private void tvWeldJoint_AfterSelect(object sender, TreeViewEventArgs e)
        {

            if (e.Node.Nodes.Count != 0)
            {
                btnOK.Enabled = false;
                return;
            }
            btnOK.Enabled = true;
        }

        private void tvWeldJoint_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Nodes.Count == 0)
            {
                DialogResult = DialogResult.OK;
                m_selectedItem = e.Node.Name;
                SaveAndExit();
            }
        }

        /// <summary>
        /// btnCancel also carries DialogResult.Cancel from the designer, so closing reports Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Records expansion the same way as FormatForm before closing.
        /// </summary>
        private void SaveAndExit()
        {
            m_expandedList = GetExpandedList(tvWeldJoint.Nodes);
            this.StartPosition = FormStartPosition.Manual;
            Close();
        }
        public void LoadProperties()
        {
            if (m_expandedList != null)
            {
                foreach (TreeNode node in m_expandedList)
                {
                    node.Expand();
                }
            }
        }

        private List<TreeNode> GetExpandedList(TreeNodeCollection col)
        {
            List<TreeNode> list = new List<TreeNode>();
            foreach (TreeNode node in col)
            {
                if (node.IsExpanded)
                {
                    list.Add(node);
                }
                list.AddRange(this.GetExpandedList(node.Nodes));
            }
            return list;
        }

    }
}
