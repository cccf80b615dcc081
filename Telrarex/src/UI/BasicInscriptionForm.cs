/*
 * Shows a dialog that turns semicolon-separated entries into a tree of folder and page nodes and
 * lets the user pick a page (leaf) node. PopulateTree fills the tree; the OK button, a
 * double-click on a leaf and Cancel all end in SaveAndExit. SaveAndExit records which nodes are
 * expanded and hides the form instead of closing it, so one instance can be shown again.
 * SelectedItem then holds the picked leaf's node name, which is the entry's position among the
 * accepted entries rather than its text. LoadProperties restores the saved expansion.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telrarex.UI
{

    internal partial class BasicInscriptionForm : Form
    {
        private const string FolderImageKey = "folder";
        private const string PageImageKey = "page";

        /// <summary>
        /// Filled by SaveAndExit and read by LoadProperties; it holds references to this form's own
        /// nodes, so it stays null until the dialog has been dismissed once.
        /// </summary>
        private List<TreeNode> m_expandedList;
        private string m_selectedItem;

        public BasicInscriptionForm()
        {
            InitializeComponent();
            this.btnOK.Text = Properties.Resources.OK;
            this.btnCancel.Text = Properties.Resources.Cancel;
        }

        public string SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
        }

        /// <summary>
        /// The field count picks the tree depth: five or more fields give two folder levels over a
        /// page, four give one folder over a page, and three give a page at the root. For example,
        /// "A;B;C;D;E" adds folders A and B and a page C named "0", and then "X;Y;Z;W" adds folder
        /// X and a page Y named "1".
        /// </summary>
        public void PopulateTree(List<string> strList)
        {
            int count = 0;
            foreach (string str in strList)
            {
                string[] tokens = str.Split(';');

                // require at least 3 fields
                if (tokens.Length >= 3)
                {
                    if (tokens.Length > 4)
                    {
                        string key = tokens[0];
                        string value = tokens[1];
                        string code1 = tokens[2];

                        if (!this.tvBasicInscriptions.Nodes.ContainsKey(key))
                        {
                            this.tvBasicInscriptions.Nodes.Add(key, key, FolderImageKey, FolderImageKey);
                        }
                        TreeNode parentNode = tvBasicInscriptions.Nodes[key];
                        if (!parentNode.Nodes.ContainsKey(value))
                        {
                            parentNode.Nodes.Add(value, value, FolderImageKey, FolderImageKey);
                        }
                        TreeNode childNode = parentNode.Nodes[value];
                        if (!childNode.Nodes.ContainsKey(code1))
                        {
                            // The leaf's key is the entry index, not its text, so SelectedItem
                            // reports the position of the chosen entry among the accepted entries.
                            childNode.Nodes.Add(count.ToString(), code1, PageImageKey, PageImageKey);
                        }
                    }
                    else if (tokens.Length > 3)
                    {
                        string key = tokens[0];
                        string value = tokens[1];

                        if (!this.tvBasicInscriptions.Nodes.ContainsKey(key))
                        {
                            this.tvBasicInscriptions.Nodes.Add(key, key, FolderImageKey, FolderImageKey);
                        }

                        TreeNode parentNode = tvBasicInscriptions.Nodes[key];
                        if (!parentNode.Nodes.ContainsKey(value))
                        {
                            parentNode.Nodes.Add(count.ToString(), value, PageImageKey, PageImageKey);
                        }
                    }
                    else
                    {
                        string value = tokens[0];

                        if (!this.tvBasicInscriptions.Nodes.ContainsKey(value))
                        {
                            this.tvBasicInscriptions.Nodes.Add(count.ToString(), value, PageImageKey, PageImageKey);
                        }
                    }
                    // The counter advances for every entry with three or more fields, even when no
                    // node was added, so leaf names stay aligned with the positions of the
                    // accepted entries.
                    count++;
                }
            }
            this.tvBasicInscriptions.ExpandAll();
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            // SelectedItem changes only when a leaf is selected; if a folder or nothing is
            // selected, it keeps its earlier value.
            if (tvBasicInscriptions.SelectedNode != null && tvBasicInscriptions.SelectedNode.Nodes.Count == 0)
            {
                m_selectedItem = tvBasicInscriptions.SelectedNode.Name;
            }
            SaveAndExit();
        }

        private void tvBasicInscriptions_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // OK is enabled only for leaves, so only a page node can be accepted with the button.
            if (e.Node.Nodes.Count != 0)
            {
                this.btnOK.Enabled = false;
            }
            else
            {
                this.btnOK.Enabled = true;
            }
        }

        private void tvBasicInscriptions_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Nodes.Count == 0)
            {
                this.DialogResult = DialogResult.OK;
                m_selectedItem = e.Node.Name;
                SaveAndExit();
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            SaveAndExit();
        }

        private void SaveAndExit()
        {
            // This must run before Hide so that the expansion state is read from the tree as the
            // user left it.
            m_expandedList = GetExpandedList(tvBasicInscriptions.Nodes);

            // assign the location of the dialog window to the last saved 
            // location, rather than overriding it in the next block of code 
            // so that the window will pop up where it last existed
            StartPosition = FormStartPosition.Manual;

            // The form is hidden, not disposed, so its nodes and m_expandedList remain valid for
            // LoadProperties the next time it is shown.
            this.Hide();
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

        /// <summary>
        /// Walks the tree depth first in pre-order. A child is added if it is expanded, even when
        /// its parent is collapsed, because the recursion enters every node.
        /// </summary>
        private List<TreeNode> GetExpandedList(TreeNodeCollection col)
        {
            List<TreeNode> expandedList = new List<TreeNode>();
            foreach (TreeNode node in col)
            {
                if (node.IsExpanded)
                {
                    expandedList.Add(node);
                }
                expandedList.AddRange(GetExpandedList(node.Nodes));
            }
            return expandedList;
        }
    }

}
