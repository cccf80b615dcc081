/*
 * Defines a serializable drawing style for AutoCAD and the helpers that edit copies of it. A Style
 * holds an id, a name, a name for the drawing, a color, bit flags for its source and edit state,
 * its owning TypedStyleGroup and the ObjectIds of the entities bound to it. Change tracking
 * compares a SHA-1 digest of the style's XML serialization with a baseline digest taken earlier.
 * ApplyChanges commits an edited copy, and an existing style whose content changed gets a new id.
 * BaseStyleChanger snapshots a style's content, name and default status so that edits can be
 * cancelled or written back; TreeNodeStyleChanger and EntityStyleChanger build on it for a tree
 * view and for entity editing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using Telrarex.Entities;
using Telrarex.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace Telrarex.Styles
{
	/// <summary>
	/// Fields marked NonSerialized (flags, the pending default marker, the style changer) are not
	/// returned by FormatterServices.GetSerializableMembers, so CopyFrom never copies them.
	/// </summary>
	[Serializable]
	public class Style : IStyle
	{
		/// <summary>
		/// For predefined styles the constructor takes this value from PredefinedStyleAttribute,
		/// and the Id setter refuses to change it afterwards.
		/// </summary>
		private Guid _id;
		/// <summary>
		/// Starts as ByLayer, so a new style follows the layer color until one is assigned.
		/// </summary>
		private Color _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

		/// <summary>
		/// The constructor sets these flags. Because CopyFrom skips this field, a clone keeps the
		/// flags of its own constructor unless Clone(newId, copyFlags) copies them explicitly.
		/// </summary>
		[NonSerialized]
		private StyleFlags _flags;
		/// <summary>
		/// Filled lazily by EntityType. If no matching entity type exists it stays null and the
		/// lookup is repeated on every read.
		/// </summary>
		private Type _entityType;
		/// <summary>
		/// Set only through SetGroup. While it is null, the name and the default status live
		/// locally in _name and _isDefault.
		/// </summary>
		private TypedStyleGroup _group;
		/// <summary>
		/// IsDefault перед добавлением в группу
		/// </summary>
		[NonSerialized]
		private bool _isDefault;
		/// <summary>
		/// Baseline for IsChanged. It is captured lazily on the first read of InitialHash, or set
		/// directly by SetInitialHash, Clone and ForceUniqueName.
		/// </summary>
		private string _initialHash;

		/// <summary>
		/// Can lag behind the group: the Name getter overwrites it with the group's stored name
		/// when the style is not an editable copy.
		/// </summary>
		private string _name;
		private string _nameInDrawing;
		/// <summary>
		/// CopyFrom copies this reference, so a copy shares the same set instance with its source.
		/// </summary>
		private HashSet<ObjectId> _entities = new HashSet<ObjectId>();

		[NonSerialized]
		private EntityStyleChanger m_StyleChanger;
		/// <summary>
		/// Static, so one setting applies to every style. Its setter also rewrites the
		/// TypeDescriptor metadata of Style.
		/// </summary>
		private static bool m_UseEntityStyleEditor;

		public Style()
		{
			Type type = this.GetType();

			// Only an attribute on the concrete type counts (inherit is false). Such a class gets
			// the Predefined flag and a fixed id; every other style starts flagged as coming from
			// the drawing.
			if (type.IsDefined(typeof(PredefinedStyleAttribute), false))
			{
				_flags = StyleFlags.Predefined;

				object[] attrs = type.GetCustomAttributes(typeof(PredefinedStyleAttribute), false);
				PredefinedStyleAttribute psa = (PredefinedStyleAttribute)attrs[0];
				_id = psa.Id;
			}
			else
			{
				_flags = StyleFlags.Drawing;
			}
		}

		#region Свойства стиля
		[SibCategory("Global")]
		[SibDisplayName("Id")]
		[ReadOnly(true)]
		public Guid Id
		{
			get
			{
				return _id;
			}
			// Predefined styles ignore the assignment without an error. Other styles go through
			// the virtual SetId, which subclasses can override.
			set
			{
				if (this.IsPredefined)
					return;

				SetId(value);
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("Name")]
		[Browsable(true)]
		[ReadOnly(false)]
		public string Name
		{
			// Lookup order: the name the group stores for this id (skipped for editable copies, so
			// pending edits stay visible), then _name, then _nameInDrawing (copied into _name),
			// then DefaultName. Example: no group, empty _name and _nameInDrawing "A" returns "A"
			// and sets _name to "A".
			get
			{
				TypedStyleGroup group = this.DefaultGroup;
				if (!this.IsEditableCopy && group != null)
				{
					string groupName = group.GetStyleName(this.Id);
					if (groupName != null)
					{
						if (_name != groupName)
						{
							_name = groupName;
						}

						return groupName;
					}
				}

				if (string.IsNullOrEmpty(_name))
				{
					if (string.IsNullOrEmpty(_nameInDrawing))
					{
						return this.DefaultName;
					}
					else
					{
						_name = _nameInDrawing;
					}
				}

				return _name;
			}
			// With a group, a value is accepted only if it differs from the group's current name
			// and group.IsUnusedName allows it; otherwise it is dropped without notice. The group
			// entry is renamed only for a non-copy whose group entry is not predefined, so an
			// editable copy keeps the new name local.
			set
			{
				if (this.IsPredefined)
				{
					return;
				}

				TypedStyleGroup group = _group;
				if (group != null)
				{
					string groupName = group.GetStyleName(this.Id);
					if (groupName != value && group.IsUnusedName(value))
					{
						_name = value;

						if (!this.IsEditableCopy && group.ContainsKey(this.Id)
							&& !group[this.Id].IsPredefined)
						{
							group.ResetStyleName(this.Id, value);
						}
					}
				}
				else
				{
					_name = value;
				}
			}
		}

		[Browsable(false)]
		public string BaseName
		{
			// Unnamed or predefined styles, and styles still carrying PredefinedName, yield the
			// localized class name. Otherwise a trailing "(n)" is stripped: "Axis (3)" gives "Axis
			// " with the space kept.
			get
			{
				if (string.IsNullOrEmpty(_name) || this.IsPredefined
					|| _name == this.PredefinedName)
				{
					return GetLocalizedClassName(this.StyleGroupType);
				}
				else
				{
					string baseName;
					GetNameSuffix(_name, out baseName);
					return baseName;
				}
			}
		}

		internal string DefaultName
		{
			// This is the localized class name of the group type, with the Predefined resource
			// text added in brackets when the style is predefined.
			get
			{
				string defaultName = GetLocalizedClassName(this.StyleGroupType);
				if (this.IsPredefined)
				{
					defaultName += " [" + Properties.Resources.Predefined + "]";
				}

				return defaultName;
			}
		}

		internal string PredefinedName
		{
			// Always adds the bracketed suffix. BaseName uses it to spot a style that still
			// carries the predefined default name.
			get
			{
				string defaultName = GetLocalizedClassName(this.StyleGroupType);
				defaultName += " [" + Properties.Resources.Predefined + "]";

				return defaultName;
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("NameInDrawing")]
		[Browsable(true)]
		[ReadOnly(false)]
		public string NameInDrawing
		{
			// An empty value falls back to Name, so the drawing name follows Name until one is
			// set.
			get
			{
				if (string.IsNullOrEmpty(_nameInDrawing))
				{
					return this.Name;
				}
				else
				{
					return _nameInDrawing;
				}
			}
			set
			{
				if (this.IsPredefined)
				{
					return;
				}

				_nameInDrawing = value;
			}
		}

		[Browsable(false)]
		public Type EntityType
		{
			get
			{
				if (_entityType == null)
				{
					_entityType = this.GetEntityType();
				}

				return _entityType;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public StyleFlags Flags
		{
			get
			{
				return _flags;
			}
			internal set
			{
				_flags = value;
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("IsPredefined")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool IsPredefined
		{
			// Predefined is set by the constructor or through the internal Flags setter. Every
			// flag setter in this class ignores writes on predefined styles.
			get
			{
				return (_flags & StyleFlags.Predefined) != 0;
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("FromUserProfile")]
		[TypeConverter(typeof(YesNoConverter))]
		[ReadOnly(true)]
		[XmlIgnore]
		public bool FromUserProfile
		{
			// If StyleManager holds a different instance under the same id, that instance's
			// UserProfile flag is used, so a copy reports the source of the registered style.
			get
			{
				var predef = StyleManager.Instance[_id];
				if (predef != null && predef != this)
				{
					return (predef._flags & StyleFlags.UserProfile) != 0;
				}
				else
				{
					return (_flags & StyleFlags.UserProfile) != 0;
				}
			}
			internal set
			{
				if (this.IsPredefined)
				{
					return;
				}

				if (value)
				{
					_flags |= StyleFlags.UserProfile;
				}
				else
				{
					_flags &= ~StyleFlags.UserProfile;
				}
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool FromDrawing
		{
			get
			{
				return (_flags & StyleFlags.Drawing) != 0;
			}
			internal set
			{
				if (this.IsPredefined)
				{
					return;
				}

				if (value)
				{
					_flags |= StyleFlags.Drawing;
				}
				else
				{
					_flags &= ~StyleFlags.Drawing;
				}
			}
		}

		internal bool FromCurrentDrawing
		{
			get
			{
				// With no active document this returns false. Otherwise it is true when that
				// document's database has a style with this id.
				Document doc = AcadApp.DocumentManager.MdiActiveDocument;
				if (doc == null)
					return false;

				Style curStyle = StyleManager.Instance.GetStyle(doc.Database, this.Id);
				if (curStyle != null)
				{
					return true;
				}

				return false;
			}
		}

		internal bool FromOpenDrawing
		{
			get
			{
				// This is true as soon as any open document's database has a style with this id.
				DocumentCollection acDocMgr = AcadApp.DocumentManager;
				foreach (Document doc in acDocMgr)
				{
					Style curStyle = StyleManager.Instance.GetStyle(doc.Database, this.Id);
					if (curStyle != null)
					{
						return true;
					}
				}

				return false;
			}
		}

		internal bool FromOpenNonActiveDrawing
		{
			get
			{
				// Same as FromOpenDrawing but skips the active document.
				Document curDoc = AcadApp.DocumentManager.MdiActiveDocument;

				DocumentCollection acDocMgr = AcadApp.DocumentManager;
				foreach (Document doc in acDocMgr)
				{
					if (doc == curDoc)
						continue;

					Style curStyle = StyleManager.Instance.GetStyle(doc.Database, this.Id);
					if (curStyle != null)
					{
						return true;
					}
				}

				return false;
			}
		}

		internal bool IsEditableCopy
		{
			// Marks a working copy. The Name getter then ignores the group's stored name, the Name
			// setter does not rename the group entry, and IsNameChanged and IsDefaultChanged
			// become active.
			get
			{
				return (_flags & StyleFlags.EditableCopy) != 0;
			}
			set
			{
				if (this.IsPredefined)
					return;

				if (value)
				{
					_flags |= StyleFlags.EditableCopy;
				}
				else
				{
					_flags &= ~StyleFlags.EditableCopy;
				}
			}
		}

		internal bool IsObsolete
		{
			get
			{
				return (_flags & StyleFlags.Obsolete) != 0;
			}
			// Writes are ignored for predefined styles and for styles that report FromUserProfile.
			set
			{
				if (this.IsPredefined || this.FromUserProfile)
					return;

				if (value)
				{
					_flags |= StyleFlags.Obsolete;
				}
				else
				{
					_flags &= ~StyleFlags.Obsolete;
				}
			}
		}

		[Browsable(false)]
		internal TypedStyleGroup Group
		{
			get
			{
				return _group;
			}
		}

		internal TypedStyleGroup DefaultGroup
		{
			// Falls back to the group of the style StyleManager registers under the same id, so a
			// clone without a group can still resolve names.
			get
			{
				if (_group != null)
					return _group;

				Style predef = StyleManager.Instance[this.Id];
				if (predef != null)
					return predef.Group;

				return null;
			}
		}

		[Browsable(false)]
		public Type StyleGroupType
		{
			// For predefined styles the direct base type is used as the group type; any other
			// style is its own group type. Clone, GetHierarchy and the naming helpers rely on this
			// rule.
			get
			{
				return this.IsPredefined ? this.GetType().BaseType : this.GetType();
			}
		}

		[SibCategory("Global")]
		[SibDisplayName("IsDefault")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool IsDefault
		{
			// With a group, this compares ids with the group's default, and if the group has no
			// default only a predefined style counts as default. Without a group it returns the
			// value stored for SetGroup to apply later.
			get
			{
				if (_group != null)
				{
					Style defaultStyle = _group.DefaultStyle;
					if (defaultStyle == null)
					{
						return this.IsPredefined;
					}

					return defaultStyle.Id == this.Id;
				}

				return _isDefault;
			}
			// Setting false clears the group default only when this style is the current default,
			// so clearing a non-default style changes nothing.
			set
			{
				if (_group != null)
				{
					if (value)
					{
						_group.DefaultStyle = this;
					}
					else if (_group.DefaultStyle != null && _group.DefaultStyle.Id == this.Id)
					{
						_group.DefaultStyle = null;
					}
				}
				else
				{
					_isDefault = value;
				}
			}
		}

		[Browsable(false)]
		public string StyleSource
		{
			// The checks run in order: predefined, then user profile, then drawing.
			get
			{
				if (this.IsPredefined)
				{
					return Properties.Resources.PredefinedStr;
				}

				if (this.FromUserProfile)
				{
					return Properties.Resources.UserProfileStr;
				}

				return Properties.Resources.DrawingStr;
			}
		}

		[SibCategory("Overridable")]
		[SibDisplayName("Color")]
		[TypeConverter(typeof(UI.ColorConverter))]
		[Editor(typeof(UI.ColorEditor), typeof(UITypeEditor))]
		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		[Browsable(false)]
		public string InitialHash
		{
			// The first read fixes the current digest as the baseline, so IsChanged stays false
			// until the content changes after that read.
			get
			{
				if (_initialHash == null)
				{
					_initialHash = this.GetHashString();
				}
				return _initialHash;
			}
		}

		[Browsable(false)]
		public string Hash
		{
			// Recomputed on every read by serializing the style with ForHash flags and hashing the
			// result.
			get
			{
				return this.GetHashString();
			}
		}

		[Browsable(false)]
		public string ContentHash
		{
			// Leaves out the id, both names, the stored hash and the default flag. Two styles with
			// equal settings but a different identity or name therefore give the same value.
			get
			{
				return GetHashString(StyleSerializationFlags.WithoutStyleId
					| StyleSerializationFlags.WithoutName
					| StyleSerializationFlags.WithoutHash
					| StyleSerializationFlags.WithoutIsDefault
					| StyleSerializationFlags.WithoutNameInDrawing);
			}
		}

		[Browsable(false)]
		public bool IsChanged
		{
			get
			{
				return (this.Hash != this.InitialHash);
			}
		}

		internal bool IsNameChanged
		{
			// Only editable copies inside a group can report a rename. The comparison is against
			// the name the group stores for this id.
			get
			{
				if (this.IsEditableCopy && _group != null)
				{
					string curName = this.Name;
					string groupName = _group.GetStyleName(this.Id);
					if (curName != groupName)
					{
						return true;
					}
				}

				return false;
			}
		}

		internal bool IsDefaultChanged
		{
			// Compares the default status with the style the group holds under the same id. The
			// result is false when the group has no such style.
			get
			{
				if (this.IsEditableCopy && _group != null)
				{
					bool curIsDefault = this.IsDefault;
					Style styleFromGroup = _group.Get(this.Id);
					if (styleFromGroup != null && styleFromGroup.IsDefault != curIsDefault)
					{
						return true;
					}
				}

				return false;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool IsNew
		{
			get
			{
				return (_flags & StyleFlags.New) != 0;
			}
			internal set
			{
				if (this.IsPredefined)
					return;

				if (value)
				{
					_flags |= StyleFlags.New;
				}
				else
				{
					_flags &= ~StyleFlags.New;
				}
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool HasUniqueName
		{
			get
			{
				// A style without a group always counts as uniquely named.
				return _group == null || _group.HasUniqueName(this);
			}
		}
		#endregion

		/// <summary>
		/// Produces an independent style with a fresh id, marked New.
		/// </summary>
		public virtual Style Clone()
		{
			return this.Clone(true);
		}

		/// <summary>
		/// Creates the group type through its parameterless constructor, so a clone of a predefined
		/// style is a non-predefined instance that CopyFrom may write into. Flags stay as that
		/// constructor sets them, plus New when newId is true. A clone of a predefined source takes
		/// over the source's baseline hash.
		/// </summary>
		internal virtual Style Clone(bool newId)
		{
			Type groupType = this.IsPredefined ? this.GetType().BaseType : this.GetType();

			Style clonedStyle = (Style)Activator.CreateInstance(groupType);
			clonedStyle.CopyFrom(this);
			if (newId)
			{
				clonedStyle.Id = Guid.NewGuid();
				clonedStyle.IsNew = true;
			}

			if (this.IsPredefined)
			{
				clonedStyle._initialHash = this.InitialHash;
			}

			return clonedStyle;
		}

		/// <summary>
		/// The source flags are assigned after IsNew, so with copyFlags they replace New. A clone
		/// of a predefined style then carries the Predefined flag itself.
		/// </summary>
		internal virtual Style Clone(bool newId, bool copyFlags)
		{
			Type groupType = this.IsPredefined ? this.GetType().BaseType : this.GetType();

			Style clonedStyle = (Style)Activator.CreateInstance(groupType);
			clonedStyle.CopyFrom(this);
			if (newId)
			{
				clonedStyle.Id = Guid.NewGuid();
				clonedStyle.IsNew = true;
			}

			if (copyFlags)
			{
				clonedStyle.Flags = this.Flags;
			}

			if (this.IsPredefined)
			{
				clonedStyle._initialHash = this.InitialHash;
			}

			return clonedStyle;
		}

		/// <summary>
		/// Uses reflection to copy every serializable field whose declaring type this instance is
		/// or derives from. Fields that only a subclass of src declares are skipped. An exception
		/// ends the copy without being rethrown, and the fields copied before it keep their new
		/// values.
		/// </summary>
		public virtual void CopyFrom(Style src)
		{
			if (this.IsPredefined)
			{
				throw new Exception("Predefined style could not be changed");
			}

			try
			{
				Type curType = this.GetType();
				Type srcType = src.GetType();
				MemberInfo[] members = System.Runtime.Serialization.FormatterServices.GetSerializableMembers(srcType);

				foreach (FieldInfo field in members)
				{
					if (field.DeclaringType.IsAssignableFrom(curType))
					{
						object value = field.GetValue(src);
						field.SetValue(this, value);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#region Изменения стиля
		/// <summary>
		/// A new style gets its baseline hash, pushes _name into the group if the name is unique
		/// there, fixes _nameInDrawing to the name shown now and loses the New flag. An existing
		/// changed style gets a fresh id, so the changed content is stored under a different id
		/// from the original, and then its baseline is reset.
		/// </summary>
		public void ApplyChanges()
		{
			this.IsEditableCopy = false;

			if (this.IsNew)
			{
				this.SetInitialHash(this.Hash);
				this.ResetName();
				if (_nameInDrawing == null)
				{
					_nameInDrawing = this.NameInDrawing;
				}
				this.IsNew = false;
			}
			else if (this.IsChanged)
			{
				this.Id = Guid.NewGuid();
				this.SetInitialHash(this.Hash);
			}
		}
		#endregion

		#region Сериализация
		/// <summary>
		/// Writes single-line XML without a declaration, and the flags tell StyleSerializer which
		/// members to leave out. The hashes are computed from this text, so any change to these
		/// settings changes every hash and makes stored baselines differ.
		/// </summary>
		public string Serialize(StyleSerializationFlags flags)
		{
			var serializer = new StyleSerializer();
			using (StringWriter sw = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.NewLineChars = "";
				settings.OmitXmlDeclaration = true;
				using (XmlWriter xw = XmlWriter.Create(sw, settings))
				{
					if (xw == null)
						return null;

					serializer.Serialize(xw, this, flags);
					return sw.ToString();
				}
			}
		}

		public static Style Deserialize(string str)
		{
			var serializer = new StyleSerializer();

			using (var sr = new StringReader(str))
			{
				using (XmlReader xr = XmlReader.Create(sr))
				{
					if (xr == null)
						return null;

					object dserObj = serializer.Deserialize(xr);
					return (Style)dserObj;
				}
			}
		}
		#endregion

		#region Методы класса

		/// <summary>
		/// Reads SibClassNameAttribute only from the exact type given; without it the CLR type name
		/// is returned.
		/// </summary>
		public static string GetLocalizedClassName(Type styleType)
		{
			object[] attrbs = styleType.GetCustomAttributes(typeof(SibClassNameAttribute), false);
			if (attrbs.Length == 0)
			{
				return styleType.Name;
			}
			else
			{
				SibClassNameAttribute cna = (SibClassNameAttribute)attrbs[0];
				return cna.DisplayName;
			}
		}

		public static string GetClassName(Type styleType)
		{
			object[] attrbs = styleType.GetCustomAttributes(typeof(SibClassNameAttribute), false);
			if (attrbs.Length == 0)
			{
				return styleType.Name;
			}
			else
			{
				SibClassNameAttribute cna = (SibClassNameAttribute)attrbs[0];
				return cna.DisplayClassName;
			}
		}

		public virtual byte[] GetHashBytes()
		{
			return GetHashBytes(StyleSerializationFlags.ForHash);
		}

		/// <summary>
		/// Hashes the UTF-8 serialization in chunks of InputBlockSize bytes. The chunk that reaches
		/// the end of the data goes through TransformFinalBlock, and the 20-byte SHA-1 digest is
		/// then read from Hash.
		/// </summary>
		public virtual byte[] GetHashBytes(StyleSerializationFlags flags)
		{
			using (SHA1 mySHA1 = SHA1.Create())
			{
				mySHA1.Initialize();

				byte[] stream = this.StyleToBytes(flags);

				byte[] outputBuffer = new byte[mySHA1.OutputBlockSize];

				int blockSize = mySHA1.InputBlockSize;

				List<byte> list = new List<byte>();
				for (int i = 0; i < stream.Length; i += blockSize)
				{
					int block = Math.Min(blockSize, stream.Length - i);

					if (i + blockSize < stream.Length)
					{
						int numByteConsumed = mySHA1.TransformBlock(stream, i,
							block, outputBuffer, 0);

						for (int j = 0; j < numByteConsumed; j++)
						{
							list.Add(outputBuffer[j]);
						}
					}
					else
					{
						mySHA1.TransformFinalBlock(stream, i, block);
						list.AddRange(outputBuffer);
						break;
					}
				}

				return mySHA1.Hash;
			}
		}

		public string GetHashString(StyleSerializationFlags flags)
		{
			byte[] mySHA1bytes = this.GetHashBytes(flags);
			return GetBytesString(mySHA1bytes);
		}

		public string GetHashString()
		{
			byte[] mySHA1bytes = this.GetHashBytes();
			return GetBytesString(mySHA1bytes);
		}

		protected byte[] StyleToBytes(StyleSerializationFlags flags)
		{
			string serStyle = this.Serialize(flags);
			return TextToBytes(serStyle);
		}

		/// <summary>
		/// Null is treated as an empty string, so the encoder never receives null.
		/// </summary>
		protected static byte[] TextToBytes(string text)
		{
			if (text == null)
			{
				text = "";
			}

			UTF8Encoding uTF8 = new UTF8Encoding();
			int byteCount = uTF8.GetByteCount(text);
			byte[] data = new byte[byteCount];
			uTF8.GetBytes(text, 0, text.Length, data, 0);
			return data;
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits, so 0x0A becomes "0A" and a 20-byte digest
		/// becomes 40 characters. Null or empty input returns "".
		/// </summary>
		protected static string GetBytesString(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes)
			{
				string hex = b.ToString("X");
				if (hex.Length == 1)
				{
					sb.Append('0');
				}
				sb.Append(hex);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds "Class:source&lt;Base&lt;Base..." up to, but not including, Style, with source 0
		/// for predefined, 1 for user profile and 2 for drawing. Example: a drawing style of type B
		/// deriving from A gives "B:1"? No: it gives "B:2&lt;A" with localized names. The Style
		/// type itself gives "".
		/// </summary>
		internal string GetHierarchy()
		{
			Type groupType = this.IsPredefined ? this.GetType().BaseType : this.GetType();

			Type curType = groupType;
			if (curType == typeof(Style))
				return "";

			string className = GetLocalizedClassName(curType);
			int group = IsPredefined ? 0 : (FromUserProfile ? 1 : 2);
			string result = className + ":" + group.ToString();
			while (true)
			{
				curType = curType.BaseType;
				if (curType == typeof(Style))
					return result;

				className = GetLocalizedClassName(curType);
				result += "<" + className;
			}
		}

		private Type GetEntityType()
		{
			Type curType = this.StyleGroupType;
			string name = curType.Name;
			// Assumes the type name ends with "Style": "AxisStyle" maps to Telrarex.Entities.Axis.
			// Returns null when no such type exists.
			string entityName = name.Substring(0, name.Length - "Style".Length);

			// Only the assembly that declares the style type is searched.
			return curType.Assembly.GetType("Telrarex.Entities." + entityName);
		}

		internal static int GetNameSuffix(string name)
		{
			string baseName;
			return GetNameSuffix(name, out baseName);
		}

		/// <summary>
		/// Only the text after the last '(' is checked. "Axis (3)" returns 3 with the base name
		/// "Axis ". "Axis (x)" and "Axis" return 0 with the trimmed name as base. Null or empty
		/// input returns 0 and the base name is the input as given.
		/// </summary>
		internal static int GetNameSuffix(string name, out string baseName)
		{
			baseName = name;
			try
			{
				if (string.IsNullOrEmpty(name))
				{
					return 0;
				}

				name = name.Trim();
				baseName = name;
				string[] names = name.Split(new char[] { '(' });
				if (names.Length == 1)
				{
					return 0;
				}

				string suffix = names[names.Length - 1];
				if (suffix.Length == 0 || !suffix.EndsWith(")"))
					return 0;

				string number = suffix.Substring(0, suffix.Length - 1);
				int num;
				if (int.TryParse(number, out num))
				{
					baseName = name.Substring(0, name.Length - suffix.Length - 1);
					return num;
				}
				else
				{
					return 0;
				}
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// A default flag set before the style joined a group is applied to the group here.
		/// </summary>
		internal void SetGroup(TypedStyleGroup group)
		{
			_group = group;

			if (_isDefault && _group != null)
			{
				this.IsDefault = true;
			}
		}

		internal void SetInitialHash(string hash)
		{

			_initialHash = hash;
		}


		/// <summary>
		/// Three cases. If the group has no name for this id, keep Name when it is unused, else
		/// take the next unused name built from BaseName. If both names exist, keep _name when it
		/// is unused, else take the group's name. Otherwise take the group's name. Reading
		/// IsChanged first also fixes the baseline, so a rename alone does not make an unchanged
		/// style count as changed.
		/// </summary>
		internal void ForceUniqueName(TypedStyleGroup group)
		{
			bool hasInitialHash = this.IsChanged;

			string groupName = group.GetStyleName(this.Id);

			if (groupName == null)
			{
				if (!group.IsUnusedName(Name))
				{
					_name = group.GetUnusedName(this.BaseName);
				}
				else
				{
					_name = this.Name;
				}
			}
			else if (_name != null)
			{
				if (!group.IsUnusedName(_name))
				{
					_name = groupName;
				}
				else
				{
					return;
				}
			}
			else
			{
				_name = groupName;
			}

			if (this.IsChanged && !hasInitialHash)
				_initialHash = this.Hash;
		}

		internal void SetNextName()
		{
			// Needs a non-null DefaultGroup. The name passes through the Name setter and its group
			// checks. Clearing NameInDrawing makes the drawing name follow Name again.
			TypedStyleGroup group = this.DefaultGroup;
			string name = group.GetUnusedName(this.BaseName);
			this.Name = name;
			this.NameInDrawing = null;
		}

		internal bool ResetName()
		{
			// Writes _name into the group only when the group reports it as unique for this id.
			// Short-circuiting skips ResetStyleName in every other case.
			return _name != null && _group != null && _group.IsUniqueName(this.Id, _name)
				&& _group.ResetStyleName(this.Id, _name);
		}

		protected virtual void SetId(Guid id)
		{
			_id = id;
		}

		public override string ToString()
		{
			return base.ToString() + "; Id = " + this.Id.ToString();
		}

		#endregion

		#region Привязка элементов
		public void AddEntity(ObjectId id)
		{
			// Null ids are ignored, and the set drops duplicates.
			if (!id.IsNull)
			{
				_entities.Add(id);
			}
		}

		public void RemoveEntity(ObjectId id)
		{
			_entities.Remove(id);
		}

		public bool ContainsEntity(ObjectId id)
		{
			return _entities.Contains(id);
		}
		#endregion

		#region Смена стилей у объекта
		[SibCategory("Entity")]
		[SibDisplayName("Style")]
		[TypeConverter(typeof(StyleNameConverterDb))]
		[Browsable(false)]
		[ReadOnly(false)]
		public Guid EntityStyleId
		{
			// Without a changer this reports the style's own id and the setter does nothing. With
			// a changer it reads and writes the id the changer proposes for the entity.
			get
			{
				if (m_StyleChanger == null)
					return _id;

				return m_StyleChanger.NewEntityStyleId;
			}
			set
			{
				if (m_StyleChanger != null)
					m_StyleChanger.NewEntityStyleId = value;
			}
		}

		internal EntityStyleChanger GetEntityStyleChanger()
		{
			return m_StyleChanger;
		}

		/// <summary>
		/// Attaching a changer resets its proposed id to this style's id, so IsStyleReplaced starts
		/// out false.
		/// </summary>
		internal void SetEntityStyleChanger(EntityStyleChanger changer)
		{
			m_StyleChanger = changer;

			if (m_StyleChanger != null)
			{
				m_StyleChanger.NewEntityStyleId = this.Id;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Browsable(false)]
		internal static bool UseEntityStyleEditor
		{
			get
			{
				return m_UseEntityStyleEditor;
			}
			// Changes private fields of the attribute instances TypeDescriptor caches for Style.
			// Every property grid that reads Style metadata afterwards shows EntityStyleId as
			// browsable, and Name and NameInDrawing as read-only, exactly when the flag is true.
			// This runs only when the value actually changes.
			set
			{
				if (m_UseEntityStyleEditor != value)
				{
					m_UseEntityStyleEditor = value;

					// EntityStyleId
					PropertyDescriptor pdEntityStyleId = TypeDescriptor.GetProperties(typeof(Style))["EntityStyleId"];
					BrowsableAttribute attrEntityStyleId = (BrowsableAttribute)pdEntityStyleId.Attributes[typeof(BrowsableAttribute)];
					// The runtime's own field names: "browsable"/"isReadOnly" on .NET Framework, the
					// auto-property backing fields on Mono.
					FieldInfo fieldEntityStyleId = attrEntityStyleId.GetType().GetField("browsable",
						BindingFlags.NonPublic | BindingFlags.Instance) ?? attrEntityStyleId.GetType().GetField("<Browsable>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
					fieldEntityStyleId.SetValue(attrEntityStyleId, value);

					// Name
					PropertyDescriptor pdName = TypeDescriptor.GetProperties(typeof(Style))["Name"];
					ReadOnlyAttribute attrName = (ReadOnlyAttribute)pdName.Attributes[typeof(ReadOnlyAttribute)];
					FieldInfo fieldName = attrName.GetType().GetField("isReadOnly",
						BindingFlags.NonPublic | BindingFlags.Instance) ?? attrName.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
					fieldName.SetValue(attrName, value);

					// NameInDrawing
					PropertyDescriptor pdNameInDrawing = TypeDescriptor.GetProperties(typeof(Style))["NameInDrawing"];
					ReadOnlyAttribute attrNameInDrawing = (ReadOnlyAttribute)pdNameInDrawing.Attributes[typeof(ReadOnlyAttribute)];
					FieldInfo fieldNameInDrawing = attrNameInDrawing.GetType().GetField("isReadOnly",
						BindingFlags.NonPublic | BindingFlags.Instance) ?? attrNameInDrawing.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
					fieldNameInDrawing.SetValue(attrNameInDrawing, value);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Keeps the style being edited and a snapshot taken by Initialize. Content edits are detected
	/// through the style's own hash; name and default edits are detected by comparing with the
	/// snapshot values.
	/// </summary>
	internal class BaseStyleChanger
	{
		protected Style _editedStyle;

		public BaseStyleChanger(Style style)
		{
			this.Initialize(style);
		}

		public Style InitialStyleCopy
		{
			get;
			protected set;
		}

		public Style InitialStyle
		{
			get;
			set;
		}

		protected Guid DefaultId
		{
			get;
			set;
		}

		protected bool IsDefault
		{
			get;
			set;
		}

		protected string Name
		{
			get;
			set;
		}

		public void Initialize(Style style)
		{
			_editedStyle = style;
			// Clone(false) keeps the id, so the snapshot can be copied back over the edited style.
			this.InitialStyleCopy = style.Clone(false);

			if (style.Group != null)
			{
				// When the style has no group, DefaultId keeps whatever value it held before.
				this.DefaultId = style.Group.DefaultStyleId;
			}
			this.IsDefault = style.IsDefault;
			this.Name = style.Name;
		}

		public bool IsPropertyChanged
		{
			get
			{
				if (_editedStyle.IsChanged)
					return true;

				if (this.HasNonHashChanges)
					return true;

				return false;
			}
		}

		public bool IsDefaultChanged
		{
			get
			{
				if (_editedStyle.IsDefault != this.IsDefault)
				{
					return true;
				}

				return false;
			}
		}

		public bool IsNameChanged
		{
			get
			{
				if (_editedStyle.Name != this.Name)
				{
					return true;
				}

				return false;
			}
		}

		public bool HasNonHashChanges
		{
			get
			{
				if (_editedStyle.Name != this.Name)
				{
					return true;
				}

				if (_editedStyle.IsDefault != this.IsDefault)
				{
					return true;
				}

				return false;
			}
		}

		public void ResetNonHashProperties()
		{
			this.IsDefault = _editedStyle.IsDefault;
			this.Name = _editedStyle.Name;
		}

		/// <summary>
		/// Content is restored from the snapshot only if the hash changed, and the name goes back
		/// through the Name setter and its group rules. For the default status, a style that was
		/// default is made default again; otherwise the group's previous default id is restored
		/// instead of being cleared.
		/// </summary>
		public void CancelChanges()
		{
			if (_editedStyle.IsChanged)
			{
				_editedStyle.CopyFrom(this.InitialStyleCopy);
			}
			_editedStyle.Name = this.Name;
			if (this.IsDefault != _editedStyle.IsDefault)
			{
				if (this.IsDefault)
				{
					_editedStyle.IsDefault = this.IsDefault;
				}
				else if (_editedStyle.Group != null)
				{
					_editedStyle.Group.DefaultStyleId = this.DefaultId;
				}
			}
		}

		/// <summary>
		/// InitialStyle must be set and must not be predefined, because CopyFrom throws for
		/// predefined targets. The edited content is written into it under its original id, its
		/// baseline is reset, and the snapshot restarts from a clone that keeps its flags.
		/// </summary>
		public void Replace()
		{
			Guid id = this.InitialStyle.Id;
			this.InitialStyle.CopyFrom(_editedStyle);
			this.InitialStyle.Id = id;
			this.InitialStyle.SetInitialHash(this.InitialStyle.Hash);
			this.Initialize(this.InitialStyle.Clone(false, true));
		}
	}

	internal class TreeNodeStyleChanger : BaseStyleChanger
	{
		/// <summary>
		/// A predefined style is edited as the instance itself. Any other style is edited through a
		/// clone with the same id and copied flags, while InitialStyle keeps the original.
		/// </summary>
		public TreeNodeStyleChanger(Style style)
			: base(style.IsPredefined ? style : style.Clone(false, true))
		{
			this.InitialStyle = style;
		}

		public Style EditedStyle
		{
			get
			{
				return _editedStyle;
			}
			private set
			{
				_editedStyle = value;
			}
		}

		public TreeNode TreeNode
		{
			get;
			set;
		}

		/// <summary>
		/// Predefined styles are never deleted. Otherwise the style is removed from StyleManager by
		/// id before its tree node is detached.
		/// </summary>
		public void Delete()
		{
			if (this.InitialStyleCopy.IsPredefined)
				return;

			StyleManager.Instance.Remove(this.InitialStyleCopy.Id, false);

			if (this.TreeNode != null)
			{
				if (this.TreeNode.Parent != null)
				{
					this.TreeNode.Parent.Nodes.Remove(this.TreeNode);
				}
				else
				{
					this.TreeNode.Nodes.Remove(this.TreeNode);
				}
			}
		}
	}

	internal class EntityStyleChanger : BaseStyleChanger
	{
		/// <summary>
		/// Edits a clone with the same id that is flagged as an editable copy and linked back to
		/// this changer, so the clone's EntityStyleId reads and writes NewEntityStyleId.
		/// </summary>
		public EntityStyleChanger(Style style) : base(style.Clone(false))
		{
			this.InitialStyle = style;

			this.EditedStyle.IsEditableCopy = true;
			this.EditedStyle.SetEntityStyleChanger(this);
			this.NewEntityStyleId = this.EditedStyle.Id;
		}

		public Style EditedStyle
		{
			get
			{
				return _editedStyle;
			}
			// Unlinks the previous style and links the new one. SetEntityStyleChanger also resets
			// NewEntityStyleId to the new style's id.
			private set
			{
				if (_editedStyle != null)
				{
					_editedStyle.SetEntityStyleChanger(null);
				}

				_editedStyle = value;

				if (_editedStyle != null)
				{
					_editedStyle.SetEntityStyleChanger(this);
				}
			}
		}

		public Guid NewEntityStyleId
		{
			get;
			set;
		}

		public bool IsStyleReplaced
		{
			// True once a different style id has been chosen through the edited style's
			// EntityStyleId.
			get
			{
				if (this.NewEntityStyleId != this.EditedStyle.Id)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Takes the next unused name and commits; a changed existing style gets a new id here. The
		/// style is registered with StyleManager, then replaced by a fresh editable clone and
		/// re-snapshotted. Assigning EditedStyle moves NewEntityStyleId to the committed id.
		/// </summary>
		public void ApplyChanges()
		{
			this.EditedStyle.SetNextName();
			this.EditedStyle.ApplyChanges();

			StyleManager.Instance.Add(this.EditedStyle);

			this.InitialStyleCopy = this.EditedStyle.Clone(false);
			this.EditedStyle = this.EditedStyle.Clone(false, true);
			this.EditedStyle.IsEditableCopy = true;

			this.Name = this.EditedStyle.Name;
			this.IsDefault = this.EditedStyle.IsDefault;
		}

		/// <summary>
		/// Rebases the changer on another style and discards pending edits. When that style has no
		/// group, DefaultId keeps its previous value.
		/// </summary>
		public void ResetChanges(Style style)
		{
			this.InitialStyleCopy = style.Clone(false);

			this.EditedStyle = style.Clone(false, true);
			this.EditedStyle.IsEditableCopy = true;

			if (style.Group != null)
			{
				this.DefaultId = style.Group.DefaultStyleId;
			}
			this.Name = style.Name;
			this.IsDefault = style.IsDefault;
		}
	}
}
