/*
 * Saves and restores the styles flagged as user-profile styles in a StyleManager as an XML file.
 * Save always writes the newer grouped format, with a TypedStyleGroup element for each entity
 * type. Load reads the root version attribute and uses it to pick between the older flat style
 * list and the grouped format. Load first clears the manager's non-predefined styles when asked
 * to, and it reports any parse or I/O failure only as a false return. CurrentPath follows
 * UserOptions.Instance.UserProfilePath, which starts out equal to DefaultPath.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using Telrarex.Common;
using Telrarex.Styles;

namespace Telrarex.Common
{

  [Serializable]
  class UserProfile
  {

    public static UserProfile Default
    {
      get
      {
        return s_default;
      }
    }

    public static String DefaultPath
    {
      get
      {
        string programDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        string dirName = programDataFolder + "\\Autodesk\\SPDS Extension";
        return dirName + "\\UserProfile.xml";
      }
    }

    /// <summary>
    /// Re-read from the options singleton on each access, so a changed UserProfilePath takes effect
    /// on the next save or load.
    /// </summary>
    public static String CurrentPath
    {
      get
      {
        return UserOptions.Instance.UserProfilePath;
      }
    }

    /// <summary>
    /// When no folder was set, this falls back to ApplicationData\SPDS Extension, which has no
    /// Autodesk segment, unlike DefaultPath.
    /// </summary>
    public string Folder
    {
      get
      {
        if (m_strFolder == null)
          return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\SPDS Extension";

        return m_strFolder;
      }
      set
      {
        m_strFolder = value;
      }
    }


    /// <summary>
    /// ClearContent is the only flag. Load tests it with equality, not as a bit mask.
    /// </summary>
    public enum LoadFlags
    {
      ClearContent = 1
    }


    internal void SaveByCurrentPath(StyleManager manager)
    {
      String fileName = UserProfile.CurrentPath;
      Save(manager, fileName);
    }


    internal void SaveByDefaultPath(StyleManager manager)
    {
      String fileName = UserProfile.DefaultPath;
      Save(manager, fileName);
    }


    internal void Save(StyleManager manager, String fileName)
    {
      ForceDirExists(fileName);

      // FileMode.Create truncates an existing profile, so an exception while writing can leave a
      // partial file.
      using (System.IO.Stream fileStream = new System.IO.FileStream(fileName, FileMode.Create))
      {
        System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
        settings.Indent = true;
        using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(fileStream, settings))
        {
          xmlWriter.WriteStartDocument();

          xmlWriter.WriteStartElement("UserProfile");

          // m_version is always FileVersion.Latest (1), so Load reads files written here through
          // LoadStyleGroups.
          xmlWriter.WriteAttributeString("version", m_version.ToString());

          SaveStylesVersion1(manager, xmlWriter);

          xmlWriter.WriteEndElement();
          xmlWriter.WriteEndDocument();
        }
      }
    }


    /// <summary>
    /// Writes the flagged styles as direct children of the root, with no grouping. This is the
    /// layout LoadStyles expects for version 0 files.
    /// </summary>
    private void SaveStylesVersion0(StyleManager manager, System.Xml.XmlWriter xmlWriter)
    {
      Style[] styles = manager.GetStyles();

      foreach (Style style in styles)
      {
        if (style.FromUserProfile)
        {
          m_serializer.Serialize(xmlWriter, style);
        }
      }
    }


    private void SaveStylesVersion1(StyleManager manager, System.Xml.XmlWriter xmlWriter)
    {
      TypedStyleGroup[] groups = manager.GetStyleGroups();

      foreach (TypedStyleGroup group in groups)
      {
        Style[] styles = group.GetUserProfileStyles();

        // Groups that have no user-profile styles are left out completely, so their default style
        // id is not saved either.
        if (styles.Length > 0)
        {
          xmlWriter.WriteStartElement("TypedStyleGroup");
          xmlWriter.WriteAttributeString("entityType", group.EntityType.FullName);
          // The group's NonDrawingDefaultStyleId is saved here, and LoadStyleGroups restores it
          // into DefaultStyleId.
          xmlWriter.WriteAttributeString("default", group.NonDrawingDefaultStyleId.ToString());
          foreach (Style style in styles)
          {
            m_serializer.Serialize(xmlWriter, style);
          }
          xmlWriter.WriteEndElement();
        }
      }
    }


    /// <summary>
    /// Returns false without touching the manager when the file is missing. Otherwise the result of
    /// Load is discarded and this returns true, even if loading failed.
    /// </summary>
    internal bool LoadByCurrentPath(StyleManager manager)
    {
      String fileName = UserProfile.CurrentPath;
      if (!File.Exists(fileName))
        return false;

      Load(manager, fileName, LoadFlags.ClearContent);
      return true;
    }


    internal bool LoadByDefaultPath(StyleManager manager)
    {
      String fileName = UserProfile.DefaultPath;
      if (!File.Exists(fileName))
        return false;

      Load(manager, fileName, LoadFlags.ClearContent);
      return true;
    }


    internal bool Load(StyleManager manager, String fileName, LoadFlags flags)
    {
      try
      {
        // A file whose root has no version attribute is treated as the flat version 0 layout.
        int fileVersion = (int) FileVersion.Initial;

        // Clearing happens before the file is opened, so a failed read still leaves the
        // non-predefined styles removed.
        if (LoadFlags.ClearContent == flags)
          manager.ClearNonPredefined();

        using (System.IO.Stream fileStream = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(fileStream))
          {
            System.Xml.XmlNodeType nodeType = xmlReader.MoveToContent();

            // A root element other than UserProfile loads nothing, yet Load still returns true.
            if (nodeType == System.Xml.XmlNodeType.Element && xmlReader.Name == "UserProfile")
            {
              int entryXMLDepth = xmlReader.Depth;

              if (xmlReader.MoveToAttribute("version") == true)
              {
                fileVersion = int.Parse(xmlReader.Value);
              }

              xmlReader.ReadStartElement();

              // The depth check tells whether the reader moved into child content. For an empty
              // <UserProfile/> it is false and nothing is loaded.
              if (xmlReader.Depth > entryXMLDepth)
              {
                if (fileVersion == (int) FileVersion.Initial)
                  LoadStyles(manager, xmlReader, flags);
                else
                  LoadStyleGroups(manager, xmlReader, flags);
              }

              if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)
                xmlReader.ReadEndElement();
            }
          }
        }

        // Any exception, including a bad version number or a missing group attribute, skips this
        // and returns false.
        return true;
      }
      catch (System.Exception)
      {
      }

      return false;
    }


    private void LoadStyles(StyleManager manager, System.Xml.XmlReader xmlReader, LoadFlags flags)
    {
      while (true)
      {
        // Reading stops at the first node that is not an element, normally the parent's end tag.
        System.Xml.XmlNodeType nodeType = xmlReader.MoveToContent();

        if (nodeType != System.Xml.XmlNodeType.Element)
          break;

        int entryXMLDepth = xmlReader.Depth;

        object obj = m_serializer.Deserialize(xmlReader);

        if (obj is Style)
        {
          Style pStyle = obj as Style;
          // The style is marked as coming from the profile so that it is written again on the next
          // Save, and its current Hash is recorded as the initial hash.
          pStyle.FromUserProfile = true;
          pStyle.SetInitialHash(pStyle.Hash);
          manager.Add(pStyle, true);
        }
        else
        {
          // Try to recuperate by finding next style element
          try
          {
            bool bMovedOK = false;

            // When the deserialized object is not a Style, the reader tries to skip past the
            // element. If it cannot move, the loop stops rather than rereading the same node.
            bool jumped = xmlReader.MoveToElement();
            if (jumped)
            {
              xmlReader.Skip();       // Element skip
              bMovedOK = true;
            }
            while (xmlReader.Depth > entryXMLDepth)
            {
              xmlReader.Skip();
              bMovedOK = true;
            }

            if (!bMovedOK)
              break;
          }
          catch (System.Exception e)
          {
            var message = e.Message;
            break;
          }
        }
      }
    }


    private void LoadStyleGroups(StyleManager manager, System.Xml.XmlReader xmlReader, LoadFlags flags)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();

      while (true)
      {
        System.Xml.XmlNodeType nodeType = xmlReader.MoveToContent();

        // Only consecutive TypedStyleGroup elements are read. The first element with another name
        // ends the loop.
        if (nodeType != System.Xml.XmlNodeType.Element || xmlReader.Name != "TypedStyleGroup")
          break;

        int entryXMLDepth = xmlReader.Depth;

        Type entityType;

        if (xmlReader.MoveToAttribute("entityType") == true)
        {
          // The type name is resolved only against the executing assembly.
          entityType = assembly.GetType(xmlReader.Value);
        }
        else
        {
          // A group without entityType or default throws, which Load turns into a false return.
          // Styles already added from earlier groups stay in the manager.
          throw new System.Exception("TypedStyleGroup entityType attribute not found");
        }

        Guid defaultId;

        if (xmlReader.MoveToAttribute("default") == true)
        {
          defaultId = new Guid(xmlReader.Value);
        }
        else
        {
          throw new System.Exception("TypedStyleGroup default attribute not found");
        }

        xmlReader.ReadStartElement();

        // The default id is applied only when the group has child content. Groups written by
        // SaveStylesVersion1 always do, because empty groups are skipped.
        if (xmlReader.Depth > entryXMLDepth)
        {
          LoadStyles(manager, xmlReader, flags);

          TypedStyleGroup group = manager.GetStyleGroup(entityType);

          group.DefaultStyleId = defaultId;
        }

        if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)
          xmlReader.ReadEndElement();
      }
    }


    private void ForceDirExists(string fileName)
    {
      string dirName = Path.GetDirectoryName(fileName);

      if (!Directory.Exists(dirName))
        Directory.CreateDirectory(dirName);
    }


    /// <summary>
    /// A single shared instance, created when the type is first used.
    /// </summary>
    static private UserProfile     s_default = new UserProfile();

    private string                 m_strFolder;
    private StyleSerializer        m_serializer = new StyleSerializer();
    /// <summary>
    /// Save writes this value as the version attribute. It is not changed anywhere shown.
    /// </summary>
    private int                    m_version = (int) FileVersion.Latest;

    enum FileVersion
    {
      Initial = 0,
      AddedStyleGroups = 1,
      /// <summary>
      /// Latest is an alias of AddedStyleGroups, so it equals 1.
      /// </summary>
      Latest = AddedStyleGroups
    }
  }
}
