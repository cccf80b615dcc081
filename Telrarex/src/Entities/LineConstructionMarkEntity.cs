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
    /// Construction line mark drawn from a multileader whose first leader line holds the start and
    /// the end of the line as its first two vertices. The texts are centred on the line, or on its extension, DistFromEndLine
    /// beyond the end (in units of OverallScale; negative is back towards the start), the main text
    /// above the line and the secondary text below it, both running along the line. The line is
    /// drawn on under the texts.
    /// </summary>
    public class LineConstructionMark : TextualLeader
    {
        #region Fields

        private double _distFromEndLine;

        private const int StartGripId = 0;
        private const int EndGripId = 1;
        private const int TextGripId = 2;

        #endregion

        #region Constructors

        /// <summary>
        /// A new mark (setToDefault) takes the default values and the default style.
        /// </summary>
        public LineConstructionMark(Entity acadEnt, bool setToDefault) : base(acadEnt)
        {
            if (setToDefault)
                SetToDefault();
        }

        public LineConstructionMark(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Resources.LineConstructionMark; }
        }

        public string MainText
        {
            get { return Get2TextParts()[0]; }
            set { Set2TextParts(value, SecondaryText); }
        }

        public string SecondaryText
        {
            get { return Get2TextParts()[1]; }
            set { Set2TextParts(MainText, value); }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 0.0)]
        public double DistFromEndLine
        {
            get { OnProperty(); return _distFromEndLine; }
            set { OnProperty(); _distFromEndLine = value; }
        }

        public Point3d ptStartLine
        {
            get { return BaseEntity.GetFirstVertex(GetFirstLeaderLineIndex()); }
        }

        /// <summary>
        /// The second vertex.
        /// </summary>
        private Point3d ptEndLine
        {
            get { return BaseEntity.GetVertex(GetFirstLeaderLineIndex(), 1); }
        }

        private Vector3d LineDirection
        {
            get { return (ptEndLine - ptStartLine).GetNormal(); }
        }

        /// <summary>
        /// Centre of the texts.
        /// </summary>
        private Point3d TextPoint
        {
            get { return ptEndLine + LineDirection * DistFromEndLine * _overallScale; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The point projected onto the line (see GetProjectedPoint).
        /// </summary>
        public Point3d GetProjectionPoint(Point3d point)
        {
            return GetProjectedPoint(point, ptStartLine, ptEndLine, BaseEntity.Normal);
        }

        /// <summary>
        /// Puts the texts at the projection of the point onto the line.
        /// </summary>
        public void SetDistFromEndLine(Point3d point)
        {
            DistFromEndLine = (GetProjectionPoint(point) - ptEndLine).DotProduct(LineDirection) / _overallScale;
        }

        /// <summary>
        /// Brings the multileader's own text to where the mark draws it: at the text point, turned
        /// along the line.
        /// </summary>
        public void UpdateBaseEntity()
        {
            ContentsRotation = LineDirection.Convert2d(BaseEntity.GetPlane()).Angle;
            BaseEntity.TextLocation = TextPoint;
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.LineConstructionMarkGuid);
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            Plane plane = BaseEntity.GetPlane();
            Point3d start = ptStartLine;
            Vector3d direction = LineDirection;
            double lineLength = start.DistanceTo(ptEndLine);

            // Without text content (while the line is being placed) only the line is drawn.
            if (BaseEntity.ContentType != ContentType.MTextContent)
            {
                wd.Geometry.WorldLine(start, ptEndLine);
                return true;
            }

            double textAt = (TextPoint - start).DotProduct(direction);
            TextBlockHelper block = implGetTextBlockHelper(false, MainText, SecondaryText);
            block.Rotation = direction.Convert2d(plane).Angle;
            block.DrawOnlyTexts = true;
            double textLength = block.GetEndPoint().DistanceTo(new Point3d(plane, block.Position));
            block.Position = (start + direction * (textAt - textLength / 2)).Convert2d(plane);

            wd.Geometry.WorldLine(start + direction * Math.Min(0, textAt - textLength / 2), start + direction * Math.Max(lineLength, textAt + textLength / 2));
            block.CommonDraw(wd);
            return true;
        }

        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            grips.Add(new TelrarexGripData { GripPoint = ptStartLine, Id = StartGripId });
            grips.Add(new TelrarexGripData { GripPoint = ptEndLine, Id = EndGripId });
            grips.Add(new TelrarexGripData { GripPoint = TextPoint, Id = TextGripId });
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            int line = GetFirstLeaderLineIndex();
            foreach (TelrarexGripData grip in grips)
            {
                switch (grip.Id)
                {
                    case StartGripId:
                        BaseEntity.SetFirstVertex(line, ptStartLine + offset);
                        break;
                    case EndGripId:
                        BaseEntity.SetVertex(line, 1, ptEndLine + offset);
                        break;
                    case TextGripId:
                        SetDistFromEndLine(TextPoint + offset);
                        break;
                }
            }
            UpdateBaseEntity();
            SaveXProp();
        }

        #endregion
    }
}
