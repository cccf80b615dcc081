/*
 * Builds multileader-based annotations interactively, with one drag helper (jig) for each kind of
 * mark. In each jig, Sampler reads a point from the cursor and returns NoChange when the point has
 * not moved. Update (or WorldDraw for LevelMarkJig) then reshapes the leader and writes the mark's
 * extra data back with SaveXProp. Most jigs are staged: a step, stage or leader-line index decides
 * which point is being picked and which vertex it moves, so the step must be set before each drag.
 * LineConstructionMarkJig runs its own drags in Construct, then appends the leader to the current
 * space and opens the text editor.
 */
namespace Telrarex.Commands
{
    using System;
    using Telrarex.Entities;
    using Telrarex.UI;
    using Telrarex.Common;
    using Telrarex.Styles;

    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
	using Autodesk.AutoCAD.GraphicsInterface;
    using TextEditor = Telrarex.Common.TextEditor;

    partial class SibCommands
	{
        private partial class DeadJointJig : EntityJig
        {
            /// <summary>
            /// Acquires a point using the given prompt text and stores it in m_pt for the Set*Point
            /// methods to use. An exact repeat of the stored point returns NoChange, so the entity
            /// is not updated again.
            /// </summary>
            private SamplerStatus GetPoint(JigPrompts prompts, string prompt)
            {
                PromptPointResult result = prompts.AcquirePoint(prompt);
                if (result.Value == m_pt)
                    return SamplerStatus.NoChange;
                m_pt = result.Value;
                return SamplerStatus.OK;
            }

            private bool SetFirstPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderCount == 0)
                    ml.AddLeader();
                if (ml.LeaderLineCount == 0)
                {
                    ml.AddLeaderLine(0);
                    ml.AddFirstVertex(0, m_pt);
                    ml.AddLastVertex(0, m_pt);
                }
                else
                {
                    ml.SetFirstVertex(0, m_pt);
                    ml.SetLastVertex(0, m_pt);
                }

                // Сохранить объект
                m_joint.SaveXProp();
                // Records the snap reference current at this sample, so after the drag it holds
                // the reference for the last accepted first point.
                m_pointRef = SnapManager.PointRef;
                return true;
            }

            private bool SetSecondPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderLineCount == 0)
                    return false;
                ml.SetVertex(0, 1, m_pt);

                m_joint.AdjustEndPoint();
                m_joint.SaveXProp();
                return true;
            }

            /// <summary>
            /// Third stage: adds or moves a third vertex so the last segment runs along the joint's
            /// local X axis from vertex 1. The cursor only supplies the local X. For example,
            /// vertex 1 at local (5,2,0) and the cursor at local (9,7,0) give (9,2,0), a segment 4
            /// units long.
            /// </summary>
            private bool SetThirdPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderLineCount == 0)
                    return false;
                Transform tfm = m_joint.GetTransform();
                Point3d p1 = ml.GetVertex(0, 1);
                // Both points are taken into the joint's local frame with the inverse transform,
                // mixed there, and the result is mapped back with the direct transform.
                Point3d p1l = p1.TransformBy(tfm.Inverse);
                Point3d p2 = m_pt;
                Point3d p2l = p2.TransformBy(tfm.Inverse);
                Point3d p3l = new Point3d(p2l.X, p1l.Y, p1l.Z);
                Point3d p3 = p3l.TransformBy(tfm.Direct);
                int vc = ml.VerticesCount(0);
                // Two vertices mean the third one does not exist yet, so the first call appends it
                // and later calls move it.
                if (vc == 2)
                    ml.AddLastVertex(0, p3);
                else
                    ml.SetLastVertex(0, p3);

                // Сохранить объект
                m_joint.SaveXProp();
                return true;
            }
        }

        /// <summary>
        /// Single-stage jig that places the text of a DipKey mark. The constructor builds a new
        /// annotative MLeader with MText, no dogleg or landing, and text attached top-of-top on
        /// both sides.
        /// </summary>
        class DipKeyJig
            : EntityJig
        {
            private Point3d m_contentPosition;
            private DipKey mark;

            public DipKeyJig(Database db , Plane plane , Point3d pointOnCurve , Vector3d direction)
                : base(new MLeader())
            {
                MLeader ml = (MLeader)Entity;
                ml.SetDatabaseDefaults();
                ml.Annotative = AnnotativeStates.True;
                MText text = new MText();
                text.SetDatabaseDefaults();
                ml.MText = text;
                ml.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                ml.EnableDogleg = false;
                ml.EnableLanding = false;
                ml.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
                ml.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);
                // The leader is built in world axes and then mapped into the given plane.
                ml.TransformBy(Matrix3d.PlaneToWorld(plane));
                this.mark = new DipKey(ml);
                // Style defaults are loaded before the curve point and direction are assigned, so
                // these explicit values are the ones that remain; the projection point is computed
                // only after both are set.
                this.mark.LoadDefaultsFromStyle();
                this.mark.PointOnCurve = pointOnCurve;
                this.mark.BaselineDirection = direction;
                this.mark.CalcProjectionPoint();
                // Annotative was just set to True, so the overall scale comes from the database
                // unless the property reports NotApplicable.
                if (ml.Annotative != AnnotativeStates.NotApplicable)
                    this.mark.OverallScale = GetOverallScale(db);
                this.mark.SaveXProp();
            }

            /// <summary>
            /// Accepts 3D coordinates. A cancel ends the drag, and a point equal to the last
            /// content position (within tolerance) returns NoChange.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                JigPromptPointOptions ppo = new JigPromptPointOptions();
                ppo.UserInputControls = UserInputControls.Accept3dCoordinates;
                ppo.Message = Properties.Resources.SpecifyTextLocation;
                JigPromptPointOptions jig = ppo;
                PromptPointResult res = prompts.AcquirePoint(jig);
                if (res.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;
                if (this.m_contentPosition.IsEqualTo(res.Value))
                    return SamplerStatus.NoChange;
                this.m_contentPosition = res.Value;
                return SamplerStatus.OK;
            }

            /// <summary>
            /// Moves the contents to the sampled point, recomputes the projection and saves. Any
            /// exception makes the update report false instead of escaping the drag.
            /// </summary>
            protected override bool Update()
            {
                try
                {
                    this.mark.ContentsPosition = m_contentPosition;
                    this.mark.CalcProjectionPoint();
                    this.mark.SaveXProp();
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Returns the same DipKey wrapper the jig has been editing, so it reflects the last
            /// successful Update.
            /// </summary>
            public DipKey GetEntity()
            {
                return mark;
            }
        }

        /// <summary>
        /// Staged jig over an existing MLeader. The caller sets Stage and PromptOptions before each
        /// drag; Sampler updates LastPoint, and Update applies it according to the stage.
        /// </summary>
        class FragmentMarkJig
            : EntityJig
        {

            #region Конструктор

            public FragmentMarkJig(MLeader ml)
                : base(ml)
            {
            }

            #endregion

            #region Методы

            /// <summary>
            /// Creates a new FragmentMark wrapper over the jig's entity on each call, which is why
            /// every change is followed by SaveXProp.
            /// </summary>
            public FragmentMark GetEntity()
            {
                return new FragmentMark(Entity);
            }

            #endregion

            #region Стадии

            /// <summary>
            /// Update has no branch for eDone; at that stage it changes nothing and still returns
            /// true.
            /// </summary>
            public enum FKJStage
            {
                eStartPoint,        // определение начального значения
                eEndPoint,          // определение конечного значения
                eText,              // определение положения текста
                eDone               // процесс завершен
            }

            FKJStage _stage;
            public FKJStage Stage
            {
                get { return _stage; }
                set { _stage = value; }
            }

            #endregion

            #region Данные

            /// <summary>
            /// Starts at the origin, so a first sample exactly at the origin returns NoChange.
            /// </summary>
            private Point3d _lastPoint = Point3d.Origin;
            public Point3d LastPoint
            {
                get { return _lastPoint; }
                set { _lastPoint = value; }
            }

            private JigPromptPointOptions _promptOptions;
            public JigPromptPointOptions PromptOptions
            {
                get { return _promptOptions; }
                set { _promptOptions = value; }
            }

            #endregion

            #region Перегрузки

            protected override bool Update()
            {
                var mark = GetEntity();
                switch (Stage)
                {
                    case FKJStage.eStartPoint:
                        {
                            // Moves the whole leader rigidly by the offset from the current start
                            // to the cursor before setting StartPoint. For example, start (0,0,0)
                            // and cursor (3,4,0) shift everything by (3,4,0); a zero offset skips
                            // the transform.
                            var dispV = LastPoint - mark.StartPoint;
                            if (!dispV.IsZeroLength())
                                mark.BaseEntity.TransformBy(Matrix3d.Displacement(dispV));
                            mark.StartPoint = LastPoint;
                            mark.SaveXProp();
                        }
                        break;
                    case FKJStage.eEndPoint:
                        // Skipped when the cursor is on the start point, so the end never
                        // coincides with the start. Otherwise the contents follow the brace's
                        // middle point.
                        if (LastPoint != mark.StartPoint)
                        {
                            mark.EndPoint = LastPoint;
                            mark.MoveContentsSmart(mark.BraceMiddlePoint);
                            mark.SaveXProp();
                        }
                        break;
                    case FKJStage.eText:
                        // In the text stage only the contents move, to the cursor.
                        mark.MoveContentsSmart(LastPoint);
                        mark.SaveXProp();
                        break;
                }
                return true;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                // Only an OK result updates LastPoint. For any other status the stored point is
                // kept and OK is returned.
                PromptPointResult res = prompts.AcquirePoint(PromptOptions);
                if (res.Status == PromptStatus.OK)
                {
                    if (LastPoint == res.Value)
                        return SamplerStatus.NoChange;
                    LastPoint = res.Value;
                }
                return SamplerStatus.OK;
            }

            #endregion

        }

        /// <summary>
        /// Previews a LevelMark with a DrawJig, without editing a database entity during the drag.
        /// Step 0 picks the insertion point with a rubber band from the base point. Step 1 picks
        /// the marker point, which is kept on the plane's X axis through the insertion point.
        /// </summary>
        class LevelMarkJig
            : DrawJig
        {

            #region Constructors

            public LevelMarkJig(Plane plane
                                , Point3d basePoint
                                , double measurementScale
                                , double scale
                                , int precision)
            {
                _mS = measurementScale;
                _scale = scale;
                _plane = plane;
                _basePoint = basePoint;
                _mPoint = new Point3d(0, 0, 0);
                // _lm wraps BaseEntity, which reads _plane, _mPoint and _insPoint, so those fields
                // must be assigned before this line. _insPoint is still the origin here.
                _lm = new LevelMark(BaseEntity);
                _lm.LoadDefaultsFromStyle();
            }

            #endregion

            #region Override funcitons

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                CoordinateSystem3d cs = _plane.GetCoordinateSystem();
                PromptPointResult pr;
                JigPromptPointOptions jppo = new JigPromptPointOptions();
                jppo.UserInputControls = UserInputControls.Accept3dCoordinates
                                         | UserInputControls.NullResponseAccepted;

                if (_step == 0)
                {
                    jppo.BasePoint = _basePoint;
                    jppo.UseBasePoint = true;
                    jppo.Message = Properties.Resources.EnterInsertionPoint;

                    pr = prompts.AcquirePoint(jppo);

                    // The marker point is recomputed before the NoChange check, so it follows the
                    // insertion point even when this returns NoChange.
                    Point3d p = _insPoint;
                    _insPoint = pr.Value;
                    // During step 0 the marker trails the insertion point by 10 drawing units
                    // times the scale along the plane's X axis; with scale 2 that is 20 units.
                    _mPoint = _insPoint + cs.Xaxis * 10 * _scale;
                    if (p.IsEqualTo(_insPoint))
                        return SamplerStatus.NoChange;
                }
                else
                {
                    jppo.Message = Properties.Resources.EnterMarkerPoint;
                    pr = prompts.AcquirePoint(jppo);
                    Point3d p = _mPoint;
                    // Projects the cursor onto the line through the insertion point along the X
                    // axis. For example, with insertion point (0,0,0), X axis (1,0,0) and cursor
                    // (7,3,0), the marker lands at (7,0,0).
                    _mPoint = _insPoint + cs.Xaxis * _insPoint.GetVectorTo(pr.Value).DotProduct(cs.Xaxis);
                    if (p.IsEqualTo(_mPoint))
                        return SamplerStatus.NoChange;
                }
                if (pr.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;
                else
                    return SamplerStatus.OK;
            }

            /// <summary>
            /// Pushes the current points and scales into the preview mark and lets it draw itself.
            /// </summary>
            protected override bool WorldDraw(WorldDraw draw)
            {
                CoordinateSystem3d cs = _plane.GetCoordinateSystem();
                _lm.BasePoint = _basePoint;
                _lm.OverallScale = _scale;
                _lm.InsertionPoint = _insPoint;
                _lm.MeasurementScale = _mS;

                ILevelMarkStyle style = StyleManager.GetDefaultStyle(typeof(LevelMark)) as ILevelMarkStyle;
                // Text sits above the marker by the larger of 8 and the style's MinLegElevation,
                // times the scale. MinLegElevation 5 with scale 2 gives 16; MinLegElevation 12
                // gives 24.
                if (style.MinLegElevation <= 8.0)
                    _lm.TextPosition = _mPoint + cs.Yaxis * 8.0 * _scale;
                else
                    _lm.TextPosition = _mPoint + cs.Yaxis * style.MinLegElevation * _scale;
                _lm.LeaderPoint = _mPoint;

                _lm.WorldDraw(draw);
                return true;
            }
            #endregion 

            #region Methods

            /// <summary>
            /// Builds the final LevelMark on the given entity with the same geometry as the
            /// preview. OverallScale is assigned after the style defaults load, so the jig's scale
            /// is the final value.
            /// </summary>
            public LevelMark GetLevelMark(Entity baseEntity)
            {
                LevelMark lm = new LevelMark(baseEntity);
                CoordinateSystem3d cs = _plane.GetCoordinateSystem();
                lm.BasePoint = _basePoint;
                lm.InsertionPoint = _insPoint;
                lm.MeasurementScale = _mS;

                ILevelMarkStyle style = StyleManager.GetDefaultStyle(typeof(LevelMark)) as ILevelMarkStyle;
                if (style.MinLegElevation <= 8.0)
                    lm.TextPosition = _mPoint + cs.Yaxis * 8.0 * _scale;
                else
                    lm.TextPosition = _mPoint + cs.Yaxis * style.MinLegElevation * _scale;
                lm.LeaderPoint = _mPoint;
                lm.LoadDefaultsFromStyle();
                lm.OverallScale = _scale;

                return lm;
            }

            #endregion

            #region Properties

            public Int32 Step
            {
                get { return _step; }
                set { _step = value; }
            }

            /// <summary>
            /// Builds a new MLeader on each read. It has one leader line from the insertion point
            /// to the marker point and on to the text point, with text height 3.5. Unlike
            /// WorldDraw, the text offset here is not multiplied by the scale.
            /// </summary>
            public Entity BaseEntity
            {
                get
                {
                    CoordinateSystem3d cs = _plane.GetCoordinateSystem();
                    ILevelMarkStyle style = StyleManager.GetDefaultStyle(typeof(LevelMark)) as ILevelMarkStyle;
                    Point3d tp;
                    if (style.MinLegElevation <= 8.0)
                        tp = _mPoint + cs.Yaxis * 8.0;
                    else
                        tp = _mPoint + cs.Yaxis * style.MinLegElevation;
                    Point3d lp = _mPoint;

                    MLeader ml = new MLeader();                    
                    ml.SetDatabaseDefaults();
                    ml.Annotative = AnnotativeStates.True;
                    ml.ContentType = ContentType.MTextContent;
                    using (MText mt = new MText())
                    {
                        mt.SetDatabaseDefaults();
                        mt.Location = tp;
                        ml.MText = mt;
                        ml.TextHeight = 3.5;
                    }
                    ml.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                    ml.EnableDogleg = false;
                    ml.EnableLanding = false;
                    ml.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
                    ml.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);
                    ml.DoglegLength = 0.0;
                    int i1 = ml.AddLeader();
                    int i2 = ml.AddLeaderLine(i1);
                    ml.AddFirstVertex(i2, _insPoint);
                    ml.AddLastVertex(i2, lp);
                    ml.AddLastVertex(i2, tp);
                    ml.SetPlane(_plane);
                    
                    return ml;
                }
            }

            #endregion

            #region Fields

            private Point3d _basePoint;
            private Point3d _insPoint;
            private Point3d _mPoint;
            private Plane _plane;
            private double _scale;
            private double _mS;
            private int _step;
            private LevelMark _lm;
            private const double initSymbolHeight = 8.0;

            #endregion

        }

        /// <summary>
        /// Drags a LineConstructionMark through two line points and a text point, editing the
        /// mark's own MLeader. The constructor puts the leader in a plane through the world origin
        /// spanned by the current UCS X and Y directions.
        /// </summary>
        class LineConstructionMarkJig
            : EntityJig
        {
            #region Constructors

            public LineConstructionMarkJig(LineConstructionMark mark)
                : base(mark.BaseEntity)
            {
                m_lcmark = mark;
                m_mleader = mark.BaseEntity;

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                Plane plane = new Plane(Point3d.Origin, db.Ucsxdir, db.Ucsydir);
                m_mleader.SetPlane(plane);
            }

            #endregion

            #region Methods

            public LineConstructionMark Mark
            {
                get
                {
                    return m_lcmark;
                }
            }

            /// <summary>
            /// Runs three drags with m_step 0, 1 and 2, hiding the content during the first two so
            /// only the lines show. A result other than OK returns before anything is added to the
            /// drawing. On success it appends the leader to the current space, links the two picked
            /// snap references and opens the text editor.
            /// </summary>
            public PromptResult Construct(Editor editor, ref ObjectId idLCM)
            {
                m_step = 0;
                m_mleader.ContentType = ContentType.NoneContent;
                PromptResult res = editor.Drag(this);
                if (res.Status != PromptStatus.OK)
                    return res;
                // Holds the snap references of the two line points in pick order. They are linked
                // only after AppendEntity has given the leader an ObjectId.
                PointRef[] refs = new PointRef[] { SnapManager.PointRef, null };
                m_step = 1;
                res = editor.Drag(this);
                if (res.Status != PromptStatus.OK)
                    return res;
                refs[1] = SnapManager.PointRef;
                m_step = 2;
                double saveTextHeight = m_lcmark.TextHeight;
                // Content is turned on for the third drag so the text can be placed against the
                // lines.
                m_mleader.ContentType = ContentType.MTextContent;
                res = editor.Drag(this);
                Point3d projPoint = m_lcmark.GetProjectionPoint(((PromptPointResult)res).Value);
                if (res.Status != PromptStatus.OK)
                    return res;

                Document doc = editor.Document;
                Database db = doc.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.TransactionManager;

                m_lcmark.UpdateBaseEntity();
                m_mleader.TextLocation = projPoint;
                BlockTableRecord btr = tm.GetObject(db.CurrentSpaceId
                                                    , OpenMode.ForWrite) as BlockTableRecord;
                idLCM = btr.AppendEntity(m_mleader);
                tm.AddNewlyCreatedDBObject(m_mleader, true);
                SnapManager.Associate(m_mleader.ObjectId, refs);
                m_lcmark.SaveXProp();
                tm.QueueForGraphicsFlush();

                // After editing, the alignment is centered and TextLocation is assigned again so
                // the text sits at the projected point.
                LeaderEditTextInteractive(idLCM);
                m_lcmark.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
                m_mleader.TextLocation = projPoint;

                return res;
            }
            
            /// <summary>
            /// Opens the leader for write in its own transaction. It hides the leader's content and
            /// redraws so only the editor shows the MText, then invokes the editor. The finally
            /// block restores MText content and assigns the edited text back even if the editor
            /// throws.
            /// </summary>
            private static void LeaderEditTextInteractive(ObjectId idSL)
            {
                using (Transaction tr = idSL.Database.TransactionManager.StartTransaction())
                {
                    MLeader ml = tr.GetObject(idSL, OpenMode.ForWrite) as MLeader;
                    using (MText mtext = ml.MText)
                    {
                        try
                        {
                            ml.ContentType = ContentType.NoneContent;
                            tr.TransactionManager.QueueForGraphicsFlush();
                            Document doc = Application.DocumentManager.MdiActiveDocument;
                            ml.Draw();

                            TextEditor.InvokeMTextEditor(mtext);
                        }
                        finally
                        {
                            ml.ContentType = ContentType.MTextContent;
                            ml.MText = mtext;
                        }
                    }
                    tr.Commit();
                }
            }

            #endregion

            #region Override functions

            /// <summary>
            /// Dispatches on m_step; any other step value reports no update.
            /// </summary>
            protected override bool Update()
            {
                switch (m_step)
                {
                    case 0:
                        return SetFirstPoint();
                    case 1:
                        return SetSecondPoint();
                    case 2:
                        return SetLeaderEndPoint();
                }
                return false;
            }

            /// <summary>
            /// Dispatches on m_step; an unknown step returns OK without reading a point.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                switch (m_step)
                {
                    case 0:
                        return GetFirstPoint(prompts);
                    case 1:
                        return GetSecondPoint(prompts);
                    case 2:
                        return GetLeaderEndPoint(prompts);
                }
                return SamplerStatus.OK;
            }

            private SamplerStatus GetFirstPoint(JigPrompts prompts)
            {
                PromptPointResult result = prompts.AcquirePoint(Properties.Resources.SelectFirstPoint);
                if (result.Value == m_pt)
                    return SamplerStatus.NoChange;
                m_pt = result.Value;
                return SamplerStatus.OK;
            }

            /// <summary>
            /// Rubber-bands from the mark's line start point; an exact repeat of m_pt returns
            /// NoChange.
            /// </summary>
            private SamplerStatus GetSecondPoint(JigPrompts prompts)
            {
                JigPromptPointOptions jig = new JigPromptPointOptions(Properties.Resources.SelectSecondPoint);
                jig.BasePoint = m_lcmark.ptStartLine;
                jig.UseBasePoint = true;
                PromptPointResult result = prompts.AcquirePoint(jig);
                if (result.Value == m_pt)
                    return SamplerStatus.NoChange;
                m_pt = result.Value;
                return SamplerStatus.OK;
            }


            /// <summary>
            /// Also rubber-bands from the line start point while the text point is picked.
            /// </summary>
            private SamplerStatus GetLeaderEndPoint(JigPrompts prompts)
            {
                JigPromptPointOptions jig = new JigPromptPointOptions(Properties.Resources.SelectTextPoint);
                jig.BasePoint = m_lcmark.ptStartLine;
                jig.UseBasePoint = true;
                PromptPointResult result = prompts.AcquirePoint(jig);
                if (result.Value == m_pt)
                    return SamplerStatus.NoChange;
                m_pt = result.Value;
                return SamplerStatus.OK;
            }

            private bool SetFirstPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderCount == 0)
                    ml.AddLeader();
                if (ml.LeaderLineCount == 0)
                {
                    ml.AddLeaderLine(0);
                    ml.AddFirstVertex(0, m_pt);
                    ml.AddLastVertex(0, m_pt);
                }
                else
                {
                    ml.SetFirstVertex(0, m_pt);
                    ml.SetLastVertex(0, m_pt);
                }
                // Сохранить объект
                m_lcmark.SaveXProp();
                return true;
            }

            private bool SetSecondPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderLineCount == 0)
                    return false;
                ml.SetLastVertex(0, m_pt);
                if (ml.LeaderLineCount == 1)
                {
                    ml.AddLeaderLine(0);
                    ml.AddFirstVertex(1, m_pt);
                }
                else
                    ml.SetFirstVertex(1, m_pt);
                // Сохранить объект
                m_lcmark.SaveXProp();
                return true;
            }

            /// <summary>
            /// The text pick is handed to the mark as a distance from the line's end; the leader
            /// vertices are not changed here.
            /// </summary>
            private bool SetLeaderEndPoint()
            {
                MLeader ml = m_mleader;
                if (ml.LeaderLineCount == 0)
                    return false;
                m_lcmark.SetDistFromEndLine(m_pt);
                //  Сохранить объекте
                m_lcmark.SaveXProp();
                return true;
            }

            #endregion

            #region Data members

            private LineConstructionMark m_lcmark;
            private MLeader m_mleader;
            private int m_step;
            private Point3d m_pt;

            #endregion

        }

        private partial class PositionalLeaderJig
            : EntityJig
        {
            #region Конструкторы

            /// <summary>
            /// Drags leader lines and text of a PositionalLeader over an existing MLeader. The
            /// caller sets PromptOptions and calls CommitLastLeader to finish the line being
            /// placed.
            /// </summary>
            public PositionalLeaderJig(MLeader ml)
                : base(ml)
            {
            }

            #endregion

            #region Методы
            /// <summary>
            /// Creates a new PositionalLeader wrapper on each call; its state is kept through
            /// SaveXProp.
            /// </summary>
            private PositionalLeader GetEntity()
            {
                return new PositionalLeader(Entity);
            }

            public Point3d LastPoint
            {
                get { return m_lastPoint; }
                set { m_lastPoint = value; }
            }

            /// <summary>
            /// Finishes the leader line being dragged and resets the index, so the next Update that
            /// needs a line adds a new one. The leader plane is moved to that line's first vertex
            /// with the same axes. The vertex and text location, read before the plane change, are
            /// applied again so both keep their world positions.
            /// </summary>
            public void CommitLastLeader()
            {
                int lastLlIndex = m_lastLlIndex;
                m_lastLlIndex = -1;
                if (lastLlIndex >= 0)
                {
                    MLeader ml = (MLeader)Entity;
                    CoordinateSystem3d cs = ml.GetPlane().GetCoordinateSystem();
                    Point3d p = ml.GetFirstVertex(lastLlIndex);
                    Point3d tp = ml.TextLocation;
                    ml.SetPlane(new Plane(p, cs.Xaxis, cs.Yaxis));
                    ml.SetFirstVertex(lastLlIndex, p);
                    ml.TextLocation = tp;
                }
            }

            #endregion

            #region Перегрузки

            protected override bool Update()
            {
                PositionalLeader pl = GetEntity();
                // Counts the leader lines already committed, leaving out the one being dragged.
                int ic = pl.BaseEntity.LeaderLineCount;
                if (m_lastLlIndex >= 0)
                    ic -= 1;
                // Gap between the arrow point and the text: 1.5 arrowhead sizes; an arrowhead of 2
                // gives 3.
                double gap = pl.ArrowHeadSize * 1.5;
                // With no committed line, the cursor moves the arrow point of the line being
                // placed, creating that line on the first call. Once a line is committed, the
                // cursor moves the contents instead and the text rotation is adjusted.
                if (ic <= 0)
                {
                    if (m_lastLlIndex < 0)
                        m_lastLlIndex = pl.BaseEntity.AddLeaderLine(LastPoint);
                    else
                        pl.BaseEntity.SetFirstVertex(m_lastLlIndex, LastPoint);
                    // Maps the 2D diagonal (1,1) onto the leader plane and normalizes it, so the
                    // text sits exactly one gap away at 45 degrees.
                    Vector3d v = new Vector3d(pl.BaseEntity.GetPlane(), new Vector2d(1, 1)).GetNormal();
                    pl.ContentsPosition = LastPoint + v * gap;
                }
                else
                {
                    pl.ContentsPosition = LastPoint;
                    pl.AdjustContentsRotation();
                }
                pl.SaveXProp();
                return true;
            }

            #endregion

            #region Свойства

            public JigPromptPointOptions PromptOptions
            {
                get { return m_promptOptions; }
                set { m_promptOptions = value; }
            }

            #endregion

            #region Поля данных

            private Point3d m_lastPoint = Point3d.Origin;
            private JigPromptPointOptions m_promptOptions;
            /// <summary>
            /// Index of the leader line being dragged; -1 means none.
            /// </summary>
            private int m_lastLlIndex = -1;

            #endregion
        }
    }

}
