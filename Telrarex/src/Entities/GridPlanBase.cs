using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Commands;
using Telrarex.GripPoints;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Base of the orthogonal and polar grid plans. A grid plan is a reference to an anonymous
    /// block that holds one separate axis (a multileader) per axis and then the dimensions; the
    /// reference is the only one to its block. The axes themselves are described by a byte buffer
    /// stored in the xdata (see GridPlanData), the text height and styles are those of the child
    /// entities.
    /// </summary>
    public class GridPlan : ExactWrapper<BlockReference>, IGridPlan
    {
        #region Fields

        /// <summary>
        /// Size of the axis buffer: 124 xdata chunks of 127 bytes.
        /// </summary>
        protected const int BUFFERSIZE = 15748;

        protected byte[] _binaryBuffer = null;

        #endregion

        #region Constructors

        public GridPlan(Entity acadEnt)
            : base(acadEnt)
        {
        }

        public GridPlan(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Vertical and radial axes are the first kind of a plan, horizontal and polar the second.
        /// </summary>
        public enum AxisOrientation
        {
            Vertical,
            Horizontal,
            Radial,
            Polar
        }

        /// <summary>
        /// One axis as stored in the buffer. Each prefix, name and suffix takes 4 bytes in code page
        /// 1251, cut or zero-padded.
        /// </summary>
        public class AxisProps
        {
            public double Position;
            public double FirstMarkerSkew;
            public double SecondMarkerSkew;
            public ushort NumberOfMarkers;
            public double OrientationMarkerOffsetFirst;
            public double OrientationMarkerOffsetSecond;
            public double Overhang;
            public double AdditionalFractureOffsetFirst;
            public double AdditionalFractureOffsetSecond;
            private const int MAXNAMECHARS = 4;
            public string Prefix1, Name1, Suffix1;
            public string Prefix2, Name2, Suffix2;
            public string Prefix3, Name3, Suffix3;
            public string OrientationMarkerPrefixFirst, OrientationMarkerNameFirst, OrientationMarkerSuffixFirst;
            public string OrientationMarkerPrefixSecond, OrientationMarkerNameSecond, OrientationMarkerSuffixSecond;
            public SAMarkerDecoration MarkerType1, MarkerType2, MarkerType3;
            public SAMarkerDecoration MarkerTypeOrientation1, MarkerTypeOrientation2;
            public bool DimIsModified;
            public double DimXTextMarker, DimYTextMarker;

            public AxisProps()
            {
                NumberOfMarkers = 1;
                Prefix1 = Name1 = Suffix1 = String.Empty;
                Prefix2 = Name2 = Suffix2 = String.Empty;
                Prefix3 = Name3 = Suffix3 = String.Empty;
                OrientationMarkerPrefixFirst = OrientationMarkerNameFirst = OrientationMarkerSuffixFirst = String.Empty;
                OrientationMarkerPrefixSecond = OrientationMarkerNameSecond = OrientationMarkerSuffixSecond = String.Empty;
            }

            /// <summary>
            /// The version 512 record (143 bytes) followed by the five marker decorations as
            /// Int16: 153 bytes.
            /// </summary>
            public static int GetSize()
            {
                return 8 * sizeof(double) + sizeof(UInt16) + 15 * MAXNAMECHARS + 1 + 2 * sizeof(double)
                    + 5 * sizeof(Int16);
            }

            #region Save/Load Methods

            /// <summary>
            /// Field order: Position, two skews, marker count, two orientation offsets, Overhang,
            /// two additional fracture offsets, 9 axis strings, 6 orientation strings, flag, text
            /// point, marker decorations. LoadFromByteArray follows the same order.
            /// </summary>
            public void SaveToByteArray(byte[] arr, int startIndex)
            {
                int pos = startIndex;
                foreach (double d in new double[] { Position, FirstMarkerSkew, SecondMarkerSkew })
                    Put(arr, ref pos, BitConverter.GetBytes(d));
                Put(arr, ref pos, BitConverter.GetBytes(NumberOfMarkers));
                foreach (double d in new double[] { OrientationMarkerOffsetFirst, OrientationMarkerOffsetSecond,
                    Overhang, AdditionalFractureOffsetFirst, AdditionalFractureOffsetSecond })
                    Put(arr, ref pos, BitConverter.GetBytes(d));
                foreach (string s in new string[] { Prefix1, Name1, Suffix1, Prefix2, Name2, Suffix2, Prefix3, Name3, Suffix3,
                    OrientationMarkerPrefixFirst, OrientationMarkerNameFirst, OrientationMarkerSuffixFirst,
                    OrientationMarkerPrefixSecond, OrientationMarkerNameSecond, OrientationMarkerSuffixSecond })
                    Put(arr, ref pos, CodeString(s));
                arr[pos++] = (byte)(DimIsModified ? 1 : 0);
                Put(arr, ref pos, BitConverter.GetBytes(DimXTextMarker));
                Put(arr, ref pos, BitConverter.GetBytes(DimYTextMarker));
                foreach (SAMarkerDecoration m in new SAMarkerDecoration[] { MarkerType1, MarkerType2, MarkerType3,
                    MarkerTypeOrientation1, MarkerTypeOrientation2 })
                    Put(arr, ref pos, BitConverter.GetBytes((Int16)m));
            }

            public void LoadFromByteArray(byte[] arr, int startIndex)
            {
                int pos = startIndex;
                Position = GetDouble(arr, ref pos);
                FirstMarkerSkew = GetDouble(arr, ref pos);
                SecondMarkerSkew = GetDouble(arr, ref pos);
                NumberOfMarkers = BitConverter.ToUInt16(arr, pos);
                pos += sizeof(UInt16);
                OrientationMarkerOffsetFirst = GetDouble(arr, ref pos);
                OrientationMarkerOffsetSecond = GetDouble(arr, ref pos);
                Overhang = GetDouble(arr, ref pos);
                AdditionalFractureOffsetFirst = GetDouble(arr, ref pos);
                AdditionalFractureOffsetSecond = GetDouble(arr, ref pos);
                Prefix1 = GetString(arr, ref pos);
                Name1 = GetString(arr, ref pos);
                Suffix1 = GetString(arr, ref pos);
                Prefix2 = GetString(arr, ref pos);
                Name2 = GetString(arr, ref pos);
                Suffix2 = GetString(arr, ref pos);
                Prefix3 = GetString(arr, ref pos);
                Name3 = GetString(arr, ref pos);
                Suffix3 = GetString(arr, ref pos);
                OrientationMarkerPrefixFirst = GetString(arr, ref pos);
                OrientationMarkerNameFirst = GetString(arr, ref pos);
                OrientationMarkerSuffixFirst = GetString(arr, ref pos);
                OrientationMarkerPrefixSecond = GetString(arr, ref pos);
                OrientationMarkerNameSecond = GetString(arr, ref pos);
                OrientationMarkerSuffixSecond = GetString(arr, ref pos);
                // Any non-zero byte counts as true.
                DimIsModified = arr[pos++] != 0;
                DimXTextMarker = GetDouble(arr, ref pos);
                DimYTextMarker = GetDouble(arr, ref pos);
                MarkerType1 = GetDecoration(arr, ref pos);
                MarkerType2 = GetDecoration(arr, ref pos);
                MarkerType3 = GetDecoration(arr, ref pos);
                MarkerTypeOrientation1 = GetDecoration(arr, ref pos);
                MarkerTypeOrientation2 = GetDecoration(arr, ref pos);
            }

            #endregion

            #region Private Methods

            private static void Put(byte[] arr, ref int pos, byte[] bytes)
            {
                Array.Copy(bytes, 0, arr, pos, bytes.Length);
                pos += bytes.Length;
            }

            private static double GetDouble(byte[] arr, ref int pos)
            {
                double d = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                return d;
            }

            private static SAMarkerDecoration GetDecoration(byte[] arr, ref int pos)
            {
                SAMarkerDecoration m = (SAMarkerDecoration)BitConverter.ToInt16(arr, pos);
                pos += sizeof(Int16);
                return m;
            }

            /// <summary>
            /// Exactly MAXNAMECHARS bytes; null is taken as empty.
            /// </summary>
            private static byte[] CodeString(string s)
            {
                byte[] bytes = System.Text.Encoding.GetEncoding(1251).GetBytes(s ?? String.Empty);
                byte[] result = new byte[MAXNAMECHARS];
                Array.Copy(bytes, 0, result, 0, Math.Min(bytes.Length, MAXNAMECHARS));
                return result;
            }

            /// <summary>
            /// Zero characters (the padding) are dropped.
            /// </summary>
            private static string GetString(byte[] arr, ref int pos)
            {
                char[] chars = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                return new string(Array.FindAll(chars, c => c != 0));
            }

            #endregion
        }

        /// <summary>
        /// Axis data read and written straight in the plan's buffer, so every change is in the
        /// buffer that SaveXProp stores. Layout: the counts of the first and second kind of axes
        /// (Int16 each), the main dimension flag (1 byte) and text point (2 doubles), the four
        /// bounds (4 doubles), then the axis records, first kind first.
        /// </summary>
        public class GridPlanData
        {
            private const int HEADERSIZE = 2 * sizeof(Int16) + 1 + 6 * sizeof(double);

            /// <summary>
            /// Most axes of one kind: the dialogs allow as many and the dimensions are made for as
            /// many.
            /// </summary>
            private const int MAXAXESCOUNT = 50;

            protected byte[] _buffer;

            /// <summary>
            /// Not stored: the owning plan copies its current sides here.
            /// </summary>
            public GridShowMarkersType ShowMarkers;
            public GridShowDimensionsType ShowDimensions;

            public GridPlanData(byte[] buffer)
            {
                _buffer = buffer;
            }

            #region Header

            public double FirstPositionStart
            {
                get { return BitConverter.ToDouble(_buffer, 21); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 21, sizeof(double)); }
            }

            public double FirstPositionEnd
            {
                get { return BitConverter.ToDouble(_buffer, 29); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 29, sizeof(double)); }
            }

            public double SecondPositionStart
            {
                get { return BitConverter.ToDouble(_buffer, 37); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 37, sizeof(double)); }
            }

            public double SecondPositionEnd
            {
                get { return BitConverter.ToDouble(_buffer, 45); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 45, sizeof(double)); }
            }

            /// <summary>
            /// The main dimension values, kept in the buffer like all the others.
            /// </summary>
            protected bool _isMainDimModified
            {
                get { return _buffer[4] != 0; }
                set { _buffer[4] = (byte)(value ? 1 : 0); }
            }

            protected double _mainDimXTextMarker
            {
                get { return BitConverter.ToDouble(_buffer, 5); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 5, sizeof(double)); }
            }

            protected double _mainDimYTextMarker
            {
                get { return BitConverter.ToDouble(_buffer, 13); }
                set { Array.Copy(BitConverter.GetBytes(value), 0, _buffer, 13, sizeof(double)); }
            }

            public bool isMainDimensionModified
            {
                get { return _isMainDimModified; }
                set { _isMainDimModified = value; }
            }

            public Point3d MainDimensionTextPoint
            {
                get { return new Point3d(_mainDimXTextMarker, _mainDimYTextMarker, 0); }
                set
                {
                    _mainDimXTextMarker = value.X;
                    _mainDimYTextMarker = value.Y;
                }
            }

            #endregion

            #region Axes

            private static int KindIndex(AxisOrientation orient)
            {
                return (orient == AxisOrientation.Vertical || orient == AxisOrientation.Radial) ? 0 : 1;
            }

            public short GetAxisCount(AxisOrientation orient)
            {
                return BitConverter.ToInt16(_buffer, KindIndex(orient) * sizeof(Int16));
            }

            private void SetAxisCount(AxisOrientation orient, int count)
            {
                Array.Copy(BitConverter.GetBytes((Int16)count), 0, _buffer, KindIndex(orient) * sizeof(Int16), sizeof(Int16));
            }

            private int GetAxisOffset(AxisOrientation orient, int index)
            {
                int before = KindIndex(orient) == 0 ? 0 : BitConverter.ToInt16(_buffer, 0);
                return HEADERSIZE + (before + index) * AxisProps.GetSize();
            }

            private int GetDataEnd()
            {
                return HEADERSIZE + (BitConverter.ToInt16(_buffer, 0) + BitConverter.ToInt16(_buffer, 2)) * AxisProps.GetSize();
            }

            public short GetMaxAxesCount(AxisOrientation orient)
            {
                return MAXAXESCOUNT;
            }

            /// <summary>
            /// A polar plan needs two polar axes and one radial axis; an orthogonal one may lose
            /// all the axes of one direction.
            /// </summary>
            public short GetMinAxesCount(AxisOrientation orient)
            {
                if (orient == AxisOrientation.Polar)
                    return 2;
                if (orient == AxisOrientation.Radial)
                    return 1;
                return 0;
            }

            /// <summary>
            /// A copy of the axis: changes reach the buffer through SetAxis. Null for an index out
            /// of range.
            /// </summary>
            public AxisProps GetAxis(AxisOrientation orient, int index)
            {
                if (index < 0 || index >= GetAxisCount(orient))
                    return null;
                AxisProps prop = new AxisProps();
                prop.LoadFromByteArray(_buffer, GetAxisOffset(orient, index));
                return prop;
            }

            /// <summary>
            /// A null axis or an index out of range changes nothing.
            /// </summary>
            public void SetAxis(AxisOrientation orient, int index, AxisProps prop)
            {
                if (prop == null || index < 0 || index >= GetAxisCount(orient))
                    return;
                prop.SaveToByteArray(_buffer, GetAxisOffset(orient, index));
            }

            public void AppendAxis(AxisOrientation orient, AxisProps prop)
            {
                InsertAxis(orient, prop, GetAxisCount(orient) - 1);
            }

            /// <summary>
            /// Inserts the axis after the axis of the given index; -1 puts it first.
            /// </summary>
            public void InsertAxis(AxisOrientation orient, AxisProps prop, int index)
            {
                int pos = GetAxisOffset(orient, index + 1);
                int size = AxisProps.GetSize();
                Array.Copy(_buffer, pos, _buffer, pos + size, GetDataEnd() - pos);
                prop.SaveToByteArray(_buffer, pos);
                SetAxisCount(orient, GetAxisCount(orient) + 1);
            }

            public void DeleteAxis(AxisOrientation orient, int index)
            {
                int pos = GetAxisOffset(orient, index);
                int size = AxisProps.GetSize();
                int end = GetDataEnd();
                Array.Copy(_buffer, pos + size, _buffer, pos, end - pos - size);
                Array.Clear(_buffer, end - size, size);
                SetAxisCount(orient, GetAxisCount(orient) - 1);
            }

            /// <summary>
            /// With two axes or more of a kind, the bounds of the other kind's axes run from its
            /// first axis to its last; with fewer the bounds are kept.
            /// </summary>
            public void UpdateStartEndPositions()
            {
                short firstCount = BitConverter.ToInt16(_buffer, 0);
                short secondCount = BitConverter.ToInt16(_buffer, 2);
                if (firstCount >= 2)
                {
                    FirstPositionStart = GetAxis(AxisOrientation.Vertical, 0).Position;
                    FirstPositionEnd = GetAxis(AxisOrientation.Vertical, firstCount - 1).Position;
                }
                if (secondCount >= 2)
                {
                    SecondPositionStart = GetAxis(AxisOrientation.Horizontal, 0).Position;
                    SecondPositionEnd = GetAxis(AxisOrientation.Horizontal, secondCount - 1).Position;
                }
            }

            #endregion

            #region Block

            /// <summary>
            /// Appends one separate axis per axis to the block, first kind first: a multileader
            /// with the default separate axis style, marked as part of a grid. MapToBlock gives
            /// them their places and texts.
            /// </summary>
            public static void InitBlockWithAxes(Transaction tr, BlockTableRecord btr, int fAxesCount, int sAxesCount, Plane plane)
            {
                ObjectId lineType = SibCommands.SeparateAxisJig.GetDashDotStyle();
                Point3d start = plane.PointOnPlane;
                Vector3d dir = plane.GetCoordinateSystem().Xaxis;
                for (int i = 0; i < fAxesCount + sAxesCount; i++)
                {
                    MLeader ml = SibCommands.SeparateAxisJig.GetBaseMLeader(start, start + dir, start + 2 * dir,
                        String.Empty, lineType, plane);
                    btr.AppendEntity(ml);
                    tr.AddNewlyCreatedDBObject(ml, true);

                    SeparateAxis sa = new SeparateAxis(ml);
                    sa.SetToDefault();
                    sa.IsInGrid = true;
                    sa.SaveXProp();
                }
            }

            /// <summary>
            /// Erases every entity of the block, before it is filled anew.
            /// </summary>
            public void CleanBlock(BlockReference br, Transaction tr)
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
                foreach (ObjectId id in btr)
                {
                    tr.GetObject(id, OpenMode.ForWrite).Erase();
                }
            }

            /// <summary>
            /// Gives every separate axis of the block the style.
            /// </summary>
            public void SetSeparateAxesStyle(BlockReference br, Style style)
            {
                using (OpenCloseTransaction tr = new OpenCloseTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                    foreach (ObjectId id in btr)
                    {
                        Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        if (!(e is MLeader))
                            continue;
                        e.UpgradeOpen();
                        SeparateAxis sa = new SeparateAxis(e);
                        sa.Style = style;
                        sa.SaveXProp();
                    }
                    tr.Commit();
                }
            }

            #endregion
        }

        /// <summary>
        /// Values an axis edit command reads between its prompts, taken once from the plan.
        /// </summary>
        public class GPCache
        {
            private readonly GridPlanData _data;

            public GPCache(GridPlan plan)
            {
                _data = new GridPlanData((byte[])plan.BinaryBuffer.Clone());
                IGridPlanStyle style = plan.Style as IGridPlanStyle;
                if (style != null)
                    MinAxisStep = style.MinAxesStep;
                ISeparateAxisStyle saStyle = plan.GetSAStyle() ??
                    StyleManager.GetDefaultStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;
                if (saStyle != null)
                    MinOrientationMarkerOffset = saStyle.MinOrientationMarkerOffset;
            }

            public double MinAxisStep { get; private set; }

            public double MinOrientationMarkerOffset { get; private set; }

            /// <summary>
            /// 0 for an axis that does not exist.
            /// </summary>
            public int GetMarkersCount(AxisOrientation orient, int index)
            {
                AxisProps prop = _data.GetAxis(orient, index);
                return prop == null ? 0 : prop.NumberOfMarkers;
            }
        }

        /// <summary>
        /// Grip of a grid plan: the insertion point, a bound, a dimension text or one of the grips
        /// of an axis (Id is the axis index).
        /// </summary>
        public class GridPlanGripData : TelrarexGripData
        {
            public enum GripType
            {
                InsertionPoint,
                Axis,
                Bound,
                Dimension,
                MainRadialDimension
            }

            public enum AxisGripType
            {
                Move,
                Marker,
                Overhang,
                Fracture,
                OrientationMarker,
                OrientationMarkerEdit,
                Edit
            }

            public enum AxisTip
            {
                Start,
                End
            }

            public GripType gripType = GripType.InsertionPoint;
            public AxisGripType axisGripType = AxisGripType.Move;
            public AxisTip tip = AxisTip.Start;
            public AxisOrientation Orientation = AxisOrientation.Vertical;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The axis buffer; a plan without stored data gets an empty one.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataBinaryChunk)]
        protected byte[] BinaryBuffer
        {
            get
            {
                OnProperty();
                if (_binaryBuffer == null)
                {
                    _binaryBuffer = new byte[BUFFERSIZE];
                }
                return _binaryBuffer;
            }
            set
            {
                OnProperty();
                _binaryBuffer = value;
            }
        }

        public Point3d InsertionPoint
        {
            get { return BaseEntity.Position; }
            set { BaseEntity.Position = value; }
        }

        /// <summary>
        /// Text height of the axes (that of the first one; 0 without axes).
        /// </summary>
        public double TextHeight
        {
            get
            {
                OnProperty();
                double height = 0;
                ForEachChild<MLeader>(false, ml => { height = ml.TextHeight; return false; });
                return height;
            }
            set
            {
                OnProperty();
                ForEachChild<MLeader>(true, ml => { new SeparateAxis(ml).TextHeight = value; return true; });
            }
        }

        /// <summary>
        /// Text style of the axes.
        /// </summary>
        public ObjectId TextStyle
        {
            get
            {
                OnProperty();
                ObjectId id = ObjectId.Null;
                ForEachChild<MLeader>(false, ml => { id = ml.TextStyleId; return false; });
                return id;
            }
            set
            {
                OnProperty();
                ForEachChild<MLeader>(true, ml => { ml.TextStyleId = value; return true; });
            }
        }

        public string TextStyleName
        {
            get { return MLeaderWrapper.GetTextStyleName(TextStyle); }
            set
            {
                ObjectId id = TextStyle;
                MLeaderWrapper.SetTextStyleName(value, ref id, BaseEntity);
                TextStyle = id;
            }
        }

        /// <summary>
        /// Dimension style of the dimensions.
        /// </summary>
        public ObjectId DimensionStyle
        {
            get
            {
                OnProperty();
                ObjectId id = ObjectId.Null;
                ForEachChild<Dimension>(false, dim => { id = dim.DimensionStyle; return false; });
                return id;
            }
            set
            {
                OnProperty();
                ForEachChild<Dimension>(true, dim => { dim.DimensionStyle = value; return true; });
            }
        }

        /// <summary>
        /// Setting a name the drawing lacks copies the style from the template; an unknown name
        /// changes nothing.
        /// </summary>
        public string DimensionsStyleName
        {
            get
            {
                OnProperty();
                string name = String.Empty;
                ForEachChild<Dimension>(false, dim => { name = dim.DimensionStyleName; return false; });
                return name;
            }
            set
            {
                OnProperty();
                if (String.IsNullOrEmpty(value))
                    return;
                Database db = BaseEntity.Database ?? HostApplicationServices.WorkingDatabase;
                DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.DimensionStyle, value);
                using (OpenCloseTransaction tr = new OpenCloseTransaction())
                {
                    DimStyleTable table = (DimStyleTable)tr.GetObject(db.DimStyleTableId, OpenMode.ForRead);
                    if (table.Has(value))
                        DimensionStyle = table[value];
                    tr.Commit();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A plan without stored data (one being built) starts with the default style of its type.
        /// </summary>
        public override void LoadXProp()
        {
            base.LoadXProp();
            if (_acadEnt.GetXDataForApplication(TelrarexApp.AppName) == null)
            {
                InitDefaultStyle();
            }
        }

        /// <summary>
        /// The separate axis style named by the plan's style, or null.
        /// </summary>
        public ISeparateAxisStyle GetSAStyle()
        {
            IGridPlanStyle style = Style as IGridPlanStyle;
            if (style == null || style.SeparateAxisStyleId == Guid.Empty)
                return null;
            Database db = BaseEntity.Database;
            Style saStyle = db != null ? StyleManager.Instance.GetStyle(db, style.SeparateAxisStyleId) : null;
            return (saStyle ?? StyleManager.Instance[style.SeparateAxisStyleId]) as ISeparateAxisStyle;
        }

        /// <summary>
        /// Keeps the block referenced once: a copied plan that shares its block with other
        /// references gets a copy of the block of its own.
        /// </summary>
        public void FixBlockRefrerences()
        {
            BlockReference br = BaseEntity;
            Database db = br.Database;
            if (db == null)
                return;
            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                bool shared = false;
                foreach (ObjectId id in btr.GetBlockReferenceIds(true, false))
                {
                    if (id != br.ObjectId && !id.IsErased)
                        shared = true;
                }
                if (shared)
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord copy = new BlockTableRecord();
                    copy.Name = "*U";
                    bt.Add(copy);
                    tr.AddNewlyCreatedDBObject(copy, true);

                    ObjectIdCollection ids = new ObjectIdCollection();
                    foreach (ObjectId id in btr)
                        ids.Add(id);
                    db.DeepCloneObjects(ids, copy.ObjectId, new IdMapping(), false);
                    br.BlockTableRecord = copy.ObjectId;
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Runs the action on each child entity of type T, opened for write when asked, until it
        /// returns false.
        /// </summary>
        private void ForEachChild<T>(bool forWrite, Func<T, bool> action) where T : Entity
        {
            if (BaseEntity.BlockTableRecord.IsNull)
                return;
            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(BaseEntity.BlockTableRecord, OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    T child = tr.GetObject(id, OpenMode.ForRead) as T;
                    if (child == null)
                        continue;
                    if (forWrite)
                        child.UpgradeOpen();
                    if (!action(child))
                        break;
                }
                tr.Commit();
            }
        }

        #endregion
    }
}
