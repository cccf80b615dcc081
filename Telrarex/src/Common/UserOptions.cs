/*
 * Holds the add-in's user settings as a process-wide singleton kept in an XML file under the
 * roaming application-data folder. The static constructor creates the instance and calls Load
 * once, and any exception there is swallowed, so Instance always returns an object, which may hold
 * only field defaults. Load copies each optional element into its property, and when the file is
 * absent it calls Save to write the defaults out. Save rebuilds the whole file from the current
 * property values, so changes made through the setters stay in memory until Save is called.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Telrarex;

namespace Telrarex.Common
{
  internal class UserOptions
  {
	/// <summary>
	/// Assigned once in the static constructor and never replaced afterwards.
	/// </summary>
	private static UserOptions s_instance;

    static UserOptions()
    {
      s_instance = new UserOptions();

      try
      {
        // The empty catch means a broken options file cannot stop type initialization. Load also
        // catches its own errors.
        s_instance.Load();
      }
      catch (System.Exception)
      {
      }
    }

    public static UserOptions Instance
    {
      get
      {
        return s_instance;
      }
    }

    /// <summary>
    /// Recomputed on each access as ApplicationData\Autodesk\SPDS Extension\Options.xml. Load and
    /// Save both use it, so they always target the same file.
    /// </summary>
    public static string DefaultPath
    {
      get
      {
        string programDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        string dirName = programDataFolder + "\\Autodesk\\SPDS Extension";
        return dirName + "\\Options.xml";
      }
    }

    /// <summary>
    /// Defaults to UserProfile.DefaultPath, which is UserProfile.xml in the same folder, until an
    /// options file supplies UserProfilePath.
    /// </summary>
    private string  m_userProfilePath = UserProfile.DefaultPath;
    /// <summary>
    /// Save writes this as the root "version" attribute, but Load never reads it back, so after
    /// loading it stays 0 unless set in code.
    /// </summary>
    public int      Version
    {
      get
      {
        return m_version;
      }
      set
      {
        m_version = value;
      }
    }
    public string   UserProfilePath
    {
      get
      {
        return m_userProfilePath;
      }
      set
      {
        m_userProfilePath = value;
      }
    }
    public bool     ApplyToAllDrawings
    {
      get
      {
        return m_applyToAllDrawings;
      }
      set
      {
        m_applyToAllDrawings = value;
      }
    }
    public bool     AddStylesImmediately
    {
      get
      {
        return m_addStylesImmediately;
      }
      set
      {
        m_addStylesImmediately = value;
      }
    }
    public bool     SaveProxyGraphics
    {
      get
      {
        return m_saveProxyGraphics;
      }
      set
      {
        m_saveProxyGraphics = value;
      }
    }
    public bool     ShowChangedStyleIsUsed
    {
      get
      {
        return m_showChangedStyleIsUsed;
      }
      set
      {
        m_showChangedStyleIsUsed = value;
      }
    }
    public bool     ShowDeletingStyleIsUsed
    {
      get
      {
        return m_showDeletingStyleIsUsed;
      }
      set
      {
        m_showDeletingStyleIsUsed = value;
      }
    }
    public bool     ShowStyleWillBeDeleted
    {
      get
      {
        return m_showStyleWillBeDeleted;
      }
      set
      {
        m_showStyleWillBeDeleted = value;
      }
    }

    /// <summary>
    /// Backed by m_useDialogForm and kept under the element "DialogOverForm". The XML names follow
    /// the property names, not the field names.
    /// </summary>
    public bool DialogOverForm
    {
      get
      {
        return m_useDialogForm;
      }

      set
      {
        m_useDialogForm = value;
      }
    }

    public bool ShowRLang
    {
      get
      {
        return m_useRLang;
      }

      set
      {
        m_useRLang = value;
      }
    }

    public bool TraceSelectedEntityStyle
    {
      get
      {
        return m_traceSelectedEntityStyle;
      }

      set
      {
        m_traceSelectedEntityStyle = value;
      }
    }

    public bool UseNewEntityStyleEditing
    {
      get
      {
        return this.m_useNewEntityStyleEditing;
      }

      set
      {
        this.m_useNewEntityStyleEditing = value;
      }
    }

    public bool UseNewEntityStyleEditingWithPoint
    {
     get
      {
        return this.m_useNewEntityStyleEditingWithPoint;
      }

      set
      {
        this.m_useNewEntityStyleEditingWithPoint = value;
      }
    }

    public void Load()
    {
      // Only the first call does any work, even when that call failed part way.
      if (m_initialized)
        return;

      try
      {
        // The flag is set before any I/O, so a missing or corrupt file is not retried on later
        // calls.
        m_initialized = true;

        if (!File.Exists(UserOptions.DefaultPath))
        {
          // With no file present, the current defaults are written out and nothing is read.
          Save();
          return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(UserOptions.DefaultPath);

        try
        {
          // An options file without an XML declaration gets a UTF-8 declaration and is saved back
          // at once. A failure in this step is ignored, and reading continues from the in-memory
          // document.
          if(!(xmlDoc.FirstChild is System.Xml.XmlDeclaration))
          {
             System.Xml.XmlDeclaration xmldecl;
             xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
             xmlDoc.InsertBefore(xmldecl, xmlDoc.FirstChild);
             xmlDoc.Save( UserOptions.DefaultPath);
          }
        }
        catch(System.Exception)
        {


        }
        // Each setting is optional, and a missing element leaves its current value. bool.Parse
        // accepts "True"/"False" without regard to case, which matches what Save writes. Any other
        // text throws into the outer catch, which abandons the remaining elements while keeping
        // those already applied.
        System.Xml.XmlElement rootElem = xmlDoc.DocumentElement;
        System.Xml.XmlNode node;
        node = rootElem.SelectSingleNode("UserProfilePath");
        if (node != null)
        {
          this.UserProfilePath = node.InnerText;
        }
        node = rootElem.SelectSingleNode("ApplyToAllDrawings");
        if (node != null)
        {
          this.ApplyToAllDrawings = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("AddStylesImmediately");
        if (node != null)
        {
          this.AddStylesImmediately = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("SaveProxyGraphics");
        if (node != null)
        {
          this.SaveProxyGraphics = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("ShowChangedStyleIsUsed");
        if (node != null)
        {
          this.ShowChangedStyleIsUsed = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("ShowDeletingStyleIsUsed");
        if (node != null)
        {
          this.ShowDeletingStyleIsUsed = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("ShowStyleWillBeDeleted");
        if (node != null)
        {
          this.ShowStyleWillBeDeleted = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("DialogOverForm");
        if (node != null)
        {
          this.DialogOverForm = bool.Parse(node.InnerText);
        }

        node = rootElem.SelectSingleNode("ShowRLang");
        if (node != null)
        {
          this.ShowRLang = bool.Parse(node.InnerText);
        }
        // This copies the property back into its own backing field, so the value does not change.
        m_useRLang = this.ShowRLang;

        node = rootElem.SelectSingleNode("TraceSelectedEntityStyle");
        if (node != null)
        {
          this.TraceSelectedEntityStyle = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("UseNewEntityStyleEditing");
        if (node != null)
        {
          this.UseNewEntityStyleEditing = bool.Parse(node.InnerText);
        }
        node = rootElem.SelectSingleNode("UseNewEntityStyleEditingWithPoint");
        if (node != null)
        {
          this.UseNewEntityStyleEditingWithPoint = bool.Parse(node.InnerText);
        }
      }
      catch (System.Exception)
      {
      }

    }

    /// <summary>
    /// Rebuilds the whole document instead of editing the existing file, so unknown elements in the
    /// old file are dropped. Any failure, such as an unwritable folder, is swallowed and the caller
    /// gets no signal.
    /// </summary>
    public void Save()
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();

        System.Xml.XmlDeclaration xmldecl;
        xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        xmlDoc.AppendChild(xmldecl);

        System.Xml.XmlElement elem = xmlDoc.CreateElement("Options");
        xmlDoc.AppendChild(elem);
        // Written as the root attribute. It is the only setting stored as an attribute rather than
        // as a child element.
        elem.SetAttribute("version", m_version.ToString());

        System.Xml.XmlElement profilePathElem = xmlDoc.CreateElement("UserProfilePath");
        profilePathElem.InnerText = this.UserProfilePath;
        elem.AppendChild(profilePathElem);

        System.Xml.XmlElement applyElem = xmlDoc.CreateElement("ApplyToAllDrawings");
        // bool.ToString writes "True" or "False", which bool.Parse in Load reads back.
        applyElem.InnerText = this.ApplyToAllDrawings.ToString();
        elem.AppendChild(applyElem);

        System.Xml.XmlElement addElem = xmlDoc.CreateElement("AddStylesImmediately");
        addElem.InnerText = this.AddStylesImmediately.ToString();
        elem.AppendChild(addElem);

        System.Xml.XmlElement saveGraphicsElem = xmlDoc.CreateElement("SaveProxyGraphics");
        saveGraphicsElem.InnerText = this.SaveProxyGraphics.ToString();
        elem.AppendChild(saveGraphicsElem);

        System.Xml.XmlElement changedStyleIsUsedElem = xmlDoc.CreateElement("ShowChangedStyleIsUsed");
        changedStyleIsUsedElem.InnerText = this.ShowChangedStyleIsUsed.ToString();
        elem.AppendChild(changedStyleIsUsedElem);

        System.Xml.XmlElement deletingStyleIsUsedElem = xmlDoc.CreateElement("ShowDeletingStyleIsUsed");
        deletingStyleIsUsedElem.InnerText = this.ShowDeletingStyleIsUsed.ToString();
        elem.AppendChild(deletingStyleIsUsedElem);

        System.Xml.XmlElement styleWillBeDeletedElem = xmlDoc.CreateElement("ShowStyleWillBeDeleted");
        styleWillBeDeletedElem.InnerText = this.ShowStyleWillBeDeleted.ToString();
        elem.AppendChild(styleWillBeDeletedElem);

        System.Xml.XmlElement useDialogFormElem = xmlDoc.CreateElement("DialogOverForm");
        useDialogFormElem.InnerText = this.DialogOverForm.ToString();
        elem.AppendChild(useDialogFormElem);

        System.Xml.XmlElement useRLangElem = xmlDoc.CreateElement("ShowRLang");
        useRLangElem.InnerText = this.ShowRLang.ToString();
        elem.AppendChild(useRLangElem);

        System.Xml.XmlElement traceSelectedEntityStyleElem = xmlDoc.CreateElement("TraceSelectedEntityStyle");
        traceSelectedEntityStyleElem.InnerText = this.TraceSelectedEntityStyle.ToString();
        elem.AppendChild(traceSelectedEntityStyleElem);

        System.Xml.XmlElement useNewEditorElem = xmlDoc.CreateElement("UseNewEntityStyleEditing");
        useNewEditorElem.InnerText = this.UseNewEntityStyleEditing.ToString();
        elem.AppendChild(useNewEditorElem);

        System.Xml.XmlElement useNewEditorElemWithPoint = xmlDoc.CreateElement("UseNewEntityStyleEditingWithPoint");
        useNewEditorElemWithPoint.InnerText = this.UseNewEntityStyleEditingWithPoint.ToString();
        elem.AppendChild(useNewEditorElemWithPoint);

        // The folder must exist before XmlDocument.Save, which does not create directories.
        ForceDirExists(UserOptions.DefaultPath);
        xmlDoc.Save(UserOptions.DefaultPath);

      }
      catch (System.Exception)
      {
      }

    }

    /// <summary>
    /// Directory.CreateDirectory also creates any missing intermediate folders.
    /// </summary>
    private void ForceDirExists(string fileName)
    {
      string dirName = Path.GetDirectoryName(fileName);

      if (!Directory.Exists(dirName))
        Directory.CreateDirectory(dirName);
    }

    /// <summary>
    /// Guards Load so it runs once. Save neither reads nor resets it.
    /// </summary>
    private bool      m_initialized = false;

    /// <summary>
    /// These initializers are the defaults Load falls back to for absent elements and Save writes
    /// when no file exists yet.
    /// </summary>
    private int   m_version = 0;
    private bool  m_applyToAllDrawings = false;
    private bool  m_addStylesImmediately = false;
    private bool  m_saveProxyGraphics = true;
    private bool  m_showChangedStyleIsUsed = true;
    private bool  m_showDeletingStyleIsUsed = true;
    private bool  m_showStyleWillBeDeleted = true;
    private bool m_useDialogForm = true;
    private bool  m_useRLang = false;
    private bool m_traceSelectedEntityStyle = true;
    private bool m_useNewEntityStyleEditing = true;
    private bool m_useNewEntityStyleEditingWithPoint = true;
}
}
