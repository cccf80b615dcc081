/*
 * Turns an AutoCAD polyline into a boundary symbol drawn on one side of the contour. There are
 * five styles: a pattern hatch band, a ground hatch band, perpendicular strokes, a chain of
 * insulation arcs, or solid waterproofing dashes. Style parameters live in fields mirrored to
 * extended data through XProperty attributes, with OnProperty called on each access and SaveXProp
 * writing changes back. WorldDraw calls Explode, which adds a copy of the base polyline and then
 * dispatches on BoundaryType to a Draw method. Most Draw methods hand a per-segment callback to
 * PolylineHelper.DrawOffsetForm. The sign of StripeDirection chooses the side, and a direction
 * grip, a drag across the contour and a mirroring transform each negate it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using DisposableWrapper = Autodesk.AutoCAD.Runtime.DisposableWrapper;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Telrarex.Common;
using Telrarex.Helpers;
using Telrarex.Properties;

namespace Telrarex.Entities
{
    /// <summary>
    /// Wraps a Polyline via ExactWrapper. Drawing sizes are the stored values multiplied by the
    /// inherited _overallScale, while validity checks use the unscaled values.
    /// </summary>
    public class BoundingForm : ExactWrapper<Polyline>, IBoundingForm, IMoniker
    {
        #region inner types and fields
        
        /// <summary>
        /// Static, so one value is shared by every instance. It is written from the BoundaryType
        /// setter, but only when the instance's own type field is already non-zero.
        /// </summary>
        public static BoundingFormType BoundingFormType = BoundingFormType.BoundaryHatching;
        /// <summary>
        /// Backing field for Direction, read directly by InvertLookDirection.
        /// </summary>
        private SectionLookDirection _lookDirection;
        private BoundingFormType m_boundaryType;
        private HatchPattern m_hatchPattern;
        private double m_stripeHeight;
        private double m_stripeStep;
        private double m_elementHeight;
        private double m_stepCoefficient;
        private double m_bulgeCoefficient;
        private double m_stripeLength;
        private double m_spaceLength;
        private double m_lineWidth;
        private double m_hatchStripeHeight;
        private double m_hatchStripeStep;
        private double m_hatchStripeAngle;
        private double m_groundStripeHeight;
        private double m_groundStripeStep;
        private double m_groundStripeAngle;
        /// <summary>
        /// Multiplier for every offset and normal in the drawing code. The attribute default is -1,
        /// and it is only ever negated, so its magnitude is kept and only the side changes.
        /// </summary>
        private int m_stripeDirection;

        /// <summary>
        /// Extra grip placed beside the contour. Clicking it flips the decoration to the other side
        /// of the polyline without any drag.
        /// </summary>
        private class B_DirectionGripPoint : Telrarex.GripPoints.TelrarexDirectedGripData
        {
            /// <summary>
            /// Set in GetGripPoints to the reverse of the outward offset direction at the grip.
            /// </summary>
            public Vector3d Direction { get; set; }
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                // Works in its own transaction on the active document, because a hot-grip callback
                // receives only an ObjectId, not an open object.
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var wrapper = EntityWrapper.GetWrapper(obj as Entity);
                    if (wrapper != null && wrapper is BoundingForm)
                    {
                        var bform = (BoundingForm)wrapper;
                        // Reloads the stored properties first, so the negation acts on the
                        // persisted value rather than on possibly stale fields, then saves the
                        // flipped value back.
                        bform.LoadXProp();
                        bform.StripeDirection = -bform.StripeDirection;
                        bform.SaveXProp();
                    }
                    // Committed even when the object was not a BoundingForm, in which case nothing
                    // was changed.
                    tr.Commit();
                }
                // Returning GripHotToWarm sets the grip back to warm instead of starting a
                // stretch, so a click only toggles the side.
                return GripData.ReturnValue.GripHotToWarm;
            }
        }

        #endregion
        #region constructors

        public BoundingForm(Entity acadEnt)
            : base(acadEnt) { }

        public BoundingForm(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule) { }

        #endregion
        #region direction methods and properties
        /// <summary>
        /// Group code 1070 is the DXF 16-bit integer xdata type, so the enum is persisted as a
        /// short.
        /// </summary>
        [XProperty(1070, SectionLookDirection.LeftToRight)]
        public SectionLookDirection Direction
        {
            get
            {
                // Every persisted property in this class calls OnProperty before touching its
                // field, on both get and set.
                this.OnProperty();
                return _lookDirection;
            }
            set
            {
                this.OnProperty();
                _lookDirection = value;
            }
        }

        /// <summary>
        /// Toggles between the two look directions, reading the field directly and writing through
        /// the property so OnProperty runs. It does not call SaveXProp itself. It returns the new
        /// value.
        /// </summary>
        public SectionLookDirection InvertLookDirection()
        {
            SectionLookDirection newDirection = (_lookDirection == SectionLookDirection.LeftToRight)
                ? SectionLookDirection.RightToLeft
                : SectionLookDirection.LeftToRight;

            Direction = newDirection;

            return newDirection;
        }

        #endregion

        /// <summary>
        /// Display name chosen from the resource strings by BoundaryType. Any enum value outside
        /// the five known styles gets the generic BoundingForm name.
        /// </summary>
        public override string EntityName
        {
            get
            {
                switch (BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        return Resources.BoundingForming;
                    case BoundingFormType.GroundBoundary:
                        return Resources.GroundBoundary;
                    case BoundingFormType.HatchStrip:
                        return Resources.HatchStrip;
                    case BoundingFormType.ThermoInsulation:
                        return Resources.ThermoInsulation;
                    case BoundingFormType.Waterproofing:
                        return Resources.Waterproofing;
                    default:
                        return Resources.BoundingForm;
                }
            }
        }

        /// <summary>
        /// Selects which of the five drawing routines Explode runs and which fields the palette
        /// properties map to.
        /// </summary>
        [XProperty(1070, BoundingFormType.BoundaryHatching)]
        public BoundingFormType BoundaryType 
        {
            get
            {
                this.OnProperty();
                return m_boundaryType;
            }
            set
            {
                this.OnProperty();
                
                // The static default is updated only when this instance's stored type is not the
                // enum's zero value. A first assignment onto a zero-valued field therefore leaves
                // the static untouched.
                if (m_boundaryType != 0)
                {
                    BoundingForm.BoundingFormType = value;
                }
                m_boundaryType = value;
            }
        }

        [XProperty(1070, HatchPattern.Ansi31)]
        public HatchPattern HatchPattern
        {
            get
            {
                this.OnProperty();
                return m_hatchPattern;
            }
            set
            {
                this.OnProperty();
                m_hatchPattern = value;
            }
        }

        /// <summary>
        /// Maps the enum to AutoCAD hatch pattern names passed to DrawHatchInArea. Unknown values
        /// fall back to ANSI31, the same as the attribute default.
        /// </summary>
        public string HatchPatternName
        {
            get
            {
                switch (this.HatchPattern)
                {
                    case HatchPattern.Ansi31:
                        return "ANSI31";
                    case HatchPattern.Ansi32:
                        return "ANSI32";
                    case HatchPattern.Ansi34:
                        return "ANSI34";
                    case HatchPattern.Ansi37:
                        return "ANSI37";
                    case HatchPattern.Angle:
                        return "ANGLE";
                    case HatchPattern.Dots:
                        return "DOTS";
                    case HatchPattern.Net:
                        return "NET";
                    case HatchPattern.Solid:
                        return "SOLID";
                    case HatchPattern.ArB816:
                        return "AR-B816";
                    case HatchPattern.ArConc:
                        return "AR-CONC";
                    case HatchPattern.ArSand:
                        return "AR-SAND";
                    case HatchPattern.ArHbone:
                        return "AR-HBONE";
                    case HatchPattern.Earth:
                        return "EARTH";
                    case HatchPattern.GOSTGround:
                        return "GOST_GROUND";
                    case HatchPattern.Gravel:
                        return "GRAVEL";
                    default:
                        return "ANSI31";
                }
            }
        }

        /// <summary>
        /// One palette entry that edits whichever height field the current style uses. For example,
        /// with GroundBoundary, setting 3 writes m_groundStripeHeight. ThermoInsulation and
        /// Waterproofing read as 0, and a write to them is discarded.
        /// </summary>
        public double StripeHeightForPalette
        {
            get
            {
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        return m_hatchStripeHeight;

                    case BoundingFormType.GroundBoundary:
                        return m_groundStripeHeight;

                    case BoundingFormType.HatchStrip:
                        return m_stripeHeight;

                    default:
                        return 0;
                }
            }
            set
            {
                // Zero and negative values are rejected before OnProperty, even when the current
                // style would then ignore the value.
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        m_hatchStripeHeight = value;
                        break;

                    case BoundingFormType.GroundBoundary:
                        m_groundStripeHeight = value;
                        break;

                    case BoundingFormType.HatchStrip:
                        m_stripeHeight = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Same routing as StripeHeightForPalette, but for the step fields. A non-positive value
        /// throws InvalidData regardless of style.
        /// </summary>
        public double StripeStepForPalette
        {
            get
            {
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        return m_hatchStripeStep;

                    case BoundingFormType.GroundBoundary:
                        return m_groundStripeStep;

                    case BoundingFormType.HatchStrip:
                        return m_stripeStep;

                    default:
                        return 0;
                }
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        m_hatchStripeStep = value;
                        break;

                    case BoundingFormType.GroundBoundary:
                        m_groundStripeStep = value;
                        break;

                    case BoundingFormType.HatchStrip:
                        m_stripeStep = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the two hatch styles have an angle, and other styles read 0. Unlike height and
        /// step, any value, including negative, is accepted.
        /// </summary>
        public double StripeAngleForPalette
        {
            get
            {
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        return m_hatchStripeAngle;

                    case BoundingFormType.GroundBoundary:
                        return m_groundStripeAngle;

                    default:
                        return 0;
                }
            }
            set
            {
                this.OnProperty();
                switch (this.BoundaryType)
                {
                    case BoundingFormType.BoundaryHatching:
                        m_hatchStripeAngle = value;
                        break;

                    case BoundingFormType.GroundBoundary:
                        m_groundStripeAngle = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Stroke length for HatchStrip, i.e. the offset distance passed to DrawStripes and the
        /// grip distance in GetExtraGripPoint.
        /// </summary>
        [XProperty(1040, 10.0)]
        public double StripeHeight
        {
            get
            {
                this.OnProperty();
                return m_stripeHeight;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_stripeHeight = value;
            }
        }

        /// <summary>
        /// Each Scaled property multiplies the stored value by _overallScale. Drawing and grip
        /// placement use these, so a scale of 2 doubles every stroke, band and gap.
        /// </summary>
        private double ScaledStripeHeight
        {
            get { return m_stripeHeight * _overallScale; }
        }

        /// <summary>
        /// Distance between consecutive HatchStrip strokes along the contour.
        /// </summary>
        [XProperty(1040, 5.0)]
        public double StripeStep
        {
            get
            {
                this.OnProperty();
                return m_stripeStep;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_stripeStep = value;
            }
        }

        private double ScaledStripeStep
        {
            get { return m_stripeStep * _overallScale; }
        }

        /// <summary>
        /// Full thickness of the ThermoInsulation band. DrawThermoSegment keeps its arcs within
        /// this distance from the contour.
        /// </summary>
        [XProperty(1040, 10.0)]
        public double ElementHeight
        {
            get
            {
                this.OnProperty();
                return m_elementHeight;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_elementHeight = value;
            }
        }

        private double ScaledElementHeight
        {
            get { return m_elementHeight * _overallScale; }
        }

        /// <summary>
        /// Multiplied by STEPMULTIPLIER in DrawThermoSegment. The default 1.5 at scale 1 gives one
        /// arc cell every 15 units of contour.
        /// </summary>
        [XProperty(1040, 1.5)]
        public double StepCoefficient
        {
            get
            {
                this.OnProperty();
                return m_stepCoefficient;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_stepCoefficient = value;
            }
        }

        private double ScaledStepCoefficient
        {
            get { return m_stepCoefficient * _overallScale; }
        }

        /// <summary>
        /// Multiplied by BULGEMULTIPLIER to give the arc radius in DrawThermoSegment. The default
        /// 0.2 at scale 1 gives a radius of 2.
        /// </summary>
        [XProperty(1040, 0.2)]
        public double BulgeCoefficient
        {
            get
            {
                this.OnProperty();
                return m_bulgeCoefficient;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_bulgeCoefficient = value;
            }
        }

        private double ScaledBulgeCoefficient
        {
            get { return m_bulgeCoefficient * _overallScale; }
        }

        /// <summary>
        /// Length of each solid waterproofing dash. Together with SpaceLength it forms one section:
        /// 8 + 6 = 14 units by default.
        /// </summary>
        [XProperty(1040, 8.0)]
        public double StripeLength
        {
            get
            {
                this.OnProperty();
                return m_stripeLength;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_stripeLength = value;
            }
        }

        private double ScaledStripeLength
        {
            get { return m_stripeLength * _overallScale; }
        }

        /// <summary>
        /// Gap between waterproofing dashes, also used to centre the dash run on each segment.
        /// </summary>
        [XProperty(1040, 6.0)]
        public double SpaceLength
        {
            get
            {
                this.OnProperty();
                return m_spaceLength;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_spaceLength = value;
            }
        }

        private double ScaledSpaceLength
        {
            get { return m_spaceLength * _overallScale; }
        }

        /// <summary>
        /// Offset distance of the waterproofing dashes, i.e. how far each solid dash extends from
        /// the contour.
        /// </summary>
        [XProperty(1040, 2.0)]
        public double LineWidth
        {
            get
            {
                this.OnProperty();
                return m_lineWidth;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_lineWidth = value;
            }
        }

        private double ScaledLineWidth
        {
            get { return m_lineWidth * _overallScale; }
        }

        /// <summary>
        /// Width of the BoundaryHatching band measured from the contour.
        /// </summary>
        [XProperty(1040, 4.0)]
        public double HatchStripeHeight
        {
            get
            {
                this.OnProperty();
                return m_hatchStripeHeight;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_hatchStripeHeight = value;
            }
        }

        private double ScaledHatchStripeHeight
        {
            get { return m_hatchStripeHeight * _overallScale; }
        }

        /// <summary>
        /// Passed as the hatch pattern scale (after scaling) for BoundaryHatching.
        /// </summary>
        [XProperty(1040, 4.5)]
        public double HatchStripeStep
        {
            get
            {
                this.OnProperty();
                return m_hatchStripeStep;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_hatchStripeStep = value;
            }
        }

        private double ScaledHatchStripeStep
        {
            get { return m_hatchStripeStep * _overallScale; }
        }

        /// <summary>
        /// Stored and passed to DrawHatchInArea without scaling.
        /// </summary>
        [XProperty(1040, 0)]
        public double HatchStripeAngle
        {
            get
            {
                this.OnProperty();
                return m_hatchStripeAngle;
            }
            set
            {
                this.OnProperty();
                m_hatchStripeAngle = value;
            }
        }

        /// <summary>
        /// Width of the GroundBoundary band. The pattern itself is always GOST_GROUND, whatever
        /// HatchPattern holds.
        /// </summary>
        [XProperty(1040, 4.0)]
        public double GroundStripeHeight
        {
            get
            {
                this.OnProperty();
                return m_groundStripeHeight;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_groundStripeHeight = value;
            }
        }

        private double ScaledGroundStripeHeight
        {
            get { return m_groundStripeHeight * _overallScale; }
        }

        /// <summary>
        /// Explode divides the scaled value by 10 before use, so the default 4.5 at scale 1 becomes
        /// a pattern scale of 0.45.
        /// </summary>
        [XProperty(1040, 4.5)]
        public double GroundStripeStep
        {
            get
            {
                this.OnProperty();
                return m_groundStripeStep;
            }
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidData);
                this.OnProperty();
                m_groundStripeStep = value;
            }
        }

        private double ScaledGroundStripeStep
        {
            get { return m_groundStripeStep * _overallScale; }
        }

        [XProperty(1040, 0)]
        public double GroundStripeAngle
        {
            get
            {
                this.OnProperty();
                return m_groundStripeAngle;
            }
            set
            {
                this.OnProperty();
                m_groundStripeAngle = value;
            }
        }

        /// <summary>
        /// Group code 1071 is the DXF 32-bit integer xdata type.
        /// </summary>
        [XProperty(1071, -1)]
        public int StripeDirection
        {
            get
            {
                this.OnProperty();
                return m_stripeDirection;
            }
            set
            {
                this.OnProperty();
                m_stripeDirection = value;
            }
        }

        /// <summary>
        /// Turn the small user coefficients into drawing units for the insulation pattern.
        /// </summary>
        private const int STEPMULTIPLIER = 10;
        private const int BULGEMULTIPLIER = 10;

        #region EntityWrapper Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.BoundingFormGuid);
        }

        /// <summary>
        /// Version stamp 0x100 (256). Entities carrying another version are passed to
        /// ConvertOldVersion.
        /// </summary>
        public override int CurrentVersion
        {
            get { return 0x100; }
        }

        /// <summary>
        /// Opens the entity for write in its own transaction so SaveXProp can rewrite the extended
        /// data in the current layout, then commits.
        /// </summary>
        protected override void ConvertOldVersion(int oldVersion, Database db)
        {
            var tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                SaveXProp();
                tr.Commit();
            }
        }

        /// <summary>
        /// Keeps the base grips and appends one direction grip with Id 0. MoveGripPointsAt
        /// recognises that Id to handle drags of this grip.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            base.GetGripPoints(grips, curViewUnitSize, gripSize, curViewDir, bitFlags);

            Vector3d direction;
            var gripPoint = GetExtraGripPoint(out direction);
            var dGrip = new B_DirectionGripPoint
            {
                GripPoint = gripPoint,
                Id = 0,
                Direction = -direction,
            };
            grips.Add(dGrip);
        }

        /// <summary>
        /// Puts the grip at the midpoint of the first segment, pushed out to the outer edge of the
        /// decoration. Example: a line along +X with normal +Z gives X×Z = −Y, and StripeDirection
        /// −1 turns this into +Y. With a scaled hatch height of 4, the grip lands 4 units above the
        /// midpoint.
        /// </summary>
        public Point3d GetExtraGripPoint(out Vector3d direction)
        {
            // Styles outside the switch keep length 0, which puts the grip on the contour itself.
            double length = 0;
            switch (BoundaryType)
            {
                case BoundingFormType.BoundaryHatching:
                    length = ScaledHatchStripeHeight;
                    break;

                case BoundingFormType.GroundBoundary:
                    length = ScaledGroundStripeHeight;
                    break;

                case BoundingFormType.HatchStrip:
                    length = ScaledStripeHeight;
                    break;

                case BoundingFormType.ThermoInsulation:
                    length = ScaledElementHeight;
                    break;

                case BoundingFormType.Waterproofing:
                    length = ScaledLineWidth;
                    break;
            }

            // лишняя строка, но пусть инициализируются
            Point3d p;
            p = new Point3d();
            direction = new Vector3d();

            // только чтобы получить сегмент
            Curve2d segment;
            // Only the returned index is used. An index at or past the segment count means there
            // is no usable segment, and the origin is returned with a zero direction.
            int i1 = BaseEntity.GetSegment(0, out segment);

            if (i1 >= BaseEntity.GetSegmentsNumber())
            {
                return p;
            }

            var segment1 = BaseEntity.GetSegmentType(i1);

            if (segment1 == SegmentType.Arc)
            {
                var arc = BaseEntity.GetArcSegmentAt((int)i1);

                // длина первого сегмента
                var dist = arc.GetLength(arc.StartAngle, arc.EndAngle, 0);
                // Distances are measured from the polyline start, so this is the midpoint of the
                // first segment whenever that segment starts the polyline.
                p = BaseEntity.GetPointAtDist(dist / 2.0);
                // Tangent crossed with the normal gives the in-plane perpendicular. It is negated
                // here so that arcs agree with the line branch, whose direction is not negated.
                direction = -(arc.GetTangent(p).Direction.CrossProduct(BaseEntity.Normal));
                // Normalised and then signed, so the offset below equals exactly length.
                direction = direction / direction.Length * StripeDirection;
            }
            else if (segment1 == SegmentType.Line)
            {
                var line = BaseEntity.GetLineSegmentAt((int)i1);
                var dist = line.Length;
                p = BaseEntity.GetPointAtDist(dist / 2.0);
                // Line.Direction is a unit vector perpendicular to the normal, so the cross
                // product is already unit length.
                direction = line.Direction.CrossProduct(BaseEntity.Normal) * StripeDirection;
            }

            return p + direction * length;
        }

        /// <summary>
        /// Handles drags of the direction grip here and forwards all non-Telrarex grips to the base
        /// class. A Telrarex grip whose Id is not 0 is neither handled nor forwarded.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {  
            GripDataCollection newGrips = new GripDataCollection();

            foreach (GripData p in grips)
            {
                if (p is Telrarex.GripPoints.TelrarexGripData)
                {
                    Telrarex.GripPoints.TelrarexGripData gripData = p as Telrarex.GripPoints.TelrarexGripData;
                    
                    if (gripData.Id == 0)
                    {
                        // A zero-length drag cannot cross the contour, so it is skipped.
                        if (offset.IsZeroLength())
                        {
                            continue;
                        }
                        // только чтобы получить сегмент
                        Curve2d segment1;
                        int i1 = BaseEntity.GetSegment(0, out segment1);

                        if (i1 >= BaseEntity.GetSegmentsNumber())
                        {
                            continue;
                        }

                        var segment2 = BaseEntity.GetSegmentType(i1);
                        bool isDirectionChanged = false;
                        if (segment2 == SegmentType.Arc)
                        {
                            var arc = BaseEntity.GetArcSegmentAt((int)i1);
                            // The probe runs from the grip position along the drag vector. If it
                            // meets the first segment, the grip was pulled across the contour, and
                            // the decoration switches sides.
                            var intersect = arc.IntersectWith(new LineSegment3d(gripData.GripPoint, offset));

                            // IntersectWith yields null or an empty array when there is no
                            // crossing, so both count as no change.
                            if (intersect != null && intersect.Length > 0)
                            {
                                isDirectionChanged = true;
                            }
                            
                        }
                        else if (segment2 == SegmentType.Line)
                        {
                            var line = BaseEntity.GetLineSegmentAt((int)i1);
                            var intersect = line.IntersectWith(new LineSegment3d(gripData.GripPoint, offset));

                            if (intersect != null && intersect.Length > 0)
                            {
                                isDirectionChanged = true;
                            }
                        }

                        if (isDirectionChanged)
                        {
                            StripeDirection = -StripeDirection;
                            // Saved at once, because grip edits do not go through the property
                            // palette.
                            this.SaveXProp();
                        }
                    }
                }
                else
                {
                    newGrips.Add(p);
                }
            }
            // The base is called only when there are ordinary grips left, so dragging just the
            // direction grip never stretches the polyline.
            if (newGrips.Count > 0)
            {
                base.MoveGripPointsAt(newGrips, offset, bitFlags);
            }
        }

        /// <summary>
        /// Decides whether a viewer at viewPoint looks at the contour from the side opposite the
        /// one Direction expects. A plane is built at the nearer end, containing the tangent and
        /// the entity normal. Example: end at the origin, tangent +X and normal +Z give plane
        /// normal −Y. A view point at (0,5,0) then has signed distance −5, which yields true for
        /// LeftToRight and false for RightToLeft.
        /// </summary>
        public bool NeedChangeLookDirectionForPoint(Point3d viewPoint)
        {
            bool need_changing = false;
            var numberOfVertices = BaseEntity.NumberOfVertices;
            // Fewer than two vertices give no tangent, so the answer is false.
            if (numberOfVertices >= 2)
            {
                var startPoint = BaseEntity.GetPoint3dAt(0);
                var endPoint = BaseEntity.GetPoint3dAt(numberOfVertices - 1);
                bool isNearStart = viewPoint.DistanceTo(startPoint) <= viewPoint.DistanceTo(endPoint);
                var point = isNearStart ? startPoint : endPoint;
                var dir = BaseEntity.GetFirstDerivative(point);
                Vector3d normal = dir.CrossProduct(BaseEntity.Normal);
                var pl = new Autodesk.AutoCAD.Geometry.Plane(point, normal);
                need_changing = (pl.GetSignedDistanceTo(viewPoint) < double.Epsilon);
                if (Direction == SectionLookDirection.RightToLeft)
                {
                    need_changing = !need_changing;
                }
            }
            return need_changing;
        }

        /// <summary>
        /// A negative determinant means the transform mirrors the geometry. That reverses the
        /// contour's tangent-cross-normal side, so negating StripeDirection keeps the decoration as
        /// the mirror image of where it was.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            if (transform.GetDeterminant() < 0.0)
            {
                this.StripeDirection = -this.StripeDirection;
                this.SaveXProp();
            }
        }

        #endregion

        #region Boundary forming methods

        /// <summary>
        /// Draws through the same entities Explode produces, so display and explode always match.
        /// The temporary drawables are disposed right after drawing. Returning true tells AutoCAD
        /// no viewport-dependent drawing is needed.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            using (var entitySet = new DBObjectCollection())
            {
                // One selection marker is set before any geometry, so every exploded piece shares
                // marker 1.
                wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
                Explode(entitySet);
                foreach (var ent in entitySet)
                {
                    var drawable = ent as Drawable;
                    if (drawable != null)
                    {
                        drawable.WorldDraw(wd);
                        drawable.Dispose();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The offset sign is the opposite of StripeDirection. Height 10 with direction −1 gives
        /// +10. DrawThermoSegment draws the arcs per segment, and the collected offset vertices
        /// become the outer polyline.
        /// </summary>
        private void DrawThermoInsulation(DBObjectCollection entitySet, double height)
        {
            // utility
            double offset = -height * StripeDirection;
            // draw offset geometry
            var vertices = new BulgeVertexCollection();
            PolylineHelper.DrawOffsetForm(entitySet, BaseEntity, offset, vertices, DrawThermoSegment);
            // replace the original contour with ex.geom.
            Polyline pline = PolylineHelper.ConstructPolylineFromBulgeVertexCollection(BaseEntity, vertices);
            entitySet.Add(pline);
        }
        /// <summary>
        /// The hatch boundary starts from the reversed base polyline, gets the offset vertices
        /// appended by DrawOffsetForm, and is closed with the contour's end point. That builds one
        /// loop enclosing the band between contour and offset.
        /// </summary>
        private void DrawHatch(DBObjectCollection entitySet, string hatchPattern, double height, double angle, double step)
        {
            // utility
            double offset = -height * StripeDirection;
            // get the internal hatch loop
            var hatchLoop = PolylineHelper.AddReversePolylineToHatchLoop(BaseEntity);
            // draw offset geometry
            PolylineHelper.DrawOffsetForm(entitySet, BaseEntity, offset, hatchLoop.Polyline, null);
            // close the contour
            hatchLoop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, BaseEntity.EndPoint), 0.0));
            // fill the whole poused space with hatch
            PolylineHelper.DrawHatchInArea(BaseEntity, entitySet, hatchLoop, hatchPattern, step, angle);
        }
        /// <summary>
        /// Draws perpendicular strokes per segment through DrawStripesSegment and adds the offset
        /// outline as a separate polyline.
        /// </summary>
        private void DrawStripes(DBObjectCollection entitySet, double height)
        {
            // utility
            double offset = -height * StripeDirection;
            var vertices = new BulgeVertexCollection();
            // draw offset geometry
            PolylineHelper.DrawOffsetForm(entitySet, BaseEntity, offset, vertices, DrawStripesSegment);
            Polyline pline = PolylineHelper.ConstructPolylineFromBulgeVertexCollection(BaseEntity, vertices);
            entitySet.Add(pline);
        }
        /// <summary>
        /// Solid dashes are drawn per segment by DrawHydroSegment. The offset outline is added as
        /// its own polyline.
        /// </summary>
        private void DrawHydroInsulation(DBObjectCollection entitySet, double height)
        {
            // utility
            double offset = -height * StripeDirection;
            var vertices = new BulgeVertexCollection();
            // draw offset geometry
            PolylineHelper.DrawOffsetForm(entitySet, BaseEntity, offset, vertices, DrawHydroSegment);
            // replace the original contour with ex.geom.
            Polyline pline = PolylineHelper.ConstructPolylineFromBulgeVertexCollection(BaseEntity, vertices);
            entitySet.Add(pline);
        }
        /// <summary>
        /// Centres a run of dash-plus-gap sections on one segment. Example: a 100-unit segment with
        /// dash 8 and gap 6 gives 7 sections (98) and remainder 2. Since 2 ≤ 8, the start shift is
        /// (2+6)/2 = 4, so dashes start at 4, 18 … 88 and leave 4 units at each end.
        /// </summary>
        private void DrawHydroSegment(DBObjectCollection entitySet, double startDist, double endDist, double offset, int segmentIndex)
        {
            // utility
            double stripeLength = ScaledStripeLength;
            double sectionLength = stripeLength + ScaledSpaceLength;
            double segmentLength = endDist - startDist;
            if (segmentLength <= 0)
            {
                return;
            }
            // Truncated toward zero, so a segment shorter than one section gives 0 sections and
            // the whole length is remainder.
            long sectionsNumber = (long)(segmentLength / sectionLength);
            // remainder
            double remainder = segmentLength - sectionsNumber * sectionLength;
            double distance;
            // A remainder longer than one dash centres the leftover alone. Example: 40 units gives
            // remainder 12 and shift (12−8)/2 = 2, with dashes at 2, 16 and 30, ending 2 before
            // the segment end.
            if (remainder > stripeLength)
            {
                distance = (remainder - stripeLength) / 2.0;
            }
            else
            {
                distance = (remainder + ScaledSpaceLength) / 2.0;
            }
            double dist = startDist + distance;

            // loop through segment length
            while (dist < endDist - stripeLength)
            {
                Point3d point = BaseEntity.GetPointAtDist(dist);
                Point3d point0 = point;
                Vector3d orthoDir = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point);
                Point3d point1 = point + orthoDir * offset;
                Point3d point2 = point1;

                point = BaseEntity.GetPointAtDist(dist + stripeLength);
                orthoDir = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point);
                Point3d point3 = point + orthoDir * offset;

                double bulgeV1 = 0;
                // if the entity is arc => calculate bulge value
                if (BaseEntity.GetSegmentType(segmentIndex) == SegmentType.Arc)
                {
                    // collect additional info
                    Point3d arcCenter = BaseEntity.GetArcSegmentAt(segmentIndex).Center;
                    int ccw = PolylineHelper.IsArcClockwise(BaseEntity, segmentIndex);
                    // A bulge depends only on the swept angle, so the value computed on the
                    // contour radii also fits the concentric offset arc. The return edge uses
                    // −bulgeV1 because it runs the other way.
                    bulgeV1 = PolylineHelper.GetBulge(point - arcCenter, point0 - arcCenter, BaseEntity.Normal, ccw);
                }

                // construct a solid hatch
                HatchLoop loop = new HatchLoop(HatchLoopTypes.Polyline);
                loop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, point0), bulge: 0));
                loop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, point2), bulge: bulgeV1));
                loop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, point3), bulge: 0));
                loop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, point), bulge: -bulgeV1));
                // Repeating the first point closes the solid loop.
                loop.Polyline.Add(new BulgeVertex(PolylineHelper.Convert3dPoint(BaseEntity, point0), bulge: 0));
                // draw hatch
                PolylineHelper.DrawSolidHatchInArea(BaseEntity, entitySet, loop);

                // new distance
                dist += sectionLength;
            }
        }
        /// <summary>
        /// Builds one polyline of arcs zigzagging between the contour and the offset. Points are
        /// converted to 2D in the entity plane and transformed back at the end. With defaults at
        /// scale 1 there is one cell every 15 units, arcs have radius 2, and for height 10 the
        /// middle arc centre sits 8 from the contour.
        /// </summary>
        private void DrawThermoSegment(DBObjectCollection entitySet, double startDist, double endDist, double offset, int segmentIndex)
        {
            Polyline pline = new Polyline();
            Plane plane;
            plane = BaseEntity.GetPlane();

            // utility
            double step = ScaledStepCoefficient * STEPMULTIPLIER;
            double bulge = ScaledBulgeCoefficient * BULGEMULTIPLIER;
            var offsetMultiplier = -StripeDirection;

            // advance by step / 4 at beginning so reinforcements are next to the contour at start
            for (double dist = startDist + step / 4; dist < endDist - step; dist += step)
            {
                // scheme explanation
                // base contour - point0, point1 and point2
                // flat contour - point01, point11 and point21
                // offset contour - point02, point12 and point22
                // top contour - point00, point10 and point20

                // get the contour point
                Point3d point0 = BaseEntity.GetPointAtDist(dist);
                Point3d point1 = BaseEntity.GetPointAtDist(dist + step / 2);
                Point3d point2 = BaseEntity.GetPointAtDist(dist + step);

                // get orth to spline
                Vector3d vec0 = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point0);
                Vector3d vec1 = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point1);
                Vector3d vec2 = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point2);

                // fix direction
                vec0 *= offsetMultiplier;
                vec1 *= offsetMultiplier;
                vec2 *= offsetMultiplier;

                // calculate points
                Point3d point00 = point0 + (vec0) * bulge;
                // Lifted by |offset| minus the radius, so the arc around point10 reaches exactly
                // the offset distance.
                Point3d point10 = point1 + (vec1) * (System.Math.Abs(offset) - bulge);
                Point3d point20 = point2 + (vec2) * bulge;

                // cast the line betqween the points
                Vector3d line00To10 = point00.GetVectorTo(point10) / 2;
                Point3d point01 = point00 + line00To10;

                double signBetweenHorAndVer = 0;
                double distBetweenHorAndVer;
                // When the radius exceeds half the distance between arc centres, no tangent line
                // exists. No rotation is applied, and the straight part gets length 2·(radius −
                // half distance).
                if (System.Math.Abs(bulge) > System.Math.Abs(line00To10.Length))
                {
                    signBetweenHorAndVer = 0;
                    distBetweenHorAndVer = 2 * bulge - 2 * line00To10.Length;
                }
                else
                {
                    signBetweenHorAndVer = bulge / line00To10.Length;
                    // Example on a straight contour: point00 = (0,2) and point10 = (7.5,8) give a
                    // half vector (3.75,3) of length 4.80, rotated by asin(2/4.80) ≈ 0.43 rad and
                    // resized to √(23.06 − 4) ≈ 4.37.
                    distBetweenHorAndVer = System.Math.Sqrt(line00To10.Length * line00To10.Length - bulge * bulge);
                }
                Vector3d line01To02 = line00To10.RotateBy(offsetMultiplier * System.Math.Asin(signBetweenHorAndVer), BaseEntity.Normal);
                line01To02 *= distBetweenHorAndVer / line01To02.Length;

                Vector3d line20To10 = point20.GetVectorTo(point10) / 2.0;
                Point3d point21 = point20 + line20To10;

                Vector3d line10To12 = line20To10.RotateBy(-offsetMultiplier * System.Math.Asin(signBetweenHorAndVer), BaseEntity.Normal);
                line10To12 *= distBetweenHorAndVer / line10To12.Length;

                // get vecties for bulges
                // upper
                Point3d point02 = point01 - line01To02;
                // These points sit exactly one radius from point00 and point10: L² + (L² − b²) −
                // 2(L² − b²) = b². The edge point02→point12 is therefore the common tangent of the
                // two arcs.
                Point3d point12 = point01 + line01To02;

                // lower
                Point3d point22 = point21 + line10To12;
                Point3d point32 = point21 - line10To12;

                // calculate bulges
                Vector3d vec = point0 - point00;
                vec2 = point02 - point00;
                // The arc from point0 to point02 is centred on point00. Both points are one radius
                // from it, so the bulge comes straight from the two radius vectors.
                double bulgeV0 = PolylineHelper.GetBulge(vec2, vec, BaseEntity.Normal, -offsetMultiplier);

                vec = point12 - point10;
                vec2 = point22 - point10;
                double bulgeV1 = PolylineHelper.GetBulge(vec2, vec, BaseEntity.Normal, offsetMultiplier);

                // add the points to polyline
                // upper part
                PolylineHelper.AddPointToPolyline(pline, point0.Convert2d(plane), bulge: bulgeV0);
                PolylineHelper.AddPointToPolyline(pline, point02.Convert2d(plane), bulge: 0.0);
                PolylineHelper.AddPointToPolyline(pline, point12.Convert2d(plane), bulge: bulgeV1);
                PolylineHelper.AddPointToPolyline(pline, point22.Convert2d(plane), bulge: 0.0);

                // lower part
                PolylineHelper.AddPointToPolyline(pline, point32.Convert2d(plane), bulge: bulgeV0);
                PolylineHelper.AddPointToPolyline(pline, point2.Convert2d(plane), bulge: 0.0);
            }
            // transform new geometry to the entity plane
            pline.TransformBy(Matrix3d.PlaneToWorld(plane));
            entitySet.Add(pline);
        }
        /// <summary>
        /// Adds one stroke from the contour to the offset at each step, starting a quarter step in.
        /// With step 5 the strokes sit at 1.25, 6.25, 11.25 and so on, up to just before endDist.
        /// </summary>
        private void DrawStripesSegment(DBObjectCollection entitySet, double startDist, double endDist, double offset, int segmentIndex)
        {
            for (double dist = startDist + ScaledStripeStep / 4; dist < endDist; dist += ScaledStripeStep)
            {
                // get the contour point
                Point3d point0 = BaseEntity.GetPointAtDist(dist);
                // get orth to spline
                Vector3d orthoDir = PolylineHelper.GetOrthoAtPoint(BaseEntity, segmentIndex, point0);
                Point3d point1 = point0 + orthoDir * offset;
                // add vertex to new geometry
                entitySet.Add(new Line(point0, point1));
            }
        }

        #endregion

        /// <summary>
        /// Produces the entities that represent the symbol, used both by WorldDraw and for a real
        /// explode. A polyline with no vertices produces nothing.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            if (BaseEntity.NumberOfVertices == 0)
            {
                return;
            }

            // The contour copy is always added first, so the style checks below that return early
            // still leave the base outline in the set.
            AddBasePolylineToEntitySet(entitySet);

            switch (this.BoundaryType)
            {
                case BoundingFormType.BoundaryHatching:
                    if (HatchStripeHeight <= 0 || HatchStripeStep <= 0)
                    {
                        return;
                    }
                    DrawHatch(entitySet, this.HatchPatternName, this.ScaledHatchStripeHeight, HatchStripeAngle, this.ScaledHatchStripeStep);
                    break;

                case BoundingFormType.GroundBoundary:
                    if (GroundStripeHeight <= 0 || GroundStripeStep <= 0)
                    {
                        return;
                    }
                    // The ground style ignores HatchPattern and divides its step by 10 to get the
                    // pattern scale.
                    DrawHatch(entitySet, "GOST_GROUND", this.ScaledGroundStripeHeight, GroundStripeAngle, this.ScaledGroundStripeStep / 10.0);
                    break;

                case BoundingFormType.HatchStrip:
                    if (StripeHeight <= 0 || StripeStep <= 0)
                    {
                        return;
                    }
                    DrawStripes(entitySet, this.ScaledStripeHeight);
                    break;

                case BoundingFormType.Waterproofing:
                    if (LineWidth <= 0 || StripeLength <= 0 || SpaceLength <= 0)
                    {
                        return;
                    }
                    DrawHydroInsulation(entitySet, this.ScaledLineWidth);
                    break;

                case BoundingFormType.ThermoInsulation:
                    if (ElementHeight <= 0 || StepCoefficient <= 0 || BulgeCoefficient <= 0)
                    {
                        return;
                    }
                    DrawThermoInsulation(entitySet, this.ScaledElementHeight);
                    break;
            }

            // Each generated entity takes layer, colour, linetype and similar display properties
            // from the base polyline.
            foreach (DBObject obj in entitySet)
            {
                (obj as Entity).SetPropertiesFrom(BaseEntity);
            }
        }

        private void AddBasePolylineToEntitySet(DBObjectCollection entitySet)
        {
            var basePolyline = PolylineHelper.ConstructPolylineFromBasePolyline(BaseEntity);
            entitySet.Add(basePolyline);
        }

        /// <summary>
        /// Maps command-line keywords to styles by exact, case-sensitive comparison.
        /// "GroundBoundary" with a capital B, or any unknown text, yields BoundaryHatching.
        /// </summary>
        internal static BoundingFormType GetBoundingFormTypeFromInput(string input)
        {
            switch (input)
            {
                case "Waterproofing":
                    return BoundingFormType.Waterproofing;
                case "Groundboundary":
                    return BoundingFormType.GroundBoundary;
                case "Boundaryhatching":
                    return BoundingFormType.BoundaryHatching;
                case "Thermoinsulation":
                    return BoundingFormType.ThermoInsulation;
                case "Hatchstrip":
                    return BoundingFormType.HatchStrip;
                default:
                    return BoundingFormType.BoundaryHatching;
            }
        }
    }
}
