/*
 * Wraps an AutoCAD MLeader as a stage leader whose content is a list of text rows. The rows are
 * drawn as stacked DBText with underlines, a vertical boundary line and a configurable arrowhead.
 * The rows live in the private Layers list and are written to and read from the leader's MText by
 * SaveXProp and LoadXProp, while arrowhead type, attachment row and boundary flag are XProperties.
 * GenerateTextBlock is the shared geometry core used by drawing, exploding, grips and the text
 * bounding box; it reads _currentScale, so each caller first sets that field through
 * UpdateCurrentScale from the overall scale and the active annotation scale. Grip edits move the
 * head or text and re-derive which row the leader attaches to and which way the text runs, while
 * the nested grip classes prompt for alignment or arrowhead, or flip text direction, in their own
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ARX = Autodesk.AutoCAD.Runtime;

namespace Telrarex.Entities
{
	public class StageLeader : TextualLeader, IStageLeader
	{
		/// <summary>
		/// Live list of text rows exposed through TextLines; changes reach the MText only when
		/// SaveXProp runs.
		/// </summary>
		private readonly Layers _textLines;
		private bool _showFirstRowBoundary;
		private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;
		/// <summary>
		/// Which row the leader attaches to: First is the top row, Last the bottom one.
		/// </summary>
		private ContentAttachmentType _contType = ContentAttachmentType.Last;
		/// <summary>
		/// Multiplier used by GenerateTextBlock and the arrow size: OverallScale divided by the
		/// annotation scale in use, set through UpdateCurrentScale before every draw, explode or
		/// grip pass.
		/// </summary>
		private double _currentScale = 1.0d;

		public StageLeader(Entity acadEnt)
			: base(acadEnt)
		{
			_textLines = new Layers(this);
			AddModifiedReactor(acadEnt);
		}

		internal StageLeader(Entity acadEnt, Overrule overrule)
			: base(acadEnt, overrule)
		{
			_textLines = new Layers(this);
			AddModifiedReactor(acadEnt);
		}

		/// <summary>
		/// Caches annotative state, text height and arrowhead size per ObjectId in
		/// AnnotationManager. An existing cache entry is taken to mean the Modified handler is
		/// already attached, so only the values are refreshed; otherwise the handler is removed
		/// then added, which keeps at most one subscription on the entity.
		/// </summary>
		private void AddModifiedReactor(Entity acadEnt)
		{
			// Entities not yet in a database have a null ObjectId and cannot be keyed in the
			// cache.
			if (acadEnt.ObjectId.IsNull)
				return;
			AnnoData anData;
			if (!AnnotationManager.Instance.LeadersAnnoData.TryGetValue(acadEnt.ObjectId, out anData))
			{
				acadEnt.Modified -= OnModified;
				acadEnt.Modified += OnModified;
				anData = new AnnoData();
			}
			anData.IsAnno = acadEnt.Annotative == AnnotativeStates.True;
			anData.TextHeight = this.TextHeight;
			anData.ArrowheadSize = this.ArrowHeadSize;
			AnnotationManager.Instance.LeadersAnnoData[acadEnt.ObjectId] = anData;
		}

		/// <summary>
		/// Static, so delegates made from any wrapper instance compare equal and the removal in
		/// AddModifiedReactor matches one added by another wrapper. Records the ObjectId of each
		/// modified MLeader in AnnotationManager.Modified.
		/// </summary>
		private static void OnModified(object sender, EventArgs e)
		{
			if (!(sender is MLeader))
				return;
			AnnotationManager.Instance.Modified.Add(((MLeader)sender).ObjectId);
		}

		/// <summary>
		///     Property Read Only. Returns the name of the stage leader
		///     object
		/// </summary>
		public override string EntityName
		{
			get
			{
				// The first text row serves as the name; a leader with no rows has an empty name.
				return (TextLines.Count == 0 ? string.Empty : (string)TextLines[0]);
			}
		}

		protected internal override void SubOverallScaleChanged(double dOld, double dNew)
		{
			base.SubOverallScaleChanged(dOld, dNew);
			// An annotation scale of 1.0 leaves _currentScale equal to the new OverallScale.
			UpdateCurrentScale(1.0);
		}

		[XProperty((short)DxfCode.ExtendedDataInteger32, ArrowHeadType.ViewType1)]
		public ArrowHeadType ArrowHeadType
		{
			get
			{
				OnProperty();
				return _arrowType;
			}
			set
			{
				OnProperty();
				// ArrowHelper receives the backing field by ref and decides how to store the new
				// type.
				ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref _arrowType, value);
			}
		}

		public double ArrowHeadSize
		{
			get
			{
				// The MLeader's ArrowSize is kept normalized by a per-type factor, so the visible
				// size is ArrowSize times that factor; the setter divides by it, so with a factor
				// of 2 setting 5 stores 2.5 and reading gives back 5.
				return (BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(ArrowHeadType));
			}
			set
			{
				// Zero or negative sizes are rejected with OutOfRange.
				if (value <= 0.0)
					throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.OutOfRange);
				BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(ArrowHeadType);
			}
		}


		public IList TextLines
		{
			get
			{
				OnProperty();
				// Returns the list itself, not a copy, so callers edit the rows in place.
				return _textLines;
			}
		}

		[XProperty((short)DxfCode.ExtendedDataInteger32, ContentAttachmentType.Last)]
		public ContentAttachmentType ContentAttachment
		{
			get
			{
				OnProperty();
				return _contType;
			}
			set
			{
				OnProperty();
				_contType = value;
			}
		}

		public Point3d ConnectionPoint
		{
			get
			{
				// The connection point is the arrowhead tip; ArrowHelper gets it as HeadPoint and
				// ContentsPosition as TailPoint.
				return FirstConnectionPoint;
			}
			set
			{
				FirstConnectionPoint = value;
			}
		}

		[XProperty((short)DxfCode.ExtendedDataInteger32, false)]
		public bool ShowFirstRowBoundary
		{
			get
			{
				OnProperty();
				return _showFirstRowBoundary;
			}
			set
			{
				OnProperty();
				_showFirstRowBoundary = value;
			}
		}

		public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
		{
			// Two paths: annotative leaders with per-scale context data reuse selected base grips
			// per scale and add one leg grip (Id 2) per scale; every other case, including a
			// failed count check, falls through to grips Id 0 and Id 1 plus three action grips.
			Plane blockPlane = BaseEntity.GetPlane();
			Vector3d normal = blockPlane.Normal;
			// Action grips sit three grip sizes away in drawing units; with gripSize 5 and a view
			// unit size of 0.1 that is 1.5.
			double legOffset = 3 * gripSize * curViewUnitSize;
			double annoScale;
			if (BaseEntity.Annotative == AnnotativeStates.True) {
				var perScaleContents = new List<MleaderData>();
				// Walks the extension dictionary to AcDbContextDataManager and then
				// ACDB_ANNOTATIONSCALES, reading one MleaderData per annotation scale context.
				var ctxDict = BaseEntity.ExtensionDictionary;
				if (!ctxDict.IsNull) {
					using (OpenCloseTransaction trans = new OpenCloseTransaction()) {
						DBDictionary annoDict = trans.GetObject(BaseEntity.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
						if (annoDict != null && annoDict.Contains("AcDbContextDataManager")) {
							ObjectId metaDictId = (ObjectId)annoDict["AcDbContextDataManager"];
							var metaDict = trans.GetObject(metaDictId, OpenMode.ForRead, false) as DBDictionary;
							if (metaDict != null && metaDict.Contains("ACDB_ANNOTATIONSCALES")) {
								ObjectId annoCtxDataId = (ObjectId)metaDict["ACDB_ANNOTATIONSCALES"];
								var annoCtxDataDict = trans.GetObject(annoCtxDataId, OpenMode.ForRead, false) as DBDictionary;
								foreach (DBDictionaryEntry pair in annoCtxDataDict) {
									var perScaleData = trans.GetObject(pair.Value, OpenMode.ForRead);
									perScaleContents.Add(AnnoUtils.ReadLeaderData(perScaleData));
								}
							}
						}
					}
				}

				var coreGrips = new GripDataCollection();
				// Base grips are collected separately so they can be filtered and regrouped per
				// scale below.
				base.GetGripPoints(coreGrips, curViewUnitSize, gripSize, curViewDir, bitFlags);
				if (perScaleContents.Count > 0) {
					try {
						// Expected base grip count: per scale, each leader with lines contributes
						// its line count plus one arrowhead grip, and the scale adds one content
						// grip. Two scales each with one two-line leader give (2 + 1 + 1) * 2 = 8.
						int gripsPerScale = 0;
						foreach (MleaderData d in perScaleContents) {
							if (d.NumLeaderLines0 > 0)
								gripsPerScale += d.NumLeaderLines0 + 1; // + 1 for arrowhead of this leader
							if (d.NumLeaderLines1 > 0)
								gripsPerScale += d.NumLeaderLines1 + 1; // + 1 for arrowhead of this leader
							gripsPerScale += 1; // content grip
						}
						// If the base grips don't match this layout, the per-scale mapping is
						// skipped and the generic grips below are used.
						if (coreGrips.Count == gripsPerScale) // sanity check
						{
							var dwgFields = new DwgFields();
							dwgFields.LoadState(BaseEntity);
							// Slices supply the per-scale content rotation used for the leg grip.
							var leaderData = new MLeaderData(dwgFields);
							MLeaderSlice[] slices = leaderData.Slices;
							int gripIdx = 0;
							for (int i = 0; i < perScaleContents.Count; ++i) {
								int numLines0 = perScaleContents[i].NumLeaderLines0;
								int numLines1 = perScaleContents[i].NumLeaderLines1;
								// no grips for Text Only contents
								if (numLines0 == 0 && numLines1 == 0) break;
								int[] leaderLen = new int[2];
								// FirstLeaderIndex decides which of the two counts belongs to the
								// leader whose grips come first in coreGrips.
								if (perScaleContents[i].FirstLeaderIndex == 0) {
									leaderLen[0] = numLines0;
									leaderLen[1] = numLines1;
								}
								else {
									leaderLen[0] = numLines1;
									leaderLen[1] = numLines0;
								}
								Point3d headPoint = new Point3d();
								// A leader with lines keeps its arrowhead grip and one filler grip
								// and skips the rest; with leaderLen [2, 0] the index goes 0
								// (arrowhead), 1 (filler), 3, then 4 after the content grip.
								if (leaderLen[0] > 0) // this leader has lines
								{
									grips.Add(coreGrips[gripIdx]); // arrowhead position grip
									headPoint = coreGrips[gripIdx].GripPoint;
									gripIdx++;
									grips.Add(coreGrips[gripIdx]); // filler grip
									gripIdx += leaderLen[0];
								}
								if (leaderLen[1] > 0) // second leader
								{
									// When both leaders have lines, only the first leader's
									// arrowhead grip is kept, the second's index is stepped over,
									// and headPoint stays on the first leader.
									if (leaderLen[0] == 0) // only one leader so create arrowhead grip
									{
										grips.Add(coreGrips[gripIdx]);
										headPoint = coreGrips[gripIdx].GripPoint;
									}
									gripIdx ++;
									grips.Add(coreGrips[gripIdx]); // filler grip
									gripIdx += leaderLen[1];
								}
								gripIdx++; // push the index forward over anno content grip
								// Only the default scale's grip (i == 0) carries the reciprocals
								// of the other scales.
								List<double> extraAnnoScales = new List<double>();
								if (i == 0) {
									for (int j = 1; j < perScaleContents.Count; ++j)
										extraAnnoScales.Add(1 / perScaleContents[j].AnnotativeScale);
								}
								// The leg grip sits at the arrowhead plus the text width at this
								// scale and keeps the arrowhead as its alternate base point, from
								// which MoveGripPointsAt rebuilds the leg end.
								grips.Add(new TelrarexAnnoGripData {
													Id = 2,
													GripPoint = headPoint + GetLegVector(perScaleContents[i].AnnotativeScale * OverallScale, slices[i].Rotation),
													AlternateBasePoint = headPoint,
													AnnoScale = 1.0 / perScaleContents[i].AnnotativeScale,
													IsDefaultScale = (i == 0),
													ExtraAnnoScales = extraAnnoScales
												});
							}
							// The base grips were already copied selectively, so the generic grips
							// must not be added as well.
							return;
						}
					} catch {
						System.Diagnostics.Trace.WriteLine("Error in Stage Leader GetGripPoints");
						// On any failure the entity shows no grips rather than a partial set.
						grips.Clear();
						return;
					}
				}
			}

			// Zero makes UpdateCurrentScale skip the division, so non-annotative leaders use
			// OverallScale.
			annoScale = 0;
			if (BaseEntity.Annotative == AnnotativeStates.True) {
				annoScale = GetActiveAnnoScale();
				// A zero or negative scale means the leader is not shown at the current annotation
				// scale, so it gets no grips.
				if (annoScale <= 0)
					return;
			}

			UpdateCurrentScale(annoScale);

			grips.Add(new TelrarexAnnoGripData { Id = 0, GripPoint = ConnectionPoint, AnnoScale = annoScale, IsDefaultScale = true });
			// The text grip is omitted when it would coincide with the head grip.
			if (ContentsPosition != ConnectionPoint)
				grips.Add(new TelrarexAnnoGripData { Id = 1, GripPoint = ContentsPosition, AnnoScale = annoScale, AlternateBasePoint = ConnectionPoint, IsDefaultScale = true });

			Vector3d leaderDir = ConnectionPoint - ContentsPosition;
			leaderDir = leaderDir.GetNormal();
			
			// arrow type grip
			Vector3d toCCWLeaderLeg = legOffset * leaderDir.RotateBy(Math.PI / 2, normal);
			// Placed on the counterclockwise side of the leader, offset from the head.
			grips.Add(new LeaderArrowHeadTypeGripData { SkipWhenShared = true, GripPoint = ConnectionPoint - toCCWLeaderLeg });

			// text 
			Vector3d textDir = GenerateTextBlock(null, null, null, 1);
			Vector3d rowHeightVector = GenerateTextBlock(null, null, null, 0);

			// Reversed text (negative cosine of the rotation) stacks rows the other way, so the
			// height vector is flipped to match.
			if (Math.Cos(ContentsRotation) < 0)
				rowHeightVector *= -1;
			grips.Add(new LeaderTextAlignGripData { SkipWhenShared = true, GripPoint = ContentsPosition + rowHeightVector * TextLines.Count + textDir }); // text align
			grips.Add(new LeaderTextDirectionGripData { GripPoint = ContentsPosition + textDir, SkipWhenShared = true }); // text direction;
		}

		/// <summary>
		/// Updates attachment row and text direction when the leader vector, from contents to head,
		/// crosses an axis of the entity plane. Example: old (-1, -1) and new (-1, 2) cross Y = 0
		/// upward, so the top row becomes the attachment. A sign change in X sets the rotation to
		/// PI or 0 only when the text is not already facing that way. Always returns true.
		/// </summary>
		internal bool AdjustContentsAttachment(Vector3d vNewLeader, Vector3d vOldLeader)
		{
			Vector2d LalP, vLnP;
			Plane blockPlane = BaseEntity.GetPlane();
			// Annotative leaders project onto a plane rebuilt from just the origin and normal.
			if (BaseEntity.Annotative == AnnotativeStates.True)
			{
				Plane plW = new Plane(blockPlane.PointOnPlane, blockPlane.Normal);
				LalP = vOldLeader.Convert2d(plW);
				vLnP = vNewLeader.Convert2d(plW);
			}
			else
			{
				LalP = vOldLeader.Convert2d(blockPlane);
				vLnP = vNewLeader.Convert2d(blockPlane);
			}
			if (vLnP.Y > 0.0 && LalP.Y <= 0.0)
			{
				ContentAttachment = ContentAttachmentType.First;
			}
			else if (vLnP.Y < 0.0 && LalP.Y >= 0.0)
			{
				ContentAttachment = ContentAttachmentType.Last;
			}
			if (vLnP.X > 0.0 && LalP.X <= 0.0 && Math.Cos(ContentsRotation) >= 0.0)
			{
				ContentsRotation = Math.PI;
			}
			else if (vLnP.X < 0.0 && LalP.X >= 0.0 && Math.Cos(ContentsRotation) <= 0.0)
			{
				ContentsRotation = 0.0;
			}
			return true;
		}

		/// <summary>
		/// Custom grips are handled here and every other grip is forwarded to the base in one call;
		/// SaveXProp then writes attachment, rotation and text back.
		/// </summary>
		public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
		{
			GripDataCollection coreGrips = new GripDataCollection();
			foreach (GripData data in grips)
			{
				if (data is TelrarexAnnoGripData)
				{
					if ((data as TelrarexAnnoGripData).Id == 2)
					{
						// The leg grip's base is the arrowhead, so the new leg end is head plus
						// offset; its side of the text sets attachment and direction directly.
						Point3d legHeadPos = ((data as TelrarexAnnoGripData).AlternateBasePoint ?? (data as TelrarexAnnoGripData).GripPoint) + offset;
						Plane plane = new Plane(BaseEntity.GetPlane().PointOnPlane, BaseEntity.GetPlane().Normal);
						Vector2d vProjLeader = (legHeadPos - ContentsPosition).Convert2d(plane);
						// Components within the global vector tolerance leave that setting
						// unchanged.
						if (Math.Abs(vProjLeader.Y) > Tolerance.Global.EqualVector)
							ContentAttachment = (vProjLeader.Y >= 0.0 ? ContentAttachmentType.First : ContentAttachmentType.Last);
						if (Math.Abs(vProjLeader.X) > Tolerance.Global.EqualVector)
							ContentsRotation = (vProjLeader.X >= 0.0 ? 0.0 : Math.PI);
					}
					else if ((data as TelrarexAnnoGripData).Id == 0)
					{
						Point3d newHead = ConnectionPoint + offset;
						// Must run before ConnectionPoint changes, since the old leader vector is
						// read from the current head.
						AdjustContentsAttachment(newHead - ContentsPosition, ConnectionPoint - ContentsPosition);
						ConnectionPoint = newHead;
					}
					else if ((data as TelrarexAnnoGripData).Id == 1)
					{
						Point3d newPos = ((data as TelrarexAnnoGripData).AlternateBasePoint ?? (data as TelrarexAnnoGripData).GripPoint) + offset;
						// Same order rule: the old vector is read from the current
						// ContentsPosition.
						AdjustContentsAttachment(ConnectionPoint - newPos, ConnectionPoint - ContentsPosition);
						ContentsPosition = newPos;
					}
				}
				else
					coreGrips.Add(data);
			}
			if (coreGrips.Count > 0)
				base.MoveGripPointsAt(coreGrips, offset, bitFlags);
			SaveXProp();
		}

		/// <summary>
		/// Builds the text block in a local frame: rows stacked downward from the attached row,
		/// each row offsetY above its own underline. Only non-null arguments are filled: DBText
		/// rows, line segments, and four corners (left-bottom, right-bottom, right-top, left-top).
		/// identific 1 returns the width vector, any other value the height vector. Reads
		/// _currentScale, so callers set it first.
		/// </summary>
		internal Vector3d GenerateTextBlock(List<Entity> Ents, List<Point3d[]> Lines, Point3dCollection BBox, int identific)
		{
			if (Ents != null)
				Ents.Clear();

			if (Lines != null)
				Lines.Clear();

			if (BBox != null)
				BBox.Clear();

			Plane blockPlane = BaseEntity.GetPlane();
			IStageLeaderStyle style = Style as IStageLeaderStyle;
			// SF is the length of the plane's X axis, a scale carried by the plane itself; offsets
			// are multiplied by it, text height is not.
			double SF = new Vector3d(blockPlane, Vector2d.XAxis).Length;

			double offsetX = style.HorizontalTextOffset * _currentScale * SF;
			double offsetY = style.VerticalTextOffset * _currentScale * SF;

			double TH = TextHeight * _currentScale;
			// Row pitch: with TextHeight 2.5, scale 1 and vertical offset 0.5 each row takes 3.5.
			double Hstep = TH + 2.0 * offsetY;

			int circl = TextLines.Count;

			double maxW = 0.0;
			double maxH = 0.0;
			foreach (string line in TextLines)
			{
				// Empty rows leave a null in Ents so later indices still match TextLines; the
				// nulls are removed at the end.
				if (string.IsNullOrEmpty(line))
				{
					if (Ents != null)
						Ents.Add(null);
					continue;
				}

				double xScale = 1.0;
				double iso = 0.0;
				// The style's width factor and obliquing angle are read for each non-empty row so
				// the measurement matches how the row renders.
				using (OpenCloseTransaction trans = new OpenCloseTransaction())
				{
					try
					{
						TextStyleTableRecord record = trans.GetObject(TextStyle, OpenMode.ForRead, false) as TextStyleTableRecord;
						xScale = record.XScale;
						iso = record.ObliquingAngle;
					}
					finally
					{
						trans.Commit();
					}
				}
					
				DBText dbText = new DBText
				{
					TextStyleId = TextStyle,
					Height = TH,
					TextString = line,
					WidthFactor = xScale,
					Oblique = iso,
				};
				// The text sits at the origin, so the extents' max point gives the row's width and
				// height.
				double x = dbText.GeometricExtents.MaxPoint.X;
				double y = dbText.GeometricExtents.MaxPoint.Y;
				if (x > maxW)
					maxW = x;
				if (y > maxH)
					maxH = y;
				// Rows not handed back to the caller are disposed here.
				if (Ents != null)
					Ents.Add(dbText);
				else
					dbText.Dispose();
			}

			// Block width and height include the offsets on both sides.
			double w = maxW + 2.0 * offsetX;
			double h = maxH + 2.0 * offsetY;
			double Rot = ContentsRotation;

			Vector3d scrDir;
			Vector3d rotDir;
			// Annotative leaders use the unrotated plane axes; others rotate them by
			// ContentsRotation.
			if (BaseEntity.Annotative == AnnotativeStates.True)
			{
				scrDir = new Vector3d(blockPlane, Vector2d.XAxis).GetNormal();
				rotDir = new Vector3d(blockPlane, Vector2d.YAxis).GetNormal();
			}
			else
			{
				scrDir = new Vector3d(blockPlane, Vector2d.XAxis.RotateBy(Rot)).GetNormal();
				rotDir = new Vector3d(blockPlane, Vector2d.YAxis.RotateBy(Rot)).GetNormal();
			}

			Vector3d xDir = scrDir * w;
			Vector3d yDir = rotDir * h;
			// Measurement-only calls stop here, before any placement work.
			if (Ents == null && Lines == null && BBox == null && identific == 1)
				return xDir;
			if (Ents == null && Lines == null && BBox == null && identific != 1)
				return yDir;

			int text_attach_line_num = 0;
			switch (ContentAttachment)
			{
				case ContentAttachmentType.First:
					text_attach_line_num = 0;
					break;
				case ContentAttachmentType.Last:
					// For Last the bottom row is attached; an empty list falls back to row 0.
					text_attach_line_num = Math.Max(circl - 1, 0);
					break;
			}

			// Backward text: both axes are negated and the start is shifted by the unflipped
			// width, so the block still extends from the contents position.
			bool isRot = Math.Cos(Rot) < 0.0;
			if (isRot)
			{
				rotDir = rotDir.Negate();
				scrDir = scrDir.Negate();
			}

			// Moves the top row up so the attached row's underline passes through
			// ContentsPosition. With three rows, Last attachment and a pitch of 3.5, the top
			// underline is 7 above it and the bottom one on it.
			Point3d startPoint = ContentsPosition + Hstep * text_attach_line_num * rotDir;
			if (isRot)
				startPoint += xDir;
			if (BBox != null && circl > 0)
			{
				// Bottom is the last row's underline; top is one pitch above the first underline.
				Point3d startTextPoint = startPoint - rotDir * (Hstep * (circl - 1));
				BBox.Add(startTextPoint); // left bottom
				BBox.Add(startTextPoint + scrDir * w);
				Point3d endTextPoint = startPoint + rotDir * Hstep;
				BBox.Add(endTextPoint + scrDir * w);
				BBox.Add(endTextPoint);
			}

			if (Lines != null)
			{
				// One underline per row, each a full block width long.
				Vector3d text_r_vec = scrDir * w;
				Lines.Add(new[] { startPoint, startPoint + text_r_vec});

				for (int pos = 1; pos < circl; pos++)
				{
					Point3d lineStartPoint = startPoint - pos * Hstep * rotDir;
					Lines.Add(new[] { lineStartPoint, lineStartPoint + text_r_vec });
				}
					
				if (circl > 0)
				{
					// Unlike startPoint this omits the xDir shift, so the vertical boundary always
					// stands at the ContentsPosition edge of the block.
					Point3d startlPoint = ContentsPosition + rotDir * (Hstep * text_attach_line_num);
					Point3d endlPoint = startlPoint - rotDir * (Hstep * (circl - 1));
					// With ShowFirstRowBoundary the boundary reaches one pitch higher to span the
					// first row; otherwise it is drawn only when there are at least two underlines
					// to join.
					if (ShowFirstRowBoundary)
						Lines.Add(new[] { startlPoint + rotDir * Hstep, endlPoint });
					else if (circl > 1)
						Lines.Add(new[] { startlPoint, endlPoint });

				}
			}
			if (Ents != null && circl > 0)
			{
				// Maps local X and Y onto scrDir and rotDir with the origin at startPoint, so rows
				// are laid out with plain coordinates.
				Matrix3d newCoord = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis,
																   Vector3d.ZAxis, startPoint, scrDir,
																   rotDir, scrDir.CrossProduct(rotDir));
				TextAlignmentType textAlign = TextAlignment;
				for (int pos = 0; pos < circl; pos++)
				{
					DBText dbText = Ents[pos] as DBText;
					if (dbText == null)
						continue;
					double posY = offsetY - pos * Hstep;
					double posX = offsetX;
					// Right alignment shifts by the full width gap and center by half: with maxW
					// 10, a row of width 6 moves right by 4 or 2.
					if (textAlign != TextAlignmentType.LeftAlignment)
					{
						double textW = dbText.GeometricExtents.MaxPoint.X;
						if (textAlign == TextAlignmentType.RightAlignment)
							posX += maxW - textW;
						else
							posX += 0.5 * (maxW - textW);
					}
					dbText.Position = new Point3d(posX, posY, 0);
					dbText.TransformBy(newCoord);
					// Rows take layer, color and similar properties from the leader.
					dbText.SetPropertiesFrom(BaseEntity);
				}
				Ents.RemoveAll(e => (e == null));
			}

			return identific == 1 ? xDir : yDir;
		}

		/// <summary>
		/// Returns the text area without padding: the corners from GenerateTextBlock are pulled in
		/// by the horizontal and vertical offsets. The corners exist only when there is at least
		/// one text row.
		/// </summary>
		protected override TextBoundingBox GetTextBoundingBox()
		{
			// The bounding box uses OverallScale alone, without an annotation scale.
			UpdateCurrentScale(1.0);
			Point3dCollection bbox = new Point3dCollection();
			GenerateTextBlock(null, null, bbox, 1);
			Vector3d scrDir;
			Vector3d rotDir;
			Plane blockPlane = BaseEntity.GetPlane();
			IStageLeaderStyle style = Style as IStageLeaderStyle;
			double SF = new Vector3d(blockPlane, Vector2d.XAxis).Length;

			double offsetX = style.HorizontalTextOffset * _currentScale * SF;
			double offsetY = style.VerticalTextOffset * _currentScale * SF;
			if (BaseEntity.Annotative == AnnotativeStates.True)
			{
				scrDir = new Vector3d(blockPlane, Vector2d.XAxis).GetNormal();
				rotDir = new Vector3d(blockPlane, Vector2d.YAxis).GetNormal();
			}
			else
			{
				scrDir = new Vector3d(blockPlane, Vector2d.XAxis.RotateBy(ContentsRotation)).GetNormal();
				rotDir = new Vector3d(blockPlane, Vector2d.YAxis.RotateBy(ContentsRotation)).GetNormal();
			}
			// Same flip as GenerateTextBlock, so the insets point inward for reversed text.
			if (Math.Cos(ContentsRotation) < 0.0)
			{
				rotDir = rotDir.Negate();
				scrDir = scrDir.Negate();
			}
			
			TextBoundingBox result = new TextBoundingBox
			{
				LeftBottom = bbox[0] + scrDir * offsetX + rotDir * offsetY,
				RightBottom = bbox[1] - scrDir * offsetX + rotDir * offsetY,
				LeftTop = bbox[3] + scrDir * offsetX - rotDir * offsetY,
				RightTop = bbox[2] - scrDir * offsetX - rotDir * offsetY
			};
			return result;
		}

		/// <summary>
		/// Width of the text block for a given scale, used to place the leg grip at each annotation
		/// scale. It uses the unscaled plane, and like GenerateTextBlock it skips empty
		/// lines.
		/// </summary>
		private Vector3d GetLegVector(double scale, double contentRotation)
		{
			// Unlike GenerateTextBlock, the scale comes in as a parameter and neither the plane's
			// own scale nor the reversal flip is applied; rows are measured with the same style
			// reads.
			IStageLeaderStyle style = Style as IStageLeaderStyle;
			Plane blockPlane = BaseEntity.GetPlane();
			double offsetX = style.HorizontalTextOffset * scale;
			double offsetY = style.VerticalTextOffset * scale;
			double TH = TextHeight * scale;
			double Hstep = TH + 2.0 * offsetY;
			int circl = TextLines.Count;

			double maxW = 0.0;
			foreach (string line in TextLines)
			{
				if (string.IsNullOrEmpty(line))
					continue;
				double xScale = 1.0;
				double iso = 0.0;
				using (OpenCloseTransaction trans = new OpenCloseTransaction())
				{
					try
					{
						TextStyleTableRecord record = trans.GetObject(TextStyle, OpenMode.ForRead, false) as TextStyleTableRecord;
						xScale = record.XScale;
						iso = record.ObliquingAngle;
					}
					finally
					{
						trans.Commit();
					}
				}

				DBText dbText = new DBText
				{
					TextStyleId = TextStyle,
					Height = TH,
					TextString = line,
					WidthFactor = xScale,
					Oblique = iso,
				};
				double x = dbText.GeometricExtents.MaxPoint.X;
				if (x > maxW)
					maxW = x;
			}

			// Only the width is needed, padded by the horizontal offset on both sides as in the
			// text block.
			double w = maxW + 2.0 * offsetX;

			Plane noSFblockPlane = new Plane(blockPlane.PointOnPlane, blockPlane.Normal);
			Vector3d scrDir = new Vector3d(noSFblockPlane, Vector2d.XAxis.RotateBy(contentRotation)).GetNormal();
			return scrDir * w;
		}

		/// <summary>
		/// Converts the text block into standalone DBText rows and Line segments that carry the
		/// leader's properties.
		/// </summary>
		private void ExplodeTextBlock(DBObjectCollection entitySet)
		{
			List<Entity> objects = new List<Entity>();
			List<Point3d[]> lines = new List<Point3d[]>();
			// Lines receives every underline and the vertical boundary.
			GenerateTextBlock(objects, lines, null, 1);
			foreach (Entity e in objects)
				entitySet.Add(e);
			foreach (Point3d[] lineParam in lines)
			{
				Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(lineParam[0], lineParam[1]);
				line.SetPropertiesFrom(BaseEntity);
				entitySet.Add(line);
			}
		}

		public override void Explode(DBObjectCollection entitySet)
		{
			// Explodes at the active annotation scale; a leader not shown at that scale yields
			// nothing.
			double annoScale = GetActiveAnnoScale();
			if (annoScale <= 0)
				return;
			UpdateCurrentScale(annoScale);
			ExplodeTextBlock(entitySet);
			ArrowHelper arrowHelper = new ArrowHelper
			{
				Owner = BaseEntity,
				ArrowType = ArrowHeadType,
				Plane = BaseEntity.GetPlane(),
				ArrowSize = ArrowHeadSize * _currentScale,
				HeadPoint = ConnectionPoint,
				TailPoint = ContentsPosition
			};
			// Arrow geometry is appended after the text and lines.
			arrowHelper.Explode(entitySet);
		}

		/// <summary>
		/// Sets _currentScale to OverallScale divided by the annotation scale, treating scales at
		/// or below Double.Epsilon, such as the 0 from the grip path, as no division. OverallScale
		/// 1 with scale 0.02 gives 50.
		/// </summary>
		private double UpdateCurrentScale(double dAnnoScale)
		{
			_currentScale = OverallScale;
			if (dAnnoScale > Double.Epsilon) 
				_currentScale /= dAnnoScale;
			return _currentScale;
		}

		private void CommonDraw(CommonDraw cd)
		{
			// Separate selection markers let picks tell the text part from the arrow part.
			cd.SubEntityTraits.SetSelectionMarker(new IntPtr(15001));
			// Text is drawn only for MText content.
			if (BaseEntity.ContentType == ContentType.MTextContent)
			{
				List<Entity> objects = new List<Entity>();
				List<Point3d[]> polylines = new List<Point3d[]>();
				Point3dCollection bBox = null;
				// The background mask is skipped while dragging and when saving proxy graphics.
				if (MaskBackground && !cd.IsDragging && cd.RegenType != RegenType.SaveWorldDrawForProxy)
					bBox = new Point3dCollection();
				GenerateTextBlock(objects, polylines, bBox, 1);
				if (bBox != null && bBox.Count >= 3)
				{
					// Fill and color traits are restored after the mask so the text and lines are
					// not filled.
					FillType prevFillStyle = cd.SubEntityTraits.FillType;
					EntityColor prevColor = cd.SubEntityTraits.TrueColor;
					cd.SubEntityTraits.FillType = FillType.FillAlways;
					cd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(cd);
					cd.RawGeometry.Polygon(bBox);
					cd.SubEntityTraits.FillType = prevFillStyle;
					cd.SubEntityTraits.TrueColor = prevColor;
				}
				Vector3d normal = BaseEntity.GetPlane().Normal;
				foreach (Point3d[] poly in polylines)
					cd.RawGeometry.Polyline(new Point3dCollection(poly), normal, new IntPtr(-1));
				// DrawHelper draws each entity and disposes it.
				objects.ForEach(DrawHelper.DrawDisposeAction(cd));
			}
			cd.SubEntityTraits.SetSelectionMarker(new IntPtr(1));
			// The arrow uses the same _currentScale as the text.
			ArrowHelper arrowHelper = new ArrowHelper
			{
				Owner = BaseEntity,
				ArrowType = ArrowHeadType,
				Plane = BaseEntity.GetPlane(),
				ArrowSize = ArrowHeadSize * _currentScale,
				HeadPoint = ConnectionPoint,
				TailPoint = ContentsPosition
			};
			arrowHelper.CommonDraw(cd);
		}

		public override bool WorldDraw(WorldDraw wd)
		{
			// Returning false makes AutoCAD call ViewportDraw, where the per-viewport annotation
			// scale is known.
			if (BaseEntity.Annotative == AnnotativeStates.True)
				return false;
			UpdateCurrentScale(1.0);
			CommonDraw(wd);
			return true; 
		}

		/// <summary>
		/// Lists the scales of the annotation contexts the leader supports; null for non-annotative
		/// leaders, and null or a partial list if reading the contexts throws.
		/// </summary>
		private List<double> GetEntityAnnoScales()
		{
			if (BaseEntity.Annotative != AnnotativeStates.True)
				return null;
			List<double> annoScales = null;
			try
			{
				List<ObjectContext> contexts = ObjectContexts.GetContexts(BaseEntity, "ACDB_ANNOTATIONSCALES");

				annoScales = new List<double>(contexts.Count);
				foreach (ObjectContext ctx in contexts)
				{
					AnnotationScale context = ctx as AnnotationScale;
					if (context != null)
						annoScales.Add(context.Scale);
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
			return annoScales;
		}

		/// <summary>
		/// Returns 1 for non-annotative leaders and the current annotation scale if the leader
		/// supports it. Otherwise it returns 0, unless ANNOALLVISIBLE is on, in which case it gives
		/// the first supported scale, or 1 if there is none. Callers treat 0 or less as not
		/// visible. Errors are traced and the value reached so far is returned.
		/// </summary>
		internal double GetActiveAnnoScale(Database dbOverride = null)
		{
			double annoScale = 1.0;
			if (BaseEntity.Annotative != AnnotativeStates.True)
				return annoScale;
			try
			{
				// The override, from the viewport context, is used only when the entity has no
				// database.
				Database db = this.BaseEntity.Database != null ? this.BaseEntity.Database : dbOverride;
				if (db == null) {
					return annoScale;
				}

				var annotContextCollection = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
				AnnotationScale annotationContect = annotContextCollection.CurrentContext as AnnotationScale;
				// If the current context is not an AnnotationScale, the result stays 1.
				if (annotationContect != null)
				{
					annoScale = annotationContect.Scale;
					bool match = this.BaseEntity.HasContext(annotationContect);
					if (!match)
					{
						annoScale = 0;
						match = Convert.ToBoolean(Application.GetSystemVariable("ANNOALLVISIBLE"));
						if (match)
						{
							List<ObjectContext> contexts = ObjectContexts.GetContexts(this.BaseEntity, "ACDB_ANNOTATIONSCALES");
							if (contexts.Count > 0)
							{
								AnnotationScale context = contexts[0] as AnnotationScale;
								if (context != null)
									annoScale = context.Scale;
							}
							else
								annoScale = 1;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
			return annoScale;
		}

		public override void ViewportDraw(ViewportDraw vd)
		{
			// The viewport's database lets the scale be resolved for leaders not yet in a
			// database.
			var dbBase = vd.Context.Database;
			double annoScale = GetActiveAnnoScale(dbBase);
			if (annoScale > 0)
			{
				UpdateCurrentScale(annoScale);
				CommonDraw(vd);
			}
		}

		/// <summary>
		/// Copies the rows into the MText contents via TextHelper before the base persists the
		/// XProperties; the MText is assigned back so the leader keeps the change.
		/// </summary>
		public override void SaveXProp()
		{
			string[] lines = new string[TextLines.Count];
			TextLines.CopyTo(lines, 0);
			using (var mtext = BaseEntity.MText)
			{
				mtext.Contents = TextHelper.ComposeTextContents(lines);
				BaseEntity.MText = mtext;
			}
			base.SaveXProp();
		}

		/// <summary>
		/// Clears first so rows are not appended to stale ones; TextHelper splits the MText's plain
		/// text into rows.
		/// </summary>
		public override void LoadXProp()
		{
			_textLines.Clear();
			using (var mtext = BaseEntity.MText)
			{
				string[] lines = TextHelper.ParseAllTextLines(mtext.Text);
				foreach (string line in lines)
					((IList)_textLines).Add(line);
			}
			base.LoadXProp();
		}

		public override Guid GetClassID()
		{
			return new Guid(List_of_Guids.StageLeaderGuid);
		}

		/// <summary>
		/// A mirroring transform (negative determinant) can turn the plane's Y axis over; if the
		/// old Y axis, transformed, points along the new plane's negative Y, First and Last swap so
		/// the same physical row stays attached.
		/// </summary>
		public override void TransformBy(Matrix3d transform)
		{
			if (transform.GetDeterminant() < 0)
			{
				Vector3d except = new Vector3d(BaseEntity.GetPlane(), Vector2d.YAxis);
				base.TransformBy(transform);
				Vector3d vThis = transform * except;
				Vector2d projThis = vThis.Convert2d(BaseEntity.GetPlane());
				if (projThis.Y < -double.Epsilon)
				{
					ContentAttachment = (ContentAttachment == ContentAttachmentType.Last
											 ? ContentAttachmentType.First
											 : ContentAttachmentType.Last);
					// Persisted here because the attachment changed outside a grip edit.
					SaveXProp();
				}

			}
			else
				base.TransformBy(transform);
		}

		public override int CurrentVersion
		{
			get
			{
				return 0x0300;
			}
		}

		/// <summary>
		/// Version 0 data maps the old Arrow and OpenArrow types to ViewType1 and ViewType2, the
		/// same types the arrowhead grip assigns for those keywords, and saves the result.
		/// </summary>
		protected override void ConvertOldVersion(int oldVersion, Database db)
		{
			if (oldVersion == 0)
			{
				Transaction tr = db.TransactionManager.StartTransaction();
				using (tr)
				{
					// Opens the entity for write in this transaction so SaveXProp can modify it.
					tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
					if (ArrowHeadType.Arrow == ArrowHeadType)
						ArrowHeadType = ArrowHeadType.ViewType1;
					if (ArrowHeadType.OpenArrow == ArrowHeadType)
						ArrowHeadType = ArrowHeadType.ViewType2;
					SaveXProp();

					tr.Commit();
				}
			}
		}

		/// <summary>
		/// Holds the text rows, read elsewhere as strings; the hook overrides add no validation or
		/// side effects.
		/// </summary>
		private class Layers : CollectionBase
		{
			private readonly StageLeader _owner;

			public Layers(StageLeader owner)
			{
				_owner = owner;
			}

			protected override void OnClear()
			{
			}

			protected override void OnClearComplete()
			{
			}

			protected override void OnInsert(int index, object value)
			{
			}

			protected override void OnInsertComplete(int index, object value)
			{
			}

			protected override void OnRemove(int index, object value)
			{
			}

			protected override void OnRemoveComplete(int index, object value)
			{
			}

			protected override void OnSet(int index, object oldValue, object newValue)
			{
			}

			protected override void OnSetComplete(int index, object oldValue, object newValue)
			{
			}

			protected override void OnValidate(object value)
			{
			}
		}

		private class LeaderTextDirectionGripData : TelrarexDirectedGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				// Each grip handler opens the entity for write, reloads the wrapper's XProperties,
				// edits, saves and commits, then asks for new grip points.
				Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;
				using (Transaction tr = tm.StartTransaction())
				{
					DBObject modifiedObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(modifiedObject as Entity);
					if (wrapper != null && wrapper is StageLeader)
					{
						StageLeader stageLeader = wrapper as StageLeader;
						stageLeader.LoadXProp();
						// PI minus the angle mirrors the text direction: 0 becomes PI and PI
						// becomes 0.
						stageLeader.ContentsRotation = Math.PI - stageLeader.ContentsRotation;
						stageLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}

		private class LeaderTextAlignGripData : TelrarexTextAlignGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
				Editor ed = doc.Editor;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;
				using (Transaction tr = tm.StartTransaction())
				{
					DBObject modifiedObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(modifiedObject as Entity);
					if (wrapper != null && wrapper is StageLeader)
					{
						StageLeader stageLeader = wrapper as StageLeader;
						stageLeader.LoadXProp();
						PromptKeywordOptions options = new PromptKeywordOptions(Resources.ChooseTextAlignment, "Left Center Right");
						PromptResult res = ed.GetKeywords(options);
						// On cancel the alignment is left as it was; SaveXProp still runs.
						if (res.Status == PromptStatus.OK)
						{
							switch (res.StringResult)
							{
								case "Left":
									stageLeader.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
									break;
								case "Center":
									stageLeader.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
									break;
								case "Right":
									stageLeader.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
									break;
							}
						}
						stageLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}

		private class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
				Editor ed = doc.Editor;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;
				using (Transaction tr = tm.StartTransaction())
				{
					DBObject modifiedObject = tr.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper(modifiedObject as Entity);
					if (wrapper != null && wrapper is StageLeader)
					{
						StageLeader stageLeader = wrapper as StageLeader;
						stageLeader.LoadXProp();
						// The Arrow, OpenArrow and ClosedArrow keywords map to ViewType1,
						// ViewType2 and ViewType3.
						PromptKeywordOptions options = new PromptKeywordOptions(Resources.ChooseArrowheadType, "None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow");
						PromptResult res = ed.GetKeywords(options);
						if (res.Status == PromptStatus.OK)
						{
							switch (res.StringResult)
							{
								case "None":
									stageLeader.ArrowHeadType = ArrowHeadType.None;
									break;
								case "HalfArrow":
									stageLeader.ArrowHeadType = ArrowHeadType.HalfArrow;
									break;
								case "Dot":
									stageLeader.ArrowHeadType = ArrowHeadType.Dot;
									break;
								case "Cut":
									stageLeader.ArrowHeadType = ArrowHeadType.Cut;
									break;
								case "Corner":
									stageLeader.ArrowHeadType = ArrowHeadType.Corner;
									break;
								case "Arrow":
									stageLeader.ArrowHeadType = ArrowHeadType.ViewType1;
									break;
								case "OpenArrow":
									stageLeader.ArrowHeadType = ArrowHeadType.ViewType2;
									break;
								case "ClosedArrow":
									stageLeader.ArrowHeadType = ArrowHeadType.ViewType3;
									break;
							}
						}
						stageLeader.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
	}
}
