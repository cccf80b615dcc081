/*
 * Models a revision mark: main text inside a slanted four-sided border, an optional smaller
 * comment beside it on an underline, and leader lines running from each leader's first vertex to
 * the border. Every drawn shape is rebuilt on demand from ContentsPosition, the measured text
 * widths, the text style and the direction of the first leader line, which together give
 * CenterPoint. ExplodeBorder builds the border and returns its corners p, q, r, s, which the
 * grips, the background mask and the choice of leader end all use. Grip Id 0 moves the contents,
 * Id 1 adds a leader line and Ids from 2 upward move leader vertices. The static RevisionMarkName
 * holds the name proposed for the next mark and is advanced whenever a main text is set.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.Styles;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Telrarex.Entities
{
    public class RevisionMark : TextualLeader, IRevisionMark
    {
        /// <summary>
        /// Four unit directions a leader can snap to, indexed as GetLeaderDirection returns them: 0
        /// is +X, 1 points down-left at 60°, 2 is -X and 3 points up-right at 60°; 1 and 3 run
        /// parallel to the slanted border sides.
        /// </summary>
        internal static readonly Vector2d[] directions = new[]
            {
                Vector2d.XAxis,
                new Vector2d(-Math.Cos(FIRST_LEADER_ANGLE), -Math.Sin(FIRST_LEADER_ANGLE)),
                -Vector2d.XAxis,
                new Vector2d(Math.Cos(FIRST_LEADER_ANGLE), Math.Sin(FIRST_LEADER_ANGLE)),
            };

        /// <summary>
        /// Shared by all instances: after a main text is set, this holds that text advanced by
        /// IncrementRevisionMarkName.
        /// </summary>
        public static string RevisionMarkName = "1.1";
        /// <summary>
        /// Slant of the border sides and of leader directions 1 and 3; tan(60°) and sin(60°) of it
        /// also drive the comment indent.
        /// </summary>
        private const double FIRST_LEADER_ANGLE = Math.PI / 3;
        /// <summary>
        /// Margin added on both sides of the text when sizing the border; it is multiplied by
        /// OverallScale.
        /// </summary>
        private const double BORDER_OFFSET = 0.7;

        /// <summary>
        /// Backing field for AngularStep; its value is the number of snap steps per half turn, and
        /// 0 means no snapping.
        /// </summary>
        private RevisionMarkAngularStep m_angularStep;

        public RevisionMark(Entity acadEnt)
            : base(acadEnt)
        {
        }

        public RevisionMark(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        {
        }

        public override string EntityName
        {
            get { return Resources.RevisionMark; }
        }

        public string MainText
        {
            get { return Get2TextParts()[0]; }
            // Stores the new text and then proposes its successor as the next mark name, e.g.
            // setting "1.1" leaves RevisionMarkName at "1.2".
            set
            {
                Set2TextParts(value, CommentText);
                RevisionMarkName = value;
                IncrementRevisionMarkName();
            }
        }

        /// <summary>
        /// Advances RevisionMarkName: a trailing ".digits" part is incremented, otherwise the
        /// leading number is. Examples: "1.1" gives "1.2", "5" gives "6", "3A" gives "4A", and
        /// "2.5.7" gives "2.5.8" because the lazy middle group takes ".5". A name that does not
        /// start with a digit is left unchanged.
        /// </summary>
        internal static void IncrementRevisionMarkName()
        {
            try
            {
                // Group 1 is the leading digits, group 2 the lazy middle text and group 3 an
                // optional final dot and digits.
                var regex = new System.Text.RegularExpressions.Regex(@"^(\d+)(.*?)(\.\d+)?$");
                var match = regex.Match(RevisionMarkName);
                if (match.Success)
                {
                    var groups = match.Groups;
                    var valstr = groups[1].Value;
                    var ind = groups[2].Value;
                    var strVers = groups[3].Value;
                    if (!string.IsNullOrEmpty(strVers))
                    {
                        var l = strVers.Length;
                        // Drops the leading dot so that only the digits are parsed.
                        strVers = strVers.Substring(1, l - 1);
                        var lvers = Int64.Parse(strVers);
                        lvers++;
                        strVers = "." + lvers;
                    }
                    else
                    {
                        var val = Int64.Parse(valstr);
                        val++;
                        valstr = val.ToString();
                    }

                    RevisionMarkName = valstr + ind + strVers;
                }
            }
            catch
            {
            }
        }

        public string CommentText
        {
            get { return Get2TextParts()[1]; }
            // Rewrites both parts of the text, keeping the current main text.
            set { Set2TextParts(MainText, value); }
        }

        [XProperty(1070, RevisionMarkAngularStep.None)]
        public RevisionMarkAngularStep AngularStep
        {
            get
            {
                OnProperty();
                return m_angularStep;
            }

            set
            {
                OnProperty();
                m_angularStep = value;
            }
        }

        /// <summary>
        /// The small text height that the comment uses, scaled by the overall scale.
        /// </summary>
        private double ScaledTextHeightSmall
        {
            get { return TextHeightSmall * _overallScale; }
        }

        /// <summary>
        /// Zero when the style is not a RevisionMarkStyle, so the comment then gets no extra
        /// horizontal gap.
        /// </summary>
        private double ScaledHorizontalCommentIndent
        {
            get
            {
                var commentStyle = Style as RevisionMarkStyle;
                return commentStyle != null ? commentStyle.HorizontalTextOffset * _overallScale : 0;
            }
        }

        private double ScaledVerticalCommentIndent
        {
            get
            {
                var commentStyle = Style as RevisionMarkStyle;
                return commentStyle != null ? commentStyle.VerticalTextOffset * _overallScale : 0;
            }
        }

        /// <summary>
        /// Horizontal distance from the slanted border side to the start of the comment. The first
        /// term clears a 60° side at a height of the comment height plus the vertical offset; the
        /// second turns a gap measured across the side into a horizontal one. Example: height 1.8,
        /// vertical offset 0.5 and horizontal offset 1 give 2.3/1.732 + 1/0.866 ≈ 2.48.
        /// </summary>
        private double CommentIndent
        {
            get
            {
                return (ScaledTextHeightSmall + ScaledVerticalCommentIndent)
                    / Math.Tan(FIRST_LEADER_ANGLE) + ScaledHorizontalCommentIndent / Math.Sin(FIRST_LEADER_ANGLE);
            }
        }

        /// <summary>
        /// Border height is the larger of the text height and the main text width, plus the margin
        /// on both sides. Example: height 2.5, width 4 and scale 1 give 4 + 1.4 = 5.4.
        /// </summary>
        private double RhombusHeight
        {
            get { return Math.Max(ScaledTextHeight, TextWidth) + BORDER_OFFSET * OverallScale * 2; }
        }

        /// <summary>
        /// Finds the border centre from ContentsPosition. With a comment, ContentsPosition is the
        /// right end of the comment underline. Without one, it is the corner chosen by the first
        /// leader's direction: q for 0, r for 1, s for 2 and p for 3, matching the corners that
        /// ExplodeBorder builds.
        /// </summary>
        private Point3d CenterPoint
        {
            get
            {
                var halfH = RhombusHeight * .5;
                // o and v are the horizontal half-widths of the border's bottom-right and
                // top-right corners, 0.577·halfH and 1.732·halfH; with halfH 2.7 that is about
                // 1.56 and 4.68.
                var o = halfH * Math.Tan(Math.PI / 6);
                var v = halfH * Math.Tan(FIRST_LEADER_ANGLE);
                var plane = BaseEntity.GetPlane();
                var cs = plane.GetCoordinateSystem();
                var halfHVector = cs.Yaxis.GetNormal();
                var halfOVector = cs.Xaxis.GetNormal();

                // Length of the plane's unit X vector mapped into 3D; it scales the comment
                // distances the same way ExplodeBorder and ExplodeText do.
                var localTextLength = new Vector3d(plane, Vector2d.XAxis).Length;

                var cp = ContentsPosition;
                if (!string.IsNullOrEmpty(CommentText))
                {
                    // The underline runs from corner q across the indent, the comment width and
                    // the horizontal offset; walking that back from ContentsPosition and up half
                    // the height gives the centre.
                    var indent = CommentIndent + CommentWidth + ScaledHorizontalCommentIndent;
                    indent *= localTextLength;
                    cp -= (indent + o) * halfOVector;
                    cp += halfH * halfHVector;

                    return cp;
                }

                var i = GetFirstLeaderLineIndex();

                switch (GetLeaderDirection(i))
                {
                    case 0:
                        cp += halfOVector * -o + halfHVector * halfH;
                        break;
                    case 1:
                        cp += halfOVector * v + halfHVector * halfH;
                        break;
                    case 2:
                        cp += halfOVector * o + halfHVector * -halfH;
                        break;
                    case 3:
                        cp += halfOVector * -v + halfHVector * -halfH;
                        break;
                }

                return cp;
            }
        }

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.RevisionMarkGuid);
        }

        public override void GetGripPoints(GripDataCollection grips,
                                           double curViewUnitSize,
                                           int gripSize,
                                           Vector3d curViewDir,
                                           GetGripPointsFlags bitFlags)
        {
            // Distance, in view units, by which each remove-leader grip is set off sideways from
            // its leader's first vertex.
            var gripBase = 3 * gripSize * curViewUnitSize;

            TelrarexGripData gd;

            // Id 0 is the contents grip; MoveGripPointsAt moves ContentsPosition by the offset for
            // it.
            gd = new TelrarexGripData {GripPoint = ContentsPosition, Id = 0};

            grips.Add(gd);

            var plane = BaseEntity.GetPlane();
            var normal = plane.Normal;

            {
                var points = new Point3dCollection();
                var entities = new DBObjectCollection();
                // The border lines are built only to get the corners and are disposed at once.
                ExplodeBorder(entities, CenterPoint, ref points);

                foreach (DBObject entity in entities)
                {
                    entity.Dispose();
                }

                var firstLeaderLineDirection = GetLeaderDirection(GetFirstLeaderLineIndex());
                // Id 1 adds a leader line. It sits at the corner indexed by the first leader's
                // direction, but its move starts from ContentsPosition through AlternateBasePoint.
                var headLeaderVertexGD = new TelrarexAddRemoveGripData
                {
                    GripPoint = points[firstLeaderLineDirection],
                    Id = 1,
                    AlternateBasePoint = ContentsPosition,
                };

                grips.Add(headLeaderVertexGD);
            }

            // Ids 2 and up map to the leader-line vertices in the flat order used by
            // GetLeaderVertex.
            for (var i = 0; i < GetNumLeaders(); ++i)
            {
                gd = new TelrarexGripData {GripPoint = GetLeaderVertex(i), Id = i + 2};
                grips.Add(gd);
            }

            if (BaseEntity.LeaderLineCount > 0)
            {
                var indexes = GetLeaderLineIndexes();
                foreach (var i in indexes)
                {
                    var firstVertex = BaseEntity.GetFirstVertex(i);
                    // Lines whose first vertex is on ContentsPosition get no extra grips, so the
                    // direction below is never normalised from a zero vector.
                    if (!firstVertex.IsEqualTo(ContentsPosition))
                    {
                        var firstIndex = GetFirstLeaderLineIndex();
                        var dir = GetLeaderDirection(firstIndex);
                        grips.Add(new TelrarexGripData {
                            Id = 5001 + i,
                            GripPoint = firstVertex});

                        var halfBase = gripBase;
                        var t = firstVertex - ContentsPosition;
                        t = t.GetNormal();
                        // Offsets the remove grip to the side of the line, at a right angle to the
                        // leader within the plane, so it does not cover the vertex grip.
                        var v = halfBase * t.RotateBy(Math.PI / 2, normal);
                        grips.Add(new LeaderRemoveLineGripData {LeaderLineIndex = i, GripPoint = firstVertex + v,
                            SkipWhenShared = true, DisplaySign = TelrarexAddRemoveGripData.DisplaySignType.Minus});
                    }
                }
            }
        }

        /// <summary>
        /// Grip that deletes one leader line when it is made hot.
        /// </summary>
        private class LeaderRemoveLineGripData : TelrarexAddRemoveGripData
        {
            public int LeaderLineIndex { get; set; }
            public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var tm = doc.Database.TransactionManager;
                using (var tr = tm.StartTransaction())
                {
                    // The entity is opened for write in its own transaction on the active
                    // document. The stored properties are loaded before the line is removed and
                    // saved after, so the wrapper's state carries across the change.
                    var ent = tr.GetObject(entityId, OpenMode.ForWrite);
                    var wrapper = EntityWrapper.GetWrapper(ent as Entity);
                    if (wrapper != null && wrapper is RevisionMark)
                    {
                        var rev = (RevisionMark)wrapper;
                        rev.LoadXProp();
                        rev.BaseEntity.RemoveLeaderLine(LeaderLineIndex);
                        rev.SaveXProp();
                    }
                    tr.Commit();
                }

                // Asks the host to fetch the grips again, since the removed line's grips no longer
                // apply.
                return GripData.ReturnValue.GetNewGripPoints;

            }
        }

        public override void MoveGripPointsAt(GripDataCollection grips,
                                              Vector3d offset,
                                              MoveGripPointsFlags bitFlags)
        {
            // A zero move changes nothing, so the work and the property save are skipped.
            if (offset.IsZeroLength()) { return; }

            var points = new Point3dCollection();
            var entities = new DBObjectCollection();
            ExplodeBorder(entities, CenterPoint, ref points);

            foreach (TelrarexGripData gripData in grips)
            {
                if (gripData.Id == 0)
                {
                    ContentsPosition = ContentsPosition + offset;
                }
                else if (gripData.Id == 1)
                {

                    // Adds a leader line from ContentsPosition plus the drag offset, snapped to
                    // the angular step.
                    var pt = (gripData.AlternateBasePoint ?? gripData.GripPoint) + offset;
                    pt = ProjectPointOnDiscreteDirection(pt);
                    
                    BaseEntity.AddLeaderLine(pt);
                }
                else
                {
                    // Any other Id is treated as a leader vertex index plus 2; the moved vertex is
                    // snapped before it is stored.
                    var pt = GetLeaderVertex(gripData.Id - 2) + offset;
                    pt = ProjectPointOnDiscreteDirection(pt);
                    SetLeaderVertex(gripData.Id - 2, pt);
                }
            }

            // Writes the changed state back to the stored properties.
            SaveXProp();
        }

        /// <summary>
        /// Projects a point orthogonally onto the line through the first leader's first vertex,
        /// along that leader's discrete direction. If the index is negative, the point is returned
        /// as given.
        /// </summary>
        internal Point3d ProjectPointOnFirstLeaderDirection(Point3d point)
        {
            var i = GetFirstLeaderLineIndex();
            if (i >= 0)
            {
                var direction = GetLeaderDirection(i);
                var unit = new Vector3d(BaseEntity.GetPlane(), directions[direction]).GetNormal();
                var firstVertex = BaseEntity.GetFirstVertex(i);
                return firstVertex + unit * ((point - firstVertex).DotProduct(unit));
            }

            return point;
        }

        /// <summary>
        /// Snaps a point to the nearest of 2·N rays from ContentsPosition, where N is the
        /// AngularStep value. Example: with N 4 the step is 45°, so a vector at 50° lies within
        /// 22.5° of the 45° ray and is projected onto it. With N 0 the point is returned unchanged.
        /// </summary>
        internal Point3d ProjectPointOnDiscreteDirection(Point3d point)
        {
            if ((int)AngularStep == 0)
            {
                return point;
            }

            var points = new Point3dCollection();
            var entities = new DBObjectCollection();
            ExplodeBorder(entities, CenterPoint, ref points);

            var angleStep = Math.PI / (int)AngularStep;
            var commentLeaderVector = point - ContentsPosition;
            var commentLeaderVector2D = commentLeaderVector.Convert2d(BaseEntity.GetPlane());
            var resultDir = Vector2d.XAxis;
            for (var i = 0; i < (int)AngularStep * 2; ++i)
            {
                var d = new Vector2d(Math.Cos(angleStep * i), Math.Sin(angleStep * i));
                // A vector lying exactly halfway between two rays matches neither of them, and the
                // result then stays on the X axis.
                if (commentLeaderVector2D.GetAngleTo(d) < angleStep / 2)
                {
                    resultDir = d;
                }
            }

            var endPointVector = new Vector3d(BaseEntity.GetPlane(), resultDir).GetNormal();
            // The new point keeps the length of the vector's projection onto the chosen ray.
            var resultingPoint = ContentsPosition
                                 + endPointVector * commentLeaderVector.DotProduct(endPointVector);

            return resultingPoint;
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            // Marker 15001 covers the border and text; each leader line is given marker 5001 plus
            // its index further down.
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(15001));
            var entities = new DBObjectCollection();
            var centerPoint = CenterPoint;
            var points = new Point3dCollection();
            if (MaskBackground && !wd.IsDragging && wd.RegenType != RegenType.SaveWorldDrawForProxy)
            {
                points = new Point3dCollection();
            }
            ExplodeBorder(entities, centerPoint, ref points);
            // The mask fills the border polygon with the background colour, except while dragging
            // and when proxy graphics are being saved; the fill type and colour are put back
            // afterwards.
            if (MaskBackground && !wd.IsDragging && wd.RegenType != RegenType.SaveWorldDrawForProxy)
            {
                var fill = wd.SubEntityTraits.FillType;
                var fillColor = wd.SubEntityTraits.TrueColor;
                wd.SubEntityTraits.FillType = FillType.FillAlways;
                wd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(wd);
                wd.Geometry.Polygon(points);
                wd.SubEntityTraits.FillType = fill;
                wd.SubEntityTraits.TrueColor = fillColor;
            }
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                ExplodeText(entities, centerPoint);
            }

            foreach (Entity entity in entities)
            {
                entity.WorldDraw(wd);
                entity.Dispose();
            }

            Point3d endPoint;
            foreach (var leaderIndex in BaseEntity.GetLeaderIndexes())
            {
                foreach (var arrowIndex in BaseEntity.GetLeaderLineIndexes((int)leaderIndex))
                {
                    var firstVertex = BaseEntity.GetFirstVertex((int)arrowIndex);
                    // The border corners are compared in world X and Y. A vertex below the centre
                    // height ends at q or r, and one above ends at p or s, whichever side of the
                    // midpoint it falls on.
                    if (firstVertex.Y < (points[0].Y + points[1].Y)/2)
                    {
                        if (firstVertex.X > ((points[1].X + points[2].X)/2))
                        {
                            endPoint = points[1];
                        }
                        else
                        {
                            endPoint = points[2];
                        }
                    }
                    else
                    {
                        if (firstVertex.X > (points[0].X + points[3].X)/2)
                        {
                            endPoint = points[0];
                        }
                        else
                        {
                            endPoint = points[3];  
                        }
                    }

                    // When ContentsPosition lies right of corner p, as it does at the end of a
                    // comment underline, vertices that are below it or not left of it are drawn to
                    // ContentsPosition instead.
                    if (ContentsPosition.X > points[0].X)
                    {
                        if (firstVertex.Y < ContentsPosition.Y)
                        {
                            endPoint = ContentsPosition;
                        }
                        if (firstVertex.X >= ContentsPosition.X)
                        {
                            endPoint = ContentsPosition;
                        }
                    }

                    var line = new Line(firstVertex, endPoint);
                    wd.SubEntityTraits.SetSelectionMarker(new IntPtr(5001 + (int)arrowIndex));
                    line.WorldDraw(wd);
                    line.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the same border and text as WorldDraw, but each leader line runs from the base
        /// entity's connection point on its -X side to the line's first vertex.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var centerPoint = CenterPoint;
            // Null, so ExplodeBorder does not collect the corners.
            Point3dCollection points = null;
            ExplodeBorder(entitySet, centerPoint, ref points);
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                ExplodeText(entitySet, centerPoint);
            }

            foreach (var leaderIndex in BaseEntity.GetLeaderIndexes())
            {
                foreach (var arrowIndex in BaseEntity.GetLeaderLineIndexes((int)leaderIndex))
                {
                    var line = new Line(BaseEntity.ConnectionPoint(
                                                new Vector3d(BaseEntity.GetPlane(), -Vector2d.XAxis).GetNormal()),
                                        BaseEntity.GetFirstVertex((int)arrowIndex));
                    line.SetPropertiesFrom(BaseEntity);
                    entitySet.Add(line);
                }
            }
        }

        /// <summary>
        /// Picks which of the four directions best matches the vector from the line's last vertex
        /// to its first: among those with a positive dot product, the one at the smallest angle.
        /// Example: (1, 0.1) gives 0. A negative index gives 1, and a vector matching none of them
        /// gives 0.
        /// </summary>
        private int GetLeaderDirection(int index)
        {
            if (index < 0)
            {
                return 1;
            }

            var connectionPoint = BaseEntity.GetFirstVertex(index);
            var firstVertex = BaseEntity.GetLastVertex(index);

            var dir = (connectionPoint - firstVertex).Convert2d(BaseEntity.GetPlane());
            var angle = Math.PI;
            var res = 0;
            for (var i = 0; i < 4; ++i)
            {
                if (dir.DotProduct(directions[i]) > 0)
                {
                    var a = dir.GetAngleTo(directions[i]);
                    if (a < angle)
                    {
                        angle = a;
                        res = i;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Width of the main text, measured from a DBText built with the style's width factor and
        /// oblique angle. Its position is not set, so MaxPoint.X serves as the width. Empty text
        /// gives 0, and the border then sizes from the text height alone.
        /// </summary>
        private double TextWidth
        {
            get
            {
                if (string.IsNullOrEmpty(MainText))
                {
                    return 0;
                }

                var xScale = 1.0;
                var obliquingAngle = 0.0;
                using (var tr = new OpenCloseTransaction())
                {
                    var tsr = tr.GetObject(TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                    xScale = tsr.XScale;
                    obliquingAngle = tsr.ObliquingAngle;
                    tr.Commit();
                }

                using (var acadText = new DBText())
                {
                    acadText.SetDatabaseDefaults();
                    acadText.TextString = MainText;
                    acadText.TextStyleId = BaseEntity.TextStyleId;
                    acadText.Height = ScaledTextHeight;
                    acadText.WidthFactor = xScale;
                    acadText.Oblique = obliquingAngle;

                    return acadText.GeometricExtents.MaxPoint.X;
                }
            }
        }

        /// <summary>
        /// Same measurement as TextWidth, but for the comment at its small height; it is used only
        /// where CommentText is not empty.
        /// </summary>
        private double CommentWidth
        {
            get
            {
                var xScale = 1.0;
                var obliquingAngle = 0.0;
                using (var tr = new OpenCloseTransaction())
                {
                    var tsr = tr.GetObject(TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                    xScale = tsr.XScale;
                    obliquingAngle = tsr.ObliquingAngle;
                    tr.Commit();
                }

                using (var acadText = new DBText())
                {
                    acadText.SetDatabaseDefaults();
                    acadText.TextString = CommentText;
                    acadText.TextStyleId = BaseEntity.TextStyleId;
                    acadText.Height = ScaledTextHeightSmall;
                    acadText.WidthFactor = xScale;
                    acadText.Oblique = obliquingAngle;

                    return acadText.GeometricExtents.MaxPoint.X;
                }
            }
        }

        private void ExplodeText(DBObjectCollection entitySet, Point3d centerPoint)
        {
            var plane = BaseEntity.GetPlane();
            var cs = plane.GetCoordinateSystem();
            var textPlane = new Plane(cs.Origin, plane.Normal);
            // Rotation that lines the text up with the plane's X axis.
            var angle = cs.Xaxis.AngleOnPlane(textPlane);

            var xScale = 1.0;
            var obliquingAngle = 0.0;
            using (var tr = new OpenCloseTransaction())
            {
                var tsr = tr.GetObject(TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                xScale = tsr.XScale;
                obliquingAngle = tsr.ObliquingAngle;
                tr.Commit();
            }

            if (!string.IsNullOrEmpty(MainText))
            {
                // With centred horizontal and base vertical alignment, the baseline sits half a
                // text height below the centre, so the main text is centred in the border.
                var v = -ScaledTextHeight / 2 * cs.Yaxis;
                var acadText = new DBText();
                acadText.SetDatabaseDefaults();
                acadText.TextString = MainText;
                acadText.TextStyleId = BaseEntity.TextStyleId;
                acadText.Height = ScaledTextHeight;
                acadText.WidthFactor = xScale;
                acadText.Oblique = obliquingAngle;
                acadText.Normal = plane.Normal;
                acadText.Rotation = angle;
                acadText.Position = centerPoint + v;
                acadText.SetPropertiesFrom(BaseEntity);
                acadText.HorizontalMode = TextHorizontalMode.TextCenter;
                acadText.VerticalMode = TextVerticalMode.TextBase;
                acadText.AlignmentPoint = centerPoint + v;
                // Lets the text compute its geometry from the alignment point that was set.
                acadText.AdjustAlignment(HostApplicationServices.WorkingDatabase);

                entitySet.Add(acadText);
            }

            if (!string.IsNullOrEmpty(CommentText))
            {
                var halfH = RhombusHeight * .5;
                var o = halfH * Math.Tan(Math.PI / 6);

                var localTextLength = new Vector3d(plane, Vector2d.XAxis).Length;

                var acadText = new DBText();
                acadText.SetDatabaseDefaults();
                acadText.TextString = CommentText;
                acadText.TextStyleId = BaseEntity.TextStyleId;
                acadText.Height = ScaledTextHeightSmall * localTextLength; 
                acadText.WidthFactor = xScale;
                acadText.Oblique = obliquingAngle;
                acadText.Normal = plane.Normal;
                acadText.Rotation = angle;
                // The comment starts at the level of the bottom edge, raised by the vertical
                // offset, and sits right of corner q by the comment indent, so it rests on the
                // underline.
                acadText.Position = centerPoint - halfH * cs.Yaxis + ScaledVerticalCommentIndent * localTextLength * cs.Yaxis + (o + CommentIndent * localTextLength) * cs.Xaxis;
                acadText.SetPropertiesFrom(BaseEntity);
                acadText.HorizontalMode = TextHorizontalMode.TextLeft;
                acadText.VerticalMode = TextVerticalMode.TextBase;
                acadText.AdjustAlignment(HostApplicationServices.WorkingDatabase);

                entitySet.Add(acadText);
            }
        }

        /// <summary>
        /// Adds the four border lines p→q→r→s→p. p and s lie on the top edge, with q and r on the
        /// bottom edge; the sides slant at 60°, matching directions 1 and 3. If vertices is not
        /// null, it receives p, q, r, s in that order. With a comment, an underline is added that
        /// runs right from q and ends at ContentsPosition.
        /// </summary>
        private void ExplodeBorder(DBObjectCollection entitySet, Point3d centerPoint, ref Point3dCollection vertices)
        {
            var halfH = RhombusHeight * .5;
            var o = halfH * Math.Tan(Math.PI / 6);
            var v = halfH * Math.Tan(FIRST_LEADER_ANGLE);

            var cs = BaseEntity.GetPlane().GetCoordinateSystem();
            var ots = cs.Yaxis;
            var toriz = cs.Xaxis;

            var p = centerPoint + ots * halfH + toriz * v;
            var q = centerPoint - ots * halfH + toriz * o;
            var r = centerPoint - ots * halfH - toriz * v;
            var s = centerPoint + ots * halfH - toriz * o;

            var borderLine = new Line(p, q);
            borderLine.SetPropertiesFrom(BaseEntity);
            entitySet.Add(borderLine);

            borderLine = new Line(q, r);
            borderLine.SetPropertiesFrom(BaseEntity);
            entitySet.Add(borderLine);

            borderLine = new Line(r, s);
            borderLine.SetPropertiesFrom(BaseEntity);
            entitySet.Add(borderLine);

            borderLine = new Line(s, p);
            borderLine.SetPropertiesFrom(BaseEntity);
            entitySet.Add(borderLine);
            if (vertices != null)
            {
                vertices.Add(p);
                vertices.Add(q);
                vertices.Add(r);
                vertices.Add(s);
            }

            if (!string.IsNullOrEmpty(CommentText))
            {
                var plane = BaseEntity.GetPlane();
                var localTextLength = new Vector3d(plane, Vector2d.XAxis).Length;

                var indent = CommentIndent + CommentWidth + ScaledHorizontalCommentIndent;
                indent *= localTextLength;
                var b = q + toriz * indent;
                borderLine = new Line(q, b);
                borderLine.SetPropertiesFrom(BaseEntity);
                entitySet.Add(borderLine);
            }
        }

        /// <summary>
        /// Recomputes the next proposed name from this mark's own main text.
        /// </summary>
        internal override void UpdateStaticData()
        {
            RevisionMarkName = MainText;
            IncrementRevisionMarkName();
        }

        /// <summary>
        /// Has an empty body, so this type does no text adjustment here; ExplodeText places the
        /// text relative to CenterPoint.
        /// </summary>
        protected override void AdjustTextLocation()
        {
        }

        /// <summary>
        /// Numbers the leader lines across all leaders in order, the same order GetNumLeaders
        /// counts. An index past the end returns the origin.
        /// </summary>
        private Point3d GetLeaderVertex(int numLeader)
        {
            var i = 0;
            foreach (var leaderIndex in BaseEntity.GetLeaderIndexes())
            {
                foreach (var arrowIndex in BaseEntity.GetLeaderLineIndexes((int)leaderIndex))
                {
                    var v = BaseEntity.GetFirstVertex((int)arrowIndex);
                    if (i == numLeader)
                    {
                        return v;
                    }

                    ++i;
                }
            }

            return new Point3d(0, 0, 0);
        }

        /// <summary>
        /// Sets the first vertex of the line with that flat index; an index past the end changes
        /// nothing.
        /// </summary>
        private void SetLeaderVertex(int numLeader, Point3d p)
        {
            var i = 0;
            foreach (var leaderIndex in BaseEntity.GetLeaderIndexes())
            {
                foreach (var arrowIndex in BaseEntity.GetLeaderLineIndexes((int)leaderIndex))
                {
                    if (i == numLeader)
                    {
                        BaseEntity.SetFirstVertex((int)arrowIndex, p);
                        return;
                    }

                    ++i;
                }
            }
        }

        /// <summary>
        /// Total number of leader lines across all leaders, which is the count of vertex grips from
        /// Id 2 upward.
        /// </summary>
        private int GetNumLeaders()
        {
            var res = 0;
            foreach (var leaderIndex in BaseEntity.GetLeaderIndexes())
            {
                var leadersCount = BaseEntity.GetLeaderLineIndexes((int)leaderIndex).Count;
                res += leadersCount;
            }

            return res;
        }
    }
}
