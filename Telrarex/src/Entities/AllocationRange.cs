/*
 * Draws an allocation range symbol over a two-vertex polyline: a circle at the polyline start,
 * plus a bar and an arrow out to each of two signed boundary distances along the polyline
 * direction. The start is the insertion point, and the normalized start-to-end vector is the
 * direction. The segment length is an extra scale factor in the drawing helpers. Grip edits change
 * the insertion point or a boundary and then call SaveXProp. Explode and WorldDraw share
 * ExplodeCircleAndBars and the two arrow helpers, so both produce the same geometry.
 */
namespace Telrarex.Entities
{
    #region Using Directives

    using System;

    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;


    using Telrarex.Common;
    using Telrarex.GripPoints;
    using Telrarex.Helpers;
    using Telrarex.Styles;

    #endregion

    public class AllocationRange : ExactWrapper<Polyline>, IAllocationRange
    {
        #region Дополнительные поля

        /// <summary>
        /// Signed distance of the first mark from the insertion point along BaseDirection. A
        /// negative value puts the bar and arrow on the opposite side, and Math.Sign in the arrow
        /// helper follows it.
        /// </summary>
        private double _firstBoundary;
        /// <summary>
        /// Signed distance of the second mark, handled like the first, except that no bar is drawn
        /// while it is within Tolerance.Global.EqualPoint of zero.
        /// </summary>
        private double _secondBoundary;

        #endregion

        #region Конструкторы

        public AllocationRange(Entity acadEnt) : base(acadEnt)
        {
        }

        public AllocationRange(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Properties.Resources.AllocationRange; }
        }

        public Point3d InsertionPoint
        {
            get
            {
                return BaseEntity.StartPoint;
            }

            set
            {
                // Both vertices are rewritten so the second keeps its old offset from the new
                // start; moving only vertex 0 would change the direction and the
                // scale.
                var plane = BaseEntity.GetPlane();
                var tempDirection = BaseEntity.StartPoint.GetVectorTo(BaseEntity.EndPoint);
                BaseEntity.SetPointAt(0, PolylineHelper.Convert3dPoint(plane, value));
                BaseEntity.SetPointAt(1, PolylineHelper.Convert3dPoint(plane, value + tempDirection));
            }
        }

        /// <summary>
        /// Unit vector from vertex 0 to vertex 1. Only the segment's direction is used here; its
        /// length is read separately as the scale in the drawing helpers.
        /// </summary>
        public Vector3d BaseDirection
        {
            get
            {
                var tempResult = BaseEntity.StartPoint.GetVectorTo(BaseEntity.EndPoint);
                return tempResult.GetNormal();
            }
            set
            {
                throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)340, "This method is not implemented yet");
            }
        }

        [XProperty(PropertyType.DoubleData, 1d)]
        public double FirstBoundary
        {
            get { OnProperty(); return _firstBoundary; }

            set { OnProperty(); _firstBoundary = value; }
        }

        private double ScaledFirstBoundary
        {
            get { return _firstBoundary * _overallScale; }
        }

        [XProperty(PropertyType.DoubleData, 1d)]
        public double SecondBoundary
        {
            get { OnProperty(); return _secondBoundary; }

            set { OnProperty(); _secondBoundary = value; }
        }

        private double ScaledSecondBoundary
        {
            get { return _secondBoundary * _overallScale; }
        }

        /// <summary>
        /// Style sizes are multiplied by _overallScale and fall back to 0 when Style is not an
        /// AllocationRangeStyle, so a missing style gives zero-size parts rather than an error.
        /// Example: ArrowheadSize 2.5 with _overallScale 4 gives 10.
        /// </summary>
        private double ScaledArrowheadSize
        {
            get
            {
                AllocationRangeStyle tempStyle = Style as AllocationRangeStyle;
                if (tempStyle != null)
                {
                    return tempStyle.ArrowheadSize * _overallScale;
                }
                else
                {
                    return 0d;
                }
            }
        }

        private double ScaledBarLength
        {
            get
            {
                AllocationRangeStyle tempStyle = Style as AllocationRangeStyle;
                if (tempStyle != null)
                {
                    return tempStyle.BarLength * _overallScale;
                }
                else
                {
                    return 0d;
                }
            }
        }

        private double ScaledCircleRadius
        {
            get
            {
                AllocationRangeStyle tempStyle = Style as AllocationRangeStyle;
                if (tempStyle != null)
                {
                    return tempStyle.CircleRadius * _overallScale;
                }
                else
                {
                    return 0d;
                }
            }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.AllocationRangeGuid);
        }

        /// <summary>
        /// Id selects the edit in MoveGripPointsAt: 0 is the insertion point, 1 and 2 are the
        /// boundaries. The boundary grips use the raw boundary value, without the segment-length
        /// scale.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, Autodesk.AutoCAD.DatabaseServices.GetGripPointsFlags bitFlags)
        {
            TelrarexGripData tempGripData = new TelrarexGripData();
            tempGripData.GripPoint = InsertionPoint;
            tempGripData.Id = 0;
            grips.Add(tempGripData);

            tempGripData = new TelrarexGripData();
            tempGripData.GripPoint = InsertionPoint + BaseDirection * FirstBoundary;
            tempGripData.Id = 1;
            grips.Add(tempGripData);

            tempGripData = new TelrarexGripData();
            tempGripData.GripPoint = InsertionPoint + BaseDirection * SecondBoundary;
            tempGripData.Id = 2;
            grips.Add(tempGripData);
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, Autodesk.AutoCAD.DatabaseServices.MoveGripPointsFlags bitFlags)
        {
            // Boundary grips keep only the part of the drag along BaseDirection. With direction
            // (1,0,0) and offset (3,4,0), the dot product adds 3 to the boundary and drops the
            // sideways 4.
            foreach (TelrarexGripData tempData in grips)
            {
                switch (tempData.Id)
                {
                    case 0:
                        InsertionPoint += offset;
                        break;
                    case 1:
                        FirstBoundary += BaseDirection.DotProduct(offset);
                        break;
                    case 2:
                        SecondBoundary += BaseDirection.DotProduct(offset);
                        break;
                }
            }

            SaveXProp();
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            ExplodeCircleAndBars(entitySet);
            GetFirstArrowHelper().Explode(entitySet);
            GetSecondArrowHelper().Explode(entitySet);
        }

        public override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd)
        {
            // The background-coloured solid disc is skipped while dragging and when drawing for a
            // proxy. Otherwise it masks whatever lies under the circle before the outlines are
            // drawn on top.
            if (!wd.IsDragging && wd.RegenType != Autodesk.AutoCAD.GraphicsInterface.RegenType.SaveWorldDrawForProxy)
            { 
                EntityColor oldColor = wd.SubEntityTraits.TrueColor;

                Hatch tempHatch = new Hatch();
                tempHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");

                EntityColor color = BackgroundHelper.GetBgColor(wd);
                tempHatch.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(color.Red, color.Green, color.Blue);

                Plane plane = this.BaseEntity.GetPlane();
                Vector3d vect = new Vector3d(plane, Vector2d.YAxis);
                // Three bulge-1 vertices (top, bottom, top) form two semicircles of
                // ScaledCircleRadius that close into a full circle. They are built in plane
                // coordinates and moved to world by PlaneToWorld.
                HatchLoop tempLoop = new HatchLoop(HatchLoopTypes.Polyline);
                tempLoop.Polyline.Add(new BulgeVertex((this.InsertionPoint + vect * ScaledCircleRadius).Convert2d(plane), 1d));
                tempLoop.Polyline.Add(new BulgeVertex((this.InsertionPoint - vect * ScaledCircleRadius).Convert2d(plane), 1d));
                tempLoop.Polyline.Add(new BulgeVertex((this.InsertionPoint + vect * ScaledCircleRadius).Convert2d(plane), 1d));

                tempHatch.AppendLoop(tempLoop);
                tempHatch.TransformBy(Matrix3d.PlaneToWorld(plane));

                tempHatch.WorldDraw(wd);
                // The temporary hatch is disposed right after drawing, and the saved TrueColor is
                // put back so the hatch colour does not carry over to the outlines.
                tempHatch.Dispose();

                wd.SubEntityTraits.TrueColor = oldColor;
            }

            // Outlines are drawn in every mode, including dragging, from the same temporary
            // entities Explode returns, and each is disposed after use.
            DBObjectCollection vECol = new DBObjectCollection();
            ExplodeCircleAndBars(vECol);

            foreach (DBObject obj in vECol)
            {
                obj.WorldDraw(wd);
                obj.Dispose();
            }

            GetFirstArrowHelper().CommonDraw(wd);
            GetSecondArrowHelper().CommonDraw(wd);

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The tail sits on the circle edge on the boundary's side. A zero boundary gives Math.Sign
        /// 0, which puts the tail on the insertion point. Example: boundary 10, radius 1, segment
        /// length 1 gives a tail at 1 and a head at 10.
        /// </summary>
        private ArrowHelper GetFirstArrowHelper()
        {
            double scale = BaseEntity.EndPoint.DistanceTo(BaseEntity.StartPoint);

            return new ArrowHelper
            {
                Owner = this.BaseEntity,
                ArrowType = ArrowHeadType.ViewType1,
                Plane = this.BaseEntity.GetPlane(),
                ArrowSize = ScaledArrowheadSize * scale,
                HideWhenClipped = true,
                HeadPoint = InsertionPoint + BaseDirection * FirstBoundary * scale,
                TailPoint = InsertionPoint + BaseDirection * Math.Sign(FirstBoundary) * ScaledCircleRadius * scale
            };
        }

        private ArrowHelper GetSecondArrowHelper()
        {
            double scale = BaseEntity.EndPoint.DistanceTo(BaseEntity.StartPoint);

            return new ArrowHelper
            {
                Owner = this.BaseEntity,
                ArrowType = ArrowHeadType.ViewType1,
                Plane = this.BaseEntity.GetPlane(),
                ArrowSize = ScaledArrowheadSize * scale,
                HideWhenClipped = true,
                HeadPoint = InsertionPoint + BaseDirection * SecondBoundary * scale,
                TailPoint = InsertionPoint + BaseDirection * Math.Sign(SecondBoundary) * ScaledCircleRadius * scale
            };
        }

        /// <summary>
        /// Direction × normal lies in the polyline plane, so each bar is perpendicular to the
        /// direction. Each bar reaches half of ScaledBarLength times the segment length to either
        /// side; for example, bar length 4 at scale 1 gives +2 to −2. The first bar is always
        /// added.
        /// </summary>
        private void ExplodeCircleAndBars(DBObjectCollection entitySet)
        {
            double scale = BaseEntity.EndPoint.DistanceTo(BaseEntity.StartPoint);

            Circle tempCircle = new Circle(InsertionPoint, this.BaseEntity.Normal, ScaledCircleRadius * scale);
            tempCircle.SetPropertiesFrom(BaseEntity);
            entitySet.Add(tempCircle);

            Vector3d barTangent = BaseDirection.CrossProduct(BaseEntity.Normal) * scale * ScaledBarLength / 2;

            Point3d point = InsertionPoint + BaseDirection * FirstBoundary * scale;
            Line tempLine = new Line(point + barTangent, point - barTangent);
            tempLine.SetPropertiesFrom(BaseEntity);
            entitySet.Add(tempLine);

            if (Math.Abs(SecondBoundary) > Tolerance.Global.EqualPoint)
            {
                point = InsertionPoint + BaseDirection * SecondBoundary * scale;
                tempLine = new Line(point + barTangent, point - barTangent);
                tempLine.SetPropertiesFrom(BaseEntity);
                entitySet.Add(tempLine);    
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Boundaries are multiplied by the transform's scale factor, so a factor of 2 turns 5 into
        /// 10. Vertex 1 is then reset one unit from vertex 0, which keeps the segment-length scale
        /// at 1.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);

            FirstBoundary *= transform.GetScale();
            SecondBoundary *= transform.GetScale();

            BaseEntity.SetPointAt(1, PolylineHelper.Convert3dPoint(this.BaseEntity.GetPlane(), 
                BaseEntity.StartPoint + BaseDirection));
            SaveXProp();
        }

        public override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
