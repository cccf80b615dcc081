/*
 * Shows the style collection from StyleManager as a tree and lets the user edit, create, delete,
 * import and export styles through the embedded PropertyCtrl. UpdateTree rebuilds the tree in one
 * of three layouts from the sorted, filtered list that GetStyles returns. Each style node's Tag
 * holds its own TreeNodeStyleChanger, and CurrentStyleChanger is the one whose working copy is
 * bound to the property grid. Selecting a node runs SetForEdit, which asks about pending edits
 * before switching, and then UpdateUI, which enables commands from the selected style's source.
 * Saving writes the change back to StyleManager, to the user profile file and to open drawing
 * databases, and the selected style class decides which example image is shown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

using Telrarex.Styles;
using Telrarex.Common;

namespace Telrarex.UI
{
  internal partial class StylesCtrl : UserControl
  {
    /// <summary>
    /// These resource strings serve both as the text of root category nodes and as image keys in
    /// the tree's second image list, and SetImage compares node text against them.
    /// </summary>
    private static readonly string PredefinedStr = Properties.Resources.PredefinedStr;
    private static readonly string UserProfileStr = Properties.Resources.UserProfileStr;
    private static readonly string DrawingStr = Properties.Resources.DrawingStr;

    /// <summary>
    /// Key names used in the designer image list's stream and copied into the tree's runtime image
    /// list.
    /// </summary>
    private static readonly string FolderClosedStr = "FolderClosed";
    private static readonly string FolderOpenStr = "FolderOpen";
    
    /// <summary>
    /// Static, so it is shared by every instance. Once demo styles have been generated and
    /// registered, GetStyles stops regenerating them; the debug init command resets it.
    /// </summary>
    private static bool s_demoStylesAdded = false;
    /// <summary>
    /// The three layouts that UpdateTree can build; its switch statement picks the builder for the
    /// current value.
    /// </summary>
    private enum StyleTreeMode
    {
      FullTree,
      TreeWithoutGroups,
      FlatList
    }
    /// <summary>
    /// Starts as TreeWithoutGroups, which is the tool button the designer marks as checked.
    /// </summary>
    private StyleTreeMode m_treeMode = StyleTreeMode.TreeWithoutGroups;

    private bool          m_demoMode;
    /// <summary>
    /// Bits set by the three filter buttons. Zero means no filter button is checked, and GetStyles
    /// then treats it as Predefined, UserProfile and Drawing all together.
    /// </summary>
    private StyleFlags    m_filterFlags;
    /// <summary>
    /// The style UpdateTree should select after a rebuild. Callers such as Delete set it before
    /// calling UpdateTree, and UpdateTree clears it on exit, including when an exception is caught.
    /// </summary>
    private Style         m_targetStyle;
    private StyleFilter   m_filter = new StyleFilter();
    private Font          m_boldFont;
    /// <summary>
    /// Set on every edit of the search text, so that leaving the box only rebuilds when the text
    /// has changed since the last search.
    /// </summary>
    private bool          m_filterTextChanged;
    /// <summary>
    /// Class name of the selected style's group with spaces removed, used to build the example
    /// image file names; an empty string means there is no example to show.
    /// </summary>
    private string        m_fileExampleName = "";

    public PropertyGrid PropertyGrid
    {
      get { return propertyCtrl.Grid; }
    }

    [Category("Design")]
    public bool ShowStatusBar
    {
      get { return statusStrip.Visible; }
      set
      {
        // The guard stops a repeated assignment from shrinking or growing the split container a
        // second time.
        if (value != statusStrip.Visible)
        {
          statusStrip.Visible = value;
          if (value)
            splitContainerMain.Height -= statusStrip.Height;
          else
            splitContainerMain.Height += statusStrip.Height;
        }
      }
    }
    /// <summary>
    /// Works like ShowStatusBar, but because the menu sits above the split container, its Top is
    /// also moved by the menu height.
    /// </summary>
    [Category("Design")]
    public bool ShowMenu
    {
      get { return menuStrip.Visible; }
      set
      {
        if (value != menuStrip.Visible)
        {
          menuStrip.Visible = value;
          if (value)
          {
            splitContainerMain.Height -= menuStrip.Height;
            splitContainerMain.Top += menuStrip.Height;
          }
          else
          {
            splitContainerMain.Height += menuStrip.Height;
            splitContainerMain.Top -= menuStrip.Height;
          }
        }
      }
    }
    /// <summary>
    /// Keeps the check marks of the two debug mode menu items opposite to each other and in step
    /// with the flag.
    /// </summary>
    internal bool DemoMode
    {
      get { return m_demoMode; }
      set
      {
        m_demoMode = value;
        realModeToolStripMenuItem.Checked = !m_demoMode;
        demoModeToolStripMenuItem.Checked = m_demoMode;
      }
    }

    /// <summary>
    /// The changer whose edited style is currently shown for editing, or null when no style node is
    /// being edited.
    /// </summary>
    internal TreeNodeStyleChanger CurrentStyleChanger { get; set; }

    private TreeNode CurrentTreeNode
    {
      get 
      {
        if (CurrentStyleChanger == null)
          return null;
        // Returns the node the current changer is attached to; SetForEdit can move a changer onto
        // another node after a rebuild.
        return CurrentStyleChanger.TreeNode;
      }
    }

    public StylesCtrl()
    {
      InitializeComponent();

      // Skips the runtime setup when the control is hosted in a designer.
      if (this.DesignMode)
        return;

      // A second image list is built so that each root category string maps to the icon of its
      // filter button, and folders keep their designer images.
      ImageList imageList2 = new ImageList();

      imageList2.Images.Add(FolderClosedStr, imageList.Images[FolderClosedStr]);
      imageList2.Images.Add(FolderOpenStr, imageList.Images[FolderOpenStr]);
      imageList2.Images.Add(PredefinedStr, toolStripButton_StandardOnly.Image);
      imageList2.Images.Add(UserProfileStr, toolStripButton_ShowUserStyles.Image);
      imageList2.Images.Add(DrawingStr, toolStripButton_ShowDrawingStyles.Image);

      treeView.ImageList = imageList2;

      treeView.ImageKey = FolderClosedStr;
      treeView.SelectedImageKey = FolderClosedStr;

      // Bold copy of the tree font, which CheckDefault applies to default styles.
      m_boldFont = new System.Drawing.Font(treeView.Font, FontStyle.Bold);

      // Starts with the example shown on the left: the tree's picture panel is shown and the
      // centre and right example panels are collapsed.
      leftToolStripMenuItem.Checked = true;
      splitContainerMain.Panel2Collapsed = splitContainerMainLeftProperty.Panel2Collapsed = true;
      splitContainerMainLeftTree.Panel2Collapsed = false;

      CurrentStyleChanger = null;
      // With no node selected, UpdateUI disables New, Delete, To Profile and Set Default, and
      // turns off Save and Cancel.
      UpdateUI();
    }

    /// <summary>
    /// Returns true only when a current changer exists and had non-hash changes, which are then
    /// reset; it returns false in every other case.
    /// </summary>
    public bool ResetCurrentNonHashProperties()
    {
      if (CurrentStyleChanger == null) return false;
      if (CurrentStyleChanger.HasNonHashChanges)
      {
        CurrentStyleChanger.ResetNonHashProperties();
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Rebuilds the whole tree for the current mode and filter, then reselects a style by Id,
    /// because every node and changer is recreated on each rebuild.
    /// </summary>
    public void UpdateTree(Style selectedStyle = null)
    {
      try
      {
        // When a filter is active that leaves out user profile styles, pending edits are checked
        // first. If the user cancels, the UserProfile bit and its button are switched back on so
        // that profile styles stay listed.
        if (m_filterFlags != 0 && (m_filterFlags & StyleFlags.UserProfile) == 0)
        {
          DialogResult res = CheckForStyleChanges();
          if (res == DialogResult.Cancel)
          {
            m_filterFlags |= StyleFlags.UserProfile;
            toolStripButton_ShowUserStyles.Checked = true;
          }
        }

        // The target is chosen in this order: the argument, then a target preset by the caller,
        // then the style of the node selected before the rebuild.
        if (selectedStyle != null)
          m_targetStyle = selectedStyle;
        else if (m_targetStyle == null && treeView.SelectedNode != null)
          m_targetStyle = GetStyle(treeView.SelectedNode);

        switch (m_treeMode)
        {
          case StyleTreeMode.FullTree:
            UpdateFullTree();
            break;
          case StyleTreeMode.TreeWithoutGroups:
            UpdateTreeWithoutGroups();
            break;
          case StyleTreeMode.FlatList:
            UpdateFlatList();
            break;
        }
        // Setting SelectedNode raises AfterSelect, so SetForEdit runs. Because the new node's
        // style has the same Id as the one being edited, SetForEdit moves the existing changer
        // onto the new node and keeps its pending edits.
        TreeNode nodeWithStyle = FindNodeByStyle(m_targetStyle);
        treeView.SelectedNode = nodeWithStyle;
        // If the target is gone, the grid is cleared and the changer is dropped, but only when
        // neither the target nor the changer's edited style has unsaved changes.
        if (nodeWithStyle == null)
        {
          if (m_targetStyle == null || !m_targetStyle.IsChanged)
          {
            propertyCtrl.Clear();
            if (CurrentStyleChanger != null && !CurrentStyleChanger.EditedStyle.IsChanged)
              CurrentStyleChanger = null;
          }
        }
        // Cleared so that an old target does not steer the next rebuild.
        m_targetStyle = null;
      }
      catch(Exception)
      {
        m_targetStyle = null;
      }
    }
    /// <summary>
    /// Returns OK when there is no changer or no changed property. Otherwise it asks Yes/No/Cancel.
    /// Yes saves, as a new style if the style is new. No deletes a new style and rebuilds the tree.
    /// For an existing style, No calls Save(true), which stores the edits as a new copy and reverts
    /// the original. Cancel returns at once and changes nothing.
    /// </summary>
    public DialogResult CheckForStyleChanges()
    {
      DialogResult res = DialogResult.OK;

      TreeNodeStyleChanger sc = CurrentStyleChanger;
      if (sc == null) return res;
      
      // The grid's object is used only if it carries the same Id as the changer's edited style;
      // otherwise the changer's copy is used.
      Style style = PropertyGrid.SelectedObject as Style;
      if (style == null || sc.EditedStyle.Id != style.Id)
        style = sc.EditedStyle;

      if (sc.IsPropertyChanged)
      {
        string message = style.IsNew ? Properties.Resources.StyleNewMessage : Properties.Resources.StyleChangedMessage;
        res = MessageBox.Show(message, Properties.Resources.StyleConfirmChanges, MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
        if (res == DialogResult.Cancel)
          return res;
        if (res == DialogResult.Yes)
          Save(style.IsNew);
        else if (res == DialogResult.No)
        {
          if (style.IsNew)
          {
            CurrentStyleChanger = null;
            sc.Delete();
            UpdateTree(null);
          }
          else
            Save(true);
        }
      }
      PropertyGrid.Refresh();
      // Runs whatever the answer was, so the node label follows a name edited in the grid.
      UpdateUserProfileName(sc);

      return res;
    }

    /// <summary>
    /// Copies the edited name to the node text and to the StyleManager entry with the same Id, and
    /// does this only when the label differs. A changer not attached to a node is ignored.
    /// </summary>
    private void UpdateUserProfileName(TreeNodeStyleChanger sc)
    {
      if (sc.TreeNode == null) return;

      string name = sc.EditedStyle.Name;
      if (sc.TreeNode.Text != name)
      {
        sc.TreeNode.Text = name;

        Style findStyle = StyleManager.Instance[sc.EditedStyle.Id];
        if (findStyle != null)
          findStyle.Name = name;

        propertyCtrl.Grid.Refresh();
      }
    }

    private void ShowError(string message)
    {
      MessageBox.Show(message, Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// SetStyle must run before SetImage and CheckDefault, because both read the changer that
    /// SetStyle stores in the Tag.
    /// </summary>
    private TreeNode Add(string text, Style style)
    {
      TreeNode node = treeView.Nodes.Add(text);
      SetStyle(node, style);
      SetImage(node);
      CheckDefault(node);
      return node;
    }

    private TreeNode Add(TreeNode parent, string text, Style style)
    {
      TreeNode node = parent.Nodes.Add(text);
      SetStyle(node, style);
      SetImage(node);
      CheckDefault(node);
      return node;
    }
    
    /// <summary>
    /// Each style node gets its own new changer. Group nodes get a null Tag, and SetImage relies on
    /// that to tell them apart from style nodes.
    /// </summary>
    private void SetStyle(TreeNode node, Style style)
    {
      if (style == null)
      {
        node.Tag = null;
        return;
      }
      
      TreeNodeStyleChanger changer = new TreeNodeStyleChanger(style);
      changer.TreeNode = node;

      node.Tag = changer;
    }

    /// <summary>
    /// Returns the changer's edited working copy, not the stored original. It returns null for
    /// group nodes and for a null node.
    /// </summary>
    private Style GetStyle(TreeNode node)
    {
      if (node == null) return null;

      if (node.Tag is TreeNodeStyleChanger)
        return (node.Tag as TreeNodeStyleChanger).EditedStyle;

      else
        return null;
    }
    private TreeNodeStyleChanger GetStyleChanger(TreeNode node)
    {
      if (node == null) return null;

      return node.Tag as TreeNodeStyleChanger;
    }

    /// <summary>
    /// Switches the grid to another changer. Selecting the node that is already being edited does
    /// nothing.
    /// </summary>
    private void SetForEdit(TreeNodeStyleChanger changer)
    {
      if (changer == CurrentStyleChanger)
        return;
      
      // Same style Id after a rebuild: the current changer, with any pending edits, replaces the
      // fresh changer in the new node's Tag, and the user is not asked.
      if (changer != null && CurrentStyleChanger != null && changer.EditedStyle.Id == CurrentStyleChanger.EditedStyle.Id)
      {
        CurrentStyleChanger.TreeNode = changer.TreeNode;
        changer.TreeNode.Tag = CurrentStyleChanger;
        return;
      }

      // On Cancel the previous node is selected again. The AfterSelect this raises finds
      // CurrentStyleChanger in that node's Tag and returns at the first check.
      if (CheckForStyleChanges() == DialogResult.Cancel)
      {
        treeView.SelectedNode = CurrentStyleChanger.TreeNode;
        return;
      }
      if (changer != null)
      {
        // The incoming changer's non-hash properties are reset before its style is bound to the
        // grid.
        changer.ResetNonHashProperties();
        PropertyGrid.SelectedObject = changer.EditedStyle;
      }
      else
        PropertyGrid.SelectedObject = null;

      CurrentStyleChanger = changer;
    }

    /// <summary>
    /// Returns true and applies the bold font when the node's style is a default style; any other
    /// node, including a group node, gets the tree's normal font.
    /// </summary>
    private bool CheckDefault(TreeNode node)
    {
      Style style = GetStyle(node);
      if (style != null && style.IsDefault)
      {
       node.NodeFont = m_boldFont;
        EnsureFullRedraw(node);
        return true;
      }
      else
      {
        node.NodeFont = treeView.Font;
        return false;
      }
    }

    /// <summary>
    /// Only in flat list mode, the label is changed and then restored, so the tree view lays the
    /// label out again in the new bold font.
    /// </summary>
    private void EnsureFullRedraw(TreeNode node)
    {
      if (m_treeMode == StyleTreeMode.FlatList)
      {
        string oldText = node.Text;
        node.Text += "_____";
        node.Text = oldText;
      }
    }

    /// <summary>
    /// Group nodes whose text is a category name get that category's icon, and other group nodes
    /// get a folder matching their expanded state. Style nodes get an icon from their source,
    /// checked in this order: predefined, user profile, otherwise drawing.
    /// </summary>
    private void SetImage(TreeNode node)
    {
      if (node.Tag == null)
      {
        if (node.Text == PredefinedStr)
          node.SelectedImageKey = node.ImageKey = PredefinedStr;
        else if (node.Text == UserProfileStr)
          node.SelectedImageKey = node.ImageKey = UserProfileStr;
        else if (node.Text == DrawingStr)
          node.SelectedImageKey = node.ImageKey = DrawingStr;
        else
        {
          if (node.IsExpanded)
            node.SelectedImageKey = node.ImageKey = FolderOpenStr;
          else
            node.SelectedImageKey = node.ImageKey = FolderClosedStr;
        }
      }
      else
      {
        Style style = GetStyle(node);
        if (style != null)
        {
          if (style.IsPredefined)
            node.ImageKey = node.SelectedImageKey = PredefinedStr;
          else if (style.FromUserProfile)
            node.ImageKey = node.SelectedImageKey = UserProfileStr;
          else
            node.ImageKey = node.SelectedImageKey = DrawingStr;
        }
        else
        {
          // For a changer without a style, the icon is taken from the parent unless the parent
          // shows a folder icon.
          if (node.Parent != null && node.Parent.ImageKey != FolderOpenStr && node.Parent.ImageKey != FolderClosedStr)
          {
            node.SelectedImageKey = node.ImageKey = node.Parent.ImageKey;
          }
        }
      }
    }
    
    /// <summary>
    /// Index 0 leaves the name unchanged; index 2 turns a name such as Line into Line(2).
    /// </summary>
    private void AddNameIndex(Style style, int index)
    {
      if (index == 0) return;

      style.Name = style.Name + "(" + index.ToString() + ")";
    }

    /// <summary>
    /// Returns the styles that pass the search text and the source filter, ordered by their sort
    /// key. In demo mode the demo set is generated until it has been added once.
    /// </summary>
    private ICollection<Style> GetStyles()
    {
      if (DemoMode && !s_demoStylesAdded)
        return GetDemoStyles();

      try
      {
        SortedDictionary<string, Style> map = new SortedDictionary<string, Style>();
        // For example, with only the Predefined bit set, user profile and drawing styles are
        // skipped; with no bit set, all three sources pass.
        StyleFlags flags = (StyleFlags)(m_filterFlags != 0 ? m_filterFlags : StyleFlags.Predefined | StyleFlags.UserProfile | StyleFlags.Drawing);

        m_filter.MatchText = toolStripTextBox_Search.Text;
        Style[] styles = StyleManager.Instance.GetStyles();
        foreach (Style style in styles)
        {
          // The branches are exclusive and checked in order, so each style is added once at most.
          // A drawing style that is also in the user profile is only accepted through the
          // UserProfile bit.
          if (m_filter.IsMatched(style.Name))
          {
            if ((flags & StyleFlags.Predefined) != 0 && style.IsPredefined)
            {
              // The key is hierarchy, name and Id, so the sorted map orders styles by hierarchy
              // and then name, and the Id keeps same-named styles apart. Predefined keys put a
              // space after the colon. A duplicate key makes Add throw, and the catch below then
              // returns an empty list.
              string key = style.GetHierarchy() + ": " + style.Name + " :" + style.Id.ToString();
              map.Add(key, style);
            }
            else if ((flags & StyleFlags.UserProfile) != 0 && style.FromUserProfile)
            {
              string key = style.GetHierarchy() + ":" + style.Name + " :" + style.Id.ToString();
              map.Add(key, style);
            }
            else if ((flags & StyleFlags.Drawing) != 0 && style.FromDrawing && !style.FromUserProfile)
            {
              string key = style.GetHierarchy() + ":" + style.Name + " :" + style.Id.ToString();
              map.Add(key, style);
            }
          }
        }
        // Values come out in key order, which the tree builders rely on to find runs of styles
        // with the same group.
        return map.Values;
      }
      catch (Exception)
      {}
      return new Style[0];
    }
    /// <summary>
    /// Builds a demo set from the real styles. Each predefined style can be kept itself, can give
    /// two clones marked as user profile when no profile is loaded, and can give two clones marked
    /// as not from the profile. Non-predefined styles are kept only when a profile is loaded and
    /// they come from it.
    /// </summary>
    private ICollection<Style> GetDemoStyles()
    {
      try
      {
        bool upl = StyleManager.IsUserProfileLoaded;
        StyleFlags flags = (StyleFlags)(m_filterFlags != 0 ? m_filterFlags : StyleFlags.Predefined | StyleFlags.UserProfile | StyleFlags.Drawing);
        SortedDictionary<string, Style> map = new SortedDictionary<string, Style>();
        Style[] styles = StyleManager.Instance.GetStyles();
        foreach (Style style in styles)
        {
          if (!style.IsPredefined)
          {
            if (upl && style.FromUserProfile && (flags & StyleFlags.UserProfile) != 0)
            {
              string key = style.GetHierarchy() + ":" + style.Name + " :" + style.Id.ToString();
              map.Add(key, style);
              continue;
            }
          }
          else
          {
            if ((flags & StyleFlags.Predefined) != 0)
            {
              string key = style.GetHierarchy() + ": " + style.Name + " :" + style.Id.ToString();
              map.Add(key, style);
            }
            // The first profile clone keeps the original name, and its key still differs from the
            // predefined key because of the space after the colon. The second profile clone gets
            // (1). The drawing clones start at 2, so they get (2) and (3).
            int suffixIndex = 0;
            if ((flags & StyleFlags.UserProfile) != 0 && !upl)
            {
              Style user = style.Clone();
              AddNameIndex(user, suffixIndex++);
              user.FromUserProfile = true;
              string key = user.GetHierarchy() + ":" + user.Name + " :" + user.Id.ToString();
              map.Add(key, user);
              user = style.Clone();
              AddNameIndex(user, suffixIndex++);
              user.FromUserProfile = true;
              key = user.GetHierarchy() + ":" + user.Name + " :" + user.Id.ToString();
              map.Add(key, user);
            }
            suffixIndex = 2;
            if ((flags & StyleFlags.Drawing) != 0)
            {
              Style user = style.Clone();
              AddNameIndex(user, suffixIndex++);
              user.FromUserProfile = false;
              string key = user.GetHierarchy() + ":" + user.Name + " :" + user.Id.ToString();
              map.Add(key, user);
              user = style.Clone();
              AddNameIndex(user, suffixIndex++);
              user.FromUserProfile = false;
              key = user.GetHierarchy() + ":" + user.Name + " :" + user.Id.ToString();
              map.Add(key, user);
            }
          }
        }
        // Every demo style is registered with StyleManager unless it is already there.
        foreach (Style style in map.Values)
        {
          StyleManager.Instance.AddIfAbsent(style);
        }
        // Without a loaded profile, the generated profile clones are written to the profile path
        // through the debug save handler.
        if (!upl)
          saveUserProfileToolStripMenuItem_Click(this, EventArgs.Empty);
        // Set only after success; after an exception it stays false, so the next call tries again.
        s_demoStylesAdded = true;
        return map.Values;
      }
      catch (Exception)
      {}
      return new Style[0];
    }
    /// <summary>
    /// Builds two levels of headings: the localized group class name, then the style source. A
    /// heading is added each time the value changes between consecutive styles, so a group that is
    /// not contiguous in the sort order gets a second heading.
    /// </summary>
    private void UpdateFullTree()
    {
      treeView.Nodes.Clear();
      m_treeMode = StyleTreeMode.FullTree;

      string         currentGroup = null;
      string         currentClass = null;
      TreeNode       parentGroup = null;
      TreeNode       parentClass = null;

      foreach (Style style in GetStyles())
      {
        string styleGroup = Style.GetLocalizedClassName(style.StyleGroupType);
        if (currentGroup != styleGroup)
        {
          currentGroup = styleGroup;
          parentGroup = Add(currentGroup, null);
          // Resetting the source forces a new source node under each new group, even if the source
          // name is the same as in the previous group.
          currentClass = null;
        }

        string styleClass = style.StyleSource;
        if (currentClass != styleClass)
        {
          currentClass = styleClass;
          parentClass = Add(parentGroup, currentClass, null);
        }

        Add(parentClass, style.Name, style);
      }
    }

    /// <summary>
    /// One heading level only, the localized group class name, added whenever it changes from the
    /// previous style.
    /// </summary>
    private void UpdateTreeWithoutGroups()
    {
      treeView.Nodes.Clear();
      m_treeMode = StyleTreeMode.TreeWithoutGroups;

      string         currentClass = null;
      TreeNode       parentClass = null;

      foreach (Style style in GetStyles())
      {
        string styleClass = Style.GetLocalizedClassName(style.StyleGroupType);
        if (currentClass != styleClass)
        {
          currentClass = styleClass;
          parentClass = Add(currentClass, null);
        }

        Add(parentClass, style.Name, style);
      }
    }

    /// <summary>
    /// Every style becomes a root node; the icon tells its source, because there are no category
    /// headings.
    /// </summary>
    private void UpdateFlatList()
    {
      treeView.Nodes.Clear();
      m_treeMode = StyleTreeMode.FlatList;

      foreach (Style style in GetStyles())
      {
        TreeNode node = Add(style.Name, style);
        if (style.IsPredefined)
          node.SelectedImageKey = node.ImageKey = PredefinedStr;
        else if (style.FromUserProfile)
          node.SelectedImageKey = node.ImageKey = UserProfileStr;
        else
          node.SelectedImageKey = node.ImageKey = DrawingStr;
      }
    }

    /// <summary>
    /// Searches the tree depth first in node order and returns the first node whose edited style
    /// has the same Id, or null for a null style.
    /// </summary>
    private TreeNode FindNodeByStyle(Style style)
    {
      if (style == null) return null;

      return FindNodeByStyle(treeView.Nodes, style);
    }

    private TreeNode FindNodeByStyle(TreeNodeCollection nodes, Style style)
    {
      foreach (TreeNode node in nodes)
      {
        TreeNodeStyleChanger changer = GetStyleChanger(node);
        if (changer != null)
        {
          if (TempId(changer.EditedStyle) == TempId(style))
            return node;
        }
        TreeNode child = FindNodeByStyle(node.Nodes, style);
        if (child != null)
          return child;
      }

      return null;
    }

    /// <summary>
    /// Compares by the text of the Id, so two different objects for one style match.
    /// </summary>
    private string TempId(Style style)
    {
      return style.Id.ToString();
    }

    /// <summary>
    /// A root-level node is removed directly. Otherwise the current changer is dropped, the node is
    /// removed, and each parent left empty is removed too. For example, deleting the last style of
    /// a class removes its class node, and then the group node if that was its last class.
    /// </summary>
    private void RemoveNode(TreeNode node, bool removeEmptyParents)
    {
      TreeNode parent = node.Parent;
      if (parent == null)
      {
        treeView.Nodes.Remove(node);
        return;
      }

      CurrentStyleChanger = null;
      parent.Nodes.Remove(node);

      if (removeEmptyParents && parent.Nodes.Count == 0)
        RemoveNode(parent, true);
    }

    /// <summary>
    /// Picks a style to select after a deletion, in this order: the next sibling, the previous
    /// sibling, the first child of the parent's next sibling, the first child of the parent's
    /// previous sibling. It returns null if none of these holds a style.
    /// </summary>
    private Style OtherStyleInGroup(TreeNode node)
    {
      Style other = GetStyle(node.NextNode);
      if (other != null)
        return other;

      other = GetStyle(node.PrevNode);
      if (other != null)
        return other;

      TreeNode parent = node.Parent;
      if (parent == null)
        return null;

      if (parent.NextNode != null && parent.NextNode.Nodes.Count != 0)
      {
        node = parent.NextNode.Nodes[0];
        other = GetStyle(node);
        if (other != null)
          return other;
      }

      if (parent.PrevNode != null && parent.PrevNode.Nodes.Count != 0)
      {
        node = parent.PrevNode.Nodes[0];
        other = GetStyle(node);
        if (other != null)
          return other;
      }

      return null;
    }

    /// <summary>
    /// Copies the check state of the three layout buttons to the View menu items that share their
    /// handlers.
    /// </summary>
    private void UpdateMenuTreeItems()
    {
      fullTreeToolStripMenuItem.Checked = toolStripButton_FullTree.Checked;
      SetImageVisibility(fullTreeToolStripMenuItem);
      treeWithoutGroupsToolStripMenuItem.Checked = toolStripButton_TreeWithoutGroups.Checked;
      SetImageVisibility(treeWithoutGroupsToolStripMenuItem);
      flatListToolStripMenuItem.Checked = toolStripButton_FlatList.Checked;
      SetImageVisibility(flatListToolStripMenuItem);
    }

    /// <summary>
    /// A checked item shows text only, and an unchecked one shows its icon as well.
    /// </summary>
    private void SetImageVisibility(ToolStripMenuItem item)
    {
      if (item.Checked)
        item.DisplayStyle = ToolStripItemDisplayStyle.Text;
      else
        item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
    }

    /// <summary>
    /// Opens the help file from the Help folder next to the executing assembly, at the style editor
    /// topic.
    /// </summary>
    private void ShowHelp(System.Windows.Forms.Control control)
    {
      System.Windows.Forms.Help.ShowHelp(
          control,
          Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Properties.Resources.HelpPath + "\\SPDSExtension.chm", 
          "Html\\Style Editor.htm");
    }

    /// <summary>
    /// With createNew, the edited copy is added as a separate new style and the original's edits
    /// are discarded. Without it, the original is replaced in place and entities using its Id are
    /// updated. Both paths run only when there are changed properties. Any exception is shown to
    /// the user.
    /// </summary>
    private void Save(bool createNew)
    {
      try
      {
        if (CurrentStyleChanger != null && CurrentStyleChanger.IsPropertyChanged)
        {
          if (createNew)
          {
            // The edited copy is cloned. A new name is generated unless the user changed the name.
            Style newStyle = CurrentStyleChanger.EditedStyle.Clone(true);

            if (!CurrentStyleChanger.IsNameChanged)
              newStyle.SetNextName();

            newStyle.ApplyChanges();
            StyleManager.Instance.Add(newStyle);
            // Styles outside the user profile are applied to drawing databases: every open
            // document when ApplyToAllDrawings is set, otherwise only the active one. Each
            // database is accessed under its document lock.
            if (!newStyle.FromUserProfile)
            {
              if (UserOptions.Instance.ApplyToAllDrawings)
              {
                foreach(Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                  using (doc.LockDocument())
                  {
                    StyleManager.Instance.UseStyle(doc.Database, newStyle);
                  }
                }
              }
              else
              {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                  StyleManager.Instance.UseStyle(doc.Database, newStyle);
                }
              }
            }
            // Taken before the changer is cleared, so the new style is selected after the rebuild
            // only if the edited node was selected.
            bool isSelected = treeView.SelectedNode == CurrentStyleChanger.TreeNode;
            CurrentStyleChanger.CancelChanges();
            CurrentStyleChanger = null;
            UpdateTree(isSelected ? newStyle : null);
          }
          else
          {
            CurrentStyleChanger.Replace();
            // The Id of the initial style is the one drawing entities refer to, so it drives the
            // entity updates below.
            Guid changedId = CurrentStyleChanger.InitialStyle.Id;
            PropertyGrid.SelectedObject = CurrentStyleChanger.EditedStyle;
            PropertyGrid.Refresh();

            if (UserOptions.Instance.ApplyToAllDrawings)
            {
              foreach(Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
              {
                using (doc.LockDocument())
                {
                  StyleManager.Instance.UpdateEntityStyle(doc.Database, changedId);
                }
              }
            }
            else
            {
              Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                  using (doc.LockDocument())
                  {
                    StyleManager.Instance.UpdateEntityStyle(doc.Database, changedId);
                  }
            }
    
          }
        }
        UpdateUI();

        // Profile styles are written back to the profile file at its current path after each save.
        if (CurrentStyleChanger.EditedStyle.FromUserProfile)
          UserProfile.Default.SaveByCurrentPath(StyleManager.Instance);
      }
      catch (Exception e)
      {
        ShowError(e.Message);
      }
    }

    /// <summary>
    /// Makes the current changer follow the selected node and enables commands. Delete is enabled
    /// only for profile styles. To Profile is enabled for drawing-only styles or whenever there are
    /// pending edits. Set Default is enabled unless the style is already the default. Errors are
    /// ignored.
    /// </summary>
    private void UpdateUI()
    {
      try
      {
        TreeNodeStyleChanger changer = GetStyleChanger(treeView.SelectedNode);
        Style style = changer != null ? changer.EditedStyle : null;

        // When called from AfterSelect, SetForEdit has already dealt with pending edits, so this
        // assignment does not prompt.
        if (changer != CurrentStyleChanger)
          CurrentStyleChanger = changer;

        if (style == null)
        {
          toolStripButton_New.Enabled = newToolStripMenuItem.Enabled =
          newStyleToolStripMenuItem.Enabled = false;

          toolStripButton_Delete.Enabled = deleteToolStripMenuItem.Enabled =
          deleteStyleToolStripMenuItem.Enabled = false;

          toolStripButton_ToProfile.Enabled = addToUserProfileToolStripMenuItem.Enabled =
          saveStyleToUserProfileToolStripMenuItem.Enabled = false;

          setDefaultToolStripMenuItem.Enabled = false;
        }
        else
        {
          toolStripButton_New.Enabled = newToolStripMenuItem.Enabled = 
          newStyleToolStripMenuItem.Enabled = true;

          toolStripButton_Delete.Enabled = deleteToolStripMenuItem.Enabled =
          deleteStyleToolStripMenuItem.Enabled = style.FromUserProfile;

          toolStripButton_ToProfile.Enabled = addToUserProfileToolStripMenuItem.Enabled =
          saveStyleToUserProfileToolStripMenuItem.Enabled = !style.FromUserProfile && !style.IsPredefined || CurrentStyleChanger.IsPropertyChanged;

          setDefaultToolStripMenuItem.Enabled = !style.IsDefault;
        }


        if (CurrentStyleChanger != null)
        {
          propertyCtrl.SaveButtonEnabled = CurrentStyleChanger.IsPropertyChanged;
          propertyCtrl.CancelButtonEnabled = CurrentStyleChanger.IsPropertyChanged;
          UpdateUserProfileName(CurrentStyleChanger);
        }
        else
        {
          propertyCtrl.SaveButtonEnabled = false;
          propertyCtrl.CancelButtonEnabled = false;
        }
      }
      catch(Exception)
      {
      }
    }

    /// <summary>
    /// Shows the example for the selected class in whichever picture panel is expanded, and returns
    /// at once when all three are collapsed. The same images go to all three boxes.
    /// </summary>
    private void ShowExample()
    {
        if (splitContainerMain.Panel2Collapsed && splitContainerMainLeftProperty.Panel2Collapsed &&
      splitContainerMainLeftTree.Panel2Collapsed)
          return;
      try
      {
        if (m_fileExampleName != string.Empty)
        {
            // The name is cut from the first Style to the end, for example LineStyle becomes Line.
            // Because the field itself is changed, later calls see the shortened name.
            if (m_fileExampleName.Contains("Style"))
            {
                m_fileExampleName = m_fileExampleName.Remove(m_fileExampleName.IndexOf("Style"));
            }
          string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "\\UI\\Images\\Styles\\" + m_fileExampleName + ".png";
          string maskFileName = m_fileExampleName + "_mask";
          // A resource named after the class with _mask is preferred, and a PNG file of the same
          // base name is the fallback.
          object mask = Telrarex.Properties.Resources.ResourceManager.GetObject(maskFileName);
          Image maskImg = null;
          if (mask != null)
          {
            maskImg = (System.Drawing.Bitmap)mask;
          }
          else if (System.IO.File.Exists(path))
          {
            maskImg = System.Drawing.Image.FromFile(path);
          }
          if (maskImg != null)
          {
            // The box background takes the colour of pixel (1,1) of the image, so the space around
            // the image blends in.
            pictureBoxLeft.BackColor = pictureBoxCenter.BackColor =
              pictureBoxRight.BackColor = ((System.Drawing.Bitmap)maskImg).GetPixel(1, 1);
          }
          pictureBoxLeft.BackgroundImage = pictureBoxCenter.BackgroundImage =
            pictureBoxRight.BackgroundImage = maskImg;

          string pathUp = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "\\UI\\Images\\Styles\\" + m_fileExampleName + "_Up.png";
          // The overlay image is shown only when it exists and the Mask button is checked.
          if (System.IO.File.Exists(pathUp) && toolStripButtonMask.Checked)
          {
            System.Drawing.Image upImg = System.Drawing.Image.FromFile(pathUp);
            pictureBoxLeft.Image = pictureBoxCenter.Image =
              pictureBoxRight.Image = upImg;
          }
          else
          {
            pictureBoxLeft.Image = pictureBoxCenter.Image =
              pictureBoxRight.Image = null;
          }
        }
        else
        {
          pictureBoxLeft.BackgroundImage = pictureBoxCenter.BackgroundImage =
            pictureBoxRight.BackgroundImage = null;
          pictureBoxLeft.BackColor = pictureBoxCenter.BackColor =
            pictureBoxRight.BackColor = SystemColors.Control;
          pictureBoxLeft.Image = pictureBoxCenter.Image =
              pictureBoxRight.Image = null;
        }
      }
      catch (Exception)
      {
      }
      return;
    }
    

    #region Controls events
    /// <summary>
    /// Copies the edited or selected style into a new user profile style with a generated name.
    /// Pending edits go into the copy and are cancelled on the original. With a filter active, user
    /// profile styles are switched on so the copy stays visible and can be selected.
    /// </summary>
    private void toolStripButton_New_Click(object sender, EventArgs e)
    {
      try
      {
        Style source = CurrentStyleChanger != null ? CurrentStyleChanger.EditedStyle : GetStyle(treeView.SelectedNode);
        if (source != null)
        {
          Style style = source.Clone(true);
          style.FromUserProfile = true;
          style.FromDrawing = false;
          style.SetNextName();
          style.ApplyChanges();
          StyleManager.Instance.Add(style);
          if (CurrentStyleChanger != null)
          {
            CurrentStyleChanger.CancelChanges();
            CurrentStyleChanger = null;
          }
          if (m_filterFlags != 0)
          {
            m_filterFlags |= StyleFlags.UserProfile;
            toolStripButton_ShowUserStyles.Checked = true;
          }
          UpdateTree(style);
        }
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// Refuses predefined styles and styles referenced by a parent in the user profile. It warns
    /// with a message that can be switched off for good, and then removes the style from the
    /// profile.
    /// </summary>
    private void toolStripButton_Delete_Click(object sender, EventArgs e)
    {
      try {
      TreeNode node = treeView.SelectedNode;
      Style style = GetStyle(node);
      if (style != null)
      {
        if (style.IsPredefined)
        {
          ShowError(Properties.Resources.CannotDeletePredefinedStyle);
          return;
        }
        if (StyleManager.Instance.ReferencedStyles.HasParentInUserProfile(style.Id))
        {
          ShowError(Properties.Resources.CannotDeleteReferencedStyle);
          return;
        }

        // Two warnings: one when the style is used by an open drawing, one when it is not. Ticking
        // the don't-show box saves the option at once, even if the user then cancels.
        if (UserOptions.Instance.ShowDeletingStyleIsUsed && style.FromOpenDrawing)
        {
          bool dontShow;
          DialogResult res = MessageForm.Show(Properties.Resources.DeletingStyleIsUsed, Properties.Resources.Warning,
            MessageBoxButtons.OKCancel, out dontShow);
          if (dontShow)
          {
            UserOptions.Instance.ShowDeletingStyleIsUsed = false;
            UserOptions.Instance.Save();
          }
          if (res == DialogResult.Cancel) return;
        }
        else if (UserOptions.Instance.ShowStyleWillBeDeleted && !style.FromOpenDrawing)
        {
          bool dontShow;
          DialogResult res = MessageForm.Show(Properties.Resources.StyleWillBeDeleted, Properties.Resources.Warning,
            MessageBoxButtons.OKCancel, out dontShow);
          if (dontShow)
          {
            UserOptions.Instance.ShowStyleWillBeDeleted = false;
            UserOptions.Instance.Save();
          }
          if (res == DialogResult.Cancel) return;
        }

        // If removal fails, the tree is just rebuilt. Otherwise a neighbouring style becomes the
        // target, the node and any groups left empty are removed, and the rebuild selects that
        // neighbour.
        bool removed = StyleManager.Instance.RemoveFromUserProfile(style);
        if (!removed)
        {
          UpdateTree();
        }
        else
        {
          m_targetStyle = OtherStyleInGroup(node);
          RemoveNode(node, true);
          UpdateTree();
      }
      }
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// Predefined styles are refused. Pending edits first go through the save handler, which may
    /// prompt. Styles already in the profile stop there; others are added to the profile.
    /// </summary>
    private void toolStripButton_ToProfile_Click(object sender, EventArgs e)
    {
      try {
      TreeNode node = treeView.SelectedNode;
      Style style = GetStyle(node);
      if (style != null)
      {
        if (style.IsPredefined)
        {
          ShowError(Properties.Resources.PredefinedStyleIsPersistent);
          return;
        }
        if (CurrentStyleChanger.IsPropertyChanged)
          propertyCtrl_OnSave(sender, e);
        if (style.FromUserProfile)
          return;

        bool added = StyleManager.Instance.AddToUserProfile(style);
        if (added)
        {
          UpdateTree();
          UpdateUI();
        }
      }
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// ClearContent replaces the loaded content with the imported file. Each dialog's file name is
    /// copied to the other, so export suggests the last imported file and import the last exported
    /// one.
    /// </summary>
    private void toolStripButton_Import_Click(object sender, EventArgs e)
    {
      try {
      if (openFileDialog.ShowDialog() != DialogResult.OK) 
        return;
        
      UserProfile.Default.Load(StyleManager.Instance, 
        openFileDialog.FileName, UserProfile.LoadFlags.ClearContent);
      UpdateTree();
      saveFileDialog.FileName = openFileDialog.FileName;
      }
      catch (Exception ee)
      {
        ShowError(ee.Message);
      }
    }

    private void toolStripButton_Export_Click(object sender, EventArgs e)
    {
      try {
      if (saveFileDialog.ShowDialog() != DialogResult.OK) 
        return;
        
      UserProfile.Default.Save(StyleManager.Instance, saveFileDialog.FileName);
      openFileDialog.FileName = saveFileDialog.FileName;
      }
      catch (Exception ee)
      {
        ShowError(ee.Message);
      }
    }

    private void toolStripButton_Help_Click(object sender, EventArgs e)
    {
      ShowHelp(sender as Control);
    }

    private void toolStripButton_Search_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// CheckOnClick unchecks a checked button when it is clicked, so the else branch checks it
    /// again; one layout stays checked, like radio buttons. The mode is set before UpdateTree,
    /// which switches on it.
    /// </summary>
    private void toolStripButton_FullTree_Click(object sender, EventArgs e)
    { 
      if (m_treeMode != StyleTreeMode.FullTree)
      {
        m_treeMode = StyleTreeMode.FullTree;
        toolStripButton_TreeWithoutGroups.Checked = false;
        toolStripButton_FlatList.Checked = false;
        toolStripButton_FullTree.Checked = true;
        UpdateTree();
      }
      else
        toolStripButton_FullTree.Checked = true;

      UpdateMenuTreeItems();
    }
    private void toolStripButton_TreeWithoutGroups_Click(object sender, EventArgs e)
    {
      if (m_treeMode != StyleTreeMode.TreeWithoutGroups)
      {
        m_treeMode = StyleTreeMode.TreeWithoutGroups;
        toolStripButton_FullTree.Checked = false;
        toolStripButton_FlatList.Checked = false;
        toolStripButton_TreeWithoutGroups.Checked = true;
        UpdateTree();
      }
      else
        toolStripButton_TreeWithoutGroups.Checked = true;

      UpdateMenuTreeItems();
    }

    private void toolStripButton_FlatList_Click(object sender, EventArgs e)
    {
      if (m_treeMode != StyleTreeMode.FlatList)
      {
        m_treeMode = StyleTreeMode.FlatList;
        toolStripButton_FullTree.Checked = false;
        toolStripButton_TreeWithoutGroups.Checked = false;
        toolStripButton_FlatList.Checked = true;
        UpdateTree();
      }
      else
        toolStripButton_FlatList.Checked = true;

      UpdateMenuTreeItems();
    }
    
    /// <summary>
    /// CheckOnClick has already flipped the button, and the handler copies its state into the bit.
    /// Unchecking all three buttons leaves zero, which lists every source.
    /// </summary>
    private void toolStripButton_StandardOnly_Click(object sender, EventArgs e)
    {
      if (toolStripButton_StandardOnly.Checked)
        m_filterFlags |= StyleFlags.Predefined;
      else
        m_filterFlags &= ~StyleFlags.Predefined;

      UpdateTree();
    }

    private void toolStripButton_ShowUserStyles_Click(object sender, EventArgs e)
    {
      if (toolStripButton_ShowUserStyles.Checked)
        m_filterFlags |= StyleFlags.UserProfile;
      else
        m_filterFlags &= ~StyleFlags.UserProfile;

      UpdateTree();
    }
    private void toolStripButton_ShowDrawingStyles_Click(object sender, EventArgs e)
    {
      if (toolStripButton_ShowDrawingStyles.Checked)
        m_filterFlags |= StyleFlags.Drawing;
      else
        m_filterFlags &= ~StyleFlags.Drawing;

      UpdateTree();
    }

    /// <summary>
    /// Return runs the search at once and clears the flag, so leaving the box afterwards does not
    /// rebuild a second time.
    /// </summary>
    private void toolStripTextBox_Search_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        m_filterTextChanged = false;
        UpdateTree();
      }
    }

    private void toolStripTextBox_Search_Leave(object sender, EventArgs e)
    {
      if (m_filterTextChanged)
      {
        m_filterTextChanged = false;
        UpdateTree();
      }
    }

    private void toolStripTextBox_Search_TextChanged(object sender, EventArgs e)
    {
      m_filterTextChanged = true;
    }
    #endregion

    #region Menu events
    private void contentsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowHelp(sender as Control);
    }

    /// <summary>
    /// Cancel in the pending-changes prompt keeps the control open. Otherwise any remaining edits
    /// are reverted and the hosting form is closed, if there is one.
    /// </summary>
    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (CheckForStyleChanges() == DialogResult.Cancel)
        return;

      propertyCtrl_OnCancel(this, e);
      
      if (ParentForm != null) 
        ParentForm.Close();
    }

    /// <summary>
    /// The View menu item and the context menu item mirror each other. When the echo sets a value
    /// the item already has, no further event is raised, so the calls stop.
    /// </summary>
    private void statusBarToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
    {
      ShowStatusBar = statusBarToolStripMenuItem.Checked;
      showStatusBarToolStripMenuItem.Checked = statusBarToolStripMenuItem.Checked;
    }

    private void menuToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
    {
      ShowMenu = menuToolStripMenuItem.Checked;
      showMainMenuToolStripMenuItem.Checked = menuToolStripMenuItem.Checked;
    }

    private void showMainMenuToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
    {
      menuToolStripMenuItem.Checked = showMainMenuToolStripMenuItem.Checked;
    }

    private void showStatusBarToolStripMenuItem_Click(object sender, EventArgs e)
    {
      statusBarToolStripMenuItem.Checked = showStatusBarToolStripMenuItem.Checked;
    }

    /// <summary>
    /// Marks the selected style as the default and rebuilds the tree, selecting it again, so the
    /// bold fonts are set again. The changer's non-hash properties are reset only if it had no
    /// pending edits before the flag was set.
    /// </summary>
    private void setDefaultToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        TreeNode node = treeView.SelectedNode;
        Style style = GetStyle(node);
        if (style != null)
        {
          if (!style.IsDefault)
          {
            TreeNodeStyleChanger changer = GetStyleChanger(node);
            bool wasChanged = changer.IsPropertyChanged;

            style.IsDefault = true;

            if (!wasChanged)
            {
              changer.ResetNonHashProperties();
            }
            UpdateTree(style);
            PropertyGrid.Refresh();
          }
        }
      }
      catch (Exception ee)
      {
        ShowError(ee.Message);
      }
    }
    #endregion

    #region TreeView events
    /// <summary>
    /// SetForEdit runs first, so a cancelled switch has already selected the previous node again
    /// before the example and commands are updated.
    /// </summary>
    private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      try
      {
        TreeNodeStyleChanger   changer = GetStyleChanger(e.Node);
       SetForEdit(changer);
        TreeNode current = e.Node;
        if (changer != null)
        {
          m_fileExampleName = Style.GetClassName(changer.EditedStyle.StyleGroupType).Replace(" ", string.Empty);
        }
        else
        {
          m_fileExampleName = "";
        }
        ShowExample();
        UpdateUI();
      }
      catch (Exception ee)
      {
        MessageBox.Show(ee.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Only folder icons switch between open and closed; category and style icons stay as they are.
    /// </summary>
    private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
    {
      TreeNode node = e.Node;
      if (node.ImageKey == FolderClosedStr)
        node.SelectedImageKey = node.ImageKey = FolderOpenStr;
    }

    private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
    {
      TreeNode node = e.Node;
      if (node.ImageKey == FolderOpenStr)
        node.SelectedImageKey = node.ImageKey = FolderClosedStr;
    }

    private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      try
      {
        // A right click selects the node under the mouse, so the context menu acts on the clicked
        // node.
        if (e.Button == MouseButtons.Right)
        {
          treeView.SelectedNode = e.Node;
        }
        TreeNode node = e.Node;
        Style    style = GetStyle(node);
        string name = "";
        if (style != null)
        {
          name = style.BaseName;
        }
        else
        {
          name = node.Text;
        }
      }
      catch (Exception)
      {
      }
    }

    #endregion

    #region PropertyCtrl events

    /// <summary>
    /// An edit to a style that has a parent in the user profile is undone through the property
    /// descriptor, using the old value. A change to the IsDefault row rebuilds the tree so the bold
    /// font follows.
    /// </summary>
    void propertyCtrl_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
      Style style = PropertyGrid.SelectedObject as Style;
      if (style == null) return;

      if (StyleManager.Instance.ReferencedStyles.HasParentInUserProfile(style.Id) && style.IsChanged)
      {
        ShowError(Properties.Resources.CannotEditReferencedStyle);
        e.ChangedItem.PropertyDescriptor.SetValue(style, e.OldValue);
        PropertyGrid.Refresh();
        return;
      }

      if (e.ChangedItem.Label == Properties.Resources.IsDefault)
      {
        UpdateTree();
      }

      PropertyGrid.Refresh();
      UpdateUI();
    }
    /// <summary>
    /// A new style is saved as a new style without a prompt. For an existing style, Yes replaces it
    /// in place, No saves the edits as a new copy, and Cancel does nothing.
    /// </summary>
    void propertyCtrl_OnSave(object sender, EventArgs e)
    {
      TreeNodeStyleChanger sc = CurrentStyleChanger;

      if (sc == null) return;

      bool isNewConcern = true;

      if (!sc.EditedStyle.IsNew)
      {
        string message = Properties.Resources.StyleChangedMessage;
        DialogResult res = MessageBox.Show(message, Properties.Resources.StyleConfirmChanges, 
          MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
          
        if (res == DialogResult.Cancel)
          return;

        isNewConcern = res != DialogResult.Yes;
      }
      Save(isNewConcern);
    }
    /// <summary>
    /// Reverts pending edits. If the default flag was among them, the tree is rebuilt so the bold
    /// font goes back to the restored default.
    /// </summary>
    void propertyCtrl_OnCancel(object sender, EventArgs e)
    {
      if (CurrentStyleChanger != null && CurrentStyleChanger.IsPropertyChanged)
      {
        bool wasDefaultChanged = CurrentStyleChanger.IsDefaultChanged;
        CurrentStyleChanger.CancelChanges();
        PropertyGrid.Refresh();
        UpdateUI();

        if (wasDefaultChanged)
          UpdateTree();
      }
    }
    /// <summary>
    /// Cancels a property change that would leave the style with a name that is not unique.
    /// </summary>
    void propertyCtrl_OnChangeValidating(object sender, CancelEventArgs e)
    {
      Style style = PropertyGrid.SelectedObject as Style;
      if (style == null) return;

      if (!style.HasUniqueName)
      {
        ShowError(Properties.Resources.NonUniqueName);
        e.Cancel = true;
      }
    }
    #endregion

    /// <summary>
    /// Escape acts like Exit, including the prompt about pending changes.
    /// </summary>
    internal void StylesCtrl_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
        exitToolStripMenuItem_Click(sender, e);
    }

    #region Debugging
    private void contextMenuStrip_Debug_Opening(object sender, CancelEventArgs e)
    {
      // Removes the status strip's item, but only when exactly one item is present.
      if (statusStrip.Items.Count == 1)
        statusStrip.Items.RemoveAt(0);
    }

    /// <summary>
    /// Clears the tree and the static flag, so that GetStyles generates and registers the demo set
    /// again.
    /// </summary>
    private void initDemoStylesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      treeView.Nodes.Clear();
      DemoMode = true;
      s_demoStylesAdded = false;
      UpdateTree();
    }
    private void updateTreeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      UpdateTree();
    }

    private void clearNonpredefinedStylesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      StyleManager.Instance.ClearNonPredefined();
      UpdateTree();
    }

    private void saveUserProfileToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        UserProfile.Default.SaveByCurrentPath(StyleManager.Instance);
      }
      catch (Exception ee)
      {
        ShowError(ee.Message);
      }
    }

    /// <summary>
    /// The tree is rebuilt even when loading failed and the error has been shown.
    /// </summary>
    private void loadUserProfileToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        UserProfile.Default.LoadByCurrentPath(StyleManager.Instance);
      }
      catch (Exception ee)
      {
        ShowError(ee.Message);
      }
      UpdateTree();
    }
    private void realModeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      DemoMode = false;
      UpdateTree();
    }

    private void demoModeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      DemoMode = true;
      UpdateTree();
    }
    #endregion
    #region Image Example
    /// <summary>
    /// Each position expands exactly one of the three example panels. Off collapses all three, and
    /// ShowExample would then return at once anyway.
    /// </summary>
    private void leftToolStripMenuItem_Click(object sender, EventArgs e)
    {
      splitContainerMain.Panel2Collapsed = true;
      splitContainerMainLeftProperty.Panel2Collapsed = true;
      splitContainerMainLeftTree.Panel2Collapsed = false;
      ShowExample();
    }

    private void centerToolStripMenuItem_Click(object sender, EventArgs e)
    {
      splitContainerMain.Panel2Collapsed = true;
      splitContainerMainLeftProperty.Panel2Collapsed = false;
      splitContainerMainLeftTree.Panel2Collapsed = true;
      ShowExample();
    }

    private void rightToolStripMenuItem_Click(object sender, EventArgs e)
    {
      splitContainerMain.Panel2Collapsed = false;
      splitContainerMainLeftProperty.Panel2Collapsed = true;
      splitContainerMainLeftTree.Panel2Collapsed = true;
      ShowExample();
    }

    private void offToolStripMenuItem_Click(object sender, EventArgs e)
    {
      splitContainerMain.Panel2Collapsed = true;
      splitContainerMainLeftProperty.Panel2Collapsed = true;
      splitContainerMainLeftTree.Panel2Collapsed = true;
    }


    #endregion

    /// <summary>
    /// This button has no CheckOnClick, so the handler flips the check itself and then reloads the
    /// example, showing or hiding the overlay.
    /// </summary>
    private void toolStripButtonMask_Click(object sender, EventArgs e)
    {
      if(toolStripButtonMask.Checked)
      {
        toolStripButtonMask.Checked = false;
      }
      else
      {
        toolStripButtonMask.Checked = true;
      }
      ShowExample();
    }

  }
}
