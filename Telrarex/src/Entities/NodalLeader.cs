/*
 * Wraps an AutoCAD entity as a leader that draws a closed node outline (a circle, or a slot when
 * the radii differ) around a center point, plus a line from the outline's edge to a text block.
 * The text block holds a node name, an optional parenthesized sheet number and an optional
 * address. Grips move the node center, the text position and the node size, and flip the text
 * direction or choose its alignment; MoveGripPointsAt may also flip which side the text reads
 * toward before saving. WorldDraw and Explode share ExplodeLeader for the outline and line
 * geometry. The text parts live in the MText contents and are parsed back on each read, while
 * static fields carry the last-used values, with numeric names counted up for the next leader.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Helpers;
using Telrarex.Common;
using Autodesk.AutoCAD.EditorInput;
using Telrarex.Properties;
using Telrarex.GripPoints;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Represents a nodal leader entity in the drawing.
    /// Nodal leaders are leaders that contain a node marker and a sheet number.
    /// </summary>
    public class NodalLeader : TextualLeader, INodalLeader, INodalTextualLeader, ITextualLeader
    {
        /// <summary>
        /// X and Y radii of the node outline. The default gives a circle of radius 10. The setters
        /// store only absolute values and ignore near-zero input, so both components stay positive.
        /// </summary>
        private Vector2d _nodeSize = new Vector2d(10.0, 10.0);
        
        /// <summary>
        /// Constructor for NodalLeader.
        /// </summary>
        /// <param name="acadEnt">The AutoCAD entity.</param>
        public NodalLeader(Entity acadEnt)
            : base(acadEnt)
        { }

        internal NodalLeader(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        { }

        // Override methods to include grip points.
        // These will allow users to move the node center, node size, or text position individually.
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            // Grips with Ids 0, 1 and 2 are handled by the switch in MoveGripPointsAt. The
            // direction and align grips are separate types that act through their own OnHotGrip.
            Plane P = BaseEntity.GetPlane();
            Vector3d vNormal = P.Normal;

            grips.Add(new TelrarexGripData() { Id = 0, GripPoint = NodeCenter });                           // Node center
            grips.Add(new TelrarexGripData() { Id = 1, GripPoint = ContentsPosition });                     // Text block position
            // The size grip sits at the corner of the node's bounding box, at center plus
            // (XRadius, YRadius) in the leader plane. Because AlternateBasePoint is the center, a
            // drag is measured from the center rather than from this corner.
            grips.Add(new TelrarexGripData() { Id = 2, GripPoint = NodeCenter + 
                new Vector3d(P, new Vector2d(NodeXRadius, NodeYRadius)), AlternateBasePoint = NodeCenter }); // Node size
            Point3d tblockEndPoint = GetTextBlockHelper().GetEndPoint();
            grips.Add(new LeaderTextDirectionGripData { GripPoint = tblockEndPoint, SkipWhenShared = true }); // Text direction
            // The align grip is pushed off the text line's end by the vertical offset plus the
            // text height, perpendicular to the text direction.
            double offset = (ScaledVerticalOffset + BaseEntity.TextHeight);
            Vector3d vTextDir = tblockEndPoint - ContentsPosition;
            vTextDir = vTextDir.GetNormal();
            Vector3d offsetGrip;
            offsetGrip = offset * vTextDir.RotateBy(Math.PI / 2, vNormal);
            // When the text reads leftward (cos < 0), the rotated perpendicular points the other
            // way, so it is negated to keep the grip on the same visual side.
            if (Math.Cos(ContentsRotation) < 0.0)
                offsetGrip *= -1.0;
            grips.Add(new LeaderTextAlignGripData { SkipWhenShared = true, GripPoint = tblockEndPoint + offsetGrip }); // text align
        }
        /// <summary>
        /// The style's vertical text offset times the overall scale, or 0 when the style is not a
        /// NodalLeaderStyle.
        /// </summary>
        private double ScaledVerticalOffset
        {
            get
            {
                NodalLeaderStyle nls = this.Style as NodalLeaderStyle;
                if (nls != null)
                {
                    return (nls.VerticalTextOffset)*_overallScale;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Both vectors run from the contents position to the node center, in plane coordinates. A
        /// positive X means the node lies to the right of the text. Example: old (-5,0) and new
        /// (5,0) with rotation 0 (cos 1 ≥ 0) sets the rotation to π. The reverse switch with
        /// rotation π sets it to 0. The result is always true and the callers ignore it.
        /// </summary>
        internal bool AdjustContentsAttachment(Vector3d vNewLeader, Vector3d vOldLeader)
        {
            Plane p = BaseEntity.GetPlane();
            Vector2d vOld = vOldLeader.Convert2d(p);
            Vector2d vNew = vNewLeader.Convert2d(p);
            //If text is attached to the right of center and the leader switched to
            //left or the text is attached to the left of center and the leader
            //switched to right, we're going to flip the content rotation.
            if (vNew.X > 0.0 && vOld.X <= 0.0 && Math.Cos(ContentsRotation) >= 0.0) ContentsRotation = Math.PI;
            if (vNew.X < 0.0 && vOld.X >= 0.0 && Math.Cos(ContentsRotation) <= 0.0) ContentsRotation = 0;

            return true;
        }
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            foreach (TelrarexGripData grip in grips)
            {
                int nGripIndex = grip.Id;
                switch (nGripIndex)
                {
                    case 0:
                        {
                            // The old vector is built from the current NodeCenter, so the
                            // attachment check has to run before NodeCenter is reassigned.
                            Point3d newPoint = NodeCenter + offset;
                            AdjustContentsAttachment(newPoint - ContentsPosition, NodeCenter - ContentsPosition);
                            NodeCenter = newPoint;
                            break;
                        }
                    case 1:
                        {
                            Point3d newPoint = this.ContentsPosition + offset;
                            // Here the text moves and the node stays put, so the new vector uses
                            // the new contents point against the unchanged center.
                            AdjustContentsAttachment(NodeCenter - newPoint, NodeCenter - ContentsPosition);
                            ContentsPosition = newPoint;
                            break;
                        }
                    case 2:
                        {
                            // Because AlternateBasePoint was set to NodeCenter, this equals
                            // NodeCenter + offset. The relative radii on the next line are
                            // therefore just the drag offset in plane coordinates.
                            Point3d gripViewWorldLocation = (grip.AlternateBasePoint ?? grip.GripPoint) + offset;
                            Vector2d pRelativeRadii = (gripViewWorldLocation - NodeCenter).Convert2d(this.BaseEntity.GetPlane());
                            // π/36 is 5 degrees. Drags within 5 degrees of the diagonal snap to
                            // equal radii, which gives a circle.
                            Vector2d newRadii = DoNodeSnap(pRelativeRadii, Math.PI / 36);
                            this.NodeXRadius = newRadii.X;
                            this.NodeYRadius = newRadii.Y;
                            break;
                        }
                    case 3:
                        {
                            Point3d gripViewWorldLocation = (grip.AlternateBasePoint ?? grip.GripPoint) + offset;
                            Vector2d displacement = (gripViewWorldLocation - this.ContentsPosition).Convert2d(this.BaseEntity.GetPlane());
                            // A drag point at or to the right of the contents position makes the
                            // text read rightward (0); anything to the left makes it read leftward
                            // (π).
                            if (displacement.X >= 0.0)
                            {
                                this.ContentsRotation = 0.0;
                            }
                            else
                            {
                                this.ContentsRotation = Math.PI;
                            }
                            break;
                        }
                }
            }
            // Saved once, after every grip in the collection has been applied.
            this.SaveXProp();
        }

        /// <summary>
        /// Internal method for doing node snapping.
        /// </summary>
        /// <param name="vBnd">The vector to snap.</param>
        /// <param name="dDelta">The angle delta.</param>
        /// <returns>The snapped vector.</returns>
        internal static Vector2d DoNodeSnap(Vector2d vBnd, double dDelta)
        {
            // Only magnitudes matter, so the vector is folded into the first quadrant before its
            // angle to the diagonal is compared.
            vBnd = new Vector2d(Math.Abs(vBnd.X), Math.Abs(vBnd.Y));
            if (vBnd.GetAngleTo(new Vector2d(1.0, 1.0)) < dDelta)
            {
                // Intersecting the 45° ray with the vertical line x = vBnd.X yields (X, X).
                // Example: (10, 10.5) is about 1.4° off the diagonal, which is below 5°, so it
                // becomes (10, 10). The X radius is kept and Y is made equal to it.
                Ray2d r1 = new Ray2d(Point2d.Origin, new Vector2d(1.0, 1.0));
                Line2d l1 = new Line2d(new Point2d(vBnd.X, 0.0), Vector2d.YAxis);
                Point2d[] pts = r1.IntersectWith(l1);
                if (pts != null && pts.Length == 1)
                {
                    vBnd = pts[0] - Point2d.Origin;
                }
            }
            return vBnd;
        }

        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            // Center snap gives the node center and endpoint snap gives the text position. Every
            // other snap mode is handled by the base class.
            if (snapMode == ObjectSnapModes.ModeCenter)
            {
                snapPoints.Add(NodeCenter); // Node center as the center snap point
            }
            else if (snapMode == ObjectSnapModes.ModeEnd)
            {
                snapPoints.Add(ContentsPosition); // Text block position as the end snap point
            }
            else
                base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
        }

        public override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd)
        {
            // The marker tags the text geometry drawn next. It is reset to zero afterwards so the
            // exploded outline and line carry no marker.
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(15001));

            // The text block is drawn here only for MText content. The outline and line below are
            // drawn for every content type.
            if (BaseEntity.ContentType == ContentType.MTextContent)
            {
                TextBlockHelper blk = GetTextBlockHelper();
                blk.CommonDraw(wd);
            }

            wd.SubEntityTraits.SetSelectionMarker(IntPtr.Zero); //Reset our selection marker for all future renders of this thing...

            //Explode ourselves and call WorldDraw on each of the resulting parts.
            using (var entityCollection = new DBObjectCollection())
            {
                // The exploded pieces are temporary objects used only for display, so each is
                // disposed right after it draws.
                ExplodeLeader(entityCollection);
                foreach (Autodesk.AutoCAD.GraphicsInterface.Drawable ent in entityCollection.OfType<Autodesk.AutoCAD.GraphicsInterface.Drawable>())
                {
                    ent.WorldDraw(wd);
                    ent.Dispose();
                }
            }

            return true;
        }

        private void ExplodeLeader(DBObjectCollection entitySet)
        {
            // PointB starts at the node center. If no outline is built (radii too small) or the
            // ray meets no segment, the line runs from the center to the text.
            Point3d PointA = NodeCenter,
                PointC = ContentsPosition,
                PointB = PointA;
            Polyline pl = GetNodeGeometry(BaseEntity.GetPlane(),PointA, NodeXRadius, NodeYRadius);
            if (pl != null)
            {
                // The ray from the center toward the text is tested segment by segment. The first
                // hit found becomes the line's start, so the line begins on the outline instead of
                // inside the node.
                Ray3d r = new Ray3d(PointA, PointC);
                int vertices = pl.NumberOfVertices;
                for (int i = 0; i < vertices; i++)
                {
                    Point3d[] pnts = null;
                    SegmentType st = pl.GetSegmentType(i);
                    if (st == SegmentType.Line) pnts = pl.GetLineSegmentAt(i).IntersectWith(r);
                    else if (st == SegmentType.Arc) pnts = pl.GetArcSegmentAt(i).IntersectWith(r);
                    if (pnts != null && pnts.Length > 0)
                    {
                        PointB = pnts[0];
                        break;
                    }
                }
                // The outline and the line both take layer, color and similar properties from the
                // wrapped entity.
                pl.SetPropertiesFrom(this.BaseEntity);
                entitySet.Add(pl);
            }
            
            Line l = new Line(PointB, PointC);
            l.SetPropertiesFrom(BaseEntity);
            entitySet.Add(l);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            // Text pieces are added first, then the node outline (when it exists), then the leader
            // line.
            TextBlockHelper tb = GetTextBlockHelper();
            tb.Explode(entitySet);
            ExplodeLeader(entitySet);
        }

        public override string EntityName
        {
            get 
            {
                string strSheetNumber = SheetNumber;
                // Example: name "A" with sheet "3" gives "A (3)". Without a sheet number, only the
                // name is returned.
                if (!String.IsNullOrEmpty(strSheetNumber)) return NodeName + " (" + strSheetNumber + ")";
                else return NodeName;
            }
        }

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.NodalLeaderGuid);
        }

        internal static Polyline GetNodeGeometry(Plane P, Point3d ptCenter, double dXRadius, double dYRadius)
        {
            // A null from the 2D builder (radii too small) passes straight through. A null plane
            // leaves the shape centered at the origin of world XY.
            Polyline pl = GetNodeGeometry2d(dXRadius, dYRadius);
            if (pl != null && P != null)
            {
                CoordinateSystem3d ucs = P.GetCoordinateSystem();
                //Now transform from acad ucs to leader plane...
                Matrix3d mat = Matrix3d.AlignCoordinateSystem(
                    Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    ptCenter, ucs.Xaxis, ucs.Yaxis, ucs.Xaxis.CrossProduct(ucs.Yaxis));
                
                pl.TransformBy(mat);
            }
            return pl;
        }

        internal static Polyline GetNodeGeometry2d(double dXRadius, double dYRadius)
        {
            // Either radius at or below the point tolerance gives no outline, and callers must
            // handle the null result.
            if (dXRadius <= Tolerance.Global.EqualPoint) return null;
            if (dYRadius <= Tolerance.Global.EqualPoint) return null;
            // The shape is always built along X using the larger radius, then turned 90° when the
            // Y radius is the larger one.
            bool rotate = dXRadius < dYRadius;
            double r1 = Math.Max(dXRadius, dYRadius), r2 = Math.Min(dXRadius, dYRadius);
            // ssize is half the length of the straight sides. Example: radii 10 and 4 give ssize
            // 6, so the straight sides run from x = -6 to 6 and the end caps reach x = ±10.
            double ssize = r1 - r2;
            Polyline pl = new Polyline();
            pl.Closed = true;
            if (ssize > Tolerance.Global.EqualPoint)
            {
                //Surface node...
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(-ssize, -r2), -1, 0, 0);
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(-ssize, r2), 0, 0, 0);
                // The right cap bulges out to x = ssize + r2. The closing segment back to the
                // first vertex is straight because this vertex's bulge is 0.
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(ssize, r2), -1, 0, 0);
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(ssize, -r2), 0, 0, 0);
            }
            else
            {
                //Regular node...
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(0, -r2), -1, 0, 0);
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(0, r2), -1, 0, 0);
            }
            if (rotate) pl.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
            return pl;
        }

        #region INodalLeader Members

        /// <summary>
        /// Gets or sets the node center point.
        /// </summary>
        public Point3d NodeCenter
        {
            // The node center is stored as the base leader's first connection point.
            get { return this.FirstConnectionPoint; }
            set { FirstConnectionPoint = value; }
        }

        /// <summary>
        /// Gets or sets the X radius of the node.
        /// </summary>
        [XProperty(1041)]
        public double NodeXRadius
        {
            get
            {
                OnProperty();
                return _nodeSize.X;
            }
            set
            {
                OnProperty();
                // Values whose magnitude is below the point tolerance, including zero, are
                // ignored. Negative values are stored as positive.
                if (Math.Abs(value) >= Tolerance.Global.EqualPoint)
                {
                    _nodeSize = new Vector2d(Math.Abs(value), _nodeSize.Y);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Y radius of the node.
        /// </summary>
        [XProperty(1041)]
        public double NodeYRadius
        {
            get
            {
                OnProperty();
                return _nodeSize.Y;
            }
            set
            {
                OnProperty();
                // Same rule as the X radius: near-zero input is ignored and the sign is dropped.
                if (Math.Abs(value) >= Tolerance.Global.EqualPoint)
                {
                    _nodeSize = new Vector2d(_nodeSize.X, Math.Abs(value));
                }
            }
        }

        private string[] GetParts()
        {
            // The first text part holds the name and any trailing "(sheet)". The second part
            // becomes the address in slot 2, and slot 1 stays empty when no sheet is found.
            string[] strRet = Get2TextParts();
            string[] strParts = new string[3] { strRet[0], String.Empty, strRet[1] };
            if (strRet[0].EndsWith(")") && strRet[0].Contains('('))
            {
                //Extract sheet number from node name
                int i = strRet[0].IndexOf('(');
                strParts[0] = strRet[0].Substring(0, i).TrimEnd(' ');
                strParts[1] = strRet[0].Substring(i + 1, strRet[0].Length - i -2);
            }
            //Else, node name does not contain a sheet number.
            return strParts;
        }
        private void SetParts(string strNode, string strSheet, string strAddress)
        {
            // The MText contents are rebuilt in this order: escaped name, then a space only if the
            // name is non-empty, then the sheet in parentheses inside an MText block, then a line
            // break and the escaped address.
            string strRet = TextHelper.EscapeString(strNode);
            if (!String.IsNullOrEmpty(strSheet))
            {
                if (strRet != String.Empty) strRet += " ";
                strRet += MText.BlockBegin.ToUpper() + "(" + TextHelper.EscapeString(strSheet) + ")" + MText.BlockEnd.ToUpper();
            }
            if (!String.IsNullOrEmpty(strAddress))
            {
                strRet += MText.LineBreak.ToUpper();
                strRet += TextHelper.EscapeString(strAddress);
            }
            // The entity's MText is read, its contents replaced, and the result assigned back. The
            // local copy is disposed once the using block ends.
            using (MText p = BaseEntity.MText)
            {
                p.Contents = strRet;
                BaseEntity.MText = p;
            }
            // Runs after the new contents are stored, so the text location is recomputed from the
            // updated text.
            LoadXProp();
            AdjustTextLocation();
        }

        /// <summary>
        /// Gets or sets the node name.
        /// </summary>
        public string NodeName
        {
            get
            {
                String[] s = GetParts();
                return s[0];
            }
            set
            {
                // The current sheet number and address are read from the contents before the
                // rewrite, so only the name changes.
                SetParts(value, SheetNumber, NodeAddress);
                // Records the name for the next leader, and the increment then advances it when it
                // is numeric.
                NodalLeaderNodeName = value;
                IncrementNodeName();
            }
        }

        /// <summary>
        /// Gets or sets the sheet number.
        /// </summary>
        public string SheetNumber
        {
            get
            {
                OnProperty();
                String[] s = GetParts();
                return s[1];
            }
            set
            {
                OnProperty();
                // The name and address are re-read from the current contents so that only the
                // sheet number part is replaced.
                SetParts(NodeName, value, NodeAddress);
                NodalLeaderSheetNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the node address.
        /// </summary>
        public string NodeAddress
        {
            get
            {
                OnProperty();
                String[] s = GetParts();
                return s[2];
            }
            set
            {
                OnProperty();                
                // The name and sheet are kept and only the line after the break is replaced.
                SetParts(NodeName, SheetNumber, value);
                NodalLeaderNodeAddress = value;
            }
        }

        /// <summary>
        /// Increments the node name.
        /// </summary>
        private void IncrementNodeName()
        {
            try
            {
                // Example: "7" becomes "8". A name that Convert.ToInt32 rejects, such as "A1",
                // throws and is swallowed, which leaves the stored name as it is.
                int i = Convert.ToInt32(NodalLeaderNodeName);
                NodalLeaderNodeName = (i + 1).ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// These values are shared by every NodalLeader in the process and are not tied to any one
        /// drawing. They hold the defaults for the next leader; the name starts at "1" and the
        /// other two start empty.
        /// </summary>
        public static string NodalLeaderNodeName = "1";
        public static string NodalLeaderSheetNumber = "";
        public static string NodalLeaderNodeAddress = "";

        #endregion
        private TextBlockHelper GetTextBlockHelper()
        {
            // The name is the main text and the address the secondary text. A non-empty sheet
            // number is added as Text1B wrapped in parentheses.
            TextBlockHelper tb = implGetTextBlockHelper(true, NodeName, NodeAddress);
            String strSheetNumber = SheetNumber;
            if (!String.IsNullOrEmpty(strSheetNumber))
            {
                tb.Text1B = "(" + strSheetNumber + ")";
            }
            return tb;
        }
        protected override TextBoundingBox GetTextBoundingBox()
        {
            Plane P = BaseEntity.GetPlane();
            Vector3d vTextDir, vTextUpVec;

            // The text direction comes from the contents rotation in the leader plane, and the up
            // vector is that direction turned 90° about the plane normal.
            vTextDir = new Vector3d(P, Vector2d.XAxis.RotateBy(ContentsRotation)).GetNormal();
            vTextUpVec = vTextDir.RotateBy(Math.PI / 2, P.Normal).GetNormal();
            // For leftward text, both vectors are negated so that the box corners keep their left,
            // right, bottom and top meaning on the page.
            if (Math.Cos(ContentsRotation) < 0.0)
            {
                vTextUpVec = vTextUpVec.Negate();
                vTextDir = vTextDir.Negate();
            }
            ITextualOffsetsSubStyle subStle = this.Style as ITextualOffsetsSubStyle;
            // This is the plane's X unit vector mapped into 3D, so its length acts as the plane's
            // scale factor.
            var scaleFactor = new Vector3d(P, Vector2d.XAxis).Length;
            double hOffset = subStle.HorizontalTextOffset * this._overallScale * scaleFactor;
            double vOffset = subStle.VerticalTextOffset * this._overallScale * scaleFactor;
            // With an address present, the style's vertical offset is replaced by the difference
            // between the small and the regular text heights.
            if (!String.IsNullOrEmpty(NodeAddress))
            {
                vOffset = TextHeightSmall - TextHeight;
            }
            TextBlockHelper tb = GetTextBlockHelper();
            Point3d[] textBlkBounds = tb.BoundingBox;           
            // The horizontal offset pulls the left and right edges inward, and the vertical offset
            // moves only the bottom corners along the up vector.
            return new TextBoundingBox()
            {
                LeftBottom = textBlkBounds[0] + vTextDir * hOffset + vTextUpVec * vOffset,
                RightBottom = textBlkBounds[1] - vTextDir * hOffset + vTextUpVec * vOffset,
                RightTop = textBlkBounds[2] - vTextDir * hOffset,
                LeftTop = textBlkBounds[3] + vTextDir * hOffset,
            };
        }


        internal override void UpdateStaticData()
        {
            // Copies this leader's values into the shared defaults, then advances a numeric name
            // so the next leader continues the sequence.
            NodalLeader.NodalLeaderNodeName = NodeName;
            NodalLeader.NodalLeaderNodeAddress = NodeAddress;
            NodalLeader.NodalLeaderSheetNumber = SheetNumber;
            IncrementNodeName();
        }

        /// <summary>
        /// Hot grip that mirrors the text direction: rotation r becomes π - r, so 0 becomes π and π
        /// becomes 0. It edits the entity in its own transaction and asks for new grip points so
        /// the grips are rebuilt.
        /// </summary>
        private class LeaderTextDirectionGripData : TelrarexDirectedGripData
        {
            public override ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

                var tm = doc.Database.TransactionManager;

                using (Transaction trans = tm.StartTransaction())
                {
                    DBObject o = trans.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper keyedWrapper = EntityWrapper.GetWrapper((Entity)o);

                    if (keyedWrapper is NodalLeader)
                    {
                        NodalLeader leader = (NodalLeader)keyedWrapper;
                        // Loaded before the rotation is changed and saved right after it.
                        leader.LoadXProp();
                        leader.ContentsRotation = Math.PI - leader.ContentsRotation;
                        leader.SaveXProp();

                    }
                    // The commit happens whether or not the entity turned out to be a NodalLeader.
                    trans.Commit();
                }
                return ReturnValue.GetNewGripPoints;
            }
        }

        /// <summary>
        /// Hot grip that asks for Left, Center or Right and sets the entity's text alignment to
        /// match. If the prompt does not return OK, the alignment is left unchanged, but the save
        /// and commit still run.
        /// </summary>
        private class LeaderTextAlignGripData : TelrarexTextAlignGripData
        {
            public override ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

                Editor ed = doc.Editor;
                var tm = doc.Database.TransactionManager;
                using (Transaction trans = tm.StartTransaction())
                {
                    DBObject o = trans.GetObject(entityId, OpenMode.ForWrite);

                    EntityWrapper keyedWrapper = EntityWrapper.GetWrapper((Entity)o);

                    if (keyedWrapper is NodalLeader)
                    {
                        NodalLeader leader = (NodalLeader)keyedWrapper;
                        leader.LoadXProp();

                        PromptKeywordOptions keywordMenu = new PromptKeywordOptions(Resources.ChooseTextAlignment, "Left Center Right");

                        PromptResult keywordResult = ed.GetKeywords(keywordMenu);
                        if (keywordResult.Status == PromptStatus.OK)
                        {
                            switch (keywordResult.StringResult)
                            {
                                case "Left":
                                    leader.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
                                    break;
                                case "Center":
                                    leader.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
                                    break;
                                case "Right":
                                    leader.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
                                    break;
                                default:
                                    break;
                            }
                        }
                        leader.SaveXProp();

                    }
                    trans.Commit();
                }
                return ReturnValue.GetNewGripPoints;
            }
        }
    }
}
