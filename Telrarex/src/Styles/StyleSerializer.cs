/*
 * Writes objects to XML by reflection and reads them back. Serialize emits an element named after
 * the type, with its full type name, a version and, for a Style, an optional hash. It then writes
 * one child element per public read-write, non-indexed property without XmlIgnore, in name order:
 * simple values as invariant strings, anything else recursively. Deserialize creates the named
 * type from the executing assembly and sets properties from matching child elements, skipping
 * unknown ones. Both directions switch to the invariant culture and turn any exception into a null
 * or false result, or into partly written output.
 */
using Autodesk.AutoCAD.Colors;
using Telrarex.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using ColorConverter = Telrarex.UI.ColorConverter;

namespace Telrarex.Styles
{
	internal class StyleSerializer
	{
		/// <summary>
		/// Latest shares the value 1 with NameInDrawingAddedToHash, which matches m_version.
		/// </summary>
		private enum StyleSerializerVersion
		{
			Initial,
			NameInDrawingAddedToHash,
			Latest = 1
		}

		/// <summary>
		/// Written as the version attribute; on reading, a stored hash is applied only when the
		/// file's version equals this value.
		/// </summary>
		private int m_version = 1;
		private static PropertyInfo s_nameProperty;
		private static PropertyInfo s_nameInDrawingProperty;
		private static PropertyInfo s_idProperty;
		private static PropertyInfo s_isDefaultProperty;
		/// <summary>
		/// Types besides primitives and enums that are written as a single text value; a null
		/// converter means TypeDescriptor's default converter is used.
		/// </summary>
		private static Dictionary<Type, TypeConverter> s_simpleTypes;
		/// <summary>
		/// Per-type cache of the property lists built by GetProperties.
		/// </summary>
		private static Dictionary<Type, IList<PropertyInfo>> s_typeProperties;
		/// <summary>
		/// The invariant culture keeps a number such as 2.5 from being written or parsed as "2,5"
		/// under cultures that use a comma as decimal separator.
		/// </summary>
		private static CultureInfo s_saveCulture;
		static StyleSerializer()
		{
			s_simpleTypes = new Dictionary<Type, TypeConverter>();
			s_typeProperties = new Dictionary<Type, IList<PropertyInfo>>();
			s_saveCulture = CultureInfo.InvariantCulture;
			Type typeFromHandle = typeof(Style);
			// Style's own property infos, which MissProperty uses to recognise the Name,
			// NameInDrawing, Id and IsDefault properties.
			s_nameProperty = typeFromHandle.GetProperty("Name");
			s_nameInDrawingProperty = typeFromHandle.GetProperty("NameInDrawing");
			s_idProperty = typeFromHandle.GetProperty("Id");
			s_isDefaultProperty = typeFromHandle.GetProperty("IsDefault");
			s_simpleTypes.Add(typeof(string), null);
			s_simpleTypes.Add(typeof(Guid), null);
			s_simpleTypes.Add(typeof(Color), new ColorConverter());
		}
		/// <summary>
		/// Matches properties by name and declaring type, so a property reached through a derived
		/// style type counts as the Style property it inherits.
		/// </summary>
		private static bool Eq(PropertyInfo pr1, PropertyInfo pr2)
		{
			if (pr1.Name != pr2.Name)
			{
				return false;
			}
			if (pr1.DeclaringType != pr2.DeclaringType)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Without the WithoutHash flag, the style's GetHashString value is stored as the hash
		/// attribute; the other flags drop top-level properties through MissProperty. The culture
		/// is restored after the catch, so this also runs when writing fails, though the writer may
		/// then hold a partial element.
		/// </summary>
		public void Serialize(XmlWriter writer, Style style, StyleSerializationFlags flags)
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = StyleSerializer.s_saveCulture;
				Type type = style.GetType();
				writer.WriteStartElement(type.Name);
				writer.WriteAttributeString("type", type.FullName);
				writer.WriteAttributeString("version", this.m_version.ToString());
				if ((flags & StyleSerializationFlags.WithoutHash) == (StyleSerializationFlags)0)
				{
					string hashString = style.GetHashString();
					writer.WriteAttributeString("hash", hashString);
				}
				this.WriteObject(writer, style, flags);
				writer.WriteEndElement();
				writer.Flush();
			}
			catch (Exception)
			{
			}
			Thread.CurrentThread.CurrentCulture = currentCulture;
		}
		public void Serialize(XmlWriter writer, Style style)
		{
			this.Serialize(writer, style, (StyleSerializationFlags)0);
		}
		/// <summary>
		/// Same layout, but never a hash attribute and no property filtering. A Style passed
		/// through a variable typed object reaches this overload by overload resolution and is
		/// therefore written without a hash.
		/// </summary>
		public void Serialize(XmlWriter writer, object root)
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = StyleSerializer.s_saveCulture;
				Type type = root.GetType();
				writer.WriteStartElement(type.Name);
				writer.WriteAttributeString("type", type.FullName);
				writer.WriteAttributeString("version", this.m_version.ToString());
				this.WriteObject(writer, root, (StyleSerializationFlags)0);
				writer.WriteEndElement();
				writer.Flush();
			}
			catch (Exception)
			{
			}
			Thread.CurrentThread.CurrentCulture = currentCulture;
		}
		/// <summary>
		/// Builds the list once per type and caches it. Keying a SortedDictionary by name gives
		/// alphabetical order. Two public properties with the same name, as when a derived type
		/// hides a base property with new, make Add throw an ArgumentException.
		/// </summary>
		private static IList<PropertyInfo> GetProperties(Type type)
		{
			IList<PropertyInfo> result;
			if (StyleSerializer.s_typeProperties.TryGetValue(type, out result))
			{
				return result;
			}
			SortedDictionary<string, PropertyInfo> sortedDictionary = new SortedDictionary<string, PropertyInfo>();
			PropertyInfo[] properties = type.GetProperties();
			PropertyInfo[] array = properties;
			for (int i = 0; i < array.Length; i++)
			{
				PropertyInfo propertyInfo = array[i];
				if (propertyInfo.CanWrite && propertyInfo.CanRead)
				{
					ParameterInfo[] indexParameters = propertyInfo.GetIndexParameters();
					if (indexParameters.Length == 0)
					{
						object[] customAttributes = propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), false);
						if (customAttributes.Length == 0)
						{
							sortedDictionary.Add(propertyInfo.Name, propertyInfo);
						}
					}
				}
			}
			result = new List<PropertyInfo>(sortedDictionary.Values);
			StyleSerializer.s_typeProperties.Add(type, result);
			return result;
		}
		/// <summary>
		/// EntityStyleId is never written. Flags apply only at this level, because nested objects
		/// are written with no flags.
		/// </summary>
		private void WriteObject(XmlWriter writer, object obj, StyleSerializationFlags flags)
		{
			Type type = obj.GetType();
			IList<PropertyInfo> properties = StyleSerializer.GetProperties(type);
			foreach (PropertyInfo propertyInfo in properties)
			{
				if (!(propertyInfo.Name == "EntityStyleId") && !this.MissProperty(propertyInfo, flags))
				{
					this.WriteProperty(writer, propertyInfo, obj);
				}
			}
		}
		/// <summary>
		/// No flags means nothing is skipped; each flag excludes only its matching Style property.
		/// </summary>
		private bool MissProperty(PropertyInfo pr, StyleSerializationFlags flags)
		{
			if (flags == (StyleSerializationFlags)0)
			{
				return false;
			}
			if ((flags & StyleSerializationFlags.WithoutName) != (StyleSerializationFlags)0 && StyleSerializer.Eq(pr, StyleSerializer.s_nameProperty))
			{
				return true;
			}
			if ((flags & StyleSerializationFlags.WithoutNameInDrawing) != (StyleSerializationFlags)0 && StyleSerializer.Eq(pr, StyleSerializer.s_nameInDrawingProperty))
			{
				return true;
			}
			if ((flags & StyleSerializationFlags.WithoutStyleId) != (StyleSerializationFlags)0 && StyleSerializer.Eq(pr, StyleSerializer.s_idProperty))
			{
				return true;
			}
			if ((flags & StyleSerializationFlags.WithoutIsDefault) != (StyleSerializationFlags)0 && StyleSerializer.Eq(pr, StyleSerializer.s_isDefaultProperty))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// A null value gives an empty element, which ReadObject leaves unassigned. For a non-null
		/// value the runtime type picks the converter: a double 2.5 becomes "2.5", while a value
		/// without a simple converter is written as nested property elements.
		/// </summary>
		private void WriteProperty(XmlWriter writer, PropertyInfo pr, object obj)
		{
			writer.WriteStartElement(pr.Name);
			object value = pr.GetValue(obj, null);
			if (value != null)
			{
				Type type = value.GetType();
				TypeConverter simpleTypeConverter = StyleSerializer.GetSimpleTypeConverter(type);
				if (simpleTypeConverter != null)
				{
					string value2 = simpleTypeConverter.ConvertToInvariantString(value);
					writer.WriteValue(value2);
				}
				else
				{
					this.WriteObject(writer, value, (StyleSerializationFlags)0);
				}
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Restoring the culture without a finally block still works here, because
		/// DeserializeInternal catches every exception.
		/// </summary>
		public object Deserialize(XmlReader reader)
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = StyleSerializer.s_saveCulture;
			object result = this.DeserializeInternal(reader);
			Thread.CurrentThread.CurrentCulture = currentCulture;
			return result;
		}
		/// <summary>
		/// Fills an existing object instead of creating a new one.
		/// </summary>
		public bool Deserialize(XmlReader reader, object obj)
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = StyleSerializer.s_saveCulture;
			bool result = this.DeserializeInternal(reader, obj);
			Thread.CurrentThread.CurrentCulture = currentCulture;
			return result;
		}
		/// <summary>
		/// The root's type attribute has to name a type in the executing assembly that has a public
		/// parameterless constructor. A missing version attribute counts as the current version,
		/// and any failure returns null.
		/// </summary>
		private object DeserializeInternal(XmlReader reader)
		{
			try
			{
				XmlNodeType xmlNodeType = reader.MoveToContent();
				if (!reader.MoveToAttribute("type"))
				{
					return null;
				}
				string value = reader.Value;
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				Type type = executingAssembly.GetType(value);
				object obj = Activator.CreateInstance(type);
				int num = this.m_version;
				if (reader.MoveToAttribute("version"))
				{
					num = int.Parse(reader.Value);
				}
				// For a Style, the stored hash becomes the initial hash only when the version
				// equals m_version. A file of another version is read without one, and a missing
				// hash attribute passes null.
				if (obj is Style)
				{
					string hash = this.ReadHashAttribute(reader);
					if (num == this.m_version)
					{
						(obj as Style).SetInitialHash(hash);
					}
				}
				// ReadStartElement first moves back from the attribute to its element, then steps
				// into the children.
				reader.ReadStartElement();
				this.ReadObject(reader, obj);
				xmlNodeType = reader.MoveToContent();
				reader.ReadEndElement();
				return obj;
			}
			catch (Exception)
			{
			}
			return null;
		}
		private bool DeserializeInternal(XmlReader reader, object obj)
		{
			try
			{
				Type type = obj.GetType();
				XmlNodeType xmlNodeType = reader.MoveToContent();
				if (!reader.MoveToAttribute("type"))
				{
					return false;
				}
				string value = reader.Value;
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				Type type2 = executingAssembly.GetType(value);
				// Requires exact type equality, so an instance of a derived type does not match a
				// file written for its base, or the reverse; a mismatch returns false.
				if (type != type2)
				{
					return false;
				}
				int num = this.m_version;
				if (reader.MoveToAttribute("version"))
				{
					num = int.Parse(reader.Value);
				}
				if (obj is Style)
				{
					string hash = this.ReadHashAttribute(reader);
					if (num == this.m_version)
					{
						(obj as Style).SetInitialHash(hash);
					}
				}
				reader.ReadStartElement();
				this.ReadObject(reader, obj);
				xmlNodeType = reader.MoveToContent();
				reader.ReadEndElement();
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Reads sibling property elements until the current node is no longer an element, normally
		/// the parent's end tag. Element names are matched to public properties of the runtime
		/// type, and an unknown name still has its content consumed. Comparing depth before and
		/// after ReadStartElement tells three shapes apart. An element with content is read, an
		/// empty pair &lt;X&gt;&lt;/X&gt; is handled below, and a self-closing &lt;X/&gt; moves the
		/// reader to the next node, leaving the property untouched.
		/// </summary>
		private bool ReadObject(XmlReader reader, object obj)
		{
			Type type = obj.GetType();
			for (XmlNodeType xmlNodeType = reader.MoveToContent(); xmlNodeType == XmlNodeType.Element; xmlNodeType = reader.MoveToContent())
			{
				string name = reader.Name;
				PropertyInfo property = type.GetProperty(name);
				int depth = reader.Depth;
				reader.ReadStartElement();
				// Example: for <TextHeight>2.5</TextHeight> the reader lands on the text node one
				// level deeper and the converter parses "2.5" under the invariant culture. Skip
				// then moves past the text to the end tag, and ReadEndElement consumes it.
				if (reader.Depth > depth)
				{
					object obj2 = null;
					if (property != null)
					{
						Type propertyType = property.PropertyType;
						TypeConverter simpleTypeConverter = StyleSerializer.GetSimpleTypeConverter(propertyType);
						if (simpleTypeConverter != null)
						{
							obj2 = simpleTypeConverter.ConvertFromString(reader.Value);
						}
						else
						{
							// A complex property value is created through its public parameterless
							// constructor and filled recursively, replacing any existing value.
							obj2 = Activator.CreateInstance(propertyType);
							this.ReadObject(reader, obj2);
						}
						property.SetValue(obj, obj2, null);
					}
					// Skips leftover content, such as the text node just converted or the whole
					// content of an unknown element.
					if (reader.NodeType != XmlNodeType.EndElement)
					{
						reader.Skip();
					}
					xmlNodeType = reader.MoveToContent();
					reader.ReadEndElement();
				}
				else if (reader.Depth == depth && reader.NodeType == XmlNodeType.EndElement)
				{
					// An empty pair <X></X> sets a simple property from the empty string, so a
					// string property becomes empty; complex properties are left as they are.
					object obj3 = null;
					if (property != null)
					{
						Type propertyType2 = property.PropertyType;
						TypeConverter simpleTypeConverter2 = StyleSerializer.GetSimpleTypeConverter(propertyType2);
						if (simpleTypeConverter2 != null)
						{
							obj3 = simpleTypeConverter2.ConvertFromString("");
							property.SetValue(obj, obj3, null);
						}
					}
					reader.ReadEndElement();
				}
			}
			return true;
		}
		/// <summary>
		/// Leaves the reader on the hash attribute when it is present; returns null when it is
		/// absent.
		/// </summary>
		private string ReadHashAttribute(XmlReader reader)
		{
			if (!reader.MoveToAttribute("hash"))
			{
				return null;
			}
			return reader.Value;
		}
		private static bool IsSimpleType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || StyleSerializer.s_simpleTypes.ContainsKey(type))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the converter for types written as one text value, or null for types written as
		/// nested elements. Enums get an EnumConverter, and primitives and listed types get
		/// TypeDescriptor's converter unless one is listed. decimal and DateTime are neither
		/// primitive nor listed, so they are handled as objects.
		/// </summary>
		private static TypeConverter GetSimpleTypeConverter(Type type)
		{
			if (type.IsEnum)
			{
				return new EnumConverter(type);
			}
			if (type.IsPrimitive)
			{
				return TypeDescriptor.GetConverter(type);
			}
			TypeConverter typeConverter = null;
			if (StyleSerializer.s_simpleTypes.TryGetValue(type, out typeConverter))
			{
				if (typeConverter == null)
				{
					typeConverter = TypeDescriptor.GetConverter(type);
				}
				return typeConverter;
			}
			return null;
		}
	}
}
