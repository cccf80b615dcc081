using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Properties;

namespace Telrarex.Entities
{
    /// <summary>
    /// Hole filling drawn from a circle. The circle keeps the nominal size of the hole (its radius
    /// is half of Diameter) and the hole is drawn OverallScale times larger, so a plain circle
    /// converted at scale 100 keeps its look. Around it: the filled quarters of FillingType, the two
    /// axes overhanging the hole and, when ShowScrew is on, the screw as a three-quarter arc
    /// ScrewOffset inside the hole. The quarters are named in the frame whose X axis points from
    /// the centre towards Direction.
    /// </summary>
    public class HoleFilling : ExactWrapper<Circle>, IHoleFilling
    {
        #region Fields

        private HoleFillingType _fillingType = HoleFillingType.TLQuarter | HoleFillingType.BRQuarter;
        // A plain circle converted to a hole is given no direction, so it keeps the X axis.
        private Point3d _direction = new Point3d(1, 0, 0);
        private bool _showScrew;
        private double _screwOffset = 0.5;

        private const int CenterGripId = 0;
        private const int DirectionGripId = 1;

        #endregion

        #region Constructors

        public HoleFilling(Entity acadEnt) : base(acadEnt)
        {
        }

        public HoleFilling(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Resources.HoleFilling; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, HoleFillingType.TLQuarter | HoleFillingType.BRQuarter)]
        public HoleFillingType FillingType
        {
            get { OnProperty(); return _fillingType; }
            set { OnProperty(); _fillingType = value; }
        }

        public Point3d Position
        {
            get { return BaseEntity.Center; }
            set { BaseEntity.Center = value; }
        }

        /// <summary>
        /// The end of a unit vector from the origin, e.g. (1,0,0) for the X axis.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataXCoordinate)]
        public Point3d Direction
        {
            get { OnProperty(); return _direction; }
            set { OnProperty(); _direction = value; }
        }

        /// <summary>
        /// Nominal diameter, kept as the circle's radius times two.
        /// </summary>
        public double Diameter
        {
            get { return BaseEntity.Radius * 2.0; }
            set { BaseEntity.Radius = value / 2.0; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, false)]
        public bool ShowScrew
        {
            get { OnProperty(); return _showScrew; }
            set { OnProperty(); _showScrew = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 0.5)]
        public double ScrewOffset
        {
            get { OnProperty(); return _screwOffset; }
            set { OnProperty(); _screwOffset = value; }
        }

        private double ScaledRadius
        {
            get { return BaseEntity.Radius * OverallScale; }
        }

        /// <summary>
        /// Style sizes are zero without a hole filling style.
        /// </summary>
        private double ScaledAxisOverhang
        {
            get
            {
                IHoleFillingStyle style = Style as IHoleFillingStyle;
                return style != null ? style.AxisOverhang * OverallScale : 0d;
            }
        }

        private double ScrewAngle
        {
            get
            {
                IHoleFillingStyle style = Style as IHoleFillingStyle;
                return style != null ? style.ScrewAngle : 0d;
            }
        }

        /// <summary>
        /// Direction laid into the plane of the circle.
        /// </summary>
        private Vector3d XAxis
        {
            get
            {
                Vector3d normal = BaseEntity.Normal;
                return normal.CrossProduct(Direction.GetAsVector()).CrossProduct(normal).GetNormal();
            }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.HoleFillingGuid);
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            Point3d center = Position;
            Vector3d normal = BaseEntity.Normal;
            Vector3d xAxis = XAxis;
            Vector3d yAxis = normal.CrossProduct(xAxis);
            double radius = ScaledRadius;

            wd.Geometry.Circle(center, radius, normal);

            // Each quarter is a filled sector swept a right angle counter-clockwise from its
            // start: TR from +X, TL from +Y, BL from -X, BR from -Y.
            HoleFillingType[] quarters = { HoleFillingType.TRQuarter, HoleFillingType.TLQuarter, HoleFillingType.BLQuarter, HoleFillingType.BRQuarter };
            FillType fill = wd.SubEntityTraits.FillType;
            wd.SubEntityTraits.FillType = FillType.FillAlways;
            for (int i = 0; i < quarters.Length; i++)
            {
                if ((FillingType & quarters[i]) != 0)
                    wd.Geometry.CircularArc(center, radius, normal, xAxis.RotateBy(i * Math.PI / 2, normal), Math.PI / 2, ArcType.ArcSector);
            }
            wd.SubEntityTraits.FillType = fill;

            double axisHalfLength = radius + ScaledAxisOverhang;
            wd.Geometry.WorldLine(center - xAxis * axisHalfLength, center + xAxis * axisHalfLength);
            wd.Geometry.WorldLine(center - yAxis * axisHalfLength, center + yAxis * axisHalfLength);

            // The screw is open over one quarter; ScrewAngle turns the opening off the axes.
            if (ShowScrew)
            {
                wd.Geometry.CircularArc(center, radius - ScrewOffset * OverallScale, normal, xAxis.RotateBy(ScrewAngle, normal), 1.5 * Math.PI, ArcType.ArcSimple);
            }
            return true;
        }

        /// <summary>
        /// Grip 0 is the centre; grip 1 sits on the hole towards Direction and turns it.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            grips.Add(new TelrarexGripData { GripPoint = Position, Id = CenterGripId });
            grips.Add(new TelrarexGripData { GripPoint = Position + XAxis * ScaledRadius, Id = DirectionGripId });
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            foreach (TelrarexGripData grip in grips)
            {
                switch (grip.Id)
                {
                    case CenterGripId:
                        Position += offset;
                        break;
                    case DirectionGripId:
                        Direction = Point3d.Origin + (grip.GripPoint + offset - Position).GetNormal();
                        break;
                }
            }
            SaveXProp();
        }

        /// <summary>
        /// Turns Direction with the hole. The scale of the transform goes into OverallScale only,
        /// so the circle is given its nominal radius back.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            double radius = BaseEntity.Radius;
            Direction = Point3d.Origin + Direction.GetAsVector().TransformBy(transform).GetNormal();
            base.TransformBy(transform);
            BaseEntity.Radius = radius;
            SaveXProp();
        }

        #endregion
    }
}
