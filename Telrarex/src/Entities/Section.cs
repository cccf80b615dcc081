/*
 * Wraps an AutoCAD polyline as a section line: the polyline's vertices define the cut path, and
 * the wrapper draws wide strokes at its ends and interior vertices, one arrow at each end and two
 * text labels, or a plain copy of the polyline when the stroked shape cannot be built. Persistent
 * values live in fields exposed through XProperty-attributed properties. The setters of Direction,
 * Prefix, SheetNumber and, after a real change, Number call AutoPositionText, which recomputes
 * label offsets unless the object is loading or a label was pinned by the user. Label positions
 * are stored relative to coordinate systems built on each arrow, so they follow the arrows when
 * vertices move or Direction flips. Grips move vertices and labels, insert and delete vertices and
 * flip the look direction, and write changes back through SaveXProp; drawing and explode share the
 * same segment, arrow and text builders.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Styles;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace Telrarex.Entities
{
    /// <summary>
    /// Разрез
    /// </summary>
    public class Section : ExactWrapper<Autodesk.AutoCAD.DatabaseServices.Polyline>, ISection, IMoniker, ITextualLeader, ISectionViewBase
    {
        #region Данные

        /// <summary>
        /// Минимальный размер смещения вершины, при котором она может встать на свое место
        /// </summary>
        private const double MinDistance = 5;

        /// <summary>
        /// Направление просмотра
        /// </summary>
        private SectionLookDirection _lookDirection;

        /// <summary>
        /// Префикс разреза
        /// </summary>
        private String _prefix = String.Empty;

        /// <summary>
        /// Номер разреза
        /// </summary>
        private String _number = String.Empty;

        /// <summary>
        /// Номер листа
        /// </summary>
        private String _sheetNumber = String.Empty;

        /// <summary>
        /// Задан ли текст стиль явно
        /// </summary>
        private ObjectId _textStyleId = ObjectId.Null;

        /// <summary>
        /// Позиция основного текста в процентах для правильного внедрения в другие блоки
        /// </summary>
        private Point3d _textRelativePos = new Point3d(0, 2.5, 0);

        /// <summary>
        /// Позиция второго текста в процентах для правильного внедрения в другие блоки
        /// </summary>
        private Point3d _secondTextRelativePos = new Point3d(0, 4.5, 0);

        /// <summary>
        /// Наименование текстстиля
        /// </summary>
        private String _textStyleName = String.Empty;

        /// <summary>
        /// Высота текста
        /// </summary>
        private double _textHeight = 3.5;

        /// <summary>
        /// Высота второго текста
        /// </summary>
        private double _textHeightSmall;

        /// <summary>
        /// Фоновая маска
        /// </summary>
        private bool _maskBackground = true;

        /// <summary>
        /// Тип выравнивания текста
        /// </summary>
        private TextAlignmentType _textAlignmentType;

        /// <summary>
        /// задана ли основная позиция пользователем
        /// </summary>
        private bool _manualTextPosition;

        /// <summary>
        /// задана ли позиция второго текста пользователем
        /// </summary>
        private bool _manualSecondTextPosition;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Wraps an existing entity; every field starts from its initializer above, and the base
        /// class receives the entity unchanged.
        /// </summary>
        public Section(Entity acadEnt)
            : base(acadEnt)
        {
            
        }

        /// <summary>
        /// Same as the single-argument constructor, but also passes the overrule through to the
        /// base wrapper.
        /// </summary>
        public Section(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        {
            
        }

        #endregion

        #region XProperties

        /// <summary>
        /// Направление взгляда у разреза (влево или вправо)
        /// </summary>
        [XProperty(1070, SectionLookDirection.LeftToRight)]
        public SectionLookDirection Direction
        {
            get
            {
                // Like the other persisted properties, this one calls OnProperty before reading
                // its backing field.
                OnProperty();
                return _lookDirection; 
            }
            set
            {
                OnProperty();
                _lookDirection = value;
                // Both label coordinate systems flip their Y axis with Direction, so the labels
                // have to be laid out again after the side changes.
                AutoPositionText();
            }
        }

        /// <summary>
        /// Префикс разреза
        /// </summary>
        [XProperty(1000, "A")]
        public String Prefix
        {
            get
            {
                OnProperty();
                return _prefix;
            }
            set
            {
                OnProperty();
                _prefix = value;
                // The prefix is part of the main label, so its width changes and the label is laid
                // out again.
                AutoPositionText();
            }
        }

        /// <summary>
        /// Номер разреза
        /// </summary>
        [XProperty(1000)]
        public String Number
        {
            get
            {
                OnProperty();
                return _number;
            }
            set
            {
                OnProperty();

                // Disallowed characters are stripped first. If nothing is left, or the result
                // equals the current number, the call returns early: no designation update and no
                // repositioning. For example, a value made only of disallowed characters leaves
                // the old number in place.
                string newNumber = DesignationManager.ExcludeDisallowedChars(value);
                if (newNumber.Equals(string.Empty) || newNumber.Equals(_number))
                {
                    return;
                }

                _number = newNumber;

                // While XProperties are being loaded, only the field is set.
                if (!IsLoading)
                {
                    // A handle value of zero means the entity has no database handle yet, so a
                    // section that has not been added to a drawing gets its number without
                    // updating the other designations or moving text.
                    bool isAlreadyAppended = BaseEntity.ObjectId.Handle.Value != 0;
                    if (isAlreadyAppended)
                    {                    
                        //обновить все обозначения
                        DesignationManager.ViewSectionDesignations.UpdateDesignationsBegining(_number);

                        AutoPositionText();
                    }
                }
            }
        }

        /// <summary>
        /// Номер листа на котором расположен разрез
        /// </summary>
        [XProperty(1000, "1")]
        public String SheetNumber
        {
            get
            {
                OnProperty();
                return _sheetNumber; 
            }
            set
            {
                OnProperty();

                // Stored as given, including empty; TextHelper leaves out the parenthesised sheet
                // part when it is empty.
                _sheetNumber = value;
                AutoPositionText();
            }
        }

        /// <summary>
        /// Стиль надписи
        /// </summary>
        public ObjectId TextStyleId
        {
            get
            {
                OnProperty();
                // The id is resolved lazily from TextStyleName, which itself falls back to the
                // style's text style name when the field is empty.
                if (_textStyleId.IsNull)
                {
                    // По умолчанию
                    MLeaderWrapper.SetTextStyleName(TextStyleName, ref _textStyleId, _acadEnt);
                }
                return _textStyleId;
            }
            set
            {
                OnProperty();

                // TextStyleId has no XProperty attribute, so the style is persisted through the
                // derived name (TextStyleName, code 1000); SaveXProp writes it right away.
                _textStyleId = value;
                _textStyleName = MLeaderWrapper.GetTextStyleName(_textStyleId);
                SaveXProp();                
            }
        }

        /// <summary>
        /// Координатная система для расчета положения надписи
        /// </summary>
        private CoordinateSystem3d TextCS
        {
            get
            {
                // Вданном случае Y - перпендикулярен разрезу и должен смотреть в сторону взгляда, Z - вверх
                // X - направлен туда, куда смотрит полка разреза
                double multiplier = Direction == SectionLookDirection.LeftToRight ? -1 : 1;
                Point3d origin = UpperArrowTailPoint;
                Vector3d xVec = Geo.Normalize(UpperArrowHeadPoint - UpperArrowTailPoint);
                Vector3d normal = Geo.Normalize(BaseEntity.Normal);
                Vector3d yVec = multiplier * xVec.CrossProduct(normal);
                return new CoordinateSystem3d(origin, xVec, yVec);
            }
        }

        /// <summary>
        /// Абсолютная позиция надписи
        /// </summary>
        public Point3d TextPosition
        {
            get
            {
                CoordinateSystem3d cs = TextCS;
                // The stored relative X and Y are used as coordinates along the TextCS axes, and Z
                // is ignored. With origin (10,0,0), Y axis (0,1,0) and relative (0,2.5), the
                // result is (10,2.5,0).
                return cs.Origin + (TextRelativePosition.X * cs.Xaxis + TextRelativePosition.Y * cs.Yaxis);
            }
            set
            {
                // Applies the matrix from Geo.AlignCS so the stored value is expressed relative to
                // TextCS, the reverse of the getter. Because of this, a dragged label keeps its
                // place relative to the arrow when the section moves later.
                Matrix3d mt = Geo.AlignCS(TextCS, Geo.WCS);
                TextRelativePosition = mt * value; 
            }
        }

        /// <summary>
        /// Same construction as TextCS, but anchored on the bottom arrow and with the opposite
        /// multiplier, so the second label's Y axis points the other way for the same Direction.
        /// </summary>
        private CoordinateSystem3d SecondTextCS
        {
            get
            {
                // Вданном случае Y - перпендикулярен разрезу и должен смотреть в сторону противонаправленную взгляду, Z - вверх
                // X - направлен туда, куда смотрит полка разреза
                double multiplier = Direction == SectionLookDirection.LeftToRight ? 1 : -1;
                Point3d origin = BottomArrowTailPoint;
                Vector3d xVec = Geo.Normalize(BottomArrowHeadPoint - BottomArrowTailPoint);
                Vector3d normal = Geo.Normalize(BaseEntity.Normal);
                Vector3d yVec = multiplier * xVec.CrossProduct(normal);
                return new CoordinateSystem3d(origin, xVec, yVec);
            }
        }

        /// <summary>
        /// Абсолютная позиция второй надписи
        /// </summary>
        public Point3d SecondTextPosition
        {
            get
            {
                CoordinateSystem3d cs = SecondTextCS;
                // Same mapping as TextPosition, using SecondTextCS and SecondTextRelativePosition.
                return cs.Origin + (SecondTextRelativePosition.X * cs.Xaxis + SecondTextRelativePosition.Y * cs.Yaxis);
            }
            set
            {
                // Reverse of the getter, as in the TextPosition setter.
                Matrix3d mt = Geo.AlignCS(SecondTextCS, Geo.WCS);
                SecondTextRelativePosition = mt * value;
            }
        }

        /// <summary>
        /// Закреплена ли позиция текста пользователем
        /// </summary>
        [XProperty(1071, false)]
        public bool ManualTextPosition
        {
            get
            {
                OnProperty();
                // Set to true when the main text grip is dragged; while it is true,
                // ForceRepositionText keeps the stored relative position of the main label.
                return _manualTextPosition; 
            }
            set
            {
                OnProperty();
                _manualTextPosition = value;
            }
        }

        /// <summary>
        /// Закреплена ли позиция текста пользователем
        /// </summary>
        [XProperty(1071, false)]
        public bool ManualSecondTextPosition
        {
            get
            {
                OnProperty();
                // Plays the same role for the second label, which is pinned by dragging its own
                // text grip.
                return _manualSecondTextPosition; 
            }
            set
            {
                OnProperty();
                _manualSecondTextPosition = value;
            }
        }

        /// <summary>
        /// Изменить позиции текстов без ограничений
        /// </summary>
        private void AutoPositionText()
        {
            // Returns without change while IsLoading or SetToDefaultContext is set, so property
            // setters called in those states only store their values.
            if(IsLoading || SetToDefaultContext)
                return;
            ForceRepositionText();
        }

        /// <summary>
        /// Public entry point that ignores those flags; with no vertices it does nothing, and it
        /// does not even save.
        /// </summary>
        public void ForceRepositionText()
        {
            if (BaseEntity.NumberOfVertices > 0)
            {
                if (!ManualTextPosition)
                {
                    // The relative position is zeroed first because TextHelper builds the text at
                    // TextPosition, which is derived from it. This way the bounding box is
                    // measured with the label at the TextCS origin, and the offset returned next
                    // is absolute within TextCS.
                    TextRelativePosition = new Point3d(0, 0, 0);
                    TextRelativePosition = AutoPositionTextIntl(TextHelper, TextCS);
                }

                if (!ManualSecondTextPosition)
                {
                    // Same reset-then-measure sequence for the second label in its own coordinate
                    // system.
                    SecondTextRelativePosition = new Point3d(0, 0, 0);
                    SecondTextRelativePosition = AutoPositionTextIntl(SecondTextHelper, SecondTextCS);
                }

                // Persists whatever was recomputed; pinned labels keep their stored values.
                SaveXProp();
            }
        }

        /// <summary>
        /// Returns a label offset in the coordinate system textCS. The text block's bounding box is
        /// converted into that system, and the offset keeps the box within
        /// 0..ArrowLength*OverallScale along the arrow and above the arrow's baseline, with the
        /// style offsets as margins. BoundingBox must have at least one corner, since points[0]
        /// seeds the extremes.
        /// </summary>
        private Point3d AutoPositionTextIntl(TextBlockHelper tbh, CoordinateSystem3d textCS)
        {
            // Зададим отступы от этой позиции для более гибкого контроля положения текста
            double xOffset = -SectionStyle.HorizontalTextOffset;
            double yOffset = SectionStyle.VerticalTextOffset;

            //Найдем бокс
            Point3d[] bbCorners = tbh.BoundingBox;
            Point3d[] points = new Point3d[bbCorners.Length];

            // The same matrix as in the TextPosition setter, so the box corners end up in TextCS
            // coordinates.
            Matrix3d trans = Geo.AlignCS(textCS, Geo.WCS);

            for (int i = 0; i < bbCorners.Length; i++)
            {
                points[i] = trans * bbCorners[i];
            }

            // The extremes start from the first corner and are then widened by every corner,
            // giving the box extent along X (the arrow) and Y (across it).
            double minXCoord = points[0].X, maxXCoord = points[0].X;
            double minYCoord = points[0].Y, maxYCoord = points[0].Y;
            for (int i = 0; i < bbCorners.Length; i++)
            {
                points[i] = trans * bbCorners[i];
                if (points[i].X < minXCoord)
                {
                    minXCoord = points[i].X;
                }

                if (points[i].X > maxXCoord)
                {
                    maxXCoord = points[i].X;
                }

                if (points[i].Y < minYCoord)
                {
                    minYCoord = points[i].Y;
                }

                if (points[i].Y > maxYCoord)
                {
                    maxYCoord = points[i].Y;
                }
            }

            // Проверим два случая - прижатия к началу линии выноски, и прижатия к концу полки выноски
            // В обоих случаях досимально проверять, уедет ли текст за край полки в сторону наклонной,
            // нет смысла, двигаться придется всегда

            double xPos = xOffset;
            double yPos = yOffset;

            // вылезет за полку
            if (maxXCoord + xOffset > SectionStyle.ArrowLength * OverallScale)
            {
                // The right edge would pass the arrow end, so the label is shifted back. With
                // ArrowLength 8, scale 1, xOffset -1 and maxX 12: 11 > 8, xPos = -1 - (12 - 8) =
                // -5, and the right edge sits at -5 + 12 = 7.
                xPos = xOffset - (maxXCoord - SectionStyle.ArrowLength * OverallScale);
            }
            //вылезет за наклонную
            else if (minXCoord < 0)
            {
                // The box starts behind the arrow tail, so its left edge is moved to xOffset. With
                // xOffset -1 and minX -3, xPos is 2.
                xPos = xOffset - minXCoord;

                double width = Math.Abs(maxXCoord - minXCoord);

                // недоехали до полки, но уже вылазим
                if (xPos + maxXCoord > SectionStyle.ArrowLength * OverallScale)
                {
                    // After that shift the right edge passes the arrow end; the overshoot is
                    // subtracted, so the right edge lands at ArrowLength*OverallScale and a label
                    // wider than the arrow extends back past the tail.
                    double extra = xPos + maxXCoord - SectionStyle.ArrowLength * OverallScale;

                    if (SectionStyle.ArrowLength * OverallScale - width >= 0)
                    {
                        xPos -= extra;
                    }
                    else
                    {
                        xPos -= extra;
                    }
                }
            }

            if (minYCoord < 0)
            {
                // Lifts a box that dips below the arrow line so its bottom sits at yOffset. With
                // yOffset 1 and minY -2, yPos is 3.
                yPos = yOffset - minYCoord;
            }

            return new Point3d(xPos, yPos, 0);
        }

        /// <summary>
        /// Позиция текста относительно выноски. изменяется только штатными операциями перемещения
        /// </summary>
        [XProperty(1010)]
        private Point3d TextRelativePosition
        {
            // Private but persisted under code 1010. Its initial value (0,2.5,0) is used until a
            // load or an auto layout replaces it.
            get
            {
                OnProperty();
                return _textRelativePos; 
            }
            set
            {
                OnProperty();
                _textRelativePos = value; 
            }
        }

        [XProperty(1010)]
        private Point3d SecondTextRelativePosition
        {
            // The second label's offset, also persisted under code 1010; unlike its neighbours,
            // these accessors do not call OnProperty.
            get
            {
                return _secondTextRelativePos; 
            }
            set
            {
                _secondTextRelativePos = value; 
            }
        }

        #endregion

        #region Доступ и вычисляемые свойства

        private SectionStyle SectionStyle
        {
            // A direct cast, so a Style of another type throws InvalidCastException; a null Style
            // stays null and fails later at the first member access.
            get { return (SectionStyle)Style; }
        }

        /// <summary>
        /// Имя разреза для нанесения
        /// </summary>
        private string SectionName
        {
            get
            {
                // For Prefix "A", Number "3" and SheetNumber "2" this gives "A3(2)". It is only
                // the initial text in GetTextBlockHelper, because both label helpers overwrite
                // Text.
                return string.Format("{0}{1}({2})", Prefix, Number, SheetNumber);
            }
        }

        /// <summary>
        /// Длинна полки
        /// </summary>
        private double SegmentLength
        {
            // End stroke length in drawing units. SectionLineLength 8, OverallScale 2 and
            // PlaneScale 1 give 16.
            get { return SectionStyle.SectionLineLength * OverallScale * PlaneScale; }
        }

        /// <summary>
        /// Длинна средних сегментов
        /// </summary>
        private double MidSegmentLength
        {
            // Length of each half of the strokes drawn at interior vertices, scaled the same way
            // as SegmentLength.
            get { return SectionStyle.SectionMidLineLength * OverallScale * PlaneScale; }
        }

        /// <summary>
        /// Вехний сегмент разреза
        /// </summary>
        public LineSegment3d TopSegment
        {
            get
            {
                // With no vertices a default segment is returned, so the arrow and text code has
                // something to work with.
                if (BaseEntity.NumberOfVertices == 0)
                    return new LineSegment3d();
                LineSegment3d ls = BaseEntity.GetLineSegmentAt(0);
                // A zero-length first polyline segment collapses the stroke to a point, which also
                // keeps the next line from dividing by zero.
                if (ls.Length <= double.Epsilon)
                {
                    return new LineSegment3d(ls.StartPoint, ls.StartPoint);
                }

                // The far end comes from BaryComb on the first polyline segment, at minus
                // SegmentLength over that segment's length; the stroke always ends at vertex 0.
                Point3d startPoint = ls.BaryComb(-(SegmentLength / ls.Length));
                Point3d endPoint = ls.StartPoint;

                return new LineSegment3d(startPoint, endPoint);
            }
        }

        /// <summary>
        /// Нижний сегмент разреза
        /// </summary>
        public LineSegment3d BottomSegment
        {
            get
            {
                // Fewer than two vertices means there is no last segment, so a default segment is
                // returned.
                if (BaseEntity.NumberOfVertices < 2)
                    return new LineSegment3d();
                // For an open polyline, index NumberOfVertices - 2 is its last segment.
                LineSegment3d ls = BaseEntity.GetLineSegmentAt(BaseEntity.NumberOfVertices - 2);
                if (ls.Length <= double.Epsilon)
                {
                    return new LineSegment3d(ls.StartPoint, ls.StartPoint);
                }

                Point3d startPoint = BaseEntity.GetPoint3dAt(BaseEntity.NumberOfVertices - 1);
                // The stroke starts at the last vertex and runs to the point BaryComb gives at 1 +
                // SegmentLength over the segment length, the counterpart of TopSegment's negative
                // ratio.
                Point3d endPoint = ls.BaryComb(1 + SegmentLength / ls.Length);

                return new LineSegment3d(startPoint, endPoint);
            }
        }

        /// <summary>
        /// Координаты верхнего конца стрелки
        /// </summary>
        private Point3d UpperArrowHeadPoint
        {
            get
            {
                if (BaseEntity.NumberOfVertices < 2)
                    return Point3d.Origin;
                // The ratio uses unscaled style values, so the head sits at the same fraction of
                // the stroke at any scale: ArrowPosition 6 with SectionLineLength 8 gives 0.75.
                // SectionLineLength must be nonzero.
                double ls = SectionStyle.ArrowPosition / SectionStyle.SectionLineLength;
                return TopSegment.BaryComb(ls);
            }
        }

        /// <summary>
        /// Координаты нижнего конца стрелки
        /// </summary>
        private Point3d UpperArrowTailPoint
        {
            get
            {
                Point3d point = BaseEntity.GetPoint3dAt(0);
                Point3d arrowHead = UpperArrowHeadPoint;
                // When the head coincides with vertex 0 (for example when TopSegment collapsed to
                // that point), the tail equals the head and the arrow has zero length.
                if ((arrowHead - point).Length <= double.Epsilon)
                    return arrowHead;

                return GetArrowTail(TopSegment, arrowHead);
            }
        }

        /// <summary>
        /// Координаты верхнего конца нижней стрелки
        /// </summary>
        private Point3d BottomArrowHeadPoint
        {
            get
            {
                if (BaseEntity.NumberOfVertices < 2)
                    return Point3d.Origin;
                // Uses 1 minus the same ratio (0.25 in the example above) because BottomSegment
                // runs from its vertex outward while TopSegment runs toward its vertex, so both
                // heads sit at matching distances from their polyline ends.
                double ls = 1 - SectionStyle.ArrowPosition / SectionStyle.SectionLineLength;
                return BottomSegment.BaryComb(ls);
            }
        }

        /// <summary>
        /// Координаты нижнего конца нижней стрелки
        /// </summary>
        private Point3d BottomArrowTailPoint
        {
            get
            {
                Point3d point = BaseEntity.GetPoint3dAt(BaseEntity.NumberOfVertices - 1);
                Point3d arrowHead = BottomArrowHeadPoint;
                // Same zero-length fallback as the upper arrow, checked against the last vertex.
                if ((arrowHead - point).Length <= double.Epsilon)
                    return arrowHead;

                return GetArrowTail(BottomSegment, arrowHead);
            }
        }

        #endregion

        #region Переопределяемые методы
        public override String EntityName
        {
            // Display name taken from the assembly's resources.
            get { return Properties.Resources.Section; }
        }

        /// <summary>
        /// Имя текстового стиля, которым отображается розрез
        /// </summary>
        [XProperty(1000)]
        public String TextStyleName
        {
            get
            {
                OnProperty();
                // An empty name falls back to the style's text style name, and the value is cached
                // in the field, so later style changes no longer affect it.
                if(string.IsNullOrEmpty(_textStyleName))
                    _textStyleName = SectionStyle.TextStyleName; 
                return _textStyleName; 
            }
            set
            {
                OnProperty();
                _textStyleName = value;
                // Keeps the style id in step with the new name.
                MLeaderWrapper.SetTextStyleName(value, ref _textStyleId, _acadEnt);
            }
        }

        /// <summary>
        /// Тип выравнивания текста
        /// </summary>
        public TextAlignmentType TextAlignment
        {
            get
            {
                OnProperty();
                // Unlike the neighbouring values, this has no XProperty attribute.
                return _textAlignmentType; 
            }
            set
            {
                OnProperty();
                _textAlignmentType = value;
            }
        }

        /// <summary>
        /// Высота текста
        /// </summary>
        [XProperty(1040, 3.5)]
        public double TextHeight
        {
            get
            {
                OnProperty();
                return _textHeight; 
            }
            set
            {
                OnProperty();

                // Zero, negative values and anything up to double.Epsilon throw with
                // NegativeValueNotAllowed. A valid value is stored without laying out the labels
                // again.
                if (value <= double.Epsilon)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NegativeValueNotAllowed);

                _textHeight = value;

            }
        }

        /// <summary>
        /// Высота второго текста
        /// </summary>
        [XProperty(1040, 2.5)]
        public double TextHeightSmall
        {
            get
            {
                // The field starts at 0 while the XProperty default is 2.5, so the default only
                // applies through XProperty handling.
                OnProperty();
                return _textHeightSmall; 
            }
            set
            {
                OnProperty();

                // Same lower bound and error as TextHeight.
                if (value <= double.Epsilon)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NegativeValueNotAllowed);

                _textHeightSmall = value;

            }
        }

        /// <summary>
        /// Создавать ли фоновую маску
        /// </summary>
        [XProperty(1071, true)]
        public bool MaskBackground
        {
            get
            {
                OnProperty();
                return _maskBackground; 
            }
            set
            {
                OnProperty();
                _maskBackground = value;
            }
        }


        /// <summary>
        /// Plain auto-properties with no XProperty attribute; ContentsRotation (0 unless set) is
        /// used as the rotation of both labels.
        /// </summary>
        public double ContentsRotation { get; set; }
        public Point3d ContentsPosition { get; set; }

        public override Guid GetClassID()
        {
            // The class id comes from the shared Guid list, not from this type.
            return new Guid(Common.List_of_Guids.SectionGuid);
        }

        /// <summary>
        /// Grips produced, in order: for each vertex a move grip, a plus grip on the segment after
        /// it (except for the last vertex) and a minus grip for interior vertices; then the two
        /// text grips and the two direction grips. Their Id values route drags in MoveGripPointsAt.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            //Грипы для вершин долны быть проихнициализированы
            for (int i = 0; i < BaseEntity.NumberOfVertices; i++)
            {
                Point3d curPoint = BaseEntity.GetPoint3dAt(i);

                //Грип для точки
                grips.Add(new SectionVertexGripData
                {
                    Id = (int)SectionGripType.MovePoint,
                    GripPoint = curPoint,
                    SkipWhenShared = true,
                    VertexIndex = i
                });

                if (i != BaseEntity.NumberOfVertices - 1)
                {
                    Point3d nextPoint = BaseEntity.GetPoint3dAt(i + 1);
                    Point3d p1 = curPoint;
                    Point3d p2 = nextPoint;
                    // On the first segment of a polyline with more than two vertices, the plus
                    // grip's end is pulled back by the unscaled-by-plane mid length. For vertices
                    // (0,0),(20,0),(20,20) with SectionMidLineLength 4 and scale 1, p2 becomes
                    // (16,0) and the grip sits at (8,0) instead of (10,0).
                    if (i == 0 && BaseEntity.NumberOfVertices > 2)
                    {
                        // Смещаем точку, так как на нее обязательно встанет плюс для вставки вершины
                        p2 = nextPoint - Geo.Normalize(nextPoint - curPoint) * SectionStyle.SectionMidLineLength * OverallScale;
                    }
                    else if (i == BaseEntity.NumberOfVertices - 2 && BaseEntity.NumberOfVertices > 2)
                    {
                        // Mirror of the previous case for the last segment: the near end is pushed
                        // forward from the segment start.
                        p1 = curPoint + Geo.Normalize(nextPoint - curPoint) * SectionStyle.SectionMidLineLength * OverallScale;
                    }
                    // Примерно посерединке между точек
                    Point3d middlePoint = p1 + 0.5 * (p2 - p1);
                    grips.Add(new SectionAddRemoveGripData
                    {
                        Id = (int)SectionGripType.AddVertex,
                        GripPoint = middlePoint,
                        SkipWhenShared = true,
                        DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Plus,
                        VertexIndex = i
                    });
                }

                if (i != 0 && i != BaseEntity.NumberOfVertices - 1)
                {
                    // The two neighbour directions are summed into the bisector, and the minus
                    // grip is placed 4 line widths on the opposite side, away from the corner. For
                    // vertex (20,0) with neighbours (0,0) and (20,20), the sum is (-20,20), so the
                    // grip moves toward (+x,-y).
                    Vector3d d1 = BaseEntity.GetPoint3dAt(i - 1) - curPoint;
                    Vector3d d2 = BaseEntity.GetPoint3dAt(i + 1) - curPoint;
                    Vector3d direction = Geo.Normalize(d1 + d2);

                    grips.Add(new SectionRemoveVertexGripData()
                    {
                        Id = (int) SectionGripType.RemoveVertex,
                        GripPoint = curPoint - direction*4*ScaledWidth,
                        SkipWhenShared = true,
                        DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus,
                        VertexIndex = i
                    });
                }
            }

            // Both text grips share the MoveText id; TextGripType tells them apart when they are
            // dragged.
            grips.Add(new SectionTextGripData
            {
                Id = (int)SectionGripType.MoveText,
                GripPoint = TextPosition,
                SkipWhenShared = true,
                TextGripType = SectionTextGripType.MajorText
            });

            grips.Add(new SectionTextGripData
            {
                Id = (int)SectionGripType.MoveText,
                GripPoint = SecondTextPosition,
                SkipWhenShared = true,
                TextGripType = SectionTextGripType.SecondText
            });

            // Грипы для разворота сторон

            double gripOffset = SectionStyle.ArrowHeadSize / 2;
            double lookMult = Direction == SectionLookDirection.LeftToRight ? 1 : -1;

            Vector3d upDir = Geo.Normalize(UpperArrowHeadPoint - UpperArrowTailPoint);
            Vector3d upYDir = Geo.Normalize(upDir.CrossProduct(BaseEntity.Normal));
            // The grip sits past the upper arrow head along the arrow and is shifted sideways by
            // lookMult, so it lands on the look side. The bottom grip uses the opposite sign
            // because its Y axis is built from the bottom arrow.
            Point3d upGripPoint = UpperArrowHeadPoint + gripOffset * upDir - lookMult * gripOffset * upYDir;
            grips.Add(new SectionDirectionGripData
            {
                Id = (int)SectionGripType.ChangeDirection,
                GripPoint = upGripPoint,
                SkipWhenShared = true,
                Direction = upDir
            });

            Vector3d bottomDir = Geo.Normalize(BottomArrowHeadPoint - BottomArrowTailPoint);
            Vector3d bottomYDir = Geo.Normalize(bottomDir.CrossProduct(BaseEntity.Normal));
            Point3d bottomGripPoint = BottomArrowHeadPoint + gripOffset * bottomDir + lookMult * gripOffset * bottomYDir;

            grips.Add(new SectionDirectionGripData
            {
                Id = (int)SectionGripType.ChangeDirection,
                GripPoint = bottomGripPoint,
                SkipWhenShared = true,
                Direction = bottomDir
            });
        }

        /// <summary>
        /// Values are stored in grip Id and switched on in MoveGripPointsAt. RemoveVertex and
        /// ChangeDirection reach the default branch there and act through OnHotGrip instead.
        /// </summary>
        private enum SectionGripType { MovePoint = 100, MoveText = 200, AddVertex = 300, RemoveVertex = 301, ChangeDirection = 400 }

        private enum SectionTextGripType { MajorText = 1, SecondText = 2 }

        private class SectionVertexGripData : TelrarexGripData
        {
            /// <summary>
            /// Index of the polyline vertex this grip moves.
            /// </summary>
            public int VertexIndex { get; set; }
        }

        private class SectionAddRemoveGripData : TelrarexAddRemoveGripData
        {
            /// <summary>
            /// For a plus grip, the new vertex is inserted after this index; for the derived minus
            /// grip, it is the vertex to delete.
            /// </summary>
            public int VertexIndex { get; set; }
        }

        private class SectionTextGripData : TelrarexGripData
        {
            /// <summary>
            /// Distinguishes the main label grip from the second label grip, since both share one
            /// Id.
            /// </summary>
            public SectionTextGripType TextGripType { get; set; }
        }

        private class SectionDirectionGripData : TelrarexDirectedGripData
        {
            /// <summary>
            /// Clicking the grip opens the entity for write in a new transaction of the active
            /// document's database, reloads its XProperties, flips Direction and saves before
            /// committing. Returning GetNewGripPoints makes the editor request grips again, so the
            /// direction grips move to the new side.
            /// </summary>
            public override ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject ent = tr.GetObject(entityId, OpenMode.ForWrite);
                    EntityWrapper ew = EntityWrapper.GetWrapper((Entity)ent);
                    if (ew != null && ew is Section)
                    {
                        Section sec = (Section)ew;
                        // The wrapper is fetched again from the opened entity, so its state is
                        // reloaded before the change.
                        sec.LoadXProp();
                        sec.InvertLookDirection();
                        sec.SaveXProp();
                    }

                    tr.Commit();
                }

                return ReturnValue.GetNewGripPoints;
            }
        }

        private class SectionRemoveVertexGripData : SectionAddRemoveGripData
        {
            public override ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject ent = tr.GetObject(entityId, OpenMode.ForWrite);
                    EntityWrapper ew = EntityWrapper.GetWrapper((Entity) ent);
                    if (ew != null && ew is Section)
                    {
                        Section sec = (Section) ew;

                        // Only interior vertices are removed; endpoints and indices that no longer
                        // fit the vertex count are left alone.
                        if (VertexIndex > 0 && VertexIndex <  (sec.BaseEntity.NumberOfVertices - 1))
                        {
                            sec.BaseEntity.RemoveVertexAt(VertexIndex);
                            // The label layout and saved state follow the new vertex list.
                            sec.AutoPositionText();
                            sec.SaveXProp();
                        }
                    }

                    tr.Commit();
                }

                return ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Перемещает грип на указанное смещение
        /// </summary>
        /// <param name="grips"></param>
        /// <param name="offset"></param>
        /// <param name="bitFlags"></param>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // Отфильтруем особые грипы
            GripDataCollection others = new GripDataCollection();

            // Every grip in the collection must be a TelrarexGripData, or the foreach cast throws.
            foreach (TelrarexGripData grip in grips)
            {
                // Grip Id maps to SectionGripType; vertex and text grips are then downcast to
                // their own data types to read their extra fields.
                SectionGripType gripType = (SectionGripType)grip.Id;
                switch (gripType)
                {
                    // Смещение точки 
                    case SectionGripType.MovePoint:

                        SectionVertexGripData svgd = (SectionVertexGripData)grip;

                        Point3d curPosition3d = BaseEntity.GetPoint3dAt(svgd.VertexIndex);
                        // The dragged position is first adjusted by OptimalVertexPosition to keep
                        // distances from neighbours, then converted into the polyline's 2d plane
                        // coordinates.
                        Point3d newPosition3d = OptimalVertexPosition(svgd.VertexIndex, curPosition3d + offset);

                        Point2d newPosition2d = PolylineHelper.Convert3dPoint(BaseEntity, newPosition3d);

                        BaseEntity.SetPointAt(svgd.VertexIndex, newPosition2d);

                        // Each moved vertex triggers its own layout and save, so a multi-grip drag
                        // repeats this per grip.
                        AutoPositionText();
                        SaveXProp();
                        break;
                    case SectionGripType.MoveText:
                        SectionTextGripData std = (SectionTextGripData)grip;

                        if (std.TextGripType == SectionTextGripType.MajorText)
                        {
                            // The pin flag is set before the move, so later automatic layouts
                            // leave this label alone. The += reads the absolute position, adds the
                            // drag and stores it back as a relative offset.
                            ManualTextPosition = true;
                            TextPosition += offset;
                        }
                        else if (std.TextGripType == SectionTextGripType.SecondText)
                        {
                            ManualSecondTextPosition = true;
                            SecondTextPosition += offset;
                        }


                        SaveXProp();

                        break;

                    // Стандартное перемещение не обработано только для этого грипа
                    // Отдельно перемещать его не нужно;
                    case SectionGripType.AddVertex:
                        // Dragging a plus grip inserts a vertex at its new location instead of
                        // moving existing geometry.
                        ProcessAddVertex((SectionAddRemoveGripData)grip, offset);
                        break;
                    default:
                        others.Add(grip);
                        break;
                }
            }

            // Other grips, including the minus and direction grips, are handed to the base
            // implementation.
            if (others.Count != 0)
                base.MoveGripPointsAt(others, offset, bitFlags);
        }

        /// <summary>
        /// В зависимости от позиции вершины на которую перетаскивается грип перемещает его ближе, или дальше
        /// Исключая возможность положения вершин далеко друг от друга, либо на одной линии
        /// </summary>
        /// <param name="vertexIndex"></param>
        /// <param name="vertexPosition"></param>
        private Point3d OptimalVertexPosition(int vertexIndex, Point3d vertexPosition)
        {
            //найдем соседние вершины
            Point3d? nextPoint = null;
            // Neighbours are nullable so endpoints, which have only one, can be told apart from
            // interior vertices.
            Point3d? prevPoint = null;

            if (vertexIndex < BaseEntity.NumberOfVertices - 1)
                nextPoint = BaseEntity.GetPoint3dAt(vertexIndex + 1);
            if (vertexIndex > 0)
                prevPoint = BaseEntity.GetPoint3dAt(vertexIndex - 1);

            if (nextPoint != null && prevPoint != null)
            {
                // Проверка двумя способами - подвинуть вершину назад, или наоборот
                double? nextDist = Math.Abs((nextPoint.Value - vertexPosition).Length);
                double? prevDist = Math.Abs((prevPoint.Value - vertexPosition).Length);

                // Примерно так распологаются вершины 2, 3 и 4 в массиве
                // обработка для них будет различаться
                // может что то можно конечно сделать с обработкой всех случаев сразу, но вобщем-то запихивание крайних
                // элементов массива в зигзаг уже достаточное ограничение :)

                // массив содержит 5 точек [0,1,2,3,4]
                double prevMinDist = (vertexIndex == 1) ? MidSegmentLength + MinDistance : 2 * MidSegmentLength + MinDistance;
                // The next-side limit mirrors this: the second-to-last vertex needs 9 and the
                // others 13, with the literal 5 matching MinDistance.
                double nextMinDist = (vertexIndex == (BaseEntity.NumberOfVertices - 2)) ? MidSegmentLength + MinDistance : 2 * MidSegmentLength + 5;

                Point3d nearPoint;

                // Too close only to the previous vertex: the vertex is pushed out along the line
                // from that neighbour to exactly prevMinDist. With prev (0,0), drop (6,0) and
                // limit 9, the result is (9,0).
                if (prevDist < prevMinDist && nextDist >= nextMinDist)
                {
                    nearPoint = prevPoint.Value;
                    return nearPoint + prevMinDist * Geo.Normalize(vertexPosition - nearPoint);
                }

                // The same push, measured from the next vertex, when only that limit is broken.
                if (prevDist >= prevMinDist && nextDist < nextMinDist)
                {
                    nearPoint = nextPoint.Value;
                    return nearPoint + nextMinDist * Geo.Normalize(vertexPosition - nearPoint);
                }

                // When both limits are broken, or neither is, the dragged position is kept as it
                // is.
                if (prevDist < prevMinDist)
                {
                    return vertexPosition;
                }

                return vertexPosition;
            }
            else
            {
                if (nextPoint != null)
                {
                    // For an endpoint, the limit is MinDistance (5) when the polyline has just two
                    // vertices, otherwise MidSegmentLength + MinDistance (9 in the example above).
                    // A first vertex dropped 3 units from vertex 1 is pushed out to 9.
                    double minDist = (2 == BaseEntity.NumberOfVertices) ? MinDistance : MidSegmentLength + MinDistance;
                    double nextDist = Math.Abs((nextPoint.Value - vertexPosition).Length);
                    Point3d nearPoint = nextPoint.Value;

                    if (nextDist < minDist)
                    {
                        return nearPoint + minDist * Geo.Normalize(vertexPosition - nearPoint);
                    }
                    return vertexPosition;
                }
                else
                {
                    if (prevPoint != null)
                    {
                        // Same rule for the last vertex, measured from the previous one.
                        double minDist = (2 == BaseEntity.NumberOfVertices) ? MinDistance : MidSegmentLength + MinDistance;
                        double prevDist = Math.Abs((prevPoint.Value - vertexPosition).Length);
                        Point3d nearPoint = prevPoint.Value;

                        if (prevDist < minDist)
                        {
                            return nearPoint + minDist * Geo.Normalize(vertexPosition - nearPoint);
                        }
                        return vertexPosition;
                    }

                    // A single-vertex polyline has no neighbours, so the position is used
                    // unchanged.
                    return vertexPosition;
                }
            }
        }

        private void ProcessAddVertex(SectionAddRemoveGripData gd, Vector3d offset)
        {
            // A click on the plus grip without dragging adds nothing.
            if (offset.IsZeroLength())
            {
                return;
            }

            Point3d gripLoc = gd.GripPoint + offset;
            Point2d gripLoc2d = PolylineHelper.Convert3dPoint(BaseEntity, gripLoc);
            // Inserting at VertexIndex + 1 places the new vertex between the two vertices the grip
            // sat between, with no bulge and zero widths.
            BaseEntity.AddVertexAt(gd.VertexIndex + 1, gripLoc2d, 0.0, 0.0, 0.0);

            SaveXProp();
        }

        /// <summary>
        /// Picks the endpoint nearer to viewPoint (ties go to the start), builds a plane through it
        /// whose normal is tangent × entity normal, and reports whether viewPoint lies on that
        /// plane's non-positive side, inverted for RightToLeft. Fewer than two vertices give false.
        /// </summary>
        public bool NeedChangeLookDirectionForPoint(Point3d viewPoint)
        {
            bool res = false;
            int count = BaseEntity.NumberOfVertices;
            if(count >= 2)
            {
                Point3d pStart = BaseEntity.GetPoint3dAt(0);
                Point3d pEnd = BaseEntity.GetPoint3dAt(count - 1);

                bool isStart = viewPoint.DistanceTo(pStart) <= viewPoint.DistanceTo(pEnd);
                Point3d p = isStart ? pStart : pEnd;

                Vector3d planeNormal = BaseEntity.GetFirstDerivative(p).CrossProduct(BaseEntity.Normal);
                Plane toViewPlane = new Plane(p, planeNormal);

                // For a polyline starting at (0,0) along +X with normal Z, the plane normal is
                // (0,-1,0); viewPoint (0,5) gives -5, so the result is true for LeftToRight and
                // false for RightToLeft.
                res = toViewPlane.GetSignedDistanceTo(viewPoint) < double.Epsilon;
                if (Direction == SectionLookDirection.RightToLeft)
                    res = !res;
            }

            return res;
        }

        /// <summary>
        /// The empty body adds no snap points and does not call the base implementation.
        /// </summary>
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
        }

        #endregion

        #region Отрисовка

        public override bool WorldDraw(WorldDraw wd)
        {
            // Always reports that drawing is complete, whichever branch DrawSection takes.
            DrawSection(wd);
            return true;
        }

        public override void TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d transform)
        {
            base.TransformBy(transform);

            // A negative determinant means the transform mirrors, so the look side is flipped to
            // match the mirrored geometry, and the result is saved.
            bool isMirror = transform.GetDeterminant() < 0;
            if (isMirror)
            {
                InvertLookDirection();
                SaveXProp();
            }

            if (CurrentCmdHelper.IsCmdCopy())
            {
                // During a copy, the copy gets the next free designation. The Number setter lays
                // the text out again only if the number actually changes and the entity already
                // has a handle, and the automatic layout below is skipped.
                Number = DesignationManager.ViewSectionDesignations.GetNextDesignation(BaseEntity);
                SaveXProp();
                return;
            }

            AutoPositionText();
        }

        /// <summary>
        /// Изменение направления просмотра на противоположное. Возвращает новое
        /// </summary>
        /// <returns></returns>
        public SectionLookDirection InvertLookDirection()
        {
            // The local holds the opposite of the current field value. Assigning it through
            // Direction rather than the field runs the setter's text layout, and that new value is
            // returned.
            SectionLookDirection oldDir = _lookDirection == SectionLookDirection.LeftToRight
                                             ? SectionLookDirection.RightToLeft
                                             : SectionLookDirection.LeftToRight;
            Direction = oldDir;
            return oldDir;
        }

        #endregion

        #region Explode

        public override void Explode(DBObjectCollection entitySet)
        {
            // The explode set gets the same pieces that are drawn, as real entities.
            ExplodeSection(entitySet);
        }

        #endregion

        #region Рассчетные методы

        /// <summary>
        /// Рассчитывает координаты хвоста стрелки
        /// </summary>
        /// <param name="segment">Сегмент, для которого рассчитывается</param>
        /// <param name="arrowPos">Позиция наконечника стрелки</param>
        /// <returns></returns>
        private Point3d GetArrowTail(LineSegment3d segment, Point3d arrowPos)
        {
            Vector3d dir = segment.EndPoint - segment.StartPoint;
            // The tail is offset across the segment, in the polyline plane. For dir (1,0,0),
            // normal (0,0,1) and ArrowLength 8 at scale 1, additional is (0,1,0): head (5,0,0)
            // gets tail (5,-8,0) for LeftToRight and (5,8,0) for RightToLeft.
            Vector3d additional = - Geo.Normalize(dir.CrossProduct(BaseEntity.Normal));
            Point3d arrowTail = arrowPos;
            if (Direction == SectionLookDirection.LeftToRight)
            {
                arrowTail = arrowPos - additional * SectionStyle.ArrowLength * OverallScale;
            }
            else
            {
                arrowTail = arrowPos + additional * SectionStyle.ArrowLength * OverallScale;
            }
            return arrowTail;
        }


        #endregion

        #region Внутренние методы

        #region Работа со стрелкой

        private void ExplodeArrow(DBObjectCollection entitySet, Point3d arrowHead, Point3d arrowTail)
        {
            // Configured exactly like DrawArrow, but the helper adds entities to the set instead
            // of drawing them.
            ArrowHelper arrowHelper = new ArrowHelper
            {
                Owner = BaseEntity,
                ArrowType = SectionStyle.ArrowHeadType,
                Plane = BaseEntity.GetPlane(),
                ArrowSize = SectionStyle.ArrowHeadSize * OverallScale,
                HeadPoint = arrowHead,
                TailPoint = arrowTail
            };

            arrowHelper.Explode(entitySet);
        }

        private void DrawArrow(CommonDraw cd, Point3d arrowHead, Point3d arrowTail)
        {
            // Arrows share selection marker 1 with the rest of the section set in DrawSection.
            cd.SubEntityTraits.SetSelectionMarker((IntPtr)1);

            ArrowHelper arrowHelper = new ArrowHelper
            {
                Owner = BaseEntity,
                ArrowType = SectionStyle.ArrowHeadType,
                Plane = BaseEntity.GetPlane(),
                ArrowSize = SectionStyle.ArrowHeadSize * OverallScale,
                HeadPoint = arrowHead,
                TailPoint = arrowTail,
            };

            arrowHelper.CommonDraw(cd);
        }

        #endregion

        #region Работа с надписью

        private TextBlockHelper GetTextBlockHelper(Point3d position, double rotation)
        {
            // Надпись должна создваться в плоскости выноски, то есть в плоскости полилинии!
            Plane plane = BaseEntity.GetPlane();

            // Масштаб надписи-дочернего объекта - первая ось его соответствующей СК для обновления надписи
            double scaleFactor = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;

            double textHeight = TextHeight * scaleFactor;
            double textHeight2 = TextHeightSmall * scaleFactor;

            // Создать надпись
            TextBlockHelper tbh = new TextBlockHelper
            {
                Text = SectionName,
                TextStyle = TextStyleId,
                TextHeight = textHeight,
                TextHeight2 = textHeight2,
                Alignment = TextAlignment,
                MaskBackground = MaskBackground,
                Plane = plane,
                Position = position.Convert2d(plane),
                Rotation = rotation,
                Owner = BaseEntity,
                DrawOnlyTexts = true
            };

            Style style = Style;
            if (style != null)
            {
                // Offsets and gap are applied only when the style provides those sub-style
                // interfaces, and they are scaled like the heights.
                ITextualOffsetsSubStyle withOffsets = style as ITextualOffsetsSubStyle;
                if (withOffsets != null)
                {
                    tbh.HorizontalOffset = withOffsets.HorizontalTextOffset * scaleFactor;
                    tbh.VerticalOffset = withOffsets.VerticalTextOffset * scaleFactor;
                }

                ITextualGapSubStyle withGap = style as ITextualGapSubStyle;
                if (withGap != null)
                {
                    tbh.HorizontalGap = withGap.HorizontalTextGap * scaleFactor;
                }
            }
            return tbh;
        }

        private TextBlockHelper TextHelper
        {
            get
            {
                // Built at the current TextPosition, so during ForceRepositionText this is the
                // zeroed TextCS origin.
                TextBlockHelper tbh = GetTextBlockHelper(TextPosition, ContentsRotation);

                // The main line is prefix plus number ("A3"); the sheet is appended to Text1B in
                // parentheses ("(2)") only when it is not empty.
                tbh.Text = string.Format("{0}{1}", Prefix, Number);
                if (!String.IsNullOrEmpty(SheetNumber))
                {
                    tbh.Text1B += string.Format("({0})", SheetNumber);
                }

                return tbh;
            }
        }

        private TextBlockHelper SecondTextHelper
        {
            get
            {
                TextBlockHelper tbh = GetTextBlockHelper(SecondTextPosition, ContentsRotation);

                // The second label shows only the number.
                tbh.Text = Number;

                return tbh;
            }
        }

        private void DrawText(CommonDraw cd)
        {
            // Both labels are drawn under selection marker 15001.
            cd.SubEntityTraits.SetSelectionMarker((IntPtr)15001);

            TextHelper.CommonDraw(cd);
            SecondTextHelper.CommonDraw(cd);
        }

        private void ExplodeText(DBObjectCollection entitySet)
        {
            // Both labels are exploded with the same helpers used for drawing.
            TextHelper.Explode(entitySet);
            SecondTextHelper.Explode(entitySet);
        }

        #endregion

        #region Построение формы разреза

        /// <summary>
        /// Отрисовка сегмента разреза - усеченной полилинии из-за скетч мода
        /// </summary>
        private void DrawSectionSegment(DBObjectCollection entitySet, LineSegment3d segment)
        {
            // Convenience overload that strokes a LineSegment3d between its two end points.
            DrawSectionSegment(entitySet, segment.StartPoint, segment.EndPoint);
        }

        private double PlaneScale
        {
            get
            {
                // Length of the plane's X axis mapped from the 2d unit vector; it is 1 when the
                // plane carries no scale.
                return new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).Length;
            }
        }

        private double ScaledWidth
        {
            // Stroke width used by every segment and by the minus-grip offset.
            get { return SectionStyle.SectionLineWidth*OverallScale*PlaneScale; }
        }

        /// <summary>
        /// Отрисовка сегмента разрева
        /// </summary>
        private void DrawSectionSegment(DBObjectCollection entitySet, Point3d p1, Point3d p2)
        {
            double scaledWidth = ScaledWidth;
            Polyline segment = new Polyline();
            // The temporary polyline copies the base entity's common properties and is moved into
            // the polyline's plane before any vertex is added, so the 2d points converted through
            // PolylineHelper lie in that plane.
            segment.SetPropertiesFrom(BaseEntity);
            Plane plane = BaseEntity.GetPlane();
            segment.TransformBy(Matrix3d.PlaneToWorld(plane));
            segment.AddVertexAt(0, PolylineHelper.Convert3dPoint(BaseEntity, p1), 0, scaledWidth, scaledWidth);
            segment.AddVertexAt(1, PolylineHelper.Convert3dPoint(BaseEntity, p2), 0, scaledWidth, scaledWidth);
            entitySet.Add(segment);
        }

        /// <summary>
        /// Отрисовка сегмента идущего до вершины по середине
        /// </summary>
        private void DrawMidSectionSegment(DBObjectCollection entitySet, int vertexIndex)
        {
            // Ends are drawn by TopSegment and BottomSegment, so only interior vertices get a
            // corner stroke.
            if (vertexIndex == 0)
                return;
            if (vertexIndex == BaseEntity.NumberOfVertices - 1)
                return;

            Point3d p = BaseEntity.GetPoint3dAt(vertexIndex);

            Point3d pPrev = BaseEntity.GetPoint3dAt(vertexIndex - 1);
            Point3d pNext = BaseEntity.GetPoint3dAt(vertexIndex + 1);

            // Distance along the polyline to this vertex, used to step MidSegmentLength back and
            // forward along the path.
            double param = BaseEntity.GetDistAtPoint(p);

            double scaledWidth = ScaledWidth;
            Polyline segment = new Polyline();
            segment.SetPropertiesFrom(BaseEntity);
            Plane plane = BaseEntity.GetPlane();
            segment.TransformBy(Matrix3d.PlaneToWorld(plane));

            double segLength = MidSegmentLength;

            // If the incoming segment is shorter than one half-stroke, nothing is drawn for this
            // vertex.
            if ((p - pPrev).Length < segLength)
                return;

            // For vertices (0,0),(20,0),(20,20) with MidSegmentLength 4: param 20 gives first
            // (16,0), the vertex (20,0) and next (20,4), one bent stroke.
            Point3d first = GetPointAtDistSafe(param - segLength);
            segment.AddVertexAt(0, PolylineHelper.Convert3dPoint(BaseEntity, first), 0, scaledWidth, scaledWidth);
            segment.AddVertexAt(1, PolylineHelper.Convert3dPoint(BaseEntity, p), 0, scaledWidth, scaledWidth);

            // The outgoing half is added only when the next segment is long enough; otherwise the
            // stroke is two points.
            if ((pNext - p).Length >= segLength)
            {
                Point3d next = GetPointAtDistSafe(param + segLength);
                segment.AddVertexAt(2, PolylineHelper.Convert3dPoint(BaseEntity, next), 0, scaledWidth, scaledWidth);
            }

            entitySet.Add(segment);
        }

        /// <summary>
        /// Генерирует полилинии представляющие сегменты разреза
        /// </summary>
        /// <returns></returns>
        private bool GenerateSectionSegments(DBObjectCollection entitySet)
        {
            // A closed polyline or one with fewer than two vertices returns false, and the callers
            // fall back to a plain copy of the base polyline.
            if (BaseEntity.Closed)
                return false;
            if (BaseEntity.NumberOfVertices < 2)
                return false;

            int segNumber = PolylineHelper.GetSegmentsNumber(BaseEntity);

            DrawSectionSegment(entitySet, TopSegment);
            DrawSectionSegment(entitySet, BottomSegment);

            // Only segments followed by another segment are visited. A segment shorter than the
            // unscaled SectionLineLength is stroked in full; otherwise a corner stroke goes on its
            // end vertex. With three vertices only i = 0 runs, handling vertex 1.
            for (int i = 0; i < segNumber - 1; ++i)
            {
                LineSegment3d ls = BaseEntity.GetLineSegmentAt(i);
                if (ls.Length < SectionStyle.SectionLineLength)
                {
                    DrawSectionSegment(entitySet, ls.StartPoint, ls.EndPoint);
                }
                else
                {
                    DrawMidSectionSegment(entitySet, i + 1);
                }
            }
            return true;
        }

        /// <summary>
        /// Отрисовка сегментов разрева
        /// </summary>
        /// <param name="wd"></param>
        private bool DrawSectionSegments(WorldDraw wd)
        {
            bool result = false;
            using (DBObjectCollection entitySet = new DBObjectCollection())
            {
                if (GenerateSectionSegments(entitySet))
                {
                    ((CommonDraw)wd).SubEntityTraits.SetSelectionMarker((IntPtr)5001);

                    foreach (Drawable drawable in entitySet)
                    {
                        // Each temporary polyline draws itself into the same context and is
                        // disposed right away; the using block disposes the collection afterwards.
                        drawable.WorldDraw(wd);

                        drawable.Dispose();
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Добавляет в набор копию ядра
        /// </summary>
        private void AddBasePolylineToEntitySet(DBObjectCollection entitySet)
        {
            // The fallback shape: a polyline the helper constructs from the base polyline.
            Polyline boxPolyLine = PolylineHelper.ConstructPolylineFromBasePolyline(BaseEntity);

            entitySet.Add(boxPolyLine);
        }

        private Point3d GetPointAtDistSafe(double dDist)
        {
            // Clamps the distance into 0..Length, so stepping back from an early vertex or past
            // the end stays on the polyline. For example, -3 maps to the start point.
            if (dDist <= double.Epsilon)
                dDist = 0;
            else
                if (dDist > BaseEntity.Length)
                    dDist = BaseEntity.Length;
            
            return BaseEntity.GetPointAtDist(dDist);
        }

        #endregion

        #region Отрисовка и explode разреза

        /// <summary>
        /// Отрисовка разреза
        /// Если не удалось отрисовать сегменты - отрисовывается полилиния
        /// </summary>
        /// <param name="wd"></param>
        private void DrawSection(WorldDraw wd)
        {
            // An empty polyline draws nothing at all.
            if (BaseEntity.NumberOfVertices == 0)
                return;

            using (DBObjectCollection entitySet = new DBObjectCollection())
            {
                wd.SubEntityTraits.SetSelectionMarker((IntPtr)1);

                // Arrows and labels are drawn only when the section strokes were built; otherwise
                // only the base polyline copy is added and drawn below.
                if(DrawSectionSegments(wd))
                {
                    DrawArrow(wd, UpperArrowHeadPoint, UpperArrowTailPoint);
                    DrawArrow(wd, BottomArrowHeadPoint, BottomArrowTailPoint);
                    DrawText(wd);
                }
                else
                {
                    AddBasePolylineToEntitySet(entitySet);
                }


                // The set holds the fallback copy, if any; the strokes were already drawn and
                // disposed in DrawSectionSegments.
                foreach (Drawable drawable in entitySet)
                {
                    drawable.WorldDraw(wd);
                    drawable.Dispose();
                }
            }
        }

        /// <summary>
        /// Разбиение разреза на примитивы
        /// </summary>
        /// <param name="entitySet"></param>
        private void ExplodeSection(DBObjectCollection entitySet)
        {
            // Uses the same branching as DrawSection, but the pieces stay in entitySet for the
            // caller.
            if (BaseEntity.NumberOfVertices == 0)
                return;

            if (GenerateSectionSegments(entitySet))
            {
                ExplodeArrow(entitySet, UpperArrowHeadPoint, UpperArrowTailPoint);
                ExplodeArrow(entitySet, BottomArrowHeadPoint, BottomArrowTailPoint);
                ExplodeText(entitySet);
            }
            else
            {
                AddBasePolylineToEntitySet(entitySet);
            }

            // Every exploded piece takes the base entity's common properties, such as layer and
            // colour.
            foreach (DBObject drawable in entitySet)
            {
                Entity ent = drawable as Entity;
                ent.SetPropertiesFrom(BaseEntity);
            }
        }
        #endregion

        #endregion
    }
}
