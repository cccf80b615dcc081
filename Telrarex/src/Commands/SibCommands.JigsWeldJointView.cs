/*
 * Provides the interactive jigs that the SibCommands commands use for placing entities.
 * WeldJointJig grows the base polyline of a WeldJoint one vertex at a time, with straight or arc
 * segments. ViewJig places the two arrows of a View in three steps. StageLeaderJig adds leader
 * lines to the MLeader behind a StageLeader and then positions its contents. In each jig, Sampler
 * reads a cursor point and returns NoChange for a repeated point, and Update or WorldDraw applies
 * the point to the entity. The calling command moves each jig between stages by setting IsArc,
 * Step or PointsReady and by calling the public vertex and leader methods between drags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Entities;
using Telrarex.Helpers;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;


namespace Telrarex.Commands
{

    public partial class SibCommands
    {


        /// <summary>
        /// The last vertex of the weld joint's base polyline is a moving vertex that follows the
        /// cursor. Sampler moves that vertex in place, and AddLastVertex appends a fresh one from
        /// the last accepted point and bulge.
        /// </summary>
        private class WeldJointJig : DrawJig
        {
            /// <summary>
            /// Chooses an arc or a straight segment for the segment that ends at the moving vertex,
            /// and swaps which of the Line and Arc keywords the prompt offers.
            /// </summary>
            public bool IsArc { get; set; }
            
            /// <summary>
            /// m_currentPoint holds the last accepted position of the moving vertex, while
            /// m_candidatePoint holds the last sampled point even when that point was rejected.
            /// </summary>
            Point3d m_currentPoint, m_candidatePoint;
            /// <summary>
            /// Bulge of the segment from the second-last vertex to the moving vertex.
            /// </summary>
            double m_lastBulge;
            Telrarex.Entities.WeldJoint weldJoint;
            public WeldJointJig(Point3d start, WeldJoint wJoint)
            {
                weldJoint = wJoint;
                this.m_currentPoint = start;
                this.m_lastBulge = 0;
                // The first call finds no vertices and sets no bulge, and the second call sets
                // bulge 0 on vertex 0. Both vertices start at the start point, so the polyline has
                // a fixed vertex and a moving vertex from the start.
                this.AddLastVertex();
                this.AddLastVertex();
            }
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                JigPromptPointOptions jppo = new JigPromptPointOptions();
                jppo.UserInputControls = 
                    UserInputControls.NullResponseAccepted | UserInputControls.Accept3dCoordinates;
                if (IsArc) jppo.SetMessageAndKeywords(Properties.Resources.SpecifyNextPointOnContourOrLineClose, "Line Close");
                else jppo.SetMessageAndKeywords(Properties.Resources.SpecifyNextPointOnContourOrArcClose, "Arc Close");
                // The base point is the fixed end of the segment being drawn, so the rubber band
                // runs from the second-last vertex.
                jppo.UseBasePoint = weldJoint.BaseEntity.NumberOfVertices >= 2;
                jppo.BasePoint = weldJoint.BaseEntity.GetPoint3dAt(weldJoint.BaseEntity.NumberOfVertices - 2);

                PromptPointResult ppr1 = prompts.AcquirePoint(jppo);
                // A repeated point returns NoChange so that the preview is not redrawn.
                if (ppr1.Value.IsEqualTo(m_candidatePoint)) { return SamplerStatus.NoChange; }
                if (ppr1.Status == PromptStatus.OK)
                {
                    this.m_candidatePoint = ppr1.Value;
                    // A NaN bulge skips the update, so the vertex and the bulge stay at their last
                    // accepted values while the candidate point is still remembered.
                    double candidateBulge = PolylineHelper.GetBulgeToPoint(weldJoint.BaseEntity,
                        weldJoint.BaseEntity.NumberOfVertices - 2, m_candidatePoint, IsArc);

                    if (!Double.IsNaN(candidateBulge))
                    {
                        m_lastBulge = candidateBulge;
                        m_currentPoint = m_candidatePoint;
                        this.SetLastVertex();
                    }
                    // Returns OK even when the candidate point was rejected.
                    return SamplerStatus.OK;
                }
                else { return SamplerStatus.Cancel; }
            }
            /// <summary>
            /// Sets the bulge on the current last vertex, because a bulge belongs to the segment
            /// that starts at its vertex. It then appends the new vertex with bulge 0 and zero
            /// widths, converted into the polyline's 2D coordinates.
            /// </summary>
            private void AddBulgeVertex(Point3d point, double bulge)
            {
                Polyline pl = weldJoint.BaseEntity;
                if (pl.NumberOfVertices > 0) { pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge); }
                Point2d p = PolylineHelper.Convert3dPoint(pl, point);
                pl.AddVertexAt(pl.NumberOfVertices, p, 0, 0, 0);
            }

            public void AddLastVertex()
            {
                this.AddBulgeVertex(this.m_currentPoint, this.m_lastBulge);
            }

            /// <summary>
            /// Updates the moving vertex in place instead of adding one: the bulge goes on the
            /// vertex before it, and the position goes on the last vertex.
            /// </summary>
            private void SetLastVertex()
            {
                Polyline pl = weldJoint.BaseEntity;
                if (pl.NumberOfVertices > 0) { pl.SetBulgeAt(pl.NumberOfVertices - 2, this.m_lastBulge); }
                Point2d p = PolylineHelper.Convert3dPoint(pl, m_currentPoint);
                pl.SetPointAt(pl.NumberOfVertices - 1, p);
            }
            /// <summary>
            /// Drops the trailing vertex and leaves all other bulges as they are.
            /// </summary>
            public void RemoveLastVertex()
            {
                Polyline pl = weldJoint.BaseEntity;
                pl.RemoveVertexAt(pl.NumberOfVertices - 1);
            }
            /// <summary>
            /// Sets Closed first and then computes the bulge of the closing segment from the last
            /// vertex back to StartPoint. The bulge is stored on the last vertex because the
            /// closing segment starts there, and IsArc decides whether the segment is curved.
            /// </summary>
            public void ClosePolyline()
            {
                Polyline pl = weldJoint.BaseEntity;
                pl.Closed = true;
                m_lastBulge = PolylineHelper.GetBulgeToPoint(weldJoint.BaseEntity,
                        weldJoint.BaseEntity.NumberOfVertices - 1, weldJoint.BaseEntity.StartPoint, IsArc);
                pl.SetBulgeAt(pl.NumberOfVertices - 1, m_lastBulge);
            }

            /// <summary>
            /// Draws the whole weld joint, so the preview shows everything WeldJoint renders and
            /// not only the polyline.
            /// </summary>
            protected override bool WorldDraw(WorldDraw draw)
            {
                weldJoint.WorldDraw(draw);
                return true;
            }
        }

        private enum FormType
        {
            BasicInscription, RegisterTable
        }

        private enum LevelMarkCreationState
        {
            EnteringBasePoint,
            SelectingBaseLevelMark,
            CreatingWithBaseSelected
        }


        /// <summary>
        /// Step selects the action: step 0 places the first arrow head, step 1 places its tail, and
        /// step 2 sets how far the parallel second arrow is offset. Update sends the sampled point
        /// to the setup method for the current step.
        /// </summary>
        private class ViewJig : EntityJig
        {
            private Point3d _currentPoint = Point3d.Origin;
            View _view;
            /// <summary>
            /// Only _2ndLineId gets an initial value of 1, and _step and _1stLineId start at 0.
            /// InitArrow replaces both ids with real leader indexes when the arrows are created.
            /// </summary>
            int _step, _1stLineId, _2ndLineId = 1;
            public ViewJig(View v)
                : base(v.BaseEntity)
            {
                this._view = v;
            }
            public View GetEntity()
            {
                return this._view;
            }
            public int Step
            {
                get { return this._step; }
                set { this._step = value; }
            }

            public Point3d CurrentPoint
            {
                get { return this._currentPoint; }
                set { this._currentPoint = value; }
            }

            private JigPromptPointOptions PromptOptions
            {
                get
                {
                    JigPromptPointOptions jppo = new JigPromptPointOptions();
                    jppo.UserInputControls =
                        UserInputControls.NullResponseAccepted |
                        UserInputControls.Accept3dCoordinates;

                    // Build prompt.
                    string prompt = string.Empty, keyword = "Undo";
                    // Step 0 offers the Arrows keyword and the other steps offer Undo. A step
                    // outside 0 to 2 leaves the message empty.
                    switch (this._step)
                    {
                        case 0: prompt = Properties.Resources.ViewGetFirstArrowHeadPoint; keyword = "Arrows"; break;
                        case 1: prompt = Properties.Resources.ViewGetFirstArrowTailPoint; break;
                        case 2: prompt = Properties.Resources.ViewGetSecondArrowPoint; break;
                    };
                    jppo.SetMessageAndKeywords(prompt, keyword);

                    // Set point to be relative from.
                    jppo.UseBasePoint = this._step == 1;
                    if (jppo.UseBasePoint)
                    {
                        jppo.BasePoint = this._view.FirstArrowHead;
                    }

                    return jppo;
                }
            }
            /// <summary>
            /// Creates the first arrow when the entity has no leaders yet, then adds or moves its
            /// first vertex. The provisional tail is pnt minus (-1,0,0), that is pnt plus one unit
            /// in X, projected onto the entity plane; a head at (5,5,0) on the XY plane gives a
            /// tail at (6,5,0). The second arrow copies the first as a placeholder, and SaveXProp
            /// stores the state.
            /// </summary>
            protected bool SetupFirstArrowHead(Point3d pnt)
            {
                // Test if a vertex exists for first arrow.
                if (this._view.BaseEntity.GetLeaderIndexes().Count < 1)
                {
                    this._1stLineId = this._view.InitArrow();
                }
                if (this._view.BaseEntity.VerticesCount(this._1stLineId) < 1)
                {
                    this._view.BaseEntity.AddFirstVertex(this._1stLineId, pnt);
                }
                else if (!pnt.IsEqualTo(this._view.BaseEntity.GetFirstVertex(this._1stLineId)))
                {
                    this._view.BaseEntity.SetFirstVertex(this._1stLineId, pnt);
                }

                // Set default point for second arrow.
                this._view.FirstArrowHead = pnt;
                this._view.FirstArrowTail =
                    this._view.BaseEntity.GetPlane().ClosestPointTo(pnt - new Vector3d(-1, 0, 0));

                this._view.SecondArrowHead = this._view.FirstArrowHead;
                this._view.SecondArrowTail = this._view.FirstArrowTail;
                this._view.SaveXProp();
                return true;
            }
            /// <summary>
            /// Adds the second vertex of the first arrow, or moves it only when the point differs.
            /// It then removes the placeholder second arrow so that it does not overlap the
            /// finished first arrow.
            /// </summary>
            protected bool SetupFirstArrowTail(Point3d pnt)
            {
                // Test if a vertex exists for first arrow.
                if (this._view.BaseEntity.VerticesCount(this._1stLineId) < 2)
                {
                    this._view.BaseEntity.AddLastVertex(this._1stLineId, pnt);
                }
                else if (!pnt.IsEqualTo(this._view.BaseEntity.GetLastVertex(this._1stLineId)))
                {
                    this._view.BaseEntity.SetLastVertex(this._1stLineId, pnt);
                }
                this._view.FirstArrowTail = pnt;

                // Remove dummy second arrow
                if (this._view.HaveSecondArrow())
                    this._view.RemoveSecondArrow();
                this._view.SaveXProp();
                return true;
            }
            /// <summary>
            /// Computes a vector perpendicular to the first arrow and projects the cursor's offset
            /// from the head onto it, giving normVec. Both second-arrow points are the first
            /// arrow's points shifted by normVec, so the two arrows are always parallel and of
            /// equal length. A missing leader is created and missing vertices are added; otherwise
            /// the vertices are moved.
            /// </summary>
            protected bool SetupSecondArrowOffset(Point3d pnt)
            {
                // Create 2nd arrow if not there.
                if (this._view.BaseEntity.GetLeaderIndexes().Count < 2)
                {
                    this._2ndLineId = this._view.InitArrow();
                }
                Vector3d base1 = this._view.FirstArrowTail.GetVectorTo(this._view.FirstArrowHead).GetPerpendicularVector();
                double dist = (pnt - this._view.FirstArrowHead).DotProduct(base1); 
                Vector3d normVec = dist * base1;
                // Calculate second arrow points
                Point3d p0 = this._view.FirstArrowHead + normVec;
                if (this._view.BaseEntity.VerticesCount(this._2ndLineId) < 1)
                {
                    this._view.BaseEntity.AddFirstVertex(this._2ndLineId, p0);
                }
                else
                {
                    this._view.BaseEntity.SetFirstVertex(this._2ndLineId, p0);
                }
                this._view.SecondArrowHead = p0;
                Point3d p1 = this._view.FirstArrowTail + normVec;
                if (this._view.BaseEntity.VerticesCount(this._2ndLineId) < 2)
                {
                    this._view.BaseEntity.AddLastVertex(this._2ndLineId, p1);
                }
                else if (!p1.IsEqualTo(this._view.BaseEntity.GetLastVertex(this._2ndLineId)))
                {
                    this._view.BaseEntity.SetLastVertex(this._2ndLineId, p1);
                }
                this._view.SecondArrowTail = p1;
                this._view.SaveXProp();
                return true;
            }

            /// <summary>
            /// Decrements Step before acting, so the vertex removed is the one that the step now
            /// returned to had placed. Going back to 0 removes the head vertex, going back to 1
            /// removes the tail vertex, and going back to 2 removes nothing from the first arrow.
            /// The second arrow is dropped in every case.
            /// </summary>
            public void UndoLastStep()
            {
                switch (--this.Step)
                {
                    case 0: this._view.BaseEntity.RemoveFirstVertex(this._1stLineId); break;
                    case 1: this._view.BaseEntity.RemoveLastVertex(this._1stLineId); break;
                    case 2:
                        break;
                }
                if (this._view.HaveSecondArrow())
                    this._view.RemoveSecondArrow();
                this._view.SaveXProp();
            }
            protected override bool Update()
            {
                switch (this._step)
                {
                    case 0: return this.SetupFirstArrowHead(this._currentPoint);
                    case 1: return this.SetupFirstArrowTail(this._currentPoint);
                    case 2: return this.SetupSecondArrowOffset(this._currentPoint);
                    // Any other step changes nothing and reports success.
                    default: return true;
                }
            }

            /// <summary>
            /// Only Cancel cancels the jig. Keyword and empty responses return OK with
            /// _currentPoint unchanged, so the caller must read the prompt result to tell them
            /// apart.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                PromptPointResult ppr = prompts.AcquirePoint(PromptOptions);
                if (ppr.Status == PromptStatus.OK)
                {
                    if (this._currentPoint.IsEqualTo(ppr.Value))
                    {
                        return SamplerStatus.NoChange;
                    }
                    this._currentPoint = ppr.Value;
                }
                if (ppr.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;
                else
                    return SamplerStatus.OK;
            }
        }


        private partial class StageLeaderJig : EntityJig
        {
            /// <summary>
            /// Returns the index of the leader line placed during the last drag, or -1 if none, and
            /// clears that index. When exactly one leader line exists, the plane is rebuilt with
            /// its origin at that line's first vertex and the same axes. The vertex and
            /// TextLocation are read before the plane changes and written back afterwards, so that
            /// they keep their world positions.
            /// </summary>
            public int CommitLastLeader()
            {
                int retn = this._lastLLIndex;
                this._lastLLIndex = -1;
                if (retn >= 0 && this.GetPointsCount() == 1)
                {
                    MLeader ml = (MLeader)this.Entity;
                    CoordinateSystem3d cs3 = ml.GetPlane().GetCoordinateSystem();
                    Point3d point = ml.GetFirstVertex(retn); Point3d attachPoint = ml.TextLocation;

                    ml.SetPlane(new Plane(point, cs3.Xaxis, cs3.Yaxis));
                    ml.SetFirstVertex(retn, point);
                    ml.TextLocation = attachPoint;
                }
                return retn;
            }
            /// <summary>
            /// Removes the line created during the drag unless the jig is in the contents stage, so
            /// that a point that is not accepted leaves no stray leader line.
            /// </summary>
            public void AbortLastLeader()
            {
                if (!this.PointsReady && this._lastLLIndex >= 0)
                {
                    ((MLeader)this.Entity).RemoveLeaderLine(this._lastLLIndex);
                }
                this._lastLLIndex = -1;
            }

            /// <summary>
            /// Leaves the contents stage first; clearing the index there means the else branch then
            /// removes the leader of the highest line index. Afterwards LastPoint returns to the
            /// first vertex of the highest remaining line, so the next drag resumes from it.
            /// </summary>
            public void UndoLeader()
            {
                if (this.PointsReady)
                {
                    this.PointsReady = false;
                    this._lastLLIndex = -1;
                }
                StageLeader stageLeader = this.GetEntity();
                // The leader goes with its line, so the next point's line is again the first
                // line of the first leader.
                if (this._lastLLIndex >= 0)
                {
                    stageLeader.BaseEntity.RemoveLeader(stageLeader.BaseEntity.GetLeaderIndex(this._lastLLIndex));
                    this._lastLLIndex = -1;
                }
                else
                {
                    List<int> lleaders = stageLeader.GetLeaderLineIndexes();
                    if (lleaders.Count > 0)
                    {
                        lleaders.Sort();
                        int leader = lleaders.Last();
                        stageLeader.BaseEntity.RemoveLeader(stageLeader.BaseEntity.GetLeaderIndex(leader));
                    }
                    
                }
                List<int> lls = stageLeader.GetLeaderLineIndexes();
                if (lls.Count > 0)
                {
                    lls.Sort();
                    int leader = lls.Last();
                    this.LastPoint = stageLeader.BaseEntity.GetFirstVertex(leader);
                }
            }
            public int GetPointsCount()
            {
                return this.GetEntity().GetLeaderLineIndexes().Count;
            }

            public bool PointsReady
            {
                get { return this._pointsReady; }
                set { this._pointsReady = value; }
            }
            public ArrowHeadType ArrowType
            {
                get { return this._arrowType; }
                set { this._arrowType = value; }
            }

            public JigPromptPointOptions PromptOptions
            {
                get { return this._promptOptions; }
                set { this._promptOptions = value; }
            }
            /// <summary>
            /// With PointsReady set, the contents follow the cursor: the attachment is adjusted by
            /// ConnectionPoint minus LastPoint with a zero second vector, and then the contents are
            /// moved to LastPoint. Otherwise the first leader line is reused or created at
            /// LastPoint.
            /// </summary>
            protected override bool Update()
            {
                StageLeader stageLeader = this.GetEntity();
                if (this.PointsReady) 
                {
                    StageLeader stageLeader1 = stageLeader;
                    Vector3d diff = stageLeader.ConnectionPoint - this.LastPoint;
                    Vector3d val = default(Vector3d);
                    stageLeader1.AdjustContentsAttachment(diff, val);

                    stageLeader.ContentsPosition = this.LastPoint;
                    stageLeader.SaveXProp();
                }
                else
                {
                    this._lastLLIndex = stageLeader.GetFirstLeaderLineIndex();
                    if (this._lastLLIndex < 0)
                        this._lastLLIndex = stageLeader.BaseEntity.AddLeaderLine(this.LastPoint);
                    else
                        stageLeader.BaseEntity.SetFirstVertex(this._lastLLIndex, this.LastPoint);

                    // The contents are placed 1.5 arrowhead sizes along the plane's +Y direction
                    // from the point, because norm is the unit plane -Y direction and is
                    // subtracted. An ArrowHeadSize of 2 puts the contents 3 units along plane +Y.
                    double dHeight = stageLeader.ArrowHeadSize * 1.5;

                    Vector3d dirs = new Vector3d(stageLeader.BaseEntity.GetPlane(), -Vector2d.YAxis);
                    Vector3d norm = dirs.GetNormal();
                    
                    stageLeader.ContentsPosition = this.LastPoint - norm * dHeight;

                    stageLeader.SaveXProp();
                }
                return true;
            }

            /// <summary>
            /// Any status other than OK, including keywords, empty input and Cancel, aborts the
            /// pending leader line, yet the method still returns OK; this jig never reports Cancel
            /// itself. Repeated points are compared with exact equality.
            /// </summary>
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                PromptPointResult ppr = prompts.AcquirePoint(this.PromptOptions);
                if (ppr.Status == PromptStatus.OK)
                {
                    if (this.LastPoint == ppr.Value)
                        return SamplerStatus.NoChange;
                    this.LastPoint = ppr.Value;
                }
                else
                {
                    this.AbortLastLeader();
                }
                return SamplerStatus.OK;
            }
        }

    };

}
