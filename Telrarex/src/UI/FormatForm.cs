/*
 * Presents a picker of sheet templates as a tree in which only leaf nodes can be confirmed. A
 * caller fills the tree with either ShowTree (id and parent-id records) or PopulateTree
 * (semicolon-separated paths), shows the form, then reads SelectedItem, which holds the Name of
 * the chosen leaf. OK, Cancel and double-click all go through SaveAndExit, which records the
 * expanded nodes and hides the form instead of closing it. The same instance and its nodes can
 * therefore be shown again, and LoadProperties can restore the expansion. Neither fill method
 * clears nodes already in the tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SPDSExtProxy;
namespace Telrarex.UI
{
    internal partial class FormatForm : Form
    {
        public FormatForm()
        {
            // Captions are replaced after InitializeComponent, which would otherwise overwrite
            // them with the designer text.
            InitializeComponent();
            btnOK.Text = global::Telrarex.Properties.Resources.OK;
            btnCancel.Text = global::Telrarex.Properties.Resources.Cancel;
        }

        /// <summary>
        /// Name of the last confirmed leaf, or null until one is confirmed. Cancel does not clear
        /// it, and neither does OK with no leaf selected, so a reused form can return the previous
        /// choice.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
        }
        /// <summary>
        /// These are the keys given to image list entries 0 and 1 in InitializeComponent, so nodes
        /// added with them show the folder or the page icon.
        /// </summary>
        private const string FolderImageKey = "folder";
        private const string PageImageKey = "page";

        /// <summary>
        /// Holds the nodes found expanded at the last SaveAndExit, which LoadProperties replays.
        /// </summary>
        private List<TreeNode> m_expandedList;
        string m_selectedItem;

        /// <summary>
        /// Builds one root node with a fixed caption from records in dictionary enumeration order,
        /// each record holding parent id, id, type and text in fields 0 to 3. Entries with parent 0
        /// become children of the root. Other entries are attached under an earlier-added node
        /// found by a recursive Find on the id string, so a parent must come before its children or
        /// the entry is silently dropped. The first entry must have parent 0, because currentNodes
        /// is null until then.
        /// </summary>
        public void ShowTree(System.Collections.Generic.Dictionary<int, string[]> dcItem)
        {
            TreeNode rootNode = new TreeNode("Шаблоны листов");

            TreeNodeCollection currentNodes = null;
            foreach (System.Collections.Generic.KeyValuePair<int, string[]> keyVal in dcItem)
            {
                // Convert.ToInt32 throws FormatException on a non-numeric id.
                int parentId = Convert.ToInt32(keyVal.Value[0]);
                int id = Convert.ToInt32(keyVal.Value[1]);
                string objtype = keyVal.Value[2];
                string value = keyVal.Value[3];
                string key = keyVal.Value[4];
                if (parentId == 0)
                {
                    rootNode.Nodes.Add(id.ToString(), value);
                    // This is always the same root collection, and the Find below searches all of
                    // its descendants.
                    currentNodes = rootNode.Nodes;
                }
                else
                {
                    TreeNode[] searchedNodes = currentNodes.Find(parentId.ToString(), true);
                    if (searchedNodes.Length > 0)
                    {
                        // The match is exact and case-sensitive: "Node" gets a folder icon and any
                        // other type gets a page icon. For example, parent 3, id 7, type "Sheet"
                        // adds a page node named "7" under the node named "3".
                        if (objtype.Equals("Node"))
                        {
                            searchedNodes[0].Nodes.Add(id.ToString(), value, FolderImageKey, FolderImageKey);
                        }
                        else
                        {
                            searchedNodes[0].Nodes.Add(id.ToString(), value, PageImageKey, PageImageKey);
                        }
                    }
                    int i = searchedNodes.Length;
                }
            }
            // Only the root is expanded, so deeper levels start collapsed.
            rootNode.Expand();
            tvFormat.Nodes.Add(rootNode);
        }
        /// <summary>
        /// Each string is a ';'-separated path, and only its field count decides the depth. Five or
        /// more fields give group, subgroup and leaf from fields 0-2; exactly four give group and
        /// leaf from fields 0-1; exactly three give a top-level leaf from field 0; fewer are
        /// skipped. Folders are keyed by their text, so repeats merge, while each leaf is named by
        /// count. For example, "A;B;C;x;y", "A;D;x;y" and "E;x;y" give leaf C named "0" under A/B,
        /// D named "1" under A, and E named "2" at the top.
        /// </summary>
        public void PopulateTree(List<string> strList)
        {
            int count = 0;
            foreach(string str in strList)
            {
                string[] arr = str.Split(';');
                if (arr.Length >= 3)
                {
                    if (arr.Length > 4)
                    {
                        string str1 = arr[0];
                        string str2 = arr[1];
                        string str3 = arr[2];
                        if (!tvFormat.Nodes.ContainsKey(str1))
                        {
                            tvFormat.Nodes.Add(str1, str1, FolderImageKey, FolderImageKey);
                        }
                        TreeNode treeNode1 = tvFormat.Nodes[str1];
                        if (!treeNode1.Nodes.ContainsKey(str2))
                        {
                            treeNode1.Nodes.Add(str2, str2, FolderImageKey, FolderImageKey);
                        }
                        TreeNode treeNode2 = treeNode1.Nodes[str2];
                        if (!treeNode2.Nodes.ContainsKey(str3))
                        {
                            treeNode2.Nodes.Add(count.ToString(), str3, PageImageKey, PageImageKey);
                        }
                        
                    }
                    else if (arr.Length > 3)
                    {
                        string str1 = arr[0];
                        string str2 = arr[1];
                        if (!tvFormat.Nodes.ContainsKey(str1))
                        {
                            tvFormat.Nodes.Add(str1, str1, FolderImageKey, FolderImageKey);
                        }
                        TreeNode treeNode1 = tvFormat.Nodes[str1];
                        if (!treeNode1.Nodes.ContainsKey(str2))
                        {
                            treeNode1.Nodes.Add(count.ToString(), str2, PageImageKey, PageImageKey);
                        }
                    }
                    else
                    {
                        string str1 = arr[0];
                        if (!tvFormat.Nodes.ContainsKey(str1))
                        {
                            tvFormat.Nodes.Add(count.ToString(), str1, PageImageKey, PageImageKey);
                        }
                    }
                    // Count rises for every accepted line, even when its leaf is not added, so a
                    // leaf name always equals its line's position among accepted lines.
                    count++;
                }
            }
            // Unlike ShowTree, this expands every level.
            tvFormat.ExpandAll();
        }

        /// <summary>
        /// DialogResult is OK even when no leaf is selected; in that case SelectedItem keeps its
        /// earlier value.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            if (tvFormat.SelectedNode != null)
            {
                if (tvFormat.SelectedNode.Nodes.Count == 0)
                {
                    m_selectedItem = tvFormat.SelectedNode.Name;
                }
            }
            SaveAndExit();
        }

        private void tvFormat_AfterSelect(object sender, TreeViewEventArgs e)
        {

            // A node with children cannot be confirmed, so OK is enabled only for leaves.
            if (e.Node.Nodes.Count != 0)
            {
                btnOK.Enabled = false;
                return;
            }
            btnOK.Enabled = true;
        }

        private void tvFormat_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-clicking a folder is ignored here, so the tree's own expand and collapse
            // still applies.
            if (e.Node.Nodes.Count == 0)
            {
                DialogResult = DialogResult.OK;
                m_selectedItem = e.Node.Name;
                SaveAndExit();
            }
        }

        /// <summary>
        /// The designer gives btnCancel DialogResult.Cancel, so this only records expansion and
        /// hides the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            SaveAndExit();
        }

        /// <summary>
        /// Hide rather than Close keeps the form and its TreeNode objects alive, which
        /// m_expandedList and LoadProperties depend on. A Manual start position makes the next show
        /// keep the current location instead of re-centring on the parent.
        /// </summary>
        private void SaveAndExit()
        {
            m_expandedList = GetExpandedList(tvFormat.Nodes);

            this.StartPosition = FormStartPosition.Manual;

            this.Hide();

        }

        /// <summary>
        /// Call this after the form is shown again without rebuilding the tree, because the list
        /// holds node objects, not keys.
        /// </summary>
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
        /// This is a pre-order walk that descends into every node, expanded or not. Nested expanded
        /// nodes therefore follow their ancestors in the list and are expanded after them.
        /// </summary>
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
