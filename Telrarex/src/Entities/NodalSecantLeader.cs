/*
 * Wraps a leader entity as a node marker: a text block holding a node name, an optional sheet
 * number in parentheses and an optional address line, placed on an axis between two leader points.
 * The end point is the first vertex of the first leader line, and the start point is the first
 * vertex of the second. Grip edits keep the text beyond the start point, on the ray from the end
 * point, and flip ContentsRotation between 0 and π when the axis crosses the vertical. Drawing and
 * exploding use the same points: a segment from the start point to the text, plus one or two
 * filled dash bars from GetGeometry according to DashType. The text is stored as MText contents
 * and is parsed again on every read of NodeName, SheetNumber or NodeAddress, while the static
 * fields keep the last values entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Telrarex.GripPoints;
using Telrarex.Common;
using Telrarex.Helpers;
using Telrarex.Styles;

namespace Telrarex.Entities
{
	public class NodalSecantLeader: TextualLeader, INodalSecantLeader
	{
		/// <summary>
		/// Shared by all instances: the property setters and UpdateStaticData store the last values
		/// here, and IncrementNodeName then replaces a numeric node name with its successor, e.g.
		/// "7" becomes "8".
		/// </summary>
		public static string   NodalSecantLeaderNodeName    = "1";
		public static string   NodalSecantLeaderSheetNumber = "";
		public static string   NodalSecantLeaderNodeAddress = "";
		/// <summary>
		/// Backing value for DashType, read and written only through the property so that
		/// OnProperty runs on each access.
		/// </summary>
		NodalSecantLeaderDashType m_dashType;
		public NodalSecantLeader(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt) : base(acadEnt)
		{
		}

		public NodalSecantLeader(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt, Overrule overrule): base(acadEnt, overrule)
		{
		}

		#region IGripTransformable Members

        /// <summary>
        /// Ids 0 to 3 are the cases MoveGripPointsAt switches on: end point, start point, text
        /// position, and a direction grip at the text block's end point whose click OnHotGrip
        /// handles. The direction grip is skipped when grips are shared.
        /// </summary>
        public override void GetGripPoints(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, Autodesk.AutoCAD.DatabaseServices.GetGripPointsFlags bitFlags)
        {
			grips.Add(new TelrarexGripData () { Id = 0, GripPoint = EndPoint});			// end of leader point
			grips.Add(new TelrarexGripData () { Id = 1, GripPoint = StartPoint});			// start of leader point
			grips.Add(new TelrarexGripData () { Id = 2, GripPoint = ContentsPosition});		// center of text
			grips.Add(new LeaderTextDirectionGripData () { Id = 3, GripPoint = GetTextBlockHelper().GetEndPoint(), SkipWhenShared = true});	// change direction
		}

		/// <summary>
		/// Flips the text between ContentsRotation 0 and π when the leader axis, measured in the
		/// entity plane, changes the sign of its X component. E.g. old axis (-1,0), new axis (1,0)
		/// and rotation 0: cos 0 ≥ 0, so the rotation becomes π. Moves that keep the sign leave the
		/// rotation alone. When both X components are exactly zero the two branches run in turn and
		/// the result is always 0. Always returns true.
		/// </summary>
		internal bool AdjustContentsAttachment(Vector3d vNewLeader, Vector3d vOldLeader)
		{
			Plane plane = BaseEntity.GetPlane();
			Vector2d vOldAxis = vOldLeader.Convert2d(plane);
			Vector2d vNewAxis = vNewLeader.Convert2d(plane);
			
			// Dispatch cases on quadrants of the new vector direction of the leader axis to make decision.
			// Beware of calculations errors around the quadrant coordinal axes.
			if (vNewAxis.X >= 0.0 && vOldAxis.X <= 0.0 && Math.Cos(ContentsRotation) >= 0.0)
			{
				ContentsRotation = Math.PI;
			}
			if (vNewAxis.X <= 0.0 && vOldAxis.X >= 0.0 && Math.Cos(ContentsRotation) <= 0.0)
			{
				ContentsRotation = 0.0;
			}
			return true;
		}

		/// <summary>
		/// Sets the rotation from scratch rather than from a change. It is 0 unless the vector from
		/// selectedPoint to the text has positive X, or zero X while the current end-to-start axis
		/// points along negative X; in those cases it is π. Always returns true.
		/// </summary>
		internal bool AdjustContentsAttachment(Point3d selectedPoint)
		{
			Plane plane = BaseEntity.GetPlane();
			Vector2d vOldAxis = (StartPoint - EndPoint).Convert2d(plane);
			Vector2d vNewAxis = (ContentsPosition - selectedPoint).Convert2d(plane);
			
			// Dispatch cases on quadrants of the new vector direction of the leader axis to make decision.
			// Beware of calculations errors around the quadrant coordinal axes.
			ContentsRotation = 0.0;
			if (vNewAxis.X > 0.0)
			{
				ContentsRotation = Math.PI;
			}
            else if( vNewAxis.X == 0.0 && vOldAxis.IsCodirectionalTo(-Vector2d.XAxis) )
			{
                // the logic here is that, this text is a nodal secant leader whose text is horizontal with its left right half on the left of the leader. 
                // when this text is dragged above or below, we use changed the text alignment to right to stack the sheet number above or below the node name when the null length leader
				ContentsRotation = Math.PI;
			}
			return true;
		}

		public override void MoveGripPointsAt(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, Vector3d offset, Autodesk.AutoCAD.DatabaseServices.MoveGripPointsFlags bitFlags)
		{
			// Reload the extended properties so edits start from stored values; SaveXProp at the
			// end stores any rotation change made below.
			LoadXProp();
			foreach (TelrarexGripData grip in grips)
			{
                int grpId = grip.Id;
				switch (grpId)
				{
					case 0 :
						// end of leader point, the contents position always follow the start point so that the length of text leader is not changed, 
						// which can be rotate with respect to the start point by picking on the preceding textual end grip. An alternative is to 
						// be simple to change the length of leader line by only repositioning the leader end point
						Point3d newEndPointAt = EndPoint + offset;
						// A zero-length axis has no direction to normalise, so a drag onto the
						// start point is ignored.
						if (!newEndPointAt.IsEqualTo(StartPoint))
						{
							// The text keeps its distance from the start point and is placed that
							// far along the ray from the new end point through the start point.
							// E.g. start (0,0), text (-5,0), end dragged to (0,10): the text goes
							// to (0,-5).
							double curLength = ContentsPosition.DistanceTo(StartPoint);
							// Called before EndPoint is assigned, so EndPoint - StartPoint still
							// gives the old start-to-end axis for comparison.
							AdjustContentsAttachment(newEndPointAt - StartPoint, EndPoint - StartPoint);
							EndPoint = newEndPointAt;
							Vector3d normalVecFromStart = StartPoint - newEndPointAt;
							ContentsPosition = StartPoint + normalVecFromStart.GetNormal() * curLength;
						}
						break;

					case 1 :
					{
						// start of leader point, the contents position always follow the leader end point so that the length of text leader is not changed, 
						// which can be rotated with respect to the start point by picking on the preceding textual end grip. An alternative is to 
						// be simple to change the length of leader line by only repositioning the leader start point
						Point3d newStartPointAt = StartPoint + offset;
						// Same guard: a start point dragged onto the end point is ignored.
						if (!newStartPointAt.IsEqualTo(EndPoint))
						{
							// Measured from the old start point, so the text moves with the start
							// point and keeps its offset along the possibly rotated axis.
							double curLength = ContentsPosition.DistanceTo(StartPoint);
							AdjustContentsAttachment(EndPoint - newStartPointAt, EndPoint - StartPoint);
							StartPoint = newStartPointAt;
							Vector3d normalVecFromStart = newStartPointAt - EndPoint;
							ContentsPosition = newStartPointAt + normalVecFromStart.GetNormal() * curLength;
						}
						break;
					}
						
					case 2 :
						// Contents position, note the aid of input of tracking feature when moving this grip, the leader end point and the 
						// start point are not changed but the rotation of text about the leader end point. The contents position is resized 
						// with respect to the prevailing leader axis
						Point3d curEndPoint = EndPoint;
						Point3d curContentsPos = ContentsPosition;
						Point3d newContentsPos = CorrectContentsPosition(ContentsPosition + offset);
						AdjustContentsAttachment(curEndPoint - newContentsPos, curEndPoint - curContentsPos);
						break;

                    case 3:
						// AlternateBasePoint, when set, replaces the grip location as the drag
						// origin. The rotation follows the side of the text position the dragged
						// point lies on: 0 when its plane X offset is ≥ 0, π when it is negative.
						Point3d pt = (grip.AlternateBasePoint ?? grip.GripPoint) + offset;
                        Vector2d vect = (pt - ContentsPosition).Convert2d(BaseEntity.GetPlane());
                        if (vect.X >= 0.0)
                        {
                            ContentsRotation = 0.0;
                        }
                        else
                        {
                            ContentsRotation = Math.PI;
						}
                        break;
                }
			}
			SaveXProp();
		}

		/// <summary>
		/// Constrains a dragged text position to the leader axis. The point from GetProjectedPoint
		/// is measured along the unit vector from the end point toward the current text. On that
		/// side it is pushed out to at least the axis length plus the indent, so with axis 10,
		/// indent 2 and a measured 5 the result is 12. At zero or behind the end point it is placed
		/// at least the indent behind, and the two points are exchanged. The result is written as
		/// vertex 1 of the first leader line, and ContentsPosition is returned as read afterwards.
		/// </summary>
		internal Point3d CorrectContentsPosition(Point3d newContentsPosition)
		{
			Point3d topPoint = StartPoint;
			Point3d bottomPoint = EndPoint;
			Point3d projPoint = GetProjectedPoint(newContentsPosition, bottomPoint, topPoint, BaseEntity.Normal);
			double vectorLength = bottomPoint.DistanceTo(topPoint);
			Vector3d axisVector = (ContentsPosition - bottomPoint).GetNormal();
			double projLength = axisVector.DotProduct(projPoint - bottomPoint);
			if (projLength > 0.0)
			{
				if (projLength < vectorLength + ScaledTextLocationIndent)
				{
					projLength = vectorLength + ScaledTextLocationIndent;
				}
			}
			else
			{
				if (-projLength <= ScaledTextLocationIndent)
				{
					projLength = -ScaledTextLocationIndent;
				}
				StartPoint = bottomPoint;
				EndPoint = topPoint;
			}
			int firstLeaderLineIndex = GetFirstLeaderLineIndex();
			if (firstLeaderLineIndex >= 0)
			{
				// Skipped when there is no leader line yet.
				BaseEntity.SetVertex(firstLeaderLineIndex, 1, bottomPoint + axisVector * projLength);
			}
			return ContentsPosition;
		}

		public override void GetObjectSnapPoints(Autodesk.AutoCAD.DatabaseServices.ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
		{
			// Endpoint snapping offers the two axis points and the text position in place of
			// whatever the base would add; every other mode is left to the base.
			if (snapMode == Autodesk.AutoCAD.DatabaseServices.ObjectSnapModes.ModeEnd)
			{
				snapPoints.Add(StartPoint);
		        snapPoints.Add(EndPoint);
			    snapPoints.Add(ContentsPosition);
			    return;
			}
			base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
		}

        public override bool WorldDraw(WorldDraw wd)
		{
			// Text is drawn under its own selection marker, and everything after it under marker
			// zero.
			wd.SubEntityTraits.SetSelectionMarker(new IntPtr(15001));
			// Only MText content is drawn as a text block; the lines below are drawn for any
			// content type.
			if (BaseEntity.ContentType == Autodesk.AutoCAD.DatabaseServices.ContentType.MTextContent)
			{
				TextBlockHelper helper = GetTextBlockHelper ();
				helper.CommonDraw(wd);
			}
			wd.SubEntityTraits.SetSelectionMarker(IntPtr.Zero);
			DBObjectCollection entSet = new DBObjectCollection ();
			ExplodeLeaderLine(entSet);
			// The temporary Line entities from ExplodeLeaderLine are not added to the database, so
			// each is disposed right after it is drawn.
			foreach (Drawable ent in entSet)
			{
				ent.WorldDraw(wd);
				ent.Dispose();
			}
			DrawLine(wd);
            return true;
		}

		/// <summary>
		/// Builds the segment from the text position back to a point ScaledTextLocationIndent,
		/// times the plane X-axis vector length, away from the start point toward the text. This
		/// leaves that gap at the start point, and the segment copies the wrapped entity's
		/// properties.
		/// </summary>
		internal void ExplodeLeaderLine(DBObjectCollection entitySet)
		{
			Vector3d vector = (EndPoint - ContentsPosition).GetNormal();
			double length = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).Length;
			Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(StartPoint - vector * length * ScaledTextLocationIndent, ContentsPosition);
			line.SetPropertiesFrom(BaseEntity);
			entitySet.Add(line);
		}

        /// <summary>
        /// Turns GetGeometry's corner points into Solid entities, one per four vertices: none when
        /// there are fewer than four, and a second only when there are eight.
        /// </summary>
        internal void ExplodeLine(DBObjectCollection entitySet)
        {
			Point3dCollection vertices = GetGeometry();
			if (vertices.Count < 4)
			{
				return;
			}

			Solid line = DrawHelper.CreateSolid(new Point3d[]{vertices[0], vertices[1], vertices[2], vertices[3]});
			line.SetPropertiesFrom(BaseEntity);
			entitySet.Add(line);
			if (vertices.Count < 8)
			{
				return;
			}

			line = DrawHelper.CreateSolid(new Point3d[]{vertices[4], vertices[5], vertices[6], vertices[7]});
			line.SetPropertiesFrom(BaseEntity);
			entitySet.Add(line);
		}

		/// <summary>
		/// Draws the same quads as ExplodeLine, as filled polygons. Fill is forced on for each
		/// polygon and restored afterwards, so later geometry keeps the caller's setting.
		/// </summary>
		internal void DrawLine(WorldDraw wd)
        {
			Point3dCollection vertices = GetGeometry();
			if (vertices.Count < 4)
			{
				return;
			}
            
			FillType oldFillType = wd.SubEntityTraits.FillType;
			wd.SubEntityTraits.FillType = FillType.FillAlways;
            Point3dCollection pts = new Point3dCollection();
            pts.Add(vertices[0]);
            pts.Add(vertices[1]);
            pts.Add(vertices[2]);
            pts.Add(vertices[3]);
			wd.Geometry.Polygon(pts);
			wd.SubEntityTraits.FillType = oldFillType;

			if (vertices.Count < 8)
			{
				return;
			}
			oldFillType = wd.SubEntityTraits.FillType;
			wd.SubEntityTraits.FillType = FillType.FillAlways;
			pts = new Point3dCollection();
            pts.Add(vertices[4]);
            pts.Add(vertices[5]);
            pts.Add(vertices[6]);
            pts.Add(vertices[7]);
			wd.Geometry.Polygon(pts);
			wd.SubEntityTraits.FillType = oldFillType;
		}

        /// <summary>
        /// Returns the corners of the dash bars, four per bar, each ScaledLineThickness wide and
        /// centred on the axis. With Discrete, there are two bars of ScaledLineLength, one at each
        /// axis point, each reaching ScaledLineOutdent past its point away from the other. E.g.
        /// length 5 and outdent 1 put the end bar from 4 before the end point to 1 beyond it.
        /// Otherwise the four points form one bar from the outdent beyond the end point to the
        /// outdent beyond the start point.
        /// </summary>
        Point3dCollection GetGeometry()
        {
			Point3dCollection vertices = new Point3dCollection();
			Vector3d vector = (EndPoint - ContentsPosition).GetNormal();
			// Perpendicular to the axis within the entity plane; half the thickness is applied on
			// each side.
			Vector3d vectorNorm = vector.CrossProduct(BaseEntity.Normal);
			Plane plane = BaseEntity.GetPlane();
			CoordinateSystem3d cs = plane.GetCoordinateSystem();
			double objectLength = new Vector3d(plane, Vector2d.XAxis).Length;
			Vector3d offset = 0.5 * objectLength * ScaledLineThickness * vectorNorm;
			Point3d pt = EndPoint;
			Point3d p1 = pt - vector * objectLength * (ScaledLineLength - ScaledLineOutdent);
			Point3d p2 = pt + vector * objectLength * ScaledLineOutdent;
            if (DashType == NodalSecantLeaderDashType.Discrete)
            {
                vertices.Add(p1 + offset);
                vertices.Add(p1 - offset);
			}
			vertices.Add(p2 - offset);
			vertices.Add(p2 + offset);
			pt = StartPoint;
			p1 = pt - vector * objectLength * ScaledLineOutdent;
			p2 = pt + vector * objectLength * (ScaledLineLength - ScaledLineOutdent);
            vertices.Add(p1 + offset);
            vertices.Add(p1 - offset);
			if (DashType == NodalSecantLeaderDashType.Discrete)
			{
				vertices.Add(p2 - offset);
				vertices.Add(p2 + offset);
			}
			return vertices;
		}

		/// <summary>
		/// Produces the text pieces first, then the leader segment, then the dash solids, the same
		/// parts WorldDraw draws.
		/// </summary>
		public override void Explode(DBObjectCollection entitySet)
		{
			TextBlockHelper helper = GetTextBlockHelper ();
			helper.Explode(entitySet);
			ExplodeLeaderLine(entitySet);
			ExplodeLine(entitySet);
		}

		/// <summary>
		/// The node name, with the sheet number in parentheses when one is present, e.g. "12 (A3)".
		/// </summary>
		public override string EntityName
		{
			get
			{
				string strSheetNumber = SheetNumber;
				if (!string.IsNullOrEmpty(strSheetNumber))
				{
					return NodeName + " (" + strSheetNumber + ")";
				}
				return NodeName;
			}
		}
		
		public override Guid GetClassID()
		{
			return new Guid(List_of_Guids.NodalSecantLeaderGuid);
		}
		#endregion

		/// <summary>
		/// First vertex of the first leader line. It reads as the origin when there is no leader
		/// line, and setting it then creates one.
		/// </summary>
		internal Point3d EndPoint
		{
			set
			{
				int firstLeaderLineIndex = GetFirstLeaderLineIndex();
				if (firstLeaderLineIndex >= 0)
				{
					BaseEntity.SetFirstVertex(firstLeaderLineIndex, value);
				} else {
					BaseEntity.AddLeaderLine(value);
				}
			}

			get
			{
				int firstLeaderLineIndex = GetFirstLeaderLineIndex();
				if (firstLeaderLineIndex >= 0)
				{
					return BaseEntity.GetFirstVertex(firstLeaderLineIndex);
				}
				return Point3d.Origin;
			}
		}

		/// <summary>
		/// First vertex of the second leader line, read as the origin while fewer than two lines
		/// exist. Setting it with no lines adds two leader lines at the value, so the end point
		/// ends up there too; with one line it adds only the second.
		/// </summary>
		internal Point3d StartPoint
		{
			set
			{
				List<int> lineIndexes = GetLeaderLineIndexes();
				if (lineIndexes.Count >= 2)
				{
					BaseEntity.SetFirstVertex(lineIndexes[1], value);
				}
				else
				{
					if (lineIndexes.Count == 0)
				    {
						BaseEntity.AddLeaderLine(value);
					}
                    BaseEntity.AddLeaderLine(value);
				}
			}
			
			get
			{
				List<int> lineIndexes = GetLeaderLineIndexes();
				if (lineIndexes.Count >= 2)
				{
					return BaseEntity.GetFirstVertex(lineIndexes[1]);
				}
				return Point3d.Origin;
			}
	    }

		/// <summary>
		/// When the stored text point is not in line with the two axis points, it is reported as
		/// its GetProjectedPoint result against the start-to-end line instead; the setter stores
		/// values unchanged.
		/// </summary>
		public override Point3d ContentsPosition
		{
			get
			{
				Point3d textPoint = base.ContentsPosition;
				Point3d startPoint = StartPoint;
				Point3d endPoint = EndPoint;
				if ((textPoint - startPoint).IsParallelTo(textPoint - endPoint))
				{
					return textPoint;
				}
				return GetProjectedPoint(textPoint, startPoint, endPoint, BaseEntity.Normal);
			}

			set
			{
				base.ContentsPosition = value;
			}
		}

		/// <summary>
		/// Style value times _overallScale, or 0 when Style is not a NodalSecantLeaderStyle; the
		/// other Scaled properties below follow the same rule.
		/// </summary>
		double ScaledLineOutdent
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.LineOutdent * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledLineLength
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.LineLength * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledLineThickness
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.LineThickness * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledTextLocationIndent
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.TextLocationIndent * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledHorizontalTextOffset
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.HorizontalTextOffset * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledVerticalTextOffset
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.VerticalTextOffset * _overallScale;
				}
				return 0.0;
			}
		}

		double ScaledHorizontalTextGap
		{
			get
			{
				NodalSecantLeaderStyle localStyle = Style as NodalSecantLeaderStyle;
				if (localStyle != null)
				{
					return localStyle.HorizontalTextGap * _overallScale;
				}
				return 0.0;
			}
		}

		/// <summary>
		/// Returns the node name, sheet number and address. The sheet is split off the first text
		/// part only when that part ends with ")" and contains "(". It is the text between the
		/// first "(" and the final ")", so "12 (A3)" gives "12" and "A3", with trailing spaces
		/// trimmed from the name. Otherwise the sheet is empty.
		/// </summary>
		string[] GetParts()
		{
			string[] parts = Get2TextParts();
			string[] result = new string[3] { parts[0], string.Empty, parts[1] };
			string input = parts[0];
			// round brackets include sheet number in it
			if (input.EndsWith(")") && input.Contains('('))
			{
				int n = input.IndexOf('(');
				result[0] = input.Substring(0, n).TrimEnd(new char[]{' '});
				result[1] = input.Substring(n + 1, input.Length - n - 2);
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the whole MText contents from three escaped values. The name comes first,
		/// followed by a space only when it is non-empty, then the sheet in parentheses inside a
		/// block group, then the address after a line break; empty sheet or address parts are left
		/// out. The MText is written back through BaseEntity before the extended properties are
		/// reloaded and the text is laid out again.
		/// </summary>
		void SetParts(string strNode, string strSheet, string strAddress)
        {
			string textString = TextHelper.EscapeString(strNode);
			if (!string.IsNullOrEmpty(strSheet))
			{
				if (textString != string.Empty)
				{
					textString += " ";
				}
				textString += MText.BlockBegin.ToUpper() + "(" + TextHelper.EscapeString(strSheet) + ")" + MText.BlockEnd.ToUpper();
			}
			if (!string.IsNullOrEmpty(strAddress))
			{
				textString += MText.LineBreak.ToUpper();
				textString += TextHelper.EscapeString(strAddress);
			}
			using(MText mtext = BaseEntity.MText)
            {
				mtext.Contents = textString;
				BaseEntity.MText = mtext;
			}
			LoadXProp();
			AdjustTextLocation();
		}


		public string NodeName
		{
			get
			{
				return GetParts()[0];
			}
			// Each setter keeps the other two values by parsing the current text again and records
			// its own value in the matching static field. NodeName then advances that static when
			// it is numeric.
			set
			{
				SetParts(value, SheetNumber, NodeAddress);
                NodalSecantLeaderNodeName = value;
                IncrementNodeName();
			}
		}

		public string SheetNumber
		{
			get
			{
				return GetParts()[1];
			}
			set
			{
                SetParts(NodeName, value, NodeAddress);
                NodalSecantLeaderSheetNumber = value;
			}
		}

		public string NodeAddress
		{
			get
			{
				return GetParts()[2];
			}
			set
			{
                SetParts(NodeName, SheetNumber, value);
                NodalSecantLeaderNodeAddress = value;
			}
		}

        /// <summary>
        /// A name that Convert.ToInt32 rejects, such as "A1", throws; the exception is swallowed
        /// and the static stays unchanged.
        /// </summary>
        void IncrementNodeName()
        {
            try
            {
                int n = Convert.ToInt32(NodalSecantLeaderNodeName);
                NodalSecantLeaderNodeName = (n+1).ToString();
            }
            catch
            {
            }
        }
        #region INodalSecantLeader Members

		/// <summary>
		/// Kept as an extended property with Discrete as its default. GetGeometry draws two dash
		/// bars for Discrete and one continuous bar for any other value.
		/// </summary>
		[XProperty(1070, NodalSecantLeaderDashType.Discrete)]
		public NodalSecantLeaderDashType DashType
        {
			get
			{
				OnProperty();
				return m_dashType;
			}
			set
			{
				OnProperty();
				m_dashType = value; 
			}
        }
        #endregion

		/// <summary>
		/// Passes the node name and address to implGetTextBlockHelper, and adds a non-empty sheet
		/// number in parentheses as Text1B.
		/// </summary>
		TextBlockHelper GetTextBlockHelper()
		{
			TextBlockHelper helper = implGetTextBlockHelper(true, NodeName, NodeAddress);
			if (!string.IsNullOrEmpty (SheetNumber)) {
				helper.Text1B = "(" + SheetNumber + ")";
			}
			return helper;
		}

		/// <summary>
		/// Narrows the helper's corners, taken as left-bottom, right-bottom, right-top and
		/// left-top, by the horizontal offset on each side, and shifts the bottom corners by the
		/// vertical offset. The directions follow ContentsRotation but are negated when its cosine
		/// is negative, so at π they point along the plane's +X and +Y as at 0. With an address
		/// present, the vertical offset is TextHeightSmall minus TextHeight instead of the style
		/// value.
		/// </summary>
		protected override TextBoundingBox GetTextBoundingBox()
		{
			Plane plane = BaseEntity.GetPlane();
			Vector3d dirHoriz = new Vector3d(plane, Vector2d.XAxis.RotateBy(ContentsRotation)).GetNormal();
			Vector3d dirVert = dirHoriz.RotateBy(Math.PI/2, plane.Normal).GetNormal();
			if (Math.Cos(ContentsRotation) < 0.0)
			{
				dirVert = dirVert.Negate();
				dirHoriz = dirHoriz.Negate();
			}
			ITextualOffsetsSubStyle style = Style as ITextualOffsetsSubStyle;
			double objectLength = new Vector3d(plane, Vector2d.XAxis).Length;
			double horizontalTextOffset = style.HorizontalTextOffset * _overallScale * objectLength;
			double verticalTextOffset = style.VerticalTextOffset * _overallScale * objectLength;
			if (!string.IsNullOrEmpty(NodeAddress))
			{
				verticalTextOffset = TextHeightSmall - TextHeight;
			}
			TextBlockHelper helper = GetTextBlockHelper ();
			Point3d[] pts = helper.BoundingBox;
			return new TextBoundingBox() { LeftBottom = pts[0] + dirHoriz * horizontalTextOffset + dirVert * verticalTextOffset, RightBottom = pts[1] - dirHoriz * horizontalTextOffset + dirVert * verticalTextOffset, RightTop = pts[2] - dirHoriz * horizontalTextOffset, LeftTop = pts[3] + dirHoriz * horizontalTextOffset };
		}

		/// <summary>
		/// Copies this leader's three values into the statics, then advances a numeric node name,
		/// e.g. "4" becomes "5".
		/// </summary>
		internal override void UpdateStaticData()
		{
			NodalSecantLeaderNodeName = NodeName;
			NodalSecantLeaderNodeAddress = NodeAddress;
			NodalSecantLeaderSheetNumber = SheetNumber;
			IncrementNodeName();
		}

        /// <summary>
        /// Direction grip whose click toggles the text without a drag: ContentsRotation becomes π
        /// minus itself, so 0 and π swap.
        /// </summary>
        class LeaderTextDirectionGripData : TelrarexDirectedGripData
        {
		    public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
				// Opens the entity for write in its own transaction on the active document.
				// Entities not wrapped as NodalSecantLeader are left as they are, but the
				// transaction still commits.
				Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				TransactionManager tm = acDoc.Database.TransactionManager;
                using(Transaction t = tm.StartTransaction())
		        {
					DBObject obj = t.GetObject(entityId, OpenMode.ForWrite);
					
		            EntityWrapper entity = EntityWrapper.GetWrapper((Entity)obj);
					if (entity != null && entity is NodalSecantLeader)
					{
						NodalSecantLeader leader = entity as NodalSecantLeader;
						leader.LoadXProp();
						leader.ContentsRotation = Math.PI - leader.ContentsRotation;
						leader.SaveXProp();
					}
					t.Commit();
				}
				// Requests fresh grips so their positions reflect the new rotation.
				return GripData.ReturnValue.GetNewGripPoints;
			}

            public LeaderTextDirectionGripData() : base()
            {
            }
        }
	}
}
