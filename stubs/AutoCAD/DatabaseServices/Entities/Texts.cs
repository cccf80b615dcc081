// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8,
        BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12, BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16,
        BaseFit = 17, BottomFit = 18, MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24,
    }
    public enum LineSpacingStyle { AtLeast = 1, Exactly = 2 }

    /// <summary>Text measures of the stand-in: a character is 0.6 of the height wide (times the width factor);
    /// a line box runs from the baseline up to the height; MText lines are 5/3 of the height apart.</summary>
    internal static class TextMetrics
    {
        public const double CharWidth = 0.6;
        public static double Width(string s, double height, double widthFactor) => (s ?? "").Length * CharWidth * height * widthFactor;

        private static readonly Regex s_codes = new Regex(@"\\[AaCcFfHhQqTtWwp][^;]*;|\\[LlOoKk]|\\S([^;]*);|\\P|\\N|\\~|\\\\|\\\{|\\\}|[{}]");

        /// <summary>MText contents without formatting codes; paragraph breaks become "\r\n".</summary>
        public static string Strip(string contents)
        {
            if (string.IsNullOrEmpty(contents)) return "";
            return s_codes.Replace(contents, m =>
            {
                string v = m.Value;
                if (v == "\\P" || v == "\\N") return "\r\n";
                if (v == "\\~") return " ";
                if (v == "\\\\") return "\\";
                if (v == "\\{") return "{";
                if (v == "\\}") return "}";
                if (v == "{" || v == "}") return "";
                if (v.StartsWith("\\S")) return m.Groups[1].Value.Replace('^', '/').Replace('#', '/');
                return "";
            });
        }
    }

    public class DBText : Entity
    {
        private Point3d _position, _alignment;
        private double _height = 2.5, _widthFactor = 1, _oblique, _rotation, _thickness;
        private Vector3d _normal = Vector3d.ZAxis;
        private string _text = "";
        private ObjectId _style;
        private TextHorizontalMode _hmode;
        private TextVerticalMode _vmode;
        private bool _mirrorX, _mirrorY;

        public DBText() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_position); filer.WritePoint3d(_alignment); filer.WriteDouble(_height); filer.WriteDouble(_widthFactor);
            filer.WriteDouble(_oblique); filer.WriteDouble(_rotation); filer.WriteDouble(_thickness); filer.WriteVector3d(_normal);
            filer.WriteString(_text); filer.WriteHardPointerId(_style); filer.WriteInt32((int)_hmode); filer.WriteInt32((int)_vmode);
            filer.WriteBoolean(_mirrorX); filer.WriteBoolean(_mirrorY);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _position = filer.ReadPoint3d(); _alignment = filer.ReadPoint3d(); _height = filer.ReadDouble(); _widthFactor = filer.ReadDouble();
            _oblique = filer.ReadDouble(); _rotation = filer.ReadDouble(); _thickness = filer.ReadDouble(); _normal = filer.ReadVector3d();
            _text = filer.ReadString(); _style = filer.ReadHardPointerId(); _hmode = (TextHorizontalMode)filer.ReadInt32(); _vmode = (TextVerticalMode)filer.ReadInt32();
            _mirrorX = filer.ReadBoolean(); _mirrorY = filer.ReadBoolean();
            return ErrorStatus.OK;
        }

        public Point3d Position { get => _position; set { AssertWriteEnabled(); _position = value; if (IsLeftBase) _alignment = value; } }
        public Point3d AlignmentPoint { get => IsLeftBase ? _position : _alignment; set { AssertWriteEnabled(); _alignment = value; } }
        public double Height { get => _height; set { AssertWriteEnabled(); _height = value; } }
        public double WidthFactor { get => _widthFactor; set { AssertWriteEnabled(); _widthFactor = value; } }
        public double Oblique { get => _oblique; set { AssertWriteEnabled(); _oblique = value; } }
        public double Rotation { get => _rotation; set { AssertWriteEnabled(); _rotation = value; } }
        public Vector3d Normal { get => _normal; set { AssertWriteEnabled(); _normal = value.GetNormal(); } }
        public string TextString { get => _text; set { AssertWriteEnabled(); _text = value ?? ""; } }
        public ObjectId TextStyleId { get => _style; set { AssertWriteEnabled(); _style = value; } }
        public string TextStyleName => _style.IsNull ? "Standard" : ((Entity.Peek(_style) as SymbolTableRecord)?.Name ?? "Standard");
        internal override void SubSetDatabaseDefaults(Database db) => _style = db.Textstyle;
        public TextHorizontalMode HorizontalMode { get => _hmode; set { AssertWriteEnabled(); _hmode = value; } }
        public TextVerticalMode VerticalMode { get => _vmode; set { AssertWriteEnabled(); _vmode = value; } }
        private bool IsLeftBase => _hmode == TextHorizontalMode.TextLeft && _vmode == TextVerticalMode.TextBase;

        internal Vector3d Direction => Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis.RotateBy(_rotation, _normal);
        internal Vector3d Up => _normal.CrossProduct(Direction);
        internal double TextWidth => TextMetrics.Width(_text, _height, _widthFactor);

        /// <summary>Recomputes Position from AlignmentPoint for the non-default justifications.</summary>
        public void AdjustAlignment(Database alignmentDatabase)
        {
            if (IsLeftBase) return;
            AssertWriteEnabled();
            var dir = Direction; var up = Up; double w = TextWidth;
            if (_hmode == TextHorizontalMode.TextAlign || _hmode == TextHorizontalMode.TextFit) return;
            double dx = _hmode == TextHorizontalMode.TextCenter || _hmode == TextHorizontalMode.TextMid ? w / 2 : _hmode == TextHorizontalMode.TextRight ? w : 0;
            double dy = _hmode == TextHorizontalMode.TextMid || _vmode == TextVerticalMode.TextVerticalMid ? _height / 2
                : _vmode == TextVerticalMode.TextTop ? _height : _vmode == TextVerticalMode.TextBottom ? -0.2 * _height : 0;
            _position = _alignment - dir * dx - up * dy;
        }

        internal override Plane PlainPlane() => new Plane(_position, _normal);

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            if (string.IsNullOrEmpty(_text)) yield break;
            var dir = Direction; var up = Up; double w = TextWidth;
            if (_hmode == TextHorizontalMode.TextAlign || _hmode == TextHorizontalMode.TextFit) w = _position.DistanceTo(_alignment);
            var slant = up * _height + dir * (_height * Math.Tan(_oblique));
            yield return _position; yield return _position + dir * w; yield return _position + slant; yield return _position + dir * w + slant;
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var dir = Direction.TransformBy(m); var up = Up.TransformBy(m);
            _position = _position.TransformBy(m); _alignment = _alignment.TransformBy(m);
            double scale = up.Length;
            _height *= scale;
            if (dir.Length > 0 && scale > 0) _widthFactor *= dir.Length / scale;
            var n = dir.CrossProduct(up);
            if (!n.IsZeroLength()) _normal = n.GetNormal();
            var ocsX = Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis;
            _rotation = ocsX.GetAngleTo(dir, _normal);
        }

        internal override List<Point3d> GripPointList() => IsLeftBase ? new List<Point3d> { _position } : new List<Point3d> { _position, _alignment };
        internal override void SubMoveGripPoints(List<int> idx, Vector3d offset)
        {
            if (idx.Contains(0)) { _position += offset; if (IsLeftBase) _alignment = _position; else _alignment += offset; }
            else if (idx.Contains(1)) { _alignment += offset; AdjustAlignment(Database); }
        }
        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            if (mode == ObjectSnapModes.ModeIns) yield return AlignmentPoint;
            else if (mode == ObjectSnapModes.ModeNode) yield return _position;
        }
        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Style = \"").Append(TextStyleName).Append("\"\n");
            sb.Append("               start point, ").Append(Pt(_position)).Append('\n');
            sb.Append("                    height ").Append(Line.F(_height)).Append('\n');
            sb.Append("                      text ").Append(_text).Append('\n');
            sb.Append("          rotation angle ").Append(Line.F(_rotation * 180 / Math.PI)).Append('\n');
            sb.Append("              width scale factor ").Append(Line.F(_widthFactor)).Append('\n');
        }
        internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.Text(_position, _normal, Direction, _height, _widthFactor, _oblique, _text);
            return true;
        }
        // A text draws the same in ViewportDraw (a drawable's ViewportDraw may draw it there).
        internal override void SubViewportDraw(ViewportDraw vd) => SubWorldDraw(vd.State.World);
    }

    public class AttributeDefinition : DBText
    {
        private string _tag = "", _prompt = "";
        private bool _constant, _invisible, _preset, _verify, _lockPos;

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_tag); filer.WriteString(_prompt);
            filer.WriteBoolean(_constant); filer.WriteBoolean(_invisible); filer.WriteBoolean(_preset); filer.WriteBoolean(_verify); filer.WriteBoolean(_lockPos);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _tag = filer.ReadString(); _prompt = filer.ReadString();
            _constant = filer.ReadBoolean(); _invisible = filer.ReadBoolean(); _preset = filer.ReadBoolean(); _verify = filer.ReadBoolean(); _lockPos = filer.ReadBoolean();
            return ErrorStatus.OK;
        }

        internal override bool SubWorldDraw(WorldDraw wd) => _invisible || base.SubWorldDraw(wd);
    }

    public class AttributeReference : DBText
    {
        private string _tag = "";
        private bool _invisible, _lockPos;

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(_tag); filer.WriteBoolean(_invisible); filer.WriteBoolean(_lockPos);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _tag = filer.ReadString(); _invisible = filer.ReadBoolean(); _lockPos = filer.ReadBoolean();
            return ErrorStatus.OK;
        }

        internal override bool SubWorldDraw(WorldDraw wd) => _invisible || base.SubWorldDraw(wd);
    }

    public class MText : Entity
    {
        public const string ParagraphBreak = "\\P";
        public const string LineBreak = "\\P";
        public const string BlockBegin = "{";
        public const string BlockEnd = "}";

        private Point3d _location;
        private Vector3d _normal = Vector3d.ZAxis, _xdir = Vector3d.XAxis;
        private double _height = 2.5, _width, _frameHeight, _lineFactor = 1, _bgScale = 1.5;
        private string _contents = "";
        private ObjectId _style;
        private AttachmentPoint _attach = AttachmentPoint.TopLeft;
        private LineSpacingStyle _lineStyle = LineSpacingStyle.AtLeast;
        private bool _bgFill, _useBgColor;

        public MText() { }

        public override ErrorStatus DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(_location); filer.WriteVector3d(_normal); filer.WriteVector3d(_xdir); filer.WriteDouble(_height); filer.WriteDouble(_width); filer.WriteDouble(_frameHeight);
            filer.WriteDouble(_lineFactor); filer.WriteDouble(_bgScale); filer.WriteString(_contents); filer.WriteHardPointerId(_style);
            filer.WriteInt32((int)_attach); filer.WriteInt32((int)_lineStyle); filer.WriteBoolean(_bgFill); filer.WriteBoolean(_useBgColor);
            return ErrorStatus.OK;
        }

        public override ErrorStatus DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            _location = filer.ReadPoint3d(); _normal = filer.ReadVector3d(); _xdir = filer.ReadVector3d(); _height = filer.ReadDouble(); _width = filer.ReadDouble(); _frameHeight = filer.ReadDouble();
            _lineFactor = filer.ReadDouble(); _bgScale = filer.ReadDouble(); _contents = filer.ReadString(); _style = filer.ReadHardPointerId();
            _attach = (AttachmentPoint)filer.ReadInt32(); _lineStyle = (LineSpacingStyle)filer.ReadInt32();
            _bgFill = filer.ReadBoolean(); _useBgColor = filer.ReadBoolean();
            return ErrorStatus.OK;
        }

        public string Contents { get => _contents; set { AssertWriteEnabled(); _contents = value ?? ""; } }
        public string Text => TextMetrics.Strip(_contents);
        public Point3d Location { get => _location; set { AssertWriteEnabled(); _location = value; } }
        public Vector3d Normal
        {
            get => _normal;
            set { AssertWriteEnabled(); var n = value.GetNormal(); if (!_xdir.IsPerpendicularTo(n)) _xdir = Matrix3d.PlaneToWorld(n).CoordinateSystem3d.Xaxis; _normal = n; }
        }
        public Vector3d Direction { get => _xdir; set { AssertWriteEnabled(); var v = value - _normal * value.DotProduct(_normal); if (!v.IsZeroLength()) _xdir = v.GetNormal(); } }
        public double Rotation
        {
            get => Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis.GetAngleTo(_xdir, _normal);
            set { AssertWriteEnabled(); _xdir = Matrix3d.PlaneToWorld(_normal).CoordinateSystem3d.Xaxis.RotateBy(value, _normal); }
        }
        public double TextHeight { get => _height; set { AssertWriteEnabled(); _height = value; } }
        public double Width { get => _width; set { AssertWriteEnabled(); _width = value; } }
        public double Height { get => _frameHeight; set { AssertWriteEnabled(); _frameHeight = value; } }
        public ObjectId TextStyleId { get => _style; set { AssertWriteEnabled(); _style = value; } }
        public string TextStyleName => _style.IsNull ? "Standard" : ((Entity.Peek(_style) as SymbolTableRecord)?.Name ?? "Standard");
        internal override void SubSetDatabaseDefaults(Database db) => _style = db.Textstyle;
        public AttachmentPoint Attachment { get => _attach; set { AssertWriteEnabled(); _attach = value; } }
        public double LineSpacingFactor { get => _lineFactor; set { AssertWriteEnabled(); _lineFactor = value; } }
        public double LineSpaceDistance { get => _height * 5.0 / 3.0 * _lineFactor; set { AssertWriteEnabled(); if (_height > 0) _lineFactor = value / (_height * 5.0 / 3.0); } }
        public bool BackgroundFill { get => _bgFill; set { AssertWriteEnabled(); _bgFill = value; } }

        internal string[] Lines => Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
        public double ActualWidth { get { double w = Lines.Max(l => TextMetrics.Width(l, _height, 1)); return _width > 0 ? Math.Max(w, 0) : w; } }
        public double ActualHeight => string.IsNullOrEmpty(_contents) ? 0 : _height + (Lines.Length - 1) * LineSpaceDistance;

        internal Vector3d Up => _normal.CrossProduct(_xdir);

        /// <summary>Top-left corner of the text box.</summary>
        internal Point3d TopLeft
        {
            get
            {
                int a = (int)_attach; if (a < 1 || a > 9) a = 1;
                double w = ActualWidth, h = ActualHeight;
                double dx = (a - 1) % 3 == 1 ? w / 2 : (a - 1) % 3 == 2 ? w : 0;
                double dy = a <= 3 ? 0 : a <= 6 ? h / 2 : h;
                return _location - _xdir * dx + Up * dy;
            }
        }

        internal override Plane PlainPlane() => new Plane(_location, _normal);

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            if (string.IsNullOrEmpty(_contents)) yield break;
            var tl = TopLeft; double w = ActualWidth, h = ActualHeight;
            yield return tl; yield return tl + _xdir * w; yield return tl - Up * h; yield return tl + _xdir * w - Up * h;
        }

        internal override void SubTransformBy(Matrix3d m)
        {
            var x = _xdir.TransformBy(m); var y = Up.TransformBy(m);
            _location = _location.TransformBy(m);
            double s = y.Length;
            _height *= s; _width *= x.Length;
            var n = x.CrossProduct(y);
            if (!n.IsZeroLength()) _normal = n.GetNormal();
            if (!x.IsZeroLength()) _xdir = x.GetNormal();
        }

        internal override List<Point3d> GripPointList() => new List<Point3d> { _location };
        internal override IEnumerable<Point3d> SnapPointList(ObjectSnapModes mode, Point3d pick, Point3d last)
        {
            if (mode == ObjectSnapModes.ModeIns || mode == ObjectSnapModes.ModeNode) yield return _location;
        }

        internal override void SubList(StringBuilder sb)
        {
            sb.Append("                  Location: ").Append(Pt(_location)).Append('\n');
            sb.Append("                  Width:    ").Append(Line.F(_width)).Append('\n');
            sb.Append("                  Normal:   ").Append(Pt(Point3d.Origin + _normal)).Append('\n');
            sb.Append("                  Rotation: ").Append(Line.F(Rotation * 180 / Math.PI)).Append('\n');
            sb.Append("                  Text style: \"").Append(TextStyleName).Append("\"\n");
            sb.Append("                  Text height: ").Append(Line.F(_height)).Append('\n');
            sb.Append("                  Attachment: ").Append(_attach).Append('\n');
            sb.Append("                  Contents: ").Append(_contents).Append('\n');
        }

        /// <summary>Baseline start of each line and its text.</summary>
        internal IEnumerable<(Point3d, string)> LinePlacements()
        {
            var tl = TopLeft; var lines = Lines; double w = ActualWidth;
            int a = (int)_attach; if (a < 1 || a > 9) a = 1;
            for (int i = 0; i < lines.Length; i++)
            {
                double lw = TextMetrics.Width(lines[i], _height, 1);
                double dx = (a - 1) % 3 == 1 ? (w - lw) / 2 : (a - 1) % 3 == 2 ? w - lw : 0;
                yield return (tl + _xdir * dx - Up * (_height + i * LineSpaceDistance), lines[i]);
            }
        }

        internal override bool SubWorldDraw(WorldDraw wd)
        {
            if (_bgFill)
            {
                var pts = ExtentPoints().ToArray();
                if (pts.Length == 4)
                {
                    var ft = wd.SubEntityTraits.FillType;
                    wd.SubEntityTraits.FillType = FillType.FillAlways;
                    wd.Geometry.Polygon(new Point3dCollection(new[] { pts[0], pts[1], pts[3], pts[2] }));
                    wd.SubEntityTraits.FillType = ft;
                }
            }
            foreach (var (p, s) in LinePlacements())
                if (s.Length > 0) wd.Geometry.Text(p, _normal, _xdir, _height, 1, 0, s);
            return true;
        }
        internal override void SubViewportDraw(ViewportDraw vd) => SubWorldDraw(vd.State.World);

        internal override void SubExplode(DBObjectCollection entitySet)
        {
            foreach (var (p, s) in LinePlacements())
            {
                if (s.Length == 0) continue;
                var t = new DBText();
                t.SetPropertiesFrom(this);
                t.Normal = _normal; t.Position = p; t.Height = _height; t.TextString = s; t.TextStyleId = _style;
                t.Rotation = Rotation;
                entitySet.Add(t);
            }
        }

    }

    public sealed class MTextFragment
    {
        public string Text { get; set; }
    }

    #region Text editor
    /// <summary>An editor over an MText's contents: paragraphs (split at \P, with their \pxq alignment),
    /// a cursor and a selection (character positions in the contents). Close(ExitSave) writes back.</summary>
    public class TextEditor : DisposableWrapper
    {
        public enum ExitStatus { ExitQuit = 0, ExitSave = 1 }

        private readonly MText _mtext;
        internal string Contents;
        private List<TextEditorParagraph> _paras;
        internal int SelStart = -1, SelEnd = -1;
        private readonly TextEditorCursor _cursor;
        private readonly TextEditorSelection _selection;

        private TextEditor(MText mtext)
        {
            _mtext = mtext;
            Contents = mtext.Contents;
            _cursor = new TextEditorCursor(this) { Position = Contents.Length };
            _selection = new TextEditorSelection(this);
        }

        public static TextEditor CreateTextEditor(MText mtext) => mtext == null ? null : new TextEditor(mtext);

        public IEnumerable<TextEditorParagraph> Paragraphs
        {
            get
            {
                if (_paras == null) _paras = Contents.Split(new[] { MText.ParagraphBreak }, StringSplitOptions.None).Select(p => new TextEditorParagraph(p)).ToList();
                return _paras;
            }
        }

        public TextEditorCursor Cursor => _cursor;
        public TextEditorSelection Selection => SelStart >= 0 ? _selection : null;
        public TextEditorLocation StartOfText => new TextEditorLocation(this, 0);

        public void MakeSelection(TextEditorLocation start, TextEditorLocation end)
        {
            if (start == null || end == null || start.Position == end.Position) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            SelStart = Math.Min(start.Position, end.Position); SelEnd = Math.Max(start.Position, end.Position);
        }

        public void ClearSelection() { SelStart = SelEnd = -1; }

        internal void Insert(string text)
        {
            FlushParagraphs();
            int at = _cursor.Position;
            if (SelStart >= 0) { Contents = Contents.Remove(SelStart, SelEnd - SelStart); at = SelStart; ClearSelection(); }
            at = Math.Max(0, Math.Min(at, Contents.Length));
            Contents = Contents.Insert(at, text);
            _cursor.Position = at + text.Length;
        }

        private void FlushParagraphs()
        {
            if (_paras == null) return;
            Contents = string.Join(MText.ParagraphBreak, _paras.Select(p => p.Build()));
            _paras = null;
        }

        public void Redraw() { FlushParagraphs(); }

        public void Close(ExitStatus stat)
        {
            FlushParagraphs();
            if (stat == ExitStatus.ExitSave && _mtext.Contents != Contents) _mtext.Contents = Contents;
            Dispose();
        }
    }

    public class TextEditorParagraph
    {
        public enum AlignmentType { Default = 0, Left = 1, Center = 2, Right = 3, Justify = 4, Distribute = 5 }
        private static readonly Regex s_align = new Regex(@"^((?:\{)?)\\pxq([lcrjd]);");
        private readonly string _body, _open;
        private AlignmentType _align;

        internal TextEditorParagraph(string text)
        {
            var m = s_align.Match(text);
            if (m.Success)
            {
                _open = m.Groups[1].Value;
                _align = (AlignmentType)("lcrjd".IndexOf(m.Groups[2].Value, StringComparison.Ordinal) + 1);
                _body = text.Substring(m.Length);
            }
            else { _open = ""; _body = text; }
        }

        public AlignmentType Alignment { get => _align; set => _align = value; }
        public string Text => TextMetrics.Strip(_body);
        internal string Build() => _open + (_align == AlignmentType.Default ? "" : "\\pxq" + "lcrjd"[(int)_align - 1] + ";") + _body;
    }

    public class TextEditorLocation
    {
        internal readonly TextEditor Editor;
        internal readonly int Position;
        internal TextEditorLocation(TextEditor editor, int position) { Editor = editor; Position = position; }
    }

    public class TextEditorSelectionbase
    {
        public enum InsertTextType { PlainText = 0, RichTextFormat = 1, MText = 2 }
        internal readonly TextEditor Editor;
        internal TextEditorSelectionbase(TextEditor editor) { Editor = editor; }

        /// <summary>Inserts text at the cursor, replacing the selection if there is one: UTF-16 text, or an RTF
        /// document (ASCII bytes) whose plain text is taken, its paragraphs as MText paragraph breaks.</summary>
        public void InsertImportedText(InsertTextType insertType, byte[] text)
            => Editor.Insert(insertType == InsertTextType.RichTextFormat
                ? RtfToMText(Encoding.ASCII.GetString(text ?? new byte[0]))
                : Encoding.Unicode.GetString(text ?? new byte[0]));

        /// <summary>The text of an RTF document: destination groups ({\fonttbl..}, {\*..}) are skipped, \par and
        /// \line become \P, \tab a tab, \'hh and \uN their characters, other control words are dropped.</summary>
        static string RtfToMText(string rtf)
        {
            var sb = new StringBuilder();
            var skip = new Stack<bool>(); bool skipping = false;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { skip.Push(skipping); continue; }
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
                if (c == '\\' && i + 1 < rtf.Length)
                {
                    var m = Regex.Match(rtf.Substring(i + 1), @"^(?:'([0-9a-fA-F]{2})|([a-z]+)(-?\d+)? ?|([^a-z]))");
                    i += m.Length;
                    string word = m.Groups[2].Value;
                    if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info" || m.Groups[4].Value == "*") skipping = true;
                    if (skipping) continue;
                    if (m.Groups[1].Success) sb.Append(Encoding.GetEncoding(1252).GetString(new[] { Convert.ToByte(m.Groups[1].Value, 16) }));
                    else if (word == "par" || word == "line") sb.Append("\\P");
                    else if (word == "tab") sb.Append('\t');
                    else if (word == "u" && m.Groups[3].Success) { sb.Append((char)(short)int.Parse(m.Groups[3].Value)); if (i + 1 < rtf.Length && rtf[i + 1] == '?') i++; }
                    else if (m.Groups[4].Success && "\\{}".IndexOf(m.Groups[4].Value[0]) >= 0) sb.Append(m.Groups[4].Value);
                    continue;
                }
                if (!skipping && c != '\r' && c != '\n') sb.Append(c);
            }
            var result = sb.ToString();
            return result.EndsWith("\\P") ? result.Substring(0, result.Length - 2) : result;
        }
    }

    public class TextEditorCursor : TextEditorSelectionbase
    {
        internal int Position;
        internal TextEditorCursor(TextEditor editor) : base(editor) { }
        public TextEditorLocation Location => new TextEditorLocation(Editor, Position);
    }

    public class TextEditorSelection : TextEditorCursor
    {
        internal TextEditorSelection(TextEditor editor) : base(editor) { }
        public string SelectionString => Editor.SelStart < 0 ? "" : Editor.Contents.Substring(Editor.SelStart, Editor.SelEnd - Editor.SelStart);
    }
    #endregion
}
