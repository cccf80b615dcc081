using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
    /// <summary>
    /// The fields an object files out, in filing order and with their own types (an unsigned
    /// count stays a uint). LoadState records them; the indexer reads and replaces them, and the
    /// filer reads them back in the same order.
    /// </summary>
    internal class DwgFields : DwgFiler
    {
        private readonly List<object> _fields = new List<object>();
        private int _position;

        public object this[int index]
        {
            get { return _fields[index]; }
            set { _fields[index] = value; }
        }

        /// <summary>
        /// Replaces the fields with those the object files out now.
        /// </summary>
        public void LoadState(DBObject obj)
        {
            _fields.Clear();
            _position = 0;
            obj.DwgOutFields(this);
        }

        #region Filer

        public override FilerType FilerType { get { return FilerType.CopyFiler; } }

        private void Put(object value) { _fields.Add(value); }
        private T Next<T>() { return (T)_fields[_position++]; }

        public override void WriteBoolean(bool value) { Put(value); }
        public override void WriteByte(byte value) { Put(value); }
        public override void WriteBytes(byte[] value) { Put(value); }
        public override void WriteBinaryChunk(byte[] chunk) { Put(chunk); }
        public override void WriteInt16(short value) { Put(value); }
        public override void WriteInt32(int value) { Put(value); }
        public override void WriteInt64(long value) { Put(value); }
        public override void WriteUInt16(ushort value) { Put(value); }
        public override void WriteUInt32(uint value) { Put(value); }
        public override void WriteUInt64(ulong value) { Put(value); }
        public override void WriteDouble(double value) { Put(value); }
        public override void WriteString(string value) { Put(value); }
        public override void WriteHandle(Handle handle) { Put(handle); }
        public override void WritePoint2d(Point2d value) { Put(value); }
        public override void WritePoint3d(Point3d value) { Put(value); }
        public override void WriteVector2d(Vector2d value) { Put(value); }
        public override void WriteVector3d(Vector3d value) { Put(value); }
        public override void WriteScale3d(Scale3d value) { Put(value); }
        public override void WriteHardOwnershipId(ObjectId value) { Put(value); }
        public override void WriteSoftOwnershipId(ObjectId value) { Put(value); }
        public override void WriteHardPointerId(ObjectId value) { Put(value); }
        public override void WriteSoftPointerId(ObjectId value) { Put(value); }

        public override bool ReadBoolean() { return Next<bool>(); }
        public override byte ReadByte() { return Next<byte>(); }
        public override byte[] ReadBytes() { return Next<byte[]>(); }
        public override byte[] ReadBinaryChunk() { return Next<byte[]>(); }
        public override short ReadInt16() { return Next<short>(); }
        public override int ReadInt32() { return Next<int>(); }
        public override long ReadInt64() { return Next<long>(); }
        public override ushort ReadUInt16() { return Next<ushort>(); }
        public override uint ReadUInt32() { return Next<uint>(); }
        public override ulong ReadUInt64() { return Next<ulong>(); }
        public override double ReadDouble() { return Next<double>(); }
        public override string ReadString() { return Next<string>(); }
        public override Handle ReadHandle() { return Next<Handle>(); }
        public override Point2d ReadPoint2d() { return Next<Point2d>(); }
        public override Point3d ReadPoint3d() { return Next<Point3d>(); }
        public override Vector2d ReadVector2d() { return Next<Vector2d>(); }
        public override Vector3d ReadVector3d() { return Next<Vector3d>(); }
        public override Scale3d ReadScale3d() { return Next<Scale3d>(); }
        public override ObjectId ReadHardOwnershipId() { return Next<ObjectId>(); }
        public override ObjectId ReadSoftOwnershipId() { return Next<ObjectId>(); }
        public override ObjectId ReadHardPointerId() { return Next<ObjectId>(); }
        public override ObjectId ReadSoftPointerId() { return Next<ObjectId>(); }

        #endregion
    }
}
