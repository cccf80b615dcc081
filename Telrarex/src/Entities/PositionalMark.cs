/*
 * Implements a label mark that shows one text line inside a circle, square or rhombus outline,
 * with leader lines and arrowheads handled by the wrapped BaseEntity. Grip handling and drawing
 * share one geometry. Both work out the leader tail point on the outline from MarkForm,
 * ScaledMarkSize and the plane's X axis. Both tie each leader line to the Id or selection marker
 * 5001 plus its leader line index. WorldDraw and Explode both build the outline through
 * ExplodeBorder and the label through ExplodeText. The nested grip classes open the entity in
 * their own transaction, wrap it again, and place each change between LoadXProp and SaveXProp.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.GripPoints;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.UI;
using System;
using System.Collections.Generic;

namespace Telrarex.Entities
{
    /// <summary> The entity represents label
    /// which contains a single text line and node symbol.
    /// </summary>
    public class PositionalMark : TextualMark, IPositionalMark
    {
        #region Constants

        /// <summary>
        /// Ratio of the rhombus's vertical half-diagonal to its horizontal one in ExplodeBorder.
        /// With ScaledMarkSize 10, the side vertices sit 5 from the center and the top and bottom
        /// vertices about 8.66 from it.
        /// </summary>
        private const double RHOMBUS_COEFFICIENT = 1.732050807568877293527;

        #endregion

        #region Data members

        /// <summary>
        /// Backing field for MarkForm; it holds the enum's default value until it is set or loaded.
        /// </summary>
        private PositionalMarkForm m_positionalMarkForm;
        /// <summary>
        /// Shared by every instance: one more than the last node name that parsed as an integer. A
        /// name of "7" sets it to 8; a non-numeric name leaves it unchanged.
        /// </summary>
        public static Int32 PositionalMarkName = 1;

        public PositionalMark(Entity acadEnt) : base(acadEnt) {}

        public PositionalMark(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        /// <summary>
        /// Backing field for ArrowHeadType; the setter writes it only through
        /// ArrowHelper.SetArrowHeadTypeImpl, which receives it by reference together with
        /// BaseEntity.
        /// </summary>
        private ArrowHeadType m_arrowType = ArrowHeadType.ViewType1;

        #endregion
        #region Properties

        public override string EntityName => Resources.PositionalMark;

        [XProperty(1070, PositionalMarkForm.Circle)]
        public PositionalMarkForm MarkForm
        {
            get
            {
                OnProperty();
                return m_positionalMarkForm;
            }
            set
            {
                OnProperty();
                m_positionalMarkForm = value;
            }
        }

        /// <summary>
        /// Reads the plain text of the MText held by BaseEntity. The setter escapes the value
        /// before storing it as contents, then assigns the MText back so that the entity receives
        /// the change.
        /// </summary>
        public string NodeName
        {
            get
            {
                OnProperty();
                using (var mText = BaseEntity.MText)
                    return mText.Text;
            }
            set
            {
                OnProperty();
                using (var mText = BaseEntity.MText)
                {
                    mText.Contents = TextHelper.EscapeString(value);
                    BaseEntity.MText = mText;
                    try
                    {
                        // Numeric names advance the shared counter; a name such as "A1" throws in
                        // Convert.ToInt32 and is ignored here, so the text still changes.
                        PositionalMarkName = Convert.ToInt32(value) + 1;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        [XProperty(1071, ArrowHeadType.ViewType1)]
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                OnProperty();
                return m_arrowType;
            }
            set
            {
                OnProperty();
                ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref m_arrowType, value);
            }
        }

        /// <summary>
        /// The stored entity arrow size is kept divided by the current type's scale factor. With
        /// factor 2, setting 5 stores 2.5, and reading returns 2.5 × 2 = 5 again.
        /// </summary>
        public double ArrowHeadSize
        {
            get => BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(ArrowHeadType);
            set
            {
                // Zero is rejected as well as negative sizes.
                if (value <= 0)
                    throw new Exception(ErrorStatus.NegativeValueNotAllowed);
                BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(ArrowHeadType);
            }
        }

        /// <summary>
        /// Drawing size of the arrowheads: with ArrowHeadSize 2 and _overallScale 1 this gives 10.
        /// </summary>
        private double ScaledArrowHeadSize => ArrowHeadSize * _overallScale * 5;

        #endregion
        #region Methods

        public override Guid GetClassID() => new Guid(Common.List_of_Guids.PositionalMarkGuid);

        /// <summary>
        /// Adds a move grip at the center and an add-leader grip on the outline. For each leader
        /// line it then adds a vertex grip and a remove grip, plus an arrowhead-type grip on the
        /// first leader line only. The Ids chosen here are the ones MoveGripPointsAt switches on.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            // Id 0 is the center grip; MoveGripPointsAt shifts MarkPosition by the drag offset.
            var cgrip = new TelrarexGripData { GripPoint = MarkPosition, Id = 0 };
            grips.Add(cgrip);
            Point3d agripPoint = new Point3d();
            Plane plane = BaseEntity.GetPlane();
            Plane bb = plane;
            // Unit vector along the plane's X axis; every outline point below is this vector
            // rotated about the plane normal and scaled by half the mark size.
            Vector3d uu = new Vector3d(bb, Vector2d.XAxis.GetNormal()).GetNormal();

            // With the center at the origin and ScaledMarkSize 10, the point is about (-3.54,
            // -3.54) on the circle, the lower-left corner (-5, -5) on the square, and the left
            // vertex (-5, 0) on the rhombus. Any other form leaves it at the origin.
            switch (MarkForm.ToString())
            {
                case "Circle":
                    agripPoint = MarkPosition + ScaledMarkSize / 2 * uu.RotateBy(-3 * Math.PI / 4, plane.Normal);
                    break;
                case "Square":
                    agripPoint = MarkPosition + ScaledMarkSize / 2 * uu.RotateBy(-Math.PI / 2, plane.Normal) +
                                 ScaledMarkSize / 2 * uu.RotateBy(-Math.PI, plane.Normal);
                    break;
                case "Rhombus":
                    agripPoint = MarkPosition + ScaledMarkSize / 2 * uu.RotateBy(-Math.PI, plane.Normal);
                    break;
            }

            // Id 100: dragging it adds a new leader line in MoveGripPointsAt.
            grips.Add(new TelrarexAddRemoveGripData {
                Id = 100,
                GripPoint = agripPoint
            });

            // Distance, in view units scaled by grip size, by which the remove and arrowhead grips
            // sit beside a leader's first vertex.
            var halfGripSize = 3*gripSize*curViewUnitSize;
            if (BaseEntity.LeaderLineCount > 0)
            {
                var leaderLineIndexes = GetLeaderLineIndexes();
                foreach (var leaderIndex in leaderLineIndexes)
                {
                    var firstVertex = BaseEntity.GetFirstVertex(leaderIndex);
                    // Leader lines whose first vertex lies exactly on the circle-form outline
                    // point get no grips; this point is computed the same way for every form.
                    if (!firstVertex.IsEqualTo(MarkPosition +
                                               ScaledMarkSize/2*
                                               uu.RotateBy(-3*Math.PI/4,
                                                           plane.Normal)))
                    {
                        // Id 5001 plus the leader line index lets MoveGripPointsAt recover which
                        // line to edit.
                        grips.Add(new TelrarexGripData {Id = 5001 + leaderIndex, GripPoint = firstVertex});

                        double haflGripSizeFc = halfGripSize;
                        Vector3d vectorBetween = firstVertex - (MarkPosition +
                                                                ScaledMarkSize/2*
                                                                uu.RotateBy(-3*Math.PI/4,
                                                                            plane.Normal));
                        vectorBetween = vectorBetween.GetNormal();
                        // Perpendicular to the line from the outline point to the vertex. The
                        // remove grip sits on one side and the arrowhead grip on the other, so
                        // they do not overlap the vertex grip.
                        var extoffset = haflGripSizeFc*vectorBetween.RotateBy(Math.PI/2, plane.Normal);

                        grips.Add(new LeaderRemoveLineGripData {
                            LeaderLineIndex = leaderIndex,
                            GripPoint = firstVertex + extoffset,
                            SkipWhenShared = true,
                            DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus
                        });
                        // One arrowhead grip is enough because ArrowHeadType is a single value for
                        // the whole mark.
                        if (leaderIndex == leaderLineIndexes[0])
                            grips.Add(new LeaderArrowHeadTypeGripData
                        {
                            SkipWhenShared = true,
                            GripPoint = firstVertex - extoffset
                        });
                    }
                }
            }
        }

        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // Every grip passed in is cast to TelrarexGripData, so all grips this entity returns
            // derive from it.
            foreach (TelrarexGripData grip in grips)
            {
                switch (grip.Id)
                {
                    case 0:
                        MarkPosition = MarkPosition + offset;
                        break;
                    case 100:
                        // A zero offset means the grip was picked without being dragged, so no
                        // leader line is added.
                        if (!offset.IsZeroLength())
                        {
                            var mLeader = BaseEntity;
                            var leaderLineIndex = mLeader.AddLeaderLine(grip.GripPoint + offset);
                            var leaderId = mLeader.ObjectId;
                            // Association is updated only for an entity that already has an
                            // ObjectId in a database.
                            if (!leaderId.IsNull)
                            {
                                SnapManager.UpdateAssociation(mLeader, leaderLineIndex, SnapManager.PointRef);
                            }
                        }
                        break;
                    default:
                        var leaderLineIndexes = GetLeaderLineIndexes();
                        // Grip Id 5003 maps to leader line index 2; the index is used only if that
                        // line still exists and the drag moved it.
                        var leaderIndex = grip.Id - 5001;
                        if (leaderIndex >= 0 && leaderLineIndexes.Contains(leaderIndex) && !offset.IsZeroLength())
                        {
                            BaseEntity.SetFirstVertex(leaderIndex, BaseEntity.GetFirstVertex(leaderIndex) + offset);
                        }
                        break;
            }
            }
        }

        /// <summary>
        /// Flattens the line indexes of every leader cluster into one list, in the order BaseEntity
        /// returns them. The list is empty when there are no leaders.
        /// </summary>
        internal List<int> GetLeaderLineIndexes()
        {
            var leaderLineIndexes = new List<int>();
            var leaderIndexes = BaseEntity.GetLeaderIndexes();
            foreach (var leaderIndex in leaderIndexes)
            {
                var leaderLines = BaseEntity.GetLeaderLineIndexes((int)leaderIndex);
                foreach (var leaderLine in leaderLines)
                    leaderLineIndexes.Add((int)leaderLine);
            }
            return leaderLineIndexes;
        }

        /// <summary>
        /// Draws the leader lines with arrowheads, then an optional background mask, then the
        /// outline, then the text when the content is MText. It always returns true.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            // Marker 15001 covers the outline and text; each leader line switches to 5001 plus its
            // index below.
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(15001));
            if (wd.IsDragging)
            {
                var normalizationScaleFactor = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).Length;
                // While dragging, MarkSize is multiplied by the length of the plane's X axis
                // vector.
                MarkSize *= normalizationScaleFactor;
            }

            var bxDir = BaseEntity.GetPlane();
            var uDir = (new Vector3d(bxDir, Vector2d.XAxis.GetNormal())).GetNormal();
            if (BaseEntity.LeaderLineCount > 0)
            {
                var arrowHelper = new ArrowHelper
                {
                    Owner = BaseEntity,
                    ArrowType = ArrowHeadType,
                    Plane = BaseEntity.GetPlane(),
                    ArrowSize = ScaledArrowHeadSize,
                    HideWhenClipped = true
                };
                // Tail points match the add-leader grip positions from GetGripPoints, so every
                // leader starts at the same outline point.
                var leaderLineIndexes = GetLeaderLineIndexes();
                foreach (var index in leaderLineIndexes)
                {
                    var firstVertex = BaseEntity.GetFirstVertex(index);
                    wd.SubEntityTraits.SetSelectionMarker(new IntPtr(5001 + index));
                    arrowHelper.HeadPoint = firstVertex;
                    switch (MarkForm.ToString())
                    {
                        case "Circle":
                            arrowHelper.TailPoint = MarkPosition + ScaledMarkSize / 2 * uDir.RotateBy(-3 * Math.PI / 4, bxDir.Normal);
                            break;
                        case "Square":
                            arrowHelper.TailPoint = MarkPosition + ScaledMarkSize / 2 * uDir.RotateBy(-Math.PI / 2, bxDir.Normal) +
                                                     ScaledMarkSize / 2 * uDir.RotateBy(-Math.PI, bxDir.Normal);
                            break;
                        case "Rhombus":
                            arrowHelper.TailPoint = MarkPosition + ScaledMarkSize / 2 * uDir.RotateBy(-Math.PI, bxDir.Normal);
                            break;
                    }

                    arrowHelper.CommonDraw(wd);
                }
            }

            using (var borderObjects = new DBObjectCollection())
            {
                Point3dCollection borderVertices = null;
                // Polygon vertices are needed only when a non-circular mask will be filled; a null
                // collection tells ExplodeBorder not to collect any.
                if (MaskBackground && !wd.IsDragging && MarkForm != PositionalMarkForm.Circle)
                    borderVertices = new Point3dCollection();
                ExplodeBorder(borderObjects, ref borderVertices);
                // The mask is skipped while dragging and when graphics are being saved for a
                // proxy.
                if (MaskBackground && !wd.IsDragging && wd.RegenType != RegenType.SaveWorldDrawForProxy)
                {
                    // Fill type and color are saved and restored afterwards so that the outline
                    // and text drawn next do not inherit the fill.
                    var oldfill = wd.SubEntityTraits.FillType;
                    var oldcolor = wd.SubEntityTraits.TrueColor;
                    wd.SubEntityTraits.FillType = FillType.FillAlways;
                    wd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(wd);
                    if (MarkForm == PositionalMarkForm.Circle)
                    {
                        // A circle mask uses the same center and radius as the Circle built in
                        // ExplodeBorder.
                        wd.Geometry.Circle(MarkPosition, ScaledMarkSize / 2, BaseEntity.Normal);
                    }
                    else
                    {
                        wd.Geometry.Polygon(borderVertices);
                    }
                    wd.SubEntityTraits.FillType = oldfill;
                    wd.SubEntityTraits.TrueColor = oldcolor;
                }
                // Border entities are temporary and never added to a database, so each is disposed
                // right after it is drawn.
                foreach (Entity entity in borderObjects)
                {
                    entity.WorldDraw(wd);
                    entity.Dispose();
                }

                if (BaseEntity.ContentType == ContentType.MTextContent)
                {
                    // The collection is cleared before the text is added, so the disposed border
                    // entities are not drawn again.
                    borderObjects.Clear();
                    ExplodeText(borderObjects);
                    foreach (Entity entity in borderObjects)
                    {
                        entity.WorldDraw(wd);
                        entity.Dispose();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes null vertices so that no polygon is collected. The created outline and text
        /// entities go to the caller's collection and are not disposed here.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Point3dCollection borderVertices = null;
            ExplodeBorder(entitySet, ref borderVertices);
            ExplodeText(entitySet);
        }

        /// <summary>
        /// Builds a centered single-line DBText for NodeName in the entity's plane. When the name
        /// is null or empty, nothing is added.
        /// </summary>
        private void ExplodeText(DBObjectCollection entitySet)
        {
            var height = ScaledTextHeight;
            // The baseline is shifted down half a text height along the plane's Y axis, so the
            // text sits roughly centered on MarkPosition. With height 2.5, the baseline lies 1.25
            // below it.
            var heightFactor = -ScaledTextHeight/2;
            var normal = BaseEntity.GetPlane();
            var cs = normal.GetCoordinateSystem();
            var heightShift = cs.Yaxis * heightFactor;
            if (!string.IsNullOrEmpty(NodeName))
            {
                double textstyleWidthFactor = 1;
                double textstyleObliqueAngle = 0;
                // Width factor and oblique angle are read from the text style record. If the id
                // does not resolve to a TextStyleTableRecord, they stay 1 and 0.
                using (var tr = new OpenCloseTransaction())
                {
                    try
                    {
                        if (tr.GetObject(TextStyle, OpenMode.ForRead)
                            is TextStyleTableRecord tstr)
                        {
                            textstyleWidthFactor = tstr.XScale;
                            textstyleObliqueAngle = tstr.ObliquingAngle;
                        }
                    }
                    finally
                    {
                        tr.Commit();
                    }
                }
                var explodedText = new DBText();
                explodedText.SetDatabaseDefaults();
                var textDirection = cs.Xaxis;
                var localPlane = new Plane(cs.Origin, normal.Normal);
                // Text rotation is the angle of the plane's X axis measured on a plane with the
                // same normal through the plane origin.
                var textAngle = textDirection.AngleOnPlane(localPlane);
                explodedText.TextString = NodeName;
                explodedText.Height = height;
                explodedText.TextStyleId = TextStyle;
                explodedText.WidthFactor = textstyleWidthFactor;
                explodedText.Oblique = textstyleObliqueAngle;

                explodedText.Normal = normal.Normal;
                explodedText.Rotation = textAngle;
                explodedText.Position = MarkPosition + heightShift;
                explodedText.SetPropertiesFrom(BaseEntity);
                // Center/base alignment uses AlignmentPoint, so it is set to the same point as
                // Position.
                explodedText.HorizontalMode = TextHorizontalMode.TextCenter;
                explodedText.VerticalMode = TextVerticalMode.TextBase;
                explodedText.AlignmentPoint = MarkPosition + heightShift;
                // Recomputes Position from AlignmentPoint for the chosen alignment, using the
                // working database.
                explodedText.AdjustAlignment(HostApplicationServices.WorkingDatabase);
                entitySet.Add(explodedText);
            }
        }

        /// <summary>
        /// Remove grip placed beside a leader's first vertex; it holds the index of the leader line
        /// it deletes.
        /// </summary>
        private class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
        {
            public int LeaderLineIndex { get; set; }

            /// <summary>
            /// Opens the entity for write and reloads its extended properties so that the wrapper
            /// reflects the stored state. It deletes the line, saves, and asks for grips to be
            /// rebuilt because indexes and positions have changed.
            /// </summary>
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                TransactionManager tm = doc.Database.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity) acadEnt);
                    if (ent is PositionalMark positionalMark)
                    {
                        positionalMark.LoadXProp();
                        positionalMark.BaseEntity.RemoveLeaderLine(LeaderLineIndex);
                        positionalMark.SaveXProp();
                    }
                    tr.Commit();
                }
                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Triangle grip that lets the user pick an arrowhead type for the mark from a keyword
        /// prompt.
        /// </summary>
        private class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                TransactionManager tm = doc.Database.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    var acadEnt = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity) acadEnt);
                    if (ent is PositionalMark positionalMark)
                    {
                        positionalMark.LoadXProp();

                        // Keyword order sets the order of choices in the prompt. The keywords
                        // Arrow, OpenArrow and ClosedArrow map to ViewType1, ViewType2 and
                        // ViewType3.
                        var pko = new PromptKeywordOptions(Resources.ChooseArrowheadType,
                            "None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow");
                        var result = ed.GetKeywords(pko);
                        // If the prompt is cancelled, the arrowhead type stays as it was.
                        if (result.Status == PromptStatus.OK)
                            switch (result.StringResult)
                            {
                                case "None":
                                    positionalMark.ArrowHeadType = ArrowHeadType.None;
                                    break;
                                case "HalfArrow":
                                    positionalMark.ArrowHeadType = ArrowHeadType.HalfArrow;
                                    break;
                                case "Dot":
                                    positionalMark.ArrowHeadType = ArrowHeadType.Dot;
                                    break;
                                case "Cut":
                                    positionalMark.ArrowHeadType = ArrowHeadType.Cut;
                                    break;
                                case "Corner":
                                    positionalMark.ArrowHeadType = ArrowHeadType.Corner;
                                    break;
                                case "Arrow":
                                    positionalMark.ArrowHeadType = ArrowHeadType.ViewType1;
                                    break;
                                case "OpenArrow":
                                    positionalMark.ArrowHeadType = ArrowHeadType.ViewType2;
                                    break;
                                case "ClosedArrow":
                                    positionalMark.ArrowHeadType = ArrowHeadType.ViewType3;
                                    break;
                            }
                        // Runs whether or not a keyword was chosen, so extended properties are
                        // written back even after a cancel.
                        positionalMark.SaveXProp();
                    }
                    tr.Commit();
                }
                return GripData.ReturnValue.GetNewGripPoints;
            }
        }
        /// <summary>
        /// Adds line or circle entities for the outline to entitySet. When vertices is not null, it
        /// also appends the polygon corners in perimeter order for the mask.
        /// </summary>
        private void ExplodeBorder(DBObjectCollection entitySet, ref Point3dCollection vertices)
        {
            switch (MarkForm)
            {
                case PositionalMarkForm.Circle:
                    var circle = new Circle(MarkPosition, BaseEntity.Normal, ScaledMarkSize / 2);
                    circle.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(circle);
                    break;
                case PositionalMarkForm.Square:
                    var y_dir = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis;
                    var x_dir = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis;
                    // point1 is top-left, point2 top-right, point3 bottom-left and point4
                    // bottom-right, each half ScaledMarkSize from the center along both axes.
                    var point1 = MarkPosition + y_dir * ScaledMarkSize / 2 -
                                 x_dir * ScaledMarkSize / 2;
                    var point2 = MarkPosition + y_dir * ScaledMarkSize / 2 +
                                 x_dir * ScaledMarkSize / 2;
                    var point3 = MarkPosition - y_dir * ScaledMarkSize / 2 -
                                 x_dir * ScaledMarkSize / 2;
                    var point4 = MarkPosition - y_dir * ScaledMarkSize / 2 +
                                 x_dir * ScaledMarkSize / 2;
                    var line = new Line(point1, point2);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point2, point4);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point4, point3);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point3, point1);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    // Order 1, 2, 4, 3 follows the perimeter; the creation order 1, 2, 3, 4 would
                    // give a self-crossing mask polygon.
                    if (vertices != null)
                    {
                        vertices.Add(point1);
                        vertices.Add(point2);
                        vertices.Add(point4);
                        vertices.Add(point3);
                    }
                    break;
                case PositionalMarkForm.Rhombus:
                    y_dir = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis;
                    x_dir = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis;
                    // Vertices run top, right, bottom, left, so they can be added to the polygon
                    // in that order.
                    point1 = MarkPosition + y_dir * ScaledMarkSize * RHOMBUS_COEFFICIENT / 2;
                    point2 = MarkPosition + x_dir * ScaledMarkSize / 2;
                    point3 = MarkPosition - y_dir * ScaledMarkSize * RHOMBUS_COEFFICIENT / 2;
                    point4 = MarkPosition - x_dir * ScaledMarkSize / 2;
                    line = new Line(point1, point2);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point2, point3);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point3, point4);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    line = new Line(point4, point1);
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);

                    if (vertices != null)
                    {
                        vertices.Add(point1);
                        vertices.Add(point2);
                        vertices.Add(point3);
                        vertices.Add(point4);
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Updates static fields.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        internal override void UpdateStaticData()
        {
            // Rebuilds the shared counter from this mark's name, following the same rule and
            // ignoring non-numeric names as the NodeName setter does.
            try
            {
                PositionalMarkName = Convert.ToInt32(NodeName) + 1;
            }
            catch (System.Exception)
            {

            }
        }
    }
}
