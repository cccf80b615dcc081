/*
 * Gives typed, writable views over a flat DwgFields list that holds a multileader's data,
 * addressing each value by its index in that list. MLeaderData finds a run of per-scale
 * MLeaderSlice blocks and a default slice placed relative to the end of that run. Each slice
 * contains MLeaderSide blocks, and each side contains MLeaderLine blocks. Block sizes are built up
 * from stored counts, so every offset after a variable-length block depends on parsing the blocks
 * before it. All views share one DwgFields instance, so setters write straight into it, and Update
 * copies geometry from the matching per-scale slice into the default slice.
 */
using System.Collections.Generic;
using System.Linq;
using Telrarex.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Entities
{
    /// <summary>
    /// Root view over the field list; every index here is relative to m_offset, which the
    /// constructor does not assign, so it stays 0.
    /// </summary>
    internal class MLeaderData
    {
        private DwgFields m_fields;
        private int m_offset;
        private MLeaderSlice m_defaultSlice;
        /// <summary>
        /// Filled on first access to Slices and reused afterwards; the stored scale count is not
        /// read again.
        /// </summary>
        private MLeaderSlice[] m_slices;

        #region Returned Dwg fields
        public DwgFields Fields { get { return m_fields; } }
        /// <summary>
        /// Length of a variable-length run ahead of the slices; each entry pushes SlicesOffset one
        /// field further. The stored count is read as uint and converted to int.
        /// </summary>
        public int DimAssocCount { get { return (int)(uint)m_fields[(m_offset + 1)]; } }
        /// <summary>
        /// Number of per-scale slices, read from the field just before the first slice.
        /// </summary>
        public int ScaleCount { get { return (int)m_fields[(SlicesOffset - 1)]; } }
        #endregion

        #region Offsets

        /// <summary>
        /// With m_offset 0 and DimAssocCount 2 the first slice starts at field 27, and ScaleCount
        /// comes from field 26.
        /// </summary>
        protected int SlicesOffset { get { return m_offset + DimAssocCount + 25; } }

        /// <summary>
        /// Index just past the last per-scale slice, found by summing every slice's BlockSize; this
        /// parses Slices if that has not happened yet.
        /// </summary>
        protected int EndBlockStart
        {
            get
            {
                int size = 0;
                foreach (MLeaderSlice slice in Slices)
                    size += slice.BlockSize;
                return SlicesOffset + size;
            }
        }

        /// <summary>
        /// The default slice begins 6 fields before EndBlockStart; slices ending at 200 put it at
        /// 194.
        /// </summary>
        protected int DefaultSliceOffset { get { return EndBlockStart - 6; } }

        #endregion

        #region Transformed Objects

        /// <summary>
        /// Slices lie back to back: each is built at the running offset, and the next starts
        /// BlockSize fields later, so a wrong count inside one slice shifts every slice after it.
        /// </summary>
        public MLeaderSlice[] Slices
        {
            get
            {
                if (m_slices == null)
                {
                    int count = ScaleCount;

                    m_slices = new MLeaderSlice[count];

                    int offset = SlicesOffset;

                    for (int i = 0; i < count; i++)
                    {
                        MLeaderSlice slice = new MLeaderSlice(this, offset);
                        m_slices[i] = slice;
                        offset += slice.BlockSize;
                    }
                }

                return m_slices;
            }
        }

        /// <summary>
        /// Cached after first use; finding its offset parses Slices first through EndBlockStart.
        /// </summary>
        public MLeaderSlice DefaultSlice
        {
            get
            {
                if (m_defaultSlice == null)
                {
                    m_defaultSlice = new MLeaderSlice(this, DefaultSliceOffset);
                }

                return m_defaultSlice;
            }
        }

        protected int AfterDefaultSliceOffset { get { return DefaultSliceOffset + DefaultSlice.BlockSize; } }

        /// <summary>
        /// Chooses what BasePoint reports: the first side's origin when true, the leg end
        /// otherwise.
        /// </summary>
        public bool UseLeg { get { return (bool)m_fields[AfterDefaultSliceOffset + 9]; } }

        #endregion

        public MLeaderData(DwgFields fields)
        {
            m_fields = fields;
        }

        /// <summary>
        /// Linear search using exact double equality; the first matching slice wins, and null comes
        /// back when none matches or there are no slices.
        /// </summary>
        public MLeaderSlice GetForScale(double scale)
        {
            foreach (MLeaderSlice sl in Slices)
            {
                if (sl.Scale == scale)
                    return sl;
            }

            return null;
        }

        /// <summary>
        /// Updates default slice with right values (leader ends, base point) from slice with same scale as default slice
        /// </summary>
        public void Update()
        {           
            MLeaderSlice defSlice = DefaultSlice;
            // When no per-scale slice has the default slice's scale, the default slice is left
            // untouched.
            MLeaderSlice curSlice = GetForScale(defSlice.Scale);
            if (curSlice != null)
            {
                MLeaderLine[] curLines = curSlice.Lines;
                MLeaderLine[] defLines = defSlice.Lines;

                // Lines are paired by index across all sides, so the default slice must have at
                // least as many lines as the matching slice, or defLines[i] throws.
                for (int i = 0; i < curLines.Length; i++)
                {
                    MLeaderLine curLine = curLines[i];
                    MLeaderLine defLine = defLines[i];
                    defLine.LeaderEnd = curLine.LeaderEnd;
                }

                // Rotation comes before BasePoint: it pivots on the first side's origin, and the
                // translation that follows then moves the rotated slice so its base point equals
                // the source's.
                defSlice.Rotation = curSlice.Rotation;
                defSlice.BasePoint = curSlice.BasePoint;
            }
        }
    }

    /// <summary>
    /// View of one slice block: 7 header fields, then its sides, then trailing fields read relative
    /// to AfterSidesOffset.
    /// </summary>
    internal class MLeaderSlice
    {
        private MLeaderData m_owner;
        private DwgFields m_fields;
        private int m_offset;
        private MLeaderSide[] m_sides;

        #region Returned Dwg fields

        public DwgFields Fields { get { return m_fields; } }
        /// <summary>
        /// Two sides of 9 and 14 fields give 7 + 23 + 46 = 76.
        /// </summary>
        public int BlockSize { get { int size = 0; foreach (MLeaderSide side in Sides) size += side.BlockSize; return 7 + size + 46; } }
        public double Scale { get { return (double)m_fields[AfterSidesOffset]; } }
        public Point3d BasePoint
        {
            get
            {
                if (m_owner.UseLeg)
                    return FirstOrigin;
                else
                    return LegEnd;
            }
            set
            {
                // Moves the leg end, the text point and every side origin by the same vector.
                // Going from (0,0,0) to (2,1,0) moves a leg end at (5,0,0) to (7,1,0).
                Point3d curBasePoint = BasePoint;
                if (curBasePoint != value)
                {
                    Vector3d deltaVector = value - curBasePoint;

                    LegEnd += deltaVector;
                    TextPoint += deltaVector;
                    // m_sides is already filled here because the BasePoint getter went through
                    // Sides on either branch.
                    for (int i = SideCount - 1; i >= 0; i--)
                        m_sides[i].Origin += deltaVector;
                }
            }
        }
        /// <summary>
        /// Needs at least one side; with an empty Sides array this indexer throws.
        /// </summary>
        public Point3d FirstOrigin { get { return Sides[0].Origin; } }
        public Vector3d Normal { get { return (Vector3d)m_fields[AfterSidesOffset + 11]; } }
        public string Text { get { return (string)m_fields[AfterSidesOffset + 10]; } }
        /// <summary>
        /// Point of start of text and definer of direction to place it on
        /// </summary>
        public Point3d TextPoint { get { return (Point3d)m_fields[AfterSidesOffset + 13]; } protected set { m_fields[AfterSidesOffset + 13] = value; } }
        /// <summary>
        /// Actually not a direction but where text ends + 0, 0
        /// </summary>
        public Vector3d TextDir { get { return (Vector3d)m_fields[AfterSidesOffset + 14]; } protected set { m_fields[AfterSidesOffset + 14] = value; } }
        public Point3d LegEnd { get { return (Point3d)m_fields[AfterSidesOffset + 1]; } protected set { m_fields[AfterSidesOffset + 1] = value; } }
        public double Rotation { get { return (double)m_fields[AfterSidesOffset + 15]; }
            set
            {
                double curRotation = Rotation;
                if (value != curRotation)
                {
                    // Only the change is applied: going from 0.5 to 1.5 turns every dependent
                    // point and vector by 1.0 radian about Normal through FirstOrigin.
                    double deltaRotation = value - curRotation;

                    m_fields[AfterSidesOffset + 15] = value; //write first

                    Matrix3d rotMatrix = Matrix3d.Rotation(deltaRotation, Normal, FirstOrigin);
                    LegXDir = LegXDir.TransformBy(rotMatrix);
                    LegYDir = LegYDir.TransformBy(rotMatrix);
                    LegEnd = LegEnd.TransformBy(rotMatrix);
                    TextDir = TextDir.TransformBy(rotMatrix);
                    TextPoint = TextPoint.TransformBy(rotMatrix);
                    // Side 0's origin is the pivot, so only its leg direction turns. m_sides is
                    // filled by the earlier reads through AfterSidesOffset.
                    for (int i = SideCount - 1; i >= 0; i--)
                    {
                        MLeaderSide side = m_sides[i];
                        side.LegDir = side.LegDir.TransformBy(rotMatrix);
                        if (i != 0)
                            side.Origin = side.Origin.TransformBy(rotMatrix);
                    }
                }
            }
        }
        public Vector3d LegXDir { get { return (Vector3d)m_fields[AfterSidesOffset + 41]; } protected set { m_fields[AfterSidesOffset + 41] = value;} }
        public Vector3d LegYDir { get { return (Vector3d)m_fields[AfterSidesOffset + 42]; } protected set { m_fields[AfterSidesOffset + 42] = value; } }
        /// <summary>
        /// Side count sits in the sixth field after the slice start, just before SidesOffset.
        /// </summary>
        public int SideCount { get { return (int)(uint)m_fields[(m_offset + 6)]; } }

        #endregion

        #region Offsets

        protected int SidesOffset { get { return m_offset + 7; } }

        #endregion
        #region Transformed Obejcts

        /// <summary>
        /// Sides are parsed back to back from SidesOffset, each starting where the previous
        /// BlockSize ends, and cached on first access.
        /// </summary>
        public MLeaderSide[] Sides
        {
            get
            {
                if (m_sides == null)
                {
                    int count = SideCount;

                    m_sides = new MLeaderSide[count];

                    int offset = SidesOffset;

                    for (int i = 0; i < count; i++)
                    {
                        MLeaderSide side = new MLeaderSide(m_fields, offset);
                        m_sides[i] = side;
                        offset += side.BlockSize;
                    }
                }

                return m_sides;
            }
        }

        public int LeaderLineCount
        {
            get
            {
                int count = 0;
                foreach (MLeaderSide side in Sides)
                {
                    count += side.LeaderLineCount;
                }

                return count;
            }
        }

        /// <summary>
        /// Recomputed on every call by summing side sizes, so each trailing-field property walks
        /// all sides and their line counts.
        /// </summary>
        protected int AfterSidesOffset
        {
            get
            {
                int size = 0;
                foreach (MLeaderSide side in Sides)
                    size += side.BlockSize;
                return SidesOffset + size;
            }
        }

        /// <summary>
        /// Builds a new array on each call, in side order. The MLeaderLine objects in it are the
        /// cached ones, so writes through them reach the fields.
        /// </summary>
        public MLeaderLine[] Lines
        {
            get
            {
                List<MLeaderLine> lines = new List<MLeaderLine>();
                foreach (MLeaderSide side in Sides)
                    lines.AddRange(side.Lines);
                return lines.ToArray();
            }
        }

        #endregion

        public MLeaderSlice(MLeaderData owner, int offset)
        {
            m_owner = owner;
            m_fields = m_owner.Fields;
            m_offset = offset;
        }

        /// <summary>
        /// Leaves m_owner null, so BasePoint, which reads the owner's UseLeg, cannot be used on a
        /// slice built this way.
        /// </summary>
        public MLeaderSlice(DwgFields fields, int offset)
        {
            m_fields = fields;
            m_offset = offset;
        }
    }

    /// <summary>
    /// View of one side block: 8 header fields, its lines, then one trailing field. Its internal
    /// setters let the owning slice move and rotate it.
    /// </summary>
    internal class MLeaderSide
    {
        private DwgFields m_fields;
        private int m_offset;
        private MLeaderLine[] m_lines;

        #region Returned Dwg Fields

        /// <summary>
        /// Lines with 2 and 3 vertices take 14 and 15 fields, giving 8 + 29 + 1 = 38.
        /// </summary>
        public int BlockSize { get { MLeaderLine[] lines = Lines; int lineSize = 0; foreach (MLeaderLine line in lines) lineSize += line.BlockSize; return 8 + lineSize + 1; } }
        public Point3d Origin { get { return (Point3d)m_fields[m_offset + 2]; } internal set { m_fields[m_offset + 2] = value; } }
        public Vector3d LegDir { get { return (Vector3d)m_fields[m_offset + 3]; }internal set { m_fields[m_offset + 3] = value; } }
        public double LegLength { get { return (double)m_fields[m_offset + 6]; } }
        public int LeaderLineCount { get { return (int)(uint)m_fields[(m_offset + 7)]; } }

        #endregion

        #region Offsets

        protected int LeaderLinesOffset { get { return m_offset + 8; } }
        
        #endregion

        #region Transformed Objects

        /// <summary>
        /// Lines start 8 fields into the side and follow one another by BlockSize; the array is
        /// cached on first access.
        /// </summary>
        public MLeaderLine[] Lines
        {
            get
            {
                if (m_lines == null)
                {
                    int count = LeaderLineCount;
                    int offset = LeaderLinesOffset;

                    m_lines = new MLeaderLine[count];

                    for (int i = 0; i < count; i++)
                    {
                        MLeaderLine line = new MLeaderLine(m_fields, offset);
                        m_lines[i] = line;
                        offset += line.BlockSize;
                    }
                }

                return m_lines;
            }
        }

        #endregion

        public MLeaderSide(DwgFields fields, int offset)
        {
            m_fields = fields;
            m_offset = offset;
        }
    }

    /// <summary>
    /// A line block holds its vertex count first, then 12 fields plus one per vertex in all.
    /// </summary>
    internal class MLeaderLine
    {
        private DwgFields m_fields;
        private int m_offset;

        #region Return dwg fields

        public int BlockSize { get { return 12 + VertexCount; } }
        public int VertexCount { get { return (int)(uint)m_fields[m_offset]; } }
        /// <summary>
        /// The end point sits right after the vertex count; setting it writes directly into the
        /// shared DwgFields.
        /// </summary>
        public Point3d LeaderEnd { get { return (Point3d)m_fields[m_offset + 1]; } set { m_fields[m_offset + 1] = value; } }

        #endregion

        public MLeaderLine(DwgFields fields, int offset)
        {
            m_fields = fields;
            m_offset = offset;
        }
    }
}
