/*
 * Property grid editors that show a StringListCtrl as a drop-down and return the picked string.
 * Each subclass supplies the names: template text styles or dimension styles with a "Standard"
 * fallback, or the active document's layers. EditValue fills the control, blocks in
 * DropDownControl until it closes, then returns the selection, or the incoming value when nothing
 * was picked.
 */
using dbg=System.Diagnostics;
using sysw = System.Windows;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using SC = System.ComponentModel;
using System.Security.Permissions;
using System.Collections.Generic;
using Telrarex.Entities;
using Telrarex.Styles;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using System;

namespace Telrarex.UI
{
  [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
  abstract class StringListEditor : UITypeEditor
  {
    public abstract IList<string> GetStringList(SC.ITypeDescriptorContext context);

    /// <summary>
    /// One control per editor instance, reused across edits; Init clears the old items each time.
    /// </summary>
    private StringListCtrl m_control = new StringListCtrl();

    public StringListEditor()
    {
    }

    public override UITypeEditorEditStyle GetEditStyle(SC.ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override object EditValue(SC.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      // Without a provider or editor service, the value is returned unchanged.
      if (provider != null)
      {
        IWindowsFormsEditorService editorService = 
          (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

        if (editorService == null)
          return value;

        var lst = GetStringList(context);
        m_control.Init(lst);

        // Blocks until the drop-down closes, which a selection does at once through the Return key
        // that StringListCtrl sends.
        editorService.DropDownControl(m_control);
        // Use the value selected in the list (it will be null if the user pressed ESC)
        if (m_control.SelectedItem != null)
          value = m_control.SelectedItem;
      }

      return value;
    }

  }

  [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
  class TextStyleNameEditor : StringListEditor
  {
    public override IList<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = Telrarex.Styles.DWGTemplateManager.Instance.GetTemplateStyles(DWGStyleType.TextStyle);
      if(lst.Count == 0)
        lst.Add("Standard");
      return lst;
    }
  }

  [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
  class LayerNameEditor : StringListEditor
  {
    public override IList<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      // No fallback here, so the list can be empty when the document has no layers to report.
      return EntityWrapper.GetActiveDocumentLayers();
    }
  }

  [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
  class DimStyleNameEditor : StringListEditor
  {
    public override IList<string> GetStringList(SC.ITypeDescriptorContext context)
    {
      var lst = Telrarex.Styles.DWGTemplateManager.Instance.GetTemplateStyles(DWGStyleType.DimensionStyle);
      if(lst.Count == 0)
        lst.Add("Standard");
      return lst;
    }
  }
}
