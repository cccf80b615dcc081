/*
 * A tool window that shows the technical-notes dictionary as a folder tree and a list of text
 * items, and inserts a chosen item into the text editor. One instance is reachable through
 * Current; closing the form clears it so the next access builds a new one. The last selected tree
 * node's ID is kept in a static field at closing and reselected when a new instance builds its
 * tree.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Telrarex.Common;
using Telrarex.Common.TechnicalDictionary;
using Telrarex.Entities;
using Telrarex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

namespace Telrarex.UI
{
  public class TextHintsForm : Form
  {
    #region Singleton Pattern

    static TextHintsForm _textHintsForm = null;
    public static TextHintsForm Current
    {
      get
      {
        // Created lazily on first access; reset to null by Close and OnClosed.
        if (_textHintsForm == null)
          _textHintsForm = new TextHintsForm();
        return _textHintsForm;
      }
    }
    #endregion

    #region Static Methods
    public static void ShowModeless()
    {
      // This overload turns auto-numbering on before showing the form.
      Current.AutoNumbering = true;
      Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(Current);
    }
    public static void ShowModeless(Action<TextHintsForm> action)
    {
      Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(Current);
    }
    public static void Close()
    {
      ((Form)Current).Close();
      _textHintsForm = null;
    }
    #endregion

    #region Properties
    public string SpecificationsPath { get; set; }
    public bool AutoNumbering { get; set; }
    protected TechnicalDictionaryView _tdv = new TechnicalDictionaryView(TechnicalDictionary.Instance.TechnicalNotes);
    #endregion

    /// <summary>
    /// Static so the choice survives between form instances; zero means none chosen yet.
    /// </summary>
    static long _defaultNodeId = 0; // Основной узел при открытии формы
    private readonly DictionaryFolderRoot _root = new DictionaryFolderRoot();
    protected TextHintsForm()
    {
      InitializeComponent();
      InitializeTree();
    }

    #region Tree initialization
    private void InitializeTree()
    {
      dataTreeView1.ItemName = item => ((DictionaryFolderItem) item).Name;
      dataTreeView1.ItemsSourcePath = "Children";
      dataTreeView1.ItemImage = item => ((DictionaryFolderItem) item).IsLogicalFolder ? Resources.folder_16x16 : Resources.page_16x16;
      dataTreeView1.DataSource = _root.Children;
      if (_defaultNodeId == 0)
      {
        Node node = TechnicalDictionary.Instance.TechnicalNotes;
        if (node != null)
        {
          // The first time, the default is the first child of the technical-notes root, or the
          // root itself when it has no children.
          _defaultNodeId = node.Children.Count > 0 ? node.Children.FirstOrDefault().ID : node.ID;
        }
      }
      dataTreeView1.SelectObject(x => x is DictionaryFolderItem && (x as DictionaryFolderItem).Node.ID == _defaultNodeId);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Clears the singleton so Current creates a fresh form after the window is closed by any
      // means.
      _textHintsForm = null;
    }

    #endregion // Tree initialization

    #region ListBox Dictionary Events
    private void hintsListBox_ActionClick(object sender, object listBoxItem)
    {
      // A non-null item of another type throws here; a null item is ignored.
      DictionaryTextItem item = (DictionaryTextItem)listBoxItem;
      if (item != null)
      {
        if (TextEditor.IsAvailable)
          TextEditor.InsertMTextContent(item.ContentText, AutoNumbering, _mcount++);
        else 
          System.Windows.Forms.MessageBox.Show(Resources.TextEditorNotPresent, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Insertion counter for the lifetime of this form instance.
    /// </summary>
    int _mcount = 1;

    #endregion

    #region TreeView Events
    private void dataTreeView1_AfterSelect(object sender, TreeViewEventArgs e)
    {
      if (e != null)
      {
        // Each tree selection rebuilds the item list for the selected node and shows items by
        // DisplayName.
        Node node = ((DictionaryFolderItem)e.Node.Tag).Node;
        _textItems = new DictionaryTextItems(node);
        hintsListBox.DataSource = _textItems.Items;
        this.hintsListBox.DisplayMember = "DisplayName";
        if (this.hintsListBox.CanFocus)
          this.hintsListBox.Focus();
      }
    }

    private void dataTreeComboBox_SelectedNodeChanged(object sender, object nodeTag)
    {
      if (nodeTag != null)
      {
        DictionaryFolderItem dfItem = (DictionaryFolderItem)nodeTag;
        Node node = dfItem.Node;
        // Shows template strings for the node's templates by their Text member rather than by
        // DisplayName.
        hintsListBox.DisplayMember = "Text";
        hintsListBox.DataSource = TechnicalDictionaryView.GetTemplates(node);
        if (this.hintsListBox.CanFocus)
          this.hintsListBox.Focus();
      }
    }

    private DictionaryTextItems _textItems;
    #endregion // TreeView Events

    private void TextHintsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this.dataTreeView1.SelectedObject != null)
      {
        Node node = ((DictionaryFolderItem)this.dataTreeView1.SelectedObject).Node;
        // Keeps the previous default when the selected item has no node.
        _defaultNodeId = node != null ? node.ID : _defaultNodeId;
      }
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextHintsForm));
      this.dataTreeView1 = new Telrarex.Controls.DataTreeView();
      this.hintsListBox = new Telrarex.Controls.TextListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // dataTreeView1
      // 
      this.dataTreeView1.DataSource = null;
      this.dataTreeView1.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.dataTreeView1.HideSelection = false;
      this.dataTreeView1.ItemDefaultImage = null;
      this.dataTreeView1.ItemExpandedImage = null;
      this.dataTreeView1.ItemExpandedSelectedImage = null;
      this.dataTreeView1.ItemFilter = null;
      this.dataTreeView1.ItemImage = null;
      this.dataTreeView1.ItemName = null;
      this.dataTreeView1.ItemSelectedImage = null;
      this.dataTreeView1.ItemsSourcePath = null;
      resources.ApplyResources(this.dataTreeView1, "dataTreeView1");
      this.dataTreeView1.Name = "dataTreeView1";
      this.dataTreeView1.SelectedObject = null;
      this.dataTreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dataTreeView1_AfterSelect);
      // 
      // hintsListBox
      // 
      this.hintsListBox.ActionButtonSize = new System.Drawing.Size(80, 25);
      resources.ApplyResources(this.hintsListBox, "hintsListBox");
      this.hintsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.hintsListBox.HoverItemColor1 = System.Drawing.SystemColors.ButtonShadow;
      this.hintsListBox.HoverItemColor2 = System.Drawing.SystemColors.ButtonFace;
      this.hintsListBox.Name = "hintsListBox";
      this.hintsListBox.SelectedItemColor = System.Drawing.SystemColors.ButtonFace;
      this.hintsListBox.ShowActionButton = true;
      this.hintsListBox.ShowItemIndex = true;
      this.hintsListBox.ActionClick += new Telrarex.Controls.TextListBox.ActionButtonEventHandler(this.hintsListBox_ActionClick);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // TextHintsForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.dataTreeView1);
      this.Controls.Add(this.hintsListBox);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "TextHintsForm";
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextHintsForm_FormClosing);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private Telrarex.Controls.TextListBox hintsListBox;
    private Telrarex.Controls.DataTreeView dataTreeView1;
    private System.Windows.Forms.Label label1;

    #endregion

  }
}
