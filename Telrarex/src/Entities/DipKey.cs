using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    public class DipKey : TextualLeader, IDipKey
    {
		private const double BASELINE_COEFFICIENT = 1.0/3;

      #region Constructors / Destructor
    public DipKey(Entity acadEnt) : base(acadEnt) {}
    public DipKey(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) {}
      #endregion

    #region Overrides
    public override string EntityName
    {
      get { return Resources.DipMark; }
    }
    #endregion

    #region Methods / Functions
    public override System.Guid GetClassID()
    {
      return new System.Guid(List_of_Guids.DipKeyGuid);
    }

    /// <summary>
    /// Text anchor: the last vertex of the first leader line when one exists; otherwise the MText
    /// connection point on the side opposite the plane's X axis, and setting it then shifts
    /// TextLocation by the difference so that connection point lands on the new value.
    /// </summary>
    public override Point3d ContentsPosition
    {
      get
      {
        int index = GetFirstLeaderLineIndex();
        if (index >= 0)
        {
          return BaseEntity.GetLastVertex(index);
        }
        else
        {
          return BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
        }
      }
      set
      {
        int index = GetFirstLeaderLineIndex();
        if (index >= 0)
        {
          BaseEntity.SetLastVertex(index, value);
        }
        else
        {
          Point3d connectionPoint = BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
          BaseEntity.TextLocation += (value - connectionPoint);
        }
      }
    }

    /// <summary>
    /// L'angle de la baseline dans le plan courant
    /// </summary>
    private double GlobalAngle
    {
      // AngleOnPlane measures from the frame's X axis about the entity normal, so the result lies
      // in [0, 2π); a baseline pointing along −X gives π.
      get
      {
        Plane frame = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.Normal);
        return BaselineDirection.AngleOnPlane(frame);
      }
    }

    public double GradientValue
    {
      get
      {
        // Absolute tangent, so rising and falling baselines read the same: 45° gives 1, about
        // 5.71° gives 0.1; a near-vertical baseline gives a huge value that the bounds check in
        // MainText turns into "-" for non-degree units.
        return Math.Abs(Math.Tan(GlobalAngle));
      }
      set
      {
      }
    }

    /// <summary>
    /// Grip layout follows the placement mode: off plan the contents, projection and presentation
    /// grips; on plan a baseline grip past the text and arrow plus presentation and direction
    /// grips; the point-on-curve grip is added in both modes.
    /// </summary>
    public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
    {
      GripData gd;

      Plane curPlane = BaseEntity.GetPlane();
      Vector3d normal = curPlane.Normal;

      double rotation = 0;

      Point3d textAlignmentPoint;
      if (!IsOnPlan)
      {
        // Short leader: when the text is closer to its projection than one arrow length, the text
        // lies along the baseline at the projection point, matching the no-arrow case in
        // WorldDraw.
        if (ContentsPosition.DistanceTo(ProjectionPoint) < ScaledArrowHeadSize)
        {
          rotation = GlobalAngle;
          textAlignmentPoint = ProjectionPoint;
        }
        else
        {
          rotation = StrictContentsRotation;
          textAlignmentPoint = ContentsPosition;
        }

        // Far end of the text block, used as the anchor for the presentation grip so the grip
        // follows the text's length.
        Point3d textOutterCorner = GetTextBlockHelper(textAlignmentPoint, rotation).GetEndPoint();

        gd = new TelrarexGripData
        {
          GripPoint = ContentsPosition,
          Id = (int)DipKeyGrips.dkgContentsGrip
        };
        grips.Add(gd);


        gd = new TelrarexGripData
        {
          GripPoint = ProjectionPoint,
          Id = (int)DipKeyGrips.dkgBaselineGrip
        };
        grips.Add(gd);

        // Grip distance from the text line is one text height plus the vertical gap, e.g. height
        // 2.5 and gap 1 place it 3.5 units off along the tangent rotated by 90° about the normal.
        double cc = ScaledVerticalOffset + BaseEntity.TextHeight;
        Vector3d tangent = textOutterCorner - ContentsPosition;
        tangent = tangent.GetNormal();
        Vector3d leaderOffset = cc * (tangent.RotateBy(Math.PI / 2.0, normal));
        // When cos(rotation) < 0 the text runs toward −X, so the rotated tangent points the other
        // way; negating it puts the grip on the same side as for rightward text.
        if (Math.Cos(rotation) < 0)
        {
          leaderOffset = -1 * leaderOffset;
        }

        gd = new LeaderPresentationGripData
        {
          SkipWhenShared = true,
          GripPoint = textOutterCorner + leaderOffset,
          Id = (int)DipKeyGrips.dkgLeaderPresentation
        };
        grips.Add(gd);
      }
      else
      {
        rotation = GlobalAngle;
        textAlignmentPoint = PointOnCurve;
        Point3d textBlockEnd = GetTextBlockHelper(textAlignmentPoint, rotation).GetEndPoint();

        // This is the arrow head position used by WorldDraw on plan: text width, two horizontal
        // gaps and one arrow length measured from PointOnCurve along the baseline.
        Point3d extendedPoint = PointOnCurve + BaselineDirection * (TextWidth + 2 * ScaledHorizontalOffset + ScaledArrowHeadSize);
        gd = new TelrarexGripData
        {
          GripPoint = extendedPoint,
          Id = (int)DipKeyGrips.dkgSnappedBaselineGrip
        };
        grips.Add(gd);

        // Same perpendicular offset as off plan, here measured from the baseline direction, so
        // both triangle grips sit one text height plus gap beside the baseline.
        double cc = ScaledVerticalOffset + BaseEntity.TextHeight;
        Vector3d tangent = extendedPoint - PointOnCurve;
        tangent = tangent.GetNormal();
        Vector3d leaderOffset = cc * (tangent.RotateBy(Math.PI / 2.0, normal));

        gd = new LeaderPresentationGripData
        {
          SkipWhenShared = true,
          GripPoint = PointOnCurve + leaderOffset,
          Id = (int)DipKeyGrips.dkgLeaderPresentation
        };
        grips.Add(gd);

        gd = new LeaderDirectionGripData
        {
          SkipWhenShared = true,
          GripPoint = extendedPoint + leaderOffset,
          Id = (int)DipKeyGrips.dkgLeaderDirection
        };
        grips.Add(gd);
      }

      gd = new TelrarexGripData
      {
        GripPoint = PointOnCurve,
        Id = (int)DipKeyGrips.dkgPointOnCurve
      };
      grips.Add(gd);
    }

    /// <summary>
    /// Each handled grip changes stored points and then recomputes the projection point so it stays
    /// the foot of the text position on the baseline; presentation and direction grips have no
    /// branch because they act in OnHotGrip. A zero offset returns before anything is saved.
    /// </summary>
    public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
    {
      if (offset.IsZeroLength())
        return;

      foreach (TelrarexGripData g in grips)
      {
        if (g.Id == (int)DipKeyGrips.dkgContentsGrip)
        {
          ContentsPosition += offset;
          CalcProjectionPoint();
        }
        else if (g.Id == (int)DipKeyGrips.dkgBaselineGrip)
        {
          // New direction runs from PointOnCurve to the dragged projection point and the setter
          // normalizes it, so only the angle changes: projection at (5,0) from a curve point at
          // the origin dragged by (0,5) gives a 45° baseline.
          BaselineDirection = (ProjectionPoint - PointOnCurve) + offset;
          CalcProjectionPoint();
        }
        else if (g.Id == (int)DipKeyGrips.dkgPointOnCurve)
        {
          // The direction comes from the third and fourth leader lines, so the baseline keeps its
          // angle and the projection is recomputed through the moved point.
          PointOnCurve += offset;
          CalcProjectionPoint();
        }
        else if (g.Id == (int)DipKeyGrips.dkgSnappedBaselineGrip)
        {
          // Uses the grip's own position plus offset, because this grip sits past the text and
          // arrow rather than at ProjectionPoint.
          BaselineDirection = (g.GripPoint + offset) - PointOnCurve;
          CalcProjectionPoint();
        }
      }
      // Extended properties are written once, after every grip in the collection has been applied.
      SaveXProp();
    }

    /// <summary>
    /// Picks the same three placements as GetGripPoints and Explode, draws the text through a
    /// TextBlockHelper and then the arrow; returning true tells AutoCAD that no per-viewport
    /// drawing pass is needed.
    /// </summary>
    public override bool WorldDraw(WorldDraw wd)
    {
      Point3d secondPoint, firstPoint, textInsertionPoint;
      double rotation = 0;

      bool needDrawArrow = true;

      if (!IsOnPlan)
      {
        firstPoint = ContentsPosition;
        secondPoint = ProjectionPoint;

        //короткая выноска --- текст рисуется горизонтально, по ходу базовой линии
        if (firstPoint.DistanceTo(secondPoint) < ScaledArrowHeadSize)
        {
          rotation = GlobalAngle;
          textInsertionPoint = ProjectionPoint;
          needDrawArrow = false;
        }
        else
        {
          rotation = StrictContentsRotation;
          textInsertionPoint = ContentsPosition;
        }

      }
      else
      {
        // Arrow tail sits after the text and both horizontal gaps, e.g. text width 10 and gap 1
        // put it 12 units along the baseline, with the head one arrow length further.
        firstPoint = PointOnCurve + BaselineDirection * (TextWidth + 2 * ScaledHorizontalOffset);
        secondPoint = firstPoint + BaselineDirection * ScaledArrowHeadSize;

        textInsertionPoint = PointOnCurve;
        rotation = GlobalAngle;
      }

      #region MText
      // Text is drawn only for MText content; other content types get the arrow alone.
      if (BaseEntity.ContentType == ContentType.MTextContent)
      {
        TextBlockHelper mTextHelper = GetTextBlockHelper(textInsertionPoint, rotation);
        mTextHelper.CommonDraw(wd);
      }
      #endregion

      #region Arrow
      if (needDrawArrow)
      {
        ArrowHelper arrowHelper = new ArrowHelper();
        arrowHelper.Owner = BaseEntity;
        arrowHelper.ArrowType = ArrowHeadType.ViewType1;
        arrowHelper.Plane = BaseEntity.GetPlane();
        arrowHelper.ArrowSize = ScaledArrowHeadSize;
        // Clipping hides the arrow only for the leader placement, never on plan.
        arrowHelper.HideWhenClipped = !IsOnPlan;

        // Set after the text has been drawn, so this marker applies to the arrow geometry.
        wd.SubEntityTraits.SetSelectionMarker(new IntPtr(5001));

        arrowHelper.HeadPoint = secondPoint;
        arrowHelper.TailPoint = firstPoint;
        arrowHelper.CommonDraw(wd);
      }
      #endregion

      return true;
    }

    /// <summary>
    /// A transform can rotate the baseline and so change the slope value, so after the base
    /// transform the MText contents are rebuilt from FullText and assigned back to the leader.
    /// </summary>
    public override void TransformBy(Matrix3d transform)
    {
      base.TransformBy(transform);
      if (BaseEntity.ContentType == ContentType.MTextContent)
      {
        using (MText mtext = BaseEntity.MText)
        {
          mtext.Contents = FullText;
          BaseEntity.MText = mtext;
        }
      }
    }

    /// <summary>
    /// Mirrors WorldDraw case by case but adds the text and arrow as separate entities to
    /// entitySet, so the exploded result matches the display; a placement change in one method has
    /// to be repeated in the other.
    /// </summary>
    public override void Explode(DBObjectCollection entitySet)
    {
      Point3d firstPoint, secondPoint, textInsertionPoint;
      double rotation;
      bool needExplodeArrow = true;

      if (!IsOnPlan)
      {
        firstPoint = ContentsPosition;
        secondPoint = ProjectionPoint;

        //короткая выноска --- текст рисуется горизонтально, по ходу базовой линии
        if (firstPoint.DistanceTo(secondPoint) < ScaledArrowHeadSize)
        {
          rotation = GlobalAngle;
          textInsertionPoint = ProjectionPoint;
          needExplodeArrow = false;
        }
        else
        {
          rotation = StrictContentsRotation;
          textInsertionPoint = ContentsPosition;
        }
      }
      else
      {
        firstPoint = PointOnCurve + BaselineDirection * (TextWidth + 2 * ScaledHorizontalOffset);
        secondPoint = firstPoint + BaselineDirection * ScaledArrowHeadSize;

        textInsertionPoint = PointOnCurve;
        rotation = GlobalAngle;
      }


      #region MText
      if (BaseEntity.ContentType == ContentType.MTextContent)
      {
        TextBlockHelper mTextHelper = GetTextBlockHelper(textInsertionPoint, rotation);
        mTextHelper.Explode(entitySet);
      }
      #endregion

      #region Arrow
      if (needExplodeArrow)
      {
        ArrowHelper arrowHelper = new ArrowHelper();
        arrowHelper.Owner = BaseEntity;
        arrowHelper.ArrowType = ArrowHeadType.ViewType1;
        arrowHelper.Plane = BaseEntity.GetPlane();
        arrowHelper.ArrowSize = ScaledArrowHeadSize;
        arrowHelper.HideWhenClipped = !IsOnPlan;

        arrowHelper.HeadPoint = secondPoint;
        arrowHelper.TailPoint = firstPoint;
        arrowHelper.Explode(entitySet);
      }
      #endregion
    }

    protected override void AdjustTextLocation()
    {
      //не нужно сбивать пользовательскую настройку
    }
    #endregion

    #region Properties
   /// <summary>
   /// Chooses the placement: true puts the text on the baseline starting at PointOnCurve with the
   /// arrow after it; false draws a leader from the text position to its projection and prefixes
   /// FullText with a slope symbol.
   /// </summary>
   private bool m_isOnPlan;

    /// <summary>
    /// Параметр отображения (объемный/плоский))
    /// </summary>
    [XProperty(1071, false)]
    public bool IsOnPlan
    {
      get
      {
        OnProperty();
        return m_isOnPlan;
      }
      set
      {
        OnProperty();
        m_isOnPlan = value;
      }
    }

   /// <summary>
   /// Default is Ratio; the presentation grip's keyword prompt is the shown code that changes it.
   /// </summary>
   private DipKeyUnits m_units;
    /// <summary>
    /// Единица измерения
    /// </summary>
    [XProperty(1070, DipKeyUnits.Ratio)]
    public DipKeyUnits Units
    {
      get
      {
        OnProperty();
        return m_units;
      }
      set
      {
        OnProperty();
        m_units = value;
      }
    }

    /// <summary>
    /// When true the gradient is doubled before formatting and a different symbol is chosen, e.g. a
    /// gradient of 0.05 is shown as 0.10.
    /// </summary>
    private bool m_conicity;
    /// <summary>
    /// Уклон/Конусность
    /// </summary>
    [XProperty(1071, false)]
    public bool Conicity
    {
      get
      {
        OnProperty();
        return m_conicity;
      }
      set
      {
        OnProperty();
        m_conicity = value;
      }
    }

    /// <summary>
    /// Digit count for the F formats of Ratio and Decimal; for Degree, 0 shows whole degrees, 1
    /// adds minutes and 2 or more adds seconds; Percent and Permille ignore it.
    /// </summary>
    private int m_precision;
    /// <summary>
    /// Точность округления процентного уклона / Количество десятичных знаков для указания уклона (0,1 или 2)
    /// </summary>
    [XProperty(1071, 2)]
    public int Precision
    {
      get
      {
        OnProperty();
        return m_precision;
      }
      set
      {
        OnProperty();
        m_precision = value;
      }
    }

    /// <summary>
    /// Направление базовой линии
    /// </summary>
    public Vector3d BaselineDirection
    {
      // Unit vector between the first vertices of the third and fourth leader lines; with fewer
      // than four lines it falls back to the plane's X axis.
      get
      {
        List<int> baselineIndexes = GetLeaderLineIndexes();

        if (baselineIndexes.Count >= 4)
        {
          Point3d p = BaseEntity.GetFirstVertex(baselineIndexes[2]);
          Point3d q = BaseEntity.GetFirstVertex(baselineIndexes[3]);
          return (q - p).GetNormal();
        }
        // default, определяющий направление вдоль оси-Х
        Plane baselinePlane = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.Normal);
        return new Vector3d(baselinePlane, Vector2d.XAxis);
      }
      set
      {
        // Pads to four leader lines with lines at the origin, then stores the start at
        // PointOnCurve and the end one unit along the normalized value so the getter returns that
        // direction.
        List<int> baselineIndexes = GetLeaderLineIndexes();
        if (baselineIndexes.Count < 4)
        {
          // The bound uses the count read before the loop, so exactly the missing lines are added,
          // e.g. two existing lines lead to two new ones.
          for (int i = 0; i < 4 - baselineIndexes.Count; i++)
          {
            BaseEntity.AddLeaderLine(Point3d.Origin);
          }
          baselineIndexes = GetLeaderLineIndexes();
        }

        Point3d newStart = PointOnCurve;
        BaseEntity.SetFirstVertex(baselineIndexes[2], newStart);
        BaseEntity.SetFirstVertex(baselineIndexes[3], newStart + value.GetNormal());
        // The displayed gradient depends on the angle, so the MText contents are rebuilt whenever
        // the direction is set.
        if (BaseEntity.ContentType == ContentType.MTextContent)
        {
          using (MText mtext = BaseEntity.MText)
          {
            mtext.Contents = FullText;
            BaseEntity.MText = mtext;
          }
        }
      }
    }

    /// <summary>
    /// По существующей реализации механизма лидеров - сделать доступной
    /// </summary>
    public Point3d PointOnCurve
    {
      get
      {
        // First vertex of the first leader line, or the origin when the leader has no lines; the
        // setter creates a line at the point in that case.
        int index = GetFirstLeaderLineIndex();
        if (index >= 0)
        {
          return BaseEntity.GetFirstVertex(index);
        }
        return Point3d.Origin;
      }
      set
      {
        int index = GetFirstLeaderLineIndex();
        if (index >= 0)
        {
          BaseEntity.SetFirstVertex(index, value);
        }
        else
        {
          BaseEntity.AddLeaderLine(value);
        }
      }
    }

    /// <summary>
    /// Проекция вершины отрезка позиции текста.
    /// 
    /// По существующей реализации механизма лидеров - сделать доступной
    /// </summary>
    public Point3d ProjectionPoint
    {
      get
      {
        // Reads give the origin when there is no second leader line; writes pad to two lines
        // first.
        List<int> baselineIndexes = GetLeaderLineIndexes();

        if (baselineIndexes.Count >= 2)
        {
          return BaseEntity.GetFirstVertex(baselineIndexes[1]);
        }
        return Point3d.Origin;
      }
      set
      {
        List<int> baselineIndexes = GetLeaderLineIndexes();
        if (baselineIndexes.Count < 2)
        {
          for (int i = 0; i < 2 - baselineIndexes.Count; i++)
          {
            BaseEntity.AddLeaderLine(Point3d.Origin);
          }
          baselineIndexes = GetLeaderLineIndexes();
        }

        BaseEntity.SetFirstVertex(baselineIndexes[1], value);
      }
    }

    /// <summary>
    /// Угол поворота текста в зависимости от того, с какой стороны от
    /// проекционной точки находится текст (вправо или влево).
    /// 
    /// Возвращает 0 или PI соответственно.
    /// </summary>
    private double StrictContentsRotation
    {
      get
      {
        // Tests the plane X component of the offset from projection to text, not its component
        // along the baseline; text exactly above the projection (X = 0) gets π.
        Plane curPlane = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.Normal);

        Vector2d tangent = ((ContentsPosition - ProjectionPoint).Convert2d(curPlane));
        if (tangent.X > 0)
        {
          return 0;
        }
        return Math.PI;
      }
    }

    /// <summary>
    /// Масштабированная длина стрелки
    /// </summary>
    private double ScaledArrowHeadSize
    {
      get
      {
        return ArrowHeadSize * _overallScale;
      }
    }

    /// <summary>
    /// Длина стрелки
    /// </summary>
    public double ArrowHeadSize
    {
      get
      {
        return BaseEntity.ArrowSize;
      }
      set
      {
        // Zero or negative sizes are rejected with InvalidInput before reaching the leader.
        if (value <= 0)
        {
          throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        }
        BaseEntity.ArrowSize = value;
      }
    }

    #region Content

    /// <summary>
    /// Text actually shown: the same bounds check as MainText, then, off plan, a symbol prefix
    /// chosen by Conicity and by the sign of sin(2·angle), positive for baselines between 0° and
    /// 90° or 180° and 270°; reversing the baseline adds π and keeps the same symbol.
    /// </summary>
    private string FullText
    {
      get
      {
        string ret = "";

        // точность округления процентного уклона
        string precisionFormat = "{0:F" + Precision.ToString() + "}";
#region Calculate
        double grad = GradientValue;

        if (Conicity)
        {
          grad *= 2;
        }
#endregion Calculate

#region Bounds
        // Outside degrees, a gradient below the point tolerance or above its reciprocal is shown
        // as "-" with no prefix, which keeps Ratio from dividing by a value near zero.
        if (Units != DipKeyUnits.Degree)
        {
          if (Math.Abs(grad) < Tolerance.Global.EqualPoint || Math.Abs(grad) > (1.0 / Tolerance.Global.EqualPoint))
            return "-";
        }
#endregion Bounds

        // если отображение плоское, то добавляется знак уклона
        if (!IsOnPlan)
        {
          double angle = GlobalAngle;

          if (Math.Sin(2 * angle) > 0)
          {
            if (Conicity)
              ret += "\uE94B";
            else
              ret += "\uE949";
          }
          else
          {
            if (Conicity)
              ret += "\uE94C";
            else
              ret += "\uE94A";
          }
        }

        ret += MainText;

        return ret;
      }
    }

    public string MainText
    {
      get
      {
        string ret = "";

        // точность округления процентного уклона
        string precisionFormat = "{0:F" + Precision.ToString() + "}";

        #region Calculate
        double grad = GradientValue;

        if (Conicity)
        {
          grad *= 2;
        }
        #endregion Calculate

        #region Bounds
        if (Units != DipKeyUnits.Degree)
        {
          if (Math.Abs(grad) < Tolerance.Global.EqualPoint || Math.Abs(grad) > (1.0 / Tolerance.Global.EqualPoint))
            return "-";
        }
        #endregion Bounds

        // The style's decimal separator picks the culture for all numeric formatting below; styles
        // other than DipKeyStyle pass null.
        string ds = null;
        if (Style is DipKeyStyle)
        {
          ds = (Style as DipKeyStyle).DecimalSeparator;
        }
        System.Globalization.CultureInfo CI = MLeaderWrapper.GetCultureInfo(ds);
        switch (Units)
        {
          case DipKeyUnits.Ratio:
            // The 1 goes on the smaller side: gradient 0.1 with precision 2 gives 1:10.00,
            // gradient 2 gives 2.00:1.
            if (grad < 1)
            {
              ret += "1:" + string.Format(CI, precisionFormat, 1 / grad);
            }
            else
            {
              ret += string.Format(CI, precisionFormat, grad) + ":1";
            }
            break;
          case DipKeyUnits.Decimal:
            ret += string.Format(CI, precisionFormat, grad);
            break;
          case DipKeyUnits.Percent:
            // P0 multiplies by 100 and rounds to a whole percent regardless of Precision; the
            // symbol and its spacing come from the culture.
            ret += string.Format(CI, "{0:P0}", grad);
            break;
          case DipKeyUnits.Permille:
            // Gradient 0.025 gives 25‰.
            ret += string.Format(CI, "{0:F0}", grad * 1000);
            ret += "‰";
            break;
          case DipKeyUnits.Degree:
            // Splits the angle into degrees, minutes and seconds: gradient 0.1 gives 5.7106°, so
            // 5°, then 42.64' gives 42', then 38.2" rounds to 38".
            double angle = Math.Atan(grad) * 180 / Math.PI;
            double deg = Math.Floor(angle);
            angle -= deg;
            angle *= 60;
            double min = Math.Floor(angle);
            angle -= min;
            angle *= 60;

            double sec = Math.Round(angle);

            // Rounded seconds can reach 60, so they carry into minutes, and minutes likewise into
            // degrees.
            if (sec == 60)
            {
              min++;
              sec = 0;
            }

            if (min == 60)
            {
              deg++;
              min = 0;
            }

            // точность округления углов
            int dp = Precision;
            string tmplt = "{0}°";
            // Lower precision drops units and rounds into the next one: for 5°42'38", precision 2
            // keeps all three, precision 1 gives 5°43' and precision 0 gives 6°; when minutes and
            // seconds are both zero only degrees are printed.
            if (dp > 0 && (sec != 0 || min != 0))
            {
              tmplt += "{1}'";
              if (dp > 1 && sec != 0) { tmplt += "{2}\""; }
              else { min += (sec < 30) ? 0 : 1; }
            }
            else { deg += (min < 30) ? 0 : 1; }

            string s0 = deg.ToString();
            string s1 = min.ToString();
            string s2 = sec.ToString();
            ret += string.Format(CI, tmplt, s0, s1, s2);
            break;
        }

        return ret;
      }
    }
    #endregion
    #endregion

    #region Helpers
    /// <summary>
    /// Масштабированный горизонтальный отступ от текста
    /// </summary>
    private double ScaledHorizontalOffset
    {
      get
      {
        // Offsets are zero when the style is not a DipKeyStyle.
        DipKeyStyle curStyle = Style as DipKeyStyle;
        if (curStyle != null)
        {
          return curStyle.HorizontalTextOffset * _overallScale;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Масштабированный вертикальный отступ от текста
    /// </summary>
    private double ScaledVerticalOffset
    {
      get
      {
        DipKeyStyle curStyle = Style as DipKeyStyle;
        if (curStyle != null)
        {
          return curStyle.VerticalTextOffset * _overallScale;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Длина текста.
    /// </summary>
    private double TextWidth
    {
      // Measures FullText with an unsaved DBText using the text style's width factor and oblique
      // angle at the scaled height; the text sits at its default position, so MaxPoint.X of its
      // extents serves as the width.
      get
      {
        double widthFactor = 1;
        double oblique = 0;
        using (OpenCloseTransaction tr = new OpenCloseTransaction())
        {
          try
          {
            TextStyleTableRecord textStyle = tr.GetObject(TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
            widthFactor = textStyle.XScale;
            oblique = textStyle.ObliquingAngle;
          }
          finally { tr.Commit(); }
        }

        using (DBText dummy = new DBText())
        {
          dummy.SetDatabaseDefaults();

          dummy.TextString = FullText;
          dummy.TextStyleId = BaseEntity.TextStyleId;
          dummy.Height = ScaledTextHeight;
          dummy.WidthFactor = widthFactor;
          dummy.Oblique = oblique;
          Extents3d ex = dummy.GeometricExtents;
          return ex.MaxPoint.X;
        }
      }
    }

    /// <summary>
    /// Returns the closest point on a curve without extension and the first derivative there, whose
    /// length depends on the curve's parameterization; entities that are not curves give the origin
    /// and the X axis.
    /// </summary>
    internal static Vector3d GetTangentLineAtPickedPoint
      (DBObject entity, Point3d pickedPoint, out Point3d pointOnCurve)
    {
      if (entity is Curve)
      {
        Curve entityCurve = entity as Curve;

        pointOnCurve = entityCurve.GetClosestPointTo(pickedPoint, false);

        return entityCurve.GetFirstDerivative(pointOnCurve);
      }
      else
      {
        pointOnCurve = Point3d.Origin;
        return Vector3d.XAxis;
      }
    }

    internal void CalcProjectionPoint()
    {
      // Orthogonal projection of the text position onto the baseline through PointOnCurve: with
      // the curve point at the origin, direction (1,0) and text at (3,2), the dot product is 3 and
      // the result is (3,0).
      Vector3d rad = ContentsPosition - PointOnCurve;
      Vector3d baselineDir = BaselineDirection;
      Point3d res = PointOnCurve + baselineDir * (baselineDir.DotProduct(rad));

      ProjectionPoint = res;
    }

    /// <summary>
    /// Собирает помощник отрисовки текста одинаковым образом для всех режимов
    /// </summary>
    /// <param name="contents">Точка начала рисования текста.</param>
    /// <param name="rotation">Угол поворота текста.</param>
    /// <returns>
    /// Помощник отрисовки текста с сопутствующими настройками.</returns>
    private TextBlockHelper GetTextBlockHelper(Point3d contents, double rotation)
    {
      Plane curPlane = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.Normal);

      // Length of the plane's X axis vector, used to scale both text offsets.
      double objectScale = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).Length;

      bool needMask = MaskBackground;

      bool drawOnlyTexts = false;

      // Short leader: the background mask is kept only on plan, and off plan only the texts are
      // drawn.
      if (ContentsPosition.DistanceTo(ProjectionPoint) < ScaledArrowHeadSize)
      {
        needMask = IsOnPlan;
        drawOnlyTexts = !IsOnPlan;
      }


      TextBlockHelper res = new TextBlockHelper
      {
        Text = FullText,
        Text2 = "",
        TextStyle = TextStyle,
        TextHeight = ScaledTextHeight,
        TextHeight2 = ScaledTextHeight,
        Alignment = TextAlignment,
        MaskBackground = needMask,
        Plane = curPlane,
        Position = contents.Convert2d(curPlane),
        Rotation = rotation,
        Owner = BaseEntity,

        HorizontalOffset = ScaledHorizontalOffset * objectScale,
        VerticalOffset = ScaledVerticalOffset * objectScale,
        DrawOnlyTexts = drawOnlyTexts
      };

      return res;
    }
    #endregion
    #region GripDatas

    /// <summary>
    /// Grip ids: GetGripPoints sets them, MoveGripPointsAt reads them back.
    /// </summary>
    private enum DipKeyGrips
    {
      dkgContentsGrip,
      dkgBaselineGrip,
      /// <summary>
      /// Presentation and direction grips act through OnHotGrip, so MoveGripPointsAt has no branch
      /// for them.
      /// </summary>
      dkgLeaderPresentation,
      dkgSnappedBaselineGrip,
      dkgLeaderDirection,
      dkgPointOnCurve
    }

    class LeaderPresentationGripData : TelrarexTriangleGripData
    {
      /// <summary>
      /// Opens the entity for write, reloads its extended properties, asks for a presentation
      /// keyword and maps it onto Units, then saves and commits; the keyword list and the switch
      /// cases must use the same spelling.
      /// </summary>
      public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
      {
        global::Autodesk.AutoCAD.ApplicationServices.Document doc =
            global::Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        global::Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
        global::Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;

        using (global::Autodesk.AutoCAD.DatabaseServices.Transaction tr = tm.StartTransaction())
        {
          DBObject dbo = tr.GetObject(entityId, OpenMode.ForWrite);
          EntityWrapper entity = EntityWrapper.GetWrapper(dbo as Entity);

          if (entity != null && entity is DipKey)
          {
            DipKey dip = entity as DipKey;
            dip.LoadXProp();
            PromptKeywordOptions pko = new PromptKeywordOptions(Resources.ChoosePresentationType, "Ratio Decimal Percent Permille Degree");
            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.OK)
            {
              switch (pr.StringResult)
              {
                case "Ratio":
                  dip.Units = DipKeyUnits.Ratio;
                  break;
                case "Decimal":
                  dip.Units = DipKeyUnits.Decimal;
                  break;
                case "Percent":
                  dip.Units = DipKeyUnits.Percent;
                  break;
                case "Permille":
                  dip.Units = DipKeyUnits.Permille;
                  break;
                case "Degree":
                  dip.Units = DipKeyUnits.Degree;
                  break;
              }
            }
            // Also runs when the prompt is cancelled, writing back the unchanged values.
            dip.SaveXProp();
          }
          tr.Commit();
        }
        // Tells AutoCAD to request the grips again, since the text width and grip positions may
        // have changed.
        return GripData.ReturnValue.GetNewGripPoints;
      }
    }

    class LeaderDirectionGripData : TelrarexDirectedGripData
    {
      public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
      {
        global::Autodesk.AutoCAD.ApplicationServices.Document doc =
            global::Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        global::Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;

        using (global::Autodesk.AutoCAD.DatabaseServices.Transaction tr = tm.StartTransaction())
        {
          DBObject dbo = tr.GetObject(entityId, OpenMode.ForWrite);
          EntityWrapper entity = EntityWrapper.GetWrapper(dbo as Entity);

          if (entity != null && entity is DipKey)
          {
            DipKey dip = entity as DipKey;
            dip.LoadXProp();

            // Reversing the baseline adds π to its angle, which leaves the tangent and the symbol
            // unchanged but moves the on-plan text and arrow to the other side of PointOnCurve.
            dip.BaselineDirection *= -1;

            dip.SaveXProp();
          }
          tr.Commit();
        }
        return GripData.ReturnValue.GetNewGripPoints;
      }
    }

    #endregion
  }
}
