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
    /// Level mark on a plan: the value written at the insertion point (the contents position of
    /// the multileader), underlined or boxed as BorderType says, with the style's gap between the
    /// text and the border. A leader line, when the multileader has one, is drawn from its first
    /// vertex, marked by a dot of the style's marker radius, to the insertion point.
    /// </summary>
    public class LevelMarkOnPlan : TextualLeader, ILevelMarkOnPlan
    {
        #region Fields

        private double _value;
        private bool _showPlusSign;
        private LevelMarkOnPlaneBorderType _borderType = LevelMarkOnPlaneBorderType.None;

        /// <summary>
        /// Decimal places of the value, as in the "0.000" a new mark starts with.
        /// </summary>
        private const int Precision = 3;

        private const int ContentsGripId = 0;
        /// <summary>
        /// The grip at the first vertex of a leader line has this id plus the line index.
        /// </summary>
        private const int FirstLineGripId = 1000;

        #endregion

        #region Constructors

        public LevelMarkOnPlan(Entity acadEnt) : base(acadEnt)
        {
        }

        public LevelMarkOnPlan(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Resources.LevelMarkOnPlan; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 0.0)]
        public double Value
        {
            get { OnProperty(); return _value; }
            set { OnProperty(); _value = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, false)]
        public bool ShowPlusSign
        {
            get { OnProperty(); return _showPlusSign; }
            set { OnProperty(); _showPlusSign = value; }
        }

        public Point3d InsertionPoint
        {
            get { return ContentsPosition; }
            set { ContentsPosition = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, LevelMarkOnPlaneBorderType.None)]
        public LevelMarkOnPlaneBorderType BorderType
        {
            get { OnProperty(); return _borderType; }
            set { OnProperty(); _borderType = value; }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.LevelMarkOnPlanGuid);
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            ILevelMarkOnPlanStyle style = Style as ILevelMarkOnPlanStyle;
            TextBlockHelper block = implGetTextBlockHelper(false, LevelMark.FormatLevel(Value, Precision, ShowPlusSign, style != null ? style.DecimalSeparator : null), string.Empty);
            if (style != null)
            {
                block.HorizontalOffset = style.Gap * _overallScale;
                block.VerticalOffset = style.Gap * _overallScale;
            }
            // The shelf of the text block is the underline.
            block.DrawOnlyTexts = BorderType != LevelMarkOnPlaneBorderType.Underline;
            block.CommonDraw(wd);

            if (BorderType == LevelMarkOnPlaneBorderType.Box)
            {
                Point3d[] box = block.BoundingBox;
                for (int i = 0; i < box.Length; i++)
                    wd.Geometry.WorldLine(box[i], box[(i + 1) % box.Length]);
            }

            double markerRadius = style != null ? style.MarkerRadius * _overallScale : 0;
            foreach (int line in GetLeaderLineIndexes())
            {
                Point3d head = BaseEntity.GetFirstVertex(line);
                wd.Geometry.WorldLine(head, ContentsPosition);
                FillType fill = wd.SubEntityTraits.FillType;
                wd.SubEntityTraits.FillType = FillType.FillAlways;
                wd.Geometry.Circle(head, markerRadius, BaseEntity.Normal);
                wd.SubEntityTraits.FillType = fill;
            }
            return true;
        }

        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            grips.Add(new TelrarexGripData { GripPoint = ContentsPosition, Id = ContentsGripId });
            foreach (int line in GetLeaderLineIndexes())
                grips.Add(new TelrarexGripData { GripPoint = BaseEntity.GetFirstVertex(line), Id = FirstLineGripId + line });
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            foreach (TelrarexGripData grip in grips)
            {
                if (grip.Id == ContentsGripId)
                    ContentsPosition += offset;
                else
                    BaseEntity.SetFirstVertex(grip.Id - FirstLineGripId, BaseEntity.GetFirstVertex(grip.Id - FirstLineGripId) + offset);
            }
        }

        #endregion
    }
}
