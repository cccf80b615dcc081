/*
 * Previews a break-line symbol while the user picks points, in stages tracked by _step. Sampler
 * stores the cursor in _secPnt during stage 0 and in _skewPnt afterwards, and returns NoChange
 * when the stored point did not move, so WorldDraw reruns only on movement. WorldDraw converts the
 * points to 2D in _plane and feeds them to Breaking.GetBreakLine. It turns each returned vertex
 * and bulge list into a temporary polyline or line, draws it and disposes it, so nothing is added
 * to the drawing here.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

using Telrarex.Entities;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        partial class BreakingJig : DrawJig
        {
            protected override bool WorldDraw(WorldDraw draw)
            {
                // Inner masking draws one break line while the second point is picked (step 0),
                // then a parallelogram once the skew point is known. Every other masking type
                // draws a closed rectangle of four linear break lines.
                if (_maskingType == BreakingMaskingType.Inner)
                {
                    // The side flag depends on world Y alone: insertion (0,0) and second point
                    // (10,-5) give true, and second point (10,5) gives false.
                    if (_step == 0)
                    {
                        var bvxs = Breaking.GetBreakLine(_type,
                            _insPnt.Convert2d(_plane),
                            _insPnt.Convert2d(_plane).GetVectorTo(_secPnt.Convert2d(_plane)),
                            GetStyle(), true, _secPnt.Y < _insPnt.Y, _scale, false);

                        // The normal is set to the plane normal so the 2D break vertices are laid
                        // out in _plane. Each vertex is appended at the current end to keep the
                        // order GetBreakLine returned, with its bulge and zero widths.
                        var poly = new Polyline();

                        poly.Normal = _plane.Normal;
                        foreach (var bvx in bvxs)
                        {
                            poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                        }

                        poly.WorldDraw(draw);

                        // The polyline only feeds the preview and is never added to a database, so
                        // it is disposed right after drawing.
                        poly.Dispose();
                    }
                    else
                    {
                        // This is the signed-area determinant of the triangle (ins, sec, skew) in
                        // world XY. It is positive when the skew point lies counter-clockwise of
                        // the direction ins to sec. For ins (0,0), sec (10,0) and skew (10,5) it
                        // gives 10*5 = 50, so the flag is true.
                        bool isRight = _secPnt.X * _skewPnt.Y + _insPnt.X * _secPnt.Y + _insPnt.Y * _skewPnt.X -
                        ((_insPnt.Y * _secPnt.X + _secPnt.Y * _skewPnt.X + _insPnt.X * _skewPnt.Y)) > 0;

                        // The first edge ins to sec becomes a break line only for Both or First.
                        // Otherwise it is a plain segment, so the outline stays closed.
                        if (_lines == BreakingLines.Both || _lines == BreakingLines.First)
                        {
                            var bvxs = Breaking.GetBreakLine(_type,
                                _insPnt.Convert2d(_plane),
                                _insPnt.Convert2d(_plane).GetVectorTo(_secPnt.Convert2d(_plane)),
                                GetStyle(), true, isRight, _scale, false);

                            var poly = new Polyline();

                            poly.Normal = _plane.Normal;
                            foreach (var bvx in bvxs)
                            {
                                poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                            }

                            poly.WorldDraw(draw);

                            poly.Dispose();
                        }
                        else
                        {
                            var ln = new Line(_insPnt, _secPnt);
                            ln.WorldDraw(draw);
                            ln.Dispose();
                        }

                        if (_lines == BreakingLines.Both || _lines == BreakingLines.Second)
                        {
                            // The opposite edge starts at the skew point and runs along sec to
                            // ins, parallel to the first edge. It reuses the same side flag and
                            // ends at skew + (ins - sec).
                            var bvxs = Breaking.GetBreakLine(_type,
                                _skewPnt.Convert2d(_plane),
                                _secPnt.Convert2d(_plane).GetVectorTo(_insPnt.Convert2d(_plane)),
                                GetStyle(), true, isRight, _scale, false);

                            var poly = new Polyline();

                            poly.Normal = _plane.Normal;
                            foreach (var bvx in bvxs)
                            {
                                poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                            }

                            poly.WorldDraw(draw);

                            poly.Dispose();
                        }
                        else
                        {
                            // Plain segment on the same span as the second break line, for Both
                            // and Second off.
                            var ln = new Line(_skewPnt, _skewPnt + _secPnt.GetVectorTo(_insPnt));
                            ln.WorldDraw(draw);
                            ln.Dispose();
                        }

                        // The two connecting sides both use the vector sec to skew. The outline is
                        // ins, sec, skew, ins + (skew - sec), which meets the end of the opposite
                        // edge.
                        var l1 = new Line(_insPnt, _insPnt + _secPnt.GetVectorTo(_skewPnt));
                        var l2 = new Line(_secPnt, _secPnt + _secPnt.GetVectorTo(_skewPnt));

                        l1.WorldDraw(draw);
                        l2.WorldDraw(draw);

                        l1.Dispose();
                        l2.Dispose();
                    }
                }
                else
                {
                    // p1 and p2 are opposite corners of an axis-aligned rectangle in plane
                    // coordinates, and p3 and p4 are the other two. For p1 (0,0) and p2 (10,5),
                    // the sides run (0,0) to (0,5) to (10,5) to (10,0) and back. Each side is a
                    // Linear break line whatever _type holds.
                    var p1 = _insPnt.Convert2d(_plane);
                    var p2 = _secPnt.Convert2d(_plane);

                    var p3 = new Point2d(p1.X, p2.Y);
                    var p4 = new Point2d(p2.X, p1.Y);

                    var bvxs = Breaking.GetBreakLine(BreakingType.Linear,
                        p1, 
                        p1.GetVectorTo(p3),
                        GetStyle(), true, true, _scale, false);

                    var poly = new Polyline();

                    poly.Normal = _plane.Normal;
                    foreach (var bvx in bvxs)
                    {
                        poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                    }

                    poly.WorldDraw(draw);

                    poly.Dispose();

                    bvxs = Breaking.GetBreakLine(BreakingType.Linear,
                        p3,
                        p3.GetVectorTo(p2),
                        GetStyle(), true, true, _scale, false);

                    poly = new Polyline();

                    poly.Normal = _plane.Normal;
                    foreach (var bvx in bvxs)
                    {
                        poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                    }

                    poly.WorldDraw(draw);

                    poly.Dispose();

                    bvxs = Breaking.GetBreakLine(BreakingType.Linear,
                        p2,
                        p2.GetVectorTo(p4),
                        GetStyle(), true, true, _scale, false);

                    poly = new Polyline();

                    poly.Normal = _plane.Normal;
                    foreach (var bvx in bvxs)
                    {
                        poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                    }

                    poly.WorldDraw(draw);

                    poly.Dispose();

                    bvxs = Breaking.GetBreakLine(BreakingType.Linear,
                        p4,
                        p4.GetVectorTo(p1),
                        GetStyle(), true, true, _scale, false);

                    poly = new Polyline();

                    poly.Normal = _plane.Normal;
                    foreach (var bvx in bvxs)
                    {
                        poly.AddVertexAt(poly.NumberOfVertices, bvx.Vertex, bvx.Bulge, 0, 0);
                    }

                    poly.WorldDraw(draw);

                    poly.Dispose();
                }

                return true;
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                PromptPointResult promptPointRes;
                JigPromptPointOptions promptOptions = new JigPromptPointOptions();
                // Points are accepted in 3D, and the skew stage projects them back into the plane.
                promptOptions.UserInputControls = UserInputControls.Accept3dCoordinates;
                
                if (_step == 0)
                {
                    promptOptions.Message = Properties.Resources.EnterSecondPoint;
                    // In stage 0 the rubber band is drawn from the insertion point.
                    promptOptions.BasePoint = _insPnt;
                    promptOptions.UseBasePoint = true;

                    promptPointRes = prompts.AcquirePoint(promptOptions);
                    
                    // The new point is stored before the status check below. Returning NoChange
                    // for an unchanged point skips a redraw.
                    var lastPnt = _secPnt;
                    
                    _secPnt = promptPointRes.Value;
                    
                    if (lastPnt.IsEqualTo(_secPnt))
                        return SamplerStatus.NoChange;
                }
                else
                {
                    promptOptions.Message = Properties.Resources.EnterSkewPoint;

                    promptPointRes = prompts.AcquirePoint(promptOptions);

                    // The skew point is constrained to the line through _secPnt perpendicular to
                    // ins to sec in the plane. The cursor offset is projected onto that normal
                    // direction. For ins (0,0,0), sec (10,0,0), a Z normal and cursor (13,4,0):
                    // v1n = (0,1,0), v2 = (3,4,0), dist = 4, and the skew point becomes (10,4,0).
                    var v1 = _insPnt.GetVectorTo(_secPnt);
                    v1 = v1.RotateBy(Math.PI * 0.5, _plane.Normal);
                    var v1n = v1.GetNormal();

                    var v2 = _secPnt.GetVectorTo(promptPointRes.Value);

                    var dist = v2.DotProduct(v1n);

                    var newSkewPnt = _secPnt + v1n * dist;

                    var lastPnt = _skewPnt;

                    _skewPnt = newSkewPnt;

                    if (lastPnt.IsEqualTo(_skewPnt))
                        return SamplerStatus.NoChange;
                }

                // Cancel is checked only after the NoChange test, so an unchanged point returns
                // NoChange even on cancel.
                if (promptPointRes.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;

                return SamplerStatus.OK;
            }

        }
    }
}
