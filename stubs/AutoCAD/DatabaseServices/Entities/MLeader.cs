// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextAlignmentType { LeftAlignment = 0, CenterAlignment = 1, RightAlignment = 2 }
    public enum TextAttachmentType
    {
        AttachmentTopOfTop = 0, AttachmentMiddleOfTop = 1, AttachmentMiddle = 2, AttachmentMiddleOfBottom = 3, AttachmentBottomOfBottom = 4,
        AttachmentBottomLine = 5, AttachmentBottomOfTopLine = 6, AttachmentBottomOfTop = 7, AttachmentAllLine = 8, AttachmentCenter = 9, AttachmentLinedCenter = 10,
    }
    public enum TextAttachmentDirection { AttachmentHorizontal = 0, AttachmentVertical = 1 }
    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }
    public enum LeaderDirectionType { UnknownLeader = 0, LeftLeader = 1, RightLeader = 2, TopLeader = 3, BottomLeader = 4 }
    public enum LeaderType { InVisibleLeader = 0, StraightLeader = 1, SplineLeader = 2 }
    public enum AngleConstraint { DegreesAny = 0, Degrees015 = 1, Degrees030 = 2, Degrees045 = 3, Degrees060 = 4, Degrees090 = 6, DegreesHorz = 12 }

    /// <summary>Multileader: leaders (each with a dogleg direction) holding leader lines (vertex lists, first
    /// vertex at the arrow), and an MText content kept inside the entity.</summary>
    public class MLeader : Entity
    {
        private sealed class LeaderLine { public int Index, Leader; public List<Point3d> V = new List<Point3d>(); }

        private List<int> _leaders = new List<int>();
        private Dictionary<int, Vector3d> _doglegDir = new Dictionary<int, Vector3d>();
        private List<LeaderLine> _lines = new List<LeaderLine>();
        private int _nextLeader, _nextLine;
        private MText _mtext = new MText();
        private ContentType _content = ContentType.MTextContent;
        private Point3d _planeOrigin;
        private Vector3d _planeX = Vector3d.XAxis, _planeY = Vector3d.YAxis;
        private bool _landing = true, _dogleg = true, _frame;
        private double _doglegLength = 0.36, _landingGap = 0.09, _arrowSize = 0.18, _scale = 1;
        private ObjectId _arrowId, _leaderLtId;
        private LeaderType _leaderType = LeaderType.StraightLeader;
        private TextAlignmentType _align = TextAlignmentType.LeftAlignment;
        private TextAttachmentDirection _attachDir = TextAttachmentDirection.AttachmentHorizontal;
        private TextAttachmentType _attLeft = TextAttachmentType.AttachmentMiddle, _attRight = TextAttachmentType.AttachmentMiddle;
        private TextAttachmentType _attTop = TextAttachmentType.AttachmentCenter, _attBottom = TextAttachmentType.AttachmentCenter;

        public MLeader() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(_nextLeader); filer.WriteInt32(_nextLine);
            filer.WriteInt32(_leaders.Count);
            foreach (var l in _leaders) { filer.WriteInt32(l); filer.WriteVector3d(_doglegDir.TryGetValue(l, out var d) ? d : new Vector3d()); }
            filer.WriteInt32(_lines.Count);
            foreach (var ln in _lines) { filer.WriteInt32(ln.Index); filer.WriteInt32(ln.Leader); filer.WriteInt32(ln.V.Count); foreach (var p in ln.V) filer.WritePoint3d(p); }
            filer.WriteInt32((int)_content);
            _mtext.DwgOutFields(filer);
            filer.WritePoint3d(_planeOrigin); filer.WriteVector3d(_planeX); filer.WriteVector3d(_planeY);
            filer.WriteBoolean(_landing); filer.WriteBoolean(_dogleg); filer.WriteBoolean(_frame);
            filer.WriteDouble(_doglegLength); filer.WriteDouble(_landingGap); filer.WriteDouble(_arrowSize); filer.WriteDouble(_scale);
            filer.WriteHardPointerId(_arrowId); filer.WriteHardPointerId(_leaderLtId);
            filer.WriteInt32((int)_leaderType); filer.WriteInt32((int)_align); filer.WriteInt32((int)_attachDir);
            filer.WriteInt32((int)_attLeft); filer.WriteInt32((int)_attRight); filer.WriteInt32((int)_attTop); filer.WriteInt32((int)_attBottom);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _nextLeader = filer.ReadInt32(); _nextLine = filer.ReadInt32();
            int n = filer.ReadInt32();
            _leaders = new List<int>(n); _doglegDir = new Dictionary<int, Vector3d>();
            for (int i = 0; i < n; i++) { int l = filer.ReadInt32(); _leaders.Add(l); var d = filer.ReadVector3d(); if (!d.IsZeroLength()) _doglegDir[l] = d; }
            n = filer.ReadInt32();
            _lines = new List<LeaderLine>(n);
            for (int i = 0; i < n; i++)
            {
                var ln = new LeaderLine { Index = filer.ReadInt32(), Leader = filer.ReadInt32() };
                int k = filer.ReadInt32();
                for (int j = 0; j < k; j++) ln.V.Add(filer.ReadPoint3d());
                _lines.Add(ln);
            }
            _content = (ContentType)filer.ReadInt32();
            _mtext = new MText();
            _mtext.DwgInFields(filer);
            _planeOrigin = filer.ReadPoint3d(); _planeX = filer.ReadVector3d(); _planeY = filer.ReadVector3d();
            _landing = filer.ReadBoolean(); _dogleg = filer.ReadBoolean(); _frame = filer.ReadBoolean();
            _doglegLength = filer.ReadDouble(); _landingGap = filer.ReadDouble(); _arrowSize = filer.ReadDouble(); _scale = filer.ReadDouble();
            _arrowId = filer.ReadHardPointerId(); _leaderLtId = filer.ReadHardPointerId();
            _leaderType = (LeaderType)filer.ReadInt32(); _align = (TextAlignmentType)filer.ReadInt32(); _attachDir = (TextAttachmentDirection)filer.ReadInt32();
            _attLeft = (TextAttachmentType)filer.ReadInt32(); _attRight = (TextAttachmentType)filer.ReadInt32();
            _attTop = (TextAttachmentType)filer.ReadInt32(); _attBottom = (TextAttachmentType)filer.ReadInt32();
            return ErrorStatus.OK;
        }

        #region Leaders and leader lines
        private LeaderLine Line(int index)
        {
            var l = _lines.FirstOrDefault(x => x.Index == index);
            if (l == null) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return l;
        }

        private List<Point3d> Verts(int line, int vertex)
        {
            var v = Line(line).V;
            if (vertex < 0 || vertex >= v.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return v;
        }

        public int LeaderCount => _leaders.Count;
        public int LeaderLineCount => _lines.Count;
        public ArrayList GetLeaderIndexes() => new ArrayList(_leaders);
        public ArrayList GetLeaderLineIndexes(int leaderIndex) => new ArrayList(_lines.Where(l => l.Leader == leaderIndex).Select(l => l.Index).ToList());
        public int GetLeaderIndex(int leaderLineIndex) => Line(leaderLineIndex).Leader;

        public int AddLeader()
        {
            AssertWriteEnabled();
            // As the host does, a new leader (or leader line) takes the lowest index not in use, so a removed one's index comes back.
            _nextLeader = 0; while (_leaders.Contains(_nextLeader)) _nextLeader++;
            _leaders.Add(_nextLeader);
            return _nextLeader++;
        }

        public void RemoveLeader(int leaderIndex)
        {
            if (!_leaders.Contains(leaderIndex)) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            AssertWriteEnabled();
            _leaders.Remove(leaderIndex); _doglegDir.Remove(leaderIndex);
            _lines.RemoveAll(l => l.Leader == leaderIndex);
        }

        public int AddLeaderLine(int leaderIndex)
        {
            if (!_leaders.Contains(leaderIndex)) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            AssertWriteEnabled();
            _nextLine = 0; while (_lines.Any(l => l.Index == _nextLine)) _nextLine++;
            _lines.Add(new LeaderLine { Index = _nextLine, Leader = leaderIndex });
            return _nextLine++;
        }

        /// <summary>Adds a line from the point to the content, on the leader of the content's side facing the point
        /// (a new leader when that side has none). Its last vertex is where the dogleg starts.</summary>
        public int AddLeaderLine(Point3d point)
        {
            AssertWriteEnabled();
            var side = SideOf(point);
            int leader = -1;
            foreach (int l in _leaders) if (DoglegDirection(l).DotProduct(side) < 0) { leader = l; break; }
            if (leader < 0)
            {
                leader = AddLeader();
                _doglegDir[leader] = -side;
            }
            _nextLine = 0; while (_lines.Any(l => l.Index == _nextLine)) _nextLine++;
            var ln = new LeaderLine { Index = _nextLine++, Leader = leader };
            ln.V.Add(point);
            if (_content != ContentType.NoneContent)
                ln.V.Add(ConnectionPoint(side) + side * (_dogleg && _landing ? _doglegLength * _scale : 0));
            _lines.Add(ln);
            return ln.Index;
        }

        public void RemoveLeaderLine(int leaderLineIndex)
        {
            var l = Line(leaderLineIndex);
            AssertWriteEnabled();
            _lines.Remove(l);
        }

        /// <summary>The vertex count of the leader line; 0 for a line the leader doesn't have (the host doesn't throw here).</summary>
        public int VerticesCount(int leaderLineIndex) => _lines.FirstOrDefault(x => x.Index == leaderLineIndex)?.V.Count ?? 0;
        /// <summary>The first vertex; the origin for a line the leader doesn't have (as VerticesCount, the host doesn't throw here).</summary>
        public Point3d GetFirstVertex(int leaderLineIndex) => _lines.Any(x => x.Index == leaderLineIndex) ? Verts(leaderLineIndex, 0)[0] : Point3d.Origin;
        public Point3d GetLastVertex(int leaderLineIndex) { var v = Line(leaderLineIndex).V; return Verts(leaderLineIndex, v.Count - 1)[v.Count - 1]; }
        public Point3d GetVertex(int leaderLineIndex, int index) => Verts(leaderLineIndex, index)[index];
        public void SetFirstVertex(int leaderLineIndex, Point3d point) { var v = Verts(leaderLineIndex, 0); AssertWriteEnabled(); v[0] = point; }
        public void SetLastVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex).V; Verts(leaderLineIndex, v.Count - 1); AssertWriteEnabled(); v[v.Count - 1] = point; }
        public void SetVertex(int leaderLineIndex, int index, Point3d point) { if (!_lines.Any(x => x.Index == leaderLineIndex)) return; /* no such line: nothing to set, the host doesn't throw */ var v = Verts(leaderLineIndex, index); AssertWriteEnabled(); v[index] = point; }
        public void AddFirstVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex).V; AssertWriteEnabled(); v.Insert(0, point); }
        public void AddLastVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex).V; AssertWriteEnabled(); v.Add(point); }
        public void RemoveFirstVertex(int leaderLineIndex) { var v = Verts(leaderLineIndex, 0); AssertWriteEnabled(); v.RemoveAt(0); }
        public void RemoveLastVertex(int leaderLineIndex) { var v = Line(leaderLineIndex).V; Verts(leaderLineIndex, v.Count - 1); AssertWriteEnabled(); v.RemoveAt(v.Count - 1); }

        /// <summary>Direction of a leader's dogleg, from its lines' last vertex towards the content: set, or found
        /// from the side of the content the last vertex lies on.</summary>
        private Vector3d DoglegDirection(int leaderIndex)
        {
            if (_doglegDir.TryGetValue(leaderIndex, out var d)) return d;
            var ln = _lines.FirstOrDefault(l => l.Leader == leaderIndex && l.V.Count > 0);
            return ln == null ? _planeX : -SideOf(ln.V[ln.V.Count - 1]);
        }

        /// <summary>Unit vector (plane X or Y, signed) from the content towards the point.</summary>
        private Vector3d SideOf(Point3d point)
        {
            var c = ContentCenter;
            var v = point - c;
            if (_attachDir == TextAttachmentDirection.AttachmentVertical) return v.DotProduct(_planeY) >= 0 ? _planeY : -_planeY;
            return v.DotProduct(_planeX) >= 0 ? _planeX : -_planeX;
        }
        #endregion

        #region Content
        public ContentType ContentType { get => _content; set { AssertWriteEnabled(); _content = value; } }

        /// <summary>A copy of the content text; setting stores a copy (and makes MText the content).</summary>
        public MText MText
        {
            get => _content == ContentType.MTextContent ? (MText)_mtext.Clone() : null;
            set
            {
                AssertWriteEnabled();
                var old = _mtext;
                _mtext = value == null ? new MText() : (MText)value.Clone();
                if (value != null && value.Contents.Length > 0 && _mtext.TextHeight <= 0) _mtext.TextHeight = old.TextHeight;
                _mtext.Normal = PlaneNormal;
                _content = ContentType.MTextContent;
            }
        }

        public Point3d TextLocation { get => _mtext.Location; set { AssertWriteEnabled(); _mtext.Location = value; } }
        public double TextHeight { get => _mtext.TextHeight; set { AssertWriteEnabled(); _mtext.TextHeight = value; } }
        public ObjectId TextStyleId { get => _mtext.TextStyleId; set { AssertWriteEnabled(); _mtext.TextStyleId = value; } }
        public bool EnableFrameText { get => _frame; set { AssertWriteEnabled(); _frame = value; } }

        public TextAlignmentType TextAlignmentType
        {
            get => _align;
            set
            {
                AssertWriteEnabled();
                _align = value;
                _mtext.Attachment = value == TextAlignmentType.CenterAlignment ? AttachmentPoint.TopCenter : value == TextAlignmentType.RightAlignment ? AttachmentPoint.TopRight : AttachmentPoint.TopLeft;
            }
        }

        public TextAttachmentDirection TextAttachmentDirection { get => _attachDir; set { AssertWriteEnabled(); _attachDir = value; } }
        public TextAttachmentType TextAttachmentType { get => _attLeft; set { AssertWriteEnabled(); _attLeft = _attRight = value; } }

        public void SetTextAttachmentType(TextAttachmentType textAttachmentType, LeaderDirectionType leaderDirection)
        {
            AssertWriteEnabled();
            switch (leaderDirection)
            {
                case LeaderDirectionType.LeftLeader: _attLeft = textAttachmentType; break;
                case LeaderDirectionType.RightLeader: _attRight = textAttachmentType; break;
                case LeaderDirectionType.TopLeader: _attTop = textAttachmentType; break;
                case LeaderDirectionType.BottomLeader: _attBottom = textAttachmentType; break;
            }
        }

        /// <summary>Content box in plane coordinates relative to the text location: x0, x1, y0 (bottom), y1 (top).</summary>
        private (double x0, double x1, double y0, double y1) Box()
        {
            if (_content != ContentType.MTextContent || string.IsNullOrEmpty(_mtext.Contents)) return (0, 0, 0, 0);
            var pts = _mtext.ExtentPoints().ToList();
            double x0 = double.MaxValue, x1 = double.MinValue, y0 = double.MaxValue, y1 = double.MinValue;
            foreach (var p in pts)
            {
                var v = p - _mtext.Location;
                double x = v.DotProduct(_planeX), y = v.DotProduct(_planeY);
                x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
            }
            return (x0, x1, y0, y1);
        }

        private Point3d ContentCenter { get { var b = Box(); return _mtext.Location + _planeX * ((b.x0 + b.x1) / 2) + _planeY * ((b.y0 + b.y1) / 2); } }

        /// <summary>Where a leader coming from the given direction (content to leader, e.g. -X for a leader on the left)
        /// joins the content: the side of the text box, at the height the side's attachment type gives, out by the landing gap.</summary>
        public Point3d ConnectionPoint(Vector3d vect) => ConnectionPoint(vect, _attachDir);

        public Point3d ConnectionPoint(Vector3d vect, TextAttachmentDirection direction)
        {
            var b = Box();
            double h = _mtext.TextHeight, gap = _landingGap * _scale * (_landing ? 1 : 0);
            if (direction == TextAttachmentDirection.AttachmentVertical)
            {
                bool top = vect.DotProduct(_planeY) > 0;
                double y = top ? b.y1 + gap : b.y0 - gap;
                return _mtext.Location + _planeX * ((b.x0 + b.x1) / 2) + _planeY * y;
            }
            bool left = vect.DotProduct(_planeX) < 0;
            var t = left ? _attLeft : _attRight;
            double yy;
            switch (t)
            {
                case TextAttachmentType.AttachmentTopOfTop: yy = b.y1; break;
                case TextAttachmentType.AttachmentMiddleOfTop: yy = b.y1 - h / 2; break;
                case TextAttachmentType.AttachmentBottomOfTop:
                case TextAttachmentType.AttachmentBottomOfTopLine: yy = b.y1 - h; break;
                case TextAttachmentType.AttachmentMiddleOfBottom: yy = b.y0 + h / 2; break;
                case TextAttachmentType.AttachmentBottomOfBottom:
                case TextAttachmentType.AttachmentBottomLine: yy = b.y0; break;
                default: yy = (b.y0 + b.y1) / 2; break;
            }
            double x = left ? b.x0 - gap : b.x1 + gap;
            return _mtext.Location + _planeX * x + _planeY * yy;
        }
        #endregion

        #region Leader looks
        public bool EnableLanding { get => _landing; set { AssertWriteEnabled(); _landing = value; } }
        public bool EnableDogleg { get => _dogleg; set { AssertWriteEnabled(); _dogleg = value; } }
        public double DoglegLength { get => _doglegLength; set { AssertWriteEnabled(); _doglegLength = value; } }
        public double LandingGap { get => _landingGap; set { AssertWriteEnabled(); _landingGap = value; } }
        public double ArrowSize { get => _arrowSize; set { AssertWriteEnabled(); _arrowSize = value; } }
        public ObjectId ArrowSymbolId { get => _arrowId; set { AssertWriteEnabled(); _arrowId = value; } }
        public LeaderType LeaderLineType { get => _leaderType; set { AssertWriteEnabled(); _leaderType = value; } }
        public ObjectId LeaderLineTypeId { get => _leaderLtId; set { AssertWriteEnabled(); _leaderLtId = value; } }
        #endregion

        #region Plane
        private Vector3d PlaneNormal => _planeX.CrossProduct(_planeY).GetNormal();
        public Vector3d Normal => PlaneNormal;

        /// <summary>Sets the plane; the leader points and the text are projected onto it.</summary>
        public void SetPlane(Plane plane)
        {
            AssertWriteEnabled();
            var cs = plane.GetCoordinateSystem();
            _planeOrigin = cs.Origin; _planeX = cs.Xaxis.GetNormal(); _planeY = cs.Yaxis.GetNormal();
            foreach (var l in _lines) for (int i = 0; i < l.V.Count; i++) l.V[i] = plane.ClosestPointTo(l.V[i]);
            _mtext.Location = plane.ClosestPointTo(_mtext.Location);
            _mtext.Normal = PlaneNormal;
            _mtext.Direction = _planeX;
        }

        internal override Plane PlainPlane() => new Plane(_planeOrigin, _planeX, _planeY);
        #endregion

        #region Geometry
        private IEnumerable<Point3d[]> Arrows()
        {
            double s = _arrowSize * _scale;
            if (s <= 0 || _leaderType == LeaderType.InVisibleLeader) yield break;
            var n = PlaneNormal;
            foreach (var l in _lines)
            {
                if (l.V.Count < 2) continue;
                var dir = l.V[1] - l.V[0];
                if (dir.IsZeroLength()) continue;
                dir = dir.GetNormal();
                var side = n.CrossProduct(dir) * (s / 6);
                var b = l.V[0] + dir * s;
                yield return new[] { l.V[0], b + side, b - side };
            }
        }

        private IEnumerable<(Point3d, Point3d)> Doglegs()
        {
            if (!_dogleg || !_landing || _doglegLength <= 0 || _leaderType == LeaderType.InVisibleLeader) yield break;
            foreach (int leader in _leaders)
            {
                var ln = _lines.FirstOrDefault(l => l.Leader == leader && l.V.Count > 0);
                if (ln == null) continue;
                var last = ln.V[ln.V.Count - 1];
                yield return (last, last + DoglegDirection(leader) * (_doglegLength * _scale));
            }
        }

        internal override IEnumerable<Seg> Pieces()
        {
            if (_leaderType == LeaderType.InVisibleLeader) yield break;
            foreach (var l in _lines) for (int i = 0; i + 1 < l.V.Count; i++) yield return Seg.Line(l.V[i], l.V[i + 1]);
            foreach (var (a, b) in Doglegs()) yield return Seg.Line(a, b);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            foreach (var l in _lines) foreach (var p in l.V) yield return p;
            foreach (var a in Arrows()) foreach (var p in a) yield return p;
            foreach (var (a, b) in Doglegs()) { yield return a; yield return b; }
            if (_content == ContentType.MTextContent) foreach (var p in _mtext.ExtentPoints()) yield return p;
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            foreach (var l in _lines) for (int i = 0; i < l.V.Count; i++) l.V[i] = l.V[i].TransformBy(m);
            foreach (var k in _doglegDir.Keys.ToList()) { var d = _doglegDir[k].TransformBy(m); _doglegDir[k] = d.IsZeroLength() ? d : d.GetNormal(); }
            var x = _planeX.TransformBy(m); var y = _planeY.TransformBy(m);
            double s = y.Length;
            _planeOrigin = _planeOrigin.TransformBy(m);
            if (!x.IsZeroLength()) _planeX = x.GetNormal();
            if (!y.IsZeroLength()) _planeY = y.GetNormal();
            bool mirror = m.GetDeterminant() < 0;
            if (mirror) _planeY = -_planeY;   // keeps the plane's normal; the text stays readable
            // As the host does, a scaling changes the leader's overall Scale, not its text height and sizes.
            _scale *= s;
            double h = _mtext.TextHeight;
            _mtext.SubTransformBy(m);
            _mtext.TextHeight = h;
            if (mirror) { _mtext.Normal = PlaneNormal; _mtext.Direction = _planeX; }
        }

        internal override List<Point3d> GripPointList()
        {
            var l = new List<Point3d>();
            foreach (var ln in _lines) l.AddRange(ln.V);
            if (_content == ContentType.MTextContent) l.Add(_mtext.Location);
            return l;
        }

        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            int k = 0;
            foreach (var ln in _lines)
                for (int i = 0; i < ln.V.Count; i++, k++)
                    if (idx.Contains(k)) ln.V[i] += offset;
            if (_content == ContentType.MTextContent && idx.Contains(k))
            {
                _mtext.Location += offset;
                foreach (var ln in _lines) if (ln.V.Count > 1) ln.V[ln.V.Count - 1] += offset;
            }
        }

        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            if (mode == ObjectSnapModes.ModeEnd) return _lines.Where(l => l.V.Count > 0).Select(l => l.V[0]);
            if (mode == ObjectSnapModes.ModeIns && _content == ContentType.MTextContent) return new[] { _mtext.Location };
            return base.SnapPointList(mode, pick, last);
        }

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Content type: ").Append(_content).Append('\n');
            if (_content == ContentType.MTextContent)
            {
                sb.Append("                  Text location: ").Append(Pt(_mtext.Location)).Append('\n');
                sb.Append("                  Text: ").Append(_mtext.Contents).Append('\n');
                sb.Append("                  Text height: ").Append(DatabaseServices.Line.F(_mtext.TextHeight)).Append('\n');
            }
            foreach (var l in _lines)
            {
                sb.Append("                  Leader line ").Append(l.Index).Append(':');
                foreach (var p in l.V) sb.Append("  (").Append(GraphicsInterface.DrawnPrimitive.F(p)).Append(')');
                sb.Append('\n');
            }
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            var n = PlaneNormal;
            if (_leaderType != LeaderType.InVisibleLeader)
            {
                foreach (var l in _lines)
                    if (l.V.Count > 1) wd.Geometry.Polyline(new Point3dCollection(l.V.ToArray()), n, IntPtr.Zero);
                foreach (var (a, b) in Doglegs()) wd.Geometry.WorldLine(a, b);
                var ft = wd.SubEntityTraits.FillType;
                wd.SubEntityTraits.FillType = FillType.FillAlways;
                foreach (var a in Arrows()) wd.Geometry.Polygon(new Point3dCollection(a));
                wd.SubEntityTraits.FillType = ft;
            }
            if (_content == ContentType.MTextContent)
            {
                _mtext.SubWorldDraw(wd);
                if (_frame)
                {
                    var p = _mtext.ExtentPoints().ToArray();
                    if (p.Length == 4) wd.Geometry.Polyline(new Point3dCollection(new[] { p[0], p[1], p[3], p[2], p[0] }), n, IntPtr.Zero);
                }
            }
            return true;
        }

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            var n = PlaneNormal;
            if (_leaderType != LeaderType.InVisibleLeader)
            {
                foreach (var l in _lines)
                    if (l.V.Count > 1)
                        entitySet.Add(l.V.Count == 2 ? (Entity)Props(new DatabaseServices.Line(l.V[0], l.V[1])) : Polyline.FromPoints(l.V.ToArray(), n, false, this));
                foreach (var (a, b) in Doglegs()) entitySet.Add(Props(new DatabaseServices.Line(a, b)));
                foreach (var a in Arrows()) entitySet.Add(Props(new Solid(a[0], a[1], a[2])));
            }
            if (_content == ContentType.MTextContent && _mtext.Contents.Length > 0)
            {
                var t = (MText)_mtext.Clone();
                entitySet.Add(t);
            }
        }

        private Entity Props(Entity e) { e.SetPropertiesFrom(this); return e; }
        #endregion
    }
}
