/*
 * Interactive AutoCAD jigs for placing annotations: each Sampler asks for a point, returns
 * NoChange when the point has not moved, and either updates a wrapped entity in Update (EntityJig)
 * or draws a preview in WorldDraw (DrawJig). RevisionMarkJig and SeparateAxisJig use a Step value
 * that the caller changes to switch from the first point to the second. SectionJig,
 * SectionDirectionJig and SpecificationsJig change the entities they wrap while the user moves the
 * cursor, so those entities already hold the result when the jig ends. SeparateAxisJig keeps
 * static label state (prefix, suffix and next value) that every instance shares, and that value
 * advances each time it is read.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Entities;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Section = Telrarex.Entities.Section;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Telrarex.Helpers;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.BoundaryRepresentation;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Classes

        private partial class PositionalLeaderJig : EntityJig
        {
            /// <summary>
            /// Only an OK result updates LastPoint, and a repeat of the same point returns NoChange
            /// so the preview is not rebuilt.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var result = prompts.AcquirePoint(PromptOptions);

                if (result.Status == PromptStatus.OK)
                {
                    if (LastPoint == result.Value)
                    {
                        return SamplerStatus.NoChange;
                    }

                    LastPoint = result.Value;
                }

                return SamplerStatus.OK;
            }
        }



        /// <summary>
        /// Builds a revision mark on a new annotative MLeader wrapped in RevisionMark. At Step 0
        /// the user places the leader's first vertex and the text follows it at a fixed offset. At
        /// any other Step the user places the text, which is snapped onto the first leader's
        /// direction.
        /// </summary>
        private class RevisionMarkJig : EntityJig
        {
            /// <summary>
            /// 0 means the insertion point is being picked and any other value means the content
            /// position is being picked. The constructor starts it at 0 and only outside code moves
            /// it on.
            /// </summary>
            public int Step
            {
                get; set;
            }

            /// <summary>
            /// Last sampled insertion point; Sampler compares new input against it to detect an
            /// unmoved cursor.
            /// </summary>
            private Point3d m_insertion;
            private Point3d m_contentPosition;
            /// <summary>
            /// Plane the mark is built in; Update uses it to turn the 2d default direction into a
            /// 3d offset.
            /// </summary>
            private Plane m_plane;

            /// <summary>
            /// Wrapper around the jig's MLeader; its XProp is saved after construction and after
            /// every successful Update so the stored data follows the geometry.
            /// </summary>
            private RevisionMark mark;

            /// <summary>
            /// The leader is set up in plane coordinates and then moved into world space by
            /// PlaneToWorld, so every earlier placement is relative to the given plane.
            /// </summary>
            public RevisionMarkJig (Database db, string strName, Plane plane) : base(new MLeader())
            {
                m_plane = plane;

                MLeader baseLeader = (MLeader)Entity;

                baseLeader.SetDatabaseDefaults ();

                baseLeader.Annotative = AnnotativeStates.True;

                using (MText mText = new MText ())
                {
                    mText.SetDatabaseDefaults ();
                    mText.Contents = strName;

                    baseLeader.MText = mText;
                }

                baseLeader.AddLeaderLine (baseLeader.TextLocation);

                baseLeader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                baseLeader.EnableDogleg = false;
                baseLeader.EnableLanding = false;

                // The same top-of-top attachment is set for left and right leaders, so the text
                // sits the same way whichever side the leader comes from.
                baseLeader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop,
                    LeaderDirectionType.LeftLeader);

                baseLeader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop,
                    LeaderDirectionType.RightLeader);

                baseLeader.TransformBy (Matrix3d.PlaneToWorld(plane));

                mark = new RevisionMark(baseLeader);

                // Annotative was set to True above, so on this path the overall scale always comes
                // from GetOverallScale for the given database.
                if (baseLeader.Annotative != AnnotativeStates.False)
                {
                    mark.OverallScale = GetOverallScale(db);
                }

                // Style defaults are loaded and saved before the first sample, so the mark carries
                // valid data even if the user cancels at once.
                mark.LoadDefaultsFromStyle ();

                mark.SaveXProp();

                Step = 0;
            }

            /// <summary>
            /// Each call asks for one point for the current Step and records it. Cancel stops the
            /// jig, an identical point (checked with IsEqualTo and the default tolerance) returns
            /// NoChange, and any other result stores the point and returns OK.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                JigPromptPointOptions options = new JigPromptPointOptions()
                {
                    UserInputControls = UserInputControls.Accept3dCoordinates |
                                        UserInputControls.NoZeroResponseAccepted
                };

                if (Step == 0)
                {
                    options.Message = Properties.Resources.EnterInsertionPoint;

                    var res = prompts.AcquirePoint(options);

                    if (res.Status == PromptStatus.Cancel)
                        return SamplerStatus.Cancel;

                    if (m_insertion.IsEqualTo(res.Value))
                        return SamplerStatus.NoChange;

                    m_insertion = res.Value;
                }
                else
                {
                    options.Message = Properties.Resources.SpecifyMarkPosition;

                    var res = prompts.AcquirePoint(options);

                    if (res.Status == PromptStatus.Cancel)
                        return SamplerStatus.Cancel;

                    if (m_contentPosition.IsEqualTo(res.Value))
                        return SamplerStatus.NoChange;

                    m_contentPosition = res.Value;
                }

                return SamplerStatus.OK;
            }

            /// <summary>
            /// Applies the point stored by Sampler for the current Step. Any exception is caught
            /// and reported as false, which tells the jig that the entity was not updated.
            /// </summary>
            protected override bool Update()
            {
                try
                {
                    if(Step == 0)
                    { 
                        mark.BaseEntity.SetFirstVertex(0, m_insertion);

                        // Text is placed two text heights from the insertion point, along
                        // directions[3] mapped onto the plane. For example, a text height of 2.5
                        // gives an offset of 5 drawing units.
                        mark.ContentsPosition = m_insertion + 
                                                2 * mark.BaseEntity.TextHeight * 
                                                new Vector3d((PlanarEntity)m_plane, RevisionMark.directions[3]);
                    }
                    else
                    { 
                        mark.ContentsPosition = m_contentPosition;

                        // The raw cursor position is first assigned and then replaced by its
                        // projection onto the first leader direction, so the text can only slide
                        // along that line.
                        mark.ContentsPosition = mark.ProjectPointOnFirstLeaderDirection (mark.ContentsPosition);
                    }

                    mark.SaveXProp();
                }
                catch (System.Exception)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Returns the wrapper around the jig's MLeader; adding it to the database is left to
            /// the caller.
            /// </summary>
            public RevisionMark GetEntity()
            {
                return mark;
            }
        }

        /// <summary>
        /// Edits a Section's polyline in place: every vertex but the last is fixed, and the last
        /// vertex follows the cursor. WorldDraw redraws the whole section from that polyline.
        /// </summary>
        private class SectionJig : DrawJig
        {
            private Point3d _currentPoint;
            private Point3d _candidatePoint;
            private Section _section;

            /// <summary>
            /// Start is added twice, once as a fixed vertex and once as the moving one. For an
            /// empty polyline the first call adds vertex 0, and the second call skips the duplicate
            /// check against vertex 0 because it is now the last vertex, so vertex 1 is added at
            /// the same point.
            /// </summary>
            public SectionJig(Point3d start, Section section)
            {
                _section = section;

                _currentPoint = start;
                AddVertex(start);
                AddVertex(_currentPoint);
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var options = new JigPromptPointOptions();

                options.UserInputControls = 
                    UserInputControls.Accept3dCoordinates |
                    UserInputControls.NoZeroResponseAccepted;

                // The base point is the vertex before the moving one, so the rubber band is drawn
                // from the last fixed vertex to the cursor.
                options.UseBasePoint =
                    _section.BaseEntity.NumberOfVertices >= 2;

                options.BasePoint = 
                    _section.BaseEntity.GetPoint3dAt (_section.BaseEntity.NumberOfVertices - 2);

                options.Message = Properties.Resources.SpecifyNextSectionPoint;

                var res = prompts.AcquirePoint(options);

                // An unmoved cursor returns NoChange before the status is checked.
                if (res.Value.IsEqualTo(_candidatePoint))
                    return SamplerStatus.NoChange;
                // On OK the moving last vertex is moved to the cursor; any other status ends the
                // jig with Cancel.
                if (res.Status == PromptStatus.OK)
                {
                    _candidatePoint = res.Value;
                    _currentPoint = _candidatePoint;

                    SetLastVertex();

                    return SamplerStatus.OK;
                }
                else
                {
                    return SamplerStatus.Cancel;
                }
            }

            /// <summary>
            /// Appends a vertex unless the point matches a vertex other than the last. The last
            /// vertex is skipped in that check because it is the moving one, so AddLastVertex can
            /// fix the cursor point by appending a copy of it that becomes the new moving vertex.
            /// </summary>
            public void AddVertex(Point3d pointToAdd)
            {
                var polyline = _section.BaseEntity;

                for (int i = 0; i < polyline.NumberOfVertices; i++)
                {
                    var point = polyline.GetPoint3dAt(i);

                    if (i != polyline.NumberOfVertices - 1)
                    { 
                        if (point.IsEqualTo(pointToAdd))
                        {
                            return;
                        }
                    }
                }

                Point2d point2d = PolylineHelper.Convert3dPoint(polyline, pointToAdd);
                // Appended with bulge 0 and zero start and end widths, so the new segment is
                // straight and thin.
                polyline.AddVertexAt(polyline.NumberOfVertices, point2d, 0, 0, 0);
            }

            /// <summary>
            /// Commits the current cursor point. If it matches an earlier fixed vertex, nothing is
            /// appended.
            /// </summary>
            public void AddLastVertex()
            {
                AddVertex(_currentPoint);
            }

            /// <summary>
            /// Moves only the trailing vertex and leaves the vertex count unchanged, which keeps
            /// the fixed vertices intact while sampling.
            /// </summary>
            private void SetLastVertex()
            {
                var polyline = _section.BaseEntity;
                Point2d point2d = PolylineHelper.Convert3dPoint(polyline, _currentPoint);
                polyline.SetPointAt(polyline.NumberOfVertices - 1, point2d);
            }

            /// <summary>
            /// Drops the trailing vertex, the one that follows the cursor.
            /// </summary>
            public void RemoveLastVertex()
            {
                var polyline = _section.BaseEntity;
                polyline.RemoveVertexAt(polyline.NumberOfVertices - 1);
            }

            /// <summary>
            /// Text is repositioned before drawing so the labels follow the vertices changed by the
            /// last sample.
            /// </summary>
            protected override bool WorldDraw(WorldDraw draw)
            {
                _section.ForceRepositionText();
                _section.WorldDraw(draw);

                return true;
            }
        }
        /// <summary>
        /// Lets the user pick which side a Section looks toward. The polyline itself is the jig
        /// entity, and only the look direction changes.
        /// </summary>
        private class SectionDirectionJig : EntityJig
        {
            private Section _section;
            private Point3d _currentPoint = Point3d.Origin;
            private JigPromptPointOptions _promptOptions;

            public SectionDirectionJig (Section section, JigPromptPointOptions promptOptions) : base(section.BaseEntity)
            {
                _section = section;
                // Starting at vertex 0 makes a first sample at that vertex return NoChange.
                _currentPoint = _section.BaseEntity.GetPoint3dAt (0);

                _promptOptions = promptOptions;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var res = prompts.AcquirePoint(_promptOptions);

                if (res.Status == PromptStatus.OK)
                {
                    if (_currentPoint.IsEqualTo(res.Value))
                        return SamplerStatus.NoChange;

                    _currentPoint = res.Value;
                    return SamplerStatus.OK;
                }

                return SamplerStatus.Cancel;
            }

            /// <summary>
            /// Returns true only when the point calls for a flip. The look direction is then
            /// inverted, the text moved and the data saved, so each flip toggles the direction
            /// once.
            /// </summary>
            protected override bool Update()
            {
                if (_section.NeedChangeLookDirectionForPoint(_currentPoint))
                {
                    _section.InvertLookDirection();
                    _section.ForceRepositionText();
                    _section.SaveXProp();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Previews a separate axis, either a straight line from a start point or an arc around a
        /// centre, in a dash-dot linetype. BaseEntity then builds the final MLeader with the axis
        /// label and a marker placed past the end point.
        /// </summary>
        internal class SeparateAxisJig : DrawJig
        {
            /// <summary>
            /// Prefix, suffix and next value are static, so they carry over between jigs and
            /// commands for the life of the loaded assembly.
            /// </summary>
            public static string AxisPrefix = "";
            public static string AxisSuffix = "";
            private static string _nextAxisValue = "1";
            /// <summary>
            /// Reading returns the current value and advances it, so every read uses up one label.
            /// Numbers count up: "9" gives "9" and stores "10". A single repeated letter moves to
            /// the next allowed letter with the same length: "B" stores "C" and "BB" stores "CC".
            /// On overflow the length grows: "Z" stores "AA" and "ZZ" stores "AAA". Any other
            /// string, such as "A1", is returned unchanged every time.
            /// </summary>
            public static string AxisNextValue
            {
                get
                {
                    string curLetter = _nextAxisValue;
                    int i = 0;
                    if(int.TryParse(_nextAxisValue, out i))
                    { 
                        _nextAxisValue = (i + 1).ToString();
                    }
                    else if(IsOneRepeatedChar(_nextAxisValue))
                    {
                        string newLetter = GetNextSym(_nextAxisValue[0]);
                        string res = string.Empty;
                        if (!string.IsNullOrEmpty(newLetter))
                        {
                            if (newLetter.Length == 1)
                            {
                                for (int j = 0; j < _nextAxisValue.Length; j++)
                                {
                                    res += newLetter;
                                }
                            }
                            else
                            {
                                // GetNextSym returned two characters, which marks an overflow, so
                                // the next value is one character longer than the current one and
                                // is built from the wrapped letter.
                                for (int j = 0; j < _nextAxisValue.Length + 1; j++)
                                {
                                    res += newLetter[0];
                                }
                            }
                        }
                        _nextAxisValue = res;
                    }
                    return curLetter;
                }
                set
                {
                    _nextAxisValue = value;
                }
            }
            /// <summary>
            /// Linetype id found once in the constructor and used both for the preview and for the
            /// leader line of the final MLeader.
            /// </summary>
            private ObjectId dashDotStyle;

            /// <summary>
            /// Distance from centre to start; for a radial axis this is the arc radius.
            /// </summary>
            public double GetRadius()
            {
                return _centerPoint.GetVectorTo(_startPoint).Length;
            }

            /// <summary>
            /// Builds an annotative MText leader with one leader line whose vertices run from
            /// startPoint to endPoint to markerPoint in that order. The text is placed at
            /// markerPoint, and no dogleg or landing is used.
            /// </summary>
            public static MLeader GetBaseMLeader(Point3d startPoint, Point3d endPoint, Point3d markerPoint, string content, ObjectId lineStyle, Plane pl)
            {
                var mL = new MLeader();

                mL.SetDatabaseDefaults();

                mL.Annotative = AnnotativeStates.True;
                mL.ContentType = ContentType.MTextContent;

                mL.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                mL.EnableDogleg = (false);
                mL.EnableLanding = (false);
                mL.DoglegLength = (0);
                mL.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
                mL.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);


                using (var mText = new MText())
                {
                    mText.SetDatabaseDefaults();
                    mText.Location = markerPoint;
                    mText.Contents = content;

                    mL.MText = mText;
                }

                // The plane is set before the leader and its vertices are added.
                mL.SetPlane(pl);
                int indexLeader = mL.AddLeader();
                int indexLeaderLine = mL.AddLeaderLine(indexLeader);
                mL.AddFirstVertex(indexLeaderLine, startPoint);
                mL.AddLastVertex(indexLeaderLine, endPoint);
                mL.AddLastVertex(indexLeaderLine, markerPoint);
                mL.LeaderLineTypeId = lineStyle;
                return mL;
            }

            /// <summary>
            /// Looks up the linetype "DASHDOT_axis" in the active drawing. If it is missing, it
            /// tries to load it from "Russia-GOST_Topo.lin". A failed load is swallowed and leaves
            /// ObjectId.Null.
            /// </summary>
            public static ObjectId GetDashDotStyle()
            {
                ObjectId lt = ObjectId.Null;

                Document doc =
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                Editor ed = doc.Editor;
                Database acCurDb = doc.Database;

                Transaction tr =
                    doc.TransactionManager.StartTransaction();

                using (tr)
                {
                    LinetypeTable acLineTypTbl;
                    acLineTypTbl = tr.GetObject(acCurDb.LinetypeTableId,
                                                           OpenMode.ForRead) as LinetypeTable;

                    string strLineType;
                    strLineType = "Russia-GOST_Topo.lin";

                    string dontLinePattern;
                    dontLinePattern = "DASHDOT_axis";

                    if (acLineTypTbl.Has(dontLinePattern))
                    {
                        lt = acLineTypTbl[dontLinePattern];
                    }

                    // Commit is reached only when the load made the name appear; otherwise the
                    // transaction is disposed without a commit after the read-only lookup.
                    if (lt.IsNull)
                    {
                        try
                        {
                            acCurDb.LoadLineTypeFile(dontLinePattern, strLineType);
                            if (acLineTypTbl.Has(dontLinePattern))
                            {
                                lt = acLineTypTbl[dontLinePattern];
                                // Обновляем запись таблицы
                                tr.Commit();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }


                    return lt;
                }
            }

            /// <summary>
            /// For a straight axis mainPoint is the start point. For a radial axis it is the
            /// centre, and the start point is picked later at Step 0.
            /// </summary>
            public SeparateAxisJig(Point3d mainPoint, ISeparateAxisStyle style, double scale, Plane plane, bool radial)
            {
                if (!radial)
                {
                    _startPoint = mainPoint;
                }
                else
                {
                    _centerPoint = mainPoint;
                }
                _style = style;
                _scale = scale;
                _plane = plane;
                _isRadial = radial;

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                Database acCurDb = doc.Database;

                dashDotStyle = GetDashDotStyle();
            }

            /// <summary>
            /// Places the marker centre beyond the end point along the start-to-end direction, by
            /// marker offset plus marker radius. For example, start (0,0,0), end (10,0,0), offset 2
            /// and radius 3 give (15,0,0).
            /// </summary>
            public Point3d GetMarkerPoint()
            {
                var norm = _startPoint.GetVectorTo(_endPoint).GetNormal();
                return this._endPoint + (this._style.MarkerOffset + this._style.MarkerRadius) * norm;
            }

            /// <summary>
            /// Steps one letter forward within a-z, A-Z, а-я or А-Я. The last letter of each range
            /// wraps to the first and sets overflow, for example 'z' gives 'a'. Characters outside
            /// these ranges come back unchanged.
            /// </summary>
            private static char _getNextSym(char symbol, out bool overflow) 
            {
                overflow = false;
                int a = (int)'a', z = (int)'z', 
                    А = (int)'а', Я = (int)'я', 
                    s_a = (int)'A', s_z = (int)'Z', 
                    S_А = (int)'А', S_Я = (int)'Я';

                int next = (int)symbol;
                if ((next >= А && next < Я) || 
                    (next >= S_А && next < S_Я)||
                    (next >= a && next < z) ||
                    (next >= s_a && next < s_z))
                {
                    next++;
                }
                else if(next == Я)
                {
                    overflow = true;
                    return (char)А;
                }
                else if(next == S_Я)
                {
                    overflow = true;
                    return (char)S_А;
                }
                else if(next == z)
                {
                    overflow = true;
                    return (char)a;
                }
                else if(next == s_z)
                {
                    overflow = true;
                    return (char)s_a;
                }
                return (char) next;
            }

            /// <summary>
            /// Letters never used as axis labels; GetNextSym skips them and IsStringAcceptable
            /// rejects them.
            /// </summary>
            private const string NotAcceptAxisSymbols = "ЁЗЙОХЦЧЩЪЫЬёзйохцчщъыь";
            /// <summary>
            /// Advances a letter, repeating until the result is not in NotAcceptAxisSymbols. It
            /// returns the letter once, or twice when the step wrapped ('Z' gives "AA"). A
            /// non-letter such as '#' skips the loop and returns "#", so "##" never advances.
            /// </summary>
            private static string GetNextSym (char symbol)
            {
                int a = (int)'a', z = (int)'z', 
                    А = (int)'а', Я = (int)'я', 
                    s_a = (int)'A', s_z = (int)'Z', 
                    S_А = (int)'А', S_Я = (int)'Я';
                int next = (int)symbol;
                char res = (char)next;
                bool overflow = false;
                if ((next >= А && next <= Я) ||
                    (next >= S_А && next <= S_Я) ||
                    (next >= a && next <= z) ||
                    (next >= s_a && next <= s_z))
                {
                    do
                    {
                        res = _getNextSym(res, out overflow);
                    } while (NotAcceptAxisSymbols.Contains(res.ToString()));
                }
                if (!overflow)
                {
                    return res.ToString();
                }
                return res + res.ToString();
            }

            /// <summary>
            /// Accepts an empty string, any integer text, or a single letter repeated that is in
            /// one of the four ranges and not forbidden. Null is rejected. For example, "12", ""
            /// and "CC" pass, while "AB", "A1" and " " fail.
            /// </summary>
            public static bool IsStringAcceptable(string s)
            {
                if (s == null)
                {
                    return false;
                }
                int i = 0;
                if (!string.IsNullOrEmpty(s) && !int.TryParse(s, out i))
                {
                    if (IsOneRepeatedChar(s))
                    {
                        int a = (int)'a', z = (int)'z', 
                            А = (int)'а', Я = (int)'я', 
                            s_a = (int)'A', s_z = (int)'Z', 
                            S_А = (int)'А', S_Я = (int)'Я';
                        int next = s[0];
                        if ((next >= А && next <= Я) ||
                            (next >= S_А && next <= S_Я) ||
                            (next >= a && next <= z) ||
                            (next >= s_a && next <= s_z))
                        {
                            if (NotAcceptAxisSymbols.Contains(((char)next).ToString()))
                            {
                                return false;
                            }
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// True when every character equals the first; an empty or null string counts as false.
            /// </summary>
            private static bool IsOneRepeatedChar(string s)
            {
                if (string.IsNullOrEmpty(s))
                {
                    return false;
                }
                foreach (char t in s)
                {
                    if (t != s[0])
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Each read builds a new MLeader and uses up one AxisNextValue. For a radial axis it
            /// also moves _endPoint, so reading it changes the jig's state.
            /// </summary>
            public Entity BaseEntity
            {
                get
                {
                    // For a radial axis the end point is pulled onto the circle through the start
                    // point, keeping its direction from the centre, before the marker is placed
                    // beyond it.
                    if (_isRadial)
                    {
                        var a = _centerPoint.GetVectorTo(_startPoint);
                        var d = _centerPoint.GetVectorTo(_endPoint).GetNormal() * a.Length;
                        _endPoint = _centerPoint + d;
                    }
                    var markerPoint = this.GetMarkerPoint();
                    // The label has three paragraphs separated by the MText \P break: prefix,
                    // value and suffix. Empty prefix and suffix with value "1" give "\P1\P".
                    return GetBaseMLeader(_startPoint, _endPoint, markerPoint, AxisPrefix + "\\P" + AxisNextValue + "\\P" + AxisSuffix, dashDotStyle, _plane);
                }
            }

            /// <summary>
            /// Wraps the given entity and applies the scale passed to the constructor.
            /// </summary>
            public SeparateAxis GetSeparateAxis(Entity baseEntity)
            {
                var separateAxis = new SeparateAxis(baseEntity);
                separateAxis.OverallScale = this._scale;
                return separateAxis;
            }

            /// <summary>
            /// tan(angle/4) is the polyline bulge for an arc with this included angle; for example,
            /// π/2 gives about 0.414. _totalAngle is set only by WorldDraw for a radial axis past
            /// Step 0, and is 0 until then.
            /// </summary>
            public double GetBulge()
            {
                return Math.Tan(_totalAngle * 0.25);
            }

            protected override bool WorldDraw(WorldDraw draw)
            {
                // The previous linetype trait is restored at the end so that geometry drawn
                // afterwards is not dash-dot.
                var prevLTId = draw.SubEntityTraits.LineType;

                draw.SubEntityTraits.LineType = dashDotStyle;

                // A straight axis is drawn as a line. A radial axis draws nothing at Step 0
                // because only the start point exists then; after that it draws an arc.
                if (!_isRadial)
                {
                    var l = new Line(this._startPoint, this._endPoint);
                    l.WorldDraw(draw);
                    l.Dispose();
                }
                else if (Step != 0)
                {
                    // Both angles are measured in the plane, so the arc runs counterclockwise
                    // about the plane normal from the start angle to the end angle, with radius
                    // equal to the centre-to-start distance.
                    var startAngle = this._centerPoint.GetVectorTo(this._startPoint).AngleOnPlane(this._plane);
                    var endAngle = this._centerPoint.GetVectorTo(this._endPoint).AngleOnPlane(this._plane);

                    var arc = new Arc(_centerPoint, this._plane.Normal,
                                      this._centerPoint.GetVectorTo(this._startPoint).Length,
                                      startAngle, endAngle);
                    _totalAngle = arc.TotalAngle;
                    arc.WorldDraw(draw);
                    arc.Dispose();
                }

                draw.SubEntityTraits.LineType = prevLTId;

                return true;
            }

            public int Step
            {
                get { return _step; }
                set { _step = value; }
            }

            private Point3d _startPoint;
            private Point3d _endPoint;
            private Point3d _centerPoint;
            private ISeparateAxisStyle _style;
            private double _scale;
            private Plane _plane;
            private bool _isRadial;
            /// <summary>
            /// Included angle of the last arc drawn, read by GetBulge.
            /// </summary>
            double _totalAngle;
            private int _step = 0;

            /// <summary>
            /// The rubber band starts at the start point for a straight axis and at the centre for
            /// a radial one. At Step 0 of a radial axis the sample sets the start point; in every
            /// other case it sets the end point.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var options = new JigPromptPointOptions();
                options.UserInputControls = UserInputControls.Accept3dCoordinates;
                if (!_isRadial)
                    options.BasePoint = _startPoint;
                else
                    options.BasePoint = _centerPoint;
                options.UseBasePoint = true;
                if (!_isRadial)
                    options.Message = Properties.Resources.EnterSecondPoint;
                else if (Step == 0)
                    options.Message = Properties.Resources.EnterStartPoint;
                else
                    options.Message = Properties.Resources.EnterSecondPoint;
                var res = prompts.AcquirePoint(options);

                // The point is stored before the status is checked, and an unmoved point returns
                // NoChange before Cancel is considered.
                if (!_isRadial)
                {
                    var previousEndPoint = _endPoint;
                    _endPoint = res.Value;
                    if (previousEndPoint.IsEqualTo(_endPoint))
                        return SamplerStatus.NoChange;
                }
                else if (Step == 0)
                {
                    var previousStartPoint = _startPoint;
                    _startPoint = res.Value;
                    if (previousStartPoint.IsEqualTo(_startPoint))
                        return SamplerStatus.NoChange;
                }
                else
                {
                    var previousEndPoint = _endPoint;
                    _endPoint = res.Value;
                    if (previousEndPoint.IsEqualTo(_endPoint))
                        return SamplerStatus.NoChange;
                }

                if (res.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;

                return SamplerStatus.OK;

            }

        }
        /// <summary>
        /// Sizes a Specifications block by dragging its opposite corner from its Location. Sampler
        /// writes width and height, and WorldDraw outlines the rectangle in red.
        /// </summary>
        private class SpecificationsJig : DrawJig
        {
            private Point3d _currentPoint;
            private Point3d _candidatePoint;
            private Specifications _specText;

            public SpecificationsJig(Specifications specText)
            {
                _specText = specText;
                // Starting at Location makes a first sample at that point return NoChange.
                _candidatePoint = specText.BaseEntity.Location;

                _currentPoint = specText.BaseEntity.Location;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var options = new JigPromptPointOptions();

                options.UserInputControls =
                    UserInputControls.Accept3dCoordinates |
                    UserInputControls.NoZeroResponseAccepted;

                options.UseBasePoint = true;
                options.BasePoint = _specText.BaseEntity.Location;

                options.Message = Properties.Resources.SpecifySpecificationsSize;

                var res = prompts.AcquirePoint(options);

                if (res.Value.IsEqualTo(_candidatePoint))
                {
                    return SamplerStatus.NoChange;
                }
                if (res.Status == PromptStatus.OK)
                {

                    _candidatePoint = res.Value;
                    _currentPoint = _candidatePoint;

                    // Width and height are the X and Y offsets from Location, taken as they are. A
                    // cursor at (30,20) with Location (0,0) gives Width 30 and Height 20.
                    var v = _currentPoint - _specText.BaseEntity.Location;

                    _specText.BaseEntity.Width = v.X;
                    _specText.BaseEntity.Height = v.Y;

                    return SamplerStatus.OK;
                }
                else
                {
                    return SamplerStatus.Cancel;
                }
            }

            /// <summary>
            /// Draws an unfilled polygon along the world X and Y axes. With the offset (30,20) from
            /// (0,0) the corners are (0,0), (30,0), (30,20) and (0,20).
            /// </summary>
            protected override bool WorldDraw(WorldDraw wd)
            {
                var v = _currentPoint - _specText.BaseEntity.Location;

                var points = new Point3dCollection();
                points.Add(_specText.BaseEntity.Location);
                points.Add(_specText.BaseEntity.Location + v.X * Vector3d.XAxis);
                points.Add(_specText.BaseEntity.Location + v.X * Vector3d.XAxis + v.Y * Vector3d.YAxis);
                points.Add(_specText.BaseEntity.Location + v.Y * Vector3d.YAxis);

                wd.SubEntityTraits.FillType = FillType.FillNever;
                wd.SubEntityTraits.TrueColor = new EntityColor(255, 0, 0);

                wd.Geometry.Polygon(points);

                return true;
            }
        }
        private partial class StageLeaderJig : EntityJig
        {
            /// <summary>
            /// _lastLLIndex starts at -1, which lies outside any valid leader line index, and the
            /// arrow type defaults to ViewType1.
            /// </summary>
            public StageLeaderJig(MLeader ml) : base(ml)
            {
                _lastLLIndex = -1;
                _arrowType = ArrowHeadType.ViewType1;
            }

            /// <summary>
            /// Each call creates a new StageLeader wrapper around the jig's entity.
            /// </summary>
            public StageLeader GetEntity()
            {
                return new StageLeader(Entity);
            }

            private bool _pointsReady = false;
            private Point3d _lastPoint = Point3d.Origin;
            private JigPromptPointOptions _promptOptions;
            private int _lastLLIndex;
            private ArrowHeadType _arrowType;

            public Point3d LastPoint
            {
                get { return _lastPoint; }
                set { _lastPoint = value; }
            }
        }

        #endregion
    }
}
