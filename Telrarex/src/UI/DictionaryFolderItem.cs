/*
 * Wraps technical-dictionary folder nodes as tree view-model items, with DictionaryFolderRoot as a
 * top item that has no dictionary node of its own. Each item builds its Children list on first
 * read from its node's children. It numbers any unpositioned nodes, orders the list by Position,
 * and keeps the list cached until AddChild or RemoveChild drops it and raises a "Children" change.
 * Name edits write through to the node, and the move flags compare Position with the sibling
 * count. Creating and removing nodes goes through TechnicalDictionary.Instance.
 */
using System.ComponentModel;
using Telrarex.Common;
using Telrarex.Common.TechnicalDictionary;
using System.Collections.Generic;
using System.Linq;
using Telrarex.Properties;
using System;

namespace Telrarex.UI
{
    /// <summary>
    /// Класс, определяющий элемент в папке словаря технических примечаний
    /// </summary>
    public class DictionaryFolderItem : ViewModelBase
    {
        //----------------------------------------------------------------------------------
        #region Constructors
        //----------------------------------------------------------------------------------
        public DictionaryFolderItem()
        { }

        /// <summary>
        /// The caption is copied from the node once here; a node name changed later without the
        /// Name setter does not reach DisplayName.
        /// </summary>
        public DictionaryFolderItem(Node node)
        {
            _node = node;
            DisplayName = node.Name;
        }
        //----------------------------------------------------------------------------------
        #endregion Constructors
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Public properties
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Признак "Имя"
        /// </summary>
        public virtual string Name
        {
            get { return _node.Name; }
            set
            {
                // The caption and the stored node name are updated together before the
                // notification, so a binding that rereads either one sees the new value.
                DisplayName = value;
                _node.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Признак "Родитель"
        /// </summary>
        public virtual DictionaryFolderItem Parent { get; set; }

        /// <summary>
        /// Признак "Дети"
        /// </summary>
        public virtual List<DictionaryFolderItem> Children
        {
            get
            {
                // A null cache means the list has not been built yet or was discarded by AddChild
                // or RemoveChild.
                if (_children == null)
                {
                    // Only GenericNode children become folder items, each with this item as
                    // Parent. The list is put in name order first so that the numbering below
                    // follows names.
                    _children = (from node in _node.Children
                                 where (node.Type == NodeType.GenericNode)
                                 select new DictionaryFolderItem(node) { Parent = this }).OrderBy(item => item.Name).ToList();

                    // Nodes still at Position -1 are numbered 1, 2, ... in name order, and the
                    // number is written back into the node itself. The counter advances only for
                    // such nodes. Example: children B(-1), A(-1), C(5) become A=1, B=2, C=5.
                    int ind = 0;
                    foreach (DictionaryFolderItem item in _children)
                    {
                        if (item.Node.Position == -1)
                        {
                            item.Node.Position = ++ind;
                        }
                    }

                    // Final display order is by Position, so nodes that already had a position and
                    // newly numbered ones are merged into one sequence.
                    _children.Sort((node1, node2) => node1.Node.Position.CompareTo(node2.Node.Position));
                }

                return _children;
            }
        }

        /// <summary>
        /// Признак "Узел словаря"
        /// </summary>
        public virtual Node Node { get { return _node; } }

        /// <summary>
        /// Проверка корректности имени записи в справочнике технических примечаний
        /// </summary>
        /// <param name="name">Имя записи</param>
        /// <returns>true - имя корректно, false - имя не корректно</returns>
        public static bool ValidateName(string name)
        {
            // A name is valid when it is non-empty and contains none of '@', '.', ',' or '!'. For
            // example "Notes 1" passes and "Notes.1" fails.
            return (!string.IsNullOrEmpty(name) && (-1 == name.IndexOfAny(new char[] { '@', '.', ',', '!' })));
        }

        /// <summary>
        /// Признак "Редактируемый ли группировщик"
        /// </summary>
        public virtual bool IsEditableFolder { get { return _node.Editable; } }

        /// <summary>
        /// Признак "Редактируемый ли элемент"
        /// </summary>
        public virtual bool IsEditableItem { get { return _node.Type == NodeType.GenericNode; } }

        /// <summary>
        /// Признак "Можно ли элемент двигать вверх"
        /// </summary>
        public virtual bool IsMovableUp
        {
            get
            {
                // Position 1 is the first slot, so only the first item reports that it cannot move
                // up.
                if (_node.Position == 1)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Признак "Можно ли элемент двигать вниз"
        /// </summary>
        public virtual bool IsMovableDown
        {
            get
            {
                // An item whose node has a parent node compares its Position with the number of
                // GenericNode siblings under that node. A top-level item compares with the count
                // of its view-model Parent's Children instead, so Parent must be set. Example:
                // among 3 generic siblings, Position 3 gives false.
                if (_node.Parent != null)
                {
                    if (_node.Position == _node.Parent.Children.Where(node => node.Type == NodeType.GenericNode).ToList().Count)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    if (_node.Position == Parent.Children.Count)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Признак "Логическая ли папка"
        /// </summary>
        public virtual bool IsLogicalFolder { get { return true; } }

        //----------------------------------------------------------------------------------
        #endregion Public properties
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Operations
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Добавление нового дочернего элемента к текущему
        /// </summary>
        /// <param name="name">Имя дочернего элемента</param>
        public virtual void AddChild(string name)
        {
            // The node is created under this item's node through the dictionary singleton. The
            // cache is then dropped so that the next Children read rebuilds and renumbers from the
            // node's current children.
            Node node = TechnicalDictionary.Instance.CreateNode(_node, name, NodeType.GenericNode, true);
            DictionaryFolderItem item = new DictionaryFolderItem(node) { Parent = this };

            _children = null;
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Удаление дочернего элемента из текущего
        /// </summary>
        /// <param name="item">Имя дочернего элемента</param>
        public virtual void RemoveChild(DictionaryFolderItem item)
        {
            // The cache is cleared before the dictionary removal and the event is raised after it.
            // A listener that rereads Children therefore rebuilds from the state after removal.
            _children = null;
            TechnicalDictionary.Instance.RemoveNode(item._node);

            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Удаление текущего элемента
        /// </summary>
        public virtual void Remove()
        {
            // Removing does nothing for an item without a Parent or whose node is not editable.
            // Otherwise the parent performs the removal, so the parent's own cache is the one that
            // gets invalidated.
            if (Parent == null)
            {
                return;
            }

            if (!IsEditableFolder)
            {
                return;            
            }

            Parent.RemoveChild(this);
        }
        //----------------------------------------------------------------------------------
        #endregion Operations
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Protected fields
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Хранилется ссылка на узл словаря технических примечаний
        /// </summary>
        protected Node _node;

        /// <summary>
        /// Хранится коллекция дочернних элементов
        /// </summary>
        protected List<DictionaryFolderItem> _children;
        //----------------------------------------------------------------------------------
        #endregion Protected fields
        //----------------------------------------------------------------------------------
    }

    /// <summary>
    /// Данный класс определяет корневой элемент папки технических примечаний
    /// </summary>
    public class DictionaryFolderRoot : DictionaryFolderItem
    {
        /// <summary>
        /// The root has no dictionary node and takes its caption from resources. It overrides Name,
        /// IsEditableFolder and Children so that those do not read _node.
        /// </summary>
        public DictionaryFolderRoot()
        {
            _node = null;
            DisplayName = Resources.TechnicalNotes;
        }

        /// <summary>
        /// Имя корневого элемента
        /// </summary>
        public override string Name
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Редактируемый ли элемент
        /// </summary>
        public override bool IsEditableFolder
        {
            get
            {
                // Returning false makes Remove a no-op for the root even if a Parent were
                // assigned.
                return false;
            }
        }

        /// <summary>
        /// Дочерние элементы
        /// </summary>
        public override List<DictionaryFolderItem> Children
        {
            get
            {
                if (_children == null)
                {
                    // Top-level entries are dictionary nodes with ParentID 0 that are not
                    // TextNode. Unlike the base getter there is no name sort first, so
                    // unpositioned nodes are numbered in the order TechnicalDictionary.Nodes
                    // yields them, then the list is sorted by Position.
                    _children = (from node in TechnicalDictionary.Nodes
                                 where ((node.ParentID == 0) && !(node.Type == NodeType.TextNode))
                                 select new DictionaryFolderItem(node) { Parent = this }).ToList();

                    int ind = 0;
                    foreach (DictionaryFolderItem item in _children)
                    {
                        if (item.Node.Position == -1)
                        {
                            item.Node.Position = ++ind;
                        }
                    }

                    _children.Sort((node1, node2) => node1.Node.Position.CompareTo(node2.Node.Position));
                }

                return _children;
            }
        }

        /// <summary>
        /// Логическая ли папка
        /// </summary>
        public override bool IsLogicalFolder { get { return true; } }
    }
}
