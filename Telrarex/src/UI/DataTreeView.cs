using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telrarex.Controls
{
    /// <summary>
    /// Tree view filled from data: DataSource lists the top items, ItemsSourcePath names the
    /// property that gives an item's children, ItemName its text and ItemImage its image. Each
    /// node's Tag is its item. An item that raises PropertyChanged for the children property gets
    /// its child nodes rebuilt; for any other property its text is read again.
    /// </summary>
    public class DataTreeView : TreeView
    {
        private object m_dataSource;
        private ImageList m_images;
        private Dictionary<Image, string> m_imageKeys = new Dictionary<Image, string>();

        /// <summary>
        /// The top items (any IEnumerable); null empties the tree.
        /// </summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                BeginUpdate();
                Nodes.Clear();
                AddNodes(Nodes, value as IEnumerable);
                EndUpdate();
            }
        }

        /// <summary>
        /// Name of the item property that gives its children; null or empty means no children.
        /// </summary>
        public string ItemsSourcePath { get; set; }

        /// <summary>
        /// Gives the node text of an item; null uses the item's ToString.
        /// </summary>
        public Func<object, string> ItemName { get; set; }

        /// <summary>
        /// Gives the image of an item; null, or a null result, uses ItemDefaultImage.
        /// </summary>
        public Func<object, Image> ItemImage { get; set; }

        /// <summary>
        /// Tells which items get a node; null shows them all.
        /// </summary>
        public Predicate<object> ItemFilter { get; set; }

        public Image ItemDefaultImage { get; set; }

        /// <summary>
        /// The state images, when set, replace the item's image on selected, expanded, and
        /// expanded and selected nodes.
        /// </summary>
        public Image ItemSelectedImage { get; set; }
        public Image ItemExpandedImage { get; set; }
        public Image ItemExpandedSelectedImage { get; set; }

        /// <summary>
        /// The item of the selected node; setting selects the first node whose item it is (null
        /// clears the selection).
        /// </summary>
        [Browsable(false)]
        public object SelectedObject
        {
            get { return SelectedNode != null ? SelectedNode.Tag : null; }
            set
            {
                if (value == null)
                    SelectedNode = null;
                else
                    SelectObject(item => item == value);
            }
        }

        /// <summary>
        /// Selects the first node, depth first, whose item matches and scrolls it into view;
        /// nothing changes when no item matches.
        /// </summary>
        public void SelectObject(Predicate<object> match)
        {
            TreeNode node = FindNode(Nodes, match);
            if (node != null)
            {
                SelectedNode = node;
                node.EnsureVisible();
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // The node text is drawn as the tree view itself draws it.
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            SetImages(e.Node);
            base.OnAfterExpand(e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            SetImages(e.Node);
            base.OnAfterCollapse(e);
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, Predicate<object> match)
        {
            foreach (TreeNode node in nodes)
            {
                if (match(node.Tag))
                    return node;
                TreeNode found = FindNode(node.Nodes, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void AddNodes(TreeNodeCollection nodes, IEnumerable items)
        {
            if (items == null)
                return;
            foreach (object item in items)
            {
                if (ItemFilter != null && !ItemFilter(item))
                    continue;
                TreeNode node = new TreeNode(GetName(item)) { Tag = item };
                nodes.Add(node);
                SetImages(node);
                AddNodes(node.Nodes, GetChildren(item));

                INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                    notifier.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TreeNode node = FindNode(Nodes, item => item == sender);
            if (node == null)
                return;

            if (e.PropertyName == ItemsSourcePath)
            {
                bool expanded = node.IsExpanded;
                BeginUpdate();
                node.Nodes.Clear();
                AddNodes(node.Nodes, GetChildren(sender));
                if (expanded)
                    node.Expand();
                EndUpdate();
            }
            else
            {
                node.Text = GetName(sender);
            }
        }

        private string GetName(object item)
        {
            return ItemName != null ? ItemName(item) : Convert.ToString(item);
        }

        private IEnumerable GetChildren(object item)
        {
            if (string.IsNullOrEmpty(ItemsSourcePath) || item == null)
                return null;
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(ItemsSourcePath);
            return property != null ? property.GetValue(item, null) as IEnumerable : null;
        }

        /// <summary>
        /// Sets the node's image and selected image for its expanded state.
        /// </summary>
        private void SetImages(TreeNode node)
        {
            Image image = (ItemImage != null ? ItemImage(node.Tag) : null) ?? ItemDefaultImage;
            Image selected = ItemSelectedImage ?? image;
            if (node.IsExpanded)
            {
                image = ItemExpandedImage ?? image;
                selected = ItemExpandedSelectedImage ?? ItemExpandedImage ?? selected;
            }
            node.ImageKey = GetImageKey(image);
            node.SelectedImageKey = GetImageKey(selected);
        }

        /// <summary>
        /// Puts each distinct image once into the tree's image list and gives its key.
        /// </summary>
        private string GetImageKey(Image image)
        {
            if (image == null)
                return "";
            string key;
            if (!m_imageKeys.TryGetValue(image, out key))
            {
                if (m_images == null)
                {
                    m_images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                    ImageList = m_images;
                }
                key = m_imageKeys.Count.ToString();
                m_images.Images.Add(key, image);
                m_imageKeys.Add(image, key);
            }
            return key;
        }
    }
}
