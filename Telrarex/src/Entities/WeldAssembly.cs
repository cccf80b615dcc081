/*
 * Implements a weld-joint entity whose geometry is an outline polyline held by the wrapper base,
 * plus a stored joint type that selects three display strings and how the outline is drawn.
 * Drawing fills an output set from vertex loops of that outline, and WorldDraw replays whatever
 * Explode produced; one grip at the first vertex moves every vertex together. New outlines are
 * built statically: CheckPickedEntity screens each picked entity, GetWeldAssemblyTypeFromInput
 * turns a short code into a type, and CreatePolylineForWeldAssembly finds a shared edge, contained
 * edge, overlap, tangent edge or shared corner between the two pieces. It then appends vertices
 * through the Construct helpers in plane coordinates and maps them to world space. The static
 * ChangeSide flag outlives each call and flips on every successful corner search, so the sides
 * picked for an angular joint without bevel alternate between calls.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Common;

namespace Telrarex.Entities
{
    /// <summary>
    /// Wraps a Polyline whose vertices form the weld outline; instance members read and move that
    /// outline, and the static members create it from two picked curves.
    /// </summary>
    public class WeldAssembly : ExactWrapper<Polyline>, IWeldAssembly, IMoniker
    {
        /// <summary>
        /// Backing store for Type; reads and writes go through the property so OnProperty runs
        /// first.
        /// </summary>
        private WeldAssemblyType m_type;

        #region WeldAssembly Constructors
        public WeldAssembly(Entity acadEnt) : base(acadEnt) { }
        public WeldAssembly(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }
        #endregion

        public override string EntityName
        {
            get
            {
                return Properties.Resources.WeldAssembly;
            }
        }

        /// <summary>
        /// 1070 is the AutoCAD extended-data group code for a 16-bit integer, and the default given
        /// here, Wrong, is the same value GetWeldAssemblyTypeFromInput returns for an unknown code.
        /// </summary>
        [XProperty(1070, WeldAssemblyType.Wrong)]
        public WeldAssemblyType Type
        {
            get
            {
                OnProperty();
                return m_type;
            }
            set
            {
                OnProperty();
                m_type = value;
            }
        }

        /// <summary>
        /// Groups the detailed types by the kind of parts joined: angular, butt or tee plates,
        /// lapped plates, lapped bolts, or bolt on plate; Wrong and any unlisted value give an
        /// empty string.
        /// </summary>
        public string WeldType
        {
            get
            {
                switch (Type)
                {
                    case WeldAssemblyType.AngularNobevel:
                    case WeldAssemblyType.AngularBevel:
                        return Properties.Resources.Angular2Plates;
                    case WeldAssemblyType.Butt1SideBevel:
                    case WeldAssemblyType.Butt2SideBevel:
                    case WeldAssemblyType.Butt1SideNobevel:
                    case WeldAssemblyType.Butt2SideNobevel:
                        return Properties.Resources.Butt2Plates;
                    case WeldAssemblyType.Lap1SidePlates:
                    case WeldAssemblyType.Lap2SidePlates:
                        return Properties.Resources.Lap2Plates;
                    case WeldAssemblyType.Lap1SideBolts:
                    case WeldAssemblyType.Lap2SideBolts:
                        return Properties.Resources.Lap2Bolts;
                    case WeldAssemblyType.LapBoltPlate:
                        return Properties.Resources.LapBoltPlate;
                    case WeldAssemblyType.Tee1SideBevel:
                    case WeldAssemblyType.Tee2SideBevel:
                    case WeldAssemblyType.Tee1SideNobevel:
                    case WeldAssemblyType.Tee2SideNobevel:
                        return Properties.Resources.Tee2Plates;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Groups by sidedness: the bolt cases map to plain one- or two-sided strings, plate
        /// fillets to the angular variants and butt joints to the butt variants. Note Lap2SideBolts
        /// and LapBoltPlate share the two-sided string; unlisted values give an empty string.
        /// </summary>
        public string JointType
        {
            get
            {
                switch (Type)
                {
                    case WeldAssemblyType.Lap2SideBolts:
                    case WeldAssemblyType.LapBoltPlate:
                        return Properties.Resources.TwoSided;
                    case WeldAssemblyType.Lap1SideBolts:
                        return Properties.Resources.OneSided;
                    case WeldAssemblyType.Lap1SidePlates:
                    case WeldAssemblyType.Tee1SideBevel:
                    case WeldAssemblyType.Tee1SideNobevel:
                    case WeldAssemblyType.AngularNobevel:
                    case WeldAssemblyType.AngularBevel:
                        return Properties.Resources.AngularOneSided;
                    case WeldAssemblyType.Lap2SidePlates:
                    case WeldAssemblyType.Tee2SideBevel:
                    case WeldAssemblyType.Tee2SideNobevel:
                        return Properties.Resources.AngularTwoSided;
                    case WeldAssemblyType.Butt1SideBevel:
                    case WeldAssemblyType.Butt1SideNobevel:
                        return Properties.Resources.ButtOneSided;
                    case WeldAssemblyType.Butt2SideBevel:
                    case WeldAssemblyType.Butt2SideNobevel:
                        return Properties.Resources.ButtTwoSided;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Groups by edge preparation: bolt cases need none, the plain plate cases have no bevel,
        /// and the Bevel cases are split into one-edge and two-edge bevel by how many sides are
        /// welded; unlisted values give an empty string.
        /// </summary>
        public string PreparationType
        {
            get
            {
                switch (Type)
                {
                    case WeldAssemblyType.Lap1SideBolts:
                    case WeldAssemblyType.Lap2SideBolts:
                    case WeldAssemblyType.LapBoltPlate:
                        return Properties.Resources.NoPreparation;
                    case WeldAssemblyType.Lap1SidePlates:
                    case WeldAssemblyType.Lap2SidePlates:
                    case WeldAssemblyType.Tee1SideNobevel:
                    case WeldAssemblyType.Tee2SideNobevel:
                    case WeldAssemblyType.Butt1SideNobevel:
                    case WeldAssemblyType.Butt2SideNobevel:
                    case WeldAssemblyType.AngularNobevel:
                        return Properties.Resources.NoEdgeBevel;
                    case WeldAssemblyType.Tee1SideBevel:
                    case WeldAssemblyType.Butt1SideBevel:
                    case WeldAssemblyType.AngularBevel:
                        return Properties.Resources.OneEdgeBevel;
                    case WeldAssemblyType.Tee2SideBevel:
                    case WeldAssemblyType.Butt2SideBevel:
                        return Properties.Resources.TwoEdgeBevel;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Parses the GUID text from List_of_Guids on every call; new Guid(string) throws
        /// FormatException if that text is not a valid GUID.
        /// </summary>
        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.WeldAssemblyGuid);
        }

        /// <summary>
        /// //Transient draw behavior for elements when commands are active
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            // The using block disposes the collection itself, while each drawable Explode put into
            // it is disposed by hand right after being drawn.
            using (DBObjectCollection entities = new DBObjectCollection())
            {
                // Tags everything drawn afterwards with selection marker 1, so all pieces of the
                // outline report the same subentity marker.
                wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
                // Drawing reuses Explode, so any change to the exploded geometry changes the
                // on-screen look as well.
                Explode(entities);
                foreach (Drawable d in entities)
                {
                    d.WorldDraw(wd);
                    d.Dispose();
                }
            }
            // Returning true tells AutoCAD the geometry is complete, so no viewport-specific draw
            // is requested.
            return true;
        }

        /// <summary>
        /// Show some visual information about the WeldAssembly in AutoCAD
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            // An outline with no vertices yields an empty set rather than an error.
            if (BaseEntity.NumberOfVertices == 0)
            {
                return;
            }
            // These two types are built from two separate passes, so their outline can be split
            // into two loops instead of one.
            if (Type == WeldAssemblyType.Lap2SidePlates || Type == WeldAssemblyType.Lap2SideBolts)
            {
                BulgeVertexCollection bvc = new BulgeVertexCollection();
                PolylineHelper.ConstructBulgeVertexCollectionFromPolyline(BaseEntity, bvc);
                // Fewer than seven vertices produces nothing for these types; exactly seven skips
                // the split and falls through to the single-loop path below; more than seven is
                // split. For Lap2SidePlates each sector pass adds four vertices, giving eight, and
                // vertices 0 to 2 and 4 to 6 are the two sectors' start, end and head points.
                if (bvc.Count < 7) return;
                else if (bvc.Count != 7)
                {
                    // First loop takes vertices 0, 1, 2 and repeats vertex 0 so the loop closes on
                    // itself.
                    HatchLoop hlp1 = new HatchLoop(HatchLoopTypes.Polyline);
                    hlp1.Polyline.Add(bvc[0]);
                    hlp1.Polyline.Add(bvc[1]);
                    hlp1.Polyline.Add(bvc[2]);
                    hlp1.Polyline.Add(bvc[0]);
                    PolylineHelper.DrawSolidHatchInArea(BaseEntity, entitySet, hlp1);
                    // Second loop does the same with vertices 4, 5 and 6; vertices 3 and 7 are
                    // left out, as in an eight-vertex Lap2SidePlates outline they only repeat each
                    // sector's start.
                    HatchLoop hlp2 = new HatchLoop(HatchLoopTypes.Polyline);
                    hlp2.Polyline.Add(bvc[4]);
                    hlp2.Polyline.Add(bvc[5]);
                    hlp2.Polyline.Add(bvc[6]);
                    hlp2.Polyline.Add(bvc[4]);
                    PolylineHelper.DrawSolidHatchInArea(BaseEntity, entitySet, hlp2);
                    return;
                }
            }
            // Default path: every vertex of the outline becomes one loop, which is handed to
            // PolylineHelper.DrawSolidHatchInArea with the output set.
            HatchLoop hl = new HatchLoop(HatchLoopTypes.Polyline);
            PolylineHelper.ConstructBulgeVertexCollectionFromPolyline(BaseEntity, hl.Polyline);
            PolylineHelper.DrawSolidHatchInArea(BaseEntity, entitySet, hl);
        }

        /// <summary>
        /// Show grip point
        /// Grip point is first vertex of polyline
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            // Exposes exactly one grip, Id 0, placed on the outline's start point; view size, grip
            // size, view direction and flags are not used.
            TelrarexGripData gripData = new TelrarexGripData()
            {
                GripPoint = BaseEntity.StartPoint,
                Id = 0
            };
            grips.Add(gripData);
        }

        /// <summary>
        /// Move gripped point
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // Only grips of the TelrarexGripData type are acted on; any other grip data in the
            // collection is skipped.
            foreach (GripData gripData in grips)
            {
                if (gripData is TelrarexGripData)
                {
                    TelrarexGripData gripDataTelrarex = gripData as TelrarexGripData;

                    // A zero offset leaves the outline untouched, avoiding a rewrite of every
                    // vertex for no movement.
                    if (!offset.IsZeroLength())
                    {
                        // StartPoint is reread for each grip, so once the vertices have moved,
                        // another grip still holding the old start point no longer matches and the
                        // shift is not applied twice.
                        Point3d gripPoint = BaseEntity.StartPoint;
                        if (gripDataTelrarex.GripPoint.IsEqualTo(gripPoint))
                        {
                            // Every vertex gets the same offset, so dragging the single grip
                            // translates the whole outline instead of reshaping it.
                            for (int i = 0; i < BaseEntity.NumberOfVertices; i++)
                            {
                                Point3d curPoint = BaseEntity.GetPoint3dAt(i) + offset;
                                BaseEntity.SetPointAt(i, PolylineHelper.Convert3dPoint(BaseEntity, curPoint));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a short, case-sensitive code to a type, for example "T2B" to Tee2SideBevel and "AN"
        /// to AngularNobevel; any other text, including null, which a string switch sends to
        /// default, gives Wrong.
        /// </summary>
        internal static WeldAssemblyType GetWeldAssemblyTypeFromInput(string input)
        {
            switch (input)
            {
                case "L2B": return WeldAssemblyType.Lap2SideBolts;
                case "L1B": return WeldAssemblyType.Lap1SideBolts;
                case "LBP": return WeldAssemblyType.LapBoltPlate;
                case "L2P": return WeldAssemblyType.Lap2SidePlates;
                case "L1P": return WeldAssemblyType.Lap1SidePlates;
                case "T1N": return WeldAssemblyType.Tee1SideNobevel;
                case "T2N": return WeldAssemblyType.Tee2SideNobevel;
                case "T1B": return WeldAssemblyType.Tee1SideBevel;
                case "T2B": return WeldAssemblyType.Tee2SideBevel;
                case "B1N": return WeldAssemblyType.Butt1SideNobevel;
                case "B2N": return WeldAssemblyType.Butt2SideNobevel;
                case "B1B": return WeldAssemblyType.Butt1SideBevel;
                case "B2B": return WeldAssemblyType.Butt2SideBevel;
                case "AN": return WeldAssemblyType.AngularNobevel;
                case "AB": return WeldAssemblyType.AngularBevel;
                default: return WeldAssemblyType.Wrong;
            }
        }

        /// <summary>
        /// The weld angle of 45 degrees. tan(WELDANGLE / 4), about 0.199, is the bulge of a 45
        /// degree arc, and tan(WELDANGLE) = 1 makes bevel legs as long as their base.
        /// </summary>
        const double WELDANGLE = Math.PI / 4d;
        /// <summary>
        /// Static and mutable: shared by every call in the process and flipped by each successful
        /// FindCommonPoint, so consecutive AngularNobevel builds choose alternate sides.
        /// </summary>
        static bool ChangeSide = false;

        /// <summary>
        /// Builds the weld outline from two coplanar picked curves and a point that says which side
        /// or end to weld. It returns null when the curves are not coplanar, the curve kinds do not
        /// suit the type, or no fitting edge is found. A type with no case here returns an empty,
        /// unclosed polyline rather than null. The helpers return without adding vertices when the
        /// geometry does not fit, so a non-null result can still be short.
        /// </summary>
        internal static Polyline CreatePolylineForWeldAssembly(WeldAssemblyType weldAsmType, Curve acadCurve1, Curve acadCurve2, Point3d orientationPoint)
        {
            // The vertices are written as 2D points in the first curve's plane, which only
            // describes both curves if they share that plane.
            if (!acadCurve1.GetPlane().IsCoplanarTo(acadCurve2.GetPlane()))
            {
                return null;
            }
            // Every Construct helper converts its points into this plane's 2D coordinates, and the
            // final transform maps those coordinates back to world space, so the same plane must
            // be used throughout.
            Plane plane = acadCurve1.GetPlane();
            Polyline result = new Polyline();
            switch (weldAsmType)
            {
                // Two bolt circles welded on both sides: the semicircle pass runs once from each
                // circle toward the other, both times with side true, and the two vertex runs join
                // into one ring.
                case WeldAssemblyType.Lap2SideBolts:
                    {
                        if ((acadCurve1 is Circle) && (acadCurve2 is Circle))
                        {
                            Circle circle1 = (acadCurve1 as Circle);
                            Circle circle2 = (acadCurve2 as Circle);
                            Point3d garbage;
                            // finalPoint is not needed here because the second pass starts where
                            // the first one leaves off; the out value is simply discarded.
                            ConstructPolylineForSemicircle(result, plane, circle1, circle2, true, out garbage);
                            ConstructPolylineForSemicircle(result, plane, circle2, circle1, true, out garbage);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided bolt weld: side tells which side of the centre line the orientation
                // point lies on, so the shape is built on that side only.
                case WeldAssemblyType.Lap1SideBolts:
                    {
                        if ((acadCurve1 is Circle) && (acadCurve2 is Circle))
                        {
                            Circle circle1 = (acadCurve1 as Circle);
                            Circle circle2 = (acadCurve2 as Circle);
                            LineSegment3d segment = new LineSegment3d(circle1.Center, circle2.Center);
                            bool side = GetSideOfPoint(orientationPoint, segment, plane);
                            Point3d finalPoint;
                            ConstructPolylineForSemicircle(result, plane, circle1, circle2, side, out finalPoint);
                            // The semicircle pass stops short of its last point when the circles
                            // are apart and adds its first point twice when they touch; appending
                            // finalPoint here lets the outline end at that point before closing.
                            result.AddVertexAt(result.NumberOfVertices, finalPoint.Convert2d(plane), 0d, 0d, 0d);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Bolt on a plate: the circle must come first and the rectangle second, else null.
                case WeldAssemblyType.LapBoltPlate:
                    {
                        if ((acadCurve1 is Circle) && (acadCurve2 is Polyline))
                        {
                            Circle circle = (acadCurve1 as Circle);
                            Polyline pline = (acadCurve2 as Polyline);
                            // If the polyline is not a four-edge line-only shape,
                            // GetRectangleSegments returns null, and the Find helpers read its
                            // Length, so plates must already meet CheckPickedEntity's rules.
                            LineSegment3d[] rectangle = GetRectangleSegments(pline);
                            // Chooses the first rectangle edge the circle touches at exactly one
                            // point lying within that edge; with no such edge there is no outline.
                            LineSegment3d segment = FindTangentSegment(circle, rectangle);
                            if (segment == null)
                            {
                                return null;
                            }
                            // side records which side of the edge the circle centre lies on; the
                            // semicircle pass uses it to aim its helper line across the edge from
                            // the centre.
                            bool side = GetSideOfPoint(circle.Center, segment, plane);
                            Point3d finalPoint;
                            ConstructPolylineForSemicircle(result, plane, circle, segment, side, out finalPoint);
                            // Reversing the edge flips its perpendicular and passing !side flips
                            // the helper's sign back, so the second half is built on the same
                            // physical side, mirrored along the edge.
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            ConstructPolylineForSemicircle(result, plane, circle, segment, !side, out finalPoint);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided beveled butt joint: the two rectangles must share an entire edge.
                case WeldAssemblyType.Butt1SideBevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            // The shared edge keeps rectangle 1's direction.
                            LineSegment3d segment = FindCommonSegment(rectangle1, rectangle2);
                            if (segment == null)
                            {
                                return null;
                            }
                            // Perpendicular bisector of the shared edge, used to tell which half
                            // of the edge the orientation point is nearer.
                            LineSegment3d central = GetCenterSegment(segment, pline1.GetPlane());
                            // Reversing when the point lies on the bisector's left makes
                            // segment.EndPoint the edge end on the orientation point's half.
                            // Example: edge (0,0) to (2,0) with normal +Z gives bisector (1,0) to
                            // (1,2); point (0,1) tests false, so the edge becomes (2,0) to (0,0)
                            // and ends at (0,0).
                            if (!GetSideOfPoint(orientationPoint, central, plane))
                            {
                                segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            }
                            // Taken after any reversal, so the triangle's head lands on the
                            // orientation point's side of the edge.
                            bool side = GetSideOfPoint(orientationPoint, segment, plane);
                            // A full-length one-sided bevel: apex at the far end of the edge, 45
                            // degree opening at the chosen end.
                            ConstructPolylineForButtTriangle(result, plane, segment, false, side, false);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Two-sided beveled butt joint: no bisector test, because both ends are welded.
                case WeldAssemblyType.Butt2SideBevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            LineSegment3d segment = FindCommonSegment(rectangle1, rectangle2);
                            if (segment == null)
                            {
                                return null;
                            }
                            bool side = GetSideOfPoint(orientationPoint, segment, plane);
                            // Both triangles start at the edge midpoint; the second reverses the
                            // edge and flips side, which cancels out, so both lie on the
                            // orientation point's side, one toward each end.
                            ConstructPolylineForButtTriangle(result, plane, segment, false, side, true);
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            ConstructPolylineForButtTriangle(result, plane, segment, false, !side, true);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided butt joint without bevel: same end selection as the beveled case, but
                // the triangle is symmetric about the edge.
                case WeldAssemblyType.Butt1SideNobevel:
                    {

                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            LineSegment3d segment = FindCommonSegment(rectangle1, rectangle2);
                            if (segment == null)
                            {
                                return null;
                            }
                            LineSegment3d central = GetCenterSegment(segment, pline1.GetPlane());
                            if (!GetSideOfPoint(orientationPoint, central, plane))
                            {
                                segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            }
                            // bothSides makes the triangle symmetric, so the fixed side value only
                            // decides which flank the arc sits on and its bulge sign.
                            ConstructPolylineForButtTriangle(result, plane, segment, true, true, false);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Two-sided butt joint without bevel: two symmetric triangles from the midpoint,
                // one toward each end of the shared edge.
                case WeldAssemblyType.Butt2SideNobevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            LineSegment3d segment = FindCommonSegment(rectangle1, rectangle2);
                            if (segment == null)
                            {
                                return null;
                            }
                            // side changes from true to false between the two passes, so each half
                            // gets its own bulge sign and vertex order.
                            ConstructPolylineForButtTriangle(result, plane, segment, true, true, true);
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            ConstructPolylineForButtTriangle(result, plane, segment, true, false, true);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided beveled tee: one rectangle's edge must lie wholly on an edge of the
                // other.
                case WeldAssemblyType.Tee1SideBevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            // Returns the contained edge and sets orient to a point on the
                            // opposite side of the rectangle that owns that edge.
                            LineSegment3d segment = FindPartSegment(rectangle1, rectangle2, ref orient);
                            if (segment == null)
                            {
                                return null;
                            }
                            LineSegment3d central = GetCenterSegment(segment, pline1.GetPlane());
                            if (!GetSideOfPoint(orientationPoint, central, plane))
                            {
                                segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            }
                            // side comes from orient, so the triangle's head points into the
                            // rectangle that owns the contained edge, while the end point reaches
                            // past the edge along the other plate.
                            bool side = GetSideOfPoint(orient, segment, plane);
                            ConstructPolylineForTeeTriangle(result, plane, segment, side, false);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Two-sided beveled tee: triangles from the middle of the contained edge toward
                // both ends, with the reversal and !side keeping them on orient's side.
                case WeldAssemblyType.Tee2SideBevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            LineSegment3d segment = FindPartSegment(rectangle1, rectangle2, ref orient);
                            if (segment == null)
                            {
                                return null;
                            }
                            bool side = GetSideOfPoint(orient, segment, plane);
                            ConstructPolylineForTeeTriangle(result, plane, segment, side, true);
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            ConstructPolylineForTeeTriangle(result, plane, segment, !side, true);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided tee without bevel: the same end selection as the beveled tee, but
                // drawn as a sector.
                case WeldAssemblyType.Tee1SideNobevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            LineSegment3d segment = FindPartSegment(rectangle1, rectangle2, ref orient);
                            if (segment == null)
                            {
                                return null;
                            }
                            LineSegment3d central = GetCenterSegment(segment, pline1.GetPlane());
                            if (!GetSideOfPoint(orientationPoint, central, plane))
                            {
                                segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            }
                            bool side = GetSideOfPoint(orient, segment, plane);
                            // The sector's legs are as long as the contained edge itself.
                            ConstructPolylineForSector(result, plane, segment, side, segment.Length);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Two-sided tee without bevel: one sector at each end of the contained edge, both
                // on orient's side because the reversal and !side cancel.
                case WeldAssemblyType.Tee2SideNobevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            LineSegment3d segment = FindPartSegment(rectangle1, rectangle2, ref orient);
                            if (segment == null)
                            {
                                return null;
                            }
                            bool side = GetSideOfPoint(orient, segment, plane);
                            ConstructPolylineForSector(result, plane, segment, side, segment.Length);
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            ConstructPolylineForSector(result, plane, segment, !side, segment.Length);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // One-sided lap of plates: the rectangles must have parallel edges that overlap in
                // part.
                case WeldAssemblyType.Lap1SidePlates:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            double lengthFirst = 0d;
                            double lengthSecond = 0d;
                            // Returns the overlap stretch, sets orient inside rectangle 1, and
                            // reports the length of the edge after the matched one in each
                            // rectangle.
                            LineSegment3d segment = CreateCommonSegment(rectangle1, rectangle2, ref orient, out lengthFirst, out lengthSecond);
                            if (segment == null)
                            {
                                return null;
                            }
                            LineSegment3d center = GetCenterSegment(segment, pline1.GetPlane());
                            double length = lengthFirst;
                            // side is taken from orient against the unreversed segment; it is not
                            // recomputed after the reversal below, and reordering these steps
                            // would change which side the sector falls on.
                            bool side = GetSideOfPoint(orient, segment, plane);
                            if (!GetSideOfPoint(orientationPoint, center, plane))
                            {
                                segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                                length = lengthSecond;
                            }
                            // Reversal also swaps in rectangle 2's edge length, so the sector's
                            // size follows the plate at the chosen end.
                            ConstructPolylineForSector(result, plane, segment, side, length);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Two-sided lap of plates: one sector at each end of the overlap.
                case WeldAssemblyType.Lap2SidePlates:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            double lengthFirst = 0d;
                            double lengthSecond = 0d;
                            LineSegment3d segment = CreateCommonSegment(rectangle1, rectangle2, ref orient, out lengthFirst, out lengthSecond);
                            if (segment == null)
                            {
                                return null;
                            }
                            bool side = GetSideOfPoint(orient, segment, plane);
                            ConstructPolylineForSector(result, plane, segment, side, lengthFirst);
                            segment = new LineSegment3d(segment.EndPoint, segment.StartPoint);
                            // side is not flipped for the reversed segment, so the second sector's
                            // head lands on the opposite physical side from the first, sized by
                            // rectangle 2's edge length.
                            ConstructPolylineForSector(result, plane, segment, side, lengthSecond);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Beveled angular joint: parallel edges, one shorter or equal, sharing a corner;
                // the found segment runs along the shorter one and ends at that corner.
                case WeldAssemblyType.AngularBevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d orient = new Point3d();
                            LineSegment3d segment = FindHeadSegment(rectangle1, rectangle2, ref orient);
                            if (segment == null)
                            {
                                return null;
                            }
                            bool side = GetSideOfPoint(orient, segment, plane);
                            // The overload without a radius draws the segment itself and a head as
                            // long as the segment at its end.
                            ConstructPolylineForSector(result, plane, segment, side);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
                // Angular joint without bevel: rectangles meeting at a shared corner with
                // non-parallel edges.
                case WeldAssemblyType.AngularNobevel:
                    {
                        if ((acadCurve1 is Polyline) && (acadCurve2 is Polyline))
                        {
                            Polyline pline1 = (acadCurve1 as Polyline);
                            Polyline pline2 = (acadCurve2 as Polyline);
                            LineSegment3d[] rectangle1 = GetRectangleSegments(pline1);
                            LineSegment3d[] rectangle2 = GetRectangleSegments(pline2);
                            Point3d commonPoint = new Point3d();
                            Vector3d firstDirection = new Vector3d();
                            Vector3d secondDirection = new Vector3d();
                            double length = 0d;
                            // Fails if the rectangles overlap at the corner; on success gives the
                            // corner, two leg directions and a leg length no longer than any of
                            // the four edges involved.
                            if (!FindCommonPoint(rectangle1, rectangle2, ref commonPoint, ref firstDirection, ref secondDirection, out length))
                            {
                                return null;
                            }
                            ConstructPolylineForSector(result, plane, commonPoint, firstDirection, secondDirection, length);
                            result.Closed = true;
                        }
                        else return null;
                        break;
                    }
            }
            // Maps the plane-local coordinates written by the helpers back into world space.
            result.TransformBy(Matrix3d.PlaneToWorld(plane));
            return result;
        }

        /// <summary>
        /// Returns a segment from the midpoint of the given one, turned 90 degrees to its left
        /// about the plane normal and of equal length. Example: (0,0) to (2,0) with normal +Z gives
        /// (1,0) to (1,2).
        /// </summary>
        private static LineSegment3d GetCenterSegment(LineSegment3d segment, PlanarEntity plane)
        {
            Vector3d direction = segment.EndPoint - segment.StartPoint;
            Vector3d resDir = -direction.CrossProduct(plane.Normal);
            Point3d begin = segment.StartPoint + direction / 2d;
            return new LineSegment3d(begin, begin + resDir);
        }
        /// <summary>
        /// Returns false when the point is to the left of the segment's direction (counterclockwise
        /// about the plane normal) and true otherwise. Example: segment (0,0) to (10,0), normal +Z:
        /// (5,3) gives false, (5,-3) gives true.
        /// </summary>
        private static bool GetSideOfPoint(Point3d point, LineSegment3d segment, PlanarEntity plane)
        {
            Vector3d directionLine = segment.EndPoint - segment.StartPoint;
            Vector3d directionPoint = point - segment.StartPoint;
            // The cross product of the direction and the offset to the point points along the
            // normal only for points on the left.
            if (directionLine.CrossProduct(directionPoint).IsCodirectionalTo(plane.Normal))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends vertices outlining the weld between two bolt circles on one side of their centre
        /// line: an arc on circle 1, an arc along the circle through both centres, and an arc on
        /// circle 2. It adds three vertices when the circles are apart and four when they touch or
        /// overlap, and reports via finalPoint where the caller should continue.
        /// </summary>
        private static void ConstructPolylineForSemicircle(Polyline pline, PlanarEntity plane, Circle circle1, Circle circle2, bool side, out Point3d finalPoint)
        {
            finalPoint = new Point3d();
            // Only a limited range of centre distance is accepted: overlap no deeper than a third
            // of the smaller radius, and a gap no wider than the smaller radius. Example: radii 3
            // and 3 accept distances from 5 to 9; outside that nothing is added and finalPoint
            // stays at the origin.
            double distance = circle1.Center.DistanceTo(circle2.Center);
            //circle inside circle
            if (circle1.Radius + circle2.Radius - distance > Math.Min(circle1.Radius, circle2.Radius) / 3d)
            {
                return;
            }
            //circle on circle
            bool circleOnCircle = false;
            // Touching or shallow overlap is built differently from a gap, because then the
            // circles intersect each other.
            if (distance <= circle1.Radius + circle2.Radius)
            {
                circleOnCircle = true;
            }
            //circle separate from circle
            if (distance > circle1.Radius + circle2.Radius +
                Math.Min(circle1.Radius, circle2.Radius))
            {
                return;
            }
            // Full-circle arcs are needed because the geometry library intersects curve objects,
            // not database circles.
            CircularArc3d arc1 = new CircularArc3d(circle1.Center, circle1.Normal, circle1.Radius);
            CircularArc3d arc2 = new CircularArc3d(circle2.Center, circle2.Normal, circle2.Radius);
            LineSegment3d line = new LineSegment3d(circle1.Center, circle2.Center);
            Point3d middlePoint = circle1.Center + (circle2.Center - circle1.Center) / 2d;
            // This circle has the centre line as diameter, so it passes through both centres; the
            // weld's outer arc follows it.
            CircularArc3d arcBetween = new CircularArc3d(middlePoint, circle1.Normal, distance / 2d);
            Point3d[] intersection1 = arc1.IntersectWith(arcBetween);
            Point3d[] intersection2 = arc2.IntersectWith(arcBetween);
            // Each bolt circle must cut that circle at exactly two points; otherwise nothing is
            // added.
            if (intersection1 == null || intersection1.Length != 2 ||
                intersection2 == null || intersection2.Length != 2)
            {
                return;
            }

            Point3d[] intersectionPoints;
            Point3d arcCenter = Point3d.Origin;
            int direction = 0;

            // Circles that touch or overlap: the outline also runs through their mutual
            // intersection points.
            if (circleOnCircle)
            {
                // These are position vectors of the two centres measured from the origin; their
                // cross product picks the arc centre and the bulge sign of the last arc.
                Vector3d dir1 =  arc1.Center.GetAsVector();
                Vector3d dir2 =  arc2.Center.GetAsVector();
                bool angleOrientation = dir1.CrossProduct(dir2).IsCodirectionalTo(plane.Normal);
                if (angleOrientation)
                {
                    arcCenter = arc1.Center;
                    direction = 1;
                }
                else
                {
                    direction = -1;
                    arcCenter = arc2.Center;
                }
                // One point means the circles touch, two mean they overlap; any other count adds
                // nothing.
                intersectionPoints = arc1.IntersectWith(arc2);
                if (intersectionPoints == null || (intersectionPoints.Length != 1 &&
                    intersectionPoints.Length != 2))
                {
                    return;
                }
                else if (intersectionPoints.Length == 1)
                {
                    // A tangent contact is duplicated so later code can index two points either
                    // way.
                    intersectionPoints = new Point3d[] { intersectionPoints[0], intersectionPoints[0] };
                }
                else
                {
                    // After the optional swap, going from the first point to the second about
                    // circle 1's centre is counterclockwise about the normal exactly when side is
                    // true.
                    dir1 = intersectionPoints[0] - arc1.Center;
                    dir2 = intersectionPoints[1] - arc1.Center;
                    angleOrientation = dir1.CrossProduct(dir2).IsCodirectionalTo(plane.Normal);
                    if (angleOrientation ^ side)
                    {
                        Point3d temp = intersectionPoints[0];
                        intersectionPoints[0] = intersectionPoints[1];
                        intersectionPoints[1] = temp;
                    }

                }
            }
            else
            {
                // Circles apart: each circle's single crossing with the centre line is the point
                // facing the other circle.
                Point3d[] intersectionLine1 = arc1.IntersectWith(line);
                Point3d[] intersectionLine2 = arc2.IntersectWith(line);
                if (intersectionLine1 == null || intersectionLine1.Length != 1 ||
                    intersectionLine2 == null || intersectionLine2.Length != 1)
                {
                    return;
                }
                intersectionPoints = new Point3d[] { intersectionLine1[0], intersectionLine2[0] };
            }
            // vec is perpendicular to the centre line; the dot products below sort each
            // intersection pair by which side of that line a point lies on.
            Vector3d vec = line.Direction.CrossProduct(plane.Normal);
            Vector3d comp1 = intersection1[0] - arcBetween.Center;
            Vector3d comp2 = intersection1[1] - arcBetween.Center;
            bool b1 = comp1.DotProduct(vec) < 0d;
            // After this swap intersection1[1] is the point on vec's side when side is true and on
            // the opposite side when side is false.
            if (b1 ^ side)
            {
                Point3d temp = intersection1[0];
                intersection1[0] = intersection1[1];
                intersection1[1] = temp;
            }
            comp1 = intersection2[0] - arcBetween.Center;
            comp2 = intersection2[1] - arcBetween.Center;
            // The test here is inverted from the one above, so intersection2[0] ends up on the
            // same side of the centre line as intersection1[1].
            b1 = comp1.DotProduct(vec) > 0d;
            if (b1 ^ side)
            {
                Point3d temp = intersection2[0];
                intersection2[0] = intersection2[1];
                intersection2[1] = temp;
            }
            // mult sets arc direction by side; a positive bulge runs counterclockwise.
            double mult = 1d;
            if (side) mult = -1d;
            // Vertex 1: arc on circle 1 from the contact or facing point to the outer
            // intersection; vertex 2: arc along the centre-line circle in the opposite turning
            // sense.
            double bulge = mult * GetAbsBulgeForArc(intersectionPoints[0], intersection1[1], arc1.Center);
            pline.AddVertexAt(pline.NumberOfVertices, intersectionPoints[0].Convert2d(plane), bulge, 0d, 0d);
            bulge = -mult * GetAbsBulgeForArc(intersection1[1], intersection2[0], arcBetween.Center);
            pline.AddVertexAt(pline.NumberOfVertices, intersection1[1].Convert2d(plane), bulge, 0d, 0d);
            // When touching, the outline returns along circle 2 to the contact point and then adds
            // that point again with the arc between the two contact points, so finalPoint equals
            // the first vertex.
            if (circleOnCircle)
            {
                bulge = mult * GetAbsBulgeForArc(intersection2[0], intersectionPoints[0], arc2.Center);
                pline.AddVertexAt(pline.NumberOfVertices, intersection2[0].Convert2d(plane), bulge, 0d, 0d);
                bulge = direction * GetAbsBulgeForArc(intersectionPoints[0], intersectionPoints[1], arcCenter);
                pline.AddVertexAt(pline.NumberOfVertices, intersectionPoints[0].Convert2d(plane), bulge, 0d, 0d);
                finalPoint = intersectionPoints[0];
            }
            else
            {
                // When apart, the arc on circle 2 ends at its facing point, which is not added
                // here; it is reported as finalPoint for the caller to add or to use as the next
                // start.
                bulge = mult * GetAbsBulgeForArc(intersection2[0], intersectionPoints[1], arc2.Center);
                pline.AddVertexAt(pline.NumberOfVertices, intersection2[0].Convert2d(plane), bulge, 0d, 0d);
                finalPoint = intersectionPoints[1];
            }
        }

        /// <summary>
        /// Appends three vertices outlining the weld between a bolt circle and the plate edge it
        /// touches: the tangent point, a point further along the edge, and a point on the circle,
        /// joined by a straight leg and two arcs.
        /// </summary>
        private static void ConstructPolylineForSemicircle(Polyline pline, PlanarEntity plane, Circle circle, LinearEntity3d segment, bool side, out Point3d finalPoint)
        {
            finalPoint = new Point3d();
            double mult = 1d;
            if (side) mult = -1d;
            // Perpendicular to the edge on its right about the normal; mult turns it to the left
            // when side is true.
            Vector3d direction = segment.Direction.CrossProduct(plane.Normal);
            // A line from a point √2·r from the centre, across the edge, to the centre. For a
            // circle tangent to the edge it crosses at the tangent point.
            LineSegment3d radius = new LineSegment3d(circle.Center + direction * mult * circle.Radius * Math.Sqrt(2d),
                circle.Center);
            // No single crossing means the helper line misses the edge, and nothing is added.
            Point3d[] intersection = radius.IntersectWith(segment);
            if (intersection == null || intersection.Length != 1)
            {
                return;
            }
            // The second point lies along the edge from the tangent point by the helper line's
            // length, √2·r.
            Point3d second = intersection[0] + segment.Direction * radius.Length;
            Point3d third = circle.Center + segment.Direction * circle.Radius;
            pline.AddVertexAt(pline.NumberOfVertices, intersection[0].Convert2d(plane), 0d, 0d, 0d);
            double bulge = mult * GetAbsBulgeForArc(second, third, radius.StartPoint);
            pline.AddVertexAt(pline.NumberOfVertices, second.Convert2d(plane), bulge, 0d, 0d);
            // With the circle tangent to the edge, third and the tangent point are 90 degrees
            // apart about the centre, so this bulge is tan(22.5°) ≈ 0.414, a quarter of the bolt
            // circle.
            bulge = -mult * GetAbsBulgeForArc(third, intersection[0], circle.Center);
            pline.AddVertexAt(pline.NumberOfVertices, third.Convert2d(plane), bulge, 0d, 0d);
            finalPoint = intersection[0];
        }

        /// <summary>
        /// Appends three vertices of a butt-weld triangle: start, end and head, with a 45 degree
        /// arc from end to head. bothSides makes it symmetric about the edge; startInMiddle starts
        /// at the edge midpoint instead of its start.
        /// </summary>
        private static void ConstructPolylineForButtTriangle(Polyline pline, PlanarEntity plane, LineSegment3d segment, 
            bool bothSides, bool side, bool startInMiddle)
        {
            Point3d start;
            if (startInMiddle)
            {
                start = segment.MidPoint;
            }
            else
            {
                start = segment.StartPoint;
            }
            Point3d end;
            // axis runs from the start to the far end, so its length sets the triangle's size.
            Vector3d axis = segment.EndPoint - start;
            Vector3d dir = axis.CrossProduct(plane.Normal);
            // Turns the perpendicular to the axis's left about the normal and makes it unit
            // length; side then turns it to the right. It points toward the side where the point
            // given to GetSideOfPoint lay.
            dir = dir / -dir.Length;
            if (side)
            {
                dir = -dir;
            }
            // Example, edge (0,0) to (10,0), normal +Z, side false: with bothSides, dir becomes
            // (0,4.142), so end is (10,-4.142) and head (10,4.142), a 45 degree apex at the start.
            // Without it, dir is (0,10), so end is (10,0) and head (10,10).
            if (bothSides)
            {
                dir = dir * axis.Length * Math.Tan(WELDANGLE / 2d);
                end = segment.EndPoint - dir;
            }
            else
            {
                dir = dir * axis.Length * Math.Tan(WELDANGLE);
                end = segment.EndPoint;
            }
            Point3d head = segment.EndPoint + dir;
            // Bulge of a 45 degree arc, negated when side flips so the arc bows the same way
            // relative to the triangle.
            double bulge = Math.Tan(WELDANGLE / 4d);
            if (side)
            {
                bulge = -bulge;
            }
            // The head vertex has zero bulge, so a straight line leads from it to whatever vertex
            // comes next or, on the last pass, back to the first vertex on closing.
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, end.Convert2d(plane), bulge, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, head.Convert2d(plane), 0d, 0d, 0d);
        }

        /// <summary>
        /// Appends three vertices of a tee-weld triangle: one leg runs along the edge past its end
        /// and the other rises from the edge's end toward the side point.
        /// </summary>
        private static void ConstructPolylineForTeeTriangle(Polyline pline, PlanarEntity plane, LineSegment3d segment, bool side, bool startInMiddle)
        {
            Point3d start;
            if (startInMiddle)
            {
                start = segment.MidPoint;
            }
            else
            {
                start = segment.StartPoint;
            }
            Vector3d axis = segment.EndPoint - start;
            // Example, edge (0,0) to (10,0): end is at 10 / cos 45° ≈ 14.142 along the edge from
            // the start, about 4.142 past its end point.
            Point3d end = start + segment.Direction * axis.Length / Math.Cos(WELDANGLE);
            Vector3d dir = axis.CrossProduct(plane.Normal);
            dir = dir / -dir.Length;
            if (side)
            {
                dir = -dir;
            }
            // The head rises from the edge's end as far as the axis is long, e.g. (10,10) for the
            // example above with side false.
            Point3d head = segment.EndPoint + dir * axis.Length;
            double bulge = Math.Tan(WELDANGLE / 4d);
            if (side)
            {
                bulge = -bulge;
            }
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, end.Convert2d(plane), bulge, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, head.Convert2d(plane), 0d, 0d, 0d);
        }

        /// <summary>
        /// Appends a sector at the segment's end point: one leg of the given radius along the
        /// segment's direction, the other the same length to the side point's side, with a 45
        /// degree arc between. The start is added again as a fourth vertex.
        /// </summary>
        private static void ConstructPolylineForSector(Polyline pline, PlanarEntity plane, LineSegment3d segment, bool side, double radius)
        {
            // The sector is built at the end, so callers reverse the segment to put it at the
            // other end.
            Point3d start = segment.EndPoint;
            Point3d end = start + segment.Direction * radius;
            Vector3d dir = -segment.Direction.CrossProduct(plane.Normal);
            if (side)
            {
                dir = -dir;
            }
            Point3d head = segment.EndPoint + dir * radius;
            double bulge = Math.Tan(WELDANGLE / 4d);
            if (side)
            {
                bulge = -bulge;
            }
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, end.Convert2d(plane), bulge, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, head.Convert2d(plane), 0d, 0d, 0d);
            // Repeating the start gives each pass four vertices; Explode relies on this layout for
            // Lap2SidePlates when it hatches vertices 0 to 2 and 4 to 6.
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
        }

        /// <summary>
        /// Like the radius overload, but the first leg is the segment itself from start to end, and
        /// the head rises from its end by the segment's length.
        /// </summary>
        private static void ConstructPolylineForSector(Polyline pline, PlanarEntity plane, LineSegment3d segment, bool side)
        {
            Point3d start = segment.StartPoint;
            Point3d end = segment.EndPoint;
            Vector3d dir = -segment.Direction.CrossProduct(plane.Normal);
            if (side)
            {
                dir = -dir;
            }
            // Example, segment (0,0) to (5,0), side false, normal +Z: head is (5,5).
            Point3d head = segment.EndPoint + dir * segment.Length;
            double bulge = Math.Tan(WELDANGLE / 4d);
            if (side)
            {
                bulge = -bulge;
            }
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, end.Convert2d(plane), bulge, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, head.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
        }

        /// <summary>
        /// Appends a sector at a corner: the corner, then two points at the same distance along
        /// each leg direction, joined by an arc whose angle equals the angle between the legs.
        /// </summary>
        private static void ConstructPolylineForSector(Polyline pline, PlanarEntity plane, Point3d start, 
            Vector3d firstDirection, Vector3d secondDirection, double length)
        {
            Point3d pointFirst = start + firstDirection * length;
            Point3d pointSecond = start + secondDirection * length;
            // GetAngleTo gives 0 to 180 degrees, so the bulge is tan of a quarter of that angle,
            // e.g. 90 degrees gives about 0.414; the sign follows the turn from the first leg to
            // the second about the normal.
            double bulge = Math.Tan(firstDirection.GetAngleTo(secondDirection) / 4d);
            if (!(firstDirection.CrossProduct(secondDirection).IsCodirectionalTo(plane.Normal)))
            {
                bulge = -bulge;
            }
            pline.AddVertexAt(pline.NumberOfVertices, start.Convert2d(plane), 0d, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, pointFirst.Convert2d(plane), bulge, 0d, 0d);
            pline.AddVertexAt(pline.NumberOfVertices, pointSecond.Convert2d(plane), 0d, 0d, 0d);
        }

        /// <summary>
        /// Looks for a corner the two rectangles share and gives its point, one leg direction from
        /// each rectangle, and a leg length. It returns false for anything other than four edges
        /// each, for no shared corner, or when one rectangle's side points into the other's corner
        /// angle.
        /// </summary>
        private static bool FindCommonPoint(LineSegment3d[] segments1, LineSegment3d[] segments2, 
            ref Point3d commonPoint, ref Vector3d firstDirection, ref Vector3d secondDirection,
            out double length)
        {
            length = 0d;
            // The cyclic indexing below assumes exactly four edges in a closed loop.
            if (segments1.Length != 4 || segments2.Length != 4)
            {
                return false;
            }
            Vector3d direction1 = new Vector3d();
            Vector3d direction2 = new Vector3d();
            Vector3d radius1 = new Vector3d();
            Vector3d radius2 = new Vector3d();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    LineSegment3d l1 = segments1[i];
                    LineSegment3d l2 = segments2[j];
                    // Parallel edges cannot meet at a corner at an angle, so only non-parallel
                    // pairs are tested.
                    if (!l1.Direction.IsParallelTo(l2.Direction))
                    {
                        LineSegment3d radiusSegment1 = null;
                        LineSegment3d radiusSegment2 = null;
                        bool exitCondition = false;
                        // Both edges start at the shared corner; each rectangle's other side there
                        // is its previous edge, reversed so all four vectors point away from the
                        // corner.
                        if (l1.StartPoint.IsEqualTo(l2.StartPoint))
                        {
                            direction1 = l1.Direction;
                            direction2 = l2.Direction;
                            radiusSegment1 = segments1[(i + 3) % 4];
                            radiusSegment2 = segments2[(j + 3) % 4];
                            radius1 = -radiusSegment1.Direction;
                            radius2 = -radiusSegment2.Direction;
                            exitCondition = true;
                        }
                        // Edge 1 starts where edge 2 ends: edge 2 is reversed and its next edge is
                        // used instead, again so every vector points away from the corner.
                        if (l1.StartPoint.IsEqualTo(l2.EndPoint))
                        {
                            direction1 = l1.Direction;
                            direction2 = -l2.Direction;
                            radiusSegment1 = segments1[(i + 3) % 4];
                            radiusSegment2 = segments2[(j + 1) % 4];
                            radius1 = -radiusSegment1.Direction;
                            radius2 = (radiusSegment2).Direction;
                            exitCondition = true;
                        }
                        if(exitCondition)
                        {
                            // If a side of rectangle 2 lies inside rectangle 1's corner angle, the
                            // pieces overlap and no weld is built.
                            if (IsBetween(direction1, radius1, direction2) || IsBetween(direction1, radius1, radius2))
                            {
                                return false;
                            }
                            commonPoint = l1.StartPoint;
                            // The legs are limited to the shortest of the four sides meeting at
                            // the corner, so the sector never extends past either plate.
                            length = Math.Min(l1.Length, l2.Length);
                            length = Math.Min(length, radiusSegment1.Length);
                            length = Math.Min(length, radiusSegment2.Length);
                            // Picks one side per rectangle, based on whether its second side lies
                            // between the two first sides; ChangeSide inverts that choice on
                            // alternate calls.
                            if (IsBetween(direction1, direction2, radius1) ^ ChangeSide)
                            {
                                firstDirection = radius1;
                            }
                            else
                            {
                                firstDirection = direction1;
                            }
                            if (IsBetween(direction1, direction2, radius2) ^ ChangeSide)
                            {
                                secondDirection = radius2;
                            }
                            else
                            {
                                secondDirection = direction2;
                            }
                            // Flipped only on success, so a failed search does not change the next
                            // call's choice.
                            ChangeSide = !ChangeSide;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the candidate lies strictly inside the turn from vector1 to vector2, all
        /// three cross products pointing the same way. Example: from X to Y, (1,1,0) gives true and
        /// (-1,1,0) gives false.
        /// </summary>
        private static bool IsBetween(Vector3d vector1, Vector3d vector2, Vector3d candidate)
        {
            Vector3d currentNormal = vector1.CrossProduct(vector2);
            Vector3d currentNormal1 = vector1.CrossProduct(candidate);
            Vector3d currentNormal2 = candidate.CrossProduct(vector2);
            if (currentNormal.IsCodirectionalTo(currentNormal1) && currentNormal1.IsCodirectionalTo(currentNormal2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first edge the circle touches at exactly one point that lies within the
        /// edge's ends, or null.
        /// </summary>
        private static LineSegment3d FindTangentSegment(Circle circle, LineSegment3d[] segments)
        {
            if (segments.Length != 4)
            {
                return null;
            }
            LineSegment3d result = null;
            CircularArc3d circleArc = new CircularArc3d(circle.Center, circle.Normal, circle.Radius);
            for (int i = 0; i < 4; i++)
            {
                LineSegment3d s = segments[i];
                Line3d line = new Line3d(s.StartPoint, s.EndPoint);
                // Intersecting with the infinite line, not the edge, makes a circle that crosses
                // the edge give two points, so only a tangent contact yields one.
                Point3d[] intersection = circleArc.IntersectWith(line);
                if (intersection != null && intersection.Length == 1 && s.IsOn(intersection[0]))
                {
                    result = s;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns rectangle 1's copy of an edge whose end points match an edge of rectangle 2 in
        /// either order, or null.
        /// </summary>
        private static LineSegment3d FindCommonSegment(LineSegment3d[] segments1, LineSegment3d[] segments2)
        {
            if (segments1.Length != 4 || segments2.Length != 4)
            {
                return null;
            }
            LineSegment3d result = null;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    LineSegment3d s1 = segments1[i];
                    LineSegment3d s2 = segments2[j];
                    if ((s1.StartPoint.IsEqualTo(s2.StartPoint) && s1.EndPoint.IsEqualTo(s2.EndPoint)) ||
                        (s1.StartPoint.IsEqualTo(s2.EndPoint) && s1.EndPoint.IsEqualTo(s2.StartPoint)))
                    {
                        result = s1;
                        // The break leaves only the inner loop, so the outer loop keeps going and
                        // a match found for a later edge of rectangle 1 replaces an earlier one;
                        // the same holds for the other edge searches below.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds parallel edges sharing one end point where one lies along the other, and returns
        /// the shorter one oriented to end at the shared point; orientationPoint is set to a point
        /// on the opposite edge of the rectangle that owns it.
        /// </summary>
        private static LineSegment3d FindHeadSegment(LineSegment3d[] segments1, LineSegment3d[] segments2, ref Point3d orientationPoint)
        {
            if (segments1.Length != 4 || segments2.Length != 4)
            {
                return null;
            }
            LineSegment3d result = null;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    LineSegment3d s1 = segments1[i];
                    LineSegment3d s2 = segments2[j];
                    if (s1.Direction.IsParallelTo(s2.Direction))
                    {
                        // Turns the second edge to match the first so start-to-start and
                        // end-to-end comparisons mean the same thing.
                        if (!s1.Direction.IsCodirectionalTo(s2.Direction))
                        {
                            s2 = new LineSegment3d(s2.EndPoint, s2.StartPoint);
                        }
                        // Shared start: the shorter edge is reversed, so the result ends at the
                        // shared corner.
                        if (s1.StartPoint.IsEqualTo(s2.StartPoint))
                        {
                            if (s1.IsOn(s2.EndPoint))
                            {
                                result = new LineSegment3d(s2.EndPoint, s2.StartPoint);
                                orientationPoint = segments2[(j + 2) % 4].StartPoint;
                                break;
                            }
                            else if (s2.IsOn(s1.EndPoint))
                            {
                                result = new LineSegment3d(s1.EndPoint, s1.StartPoint);
                                orientationPoint = segments1[(i + 2) % 4].StartPoint;
                                break;
                            }
                        }
                        // Shared end: the shorter edge already ends at the corner and is used as
                        // it stands.
                        if (s1.EndPoint.IsEqualTo(s2.EndPoint))
                        {

                            if (s1.IsOn(s2.StartPoint))
                            {
                                result = s2;
                                orientationPoint = segments2[(j + 2) % 4].StartPoint;
                                break;
                            }
                            else if (s2.IsOn(s1.StartPoint))
                            {
                                result = s1;
                                orientationPoint = segments1[(i + 2) % 4].StartPoint;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an edge lying wholly on a parallel edge of the other rectangle, and sets
        /// orientationPoint to the start of the edge opposite it in its own rectangle.
        /// </summary>
        private static LineSegment3d FindPartSegment(LineSegment3d[] segments1, LineSegment3d[] segments2, ref Point3d orientationPoint)
        {
            if (segments1.Length != 4 || segments2.Length != 4)
            {
                return null;
            }
            LineSegment3d result = null;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    LineSegment3d s1 = segments1[i];
                    LineSegment3d s2 = segments2[j];
                    if (s1.Direction.IsParallelTo(s2.Direction))
                    {
                        if (s1.IsOn(s2.StartPoint) && s1.IsOn(s2.EndPoint))
                        {
                            result = s2;
                            orientationPoint = segments2[(j + 2) % 4].StartPoint;
                            break;
                        }
                        else if (s2.IsOn(s1.StartPoint) && s2.IsOn(s1.EndPoint))
                        {
                            result = s1;
                            orientationPoint = segments1[(i + 2) % 4].StartPoint;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds parallel edges that overlap in part and returns the overlapping stretch. It also
        /// reports the length of each rectangle's edge after the matched one, which for a rectangle
        /// is the length of its other side.
        /// </summary>
        private static LineSegment3d CreateCommonSegment(LineSegment3d[] segments1, LineSegment3d[] segments2,
            ref Point3d orientationPoint, out double segment1Height, out double segment2Height)
        {
            segment1Height = 0d;
            segment2Height = 0d;
            if (segments1.Length != 4 || segments2.Length != 4)
            {
                return null;
            }
            LineSegment3d result = null;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    LineSegment3d s1 = segments1[i];
                    LineSegment3d s2 = segments2[j];
                    if (s1.Direction.IsParallelTo(s2.Direction))
                    {
                        //s1 covers s2 edge
                        bool condition1Satisfied = false;
                        bool condition2Satisfied = false;
                        Point3d onS1 = new Point3d();
                        Point3d onS2 = new Point3d();
                        // Each containment test may overwrite the one before, so when both ends
                        // qualify the end point wins.
                        if (s1.IsOn(s2.StartPoint))
                        {
                            onS1 = s2.StartPoint;
                            condition1Satisfied = true;
                        }
                        if (s1.IsOn(s2.EndPoint))
                        {
                            onS1 = s2.EndPoint;
                            condition1Satisfied = true;
                        }
                        if (s2.IsOn(s1.StartPoint))
                        {
                            onS2 = s1.StartPoint;
                            condition2Satisfied = true;
                        }
                        if (s2.IsOn(s1.EndPoint))
                        {
                            onS2 = s1.EndPoint;
                            condition2Satisfied = true;
                        }
                        // Example: edges (0,0) to (10,0) and (6,0) to (16,0): (6,0) lies on the
                        // first, (10,0) on the second, so the result runs from (6,0) to (10,0).
                        if (condition1Satisfied && condition2Satisfied)
                        {
                            result = new LineSegment3d(onS1, onS2);
                            orientationPoint = segments1[(i + 2) % 4].StartPoint;
                            // orientationPoint always comes from rectangle 1, whichever edge pair
                            // matched.
                            segment1Height = segments1[(i + 1) % 4].Length;
                            segment2Height = segments2[(j + 1) % 4].Length;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts a circle as it is, or a polyline of four straight edges with opposite edges
        /// parallel and its first two edges perpendicular; anything else gives null.
        /// </summary>
        internal static Curve CheckPickedEntity(DBObject picked)
        {
            if (picked is Polyline)
            {
                Polyline pline = (picked as Polyline);
                LineSegment3d[] rectangle = GetRectangleSegments(pline);
                if (rectangle != null)
                {
                    bool condition = true;
                    // Opposite edges parallel plus one right angle is enough for a four-edge shape
                    // to have all right angles.
                    if (!rectangle[0].Direction.IsParallelTo(rectangle[2].Direction))
                        condition = false;
                    if (!rectangle[1].Direction.IsParallelTo(rectangle[3].Direction))
                        condition = false;
                    if (!rectangle[0].Direction.IsPerpendicularTo(rectangle[1].Direction))
                        condition = false;
                    if (condition) return pline;
                    else return null;
                }
                else return null;
            }
            else if (picked is Circle)
            {
                return picked as Circle;
            }
            return null;
        }

        /// <summary>
        /// Returns the first four segments of a polyline with only straight segments and either
        /// five open or four closed vertices; otherwise null.
        /// </summary>
        private static LineSegment3d[] GetRectangleSegments(Polyline pline)
        {
            LineSegment3d[] rectangle = null;
            if (pline.IsOnlyLines)
            {
                // Both forms give exactly four edges: five vertices open have four segments, and
                // four vertices closed have four including the closing one.
                if ((pline.NumberOfVertices == 5 && !pline.Closed) || (pline.NumberOfVertices == 4 && pline.Closed))
                {
                    rectangle = new LineSegment3d[4];
                    for (int i = 0; i < 4; i++)
                    {
                        rectangle[i] = pline.GetLineSegmentAt(i);
                    }
                }
            }
            return rectangle;
        }

        /// <summary>
        /// Returns the unsigned bulge for an arc between two points about a given centre: tan of a
        /// quarter of the angle between the radius vectors. Because that angle is 0 to 180 degrees,
        /// 180 degrees gives bulge 1, and larger arcs cannot be expressed; callers set the sign.
        /// </summary>
        private static double GetAbsBulgeForArc(Point3d point1, Point3d point2, Point3d center)
        {
            Vector3d vec1 = point1 - center;
            Vector3d vec2 = point2 - center;
            double angle = vec1.GetAngleTo(vec2);
            return Math.Tan(angle / 4d);
        }
    }
}
