/*
 * Extension methods that read a named attribute of the XmlReader's current node and parse it with
 * invariant culture, so files read the same on any machine locale. A missing attribute comes back
 * from GetAttribute as null, which fails parsing. Failures throw InvalidDataException naming the
 * attribute, except in the overloads that take a default value. Enums are matched by exact case.
 * ReadText returns the raw attribute string.
 */
using System;
using System.Xml;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using System.Globalization;


namespace Telrarex.Helpers
{
    static class XmlReaderHelper
    {
        /// <summary>
        /// Float style accepts a sign, a decimal point and an exponent: "1.5e3" gives 1500 and
        /// "-0.25" parses, but "1,5" fails whatever the system culture is.
        /// </summary>
        public static double ReadDouble(this XmlReader reader, string name)
        {
            double d;
            if (!double.TryParse(reader.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return d;
        }
        /// <summary>
        /// Same rules as ReadDouble, with the result held at single precision.
        /// </summary>
        public static float ReadFloat(this XmlReader reader, string name)
        {
            float d;
            if (!float.TryParse(reader.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return d;
        }
        /// <summary>
        /// Number style allows thousands separators and a decimal point with a zero fraction:
        /// "1,024" gives 1024 and "12.0" gives 12, but "12.5" fails and throws.
        /// </summary>
        public static int ReadInt(this XmlReader reader, string name)
        {
            int v;
            if (!int.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out v))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return v;
        }
        /// <summary>
        /// A missing, malformed or out-of-range value returns defvalue and never throws.
        /// </summary>
        public static int ReadInt(this XmlReader reader, string name, int defvalue)
        {
            int v;
            if (!int.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out v))
                return defvalue;
            return v;
        }
        public static long ReadLong(this XmlReader reader, string name)
        {
            long v;
            if (!long.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out v))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return v;
        }
        /// <summary>
        /// The value must fit -32768..32767, so "40000" fails and throws.
        /// </summary>
        public static short ReadShort(this XmlReader reader, string name)
        {
            short v;
            if (!short.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out v))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return v;
        }
        /// <summary>
        /// Out of range also falls back, so "40000" yields defvalue.
        /// </summary>
        public static short ReadShort(this XmlReader reader, string name, short defvalue)
        {
            short v;
            if (!short.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out v))
                return defvalue;
            return v;
        }
        public static bool ReadBool(this XmlReader reader, string name)
        {
            bool v;
            // bool.TryParse takes only "true" or "false" in any case, with surrounding whitespace
            // allowed. "1" or "yes" throws.
            if (!bool.TryParse(reader.GetAttribute(name), out v))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            return v;
        }
        public static T ReadEnum<T>(this XmlReader reader, string name)
        {
            string s = reader.GetAttribute(name);
            // Null or empty is rejected first, so it gets the same exception as any other bad
            // value.
            if (string.IsNullOrEmpty(s))
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            try
            {
                // Case-sensitive (ignoreCase false): "Left" matches but "left" fails. Enum.Parse
                // also accepts numeric text and comma-separated flag names.
                return (T)Enum.Parse(typeof(T), s, false);
            }
            catch (Exception)
            {
                // Any parse error is wrapped, so callers only ever need to catch
                // InvalidDataException.
                throw new InvalidDataException("Invalid xml value of attribute " + name);
            }
        }
        public static T ReadElementContentAsEnum<T>(this XmlReader reader)
        {
            // This reads the text of the current element and moves the reader past it.
            string s = reader.ReadElementContentAsString();
            if (string.IsNullOrEmpty(s))
                throw new InvalidDataException("Invalid xml value of content " + reader.Name);
            try
            {
                return (T)Enum.Parse(typeof(T), s, false);
            }
            catch (Exception)
            {
                throw new InvalidDataException("Invalid xml value of content " + reader.Name);
            }
        }

        public static string ReadText(this XmlReader reader, string name)
        {
            // Returns null when the attribute is absent. No check or conversion is made.
            return reader.GetAttribute(name);
        }

    }
}
