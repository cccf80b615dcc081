/*
 * Draws a break or gap symbol over a wipeout: three clip-boundary vertices give three corners of a
 * parallelogram (FirstPoint, SecondPoint, Skew), and the fourth corner is derived as Skew +
 * FirstPoint − SecondPoint. OutPoint, MaskingType, Type and Lines are kept beside the boundary
 * under extended-data DXF codes. WorldDraw paints solid hatches in the background color to hide
 * what lies beneath, then calls Explode and draws the polylines it returns, so the screen and the
 * exploded result share one construction. Both build their outlines with GetBreakLine, which turns
 * one parallelogram edge into zigzag, S-curve or cylinder-end vertices in the wipeout's plane.
 * Grip edits and TransformBy rewrite the boundary and OutPoint, then call SaveXProp.
 */
namespace Telrarex.Entities
{
    using System;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.GraphicsInterface;
    using Telrarex.Common;
    using Telrarex.GripPoints;
    using Telrarex.Helpers;
    using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

    /// <summary>
    /// Breaking wipeout
    /// </summary>
    public class Breaking
        : ExactWrapper<Wipeout>, IBreaking, IMoniker
    {
        /// <summary>
        /// Backing field for OutPoint, a model-space corner of the outer masking band. It is read
        /// only in the Outer branches, through GetOutPoints and the outer grips, and is moved by
        /// grips 4–7 and by TransformBy.
        /// </summary>
        private Point3d _outPoint;
        private BreakingMaskingType _maskingType;
        private BreakingType _breakingType;
        private BreakingLines _breakingLines;
        /// <summary>
        /// Starts as white and is overwritten on every WorldDraw call with the viewport background
        /// color. Every masking hatch is filled with it, so each hatch blends into the background
        /// and hides what lies under the shape.
        /// </summary>
        Autodesk.AutoCAD.Colors.Color gBackGround = Color.FromRgb(255, 255, 255);
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="acadEnt"></param>
        public Breaking(Entity acadEnt) : base(acadEnt) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="acadEnt"></param>
        /// <param name="overrule"></param>
        public Breaking(Entity acadEnt, Autodesk.AutoCAD.Runtime.Overrule overrule) : base(acadEnt, overrule) {}

        #endregion // Constructors

        /// <summary>
        /// Outer masking always reports the Breaking resource name. Inner masking reports Gap only
        /// when both break lines are drawn, and Breaking otherwise.
        /// </summary>
        public override string EntityName
        {
            get
            {
                if (MaskingType == BreakingMaskingType.Outer)
                    return Properties.Resources.Breaking;
                else
                {
                    if (Lines == BreakingLines.Both)
                        return Properties.Resources.Gap;
                    else
                        return Properties.Resources.Breaking;
                }
            }
        }

        /// <summary>
        /// The outer point of the shape for gap
        /// </summary>
        [XPropertyAttribute((short)DxfCode.ExtendedDataXCoordinate)]
        public Point3d OutPoint
        {
            get
            {
                OnProperty();
                return _outPoint;
            }
            set
            {
                OnProperty();
                _outPoint = value;
            }
        }

        /// <summary>
        /// Type of the masking area (gap or break)
        /// </summary>
        [XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, BreakingMaskingType.Inner)]
        public BreakingMaskingType MaskingType
        {
            get
            {
                OnProperty();
                return _maskingType;
            }
            set
            {
                OnProperty();
                _maskingType = value;
            }
        }

        /// <summary>
        /// The plane passes through the wipeout's orientation origin and is normal to its Z axis.
        /// Explode and WorldDraw convert corners into this plane's 2D coordinates, then map their
        /// results back to model space.
        /// </summary>
        private Plane GetBreakingPlane()
        {
            return new Plane(BaseEntity.Orientation.Origin, BaseEntity.Orientation.Zaxis.GetNormal());
        }

        /// <summary>
        /// The start point of the breaking shape
        /// </summary>
        public Point3d FirstPoint
        {
            get
            {
                // Clip-boundary vertex 0 is lifted to Z = 0 and mapped to model space by
                // PixelToModelTransform. The setter discards its value, so this point changes only
                // when the boundary changes (MoveGripPointsAt, TransformBy).
                return BaseEntity.PixelToModelTransform * Enlarge2dPoint(BaseEntity.GetClipBoundary()[0]);
            }
            set
            {
            }
        }

        /// <summary>
        /// The end point of the breaking shape
        /// </summary>
        public Point3d SecondPoint
        {
            get
            {
                // Clip-boundary vertex 1, mapped the same way as FirstPoint; assignments are
                // ignored.
                return BaseEntity.PixelToModelTransform * Enlarge2dPoint(BaseEntity.GetClipBoundary()[1]);
            }
            set
            {
                
            }
        }

        /// <summary>
        /// The skew of the breaking shape
        /// </summary>
        public Point3d Skew
        {
            get
            {
                // Clip-boundary vertex 2, the corner diagonal to FirstPoint; assignments are
                // ignored.
                return BaseEntity.PixelToModelTransform * Enlarge2dPoint(BaseEntity.GetClipBoundary()[2]);
            }
            set
            {
                
            }
        }

        /// <summary>
        /// The type of the breaking shape like lines (real breaking)
        /// or circle (reinforcement markings)
        /// </summary>
        [XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, BreakingType.Linear)]
        public BreakingType Type
        {
            get
            {
                OnProperty();
                return _breakingType;
            }
            set
            {
                OnProperty();
                _breakingType = value;
            }
        }

        /// <summary>
        /// Defines if the park lines is enabled by default <br/>
        /// Defines if the polygon has a park line and lines <br/>
        /// </summary>
        [XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, BreakingLines.Both)]
        public BreakingLines Lines
        {
            get
            {
                OnProperty();
                return _breakingLines;
            }
            set
            {
                OnProperty();
                _breakingLines = value;
            }
        }

        public override Guid GetClassID()
        {
            // Returns a fixed GUID taken from List_of_Guids.BreakingGuid.
            return new Guid(List_of_Guids.BreakingGuid);
        }

        /// <summary>
        /// Adds no checks of its own, so both branches come down to the result of base.Validate().
        /// </summary>
        public override bool Validate()
        {
            if (!base.Validate())
                return false;
            return true;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            // Sign of the 2D cross product (Second − First) × (Skew − First), using world X and Y
            // only; a positive value means First→Second→Skew turns counterclockwise. Example:
            // First (0,0), Second (10,0) and Skew (10,5) give 10·5 + 0 + 0 − (0 + 0 + 0) = 50 > 0.
            // The result is passed to GetBreakLine as its left flag.
            bool isPositive =
                (SecondPoint.X*Skew.Y + FirstPoint.X*SecondPoint.Y + FirstPoint.Y*Skew.X -
                 (FirstPoint.Y*SecondPoint.X + SecondPoint.Y*Skew.X + FirstPoint.X*Skew.Y)) > 0;
            // GetBreakLine reads the zigzag, overhang and wave sizes from this style and
            // multiplies the lengths by OverallScale.
            IBreakingStyle style = Style as IBreakingStyle;
            double scale = this.OverallScale;
            Polyline polyline;
            List<BulgeVertex> lines;
            Plane breakingPlane = GetBreakingPlane();
            Point2d p1 = FirstPoint.Convert2d(breakingPlane);
            Point2d p2 = SecondPoint.Convert2d(breakingPlane);
            Point2d p3 = Skew.Convert2d(breakingPlane);
            // p4 is the fourth parallelogram corner, Skew + (First − Second), the same corner
            // GetBoundPoints stores in slot 3. Example: (10,5) + (−10,0) = (0,5).
            Point2d p4 = p3 + (p2.GetVectorTo(p1));
            // Inner draws up to two break lines, selected by Lines: one on edge p1→p2 and one on
            // the opposite edge running from p3 toward p4. Outer draws a linear break line on all
            // four edges, whatever Type and Lines hold.
            if (MaskingType == BreakingMaskingType.Inner)
            {
                if (Lines == BreakingLines.First || Lines == BreakingLines.Both)
                {
                    // Each polyline copies layer, color and other common properties from the
                    // wipeout. It receives plane-space vertices in order and is then mapped to
                    // world coordinates with PlaneToWorld.
                    polyline = new Polyline();
                    polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                    // With isHatch false the style's overhang extends past both ends. With forJig
                    // false the cylindrical shape keeps its full far end.
                    lines = GetBreakLine(Type, p1, (p1.GetVectorTo(p2)), style,  false, isPositive, scale, false);
                    foreach (BulgeVertex v in lines)
                    {
                        polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                    }
                    polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                    entitySet.Add(polyline);
                }
                if (Lines == BreakingLines.Second || Lines == BreakingLines.Both)
                {
                    polyline = new Polyline();
                    polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                    // Starting at p3 with direction p2→p1 runs along edge p3→p4, parallel to the
                    // first line but opposite in direction.
                    lines = GetBreakLine(Type, p3, (p2.GetVectorTo(p1)), style, false, isPositive, scale, false);
                    foreach (BulgeVertex v in lines)
                    {
                        polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                    }
                    polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                    entitySet.Add(polyline);
                }
            }
            else
            {
                polyline = new Polyline();
                polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                // Outer lines always use BreakingType.Linear and walk the edges p1→p2→p3→p4→p1.
                lines = GetBreakLine(BreakingType.Linear, p1, (p1.GetVectorTo(p2)), style, false, isPositive, scale, false);
                foreach (BulgeVertex v in lines)
                {
                    polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                }
                polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                entitySet.Add(polyline);
                polyline = new Polyline();
                polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                lines = GetBreakLine(BreakingType.Linear, p2, (p2.GetVectorTo(p3)), style, false, isPositive, scale, false);
                foreach (BulgeVertex v in lines)
                {
                    polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                }
                polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                entitySet.Add(polyline);
                polyline = new Polyline();
                polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                lines = GetBreakLine(BreakingType.Linear, p3, (p3.GetVectorTo(p4)), style, false, isPositive, scale, false);
                foreach (BulgeVertex v in lines)
                {
                    polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                }
                polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                entitySet.Add(polyline);
                polyline = new Polyline();
                polyline.SetPropertiesFrom(this.BaseEntity as Entity);
                lines = GetBreakLine(BreakingType.Linear, p4, (p4.GetVectorTo(p1)), style, false, isPositive, scale, false);
                foreach (BulgeVertex v in lines)
                {
                    polyline.AddVertexAt(polyline.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                }
                polyline.TransformBy(Matrix3d.PlaneToWorld(breakingPlane));
                entitySet.Add(polyline);
            }
        }

        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize,
                                 Vector3d curViewDir,
                                 GetGripPointsFlags bitFlags)
        {
            // Inner: grips 0 and 1 sit on FirstPoint and SecondPoint. Grip 2 sits at the midpoint
            // of the opposite edge, from Skew to the fourth corner, and grip 3 at the center, the
            // midpoint of diagonal First–Skew. MoveGripPointsAt reads these same Ids.
            if (MaskingType == BreakingMaskingType.Inner)
            {
                Point3dCollection points = GetBoundPoints();
                TelrarexGripData grip = new TelrarexGripData();
                grip.GripPoint = points[0];
                grip.Id = 0;
                grips.Add(grip);
                grip = new TelrarexGripData();
                grip.GripPoint = points[1];
                grip.Id = 1;
                grips.Add(grip);
                grip = new TelrarexGripData();
                // Example: with corners (0,0), (10,0) and (10,5), grip 2 lands at (10,5) +
                // (−10,0)/2 = (5,5) and grip 3 at (0,0) + (10,5)/2 = (5,2.5).
                grip.GripPoint = points[2] + points[1].GetVectorTo(points[0]) / 2;
                grip.Id = 2;
                grips.Add(grip);
                grip = new TelrarexGripData();
                grip.GripPoint = points[0] + points[0].GetVectorTo(points[2]) / 2;
                grip.Id = 3;
                grips.Add(grip);
            }
            else
            {
                // Outer: grips 0–3 sit on the four inner corners and grips 4–7 on the outer points
                // from GetOutPoints, in GetOutPoints' order. MoveGripPointsAt cases 4–7 rely on
                // that order.
                Point3dCollection points = GetBoundPoints();
                TelrarexGripData grip = new TelrarexGripData();
                grip.GripPoint = points[0];
                grip.Id = 0;
                grips.Add(grip);
                grip = new TelrarexGripData();
                grip.GripPoint = points[1];
                grip.Id = 1;
                grips.Add(grip);
                grip = new TelrarexGripData();
                grip.GripPoint = points[2];
                grip.Id = 2;
                grips.Add(grip);
                grip = new TelrarexGripData();
                grip.GripPoint = points[3];
                grip.Id = 3;
                grips.Add(grip);
                int i = 4;
                foreach (Point3d p in GetOutPoints())
                {
                    grip = new TelrarexGripData();
                    grip.GripPoint = p;
                    grip.Id = i++;
                    grips.Add(grip);
                }
            }
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset,
                                    MoveGripPointsFlags bitFlags)
        {
            // Grips move a copy of the corners from GetBoundPoints, which is written back with
            // SetFrom at the end. Only slots 0–2 are edited here; the fourth corner and the
            // closing vertex are rebuilt after the loop.
            Point3dCollection points = GetBoundPoints();
            if (MaskingType == BreakingMaskingType.Inner)
            {
                foreach (TelrarexGripData grip in grips)
                {
                    switch (grip.Id)
                    {
                        // Grips 0, 1 and 2 each move one corner. Since the fourth corner is
                        // rebuilt from the other three, moving corner 2 (Skew) carries the whole
                        // opposite edge with it. Grip 3 moves every point, a plain translation.
                        case 0:
                            points[0] = points[0] + offset;
                            break;
                        case 1:
                            points[1] = points[1] + offset;
                            break;
                        case 2:
                            points[2] = points[2] + offset;
                            break;
                        case 3:
                            for (int i = 0; i < points.Count; i++)
                            {
                                points[i] = points[i] + offset;
                            }
                            break;
                    }
                }
            }
            else
            {
                // line1 and line2 are the edges First→Second and Second→Skew before the move.
                // offsetLine1 and offsetLine2 are the drag's scalar components along their unit
                // directions. Example: a rectangle with line1 along +X, line2 along +Y and an
                // offset of (3,2) gives 3 and 2.
                Vector3d line1 = points[0].GetVectorTo(points[1]);
                Vector3d line2 = points[1].GetVectorTo(points[2]);
                double offsetLine1 = line1.GetNormal().DotProduct(offset);
                double offsetLine2 = line2.GetNormal().DotProduct(offset);
                foreach (TelrarexGripData grip in grips)
                {
                    // offset0–offset2 shift corners 0–2 and offset3 shifts OutPoint. check stays
                    // true only for the outer grips 4–7, which move OutPoint alone.
                    Vector3d offset0 = new Vector3d(0, 0, 0);
                    Vector3d offset1 = new Vector3d(0, 0, 0);
                    Vector3d offset2 = new Vector3d(0, 0, 0);
                    Vector3d offset3 = new Vector3d(0, 0, 0);
                    bool check = true;
                    switch (grip.Id)
                    {
                        case 0:
                            // If a corner would land exactly on another corner, the shape would
                            // collapse. The method then returns at once, so neither the boundary
                            // update nor SaveXProp after the loop runs.
                            if (points[0] + offset == points[1] ||
                                points[0] + offset == points[2] ||
                                points[0] + offset == points[3])
                                return;
                            // Corner 0 takes the whole drag and corner 1 follows only its line2
                            // component, which in a rectangle keeps edge 0–1 parallel to line1.
                            // OutPoint moves with corner 0, so the outer margins are kept.
                            offset0 = offset;
                            offset1 = offsetLine2 * line2.GetNormal();
                            offset3 = offset;
                            check = false;
                            break;
                        case 1:
                            if (points[1] + offset == points[0] ||
                                points[1] + offset == points[2] ||
                                points[1] + offset == points[3])
                                return;
                            // Corner 1 takes the whole drag. Corner 0 and OutPoint follow its
                            // line2 component and corner 2 its line1 component, which in a
                            // rectangle keeps the neighbouring edges parallel to their old
                            // directions.
                            offset1 = offset;
                            offset0 = offsetLine2 * line2.GetNormal();
                            offset2 = offsetLine1 * line1.GetNormal();
                            offset3 = offsetLine2 * line2.GetNormal();
                            check = false;
                            break;
                        case 2:
                            if (points[2] + offset == points[1] ||
                                points[2] + offset == points[0] ||
                                points[2] + offset == points[3])
                                return;
                            // Corner 2 takes the whole drag and corner 1 follows its line1
                            // component; OutPoint stays where it is.
                            offset2 = offset;
                            offset1 = offsetLine1 * line1.GetNormal();
                            check = false;
                            break;
                        case 3:
                            if (points[3] + offset == points[1] ||
                                points[3] + offset == points[2] ||
                                points[3] + offset == points[0])
                                return;
                            // Grip 3 is the derived fourth corner, so it moves through the others.
                            // Corners 0 and 2 take the line1 and line2 components, and OutPoint
                            // follows corner 0. The rebuilt corner, 0 + (2 − 1), then moves by the
                            // sum of the two components.
                            offset0 = offsetLine1 * line1.GetNormal();
                            offset2 = offsetLine2 * line2.GetNormal();
                            offset3 = offsetLine1 * line1.GetNormal();
                            check = false;
                            break;
                        // Grips 4–7 follow GetOutPoints' order and move only OutPoint. The outer
                        // corners mirror OutPoint's margins, so dragging one outward along an edge
                        // moves OutPoint the opposite way on that axis. Example: grip 5 dragged +2
                        // along line1 moves OutPoint −2 along line1, which widens both margins on
                        // that axis by 2.
                        case 4:
                            offset3 = offset;
                            break;
                        case 5:
                            offset3 = -offsetLine1 * line1.GetNormal() + offsetLine2 * line2.GetNormal();
                            break;
                        case 6:
                            offset3 = -offsetLine1 * line1.GetNormal() - offsetLine2 * line2.GetNormal();
                            break;
                        case 7:
                            offset3 = offsetLine1 * line1.GetNormal() - offsetLine2 * line2.GetNormal();
                            break;
                    }
                    if (check)
                    {
                        // The new OutPoint must stay strictly behind corner 0 along both line1 and
                        // line2 (negative projections), which keeps both margins positive. If it
                        // does not, the move is dropped.
                        if (line1.GetNormal().DotProduct(points[0].GetVectorTo(OutPoint + offset3)) >= 0)
                        {
                            return;
                        }
                        if (line2.GetNormal().DotProduct(points[0].GetVectorTo(OutPoint + offset3)) >= 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // line01 and line12 are the edges after the move. If their cross product
                        // points against the old edges' cross product, the parallelogram would
                        // flip over. If the new diagonal 0→2 points against the old one, corners 0
                        // and 2 would swap sides. Either case drops the move.
                        Vector3d line01 = (points[0] + offset0).GetVectorTo(points[1] + offset1);
                        Vector3d line12 = (points[1] + offset1).GetVectorTo(points[2] + offset2);
                        Vector3d line02 = (points[0]).GetVectorTo(points[2]);
                        Vector3d line02n = (points[0] + offset0).GetVectorTo(points[2] + offset2);
                        if (line1.CrossProduct(line2).DotProduct(line01.CrossProduct(line12)) < 0)
                        {
                            return;
                        }
                        if (line02.DotProduct(line02n) < 0)
                        {
                            return;
                        }
                    }
                    // With several grips in one call, each later grip starts from corners already
                    // moved by earlier ones. line1, line2 and the two projections stay as they
                    // were computed before the loop.
                    points[0] += offset0;
                    points[1] += offset1;
                    points[2] += offset2;
                    this.OutPoint += offset3;
                }
            }
            // Rebuilds the fourth corner as 0 + (2 − 1) and closes the boundary by repeating
            // corner 0 in slot 4. Writing slot 4 needs GetBoundPoints to have returned at least
            // five points.
            points[3] = points[0] + points[1].GetVectorTo(points[2]);
            points[4] = points[0];
            // The plane passes through the world origin with the breaking normal. SetFrom takes
            // the 2D coordinates in this plane, together with its normal, as the new clip
            // boundary.
            Plane p = new Plane(Point3d.Origin, GetBreakingPlane().Normal);
            Point2dCollection points2d = new Point2dCollection();
            foreach (Point3d p3 in points)
            {
                points2d.Add(p3.Convert2d(p));
            }
            this.BaseEntity.SetFrom(points2d, p.Normal);
            // SaveXProp runs last, after the boundary and OutPoint have taken their new values.
            SaveXProp();
        }

        /// <summary>
        /// Builds the outer parallelogram for Outer masking from OutPoint by mirroring its margins.
        /// d1 and d2 measure how far OutPoint lies before FirstPoint against line1 and line2, and
        /// the far outer corners are pushed the same distance past the inner shape. Example: First
        /// (0,0), Second (10,0), Skew (10,5) and OutPoint (−2,−1) give d1 = 2, d2 = 1 and the
        /// corners (−2,−1), (12,−1), (12,6), (−2,6).
        /// </summary>
        private List<Point3d> GetOutPoints()
        {
            List<Point3d> lp = new List<Point3d>();
            Vector3d inLine1 = FirstPoint.GetVectorTo(SecondPoint), inLine2 = SecondPoint.GetVectorTo(Skew);
            double d1 = (-inLine1).GetNormal().DotProduct(FirstPoint.GetVectorTo(OutPoint)),
                d2 = (-inLine2).GetNormal().DotProduct(FirstPoint.GetVectorTo(OutPoint));
            Point3d p2 = OutPoint + inLine1.GetNormal() * (2 * d1 + inLine1.Length),
                p3 = p2 + inLine2.GetNormal() * (2 * d2 + inLine2.Length),
                p4 = OutPoint + inLine2.GetNormal() * (2 * d2 + inLine2.Length);
            lp.Add(OutPoint);
            lp.Add(p2);
            lp.Add(p3);
            lp.Add(p4);
            return lp;
        }

        /// <summary>
        /// The base call transforms the wipeout, and FirstPoint, SecondPoint and Skew follow it
        /// because they are read from its boundary. OutPoint is stored apart, so it is transformed
        /// here, and SaveXProp is then called.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            this.OutPoint = transform*OutPoint;
            SaveXProp();
        }
        /// <summary>
        /// Solid hatches in the background color are drawn first; then the trait color is restored
        /// and the exploded break lines are drawn over them. Returning true tells AutoCAD that no
        /// ViewportDraw call is needed.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            bool isPositive =
                (SecondPoint.X * Skew.Y + FirstPoint.X * SecondPoint.Y + FirstPoint.Y * Skew.X -
                 (FirstPoint.Y * SecondPoint.X + SecondPoint.Y * Skew.X + FirstPoint.X * Skew.Y)) > 0;
            double scale = this.OverallScale;
            IBreakingStyle style = Style as IBreakingStyle;
            EntityColor clr = wd.SubEntityTraits.TrueColor;
            // The mask color tracks the current background reported by BackgroundHelper and is
            // stored in gBackGround for the hatches below.
            EntityColor bgClr = BackgroundHelper.GetBgColor(wd);
            gBackGround = Color.FromRgb(bgClr.Red, bgClr.Green, bgClr.Blue);
            HatchLoop hl;
            Plane breakingPlane = GetBreakingPlane();
            // Hatches are built from plane-space vertices, then mapped into model space with
            // Geo.CSToWorld, using cs2's origin and axes.
            CoordinateSystem3d cs2 = breakingPlane.GetCoordinateSystem();
            Point2d p1 = FirstPoint.Convert2d(breakingPlane);
            Point2d p2 = SecondPoint.Convert2d(breakingPlane);
            Point2d p3 = Skew.Convert2d(breakingPlane);
            Point2d p4 = p3 + p2.GetVectorTo(p1);
            // Inner: a single hatch loop covers the whole parallelogram, running along the first
            // edge (break line or straight side), then the opposite edge, and back to the start.
            if (MaskingType == BreakingMaskingType.Inner)
            {
                hl = new HatchLoop(HatchLoopTypes.Polyline);
                List<BulgeVertex> lines1 = new List<BulgeVertex>();
                List<BulgeVertex> lines2 = new List<BulgeVertex>();

                if (Lines == BreakingLines.First || Lines == BreakingLines.Both)
                {
                    // isHatch true drops the overhangs, so the loop's ends sit exactly on the
                    // corners.
                    lines1 = GetBreakLine(Type, p1, (p1.GetVectorTo(p2)), style, false, isPositive, scale, true);
                }
                else
                {
                    // With no first break line, the straight edge p1–p2 is used. It is ordered by
                    // isPositive the same way GetBreakLine reverses its output, so the loop keeps
                    // one winding.
                    if (isPositive)
                    {
                        lines1.Add(new BulgeVertex(p1, 0));
                        lines1.Add(new BulgeVertex(p2, 0));
                    }
                    else
                    {
                        lines1.Add(new BulgeVertex(p2, 0));
                        lines1.Add(new BulgeVertex(p1, 0));
                    }
                }
                foreach (BulgeVertex v in lines1)
                {
                    hl.Polyline.Add(v);
                }
                if (Lines == BreakingLines.Second || Lines == BreakingLines.Both)
                {
                    lines2 = GetBreakLine(Type, p3, (p2.GetVectorTo(p1)), style, false, isPositive, scale, true);
                }
                else
                {
                    // The opposite edge, p3–p4, is ordered by the same rule when the second break
                    // line is off.
                    if (isPositive)
                    {
                        lines2.Add(new BulgeVertex(p3, 0));
                        lines2.Add(new BulgeVertex(p4, 0));
                    }
                    else
                    {
                        lines2.Add(new BulgeVertex(p4, 0));
                        lines2.Add(new BulgeVertex(p3, 0));
                    }
                }
                foreach (BulgeVertex v in lines2)
                {
                    hl.Polyline.Add(v);
                }
                // Going back to the first vertex (p1, or p2 when reversed) closes the hatch loop.
                hl.Polyline.Add(new BulgeVertex(isPositive ? p1 : p2, 0));
                Hatch h = new Hatch();
                h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                h.Color = gBackGround;
                if (hl.Polyline.Count != 0)
                {
                    h.AppendLoop(hl);
                }
                h.TransformBy(Geo.CSToWorld(cs2.Origin, cs2.Xaxis, cs2.Yaxis));
                // The mask is skipped while the entity is being dragged, so the preview shows only
                // the lines.
                if (!wd.IsDragging)
                {
                    // The trait color is switched to the background color for the hatch and is
                    // restored to clr once all masks are drawn.
                    wd.SubEntityTraits.TrueColor = gBackGround.EntityColor;
                    h.WorldDraw(wd);
                    wd.SubEntityTraits.Fill = null;
                }
                h.Dispose();
            }
            else
            {
                // Outer: four separate bands are hatched, one per edge. Each loop runs from an
                // outer corner, along the break line on the matching inner edge (left is always
                // true, so never reversed), to the next outer corner, and back.
                List<Point3d> points = GetOutPoints();
                hl = new HatchLoop(HatchLoopTypes.Polyline);
                hl.Polyline.Add(new BulgeVertex(points[0].Convert2d(breakingPlane), 0));
                List<BulgeVertex> lines = GetBreakLine(BreakingType.Linear, p1, (p1.GetVectorTo(p2)), style,  false, true, scale, true);
                foreach (BulgeVertex v in lines)
                {
                    hl.Polyline.Add(v);
                }
                hl.Polyline.Add(new BulgeVertex(points[1].Convert2d(breakingPlane), 0));
                hl.Polyline.Add(new BulgeVertex(points[0].Convert2d(breakingPlane), 0));
                Hatch h = new Hatch();
                h.SetDatabaseDefaults();
                h.Color = gBackGround;
                h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                if (hl.Polyline.Count != 0)
                {
                    h.AppendLoop(hl);
                }
                h.TransformBy(Geo.CSToWorld(cs2.Origin, cs2.Xaxis, cs2.Yaxis));
                if (!wd.IsDragging)
                {
                    wd.SubEntityTraits.TrueColor = gBackGround.EntityColor;
                    h.WorldDraw(wd);
                    wd.SubEntityTraits.Fill = null;
                }
                h.Dispose();
                hl = new HatchLoop(HatchLoopTypes.Polyline);
                hl.Polyline.Add(new BulgeVertex(points[1].Convert2d(breakingPlane), 0));
                lines = GetBreakLine(BreakingType.Linear, p2, (p2.GetVectorTo(p3)), style,  false, true, scale, true);
                foreach (BulgeVertex v in lines)
                {
                    hl.Polyline.Add(v);
                }
                hl.Polyline.Add(new BulgeVertex(points[2].Convert2d(breakingPlane), 0));
                hl.Polyline.Add(new BulgeVertex(points[1].Convert2d(breakingPlane), 0));
                h = new Hatch();
                h.SetDatabaseDefaults();
                h.Color = gBackGround;
                h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                if (hl.Polyline.Count != 0)
                {
                    h.AppendLoop(hl);
                }
                h.TransformBy(Geo.CSToWorld(cs2.Origin, cs2.Xaxis, cs2.Yaxis));
                if (!wd.IsDragging)
                {
                    wd.SubEntityTraits.TrueColor = gBackGround.EntityColor;
                    h.WorldDraw(wd);
                    wd.SubEntityTraits.Fill = null;
                }
                h.Dispose();
                hl = new HatchLoop(HatchLoopTypes.Polyline);
                hl.Polyline.Add(new BulgeVertex(points[2].Convert2d(breakingPlane), 0));
                lines = GetBreakLine(BreakingType.Linear, p3, (p3.GetVectorTo(p4)), style,  false, true, scale, true);
                foreach (BulgeVertex v in lines)
                {
                    hl.Polyline.Add(v);
                }
                hl.Polyline.Add(new BulgeVertex(points[3].Convert2d(breakingPlane), 0));
                hl.Polyline.Add(new BulgeVertex(points[2].Convert2d(breakingPlane), 0));
                h = new Hatch();
                h.SetDatabaseDefaults();
                h.Color = gBackGround;
                h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                if (hl.Polyline.Count != 0)
                {
                    h.AppendLoop(hl);
                }
                h.TransformBy(Geo.CSToWorld(cs2.Origin, cs2.Xaxis, cs2.Yaxis));
                if (!wd.IsDragging)
                {
                    wd.SubEntityTraits.TrueColor = gBackGround.EntityColor;
                    h.WorldDraw(wd);
                    wd.SubEntityTraits.Fill = null;
                }
                h.Dispose();
                hl = new HatchLoop(HatchLoopTypes.Polyline);
                hl.Polyline.Add(new BulgeVertex(points[3].Convert2d(breakingPlane), 0));
                lines = GetBreakLine(BreakingType.Linear, p4, (p4.GetVectorTo(p1)), style,  false, true, scale, true);
                foreach (BulgeVertex v in lines)
                {
                    hl.Polyline.Add(v);
                }
                hl.Polyline.Add(new BulgeVertex(points[0].Convert2d(breakingPlane), 0));
                hl.Polyline.Add(new BulgeVertex(points[3].Convert2d(breakingPlane), 0));
                h = new Hatch();
                h.SetDatabaseDefaults();
                h.Color = gBackGround;
                h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                if (hl.Polyline.Count != 0)
                {
                    h.AppendLoop(hl);
                }
                h.TransformBy(Geo.CSToWorld(cs2.Origin, cs2.Xaxis, cs2.Yaxis));
                if (!wd.IsDragging)
                {
                    wd.SubEntityTraits.TrueColor = gBackGround.EntityColor;
                    h.WorldDraw(wd);
                    wd.SubEntityTraits.Fill = null;
                }
                h.Dispose();
            }
            // Restoring clr makes the lines from Explode use the entity's own color, and selection
            // marker 1 is set for all of them.
            wd.SubEntityTraits.TrueColor = clr;
            using (var coll = new DBObjectCollection())
            {
                wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
                // Explode fills a temporary collection. Each drawable is drawn and disposed at
                // once, and the using block disposes the collection.
                this.Explode(coll);
                foreach (Drawable d in coll)
                {
                    d.WorldDraw(wd);
                    d.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Lifts a 2D boundary vertex to Z = 0 so PixelToModelTransform can map it.
        /// </summary>
        internal static Point3d Enlarge2dPoint(Point2d p)
        {
            return new Point3d(p.X, p.Y, 0);
        }

        /// <summary>
        /// Returns every clip-boundary vertex mapped to model space, with slot 3 overwritten by the
        /// fourth corner, 0 + (2 − 1). Reading slots 0–3 needs at least four vertices.
        /// </summary>
        private Point3dCollection GetBoundPoints()
        {
            Point2dCollection p2ds = BaseEntity.GetClipBoundary();
            Point3dCollection p3s = new Point3dCollection();
            foreach (Point2d p in p2ds)
            {
                Point3d p3 = BaseEntity.PixelToModelTransform*(new Point3d(p.X, p.Y, 0));
                p3s.Add(p3);
            }
            p3s[3] = p3s[0] + p3s[1].GetVectorTo(p3s[2]);
            return p3s;
        }



        /// <summary>
        /// Returns plane-space bulge vertices for one break line along direction, shaped by type
        /// and sized by the style and scale. isHatch leaves out the Linear overhangs and forJig
        /// shortens the Cylindrical shape. A type outside the switch yields an empty list.
        /// </summary>
        public static List<BulgeVertex> GetBreakLine(BreakingType type, Point2d startPoint, Vector2d direction, IBreakingStyle style, bool forJig, bool left, double scale, bool isHatch)
        {
            // When left is false, the line starts at the far end and runs back, and upNorm flips
            // with the reversed direction. Linear zigzags come out as the same points in reverse
            // order.
            if (!left)
                {
                    startPoint += direction;
                    direction = -direction;
                }
            List<BulgeVertex> lines = new List<BulgeVertex>();
            // upNorm is the unit normal 90° counterclockwise from direction; it decides which side
            // the zigzag peak and the arcs lie on.
            Vector2d upNorm = new Vector2d(Math.Cos(direction.Angle + Math.PI/2), Math.Sin(direction.Angle + Math.PI/2));
            Point2d centerPoint = startPoint + direction/2;
            Vector2d unitVector = direction/direction.Length;
            switch (type)
            {
                // Example: direction (10,0) from (0,0), ZigzagLength 2, ZigzagWidth 1, Overhang
                // 0.5 and scale 1 give (−0.5,0), (4,0), (4.5,0.5), (5.5,−0.5), (6,0), (10.5,0).
                // With isHatch the ends become (0,0) and (10,0).
                case BreakingType.Linear:
                    double lineCenterLength = style.ZigzagLength*scale;
                    double lineHeight = style.ZigzagWidth*scale/2;
                    double lineEdgeLength = style.Overhang*scale;
                    if (!isHatch)
                        lines.Add(new BulgeVertex(startPoint - unitVector * lineEdgeLength, 0));
                    else
                        lines.Add(new BulgeVertex(startPoint, 0));
                    lines.Add(new BulgeVertex(startPoint + unitVector*(direction.Length - lineCenterLength)/2, 0));
                    lines.Add(new BulgeVertex(centerPoint - unitVector*lineCenterLength/4 + upNorm*lineHeight, 0));
                    lines.Add(new BulgeVertex(centerPoint + unitVector*lineCenterLength/4 - upNorm*lineHeight, 0));
                    lines.Add(new BulgeVertex(startPoint + unitVector*(direction.Length + lineCenterLength)/2, 0));
                    if (!isHatch)
                        lines.Add(new BulgeVertex(startPoint + direction + unitVector * lineEdgeLength, 0));
                    else
                        lines.Add(new BulgeVertex(startPoint + direction, 0));
                    break;
                // Two arcs meet at the midpoint with opposite bulges, forming an S. Example:
                // length 8 and WaveRatio 4 give w = 2, h = 1.5, r = 4/3 and bulge tan(atan(4/3)/2)
                // = 0.5, so each half-chord of 4 bows out by 0.5·4/2 = 1.
                case BreakingType.Curvilinear:
                    double w = direction.Length/style.WaveRatio;
                    double h = (direction.Length*direction.Length/16 - w*w/4)/w;
                    double r = direction.Length/(4*h);
                    double bulge = Math.Tan(Math.Atan(r)/2);
                    lines.Add(new BulgeVertex(startPoint, -bulge));
                    lines.Add(new BulgeVertex(centerPoint, bulge));
                    lines.Add(new BulgeVertex(startPoint + direction, 0));
                    break;
                // h1 = length/(2·WaveRatio) sizes the end loops. A bulge of tan(π/8) draws a
                // quarter circle and tan(π/4) = 1 a semicircle. Example: length 8 and WaveRatio 4
                // give h1 = 1, r1 = 1/3 and xBulge ≈ 0.16.
                case BreakingType.Cylindrical:
                    double h1 = direction.Length/(2*style.WaveRatio);
                    double r1 = (h1)/(0.5*direction.Length - h1);
                    double xBulge = Math.Tan(Math.Atan(r1)/2);
                    lines.Add(new BulgeVertex(startPoint, -Math.Tan(Math.PI/8)));
                    lines.Add(new BulgeVertex(startPoint + unitVector*h1 + upNorm*h1, -xBulge));
                    lines.Add(new BulgeVertex(centerPoint, xBulge));
                    lines.Add(new BulgeVertex(startPoint + direction - unitVector*h1 - upNorm*h1,
                                              Math.Tan(Math.PI/4)));
                    lines.Add(new BulgeVertex(startPoint + direction - unitVector*h1 + upNorm*h1, xBulge));
                    // With forJig the path stops at the midpoint with a zero bulge; otherwise it
                    // continues and ends at startPoint + direction.
                    if (!forJig)
                    {
                        lines.Add(new BulgeVertex(centerPoint, -xBulge));
                        lines.Add(new BulgeVertex(startPoint + direction - unitVector*h1 + upNorm*h1,
                                                  -Math.Tan(Math.PI/8)));
                        lines.Add(new BulgeVertex(startPoint + direction, 0));
                    }
                    else
                        lines.Add(new BulgeVertex(centerPoint, 0));
                    break;
            }
            return lines;
        }

    }
}
