/*
 * Draws and edits a leader annotation in AutoCAD. Several leader lines run from their first
 * vertices, along one shared leader direction, to a common "crest" line that passes through the
 * text position at the crest angle. RegenGeoCache does this geometry once and caches it. It
 * records each leader's point on the crest and the leaders that reach the lowest and highest
 * positions along the crest. WorldDraw, Explode, snapping and grip handling all read that cache.
 * The grip classes wrap a load, change and save of extended properties in a transaction, and
 * SaveXProp rebuilds the cache so the text can be snapped onto the crest.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.Styles;
using Telrarex.UI;

using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;


namespace Telrarex.Entities
{

    /// <summary>
    /// Crest geometry is derived from three stored angles and the MLeader's leader vertices; the
    /// text position itself may be rewritten whenever the cache is rebuilt on save.
    /// </summary>
    public class CrestedLeader : TextualLeader, ICrestedLeader
    {
        /// <summary>
        /// Per-regeneration snapshot of the derived geometry, so drawing, grips and snaps do not
        /// each redo the intersections.
        /// </summary>
        private class GeoCache
        {
            /// <summary>
            /// Maps a leader line index to two points: [0] is the leader's first vertex and [1] is
            /// where that leader meets the crest line.
            /// </summary>
            public Dictionary<int, Point3d[]> leaders;
            /// <summary>
            /// Keys of the leaders whose crest points have the smallest and largest parameter along
            /// the crest, measured from the text position in the crest direction; both stay 0 when
            /// there are no leaders.
            /// </summary>
            public int iIndexOfMin;
            public int iIndexOfMax;
            public Point3d ptContents;
            public Vector3d vNormal;
            /// <summary>
            /// Set when some crest point lies ahead of the text position, so that ptContents was
            /// moved onto that point and SaveXProp must write it back.
            /// </summary>
            public bool bNeedFix;
        }

        /// <summary>
        /// Grip identifiers matched in MoveGripPointsAt; a leader's first-vertex grip is
        /// GripTailPointBase plus its leader index, and the default branch recovers the index by
        /// subtracting it back.
        /// </summary>
        private const int GripContentsPos = 0;
        private const int GripTailPosZero = 1;
        private const int GripEndPointZero = 2;
        private const int GripAddLeaderIndex = 100;
        private const int GripTailPointBase = 5001;

        /// <summary>
        /// Selection markers set in WorldDraw; each leader uses MarkerHeadPoints plus its leader
        /// index, so a pick can identify the leader line.
        /// </summary>
        private const int MarkerMainText = 15001;
        private const int MarkerHeadPoints = 5001;
        private const int MarkerCustomLine = 15002;

        /// <summary>
        /// Compared through its sine in MoveGripPointsAt, so a drag that would make the crest and
        /// leader directions nearly parallel, in either orientation, is ignored.
        /// </summary>
        private const double MinLeaderAngle = 0.08552113334772216;

        /// <summary>
        /// Reported as CurrentVersion; entities stored with version 0 get their arrowhead values
        /// remapped in ConvertOldVersion.
        /// </summary>
        private const int ArrowTypesVersion = 768;

        /// <summary>
        /// Built lazily by RegenGeoCache and reused afterwards; the property setters here do not
        /// clear it, only the forced rebuild in SaveXProp refreshes it.
        /// </summary>
        private GeoCache _cache;
        private double _crestDirection;
        /// <summary>
        /// The initial value matches the XProperty default declared on LeadersDirection.
        /// </summary>
        private double _leadersDirection = Math.PI / 4;
        private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;

        #region Add\Remove leader line
        

        /// <summary>
        /// Grip drawn with a minus sign beside each leader; clicking it removes that leader line
        /// from the MLeader.
        /// </summary>
        private class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
        {
            public int LeaderLineIndex { get; set; }

            /// <summary>
            /// Each grip handler here follows the same order: open the entity for write, load the
            /// extended properties into the wrapper, change it, save them, commit. Returning
            /// GetNewGripPoints makes AutoCAD rebuild the grips from the changed entity. When the
            /// entity is not a CrestedLeader, nothing is changed but the transaction still commits.
            /// </summary>
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;

                TransactionManager tm = document.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tr.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)obj);
                    if (wrapper != null && (wrapper) is CrestedLeader)
                    {
                        CrestedLeader cLeader = (CrestedLeader)wrapper;
                        cLeader.LoadXProp();

                        if (LeaderLineIndex == 0)
                        {
                            cLeader.BaseEntity.RemoveLeaderLine(cLeader.SwapZeroLeaderPoint(LeaderLineIndex));
                        }
                        else
                        {
                            cLeader.BaseEntity.RemoveLeaderLine(LeaderLineIndex);
                        }

                        cLeader.SaveXProp();
                    }

                    tr.Commit();
                }
                return (GripData.ReturnValue.GetNewGripPoints);
            }
        }

        private class LeaderTextDirectionGripData : TelrarexDirectedGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;

                TransactionManager tm = document.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tr.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)obj);
                    if (wrapper != null && (wrapper) is CrestedLeader)
                    {
                        CrestedLeader cLeader = (CrestedLeader)wrapper;
                        cLeader.LoadXProp();

                        // Mirrors the text direction across the plane's Y axis, e.g. 0 becomes π
                        // and π/6 becomes 5π/6, which flips the text to run the other way along
                        // the crest.
                        cLeader.ContentsRotation = Math.PI - cLeader.ContentsRotation;
                        cLeader.SaveXProp();
                    }

                    tr.Commit();
                }
                return (GripData.ReturnValue.GetNewGripPoints);
            }

        }

        private class LeaderTextMirrorMoveGripData : TelrarexMirrorMoveGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;

                TransactionManager tm = document.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tr.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)obj);
                    if (wrapper != null && (wrapper) is CrestedLeader)
                    {
                        CrestedLeader cLeader = (CrestedLeader)wrapper;
                        cLeader.LoadXProp();

                        // The mirror move is only done while the cache holds at least one leader,
                        // since SetNewContentsPosition indexes the min and max leaders.
                        if (cLeader.GetVertexCount() != 0)
                        {
                            // The mirrored point goes through MoveContentsSmart so the crest
                            // direction and text rotation flip when the text lands on the other
                            // side of the leaders.
                            cLeader.MoveContentsSmart(cLeader.SetNewContentsPosition());
                        }

                        cLeader.SaveXProp();
                    }

                    tr.Commit();
                }
                return (GripData.ReturnValue.GetNewGripPoints);
            }

        }

        private class LeaderTextAlignGripData : TelrarexTextAlignGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;
                Editor editor = document.Editor;

                TransactionManager tm = document.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tr.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)obj);
                    if (wrapper != null && (wrapper) is CrestedLeader)
                    {
                        CrestedLeader cLeader = (CrestedLeader)wrapper;
                        cLeader.LoadXProp();

                        // The keyword list must match the case labels below; if the prompt is
                        // cancelled, no case runs and the alignment is left as it was, yet the
                        // properties are still saved.
                        PromptKeywordOptions opt = new PromptKeywordOptions(Resources.ChooseTextAlignment, "Left Center Right");

                        PromptResult res = editor.GetKeywords(opt);

                        if (res.Status == PromptStatus.Keyword)
                        {
                            switch (res.StringResult)
                            {
                                case "Left":
                                    cLeader.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
                                    break;
                                case "Center":
                                    cLeader.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
                                    break;
                                case "Right":
                                    cLeader.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
                                    break;
                            }
                        }
                        cLeader.SaveXProp();
                    }

                    tr.Commit();
                }
                return (GripData.ReturnValue.GetNewGripPoints);
            }

        }

        private class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;
                Editor editor = document.Editor;

                TransactionManager tm = document.Database.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tr.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)obj);
                    if (wrapper != null && (wrapper) is CrestedLeader)
                    {
                        CrestedLeader cLeader = (CrestedLeader)wrapper;
                        cLeader.LoadXProp();

                        // The keywords "Arrow", "OpenArrow" and "ClosedArrow" map to the ViewType1
                        // to ViewType3 values, not to the enum members with the same names.
                        PromptKeywordOptions opt = new PromptKeywordOptions(Resources.ChooseArrowheadType, 
                            "None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow");

                        PromptResult res = editor.GetKeywords(opt);

                        if (res.Status == PromptStatus.Keyword)
                        {
                            switch (res.StringResult)
                            {
                                case "None":
                                    cLeader.ArrowHeadType = ArrowHeadType.None;
                                    break;
                                case "HalfArrow":
                                    cLeader.ArrowHeadType = ArrowHeadType.HalfArrow;
                                    break;
                                case "Dot":
                                    cLeader.ArrowHeadType = ArrowHeadType.Dot;
                                    break;
                                case "Cut":
                                    cLeader.ArrowHeadType = ArrowHeadType.Cut;
                                    break;
                                case "Corner":
                                    cLeader.ArrowHeadType = ArrowHeadType.Corner;
                                    break;
                                case "Arrow":
                                    cLeader.ArrowHeadType = ArrowHeadType.ViewType1;
                                    break;
                                case "OpenArrow":
                                    cLeader.ArrowHeadType = ArrowHeadType.ViewType2;
                                    break;
                                case "ClosedArrow":
                                    cLeader.ArrowHeadType = ArrowHeadType.ViewType3;
                                    break;
                            }
                        }
                        cLeader.SaveXProp();
                    }

                    tr.Commit();
                }
                return (GripData.ReturnValue.GetNewGripPoints);
            }

        }
        #endregion

        /// <summary>
        /// Both constructors only hand the AutoCAD entity, and optionally the overrule, to the base
        /// wrapper.
        /// </summary>
        public CrestedLeader(Entity acadEnt) : base(acadEnt) { }
        internal CrestedLeader(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        /// <summary>
        /// Unless forced, returns the cached geometry. Otherwise it builds an infinite crest line
        /// through the current text position at CrestDirection. From each leader's first vertex it
        /// draws a line in the leaders direction, and the point where that line meets the crest
        /// becomes the leader's crest point. The parameter of each crest point along the crest
        /// gives the min and max leaders.
        /// </summary>
        private GeoCache RegenGeoCache(bool bForceRegen)
        {
            if (_cache != null && !bForceRegen) return (_cache);

            _cache = null;

            GeoCache c = new GeoCache();

            double crestDirection = CrestDirection;
            double leaderDirection = LeadersDirection;

            // Current text position is kept in the cache unless a leader moves it.
            //
            c.ptContents = ContentsPosition;

            Plane pl = BaseEntity.GetPlane();
            c.vNormal = pl.Normal;
            // Angles are measured from the entity plane's X axis, so the 2D direction is rotated
            // and then lifted into the plane.
            Vector3d vNorm = new Vector3d(pl, Vector2d.XAxis.RotateBy(crestDirection)).GetNormal();
            Line3d lnBase = new Line3d(c.ptContents, vNorm);

            Vector3d vNormLeader = new Vector3d(pl, Vector2d.XAxis.RotateBy(leaderDirection)).GetNormal();

            //if the leaders direction is parallel to the crest, use the perpendicular direction
            if(vNormLeader.IsParallelTo(vNorm))
            {
                // Falling back to the perpendicular keeps each leader line crossing the crest, so
                // IntersectWith can find a point instead of having no single crossing.
                vNormLeader = vNorm.RotateBy(Math.PI/2, c.vNormal);
            }

            // Start values ensure the first leader becomes both min and max; ties keep the earlier
            // index because the comparisons are strict.
            double iMin = double.MaxValue;
            double iMax = double.MinValue;

            List<int> indices = GetLeaderLineIndexes();

            c.leaders = new Dictionary<int, Point3d[]>(indices.Count);

            foreach(int i in indices)
            {
                Point3d tailPoint = BaseEntity.GetFirstVertex(i);

                Point3d headPoint;
                double par = 0;


                //the line from the tail point in the leaders direction is intersected with the crest line,
                //the intersection point becomes the head point of the leader
                Point3d[] ip = lnBase.IntersectWith(new Line3d(tailPoint, vNormLeader));

                // Because both lines are infinite, a leader direction and its opposite give the
                // same crest point.
                if (ip.Length != 0)
                {
                    headPoint = ip[0];
                    par = lnBase.GetParameterOf(headPoint);
                }
                else //otherwise the point of the crest line closest to the tail point is taken
                {
                    PointOnCurve3d style = lnBase.GetClosestPointTo(tailPoint);

                    headPoint = style.Point;
                    par = style.Parameter;
                }

                // Duplicate keys would make Dictionary.Add throw, so each leader index is expected
                // to appear once in the index list.
                c.leaders.Add(i, new [] { tailPoint, headPoint });

                if (par < iMin)
                {
                    iMin = par;
                    c.iIndexOfMin = i;
                }

                if (par > iMax)
                {
                    iMax = par;
                    c.iIndexOfMax = i;
                }
            }

            // With no leaders iMax stays at double.MinValue, so the text is not moved. Example
            // with crest angle 0, text at (0,0) and leaders at π/4: a leader starting at (3,-3)
            // meets the crest at (6,0), parameter 6; one starting at (-2,-4) meets it at (2,0),
            // parameter 2. Since 6 > 0, the text moves to (6,0).
            if (iMax > 0)
            {
                c.ptContents = c.leaders[c.iIndexOfMax][1];
                c.bNeedFix = true;
            }

            // The cache is stored only after all leaders are processed, so a throw partway through
            // leaves _cache null and the next call rebuilds it.
            _cache = c;

            return (_cache);
        }

        /// <summary>
        /// Computes minHead − (text − maxHead), placing the text as far beyond the min leader's
        /// crest point as it now lies beyond the max leader's. Example: min at (2,0), max at (6,0),
        /// text at (8,0) gives (0,0). Needs at least one leader in the cache.
        /// </summary>
        internal Point3d SetNewContentsPosition()
        {

            GeoCache c = RegenGeoCache(false);

            Point3d pointHead = c.leaders[c.iIndexOfMin][1];

            Point3d contentsPosit = c.ptContents;
            Point3d ptClosestToZeroLeader = c.leaders[c.iIndexOfMax][1];

            // Points are turned into vectors so that their difference can be taken as a plain
            // vector subtraction.
            Vector3d vecContToClos = new Vector3d(contentsPosit.X, contentsPosit.Y, contentsPosit.Z)
                                     - new Vector3d(ptClosestToZeroLeader.X, ptClosestToZeroLeader.Y, ptClosestToZeroLeader.Z);
            Point3d ptNewContents = pointHead
                                    + vecContToClos.Negate();

            return ( ptNewContents );
        }

        /// <summary>
        /// Counts the leaders seen in the cached geometry, not the MLeader's own vertex count.
        /// </summary>
        internal int GetVertexCount()
        {
            GeoCache c = RegenGeoCache(false);
            return (c.leaders.Count);
        }

        /// <summary>
        /// The XProperty attribute supplies the DXF group type and the default used for the
        /// extended data; each accessor calls OnProperty before touching the field.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataReal, 0d)]
        public double CrestDirection
        {
            get
            {
                OnProperty();
                return (_crestDirection);
            }
            set
            {
                OnProperty();
                _crestDirection = value;
            }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, Math.PI / 4)]
        public double LeadersDirection
        {
            get
            {
                OnProperty();
                return (_leadersDirection);
            }
            set
            {
                OnProperty();
                // Values above π are reduced by π once, e.g. 5π/4 becomes π/4. The crest
                // intersection uses infinite lines, and the side tests in MoveContentsSmart flip
                // both signs together, so either orientation gives the same result.
                _leadersDirection = (value > Math.PI) ? (value - Math.PI) : value;
            }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, ArrowHeadType.ViewType1)]
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                OnProperty();

                return (_arrowType);
            }
            set
            {
                OnProperty();

                // The helper receives the field by reference and is what actually stores the new
                // type as well as updating the MLeader.
                Helpers.ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref _arrowType, value);
            }

        }

        /// <summary>
        /// The MLeader keeps a base arrow size while this property exposes it scaled by a factor
        /// for the current arrow type. With a factor of 2, setting 5 stores 2.5 and reading returns
        /// 5. Changing ArrowHeadType later changes the value read back because the stored base size
        /// stays the same.
        /// </summary>
        public double ArrowHeadSize
        {
            get
            {
                return (BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(ArrowHeadType));
            }
            set
            {
                // Zero or negative sizes are rejected with an AutoCAD runtime exception before
                // anything is written.
                if (value <= 0)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception((ErrorStatus)151);
                }

                BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(ArrowHeadType);
            }

        }

        /// <summary>
        /// Both text parts are stored together, so each setter writes the new part alongside the
        /// current value of the other, then reloads the properties and lays the text out again.
        /// </summary>
        public string MainText
        {
            get { return Get2TextParts()[0];  }
            set
            {
                Set2TextParts(value, SecondaryText);
                LoadXProp( );
                AdjustTextLocation();
            }
        }

        public string SecondaryText
        {
            get { return Get2TextParts()[1]; }
            set
            {
                Set2TextParts(MainText, value);
                LoadXProp();

                AdjustTextLocation();
            }
        }

        /// <summary>
        /// A fixed GUID identifies this wrapper type.
        /// </summary>
        public override Guid GetClassID()
        {
            return (new Guid(List_of_Guids.CrestedLeaderGuid));
        }

        public override int CurrentVersion
        {
            get { return (ArrowTypesVersion); }
        }

        /// <summary>
        /// Only entities stored at version 0 are converted: old Arrow values become ViewType1 and
        /// old OpenArrow values become ViewType2. The entity is opened for write in a transaction
        /// on the given database so the saved properties can be committed. The second check sees
        /// the already converted value, so a single value is never remapped twice.
        /// </summary>
        protected override void ConvertOldVersion(int oldVersion, Database db)
        {
            if (oldVersion == 0)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                    if (ArrowHeadType == ArrowHeadType.Arrow)
                    {
                        ArrowHeadType = ArrowHeadType.ViewType1;
                    }

                    if (ArrowHeadType == ArrowHeadType.OpenArrow)
                    {
                        ArrowHeadType = ArrowHeadType.ViewType2;
                    }

                    SaveXProp();
                    tr.Commit();
                }
            }
        }

        #region WorldDraw
        /// <summary>
        /// Drawing order: text under the main-text marker, then one arrow per leader under its own
        /// marker, then the crest polyline from the min leader's crest point to the text position.
        /// </summary>
        public override bool WorldDraw(WorldDraw draw)
        {
            GeoCache c = RegenGeoCache(false);

            draw.SubEntityTraits.SetSelectionMarker(new IntPtr(MarkerMainText));

            // Only MText content is drawn here.
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                var helper = GetTextBlockHelper();
                helper.CommonDraw(draw);
            }

            if (c.leaders.Count > 0)
            {
                ArrowHelper helper = new ArrowHelper
                {
                    Owner = BaseEntity,
                    ArrowType = ArrowHeadType,
                    Plane = BaseEntity.GetPlane(),
                    ArrowSize = ArrowHeadSize * OverallScale
                };

                foreach (var pair in c.leaders)
                {
                    // The marker encodes the leader index as an offset from MarkerHeadPoints.
                    draw.SubEntityTraits.SetSelectionMarker(new IntPtr(MarkerHeadPoints
                                                            + pair.Key));

                    // The arrow helper's head is the leader's first vertex and its tail is the
                    // crest point, so the arrowhead is drawn at the leader's free end.
                    helper.HeadPoint = pair.Value[0];
                    helper.TailPoint = pair.Value[1];

                    helper.CommonDraw(draw);

                }

                draw.SubEntityTraits.SetSelectionMarker(new IntPtr(MarkerCustomLine));

                // The crest segment runs from the min leader's crest point to the text position.
                Point3dCollection points = new Point3dCollection(new[] { c.leaders[c.iIndexOfMin][1], c.ptContents });

                draw.Geometry.Polyline(points, c.vNormal, new IntPtr(-1));
            }

            return (true);
        }
        #endregion

        #region Explode
        /// <summary>
        /// Produces the same pieces as WorldDraw as separate entities: the exploded text, one
        /// exploded arrow per leader, and a Line for the crest that copies layer and other common
        /// properties from the MLeader.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            GeoCache c = RegenGeoCache(false);

            var textHelper = GetTextBlockHelper();
            textHelper.Explode(entitySet);

            if (c.leaders.Count > 0)
            {
                ArrowHelper helper = new ArrowHelper
                {
                    Owner = BaseEntity,
                    ArrowType = ArrowHeadType,
                    Plane = BaseEntity.GetPlane(),
                    ArrowSize = ArrowHeadSize * OverallScale
                };

                foreach (var pair in c.leaders)
                {
                    helper.HeadPoint = pair.Value[0];
                    helper.TailPoint = pair.Value[1];

                    helper.Explode(entitySet);
                }

                Line entity = new Line(c.leaders[c.iIndexOfMin][1], c.ptContents);

                entity.SetPropertiesFrom(BaseEntity);

                entitySet.Add(entity);
            }
        }
        #endregion

        #region Snaps
        /// <summary>
        /// Besides the base snaps, endpoint snapping offers every leader's point on the crest.
        /// </summary>
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark,
                                    Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);

            if (snapMode == ObjectSnapModes.ModeEnd)
            {
                GeoCache c = RegenGeoCache(false);
                if(c != null)
                {
                    foreach (var pair in c.leaders)
                    {
                        snapPoints.Add(pair.Value[1]);
                    }
                }
            }
        }
        #endregion

        #region Grips
        /// <summary>
        /// Grips are laid out around the cached geometry. dDispVal is three grip sizes in world
        /// units, e.g. gripSize 5 at 0.1 units per pixel gives 1.5, and it sets how far the helper
        /// grips sit from their anchors. The Id values set here are what MoveGripPointsAt switches
        /// on.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize,
                                    Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            GeoCache c = RegenGeoCache(false);
            if (c == null) return;

            Plane pl = BaseEntity.GetPlane();
            double dDispVal = 3 * gripSize * curViewUnitSize;

            Vector3d vNormal = pl.Normal;

            //*****Contents position grip******************************/
            grips.Add(new TelrarexGripData
            {
                Id = GripContentsPos,
                GripPoint = c.ptContents
            });

            //*****Contents text rotation grip\****************************/
            Point3d midContents = GetTextBlockHelper().GetEndPoint();
            // Sits at the text end point returned by the text helper and toggles the text
            // direction when clicked.
            grips.Add(new LeaderTextDirectionGripData
            {
                GripPoint = midContents,
                SkipWhenShared = true
            });

            // The add-leader grip is anchored here: at the text position when there are no
            // leaders, otherwise at the min leader's crest point.
            Point3d refPoint = c.ptContents;
            Vector3d vNormalV;

            if (c.leaders.Count > 0)
            {
                //*****Tail point of the last leader grip***********************/
                grips.Add(new TelrarexGripData
                {
                    Id = GripTailPosZero,
                    GripPoint = c.leaders[c.iIndexOfMin][1],
                    SkipWhenShared = true,
                    AlternateBasePoint = c.leaders[c.iIndexOfMax][1]
                });

                refPoint = c.leaders[c.iIndexOfMin][1];

                // The max leader's crest-point grip is only offered when it differs from the min
                // leader and the text has not been snapped onto that point.
                if (c.iIndexOfMax != c.iIndexOfMin 
                    && (c.ptContents != c.leaders[c.iIndexOfMax][1]))
                {
                    //*****Head point of last leader grip*******************************/
                    grips.Add(new TelrarexGripData
                    {
                        Id = GripEndPointZero,
                        GripPoint = c.leaders[c.iIndexOfMax][1],
                        SkipWhenShared = true,
                        AlternateBasePoint = c.leaders[c.iIndexOfMax][0]
                    });
                }


                //*******Normal vector of any leader used for location of the next grips*****/
                vNormalV = ContentsPosition - midContents;

                // The first leader whose ends differ gives the side direction. If all are zero
                // length, the direction from the text end point to the text position is kept.
                foreach (KeyValuePair<int, Point3d[]> pair in c.leaders)
                {
                    if (!pair.Value[0].IsEqualTo(pair.Value[1]))
                    {
                        vNormalV = pair.Value[1] - pair.Value[0];
                        break;
                    }
                }

                // Rotated a quarter turn in the plane so the remove and arrow-type grips sit
                // beside each leader's first vertex, one on each side.
                vNormalV = (dDispVal * vNormalV.GetNormal().RotateBy(Math.PI/2, vNormal));
               
                //********leader ends grips*****************************************/
                foreach (KeyValuePair<int, Point3d[]> pair in c.leaders)
                {
                    // The Id encodes the leader index, so the default branch of MoveGripPointsAt
                    // can move that leader's first vertex.
                    grips.Add(new TelrarexGripData
                    {
                        Id = GripTailPointBase + pair.Key,
                        GripPoint = pair.Value[0]
                    });

                    grips.Add(new LeaderRemoveLineGripData
                    {
                        LeaderLineIndex = pair.Key,
                        GripPoint = pair.Value[0] - vNormalV,
                        SkipWhenShared = true,
                        DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus
                    });

                    //arrowhead type toggling grip to min element only
                    if (pair.Key == c.iIndexOfMin)
                    {
                        // Only the min leader gets the arrow type grip, so the type is set once
                        // for all leaders.
                        grips.Add(new LeaderArrowHeadTypeGripData
                        {
                            GripPoint = pair.Value[0] + vNormalV,
                            SkipWhenShared = true
                        });
                    }

                }

            }
           
            //*****adding any leader grip***********************/
            Vector3d refPointGripTail;

            // When the anchor coincides with the text position there is no outward direction, so
            // the direction from the text end point back to the text position is used.
            if (refPoint.IsEqualTo(ContentsPosition))
            {
                refPointGripTail = ContentsPosition - midContents;
            }
            else
            {
                refPointGripTail = refPoint - ContentsPosition;
            }

            //direction of the adding point grip
            refPointGripTail = dDispVal * refPointGripTail.GetNormal();

            // The add grip sits dDispVal beyond the anchor, away from the text; dragging it adds a
            // leader at the release point.
            grips.Add(new TelrarexAddRemoveGripData
            {
                Id = GripAddLeaderIndex,
                GripPoint = refPoint + refPointGripTail
            });

            //********end of adding leaders part**********************/

            vNormalV = (midContents - ContentsPosition).GetNormal();

            Vector3d dirTemp = vNormalV.RotateBy(Math.PI/2, pl.Normal);

            // When the text runs leftward, the perpendicular is flipped so the grip stays on the
            // same visual side of the text.
            if (Math.Cos(ContentsRotation) < 0)
            {
                dirTemp *= (-1);
            }

            //text alignment toggling grip
            grips.Add(new LeaderTextAlignGripData
            {
                SkipWhenShared = true,
                GripPoint = midContents + (dirTemp * (ScaledVerticalOffset + BaseEntity.TextHeight))
            });

            // The mirror-move grip uses the same perpendicular offset as the alignment grip,
            // measured from the text position instead of the text end point.
            vNormalV = (midContents - ContentsPosition).GetNormal();

            dirTemp = vNormalV.RotateBy(Math.PI / 2, pl.Normal);

            if (Math.Cos(ContentsRotation) < 0)
            {
                dirTemp *= (-1);
            }


            //move the text to deviation side - mirror move
            grips.Add(new LeaderTextMirrorMoveGripData
            {
                SkipWhenShared = true,
                GripPoint = ContentsPosition + (dirTemp * (ScaledVerticalOffset + BaseEntity.TextHeight))
            });
        }

        /// <summary>
        /// Moves the text, and if the new point lies on the other side of the min leader's line,
        /// reverses the crest direction so the crest still points toward the text. Needs the cached
        /// geometry and applies to any target point, including the one from SetNewContentsPosition.
        /// </summary>
        public void MoveContentsSmart(Point3d ptNew)
        {
            GeoCache c = RegenGeoCache(false);

            Plane pl = BaseEntity.GetPlane();

            Point3d ptContents = ptNew;

            if (c.leaders.Count > 0)
            {
                
                Vector3d vNormalCrest = new Vector3d(pl, Vector2d.XAxis.RotateBy(CrestDirection)).GetNormal();
                Vector3d vNormalDir = new Vector3d(pl, Vector2d.XAxis.RotateBy(LeadersDirection)).GetNormal();

                Point3d ptLider0 = c.leaders[c.iIndexOfMin][1];
                Point3d ptLiderMax = c.leaders[c.iIndexOfMax][1];

                // Sign of which side of the leader line through the min crest point the new text
                // position lies on; Math.Sign returns 0 when the point is on that line.
                double pr1 = Math.Sign( vNormalDir.CrossProduct(ptContents - ptLider0).DotProduct(c.vNormal));
                // Shows which side the current crest direction points to relative to the leader
                // direction; only its sign is compared.
                double pr2 = vNormalDir.CrossProduct(vNormalCrest).DotProduct(c.vNormal);

                // Differing sides, or a new position right on the min crest point, mean the crest
                // must point the other way.
                if (pr1 != Math.Sign(pr2) || ptContents == ptLider0)
                {
                    Vector3d vNormalCrestReverse = vNormalCrest.Negate();

                    // AngleOnPlane returns the reversed direction's angle in the entity plane,
                    // i.e. the old angle plus or minus π.
                    double crestDirection = vNormalCrestReverse.AngleOnPlane(pl);

                    CrestDirection = crestDirection;

                    double rot = ContentsRotation;

                    // If the text reading direction and the new crest direction disagree in their
                    // X sign, the text is turned by π. Example: rotation 0.2 with crest π gives
                    // 0.2 + π; rotation 4 gives 4 − π.
                    if (Math.Sign(Math.Cos(rot) * Math.Cos(crestDirection)) < 0)
                    {
                        ContentsRotation = ((rot > Math.PI) ? (rot - Math.PI) : (rot + Math.PI));
                    }
                }
            }

            ContentsPosition = ptContents;
        }

        /// <summary>
        /// Copies the max leader's first vertex onto the given line and returns the max leader's
        /// index, which the remove grip then deletes instead of the given line.
        /// </summary>
        public int SwapZeroLeaderPoint(int LeaderLineIndex)
        {
            GeoCache c = RegenGeoCache(false);

            BaseEntity.SetFirstVertex(LeaderLineIndex, c.leaders[c.iIndexOfMax][0]);

            return (c.iIndexOfMax);
        }

        /// <summary>
        /// Applies each dragged grip against the cache read at the start of the call, dispatching
        /// on the Id set in GetGripPoints, then saves once. That save rebuilds the cache and may
        /// snap the text onto the crest.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            GeoCache c = RegenGeoCache(false);

            Plane pl = BaseEntity.GetPlane();

            foreach (TelrarexGripData grip in grips)
            {
                int iIndex = grip.Id;

                switch (iIndex)
                {
                    case GripContentsPos:
                        MoveContentsSmart(c.ptContents + offset);
                        break;

                    case GripTailPosZero:
                        if (c.leaders.Count > 0)
                        {
                            // The tail grip carries the max leader's crest point as its alternate
                            // base, so the dragged point is that point plus the offset.
                            Point3d ptNew = (grip.AlternateBasePoint ?? grip.GripPoint) + offset;

                            // With a single leader there is no separate max crest point, so the
                            // text position serves as the pivot and the drag also changes the
                            // leaders direction.
                            bool bUseKeyContent = (c.iIndexOfMin == c.iIndexOfMax);

                            Point3d ptInterest = bUseKeyContent
                                                     ? c.ptContents
                                                     : c.leaders[c.iIndexOfMax][1];

                            Vector3d vNormal = (ptInterest - ptNew);

                            if (!vNormal.IsZeroLength())
                            {
                                // Breaking here leaves the whole switch section, so a drag too
                                // close to the leader direction changes nothing, not even the
                                // leaders direction below.
                                if (Math.Abs(Math.Sin(vNormal.AngleOnPlane(pl) - LeadersDirection)) < Math.Sin(MinLeaderAngle))
                                {
                                    break;
                                }
                                else
                                {
                                    // The crest direction points from the dragged point toward the
                                    // pivot, keeping the text on the far end.
                                    CrestDirection = vNormal.AngleOnPlane(pl);

                                    double dDist = ptInterest.DistanceTo(c.ptContents);

                                    // The text keeps its distance from the pivot. Example: pivot
                                    // (6,0), text (8,0), dragged point (2,-4) gives a unit
                                    // direction of about (0.707,0.707) and text at about
                                    // (7.41,1.41).
                                    ContentsPosition = ptInterest + (vNormal.GetNormal() * dDist);

                                    double rot = ContentsRotation;

                                    if (Math.Sign(Math.Cos(rot) * Math.Cos(CrestDirection)) < 0)
                                    {
                                        ContentsRotation = ((rot > Math.PI) ? (rot - Math.PI) : (rot + Math.PI));
                                    }
                                }
                            }

                            // For a single leader, the leaders direction is set to point from the
                            // dragged crest point toward that leader's first vertex; a zero vector
                            // leaves it unchanged.
                            if (bUseKeyContent)
                            {
                                Vector3d vDir = (c.leaders[c.iIndexOfMin][0] - ptNew);
                                if(!vDir.IsZeroLength())
                                {
                                    LeadersDirection = vDir.AngleOnPlane(pl);
                                }    
                            }

                        }
                        break;

                    case GripEndPointZero:
                        if (c.leaders.Count > 0)
                        {

                            // Either way offs is used as the new direction of the max leader,
                            // starting from that leader's first vertex.
                            Vector3d offs = grip.AlternateBasePoint.HasValue
                                                ? offset
                                                : ((c.leaders[c.iIndexOfMax][1] + offset) - c.leaders[c.iIndexOfMax][0]);

                            if (!offs.IsZeroLength())
                            {
                                double dAngle = offs.AngleOnPlane(pl);

                                // The new leader direction must not be too close to the crest
                                // direction, otherwise the intersection below would be unstable.
                                if (Math.Abs(Math.Sin(dAngle - CrestDirection)) >= Math.Sin(MinLeaderAngle))
                                {
                                    // The crest and the new leader line are intersected in the
                                    // plane's 2D coordinates; the shift of the max crest point is
                                    // then applied to the text position.
                                    Line2d crest = new Line2d(c.ptContents.Convert2d(pl), Vector2d.XAxis.RotateBy(CrestDirection));
                                    Line2d gripLine = new Line2d(c.leaders[c.iIndexOfMax][0].Convert2d(pl), offs.Convert2d(pl));

                                    Point2d[] ip = crest.IntersectWith(gripLine);

                                    if (ip.Length != 0)
                                    {
                                        Vector3d delt = new Point3d(pl, ip[0]) - c.leaders[c.iIndexOfMax][1];

                                        LeadersDirection = dAngle;
                                        ContentsPosition = ContentsPosition + delt;
                                    }
                                }
                            }
                        }
                        break;

                    case GripAddLeaderIndex:
                        // A click with no drag adds no leader.
                        if (!offset.IsZeroLength())
                        {
                            MLeader ml = BaseEntity;
                            int index = ml.AddLeaderLine(grip.GripPoint + offset);
                            ObjectId id = ml.ObjectId;

                            // The association is only updated once the MLeader has a database
                            // ObjectId.
                            if (!id.IsNull)
                            {
                                SnapManager.UpdateAssociation(ml, index, SnapManager.PointRef);
                            }
                        }
                        break;

                    default:
                        // Other Ids are leader first-vertex grips; Ids below the base or for
                        // leaders missing from the cache are ignored.
                        int index1 = iIndex - GripTailPointBase;
                        if (index1 >= 0 && c.leaders.ContainsKey(index1))
                        {
                            BaseEntity.SetFirstVertex(index1, c.leaders[index1][0] + offset);
                        }
                        break;
                }
            }
            // Saving also forces the cache to rebuild from the moved vertices and properties.
            SaveXProp();
        }

        #endregion

        #region TransformBy
        /// <summary>
        /// The stored angles are relative to the plane's X axis, so they are turned into 3D
        /// direction vectors in the old plane before the base transform. After the transform they
        /// are measured again in the new plane, which keeps the crest and leaders pointing the same
        /// way under rotation or mirroring.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            Plane plOld = BaseEntity.GetPlane();
            Vector3d vNormalOld = new Vector3d(plOld, Vector2d.XAxis.RotateBy(CrestDirection)).GetNormal();
            Vector3d vNormalOldLeader = new Vector3d(plOld, Vector2d.XAxis.RotateBy(LeadersDirection)).GetNormal();

            base.TransformBy(transform);

            Plane plNew = BaseEntity.GetPlane();

            //saving rotation of leader related to the x-axis on the new plane
            CrestDirection = vNormalOld.TransformBy(transform).Convert2d(plNew).Angle;
            // Vector2d.Angle can exceed π, and the LeadersDirection setter then folds it back by
            // π.
            LeadersDirection = vNormalOldLeader.TransformBy(transform).Convert2d(plNew).Angle;

            // Saving persists the new angles and rebuilds the cache for the transformed geometry.
            SaveXProp();
        }
        #endregion

        /// <summary>
        /// The main text is used as the entity's display name.
        /// </summary>
        public override string EntityName
        {
            get
            {
                return MainText;
            }
        }

        /// <summary>
        /// The base save runs first; then the forced rebuild recomputes crest points from the
        /// current vertices.
        /// </summary>
        public override void SaveXProp()
        {
            base.SaveXProp();

            GeoCache c = RegenGeoCache(true);
            if(c != null && c.bNeedFix)
            {
                // Snaps the text onto the max crest point found during the rebuild.
                ContentsPosition = c.ptContents;
            }
        }

        #region Methods for Style applying
        /// <summary>
        /// Builds the text box that styles use, shrunk by the style offsets. The horizontal offset
        /// moves the left and right edges inward, and the vertical offset raises only the bottom
        /// edge.
        /// </summary>
        protected override TextBoundingBox GetTextBoundingBox()
        {
            Plane pl = BaseEntity.GetPlane();

            Vector3d vNormalH = new Vector3d(pl, Vector2d.XAxis.RotateBy(ContentsRotation)).GetNormal();
            Vector3d vNormalV = vNormalH.RotateBy(Math.PI/2, pl.Normal).GetNormal();

            // For leftward text both axes are reversed so that the offsets still point inward
            // relative to how the text is drawn.
            if (Math.Cos(ContentsRotation) < 0)
            {
                vNormalV = vNormalV.Negate();
                vNormalH = vNormalH.Negate();
            }

            ITextualOffsetsSubStyle iStyle = Style as ITextualOffsetsSubStyle;

            // The length the plane gives a unit X vector scales both offsets together with the
            // overall scale.
            double dScale = new Vector3d(pl, Vector2d.XAxis).Length;

            double dHorOfsVal = iStyle.HorizontalTextOffset * _overallScale * dScale;
            double dVertOfsVal = iStyle.VerticalTextOffset * _overallScale * dScale;

            // When a secondary text is present, the bottom edge gets no vertical offset.
            if (!String.IsNullOrEmpty(SecondaryText))
            {
                dVertOfsVal = 0;
            }

            var helper = GetTextBlockHelper();

            Point3d[] box = helper.BoundingBox;

            return new TextBoundingBox
            {
                LeftBottom = box[0] + vNormalH * dHorOfsVal + vNormalV * dVertOfsVal,
                RightBottom = box[1] - vNormalH * dHorOfsVal + vNormalV * dVertOfsVal,
                RightTop = box[2] - vNormalH * dHorOfsVal,
                LeftTop = box[3] + vNormalH * dHorOfsVal,
            };
        }

        /// <summary>
        /// Both offsets are zero when the current style is not a CrestedLeaderStyle; otherwise they
        /// are the style value times the overall scale.
        /// </summary>
        private double ScaledHorizontalOffset
        {
            get
            {
                CrestedLeaderStyle style = Style as CrestedLeaderStyle;
                return style == null ? 0 : (style.HorizontalTextOffset * _overallScale);
            }
        }

        private double ScaledVerticalOffset
        {
            get
            {
                CrestedLeaderStyle style = Style as CrestedLeaderStyle;
                return style == null ? 0 : (style.VerticalTextOffset * _overallScale);
            }
        }

        #endregion

        /// <summary>
        /// The text helper is built from the current main and secondary text on every call.
        /// </summary>
        private Telrarex.Helpers.TextBlockHelper GetTextBlockHelper()
        {
            return implGetTextBlockHelper(false, MainText, SecondaryText);
        }
    }
}
