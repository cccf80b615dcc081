/*
 * Holds static state for the plugin's commands and several interactive helpers for placing drawing
 * annotations. EditEntityStyle can select a newly made object so the styles palette shows it, and
 * can then wait for a point. AreaMarkJig and BoundingFormJig build a polyline one vertex at a
 * time. Their last vertex is a moving vertex that each sample repositions, and its bulge is
 * measured from the vertex before it. AssocJig asks for a leader and a snap point and records
 * which leader line was picked. BreakingJig keeps the points and options of a break symbol and
 * builds a masking wipeout and a Breaking entity from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Telrarex.Common;
using Telrarex.Entities;
using Telrarex.Helpers;
using Telrarex.Styles;
using Telrarex.UI;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Telrarex.Properties;
using Telrarex.Controls;
using AdWindows = Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Reflection;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        /// <summary>
        /// Static fields like this one belong to the loaded assembly, so every document and every
        /// command run shares them. This one stays null until something assigns it.
        /// </summary>
        private static AboutForm _aboutForm = null;

        // коды для вставки сварного шва на аксонометрии
        private static DeadJointSymbolFields[] _cachedWeldingFields = new DeadJointSymbolFields[6];

        // коды для вставки соединителей на аксонометрии
        private static ArrowHeadType[] _cachedArrowHeadType = new ArrowHeadType[] { ArrowHeadType.HalfArrow, ArrowHeadType.HalfArrow, ArrowHeadType.HalfArrow, ArrowHeadType.HalfArrow, ArrowHeadType.HalfArrow, ArrowHeadType.HalfArrow };

        private static OptionsForm _optionsForm = null;

        private static PaletteSet _PS = null;

        private static String AppName = "Autodesk SPDS Extension";

        private static List<string> _defaultStageLeaderTexts = null;

        private static StylesForm _stylesForm = null;

        /// <summary>
        /// Returns OK unless the point prompt runs and ends with another status. Callers can use
        /// that status to decide whether to keep inserting. Nothing happens unless the
        /// new-style-editing option is on, the styles palette is visible and objId is not null.
        /// </summary>
        public static PromptStatus EditEntityStyle(Document doc, ObjectId objId, bool isCyclicInsert = true)
        {
            PromptStatus returnStatus = PromptStatus.OK;
            if (UserOptions.Instance.UseNewEntityStyleEditing && StyleSelector.IsStylesPaletteVisible)
            {
                if (objId != ObjectId.Null)
                {
                    StyleSelector.IsCreateMode = true;

                    Editor ed = doc.Editor;
                    // The object becomes the implied (pickfirst) selection so the styles palette
                    // works on it while IsCreateMode is true.
                    ed.SetImpliedSelection(new ObjectId[] { objId });
                    
                    if (UserOptions.Instance.UseNewEntityStyleEditingWithPoint)
                    {
                        // The prompt text tells the user whether picking a point continues a
                        // cyclic insert or finishes it.
                        string message = ((isCyclicInsert) ? Telrarex.Properties.Resources.S_EditEntityStyleAndContinue : Telrarex.Properties.Resources.S_EditEntityStyleAndFinish);
                        // With AllowNone set, pressing Enter ends the prompt with
                        // PromptStatus.None instead of asking again, and that status is what the
                        // method returns.
                        PromptPointOptions options = new PromptPointOptions(message) { AllowNone = true };
                        PromptPointResult res = ed.GetPoint(options);
                        returnStatus = res.Status;
                        // The styles selection is cleared only on the point-prompt path. Without
                        // that option, the implied selection stays in place.
                        StyleSelector.ClearStylesSelection(doc);
                    }

                    // Create mode is switched off on every path that switched it on.
                    StyleSelector.IsCreateMode = false;
                }

            }
            return returnStatus;
        }

        /// <summary>
        /// The jig's behaviour depends on Step. Step 0 drags the next vertex of m_pline, step 1
        /// drags the area mark's contents position, and step 99 asks for a point to start a further
        /// contour. Contours started that way are kept in l_Plines.
        /// </summary>
        private class AreaMarkJig : DrawJig
        {
            Point3d m_currentPoint;
            Point3d m_candidatePoint;
            Double m_lastBulge;
            AreaMark m_areaMark;
            public Polyline m_pline;
            List<Polyline> l_Plines;

            public Boolean IsArc { get; set; }

            int _step;
            public int Step
            {
                get { return _step; }
                set { _step = value; }
            }

            public AreaMarkJig(Point3d start, Polyline pline, AreaMark areaMark)
            {
                m_pline = pline;
                m_areaMark = areaMark;
                m_currentPoint = start;
                m_lastBulge = 0;
                l_Plines = new List<Polyline>();

                // Two vertices are added at the start point. Vertex 0 is fixed, and vertex 1 is
                // the moving vertex that SetLastVertex repositions on each sample.
                AddLastVertex();
                AddLastVertex();
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                if (Step == 0)
                {
                    var opts = new JigPromptPointOptions
                    {
                        UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.DoNotEchoCancelForCtrlC | UserInputControls.NullResponseAccepted
                    };

                    opts.Message = Telrarex.Properties.Resources.SpecifyNextPoint;
                    var point = prompts.AcquirePoint(opts);

                    // The equality test comes before the status test. An unchanged cursor returns
                    // NoChange, and the drag is not redrawn.
                    if (point.Value.IsEqualTo(m_candidatePoint))
                        return SamplerStatus.NoChange;

                    if (point.Status == PromptStatus.OK)
                    {
                        m_candidatePoint = point.Value;
                        // The bulge runs from the second-to-last vertex, the last fixed one, to
                        // the candidate point. IsArc chooses between an arc and a straight
                        // segment. A NaN result leaves the vertex and bulge as they were, but the
                        // sample still returns OK.
                        var bulge = PolylineHelper.GetBulgeToPoint(m_pline, m_pline.NumberOfVertices - 2, m_candidatePoint, IsArc);
                        if (!Double.IsNaN(bulge))
                        {
                            m_lastBulge = bulge;
                            m_currentPoint = m_candidatePoint;
                            SetLastVertex();
                        }
                        return SamplerStatus.OK;
                    }
                }

                if (Step == 1)
                {
                    var opts = new JigPromptPointOptions
                    {
                        UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.DoNotEchoCancelForCtrlC | UserInputControls.NullResponseAccepted
                    };

                    opts.Message = Telrarex.Properties.Resources.SpecifyAreaMarkInsertionPoint;
                    var point = prompts.AcquirePoint(opts);
                    // The position is assigned from the sampled value before the status check, and
                    // again when the status is OK.
                    m_areaMark.ContentsPosition = point.Value;

                    if (point.Value.IsEqualTo(m_candidatePoint))
                        return SamplerStatus.NoChange;

                    m_candidatePoint = point.Value;

                    if (point.Status == PromptStatus.OK)
                    {
                        m_areaMark.ContentsPosition = point.Value;
                    }

                    // In step 1 a non-OK status, Enter included, still returns OK. In step 0, by
                    // contrast, it falls through to Cancel.
                    return SamplerStatus.OK;
                }

                if (Step == 99)
                {
                    var opts = new JigPromptPointOptions
                    {
                        UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.DoNotEchoCancelForCtrlC
                    };

                    opts.Message = Telrarex.Properties.Resources.SpecifyNextPoint;
                    var point = prompts.AcquirePoint(opts);

                    if (point.Value.IsEqualTo(m_candidatePoint))
                        return SamplerStatus.NoChange;

                    if (point.Status == PromptStatus.OK)
                    {
                        // The finished contour is pushed onto l_Plines and a new empty Polyline
                        // takes its place. If the following editor prompt fails, the pushed
                        // contour is popped back into m_pline and the drag is cancelled.
                        l_Plines.Add(m_pline);
                        m_pline = new Polyline();
                        Document doc = Application.DocumentManager.MdiActiveDocument;
                        Editor ed = doc.Editor;
                        PromptPointOptions ppo = new PromptPointOptions("Spec second contour");
                        PromptPointResult prr = ed.GetPoint(ppo);
                        if (prr.Status != PromptStatus.OK)
                        {
                            m_pline = l_Plines[l_Plines.Count - 1];
                            l_Plines.RemoveAt(l_Plines.Count - 1);
                            return SamplerStatus.Cancel;
                        }
                        // The picked point becomes the current point of the new contour. The
                        // sample returns NoChange, so the jig itself does not redraw for it.
                        m_currentPoint = new Point3d(prr.Value.X, prr.Value.Y, prr.Value.Z);
                        var bulge = PolylineHelper.GetBulgeToPoint(m_pline, m_pline.NumberOfVertices - 2, m_currentPoint, IsArc);
                        m_lastBulge = bulge;

                        return SamplerStatus.NoChange;
                    }
                }
                // Reached for any Step other than 0, 1 and 99, and whenever the step 0 or step 99
                // prompt ends with a status other than OK, Enter included. All of these end the
                // drag with Cancel.
                return SamplerStatus.Cancel;

            }

            /// <summary>
            /// The bulge is stored on the current last vertex, which controls the segment that
            /// starts there. The new vertex is then appended with zero bulge and zero widths. On an
            /// empty polyline no bulge is set. The point goes through PolylineHelper.Convert3dPoint
            /// because AddVertexAt takes a 2D point.
            /// </summary>
            private void AddBulgeVertex(Point3d point, Double bulge)
            {
                var pline = m_pline;
                if (pline.NumberOfVertices > 0)
                {
                    pline.SetBulgeAt(pline.NumberOfVertices - 1, bulge);
                }

                var pt = PolylineHelper.Convert3dPoint(pline, point);
                pline.AddVertexAt(pline.NumberOfVertices, pt, 0.0, 0.0, 0.0);
            }

            /// <summary>
            /// Example: there are two vertices and the last one sits at P with m_lastBulge b.
            /// Calling this sets bulge b on vertex 1 and appends vertex 2, also at P. The next
            /// sample then moves vertex 2 and rewrites the bulge on vertex 1.
            /// </summary>
            public void AddLastVertex()
            {
                AddBulgeVertex(m_currentPoint, m_lastBulge);
            }

            /// <summary>
            /// The bulge is stored on vertex n-2, because that vertex starts the segment into the
            /// moving vertex. The moving vertex n-1 is moved afterwards. The guard makes sure index
            /// n-2 exists.
            /// </summary>
            private void SetLastVertex()
            {
                var pline = m_pline;
                if (pline.NumberOfVertices > 1)
                {
                    pline.SetBulgeAt(pline.NumberOfVertices - 2, m_lastBulge);
                }

                var pt = PolylineHelper.Convert3dPoint(pline, m_currentPoint);
                pline.SetPointAt(pline.NumberOfVertices - 1, pt);
            }

            /// <summary>
            /// Expects at least one vertex, since the index used is n-1.
            /// </summary>
            public void RemoveLastVertex()
            {
                var pline = m_pline;
                pline.RemoveVertexAt(pline.NumberOfVertices - 1);
            }

            /// <summary>
            /// In a closed polyline, the bulge of the last vertex controls the closing segment back
            /// to vertex 0. That is why the bulge is measured from the last vertex to StartPoint
            /// and stored there.
            /// </summary>
            public void ClosePolyline()
            {
                var pline = m_pline;
                pline.Closed = true;
                m_lastBulge = PolylineHelper.GetBulgeToPoint(m_pline, m_pline.NumberOfVertices - 1, m_pline.StartPoint, IsArc);
                pline.SetBulgeAt(pline.NumberOfVertices - 1, m_lastBulge);
            }

            /// <summary>
            /// Draws only the polyline in step 0 and only the area mark in step 1. Other steps draw
            /// nothing but still return true.
            /// </summary>
            protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
            {
                if (Step == 0)
                {
                    m_pline.WorldDraw(draw);
                }

                if (Step == 1)
                {
                    m_areaMark.WorldDraw(draw);
                }

                return true;
            }

        }

        /// <summary>
        /// Not a jig subclass. Drag runs two ordinary editor prompts, and the results are read
        /// afterwards through LeaderId, LeaderIndex, PointRef and SnapObjectType.
        /// </summary>
        private class AssocJig
        {
            private PointRef m_pointRef;
            private ObjectId m_leaderId = ObjectId.Null;
            private int m_leaderIndex;

            public ObjectId LeaderId
            {
                get { return m_leaderId; }
            }

            public int LeaderIndex
            {
                get { return m_leaderIndex; }
            }

            public PointRef PointRef
            {
                get { return m_pointRef; }
            }

            /// <summary>
            /// Stays null until Drag has stored a point reference. After that it is the type of the
            /// root object of that reference's path.
            /// </summary>
            internal Type SnapObjectType
            {
                get
                {
                    if (m_pointRef == null)
                        return null;
                    return SnapManager.GetObjType(SnapManager.GetRootId(m_pointRef.Path));
                }
            }

            /// <summary>
            /// A null id gives typeof(object), which fails the leader test in Drag, so the user is
            /// asked again. The OpenCloseTransaction does not need a top transaction and is
            /// disposed before returning.
            /// </summary>
            internal Type GetObjectType(ObjectId id)
            {
                if (id.IsNull)
                    return typeof(System.Object);
                using (OpenCloseTransaction trans = new OpenCloseTransaction())
                {
                    var obj = trans.GetObject(id, OpenMode.ForRead);
                    return obj.GetType();
                }

            }

            public Boolean Drag()
            {
                // The results are cleared first, so a cancelled Drag leaves no values from an
                // earlier run.
                m_pointRef = null;
                m_leaderIndex = 0;
                m_leaderId = ObjectId.Null;

                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                PromptSelectionOptions opt = new PromptSelectionOptions();
                // SingleOnly ends the selection after one pick, so ss[0] is the object that was
                // picked.
                opt.SingleOnly = true;
                opt.MessageForAdding = Telrarex.Properties.Resources.SelectLeader;

                SelectedObject selObj;
                while (true)
                {
                    PromptSelectionResult ssetSel = ed.GetSelection(opt);
                    if (ssetSel.Status != PromptStatus.OK)
                        return false;
                    var ss = ssetSel.Value;

                    selObj = ss[0];
                    Type objType = GetObjectType(selObj.ObjectId);

                    // IsAssignableFrom also accepts subclasses of MLeader and Leader. Any other
                    // type prints a message and repeats the prompt.
                    if (typeof(MLeader).IsAssignableFrom(objType) || typeof(Leader).IsAssignableFrom(objType))
                        break;

                    ed.WriteMessage(Telrarex.Properties.Resources.ObjectIsNotLeader);
                }

                // Markers strictly between 5000 and 6000 map to marker % 5000 - 1. For example,
                // 5003 gives index 2 and 5001 gives 0. Any other marker gives index 0.
                int marker = (int)selObj.GraphicsSystemMarkerPtr;
                if (marker > 5000 && marker < 6000)
                {
                    m_leaderIndex = ((marker % 5000) - 1);
                }
                else
                    m_leaderIndex = 0;
                m_leaderId = selObj.ObjectId;

                // The status of this prompt is not examined. Once a leader has been chosen, Drag
                // returns true with whatever SnapManager.PointRef holds afterwards.
                PromptPointResult res = ed.GetPoint(Telrarex.Properties.Resources.SelectSnapPoint);
                m_pointRef = SnapManager.PointRef;

                return true;
            }
        }

        /// <summary>
        /// Edits boundingForm.BaseEntity in place. The constructor appends two vertices at the
        /// start point, and each sample moves the last one. WorldDraw draws the whole bounding
        /// form, not only its outline.
        /// </summary>
        private class BoundingFormJig : DrawJig
        {
            Point3d m_currentPoint;
            Point3d m_candidatePoint;
            Double m_lastBulge;
            BoundingForm boundingForm;
            public bool IsArc { get; set; }

            MLeaderLine m_line;
            Section _section;

            public BoundingFormJig(Point3d start, BoundingForm bForm)
            {
                boundingForm = bForm;
                m_currentPoint = start;
                m_lastBulge = 0;

                AddLastVertex();
                AddLastVertex();
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                var opts = new JigPromptPointOptions
                {
                    UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.DoNotEchoCancelForCtrlC | UserInputControls.NullResponseAccepted
                };
                // для предварительного подбора расстояния
                opts.UseBasePoint = boundingForm.BaseEntity.NumberOfVertices >= 2;
                // The base point is vertex n-2, the last fixed vertex. The rubber-band line is
                // drawn from there to the cursor.
                opts.BasePoint = boundingForm.BaseEntity.GetPoint3dAt(boundingForm.BaseEntity.NumberOfVertices - 2);
                opts.Message = Telrarex.Properties.Resources.SpecifyNextPoint;
                var point = prompts.AcquirePoint(opts);
                var bulge = PolylineHelper.GetBulgeToPoint(boundingForm.BaseEntity, boundingForm.BaseEntity.NumberOfVertices - 2, m_candidatePoint, true);

                if (point.Value.IsEqualTo(m_candidatePoint))
                    return SamplerStatus.NoChange;

                if (point.Status == PromptStatus.OK)
                {
                    m_candidatePoint = point.Value;
                    // The new segment's bulge runs from vertex n-2 to the candidate point, with
                    // IsArc choosing arc or line. A NaN result keeps the previous vertex and
                    // bulge.
                    var bulgewwwwww = PolylineHelper.GetBulgeToPoint(boundingForm.BaseEntity, boundingForm.BaseEntity.NumberOfVertices - 2, m_candidatePoint, IsArc);
                    if (!Double.IsNaN(bulgewwwwww))
                    {
                        m_lastBulge = bulgewwwwww;
                        m_currentPoint = m_candidatePoint;
                        SetLastVertex();
                    }
                    return SamplerStatus.OK;

                }

                else
                {
                    // Only an X difference of exactly zero between the polyline's end point and
                    // m_currentPoint returns OK. For example, an end point of (10,5,0) and a
                    // current point of (10,7,0) return OK. Any other difference cancels the drag.
                    var offset = boundingForm.BaseEntity.EndPoint - m_currentPoint;
                    if (offset.X == 0.0)
                        return SamplerStatus.OK;
                    return SamplerStatus.Cancel;
                }
            }

            /// <summary>
            /// Same as the area-mark version: the bulge goes on the current last vertex, and the
            /// new vertex is appended with zero bulge and zero widths.
            /// </summary>
            private void AddBulgeVertex(Point3d point, double bulge)
            {
                var pline = boundingForm.BaseEntity;
                if (pline.NumberOfVertices > 0)
                {
                    pline.SetBulgeAt(pline.NumberOfVertices - 1, bulge);
                }
                var pt = PolylineHelper.Convert3dPoint(pline, point);
                pline.AddVertexAt(pline.NumberOfVertices, pt, 0.0, 0.0, 0.0);
            }

            public void AddLastVertex()
            {
                AddBulgeVertex(m_currentPoint, m_lastBulge);
            }

            private void SetLastVertex()
            {
                var pline = boundingForm.BaseEntity;
                // Note with setting point at we need to be before setting bulge
                // so we have to apply bulge of the *previous* vertex
                if (pline.NumberOfVertices > 0)
                {
                    pline.SetBulgeAt(pline.NumberOfVertices - 2, m_lastBulge);
                }
                var pt = PolylineHelper.Convert3dPoint(pline, m_currentPoint);
                pline.SetPointAt(pline.NumberOfVertices - 1, pt);
            }

            /// <summary>
            /// Expects at least one vertex in BaseEntity.
            /// </summary>
            public void RemoveLastVertex()
            {
                var pline = boundingForm.BaseEntity;
                pline.RemoveVertexAt(pline.NumberOfVertices - 1);
            }

            public void ChangeDirVertex()
            {
            }


            /// <summary>
            /// The closing segment's bulge is measured from the last vertex back to StartPoint and
            /// stored on the last vertex, which controls that segment once Closed is true.
            /// </summary>
            public void ClosePolyline()
            {
                var pline = boundingForm.BaseEntity;
                pline.Closed = true;
                m_lastBulge = PolylineHelper.GetBulgeToPoint(boundingForm.BaseEntity, boundingForm.BaseEntity.NumberOfVertices - 1, boundingForm.BaseEntity.StartPoint, IsArc);
                pline.SetBulgeAt(pline.NumberOfVertices - 1, m_lastBulge);
            }

            /// <summary>
            /// Each sample redraws the whole bounding form using its current BaseEntity.
            /// </summary>
            protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
            {
                boundingForm.WorldDraw(draw);
                return true;
            }
        }

        private partial class BreakingJig : DrawJig
        {
            private int _step;
            private Point3d _insPnt;
            private Point3d _secPnt;
            private Point3d _skewPnt;
            private BreakingType _type;
            private BreakingLines _lines;
            private BreakingMaskingType _maskingType;
            private double _scale;
            private Plane _plane;

            public int Step
            {
                get { return _step; }
                set { _step = value; }
            }

            /// <summary>
            /// The jig starts at step 0. _secPnt and _skewPnt keep the default Point3d, the origin,
            /// until they are assigned.
            /// </summary>
            public BreakingJig(Point3d insertionPoint, BreakingType type, BreakingLines lines, BreakingMaskingType maskingType, double scale, Plane plane)
            {
                _step = 0;
                _insPnt = insertionPoint;
                _type = type;
                _lines = lines;
                _maskingType = maskingType;
                _scale = scale;
                _plane = plane;
            }

            /// <summary>
            /// A new Wipeout is built on every read. All points are converted into _plane's 2D
            /// coordinates. The local secPnt holds the insertion point and firstPnt holds _secPnt.
            /// </summary>
            public Entity BaseEntity
            {
                get
                {
                    Autodesk.AutoCAD.DatabaseServices.Wipeout wo = new Autodesk.AutoCAD.DatabaseServices.Wipeout();
                    Point2dCollection pntsColl = new Point2dCollection(5);
                    Point2d secPnt = _insPnt.Convert2d(_plane);
                    Point2d firstPnt = _secPnt.Convert2d(_plane);
                    Point2d _skewPnt2d = _skewPnt.Convert2d(_plane);
                    // Outer masking ignores _skewPnt and builds an axis-aligned rectangle with the
                    // insertion point and _secPnt at opposite corners. Example: insertion (0,0)
                    // and second point (10,4) give first (0,4), skew (10,4) and third
                    // (10,4)+(0,-4) = (10,0).
                    if (_maskingType.Equals(BreakingMaskingType.Outer))
                    {
                        _skewPnt2d = _secPnt.Convert2d(_plane);
                        firstPnt = new Point2d(secPnt.X, _skewPnt2d.Y);
                    }
                    // The fourth corner completes a parallelogram. It is the skew point moved by
                    // the vector from firstPnt to the insertion point.
                    Point2d thirdPnt = _skewPnt2d + firstPnt.GetVectorTo(secPnt);

                    // The outline is insertion, first, skew, third and back to insertion. The
                    // repeated first point closes the boundary that SetFrom receives.
                    pntsColl.Add(secPnt);
                    pntsColl.Add(firstPnt);
                    pntsColl.Add(_skewPnt2d);
                    pntsColl.Add(thirdPnt);
                    pntsColl.Add(secPnt);

                    wo.SetFrom(pntsColl, _plane.Normal);
                    return wo;
                }
            }

            /// <summary>
            /// The options and scale are copied onto a new Breaking. OutPoint lies 20 * _scale
            /// beyond FirstPoint, in the direction from Skew to FirstPoint. For example, a scale of
            /// 2 places it 40 units past FirstPoint.
            /// </summary>
            public Breaking GetBreakingEntity(Entity baseEntity)
            {
                Breaking brk = new Breaking(baseEntity);
                brk.Type = _type;
                brk.Lines = _lines;
                brk.MaskingType = _maskingType;
                brk.OutPoint = brk.FirstPoint + brk.Skew.GetVectorTo(brk.FirstPoint).GetNormal() * 20 * _scale;
                brk.OverallScale = _scale;
                return brk;
            }


            /// <summary>
            /// Returns the default style registered for Breaking. Because of the as cast, the
            /// result is null if that style does not implement IBreakingStyle.
            /// </summary>
            private IBreakingStyle GetStyle()
            {
                return StyleManager.GetDefaultStyle(typeof(Breaking)) as IBreakingStyle;
            }
        }
    }
}
