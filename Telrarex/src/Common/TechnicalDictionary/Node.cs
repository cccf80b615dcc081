/*
 * Models technical-dictionary nodes as a flat list linked by ParentID. The factory methods assign
 * IDs and register nodes, and Parent, Children and Path rebuild the tree on demand by scanning the
 * owning dictionary's NodeList. Only the IDs, name, type, flags, position and text are
 * XML-serialized. The Dictionary back-reference is excluded, so a deserialized node has it null,
 * and Parent (for a non-zero ParentID), Children and Path need it set again before they work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Telrarex.Common.TechnicalDictionary
{
    /// <summary>
    /// Представляет узел технического словаря.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// ID 0 marks "no node": a ParentID of 0 makes a node a root, and 1 is the lowest real ID.
        /// </summary>
        public const long UndefinedID            =  0L;
        public const long FirstID                =  1L;
        public const bool EditableNode           =  true;
        public const long NodePosition           = -1L;

        /// <summary>
        /// Defaults give a root node (ParentID 0) that is editable, has Position -1 and has an
        /// empty NodeText, so Text is never null unless a caller replaces it.
        /// </summary>
        public Node()
        {
            this.ID       = Node.UndefinedID;
            this.ParentID = Node.UndefinedID;
            this.Type     = NodeType.GenericNode;
            this.Editable = EditableNode;
            this.Position = NodePosition;
            this.Text     = new NodeText();
        }

        /// <summary>
        /// Draws a fresh ID from the dictionary and registers the node. ParentID stays 0, so the
        /// node is a root until the caller sets ParentID.
        /// </summary>
        public static Node Create(TechnicalDictionary dictionary, string nodeName, NodeType nodeType, bool editableSet)
        {
            var node = new Node
            {
                ID = dictionary.CreateNodeID(),
                Dictionary = dictionary,
                Type = nodeType,
                Editable = editableSet,
                Name = nodeName
            };
            // Registration goes through the static TechnicalDictionary.Nodes, not through the
            // dictionary instance passed in.
            TechnicalDictionary.Nodes.Add(node);

            return node;
        }

        /// <summary>
        /// Unlike Create, this keeps the caller's id, does not ask the dictionary for a new ID and
        /// does not add the node to TechnicalDictionary.Nodes, so duplicate IDs are not checked
        /// here.
        /// </summary>
        public static Node ConverterCreate(long id, TechnicalDictionary dictionary, string nodeName, NodeType nodeType, bool editableSet)
        {
            var node = new Node
            {
                ID = id,
                Dictionary = dictionary,
                Type = nodeType,
                Editable = editableSet,
                Name = nodeName
            };

            return node;
        }

        /// <summary>
        /// Builds a text node named "Text" that carries the given NodeText. Editable keeps its
        /// default of true, and ParentID stays 0 until the caller links the node.
        /// </summary>
        public static Node Create(TechnicalDictionary dictionary, NodeText text)
        {
            var node = new Node
            {
                ID = dictionary.CreateNodeID(),
                Dictionary = dictionary,
                Name = "Text",
                Text = text,
                Type = NodeType.TextNode
            };
            TechnicalDictionary.Nodes.Add(node);

            return node;
        }

        #region [Support for XmlSerialization]

        /// <summary>
        /// Идентификатор узла.
        /// </summary>
        public Int64    ID                { get; set; }

        /// <summary>
        /// Идентификатор родительского узла.
        /// </summary>
        public Int64    ParentID          { get; set; }

        /// <summary>
        /// Имя узла.
        /// </summary>
        public String   Name              { get; set; }

        /// <summary>
        /// Тип узла.
        /// </summary>
        public NodeType Type              { get; set; }

        /// <summary>
        /// Признак редатируемоти узла.
        /// </summary>
        public Boolean  Editable          { get; set; }

        /// <summary>
        /// Defaults to -1 from the constructor, and none of the factory methods shown change it.
        /// </summary>
        public Int64    Position          { get; set; }

        /// <summary>
        /// Replaced only by the text-node Create. Every other node keeps the empty NodeText from
        /// the constructor.
        /// </summary>
        public NodeText Text              { get; set; }

        #endregion

        /// <summary>
        /// Техничеcкий словарь, к которому относится узел.
        /// </summary>
        [XmlIgnoreAttribute()]
        public TechnicalDictionary Dictionary { get; set; }

        /// <summary>
        /// Получить родительский узел.
        /// </summary>
        [XmlIgnoreAttribute()]
        public Node Parent
        {
            get
            {
                var parentNode = default(Node);
                // A ParentID of 0 returns null without touching Dictionary. This ends the upward
                // walk in Path.
                if (this.ParentID == UndefinedID)
                    return parentNode;
                else
                {
                    // This is a linear scan of NodeList. A ParentID with no matching node also
                    // yields null, so a dangling link looks the same as a root.
                    return (from node in this.Dictionary.NodeList
                            where node.ID == this.ParentID
                            select node).FirstOrDefault();
                }

            }
        }

        /// <summary>
        /// Получить список дочерних узлов.
        /// </summary>
        [XmlIgnoreAttribute()]
        public List<Node> Children
        {
            get
            {
                // Builds a new list on every call, in NodeList order. A node whose ID is still 0
                // would collect every root node as its children.
                return (from node in this.Dictionary.NodeList
                        where node.ParentID == this.ID
                        select node).ToList();
            }
        }

        /// <summary>
        /// Получить путь к данному узлу.
        /// </summary>
        [XmlIgnoreAttribute()]
        public LinkedList<Node> Path
        {
            get
            {
                var path = new LinkedList<Node>();
                
                // A text node leaves itself out of its own path. For root A (ID 1), child B
                // (ParentID 1) and text node T (ParentID 2), both B.Path and T.Path are [A, B].
                if (this.Type != NodeType.TextNode)
                    path.AddLast(this);

                // Each ancestor is prepended, so the root ends up first. A cycle in the ParentID
                // links would keep this loop running without end.
                for (var node = this.Parent; node != null; node = node.Parent)
                    path.AddFirst(node);

                return path;
            }
        }

        /// <summary>
        /// Получить представление узла. 
        /// </summary>
        /// <returns>Имя узла</returns>
        public override string ToString()
        {
			// Returns null for a node whose Name was never set.
			return this.Name;
        }
    }
}
