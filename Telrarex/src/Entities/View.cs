/*
 * Implements a view designation made of one or two arrows, each with a label built from a prefix
 * and a number, and the sheet number in brackets under the first label only. The arrow geometry is
 * held in four points that are kept in XProperties and copied into the leaders of the wrapped
 * entity. Label positions are stored relative to a coordinate system built on each arrow's tail.
 * Drawing, exploding and grip placement build ArrowHelper and TextBlockHelper objects from these
 * points, after UpdateCurrentScale has refreshed the scale. Grip edits change the points through
 * the property setters, push them to the leaders and save them with SaveXProp.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Diagnostics;
using Telrarex.Helpers;
using Telrarex.GripPoints;
using Autodesk.AutoCAD.Colors;
using System.Windows.Forms;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    public class View : TextualLeader, IView
    {
        /// <summary>
        /// Arrow ids: 0 is the first arrow and 1 the second. LeaderLineId also uses them as
        /// positions in the entity's leader index list, so the first arrow maps to the first
        /// leader.
        /// </summary>
        private const int _1stLineId = 0, _2ndLineId = 1;

        /// <summary>
        /// When true, ForceRepositionText leaves the first label where it is; the MoveFirstText
        /// grip sets it. The next field does the same for the second label.
        /// </summary>
        private bool _manualTextPosition = false;
        private bool _manualSecondTextPosition = false;
        /// <summary>
        /// The starting relative label offset is all zero, so both labels begin at their arrow's
        /// tail until they are repositioned.
        /// </summary>
        private const double _txtInitialOffsetX = 0;
        private const double _txtInitialOffsetY = 0;
        private const double _txtInitialOffsetZ = 0;

        /// <summary>
        /// Only two places write this field: the Direction setter while loading, and
        /// InvertLookDirection.
        /// </summary>
        private SectionLookDirection _lookDirection;

        /// <summary>
        /// Passed by reference to ArrowHelper.SetArrowHeadTypeImpl. Whatever value it holds after
        /// that call is what the ArrowHeadType setter stores in the style.
        /// </summary>
        private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;
        /// <summary>
        /// All four points start at the origin. A fresh view therefore has coinciding arrows, and
        /// HaveSecondArrow reports no second arrow until the second pair is moved apart.
        /// </summary>
        private Point3d _firstArrowHead = Point3d.Origin, _firstArrowTail = Point3d.Origin,
            _secondArrowHead = Point3d.Origin, _secondArrowTail = Point3d.Origin;
        /// <summary>
        /// Label offsets in the arrow's own coordinate system, with X along tail-to-head and Y
        /// across it. FirstTextPosition and SecondTextPosition convert them to model coordinates.
        /// </summary>
        private Point3d _textRelativePos = new Point3d(_txtInitialOffsetX, _txtInitialOffsetY, _txtInitialOffsetZ),
            _secondTextRelativePos = new Point3d(_txtInitialOffsetX, _txtInitialOffsetY, _txtInitialOffsetZ);
        private String _prefix = String.Empty, _number = String.Empty;

        private String _sheetNumber = String.Empty;

        /// <summary>
        /// Recomputed by UpdateCurrentScale, which GetArrowHelper, CreateTextBlockHelper and
        /// GetGripPoints call before they use it. Any other reader sees the last value computed.
        /// </summary>
        private Double _currentScale = 1.0;

        /// <summary>
        /// Конструктор. Создает новый экземпляр класса для графического представления
        /// </summary>
        /// <param name="acadEnt">Графическое представление</param>
        public View(Entity acadEnt) : base(acadEnt) { }

        /// <summary>
        /// Конструктор. Создает экземпляр класса, присоединяя его к существующему графическому представлению
        /// </summary>
        /// <param name="acadEnt">Графическое представление</param>
        internal View(Entity acadEnt, Autodesk.AutoCAD.Runtime.Overrule overrule)
            : base(acadEnt, overrule)
        { }

        #region Arrow handlers

        /// <summary>
        /// The getter returns the style size multiplied by CurrentScale. The setter writes the
        /// value unscaled to the entity, then copies back into the style whatever the entity
        /// reports as its arrow size.
        /// </summary>
        public Double ArrowHeadSize
        {
            get
            {
                return ViewStyle.ArrowHeadSize * CurrentScale;
            }
            set
            {
                BaseEntity.ArrowSize = value;
                ViewStyle.ArrowHeadSize = BaseEntity.ArrowSize;
            }
        }

        /// <summary>
        /// The getter reads the style. The setter goes through ArrowHelper first and then stores
        /// the resulting _arrowType in the style.
        /// </summary>
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                return ViewStyle.ArrowHeadType;
            }
            set
            {
                ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref _arrowType, value);
                ViewStyle.ArrowHeadType = _arrowType;
            }
        }

        /// <summary>
        /// Получает и задает положение точки головы первой стрелки в МСК
        /// <remarks>Стрелка вида №1</remarks>
        /// </summary>
        [XProperty(1010)]
        public Point3d FirstArrowHead
        {
            // Setting the head does not correct the tail again. The arrow length is applied to the
            // tail the next time FirstArrowTail is set or UpdateCurrentScale runs.
            get { OnProperty(); return _firstArrowHead; }
            set { OnProperty(); _firstArrowHead = value; }
        }

        /// <summary>
        /// Получает и задает положение точки хвоста первой стрелки вида в МСК
        /// <remarks>Стрелка вида №1</remarks>
        /// </summary>
        [XProperty(1010)]
        public Point3d FirstArrowTail
        {
            get { OnProperty(); return _firstArrowTail; }
            // The tail is never stored as given. CorrectTail snaps it to the arrow length along
            // the head-to-tail direction, then the labels are placed again, which can save
            // XProperties.
            set
            {
                OnProperty(); _firstArrowTail = CorrectTail(_1stLineId, value);
                UpdateTextPosition();
            }
        }

        /// <summary>
        /// Keeps only the direction of srcPnt as seen from the chosen arrow's head and puts the
        /// tail ScaledArrowLength away along that direction. Example: head (0,0,0), srcPnt (3,4,0),
        /// ArrowLength 5 and CurrentScale 2 give the direction (0.6,0.8,0) times 10, so the tail
        /// becomes (6,8,0). A srcPnt equal to the head yields the head itself, which is a
        /// zero-length arrow.
        /// </summary>
        private Point3d CorrectTail(Int32 iArrowId, Point3d srcPnt)
        {
            Point3d pHead = (iArrowId == _1stLineId) ? FirstArrowHead : SecondArrowHead;
            Point3d pTail = srcPnt;
            Vector3d vHT = pHead.GetVectorTo(pTail);
            if (!vHT.IsZeroLength())
                return pHead + ScaledArrowLength * Geo.Normalize(vHT);
            return pHead;
        }

        /// <summary>
        /// The style's arrow length in drawing units. It uses the cached CurrentScale, so it
        /// reflects the last UpdateCurrentScale call.
        /// </summary>
        private Double ScaledArrowLength { get { return ViewStyle.ArrowLength * CurrentScale; } }

        /// <summary>
        /// Получает и задает положение точки головы второй стрелки вида в МСК
        /// <remarks>Стрелка вида №2</remarks>
        /// </summary>
        [XProperty(1010)]
        public Point3d SecondArrowHead
        {
            get { OnProperty(); return _secondArrowHead; }
            // As with the first arrow, moving the head leaves the stored tail alone until the tail
            // is set again.
            set { OnProperty(); _secondArrowHead = value; }
        }

        /// <summary>
        /// Получает и задает положение точки хвоста второй стрелки вида в МСК
        /// <remarks>Стрелка вида №2</remarks>
        /// </summary>
        [XProperty(1010)]
        public Point3d SecondArrowTail
        {
            get { OnProperty(); return _secondArrowTail; }
            set
            {
                OnProperty();
                // CorrectTail reads SecondArrowHead, so the head must already hold its new value
                // when this setter runs.
                _secondArrowTail = CorrectTail(_2ndLineId, value);
                UpdateTextPosition();

            }
        }

        // Удаляет вторую стрелку
        public void RemoveSecondArrow()
        {
            // Collapsing the second arrow onto the first makes HaveSecondArrow false. The tail
            // goes through CorrectTail against the new head, so it ends up one arrow length from
            // the first head, in the direction of the first tail.
            SecondArrowHead = FirstArrowHead;
            SecondArrowTail = FirstArrowTail;

            // The leader is removed only when a second one exists. Its index is taken from
            // position 1 of the leader index list.
            if (BaseEntity.LeaderCount > 1)
                BaseEntity.RemoveLeader((Int32)BaseEntity.GetLeaderIndexes()[_2ndLineId]);
            // With fewer than two leaders left, this adds a leader again, with the collapsed
            // second-arrow points as its vertices. The entity therefore keeps a second leader that
            // lies on the first one.
            UpdateLeaderPointsFromArrow(_2ndLineId);
        }

        // Перемещает вторую стрелку
        // toPnt - точка(с учетом Z) в МСК, в которой хотим разместить вторую стрелку
        public void MoveSecondArrow(Point3d toPnt)
        {
            // Nothing happens when the target equals the current second head. Otherwise toPnt is
            // read as a vector from the origin, since callers pass Point3d.Origin + offset. Only
            // its component along a perpendicular of the second arrow is applied, so the arrow
            // slides sideways and keeps its direction.
            if (!toPnt.Equals(SecondArrowHead))
            {
                Vector3d vArrPerp = SecondArrowTail.GetVectorTo(SecondArrowHead).GetPerpendicularVector();
                Double d = toPnt.GetAsVector().DotProduct(vArrPerp);
                vArrPerp = d * vArrPerp;
                MoveArrow(_2ndLineId, vArrPerp);
            }
        }

        /// <summary>
        /// A zero offset is ignored. The second arrow moves only if neither its head nor its tail
        /// would land exactly on the first arrow's, because such a match would make HaveSecondArrow
        /// treat it as absent. A refused move still refreshes the leader.
        /// </summary>
        private void MoveArrow(Int32 id, Vector3d vOffset)
        {
            if (vOffset.Length == 0)
                return;

            if (id == _1stLineId)
            {
                // The head is set before the tail because the tail setter corrects against the
                // current head.
                FirstArrowHead += vOffset;
                FirstArrowTail += vOffset;
            }
            else if (SecondArrowHead + vOffset != FirstArrowHead && SecondArrowTail + vOffset != FirstArrowTail)
            {
                SecondArrowHead += vOffset;
                SecondArrowTail += vOffset;
            }

            UpdateLeaderPointsFromArrow(id);
        }

        /// <summary>
        /// Добавляет leader в выносную линию, возвращает индекс добавленной выносной линии
        /// </summary>
        /// <returns>Индекс</returns>
        public Int32 InitArrow()
        {
            // добавить стрелку выноски
            Int32 iLNext = BaseEntity.AddLeader();
            return BaseEntity.AddLeaderLine(iLNext);
        }

        /// <summary>
        /// Mirrors one arrow into the entity's leaders. If the leader is missing, it is created
        /// with the head as its first vertex and the tail as its last; otherwise the end vertices
        /// of the existing line are overwritten. The second arrow needs at least two leaders, the
        /// first at least one.
        /// </summary>
        private void UpdateLeaderPointsFromArrow(Int32 iArrowId)
        {
            Boolean bFirstArrow = (iArrowId == _1stLineId);

            if (bFirstArrow)
            {
                if (BaseEntity.LeaderCount < 1)
                {
                    InitArrow();
                    BaseEntity.AddFirstVertex(LeaderLineId(_1stLineId), FirstArrowHead);
                    BaseEntity.AddLastVertex(LeaderLineId(_1stLineId), FirstArrowTail);
                    return;
                }

                BaseEntity.SetFirstVertex(LeaderLineId(_1stLineId), FirstArrowHead);
                BaseEntity.SetLastVertex(LeaderLineId(_1stLineId), FirstArrowTail);
            }
            else
            {
                if (BaseEntity.LeaderCount < 2)
                {
                    InitArrow();

                    BaseEntity.AddFirstVertex(LeaderLineId(_2ndLineId), SecondArrowHead);
                    BaseEntity.AddLastVertex(LeaderLineId(_2ndLineId), SecondArrowTail);
                    return;
                }

                BaseEntity.SetFirstVertex(LeaderLineId(_2ndLineId), SecondArrowHead);
                BaseEntity.SetLastVertex(LeaderLineId(_2ndLineId), SecondArrowTail);
            }
        }

        /// <summary>
        /// Maps an arrow id to the index of the first line of the leader found at that position in
        /// GetLeaderIndexes. That leader must exist and have at least one line.
        /// </summary>
        private Int32 LeaderLineId(Int32 iArrowId)
        {
            Int32 iLeader = (Int32)BaseEntity.GetLeaderIndexes()[iArrowId];
            return (Int32)BaseEntity.GetLeaderLineIndexes(iLeader)[0];
        }

        /// <summary>
        /// The second leader is refreshed only while a distinct second arrow exists; otherwise it
        /// keeps whatever vertices it had.
        /// </summary>
        private void UpdateLeaderPoints()
        {
            UpdateLeaderPointsFromArrow(_1stLineId);
            if (HaveSecondArrow())
                UpdateLeaderPointsFromArrow(_2ndLineId);
        }

        #endregion Arrow handlers

        /// <summary>
        /// Casts the inherited Style, so the entity's style must be a ViewStyle whenever arrow
        /// sizes, arrow lengths or text offsets are read.
        /// </summary>
        private ViewStyle ViewStyle { get { return (ViewStyle)this.Style; } }

        #region TextualLeaderContents

        [XProperty(1071, false)]
        public Boolean ManualTextPosition
        {
            get { OnProperty(); return _manualTextPosition; }
            set { OnProperty(); _manualTextPosition = value; }
        }
        [XProperty(1071, false)]
        public Boolean ManualSecondTextPosition
        {
            get { OnProperty(); return _manualSecondTextPosition; }
            set { OnProperty(); _manualSecondTextPosition = value; }
        }

        /// <summary>
        /// This property has no access modifier, so it is private to View. FirstTextPosition is the
        /// model-space form of this value.
        /// </summary>
        [XProperty(1010)]
        Point3d TextRelativePosition
        {
            get { OnProperty(); return _textRelativePos; }
            set { OnProperty(); _textRelativePos = value; }
        }
        [XProperty(1010)]
        Point3d SecondTextRelativePosition
        {
            get { OnProperty(); return _secondTextRelativePos; }
            set { OnProperty(); _secondTextRelativePos = value; }
        }

        /// <summary>
        /// Cоздает координатную систему для вычислений для контейнера обозначения вида
        /// <remarks>
        /// Начало координат - хвост первой стрелки, ось X направлена от хвоста к голове стрелки,
        /// ось Y лежит в плоскости объекта перпендикулярно оси X.
        /// </remarks>
        /// </summary>
        Autodesk.AutoCAD.Geometry.CoordinateSystem3d TextCS
        {
            // Example: tail (0,0,0), head (0,5,0) and normal (0,0,1) give X = (0,1,0), and Y = -(X
            // × normal) = -(1,0,0) = (-1,0,0). Y is thus X turned a quarter turn counterclockwise
            // about the normal.
            get
            {
                Point3d origin = FirstArrowTail;
                Vector3d xAxis = FirstArrowHead - FirstArrowTail;
                // If head and tail coincide, the axis would be zero, so world X is used instead.
                xAxis = xAxis.IsZeroLength() ? Vector3d.XAxis : Geo.Normalize(xAxis);
                Vector3d normal = Geo.Normalize(BaseEntity.Normal);
                Vector3d yAxis = -xAxis.CrossProduct(normal);

                return new CoordinateSystem3d(origin, xAxis, yAxis);
            }
        }

        /// <summary>
        /// The getter builds tail + X·Xaxis + Y·Yaxis from TextRelativePosition and ignores its Z.
        /// The setter stores value multiplied by the Geo.AlignCS matrix built from TextCS and
        /// Geo.WCS. TextCS is rebuilt from the current arrow on every access, so a stored label
        /// follows the arrow when the arrow moves or turns.
        /// </summary>
        public Point3d FirstTextPosition
        {
            // преобразовать TextRelativePosition относительно TextCS (в MCS) и вернуть получившееся
            get { CoordinateSystem3d cs = TextCS; return FirstArrowTail + (TextRelativePosition.X * cs.Xaxis + TextRelativePosition.Y * cs.Yaxis); }
            // преобразовать value в TextCS и присвоить TextRelativePosition
            set { Matrix3d transform = Geo.AlignCS(TextCS, Geo.WCS); TextRelativePosition = transform * value; }
        }

        /// <summary>
        /// Cоздает координатную систему для вычислений для контейнера обозначения второго вида
        /// </summary>
        CoordinateSystem3d SecondTextCS
        {
            get
            {
                // Built the same way as TextCS, but on the second arrow's tail and direction.
                Point3d origin = SecondArrowTail;
                Vector3d xAxis = Geo.Normalize(SecondArrowHead - SecondArrowTail);
                Vector3d normal = Geo.Normalize(BaseEntity.Normal);
                Vector3d yAxis = -xAxis.CrossProduct(normal);

                return new CoordinateSystem3d(origin, xAxis, yAxis);
            }
        }

        /// <summary>
        /// The same conversion as FirstTextPosition, done against SecondTextCS.
        /// </summary>
        public Point3d SecondTextPosition
        {
            // преобразовать SecondTextRelativePosition относительно SecondTextCS (в MCS) и вернуть получившееся
            get { CoordinateSystem3d cs = SecondTextCS; return SecondArrowTail + (SecondTextRelativePosition.X * cs.Xaxis + SecondTextRelativePosition.Y * cs.Yaxis); }
            // преобразовать value в SecondTextCS и присвоить SecondTextRelativePosition
            set { Matrix3d transform = Geo.AlignCS(SecondTextCS, Geo.WCS); SecondTextRelativePosition = transform * value; }
        }

        /// <summary>
        /// Метод перепозиционирования надписей и документирования этого изменения в XProperties.
        /// </summary>
        void UpdateTextPosition()
        {
            // During loading, the stored positions are taken as they are; nothing is recalculated
            // or written back.
            if (IsLoading)
                return;
            // XProperties are rewritten only when at least one relative position actually changed.
            if (ForceRepositionText())
            {
                SaveXProp();
            }
        }

        /// <summary>
        /// Метод вычисления и сохранения положений надписей.
        /// </summary>
        /// <returns>true, если были внесены изменения</returns>
        public Boolean ForceRepositionText()
        {
            // Manual labels are never touched. The second label is computed only while
            // HaveSecondArrow holds, so a collapsed second arrow keeps its last stored offset. The
            // comparison uses the IsEqualTo tolerance, so tiny differences do not count as a
            // change.
            Boolean bChange = false;
            if (!ManualTextPosition)
            {
                Point3d pt3dZero = AutoPositionTextIntl(_1stLineId);
                if (!TextRelativePosition.IsEqualTo(pt3dZero))
                {
                    TextRelativePosition = pt3dZero;
                    bChange = true;
                }
            }
            if (HaveSecondArrow() && !ManualSecondTextPosition)
            {
                Point3d pt3dZero = AutoPositionTextIntl(_2ndLineId);
                if (!SecondTextRelativePosition.IsEqualTo(pt3dZero))
                {
                    SecondTextRelativePosition = pt3dZero;
                    bChange = true;
                }
            }

            return bChange;
        }

        /// <summary>
        /// Builds a text block for the arrow that has no position set. Its bounding-box corners are
        /// mapped with the Geo.AlignCS matrix of the arrow's coordinate system, and the offset is
        /// chosen from how corners 0 and 2 are ordered after that mapping. The two sizes come from
        /// the untransformed box: halfHeight from its X span and halfWidth from its Y span.
        /// </summary>
        public Point3d AutoPositionTextIntl(int iArrowId)
        {
            TextBlockHelper tbh = CreateTextBlockHelper(iArrowId);
            CoordinateSystem3d textCS = (iArrowId == _1stLineId) ? TextCS : SecondTextCS;
            Double horizontalOffset = ViewStyle.HorizontalTextOffset;
            Double verticalOffset = ViewStyle.VerticalTextOffset;

            // Вычислить положение для tbh. Это одна из четырех точек, но пересчитанных относительно нашей TextCS
            Point3d[] bb = tbh.BoundingBox;
            Point3d[] bbTrans = new Point3d[bb.Length];
            Matrix3d align = Geo.AlignCS(textCS, Geo.WCS);
            for (int i = 0; i < bb.Length; i++)
            {
                bbTrans[i] = bb[i].TransformBy(align);
            }
            // Indexes 0 and 2 are taken as opposite corners, so the box needs at least three
            // points.
            Point3d bottomLeft = bbTrans[0];
            Point3d topRight = bbTrans[2];

            Double x = horizontalOffset;
            Double y = verticalOffset;

            Double halfHeight = Math.Abs(bb[2].X - bb[0].X);
            Double halfWidth = Math.Abs(bb[2].Y - bb[0].Y);

            // Example: horizontal offset 1, vertical offset 0.5, and untransformed corners (0,0)
            // and (4,2), which give halfHeight 4 and halfWidth 2. If mapped corner 0 is left of
            // and above corner 2, the result is (-3, 0.5). If it is left of and below, the result
            // is (-5, 0.5). In any other arrangement it is (-1, -0.5).
            if (bottomLeft.X < topRight.X && bottomLeft.Y > topRight.Y)
            {
                x = -(halfWidth + horizontalOffset);
                y = verticalOffset;
            }
            else if (bottomLeft.X < topRight.X && bottomLeft.Y < topRight.Y)
            {
                x = -(halfHeight + horizontalOffset);
                y = verticalOffset;
            }
            else
            {
                x = -horizontalOffset;
                y = -verticalOffset;
            }
            return new Point3d(x, y, 0);
        }

        #endregion TextualLeaderContents

        [XProperty(1070, SectionLookDirection.LeftToRight)]
        public SectionLookDirection Direction
        {
            get { OnProperty(); return _lookDirection; }
            set
            {
                OnProperty();

                // Setting the same direction does nothing; any other value flips the arrows
                // through InvertLookDirection. While loading, the stored arrows already face it.
                if (IsLoading)
                    this._lookDirection = value;
                else if (this._lookDirection != value)
                    InvertLookDirection();
            }
        }

        /// <summary>
        /// Builds a plane through the first head whose normal points from the first tail to that
        /// head. A point on the plane or on the tail side has a signed distance below
        /// Double.Epsilon and gives true. Example: with tail (0,0,0) and head (0,5,0), viewPoint
        /// (0,3,0) lies at -2 and gives true, while (0,8,0) lies at +3 and gives false.
        /// </summary>
        public Boolean NeedChangeLookDirectionForPoint(Point3d viewPoint)
        {
            Boolean bChange = false;
            Plane arrPln = new Plane(FirstArrowHead, FirstArrowTail.GetVectorTo(FirstArrowHead));
            bChange = arrPln.GetSignedDistanceTo(viewPoint) < Double.Epsilon;  // viewPoint something below the section line
            return bChange;
        }

        /// <summary>
        /// Flips the stored direction and reflects each tail through its own head, using the first
        /// arrow's head-to-tail vector. Example: head (0,0,0) and tail (0,-5,0) give v = (0,-5,0)
        /// and a new tail of (0,5,0). The tail setters run CorrectTail and UpdateTextPosition
        /// again. The leaders are not updated here; the InvertLookDirection grip case calls
        /// UpdateLeaderPoints afterwards.
        /// </summary>
        public SectionLookDirection InvertLookDirection()
        {
            SectionLookDirection newLookDirection = (this._lookDirection == SectionLookDirection.LeftToRight)
                ? SectionLookDirection.RightToLeft : SectionLookDirection.LeftToRight;

            this._lookDirection = newLookDirection;

            Vector3d v = FirstArrowHead.GetVectorTo(FirstArrowTail);

            FirstArrowTail = FirstArrowHead - v;
            // The second tail reuses the first arrow's vector, so both arrows end up pointing the
            // same way even if they differed before.
            SecondArrowTail = SecondArrowHead - v;
            return newLookDirection;
        }

        [XProperty(1000, "A")]
        public String Prefix
        {
            get { OnProperty(); return _prefix; }
            set { OnProperty(); _prefix = value; }
        }

        [XProperty(1000)]
        public String Number
        {
            get { OnProperty(); return _number; }
            set
            {
                OnProperty();
                // The input is filtered first. An empty result, or one equal to the current
                // number, leaves everything unchanged, so the designation update below runs only
                // for a real change.
                String strBuf = DesignationManager.ExcludeDisallowedChars(value);
                if (!strBuf.Equals(String.Empty) && !strBuf.Equals(_number))
                {
                    _number = strBuf;
                    // обновление обозначений возможно только после сохранения объекта в БД, иначе сработает исключение
                    if (BaseEntity.ObjectId.Handle.Value != 0 && !IsLoading)
                        DesignationManager.ViewSectionDesignations.UpdateDesignationsBegining(_number);
                }
            }
        }

        /// <summary>
        /// Задает или возвращает номер листа, используемого в обозначении вида. Используется
        /// для формирования основной надписи контейнера обозначения вида.
        /// </summary>
        [XProperty(1000, "1")]
        public String SheetNumber
        {
            get { OnProperty(); return _sheetNumber; }
            set { OnProperty(); _sheetNumber = value; }
        }

        #region Drawing routines

        /// <summary>
        /// Геттер для получения объекта класса ArrowHelper, инициализируемого
        /// параметрами сущности
        /// </summary>
        /// <returns></returns>
        private ArrowHelper GetArrowHelper(Int32 iArrowId, Point3d pntHead, Point3d pntTail)
        {
            // The scale is refreshed first because ArrowHeadSize and CorrectTail below both read
            // CurrentScale. The refresh also corrects both stored tails again.
            UpdateCurrentScale();

            // The tail passed to the helper is corrected once more, so the drawn arrow has the
            // scaled style length.
            ArrowHelper ah = new ArrowHelper
            {
                Owner = this.BaseEntity,
                ArrowType = ViewStyle.ArrowHeadType,
                Plane = BaseEntity.GetPlane(),
                ArrowSize = ArrowHeadSize,
                HideWhenClipped = false,
                HeadPoint = pntHead,
                TailPoint = CorrectTail(iArrowId, pntTail)
            };

            return ah;
        }

        /// <summary>
        /// Scales the large and small text heights in place. dSmall is first multiplied by
        /// OverallScale. If CurrentScale equals OverallScale, dSmall is multiplied again when that
        /// keeps it below dBig, and dBig is multiplied when it is still smaller than dSmall.
        /// Otherwise both are multiplied by CurrentScale. Example: OverallScale and CurrentScale
        /// both 2, dBig 5, dSmall 1.5. dSmall becomes 3; 3·2 = 6 is not below 5, and 5 is not below
        /// 3, so the result is 5 and 3.
        /// </summary>
        private void ScaleTextSizes(ref Double dBig, ref Double dSmall)
        {
            dSmall *= OverallScale;

            if (CurrentScale == OverallScale)
            {
                if(dSmall * OverallScale < dBig)
                {
                    dSmall *= OverallScale;
                }
                if (dBig < dSmall)
                {
                    dBig *= OverallScale;
                }
                return;
            }



            dBig *= CurrentScale;
            dSmall *= CurrentScale;
        }

        /// <summary>
        /// Геттер для генерации объекта класса TextBlockHelper, имеющего вид,
        /// настроенный для отрисовки контейнера обозначения данного вида
        /// </summary>
        /// <returns></returns>
        private TextBlockHelper GetTextBlockHelper(int iArrowId)
        {
            // Arrow id 0 picks the first label position. The text block is then placed at that
            // position converted to 2D in the entity plane.
            Point3d position = iArrowId == 0 ? FirstTextPosition : SecondTextPosition;
            TextBlockHelper tbh = CreateTextBlockHelper(iArrowId);
            tbh.Position = position.Convert2d(BaseEntity.GetPlane());
            return tbh;
        }



        /// <summary>
        /// Метод создания помощника отрисовки блока текста.
        /// </summary>
        /// <param name="iArrowId">Идентификатор стрелки вида.</param>
        /// <returns>Новый экземпляр TextBlockHelper.</returns>
        private TextBlockHelper CreateTextBlockHelper(int iArrowId)
        {
            // Refreshes the scale so the text heights, offsets and gap below use the current
            // value.
            UpdateCurrentScale();
            Boolean bFirstLine = (iArrowId == _1stLineId);

            // Example: Prefix "A", Number "3" and SheetNumber "2" give "A3" on the main line and
            // "(2)" under it for the first arrow. The second arrow never shows the sheet number.
            string sLine0 = String.Format("{0}{1}", Prefix, Number);
            string sLine1 = string.Empty;
            if (bFirstLine && !string.IsNullOrEmpty(SheetNumber))
            {
                sLine1 = string.Format("({0})", SheetNumber);
            }

            // Both heights are scaled together by ScaleTextSizes before they go into the helper.
            Double dTextHeight = ScaledTextHeight;
            Double dTextHeight2 = TextHeightSmall;
            ScaleTextSizes(ref dTextHeight, ref dTextHeight2);
            Plane pln = BaseEntity.GetPlane();
            TextBlockHelper tbh = new TextBlockHelper()
            {
                Text = sLine0,
                Text1B = sLine1,
                TextStyle = TextStyle,
                TextHeight = dTextHeight,
                TextHeight2 = dTextHeight2,
                Alignment = TextAlignment,
                MaskBackground = MaskBackground,
                Plane = pln,
                Rotation = ContentsRotation,
                Owner = BaseEntity,
                DrawOnlyTexts = true
            };
            // Offsets and gap are set, scaled by CurrentScale, only when the style implements the
            // matching sub-style interface; otherwise they are not set here.
            Telrarex.Styles.Style style = Style;
            if (style != null)
            {
                ITextualOffsetsSubStyle otss = style as ITextualOffsetsSubStyle;
                if (otss != null)
                {
                    tbh.HorizontalOffset = otss.HorizontalTextOffset * CurrentScale;
                    tbh.VerticalOffset = otss.VerticalTextOffset * CurrentScale;
                }
                ITextualGapSubStyle gtss = style as ITextualGapSubStyle;
                if (gtss != null)
                {
                    tbh.HorizontalGap = gtss.HorizontalTextGap * CurrentScale;
                }
            }

            return tbh;
        }

        #endregion Drawing routines

        #region Abstract implementations

        public override string EntityName { get { return Properties.Resources.View; } }

        /// <summary>
        /// Example: Prefix "A", Number "3" and SheetNumber "2" give "A3(2)".
        /// </summary>
        private String ViewName { get { return String.Format("{0}{1}({2})", Prefix, Number, SheetNumber); } }

        #region XProperties Implementation


        public override Guid GetClassID()
        { return new Guid(Common.List_of_Guids.ViewGuid); }

        public override Int32 CurrentVersion
        {
            // Evaluates to 768.
            get { return 3 << 8; }
        }

        #endregion XProperties Implementation

        /// <summary>
        /// Only data stored as version 0 is converted. Inside a transaction that opens the entity
        /// for write, the Arrow and OpenArrow head types are replaced by ViewType1 and ViewType2,
        /// the XProperties are saved and the transaction is committed. Any other old version passes
        /// through unchanged.
        /// </summary>
        protected override void ConvertOldVersion(int oldVersion, Database db)
        {
            if (oldVersion == 0)
            {
                Transaction transaction = db.TransactionManager.StartTransaction();
                using (transaction)
                {
                    DBObject dbObj = transaction.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                    // The setter writes through ArrowHelper and the style, so this replacement
                    // also changes the style.
                    if (ArrowHeadType.Arrow == ArrowHeadType) ArrowHeadType = ArrowHeadType.ViewType1;
                    if (ArrowHeadType.OpenArrow == ArrowHeadType) ArrowHeadType = ArrowHeadType.ViewType2;

                    SaveXProp();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Возвращает истину, если расстояния между положениями голов и хвостов двух стрелок не равны нулю
        /// </summary>
        /// <returns></returns>
        public Boolean HaveSecondArrow()
        {
            // Four conditions must hold in order: more than one leader, heads apart, tails apart,
            // and a second arrow that is not zero length. Points are compared with the IsEqualTo
            // tolerance, so arrows that nearly coincide count as one.
            if (BaseEntity.GetLeaderIndexes().Count > 1)
            {
                if (!SecondArrowHead.IsEqualTo(FirstArrowHead))
                {
                    if (!SecondArrowTail.IsEqualTo(FirstArrowTail))
                    {
                        return !SecondArrowTail.IsEqualTo(SecondArrowHead);
                    }
                }
            }
            return false;
        }

        public override Boolean WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd)
        {
            // The first arrow is always drawn. Returning true tells AutoCAD that no
            // viewport-specific drawing is needed.
            DrawViewArrow(wd, _1stLineId);
            if (HaveSecondArrow())
                DrawViewArrow(wd, _2ndLineId);

            return true;
        }

        private void DrawViewArrow(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd, Int32 iArrowId)
        {
            Boolean bFirstArrow = (iArrowId == _1stLineId);
            Point3d pntHead = (bFirstArrow) ? FirstArrowHead : SecondArrowHead;
            Point3d pntTail = (bFirstArrow) ? FirstArrowTail : SecondArrowTail;

            // Selection marker 1 is set before the arrow and its label are drawn.
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));

            ArrowHelper ah = GetArrowHelper(iArrowId, pntHead, pntTail);
            ah.CommonDraw(wd);

            // отрисовка сопутствующей информации на чертеже (например, надписи)
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                // Labels are drawn only for mtext content, while Explode below adds them in every
                // case.
                TextBlockHelper tbh = GetTextBlockHelper(iArrowId);
                tbh.CommonDraw(wd);
            }
        }



        /// <summary>
        /// Produces the labels first and then the arrow, for the first arrow and for a distinct
        /// second one.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            ExplodeViewArrow(entitySet, _1stLineId);
            if (HaveSecondArrow())
                ExplodeViewArrow(entitySet, _2ndLineId);
        }

        private void ExplodeViewArrow(DBObjectCollection entitySet, Int32 iArrowId)
        {
            Boolean bFirstArrow = (iArrowId == _1stLineId);

            Point3d pntHead = (bFirstArrow) ? FirstArrowHead : SecondArrowHead;
            Point3d pntTail = (bFirstArrow) ? FirstArrowTail : SecondArrowTail;

            TextBlockHelper tbh = GetTextBlockHelper(iArrowId);
            tbh.Explode(entitySet);

            ArrowHelper ah = GetArrowHelper(iArrowId, pntHead, pntTail);
            ah.Explode(entitySet);
        }

        #region Change operations

        // независимо от того, булевая это операция или транслирующая - необходимо перемещение обрабатывать отдельно
        public override void TransformBy(Matrix3d transform)
        {
            // The base transform runs first. All four points are then transformed into locals and
            // assigned heads before tails, because each tail setter corrects against its head and
            // places the labels again.
            base.TransformBy(transform);

            Point3d fah = FirstArrowHead.TransformBy(transform);
            Point3d fat = FirstArrowTail.TransformBy(transform);


            Point3d sah = SecondArrowHead.TransformBy(transform);
            Point3d sat = SecondArrowTail.TransformBy(transform);

            FirstArrowHead = fah;
            FirstArrowTail = fat;
            SecondArrowHead = sah;
            SecondArrowTail = sat;

            // The leaders are refreshed from the new points before anything is saved.
            UpdateLeaderPoints();

            // A copy command gives the transformed object a fresh designation number.
            if (CurrentCmdHelper.IsCmdCopy())
            {
                Number = DesignationManager.ViewSectionDesignations.GetNextDesignation(BaseEntity);
            }

            // The points are saved before the labels are placed again. UpdateTextPosition saves a
            // second time only if an automatic label moved.
            SaveXProp();
            UpdateTextPosition();
        }

        #endregion Change operations

        // Метод возвращает масштаб действующего контекста аннотативного объекта. Если операция
        // выполняется из диалогового окна, то необходим указатель на экземпляр базы данных, с которой
        // проводятся операции. DBObject Database свойство - устанавливается только в процессе выполнения операции
        // сохранения (DWG/DXF) объекта или доступа к нему.
        private Double GetActiveAnnoScale(Database dbOverride)
        {
            Double toReturn = 1.0; // отличное от нуля значение на случай неаннотативного объекта
            if (BaseEntity.Annotative != AnnotativeStates.False)
                return toReturn;

            try
            {
                // The entity's own Database is used first and dbOverride only as a fallback. With
                // neither, the result stays 1.0.
                Database db = (BaseEntity.Database != null) ? BaseEntity.Database : dbOverride;
                if (db == null) return toReturn;
                ObjectContextCollection occ = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                AnnotationScale ctx = occ.CurrentContext as AnnotationScale;
                // With no current annotation scale context, the result stays 1.0.
                if (ctx != null)
                {
                    toReturn = ctx.Scale;
                    // If the entity lacks the current scale, the result is 0.0 unless
                    // ANNOALLVISIBLE is nonzero. In that case the entity's first annotation scale
                    // is used, or 1.0 when it has none.
                    if (!BaseEntity.HasContext(ctx))
                    {
                        toReturn = 0.0;
                        // Коллекция контекстов содержит текущий контекст, но не содержит у объекта
                        // по умолчанию. Проверить системную переменную и в случае, если
                        // все видимы, то взять первый список, либо соответствует единице
                        if (Convert.ToBoolean(System.Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ANNOALLVISIBLE"))))
                        {
                            List<ObjectContext> contexts = Autodesk.AutoCAD.Internal.ObjectContexts.GetContexts(BaseEntity, "ACDB_ANNOTATIONSCALES");
                            if (contexts.Count > 0)
                            {
                                AnnotationScale preContext = contexts[0] as AnnotationScale;
                                if (preContext != null)
                                    toReturn = preContext.Scale;
                            }
                            else
                                toReturn = 1.0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only traced, and the value reached so far is returned.
                Trace.WriteLine(ex.ToString());
            }
            return toReturn;
        }

        /// <summary>
        /// Масштаб отображения вида
        /// </summary>
        private Double CurrentScale
        {
            get { return _currentScale; }
            set { _currentScale = value; }
        }

        private void UpdateCurrentScale()
        {
            // The factor is OverallScale times the length of the entity plane's X direction mapped
            // to 3D. For entities whose Annotative state is False, it is then divided by the
            // active annotation scale when that scale is above Double.Epsilon; a 0.0 scale leaves
            // it undivided. Example: OverallScale 2, length 1 and annotation scale 0.5 give 4.
            Vector3d v3dScale = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis);
            _currentScale = OverallScale * v3dScale.Length;

            if (BaseEntity.Annotative == AnnotativeStates.False)
            {
                Double prevScaleAnno = GetActiveAnnoScale(null);
                if (prevScaleAnno > Double.Epsilon)
                {
                    _currentScale /= prevScaleAnno;
                }
            }
            CurrentScale = _currentScale;

            // The tails are corrected through the fields, not the setters. The new arrow length is
            // applied without OnProperty calls, label repositioning or saving.
            _firstArrowTail = CorrectTail(_1stLineId, FirstArrowTail);
            _secondArrowTail = CorrectTail(_2ndLineId, SecondArrowTail);
        }

        /// <summary>
        /// InvertPlusMinus grip point position calculation
        /// </summary>
        /// <param name="arrowId"></param>
        /// <returns></returns>
        private Point3d calcInvertPlusMinusGripPointPosition(Int32 arrowId)
        {
            Boolean bFirstArrow = (arrowId == _1stLineId);

            Point3d pntHead = (bFirstArrow) ? FirstArrowHead : SecondArrowHead;
            Point3d pntTail = (bFirstArrow) ? FirstArrowTail : SecondArrowTail;

            // Для варианта, когда точка вставки совпадает с точкой первой стрелки, пришлось
            // несколько изменить алгоритм определения положения грипа плюса/минуса, так как
            // он помещался в эту же точку и одна было невозможно выбрать. Причем в отдельных случаях
            // проявлялась неоднозначность - притягивались к точки вставки или к грипу плюса/минуса
            // Далее идет текущая реализация
            Point3d pt;
            if(HaveSecondArrow())
            {
                // With two arrows, the grip lies on the line joining the heads. The first arrow's
                // grip sits beyond its head, away from the second; the second's sits beyond its
                // head, away from the first. Example: a ScaledArrowLength of 8 puts each grip 2
                // units out.
                Vector3d vLT = Geo.Normalize(FirstArrowHead.GetVectorTo(SecondArrowHead));
                pt = pntHead + vLT * (bFirstArrow ? -1 : 1) * ScaledArrowLength / 4;
            }
            else
            {
                // Without a second arrow, a perpendicular of the arrow is used, flipped so that it
                // never points toward lower world Y. A perpendicular with zero Y keeps its sign.
                Vector3d vLT = Geo.Normalize(pntTail.GetVectorTo(pntHead).GetPerpendicularVector());
                // Ориентация направления напрвления перпендикуляра для создания плюса/минуса зависит
                // от стороны относительно главной ориентации вида, то есть если точка вставки находится
                // снизу, то и плюсик должен быть вверху, и наоборот
                pt = pntHead + vLT * ((pntHead + vLT).Y < pntHead.Y ? -1 : 1) * ScaledArrowLength / 4;
            }
            return pt;
        }
        
        public override void GetGripPoints(GripDataCollection grips, Double curViewUnitSize, Int32 gripSize,
                                        Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            // Refreshes the scale and corrects the tails before any grip position is computed.
            UpdateCurrentScale();

            // Основные.
            grips.Add(new TelrarexGripData { Id = (int)ViewGripType.MovePoint, 
                GripPoint = FirstArrowTail, SkipWhenShared = true });
            // The rotate grip sits on the first head. The next grip is for the first label. When
            // that label lies exactly on the first tail, its grip is moved 2 unscaled units behind
            // the tail, away from the head, so it does not coincide with the move grip there.
            grips.Add(new TelrarexGripData { Id = (int)ViewGripType.RotateView, 
                GripPoint = FirstArrowHead, SkipWhenShared = true });

            // Положение текстов
            grips.Add(new TelrarexGripData { Id = (int)ViewGripType.MoveFirstText,
                GripPoint = FirstTextPosition.IsEqualTo(FirstArrowTail) ? 
                    FirstArrowTail - 2 * Geo.Normalize(FirstArrowHead - FirstArrowTail) : 
                    FirstTextPosition
                , SkipWhenShared = true });

            // Направление взгляда
            Point3d pt = calcInvertPlusMinusGripPointPosition(_1stLineId);
            // With a second arrow, the first plus/minus spot becomes the look-direction grip, and
            // the second arrow's spot becomes a minus grip that removes it. Without one, the same
            // first spot is a plus grip that adds it.
            if (HaveSecondArrow())
            {
                Vector3d vLT = Geo.Normalize(FirstArrowHead - FirstArrowTail);
                grips.Add(new ViewDirectionGripData { Id = (int)ViewGripType.InvertLookDirection, 
                    GripPoint = pt, SkipWhenShared = true, Direction = vLT });

                Point3d pt1 = calcInvertPlusMinusGripPointPosition(_2ndLineId);
                grips.Add(new SectionRemoveVertexGripData { Id = (int)ViewGripType.AddRemovePoint, 
                    GripPoint = pt1, SkipWhenShared = true 
                    , DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus});

                // The second label's grip, with the same 2-unit fallback as the first.
                grips.Add(new TelrarexGripData { Id = (int)ViewGripType.MoveSecondText,
                    GripPoint = SecondTextPosition.IsEqualTo(SecondArrowTail) ?
                        SecondArrowTail - 2 * Geo.Normalize(SecondArrowHead - SecondArrowTail) :
                        SecondTextPosition
                    , SkipWhenShared = true });

                // The move grip for the second arrow lies halfway along it, ScaledArrowLength / 2
                // from its head.
                grips.Add(new TelrarexGripData { Id = (int)ViewGripType.MoveSecondArrow,
                    GripPoint = SecondArrowHead + Geo.Normalize(SecondArrowTail - SecondArrowHead) * ScaledArrowLength / 2
                    , SkipWhenShared = true });
            }
            else
                grips.Add(new TelrarexAddRemoveGripData { Id = (int)ViewGripType.AddRemovePoint, 
                    GripPoint = pt, SkipWhenShared = true
                    , DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Plus});
        }

        /// <summary>
        /// Перемещение выбранных "ручек"
        /// </summary>
        /// <param name="grips">Коллекция выбранных "ручек"</param>
        /// <param name="offset">Величина перемещения</param>
        /// <param name="bitFlags">Битовая маска, идентифицирующая дополнительные параметры
        /// действия (глобальные или для каждого из объектов a.k.a MoveGripPointsFlags)</param>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // Grips this class does not handle are collected here and passed to the base class in
            // one call after the loop.
            GripDataCollection remList = new GripDataCollection();

            // Every grip is cast to TelrarexGripData; ids not handled here are passed to the base
            // class.
            foreach (TelrarexGripData grip in grips)
            {
                switch ((ViewGripType)grip.Id)
                {
                    case ViewGripType.MovePoint:
                        // HaveSecondArrow depends on how the arrows lie relative to each other, so
                        // it is read before the first arrow moves. Both arrows then move by the
                        // same offset. If there is no second arrow, it is collapsed onto the moved
                        // first one.
                        Boolean bSA = HaveSecondArrow();
                        MoveArrow(_1stLineId, offset);
                        if (bSA) MoveArrow(_2ndLineId, offset);
                        else RemoveSecondArrow();
                        UpdateLeaderPoints();
                        SaveXProp();
                        break;
                    case ViewGripType.MoveSecondArrow:
                        // The offset is turned into a point so that MoveSecondArrow applies its
                        // component across the second arrow.
                        MoveSecondArrow(Point3d.Origin + offset);
                        SaveXProp();
                        break;
                    case ViewGripType.RotateView:
                        #region RotateView
                        // The new first tail is placed at head plus offset and then corrected to
                        // arrow length, so the offset sets the arrow's new direction. A zero
                        // offset, or one that lands on the old tail, is ignored.
                        if (offset.Length != 0 &&
                           FirstArrowHead + offset != FirstArrowTail
                           )
                        {
                            // Taken before the first arrow changes. The Z sign of this cross
                            // product records on which side of the arrows the second arrow lay,
                            // and oldVec keeps the tail-to-tail distance that the rebuilt second
                            // arrow reuses.
                            Vector3d vH2T2CrossH1T1 = SecondArrowHead.GetVectorTo(SecondArrowTail).CrossProduct(
                                SecondArrowTail.GetVectorTo(FirstArrowTail));
                            bSA = HaveSecondArrow();
                            Vector3d oldVec = FirstArrowTail.GetVectorTo(SecondArrowTail);

                            FirstArrowTail = FirstArrowHead + offset;

                            // The perpendicular to the new first arrow is stretched to the old
                            // tail-to-tail distance. If that distance was zero, the perpendicular
                            // stays normalized.
                            Vector3d vHvTv = Geo.Normalize(FirstArrowHead.GetVectorTo(FirstArrowTail).GetPerpendicularVector());
                            if (oldVec.Length != 0) vHvTv *= oldVec.Length;

                            if (bSA == true)
                            {
                                Point3d pt1 = FirstArrowHead + vHvTv;
                                Point3d pt2 = FirstArrowTail + vHvTv;
                                Vector3d newVec = pt1.GetVectorTo(pt2);
                                Vector3d vCross = newVec.CrossProduct(pt2.GetVectorTo(FirstArrowTail));
                                // iDir flips the offset when the new cross product's Z has the
                                // opposite sign to the old one, so the second arrow stays on its
                                // previous side. A zero new Z keeps +1.
                                int iDir = (0 != vCross.Z && vH2T2CrossH1T1.Z / vCross.Z < 0) ? -1 : 1;

                                SecondArrowHead = FirstArrowHead + iDir * vHvTv;
                                SecondArrowTail = FirstArrowTail + iDir * vHvTv;
                            }
                            else
                            {
                                // Without a second arrow, it is collapsed onto the turned first
                                // one, so HaveSecondArrow stays false.
                                SecondArrowHead = FirstArrowHead;
                                SecondArrowTail = FirstArrowTail;
                            }
                            UpdateLeaderPoints();

                            SaveXProp();
                            UpdateTextPosition();
                        }
                        #endregion RotateView
                        break;
                    case ViewGripType.AddRemovePoint:
                        #region AddRemovePoint
                        {
                            // In this class, only add/remove grips carry this id, so the cast
                            // holds. The sign decides between adding and removing.
                            TelrarexAddRemoveGripData grp = (TelrarexAddRemoveGripData)grip;
                            if (grp.DisplaySign == TelrarexAddRemoveGripData.DisplaySignType.Plus)
                            {
                                // A missing second arrow is first placed on top of the first, then
                                // slid sideways by the offset. MoveArrow refuses any move that
                                // would leave it on the first arrow.
                                if (!HaveSecondArrow())
                                {
                                    SecondArrowHead = FirstArrowHead;
                                    SecondArrowTail = FirstArrowTail;
                                }
                                MoveSecondArrow(Point3d.Origin + offset);
                            }
                            else
                            {
                                RemoveSecondArrow();
                            }

                            SaveXProp();
                        }
                        #endregion
                        break;
                    case ViewGripType.InvertLookDirection:
                        #region InvertLookDirection
                        // Инвертирует направление взгляда, если точка грипа оказалась по другую сторону от головы первой стрелки.
                        {
                            // The grip offset is applied in reverse from the first head, and the
                            // resulting point is the one tested.
                            Point3d buff = FirstArrowHead - offset;
                            if (NeedChangeLookDirectionForPoint(buff))
                            {
                                InvertLookDirection();
                                // если мы не обновим leader points, то и направление изменено не будет
                                UpdateLeaderPoints();
                                SaveXProp();
                                UpdateTextPosition();
                            }
                        }
                        #endregion
                        break;
                    case ViewGripType.MoveFirstText:
                        // Marking the label manual stops ForceRepositionText from moving it back.
                        // The += reads the model position and writes it back through the
                        // relative-position setter.
                        ManualTextPosition = true;
                        FirstTextPosition += offset;
                        SaveXProp();
                        break;
                    case ViewGripType.MoveSecondText:
                        // Same as for the first label, applied to the second.
                        ManualSecondTextPosition = true;
                        SecondTextPosition += offset;
                        SaveXProp();
                        break;
                    default:
                        remList.Add(grip);
                        break;
                }
            }

            // Остальное на старые хвосты - спасибо за замечательно продуманный механизм юзерграйпов Автокада.
            if (remList.Count != 0)
                base.MoveGripPointsAt(remList, offset, bitFlags);
        }

        #endregion Abstract Implementations

        #region Grip Points enums

        /// <summary>
        /// Grip ids are spaced by hundreds. MoveGripPointsAt casts each grip's Id back to this
        /// enum, and any other id goes to the base class.
        /// </summary>
        private enum ViewGripType
        {
            MovePoint = 100,
            AddRemovePoint = 200,
            InvertLookDirection = 300,
            RotateView = 400,
            MoveFirstText = 500,
            MoveSecondText = 600,
            MoveSecondArrow = 700
        }

        #endregion Grip Points enums

        #region Grip Point classes

        /// <summary>
        /// Clicking the look-direction grip flips the view at once. It opens the entity for write
        /// in the active document and reloads XProperties so the wrapper holds the stored state. It
        /// then inverts, saves, commits and asks for new grip points.
        /// </summary>
        private class ViewDirectionGripData : TelrarexDirectedGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = 
                    Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject dbObj = tr.GetObject(entityId, OpenMode.ForWrite);
                    if (dbObj is Entity)
                    {
                        // Only entities wrapped as a View are changed; for anything else, the
                        // transaction commits without changes.
                        EntityWrapper ew = EntityWrapper.GetWrapper(dbObj as Entity);
                        if (null != ew && ew is View)
                        {
                            View view = ew as View;
                            view.LoadXProp();
                            view.InvertLookDirection();
                            view.SaveXProp();
                        }
                    }
                    tr.Commit();
                }
                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Same flow as the look-direction grip, except that the hot grip removes the second arrow.
        /// </summary>
        private class SectionRemoveVertexGripData : TelrarexAddRemoveGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject dbObj = tr.GetObject(entityId, OpenMode.ForWrite);
                    if (dbObj is Entity)
                    {
                        // As above, only an entity wrapped as a View is loaded, changed and saved.
                        EntityWrapper ew = EntityWrapper.GetWrapper(dbObj as Entity);
                        if (null != ew && ew is View)
                        {
                            View view = ew as View;
                            view.LoadXProp();
                            view.RemoveSecondArrow();
                            view.SaveXProp();
                        }
                    }
                    tr.Commit();
                }
                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        #endregion Grip Point classes

        #region Selection snapping

        /// <summary>
        /// Cross points calculation
        /// </summary>
        /// <param name="snapMode"></param>
        /// <param name="gsSelectionMark"></param>
        /// <param name="pickPoint"></param>
        /// <param name="lastPoint"></param>
        /// <param name="viewTransform"></param>
        /// <param name="snapPoints"></param>
        /// <param name="geometryIds"></param>
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, 
            Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, 
            IntegerCollection geometryIds)
        {
            // Adds the arrow heads to the snap points the base class provides. The second head is
            // added only while a distinct second arrow exists.
            base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, 
                snapPoints, geometryIds);

            snapPoints.Add(FirstArrowHead);
            if (HaveSecondArrow())
                snapPoints.Add(SecondArrowHead);
        }
        #endregion Selection snapping
    }
}
