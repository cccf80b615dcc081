/*
 * Wraps an AutoCAD MLeader as a positional leader: one or two text parts placed at
 * ContentsPosition, with an arrowhead on each leader line pointing from the line's first vertex
 * toward that position. WorldDraw and Explode build the same TextBlockHelper and ArrowHelper, so
 * the drawn and the exploded geometry follow one set of rules. GetGripPoints creates grips with
 * integer Ids that MoveGripPointsAt decodes later. The nested grip classes react to clicks by
 * opening the entity for write in a transaction, calling LoadXProp, making the edit and calling
 * SaveXProp before the commit. ConvertOldVersion upgrades arrow types stored by version 0.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;

using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.Styles;
using Telrarex.UI;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Telrarex.Entities
{
	public class PositionalLeader : TextualLeader, IPositionalLeader
	{
		/// <summary>
		/// WorldDraw gives the text marker 15001 and each leader line i the marker 5001 + i, so the
		/// two ranges stay distinct only while line indexes stay below 10000.
		/// </summary>
		const int ContentSelectionMarker = 15001;
		const int FirstLineSelectionMarker = 5001;
		const int BasePointGripId = 0;
		const int AddLineSegmentGripId = 100;
		const int FirstLineBeginGripId = 5001;

		public PositionalLeader(Entity acadEnt)
			: base(acadEnt)
		{
		}

		public PositionalLeader(Entity acadEnt, Overrule overrule)
			: base(acadEnt, overrule)
		{
		}

		/* IPositionalLeader Members */
		
		ArrowHeadType m_arrowType = ArrowHeadType.ViewType1;

		/// <summary>
		/// Both accessors call OnProperty first. The setter passes the backing field by ref to
		/// ArrowHelper.SetArrowHeadTypeImpl, which decides how the field and BaseEntity are
		/// updated.
		/// </summary>
		[XProperty(1071, ArrowHeadType.ViewType1)]
		public ArrowHeadType ArrowHeadType	{
			get {
				OnProperty();						
				return m_arrowType;
			}

			set {
				OnProperty();
				ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref m_arrowType, value);
			}
		}

		/// <summary>
		/// The stored ArrowSize is divided by the type's scale factor, so reading returns the value
		/// that was set. For example, with a factor of 2, setting 5 stores 2.5 and reading gives 5
		/// again. Zero or negative input throws NegativeValueNotAllowed.
		/// </summary>
		public double ArrowHeadSize	{
			get {
				return BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(ArrowHeadType);
			}
			set {
				if (value <= 0) {
					throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NegativeValueNotAllowed);
				}
				
				BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(ArrowHeadType);
			}
		}

		/// <summary>
		/// The drawing size, which also applies the leader's _overallScale.
		/// </summary>
		double ScaledArrowHeadSize {
			get {
				return ArrowHeadSize * _overallScale;
			}
		}

		/// <summary>
		/// Get2TextParts returns both parts, and MainText is index 0. Each setter writes both parts
		/// and keeps the other one, then reloads the extended properties and re-lays out the text
		/// with AdjustTextLocation.
		/// </summary>
		public string MainText {
			get {
				return Get2TextParts()[0];					
			}

			set {
 				Set2TextParts(value, SecondaryText);           
 				LoadXProp();
				AdjustTextLocation();
			}
		}
		
		
		public string SecondaryText {
			get  { 
				return Get2TextParts()[1];				
			}
			
			set {
				Set2TextParts(MainText, value);
				LoadXProp();
				AdjustTextLocation();
			}		
		}
		
		/// <summary>
		/// Returns 0 when Style is not a PositionalLeaderStyle, so grips that use it then sit
		/// directly on the text height.
		/// </summary>
		double ScaledHorizontalOffset {
			get {
				var textualStyle = Style as PositionalLeaderStyle;
				if (textualStyle != null)
					return textualStyle.HorizontalTextOffset * _overallScale;
				else return 0;
			}
		}
		
		double ScaledVerticalOffset {
			get {
				var textualStyle = Style as PositionalLeaderStyle;
				if (textualStyle != null)
					return textualStyle.VerticalTextOffset * _overallScale;
				else return 0;
			}
		}
		
		TextBlockHelper GetTextBlockHelper ()
		{			
			return implGetTextBlockHelper(false, MainText, SecondaryText);
		}
		
		/// <summary>
		/// Starts from the corners of the TextBlockHelper box in the order left-bottom,
		/// right-bottom, right-top, left-top. Both sides move inward by the horizontal offset, and
		/// the bottom edge moves up by the vertical offset.
		/// </summary>
		protected override TextBoundingBox GetTextBoundingBox ()
		{
			var plane = BaseEntity.GetPlane();
			
			// axisX follows ContentsRotation within the entity plane, and axisY is axisX turned a
			// quarter turn about the plane normal.
			Vector3d axisX = new Vector3d (plane, Vector2d.XAxis.RotateBy(ContentsRotation)).GetNormal();
			Vector3d axisY = axisX.RotateBy(Math.PI / 2, plane.Normal).GetNormal();
			
			// When the cosine is negative, for example at a rotation of π, both axes are negated,
			// so each margin is applied in the opposite direction.
			if (Math.Cos(ContentsRotation) < 0) { // выравнивание по правому краю
				axisY = axisY.Negate();
				axisX = axisX.Negate();
			}
			
			var settings = Style as ITextualOffsetsSubStyle;
			// The world length of a unit X vector in the entity plane; both margins are multiplied
			// by it.
			var scale = new Vector3d(plane, Vector2d.XAxis).Length;
			var horSideMargin = settings.HorizontalTextOffset * _overallScale * scale;
			var upDownMargin = settings.VerticalTextOffset * _overallScale * scale;
			
			// With a secondary text present, no bottom margin is applied, so only the sides are
			// inset.
			if (!String.IsNullOrEmpty(SecondaryText)) {
				upDownMargin = 0;
			}
			
			var block = GetTextBlockHelper();
			
			var box = block.BoundingBox;
			return new TextBoundingBox {
						LeftBottom = box[0] + axisX * horSideMargin + axisY * upDownMargin
						, RightBottom = box[1] - axisX * horSideMargin + axisY * upDownMargin
						, RightTop = box[2] - axisX * horSideMargin 
						, LeftTop = box[3] + axisX * horSideMargin
				};
		}
		
		public override string EntityName {
			get {
				return MainText;
			}
		}
		
		
		public override Guid GetClassID() {
			return new Guid(List_of_Guids.PositionalLeaderGuid);
		}

		/// <summary>
		/// 3 * 256 = 768.
		/// </summary>
		public override int CurrentVersion {
			get {
				return 3 * 256;
			}
		}
		
		/// <summary>
		/// Runs only for version 0. The legacy Arrow and OpenArrow types become ViewType1 and
		/// ViewType2, the same mapping the arrowhead grip uses for those keywords. The entity is
		/// opened for write, and SaveXProp stores the change before the commit.
		/// </summary>
		protected override void ConvertOldVersion(int oldVersion, Database db)
		{
			if (oldVersion == 0)
			{
				using (var tr = db.TransactionManager.StartTransaction())
				{
					tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
					if (ArrowHeadType.Arrow == ArrowHeadType) { // NOTE Закрытая стрелка (замкнутая в ядро) - поддерживается 
						ArrowHeadType = ArrowHeadType.ViewType1;
					}
					if (ArrowHeadType.OpenArrow == ArrowHeadType) { // NOTE Открытая стрелка - поддерживается
						ArrowHeadType = ArrowHeadType.ViewType2;
					}
					SaveXProp();
					tr.Commit();
				}
			}
		}

		/// <summary>
		/// The content marker is set before the text, so picking the text selects marker 15001.
		/// Text is drawn only for MText content. One arrow per leader line index is drawn from that
		/// line's first vertex to ContentsPosition at the scaled size, each under its own line
		/// marker.
		/// </summary>
		public override bool WorldDraw(WorldDraw wd) {		    
			wd.SubEntityTraits.SetSelectionMarker((IntPtr)ContentSelectionMarker);
			
			if (BaseEntity.ContentType == ContentType.MTextContent) {
				TextBlockHelper block = GetTextBlockHelper();
				block.CommonDraw(wd);
			}
			
			if (BaseEntity.LeaderLineCount > 0) {
				var helper = new ArrowHelper {
										Owner = BaseEntity,
										ArrowType = ArrowHeadType,
										Plane = BaseEntity.GetPlane(),
										ArrowSize = ScaledArrowHeadSize,
										HideWhenClipped = true
								};
				
				var lineIndexes = GetLeaderLineIndexes();
				foreach (int i in lineIndexes) {
					Point3d headPoint = BaseEntity.GetFirstVertex(i);
					
					wd.SubEntityTraits.SetSelectionMarker((IntPtr)(FirstLineSelectionMarker + i));
					
					helper.HeadPoint = headPoint;
					helper.TailPoint = ContentsPosition;
					helper.CommonDraw(wd);
				}
			}
            return true;
		}

		/// <summary>
		/// Follows the drawing path of WorldDraw: the text block, then one arrow per leader line
		/// index, with all results added to entitySet.
		/// </summary>
		public override void Explode(DBObjectCollection entitySet) {
			TextBlockHelper block = GetTextBlockHelper();
			block.Explode(entitySet);

			if (BaseEntity.LeaderLineCount > 0) {
				var helper = new ArrowHelper {
										Owner = BaseEntity,
										ArrowType = ArrowHeadType,
										Plane = BaseEntity.GetPlane(),
										ArrowSize = ScaledArrowHeadSize,
										HideWhenClipped = true
								};
				
				var lineIndexes = GetLeaderLineIndexes();
				foreach (int i in lineIndexes) {
					Point3d headPoint = BaseEntity.GetFirstVertex(i);
					
					helper.HeadPoint = headPoint;
					helper.TailPoint = ContentsPosition;
					helper.Explode(entitySet);
				}
			}
		}

		#region Grips
		
		/// <summary>
		/// The minus grip removes the leader line at LeaderLineIndex. It returns GetNewGripPoints so
		/// that grips are rebuilt with the new indexes.
		/// </summary>
		class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
		{
			public int LeaderLineIndex {
				get;
				set;
			}
			
			/// <summary>
			/// Uses the active document's database. The leader line is removed between LoadXProp
			/// and SaveXProp. The GetNewGripPoints result makes the editor request grips again,
			/// because the remaining lines may have new indexes.
			/// </summary>
			public override GripData.ReturnValue OnHotGrip (ObjectId entityId, GripData.Context contextFlags)			
			{
				var doc = Application.DocumentManager.MdiActiveDocument;
				var tm = doc.Database.TransactionManager;
				using (var tr = tm.StartTransaction()) {
					var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);					
					var ent = EntityWrapper.GetWrapper(acadEnt as Entity);
                    if (ent != null && ent is PositionalLeader) {
                        var posLead = (PositionalLeader)ent;
                        posLead.LoadXProp();
                        posLead.BaseEntity.RemoveLeaderLine(LeaderLineIndex);
                        posLead.SaveXProp();
                    }
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
		
		class LeaderTextDirectionGripData : TelrarexDirectedGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				var doc = Application.DocumentManager.MdiActiveDocument;
				var tm = doc.Database.TransactionManager;
				using (var tr = tm.StartTransaction()) {
					var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);					
					var ent = EntityWrapper.GetWrapper(acadEnt as Entity);
					if (ent != null && ent is PositionalLeader) {
						var posLead = (PositionalLeader)ent;
						posLead.LoadXProp();
						// Mirrors the rotation, so 0 becomes π and π becomes 0; this moves the
						// text to the other side of the base point.
						posLead.ContentsRotation = Math.PI - posLead.ContentsRotation;
						posLead.SaveXProp();
					}					
					tr.Commit();
				}
				
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
		
		class LeaderTextAlignGripData : TelrarexTextAlignGripData
		{
			public override GripData.ReturnValue OnHotGrip (ObjectId entityId, GripData.Context contextFlags)
			{
				var doc = Application.DocumentManager.MdiActiveDocument;
				var ed = doc.Editor;
				var tm = doc.Database.TransactionManager;
				using (var tr = tm.StartTransaction()) {
					var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);					
					var ent = EntityWrapper.GetWrapper(acadEnt as Entity);
					if (ent != null && ent is PositionalLeader) {
						var posLead = (PositionalLeader)ent;						
						posLead.LoadXProp();
						// If the prompt is cancelled or fails, the alignment is left unchanged,
						// but SaveXProp still runs.
						var res = ed.GetKeywords(new PromptKeywordOptions(Telrarex.Properties.Resources.ChooseTextAlignment
						                                                  , "Left Center Right"));
						
						if (res.Status == PromptStatus.OK) {
							switch (res.StringResult) {
								case "Left":
									posLead.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
									break;
								case "Center":
									posLead.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
									break;
								case "Right":
									posLead.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
									break;
							}
						}
						posLead.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
		
		class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
		{
			public override GripData.ReturnValue OnHotGrip (ObjectId entityId, GripData.Context contextFlags)
			{
				var doc = Application.DocumentManager.MdiActiveDocument;
				var ed = doc.Editor;
				var tm = doc.Database.TransactionManager;
				using (var tr = tm.StartTransaction()) {
					var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);					
					var ent = EntityWrapper.GetWrapper(acadEnt as Entity);
					if (ent != null && ent is PositionalLeader) {
						var posLead = (PositionalLeader)ent;						
						posLead.LoadXProp();
						// Arrow, OpenArrow and ClosedArrow map to ViewType1, ViewType2 and
						// ViewType3. If the prompt does not return OK, the type stays as it was.
						var res = ed.GetKeywords(new PromptKeywordOptions(Telrarex.Properties.Resources.ChooseArrowheadType
						                                                  , "None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow"));
						
						if (res.Status == PromptStatus.OK) {
							switch (res.StringResult) {
								case "None":
									posLead.ArrowHeadType = ArrowHeadType.None;
									break;
								case "HalfArrow":
									posLead.ArrowHeadType = ArrowHeadType.HalfArrow;
									break;
								case "Dot":
									posLead.ArrowHeadType = ArrowHeadType.Dot;
									break;
								case "Cut":
									posLead.ArrowHeadType = ArrowHeadType.Cut;
									break;
								case "Corner":
									posLead.ArrowHeadType = ArrowHeadType.Corner;
									break;
								case "Arrow":
									posLead.ArrowHeadType = ArrowHeadType.ViewType1;
									break;
								case "OpenArrow":
									posLead.ArrowHeadType = ArrowHeadType.ViewType2;
									break;
								case "ClosedArrow":
									posLead.ArrowHeadType = ArrowHeadType.ViewType3;
									break;
							}
						}
						posLead.SaveXProp();
					}
					tr.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
		
		
		/// <summary>
		/// Grips with Ids are moved through MoveGripPointsAt. The others (direction, remove, arrow
		/// type, alignment) act through their own OnHotGrip.
		/// </summary>
		public override void GetGripPoints(GripDataCollection grips
		                                   , double curViewUnitSize
		                                   , int gripSize
		                                   , Vector3d curViewDir
		                                   , GetGripPointsFlags bitFlags)
		{			
			Plane plane = BaseEntity.GetPlane();
			
			// размер грип-поинтов, считая, что путь примерно равен им
			double gripPoint2SlopeMargin = gripSize * curViewUnitSize * 3;
			
			Vector3d normal = plane.Normal;
			
			// базовая точка выноски
			grips.Add(new TelrarexGripData {
			               	Id = BasePointGripId
			               	, GripPoint = ContentsPosition
			          });
			
			// The end point of the text block. It serves as the direction grip and as the
			// reference for the add and alignment grips.
			var textDir = GetTextBlockHelper().GetEndPoint();
			
			// направление текста
			grips.Add(new LeaderTextDirectionGripData {
					               	GripPoint = textDir
					               	, SkipWhenShared = true
					          });
								  
			//LINE				
			if (BaseEntity.LeaderLineCount > 0) {
				var lineIndexes = GetLeaderLineIndexes();
				
				foreach (int i in lineIndexes) {
					// конец-стрелка
					Point3d headPoint = BaseEntity.GetFirstVertex(i);
					
					// A line whose first vertex lies on ContentsPosition gets no grips, so it
					// cannot be dragged or removed this way.
					if (!headPoint.IsEqualTo(ContentsPosition)) {
						grips.Add(new TelrarexGripData {
						          		Id = FirstLineBeginGripId + i
						          		, GripPoint = headPoint
						          	});
						
						// Perpendicular to the line at the head point: the minus grip goes on one
						// side and the arrowhead-type grip on the other.
						Vector3d notchV = gripPoint2SlopeMargin * (headPoint - ContentsPosition).GetNormal().RotateBy(Math.PI / 2, normal);
						grips.Add(new LeaderRemoveLineGripData {
						          		LeaderLineIndex = i
						          		, GripPoint = headPoint + notchV
						          		, SkipWhenShared = true
						          		, DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus
						          	});
						
						// All lines share one arrowhead type, so only the first returned line
						// index gets the type grip.
						if (i == lineIndexes[0]) {
							grips.Add(new LeaderArrowHeadTypeGripData {
							          		SkipWhenShared = true
							          		, GripPoint = headPoint - notchV
							          	});
						}
					}
				}
			}
			
			// SegPlus на конце покатушки (для добавления нового сегмента)			
			double notchV2 = gripPoint2SlopeMargin;
			// Puts the add-line grip just past ContentsPosition, on the side away from the text
			// end.
			Vector3d addV = notchV2 * (ContentsPosition - textDir).GetNormal();			
			grips.Add(new TelrarexAddRemoveGripData { 
			          		Id = AddLineSegmentGripId
			          		, GripPoint = ContentsPosition + addV
			          	});
			          	
			// The alignment grip sits beside the text end, offset perpendicular by the text height
			// plus the vertical offset. The offset is flipped when the cosine is negative,
			// matching the check in GetTextBoundingBox.
			double textEvaluatedHeight = ScaledVerticalOffset + BaseEntity.TextHeight;			
			Vector3d align = textEvaluatedHeight * (textDir - ContentsPosition).GetNormal().RotateBy(Math.PI / 2, normal);
						
			if (Math.Cos(ContentsRotation) < 0) { // выравнивание по правому краю
				align *= -1;
			}
			
			grips.Add(new LeaderTextAlignGripData {
					               	SkipWhenShared = true
					               	, GripPoint = textDir + align
					          });
		}

		/// <summary>
		/// Uses the first leader line's vertex. If ContentsPosition lies to the right of it in
		/// plane X, the rotation becomes 0; if to the left, it becomes π. When the X difference is
		/// exactly 0, the rotation is kept.
		/// </summary>
		internal void AdjustContentsRotation ()
		{
			// адаптация направления текста в случае, если длина попадает в классификацию неопределенности наклона
			Plane plane = BaseEntity.GetPlane();			
			
			int lineIndex = this.GetFirstLeaderLineIndex();
			Point3d vertex = BaseEntity.GetFirstVertex(lineIndex);
			
			Vector2d lineV = (ContentsPosition - vertex).Convert2d(plane);
			
			if (lineV.X > 0) {
				ContentsRotation = 0;
			}
			if (lineV.X < 0) {
				ContentsRotation = Math.PI;
			}
		}
		
		public override void MoveGripPointsAt(GripDataCollection grips
		                                      , Vector3d offset
		                                      , MoveGripPointsFlags bitFlags)
		{
			
			// Each grip is cast to TelrarexGripData in order to read its Id.
			foreach (TelrarexGripData grip in grips) {
				int gripType = grip.Id;
				
				switch (gripType) {
					case BasePointGripId:
						// The rotation is re-derived only when there is exactly one leader line,
						// since with more lines the first line alone does not decide the side.
						ContentsPosition += offset;						
						if (GetLeaderLineIndexes().Count == 1) {
							AdjustContentsRotation();
						}
						break;

					case AddLineSegmentGripId:
						// A zero drag adds nothing. AddLeaderLine returns the new index, and the
						// snap association is updated only when the leader already has an
						// ObjectId.
						if (!offset.IsZeroLength()) {
							var leader = BaseEntity;
							int num = leader.AddLeaderLine(grip.GripPoint + offset);
							var leaderId = leader.ObjectId;								
							if (!leaderId.IsNull) {
								SnapManager.UpdateAssociation(leader, num, SnapManager.PointRef);
							}
						}
						break;
					default: // сегменты линии выноски
						// The line index is recovered as Id minus 5001 and checked against the
						// current index list, so an Id without a matching line changes nothing.
						if (grip.Id >= FirstLineBeginGripId) {
							var indexes = GetLeaderLineIndexes();
							int lineIndex = grip.Id - FirstLineBeginGripId;
							
							if (lineIndex >= 0 && indexes.Contains(lineIndex)) {								
								if (!offset.IsZeroLength()) {
									BaseEntity.SetFirstVertex(lineIndex, BaseEntity.GetFirstVertex(lineIndex) + offset);
								}
								if (indexes.Count == 1) {
									AdjustContentsRotation();
								}
							}
						}
						break;
				}
			}
			// Saves the extended properties once, after all grips have been applied.
			SaveXProp();
		}
		
		#endregion
	}
}
