/*
 * Models a filled triangular weld leg stored as a closed three-vertex polyline. Vertex 0 is the
 * corner, and vertices 1 and 2 sit on the two edges at the leg length times the overall scale.
 * GetGeometry rebuilds that triangle from the stored base polyline and feeds drawing, exploding,
 * grips and transforms; each caller disposes the copy it gets. Drawing explodes into a solid hatch
 * and draws the temporary pieces. Grip edits and transforms write vertices back into BaseEntity,
 * and grip edits also update LegLength.
 */
using System;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Telrarex.GripPoints;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.DatabaseServices;
using Telrarex.Helpers;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
namespace Telrarex.Entities
{
    public class WeldLeg : ExactWrapper<Polyline>, IWeldLeg, IMoniker
    {
        public WeldLeg(Entity acadEnt) : base(acadEnt)
        {
        }

        public WeldLeg(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        public override string EntityName
        {
            get { return Properties.Resources.WeldLeg; }
        }

        /// <summary>
        /// Unscaled leg length; the drawn legs are this value times _overallScale.
        /// </summary>
        double _legLength;

        [XProperty(1040, 5.0)]
        public double LegLength
        {
            get
            {
                OnProperty();
                return _legLength;
            }
            set
            {
                OnProperty();
                _legLength = value;
            }
        }

        /// <summary>
        /// Leg length in drawing units: LegLength 5 with overall scale 2 gives legs of 10.
        /// </summary>
        private double ScaledLegLength
        {
            get
            {
                OnProperty();
                return _legLength* _overallScale;
            }
        }

        public override Guid GetClassID()
        {
            return new Guid(Common.List_of_Guids.WeldLegGuid);
        }

        /// <summary>
        /// The exploded pieces are temporary, so each one is disposed right after drawing; the
        /// using block disposes only the collection. Selection marker 1 tags everything drawn.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            using (DBObjectCollection dbObjCollection = new DBObjectCollection())
            {
                wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
                Explode(dbObjCollection);
                foreach (Drawable drawable in dbObjCollection)
                {
                    drawable.WorldDraw(wd);
                    drawable.Dispose();
                }
            }
            
            return true;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            // A polyline with fewer than three vertices has no triangle to fill, so it produces nothing.
            if (BaseEntity.NumberOfVertices < 3)
            {
                return;
            }

            // The hatch boundary comes from the rebuilt triangle rather than the raw base
            // polyline, so the fill follows the current leg length.
            using (var geom = GetGeometry())
            {
                var solidPolylineHatchLoop = new HatchLoop(HatchLoopTypes.Polyline);
                PolylineHelper.ConstructBulgeVertexCollectionFromPolyline(geom, solidPolylineHatchLoop.Polyline);
                PolylineHelper.DrawSolidHatchInArea(geom, entitySet, solidPolylineHatchLoop);
            }
        }

        /// <summary>
        /// Returns a new polyline copied from the base, with vertices 1 and 2 moved onto the rays
        /// from vertex 0 through the stored vertices 1 and 2, each ScaledLegLength from vertex 0.
        /// Only the directions of the stored vertices matter: with corner (0,0), stored vertex
        /// (3,4) and scaled length 10, vertex 1 becomes (6,8). Needs at least three vertices, and
        /// the caller must dispose the result.
        /// </summary>
        private Polyline GetGeometry()
        {
            Polyline p = PolylineHelper.ConstructPolylineFromBasePolyline(BaseEntity);
            p.SetPropertiesFrom(BaseEntity);

            Point3d pt1 = p.StartPoint;
            Point3d pt2 = p.GetPoint3dAt(1);
            Point3d pt3 = p.GetPoint3dAt(2);
            Vector3d dir1 = (pt2 - pt1).GetNormal();
            Vector3d dir2 = (pt3 - pt1).GetNormal();
            Point3d newPt1 = pt1 + dir1 * ScaledLegLength;
            Point3d newPt2 = pt1 + dir2 * ScaledLegLength;

            p.SetPointAt(1, PolylineHelper.Convert3dPoint(p, newPt1));
            p.SetPointAt(2, PolylineHelper.Convert3dPoint(p, newPt2));

            return p;
        }

        /// <summary>
        /// Grips are offered only for exactly three vertices, one per vertex of the rebuilt
        /// triangle, and the grip Id equals the vertex index; MoveGripPointsAt dispatches on that
        /// Id.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir,
            GetGripPointsFlags bitFlags)
        {
            if (BaseEntity.NumberOfVertices != 3)
                return;
            using (var p = GetGeometry())
            {
                for (int i = 0; i < p.NumberOfVertices; i++)
                {
                    var gd = new TelrarexGripData();
                    gd.GripPoint = p.GetPoint3dAt(i);
                    gd.Id = i;
                    grips.Add(gd);
                }
            }
        }

        /// <summary>
        /// Current positions come from the rebuilt triangle and results go into BaseEntity. Grip 0
        /// moves the whole shape, while grips 1 and 2 set a new leg length that both legs share.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            using (var pl = GetGeometry())
            {
                foreach (GripData gripData in grips)
                {
                    if (!(gripData is TelrarexGripData))
                        continue;

                    TelrarexGripData telrarexData = gripData as TelrarexGripData;

                    // A zero offset changes nothing, so the grip is skipped.
                    if (offset.IsZeroLength())
                        continue;
                    Point3d pt1 = pl.StartPoint;
                    Point3d pt2 = pl.GetPoint3dAt(1);
                    Point3d pt3 = pl.GetPoint3dAt(2);
                    switch (telrarexData.Id)
                    {
                        case 0:
                            // Positions are read from the rebuilt triangle, so moving also snaps
                            // the stored vertices 1 and 2 to the leg length.
                            for (int j = 0; j < BaseEntity.NumberOfVertices; j++)
                            {
                                Point3d p = pl.GetPoint3dAt(j) + offset;
                                BaseEntity.SetPointAt(j, PolylineHelper.Convert3dPoint(BaseEntity, p));
                            }
                            continue;
                        // The dragged vertex 1 sets the new leg length, and vertex 2 is placed at
                        // the same distance along its existing edge direction, keeping both legs
                        // equal. A drag landing on another vertex is ignored because it would give
                        // a zero leg. For example, corner (0,0), vertex 1 dragged to (0,6), edge
                        // to vertex 2 along x and scale 2 give vertex 2 at (6,0) and LegLength 3.
                        case 1:
                            {
                                Point3d newPt2 = pt2 + offset;
                                if (newPt2.IsEqualTo(pt1) || newPt2.IsEqualTo(pt3))
                                    continue;
                                Vector3d baseEdgeDir = (pt3 - pt1);
                                baseEdgeDir = baseEdgeDir/baseEdgeDir.Length;
                                double newLegLength = (newPt2 - pt1).Length;
                                Point3d newPt3 = pt1 + baseEdgeDir*newLegLength;
                                BaseEntity.SetPointAt(1, PolylineHelper.Convert3dPoint(BaseEntity, newPt2));
                                BaseEntity.SetPointAt(2, PolylineHelper.Convert3dPoint(BaseEntity, newPt3));
                                // LegLength holds the unscaled value, so dividing by OverallScale
                                // makes ScaledLegLength equal the dragged distance.
                                LegLength = newLegLength/OverallScale;
                                SaveXProp();
                                continue;
                            }
                        // Mirror of grip 1: vertex 2 sets the length, and vertex 1 follows along
                        // its edge from the corner.
                        case 2:
                            {
                                Point3d newPt3 = pt3 + offset;
                                if (newPt3.IsEqualTo(pt1) || newPt3.IsEqualTo(pt2))
                                    continue;
                                Vector3d baseEdgeDir = (pt2 - pt1);
                                baseEdgeDir = baseEdgeDir/baseEdgeDir.Length;
                                double newLegLength = (newPt3 - pt1).Length;
                                Point3d newPt2 = pt1 + baseEdgeDir*newLegLength;
                                BaseEntity.SetPointAt(1, PolylineHelper.Convert3dPoint(BaseEntity, newPt2));
                                BaseEntity.SetPointAt(2, PolylineHelper.Convert3dPoint(BaseEntity, newPt3));
                                LegLength = newLegLength/OverallScale;
                                SaveXProp();
                            }
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// After the base transform, vertices 1 and 2 are reset to ScaledLegLength along their
        /// transformed directions. The leg size therefore comes from the stored leg length and
        /// scale, not from any scaling in the matrix.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            if (BaseEntity.NumberOfVertices < 3)
                return;
            using (var p = GetGeometry())
            {
                BaseEntity.SetPointAt(1, p.GetPoint2dAt(1));
                BaseEntity.SetPointAt(2, p.GetPoint2dAt(2));
            }
        }

        /// <summary>
        /// Builds the initial triangle from two lines and a picked point on each. Returns null when
        /// the unbounded lines through the segments do not meet in exactly one point, as with
        /// parallel or skew lines.
        /// </summary>
        internal static Polyline CreatePolylineForWeldLeg(Line lineSegment1, Line lineSegment2, Point3d pickedPoint1,
            Point3d pickedPoint2)
        {
            var dummyP = new Polyline();

            var line1 = new Line3d(lineSegment1.StartPoint, lineSegment1.EndPoint);
            var line2 = new Line3d(lineSegment2.StartPoint, lineSegment2.EndPoint);
            Point3d[] poi = line1.IntersectWith(line2);
            if (poi == null || poi.Length != 1)
                return null;
            Point3d refPoint = poi[0];
            // Working in the plane spanned by both lines lets the polyline's 2D vertices hold all
            // three points; the final PlaneToWorld transform returns the polyline to world space.
            var edgePlane= new Plane(refPoint, line1.Direction.CrossProduct(line2.Direction));

            PolylineHelper.AddPointToPolyline(dummyP, refPoint.Convert2d(edgePlane), 0);

            // The leg points toward the side of the intersection where the picked point lies. With
            // segment start (0,0), intersection (10,0) and pick (4,0), 4 is less than 10, so sign
            // is -1 and the vertex goes toward the start.
            int sign = 1;
            if (pickedPoint1.DistanceTo(lineSegment1.StartPoint) < refPoint.DistanceTo(lineSegment1.StartPoint))
                sign = -1;
            // The 5.0 factor only fixes a provisional position; GetGeometry keeps just the
            // direction and places the vertex at the scaled leg length.
            Point3d firstPoint = refPoint + line1.Direction*sign*5.0;
            PolylineHelper.AddPointToPolyline(dummyP,firstPoint.Convert2d(edgePlane), 0);

            sign = 1;
            if (pickedPoint2.DistanceTo(lineSegment2.StartPoint) < refPoint.DistanceTo(lineSegment2.StartPoint))
                sign = -1;
            Point3d secondPoint = refPoint + line2.Direction * sign * 5.0;
            PolylineHelper.AddPointToPolyline(dummyP, secondPoint.Convert2d(edgePlane), 0);

            dummyP.Closed = true;

            dummyP.TransformBy(Matrix3d.PlaneToWorld(edgePlane));
            return dummyP;
        }
    }
}
