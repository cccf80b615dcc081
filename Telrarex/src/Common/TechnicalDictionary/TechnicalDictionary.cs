/*
 * Keeps a process-wide tree of dictionary nodes in one flat list, linked by ID and ParentID. It
 * reads that tree from XML and writes it back with XmlSerializer. Instance is built lazily with
 * the three fixed roots and their default categories, and Load swaps in a dictionary read from a
 * file. LoadDictionary converts files that lack a TechnicalNotesRoot node: it renumbers IDs, adds
 * the fixed roots 1, 4 and 5, and sets _needMerge. Load then merges the entries from the template
 * file next to the assembly into the loaded tree, using CreatePath to match or create each node's
 * ancestors by name.
 */
namespace Telrarex.Common.TechnicalDictionary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using Telrarex.Helpers;

    public class TechnicalDictionary
    {
        /// <summary>
        /// Protected, so outside code gets a dictionary from Instance or LoadDictionary rather than
        /// constructing one.
        /// </summary>
        protected TechnicalDictionary()
        {
            this.NodeList = new List<Node>();
        }

        /// <summary>
        /// Set by LoadDictionary whenever it upgrades an older file. Nothing in this class clears
        /// it, so once set it stays set for every later Load in the process.
        /// </summary>
        private static bool _needMerge;
        /// <summary>
        /// Singleton фабрика экземпляра TechnicalDictionary
        /// </summary>
        [XmlIgnore]
        private static TechnicalDictionary _instance;

        /// <summary>
        /// Created on first access and filled by LoadDefaultValues. Load replaces the field, so a
        /// reference held before Load keeps pointing to the old tree.
        /// </summary>
        [XmlIgnore]
        public static TechnicalDictionary Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TechnicalDictionary();
                    _instance.LoadDefaultValues();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Always reads through Instance, so it lists the current dictionary's nodes even after
        /// Load has replaced it.
        /// </summary>
        [XmlIgnore]
        public static List<Node> Nodes
        {
            get
            {
                return Instance.NodeList;
            }
        }
        
        [XmlIgnore]
        public static string DefaultDictionaryPath
        {
            get
            {
                // The shipped template sits in a Template folder beside the executing assembly.
                // Load uses it as the merge source after an upgrade.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Template\dictionary.xml";
            }
        }

        [XmlIgnore]
        public static string DefaultUserDictionaryPath
        {
            get
            {
                // Per-user copy under the roaming application-data folder. LoadDictionary compares
                // against this path to decide whether to write an upgraded tree back.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\SPDS Extension\dictionary.xml";
            }
        }

        /// <summary>
        /// Starts at 1, so IDs handed out begin at 1 and 0 stays free to mean "no parent" in
        /// ParentID.
        /// </summary>
        long _nextNodeId = 1;

        public List<Node> NodeList { get; set; }

        public long NextNodeID
        {
            get
            {
                return _nextNodeId;
            }
            set
            {
                _nextNodeId = value;
            }
        }

        /// <summary>
        /// Post-increment: returns the current value and advances the counter. For example, with
        /// NextNodeID 7 the call returns 7 and leaves 8.
        /// </summary>
        public long CreateNodeID()
        {
            return _nextNodeId++;
        }

        public static void Save(string fileName)
        {
            SaveDictionary(fileName, Instance);
        }

        /// <summary>
        /// A new StreamWriter overwrites any existing file. Any exception is caught and discarded,
        /// so the caller learns nothing about whether the write happened.
        /// </summary>
        public static void SaveDictionary(string fileName, TechnicalDictionary dictionary)
        {
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(TechnicalDictionary));
                TextWriter writer = new StreamWriter(fileName);
                xmlSer.Serialize(writer, dictionary);
                writer.Close();
            }
            catch (Exception)
            {
            }
        }

        public static bool Load(string fileName)
        {
            // If LoadDictionary fails it returns null, and the merge is then skipped.
            _instance = LoadDictionary(fileName);
            // Only the upgraded case merges. A file that already has the current layout is used
            // exactly as read.
            if (_needMerge && _instance != null)
            {
                var extDict = LoadDictionary(DefaultDictionaryPath);
                if (extDict != null)
                    _instance.Merge(extDict);
            }

            // On failure _instance becomes null, and the next Instance access builds a fresh
            // default dictionary.
            return _instance != null;
        }

        public static TechnicalDictionary LoadDictionary(string fileName)
        {
            try
            {
                TechnicalDictionary dictionary = new TechnicalDictionary();
                // DTDs are refused and input is capped at 10,240,000 characters, with 2,048 from
                // entities. Breaking these rules throws, and the catch below turns that into a
                // null result.
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    ValidationType = ValidationType.None,
                    IgnoreComments = true,
                    MaxCharactersInDocument = 1024 * 10000,
                    MaxCharactersFromEntities = 1024 * 2,
                    CloseInput = true
                };

                // The reader walks the document flatly instead of deserializing it, so element
                // names are matched case-insensitively wherever they appear.
                using (XmlReader reader = XmlReader.Create(new FileStream(fileName, FileMode.Open, FileAccess.Read), settings))
                {
                    Node currentNode = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (string.Equals(reader.Name, "Node", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Each opening Node element starts a fresh node. Child
                                    // elements fill it in only while one is open, and elements
                                    // outside a Node are ignored.
                                    currentNode = new Node() { Dictionary = dictionary };
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "ID", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.ID = reader.ReadElementContentAsLong();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "ParentID", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.ParentID = reader.ReadElementContentAsLong();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "Name", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.Name = reader.ReadElementContentAsString();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "Type", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.Type = XmlReaderHelper.ReadElementContentAsEnum<NodeType>(reader);
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "Editable", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.Editable = reader.ReadElementContentAsBoolean();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "Position", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.Position = reader.ReadElementContentAsLong();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "DisplayText", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Assigns into the existing Text object rather than replacing
                                    // it.
                                    currentNode.Text.DisplayText = reader.ReadElementContentAsString();
                                }
                                else if (currentNode != null && string.Equals(reader.Name, "MTextContent", StringComparison.OrdinalIgnoreCase))
                                {
                                    currentNode.Text.MTextContent = reader.ReadElementContentAsString();
                                }
                                else if (string.Equals(reader.Name, "NextNodeID", StringComparison.OrdinalIgnoreCase))
                                {
                                    dictionary.NextNodeID = reader.ReadElementContentAsLong();
                                }

                                break;
                            case XmlNodeType.EndElement:
                                // A node reaches NodeList only when its closing tag is read, so a
                                // Node left unclosed at the end of the file is dropped.
                                if (currentNode != null && string.Equals(reader.Name, "Node", StringComparison.OrdinalIgnoreCase))
                                {
                                    dictionary.NodeList.Add(currentNode);
                                    currentNode = null;
                                }
                                break;
                        }
                    }

                }

                // True when no node is the notes root, which marks the older layout. The check
                // also holds for a file with no nodes at all, so an empty file gets upgraded.
                bool v1_2 = dictionary.NodeList.All(node => node.Type != NodeType.TechnicalNotesRoot);
                if (v1_2)
                {
                    TechnicalDictionary v1_3 = null;
                    foreach (var node in dictionary.NodeList)
                    {
                        // Ordinary IDs from 3 move up by three, past the new fixed roots 3-5.
                        if (node.ID >= 3)
                            node.ID += 3;

                        // This check runs after the shift above, so an old root with ID 3 or more
                        // is moved and then overwritten with 2.
                        if (node.Type == NodeType.TechnicalSpecificationsRoot)
                        {
                            node.Type = NodeType.GenericNode; node.ID = 2;
                        }

                        if (node.Type == NodeType.TechnicalConditionsRoot)
                        {
                            node.Type = NodeType.GenericNode; node.ID = 3;
                        }

                        // Remaps all parent links: ordinary parents from 3 move up by three, old
                        // top level 0 goes to 1 (notes root), 1 to 2 and 2 to 3. The else chain
                        // keeps a node from being shifted twice, e.g. parent 1 becomes 2 and stops there.
                        if (node.ParentID >= 3)
                            node.ParentID += 3;
                        else if (node.ParentID == 2)
                            node.ParentID = 3;
                        else if (node.ParentID == 1)
                            node.ParentID = 2;
                        else if (node.ParentID == 0)
                            node.ParentID = 1;
                    }

                    // The new fixed roots take IDs 1, 4 and 5, which the renumbering above left
                    // free. The two converted roots already sit at 2 and 3.
                    dictionary.NodeList.Add(Node.ConverterCreate(1, dictionary,
                        "Технические надписи",
                        NodeType.TechnicalNotesRoot,
                        false));

                    dictionary.NodeList.Add(Node.ConverterCreate(4, dictionary,
                        "Соединения. ГОСТ",
                        NodeType.DeadJointGOSTRoot,
                        false));

                    dictionary.NodeList.Add(Node.ConverterCreate(5, dictionary,
                        "Определения маркера помещения",
                        NodeType.AreaMarkDefinitions,
                        false));

                    // Covers both the three-slot shift and the largest ID in use. For example, old
                    // NextNodeID 10 with a largest shifted ID of 12 gives max(13, 13) = 13.
                    dictionary.NextNodeID = Math.Max(dictionary.NextNodeID + 3, dictionary.NodeList.Max(n => n.ID) + 1);

                    // When the user file itself was read, the upgraded tree is written back to it
                    // and read again so the caller gets a normally parsed copy. The flag makes Load
                    // merge the shipped entries afterwards.
                    if (string.Equals(Path.GetFullPath(fileName), Path.GetFullPath(DefaultUserDictionaryPath), StringComparison.OrdinalIgnoreCase))
                    {
                        SaveDictionary(DefaultUserDictionaryPath, dictionary);
                        // The saved file now contains a notes root, so this nested load does not
                        // upgrade again and does not recurse further.
                        v1_3 = LoadDictionary(DefaultUserDictionaryPath);
                    }
                    else
                        v1_3 = dictionary;
                    _needMerge = true;
                    return v1_3;
                }

                return dictionary;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public Node CreateNode(Node parent, string nodeName, NodeType nodeType, bool editable)
        {
            var node = Node.Create(this, nodeName, nodeType, editable);
            // ParentID 0 marks a top-level node, the same convention the upgrade and CreatePath
            // use.
            node.ParentID = (parent == null ? 0 : parent.ID);
            // Appends after the parent's existing children by taking its current child count as
            // the position.
            node.Position = node.Parent.Children.Count;
            return node;
        }

        /// <summary>
        /// Unlike the other overload, this one leaves Position unset. Merge uses it for text nodes.
        /// </summary>
        public Node CreateNode(Node parent, NodeText nodeText)
        {
            var node = Node.Create(this, nodeText);
            node.ParentID = parent == null ? 0 : parent.ID;
            return node;
        }

        public void RemoveNode(Node node)
        {
            // Children are removed depth-first before their parent, so no descendant is left in
            // NodeList pointing to a removed ID.
            foreach (var child in node.Children)
            {
                RemoveNode(child);
            }

            NodeList.Remove(node);
        }

        Node _ttnRoot;
        public Node TechnicalNotes
        {
            get
            {
                // Only this root getter runs LoadDefaultValues, which recreates any missing fixed
                // root before the lookup. The cached result lives until this instance is
                // discarded.
                if (_ttnRoot == null)
                {
                    LoadDefaultValues();
                    _ttnRoot = NodeList.Where(node => node.Type == NodeType.TechnicalNotesRoot).FirstOrDefault();
                }
                return _ttnRoot;
            }
        }

        Node _tdjRoot;
        /// <summary>
        /// Looked up and cached on first call. It stays null if the list has no node of that type,
        /// and each later call then searches again.
        /// </summary>
        public Node DeadJointGOST
        {
            get
            {
                if (_tdjRoot == null)
                {
                    _tdjRoot = NodeList.Where(node => node.Type == NodeType.DeadJointGOSTRoot).FirstOrDefault();
                }
                return _tdjRoot;
            }
        }

        Node _amdRoot;
        public Node AreaMarkDefinitions
        {
            get
            {
                if (_amdRoot == null)
                {
                    _amdRoot = NodeList.Where(node => node.Type == NodeType.AreaMarkDefinitions).FirstOrDefault();
                }
                return _amdRoot;
            }
        }

        /// <summary>
        /// Each of the three roots is checked on its own. Its default child categories are created
        /// only when that root is missing, so repeated calls add nothing. Exceptions are swallowed,
        /// and whatever was created before a failure remains.
        /// </summary>
        private void LoadDefaultValues()
        {
            try
            {
                Node ttnRoot = NodeList.Where(node => node.Type == NodeType.TechnicalNotesRoot).FirstOrDefault();
                if (ttnRoot == null)
                {
                    ttnRoot = CreateNode(null,
                        "Технические надписи",
                        NodeType.TechnicalNotesRoot,
                        false);

                    var lssTtn = CreateNode(ttnRoot,
                        "Технические требования",
                        NodeType.GenericNode,
                        false);

                    var lssTtu = CreateNode(ttnRoot,
                        "Технические условия",
                        NodeType.GenericNode,
                        false);
                }

                Node dGostRoot = NodeList.Where(node => node.Type == NodeType.DeadJointGOSTRoot).FirstOrDefault();
                if (dGostRoot == null)
                {
                    dGostRoot = CreateNode(null,
                        "Соединения. ГОСТ",
                        NodeType.DeadJointGOSTRoot,
                        false);

                    var js = CreateNode(dGostRoot,
                        "Соединения сварные",
                        NodeType.GenericNode,
                        false);

                    var jg = CreateNode(dGostRoot,
                        "Соединения клеевые",
                        NodeType.GenericNode,
                        false);

                    var jz = CreateNode(dGostRoot,
                        "Соединения сшиванием",
                        NodeType.GenericNode,
                        false);

                    var js2 = CreateNode(dGostRoot,
                        "Соединения скобками",
                        NodeType.GenericNode,
                        false);

                    var jpaj = CreateNode(dGostRoot,
                        "Соединения паяные",
                        NodeType.GenericNode,
                        false);
                }

                Node amdRoot = NodeList.Where(node => node.Type == NodeType.AreaMarkDefinitions).FirstOrDefault();
                if (amdRoot == null)
                {
                    amdRoot = CreateNode(null,
                        "Определения маркера помещения",
                        NodeType.AreaMarkDefinitions,
                        false);

                    var nppb = CreateNode(amdRoot,
                        "Категория взрывопожарной и пожарной опасности",
                        NodeType.GenericNode,
                        false);

                    var npp = CreateNode(amdRoot,
                        "Назначение помещения",
                        NodeType.GenericNode,
                        false);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Walks the path from the top down. The first element is matched by name among top-level
        /// nodes, each later one by name among the current node's children. Any missing step is
        /// created with the path node's type and editable flag. Returns the last node, or null for
        /// an empty path. For example, with A present and B absent, the path A, B, C reuses A and
        /// creates B and then C under it.
        /// </summary>
        private Node CreatePath(LinkedList<Node> path)
        {
            Node current = null;
            Node result = null;
            foreach (var node in path)
            {
                var editable = node.Editable;
                if (current == null)
                {
                    result = NodeList.Where(n => n.Name == node.Name && n.ParentID == 0).FirstOrDefault();
                }
                else
                {
                    result = current.Children.Where(n => n.Name == node.Name).FirstOrDefault();
                }

                if (result == null)
                {
                    result = CreateNode(current, node.Name, node.Type, editable);
                }
                current = result;
            }

            return result;
        }

        /// <summary>
        /// For each external node, its path is ensured in this tree. Text nodes are added under their
        /// parent only if no sibling text node has equal Text. Node.Path leaves a text node out, so
        /// for a text node only its parent is matched or created.
        /// </summary>
        public void Merge(TechnicalDictionary extDict)
        {
            foreach (var node in extDict.NodeList)
            {
                Node nodeParent = null;
                nodeParent = CreatePath(node.Path);

                // Equality of Text decides whether the entry already exists, so merging the same
                // template twice adds no duplicate text nodes.
                if (node.Type == NodeType.TextNode && nodeParent != null &&
                    !nodeParent.Children.Where(n => n.Type == NodeType.TextNode && n.Text == node.Text).Any())
                {
                    var newNode = CreateNode(nodeParent, node.Text);
                }
            }
        }
    }
}
