/*
 * Helpers for AutoCAD lightweight polylines: they move points between world and plane coordinates,
 * measure distances along the curve, copy polylines to and from bulge-vertex lists and hatch
 * loops, build hatches, and trace an offset outline. DrawOffsetForm drives the offset work. It
 * walks the line and arc segments found by GetSegment and GetLastSegment. For each pair of
 * neighbours it asks GetOffsetSegment where their offsets meet, and falls back to
 * ConstructRounding when they do not. Each resulting vertex and bulge goes into a caller-supplied
 * BulgeVertexCollection. Bulges come from sweep angles as tan(angle/4), signed through
 * IsArcClockwise. The class holds no fields; all state travels through arguments, ref/out
 * parameters and the caller's collections.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
namespace Telrarex.Helpers
{
    internal static class PolylineHelper
    {
        /// <summary>
        /// Adds the plane origin's offset from the world origin before projecting, so the input is
        /// read as relative to the plane origin. This is the counterpart of Convert2dPoint, which
        /// builds its result from the world origin rather than from the plane origin.
        /// </summary>
        public static Point2d Convert3dPoint(Polyline pline, Point3d point)
        {
            var plane = pline.GetPlane();
            var o = plane.GetCoordinateSystem().Origin;
            return (point + (o - new Point3d())).Convert2d(plane);
        }
        /// <summary>
        /// Same shift-then-project as the overload above, for callers that already hold the plane.
        /// </summary>
        public static Point2d Convert3dPoint(Plane plane, Point3d point)
        {
            var o = plane.GetCoordinateSystem().Origin;
            return (point + (o - new Point3d())).Convert2d(plane);
        }
        public static Point3d Convert2dPoint(Polyline pline, Point2d point)
        {
            // Only the plane axes are used, so the result is the 2D point laid along the plane's X
            // and Y axes starting at the world origin. For example, (3,4) with world-aligned axes
            // gives (3,4,0), whatever the plane's elevation.
            var cs = pline.GetPlane().GetCoordinateSystem();
            return new Point3d() + point.X * cs.Xaxis + point.Y * cs.Yaxis;
        }
        /// <summary>
        /// Lifts the point onto srcPlane, then casts a line along srcPlane's normal onto dstPlane.
        /// </summary>
        public static Point3d Convert2dPointToPlane(Point2d point, Plane srcPlane, Plane dstPlane)
        {
            var org = new Point3d(srcPlane, point);
            var l = new Line3d(org, srcPlane.Normal);
            var p = l.IntersectWith(dstPlane);
            // When the planes are parallel there is no single intersection, so the point on
            // srcPlane is returned unchanged.
            if (p == null || p.Length != 1) return org;
            return p[0];
        }
        /// <summary>
        /// Wraps Polyline.GetDistAtPoint, which throws for points it does not accept on the curve.
        /// The fallback returns the full length for the end point (tolerance comparison) and 0 for
        /// anything else.
        /// </summary>
        public static double GetDistAtPoint(Polyline pline, Point3d point)
        {
            try
            {
                return pline.GetDistAtPoint(point);
            }
            catch (System.Exception)
            {
                if (point.IsEqualTo(pline.EndPoint))
                    return pline.Length;

                return 0;
            }
        }
        /// <summary>
        /// Sums the lengths of segments 0 to segmNum-1, giving the distance from the polyline start
        /// to the start of segment segmNum. Segments that are neither line nor arc add nothing. For
        /// example, a line of length 3 followed by a half circle of radius 1, with segmNum = 2,
        /// gives 3 + π.
        /// </summary>
        public static double GetLengthOfSegments(this Polyline pline, int segmNum)
        {
            double length = 0;
            for (int i = 0; i < segmNum; i++)
            {
                var type = pline.GetSegmentType(i);
                if (type == SegmentType.Line)
                {
                    length += pline.GetLineSegment2dAt(i).Length;
                }
                else if (type == SegmentType.Arc)
                {
                    CircularArc2d arc = pline.GetArcSegment2dAt(i);
                    // The arc's parameters are its angles, so evaluating from StartAngle to
                    // EndAngle yields the whole arc length.
                    length += arc.GetLength(arc.StartAngle, arc.EndAngle);
                }
            }
            return length;
        }
        public static void AddPointToPolyline(Polyline pline, Point2d point, double bulge)
        {
            // Appending at NumberOfVertices keeps vertex order equal to loop order; start and end
            // widths are set to zero.
            pline.AddVertexAt(pline.NumberOfVertices, point, bulge, 0, 0);
        }
        /// <summary>
        /// Builds an unsaved polyline from a loop. Each vertex is laid along the base plane's axes,
        /// projected back into that plane, and the finished polyline is then moved with
        /// PlaneToWorld. The Closed flag is not set, so closure depends on the loop repeating its
        /// first vertex.
        /// </summary>
        public static Polyline ConstructPolylineFromBulgeVertexCollection(Polyline basePolyline, BulgeVertexCollection loop)
        {
            Polyline pl = new Polyline(loop.Count);
            foreach (BulgeVertex kv in loop)
            {
                var p3d = PolylineHelper.Convert2dPoint(basePolyline, kv.Vertex);
                var p2d = p3d.Convert2d(basePolyline.GetPlane());

                PolylineHelper.AddPointToPolyline(pl, p2d, kv.Bulge);
            }
            pl.TransformBy(Matrix3d.PlaneToWorld(basePolyline.GetPlane()));
            return pl;
        }
        /// <summary>
        /// Each vertex carries the bulge of the segment that starts there. For a closed polyline
        /// the first vertex is repeated with bulge 0, so the loop ends where it began. The last
        /// real vertex's bulge then describes the closing segment.
        /// </summary>
        public static void ConstructBulgeVertexCollectionFromPolyline(Polyline pline, BulgeVertexCollection loop)
        {
            for (int i = 0; i < pline.NumberOfVertices; i++)
                loop.Add(new BulgeVertex(pline.GetPoint2dAt(i), pline.GetBulgeAt(i)));

            if (pline.Closed)
                loop.Add(new BulgeVertex(pline.GetPoint2dAt(0), 0));
        }
        /// <summary>
        /// Copies vertices and bulges only; widths become zero through AddPointToPolyline. Closed
        /// is set after the plane transform and matches the source.
        /// </summary>
        public static Polyline ConstructPolylineFromBasePolyline(Polyline basePolyline)
        {
            Polyline pl = new Polyline(basePolyline.NumberOfVertices);
            var plane = basePolyline.GetPlane();
            for (int i = 0; i < basePolyline.NumberOfVertices; i++)
                PolylineHelper.AddPointToPolyline(pl, basePolyline.GetPoint3dAt(i).Convert2d(plane), basePolyline.GetBulgeAt(i));
            pl.TransformBy(Matrix3d.PlaneToWorld(plane));
            pl.Closed = basePolyline.Closed;
            return pl;
        }
        /// <summary>
        /// Creates a patterned hatch in the polyline's plane with the polyline's properties. It is
        /// added to entitySet only if the loop evaluates; any failure in the second attempt is
        /// swallowed and nothing is added.
        /// </summary>
        public static void DrawHatchInArea(Polyline pline, DBObjectCollection entitySet, HatchLoop loop, string hatchPattern, double step, double angle)
        {
            Hatch h = new Hatch();
            // Transforming the new hatch by the plane-to-world matrix puts it in the polyline's
            // plane, so the loop's 2D vertices are read in the same coordinates as the polyline's
            // own.
            h.TransformBy(Matrix3d.PlaneToWorld(pline.GetPlane()));
            h.SetDatabaseDefaults();
            h.SetPropertiesFrom(pline);

            //Хэтч назначается на полилинию до верного определения значений шага и угла штриховки. Поэтому устанавливаем свойства в try-catch блоке
            bool firstAttemptFailed = false;
            // First try: scale and angle before the pattern.
            try
            {
                h.PatternScale = step;
                h.PatternAngle = angle;
                h.SetHatchPattern(HatchPatternType.PreDefined, hatchPattern);
            }
            catch
            {
                // This flag is set when the first attempt failed. It triggers a
                // retry that sets the pattern before the scale and angle.
                firstAttemptFailed = true;
            }

            try
            {
                // Retry order puts the pattern first, so scale and angle are applied to an
                // existing pattern.
                if (firstAttemptFailed)
                {
                    h.SetHatchPattern(HatchPatternType.PreDefined, hatchPattern);
                    h.PatternScale = step;
                    h.PatternAngle = angle;
                }
                // The loop must be appended before EvaluateHatch. Only a hatch that evaluated
                // reaches entitySet, and the caller then owns it.
                h.AppendLoop(loop);
                h.EvaluateHatch(true);
                entitySet.Add(h);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same placement as DrawHatchInArea but with a solid fill. Setting the pattern is outside
        /// the try, so a failure there propagates, while loop or evaluation failures only leave the
        /// hatch out.
        /// </summary>
        public static void DrawSolidHatchInArea(Polyline pline, DBObjectCollection entitySet, HatchLoop loop)
        {
            Hatch h = new Hatch();
            h.TransformBy(Matrix3d.PlaneToWorld(pline.GetPlane()));
            h.SetDatabaseDefaults();
            h.SetPropertiesFrom(pline);
            h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            try
            {
                h.AppendLoop(loop);
                h.EvaluateHatch(true);
                entitySet.Add(h);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// A closed polyline has one extra, closing segment. With 4 vertices that gives 4 segments
        /// when closed and 3 when open; an open polyline with no vertices gives -1.
        /// </summary>
        public static int GetSegmentsNumber(this Polyline pline)
        {
            if (pline.Closed)
                return pline.NumberOfVertices;
            else
                return pline.NumberOfVertices - 1;
        }
        public static Point2d GetEndVertex(Polyline pline)
        {
            // A closed polyline's path ends back at vertex 0.
            if (pline.Closed)
                return pline.GetPoint2dAt(0);
            else
                return pline.GetPoint2dAt(pline.NumberOfVertices - 1);
        }
        /// <summary>
        /// Returns a new external loop tracing the polyline backwards. Walking an arc in the
        /// opposite direction flips its turning sense, so each bulge is negated. The bulge of
        /// segment j-1, stored at vertex j-1, moves onto vertex j. Trace for an open polyline
        /// V0,V1,V2 with bulges b0,b1: (V2,-b1), (V1,-b0), (V0,0). Closed with three vertices:
        /// (V0,-b2), (V2,-b1), (V1,-b0), (V0,0).
        /// </summary>
        public static HatchLoop AddReversePolylineToHatchLoop(Polyline pline)
        {
            HatchLoop addedLoop = new HatchLoop(HatchLoopTypes.External);
            int segmentsNumber = PolylineHelper.GetSegmentsNumber(pline);
            addedLoop.Polyline.Add(new BulgeVertex(PolylineHelper.GetEndVertex(pline), -pline.GetBulgeAt(segmentsNumber - 1)));
            for (int j = segmentsNumber - 1; j >= 1; j--)
                addedLoop.Polyline.Add(new BulgeVertex(pline.GetPoint2dAt(j), -pline.GetBulgeAt(j - 1)));
            addedLoop.Polyline.Add(new BulgeVertex(pline.GetPoint2dAt(0), 0));
            return addedLoop;
        }
        /// <summary>
        /// Scans forward from startIndex for the first line or arc segment and returns its index
        /// with the 2D segment. Other segment types are skipped. If none is found, the result
        /// equals GetSegmentsNumber and segment stays null, which callers test with &gt;=.
        /// </summary>
        public static int GetSegment(this Polyline pline, int startIndex, out Curve2d segment)
        {
            segment = null;
            for (; startIndex < PolylineHelper.GetSegmentsNumber(pline); startIndex++)
            {
                //Если отрезок полилинии - линия, то сделать новый объект, иначе и отрезок полилинии - дуга, то сделать новый объект
                SegmentType type = pline.GetSegmentType(startIndex);
                if (type == SegmentType.Line)
                {
                    LineSegment2d line = pline.GetLineSegment2dAt(startIndex);
                    segment = line;
                    return startIndex;
                }
                else if (type == SegmentType.Arc)
                {
                    CircularArc2d arc = pline.GetArcSegment2dAt(startIndex);
                    segment = arc;
                    return startIndex;
                }
            }
            return startIndex;
        }

        /// <summary>
        /// Mirror of GetSegment that scans backwards from the last segment. If no line or arc
        /// exists it returns -1 with segment null.
        /// </summary>
        public static int GetLastSegment(this Polyline pline, out Curve2d segment)
        {
            segment = null;
            int startIndex = PolylineHelper.GetSegmentsNumber(pline) - 1;
            for (; startIndex >= 0; startIndex--)
            {
                //Если отрезок полилинии - линия, то сделать новый объект, иначе и отрезок полилинии - дуга, то сделать новый объект
                SegmentType type = pline.GetSegmentType(startIndex);
                if (type == SegmentType.Line)
                {
                    LineSegment2d line = pline.GetLineSegment2dAt(startIndex);
                    segment = line;
                    return startIndex;
                }
                else if (type == SegmentType.Arc)
                {
                    CircularArc2d arc = pline.GetArcSegment2dAt(startIndex);
                    segment = arc;
                    return startIndex;
                }
            }
            return startIndex;
        }

        /// <summary>
        /// Gives the side vector used to offset a segment. For a line it is the direction's
        /// perpendicular. For an arc it is the unit radial vector at the arc start times
        /// IsArcClockwise, so a positive offset moves toward the centre when the bulge is positive
        /// and away from it when negative. An out-of-range index or another segment type yields the
        /// zero vector.
        /// </summary>
        public static Vector2d GetSegmentsOrthoVector(Polyline pline, int index)
        {
            Vector2d v;
            if (index < GetSegmentsNumber(pline))
            {
                SegmentType type = pline.GetSegmentType(index);
                if (type == SegmentType.Line)
                {
                    LineSegment2d line = pline.GetLineSegment2dAt(index);
                    v = line.Direction.GetPerpendicularVector();
                    return v;
                }
                else if (type == SegmentType.Arc)
                {
                    CircularArc2d arc = pline.GetArcSegment2dAt(index);
                    v = arc.StartPoint - arc.Center;
                    v = v / v.Length * IsArcClockwise(pline, index);
                    return v;
                }
            }
            return new Vector2d();
        }
        /// <summary>
        /// Curve-only variant that takes the arc's sense from IsClockWise instead of a polyline
        /// bulge: clockwise arcs point outward, the others toward the centre. isStart picks the
        /// radial at the start or the end point; the line case ignores it.
        /// </summary>
        public static Vector2d GetSegmentsOrthoVector(this Curve2d curve, bool isStart)
        {
            Vector2d v;
            if (curve is LineSegment2d)
            {
                var line = curve as LineSegment2d;
                v = line.Direction.GetPerpendicularVector();
                return v;
            }
            else if (curve is CircularArc2d)
            {
                CircularArc2d arc = curve as CircularArc2d;
                if (isStart)
                    v = arc.StartPoint - arc.Center;
                else
                    v = arc.EndPoint - arc.Center;

                v = v / v.Length * (arc.IsClockWise ? 1 : -1);
                return v;
            }
            return new Vector2d();
        }
        /// <summary>
        /// A Line entity is returned as the same object. For a polyline, a new, unsaved Line is
        /// built from the straight segment under the picked point. Arcs and other entity types give
        /// null.
        /// </summary>
        public static Line GetLineSegmentAtPickedPoint(Transaction tr, DBObject entity, Point3d pickedPoint)
        {
            if (entity is Line)
            {
                return entity as Line;
            }
            else if (entity is Polyline)
            {
                Polyline pline = entity as Polyline;
                var ls = GetLineSegmentAtPickedPoint(pline, pickedPoint);
                if (ls == null)
                    return null;
                return new Line(ls.StartPoint, ls.EndPoint);
            }
            return null;
        }
        /// <summary>
        /// Locates the segment holding the point closest to the pick by comparing distances along
        /// the curve. It advances through vertices until a vertex's distance reaches the pick's
        /// distance, then steps back to the segment before that vertex.
        /// </summary>
        static LineSegment3d GetLineSegmentAtPickedPoint(Polyline pline, Point3d pickedPoint)
        {
            var dist = GetDistAtPoint(pline, pline.GetClosestPointTo(pickedPoint, false));
            double d = 0;
            int i = 1;
            // Trace for an open polyline with vertex distances 0, 5 and 10 and a pick at 7: i=1
            // gives d=5, i=2 gives d=10, and the loop exits with i=3. The else branch then yields
            // max(1,0)=1, the segment from 5 to 10. A pick at the start skips the loop and clamps
            // to 0.
            while (d < dist && i < pline.NumberOfVertices)
            {
                d = GetDistAtPoint(pline, pline.GetPoint3dAt(i++));
            }
            // On a closed polyline a pick on the closing segment leaves d below dist after the
            // last vertex. For vertices at 0, 5, 10, 15 with length 20 and a pick at 17, i ends at
            // 4 and is decremented to 3, the closing segment.
            if (pline.Closed && d < dist)
                i--;
            else
                i = Math.Max(i - 2, 0);
            if (pline.GetSegmentType(i) != SegmentType.Line)
                return null;
            return pline.GetLineSegmentAt(i);
        }
        /// <summary>
        /// Maps the stored bulge to the sense used by the offset code: a positive bulge gives -1, a
        /// negative bulge gives +1, and a straight segment gives 0.
        /// </summary>
        public static int IsArcClockwise(Polyline pline, int index)
        {
            return -Math.Sign(pline.GetBulgeAt(index));
        }
        /// <summary>
        /// Used when two offset segments do not meet. The corner (curCurve.EndPoint) is treated as
        /// a zero-radius arc, whose offset is a circle of radius |offset| round the corner.
        /// Vertices are found where each offset touches that circle, and the rounding arc between
        /// them gets its bulge here. startPoint is moved to the rounding start. The returned vertex
        /// is the rounding end, carrying the rounding arc's bulge.
        /// </summary>
        public static BulgeVertex ConstructRounding(DBObjectCollection entitySet, BulgeVertexCollection loop,
            Curve2d curCurve, Curve2d nextCurve, ref Point2d startPoint, bool addStart, double offset, int curClockwise, int nextClockwise)
        {
            var middlePoint2 = new CircularArc2d(curCurve.EndPoint, 0);
            //Исходное положение начальной точки дуги вычисляется как точка сопряжения отступа линии и дуги, поэтому нужны обе начальные точки
            BulgeVertex bvch1 = PolylineHelper.GetOffsetSegment(curCurve, middlePoint2, startPoint, offset, curClockwise, 1);
            if (bvch1 == null) return bvch1;
            // When addStart is set, the span leading into the corner is written before startPoint
            // moves. DrawOffsetForm sets it in its main loop, where no other code writes that
            // span.
            if (addStart) loop.Add(new BulgeVertex(startPoint, bvch1.Bulge));
            startPoint = bvch1.Vertex;
            // Here the corner circle is the current curve, so the arc branch of GetOffsetSegment
            // finds the rounding end on nextCurve's offset. Its bulge is replaced below.
            bvch1 = GetOffsetSegment(middlePoint2, nextCurve, startPoint, offset, 1, nextClockwise);
            if (bvch1 == null) return bvch1;
            //Построение дуги скругления
            var middlePoint = bvch1.Vertex;
            Vector2d v1 = startPoint - middlePoint2.Center;
            Vector2d v2 = middlePoint - middlePoint2.Center;
            // Rounding start and end on the same ray means no sweep, so the join is straight.
            if (v1.IsCodirectionalTo(v2))
                bvch1.Bulge = 0;
            else
            {
                // GetAngleTo is unsigned (0 to π). The true sense comes from comparing the corner
                // ray v1 with a tangent derived from curCurve's side vector at its end; the sign
                // of that 2D cross product sets clock.
                var angle = v1.GetAngleTo(v2);
                Vector2d vArc = -GetSegmentsOrthoVector(curCurve, false).GetPerpendicularVector();
                var zResult = v1.X * vArc.Y - v1.Y * vArc.X;
                int clock = 1;
                if (zResult < 0) clock = -1;
                zResult = v1.X * v2.Y - v1.Y * v2.X;
                // If v2 lies on the other side of v1 from the turning sense, the arc goes the long
                // way round. An unsigned angle of π/2 then becomes 3π/2.
                if (zResult * clock < 0)
                    angle = 2 * Math.PI - angle;
                // Bulge is tan(sweep/4). For example, a quarter turn gives tan(π/8) ≈ 0.414,
                // signed by clock.
                bvch1.Bulge = Math.Tan(angle / 4) * clock;
            }
            return bvch1;
        }
        /// <summary>
        /// Рассчитать выпуклость отрезка.
        /// vertexNo - индекс вершины, с которой начинается растягивание.
        /// pline - полилиния, на которой расположены рассматриваемые отрезоки. Требуется для установки новой выпуклости.
        /// newPoint - новое положение вершины полилинии.
        /// IsArc - является ли отрезок дугой
        /// </summary>
        public static double GetBulgeToPoint(Polyline pline, int vertexNo, Point3d newPoint, bool IsArc)
        {
            // Finds the bulge of an arc that leaves vertexNo tangent to the incoming direction and
            // ends at newPoint. Non-arc requests return 0.
            if (IsArc)
            {
                Point3d pt0;
                Vector3d tm;
                if (vertexNo > 0)
                {
                    pt0 = pline.GetPoint3dAt(vertexNo);
                    // The incoming tangent is the previous arc's tangent at the vertex, negated,
                    // or the previous line's direction. Other segment types return 0.
                    if (pline.GetSegmentType(vertexNo - 1) == SegmentType.Arc)
                        tm = -pline.GetArcSegmentAt(vertexNo - 1).GetTangent(pt0).Direction;
                    else if (pline.GetSegmentType(vertexNo - 1) == SegmentType.Line)
                        tm = (pline.GetLineSegmentAt(vertexNo - 1).Direction);
                    else
                        return 0;
                }
                else
                {
                    // The first vertex has no incoming segment, so the plane's X axis stands in as
                    // the tangent.
                    pt0 = pline.StartPoint;
                    tm = pline.GetPlane().GetCoordinateSystem().Xaxis;
                }
                Vector3d nCh = newPoint - pt0;
                // A target directly behind the tangent cannot be reached by a tangent arc, so NaN
                // is returned.
                if ((-nCh).IsCodirectionalTo(tm))
                    return double.NaN;

                var angle = tm.GetAngleTo(nCh);

                // The cross product of chord and tangent, compared with the polyline normal, gives
                // the bulge sign.
                var zResult = nCh.CrossProduct(tm);
                double clockwise = 1;
                if (zResult.IsCodirectionalTo(pline.Normal))
                    clockwise = -1;

                bool upClock = false;
                // Both branches end with a sweep of twice the tangent–chord angle. θ = 2π/3
                // becomes π/3, then 2π/3, then 4π/3, while θ = π/4 gives π/2 and a bulge magnitude
                // of tan(π/8).
                if (angle > Math.PI / 2)
                {
                    angle = Math.PI - angle;
                    upClock = true;
                }
                angle = 2 * angle;
                if (upClock)
                    angle = 2 * Math.PI - angle;
                return clockwise * Math.Tan(angle / 4);
            }
            return 0;
        }
        /// <summary>
        /// Bulge of an arc swept around a centre from startVector to endVector. isClockwise follows
        /// the IsArcClockwise convention, and the returned sign is -isClockwise. Identical
        /// directions give 0, since a full turn cannot be expressed this way.
        /// </summary>
        public static double GetBulge(Vector3d startVector, Vector3d endVector, Vector3d normal, int isClockwise)
        {
            if (startVector.IsCodirectionalTo(endVector))
                return 0;

            var angle = startVector.GetAngleTo(endVector);
            // The cross product's orientation against the normal gives the short-way sense. When
            // clock times the requested sense is positive, the sweep is taken the long way.
            var zResult = startVector.CrossProduct(endVector);
            int clock = 1;
            if (zResult.IsCodirectionalTo(normal))
                clock = -1;
            if (clock * isClockwise > 0)
                angle = 2 * Math.PI - angle;
            return -isClockwise * Math.Tan(angle / 4);
        }
        /// <summary>
        /// 2D form: a positive cross product means endVector is counter-clockwise from startVector
        /// the short way. Trace with (1,0) to (0,1): z = 1. isClockwise = -1 keeps π/2 and returns
        /// tan(π/8) ≈ 0.414. isClockwise = 1 switches to 3π/2 and returns -tan(3π/8) ≈ -2.414.
        /// </summary>
        public static double GetBulge(Vector2d startVector, Vector2d endVector, int isClockwise)
        {
            if (startVector.IsCodirectionalTo(endVector))
                return 0;

            var angle = startVector.GetAngleTo(endVector);
            var zResult = startVector.X * endVector.Y - startVector.Y * endVector.X;
            if (isClockwise * zResult > 0)
                angle = 2 * Math.PI - angle;

            return -isClockwise * Math.Tan(angle / 4);
        }
        /// <summary>
        /// Получить вектор к плоскости отрезка в его точке.
        /// </summary>
        /// <param name="pline">Полилиния, содержащая отрезок</param>
        /// <param name="segmentIndex">Индекс отрезка в полилинии</param>
        /// <param name="point">Точка отрезка</param>
        /// <returns>Орт к плоскости отрезка</returns>
        public static Vector3d GetOrthoAtPoint(Polyline pline, int segmentIndex, Point3d point)
        {
            var st = pline.GetSegmentType(segmentIndex);
            // For a line, direction × normal is normalized and negated.
            if (st == SegmentType.Line)
            {
                var ls = pline.GetLineSegmentAt(segmentIndex);
                var vls = ls.Direction;
                vls = vls.CrossProduct(pline.Normal);
                return -vls.GetNormal();
            }
            else if (st == SegmentType.Arc)
            {
                // For an arc, the radial unit vector at the point is scaled by IsArcClockwise, the
                // same side rule used for offsets. Other segment types return the X axis.
                var arc = pline.GetArcSegmentAt(segmentIndex);
                int clockwise = PolylineHelper.IsArcClockwise(pline, segmentIndex);
                var v = point - arc.Center;
                return clockwise * v.GetNormal();
            }
            return Vector3d.XAxis;
        }
        /// <summary>
        /// Offsets segment and nextSegment by offset and intersects them. It returns the vertex
        /// where segment's offset ends, with the bulge of that offset from startPoint to the vertex
        /// (0 for lines). Lines always shift along their direction's perpendicular, while arcs
        /// change radius by offset times their sense. null means the offsets have no usable meeting
        /// point.
        /// </summary>
        public static BulgeVertex GetOffsetSegment(this Curve2d segment, Curve2d nextSegment, Point2d startPoint, double offset, int curClockwise, int nextClockwise)
        {
            if (segment is LineSegment2d)
            {
                Line2d curOffset = PolylineHelper.GetOffsetCurve(segment, offset, 1) as Line2d;
                if (nextSegment is LineSegment2d)
                {
                    Line2d nextOffset = PolylineHelper.GetOffsetCurve(nextSegment, offset, 1) as Line2d;
                    Point2d[] ch = curOffset.IntersectWith(nextOffset);
                    // Parallel offset lines give no single intersection. If both arguments compare
                    // equal, as DrawOffsetForm arranges for the last segment of an open polyline,
                    // the end point is pushed sideways by offset to close the outline.
                    if (ch == null || ch.Length != 1)
                    {
                        if (segment == nextSegment)
                        {
                            Vector2d perp = (segment.EndPoint - segment.StartPoint).GetPerpendicularVector();
                            perp = perp * offset / perp.Length;
                            return new BulgeVertex(segment.EndPoint + perp, 0);
                        }
                        else
                            return null;
                    }
                    Point2d chPoint = ch[0];
                    return new BulgeVertex(chPoint, 0);
                }
                else if (nextSegment is CircularArc2d)
                {
                    CircularArc2d nextOffset = PolylineHelper.GetOffsetCurve(nextSegment, offset, nextClockwise) as CircularArc2d;
                    Point2d[] ch = nextOffset.IntersectWith(curOffset);
                    if (ch == null || ch.Length == 0)
                        return null;
                    Point2d chPoint;
                    // A line can cut the offset circle twice; the cut nearer the corner is kept.
                    if (ch.Length == 2 && ch[0].GetDistanceTo(segment.EndPoint) > ch[1].GetDistanceTo(segment.EndPoint))
                        chPoint = ch[1];
                    else
                        chPoint = ch[0];
                    return new BulgeVertex(chPoint, 0);
                }
                else
                    return null;
            }
            else if (segment is CircularArc2d)
            {
                // The arc's offset radius depends on curClockwise, so the same offset moves arcs
                // of opposite sense to opposite sides.
                CircularArc2d curOffset = PolylineHelper.GetOffsetCurve(segment, offset, curClockwise) as CircularArc2d;
                if (nextSegment is LineSegment2d)
                {
                    Line2d nextOffset = PolylineHelper.GetOffsetCurve(nextSegment, offset, 1) as Line2d;
                    //Если линия идет внутрь дуги, то он вернет ноль точек пересечения, поэтому необходимо проверить ситуацию, когда дуга идет наружу
                    //https://forums.autodesk.com/t5/net-forum/circulararc2d-intersectwith-returns-null-data-not-clear/td-p/8783552
                    Point2d[] ch = curOffset.IntersectWith(nextOffset);
                    if (ch == null || ch.Length == 0)
                        return null;
                    Point2d chPoint;
                    // Of two cuts, the one nearer the next line's start, the corner, is kept.
                    if (ch.Length == 2 && ch[0].GetDistanceTo(nextSegment.StartPoint) > ch[1].GetDistanceTo(nextSegment.StartPoint))
                        chPoint = ch[1];
                    else
                        chPoint = ch[0];
                    // The bulge covers the offset arc from where the previous step ended to this
                    // join.
                    double bulge = GetBulge(startPoint - curOffset.Center, chPoint - curOffset.Center, curClockwise);
                    return new BulgeVertex(chPoint, bulge);
                }
                else if (nextSegment is CircularArc2d)
                {
                    CircularArc2d nextOffset = PolylineHelper.GetOffsetCurve(nextSegment, offset, nextClockwise) as CircularArc2d;
                    //Если линия идет внутрь дуги, то он вернет ноль точек пересечения, поэтому необходимо проверить ситуацию, когда дуга идет наружу
                    //https://forums.autodesk.com/t5/net-forum/circulararc2d-intersectwith-returns-null-data-not-clear/td-p/8783552
                    Point2d[] ch = nextOffset.IntersectWith(curOffset);
                    Point2d chPoint;
                    // Concentric circles do not intersect; when their radii also match within
                    // tolerance they touch everywhere, and one join point is chosen instead.
                    if (ch == null || ch.Length == 0)
                        if ((nextOffset.Center - curOffset.Center).IsZeroLength())
                            if (nextOffset.Radius - curOffset.Radius < Tolerance.Global.EqualPoint)
                            {
                                ch = new Point2d[1];
                                var v = curOffset.Center.GetVectorTo(segment.EndPoint);
                                // The point is placed on the common circle toward the corner. If R
                                // + offset·nextClockwise is negative, the sign flips it to the
                                // opposite side of the centre.
                                ch[0] = curOffset.Center + v / v.Length * curOffset.Radius * Math.Sign(((segment as CircularArc2d).Radius + offset * nextClockwise));
                            }
                            else
                                return null;
                        else
                            return null;

                    // Two intersections: keep the one nearer the corner.
                    if (ch.Length == 2 && ch[0].GetDistanceTo(segment.EndPoint) > ch[1].GetDistanceTo(segment.EndPoint))
                        chPoint = ch[1];
                    else
                        chPoint = ch[0];
                    double bulge = GetBulge(startPoint - curOffset.Center, chPoint - curOffset.Center, curClockwise);
                    return new BulgeVertex(chPoint, bulge);
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// Produces an unbounded offset: an infinite line for a line segment, a full circle for an
        /// arc. Intersections are then found beyond the original ends.
        /// </summary>
        public static Curve2d GetOffsetCurve(Curve2d curve, double offset, int clockwise)
        {
            if (curve is LineSegment2d)
            {
                LineSegment2d ls = curve as LineSegment2d;
                Vector2d v = ls.Direction.GetPerpendicularVector();
                // The offset line passes through the start point shifted by perpendicular·offset
                // and stays parallel; clockwise is not used here.
                Point2d vch1 = (ls.StartPoint + v * offset);
                Point2d vch2 = (vch1 + ls.Direction);
                return new Line2d(vch1, vch2);
            }
            else if (curve is CircularArc2d)
            {
                CircularArc2d arc = curve as CircularArc2d;
                // The radius is |R + offset·clockwise|. For R=5 and offset=2 this gives 3 when
                // clockwise=-1 and 7 when it is 1; R=1, offset=3, clockwise=-1 gives 2.
                double radius = Math.Abs(arc.Radius + offset * clockwise);
                var arc2 = new CircularArc2d(arc.Center, radius, arc.StartAngle, arc.EndAngle, arc.ReferenceVector, true);
                // Widening the angles to 0..2π makes the arc a full circle.
                arc2.SetAngles(0, 2 * Math.PI);
                return arc2;
            }
            // Any other curve type yields a default Line2d.
            return new Line2d();
        }

        /// <summary>
        /// Callback invoked once per offset span. It receives the distances from the polyline start
        /// to where the span begins and ends, measured by projecting its ends onto the base
        /// segment, plus that segment's index.
        /// </summary>
        public delegate void DrawOffsetFormSegment(DBObjectCollection entitySet, double startDist, double endDist, double offset, int segmentIndex);
        /// <summary>
        /// Appends the offset outline of baseEntity to loop. Each vertex carries the bulge of the
        /// span that starts at it, and the final end point is added with bulge 0. Joins that do not
        /// intersect are filled by rounding arcs, which ConstructRounding may also write into loop.
        /// </summary>
        public static void DrawOffsetForm(DBObjectCollection entitySet, Polyline baseEntity, double offset, BulgeVertexCollection loop, DrawOffsetFormSegment segmentMethod)
        {
            // sp only feeds ConstructRounding by ref below. With addStart false, its value affects
            // nothing that is kept.
            Point2d sp = new Point2d();
            Point2d ep;
            Curve2d startSegment;
            Curve2d segment, endSegment;

            int numberOfSegments = PolylineHelper.GetSegmentsNumber(baseEntity);

            int i = PolylineHelper.GetSegment(baseEntity, 0, out segment);
            // No line or arc segment means nothing is added to loop.
            if (i >= numberOfSegments) return;
            int k = PolylineHelper.GetLastSegment(baseEntity, out endSegment);
            //Первый отрезок
            var v = PolylineHelper.GetSegmentsOrthoVector(baseEntity, i);
            if (baseEntity.Closed)
            {
                int clockwise1 = PolylineHelper.IsArcClockwise(baseEntity, k);
                int clockwise2 = PolylineHelper.IsArcClockwise(baseEntity, i);
                // The origin is passed as the start point because only the returned vertex is used
                // here, not its bulge.
                var bvch = PolylineHelper.GetOffsetSegment(endSegment, segment,
                    new Point2d(), offset, clockwise1, clockwise2);
                if (bvch != null)
                    ep = bvch.Vertex;
                else
                {
                    bvch = ConstructRounding(entitySet, loop, endSegment, segment,
                        ref sp, false, offset, clockwise1, clockwise2);
                    // If even the rounding fails, the outline starts at the first segment's start
                    // pushed sideways.
                    if (bvch == null)
                        ep = segment.StartPoint + v * offset;
                    else
                        ep = bvch.Vertex;
                }
            }
            else
                ep = segment.StartPoint + v * offset;
            //Последующие отрезки
            for (int j = i; j <= k; )
            {
                // j is advanced inside the body, and each pass emits the span of segment curIndex.
                // When rounding fails, j has already moved, so the pass ends without adding that
                // span and ep stays unchanged.
                sp = ep;
                startSegment = segment;
                int curClockwise = PolylineHelper.IsArcClockwise(baseEntity, j);
                int curIndex = j;
                int j1 = j;
                if (j == k)
                {
                    // The last segment ends the loop after this pass.
                    j++;
                    // On an open polyline the segment is paired with itself, which makes
                    // GetOffsetSegment produce the end cap point.
                    if (!baseEntity.Closed)
                        segment = startSegment;
                    else
                    {
                        // On a closed polyline the last segment joins the first, so the outline
                        // meets its own start.
                        GetSegment(baseEntity, i, out segment);
                        j1 = i;
                    }
                }
                else
                {
                    // Skips segments that are neither lines nor arcs when picking the next one.
                    j = PolylineHelper.GetSegment(baseEntity, j + 1, out segment);
                    j1 = j;
                }
                int nextClockwise = PolylineHelper.IsArcClockwise(baseEntity, j1);
                BulgeVertex bvch1 = PolylineHelper.GetOffsetSegment(startSegment, segment,
                    sp, offset, curClockwise, nextClockwise);

                // The span's start is projected onto the base segment for the distance reported to
                // the callback.
                Point2d startSegmentCPoint = startSegment.GetClosestPointTo(sp).Point;
                Point2d ch1_closest_point_relative_startSegment;
                //Если внутренней скругление углов больше 180, то 
                if (bvch1 == null)
                {
                    bvch1 = ConstructRounding(entitySet, loop, startSegment, segment,
                        ref sp, true, offset, curClockwise, nextClockwise);
                    // A failed rounding skips this span while keeping the previous end point.
                    if (bvch1 == null) continue;
                    // ConstructRounding has already written the span up to the corner and moved sp
                    // to the rounding start, so the span's end is measured from there.
                    ch1_closest_point_relative_startSegment = startSegment.GetClosestPointTo(sp).Point;
                }
                else
                    ch1_closest_point_relative_startSegment = startSegment.GetClosestPointTo(bvch1.Vertex).Point;

                ep = bvch1.Vertex;

                if (segmentMethod != null)
                {
                    // Distance = length of all earlier segments + length along this segment up to
                    // the projection. If the earlier segments total 10 and the projections lie 1
                    // and 4 along it, the callback gets 11 and 14.
                    double dist_j1 = GetLengthOfSegments(baseEntity, curIndex);
                    double param_start = startSegment.GetParameterOf(startSegmentCPoint);
                    double param_end = startSegment.GetParameterOf(ch1_closest_point_relative_startSegment);
                    double start_dist = dist_j1 + startSegment.GetLength(0, param_start);
                    double end_dist = dist_j1 + startSegment.GetLength(0, param_end);

                    segmentMethod(entitySet, start_dist, end_dist, offset, curIndex);
                }

                // The bulge belongs to the span from sp to ep (a rounding arc when one was built).
                loop.Add(new BulgeVertex(sp, bvch1.Bulge));
            }
            //Завершение - конец последнего отрезка
            loop.Add(new BulgeVertex(ep, 0));
        }
    }
}
