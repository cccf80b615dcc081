using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;

namespace Telrarex.Entities
{
    /// <summary>
    /// Level mark on a section or elevation, drawn from a multileader whose first leader line holds
    /// three vertices: the insertion point (the point whose level is shown), the leader point (the
    /// tip of the 45-degree arrow on the level line) and the text position (the start of the
    /// shelf). The level line runs from the insertion point through the tip, a leg rises from the
    /// tip to the shelf, the value stands on the shelf and the comment under it. The shelf points
    /// away from the insertion point; MarkerDir tells whether it is above or below the tip.
    /// </summary>
    public class LevelMark : MLeaderWrapper, ILevelMark
    {
        #region Fields

        private Point3d _basePoint;
        private double _measurementScale = 0.001;
        private string _overrideText = string.Empty;
        private string _commentText = string.Empty;
        private double _arrowSize = 2.0;
        private int _prec = 3;
        private bool _showPlusSign;
        private double _textHeightSmall = 2.5;

        private const int InsertionGripId = 0;
        private const int LeaderGripId = 1;
        private const int TextGripId = 2;

        #endregion

        #region Constructors

        public LevelMark(Entity acadEnt) : base(acadEnt)
        {
        }

        public LevelMark(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Resources.LevelMark; }
        }

        /// <summary>
        /// The point of level zero.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataXCoordinate)]
        public Point3d BasePoint
        {
            get { OnProperty(); return _basePoint; }
            set { OnProperty(); _basePoint = value; }
        }

        /// <summary>
        /// Height of the insertion point above the base point along the Y axis of the mark's plane,
        /// times MeasurementScale: 1500 drawing units at 0.001 give 1.5.
        /// </summary>
        public double Value
        {
            get { return (InsertionPoint - BasePoint).DotProduct(YAxis) * MeasurementScale; }
        }

        /// <summary>
        /// Factor from drawing units to the units of the value (metres).
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataReal, 0.001)]
        public double MeasurementScale
        {
            get { OnProperty(); return _measurementScale; }
            set { OnProperty(); _measurementScale = value; }
        }

        /// <summary>
        /// Up when the shelf is above the tip. Setting the other direction mirrors the text position
        /// about the level line.
        /// </summary>
        public LevelMarkMarkerDir MarkerDir
        {
            get { return (TextPosition - LeaderPoint).DotProduct(YAxis) < 0 ? LevelMarkMarkerDir.Down : LevelMarkMarkerDir.Up; }
            set
            {
                if (value != MarkerDir)
                    TextPosition -= YAxis * (2 * (TextPosition - LeaderPoint).DotProduct(YAxis));
            }
        }

        /// <summary>
        /// Shown instead of the value when not empty.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataAsciiString, "")]
        public string OverrideText
        {
            get { OnProperty(); return _overrideText; }
            set { OnProperty(); _overrideText = value; }
        }

        /// <summary>
        /// Written under the shelf in the small text height.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataAsciiString, "")]
        public string CommentText
        {
            get { OnProperty(); return _commentText; }
            set { OnProperty(); _commentText = value; }
        }

        public Point3d InsertionPoint
        {
            get { return BaseEntity.GetVertex(LineIndex, 0); }
            set { BaseEntity.SetVertex(LineIndex, 0, value); }
        }

        public Point3d LeaderPoint
        {
            get { return BaseEntity.GetVertex(LineIndex, 1); }
            set { BaseEntity.SetVertex(LineIndex, 1, value); }
        }

        /// <summary>
        /// The multileader's own text is kept there too.
        /// </summary>
        public Point3d TextPosition
        {
            get { return BaseEntity.GetVertex(LineIndex, 2); }
            set
            {
                BaseEntity.SetVertex(LineIndex, 2, value);
                BaseEntity.TextLocation = value;
            }
        }

        /// <summary>
        /// Height of the arrow; its sides run at 45 degrees, so it is twice as wide.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataReal, 2.0)]
        public double ArrowSize
        {
            get { OnProperty(); return _arrowSize; }
            set { OnProperty(); _arrowSize = value; }
        }

        /// <summary>
        /// Number of decimal places shown.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataInteger16, 3)]
        public int Prec
        {
            get { OnProperty(); return _prec; }
            set { OnProperty(); _prec = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, false)]
        public bool ShowPlusSign
        {
            get { OnProperty(); return _showPlusSign; }
            set { OnProperty(); _showPlusSign = value; }
        }

        /// <summary>
        /// Distance from the tip to the shelf, in units of OverallScale.
        /// </summary>
        public double SymbolHeight
        {
            get { return Math.Abs((TextPosition - LeaderPoint).DotProduct(YAxis)) / _overallScale; }
            set
            {
                double sign = MarkerDir == LevelMarkMarkerDir.Down ? -1 : 1;
                TextPosition += YAxis * (sign * value * _overallScale - (TextPosition - LeaderPoint).DotProduct(YAxis));
            }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 2.5)]
        public double TextHeightSmall
        {
            get { OnProperty(); return _textHeightSmall; }
            set { OnProperty(); _textHeightSmall = value; }
        }

        /// <summary>
        /// The first line of the first leader.
        /// </summary>
        private int LineIndex
        {
            get
            {
                int leader = Convert.ToInt32(BaseEntity.GetLeaderIndexes()[0]);
                return Convert.ToInt32(BaseEntity.GetLeaderLineIndexes(leader)[0]);
            }
        }

        private Vector3d XAxis
        {
            get { return new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).GetNormal(); }
        }

        private Vector3d YAxis
        {
            get { return new Vector3d(BaseEntity.GetPlane(), Vector2d.YAxis).GetNormal(); }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.LevelMarkGuid);
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            Vector3d xAxis = XAxis;
            Vector3d yAxis = YAxis;
            Point3d insertionPoint = InsertionPoint;
            Point3d tip = LeaderPoint;
            Point3d textPosition = TextPosition;
            double side = (tip - insertionPoint).DotProduct(xAxis) < 0 ? -1 : 1;
            double up = MarkerDir == LevelMarkMarkerDir.Down ? -1 : 1;
            ILevelMarkStyle style = Style as ILevelMarkStyle;
            double continueLeg = style != null ? style.ContinueLeg * _overallScale : 0;
            double arrow = ArrowSize * _overallScale;

            // The level line goes on past the tip by the style's continuation.
            wd.Geometry.WorldLine(insertionPoint, tip + xAxis * side * continueLeg);
            wd.Geometry.WorldLine(tip, tip + (yAxis * up - xAxis) * arrow);
            wd.Geometry.WorldLine(tip, tip + (yAxis * up + xAxis) * arrow);
            wd.Geometry.WorldLine(tip, textPosition);
            GetTextBlockHelper(side, style).CommonDraw(wd);
            return true;
        }

        /// <summary>
        /// Grip 0 moves the whole mark with the insertion point, grip 1 slides the symbol along the
        /// level line, grip 2 moves the shelf up or down.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            grips.Add(new TelrarexGripData { GripPoint = InsertionPoint, Id = InsertionGripId });
            grips.Add(new TelrarexGripData { GripPoint = LeaderPoint, Id = LeaderGripId });
            grips.Add(new TelrarexGripData { GripPoint = TextPosition, Id = TextGripId });
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            foreach (TelrarexGripData grip in grips)
            {
                switch (grip.Id)
                {
                    case InsertionGripId:
                        InsertionPoint += offset;
                        LeaderPoint += offset;
                        TextPosition += offset;
                        break;
                    case LeaderGripId:
                        Vector3d along = XAxis * offset.DotProduct(XAxis);
                        LeaderPoint += along;
                        TextPosition += along;
                        break;
                    case TextGripId:
                        TextPosition += YAxis * offset.DotProduct(YAxis);
                        break;
                }
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// The shelf starts at the text position and runs away from the insertion point; the style
        /// gives the text's distance from the shelf ends and from the shelf.
        /// </summary>
        private TextBlockHelper GetTextBlockHelper(double side, ILevelMarkStyle style)
        {
            Plane plane = BaseEntity.GetPlane();
            TextBlockHelper block = new TextBlockHelper
            {
                Text = string.IsNullOrEmpty(OverrideText) ? FormatLevel(Value, Prec, ShowPlusSign, style != null ? style.DecimalSeparator : null) : OverrideText,
                Text2 = CommentText,
                TextStyle = TextStyle,
                TextHeight = ScaledTextHeight,
                TextHeight2 = TextHeightSmall * _overallScale,
                Alignment = TextAlignmentType.LeftAlignment,
                MaskBackground = MaskBackground,
                Plane = plane,
                Position = TextPosition.Convert2d(plane),
                Rotation = side < 0 ? Math.PI : 0,
                Owner = BaseEntity
            };
            if (style != null)
            {
                block.HorizontalOffset = style.TextIndent * _overallScale;
                block.VerticalOffset = style.TextElevation * _overallScale;
            }
            return block;
        }

        /// <summary>
        /// A level with prec decimals and the given separator, e.g. 1.25 with 3 and "," gives
        /// "1,250", or "+1,250" with the plus sign shown. A value that rounds to zero has no minus.
        /// </summary>
        internal static string FormatLevel(double value, int prec, bool showPlusSign, string decimalSeparator)
        {
            double rounded = Math.Round(value, prec);
            if (rounded == 0)
                rounded = 0;
            string text = rounded.ToString("F" + prec, GetCultureInfo(decimalSeparator));
            return showPlusSign && rounded > 0 ? "+" + text : text;
        }

        #endregion
    }
}
