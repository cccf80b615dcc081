/*
 * Exposes technical-note text records to the UI. DictionaryTextItem wraps one TextNode and edits
 * its display and content text in place. DictionaryTextItems lists the text records directly under
 * one folder node. That list is built once from TechnicalDictionary.Nodes by matching ParentID to
 * the folder's ID, and afterwards it is only changed by AddNew and Remove, never rebuilt.
 */
using System;
using System.Collections.Generic;
using Telrarex.Common;
using Telrarex.Common.TechnicalDictionary;
using System.ComponentModel;
using System.Linq;


namespace Telrarex.UI
{
    /// <summary>
    /// Класс, определяющий запись в справочнике
    /// </summary>
    public class DictionaryTextItem: ViewModelBase
    {  
        //----------------------------------------------------------------------------------
        #region Constructors
        //----------------------------------------------------------------------------------
        public DictionaryTextItem(Node node)
        {
            // The node must carry a Text object; the caption is copied from its display text once
            // here.
            _node = node;

            DisplayName = node.Text.DisplayText;            
        }
        //----------------------------------------------------------------------------------
        #endregion Constructors
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Public properties
        //----------------------------------------------------------------------------------

        /// <summary>
        /// Хранимый узел
        /// </summary>
        public Node Node { get { return _node; } }

        /// <summary>
        /// Признак "Отображаемый текст"
        /// </summary>
        public string DisplayText
        {
            get { return _node.Text.DisplayText; }
            set
            {
                // The caption and the node's display text are updated together, then a DisplayText
                // change is raised for bindings.
                DisplayName = value;
                _node.Text.DisplayText = value;
                OnPropertyChanged("DisplayText");
            }
        }


        /// <summary>
        /// Признак "Содержимое примечания"
        /// </summary>
        public string ContentText
        {
            get { return _node.Text.MTextContent; }
            // Writes straight to the node's content text and, unlike DisplayText, raises no change
            // notification.
            set { _node.Text.MTextContent = value; }
        }
        //----------------------------------------------------------------------------------
        #endregion Public properties
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Private fields
        //----------------------------------------------------------------------------------
        private Node _node;
        //----------------------------------------------------------------------------------
        #endregion Private fields
        //----------------------------------------------------------------------------------
    }

    /// <summary>
    /// Holds the text records of one folder. The parent node is fixed at construction, and its ID
    /// selects which dictionary nodes belong here.
    /// </summary>
    public class DictionaryTextItems: ViewModelBase
    {
        //----------------------------------------------------------------------------------
        #region Constructors
        //----------------------------------------------------------------------------------
        public DictionaryTextItems(Node parentNode)
        {
            _parentNode = parentNode;
        }
        //----------------------------------------------------------------------------------
        #endregion Constructors
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Public properties
        //----------------------------------------------------------------------------------

        /// <summary>
        /// Признак "Записи справочника"
        /// </summary>
        public BindingList<DictionaryTextItem> Items
        {
            get
            {
                // The list is built on first access only; after that AddNew and Remove keep it in
                // step with their own changes.
                if (_items == null)
                {
                    // Selects TextNode entries whose ParentID equals the folder node's ID, in the
                    // order TechnicalDictionary.Nodes yields them, and wraps each in a
                    // DictionaryTextItem.
                    _items = (from node in TechnicalDictionary.Nodes
                              where (node.ParentID == _parentNode.ID) && (node.Type == NodeType.TextNode)
                              select new DictionaryTextItem(node)).ToBindingList();
                }

                return _items;
            }
        }
        //----------------------------------------------------------------------------------
        #endregion Public properties
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Operations
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Добавление записи в папку словаря примечаний
        /// </summary>
        /// <param name="displayText">Отображаемый текст</param>
        /// <param name="contentText">Содержимое примечания</param>
        /// <returns>Добавленная запись</returns>
        public DictionaryTextItem AddNew(string displayText, string contentText)
        {
            // The dictionary creates the node under the folder from a new NodeText holding both
            // texts. The wrapper is then appended through Items, which first builds the list if it
            // has not been read yet.
            Node node = TechnicalDictionary.Instance.CreateNode(_parentNode, new NodeText() { DisplayText = displayText, MTextContent = contentText });

            DictionaryTextItem item = new DictionaryTextItem(node);

            Items.Add(item);

            return item;
        }

        /// <summary>
        /// Удаление записи из папки словаря примечаний
        /// </summary>
        /// <param name="item">Удаляемая запись</param>
        public void Remove(DictionaryTextItem item)
        {
            // The wrapper leaves the bound list first. Its node is then removed from
            // TechnicalDictionary.Nodes directly, rather than through TechnicalDictionary.Instance
            // as in AddNew.
            Items.Remove(item);

            TechnicalDictionary.Nodes.Remove(item.Node);
        }
        //----------------------------------------------------------------------------------
        #endregion Operations
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Private fields
        //----------------------------------------------------------------------------------
        private Node _parentNode;

        /// <summary>
        /// Null until Items is first read.
        /// </summary>
        private BindingList<DictionaryTextItem> _items;
        //----------------------------------------------------------------------------------
        #endregion Private fields
        //----------------------------------------------------------------------------------
    }
}
