/*
 * Implements a chain leader: one text block joined by a single straight axis line to several
 * leader points that sit on that axis, each drawn with an arrowhead. RegenGeoCache derives the
 * shared geometry (farthest leader, unit axis direction, nearest leader, leader points projected
 * onto the axis) and stores it in _cache, which drawing, exploding, grips and edit methods reuse
 * until it is reset or force-rebuilt. Edits such as moving the contents, adding or moving leader
 * lines and grip drags project points onto the axis or rotate the chain. SaveXProp then persists
 * properties and runs FixPoints, which force-rebuilds the cache and writes corrected points back
 * to the underlying entity. Nested grip data classes react to hot-grip clicks by opening the
 * entity in a transaction, loading properties, changing one setting and saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Common;
using SnapManager = Telrarex.UI.SnapManager;
using Telrarex.GripPoints;
using Base = Telrarex.Entities;
using SCStyles = Telrarex.Styles;
using SCHelpers = Telrarex.Helpers;

using Telrarex.Helpers;

namespace Telrarex.Entities
{
    public class ChainLeader : TextualLeader, IChainLeader
    {
        /// <summary>
        /// Geometry derived by RegenGeoCache; null means it must be rebuilt. Within this class it
        /// is replaced only by RegenGeoCache and cleared only by ResetGeoCache. Any code that
        /// changes vertices or the contents position without either sees the previous cache until
        /// the next forced rebuild.
        /// </summary>
        private GeoCache _cache;
        /// <summary>
        /// Backing field for ArrowHeadType; the setter passes it by reference to
        /// ArrowHelper.SetArrowHeadTypeImpl.
        /// </summary>
        private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;

        public ChainLeader(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt) : base(acadEnt) { }
        internal ChainLeader(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt, Autodesk.AutoCAD.Runtime.Overrule overrule) : base (acadEnt, overrule) { }

        [global::Telrarex.XProperty(1071, ArrowHeadType.ViewType1)]
        public ArrowHeadType ArrowHeadType { get { OnProperty(); return _arrowType; } set { OnProperty(); ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref _arrowType, value); } }
        /// <summary>
        /// The stored ArrowSize is divided by the type's scale factor on set and multiplied by it
        /// on get, so reading returns the value last set while the type is unchanged. Sizes of zero
        /// or less throw an AutoCAD runtime exception. Changing ArrowHeadType later changes the
        /// reported size, because the factor changes while ArrowSize stays.
        /// </summary>
        public double ArrowHeadSize { get { return this.BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(ArrowHeadType); } set { if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151); this.BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(ArrowHeadType); } }

        /// <summary>
        /// Both texts come from one source split by Get2TextParts, so setting one writes the pair
        /// back with the other unchanged, then reloads properties and repositions the text.
        /// </summary>
        public string MainText { get { return Get2TextParts()[0]; } set { Set2TextParts(value, this.SecondaryText); LoadXProp(); AdjustTextLocation(); } }
        public string SecondaryText { get { return Get2TextParts()[1]; } set { Set2TextParts(this.MainText, value); LoadXProp(); AdjustTextLocation(); } }

        private TextBlockHelper GetTextBlockHelper() { return implGetTextBlockHelper(false, MainText, SecondaryText); }
        /// <summary>
        /// Style offset times the overall scale; zero when the style is not a ChainLeaderStyle. The
        /// vertical value places the align and mirror-move grips away from the text.
        /// </summary>
        private double ScaledHorizontalOffset { get { var s = (this.Style as SCStyles.ChainLeaderStyle); return s != null ? (s.HorizontalTextOffset * this._overallScale) : 0d; } }
        private double ScaledVerticalOffset { get { var s = (this.Style as SCStyles.ChainLeaderStyle); return s != null ? (s.VerticalTextOffset * this._overallScale) : 0d; } }
        /// <summary>
        /// Shrinks the text block's box by the style offsets. The horizontal offset pulls both
        /// sides inward along the text direction, and the vertical offset lifts the bottom edge.
        /// Both are measured in plane units and scaled by the overall scale.
        /// </summary>
        protected override TextBoundingBox GetTextBoundingBox()
        {
            var p = this.BaseEntity.GetPlane();

            // Vertical header line direction: 
            var vBottomPartDir = new Vector3d(p, Vector2d.XAxis.RotateBy(this.ContentsRotation)).GetNormal();
            // Horizontal header line direction: 
            var vTopPartDir = vBottomPartDir.RotateBy(Globals.RadOf90Deg, p.Normal).GetNormal();

            // If mirror text.
            if (Math.Cos(this.ContentsRotation) < 0)
            {
                // A rotation whose cosine is negative (e.g. 150°) flips both directions, so the
                // offsets below are applied in the mirrored text's frame.
                vTopPartDir = vTopPartDir.Negate();
                vBottomPartDir = vBottomPartDir.Negate();
            }

            var iTextOffsets = this.Style as ITextualOffsetsSubStyle;
            // Length of the plane's unit X vector, used to turn style offsets into world lengths.
            double oneUnitLen = new Vector3d(p, Vector2d.XAxis).Length;
            var ldHizTextOffset = iTextOffsets.HorizontalTextOffset * this._overallScale * oneUnitLen;
            var ldVerTextOffset = iTextOffsets.VerticalTextOffset * this._overallScale * oneUnitLen;
            // Если есть вторая надпись, то вертикального отступа нет
            if (!String.IsNullOrEmpty(this.SecondaryText)) ldVerTextOffset = 0;

            // Corners 0 to 3 of the helper's box are taken as left-bottom, right-bottom, right-top
            // and left-top, matching the assignments below.
            var tbHelper = GetTextBlockHelper();
            var bbCnt = tbHelper.BoundingBox;

            return new Telrarex.Entities.TextualLeader.TextBoundingBox 
            {
                LeftBottom = bbCnt[0] + vBottomPartDir * ldHizTextOffset + vTopPartDir * ldVerTextOffset,
                RightBottom = bbCnt[1] - vBottomPartDir * ldHizTextOffset + vTopPartDir * ldVerTextOffset,
                RightTop = bbCnt[2] - vBottomPartDir * ldHizTextOffset,
                LeftTop = bbCnt[3] + vBottomPartDir * ldHizTextOffset
            };
        }
        /// <summary>
        /// The entity is named by its main text.
        /// </summary>
        public override string EntityName { get { return this.MainText; } }
        public override System.Guid GetClassID() { return new Guid(List_of_Guids.ChainLeaderGuid); }
        /// <summary>
        /// Version 3 shifted into the high byte: 3 &lt;&lt; 8 = 768.
        /// </summary>
        public override int CurrentVersion { get { return (3 << 8); } }

        /// <summary>
        /// Only version 0 data is upgraded. The old Arrow and OpenArrow types are mapped to
        /// ViewType1 and ViewType2, the same values the arrowhead grip assigns for those keywords.
        /// </summary>
        protected override void ConvertOldVersion(int oldVersion, Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            if (oldVersion == 0)
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // The entity is opened for write inside the transaction before the property
                    // setters and SaveXProp change it.
                    tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);

                    if (ArrowHeadType.Arrow == ArrowHeadType) ArrowHeadType = ArrowHeadType.ViewType1;
                    if (ArrowHeadType.OpenArrow == ArrowHeadType) ArrowHeadType = ArrowHeadType.ViewType2;

                    // Persists the remapped type; SaveXProp also runs FixPoints.
                    SaveXProp();

                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Draws from the cached geometry, not the raw vertices, so leader points appear projected
        /// onto the axis. Selection markers are 15001 for the text, 5001 plus the leader index for
        /// each arrowhead, and 15002 for the axis line. The 5001 base matches the leader grip Ids
        /// in GetGripPoints and MoveGripPointsAt.
        /// </summary>
        public override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);

            wd.SubEntityTraits.SetSelectionMarker(15001);
            
            // Text is drawn only for MText content.
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                var tbHelper = GetTextBlockHelper();
                tbHelper.CommonDraw(wd);
            }

            // With no leaders, or all leader points on the contents point, the direction is zero
            // and only text is drawn.
            if (cache.leaders.Count > 0 && !cache.vArrowDir.IsZeroLength())
            {
                var arrow = new ArrowHelper {
                    Owner = BaseEntity,
                    ArrowType = ArrowHeadType,
                    Plane = cache.P,
                    ArrowSize = this.ArrowHeadSize * this.OverallScale,
                    HideWhenClipped = false,
                };

                foreach (var leaderPair in cache.leaders)
                {
                    wd.SubEntityTraits.SetSelectionMarker(5001 + leaderPair.Key);
                    arrow.HeadPoint = leaderPair.Value;
                    // The tail lies one arrow length back from the head along the axis, so every
                    // arrowhead points away from the contents. For example, head (10,0), direction
                    // (1,0) and size 2.5 give tail (7.5,0).
                    arrow.TailPoint = leaderPair.Value - cache.vArrowDir * arrow.ArrowSize;
                    arrow.CommonDraw(wd);
                }
            }

            if (cache.leaders.Count > 0 && !cache.vArrowDir.IsZeroLength())
            {
                wd.SubEntityTraits.SetSelectionMarker(15002);
                // A single segment covers the whole chain, from the farthest leader point to the
                // contents point, passing every projected leader point.
                var pts = new Point3dCollection(new[] { cache.leaders[cache.iFarIndex], cache.ptContents });
                wd.Geometry.Polyline(pts, cache.P.Normal, new IntPtr(-1));
            }

            return true;
        }
        /// <summary>
        /// Adds the same pieces WorldDraw shows as separate entities: the text, one arrowhead per
        /// leader and a Line along the axis. Unlike WorldDraw, the text is exploded whatever the
        /// content type.
        /// </summary>
        public override void Explode(Autodesk.AutoCAD.DatabaseServices.DBObjectCollection entitySet)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);

            var tbHelper = GetTextBlockHelper();
            tbHelper.Explode(entitySet);

            if (cache.leaders.Count > 0 && !cache.vArrowDir.IsZeroLength())
            {
                var arrow = new ArrowHelper {
                    Owner = BaseEntity,
                    ArrowType = ArrowHeadType,
                    Plane = cache.P,
                    ArrowSize = this.ArrowHeadSize * this.OverallScale,
                    HideWhenClipped = false,
                };

                foreach (var leaderPair in cache.leaders)
                {
                    arrow.HeadPoint = leaderPair.Value;
                    arrow.TailPoint = leaderPair.Value - cache.vArrowDir * arrow.ArrowSize;
                    arrow.Explode(entitySet);
                }

                var ln = new Line(cache.leaders[cache.iFarIndex], cache.ptContents);
                // The line takes its common entity properties from the base entity.
                ln.SetPropertiesFrom(BaseEntity);
                entitySet.Add(ln);
            }
        }
        /// <summary>
        /// Builds grips from the cached geometry. These are a contents grip (Id 0), a
        /// text-direction grip, one move grip per leader (Id 5001 + index) with a remove or
        /// arrowhead-type grip beside it, an add-leader grip (Id 100), and text align and
        /// mirror-move grips.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);
            if (cache == null) return;

            // Side offset of three grip sizes in world units, keeping the extra grips clear of the
            // leader grips.
            double sizeOfBox = 3 * gripSize * curViewUnitSize;

            var p = this.BaseEntity.GetPlane();

            // Id 0 drags the contents; MoveGripPointsAt routes it to MoveContentsSmart.
            grips.Add(new TelrarexGripData { Id = 0, GripPoint = cache.ptContents });

            var tbHelper = GetTextBlockHelper();
            var endPnt = tbHelper.GetEndPoint();
            grips.Add(new LeaderTextDirectionGripData { GripPoint = endPnt, SkipWhenShared = true });

            // The add-leader grip anchors at the farthest leader, or at the contents point when
            // there is none.
            var ptLeader = cache.ptContents;

            if (cache.leaders.Count > 0 && !cache.vArrowDir.IsZeroLength())
            {
                var vNormal = cache.P.Normal;

                var iFarIndex = cache.iFarIndex;
                ptLeader = cache.leaders[iFarIndex];

                // Perpendicular to the axis, scaled to the side offset.
                var vIdxDir = sizeOfBox * (ptLeader - cache.ptContents).GetNormal().RotateBy(Globals.RadOf90Deg, vNormal);

                foreach (var leaderPair in cache.leaders)
                {
                    var ptPos = leaderPair.Value;
                    // A leader lying on the contents point gets no grips.
                    if (ptPos.IsEqualTo(cache.ptContents)) continue;
                    
                    grips.Add(new TelrarexGripData { Id = 5001 + leaderPair.Key, GripPoint = leaderPair.Value });

                    // The farthest leader gets the arrowhead-type grip instead of a remove grip,
                    // so the leader that defines the axis has no remove grip.
                    if (leaderPair.Key != iFarIndex) 
                    {
                        grips.Add(new LeaderRemoveLineGripData { LeaderLineIndex = leaderPair.Key, GripPoint = leaderPair.Value + vIdxDir, SkipWhenShared = true, DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus });
                    }
                    else
                    {
                        grips.Add(new LeaderArrowHeadTypeGripData { GripPoint = leaderPair.Value + vIdxDir, SkipWhenShared = true });
                    }
                }
            }

            {
                // The add-leader grip sits to the side of the axis (rotated by -90°). With a zero
                // direction it falls back to a diagonal (±1,1) in plane coordinates, the sign
                // following the text facing.
                var vIdxDir = cache.vArrowDir.RotateBy(-Globals.RadOf90Deg, cache.P.Normal);
                if (vIdxDir.IsZeroLength()) 
                {
                    var vCntDir = new Vector3d(cache.P, new Vector2d(Math.Cos(this.ContentsRotation) >= 0 ? 1 : -1, 1));
                    vIdxDir = vCntDir.GetNormal();
                }

                vIdxDir *= 3 * gripSize * curViewUnitSize;

                grips.Add(new TelrarexAddRemoveGripData { Id = 100, GripPoint = ptLeader + vIdxDir });
            }

            {
                var vCntDir = (endPnt - this.ContentsPosition).GetNormal();
                var vXYNormal = vCntDir.RotateBy(Globals.RadOf90Deg, p.Normal);
                if (Math.Cos(this.ContentsRotation) < 0) vXYNormal = -vXYNormal;
                // Sits beside the text end point, one text height plus the vertical offset along
                // the text normal, flipped for mirrored text.
                grips.Add(new LeaderTextAlignGripData { SkipWhenShared = true, GripPoint = endPnt + vXYNormal * (ScaledVerticalOffset + BaseEntity.TextHeight) });
            }

            {
                var vCntDir = (endPnt - this.ContentsPosition).GetNormal();
                var vXYNormal = vCntDir.RotateBy(Globals.RadOf90Deg, p.Normal);
                if (Math.Cos(this.ContentsRotation) < 0) vXYNormal = -vXYNormal;
                // Same offset as the align grip, but measured from the contents position.
                grips.Add(new LeaderTextMirrorMoveGripData { SkipWhenShared = true, GripPoint = this.ContentsPosition + vXYNormal * (ScaledVerticalOffset + BaseEntity.TextHeight) });
            }
        }
        /// <summary>
        /// Moves the contents to ptNew while keeping the leader points on an axis that passes
        /// through it. A point within dSnapDist of the current axis is snapped onto it. Otherwise
        /// the leader points are turned onto the new axis from the farthest leader toward ptNew,
        /// each keeping its distance from the farthest leader. The contents rotation flips by π
        /// when the text would face along the leaders.
        /// </summary>
        public void MoveContentsSmart(Point3d ptNew, double dSnapDist)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);

            var opt = ptNew;
            if (cache.leaders.Count > 0 && cache.iFarIndex >= 0) 
            {
                var ptLeader = cache.leaders[cache.iFarIndex];
                var dir = ptLeader - opt;
                var needNegate = false;
                // Вытягиваем до прямого угла
                if (dSnapDist > 0)
                {
                    // Because vArrowDir is a unit vector, the normal component of the cross
                    // product is the new point's perpendicular distance from the axis. Example:
                    // far leader (10,0), axis (1,0), ptNew (3,0.5) give dir (7,-0.5) and distance
                    // 0.5, so with dSnapDist 1 the point snaps to (3,0).
                    var crossDir = dir.CrossProduct(cache.vArrowDir);
                    var diff = Math.Abs(crossDir.DotProduct(cache.P.Normal));
                    if (diff <= dSnapDist)
                    {
                        // Шаг 1: Придвигаем к линии выноски
                        opt = ptLeader + cache.vArrowDir.DotProduct(opt - ptLeader) * cache.vArrowDir;

                        // Шаг 2: Удлинняем
                        dir = ptLeader - opt;
                        // A snapped point at or past the farthest leader sets needNegate. The
                        // leaders are then left where they are, and the direction used for the
                        // rotation check is reversed.
                        if (dir.DotProduct(cache.vArrowDir) <= Tolerance.Global.EqualPoint) {
                            needNegate = true;
                            dir = -cache.vArrowDir;
                        }
                    }
                }
                // Изменяем длинну выносок, вытягивая их до опорного прямого угла
                if (!needNegate)
                {
                    if (dir.Length > Tolerance.Global.EqualPoint)
                    {
                        var dirLen = dir.Length;
                        dir = dir.GetNormal();

                        // Tracks the largest distance of any leader behind the farthest one,
                        // starting from the contents distance.
                        var dMaxDirLen = dirLen;
                        foreach(var leaderPair in cache.leaders)
                        {
                            // This leader's distance behind the farthest leader along the old
                            // axis. The leader is re-placed the same distance back along the new
                            // direction, which turns the chain about the farthest leader.
                            var dLenInDir = cache.vArrowDir.DotProduct(ptLeader - leaderPair.Value);
                            if (dLenInDir > dMaxDirLen)
                                dMaxDirLen = dLenInDir;

                            var ptProjToAxis = ptLeader - dLenInDir * dir;
                            this.BaseEntity.SetFirstVertex(leaderPair.Key, ptProjToAxis);
                        }

                        // На случай, когда вытягиваемая точка близка по направлению к какой-либо стрелке, 
                        // но далека от базового прямого угла
                        if (dMaxDirLen > dirLen) 
                            opt -= dir * (dMaxDirLen - dirLen);
                    }
                }

                // Обработка случая, когда базовый прямой угол становится сонаправлен какой-либо выноске
                if (!dir.IsZeroLength())
                {
                    // Flips the text by π when the direction from contents to farthest leader has
                    // a positive component along the text direction. With direction (1,0),
                    // rotation 0.5 becomes 0.5 + π and rotation 5.5 becomes 5.5 − π.
                    var rot = ContentsRotation;
                    var vRotationStateDir = new Vector2d(Math.Cos(rot), Math.Sin(rot));

                    var direction = dir.Convert2d(cache.P);
                    if (0 < direction.DotProduct(vRotationStateDir)) // Угол пересечения базового угла и выноски сменил знак
                       ContentsRotation = rot > Math.PI ? rot - Math.PI : rot + Math.PI;
                }
            }

            // The cache is dropped before the new position is set, so the next read rebuilds it
            // from the new contents and the vertices just written.
            this.ResetGeoCache();
            this.ContentsPosition = opt;
        }
        /// <summary>
        /// Projects the new point onto the axis before adding it and returns the new line's index
        /// from the base entity. Example: contents (0,0), axis (1,0) and ptNew (-3,2) give dl -3,
        /// so the point becomes (-3,0). Because it lies behind the contents, it also becomes the
        /// new contents position.
        /// </summary>
        public int AddLeaderLine(Point3d ptNew)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);
            if (!cache.vArrowDir.IsZeroLength())
            {
                var dl = (ptNew - cache.ptContents).DotProduct(cache.vArrowDir);
                ptNew = cache.ptContents + dl * cache.vArrowDir;

                if (dl < 0)
                    this.ContentsPosition = ptNew;
            }

            return BaseEntity.AddLeaderLine(ptNew);
        }
        /// <summary>
        /// Projects like AddLeaderLine, then moves the given leader's first vertex; the cache is
        /// not reset here.
        /// </summary>
        public void MoveLeaderLine(int iIndex, Point3d ptNew)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);
            if (!cache.vArrowDir.IsZeroLength())
            {
                var dl = (ptNew - cache.ptContents).DotProduct(cache.vArrowDir);
                ptNew = cache.ptContents + dl * cache.vArrowDir;

                if (dl < 0)
                    this.ContentsPosition = ptNew;
            }

            BaseEntity.SetFirstVertex(iIndex, ptNew);
        }
        /// <summary>
        /// Gives the given leader the farthest leader's cached point and returns the farthest
        /// index. The caller then removes that farthest line, so the given line survives at the far
        /// end.
        /// </summary>
        public int SwapZeroLeaderPoint(int LeaderLineIndex)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);

            BaseEntity.SetFirstVertex(LeaderLineIndex, cache.leaders[cache.iFarIndex]);

            return cache.iFarIndex;
        }
        /// <summary>
        /// Applies drag offsets by grip Id: 0 moves the contents, 100 adds a leader, and 5001 plus
        /// an index moves that leader. SaveXProp at the end runs FixPoints to realign everything.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            var cache = this.RegenGeoCache(bForceRegen: false);

            foreach (TelrarexGripData grip in grips)
            {
                switch (grip.Id)
                {
                    case 0:
                        // The arrowhead size doubles as the snap distance to the current axis.
                        MoveContentsSmart(cache.ptContents + offset, ArrowHeadSize);
                        break;
                    case 100:
                        if (!offset.IsZeroLength())
                        {
                            var mld = BaseEntity;
                            // Adds the line at the raw dragged point without AddLeaderLine's
                            // projection. FixPoints, run by the final SaveXProp, rebuilds the axis
                            // and projects points onto it.
                            var iNewLine = mld.AddLeaderLine(grip.GripPoint + offset);
                            // The association is updated only for an entity that is in a database.
                            if (!mld.ObjectId.IsNull)
                                SnapManager.UpdateAssociation(mld, iNewLine, SnapManager.PointRef);
                        }
                        break;
                    default:
                        {
                            // Ids below 5001, or for leaders not in the cache, are ignored.
                            var iLeader = grip.Id - 5001;
                            if (iLeader >= 0 && cache.leaders.ContainsKey(iLeader) && !offset.IsZeroLength())
                                MoveLeaderLine(iLeader, cache.leaders[iLeader] + offset);
                            break;
                        }
                }
            }

            SaveXProp();
        }

        /// <summary>
        /// Remove-leader grip: clicking it deletes the leader line stored in LeaderLineIndex, then
        /// asks for fresh grips.
        /// </summary>
        class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
        {
            public int LeaderLineIndex { get; set; }
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = AcAp.DocumentManager.MdiActiveDocument;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity)obj);
                    if (ent != null && ent is ChainLeader ld)
                    {
                        ld.LoadXProp();

                        if (LeaderLineIndex == 0) // Когда самую первую линию выноски убирают, вторую выделяют в самую первую
                            ld.BaseEntity.RemoveLeaderLine(ld.SwapZeroLeaderPoint(LeaderLineIndex));
                        else
                            ld.BaseEntity.RemoveLeaderLine(this.LeaderLineIndex);

                        ld.SaveXProp();
                    }
                    tr.Commit();
                }
                return GripData.ReturnValue.GetNewGripPoints;
            }
        }
        /// <summary>
        /// Moves the contents to the far side of the chain computed by SetNewContentsPosition,
        /// through MoveContentsSmart with the arrowhead size as snap distance.
        /// </summary>
        class LeaderTextMirrorMoveGripData : TelrarexMirrorMoveGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = AcAp.DocumentManager.MdiActiveDocument;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity)obj);
                    if (ent != null && ent is ChainLeader ld)
                    {
                        ld.LoadXProp();

                        ld.MoveContentsSmart(ld.SetNewContentsPosition(), ld.ArrowHeadSize);

                        ld.SaveXProp();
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
                var doc = AcAp.DocumentManager.MdiActiveDocument;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity)obj);
                    if (ent != null && ent is ChainLeader ld)
                    {
                        ld.LoadXProp();
                        // π minus the rotation mirrors the text direction across the plane's Y
                        // axis, e.g. 30° becomes 150° and 0 becomes π.
                        ld.ContentsRotation = Globals.RadOf180Deg - ld.ContentsRotation;

                        ld.SaveXProp();
                    }
                    tr.Commit();
                }

                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Prompts for Left, Center or Right and sets the base entity's text alignment.
        /// </summary>
        class LeaderTextAlignGripData : TelrarexTextAlignGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = AcAp.DocumentManager.MdiActiveDocument;
                var ed = doc.Editor;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity)obj);
                    if (ent != null && ent is ChainLeader ld)
                    {
                        ld.LoadXProp();

                        var kwOpt = new PromptKeywordOptions(Telrarex.Properties.Resources.ChooseTextAlignment, "Left Center Right");
                        var kwRes = ed.GetKeywords(kwOpt);
                        // A cancelled prompt leaves the alignment unchanged, but SaveXProp still
                        // runs.
                        if (kwRes.Status == PromptStatus.OK) 
                        {
                            switch (kwRes.StringResult)
                            {
                                case "Left": ld.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment; break;
                                case "Center": ld.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment; break;
                                case "Right": ld.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment; break;
                            }
                        }

                        ld.SaveXProp();
                    }
                    tr.Commit();
                }

                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        class LeaderArrowHeadTypeGripData : TelrarexTriangleGripData
        {
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = AcAp.DocumentManager.MdiActiveDocument;
                var ed = doc.Editor;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    var obj = tr.GetObject(entityId, OpenMode.ForWrite);
                    var ent = EntityWrapper.GetWrapper((Entity)obj);
                    if (ent != null && ent is ChainLeader ld)
                    {
                        ld.LoadXProp();
                        
                        // The keywords Arrow, OpenArrow and ClosedArrow map to ViewType1,
                        // ViewType2 and ViewType3.
                        var kwOpt = new PromptKeywordOptions(Telrarex.Properties.Resources.ChooseArrowheadType, "None HalfArrow Dot Cut Corner Arrow OpenArrow ClosedArrow");
                        var kwRes = ed.GetKeywords(kwOpt);
                        if (kwRes.Status == PromptStatus.OK) 
                        {
                            switch (kwRes.StringResult)
                            {
                                case "None":        ld.ArrowHeadType = ArrowHeadType.None;          break;
                                case "HalfArrow":   ld.ArrowHeadType = ArrowHeadType.HalfArrow;     break;
                                case "Dot":         ld.ArrowHeadType = ArrowHeadType.Dot;           break;
                                case "Cut":         ld.ArrowHeadType = ArrowHeadType.Cut;           break;
                                case "Corner":      ld.ArrowHeadType = ArrowHeadType.Corner;        break;
                                case "Arrow":       ld.ArrowHeadType = ArrowHeadType.ViewType1;     break;
                                case "OpenArrow":   ld.ArrowHeadType = ArrowHeadType.ViewType2;     break;
                                case "ClosedArrow": ld.ArrowHeadType = ArrowHeadType.ViewType3;     break;
                            }
                        }

                        ld.SaveXProp();
                    }
                    tr.Commit();
                }

                return GripData.ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Snapshot of the chain geometry produced by RegenGeoCache.
        /// </summary>
        class GeoCache
        {
            /// <summary>
            /// Leader whose first vertex is farthest from the contents; -1 when there are no
            /// leaders.
            /// </summary>
            public int iFarIndex = -1;
            /// <summary>
            /// Leader with the smallest parameter along the axis; stays -1 when the direction is
            /// zero.
            /// </summary>
            public int iNearIndex = -1;
            /// <summary>
            /// Leader index to first vertex, projected onto the axis when a direction exists.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, Point3d> leaders;
            /// <summary>
            /// Contents point, moved onto the nearest leader when that leader lies behind it.
            /// </summary>
            public Point3d ptContents;
            public Plane P;
            /// <summary>
            /// Unit vector from contents to the farthest leader, or zero when they coincide.
            /// </summary>
            public Vector3d vArrowDir;
            /// <summary>
            /// Set when any cached point differs from what the entity stores, telling FixPoints to
            /// write back.
            /// </summary>
            public bool bNeedFix;
        }

        /// <summary>
        /// Returns the base result but realigns points first.
        /// </summary>
        public override bool Validate()
        {
            var flag = base.Validate();
            this.FixPoints();
            return flag;
        }

        /// <summary>
        /// Saving always realigns: FixPoints runs after the base save.
        /// </summary>
        public override void SaveXProp()
        {
            base.SaveXProp();
            this.FixPoints();
        }

        /// <summary>
        /// Axis direction, optionally from a forced rebuild.
        /// </summary>
        internal Vector3d GetDirection(bool bRegen) 
        {
            return RegenGeoCache(bRegen).vArrowDir;
        }

        private void ResetGeoCache()
        {
            this._cache = null;
        }

        /// <summary>
        /// Returns the existing cache unless forced, otherwise builds a new one from the plane, the
        /// contents position and each leader's first vertex. Leaders without vertices are skipped.
        /// </summary>
        private GeoCache RegenGeoCache(bool bForceRegen)
        {
            if (this._cache != null && !bForceRegen) return this._cache;

            this._cache = null;

            var cache = new GeoCache();

            cache.P = this.BaseEntity.GetPlane();
            cache.ptContents = this.ContentsPosition;

            var iLeaders = GetLeaderLineIndexes();
            cache.leaders = new System.Collections.Generic.Dictionary<int, Point3d>(capacity: iLeaders.Count);

            // With no leaders, dDist stays at double.MinValue and the zero-direction branch below
            // is taken. The >= comparison lets a later leader win a tie for farthest.
            double dDist = double.MinValue;
            foreach (var i in iLeaders)
            {
                if (BaseEntity.VerticesCount(i) < 1) continue;
                var pt = BaseEntity.GetFirstVertex(i);

                cache.leaders.Add(i, pt);
                var dl = pt.DistanceTo(cache.ptContents);
                if (dl >= dDist) 
                {
                    cache.iFarIndex = i;
                    dDist = dl;
                }
            }

            if (dDist <= Tolerance.Global.EqualPoint) 
            {
                cache.vArrowDir = new Vector3d();
                this._cache = cache;
                return this._cache;
            }

            // Example: contents (0,0), leaders 0 at (10,0), 1 at (4,1) and 2 at (-2,0). Leader 0
            // is farthest, so the axis is (1,0).
            cache.vArrowDir = (cache.leaders[cache.iFarIndex] - cache.ptContents).GetNormal();

            // Соотнесения упирающихся выносках и осевой линии (Дальнему концу выноски не назначаем = FarIndex)
            var axisLine = new Line3d(cache.ptContents, cache.leaders[cache.iFarIndex]);
            var parBest = double.MaxValue;
            foreach (var i in iLeaders)
            {
                Point3d ptIdx;
                if (!cache.leaders.TryGetValue(i, out ptIdx))
                    continue;

                // In the example, leader 1 projects to (4,0), which sets bNeedFix. Leader 2
                // projects to (-2,0), behind the contents, so it gets the smallest, negative
                // parameter and becomes iNearIndex.
                var ptOn = axisLine.GetClosestPointTo(ptIdx);
                if (ptOn.Parameter < parBest) {
                    parBest = ptOn.Parameter;
                    cache.iNearIndex = i;
                }
                if (!ptOn.Point.IsEqualTo(ptIdx, Tolerance.Global))
                {
                    cache.bNeedFix = true;
                    cache.leaders[i] = ptOn.Point;
                }
            }

            // A negative best parameter means a leader lies behind the contents, so the contents
            // moves onto it; in the example it moves to (-2,0).
            if (parBest < 0)
            {
                cache.bNeedFix = true;
                cache.ptContents = cache.leaders[cache.iNearIndex];
            }

            this._cache = cache;
            return this._cache;
        }

        /// <summary>
        /// Mirrors the contents to beyond the farthest leader. For one leader, contents (0,0) and
        /// leader (10,0) give (20,0). For several, the gap to the nearest leader is kept: contents
        /// (0,0), nearest (3,0) and farthest (10,0) give (13,0). Without a far or near leader, the
        /// contents point is returned unchanged.
        /// </summary>
        internal Point3d SetNewContentsPosition()
        {
            GeoCache cache = this.RegenGeoCache(bForceRegen: false);
            if (cache.iFarIndex < 0 || cache.iNearIndex < 0) return cache.ptContents;
            int num = 0;
            Vector3d vector;
            Point3d point = cache.leaders[cache.iFarIndex];
            foreach (KeyValuePair<int, Point3d> pair in cache.leaders)
            {
                num++;
            }
            if (num == 1)
            {
                vector = new Vector3d(cache.ptContents.X, cache.ptContents.Y, cache.ptContents.Z) - new Vector3d(point.X, point.Y, point.Z);
            }
            else
            {
                Point3d pointd2 = cache.leaders[cache.iNearIndex];
                vector = new Vector3d(cache.ptContents.X, cache.ptContents.Y, cache.ptContents.Z) - new Vector3d(pointd2.X, pointd2.Y, pointd2.Z);
            }
            return (point + (vector * -1));
        }

        /// <summary>
        /// Force-rebuilds the cache and, if any point was corrected, writes the contents position
        /// and every cached leader point back to the entity.
        /// </summary>
        internal void FixPoints() 
        {
            var cache = this.RegenGeoCache(bForceRegen: true);

            if (!cache.bNeedFix) return;

            this.ContentsPosition = cache.ptContents;
            foreach (var leaderPair in cache.leaders)
            { this.BaseEntity.SetFirstVertex(leaderPair.Key, leaderPair.Value); }
        }
    }
}
