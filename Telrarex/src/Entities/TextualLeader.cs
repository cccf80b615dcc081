/*
 * Wraps a multileader whose content is multiline text and keeps its text placed against the leader
 * line it hangs from. Changes to alignment, text height, rotation, position, first connection
 * point or overall scale all end in AdjustTextLocation. That method recomputes the MText line
 * spacing from the style and moves TextLocation to a corner of the box from GetTextBoundingBox.
 * Validate reshapes the underlying entity into the form the rest of the class assumes: MText
 * content, usually one leader with one line, and at least two vertices. TransformBy and
 * implGetTextBlockHelper turn the current geometry, scale and style offsets into a rotation after
 * mirroring or into a text-layout helper.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Helpers;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Most geometry is read from the first leader line only, found by GetFirstLeaderLineIndex;
    /// vertex 1 of that line serves as the contents anchor.
    /// </summary>
    public class TextualLeader : MLeaderWrapper, ITextualLeader
    {
        public TextAlignmentType TextAlignment
        {
            get
            {
                OnProperty();
                return BaseEntity.TextAlignmentType;
            }
            set
            {
                // Changing the alignment changes which bounding-box corner the text is pinned to,
                // so the location is recomputed right after the assignment.
                OnProperty();
                BaseEntity.TextAlignmentType = value;
                AdjustTextLocation();
            }
        }

        private double _textHeightSmall;

        [XProperty(1040, 2.5)]
        public double TextHeightSmall
        {
            get
            {
                OnProperty();
                return _textHeightSmall;
            }
            set
            {
                OnProperty();
                // Zero, negative and values no larger than Double.Epsilon are rejected with a
                // NotApplicable runtime exception, and the stored value is left unchanged.
                if (value <= Double.Epsilon) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
                _textHeightSmall = value;
            }
        }

        public override double TextHeight
        {
            get
            {
                return base.TextHeight;
            }
            set
            {
                base.TextHeight = value;
                // A new height changes the text box and line spacing, so the text is repositioned
                // after the base setter runs.
                AdjustTextLocation();
            }
        }
                
        /// <summary>
        /// Gets or sets the Contents rotation
        /// </summary>
        private double _contRotation = -1;
        /// <summary>
        /// Non-annotative entities keep the rotation on the MText itself; annotative ones keep it
        /// only in _contRotation, whose initial -1 marks that no rotation has been assigned yet.
        /// </summary>
        [XProperty(1040, 0d)]
        public double ContentsRotation
        {
            get
            {
                OnProperty();
                if (BaseEntity.Annotative == AnnotativeStates.False)
                {
                    using (var multiLineText = BaseEntity.MText)
                        return multiLineText.Rotation;
                }
                else
                    return _contRotation;
            }
            set
            {
                OnProperty();
                if (BaseEntity.Annotative == AnnotativeStates.False)
                {
                    // The write-enabled check guards only the MText update; _contRotation is
                    // assigned on the next statement whether or not the entity could be written.
                    if (BaseEntity.IsWriteEnabled)
                    using (var multiLineText = BaseEntity.MText)
                    {
                        multiLineText.Rotation = value;
                        BaseEntity.MText = multiLineText;
                    }
                    _contRotation = value;
                }
                else
                {
                    // When the cosines of the old and new angles have opposite signs, the text now
                    // faces the other horizontal way, so left and right alignment are swapped;
                    // e.g. going from 0 to π gives cos 1 × cos −1 = −1, which is below zero. The
                    // first assignment skips this because the field still holds -1.
                    if (_contRotation != -1 && Math.Cos(_contRotation) * Math.Cos(value) < -Double.Epsilon) TextAlignment = TextBlockHelper.ToggleAlignmentLeftRight(TextAlignment);
                    _contRotation = value;
                    AdjustTextLocation();
                }
            }
        }

        /// <summary>
        /// Returns the first line of the first leader, or -1 when there is no leader or that leader
        /// has no lines; callers test for a negative result before touching vertices.
        /// </summary>
        internal int GetFirstLeaderLineIndex()
        {
            var leaders = BaseEntity.GetLeaderIndexes();
            if (leaders.Count > 0)
            {
                var leaderlines = BaseEntity.GetLeaderLineIndexes(Convert.ToInt32(leaders[0]));
                if (leaderlines.Count > 0) return Convert.ToInt32(leaderlines[0]);
            }
            return -1;
        }

        /// <summary>
        /// Collects line indexes across every leader in the order the entity reports them; the
        /// ModeEnd object snap uses this for entities that are IMultiLeader.
        /// </summary>
        internal List<int> GetLeaderLineIndexes()
        {
            var res = new List<int>();
            foreach (var leader in BaseEntity.GetLeaderIndexes())
            {
                foreach (var line in BaseEntity.GetLeaderLineIndexes(Convert.ToInt32(leader)))
                {
                    res.Add(Convert.ToInt32(line));
                }
            }
            return res;
        }
        /// <summary>
        /// Gets or sets contents position
        /// </summary>
        public virtual Point3d ContentsPosition
        {
            get
            {
                var n = GetFirstLeaderLineIndex();
                // Without a leader line there is no vertex 1, so the anchor is the connection
                // point on the side facing the plane's negative X axis.
                if (n < 0) return BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
                return BaseEntity.GetVertex(n, 1);
            }
            set
            {
                // set connection point only
                var n = GetFirstLeaderLineIndex();
                if (n < 0)
                {
                    var oldPoint = BaseEntity.ConnectionPoint(new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis));
                    // With no leader line, the whole text is shifted by the distance between the
                    // requested point and the current connection point, so that point lands on the
                    // value.
                    BaseEntity.TextLocation += value - oldPoint;
                }
                else
                {
                    // Vertices 1 and 2 are both set to the new point, which keeps the final
                    // segment of the line at zero length.
                    BaseEntity.SetVertex(n, 1, value);
                    try
                    {
                        // проверяем, что не пытаемся установить вершину, которой не существует
                        // хотя она должна существовать, ведь определено 3 вершины
                        BaseEntity.GetVertex(n, 2);
                        BaseEntity.SetVertex(n, 2, value);
                    }
                    catch
                    {
                        // значит отсутствует третья вершина
                        BaseEntity.AddLastVertex(n, value);
                    }
                    // Only the leader-line branch repositions the text; the other branch has
                    // already moved TextLocation directly.
                    AdjustTextLocation();
                }
            }
        }
        #region Transform methods

        protected internal override void SubOverallScaleChanged(double dOld, double dNew)
        {
            base.SubOverallScaleChanged(dOld, dNew);
            // Repositioning is skipped when the old scale is not positive or the scale is
            // unchanged, and also when the entity is not open for write, because
            // AdjustTextLocation assigns entity properties.
            if (dOld > 0 && Math.Abs(dOld - dNew) > Double.Epsilon)
            {
                if (BaseEntity.IsWriteEnabled) AdjustTextLocation();
            }
        }
        /// <summary>
        /// All failures are swallowed, so a property setter that calls this never fails because of
        /// repositioning; the entity is just left where it was.
        /// </summary>
        protected virtual void AdjustTextLocation()
        {
            try
            {
                // A negative overall scale makes this method a no-op, as does non-MText content.
                if (_overallScale < 0) return;
                if (BaseEntity.ContentType != ContentType.MTextContent) return;
                try
                {
                    int leaderLineIndex = GetFirstLeaderLineIndex();
                    // Topping up the vertices is wrapped in its own try so that a failure here
                    // still lets line spacing and location be recomputed.
                    if (leaderLineIndex >= 0)
                    {

                        // With 1 vertex the loop runs once, leaving 2; with 2 vertices it runs
                        // zero times. Afterwards ContentsPosition and its setter expect a vertex
                        // at index 1.
                        for (int i = BaseEntity.VerticesCount(leaderLineIndex); i < 2; i++)
                        {
                            BaseEntity.AddLastVertex(leaderLineIndex, Point3d.Origin);
                        }
                    }
                }
                catch
                {
                }
                var style = Style as TextualStyle;
                if (style != null)
                {
                    double vertOffset = style.VerticalTextOffset;
                    using (var multiLineText = BaseEntity.MText)
                    {
                        var plane = BaseEntity.GetPlane();
                        // The overall scale is multiplied by the length of the plane's X axis
                        // vector, so style offsets given in style units become drawing units.
                        var entityScale = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;
                        double actualMLeaderLineSpaceDistance = multiLineText.LineSpaceDistance / multiLineText.LineSpacingFactor;
                        // Each line is the scaled text height plus the vertical offset above and
                        // below. For example, a height of 2.5, an offset of 1 and a scale of 1
                        // give 4.5.
                        double actualSpaceDistance = ScaledTextHeight + 2 * vertOffset * entityScale;
                        // The spacing is rewritten only if it differs and LineSpaceDistance /
                        // LineSpacingFactor is within a factor of four of the target; for 4.5 that
                        // ratio must lie between 1.125 and 18, otherwise the MText is left alone.
                        if (Math.Abs(actualSpaceDistance - multiLineText.LineSpaceDistance) >
                            Double.Epsilon
                            && actualSpaceDistance * 0.25 <= actualMLeaderLineSpaceDistance
                            && actualSpaceDistance * 4 >= actualMLeaderLineSpaceDistance
                            )
                        {
                            multiLineText.LineSpaceDistance = actualSpaceDistance;
                            // The edited MText is assigned back to the entity; without this the
                            // new spacing would not be kept.
                            BaseEntity.MText = multiLineText;
                        }
                    }
                }
                var boundingBox = GetTextBoundingBox();
                // The base GetTextBoundingBox returns null, so here the method ends after the
                // spacing step unless an override supplies corners.
                if (boundingBox == null) return;
                // The text is pinned by its top edge: left alignment uses the top-left corner,
                // center uses the midpoint of the two top corners, and right uses the top-right
                // corner. Any other alignment value leaves TextLocation unchanged.
                switch (BaseEntity.TextAlignmentType)
                {
                    case TextAlignmentType.LeftAlignment:
                        BaseEntity.TextLocation = boundingBox.LeftTop;
                        break;
                    case TextAlignmentType.CenterAlignment:
                        BaseEntity.TextLocation = 0.5 * (boundingBox.LeftTop + boundingBox.RightTop.GetAsVector());
                        break;
                    case TextAlignmentType.RightAlignment:
                        BaseEntity.TextLocation = boundingBox.RightTop;
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Holds the four corners of the text in world coordinates; AdjustTextLocation reads
        /// LeftTop and RightTop.
        /// </summary>
        protected class TextBoundingBox
        {
            /// <summary>
            /// Gets or sets the left bottom
            /// </summary>
            public Point3d LeftBottom { get; set; }

            /// <summary>
            /// Gets or sets the right bottom
            /// </summary>
            public Point3d RightBottom { get; set; }

            /// <summary>
            /// Gets or sets the left top
            /// </summary>
            public Point3d LeftTop { get; set; }

            /// <summary>
            /// Gets or sets the right top
            /// </summary>
            public Point3d RightTop { get; set; }
        }

        /// <summary>
        /// Returning null disables repositioning in AdjustTextLocation; an override must return the
        /// box for the text to follow the leader.
        /// </summary>
        protected virtual TextBoundingBox GetTextBoundingBox()
        {
            return null;
        }

        protected virtual Point3d FirstConnectionPoint 
        { 
            get
            {
                int leaderLineIndex = GetFirstLeaderLineIndex();
                // With no leader line, the first connection point falls back to the contents
                // anchor.
                return leaderLineIndex >= 0 ? BaseEntity.GetFirstVertex(leaderLineIndex) : ContentsPosition;
            }
            set
            {
                int leaderLineIndex = GetFirstLeaderLineIndex();
                if (leaderLineIndex >= 0)
                    BaseEntity.SetFirstVertex(leaderLineIndex, value);
                else
                    BaseEntity.AddLeaderLine(value);
                AdjustTextLocation();
            }
        }

        #endregion

        public override void TransformBy(Matrix3d transform)
        {

            // A negative determinant means the transform mirrors. The rotation is rebuilt by
            // transforming a unit vector at the old rotation angle, so mirrored text keeps a
            // readable direction instead of inheriting the mirrored angle.
            if (transform.GetDeterminant() < 0)
            {
                Vector3d oldrotvec = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis.RotateBy(ContentsRotation));
                base.TransformBy(transform);
                // The extended properties are loaded before and saved after the rotation is
                // reassigned, so the rotation is set on current property values and the new value
                // is stored.
                LoadXProp();
                ContentsRotation = (transform * oldrotvec).Convert2d(BaseEntity.GetPlane()).Angle;
                SaveXProp();
            }
            else
                base.TransformBy(transform);
            

        }

        protected internal TextualLeader(Entity acadEnt ) : base(acadEnt) { }
        protected internal TextualLeader(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        public override bool Validate()
        {
            if (!base.Validate()) return false;

            var mleader = BaseEntity;
            // Dogleg and landing are turned off and the landing gap is zeroed, so the leader line
            // ends exactly at its last vertex, which is where the text is pinned.
            mleader.EnableDogleg = false;
            mleader.DoglegLength = 1;
            mleader.EnableLanding = false;
            mleader.LandingGap = 0;

            if (mleader.ContentType != ContentType.MTextContent)
            {
                mleader.ContentType = ContentType.MTextContent;
                // Switching to MText content needs an MText object to be attached, so an empty one
                // is assigned and then disposed.
                using (var mtext = new MText()) mleader.MText = mtext;
            }
            else
            {
                MText mtext = null;
                try
                {
                    // If the existing MText cannot be read, a fresh one replaces it; the finally
                    // block disposes whichever object ends up held.
                    mtext = mleader.MText;
                }
                catch (System.Exception)
                {
                    mtext = new MText();
                    mleader.MText = mtext;
                }
                finally
                {
                    if (mtext != null) mtext.Dispose();
                }
            }

            if (mleader.TextHeight <= 0)
            {
                // A height of zero or less is replaced by 1, so text layout and spacing never work
                // from a non-positive height.
                mleader.TextHeight = 1;
            }

            var attlead = this is IMultiLeader;
            // These types may have no leader at all, so for them none is created when it is
            // missing.
            var skipValidateLeaders = (this is IMultiLeader || this is LevelMarkOnPlan || this is RevisionMark || this is AreaMark);
            var leaders = mleader.GetLeaderIndexes();

            if (!attlead)
                for (int curLeader= 1; curLeader < leaders.Count; curLeader++)
                {
                    // Every leader after the first is removed, except on IMultiLeader entities,
                    // which keep all of theirs; the index list read earlier is still used
                    // afterwards, and its first element is the leader that is kept.
                    mleader.RemoveLeader(Convert.ToInt32(leaders[curLeader]));
                }
            if (leaders.Count == 0 && !skipValidateLeaders) leaders.Add(mleader.AddLeader());
            // пока работаем только с первый выноской
            if (leaders.Count > 0)
            {
                var leader = Convert.ToInt32(leaders[0]);
                var leaderlines = mleader.GetLeaderLineIndexes(leader);
                if (leaderlines.Count == 0 && !skipValidateLeaders) leaderlines.Add(mleader.AddLeaderLine(leader));
                if (leaderlines.Count > 0)
                {
                    if (!attlead)
                        for (int CurLeadLine= 1; CurLeadLine < leaderlines.Count; CurLeadLine++)
                        {
                            // As with leaders, extra lines of the first leader are removed unless
                            // the entity is an IMultiLeader.
                            mleader.RemoveLeaderLine(Convert.ToInt32(leaderlines[CurLeadLine]));
                        }
                    // пока работаем только с первой веткой выноски
                    var leaderline = Convert.ToInt32(leaderlines[0]);
                    var vertices = mleader.VerticesCount(leaderline);
                    // A line with fewer than two vertices gets an origin vertex and a vertex one
                    // unit along X. It also gets a third vertex at that same point, except for
                    // DeadJoint and LineConstructionMark, so that ContentsPosition can address
                    // vertices 1 and 2.
                    if (vertices < 2)
                    {
                        mleader.AddLastVertex(leaderline, Point3d.Origin);
                        mleader.AddLastVertex(leaderline, Point3d.Origin + Vector3d.XAxis * 1);
                        if (!(this is DeadJoint) && !(this is LineConstructionMark)) 
                            mleader.AddLastVertex(leaderline, Point3d.Origin + Vector3d.XAxis * 1);
                    }
                    
                }
            }
            return true;
        }
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Autodesk.AutoCAD.Geometry.Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            switch (snapMode)
            {
                // Endpoint snap offers the start vertex of each leader line for multi-leaders, or
                // of the first line only otherwise, and always adds the contents anchor.
                case ObjectSnapModes.ModeEnd:
                    if (this is IMultiLeader)
                    {
                        foreach (var leadLine in GetLeaderLineIndexes())
                        {
                            snapPoints.Add(BaseEntity.GetFirstVertex(leadLine));
                        }
                    }
                    else
                    {
                        int leadLine = GetFirstLeaderLineIndex();
                        if (leadLine >= 0)
                        {
                            snapPoints.Add(BaseEntity.GetFirstVertex(leadLine));
                        }
                    }
                    snapPoints.Add(ContentsPosition);
                    break;
                case ObjectSnapModes.ModeCenter:
                    // Center snap and any other mode add no points.
                    break;
            }
        }

        /// <summary>
        /// Moves a point onto the line from start toward end while keeping its component along the
        /// plane's Y axis. If the plane's Y axis is (0,1,0), then start (0,0,0), end (1,1,0) and
        /// point (5,2,0) give t = 2 / 0.707 ≈ 2.83 and the result (2,2,0).
        /// </summary>
        internal static Point3d GetProjectedPoint(Point3d point, Point3d start, Point3d end, Vector3d normal)
        {
            Vector3d targetAxis = (end - start).GetNormal();
            Vector3d vec23 = point - start;

            Plane plane = new Plane(Point3d.Origin, normal);
            Vector3d YAxisVector = new Vector3d(plane,Vector2d.YAxis).GetNormal();
            double dotProduct = targetAxis.DotProduct(YAxisVector);
            // When the line is almost perpendicular to the Y axis, dividing by the dot product
            // would blow up, so a plain perpendicular projection onto the line is used instead.
            if (Math.Abs(dotProduct) < Tolerance.Global.EqualPoint)
            {
                return start + (vec23.DotProduct(targetAxis) * targetAxis);
            }
            double num3 = vec23.DotProduct(YAxisVector) / dotProduct;
            return (start + ((targetAxis) * num3));
        }

        protected internal TextBlockHelper implGetTextBlockHelper(bool bUseSmallHeight, string sText1, string sText2)
        {
            var plane = BaseEntity.GetPlane();
            var entityScale = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;
            // The main height is multiplied by _overallScale alone, while the small height uses
            // the entity scale, which also includes the plane's X axis length. For example, a
            // scale of 2 with a unit axis turns a small height of 2.5 into 5.
            var height1 = TextHeight * _overallScale;
            var height2 = bUseSmallHeight ? TextHeightSmall * entityScale : height1;
            var textblock = new TextBlockHelper()
                                {
                                    Text = sText1,
                                    Text2 = sText2,
                                    TextStyle = TextStyle,
                                    TextHeight = height1,
                                    TextHeight2 = height2,
                                    Alignment = TextAlignment,
                                    MaskBackground = MaskBackground,
                                    Plane = plane,
                                    Position = ContentsPosition.Convert2d(plane),
                                    Rotation = ContentsRotation,
                                    Owner = BaseEntity
                                };
            var style = Style;
            // Offsets and gap are filled in only when the style implements the matching sub-style
            // interface; otherwise the helper keeps its own values for them. Style values are
            // multiplied by the same entity scale.
            if (style != null)
            {
                var offsetStyle = style as ITextualOffsetsSubStyle;
                if (offsetStyle != null)
                {
                    textblock.HorizontalOffset = offsetStyle.HorizontalTextOffset*entityScale;
                    textblock.VerticalOffset = offsetStyle.VerticalTextOffset*entityScale;
                }
                var gapStyle = style as ITextualGapSubStyle;
                if (gapStyle != null)
                {
                    textblock.HorizontalGap = gapStyle.HorizontalTextGap*entityScale;
                }
            }
            return textblock;
        }
    }
}
