/*
 * Builds a crested leader on an MLeader with the same two stages as the chain leader jig. Point
 * picking moves one pending leader line held in _lastLLIndex, then PointsReady switches the cursor
 * to moving the contents. Unlike the chain leader, the contents offset follows the
 * LeadersDirection set through LeaderAngle. UndoLeader does nothing during the contents stage.
 * Each access wraps the MLeader in a new CrestedLeader, and any change is saved with SaveXProp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Entities;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        class CrestedLeaderJig : EntityJig
        {
            Point3d             _lastPoint      = Point3d.Origin;
            bool                _pointsReady    = false;

            /// <summary>
            /// -1 means no pending leader line.
            /// </summary>
            int                 _lastLLIndex    = -1;
            /// <summary>
            /// This field alone does not change the entity; only the LeaderAngle setter writes a
            /// direction.
            /// </summary>
            AngleConstraint     _leaderAngle = AngleConstraint.Degrees045;
            ArrowHeadType       _arrowType      = ArrowHeadType.ViewType1;
            JigPromptPointOptions        _promptOptions;

            public CrestedLeaderJig(MLeader ml)
                : base(ml)
            { }

            public CrestedLeader GetEntity()
            {
                return new CrestedLeader(Entity as MLeader);
            }

            public Point3d LastPoint
            {
                get { return _lastPoint; }
                set { _lastPoint = value; }
            }

            /// <summary>
            /// Same commit rule as the chain leader: a single committed line re-origins the plane
            /// at its first vertex and restores the vertex and TextLocation.
            /// </summary>
            public int CommitLastLeader()
            {
                var tmp = _lastLLIndex;
                _lastLLIndex = -1;

                if (tmp >= 0 && GetPointsCount() == 1)
                {
                    var ml = Entity as MLeader;

                    var cs = ml.GetPlane().GetCoordinateSystem();

                    var pnt = ml.GetFirstVertex(tmp);

                    var txtLoc = ml.TextLocation;

                    ml.SetPlane(new Plane(pnt, cs.Xaxis, cs.Yaxis));

                    ml.SetFirstVertex(tmp, pnt);

                    ml.TextLocation = txtLoc;
                }

                return tmp;
            }

            /// <summary>
            /// Removes the pending line only during point picking, and always clears the index.
            /// </summary>
            public void AbortLastLeader()
            {
                if (!PointsReady)
                    if (_lastLLIndex >= 0)
                        (Entity as MLeader).RemoveLeaderLine(_lastLLIndex);

                _lastLLIndex = -1;
            }

            /// <summary>
            /// Removes the pending line if there is one, otherwise the highest-index line.
            /// LastPoint is left unchanged.
            /// </summary>
            public void UndoLeader()
            {
                if (PointsReady)
                    return;

                if (_lastLLIndex >= 0)
                {
                    (Entity as MLeader).RemoveLeaderLine(_lastLLIndex);
                    _lastLLIndex = -1;
                }
                else
                {
                    var ml = GetEntity();
                    List<Int32> indexes = ml.GetLeaderLineIndexes();
                    if (indexes.Count > 0)
                    {
                        indexes.Sort();
                        var index = indexes.Last();
                        ml.BaseEntity.RemoveLeaderLine(index);
                    }
                }
            }

            public int GetPointsCount()
            {
                return GetEntity().GetLeaderLineIndexes().Count;
            }

            public bool PointsReady
            {
                get { return _pointsReady; }
                set { _pointsReady = value; }
            }

            /// <summary>
            /// Each access goes through a fresh wrapper, and the setter saves at once so the value
            /// is kept on the MLeader.
            /// </summary>
            public double CrestAngle
            {
                get { return GetEntity().CrestDirection; }
                set { 
                    var ce = GetEntity();
                    ce.CrestDirection = value;
                    ce.SaveXProp();
                }
            }

            /// <summary>
            /// Maps the constraint to radians: 15 degrees gives PI/12, 30 gives PI/6, 45 gives
            /// PI/4, 60 gives PI/3, 90 gives PI/2, and Horz gives 0. Any other value keeps the
            /// entity's current LeadersDirection, since angle starts from it.
            /// </summary>
            public AngleConstraint LeaderAngle
            {
                get { return _leaderAngle; }
                set
                {
                    _leaderAngle = value;

                    var ce = GetEntity();

                    var angle = ce.LeadersDirection;

                    switch (_leaderAngle)
                    {
                        case AngleConstraint.Degrees015:
                            angle = Math.PI / 12.0;
                            break;
                        case AngleConstraint.Degrees030:
                            angle = Math.PI / 6.0;
                            break;
                        case AngleConstraint.Degrees045:
                            angle = Math.PI / 4.0;
                            break;
                        case AngleConstraint.Degrees060:
                            angle = Math.PI / 3.0;
                            break;
                        case AngleConstraint.Degrees090:
                            angle = Math.PI / 2.0;
                            break;
                        case AngleConstraint.DegreesHorz:
                            angle = 0.0;
                            break;
                    }

                    ce.LeadersDirection = angle;

                    ce.SaveXProp();
                }
            }

            public ArrowHeadType ArrowType
            {
                get { return _arrowType; }
                set { _arrowType = value; }
            }

            public JigPromptPointOptions PromptOptions
            {
                get { return _promptOptions; }
                set { _promptOptions = value; }
            }

            #region Implementation of jig
            protected override bool Update()
            {
                CrestedLeader cl = GetEntity();
                if (PointsReady)
                {
                    // In the contents stage, only the contents follow the cursor.
                    cl.MoveContentsSmart(LastPoint);
                    cl.SaveXProp();
                }
                else
                {
                    // The first Update after a commit or abort adds a new line, and later updates
                    // move its first vertex.
                    if (_lastLLIndex < 0)
                        _lastLLIndex = cl.BaseEntity.AddLeaderLine(LastPoint);
                    else
                        cl.BaseEntity.SetFirstVertex(_lastLLIndex, LastPoint);

                    // The contents sit 1.5 * ArrowHeadSize from the point along LeadersDirection,
                    // measured from plane X. A size of 2 at PI/4 gives about (2.12, 2.12).
                    var vec = 1.5 * cl.ArrowHeadSize * (new Vector3d(cl.BaseEntity.GetPlane(), Vector2d.XAxis.RotateBy(cl.LeadersDirection)));
                    cl.ContentsPosition = LastPoint + vec;

                    cl.SaveXProp();
                }


                return true;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                PromptPointResult promptPointRes = prompts.AcquirePoint(PromptOptions);
                if (promptPointRes.Status == PromptStatus.OK)
                {
                    // An identical point returns NoChange. Any non-OK status drops the pending
                    // line but still returns OK.
                    if (LastPoint == promptPointRes.Value)
                        return SamplerStatus.NoChange;
                    else
                        LastPoint = promptPointRes.Value;
                }
                else
                {
                    AbortLastLeader();
                }

                return SamplerStatus.OK;
            }
            #endregion
        }
    }
}
