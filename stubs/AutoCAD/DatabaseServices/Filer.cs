// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FilerType
    {
        FileFiler = 0, CopyFiler = 1, UndoFiler = 2, BagFiler = 3, IdXlateFiler = 4, PageFiler = 5,
        DeepCloneFiler = 6, IdFiler = 7, PurgeFiler = 8, WblockCloneFiler = 9,
    }

    /// <summary>
    /// The filer DBObject.DwgOutFields/DwgInFields write to and read from. The stand-in has one filer
    /// (ListFiler): a list of values, used for undo snapshots (FilerType.UndoFiler), Clone (CopyFiler),
    /// deep/wblock cloning (DeepCloneFiler/WblockCloneFiler, ids are translated while reading) and files
    /// (FileFiler, see DwgText). Read the values back in the order they were written.
    /// Ids: WriteHardOwnershipId for objects the object owns (cloned with it), WriteHardPointerId for
    /// objects it needs (a wblock clone brings them along: layer, linetype, text style, block, style),
    /// WriteSoftPointerId for loose references (dropped by a wblock clone to another drawing).
    /// </summary>
    public abstract class DwgFiler : RXObject
    {
        public abstract FilerType FilerType { get; }

        public abstract void WriteBoolean(bool value);
        public abstract void WriteByte(byte value);
        public abstract void WriteBytes(byte[] value);
        public abstract void WriteBinaryChunk(byte[] chunk);
        public abstract void WriteInt16(short value);
        public abstract void WriteInt32(int value);
        public abstract void WriteInt64(long value);
        public abstract void WriteUInt16(ushort value);
        public abstract void WriteUInt32(uint value);
        public abstract void WriteUInt64(ulong value);
        public abstract void WriteDouble(double value);
        public abstract void WriteString(string value);
        public abstract void WriteHandle(Handle handle);
        public abstract void WritePoint2d(Point2d value);
        public abstract void WritePoint3d(Point3d value);
        public abstract void WriteVector2d(Vector2d value);
        public abstract void WriteVector3d(Vector3d value);
        public abstract void WriteScale3d(Scale3d value);
        public abstract void WriteHardOwnershipId(ObjectId value);
        public abstract void WriteSoftOwnershipId(ObjectId value);
        public abstract void WriteHardPointerId(ObjectId value);
        public abstract void WriteSoftPointerId(ObjectId value);

        public abstract bool ReadBoolean();
        public abstract byte ReadByte();
        public abstract byte[] ReadBytes();
        public abstract byte[] ReadBinaryChunk();
        public abstract short ReadInt16();
        public abstract int ReadInt32();
        public abstract long ReadInt64();
        public abstract ushort ReadUInt16();
        public abstract uint ReadUInt32();
        public abstract ulong ReadUInt64();
        public abstract double ReadDouble();
        public abstract string ReadString();
        public abstract Handle ReadHandle();
        public abstract Point2d ReadPoint2d();
        public abstract Point3d ReadPoint3d();
        public abstract Vector2d ReadVector2d();
        public abstract Vector3d ReadVector3d();
        public abstract Scale3d ReadScale3d();
        public abstract ObjectId ReadHardOwnershipId();
        public abstract ObjectId ReadSoftOwnershipId();
        public abstract ObjectId ReadHardPointerId();
        public abstract ObjectId ReadSoftPointerId();
    }

    /// <summary>An id written to a filer, with the kind of reference.</summary>
    internal struct IdItem
    {
        internal const byte SoftPointer = 0, HardPointer = 1, SoftOwner = 2, HardOwner = 3;
        internal IdItem(ObjectId id, byte kind) { Id = id; Kind = kind; }
        internal ObjectId Id;
        internal byte Kind;
        internal bool IsOwner => Kind >= SoftOwner;
    }

    internal sealed class ListFiler : DwgFiler
    {
        internal readonly List<object> Items = new List<object>();
        private readonly FilerType _type;
        private int _pos;
        /// <summary>Maps ids while reading (cloning); null keeps them.</summary>
        internal Func<IdItem, ObjectId> Translate;

        internal ListFiler(FilerType type) { _type = type; }
        public override FilerType FilerType => _type;
        internal void Rewind() { _pos = 0; }

        internal void WriteValue(object v) => Items.Add(v is ObjectId id ? new IdItem(id, IdItem.SoftPointer) : v);
        internal object ReadValue()
        {
            object v = Next<object>();
            return v is IdItem it ? Map(it) : v;
        }

        private T Next<T>()
        {
            if (_pos >= Items.Count) throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: read past the end of the object's data");
            object v = Items[_pos++];
            if (v is T t) return t;
            try { return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture); }
            catch (System.Exception) { throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: expected " + typeof(T).Name + ", found " + (v?.GetType().Name ?? "null")); }
        }

        private ObjectId Map(IdItem it) => Translate != null ? Translate(it) : it.Id;
        private ObjectId NextId() => Map(Next<IdItem>());

        public override void WriteBoolean(bool value) => Items.Add(value);
        public override void WriteByte(byte value) => Items.Add(value);
        public override void WriteBytes(byte[] value) => Items.Add((byte[])value?.Clone() ?? new byte[0]);
        public override void WriteBinaryChunk(byte[] chunk) => WriteBytes(chunk);
        public override void WriteInt16(short value) => Items.Add(value);
        public override void WriteInt32(int value) => Items.Add(value);
        public override void WriteInt64(long value) => Items.Add(value);
        public override void WriteUInt16(ushort value) => Items.Add(value);
        public override void WriteUInt32(uint value) => Items.Add(value);
        public override void WriteUInt64(ulong value) => Items.Add(value);
        public override void WriteDouble(double value) => Items.Add(value);
        public override void WriteString(string value) => Items.Add(value ?? "");
        public override void WriteHandle(Handle handle) => Items.Add(handle);
        public override void WritePoint2d(Point2d value) => Items.Add(value);
        public override void WritePoint3d(Point3d value) => Items.Add(value);
        public override void WriteVector2d(Vector2d value) => Items.Add(value);
        public override void WriteVector3d(Vector3d value) => Items.Add(value);
        public override void WriteScale3d(Scale3d value) => Items.Add(value);
        public override void WriteHardOwnershipId(ObjectId value) => Items.Add(new IdItem(value, IdItem.HardOwner));
        public override void WriteSoftOwnershipId(ObjectId value) => Items.Add(new IdItem(value, IdItem.SoftOwner));
        public override void WriteHardPointerId(ObjectId value) => Items.Add(new IdItem(value, IdItem.HardPointer));
        public override void WriteSoftPointerId(ObjectId value) => Items.Add(new IdItem(value, IdItem.SoftPointer));

        public override bool ReadBoolean() => Next<bool>();
        public override byte ReadByte() => Next<byte>();
        public override byte[] ReadBytes() => (byte[])Next<byte[]>().Clone();
        public override byte[] ReadBinaryChunk() => ReadBytes();
        public override short ReadInt16() => Next<short>();
        public override int ReadInt32() => Next<int>();
        public override long ReadInt64() => Next<long>();
        public override ushort ReadUInt16() => Next<ushort>();
        public override uint ReadUInt32() => Next<uint>();
        public override ulong ReadUInt64() => Next<ulong>();
        public override double ReadDouble() => Next<double>();
        public override string ReadString() => Next<string>();
        public override Handle ReadHandle() => Next<Handle>();
        public override Point2d ReadPoint2d() => Next<Point2d>();
        public override Point3d ReadPoint3d() => Next<Point3d>();
        public override Vector2d ReadVector2d() => Next<Vector2d>();
        public override Vector3d ReadVector3d() => Next<Vector3d>();
        public override Scale3d ReadScale3d() => Next<Scale3d>();
        public override ObjectId ReadHardOwnershipId() => NextId();
        public override ObjectId ReadSoftOwnershipId() => NextId();
        public override ObjectId ReadHardPointerId() => NextId();
        public override ObjectId ReadSoftPointerId() => NextId();
    }

    /// <summary>
    /// The stand-in's drawing file format (what SaveAs writes and ReadDwgFile reads; not real DWG). UTF-8 text:
    ///   TXDWG 1                       first line
    ///   $NAME TAG value               header variables (see Database.HeaderItems), any order, any may be missing
    ///   OBJECT handle TypeName        one per live object: handle in hex, type name without namespace for the
    ///   TAG value                     host's own types; then the values its DwgOutFields wrote, one per line
    /// Tags: B bool(0/1), Y byte, I2 I4 I8 U2 U4 U8 integers, R double, S string (\\ \n \r escaped),
    /// X bytes (hex), HD handle (hex), P2 P3 V2 V3 SC coordinates and scales (space separated), and ids by handle (hex,
    /// 0 = null): SP soft pointer, HP hard pointer, SO soft owner, HO hard owner. Lines starting with # are ignored.
    /// </summary>
    internal static class DwgText
    {
        internal const string Magic = "TXDWG 1";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static string D(double d) => d.ToString("R", Inv);

        internal static string Format(object v, Func<ObjectId, long> handleOf)
        {
            switch (v)
            {
                case bool b: return "B " + (b ? "1" : "0");
                case byte y: return "Y " + y.ToString(Inv);
                case short s: return "I2 " + s.ToString(Inv);
                case int i: return "I4 " + i.ToString(Inv);
                case long l: return "I8 " + l.ToString(Inv);
                case ushort us: return "U2 " + us.ToString(Inv);
                case uint ui: return "U4 " + ui.ToString(Inv);
                case ulong ul: return "U8 " + ul.ToString(Inv);
                case double d: return "R " + D(d);
                case string str: return "S " + Escape(str);
                case byte[] bytes: return "X " + BitConverter.ToString(bytes).Replace("-", "");
                case Handle h: return "HD " + h.Value.ToString("X");
                case Point2d p2: return "P2 " + D(p2.X) + " " + D(p2.Y);
                case Point3d p3: return "P3 " + D(p3.X) + " " + D(p3.Y) + " " + D(p3.Z);
                case Vector2d v2: return "V2 " + D(v2.X) + " " + D(v2.Y);
                case Vector3d v3: return "V3 " + D(v3.X) + " " + D(v3.Y) + " " + D(v3.Z);
                case Scale3d s3: return "SC " + D(s3.X) + " " + D(s3.Y) + " " + D(s3.Z);
                case IdItem it: return IdTags[it.Kind] + " " + handleOf(it.Id).ToString("X");
                case null: return "S ";
                default: throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: can't write a " + v.GetType().Name);
            }
        }

        private static readonly string[] IdTags = { "SP", "HP", "SO", "HO" };

        internal static object Parse(string line, Func<long, ObjectId> idOf)
        {
            int sp = line.IndexOf(' ');
            string tag = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1);
            double[] Nums() { var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); var r = new double[parts.Length]; for (int i = 0; i < parts.Length; i++) r[i] = double.Parse(parts[i], Inv); return r; }
            switch (tag)
            {
                case "B": return rest.Trim() == "1" || rest.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
                case "Y": return byte.Parse(rest.Trim(), Inv);
                case "I2": return short.Parse(rest.Trim(), Inv);
                case "I4": return int.Parse(rest.Trim(), Inv);
                case "I8": return long.Parse(rest.Trim(), Inv);
                case "U2": return ushort.Parse(rest.Trim(), Inv);
                case "U4": return uint.Parse(rest.Trim(), Inv);
                case "U8": return ulong.Parse(rest.Trim(), Inv);
                case "R": return double.Parse(rest.Trim(), Inv);
                case "S": return Unescape(rest);
                case "X":
                    {
                        string hex = rest.Trim(); var b = new byte[hex.Length / 2];
                        for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                        return b;
                    }
                case "HD": return new Handle(Convert.ToInt64(rest.Trim(), 16));
                case "P2": { var n = Nums(); return new Point2d(n[0], n[1]); }
                case "P3": { var n = Nums(); return new Point3d(n[0], n[1], n[2]); }
                case "V2": { var n = Nums(); return new Vector2d(n[0], n[1]); }
                case "V3": { var n = Nums(); return new Vector3d(n[0], n[1], n[2]); }
                case "SC": { var n = Nums(); return new Scale3d(n[0], n[1], n[2]); }
                default:
                    int k = Array.IndexOf(IdTags, tag);
                    if (k < 0) throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: unknown tag '" + tag + "'");
                    return new IdItem(idOf(Convert.ToInt64(rest.Trim(), 16)), (byte)k);
            }
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
                sb.Append(c == '\\' ? "\\\\" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : c.ToString());
            return sb.ToString();
        }

        private static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) { char n = s[++i]; sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n); }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Finds a DBObject type by the name written in a file.</summary>
        internal static Type FindType(string name)
        {
            var t = typeof(DBObject).Assembly.GetType("Autodesk.AutoCAD.DatabaseServices." + name) ?? typeof(DBObject).Assembly.GetType(name) ?? Type.GetType(name);
            if (t == null)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if ((t = a.GetType(name)) != null) break;
            return t != null && typeof(DBObject).IsAssignableFrom(t) ? t : null;
        }

        internal static string TypeName(Type t) =>
            t.Assembly == typeof(DBObject).Assembly && t.Namespace == "Autodesk.AutoCAD.DatabaseServices" ? t.Name
            : t.Assembly == typeof(DBObject).Assembly ? t.FullName : t.FullName + ", " + t.Assembly.GetName().Name;

        internal static Encoding ReadEncoding(byte[] bytes)
        {
            try { new UTF8Encoding(false, true).GetString(bytes); return Encoding.UTF8; }
            catch (DecoderFallbackException) { }
            try { return Encoding.GetEncoding(1251); } catch (System.Exception) { return Encoding.GetEncoding("ISO-8859-1"); }
        }
    }
}
