/*
 * Shows one category level of the shared dictionary. A root node is chosen directly or by
 * resolving a slash-separated name path. The direct children of that root are cached as
 * categories, and the root's path is kept as a string. GetTemplates lists the text nodes under a
 * category. Every query reads TechnicalDictionary.Nodes, so results follow the current instance.
 */
namespace Telrarex.Common.TechnicalDictionary
{
    using System.Linq;
    using System.Collections.Generic;

    public class TechnicalDictionaryView
    {
        private string _path;
        private Node _categoryRoot;
        private List<Node> _categories = new List<Node>();

        public TechnicalDictionaryView(Node root)
        {
            CategoryRoot = root;
        }

        public List<Node> Categories
        {
            get
            {
                return _categories;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // Either separator is accepted. A token with no match is skipped and the search
                // continues under the last matched node, so for "A/X/B" with X missing, B is
                // looked up under A.
                var tokens = value.Split(new char[] { '\\', '/' });
                long parentId = 0;
                Node parentNode = null;
                foreach (var token in tokens)
                {
                    var value1 = TechnicalDictionary.Nodes
                            .Where(node => node.Name == token && node.ParentID == parentId).FirstOrDefault();
                    if (value1 != null)
                    {
                        parentId = value1.ID;
                        parentNode = value1;
                    }
                }
                CategoryRoot = parentNode;
            }
        }

        public Node CategoryRoot
        {
            get
            {
                return _categoryRoot;
            }
            set
            {
                _categoryRoot = value;
                // The category list is a snapshot taken when the root is set, so nodes added later
                // do not appear until the root is set again.
                _categories = TechnicalDictionary.Nodes
                        .Where(node => node.ParentID == _categoryRoot.ID).ToList();
                _path = _categoryRoot.Path.ToString();             
            }
        }

        public static List<Node> GetTemplates(Node categoryNode)
        {
            // A null category gives an empty list, not null.
            if (categoryNode != null)
            {
                var result = TechnicalDictionary.Nodes
                            .Where(node => node.ParentID == categoryNode.ID && node.Type == NodeType.TextNode).ToList();
                return result;
            }
            return new List<Node>();
        }
    }
}
