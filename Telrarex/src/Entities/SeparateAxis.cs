/*
 * Defines an axis annotation built on a multileader. The leader's first connection point and
 * vertex 1 of its first leader line are the two axis ends, joined by a straight segment or an arc
 * set by Bulge, with circular markers past one or both ends. Marker texts live in the MText
 * contents as 15 paragraph-separated slots; numeric settings are fields tagged with
 * XPropertyAttribute and written back through SaveXProp. The geometry helpers (curvature center,
 * end tangents, marker points) feed WorldDraw, Explode, GetGripPoints and MoveGripPointsAt, so all
 * of them share one layout. Each grip edit changes points, Bulge or offsets, then moves leader
 * vertex 2 to the second marker center and saves. Stored layouts of version 0 and 256 are read and
 * rewritten through ConvertOldVersion.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using static Telrarex.Commands.SibCommands;
using Telrarex.Helpers;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Styles;
using System.Windows.Forms;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;




namespace Telrarex.Entities
{
	/// <summary>
	/// Wraps the base multileader entity and adds the axis properties. Marker texts are read from
	/// BaseEntity.MText on every access, so the class keeps no text of its own and each text
	/// property costs a full split and join of the contents.
	/// </summary>
	public class SeparateAxis : TextualLeader , ISeparateAxis
	{
		
        public SeparateAxis(Entity acadEnt)
            : base(acadEnt)
        { }

        public SeparateAxis(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        { }

        public override string EntityName
        {
            get { return Telrarex.Properties.Resources.SeparateAxis; }
        }

        /// <summary>
        /// Fixed slot count: three axis markers and two orientation markers, each with a prefix, a
        /// name and a suffix, giving 5 × 3 = 15 slots.
        /// </summary>
        private const int NUMBEROFSTRINGS = 15;
        private const int maxChars = 4;

        /// <summary>
        /// Splits the MText contents on the \P paragraph break and pads the result to 15 slots with
        /// empty strings, so indexes 0–14 are always valid. Example: contents "A\P1" give ["A",
        /// "1", "", …, ""]. The contents must hold at most 15 paragraphs, because CopyTo throws
        /// ArgumentException when the source array is longer than the 15-slot target.
        /// </summary>
        private string[] GetParts()
        {
            string baseStr;
            // The MText object returned by BaseEntity is disposed as soon as its Contents string
            // has been read.
            using (MText mtext = BaseEntity.MText)
            {
                baseStr = mtext.Contents;
            }
            string[] parts = baseStr.Split(new string[] { "\\P" }, StringSplitOptions.None);

            string[] result = new string[NUMBEROFSTRINGS];
            for (int i = 0; i < NUMBEROFSTRINGS; i++)
                result[i] = string.Empty;
            parts.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Inverse of GetParts: joins the slots with \P and puts no separator after the last one.
        /// Setters always pass all 15 slots from GetParts, so the written contents always hold 14
        /// separators even when trailing slots are empty; for example ["A", "1", "", …] becomes
        /// "A\P1\P\P…\P".
        /// </summary>
        private string SetParts(string[] strs)
        {
            if (strs.Length == 0)
                return string.Empty;
            if (strs.Length == 1)
                return strs[0];
            string result = string.Empty;
            for (int i = 0; i < strs.Length - 1; i++)
            {
                result += strs[i] + "\\P";
            }
            result += strs[strs.Length - 1];
            return result;
        }

        /// <summary>
        /// Slot layout used by every text property: 0–2 are prefix, name and suffix of marker 1,
        /// 3–5 of marker 2, 6–8 of marker 3, 9–11 of the first-end orientation marker and 12–14 of
        /// the second-end one.
        /// </summary>
        public string AxisPrefix1
        {
            get
            {
                return GetParts()[0];
            }
            set
            {
                // Values longer than 4 characters are cut to their first 4, so "ABCDEF" is stored
                // as "ABCD"; every text setter applies the same limit before writing.
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                // Reads all slots, replaces one, rejoins them and assigns the edited MText back to
                // BaseEntity.MText, which is how the new contents reach the leader.
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[0] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
                // Only the marker 1 prefix is also copied into the static
                // SeparateAxisJig.AxisPrefix; the prefixes of markers 2 and 3 are not.
                SeparateAxisJig.AxisPrefix = val;
            }
        }
        public string AxisPrefix2
        {
            get
            {
                return GetParts()[3];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[3] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
        public string AxisPrefix3
        {
            get
            {
                return GetParts()[6];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[6] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        public string AxisSuffix1
        {
            get
            {
                return GetParts()[2];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[2] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
                // Only the marker 1 suffix is also copied into the static
                // SeparateAxisJig.AxisSuffix; the suffixes of markers 2 and 3 are not.
                SeparateAxisJig.AxisSuffix = val;
            }
        }

        public string AxisSuffix2
        {
            get
            {
                return GetParts()[5];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[5] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
        public string AxisSuffix3
        {
            get
            {
                return GetParts()[8];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[8] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        /// <summary>
        /// Slots 9–11 are joined into the text of the orientation marker drawn beside the first-end
        /// marker in ExplodeMarkers.
        /// </summary>
        public string OrientationMarkerPrefixFirst
        {
            get
            {
                return GetParts()[9];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[9] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        public string OrientationMarkerNameFirst
        {
            get
            {
                return GetParts()[10];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[10] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
        public string OrientationMarkerSuffixFirst
        {
            get
            {
                return GetParts()[11];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[11] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        /// <summary>
        /// Slots 12–14 are joined into the text of the orientation marker beside the second-end
        /// marker.
        /// </summary>
        public string OrientationMarkerPrefixSecond
        {
            get
            {
                return GetParts()[12];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[12] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        public string OrientationMarkerNameSecond
        {
            get
            {
                return GetParts()[13];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[13] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
        public string OrientationMarkerSuffixSecond
        {
            get
            {
                return GetParts()[14];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
                    string[] strings = GetParts();
                    strings[14] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }

        /// <summary>
        /// Name setters differ from prefix and suffix setters: after truncation, the value must
        /// pass SeparateAxisJig.IsStringAcceptable, or the setter throws an AutoCAD Exception with
        /// status 151.
        /// </summary>
        public string AxisName1
        {
            get
            {
                return GetParts()[1];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
					// The check runs before GetParts and before any write, so a rejected name
					// leaves the contents and the jig state unchanged.
					if (!(SeparateAxisJig.IsStringAcceptable(val)))
					{
						throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151);
					}
                    string[] strings = GetParts();
                    strings[1] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }

                // When the axis is not part of a grid, the accepted name is also pushed into
                // SeparateAxisJig.AxisNextValue.
                if (!IsInGrid)
                {
                    SeparateAxisJig.AxisNextValue = val;
                    var next = SeparateAxisJig.AxisNextValue;
                }
            }
        }
        /// <summary>
        /// Slot 4. It is validated like AxisName1 but never updates any SeparateAxisJig state.
        /// </summary>
        public string AxisName2
        {
            get
            {
                return GetParts()[4];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
					if (!(SeparateAxisJig.IsStringAcceptable(val)))
					{
						throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151);
					}
                    string[] strings = GetParts();
                    strings[4] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
        public string AxisName3
        {
            get
            {
                return GetParts()[7];
            }
            set
            {
                string val = value;
                if (val.Length > 4)
                    val = val.Substring(0, 4);
                using (MText mtext = BaseEntity.MText)
                {
					if (!(SeparateAxisJig.IsStringAcceptable(val)))
					{
						throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151);
					}
                    string[] strings = GetParts();
                    strings[7] = val;
                    mtext.Contents = SetParts(strings);
                    BaseEntity.MText = mtext;
                }
            }
        }
		
		
		#region Properties
		/// <summary>
		/// Number of axis markers at each shown end. ExplodeMarkers adds marker 2 when the count is
		/// at least 2 and marker 3 when it is 3, and the edge grips sit (2N − 1) marker radii past
		/// the first marker center.
		/// </summary>
		private int _numOfMarkers;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger32, 1)]
		public int NumberOfMarkers
		{
			get
			{
				OnProperty();
				return _numOfMarkers;
			}
			set
			{
				OnProperty();
                // Only 1, 2 or 3 is accepted; any other count throws status 151 and keeps the
                // previous value.
                if (value < 1 || value > 3)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151);
                }
                _numOfMarkers = value;
			}
		}
		
		
		/// <summary>
		/// Decoration of axis marker 1. In DrawMarker only TwoCircles changes the output, by adding
		/// an inner circle.
		/// </summary>
		private SAMarkerDecoration _markerDecoration1;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAMarkerDecoration.Simple)]
		public SAMarkerDecoration MarkerDecoration1
		{
			get
			{
				OnProperty();
				return _markerDecoration1;
			}
			set
			{
				OnProperty();
				_markerDecoration1 = value;
			}
		}
		
		private SAMarkerDecoration _markerDecoration2;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAMarkerDecoration.Simple)]
		public SAMarkerDecoration MarkerDecoration2
		{
			get
			{
				OnProperty();
				return _markerDecoration2;
			}
			set
			{
				OnProperty();
				_markerDecoration2 = value;
			}
		}
		
		private SAMarkerDecoration _markerDecoration3;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAMarkerDecoration.Simple)]
		public SAMarkerDecoration MarkerDecoration3
		{
			get
			{
				OnProperty();
				return _markerDecoration3;
			}
			set
			{
				OnProperty();
				_markerDecoration3 = value;
			}
		}
		
		
		/// <summary>
		/// Decorations of the orientation markers beside the first-end and second-end markers.
		/// </summary>
		private SAMarkerDecoration _markerDecorationOrientation1;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAMarkerDecoration.Simple)]
		public SAMarkerDecoration MarkerDecorationOrientation1
		{
			get
			{
				OnProperty();
				return _markerDecorationOrientation1;
			}
			set
			{
				OnProperty();
				_markerDecorationOrientation1 = value;
			}
		}
		
		private SAMarkerDecoration _markerDecorationOrientation2;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAMarkerDecoration.Simple)]
		public SAMarkerDecoration MarkerDecorationOrientation2
		{
			get
			{
				OnProperty();
				return _markerDecorationOrientation2;
			}
			set
			{
				OnProperty();
				_markerDecorationOrientation2 = value;
			}
		}
		
		
		/// <summary>
		/// Chooses which ends carry markers: End draws them at SecondPoint, Start at FirstPoint,
		/// Both at both ends and Hide at neither. An end without markers gets an Overhang extension
		/// instead of a fracture-offset line in WorldDraw and Explode.
		/// </summary>
		private SAShowMarkersType _showMarkers;
		[Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, SAShowMarkersType.End)]
		public SAShowMarkersType ShowMarkers
		{
			get
			{
				OnProperty();
				return _showMarkers;
			}
			set
			{
				OnProperty();
				_showMarkers = value;
			}
		}
		

	    /// <summary>
	    /// Length of the plain extension past an end without markers, stored unscaled and
	    /// multiplied by OverallScale and scale2d when drawn. Zero or negative input stores 0.
	    /// </summary>
	    private double _overhang;
	    [Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataReal, 3.0)]
	    public double Overhang
	    {
	        get
	        {
	            OnProperty();
	            return _overhang;
	        }
	        set
	        {
	            OnProperty();
	            if (value > 0)
	            {
	                _overhang = value;
	            }
	            else
	            {
	                _overhang = 0;
	            }
	        }
	    }

	    /// <summary>
	    /// Polyline-style bulge of the axis, the tangent of a quarter of the included arc angle: 0
	    /// is a straight axis, ±1 a half circle, and a magnitude above 1 more than half a circle.
	    /// The sign picks which side of the FirstPoint→SecondPoint chord the arc bows to.
	    /// </summary>
	    private double _bulge;
        [Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
	    public double Bulge
	    {
            get
            {
                OnProperty();
                return _bulge;
            }
            set
            {
                OnProperty();
                _bulge = value;
            }
        }

        /// <summary>
        /// Derives the radius from the half chord h and bulge b as |h(1 + b²)/(2b)|, with 0 meaning
        /// a straight axis. Example: h = 1 and b = 1 give 1 (a half circle); h = 1 and b ≈ 0.268
        /// give 2.
        /// </summary>
        public double Radius
        {
            get
            {
                if (Bulge == 0)
                {
                    return 0.0;
                }
                else
                {
                    double halfChord = FirstPoint.GetVectorTo(SecondPoint).Length / 2;
                    double bulge = Bulge;
                    return System.Math.Abs(halfChord * (1 + bulge * bulge) / (2 * bulge));
                }
            }
            // Inverts the getter with b = (R ± √(R² − h²))/h, keeping the major arc when |Bulge|
            // was above 1 and the minor arc otherwise. Example: R = 2 and h = 1 give 2 − √3 ≈
            // 0.268 for the minor arc or 2 + √3 ≈ 3.732 for the major arc. The result is never
            // negative, so a caller that must keep the bow side restores the sign itself, as grip
            // 15 does.
            set
            {
                if (value == 0)
                {
                    Bulge = 0;
                    return;
                }
                double halfChord = FirstPoint.GetVectorTo(SecondPoint).Length / 2;

                // A radius shorter than the half chord cannot reach both ends, and a zero chord
                // has no arc, so both cases fall back to a straight axis.
                if (halfChord > value || halfChord == 0)
                {
                    Bulge = 0;
                    return;
                }

                int bulgeSign = System.Math.Sign(Bulge);
                bool toLarge = false;
                if (System.Math.Abs(Bulge) > 1)
                    toLarge = true;

                if (toLarge)
                    Bulge = (value + System.Math.Sqrt(value * value - halfChord * halfChord)) / halfChord;
                else
                    Bulge = (value - System.Math.Sqrt(value * value - halfChord * halfChord)) / halfChord;
                return;
            }
        }

        /// <summary>
        /// Changes the radius while keeping the curvature center and both end angles. Each end
        /// moves along its ray from the center to the new distance, then Radius recomputes the
        /// bulge for the new chord. Nothing happens for a straight axis or a zero value.
        /// </summary>
        public double RadiusProperty
        {
            get
            {
                return Radius;
            }
            set
            {
                if (Radius == 0)
                    return;
                if (value == 0)
                    return;

                // Both angles are measured in a plane through the center with the entity normal,
                // and the rebuild below uses that plane's own axes, so each end lands back on its
                // original ray.
                Plane plane = new Plane(GetCurvatureCenter(Bulge), BaseEntity.GetPlane().Normal);
                double angle1 = GetCurvatureCenter(Bulge).GetVectorTo(FirstPoint).AngleOnPlane(plane);
                double angle2 = GetCurvatureCenter(Bulge).GetVectorTo(SecondPoint).AngleOnPlane(plane);

                Vector3d xAxis = plane.GetCoordinateSystem().Xaxis;
                Vector3d yAxis = plane.GetCoordinateSystem().Yaxis;
                Point3d newFirstPoint = GetCurvatureCenter(Bulge) + value * (xAxis * System.Math.Cos(angle1) + yAxis * System.Math.Sin(angle1));
                Point3d newSecondPoint = GetCurvatureCenter(Bulge) + value * (xAxis * System.Math.Cos(angle2) + yAxis * System.Math.Sin(angle2));

                FirstPoint = newFirstPoint;
                SecondPoint = newSecondPoint;
                // Assigned only after both points have moved, so the Radius setter works with the
                // new half chord.
                Radius = value;
            }
        }

        /// <summary>
        /// Angle in degrees of the ray from the curvature center to FirstPoint, measured from the X
        /// axis of a plane placed at that center with the entity normal.
        /// </summary>
        public double StartAngle
        {
            get
            {
                Plane plane = new Plane(GetCurvatureCenter(Bulge), BaseEntity.GetPlane().Normal);
                double angle1 = GetCurvatureCenter(Bulge).GetVectorTo(FirstPoint).AngleOnPlane(plane);
                return angle1 * 180 / System.Math.PI;
            }
            set
            {
                // Rotates that plane's X axis by the new angle, takes the bulge that spans from
                // this direction to SecondPoint, then puts FirstPoint on the old radius along it.
                // Center and radius are read first because assigning Bulge changes what
                // GetCurvatureCenter and Radius return.
                double savedBulge = Bulge;
                Plane plane = new Plane(GetCurvatureCenter(savedBulge), BaseEntity.GetPlane().Normal);
                Point3d curvCenter = GetCurvatureCenter(savedBulge);
                double radius = Radius;

                Vector3d newFirstDir = plane.GetCoordinateSystem().Xaxis.RotateBy(value * System.Math.PI / 180, plane.Normal);
                Bulge = GetNewBulgeFirst(newFirstDir);
                FirstPoint = curvCenter + newFirstDir.GetNormal() * radius;
            }
        }

        /// <summary>
        /// End-point counterpart of StartAngle: the angle of the center→SecondPoint ray, and the
        /// setter moves SecondPoint around the same center.
        /// </summary>
        public double EndAngle
        {
            get
            {
                Plane plane = new Plane(GetCurvatureCenter(Bulge), BaseEntity.GetPlane().Normal);
                double angle2 = GetCurvatureCenter(Bulge).GetVectorTo(SecondPoint).AngleOnPlane(plane);
                return angle2 * 180 / System.Math.PI;
            }
            set
            {
                double savedBulge = Bulge;
                Plane plane = new Plane(GetCurvatureCenter(savedBulge), BaseEntity.GetPlane().Normal);
                Point3d curvCenter = GetCurvatureCenter(savedBulge);
                double radius = Radius;

                Vector3d newSecondDir = plane.GetCoordinateSystem().Xaxis.RotateBy(value * System.Math.PI / 180, plane.Normal);
                Bulge = GetNewBulgeSecond(newSecondDir);
                SecondPoint = curvCenter + newSecondDir.GetNormal() * radius;
            }
        }
             
		
		/// <summary>
		/// Axis start, held as the leader's first connection point.
		/// </summary>
		public Point3d FirstPoint
		{
			get
			{
				return FirstConnectionPoint;
			}
			set
			{
				FirstConnectionPoint = value;
			}
		}
		
		/// <summary>
		/// Axis end, held as vertex 1 of the first leader line.
		/// </summary>
		public Point3d SecondPoint
		{
			get
			{
                int ind = GetFirstLeaderLineIndex();
				return BaseEntity.GetVertex(ind, 1);
			}
			set
			{
                int ind = GetFirstLeaderLineIndex();
				BaseEntity.SetVertex(ind, 1, value);
			}
		}
		
		/// <summary>
		/// Signed gap between the first-end marker and its orientation marker. The sign picks the
		/// side of the axis, and 0 hides both the orientation marker and its arrow. SaveXProp
		/// raises any nonzero magnitude below the style's MinOrientationMarkerOffset to that
		/// minimum.
		/// </summary>
		private double _orientationMarkerOffsetFirst;
		[XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
		public double OrientationMarkerOffsetFirst
		{
			get
			{
				OnProperty();
				return _orientationMarkerOffsetFirst;
			}
			set
			{
				OnProperty();
				_orientationMarkerOffsetFirst = value;
			}
		}

		private double _orientationMarkerOffsetSecond;
		[XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
		public double OrientationMarkerOffsetSecond
		{
			get
			{
				OnProperty();
				return _orientationMarkerOffsetSecond;
			}
			set
			{
				OnProperty();
				_orientationMarkerOffsetSecond = value;
			}
		}

        /// <summary>
        /// Sideways shift of the first-end marker center from the extended axis. It is stored
        /// unscaled and applied along the tangent turned −90° in GetFirstMarkerPoint.
        /// </summary>
        private double _markerFirstSkew;
        [XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
        public double MarkerFirstSkew
        {
            get
            {
                OnProperty();
                return _markerFirstSkew;
            }
            set
            {
                OnProperty();
                _markerFirstSkew = value;
            }
        }

        private double _markerSecondSkew;
        [XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
        public double MarkerSecondSkew
        {
            get
            {
                OnProperty();
                return _markerSecondSkew;
            }
            set
            {
                OnProperty();
                _markerSecondSkew = value;
            }
        }
		
		/// <summary>
		/// Vertex 2 of the first leader line. MoveGripPointsAt moves it to the second marker center
		/// after every grip edit, and the version conversions read it to recover the second
		/// marker's skew.
		/// </summary>
		public Point3d MarkerPoint
		{
			get
			{
                int ind = GetFirstLeaderLineIndex();
				return BaseEntity.GetVertex(ind, 2);
			}
			set
			{
                int ind = GetFirstLeaderLineIndex();
				BaseEntity.SetVertex(ind, 2, value);
			}
		}
	
		/// <summary>
		/// Length of the straight line drawn from FirstPoint along the outward tangent before the
		/// marker line starts. GetFirstMarkerPoint adds it to the marker distance, and nonpositive
		/// input stores 0.
		/// </summary>
		private double _firstFractureOffset;
		[XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
		public double FirstFractureOffset
		{
			get
			{
				OnProperty();
				return _firstFractureOffset;
			}
			set
			{
				OnProperty();
				if (value > 0)
				{
					_firstFractureOffset = value;
				}
				else
				{
					_firstFractureOffset = 0;
				}
			}
		}
		
		private double _secondFractureOffset;
		[XPropertyAttribute((short)DxfCode.ExtendedDataReal, 0.0)]
		public double SecondFractureOffset
		{
			get
			{
				OnProperty();
				return _secondFractureOffset;
			}
			set
			{
				OnProperty();
				if (value > 0)
				{
					_secondFractureOffset = value;
				}
				else
				{
					_secondFractureOffset = 0;
				}
			}
		}
		
		/// <summary>
		/// While true, AxisName1 stops pushing names into SeparateAxisJig.AxisNextValue. The bool
		/// is declared with an Integer32 XData code.
		/// </summary>
		private bool _isInGrid = false;
        [Telrarex.XPropertyAttribute((short)DxfCode.ExtendedDataInteger32, false)]
		public bool IsInGrid
		{
			get
			{
				OnProperty();
				return _isInGrid;
			}
			set
			{
				OnProperty();
				_isInGrid = value;
			}
		}

        /// <summary>
        /// Layout version reported for this entity. ConvertOldVersion handles the stored versions 0
        /// and 256.
        /// </summary>
        public override int CurrentVersion
        {
            get
            {
                return 512;
            }
        }

		#endregion
		
		#region Methods
		
        /// <summary>
        /// Reads this application's version 0 XData as a fixed sequence of typed entries and
        /// rewrites the entity with the current properties. Each entry must have the expected DXF
        /// code (1071 is a 32-bit integer, 1000 a string, 1040 a real); otherwise an AutoCAD
        /// Exception with status 48 ends the conversion before any write.
        /// </summary>
        private void ConvertFromVersion0(Database db)
        {
            var rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);

            int nNumberOfMarkersLocal = 1;
            double scaleLocal = 1.0;
            double textHeightSmallLocal = 1.0;
            double rotationLocal = 0.0;
            bool showMarkers = false;
            bool maskBackground = false;
            string styleGuid = string.Empty;

            if (rb != null)
            {
                ResultBufferEnumerator e = rb.GetEnumerator();

                // The first entry is passed over. The second must be a string equal to this
                // class's type name.
                if (!(e.MoveNext() && e.MoveNext()))
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                string appname = e.Current.Value as string;
                if (appname != this.GetType().Name)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                int version = (int)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1000)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                styleGuid = e.Current.Value as string;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                rotationLocal = (double)e.Current.Value;

                // This real entry is type-checked, but its value is not kept.
                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                // Any nonzero integer counts as true; only 0 gives false.
                int isShowMarkers = (int)e.Current.Value;
                if (isShowMarkers == 0)
                {
                    showMarkers = false;
                }
                else
                {
                    showMarkers = true;
                }

                // An integer entry that is type-checked and passed over; the mask flag is the one
                // after it.
                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                int isMaskBackground = (int)e.Current.Value;
                if (isMaskBackground == 0)
                {
                    maskBackground = false;
                }
                else
                {
                    maskBackground = true;
                }

                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                nNumberOfMarkersLocal = (int)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                scaleLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                textHeightSmallLocal = (double)e.Current.Value;

            }

            int ind = GetFirstLeaderLineIndex();
            Point3d MPt = BaseEntity.GetVertex(ind, 2);
            // Recovers the second marker's sideways offset by projecting the SecondPoint→vertex 2
            // vector onto the end tangent turned +90°. It is computed before the transaction
            // starts and before SetToDefault runs.
            double skew = SecondPoint.GetVectorTo(MPt).DotProduct(GetSecondPointTangent().RotateBy(Math.PI / 2, BaseEntity.Normal));

            // All property writes happen inside one transaction with the entity opened for write,
            // and they end with SaveXProp before Commit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                SetToDefault();
                NumberOfMarkers = nNumberOfMarkersLocal;

                MarkerDecoration1 = SAMarkerDecoration.Simple;
                MarkerDecoration2 = SAMarkerDecoration.Simple;
                MarkerDecoration3 = SAMarkerDecoration.Simple;
                MarkerDecorationOrientation1 = SAMarkerDecoration.Simple;
                MarkerDecorationOrientation2 = SAMarkerDecoration.Simple;

                // The sign is negated and the value divided by the stored scale.
                // GetSecondMarkerPoint applies skew along the tangent turned −90° and multiplies
                // it by OverallScale, so a +90° projection s at scale 2 becomes a skew of −s/2.
                MarkerSecondSkew = -skew / scaleLocal;
                OverallScale = scaleLocal;
                ContentsRotation = rotationLocal;
                TextHeightSmall = textHeightSmallLocal;
                // The stored text height is divided by the stored scale, for example 5 at scale 2
                // becomes 2.5, because DrawMarker multiplies TextHeight by OverallScale again.
                TextHeight = TextHeight / scaleLocal;
                // This layout holds no overhang value, so Overhang is set to 0.
                Overhang = 0;

                // A non-zero legacy flag maps to End and zero maps to Hide.
                if (showMarkers)
                {
                    ShowMarkers = SAShowMarkersType.End;
                }
                else
                {
                    ShowMarkers = SAShowMarkersType.Hide;
                }
                MaskBackground = maskBackground;

                // A style is looked up through StyleManager only when the entity has a database,
                // and it is assigned only if the lookup returns one.
                Guid guid = new Guid(styleGuid);
                Style style = null;
                if (guid != Guid.Empty)
                {
                    if (BaseEntity.Database != null)
                    {
                        style = StyleManager.Instance.UseStyle(BaseEntity.Database, guid);
                    }
                    if (style != null)
                        Style = style;
                }


                SaveXProp();
                tr.Commit();
            }
            
        }

        /// <summary>
        /// Same procedure as the version 0 conversion for the version 256 layout. After the class
        /// name, the entries are: integer, style GUID, bulge, rotation, first fracture offset,
        /// integer, first skew, second skew, mask flag, marker count, two orientation offsets,
        /// scale, overhang, second fracture offset, ShowMarkers (1070) and small text height.
        /// </summary>
        private void ConvertFromVersion256(Database db)
        {
            var rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);

            int nNumberOfMarkersLocal = 1;
            double scaleLocal = 1.0;
            double textHeightSmallLocal = 1.0;
            double rotationLocal = 0.0;
            bool maskBackground = false;
            string styleGuid = string.Empty;
            double bulgeLocal = 0.0;
            double markerFirstSkewLocal = 0.0;
            double markerSecondSkewLocal = 0.0;
            double firstItemOffsetLocal = 0.0;
            double secondItemOffsetLocal = 0.0;
            double firstFractureOffsetLocal = 0.0;
            double secondFractureOffsetLocal = 0.0;
            double overhangLocal = 0.0;
            short showMarkersLocal = 0;

            if (rb != null)
            {
                ResultBufferEnumerator e = rb.GetEnumerator();

                if (!(e.MoveNext() && e.MoveNext()))
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                string appname = e.Current.Value as string;
                if (appname != this.GetType().Name)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                // The version integer is only type-checked here; its value is not read.
                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                if (!e.MoveNext() || e.Current.TypeCode != 1000)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                styleGuid = e.Current.Value as string;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                bulgeLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                rotationLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                firstFractureOffsetLocal = (double)e.Current.Value;

                // An integer entry that is type-checked and skipped.
                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                markerFirstSkewLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                markerSecondSkewLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                int isMaskBackground = (int)e.Current.Value;
                if (isMaskBackground == 0)
                {
                    maskBackground = false;
                }
                else
                {
                    maskBackground = true;
                }


                if (!e.MoveNext() || e.Current.TypeCode != 1071)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                nNumberOfMarkersLocal = (int)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                firstItemOffsetLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                secondItemOffsetLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                scaleLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                overhangLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                secondFractureOffsetLocal = (double)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1070)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                // Code 1070 holds a 16-bit integer. It is cast directly to SAShowMarkersType, so
                // stored codes must match the enum's values.
                showMarkersLocal = (short)e.Current.Value;

                if (!e.MoveNext() || e.Current.TypeCode != 1040)
                    throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)48);
                textHeightSmallLocal = (double)e.Current.Value;

            }

            int ind = GetFirstLeaderLineIndex();
            Point3d MPt = BaseEntity.GetVertex(ind, 2);
            // Computed as in the version 0 conversion, but here it is never used, because this
            // layout stores both skews itself.
            double skew = SecondPoint.GetVectorTo(MPt).DotProduct(GetSecondPointTangent().RotateBy(Math.PI / 2, BaseEntity.Normal));

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                SetToDefault();
                NumberOfMarkers = nNumberOfMarkersLocal;

                MarkerDecoration1 = SAMarkerDecoration.Simple;
                MarkerDecoration2 = SAMarkerDecoration.Simple;
                MarkerDecoration3 = SAMarkerDecoration.Simple;
                MarkerDecorationOrientation1 = SAMarkerDecoration.Simple;
                MarkerDecorationOrientation2 = SAMarkerDecoration.Simple;

                // Unlike version 0, both skews are taken as stored, without any division by scale.
                MarkerFirstSkew = markerFirstSkewLocal;
                MarkerSecondSkew = markerSecondSkewLocal;
                OverallScale = scaleLocal;
                ContentsRotation = rotationLocal;
                TextHeightSmall = textHeightSmallLocal;
                TextHeight = TextHeight / scaleLocal;
                Overhang = overhangLocal;
                ShowMarkers = (SAShowMarkersType)showMarkersLocal;
                OrientationMarkerOffsetFirst = firstItemOffsetLocal;
                OrientationMarkerOffsetSecond = secondItemOffsetLocal;
                MaskBackground = maskBackground;
                // The setters still apply their rules to stored values: the fracture offsets and
                // overhang clamp negatives to 0, and NumberOfMarkers throws outside 1..3.
                Bulge = bulgeLocal;
                FirstFractureOffset = firstFractureOffsetLocal;
                SecondFractureOffset = secondFractureOffsetLocal;

                Guid guid = new Guid(styleGuid);
                Style style = null;
                if (guid != Guid.Empty)
                {
                    if (BaseEntity.Database != null)
                    {
                        style = StyleManager.Instance.UseStyle(BaseEntity.Database, guid);
                    }
                    if (style != null)
                        Style = style;
                }


                SaveXProp();
                tr.Commit();
            }
        }

		/// <summary>
		/// Dispatches on the stored version. Any value other than 0 or 256 leaves the entity
		/// untouched.
		/// </summary>
		protected override void ConvertOldVersion(int oldVersion, Database db)
		{
			if (oldVersion == 0)
			{
                ConvertFromVersion0(db);
			}
            if (oldVersion == 256)
			{
                ConvertFromVersion256(db);
			}

		}
		#endregion
		
		#region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.SeparateAxisGuid);
        }

		/// <summary>
		/// After the base transform, checks whether the upper-left 3×3 block of the matrix has a
		/// negative determinant, which means the transform mirrors. A mirror negates
		/// ContentsRotation, so for example 0.3 becomes −0.3, and the result is saved.
		/// </summary>
		public override void TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d transform)
		{
            base.TransformBy(transform);
            Matrix2d mt2 = new Matrix2d(new double[] {transform.get_ElementAt(0,0),transform.get_ElementAt(0,1),transform.get_ElementAt(0,2),
                                                     transform.get_ElementAt(1,0),transform.get_ElementAt(1,1),transform.get_ElementAt(1,2),
                                                     transform.get_ElementAt(2,0),transform.get_ElementAt(2,1),transform.get_ElementAt(2,2)});
            bool mirLeft = mt2.GetDeterminant() < 0;
            if (mirLeft)
            {
                ContentsRotation = -ContentsRotation;
            }
            SaveXProp();
            return;

		}

		/// <summary>
		/// Resets DoglegLength to 0 whenever the base validation passes. A failing base check
		/// returns false without touching it.
		/// </summary>
		public override bool Validate()
		{
		    if (!base.Validate())
		        return false;
            BaseEntity.DoglegLength = 0;
		    return true;
		}


		/// <summary>
		/// Builds grips with Ids 0–17, adding each one only when it applies. A straight axis gets
		/// end and midpoint grips (0, 1, 3); an arc gets center, arc-midpoint, radius and angle
		/// grips (7, 8, 15, 16, 17). Marker grips depend on ShowMarkers, overhang grips on Overhang
		/// &gt; 0, and orientation grips on a nonzero offset. MoveGripPointsAt switches on these
		/// Ids.
		/// </summary>
		public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
		{
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
			Plane plane = BaseEntity.GetPlane();
            // Length of the plane's X direction as a 3D vector. Every stored offset is multiplied
            // by it and by OverallScale to get drawing distances.
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;
            Vector3d tangentFirst = FirstPoint.GetVectorTo(SecondPoint).GetNormal();
            Vector3d normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
            double halfLength = FirstPoint.GetVectorTo(SecondPoint).Length / 2;

            Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = plane.GetCoordinateSystem();
            Plane realPlane = new Plane(coord.Origin, plane.Normal);

			SeparateAxisGripData gripData = new SeparateAxisGripData();
            gripData.GripPoint = FirstPoint;
            gripData.Id = 0;
            if (Radius == 0)
                grips.Add(gripData);

			gripData = new SeparateAxisGripData();
			gripData.GripPoint = SecondPoint;
			gripData.Id = 1;
            if (Radius == 0)
			    grips.Add(gripData);

            gripData = new SeparateAxisGripData();
            // Sits on the outer edge of the last marker. Marker centers lie 0, 2 and 4 radii out,
            // so with N markers the edge is (2N − 1) radii past the first center, for example 5
            // radii for N = 3.
            gripData.GripPoint = GetSecondMarkerPoint() + GetSecondPointTangent() * style.MarkerRadius * OverallScale * scale2d *(2*NumberOfMarkers - 1);
			gripData.Id = 2;
            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
                grips.Add(gripData);

            gripData = new SeparateAxisGripData();
            gripData.GripPoint = GetFirstMarkerPoint() + GetFirstPointTangent() * style.MarkerRadius * OverallScale * scale2d * (2 * NumberOfMarkers - 1);
			gripData.Id = 4;
            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
                grips.Add(gripData);

			gripData = new SeparateAxisGripData();
			// Chord midpoint of the axis; dragging it moves the whole axis.
			gripData.GripPoint = FirstPoint + FirstPoint.GetVectorTo(SecondPoint) / 2; ;
			gripData.Id = 3;
            if (Radius == 0)
                grips.Add(gripData);

            gripData = new SeparateAxisGripData();
            gripData.GripPoint = GetCurvatureCenter(Bulge);
            gripData.Id = 7;
            if (Radius != 0)
                grips.Add(gripData);

            double bulge = Bulge;
            double radius = Radius;

            double delta = radius * (1 - bulge * bulge) / (1 + bulge * bulge);

            Point3d midPoint = FirstPoint + FirstPoint.GetVectorTo(SecondPoint) / 2;

            gripData = new SeparateAxisGripData();
            double absDelta = radius - delta;
            // delta is the center's distance from the chord, R(1 − b²)/(1 + b²), so R − delta is
            // the sagitta and this point is the arc's midpoint. Example: b = 1 and R = 1 give
            // delta 0 and a point one unit from the chord midpoint, on the side opposite the
            // normal for a positive bulge.
            gripData.GripPoint = midPoint - normalFirst * absDelta * Math.Sign(bulge);
            gripData.Id = 8;
            if (Radius != 0)
                grips.Add(gripData);

            Vector3d dirToOffset = GetFirstPointTangent();
			gripData = new SeparateAxisGripData();
            gripData.GripPoint = FirstPoint + dirToOffset * OverallScale * scale2d * Overhang;
			gripData.Id = 5;
            // Overhang grips appear only at ends without markers and with a positive overhang,
            // matching where WorldDraw draws the extension.
            if (Overhang > 0)
            {
                if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Hide)
                    grips.Add(gripData);
            }

            dirToOffset = GetSecondPointTangent();
			gripData = new SeparateAxisGripData();
            gripData.GripPoint = SecondPoint + dirToOffset * OverallScale * scale2d * Overhang;
			gripData.Id = 6;
            if (Overhang > 0)
            {
				if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Hide)
                    grips.Add(gripData);
            }

            tangentFirst = GetSecondPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
            gripData.GripPoint = GetSecondMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d;
			// Grip 9 is the second orientation marker's center, shifted one marker radius outward
			// along the tangent. The center lies 2 radii plus |offset| to the side given by the
			// offset's sign.
			gripData.GripPoint += Math.Sign(OrientationMarkerOffsetSecond) * normalFirst * (Math.Abs(OrientationMarkerOffsetSecond) + style.MarkerRadius * 2) * OverallScale * scale2d;
			gripData.Id = 9;
            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetSecond != 0)
                    grips.Add(gripData);
            }

            tangentFirst = GetFirstPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
            gripData.GripPoint = GetFirstMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d;
			gripData.GripPoint += Math.Sign(OrientationMarkerOffsetFirst) * normalFirst * (Math.Abs(OrientationMarkerOffsetFirst) + style.MarkerRadius * 2) * OverallScale * scale2d;
			gripData.Id = 10;
            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetFirst != 0)
                    grips.Add(gripData);
            }

            tangentFirst = GetSecondPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
			gripData.gripType = SeparateAxisGripData.GripType.AxisEditSecond;
            gripData.GripPoint = GetSecondMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d * (2 * NumberOfMarkers - 1);
            // The command grips take grip 2's edge point and shift it one radius along normal
            // minus tangent, so they sit diagonally off it.
            gripData.GripPoint += (normalFirst - tangentFirst) * style.MarkerRadius * OverallScale * scale2d;
			gripData.Id = 11;
            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
                grips.Add(gripData);

            tangentFirst = GetFirstPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
			gripData.gripType = SeparateAxisGripData.GripType.AxisEditFirst;
            gripData.GripPoint = GetFirstMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d * (2 * NumberOfMarkers - 1); ;
            gripData.GripPoint += (normalFirst - tangentFirst) * style.MarkerRadius * OverallScale * scale2d;
			gripData.Id = 12;
            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
				grips.Add(gripData);

            tangentFirst = GetSecondPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
			gripData.gripType = SeparateAxisGripData.GripType.OrientationMarkerEditSecond;
            gripData.GripPoint = GetSecondMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d;
			gripData.GripPoint += Math.Sign(OrientationMarkerOffsetSecond) * normalFirst * (Math.Abs(OrientationMarkerOffsetSecond) + style.MarkerRadius * 2) * OverallScale * scale2d;
			// Same diagonal shift, applied to grip 9's point.
			gripData.GripPoint += (normalFirst - tangentFirst) * style.MarkerRadius * OverallScale * scale2d;
			gripData.Id = 13;
            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetSecond != 0)
					grips.Add(gripData);
            }

            tangentFirst = GetFirstPointTangent();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			gripData = new SeparateAxisGripData();
			gripData.gripType = SeparateAxisGripData.GripType.OrientationMarkerEditFirst;
            gripData.GripPoint = GetFirstMarkerPoint() + tangentFirst * style.MarkerRadius * OverallScale * scale2d;
			gripData.GripPoint += Math.Sign(OrientationMarkerOffsetFirst) * normalFirst * (Math.Abs(OrientationMarkerOffsetFirst) + style.MarkerRadius * 2) * OverallScale * scale2d;
			gripData.GripPoint += (normalFirst - tangentFirst) * style.MarkerRadius * OverallScale * scale2d;
			gripData.Id = 14;
            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetFirst != 0)
                    grips.Add(gripData);
            }

            tangentFirst = FirstPoint.GetVectorTo(SecondPoint).GetNormal();
            normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
            bulge = Bulge;
            radius = Radius;

            delta = radius * (1 - bulge * bulge) / (1 + bulge * bulge);

            midPoint = FirstPoint + FirstPoint.GetVectorTo(SecondPoint) / 2;

			gripData = new SeparateAxisGripData();
            absDelta = radius - delta;
			// Starts at the arc midpoint, using grip 8's formula, and moves half the style's
			// MarkerOffset outward along the center→midpoint ray. direction keeps that ray's angle
			// so ViewportDraw can aim the arrow.
			Point3d gripPointForRadius = midPoint - normalFirst * absDelta * Math.Sign(bulge);
			Vector3d vectorToCC = GetCurvatureCenter(bulge).GetVectorTo(gripPointForRadius).GetNormal();
            gripPointForRadius += vectorToCC * style.MarkerOffset / 2;
			gripData.GripPoint = gripPointForRadius;
			gripData.gripType = SeparateAxisGripData.GripType.Radius;
			gripData.direction = vectorToCC.AngleOnPlane(realPlane);
            gripData.Id = 15;
            if (Radius != 0)
				grips.Add(gripData); 

            tangentFirst = GetFirstPointTangent();
			gripData = new SeparateAxisGripData();
			gripData.GripPoint = FirstPoint;
			gripData.gripType = SeparateAxisGripData.GripType.StartAngle;
			// The angle grips share positions with the end grips 0 and 1 but appear only on arcs,
			// and their arrows follow the outward tangent at each end.
			gripData.direction = tangentFirst.AngleOnPlane(realPlane);
            gripData.Id = 16;
            if (Radius != 0)
				grips.Add(gripData); 

            tangentFirst = GetSecondPointTangent();
			gripData = new SeparateAxisGripData();
			gripData.GripPoint = SecondPoint;
			gripData.gripType = SeparateAxisGripData.GripType.EndAngle;
			gripData.direction = tangentFirst.AngleOnPlane(realPlane);
            gripData.Id = 17;
            if (Radius != 0)
				grips.Add(gripData); 
		}
		

        /// <summary>
        /// Applies the drag offset to each selected grip according to its Id, then moves vertex 2
        /// to the new second marker center and saves. Each case reads FirstPoint, SecondPoint and
        /// Bulge live, so when several grips are selected each case sees the result of the earlier
        /// ones.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
			Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;
			Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = plane.GetCoordinateSystem();
			Vector3d tangentFirst = FirstPoint.GetVectorTo(SecondPoint).GetNormal();
            Vector3d normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
			double projMarker = SecondPoint.GetVectorTo(MarkerPoint).DotProduct(tangentFirst);
			double skewMarker = SecondPoint.GetVectorTo(MarkerPoint).DotProduct(normalFirst);
			foreach (TelrarexGripData gripData in grips)
			{
				int id = gripData.Id;
				switch (id)
				{
					case 0:
						// A move that would put this end exactly onto the other end is ignored,
						// which keeps the chord from collapsing to zero.
						if ((gripData.GripPoint + offset) != SecondPoint)
						{
							FirstPoint += offset;
						}
                        break;
					case 1:
						if ((gripData.GripPoint + offset) != FirstPoint)
						{
                            SecondPoint += offset;
						}
                        break;
					case 2:
						tangentFirst = GetSecondPointTangent();
						// Skew drags use the tangent turned −90°, the direction
						// GetSecondMarkerPoint applies skew along, and divide by the scale so the
						// stored skew stays unscaled.
						Vector3d normalTemp = tangentFirst.RotateBy(-Math.PI / 2, plane.Normal);
						MarkerSecondSkew += offset.DotProduct(normalTemp) / (OverallScale * scale2d);
						break;
                    case 4:
                        tangentFirst = GetFirstPointTangent();
                        Vector3d normalForFirst = tangentFirst.RotateBy(-Math.PI / 2, plane.Normal);
                        MarkerFirstSkew += offset.DotProduct(normalForFirst) / (OverallScale * scale2d);
						break;
                    // The midpoint and center grips translate both ends by the same offset, so the
                    // bulge and radius are unchanged.
                    case 3:
					case 7:
						FirstPoint += offset;
						SecondPoint += offset;
						break;
                    case 5:
                        tangentFirst = GetFirstPointTangent();
                        double projFirstOffset = tangentFirst.DotProduct(offset);
                        // Overhang changes by the drag's projection onto the outward tangent, in
                        // unscaled units, and the setter floors the result at 0. Both overhang
                        // grips edit this one shared value.
                        Overhang += projFirstOffset / (OverallScale * scale2d);
						break;
					case 6:
						tangentFirst = GetSecondPointTangent();
                        double projSecondOffset = tangentFirst.DotProduct(offset);
						Overhang += projSecondOffset / (OverallScale * scale2d);
						break;
					// Fits an arc through both ends and the dragged point newCenter. a, b and c
					// are the triangle's sides and d equals 16·area², so abc/√d is the
					// circumradius; collinear points give d = 0 and leave Bulge unchanged.
					// Example: ends (−1,0) and (1,0) with point (0,−1) give a = 2, b = c = √2, d =
					// 16 and radius 1.
					case 8:
                        double halfChord = FirstPoint.GetVectorTo(SecondPoint).Length / 2;
                        Point3d midPoint = FirstPoint + FirstPoint.GetVectorTo(SecondPoint) / 2;
                        Point3d newCenter = gripData.GripPoint + offset;
                        double a = FirstPoint.GetVectorTo(SecondPoint).Length;
                        double b = FirstPoint.GetVectorTo(newCenter).Length;
                        double c = SecondPoint.GetVectorTo(newCenter).Length;
                        double d = (a + b + c) * (-a + b + c) * (a - b + c) * (a + b - c);
                        if (d > 0)
                        {
                            double sq = a * b * c / Math.Sqrt(d);
                            // The four candidates are plus and minus the major-arc and minor-arc
                            // bulges for radius sq. bulgeFirst is kept when no other candidate
                            // matches.
                            double bulgeFirst = (sq + Math.Sqrt(sq * sq - halfChord * halfChord)) / halfChord;
                            double bulgeSecond = (sq - Math.Sqrt(sq * sq - halfChord * halfChord)) / halfChord;
                            double bulgeThird = -(sq + Math.Sqrt(sq * sq - halfChord * halfChord)) / halfChord;
                            double bulgeFourth = -(sq - Math.Sqrt(sq * sq - halfChord * halfChord)) / halfChord;
                            // sign is positive when newCenter lies opposite the chord normal, the
                            // side a positive bulge bows to (see grip 8). A candidate must have
                            // the same sign as this value.
                            double sign = -normalFirst.DotProduct(FirstPoint.GetVectorTo(newCenter));
                            Point3d C1;
                            // A candidate is accepted when its center lies at distance sq from all
                            // three points within 1% of the half chord. A later match overwrites
                            // an earlier one.
                            double eps = halfChord / 100;

                            double diff = bulgeFirst;

                            Point3d C2 = GetCurvatureCenter(bulgeFirst);
                            C1 = GetCurvatureCenter(bulgeSecond);
                            if (Math.Abs(C1.GetVectorTo(newCenter).Length - sq) < eps)
                            {
                                if (Math.Abs(C1.GetVectorTo(FirstPoint).Length - sq) < eps)
                                {
                                    if (Math.Abs(C1.GetVectorTo(SecondPoint).Length - sq) < eps && sign * bulgeSecond > 0)
                                    {
                                        diff = bulgeSecond;
                                        C2 = C1;
                                    }
                                }
                            }
                            C1 = GetCurvatureCenter(bulgeThird);
                            if (Math.Abs(C1.GetVectorTo(newCenter).Length - sq) < eps)
                            {
                                if (Math.Abs(C1.GetVectorTo(FirstPoint).Length - sq) < eps)
                                {
                                    if (Math.Abs(C1.GetVectorTo(SecondPoint).Length - sq) < eps && sign * bulgeThird > 0)
                                    {
                                        diff = bulgeThird;
                                        C2 = C1;
                                    }
                                }
                            }
                            C1 = GetCurvatureCenter(bulgeFourth);
                            if (Math.Abs(C1.GetVectorTo(newCenter).Length - sq) < eps)
                            {
                                if (Math.Abs(C1.GetVectorTo(FirstPoint).Length - sq) < eps)
                                {
                                    if (Math.Abs(C1.GetVectorTo(SecondPoint).Length - sq) < eps && sign * bulgeFourth > 0)
                                    {
                                        diff = bulgeFourth;
                                        C2 = C1;
                                    }
                                }
                            }
                            Bulge = diff;
                        }
						break;
					case 9:
						{
							Point3d addPoint = gripData.GripPoint + offset;
							Vector3d vectToSkew = GetSecondMarkerPoint().GetVectorTo(addPoint);
							tangentFirst = GetSecondPointTangent();
							tangentFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
							double projOFMN = tangentFirst.DotProduct(vectToSkew);

                            // Projects the drag onto the normal beside the second marker. Beyond 2
                            // radii plus the minimum offset, the stored offset is the projection
                            // minus 2 radii, unscaled; otherwise it snaps to ± the minimum,
                            // positive when the projection is exactly 0. Example with radius 4,
                            // minimum 2 and scale 1: a projection of 15 stores 7, and 9 stores 2.
                            if (Math.Abs(projOFMN) > (style.MarkerRadius * 2.0 + style.MinOrientationMarkerOffset) * OverallScale * scale2d)
                            {
                                OrientationMarkerOffsetSecond = Math.Sign(projOFMN) * (Math.Abs(projOFMN) - style.MarkerRadius * 2 * OverallScale * scale2d) / (OverallScale * scale2d);
                            }
                            else
                            {
                                if (projOFMN != 0)
                                    OrientationMarkerOffsetSecond = Math.Sign(projOFMN) * style.MinOrientationMarkerOffset;
                                else
                                    OrientationMarkerOffsetSecond = style.MinOrientationMarkerOffset;
                            }

                        }
						break;
					case 10:
						{
							Point3d addPoint = gripData.GripPoint + offset;
							Vector3d vectToSkew = GetFirstMarkerPoint().GetVectorTo(addPoint);
							tangentFirst = GetFirstPointTangent();
							tangentFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
							double projOFMN = tangentFirst.DotProduct(vectToSkew);

                            // Same rule as grip 9, measured from the first marker along the first
                            // end's normal.
                            if (Math.Abs(projOFMN) > (style.MarkerRadius * 2.0 + style.MinOrientationMarkerOffset) * OverallScale * scale2d)
                            {
                                OrientationMarkerOffsetFirst = Math.Sign(projOFMN) * (Math.Abs(projOFMN) - style.MarkerRadius * 2 * OverallScale * scale2d) / (OverallScale * scale2d);
                            }
                            else
                            {
                                if (projOFMN != 0)
                                    OrientationMarkerOffsetFirst = Math.Sign(projOFMN) * style.MinOrientationMarkerOffset;
                                else
                                    OrientationMarkerOffsetFirst = style.MinOrientationMarkerOffset;
                            }
						}
                        break;	
					case 15:
  						{
                            double oldBulge = Bulge;

						    // Changes the radius by the drag's component along the center→grip
						    // ray, as long as the new radius stays positive.
						    Vector3d vectorToCC = GetCurvatureCenter(Bulge).GetVectorTo(gripData.GripPoint);
						    Vector3d vectorFromCC = vectorToCC.GetNormal();
						    double proj = vectorFromCC.DotProduct(offset);

                            if (RadiusProperty + proj > 0)
						        RadiusProperty += proj;

							// The Radius setter inside RadiusProperty yields a non-negative bulge,
							// so multiplying by the old sign keeps the arc on its original side.
							Bulge *= Math.Sign(oldBulge);
						}
						break;
					case 16:
						{
							// Projects the dragged start onto the existing circle. The new bulge
							// spans from the drag direction to SecondPoint, and FirstPoint is
							// placed at the old radius along it. Center and radius are read before
							// Bulge is reassigned.
							double bulge = Bulge;
							Point3d centerPoint = GetCurvatureCenter(bulge);
							double rad = Radius;
                            Vector3d dirVector = centerPoint.GetVectorTo(FirstPoint + offset);
							Bulge = GetNewBulgeFirst(dirVector);
							FirstPoint = centerPoint + dirVector.GetNormal() * rad;
						}
						break;
					case 17:
						{
							// End-point counterpart of grip 16: the new bulge spans from
							// FirstPoint to the drag direction.
							double bulge = Bulge;
							Point3d centerPoint = GetCurvatureCenter(bulge);
							double rad = Radius;
                            Vector3d dirVector = centerPoint.GetVectorTo(SecondPoint + offset);
							Bulge = GetNewBulgeSecond(dirVector);
							SecondPoint = centerPoint + dirVector.GetNormal() * rad;
						}
						break;
				}
			}
            // Keeps leader vertex 2 on the second marker center after every edit.
            MarkerPoint = GetSecondMarkerPoint();
            SaveXProp();
		}

        /// <summary>
        /// Returns the bulge for an arc from FirstPoint to the point in direction newSecondDir from
        /// the current center. The swept angle from the center→FirstPoint ray (held in vecToSecond)
        /// is the unsigned angle, or 2π minus it when newSecondDir lies behind the sweep side set
        /// by the bulge sign; the bulge is sign·tan(angle/4). Example: a direction opposite the ray
        /// gives π and a bulge of ±1.
        /// </summary>
        private double GetNewBulgeSecond(Vector3d newSecondDir)
        {
            double bulge = Bulge;
            Point3d centerPoint = GetCurvatureCenter(bulge);
            double rad = Radius;
            Vector3d vecToSecond = centerPoint.GetVectorTo(FirstPoint);
            Plane plane = BaseEntity.GetPlane();
            Vector3d vecToSecondDir = Math.Sign(bulge) * vecToSecond.RotateBy(Math.PI / 2, plane.Normal);
            double angle = vecToSecond.GetAngleTo(newSecondDir);
            if (vecToSecondDir.DotProduct(newSecondDir) < 0)
            {
                angle = 2 * Math.PI - angle;
            }
            return Math.Sign(bulge) * Math.Tan(angle / 4);
        }

        /// <summary>
        /// Counterpart of GetNewBulgeSecond that measures from the center→SecondPoint ray and turns
        /// that ray by −90° instead of +90° to decide the sweep side, then applies the same
        /// tan(angle/4) rule.
        /// </summary>
        private double GetNewBulgeFirst(Vector3d newFirstDir)
        {
            double bulge = Bulge;
            Point3d centerPoint = GetCurvatureCenter(bulge);
            double rad = Radius;
            Vector3d vecToFirst = centerPoint.GetVectorTo(SecondPoint);
            Plane plane = BaseEntity.GetPlane();
            Vector3d vecToFirstDir = Math.Sign(bulge) * vecToFirst.RotateBy(-Math.PI / 2, plane.Normal);
            double angle = vecToFirst.GetAngleTo(newFirstDir);
            if (vecToFirstDir.DotProduct(newFirstDir) < 0)
            {
                angle = 2 * Math.PI - angle;
            }
            return Math.Sign(bulge) * Math.Tan(angle / 4);
        }

		/// <summary>
		/// Before the base save, raises any nonzero orientation offset below the style minimum up
		/// to that minimum and keeps its sign, so −0.5 with a minimum of 2 becomes −2. Zero stays
		/// zero, so a hidden orientation marker stays hidden. Nothing is clamped when Style is not
		/// an ISeparateAxisStyle.
		/// </summary>
		public override void SaveXProp()
		{
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;

            if (style != null)
            {
                if ((OrientationMarkerOffsetFirst != 0)
                    && (Math.Abs(OrientationMarkerOffsetFirst) < style.MinOrientationMarkerOffset))
                {
                    OrientationMarkerOffsetFirst = Math.Sign(OrientationMarkerOffsetFirst) * style.MinOrientationMarkerOffset;
                }
                if ((OrientationMarkerOffsetSecond != 0)
                    && (Math.Abs(OrientationMarkerOffsetSecond) < style.MinOrientationMarkerOffset))
                {
                    OrientationMarkerOffsetSecond = Math.Sign(OrientationMarkerOffsetSecond) * style.MinOrientationMarkerOffset;
                }
            }
			base.SaveXProp();
		}
		
        /// <summary>
        /// Arc center for the given bulge, found from the chord midpoint along the chord normal
        /// (the chord direction turned +90°) at distance h(1 − b²)/(2b). Example: h = 1 and b = 1
        /// give 0, so the center is the midpoint; b ≈ 0.268 gives √3, so the radius is √(1 + 3) =
        /// 2. Taking the bulge as a parameter lets callers test candidate bulges without assigning
        /// them.
        /// </summary>
        private Point3d GetCurvatureCenter(double bulge)
        {
            Plane plane = BaseEntity.GetPlane();
            Vector3d tangentFirst = FirstPoint.GetVectorTo(SecondPoint).GetNormal();
            Vector3d normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
            Point3d midPoint = FirstPoint + FirstPoint.GetVectorTo(SecondPoint) / 2;
			
			double halfLength = FirstPoint.GetVectorTo(SecondPoint).Length / 2;
            double x = halfLength * (1 - bulge * bulge) / (2 * bulge);
			
            return midPoint + normalFirst * x;
        }

        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
            // Adds SecondPoint as an extra endpoint snap on top of the points the base reports.
            if (snapMode == ObjectSnapModes.ModeEnd)
            {
                snapPoints.Add(SecondPoint);
            }
        }
		
		/// <summary>
		/// Unit tangent at FirstPoint pointing away from the axis. For a straight axis it is the
		/// SecondPoint→FirstPoint direction; for an arc it is the center→FirstPoint radius turned
		/// by −sign(b)·90°. Extensions, fracture lines and markers at the start all run along it.
		/// </summary>
		private Vector3d GetFirstPointTangent()
		{
			Plane plane = BaseEntity.GetPlane();
			Vector3d tangent;
			if (Bulge == 0)
			{
				tangent = SecondPoint.GetVectorTo(FirstPoint).GetNormal();
			}
			else
			{
				tangent = GetCurvatureCenter(Bulge).GetVectorTo(FirstPoint).GetNormal();
                tangent = tangent.RotateBy(-Math.Sign(Bulge) * Math.PI / 2, plane.Normal);
			}
			return tangent;
		}

		/// <summary>
		/// Counterpart of GetFirstPointTangent at SecondPoint: FirstPoint→SecondPoint for a
		/// straight axis, or the center→SecondPoint radius turned by +sign(b)·90° for an arc.
		/// </summary>
		private Vector3d GetSecondPointTangent()
		{
			Plane plane = BaseEntity.GetPlane();
			Vector3d tangent;
			if (Bulge == 0)
			{
                tangent = FirstPoint.GetVectorTo(SecondPoint).GetNormal();
			}
			else
			{
				tangent = GetCurvatureCenter(Bulge).GetVectorTo(SecondPoint).GetNormal();
                tangent = tangent.RotateBy(Math.Sign(Bulge) * Math.PI / 2, plane.Normal);
			}
			return tangent;
		}

        /// <summary>
        /// Center of marker 1 at the start. It lies out along the tangent by MarkerOffset +
        /// FirstFractureOffset + MarkerRadius and sideways by MarkerFirstSkew along the tangent
        /// turned −90°, all times OverallScale·scale2d. Example: offset 2, fracture 3, radius 4,
        /// skew 0 and scale 1 put it 9 units past FirstPoint.
        /// </summary>
        private Point3d GetFirstMarkerPoint()
        {
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
            Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;

            Vector3d tangent = GetFirstPointTangent();
            Vector3d normal = tangent.RotateBy(-Math.PI / 2, plane.Normal);
            return FirstPoint + (tangent * (style.MarkerOffset + FirstFractureOffset + style.MarkerRadius)+ normal * MarkerFirstSkew) * OverallScale * scale2d;
        }

        private Point3d GetSecondMarkerPoint()
        {
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
            Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;

            Vector3d tangent = GetSecondPointTangent();
            Vector3d normal = tangent.RotateBy(-Math.PI / 2, plane.Normal);
            return SecondPoint + (tangent * (style.MarkerOffset + SecondFractureOffset + style.MarkerRadius) + normal * MarkerSecondSkew) * OverallScale * scale2d;
        }


		
		/// <summary>
		/// Adds one marker to entitySet: a circle of circleRadius, a second circle at 0.85 of that
		/// radius for TwoCircles, and the text when it is not empty. Every added entity takes its
		/// properties from BaseEntity.
		/// </summary>
		private void DrawMarker(DBObjectCollection entitySet, Point3d position, double circleRadius, string text, SAMarkerDecoration decoration)
		{
			Plane plane = BaseEntity.GetPlane();
			Vector3d normal = plane.Normal;

			Circle circle = new Circle(position, normal, circleRadius);
            circle.SetPropertiesFrom(BaseEntity);
			entitySet.Add(circle);

			if (decoration == SAMarkerDecoration.TwoCircles)
			{
				circle = new Circle(position, normal, 0.85 * circleRadius);
                circle.SetPropertiesFrom(BaseEntity);
				entitySet.Add(circle);
			}

			if (!string.IsNullOrEmpty(text))
			{
                double textHeight = this.TextHeight * OverallScale;
                double widthFactor = 1.0;
                double obliqueAngle = 0.0;

                using (OpenCloseTransaction tr = new OpenCloseTransaction())
                {
                    // Width factor and oblique angle are copied from the entity's TextStyle
                    // record. Commit sits in finally, so the read-only transaction ends even if
                    // the lookup throws.
                    try
                    {
                        TextStyleTableRecord textStyle = tr.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                        widthFactor = textStyle.XScale;
                        obliqueAngle = textStyle.ObliquingAngle;
                    }
                    finally
                    {
                        tr.Commit();
                    }
                }

			    DBText textEntity = new DBText();
			    textEntity.TextString = text;
			    textEntity.TextStyleId = BaseEntity.TextStyleId;
			    textEntity.Height = textHeight;
			    textEntity.WidthFactor = widthFactor;
			    textEntity.Oblique = obliqueAngle;

			    Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = plane.GetCoordinateSystem();
			    Plane realPlane = new Plane(coord.Origin, plane.Normal);

			    // The text angle is the plane's X axis angle plus ContentsRotation, so marker text
			    // follows the contents rotation rather than the axis direction.
			    double rotation = coord.Xaxis.AngleOnPlane(realPlane) + ContentsRotation;

			    Extents3d extents = textEntity.GeometricExtents;
                double abs = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X);
			    textEntity.Normal = normal;

			    // Text wider than the circle's diameter is fitted between points one radius left
			    // and right of the center (TextFit), with both points rotated like the text;
			    // narrower text is centered on the marker. Example: radius 4 with a measured width
			    // of 10 switches to fitting.
			    if (abs > circleRadius * 2)
			    {
                    Autodesk.AutoCAD.Geometry.CoordinateSystem3d coordinateSystem3d = realPlane.GetCoordinateSystem();
                    textEntity.HorizontalMode = TextHorizontalMode.TextFit;
				    textEntity.Position = position - coordinateSystem3d.Xaxis * circleRadius - textHeight / 2 * coordinateSystem3d.Yaxis;
				    textEntity.AlignmentPoint = position + coordinateSystem3d.Xaxis * circleRadius - textHeight / 2 * coordinateSystem3d.Yaxis;
				    textEntity.Position = textEntity.Position.RotateBy(rotation, normal, position);
				    textEntity.AlignmentPoint = textEntity.AlignmentPoint.RotateBy(rotation, normal, position);
			    }
			    else
			    {
				    textEntity.HorizontalMode = TextHorizontalMode.TextCenter;
				    textEntity.AlignmentPoint = position;
				    textEntity.Rotation = rotation;
			    }
			    textEntity.VerticalMode = TextVerticalMode.TextVerticalMid;

                // Recomputes the insertion from the alignment point, as a DBText with a non-left
                // justification requires.
                textEntity.AdjustAlignment(HostApplicationServices.WorkingDatabase);
                textEntity.SetPropertiesFrom(BaseEntity);
				entitySet.Add(textEntity);
			}
		}

        /// <summary>
        /// Builds the marker entities for each shown end: a line from the end of the fracture
        /// offset to the edge of marker 1, marker 1 itself, the optional orientation marker, and
        /// markers 2 and 3 spaced 2 radii apart along the tangent. Both ends use the same three
        /// axis texts; only the orientation marker differs per end.
        /// </summary>
        private void ExplodeMarkers(DBObjectCollection entitySet)
        {
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
			
            Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;

            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
				Point3d Te1 = SecondPoint + GetSecondPointTangent() * SecondFractureOffset * OverallScale * scale2d;
                Point3d Te = GetSecondMarkerPoint();
                Vector3d vecToLine = Te1.GetVectorTo(Te).GetNormal();
				// The line stops one radius short of the marker center, on the circle edge, along
				// the direction from the fracture end to the center, so a skewed marker tilts the
				// line.
				Line line = new Line(Te1, Te - vecToLine * style.MarkerRadius * OverallScale * scale2d);
				line.SetPropertiesFrom(BaseEntity);
				entitySet.Add(line);

				DrawMarker(entitySet, Te, style.MarkerRadius * OverallScale * scale2d, AxisPrefix1 + AxisName1 + AxisSuffix1, MarkerDecoration1);
                Vector3d tangentSecond = GetSecondPointTangent();
                Vector3d normalSecond = tangentSecond.RotateBy(Math.PI / 2, plane.Normal);
                if (OrientationMarkerOffsetSecond != 0)
                {
					// The orientation marker is placed 2 radii plus |offset| to the side chosen by
					// the offset's sign, which leaves a gap of |offset| between the two circles
					// for the arrow drawn in WorldDraw and Explode.
					DrawMarker(entitySet, Te + Math.Sign(OrientationMarkerOffsetSecond) * normalSecond * (style.MarkerRadius * 2 + Math.Abs(OrientationMarkerOffsetSecond)) * OverallScale * scale2d, 
                        style.MarkerRadius * OverallScale * scale2d, OrientationMarkerPrefixSecond + OrientationMarkerNameSecond + OrientationMarkerSuffixSecond, MarkerDecorationOrientation2);
				}

				if (NumberOfMarkers >= 2)
				{
					DrawMarker(entitySet, Te + tangentSecond * style.MarkerRadius * OverallScale * scale2d * 2, 
                        style.MarkerRadius * OverallScale * scale2d, AxisPrefix2 + AxisName2 + AxisSuffix2, MarkerDecoration2);
				}

				if (NumberOfMarkers == 3)
				{
					DrawMarker(entitySet, Te + tangentSecond * style.MarkerRadius * OverallScale * scale2d * 4,
                        style.MarkerRadius * OverallScale * scale2d, AxisPrefix3 + AxisName3 + AxisSuffix3, MarkerDecoration3);
				}
            }

			if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
			{
                Point3d Te1 = FirstPoint + GetFirstPointTangent() * FirstFractureOffset * OverallScale * scale2d;
                Point3d Te = GetFirstMarkerPoint();

                Vector3d vecToLine = Te1.GetVectorTo(Te).GetNormal();
                Line line = new Line(Te1, Te - vecToLine * style.MarkerRadius * OverallScale * scale2d);
                line.SetPropertiesFrom(BaseEntity);
				entitySet.Add(line);

                Vector3d tangentFirst = GetFirstPointTangent();
                Vector3d normalFirst = tangentFirst.RotateBy(Math.PI / 2, plane.Normal);
                DrawMarker(entitySet, Te, style.MarkerRadius * OverallScale * scale2d, AxisPrefix1 + AxisName1 + AxisSuffix1,
                    MarkerDecoration1);
                if (OrientationMarkerOffsetFirst != 0)
                {
                    DrawMarker(entitySet, Te + Math.Sign(OrientationMarkerOffsetFirst) * normalFirst * (style.MarkerRadius * 2 + Math.Abs(OrientationMarkerOffsetFirst)) * OverallScale * scale2d,
                        style.MarkerRadius * OverallScale * scale2d, OrientationMarkerPrefixFirst + OrientationMarkerNameFirst + OrientationMarkerSuffixFirst, MarkerDecorationOrientation1);
				}

				if (NumberOfMarkers >= 2)
				{
					DrawMarker(entitySet, Te + tangentFirst * style.MarkerRadius * OverallScale * scale2d * 2, 
                        style.MarkerRadius * OverallScale * scale2d, AxisPrefix2 + AxisName2 + AxisSuffix2, MarkerDecoration2);
				}

				if (NumberOfMarkers == 3)
				{
					DrawMarker(entitySet, Te + tangentFirst * style.MarkerRadius * OverallScale * scale2d * 4, 
                        style.MarkerRadius * OverallScale * scale2d, AxisPrefix3 + AxisName3 + AxisSuffix3, MarkerDecoration3);
				}
			}
        }

        /// <summary>
        /// Draws the axis as a two-vertex lightweight polyline carrying Bulge in plane coordinates,
        /// transformed to world by the plane's coordinate system, then the end lines, orientation
        /// arrows and markers. The leader line type and scale apply only to the axis and end lines;
        /// the saved traits are restored before arrows and markers are drawn.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;

            ObjectId styleLineType = wd.SubEntityTraits.LineType;
            double typeScale = wd.SubEntityTraits.LineTypeScale;

            Polyline polyline = new Polyline(2);
            wd.SubEntityTraits.LineType = BaseEntity.LeaderLineTypeId;
			// The line type scale is multiplied by OverallScale and divided by the drawing's
			// overall scale from GetOverallScale, so trait scale 1, OverallScale 2 and drawing
			// scale 4 give 0.5. The adjustment is skipped for an entity without a database.
			if(BaseEntity.Database != null)
            	wd.SubEntityTraits.LineTypeScale = typeScale * OverallScale / Commands.SibCommands.GetOverallScale(BaseEntity.Database);
            polyline.SetPropertiesFrom(BaseEntity);
            polyline.LinetypeId = BaseEntity.LeaderLineTypeId;
			Point2d FirstPoint2d = FirstPoint.Convert2d(plane);
			Point2d SecondPoint2d = SecondPoint.Convert2d(plane);
            polyline.AddVertexAt(0, FirstPoint2d, Bulge, 0, 0);
            // Only the first vertex's bulge shapes the single segment of this open polyline.
            polyline.AddVertexAt(1, SecondPoint2d, Bulge, 0, 0);
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = plane.GetCoordinateSystem();
            polyline.TransformBy(Geo.CSToWorld(coord.Origin, coord.Xaxis, coord.Yaxis));
            polyline.WorldDraw(wd);
            polyline.Dispose();

            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
				// An end with markers draws only the fracture-offset line here; its continuation
				// to the marker circle comes from ExplodeMarkers.
				Point3d Te1 = SecondPoint + GetSecondPointTangent() * SecondFractureOffset * OverallScale * scale2d;

				Line line = new Line(SecondPoint, Te1);

                line.SetPropertiesFrom(BaseEntity);
                line.WorldDraw(wd);
                line.Dispose();
            }
            else
            {
                // An end without markers draws the overhang instead, and Overhang 0 gives a
                // zero-length line.
                Vector3d offset = GetSecondPointTangent();
                Line line = new Line(SecondPoint, SecondPoint + offset * Overhang * OverallScale * scale2d);
                line.SetPropertiesFrom(BaseEntity);
                line.WorldDraw(wd);
                line.Dispose();
            }

			if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                Point3d Te1 = FirstPoint + GetFirstPointTangent() * FirstFractureOffset * OverallScale * scale2d;

                Line line = new Line(FirstPoint, Te1);

                line.SetPropertiesFrom(BaseEntity);
                line.WorldDraw(wd);
                line.Dispose();
            }
            else
            {
                Vector3d offset = GetFirstPointTangent();
                Line line = new Line(FirstPoint, FirstPoint + offset * Overhang * OverallScale * scale2d);
                line.SetPropertiesFrom(BaseEntity);
                line.WorldDraw(wd);
                line.Dispose();
            }


            wd.SubEntityTraits.LineTypeScale = typeScale;
            wd.SubEntityTraits.LineType = styleLineType;
            ISeparateAxisStyle style = Style as ISeparateAxisStyle;

            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetSecond != 0)
                {
                    Vector3d tangent = GetSecondPointTangent();
                    Vector3d normal = tangent.RotateBy(Math.PI / 2, plane.Normal);
                    Point3d MPt = GetSecondMarkerPoint();
                    // The arrow runs across the |offset| gap, from the first marker's edge to the
                    // orientation marker's edge, and is sized from the style's arrowhead size.
                    ArrowHelper arrow = new ArrowHelper();
                    arrow.Owner = BaseEntity;
                    arrow.ArrowType = ArrowHeadType.ViewType1;
                    arrow.Plane = plane;
                    arrow.ArrowSize = style.ArrowheadSize * OverallScale * scale2d;
                    arrow.HideWhenClipped = true;
                    arrow.HeadPoint = MPt + Math.Sign(OrientationMarkerOffsetSecond) * normal * (style.MarkerRadius + Math.Abs(OrientationMarkerOffsetSecond)) * OverallScale * scale2d;
                    arrow.TailPoint = MPt + Math.Sign(OrientationMarkerOffsetSecond) * normal * style.MarkerRadius * OverallScale * scale2d;
                    arrow.CommonDraw(wd);
                }
            }

            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetFirst != 0)
                {
                    Vector3d vec = GetFirstPointTangent();
                    Vector3d nor = vec.RotateBy(Math.PI / 2, plane.Normal);
                    Point3d MPt = GetFirstMarkerPoint();
                    ArrowHelper arrow = new ArrowHelper();
                    arrow.Owner = BaseEntity;
                    arrow.ArrowType = ArrowHeadType.ViewType1;
                    arrow.Plane = plane;
                    arrow.ArrowSize = style.ArrowheadSize * OverallScale * scale2d;
                    arrow.HideWhenClipped = true;
                    arrow.HeadPoint = MPt + Math.Sign(OrientationMarkerOffsetFirst) * nor * (style.MarkerRadius + Math.Abs(OrientationMarkerOffsetFirst)) * OverallScale * scale2d;
                    arrow.TailPoint = MPt + Math.Sign(OrientationMarkerOffsetFirst) * nor * style.MarkerRadius * OverallScale * scale2d;
                    arrow.CommonDraw(wd);
                }
            }

            using (DBObjectCollection entitySet = new DBObjectCollection())
            {
                ExplodeMarkers(entitySet);
                // Each marker entity exists only for this draw and is disposed right after it is
                // drawn.
                foreach (Drawable drawable in entitySet)
                {
                    drawable.WorldDraw(wd);
                    drawable.Dispose();
                }
            }
			return true;
        }

        /// <summary>
        /// Produces as real entities the same pieces WorldDraw shows: markers first, then the axis
        /// polyline, the end lines with the leader line type, and the exploded orientation arrows.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Plane plane = BaseEntity.GetPlane();
            double scale2d = new Vector3d(plane, Vector2d.XAxis).Length;

            ExplodeMarkers(entitySet);

            Polyline polyline = new Polyline(2);
			Point2d FirstPoint2d = FirstPoint.Convert2d(plane);
			Point2d SecondPoint2d = SecondPoint.Convert2d(plane);
            polyline.SetPropertiesFrom(BaseEntity);
            polyline.LinetypeId = BaseEntity.LeaderLineTypeId;
            polyline.AddVertexAt(0, FirstPoint2d, Bulge, 0, 0);
            polyline.AddVertexAt(1, SecondPoint2d, Bulge, 0, 0);
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = plane.GetCoordinateSystem();
            polyline.TransformBy(Geo.CSToWorld(coord.Origin, coord.Xaxis, coord.Yaxis));
            entitySet.Add(polyline);

            if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
				Point3d Te1 = SecondPoint + GetSecondPointTangent() * SecondFractureOffset * OverallScale * scale2d;
                Line line = new Line(SecondPoint, Te1);
                line.SetPropertiesFrom(BaseEntity);
                line.LinetypeId = BaseEntity.LeaderLineTypeId;
                entitySet.Add(line);
            }
            else
            {
                Vector3d offset = GetSecondPointTangent();
                Line line = new Line(SecondPoint, SecondPoint + offset * Overhang * OverallScale * scale2d);
                line.SetPropertiesFrom(BaseEntity);
                line.LinetypeId = BaseEntity.LeaderLineTypeId;
                entitySet.Add(line);
            }

            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                Point3d Te1 = FirstPoint + GetFirstPointTangent() * FirstFractureOffset * OverallScale * scale2d;
                Line line = new Line(FirstPoint, Te1);
                line.SetPropertiesFrom(BaseEntity);
                line.LinetypeId = BaseEntity.LeaderLineTypeId;
                entitySet.Add(line);
            }
            else
            {
                Vector3d offset = GetFirstPointTangent();
                Line line = new Line(FirstPoint, FirstPoint + offset * Overhang * OverallScale * scale2d);
                line.SetPropertiesFrom(BaseEntity);
                line.LinetypeId = BaseEntity.LeaderLineTypeId;
                entitySet.Add(line);
            }

            ISeparateAxisStyle style = Style as ISeparateAxisStyle;
			if (ShowMarkers == SAShowMarkersType.End || ShowMarkers == SAShowMarkersType.Both)
            {
				if (OrientationMarkerOffsetSecond != 0)
                {
                    Vector3d tangent = GetSecondPointTangent();
                    Vector3d normal = tangent.RotateBy(Math.PI / 2, plane.Normal);
                    Point3d MPt = GetSecondMarkerPoint();
                    ArrowHelper arrow = new ArrowHelper();
                    arrow.Owner = BaseEntity;
                    arrow.ArrowType = ArrowHeadType.ViewType1;
                    arrow.Plane = plane;
                    arrow.ArrowSize = style.ArrowheadSize * OverallScale * scale2d;
                    arrow.HideWhenClipped = true;
                    arrow.HeadPoint = MPt + Math.Sign(OrientationMarkerOffsetSecond) * normal * (style.MarkerRadius + Math.Abs(OrientationMarkerOffsetSecond)) * OverallScale * scale2d;
                    arrow.TailPoint = MPt + Math.Sign(OrientationMarkerOffsetSecond) * normal * style.MarkerRadius * OverallScale * scale2d;
					arrow.Explode(entitySet);
                }
            }

            if (ShowMarkers == SAShowMarkersType.Start || ShowMarkers == SAShowMarkersType.Both)
            {
                if (OrientationMarkerOffsetFirst != 0)
                {
                    Vector3d vec = GetFirstPointTangent();
                    Vector3d nor = vec.RotateBy(Math.PI / 2, plane.Normal);
                    Point3d MPt = GetFirstMarkerPoint();
                    ArrowHelper arrow = new ArrowHelper();
                    arrow.Owner = BaseEntity;
                    arrow.ArrowType = ArrowHeadType.ViewType1;
                    arrow.Plane = plane;
                    arrow.ArrowSize = style.ArrowheadSize * OverallScale * scale2d;
                    arrow.HideWhenClipped = true;
                    arrow.HeadPoint = MPt + Math.Sign(OrientationMarkerOffsetFirst) * nor * (style.MarkerRadius + Math.Abs(OrientationMarkerOffsetFirst)) * OverallScale * scale2d;
                    arrow.TailPoint = MPt + Math.Sign(OrientationMarkerOffsetFirst) * nor * style.MarkerRadius * OverallScale * scale2d;
					arrow.Explode(entitySet);
                }
            }
        }
		

		
		#endregion
		
		
		#region Grip Class
		/// <summary>
		/// Grip data carrying a drawing mode (gripType) and, for radius and angle grips, an arrow
		/// direction in radians in the entity's plane.
		/// </summary>
		private class SeparateAxisGripData : TelrarexGripData
		{
			public enum GripType
			{
				Standart,
				AxisEditFirst,
				AxisEditSecond,
				OrientationMarkerEditFirst,
				OrientationMarkerEditSecond,
                Radius,
                StartAngle,
                EndAngle
			}
			public SeparateAxisGripData.GripType gripType = SeparateAxisGripData.GripType.Standart;
            public double direction = 0;
			
			public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
			{
                if (gripType == SeparateAxisGripData.GripType.AxisEditFirst ||
                    gripType == SeparateAxisGripData.GripType.AxisEditSecond ||
                    gripType == SeparateAxisGripData.GripType.OrientationMarkerEditFirst ||
                    gripType == SeparateAxisGripData.GripType.OrientationMarkerEditSecond)
                {
                    Autodesk.AutoCAD.Geometry.CoordinateSystem3d coord = GetECS(entityId);
                    Point2d pix = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
                    // r is the grip size converted from pixels to drawing units at this grip's
                    // position.
                    double r = gripSizeInPixels / pix.X;
                    // Draws a triangle pointing down to the grip with a small rectangle above it,
                    // both in the entity's ECS: first filled, then outlined in black.
                    Point3dCollection acGripLongArrowPts = new Point3dCollection();
                    acGripLongArrowPts.Add(GripPoint - r * coord.Xaxis + (r + r / 2) * coord.Yaxis);
					acGripLongArrowPts.Add(GripPoint - r * coord.Xaxis + (r + r) * coord.Yaxis);
					acGripLongArrowPts.Add(GripPoint + r * coord.Xaxis + (r + r) * coord.Yaxis);
					acGripLongArrowPts.Add(GripPoint + r * coord.Xaxis + (r + r / 2) * coord.Yaxis);
					
					
					Point3dCollection acGripArrowPts = new Point3dCollection();
					acGripArrowPts.Add(GripPoint - r * coord.Xaxis + r * coord.Yaxis);
					acGripArrowPts.Add(GripPoint + r * coord.Xaxis + r * coord.Yaxis);
					acGripArrowPts.Add(GripPoint - r * coord.Yaxis);

                    worldDraw.SubEntityTraits.FillType = Autodesk.AutoCAD.GraphicsInterface.FillType.FillAlways;
                    worldDraw.Geometry.Polygon(acGripArrowPts);
                    worldDraw.Geometry.Polygon(acGripLongArrowPts);

                    worldDraw.SubEntityTraits.FillType = FillType.FillNever;
                    worldDraw.SubEntityTraits.TrueColor = new Autodesk.AutoCAD.Colors.EntityColor(0, 0, 0);
                    worldDraw.Geometry.Polygon(acGripArrowPts);
                    worldDraw.Geometry.Polygon(acGripLongArrowPts);
                    return true;
                }
				if (gripType == SeparateAxisGripData.GripType.Radius ||
                    gripType == SeparateAxisGripData.GripType.StartAngle ||
                    gripType == SeparateAxisGripData.GripType.EndAngle)
				{
					CoordinateSystem3d coord = GetECS(entityId);
					Point2d pix = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);
					double r = gripSizeInPixels / pix.X;
					
					Point3dCollection acGripArrowPts = new Point3dCollection();
					// Triangle with its tip 2r ahead along direction and its base r behind the
					// grip, 2r wide, first filled and then outlined in black.
					Point3d centr = GripPoint - r * (coord.Xaxis * Math.Cos(direction) + coord.Yaxis * Math.Sin(direction));
					acGripArrowPts.Add(GripPoint + 2 * r * (coord.Xaxis * Math.Cos(direction) + coord.Yaxis * Math.Sin(direction)));
					acGripArrowPts.Add(centr + r * (coord.Xaxis * Math.Cos(direction + Math.PI / 2) + coord.Yaxis * Math.Sin(direction + Math.PI / 2)));
					acGripArrowPts.Add(centr + r * (coord.Xaxis * Math.Cos(direction - Math.PI / 2) + coord.Yaxis * Math.Sin(direction - Math.PI / 2)));

                    worldDraw.SubEntityTraits.FillType = Autodesk.AutoCAD.GraphicsInterface.FillType.FillAlways;
                    worldDraw.Geometry.Polygon(acGripArrowPts);

                    worldDraw.SubEntityTraits.FillType = FillType.FillNever;
                    worldDraw.SubEntityTraits.TrueColor = new Autodesk.AutoCAD.Colors.EntityColor(0, 0, 0);
                    worldDraw.Geometry.Polygon(acGripArrowPts);
                    return true;
				}
				return base.ViewportDraw(worldDraw, entityId, type, imageGripPoint, gripSizeInPixels);
			}

			/// <summary>
			/// Edit grips run a command on the active document instead of being dragged: _S for the
			/// first-end grips and _E for the second-end grips. Returning GripHotToWarm drops the
			/// hot state. All other grips use the base handling.
			/// </summary>
			public override ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags)
			{
				if (gripType == SeparateAxisGripData.GripType.AxisEditFirst)
				{
					Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
					doc.SendStringToExecute("_.SIBSAEDIT _S ", true, false, false);
					return ReturnValue.GripHotToWarm;
				}
				if (gripType == SeparateAxisGripData.GripType.AxisEditSecond)
				{
					Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
					doc.SendStringToExecute("_.SIBSAEDIT _E ", true, false, false);
					return ReturnValue.GripHotToWarm;
				}
				if (gripType == SeparateAxisGripData.GripType.OrientationMarkerEditFirst)
				{
					Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
					doc.SendStringToExecute("_.SIBSAORIENTATIONMARKEREDIT _S ", true, false, false);
					return ReturnValue.GripHotToWarm;
				}
				if (gripType == SeparateAxisGripData.GripType.OrientationMarkerEditSecond)
				{
					Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
					doc.SendStringToExecute("_.SIBSAORIENTATIONMARKEREDIT _E ", true, false, false);
					return ReturnValue.GripHotToWarm;
				}
				return base.OnHotGrip(entityId, contextFlags);
			}
		}
		#endregion
	}
}
