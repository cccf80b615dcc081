/*
 * Wraps an AutoCAD MLeader (BaseEntity) as an area annotation. Leader lines end in arrowheads, and
 * the content is not the leader's own text: it is a set of temporary texts, lines and circles that
 * Explode builds for the chosen Type from the area, number, names and category held in
 * XProperty-tagged fields. WorldDraw draws the arrowheads, then explodes and draws those pieces on
 * every call. Grip ids are shared with the drawing: 0 moves the contents, 5001 plus a leader line
 * index moves that line's head, and 100 adds a line. Nested grip classes edit the entity inside
 * their own transaction, and static state (a running mark number and two lists read from the
 * technical dictionary) is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using Telrarex.Common;
using Telrarex.Commands;
using Telrarex.Styles;
using Telrarex.GripPoints;
using Telrarex.UI;
using Telrarex.Common.TechnicalDictionary;

namespace Telrarex.Entities
{
	public class AreaMark : TextualLeader, IAreaMark, IMoniker
	{
		/// <summary>
		/// Used only by the Type5 layout. It is multiplied by _overallScale and the plane's X-axis
		/// length to give the distance from the circle centre to the number and floor texts. For
		/// example, with a plane scale of 1 and an overall scale of 100 the texts sit 70 units
		/// above and below the diameter line.
		/// </summary>
		private double AREA_MARK_TEXT_OFFSET_BY_GOST = 0.7;

		/// <summary>
		/// Shared by every instance and holds one more than the last integer Number that was
		/// assigned or refreshed through UpdateStaticData, so a Number of "12" leaves 13. A Number
		/// that fails to convert leaves the counter unchanged, because the conversion exception is
		/// swallowed.
		/// </summary>
		public static int staticAreaMarkNumber = 1;

		private string _floorType;
		private string _objectName;
		private AreaMarkType _Type;
		private string _roomAssignment;
		private string _explosibility;
		private double _textHeightSmall;
		private double _measurementScale;
		private double _totalArea;
		private double _livingArea;
		private string _number;

		// параметры по умолчанию для стилей
		private static string[] _expCoeffs = new string[] {};

		/// <summary>
		/// Both static lists start empty. GetAreaMarkDefinitions replaces a list only when the
		/// dictionary yields at least one entry for it, so an empty lookup keeps whatever an
		/// earlier call loaded.
		/// </summary>
		private static string[] _roomAssignments = new string[] { };
			
		private Autodesk.AutoCAD.DatabaseServices.Polyline m_polyline;

		#region Construction General
		public AreaMark(Entity acadEnt) : base(acadEnt)
		{
		}

		public AreaMark(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
		{
		}

		/// <summary>
		/// Reloads the definitions and then joins the coefficient list with ';' and no trailing
		/// separator. For example {"A","B"} gives "A;B", one entry gives that entry alone, and an
		/// empty list gives "".
		/// </summary>
		static public string GetExplosibilityCoeffs()
		{
			string buffer = "";

			GetAreaMarkDefinitions();
			// The separator is appended after every element except the last, which is why the last
			// index is handled by the else branch.
			for (int i = 0; i < _expCoeffs.Length; i++)
			{
				if (i < _expCoeffs.Length - 1)
				{
					buffer += _expCoeffs[i] + ";";
				}
				else
				{
					buffer += _expCoeffs[i];
				}
			}
			return buffer;
		}

		/// <summary>
		/// Works the same way as GetExplosibilityCoeffs, but over the room assignment list: it
		/// reloads the definitions, then joins the entries with ';' separators.
		/// </summary>
		static public string GetRoomAssignments()
		{
			string buffer = "";

			GetAreaMarkDefinitions();

			for (int i = 0; i < _roomAssignments.Length; i++)
			{
				if (i < _roomAssignments.Length - 1)
				{
					buffer += _roomAssignments[i] + ";";
				}
				else
				{
					buffer += _roomAssignments[i];
				}
			}
			return buffer;
		}

		/// <summary>
		/// Builds fresh lists on each call by walking the top-level categories of the technical
		/// dictionary's AreaMarkDefinitions through a TechnicalDictionaryView. Text found under the
		/// category matching the first literal goes to _expCoeffs, and text under the second goes
		/// to _roomAssignments. When AreaMarkDefinitions is null, neither static list is touched.
		/// </summary>
		static private void GetAreaMarkDefinitions()
		{
			List<string> expCoeffs = new List<string>();
			List<string> roomAssignments = new List<string>();

			if (Common.TechnicalDictionary.TechnicalDictionary.Instance.AreaMarkDefinitions != null)
			{
				TechnicalDictionaryView view = new TechnicalDictionaryView(Common.TechnicalDictionary.TechnicalDictionary.Instance.AreaMarkDefinitions);

				// Names are compared exactly, and only at the top level. A category matching
				// neither literal is ignored. If two categories share a matching name, both feed
				// the same list in the order they are visited.
				foreach (Node n in view.Categories)
				{
					if (n.Name == "Категория взрывопожарной и пожарной опасности")
					{
						GetTextFromChildNode(n, expCoeffs);
					}
					if (n.Name == "Назначение помещения")
					{
						GetTextFromChildNode(n, roomAssignments);
					}
				}
				// Assigning only non-empty results keeps earlier values when a category is missing
				// or has no text nodes.
				if (expCoeffs.Count != 0)
				{
					_expCoeffs = expCoeffs.ToArray();
				}
				if (roomAssignments.Count != 0)
				{
					_roomAssignments = roomAssignments.ToArray();
				}
			}
		}

		/// <summary>
		/// Depth-first recursion: only generic nodes are descended into, and each text node adds
		/// its DisplayText in child order, so nested groups flatten into one list. Nodes of other
		/// types are skipped. If genNode itself is not generic, nothing is added.
		/// </summary>
		static private void GetTextFromChildNode(Node genNode, List<string> listText)
		{
			if (genNode.Type == NodeType.GenericNode)
			{
				foreach (Node n in genNode.Children)
				{
					if (n.Type == NodeType.GenericNode)
					{
						GetTextFromChildNode(n, listText);
					}
					else if (n.Type == NodeType.TextNode)
					{
						listText.Add(n.Text.DisplayText);
					}
				}
			}
		}
		#endregion

		#region Presentation
		public override string EntityName
		{
			get { return Properties.Resources.AreaMark; }
		}

		/// <summary>
		/// Area scales with the square of the linear scale, which is why TotalArea is multiplied by
		/// MeasurementScale twice. For example, 12345678 with a scale of 0.001 gives 12.345678,
		/// printed as "12.346 m²". The culture comes from the style's DecimalSeparator, so Style
		/// must be an AreaMarkStyle or the cast throws.
		/// </summary>
		public string DisplayTotalAreaValue
		{
			get 
			{
				string cultureInfo = null;
				cultureInfo = ((AreaMarkStyle)Style).DecimalSeparator;
				CultureInfo _cultureInfo = MLeaderWrapper.GetCultureInfo(cultureInfo);
				return String.Format(_cultureInfo, "{0:0.000} m²", TotalArea * MeasurementScale * MeasurementScale); 
            }
		}
		#endregion

		#region Private Properties

		private double ScaledVerticalOffset
		{
			get
			{
				if (Style is PositionalLeaderStyle) 
				{
					return ((PositionalLeaderStyle)Style).VerticalTextOffset * _overallScale;
				}
				else return 0;
			}
		}
		#endregion

		#region Public IAreaMark Members
		/// <summary>
		/// An alias for ContentsPosition, so setting it also moves the leader landing and reruns
		/// AdjustTextLocation.
		/// </summary>
		public Point3d InsertionPoint
		{
			get
			{
				return ContentsPosition;
			}
			set
			{
				ContentsPosition = value;
			}
		}

		/// <summary>
		/// Backing field for ArrowHeadType. The setter never assigns it directly: it passes the
		/// field by ref, together with BaseEntity, to ArrowHelper.SetArrowHeadTypeImpl.
		/// </summary>
		private ArrowHeadType m_arrowType = ArrowHeadType.ViewType1;
		[XProperty(1071, ArrowHeadType.ViewType1)]
		public ArrowHeadType ArrowHeadType
		{
			// Every XProperty accessor in this class calls OnProperty before it reads or writes
			// its backing field.
			get
			{
				OnProperty();
				return m_arrowType;
			}
			set
			{
				OnProperty();
				Helpers.ArrowHelper.SetArrowHeadTypeImpl(BaseEntity,
					ref m_arrowType, value);
			}

		}

		[XProperty(1040, 0.0)]
		public double TotalArea
		{
			get
			{
				OnProperty();
				return _totalArea;
			}
			set
			{
				OnProperty();
				_totalArea = value;
			}
		}

		[XProperty(1000, "4")]
		public string FloorType
		{
			get
			{
				OnProperty();
				return _floorType;
			}
			set
			{
				OnProperty();
				_floorType = value;
			}
		}

		[XProperty(1000, "0")]
		public string Number
		{
			get
			{
				OnProperty();
				return _number;
			}
			// Besides storing the text, the setter advances the shared counter. "7" sets
			// staticAreaMarkNumber to 8, null converts to 0 and sets it to 1, and "" or "7a" throw
			// a FormatException that is swallowed, leaving the counter as it was.
			set
			{
				OnProperty();
				_number = value;
				try
				{
					staticAreaMarkNumber = Convert.ToInt32(value) + 1;
				}
				catch (System.Exception)
				{
				}
			}
		}

		[XProperty(1000, "Помещение")]
		public string ObjectNomination
		{
			get
			{
				OnProperty();
				return _objectName;
			}
			set
			{
				OnProperty();
				_objectName = value;
			}
		}

		[XProperty(1070, AreaMarkType.Type1)]
		public AreaMarkType Type
		{
			get
			{
				OnProperty();
				return _Type;
			}
			set
			{
				OnProperty();
				_Type = value;
			}
		}
        
		[XProperty(1000, "Assignment")]
		public string RoomAssignment
		{  
			get
			{
				OnProperty();
				return _roomAssignment;
			}
			set
			{
				OnProperty();
				_roomAssignment = value;
			}
		}

		[XProperty(1000, "")]
		public string Explosibility
		{
			get
			{
				OnProperty();
				return _explosibility;
			}
			set
			{
				OnProperty();
				_explosibility = value;
			}
		}

		[XProperty(1040, 0.0)]
		public double LivingArea
		{
			get
			{
				OnProperty();
				return _livingArea;
			}
			set
			{
				OnProperty();
				_livingArea = value;
			}
		}

		[XProperty(1040, 2.5)]
		public double TextHeightSmall
		{
			get
			{
				OnProperty();
				return _textHeightSmall;
			}
			// Zero, negative and tiny values are rejected with InvalidInput before assignment, so
			// the previous height stays in place.
			set
			{
				OnProperty();
				if (value <= Double.Epsilon) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);

				_textHeightSmall = value;
			}
		}

		/// <summary>
		/// Used only in the Type5 layout, where it is further multiplied by the plane's X-axis
		/// length to size the number and floor texts.
		/// </summary>
		private double ScaledTextHeightSmall
		{
			get
			{
				return _textHeightSmall * _overallScale;
			}
		}

		/// <summary>
		/// A linear drawing-to-metres factor. DisplayTotalAreaValue applies it squared.
		/// </summary>
		[XProperty(1040, 1.0)]
		public double MeasurementScale
		{
			get
			{
				OnProperty();
				return _measurementScale;
			}
			set
			{
				OnProperty();
				_measurementScale = value;
			}
		}
		#endregion

		#region Construction Telrarex
		public override System.Guid GetClassID()
		{
			return new Guid(List_of_Guids.AreaMarkGuid);
		}
		#endregion

		#region AutoCAD-specific Properties
		/// <summary>
		/// When a leader line exists, the contents position is the last vertex of the first leader
		/// line. With no leader lines it falls back to the MLeader's connection point on the
		/// plane's negative X side.
		/// </summary>
		public override Point3d ContentsPosition
		{
			get
			{
				int firstLeaderLineIndex = GetFirstLeaderLineIndex();
				if (firstLeaderLineIndex >= 0)
				{
					return BaseEntity.GetLastVertex(firstLeaderLineIndex);
				}
				else
				{
					return BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
				}
			}
			// With a leader line, its last vertex is moved. Otherwise TextLocation is shifted by
			// the gap between the requested point and the current connection point, which carries
			// the connection point onto value. For example, a connection point at (10,0) and a
			// value of (12,3) shift the text by (2,3). AdjustTextLocation runs in both cases.
			set
			{
				int firstLeaderLineIndex = GetFirstLeaderLineIndex();
				if (firstLeaderLineIndex >= 0)
				{
					BaseEntity.SetLastVertex(firstLeaderLineIndex, value);
				}
				else
				{
					Point3d point = BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
					Vector3d offset = value - point;
					BaseEntity.TextLocation += offset;
				}
				AdjustTextLocation();
			}
		}

		/// <summary>
		/// The exposed size is the stored MLeader ArrowSize multiplied by a factor that depends on
		/// the arrowhead type. The setter divides by the same factor, so reading back returns the
		/// value that was set. Non-positive sizes are rejected.
		/// </summary>
		public double ArrowSize
		{
			get
			{
				return BaseEntity.ArrowSize * Helpers.ArrowHelper.GetScaleFactor(this.ArrowHeadType);
			}
			set
			{
				if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
				BaseEntity.ArrowSize = value / Helpers.ArrowHelper.GetScaleFactor(this.ArrowHeadType);
			}
		}

		/// <summary>
		/// Used by WorldDraw as the arrowhead size, so arrows follow the overall scale.
		/// </summary>
		private double ScaledArrowHeadSize
		{
			get
			{
				return ArrowSize * _overallScale;
			}
		}
		#endregion

		#region AutoCAD-specific Overridables
		/// <summary>
		/// Drawing takes two passes. First an arrowhead is drawn for each leader line, from its
		/// first vertex towards ContentsPosition. Then the exploded content is drawn under
		/// selection marker 1.
		/// </summary>
		public override bool WorldDraw(WorldDraw wd)
		{
            #region Leader
			if (BaseEntity.LeaderLineCount > 0)
			{
				Helpers.ArrowHelper arrow = new Helpers.ArrowHelper();
				arrow.Owner = BaseEntity; // ему тоже нужен объект-владелец
				arrow.ArrowType = this.ArrowHeadType;
				arrow.Plane = BaseEntity.GetPlane();
				arrow.ArrowSize = ScaledArrowHeadSize;
				arrow.HideWhenClipped = true;

				List<int> leaderLineIndexes = GetLeaderLineIndexes();
				foreach (int i in leaderLineIndexes)
				{
					Point3d startPt = BaseEntity.GetFirstVertex(i);
					// The marker 5001 plus the line index matches the grip Id that GetGripPoints
					// gives the same line's head, and MoveGripPointsAt subtracts 5001 to recover
					// the index.
					wd.SubEntityTraits.SetSelectionMarker(new IntPtr(5001 + i));
					arrow.HeadPoint = startPt;
					arrow.TailPoint = ContentsPosition;
					arrow.CommonDraw(wd);
				}
			}
            #endregion

			// The exploded entities are temporary: each one is drawn and disposed straight away,
			// and the collection itself is disposed by the using block.
			using (DBObjectCollection collection = new DBObjectCollection())
			{
				wd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
				this.Explode(collection);
				foreach (Drawable d in collection)
				{
					d.WorldDraw(wd);
					d.Dispose();
				}
			}

			return true; 
		}

		/// <summary>
		/// Only endpoint snapping is answered. It offers the contents position plus the first
		/// vertex of every leader line, numbered in the order GetLeaderVertex walks them. Other
		/// snap modes add no points.
		/// </summary>
		public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
		{
			if (snapMode == ObjectSnapModes.ModeEnd)
			{
				snapPoints.Add(this.ContentsPosition);
				for (int i = 0; i < this.GetNumLeaders(); i++)
				{
					snapPoints.Add(this.GetLeaderVertex(i));
				}
			}
		}    

		/// <summary>
		/// Sizes are taken from the AreaMarkStyle and multiplied by the plane's X-axis length and
		/// OverallScale, and the width factor and oblique angle are read from the text style. The
		/// geometry is then built for the current Type. A Type outside Type1 to Type5 returns
		/// without adding anything.
		/// </summary>
		public override void Explode(DBObjectCollection entitySet)
		{
			Plane plane = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.Normal);
			CoordinateSystem3d coordSystem = plane.GetCoordinateSystem();

			double scale = new Vector3d(plane, Vector2d.XAxis).Length;
			double circleRadius = ((AreaMarkStyle)Style).MarkerRadius * scale * OverallScale;
			double offset = ((AreaMarkStyle)Style).TextIndent * scale * OverallScale; // Расстояние до текста
			double elevation = ((AreaMarkStyle)Style).TextElevation * scale * OverallScale;

			// These defaults are overwritten by the text style record's width factor and obliquing
			// angle inside the transaction below.
			double xScale = 1; double oblique = 0;

			// The transaction is read-only here, and committing in finally closes it even when the
			// read throws.
			using (OpenCloseTransaction tr = new OpenCloseTransaction())
			{
				try
				{
					var styleObject = tr.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
					xScale = styleObject.XScale;
					oblique = styleObject.ObliquingAngle;
				}
				finally
				{
					tr.Commit();
				}
			}

			switch(Type)
			{
				// Площадь
				#region Area
				case AreaMarkType.Type1:
				{
					DBText areaText = new DBText();
					areaText.SetPropertiesFrom(BaseEntity);

					areaText.TextString = DisplayTotalAreaValue;
					areaText.TextStyleId = this.BaseEntity.TextStyleId;
					areaText.Height = this.TextHeight * OverallScale;
					areaText.WidthFactor = xScale;
					areaText.Oblique = oblique;
					// Extents are read before Position is set, while the text sits at its default
					// position. So in this branch MaxPoint.X serves as the text width when sizing
					// the underline.
					double txtHeiht = areaText.GeometricExtents.MaxPoint.Y - areaText.GeometricExtents.MinPoint.Y;
					// The underline runs from ContentsPosition for the text width plus one offset
					// on each side. For example, a width of 20 with an offset of 1 gives 22.
					double mldLength = areaText.GeometricExtents.MaxPoint.X + 2 * offset;
					areaText.Normal = plane.Normal;
					areaText.Position = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + elevation * coordSystem.Yaxis.GetNormal();
					entitySet.Add(areaText);

					Point3d startPt = new Point3d(ContentsPosition.X, ContentsPosition.Y, ContentsPosition.Z);
					Point3d endPt = startPt + coordSystem.Xaxis.GetNormal() * mldLength;
					Line horLine = new Line(startPt, endPt);
					entitySet.Add(horLine);

					if (!string.IsNullOrEmpty(Number))
					{
						// The circle sits centred above the underline. Its centre is two
						// elevations, the text height and one radius above ContentsPosition. For
						// example, an elevation of 1, a text height of 3 and a radius of 4 put the
						// centre 9 units up.
						double verticalOffset = ((2 * elevation) + txtHeiht + circleRadius);
						Point3d circleCenter = this.ContentsPosition + (mldLength / 2) * coordSystem.Xaxis.GetNormal() + verticalOffset * coordSystem.Yaxis.GetNormal();
						Circle circle = new Circle(circleCenter, BaseEntity.Normal, circleRadius);
						entitySet.Add(circle);

						DBText numberText = new DBText();
						numberText.SetDatabaseDefaults();

						numberText.TextString = Number;
						numberText.TextStyleId = BaseEntity.TextStyleId;
						numberText.Normal = plane.Normal;


						double scalingFactor = new Vector3d(plane, Vector2d.XAxis).Length;
						// The number's baseline is placed half the scaled text height below the
						// circle centre and centred horizontally, so the digits sit roughly in the
						// middle of the circle. AdjustAlignment recomputes Position from
						// AlignmentPoint once the alignment modes are non-default.
						double initialYoffset = (-ScaledTextHeight) / 2;
						Vector3d rotVector = coordSystem.Yaxis * initialYoffset;
						Point3d txtPos = circleCenter + rotVector;

						// Установка параметров
						numberText.Height = TextHeight * OverallScale;
						numberText.WidthFactor = xScale;
						numberText.Oblique = oblique;

						numberText.Position = txtPos;

						numberText.HorizontalMode = TextHorizontalMode.TextCenter;
						numberText.VerticalMode = TextVerticalMode.TextBase;
						numberText.AlignmentPoint = txtPos;
						numberText.AdjustAlignment(HostApplicationServices.WorkingDatabase);

						// Properties are copied from the leader last, after SetDatabaseDefaults,
						// so the layer and colour of the number follow the leader rather than the
						// database defaults.
						numberText.SetPropertiesFrom(BaseEntity);
						entitySet.Add(numberText);
					}
					break;
				}
				#endregion

				// Площадь с имене
				#region Area&ObjectName
				case AreaMarkType.Type2:
				{
					DBText areaText = new DBText();
					areaText.SetPropertiesFrom(BaseEntity);

					areaText.TextString = DisplayTotalAreaValue;
					areaText.TextStyleId = BaseEntity.TextStyleId;
					areaText.Height = this.TextHeight * OverallScale;
					areaText.WidthFactor = xScale;
					areaText.Oblique = oblique;
					double textHeight = areaText.GeometricExtents.MaxPoint.Y - areaText.GeometricExtents.MinPoint.Y;
					double textWidth = areaText.GeometricExtents.MaxPoint.X - areaText.GeometricExtents.MinPoint.X;
					areaText.Normal = plane.Normal;
					areaText.Position = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + elevation * coordSystem.Yaxis.GetNormal();
					entitySet.Add(areaText);

					// The separator line starts one offset left of the insertion point, at the
					// height of the area text top plus one more elevation. It spans the area text
					// width plus two offsets.
					Point3d startPt = this.InsertionPoint - offset * coordSystem.Xaxis.GetNormal() + 2 * elevation * coordSystem.Yaxis.GetNormal() + textHeight * coordSystem.Yaxis.GetNormal();
					Point3d endPt = startPt + coordSystem.Xaxis.GetNormal() * (textWidth + 2 * offset);
					Line horLine = new Line(startPt, endPt);
					entitySet.Add(horLine);

					DBText objectNomination = new DBText();

					// The upper text is placed three elevations plus the area text height above
					// ContentsPosition, which leaves one elevation of clearance above the
					// separator line.
					Point3d objectNominationPostion = this.ContentsPosition +
						offset * coordSystem.Xaxis.GetNormal() + (3 * elevation + textHeight) * coordSystem.Yaxis.GetNormal();

					objectNomination.TextString = this.Number;
					objectNomination.TextStyleId = this.BaseEntity.TextStyleId;
					objectNomination.Height = TextHeight * OverallScale;
					objectNomination.WidthFactor = xScale;
					objectNomination.Oblique = oblique;
					objectNomination.Normal = plane.Normal;
					objectNomination.Position = objectNominationPostion;
					objectNomination.SetPropertiesFrom(BaseEntity);
					entitySet.Add(objectNomination);
					break;
				}
				#endregion

				// Назначение с имене
				#region Assignment&ObjectName
				case AreaMarkType.Type3:
				{
					DBText areaText = new DBText();
					areaText.SetPropertiesFrom(BaseEntity);

					areaText.TextString = DisplayTotalAreaValue;
					areaText.TextStyleId = BaseEntity.TextStyleId;
					areaText.Height = this.TextHeight * OverallScale;
					areaText.WidthFactor = xScale;
					areaText.Oblique = oblique;
					double textwidth1 = areaText.GeometricExtents.MaxPoint.X - areaText.GeometricExtents.MinPoint.X;
					double textHeight1 = areaText.GeometricExtents.MaxPoint.Y - areaText.GeometricExtents.MinPoint.Y;
					areaText.Normal = plane.Normal;
					areaText.Position = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + elevation * coordSystem.Yaxis.GetNormal();
					entitySet.Add(areaText);

					DBText objectNomination = new DBText();

					// The object name goes above the area text, leaving one elevation of clearance
					// over the separator line drawn between the two texts.
					Point3d objectNominationPostion = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + (elevation * 3 + textHeight1) * coordSystem.Yaxis.GetNormal();

					objectNomination.SetPropertiesFrom(this.BaseEntity);
					objectNomination.TextString = this.ObjectNomination;
					objectNomination.TextStyleId = this.BaseEntity.TextStyleId;
					objectNomination.Height = this.TextHeight * OverallScale;
					objectNomination.WidthFactor = xScale;
					objectNomination.Oblique = oblique;
					double textwidth2 = objectNomination.GeometricExtents.MaxPoint.X - objectNomination.GeometricExtents.MinPoint.X;
					objectNomination.Normal = plane.Normal;
					objectNomination.Position = objectNominationPostion;
					entitySet.Add(objectNomination);

					// The separator line takes the wider of the two texts plus an offset on each
					// side, so it spans both lines of text.
					Point3d startPt = this.ContentsPosition - offset * coordSystem.Xaxis.GetNormal() + (2 * elevation + textHeight1) * coordSystem.Yaxis.GetNormal();

					double widthMax = textwidth1 >= textwidth2 ? textwidth1 : textwidth2;

					Point3d endPt = startPt + coordSystem.Xaxis.GetNormal() * (widthMax + 2 * offset);
					Line horLine = new Line(startPt, endPt);
					entitySet.Add(horLine);				
					break;
				}
				#endregion

				// Категория помещения
				#region Explosibility
				case AreaMarkType.Type4:
				{
					DBText areaText = new DBText();
					areaText.SetPropertiesFrom(BaseEntity);

					areaText.TextString = DisplayTotalAreaValue;
					areaText.TextStyleId = BaseEntity.TextStyleId;
					areaText.Height = this.TextHeight * OverallScale;
					areaText.WidthFactor = xScale;
					areaText.Oblique = oblique;
					// As in the other branches, widths and heights are measured from each text's
					// extents before it is positioned, and that happens here for all three texts.
					// The layout needs every size before any position can be set.
					double txtWidth1 = areaText.GeometricExtents.MaxPoint.X - areaText.GeometricExtents.MinPoint.X;
					double textHeight1 = areaText.GeometricExtents.MaxPoint.Y - areaText.GeometricExtents.MinPoint.Y;
					areaText.Normal = plane.Normal;
					areaText.Position = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + elevation * coordSystem.Yaxis.GetNormal();

					DBText explTxt = new DBText();
					explTxt.SetPropertiesFrom(BaseEntity);
					explTxt.TextString = Explosibility;
					explTxt.TextStyleId = this.BaseEntity.TextStyleId;
					explTxt.Height = TextHeight * OverallScale;
					explTxt.WidthFactor = xScale;
					explTxt.Oblique = oblique;
					explTxt.Normal = plane.Normal;
					double explTextHeight = explTxt.GeometricExtents.MaxPoint.Y - explTxt.GeometricExtents.MinPoint.Y;
					double explTextWidth = explTxt.GeometricExtents.MaxPoint.X - explTxt.GeometricExtents.MinPoint.X;

					DBText objectNomination = new DBText();
					objectNomination.SetPropertiesFrom(this.BaseEntity);
					objectNomination.TextString = this.ObjectNomination;
					objectNomination.TextStyleId = this.BaseEntity.TextStyleId;
					objectNomination.Height = this.TextHeight * OverallScale;
					objectNomination.WidthFactor = xScale;
					objectNomination.Oblique = oblique;
					double objTextWidth = objectNomination.GeometricExtents.MaxPoint.X - objectNomination.GeometricExtents.MinPoint.X;
					double objTextHeight = objectNomination.GeometricExtents.MaxPoint.Y - objectNomination.GeometricExtents.MinPoint.Y;
					objectNomination.Normal = plane.Normal;

					double maxWidth = txtWidth1 >= objTextWidth ? txtWidth1 : objTextWidth;

					// The category text is centred over the wider of the area and name texts, four
					// elevations plus the area text height above ContentsPosition.
					Point3d explPt = this.ContentsPosition + (offset + (maxWidth / 2) - (explTextWidth / 2)) * coordSystem.Xaxis.GetNormal()
						+ (elevation * 4 + textHeight1) * coordSystem.Yaxis.GetNormal();
					explTxt.Position = explPt;

					// The name goes above the category box. For example, with an elevation of 1
					// and text heights of 3, the box spans heights 6 to 11 and the name baseline
					// sits at 13, which leaves two elevations of clearance on both sides of the
					// box.
					Point3d objNomPt = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + (elevation * 7 + explTextHeight + textHeight1) * coordSystem.Yaxis.GetNormal();
					objectNomination.Position = objNomPt;

					entitySet.Add(areaText);
					entitySet.Add(explTxt);
					entitySet.Add(objectNomination);

					Point3d startPt = new Point3d(ContentsPosition.X, ContentsPosition.Y, ContentsPosition.Z);
					Point3d endPt = startPt + coordSystem.Xaxis.GetNormal() * (maxWidth + 2 * offset);
					Line horLine = new Line(startPt, endPt);
					entitySet.Add(horLine);

					// The four lines below frame the category text. The frame extends one offset
					// to the left and right of the text and one elevation below it, and it is two
					// elevations plus the text height tall, ending one elevation above the text
					// top.
					Point3d startExplPt = explPt - (offset * coordSystem.Xaxis.GetNormal()) - (elevation * coordSystem.Yaxis.GetNormal());
					Point3d endExplPt = startExplPt + coordSystem.Xaxis.GetNormal() * (offset * 2 + explTextWidth);
					Line horExplLine = new Line(startExplPt, endExplPt);
					entitySet.Add(horExplLine);

					Point3d upExplPt = endExplPt + coordSystem.Yaxis.GetNormal() * (elevation * 2 + explTextHeight);
					Line upExplLine = new Line(endExplPt, upExplPt);
					entitySet.Add(upExplLine);

					Point3d topExplPt = upExplPt - coordSystem.Xaxis.GetNormal() * (offset * 2 + explTextWidth);
					Line topExplLine = new Line(upExplPt, topExplPt);
					entitySet.Add(topExplLine);

					Line downExplLine = new Line(topExplPt, startExplPt);
					entitySet.Add(downExplLine);
					break;
				}
				#endregion

				// Категория помещения и назначение
				#region Assignment&Explosibility
				case AreaMarkType.Type5:
				{
					DBText areaText = new DBText();
					areaText.SetPropertiesFrom(BaseEntity);

					areaText.TextString = DisplayTotalAreaValue;
					areaText.TextStyleId = BaseEntity.TextStyleId;
					areaText.Height = this.TextHeight * OverallScale;
					areaText.WidthFactor = xScale;
					areaText.Oblique = oblique;
					double textWidth1 = areaText.GeometricExtents.MaxPoint.X - areaText.GeometricExtents.MinPoint.X;
					double textHeight1 = areaText.GeometricExtents.MaxPoint.Y - areaText.GeometricExtents.MinPoint.Y;
					areaText.Normal = plane.Normal;
					areaText.Position = this.ContentsPosition + offset * coordSystem.Xaxis.GetNormal() + elevation * coordSystem.Yaxis.GetNormal();
					entitySet.Add(areaText);

					// The underline of the area text starts exactly at the insertion point, and
					// the circle is centred over it in the same way as in Type1.
					Point3d startPt = this.InsertionPoint;
					Point3d horEndPt = startPt + coordSystem.Xaxis.GetNormal() * (textWidth1 + offset * 2);
					Line horLine = new Line(startPt, horEndPt);
					entitySet.Add(horLine);

					// The text Rotation is the angle of the coordinate system's X axis, measured
					// on a plane through its origin with the same normal.
					Vector3d lineRotateDirection = coordSystem.Xaxis;  // Направление текста (для поворота номера помещения и площади)
					Plane dwgPlane = new Plane (coordSystem.Origin, plane.Normal);
					double lineRotateAngle = lineRotateDirection.AngleOnPlane(dwgPlane);

					// The two values below are the defaults for the number text: its baseline half
					// a text height below the centre, at full text height. They apply when
					// FloorType is empty, which centres the number in the circle as in Type1.
					double initialYoffset = (-ScaledTextHeight) / 2;
					double _tmp_height_1 = ScaledTextHeight;
					double verticalOffset = ((2 * elevation) + textHeight1 + circleRadius);
					Point3d circleCenter = this.ContentsPosition + ((textWidth1 + offset * 2) / 2) * coordSystem.Xaxis.GetNormal()
						+ verticalOffset * coordSystem.Yaxis.GetNormal();
					Circle circle = new Circle(circleCenter, BaseEntity.Normal, circleRadius);
					entitySet.Add(circle);

					// With a floor type present, the circle is split by a horizontal diameter.
					// Both texts switch to the small height and sit AREA_MARK_TEXT_OFFSET_BY_GOST
					// away from the centre: the floor text hangs below the diameter (top-aligned),
					// and the number stands above it (baseline-aligned).
					if (!string.IsNullOrEmpty(FloorType))
					{
						double scalingFactor_1 = new Vector3d(plane, Vector2d.XAxis).Length;
						initialYoffset = AREA_MARK_TEXT_OFFSET_BY_GOST * _overallScale * scalingFactor_1;

						Vector3d rotVector1 = coordSystem.Yaxis * initialYoffset;
						_tmp_height_1 = ScaledTextHeightSmall * scalingFactor_1;

						// Вычисление вектора со смещением, равным радиусу окружности. Радиус окружности равен половине ее диаметра    
						Vector3d circleWidthVector = coordSystem.Xaxis * circleRadius;

						// Построение прямой - диаметра окружности
						Line circleDiametre = new Line(circleCenter - circleWidthVector, circleCenter + circleWidthVector);
						circleDiametre.SetPropertiesFrom(BaseEntity);
						entitySet.Add(circleDiametre);


						DBText floorNumberText = new DBText();
						floorNumberText.SetDatabaseDefaults();

						floorNumberText.TextString = FloorType;
						floorNumberText.TextStyleId = BaseEntity.TextStyleId;
						floorNumberText.Height = _tmp_height_1;
						floorNumberText.WidthFactor = xScale;
						floorNumberText.Oblique = oblique;
						floorNumberText.Normal = plane.Normal;
						floorNumberText.Position = circleCenter - rotVector1;
						floorNumberText.Rotation = lineRotateAngle;

						floorNumberText.HorizontalMode = TextHorizontalMode.TextCenter;
						floorNumberText.VerticalMode = TextVerticalMode.TextTop;
						floorNumberText.AlignmentPoint = circleCenter - rotVector1;
						floorNumberText.AdjustAlignment(HostApplicationServices.WorkingDatabase);
						floorNumberText.SetPropertiesFrom(BaseEntity);

						entitySet.Add(floorNumberText);
					}


					// This block reuses the initialYoffset and _tmp_height_1 values left by the
					// floor branch. When FloorType is set, the number is therefore raised above
					// the diameter and drawn at the small height.
					if (!string.IsNullOrEmpty(Number))
					{
						Vector3d rotVector1 = coordSystem.Yaxis * initialYoffset;

						DBText numberText = new DBText();
						numberText.SetDatabaseDefaults();

						numberText.TextString = Number;
						numberText.TextStyleId = BaseEntity.TextStyleId;
						numberText.Height = _tmp_height_1;
						numberText.WidthFactor = xScale;
						numberText.Oblique = oblique;
						numberText.Normal = plane.Normal;
						numberText.Position = circleCenter + rotVector1;
						numberText.Rotation = lineRotateAngle;

						numberText.HorizontalMode = TextHorizontalMode.TextCenter;
						numberText.VerticalMode = TextVerticalMode.TextBase;
						numberText.AlignmentPoint = circleCenter + rotVector1;
						numberText.AdjustAlignment(HostApplicationServices.WorkingDatabase);
						numberText.SetPropertiesFrom(BaseEntity);

						entitySet.Add(numberText);
					}

					break;
				}
				#endregion
				default:
					return;
			}
        }
       
		/// <summary>
		/// Grip 0 sits at the contents. Each leader line whose head is away from the contents gets
		/// a move grip with Id 5001 plus its index, and beside it a remove grip. The first such
		/// line also gets an arrowhead-type grip. An add-line grip with Id 100 sits next to the
		/// contents.
		/// </summary>
		public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
		{
			// grip плоскости объекта
			Plane plane = this.BaseEntity.GetPlane();
			// масштабированный размер grip'а
			double ssize = 3 * gripSize * curViewUnitSize;

			Vector3d normal = plane.Normal;

			grips.Add(new TelrarexGripData()
			{
				Id = 0,
				GripPoint = ContentsPosition
			});
			
			Point3d cornerRel = GetTextBlockHelper().GetEndPoint();

			if (BaseEntity.LeaderLineCount >= 0)
			{
				List<int> leaderLineIndexes = GetLeaderLineIndexes();
				foreach (var idx in leaderLineIndexes)
				{
					Point3d grip = BaseEntity.GetFirstVertex(idx);
					if (!grip.IsEqualTo(ContentsPosition))
					{
						grips.Add(new TelrarexGripData()
						{
							Id = 5001 + idx,
							GripPoint = grip
						});

						// A unit vector perpendicular to the leader, rotated 90° about the normal
						// and scaled by ssize. The remove grip sits on one side of the head and
						// the arrowhead grip on the other.
						Vector3d offs = ssize * (grip - ContentsPosition).GetNormal().RotateBy(Math.PI / 2, normal);

						grips.Add(new LeaderRemoveLineGripData()
						{
							LeaderLineIndex = idx,
							GripPoint = grip + offs,
							SkipWhenShared = true,
							DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus
						});
						// Only the first line in GetLeaderLineIndexes order gets the arrowhead
						// grip, because one arrowhead type applies to every line.
						if (idx == leaderLineIndexes[0])
						{
							grips.Add(new LeaderArrowHeadTypeGripData()
							{
								SkipWhenShared = true,
								GripPoint = grip - offs
							});
						}
					}
				}
			}

			// добавление линий выноски
			{
				// Points from the text block's end point through the contents, so the add-line
				// grip sits on the side of the contents away from the text.
				Vector3d offs = ssize * (ContentsPosition - cornerRel).GetNormal();
				grips.Add(new TelrarexAddRemoveGripData()
				{
					Id = 100,
					GripPoint = ContentsPosition + offs
				});
			}
		}

		/// <summary>
		/// Faces the content away from the first leader head. The rotation becomes 0 when the
		/// contents lie in the plus-X direction from the head and π when they lie in the minus-X
		/// direction, and it is left unchanged when they are vertically aligned. At least one
		/// leader line must exist, because its index is used directly.
		/// </summary>
		internal void AdjustContentsRotation()
		{
			Plane plane = BaseEntity.GetPlane();
			Point3d leaderHead = BaseEntity.GetFirstVertex(GetFirstLeaderLineIndex());
			Vector2d dir = (ContentsPosition - leaderHead).Convert2d(plane);
			if (dir.X > 0)
			{
				ContentsRotation = 0.0;
			}
			if (dir.X < 0)
			{
				ContentsRotation = Math.PI;
			}
		}

		/// <summary>
		/// Each grip is dispatched by Id, and every entry in grips is cast to TelrarexGripData, so
		/// any other grip type throws. Cases that change leader lines save ContentsPosition first
		/// and reassign it afterwards, which puts the contents back and reruns AdjustTextLocation.
		/// SaveXProp runs once after all grips.
		/// </summary>
		public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
		{
			foreach (TelrarexGripData grip in grips)
			{
				switch (grip.Id)
				{
					case 0: ContentsPosition += offset; break;
					case 100:
						{
							Point3d staticContPoint = this.ContentsPosition;
							if (!offset.IsZeroLength())
							{
								MLeader dbObject = this.BaseEntity;
								// The new line's head is the add grip's original point plus the
								// drag offset, which is where the user released it. The snap
								// association is updated only for an entity already in a database,
								// that is, one with a non-null ObjectId.
								int newLeaderLineindex = dbObject.AddLeaderLine(grip.GripPoint + offset);
								ObjectId entityId = dbObject.ObjectId;
								if (!entityId.IsNull)
								{
									SnapManager.UpdateAssociation(dbObject, newLeaderLineindex, SnapManager.PointRef);
								}
							}
							ContentsPosition = staticContPoint;
						}
						break;
					default:
						{
							Point3d staticContPoint = this.ContentsPosition;
							List<int> leaderLineIndexes = GetLeaderLineIndexes();
							// The Id maps back to a leader line index, and ids that do not map to
							// a current line are ignored. A zero-length drag still restores the
							// contents without moving the head.
							int leaderLineIndex = grip.Id - 5001;
							if (leaderLineIndex >= 0 && leaderLineIndexes.Contains(leaderLineIndex))
							{
								if (!offset.IsZeroLength())
								{
									BaseEntity.SetFirstVertex(leaderLineIndex, BaseEntity.GetFirstVertex(leaderLineIndex) + offset);
								}
								// если удалили последнюю линию, рамка может переворачиваться, устраняем
								if (leaderLineIndexes.Count == 1)
								{
									AdjustContentsRotation();
								}
								ContentsPosition = staticContPoint;
							}
						}
						break;
				}
			}
			// для восстановления выноски
			SaveXProp();
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Resynchronises the shared counter from this mark's Number, using the same rule as the
		/// Number setter: one more than its integer value, or no change if it does not convert.
		/// </summary>
		internal override void UpdateStaticData()
		{
			try
			{
				staticAreaMarkNumber = Convert.ToInt32(Number) + 1;
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Runs only for MText content with a non-negative overall scale. Three steps follow in
		/// order. The first leader line is padded with vertices, the MText line spacing is fitted
		/// to the scaled text height, and TextLocation is snapped to the top edge of the text
		/// bounding box according to alignment. Any exception is swallowed, so a failure can leave
		/// the earlier steps applied.
		/// </summary>
		protected virtual void AdjustTextLocation()
		{
			try
			{
				// No action if we are in a disabled state. (Or there's no point of doing anything!)
				if (_overallScale < 0.0)
					return;

				// AutoCAD Block(NOT ESTABLISHED) and ARX Object(ADDED)
				if (BaseEntity.ContentType != ContentType.MTextContent)
					return;

				// Failures while adding vertices are ignored on their own, so the spacing and
				// location steps still run.
				try
				{
					int firstLeaderLineIndex = GetFirstLeaderLineIndex();
					if (firstLeaderLineIndex >= 0)
					{
						for (int i = 0; i < (3 - BaseEntity.VerticesCount(firstLeaderLineIndex)); i++)
						{
							BaseEntity.AddLastVertex(firstLeaderLineIndex, Point3d.Origin);
						}
					}
				}
				catch { }

				if (Style is TextualStyle)
				{
					double verticalOffset = ((TextualStyle)Style).VerticalTextOffset;
					using (MText mtext = BaseEntity.MText)
					{
						Plane plane = BaseEntity.GetPlane();
						double scaleFactor = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;
						// This is the spacing the MText would have at a factor of 1. For example,
						// a spacing of 5 at factor 1.25 gives 4.
						double defaultLineSpaceDistance = mtext.LineSpaceDistance /
							mtext.LineSpacingFactor;
						double lineSpaceDistance = ScaledTextHeight + 2 * verticalOffset * scaleFactor;
						// The new spacing is applied only when it differs from the current one and
						// lies between a quarter and four times the default. With a default of 4,
						// values from 1 to 16 are accepted.
						if (Math.Abs(lineSpaceDistance - mtext.LineSpaceDistance) > Double.Epsilon &&
							(lineSpaceDistance * 0.25 <= defaultLineSpaceDistance) &&
							(lineSpaceDistance * 4) >= defaultLineSpaceDistance)
						{
							mtext.LineSpaceDistance = lineSpaceDistance;
							BaseEntity.MText = mtext;
						}
					}
				}

				var textBoundingBox = GetTextBoundingBox();
				// When no bounding box can be obtained, TextLocation is left where it is.
				if (textBoundingBox == null) return;

				switch (BaseEntity.TextAlignmentType)
				{
					case TextAlignmentType.LeftAlignment:
						BaseEntity.TextLocation = textBoundingBox.LeftTop;
						break;
					case TextAlignmentType.CenterAlignment:
						// Top centre is the midpoint of the top corners. For example, LeftTop
						// (0,10) and RightTop (8,10) give (4,10).
						BaseEntity.TextLocation = 0.5 * (textBoundingBox.LeftTop + textBoundingBox.RightTop.GetAsVector());
						break;
					case TextAlignmentType.RightAlignment:
						BaseEntity.TextLocation = textBoundingBox.RightTop;
						break;
				}
			}
            catch (System.Exception)
            {
            }
		}

		/// <summary>
		/// Describes the Explosibility text, with an empty second line, as a text block at the
		/// contents. GetGripPoints uses its end point to orient the add-line grip.
		/// </summary>
		private Helpers.TextBlockHelper GetTextBlockHelper()
		{
			return implGetTextBlockHelper(Explosibility, "");
		}

		/// <summary>
		/// Text height uses only _overallScale, while the offsets and gap also include the plane's
		/// X-axis length. Offsets and gap are set only when the style implements the matching
		/// sub-style interface, and otherwise keep the helper's own defaults.
		/// </summary>
		private Helpers.TextBlockHelper implGetTextBlockHelper(string sText1, string sText2)
		{
			Plane plane = BaseEntity.GetPlane();
			double scaleFactor = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;
			double txtHeight = TextHeight * _overallScale;

			Helpers.TextBlockHelper TBHelper = new Helpers.TextBlockHelper()
			{
				Text = sText1,
				Text2 = sText2,
				TextStyle = TextStyle,
				TextHeight = txtHeight,
				Alignment = TextAlignment,
				MaskBackground = MaskBackground,
				Plane = plane,
				Position = ContentsPosition.Convert2d(plane),
				Rotation = ContentsRotation,
				Owner = BaseEntity
			};

			if (Style != null)
			{
				var Stile = Style;
				if (Style is ITextualOffsetsSubStyle)
				{
					TBHelper.HorizontalOffset = ((ITextualOffsetsSubStyle)Stile).HorizontalTextOffset * scaleFactor;
					TBHelper.VerticalOffset = ((ITextualOffsetsSubStyle)Stile).VerticalTextOffset * scaleFactor;
				}
				if (Style is ITextualGapSubStyle)
				{
					TBHelper.HorizontalGap = ((ITextualGapSubStyle)Stile).HorizontalTextGap * scaleFactor;
				}
			}

			return TBHelper;
		}

		private void AdjustExplosibilityTextLocation()
		{
			// No action if we are in a disabled state. (Or there's no point of doing anything!)
			if (_overallScale < 0.0)
				return;

			// AutoCAD Block(NOT ESTABLISHED) and ARX Object(ADDED)
			if (BaseEntity.ContentType != ContentType.MTextContent)
				return;

			using (MText mtext = BaseEntity.MText)
			{
				mtext.Location = new Point3d(ContentsPosition.X + 10, ContentsPosition.Y + 50, ContentsPosition.Z);
				mtext.LineSpaceDistance = 1.3;
				BaseEntity.MText = mtext;
			}
		}
		#region AutoCAD-specific Methods

		private Point3d GetClosest(Point3d p, Point3d p1, Point3d p2, Point3d p3, Point3d p4)
		{
			Point3d closest = p1;
			if (p.DistanceTo(p2) < p.DistanceTo(closest))
			{
				closest = p2;
			}
			if (p.DistanceTo(p3) < p.DistanceTo(closest))
			{
				closest = p3;
			}
			if (p.DistanceTo(p4) < p.DistanceTo(closest))
			{
				closest = p4;
			}
			return closest;
		}

		/// <summary>
		/// Counts leader lines across all leaders of the MLeader, which gives the number of heads
		/// that endpoint snapping offers.
		/// </summary>
		private int GetNumLeaders()
		{
			int num = 0;
			foreach (int leaderIndex in BaseEntity.GetLeaderIndexes())
			{
				num += BaseEntity.GetLeaderLineIndexes(leaderIndex).Count;
			}
			return num;
		}

		/// <summary>
		/// Walks leaders and then their lines in the MLeader's order, and returns the first vertex
		/// of the numLeader-th line counted from 0. An index past the end returns the origin.
		/// </summary>
		private Point3d GetLeaderVertex(int numLeader)
		{
			int num = 0;
			foreach (int leaderIndex in BaseEntity.GetLeaderIndexes())
			{
				foreach (int leaderLineIndex in BaseEntity.GetLeaderLineIndexes(leaderIndex))
				{
					Point3d leaderVertex = BaseEntity.GetFirstVertex(leaderLineIndex);
					if (num == numLeader)
					{
						return leaderVertex;
					}
					num++;
				}
			}
			return new Point3d();
		}
		#endregion

		#region Grip - related classes
		class LeaderTextAlignGripData : TelrarexTextAlignGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Editor ed = doc.Editor;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager ltm = doc.Database.TransactionManager;
				using (Transaction tr = ltm.StartTransaction())
				{
					DBObject dbObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(dbObject as Entity);

					if (wrapper != null && wrapper is AreaMark)
					{
						AreaMark textLeader = wrapper as AreaMark;
						Point3d staticContPoint = textLeader.ContentsPosition;
						textLeader.LoadXProp();

						PromptKeywordOptions keywordOptions = new PromptKeywordOptions(Properties.Resources.ChooseTextAlignment, "Left Center Right");

						PromptResult promptResult = ed.GetKeywords(keywordOptions);

						if (promptResult.Status == PromptStatus.OK)
						{
							switch (promptResult.StringResult)
							{
								case "Left":
									textLeader.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
									break;
								case "Center":
									textLeader.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
									break;
								case "Right":
									textLeader.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
									break;
								default:
									break;
							}
						}
						textLeader.ContentsPosition = staticContPoint;
						textLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}

		/// <summary>
		/// Opened from the grip beside the first leader head. It opens the entity for write and
		/// loads the stored properties, then asks for an arrowhead keyword. Arrow, OpenArrow and
		/// ClosedArrow map to ViewType1, ViewType2 and ViewType3. A cancelled or unmatched prompt
		/// leaves the type unchanged, but the contents position is still restored and the
		/// properties saved. Returning GetNewGripPoints makes the grips rebuild.
		/// </summary>
		class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Editor ed = doc.Editor;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager ltm = doc.Database.TransactionManager;
				using (Transaction tr = ltm.StartTransaction())
				{
					DBObject dbObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(dbObject as Entity);

					if (wrapper != null && wrapper is AreaMark)
					{
						AreaMark textLeader = wrapper as AreaMark;
						Point3d staticContPoint = textLeader.ContentsPosition;
						textLeader.LoadXProp();

						PromptKeywordOptions keywordOptions = new PromptKeywordOptions(Properties.Resources.ChooseArrowheadType, 
							"None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow");

						PromptResult promptResult = ed.GetKeywords(keywordOptions);

						if (promptResult.Status == PromptStatus.OK)
						{
							switch (promptResult.StringResult)
							{
								case "None":
									textLeader.ArrowHeadType = ArrowHeadType.None;
									break;
								case "HalfArrow":
									textLeader.ArrowHeadType = ArrowHeadType.HalfArrow;
									break;
								case "Dot":
									textLeader.ArrowHeadType = ArrowHeadType.Dot;
									break;
								case "Cut":
									textLeader.ArrowHeadType = ArrowHeadType.Cut;
									break;
								case "Corner":
									textLeader.ArrowHeadType = ArrowHeadType.Corner;
									break;
								case "Arrow":
									textLeader.ArrowHeadType = ArrowHeadType.ViewType1;
									break;
								case "OpenArrow":
									textLeader.ArrowHeadType = ArrowHeadType.ViewType2;
									break;
								case "ClosedArrow":
									textLeader.ArrowHeadType = ArrowHeadType.ViewType3;
									break;
								default:
									break;
							}
						}
						textLeader.ContentsPosition = staticContPoint;
						textLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}

		/// <summary>
		/// Deletes the leader line whose index was captured when GetGripPoints created the grip.
		/// The contents position is kept and the properties are saved inside the same transaction,
		/// and the grips are then rebuilt.
		/// </summary>
		class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
		{
			public int LeaderLineIndex { get; set; }

			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager ltm = doc.Database.TransactionManager;
				using (Transaction tr = ltm.StartTransaction())
				{
					DBObject dbObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(dbObject as Entity);

					if (wrapper != null && wrapper is AreaMark)
					{
						AreaMark textLeader = wrapper as AreaMark;
						Point3d staticContPoint = textLeader.ContentsPosition;
						textLeader.LoadXProp();
						textLeader.BaseEntity.RemoveLeaderLine(this.LeaderLineIndex);
						textLeader.ContentsPosition = staticContPoint;
						textLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
		#endregion

		#endregion
	}
}
