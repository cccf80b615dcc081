/*
 * Wraps a polyline as a weld-joint entity and draws it as the polyline plus weld marks:
 * perpendicular strokes for factory joints and crosses for mounting joints, placed along each
 * segment and optionally grouped into series with gaps between them. Invisible types draw the base
 * line only in pieces. Each segment has its own stripe-side flag, stored in the polyline's start
 * width at that segment and read by GetStripeDirection. Both WorldDraw and Explode follow one
 * path: the base polyline is copied unless the type is invisible, then DrawOffsetForm walks the
 * segments, trims each one's ends where neighbouring offset curves meet through GetEndPoints and
 * CorrectEndPoints, and DrawWeldSegment emits the marks. Direction grips, grip drags and mirroring
 * transforms flip the side flag, and every size is a stored property multiplied by the overall
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.GripPoints;
using Telrarex.Common;
using Telrarex.Helpers;

namespace Telrarex.Entities
{
    /// <summary>
    /// Класс сварного стыка, обертка для полилинии
    /// </summary>
    public class WeldJoint : ExactWrapper<Polyline>, IWeldJoint, IMoniker
    {
        /// <summary>
        /// Тип стыка
        /// </summary>
        private WeldJointType m_jointType;

        /// <summary>
        /// Высота маленькой полоски 
        /// </summary>
        private double m_smallStripeHeight;

        /// <summary>
        /// Половина высоты большой полоски
        /// </summary>
        private double m_largeStripeHalfHeight;

        /// <summary>
        /// Шаг между полосами
        /// </summary>
        private double m_stripeStep;

        /// <summary>
        /// Длина последовательности уголок-заводской прерывистый видимый, уголок-монтажный, уголок-заводской прерывистый видимый
        /// </summary>
        private double m_angularSeriesLength;

        /// <summary>
        /// Длина последовательности стык-монтажный, стык-заводской видимый
        /// </summary>
        private double m_buttSeriesLength;

        /// <summary>
        /// Длина последовательности уголок-заводской сплошной видимый, уголок-заводской сплошной невидимый,  
        /// навариваемая часть стыка-заводского
        /// </summary>
        private double m_seriesLength;

        /// <summary>
        /// Длина промежутка между последовательностями уголок-заводской сплошной видимый, уголок-заводской сплошной невидимый, 
        /// навариваемая часть стыка-заводского
        /// </summary>
        private double m_spaceLength;
        
        /// <summary>
        /// Длина промежутка между последовательностями инструкции 2.10
        /// </summary>
        private double m_seriesInterval;

        /// <summary>
        /// Половина высоты креста большого стыка
        /// </summary>
        private double m_largeCrossHalfHeight;

        /// <summary>
        /// Шаг между большими крестиками
        /// </summary>
        private double m_largeCrossStep;

        /// <summary>
        /// Высота креста маленького стыка
        /// </summary>
        private double m_smallCrossHeight;

        /// <summary>
        /// Шаг между маленькими крестиками
        /// </summary>
        private double m_smallCrossStep;

        /// <summary>
        /// Конструктор
        /// </summary>
        public WeldJoint(Entity acadEnt)
            : base(acadEnt)
        {
        }

        /// <summary>
        /// Same as the single-argument constructor, except that the base wrapper also receives the
        /// overrule.
        /// </summary>
        public WeldJoint(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        public override string EntityName
        {
            // The display name comes from the localized resources, not from a literal.
            get { return Properties.Resources.WeldJoint; }
        }

        /// <summary>
        /// Типа стыка
        /// </summary>
        [XProperty(1070, WeldJointType.AngularFactorySolidVisible)]
        public WeldJointType JointType
        {
            // Both accessors call OnProperty before touching the field, and every stored property
            // of this class follows that pattern.
            get { OnProperty(); return m_jointType; }
            // There is no range check here, so any WeldJointType value is accepted, including flag
            // combinations; the Is* predicates later read it bit by bit.
            set { OnProperty(); m_jointType = value; }
        }

        /// <summary>
        /// Высота маленькой полоски 
        /// </summary>
        [XProperty(1040, 2.0)]
        public double SmallStripeHeight
        {
            get { OnProperty(); return m_smallStripeHeight; }
            set
            {
                // Zero and negative sizes are rejected with an AutoCAD InvalidInput exception
                // before OnProperty runs, so a rejected value leaves the field unchanged. The
                // other numeric setters below use the same order.
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_smallStripeHeight = value;
            }
        }
        /// <summary>
        /// Высота маленькой полоски 
        /// </summary>
        private double ScaledSmallStripeHeight
        {
            // Drawing code uses this scaled value. It reads the field directly, so it skips the
            // OnProperty call made by the public getter. With the field at 2.0 and an overall
            // scale of 10, an angular factory stroke is 20 units long.
            get { return m_smallStripeHeight * _overallScale; }
        }

        /// <summary>
        /// Половина высоты большой полоски
        /// </summary>
        [XProperty(1040, 2.0)]
        public double LargeStripeHalfHeight
        {
            get { OnProperty(); return m_largeStripeHalfHeight; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_largeStripeHalfHeight = value;
                
            }
        }

        private double ScaledLargeStripeHalfHeight
        {
            // Serves as the stroke half-height for butt factory joints. DrawWeldSegment doubles it
            // for butt types, so 2.0 at scale 1 gives strokes 4 units long centred on the line.
            get { return m_largeStripeHalfHeight * _overallScale; }
        }

        /// <summary>
        /// Шаг между полосами
        /// </summary>
        [XProperty(1040, 2.0)]
        public double StripeStep
        {
            get { OnProperty(); return m_stripeStep; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_stripeStep = value;
            }
        }

        private double ScaledStripeStep
        {
            // All factory types share this stroke pitch, which GetStep returns.
            get { return m_stripeStep * _overallScale; }
        }

        /// <summary>
        /// Длина последовательности уголок-заводской прерывистый видимый, уголок-монтажный, уголок-заводской прерывистый видимый
        /// </summary>
        [XProperty(1040, 5.0)]
        public double AngularSeriesLength
        {
            get { OnProperty(); return m_angularSeriesLength; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_angularSeriesLength = value;
            }
        }

        /// <summary>
        /// Длина последовательности стык-монтажный, стык-заводской видимый
        /// </summary>
        [XProperty(1040, 9.0)]
        public double ButtSeriesLength
        {
            get { OnProperty(); return m_buttSeriesLength; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_buttSeriesLength = value;
            }
        }

        /// <summary>
        /// Длина последовательности уголок-заводской сплошной видимый, уголок-заводской сплошной невидимый,  
        /// навариваемая часть стыка-заводского
        /// </summary>
        [XProperty(1040, 4.0)]
        public double SeriesLength
        {
            get { OnProperty(); return m_seriesLength; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_seriesLength = value;
            }
        }

        /// <summary>
        /// GetIntervalLength uses this series length for non-factory, non-butt joints that are
        /// invisible or discrete.
        /// </summary>
        private double ScaledAngularSeriesLength
        {
            get { return m_angularSeriesLength * _overallScale; }
        }

        /// <summary>
        /// Series length for non-factory butt joints that are invisible or discrete.
        /// </summary>
        private double ScaledButtSeriesLength
        {
            get { return m_buttSeriesLength * _overallScale; }
        }

        /// <summary>
        /// Series length for factory joints of either kind when they are invisible or discrete.
        /// </summary>
        private double ScaledSeriesLength
        {
            get { return m_seriesLength * _overallScale; }
        }

        /// <summary>
        /// Длина промежутка между последовательностями уголок-заводской сплошной видимый, уголок-заводской сплошной невидимый, 
        /// навариваемая часть стыка-заводского
        /// </summary>
        [XProperty(1040, 3.0)]
        public double SpaceLength
        {
            get { OnProperty(); return m_spaceLength; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_spaceLength = value;
            }
        }

        private double ScaledSpaceLength
        {
            // Gap between series for invisible types. GetSpaceLength checks invisibility first, so
            // this value wins over SeriesInterval when both flags are set.
            get { return m_spaceLength * _overallScale; }
        }

        /// <summary>
        /// Длина промежутка между последовательностями уголок-заводской сплошной видимый, уголок-заводской сплошной невидимый, 
        /// навариваемая часть стыка-заводского
        /// </summary>
        [XProperty(1040, 3.0)]
        public double SeriesInterval
        {
            get { OnProperty(); return m_seriesInterval; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_seriesInterval = value;
            }
        }

        private double ScaledSeriesInterval
        {
            // Gap between series for discrete types that are not invisible.
            get { return m_seriesInterval * _overallScale; }
        }


        /// <summary>
        /// Половина высоты креста большого стыка
        /// </summary>
        [XProperty(1040, 2.0)]
        public double LargeCrossHalfHeight
        {
            get { OnProperty(); return m_largeCrossHalfHeight; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_largeCrossHalfHeight = value;
            }
        }

        private double ScaledLargeCrossHalfHeight
        {
            // Half-height of butt mounting crosses. Like the butt stripe half-height,
            // DrawWeldSegment doubles it, so the cross spans twice this value across the line.
            get { return m_largeCrossHalfHeight * _overallScale; }
        }

        /// <summary>
        /// Шаг между большими крестиками
        /// </summary>
        [XProperty(1040, 4.5)]
        public double LargeCrossStep
        {
            get { OnProperty(); return m_largeCrossStep; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_largeCrossStep = value;
            }
        }

        private double ScaledLargeCrossStep
        {
            // Pitch between crosses of butt mounting joints.
            get { return m_largeCrossStep * _overallScale; }
        }

        /// <summary>
        /// Высота креста маленького стыка
        /// </summary>
        [XProperty(1040, 2.0)]
        public double SmallCrossHeight
        {
            get { OnProperty(); return m_smallCrossHeight; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_smallCrossHeight = value;
            }
        }

        private double ScaledSmallCrossHeight
        {
            // Full height of angular mounting crosses. It also sets how far each cross reaches
            // along the curve, because DrawWeldSegment samples points at plus and minus half of
            // it.
            get { return m_smallCrossHeight * _overallScale; }
        }

        /// <summary>
        /// Шаг между маленькими крестиками
        /// </summary>
        [XProperty(1040, 2.5)]
        public double SmallCrossStep
        {
            get { OnProperty(); return m_smallCrossStep; }
            set
            {
                if (value <= 0)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                OnProperty();
                m_smallCrossStep = value;
            }
        }

        private double ScaledSmallCrossStep
        {
            // Pitch between crosses of angular mounting joints.
            get { return m_smallCrossStep * _overallScale; }
        }

        #region Общее
        public override Guid GetClassID()
        {
            // The class identity is parsed from the shared GUID list on every call, so it stays
            // tied to that constant.
            return new Guid(List_of_Guids.WeldJointGuid);
        }

        /// <summary>
        /// Extra GripPoint (localized).
        /// </summary>
        private struct ExtraGripPoint
        {
            /// <summary>
            /// The extra GripPoint.
            /// </summary>
            public Point3d Grip;

            /// <summary>
            /// The extra GripPoint's orientation.
            /// </summary>
            public Vector3d Direction;

            /// <summary>
            /// Index of segment to move (if this grip is moved).
            /// </summary>
            public Int32 SegmentIndex;

            /// <summary>
            /// The mirrored GripPoint on the other side of the segment.
            /// </summary>
            public Point3d m_Grip;

            /// <summary>
            /// Initializes a new instance of the <see cref="ExtraGripPoint">ExtraGripPoint</see> structure.
            /// </summary>
            /// <param name="grip">Grip in the middle of the segment.</param>
            /// <param name="direction">The extra GripPoint's orientation.</param>
            /// <param name="segmentIndex">Index of a segment from base polyline.</param>
            /// <param name="m_grip">The mirrored grip on the other side of the segment.</param>
            public ExtraGripPoint(Point3d grip, Vector3d direction, Int32 segmentIndex, Point3d m_grip)
            {
                // Grip and m_Grip are the two mirror positions on either side of the segment
                // midpoint, and OnHotGrip accepts a click on either one.
                this.Grip = grip;
                this.Direction = direction;
                this.SegmentIndex = segmentIndex;
                this.m_Grip = m_grip;
            }
        }

        /// <summary>
        /// Grip that switches the side of the stripes of a segment.
        /// </summary>
        private class w_DirectionGripPoint : TelrarexDirectedGripData
        {
            /// <summary>
            /// Clicking this grip toggles the stripe side of its segment right away, inside its own
            /// transaction on the active document, and then returns the grip to the warm state.
            /// </summary>
            public override Autodesk.AutoCAD.DatabaseServices.GripData.ReturnValue OnHotGrip(Autodesk.AutoCAD.DatabaseServices.ObjectId entityId, Autodesk.AutoCAD.DatabaseServices.GripData.Context contextFlags)
            {
                Autodesk.AutoCAD.ApplicationServices.Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager transMngr = acadDoc.Database.TransactionManager;

                using (var trans = transMngr.StartTransaction())
                {
                    // Opened for write because ChangeStripeDirection edits the polyline's widths.
                    var entity = trans.GetObject(entityId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    // Only entities that map to a WeldJoint wrapper are edited; for anything else
                    // the transaction commits with no change.
                    var baseEntity = EntityWrapper.GetWrapper((Autodesk.AutoCAD.DatabaseServices.Entity)entity);
                    if (baseEntity != null && baseEntity is WeldJoint)
                    {   // try to use EntityWrapper method
                        var weldJoint = baseEntity as WeldJoint;

                        // load xRecords
                        weldJoint.LoadXProp();

                        // search for grip and localise them
                        Int32 gripSize = weldJoint.GetExtraGripPoints().Count;
                        // The grip points are rebuilt from the current widths, and the clicked
                        // grip's position is compared exactly against both mirror positions. Every
                        // segment that matches is toggled.
                        for (Int32 i = 0; i < gripSize; i++)
                        {
                            if (weldJoint.GetExtraGripPoints()[i].Grip == this.GripPoint || weldJoint.GetExtraGripPoints()[i].m_Grip == this.GripPoint)
                            {
                                // Toggling changes the width flag, so the grip list rebuilt on
                                // later iterations shows the new side, but each index is visited
                                // only once.
                                weldJoint.ChangeStripeDirection(weldJoint.GetExtraGripPoints()[i].SegmentIndex);
                            }
                        }

                        // save xRecord
                        weldJoint.SaveXProp();
                    }

                    // Commit is reached whether or not a WeldJoint was found.
                    trans.Commit();
                }


                return Autodesk.AutoCAD.DatabaseServices.GripData.ReturnValue.GripHotToWarm;
            }
        }


        public override void GetGripPoints(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips,
                                   double curViewUnitSize, int gripSize, Vector3d curViewDir,
                                   GetGripPointsFlags bitFlags)
        {
            // The extra points depend on the current widths and the joint type, and they are
            // computed before the base grips are added.
            var extraPoints = GetExtraGripPoints();
            base.GetGripPoints(grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
            // Direction grips are offered only when the joint type's enum name begins with 'A', as
            // the Angular members do.
            if (JointType.ToString()[0] == 'A')
            {
                foreach (ExtraGripPoint direction in extraPoints)
                {
                    // Id carries the segment index, which MoveGripPointsAt reads back to know
                    // which segment to flip. On line segments, Grip lies on the side the marks
                    // extend to, and Direction points back toward the segment.
                    grips.Add(new w_DirectionGripPoint { GripPoint = direction.Grip, Id = direction.SegmentIndex, Direction = direction.Direction });
                }
            }
        }



        /// <summary>
        /// Функция получения информации о расположении ручек.
        /// </summary>
        /// <returns></returns>
        private List<ExtraGripPoint> GetExtraGripPoints()
        {
            List<ExtraGripPoint> result = new List<ExtraGripPoint>();

            // Grips sit at the joint's mark height from the segment midpoint, so they line up with
            // the tips of the strokes or crosses.
            double offset = GetHeight();

            double startDist;
            // endDist accumulates length along the polyline, so each segment's midpoint can be
            // found with GetPointAtDist.
            double endDist = 0;

            Vector3d direction;
            Point3d averageOnSegment;
            int segmentsNumber = BaseEntity.GetSegmentsNumber();

            for (int i = 0; i < segmentsNumber; i++)
            {
                SegmentType segType = BaseEntity.GetSegmentType(i);

                if (segType == SegmentType.Arc)
                {
                    CircularArc3d arc3 = BaseEntity.GetArcSegmentAt(i);

                    startDist = endDist;
                    // The arc length over the arc's own angle range is added to the running
                    // distance.
                    endDist += arc3.GetLength(arc3.StartAngle, arc3.EndAngle, Tolerance.Global.EqualPoint);

                    averageOnSegment = BaseEntity.GetPointAtDist((startDist + endDist) / 2);

                    // The tangent crossed with the polyline normal gives the in-plane
                    // perpendicular at the midpoint. It is then normalized, and its sign comes
                    // from the segment's stripe direction, negated compared with the line branch
                    // below.
                    direction = arc3.GetTangent(averageOnSegment).Direction.CrossProduct(BaseEntity.Normal);

                    direction = direction / direction.Length * -GetStripeDirection(i);
                }
                else if (segType == SegmentType.Line)
                {
                    LineSegment3d lineSeg3 = BaseEntity.GetLineSegmentAt(i);

                    startDist = endDist;
                    endDist += lineSeg3.Length;

                    averageOnSegment = BaseEntity.GetPointAtDist((startDist + endDist) / 2);

                    // A line's Direction is already a unit vector, so no normalizing is needed.
                    // Example: a segment (0,0)→(10,0) with normal +Z gives (0,−1,0); with a
                    // positive start width (direction +1) and height 2, the grips land at (5,−2)
                    // and (5,2).
                    direction = lineSeg3.Direction.CrossProduct(BaseEntity.Normal) * GetStripeDirection(i);
                }
                else
                    continue;
                // Segments that are neither lines nor arcs add no grip and no length. Each entry
                // records both mirror points and the segment index.
                result.Add(new ExtraGripPoint(averageOnSegment + direction * offset, -direction, i, averageOnSegment - direction * offset));
            }
            return result;
        }

        /// <summary>
		/// Handler for grip points.
		/// </summary>
		/// <param name="grips"></param>
		/// <param name="offset"></param>
		/// <param name="bitFlags"></param>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, Autodesk.AutoCAD.DatabaseServices.MoveGripPointsFlags bitFlags)
        {
            GripDataCollection otherGrips = new GripDataCollection();

            foreach (GripData data in grips)
            {
                // Telrarex grips act as side switches: dragging one never moves geometry, it only
                // flips the side of the segment whose index is in the grip's Id.
                if (data is TelrarexGripData)
                {
                    TelrarexGripData telrarexGrip = data as TelrarexGripData;

                    // A zero drag cannot cross anything, so it is skipped.
                    if (offset.IsZeroLength())
                        continue;

                    SegmentType segType = BaseEntity.GetSegmentType(telrarexGrip.Id);
                    bool hasIntersection = false;

                    if (segType == SegmentType.Arc)
                    {
                        CircularArc3d arc3 = BaseEntity.GetArcSegmentAt(telrarexGrip.Id);
                        // The drag is modelled as the segment from the grip point along the offset
                        // vector. If it intersects the segment's curve, the grip was pulled across
                        // to the other side.
                        Point3d[] intPoints = arc3.IntersectWith(new LineSegment3d(telrarexGrip.GripPoint, offset));

                        if (intPoints != null && intPoints.Length != 0)
                            hasIntersection = true;
                    }
                    else if (segType == SegmentType.Line)
                    {
                        LineSegment3d arc3 = BaseEntity.GetLineSegmentAt(telrarexGrip.Id);
                        Point3d[] intPoints = arc3.IntersectWith(new LineSegment3d(telrarexGrip.GripPoint, offset));

                        if (intPoints != null && intPoints.Length != 0)
                            hasIntersection = true;
                    }

                    // Only a drag that crosses the segment flips it, and the change is saved to
                    // the extended data right away.
                    if (hasIntersection)
                    {
                        ChangeStripeDirection(telrarexGrip.Id);
                        SaveXProp();
                    }
                }
                else
                {
                    // All other grips are collected and passed to the base implementation in one
                    // call, which is skipped when none remain.
                    otherGrips.Add(data);
                }
            }

            if (otherGrips.Count != 0)
                base.MoveGripPointsAt(otherGrips, offset, bitFlags);
        }

        /// <summary>
        /// Функция графического представления сущности
        /// </summary>
        /// <param name="wd"></param>
        /// <returns></returns>
        public override bool WorldDraw(WorldDraw wd)
        {
            using (DBObjectCollection drawables = new DBObjectCollection())
            {
                // Every exploded piece is drawn under the same selection marker.
                wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
                // Drawing reuses Explode, so the screen shows exactly the pieces an explode would
                // produce. Each temporary object is disposed right after it is drawn.
                Explode(drawables);
                foreach (Drawable dr in drawables)
                {
                    dr.WorldDraw(wd);
                    dr.Dispose();
                }
            }
            // Returning true tells AutoCAD that no viewport-dependent drawing is needed.
            return true;
        }

        /// <summary>
        /// Функция обработки объекта при трансформации
        /// </summary>
        /// <param name="transform"></param>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            // A negative determinant means the transform mirrors. A mirror reverses the
            // perpendicular computed from tangent × normal, so every segment's flag is flipped to
            // keep the marks on the same side of the mirrored shape.
            if (transform.GetDeterminant() < 0)
            {
                int numberOfVertices = BaseEntity.NumberOfVertices;
                // An open polyline has one segment fewer than it has vertices; a closed one also
                // has the closing segment from the last vertex back to the first.
                if (!BaseEntity.Closed)
                    numberOfVertices--;
                for (int i = 0; i < numberOfVertices; ++i)
                {
                    ChangeStripeDirection(i);
                }
            }
        }
        #endregion

        /// <summary>
        /// Функция получения амплитуды поперечных линий
        /// </summary>
        /// <returns></returns>
        private double GetHeight()
        {
            // The checks run in this order and the first match wins. A type that matches none of
            // them returns 0.
            if (IsAngularFactory())
                return ScaledSmallStripeHeight;

            if (IsButtFactory())
                return ScaledLargeStripeHalfHeight;

            if (IsButtMounting())
                return ScaledLargeCrossHalfHeight;

            if (IsAngularMounting())
                return ScaledSmallCrossHeight;

            return 0;
        }

        /// <summary>
        /// Функция получения шага черточек
        /// </summary>
        /// <returns></returns>
        private double GetStep()
        {
            // Factory types of both kinds share StripeStep. The value is the pitch between mark
            // centres used in DrawWeldSegment.
            if (IsFactory())
                return ScaledStripeStep;

            if (IsButtMounting())
                return ScaledLargeCrossStep;

            if (IsAngularMounting())
                return ScaledSmallCrossStep;

            return 0;
        }

        private double GetSpaceLength()
        {
            // Invisible types use SpaceLength between series, and discrete types that are not
            // invisible use SeriesInterval. Every other type gets 0, so series follow each other
            // with no gap.
            if (IsInvisible())
                return ScaledSpaceLength;

            if (IsInvisible() || IsDiscrete())
                return ScaledSeriesInterval;

            return 0;
        }

        private double GetIntervalLength()
        {
            // The series length applies only to invisible or discrete types. A result of 0 tells
            // DrawWeldSegment to treat the whole segment as one series.
            if (IsInvisible() || IsDiscrete())
                return IsFactory() ? ScaledSeriesLength : (IsButt() ? ScaledButtSeriesLength : ScaledAngularSeriesLength);

            return 0;
        }

        private int GetStripeDirection(int index)
        {
            // The start width works as a one-bit flag: a width of 0 gives −1, and any positive
            // width gives +1.
            return 2 * Math.Sign(BaseEntity.GetStartWidthAt(index)) - 1;
        }

        private void ChangeStripeDirection(int index)
        {
            // Toggles between a width of 0 and the tiny positive width
            // Tolerance.Global.EqualPoint, which Math.Sign reads as +1.
            if (Math.Sign(BaseEntity.GetStartWidthAt(index)) == 0)
                BaseEntity.SetStartWidthAt(index, Tolerance.Global.EqualPoint);
            else
                BaseEntity.SetStartWidthAt(index, 0);
        }

        /// <summary>
        /// Функция расчленения полилинии стыка
        /// </summary>
        /// <param name="entitySet"></param>
        public override void Explode(DBObjectCollection entitySet)
        {
            // A polyline with no vertices produces nothing.
            if (BaseEntity.NumberOfVertices == 0) return;
            // Invisible types draw their base line in pieces inside DrawWeldSegment, so the full
            // copy is added only for the other types.
            if (!IsInvisible()) AddBasePolylineToEntitySet(entitySet);

            DrawWeld(entitySet);

            // Each produced entity takes its layer, colour and other common properties from the
            // base polyline; this holds both for explode and for WorldDraw.
            foreach (DBObject dbObj in entitySet)
            {
                (dbObj as Autodesk.AutoCAD.DatabaseServices.Entity).SetPropertiesFrom(BaseEntity);
            }
        }

        private void AddBasePolylineToEntitySet(DBObjectCollection entitySet)
        {
            Polyline baseCopy = PolylineHelper.ConstructPolylineFromBasePolyline(BaseEntity);
            entitySet.Add(baseCopy);
        }

        /// <summary>
        /// Функция построения линий стыка
        /// </summary>
        /// <param name="entitySet"></param>
        private void DrawWeld(DBObjectCollection entitySet)
        {
            // The mark height also serves as the offset distance used to trim segment ends at
            // corners.
            double offset = GetHeight();

            DrawOffsetForm(entitySet, BaseEntity, offset);
        }

        private void DrawWeldSegment(DBObjectCollection entitySet, double startDist, double endDist, double offset, int segmentIndex)
        {
            // Applies the segment's side: a negative offset puts the marks on the other side of
            // the curve.
            offset *= GetStripeDirection(segmentIndex);

            double step = GetStep(); // расстояние от начала одного штриха до конца следующего
            double spaceLength = GetSpaceLength();
            double intervalLength = GetIntervalLength();

            // Butt heights are stored as half-heights, so the offset is doubled to the full mark
            // size. The marks are later shifted by half of it so they straddle the line.
            bool isButt = IsButt();
            if (isButt)
                offset *= 2;

            bool isFirstVisible = true;

            // With no series length, the whole trimmed range forms one series.
            if (intervalLength == 0)
                intervalLength = endDist - startDist;

            // This is the number of whole steps per series. The leftover is split evenly before
            // and after so the marks are centred. Example: a series of 9 with step 2 gives 4 steps
            // and a margin of 0.5, with marks at 1.5, 3.5, 5.5 and 7.5 from the series start.
            long numberOfIntervalSteps = (long)(intervalLength / step);
            double lengthOfIntervalWithoutSteps = (intervalLength - numberOfIntervalSteps * step) * 0.5;

            double curEndDist;
            // Series are laid out from startDist, each intervalLength long and followed by a gap
            // of spaceLength. The last series is clipped at endDist.
            for (double curStartDist = startDist; curStartDist < endDist; curStartDist = curEndDist + spaceLength)
            {
                curEndDist = curStartDist + intervalLength;

                if (curEndDist > endDist)
                    curEndDist = endDist;

                // Invisible types draw the base curve only under each series, including series
                // whose marks the discrete alternation leaves out.
                if (IsInvisible())
                {
                    Point3d startPoint3 = BaseEntity.GetPointAtDist(curStartDist);
                    Point3d endPoint3 = BaseEntity.GetPointAtDist(curEndDist);
                    if (BaseEntity.GetSegmentType(segmentIndex) == SegmentType.Line)
                    {
                        entitySet.Add(new Line(startPoint3, endPoint3));
                    }
                    else if (BaseEntity.GetSegmentType(segmentIndex) == SegmentType.Arc)
                    {
                        var arc = BaseEntity.GetArcSegmentAt(segmentIndex);
                        var plane = BaseEntity.GetPlane();
                        var coordinateSystem = plane.GetCoordinateSystem();
                        // The start and end angles of the piece are measured from the arc centre
                        // on a plane that has the polyline's normal.
                        var properPlane = new Plane(coordinateSystem.Origin, plane.Normal);
                        Vector3d vectorStart, vectorEnd;
                        double startAngle, endAngle;
                        vectorStart = startPoint3 - arc.Center;
                        vectorEnd = endPoint3 - arc.Center;
                        startAngle = vectorStart.AngleOnPlane(properPlane);
                        endAngle = vectorEnd.AngleOnPlane(properPlane);
                        var clockWise = BaseEntity.GetArcSegment2dAt(segmentIndex).IsClockWise;
                        // Arc entities run counter-clockwise from the start angle to the end
                        // angle, so for a clockwise bulge the two angles are swapped to cover the
                        // same piece.
                        if (clockWise)
                        {
                            var temp = startAngle;
                            startAngle = endAngle;
                            endAngle = temp;
                        }

                        entitySet.Add(new Arc(arc.Center, BaseEntity.Normal, arc.Radius, startAngle, endAngle));
                    }
                }

                // Marks are placed only in series where this flag is set.
                if (isFirstVisible)
                {
                    // The first mark sits half a step plus the centring margin into the series,
                    // and marks repeat every step until the series end.
                    for (double curDist = curStartDist + (step / 2) + lengthOfIntervalWithoutSteps; curDist < curEndDist; curDist += step)
                    {
                        Point3d point = BaseEntity.GetPointAtDist(curDist);

                        Vector3d direction;
                        Point3d otherPoint;

                        if (IsFactory())
                        {
                            // The unit perpendicular at the mark point comes from the first
                            // derivative crossed with the normal.
                            direction = -BaseEntity.GetFirstDerivative(point).CrossProduct(BaseEntity.Normal);
                            direction = direction / direction.Length;

                            // For butt types, the start point is pushed out by half the full
                            // offset so the stroke is centred on the curve. Otherwise the stroke
                            // runs from the curve out to one side.
                            if (isButt)
                                point = point + direction * offset / 2;

                            otherPoint = point - direction * offset;

                            entitySet.Add(new Line(point, otherPoint));
                        }
                        else
                        {
                            // Mounting marks are crosses whose extent along the curve equals the
                            // mark size.
                            double absOffset = Math.Abs(offset);
                            // A cross that would overrun the series end stops the loop, and one
                            // that would start before the series start is skipped.
                            if (curDist + absOffset * 0.5 > curEndDist)
                                break;

                            if (curDist - absOffset * 0.5 >= curStartDist)
                            {
                                point = BaseEntity.GetPointAtDist(curDist - absOffset * 0.5);
                                Point3d secondPoint = BaseEntity.GetPointAtDist(curDist + absOffset * 0.5);
                                Point3d centerPoint = BaseEntity.GetPointAtDist(curDist);

                                // crossVector is the chord between the two curve points and points
                                // backward. Crossing it with the normal gives the perpendicular
                                // used for the cross height.
                                Vector3d crossVector = point - secondPoint;

                                direction = crossVector.CrossProduct(BaseEntity.Normal);
                                direction = direction / direction.Length;

                                if (isButt)
                                {
                                    // Butt crosses are rebuilt around the centre point and shifted
                                    // by half the offset so the cross straddles the curve; the
                                    // chord halves become the arms along the curve.
                                    point = centerPoint + direction * offset / 2 - crossVector / 2;
                                    secondPoint = centerPoint + direction * offset / 2 + crossVector / 2;
                                }
                                otherPoint = point - direction * offset;
                                Point3d secondOtherPoint = secondPoint - direction * offset;
                                // The cross is formed by two diagonals, each joining one point to
                                // the opposite-side image of the other.
                                entitySet.Add(new Line(point, secondOtherPoint));
                                entitySet.Add(new Line(secondPoint, otherPoint));
                            }

                        }
                    }
                }

                // Alternation applies only to types that are both discrete and invisible, so every
                // second series is left unmarked; all other types mark every series.
                if (IsDiscrete() && IsInvisible())
                    isFirstVisible = !isFirstVisible;
            }
        }

        // Построение с учетом смещения на углах.
        private void DrawOffsetForm(DBObjectCollection entitySet, Polyline baseEntity, double offset)
        {
            Curve2d prevSegment;
            Curve2d segment;
            Curve2d nextSegment;
            int prevSegmentsDirection;
            int curSegmentsDirection;
            int nextSegmentsDirection;
            int num = baseEntity.GetSegmentsNumber();

            int index;

            // The index returned with the first segment is checked against the segment count; if
            // it is not below the count, nothing is drawn.
            index = baseEntity.GetSegment(0, out nextSegment);
            if (index >= num)
                return;

            nextSegmentsDirection = GetStripeDirection(index);

            int lastIndex = baseEntity.GetLastSegment(out prevSegment);

            // For a closed polyline the last segment precedes the first, so the starting corner is
            // trimmed too. An open polyline has no predecessor there, and its direction is 0.
            if (baseEntity.Closed)
            {
                curSegmentsDirection = GetStripeDirection(lastIndex);

                if (BaseEntity.GetSegmentType(lastIndex) == SegmentType.Line)
                    prevSegment = BaseEntity.GetLineSegment2dAt(lastIndex);
                else if (BaseEntity.GetSegmentType(lastIndex) == SegmentType.Arc)
                    prevSegment = BaseEntity.GetArcSegment2dAt(lastIndex);
                else
                    prevSegment = null;
            }
            else
            {
                prevSegment = null;
                curSegmentsDirection = 0;
            }

            // The loop slides a three-curve window. After the shuffle below, segment holds the
            // previous curve, prevSegment the current one and nextSegment the following one, and
            // the directions shift the same way.
            for (int i = index; i <= lastIndex; )
            {
                prevSegmentsDirection = curSegmentsDirection;
                curSegmentsDirection = nextSegmentsDirection;

                segment = prevSegment;
                prevSegment = nextSegment;

                int curIndex = i;

                // At the last segment the loop ends after this pass. For a closed polyline the
                // first segment becomes its successor, so the closing corner is trimmed.
                if (i == lastIndex)
                {
                    ++i;
                    if (!baseEntity.Closed)
                    {
                        nextSegment = null;
                        nextSegmentsDirection = 0;
                    }
                    else
                    {
                        baseEntity.GetSegment(index, out nextSegment);
                        nextSegmentsDirection = GetStripeDirection(index);
                    }
                }
                else
                {
                    // The returned index becomes both the loop position and the index whose
                    // direction is read.
                    i = baseEntity.GetSegment(i + 1, out nextSegment);
                    nextSegmentsDirection = GetStripeDirection(i); // i => index of next segment
                }

                Point2d start;
                Point2d end;
                // The end points are computed with the offset's sign set opposite to the current
                // segment's side.
                GetEndPoints(segment, prevSegment, nextSegment, prevSegmentsDirection, curSegmentsDirection, nextSegmentsDirection,
                    Math.Abs(offset) * -curSegmentsDirection, out start, out end);

                // The trimmed points may lie off the curve, so they are projected onto it before
                // being turned into parameters.
                Point2d closestStart = prevSegment.GetClosestPointTo(start).Point;
                Point2d closestEnd = prevSegment.GetClosestPointTo(end).Point;
                
                // This length is taken as the polyline distance at which this segment begins.
                double length = baseEntity.GetLengthOfSegments(curIndex);

                double startDist = prevSegment.GetParameterOf(closestStart);
                double endDist = prevSegment.GetParameterOf(closestEnd);
                // Example: if that length is 12 and the trimmed start lies 0.5 along the segment,
                // the marks start at distance 12.5 on the polyline.
                double start2 = length + prevSegment.GetLength(0, startDist);
                double end2 = length + prevSegment.GetLength(0, endDist);
                
                DrawWeldSegment(entitySet, start2, end2, offset, curIndex);

            }

        }

        private void GetEndPoints(Curve2d prevCurve, Curve2d curCurve, Curve2d nextCurve, int prevDir, int curDir, int nextDir, double offset, out Point2d start, out Point2d end)
        {
            // The ends default to the curve's own endpoints; CorrectEndPoints moves an end only
            // when it finds an offset vertex.
            start = curCurve.StartPoint;
            end = curCurve.EndPoint;

            // Butt marks extend to both sides, so the ends are trimmed twice. The first pass trims
            // against one side with all directions forced to 1. The second pass uses −1, but only
            // at ends the first pass left on their original endpoints.
            if (IsButt())
            {
                CorrectEndPoints(prevCurve, curCurve, nextCurve, 1, 1, 1, -Math.Abs(offset), ref start, ref end, false, false);
                Point2d startClosest = curCurve.GetClosestPointTo(start).Point;
                Point2d endClosest = curCurve.GetClosestPointTo(end).Point;
                bool sStart = false, sEnd = false;
                if (!startClosest.Equals(curCurve.StartPoint))
                    sStart = true;
                if (!endClosest.Equals(curCurve.EndPoint))
                    sEnd = true;
                CorrectEndPoints(prevCurve, curCurve, nextCurve, -1, -1, -1, Math.Abs(offset), ref start, ref end, sStart, sEnd);

            }
            else
                CorrectEndPoints(prevCurve, curCurve, nextCurve, prevDir, curDir, nextDir, offset, ref start, ref end, false, false);

        }

        private static void CorrectEndPoints(Curve2d prevCurve, Curve2d curCurve, Curve2d nextCurve, int prevDir,
            int curDir, int nextDir, double offset, ref Point2d start, ref Point2d end, bool startCorrected, bool endCorrected)
        {
            // вектор нормали к текущему сегменту в начальной точке
            Vector2d startOrt = -curCurve.GetSegmentsOrthoVector(true) * curDir;
            // вектор нормали к текущему сегменту в конечной точке
            Vector2d endOrt = -curCurve.GetSegmentsOrthoVector(false) * curDir;

            // направление сегмента на который надо смещать точки
            int prevClockWise = 0;
            int curClockWise = 0;
            int nextClockWise = 0;

            // Each turn sense is 1 for a clockwise arc and −1 for a counter-clockwise arc. It
            // stays 0 for a line or a missing neighbour.
            if (prevCurve is CircularArc2d)
                prevClockWise = ((prevCurve as CircularArc2d).IsClockWise) ? 1 : -1;

            if (curCurve is CircularArc2d)
                curClockWise = ((curCurve as CircularArc2d).IsClockWise) ? 1 : -1;

            if (nextCurve is CircularArc2d)
                nextClockWise = ((nextCurve as CircularArc2d).IsClockWise) ? 1 : -1;

            // The start is trimmed only when it was not already corrected and a previous curve
            // exists.
            if (!startCorrected && prevCurve != null)
            {
                // When both segments carry marks on the same side, the start becomes the vertex
                // GetOffsetSegment returns for the two curves at this offset. A null result leaves
                // the start unchanged.
                if (prevDir == curDir)
                {

                    BulgeVertex bv = prevCurve.GetOffsetSegment(curCurve, Point2d.Origin, offset, prevClockWise, curClockWise);

                    if (bv != null)
                    {
                        start = bv.Vertex;
                    }
                }
                else
                {
                    // вектор нормали к предыдущему сегменту в конечной точке
                    Vector2d prevCurEndOrt = -prevCurve.GetSegmentsOrthoVector(false) * prevDir;

                    // When the marks are on opposite sides, the start is trimmed only if the two
                    // outward normals have a positive dot product and their 2D cross product,
                    // multiplied by the current side, is positive. In that case the previous curve
                    // is first offset by the negated distance.
                    if (startOrt.DotProduct(prevCurEndOrt) > 0 && (prevCurEndOrt.X * startOrt.Y - prevCurEndOrt.Y * startOrt.X) * curDir > 0)
                    {
                        Curve2d prevCurOffset = GetOffsetCurve(prevCurve, -offset, prevClockWise);

                        BulgeVertex bv = prevCurOffset.GetOffsetSegment(curCurve, Point2d.Origin, offset, prevClockWise, curClockWise);

                        if (bv != null)
                        {
                            start = bv.Vertex;
                        }
                    }
                }
            }

            // The end is handled the same way against the next curve, unless it was already
            // corrected or there is no next curve.
            if (!endCorrected && nextCurve != null)
            {
                if (nextDir == curDir)
                {

                    BulgeVertex bv = curCurve.GetOffsetSegment(nextCurve, Point2d.Origin, offset, curClockWise, nextClockWise);

                    if (bv != null)
                    {
                        end = bv.Vertex;
                        return;
                    }
                }
                else
                {
                    // вектор нормали к следующему сегменту в начальной точке
                    Vector2d nextCurStartOrt = -nextCurve.GetSegmentsOrthoVector(true) * nextDir;

                    // This is the same dot-product and cross-product test as for the start, using
                    // the current curve's end normal against the next curve's start normal.
                    if (endOrt.DotProduct(nextCurStartOrt) > 0 && (endOrt.X * nextCurStartOrt.Y - endOrt.Y * nextCurStartOrt.X) * curDir > 0)
                    {
                        Curve2d nextCurOffset = GetOffsetCurve(nextCurve, -offset, nextClockWise);

                        BulgeVertex bv = nextCurOffset.GetOffsetSegment(curCurve, Point2d.Origin, offset, curClockWise, nextClockWise);
                        if (bv != null)
                        {
                            end = bv.Vertex;
                        }
                    }
                }
            }
        }

        private static Curve2d GetOffsetCurve(Curve2d curve, double offset, int clockwise)
        {

            if (curve is LineSegment2d)
            {
                LineSegment2d line = curve as LineSegment2d;

                // The result lies on the original line shifted by offset along its perpendicular.
                // It is one unit long because Direction is a unit vector.
                Vector2d vect = line.Direction.GetPerpendicularVector();
                Point2d start = line.StartPoint + vect * offset;
                Point2d end = start + line.Direction;

                return new LineSegment2d(start, end);
            }
            if (curve is CircularArc2d)
            {
                CircularArc2d arc = curve as CircularArc2d;

                // The radius changes by offset times the turn sense, and Math.Abs keeps it
                // non-negative. Example: radius 5, offset −2 and clockwise (1) give 3.
                double radius = Math.Abs(arc.Radius + offset * clockwise);

                CircularArc2d offsetArcCurve = new CircularArc2d(arc.Center, radius, arc.StartAngle, arc.EndAngle, arc.ReferenceVector, true);

                // The offset arc is widened to a full circle, so its angle range covers every
                // direction around the centre.
                offsetArcCurve.SetAngles(0, 2 * Math.PI);

                return offsetArcCurve;
            }
            // Any other curve kind yields a default Line2d.
            return new Line2d();
        }



        public bool IsButt()
        {
            // The Is* tests read JointType as bit flags and use the named members as masks; this
            // one is true when any bit of ButtFactorySolidVisible is set.
            return (JointType & WeldJointType.ButtFactorySolidVisible) != 0;
        }

        private bool IsAngularFactory()
        {
            // Angular factory means that no bit of ButtMountingSolidVisible is set.
            return (JointType & WeldJointType.ButtMountingSolidVisible) == 0;
        }

        private bool IsButtFactory()
        {
            // XOR then mask: (a ^ b) & m is 0 exactly when a and b agree on every bit of m. So
            // this is true when JointType matches ButtFactorySolidVisible on the bits of the two
            // mounting masks. IsButtMounting and IsAngularMounting use the same pattern.
            return ((JointType ^ WeldJointType.ButtFactorySolidVisible) & (WeldJointType.ButtMountingSolidVisible | WeldJointType.AngularMountingSolidVisible)) == 0;
        }

        private bool IsButtMounting()
        {
            return ((JointType ^ WeldJointType.ButtMountingSolidVisible) & (WeldJointType.ButtMountingSolidVisible | WeldJointType.AngularMountingSolidVisible)) == 0;
        }

        private bool IsAngularMounting()
        {
            return ((JointType ^ WeldJointType.AngularMountingSolidVisible) & (WeldJointType.ButtMountingSolidVisible | WeldJointType.AngularMountingSolidVisible)) == 0;
        }

        public bool IsFactory()
        {
            // Factory means that no bit of AngularMountingSolidVisible is set. GetStep and
            // DrawWeldSegment use this test to choose strokes over crosses.
            return (JointType & WeldJointType.AngularMountingSolidVisible) == 0;
        }

        public bool IsInvisible()
        {
            // Invisible types draw the base line only in series pieces and use SpaceLength as the
            // gap.
            return (JointType & WeldJointType.AngularFactorySolidInvisible) != 0;
        }

        public bool IsDiscrete()
        {
            // Discrete types are drawn in series. When they are also invisible, marked and
            // unmarked series alternate.
            return (JointType & WeldJointType.AngularFactoryDiscreteVisible) != 0;
        }
    }
}
