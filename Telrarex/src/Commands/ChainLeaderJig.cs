/*
 * Builds a chain leader on an MLeader one leader line per pick, then places its contents. While
 * PointsReady is false, Update adds or moves one pending leader line whose index is held in
 * _lastLLIndex. CommitLastLeader keeps that line, AbortLastLeader removes it, and UndoLeader
 * removes the last line. Once PointsReady is true, the cursor moves the contents instead. Every
 * access wraps the jig's MLeader in a new ChainLeader, and each Update ends with SaveXProp on that
 * wrapper.
 */
using System;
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
        class ChainLeaderJig : EntityJig
        {
            Point3d             _lastPoint      = Point3d.Origin;
            /// <summary>
            /// False while leader points are picked, true while the contents are being placed.
            /// </summary>
            bool                _pointsReady    = false;
            /// <summary>
            /// -1 means no pending leader line; otherwise this holds the index that AddLeaderLine
            /// returned.
            /// </summary>
            int                 _lastLLIndex    = -1;
            ArrowHeadType       _arrowType      = ArrowHeadType.ViewType1;
            JigPromptPointOptions        _promptOptions;

            public ChainLeaderJig(MLeader ml)
                : base(ml)
            { }

            public ChainLeader GetEntity()
            {
                return new ChainLeader(Entity as MLeader);
            }

            public Point3d LastPoint
            {
                get { return _lastPoint; }
                set { _lastPoint = value; }
            }

            /// <summary>
            /// Returns the pending index, or -1, and clears it so the next Update starts a new
            /// line. When this is the only leader line, the MLeader plane is moved to its first
            /// vertex with the same axes. The vertex and TextLocation are read before SetPlane and
            /// written back afterwards so both keep their positions.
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
            /// The pending line is removed only during point picking. The index is cleared in every
            /// case.
            /// </summary>
            public void AbortLastLeader()
            {
                if (!PointsReady)
                    if (_lastLLIndex >= 0)
                        (Entity as MLeader).RemoveLeaderLine(_lastLLIndex);

                _lastLLIndex = -1;
            }

            public void UndoLeader()
            {
                if (PointsReady)
                {
                    PointsReady = false;
                    _lastLLIndex = -1;
                }

                var ml = GetEntity();

                if (_lastLLIndex >= 0)
                {
                    ml.BaseEntity.RemoveLeaderLine(_lastLLIndex);
                    _lastLLIndex = -1;
                }
                else
                {
                    var indexes = ml.GetLeaderLineIndexes();
                    if (indexes.Count > 0)
                    {
                        indexes.Sort();
                        var index = indexes.Last();
                        ml.BaseEntity.RemoveLeaderLine(index);
                    }
                }

                var indexes2 = ml.GetLeaderLineIndexes();
                if (indexes2.Count > 0)
                {
                    indexes2.Sort();
                    var index = indexes2.Last();
                    LastPoint = ml.BaseEntity.GetFirstVertex(index);
                }
            }

            /// <summary>
            /// This count includes the pending line if one exists.
            /// </summary>
            public int GetPointsCount()
            {
                return GetEntity().GetLeaderLineIndexes().Count;
            }

            public bool PointsReady 
            {
                get { return _pointsReady; }
                set { _pointsReady = value; }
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
                ChainLeader cl = GetEntity();
                if (PointsReady)
                {
                    var pnts_count = GetPointsCount();

                    // With one line or none, the contents follow the cursor directly. With more,
                    // the cursor is projected onto the line through ContentsPosition along the
                    // current direction, and the contents move only along it.
                    if (pnts_count <= 1)
                    {
                        cl.MoveContentsSmart(LastPoint, 0.0);
                    }
                    else
                    {
                         var projPnt = TextualLeader.GetProjectedPoint(LastPoint, cl.ContentsPosition, cl.ContentsPosition + cl.GetDirection(false),
                            cl.BaseEntity.GetPlane().Normal);

                        cl.MoveContentsSmart(projPnt, Double.MaxValue);

                        var dir = cl.GetDirection(false).Convert2d(cl.BaseEntity.GetPlane());

                        // When the direction has a plane Y part, the text flips between 0 and PI
                        // depending on the side of the projected point the cursor is on. A dead
                        // zone of 0.1 * ArrowHeadSize applies: with a size of 2, a 0.5 offset in
                        // +X gives 0, and a 0.1 offset leaves the rotation unchanged.
                        if (Math.Abs(dir.Y) > Tolerance.Global.EqualPoint)
                        {
                            var dirToPnt = (LastPoint - projPnt).Convert2d(cl.BaseEntity.GetPlane());
                            if (Math.Abs(dirToPnt.X) > 0.1 * cl.ArrowHeadSize + Tolerance.Global.EqualPoint)
                            {
                                cl.ContentsRotation = dirToPnt.X > 0 ? 0.0 : Math.PI;
                            }
                        }
                    }

                    cl.SaveXProp();
                }
                else
                {
                    // The pending line is subtracted so the count covers committed lines only.
                    int pnts_count = GetPointsCount();

                    if (_lastLLIndex >= 0)
                        --pnts_count;

                    // Gap between the leader point and the contents, for example 1.5 * 2.5 = 3.75.
                    double gap = cl.ArrowHeadSize * 1.5;

                    // For the first line, the contents sit up and to the right of the point along
                    // the normalized (1,1) plane direction. A gap of 3 gives an offset of about
                    // (2.12, 2.12).
                    if (pnts_count <= 0)
                    {
                        if (_lastLLIndex < 0)
                            _lastLLIndex = cl.BaseEntity.AddLeaderLine(LastPoint);
                        else
                            cl.BaseEntity.SetFirstVertex(_lastLLIndex, LastPoint);

                        Vector3d dir = new Vector3d(cl.BaseEntity.GetPlane(), new Vector2d(-1, -1)).GetNormal();

                        cl.ContentsPosition = LastPoint - dir * gap;
                    }
                    else
                    {
                        // MoveContentsSmart gets 0.0 with exactly one committed line and
                        // Double.MaxValue with more. After adding or moving the pending line, the
                        // contents are pulled back by the gap along GetDirection(true) unless that
                        // vector is zero.
                        var fix = pnts_count > 1 ? Double.MaxValue : 0.0;

                        cl.MoveContentsSmart(LastPoint, fix);

                        if (_lastLLIndex < 0)
                            _lastLLIndex = cl.AddLeaderLine(LastPoint);
                        else
                            cl.MoveLeaderLine(_lastLLIndex, LastPoint);

                        var vec = cl.GetDirection(true);

                        if (!vec.IsZeroLength())
                            cl.ContentsPosition -= vec * gap;
                    }

                    cl.SaveXProp();
                }

                return true;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                PromptPointResult promptPointRes = prompts.AcquirePoint(PromptOptions);
                if (promptPointRes.Status == PromptStatus.OK)
                {
                    // An identical point returns NoChange so Update is skipped.
                    if (LastPoint == promptPointRes.Value)
                        return SamplerStatus.NoChange;
                    else
                        LastPoint = promptPointRes.Value;
                    
                }
                else
                {
                    // Any non-OK status, such as cancel or a keyword, drops the pending line, yet
                    // the method still returns OK.
                    AbortLastLeader();
                }

                return SamplerStatus.OK;
            }
            #endregion
        }
    }
}
