/*
 * Lays out a shelf-style label: a straight line with up to two texts side by side above it and one
 * text below, placed in a plane at a start point and rotation. The properties hold the inputs, and
 * GenerateGeo rebuilds the whole layout from them on every call. It returns new entities, the far
 * end of the line and a four-corner outline. BoundingBox and GetEndPoint keep only the computed
 * values and dispose the entities, CommonDraw draws them with an optional background mask, and
 * Explode hands them to the caller. TextStyle must name a text style record before any of these is
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Telrarex.Helpers
{
    public class TextBlockHelper
    {
        /// <summary>
        /// Text and Text1B form the upper row, left to right, and Text2 forms the lower row. An
        /// empty string leaves that text out.
        /// </summary>
        private string _text = string.Empty;
        private string _text2 = string.Empty;
        private string _text1b = string.Empty;
        private ObjectId _textstyle = ObjectId.Null;
        /// <summary>
        /// TextHeight sizes Text only; TextHeight2 sizes both Text1B and Text2.
        /// </summary>
        private double _textheight = 1;
        private double _textheight2 = 1;
        private TextAlignmentType _alignment;
        private bool _maskBackground = false;
        /// <summary>
        /// Start of the line in the coordinates of Plane. Rotation is in radians from the plane's X
        /// axis.
        /// </summary>
        private Point2d _position = Point2d.Origin;
        private double _rotation = 0;
        private Plane _plane = new Plane();
        /// <summary>
        /// When set, each generated entity copies its properties through SetPropertiesFrom.
        /// </summary>
        private Entity _Owner = null;
        /// <summary>
        /// HorizontalOffset is the margin at each end of the line, VerticalOffset the clearance
        /// between the line and each text row, and HorizontalGap the space between the two upper
        /// texts.
        /// </summary>
        private double _horizontalOffset = 1.5;
        private double _verticalOffset = .9;
        private double _horizontalGap = 1.0;
        /// <summary>
        /// Suppresses only the line; the texts keep the positions they would have with the line
        /// present.
        /// </summary>
        private bool _drawOnlyTexts = false;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public string Text2
        {
            get { return _text2; }
            set { _text2 = value; }
        }
        public string Text1B
        {
            get { return _text1b; }
            set { _text1b = value; }
        }
        public TextAlignmentType Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId TextStyle
        {
            get { return _textstyle; }
            set { _textstyle = value; }
        }
        public double TextHeight {
            get { return _textheight; }
            set {
                // Heights must be positive, while the offsets and the gap accept zero but reject
                // negatives.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _textheight = value; }
        }
        public double TextHeight2
        {
            get { return _textheight2; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _textheight2 = value;
            }
        }
        public bool MaskBackground
        {
            get { return _maskBackground; }
            set { _maskBackground = value; }
        }
        public Point2d Position
        {
            get { return _position; }
            set { _position = value; }
        }
        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value;}
        }
        public Plane Plane
        {
            get { return _plane; }
            set { _plane = value; }
        }
        public Entity Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }
        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _horizontalOffset = value;
            }
        }
        public double VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _verticalOffset = value;
            }
        }
        public double HorizontalGap
        {
            get { return _horizontalGap; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _horizontalGap = value;
            }
        }
        public bool DrawOnlyTexts
        {
            get { return _drawOnlyTexts; }
            set { _drawOnlyTexts = value; }
        }

        /// <summary>
        /// Toggles left/right alignment only, keeping the other one unchanged.
        /// </summary>
        public static TextAlignmentType ToggleAlignmentLeftRight(TextAlignmentType TA)
        {
            switch (TA) {
                case TextAlignmentType.LeftAlignment: TA = TextAlignmentType.RightAlignment; break;
                case TextAlignmentType.RightAlignment: TA = TextAlignmentType.LeftAlignment; break;
            };
            return TA;
        }

        /// <summary>
        /// Corners come in the order start, end, raised end, raised start, so they form a closed
        /// outline. The entities built along the way are disposed at once.
        /// </summary>
        public Point3d[] BoundingBox
        {
            get {
                var pt = default(Point3d);
                var boundingBoxCorners = default(Point3d[]);
                var ents = new List<Entity> ();
                GenerateGeo(ref ents, out pt, out boundingBoxCorners);
                ents.ForEach(e => e.Dispose());
                return boundingBoxCorners;
            }
        }

        /// <summary>
        /// The mask is skipped while dragging and when saving proxy graphics. It is drawn before
        /// the entities, so it lies beneath them.
        /// </summary>
        public virtual void CommonDraw(Autodesk.AutoCAD.GraphicsInterface.CommonDraw cd)
        {
            var pt = default(Point3d);
            var boundingBoxCorners = default(Point3d[]);
            var ents = new List<Entity>();
            GenerateGeo(ref ents, out pt, out boundingBoxCorners);
            if (MaskBackground &&
                !cd.IsDragging &&
                Autodesk.AutoCAD.GraphicsInterface.RegenType.SaveWorldDrawForProxy != cd.RegenType
                )
            {
                // Fill type and colour are saved and restored so that the mask settings do not
                // carry over to the entities drawn next.
                Autodesk.AutoCAD.GraphicsInterface.FillType originalFT = cd.SubEntityTraits.FillType;
                Autodesk.AutoCAD.Colors.EntityColor originalColor = cd.SubEntityTraits.TrueColor;
                cd.SubEntityTraits.FillType = Autodesk.AutoCAD.GraphicsInterface.FillType.FillAlways;
                cd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(cd);
                cd.RawGeometry.Polygon(new Point3dCollection(boundingBoxCorners));
                cd.SubEntityTraits.FillType = originalFT;
                cd.SubEntityTraits.TrueColor = originalColor;
            }
            ents.ForEach(DrawHelper.DrawDisposeAction(cd));
        }

        /// <summary>
        /// The entities are added to entitySet and not disposed, so the caller takes them over.
        /// </summary>
        public virtual void Explode(DBObjectCollection entitySet)
        {
            var pt = default(Point3d);
            var boundingBoxCorners = default(Point3d[]);
            var ents = new List<Entity>();
            GenerateGeo(ref ents, out pt, out boundingBoxCorners);
            foreach (Entity ent in ents)
            {
                entitySet.Add(ent);
            }
            return;
        }

        /// <summary>
        /// Disposal runs in finally, so an exception during layout still releases whatever was
        /// built.
        /// </summary>
        public virtual Point3d GetEndPoint()
        {
            var pt = default(Point3d);
            var boundingBoxCorners = default(Point3d[]);
            var ents = new List<Entity>();
            try
            {
                GenerateGeo(ref ents, out pt, out boundingBoxCorners);
            }
            finally
            {
                foreach (Entity ent in ents)
                {
                    ent.Dispose();
                }
            }
            return pt;
        }

        /// <summary>
        /// Builds everything in one pass. Entities that reach ents belong to the caller, and
        /// anything not handed over, including after an exception, is disposed in finally.
        /// </summary>
        private void GenerateGeo(ref List<Entity> ents, out Point3d ptEndPoint, out Point3d[] aBBox)
        {
            aBBox = null;
            Autodesk.AutoCAD.DatabaseServices.Line link = null;
            DBText[] texts = new DBText[3];
            try
            {
                double[] textWidth = new double[3];
                double XScaleFactor = 1.0;
                double ObliqueAngle = 0.0;
                // The style's width factor and obliquing angle are copied onto each text, so the
                // widths measured below include the style's stretch and slant.
                using (var ot=new OpenCloseTransaction())
                {
                    var ts = ot.GetObject(TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                    XScaleFactor = ts.XScale;
                    ObliqueAngle = ts.ObliquingAngle;
                    ot.Commit();
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    texts[0] = new DBText()
                    {
                        TextStyleId = TextStyle,
                        Height = TextHeight,
                        TextString = Text,
                        WidthFactor = XScaleFactor,
                        Oblique = ObliqueAngle
                    };
                    // The text still sits at the origin, so the maximum X of its extents serves as
                    // its width from the insertion point.
                    textWidth[0] = texts[0].GeometricExtents.MaxPoint.X;
                }
                if (!string.IsNullOrEmpty(Text1B))
                {
                    texts[1] = new DBText()
                    {
                        TextStyleId = TextStyle,
                        Height = TextHeight2,
                        TextString = Text1B,
                        WidthFactor = XScaleFactor,
                        Oblique = ObliqueAngle
                    };
                    textWidth[1] = texts[1].GeometricExtents.MaxPoint.X;
                }
                if (!string.IsNullOrEmpty(Text2))
                {
                    texts[2] = new DBText()
                    {
                        TextStyleId = TextStyle,
                        Height = TextHeight2,
                        TextString = Text2,
                        WidthFactor = XScaleFactor,
                        Oblique = ObliqueAngle
                    };
                    textWidth[2] = texts[2].GeometricExtents.MaxPoint.X;
                }

                bool bUpString = texts[0] != null && texts[1] != null;
                double[] txtWidthUpDn = { textWidth[0] + textWidth[1], textWidth[2] };
                if (bUpString) {
                    txtWidthUpDn[0] += HorizontalGap;
                }
                double maxTextWidth = Math.Max(txtWidthUpDn[0], txtWidthUpDn[1]);
                double shelfLength = maxTextWidth + 2* HorizontalOffset;

                var VecToUse = new Vector3d(Plane, Vector2d.XAxis.RotateBy(Rotation)).GetNormal();
                Point3d ptStart = new Point3d(Plane, Position);
                // Taken before the flip below, so the end point is always Position moved by
                // shelfLength along the rotated direction.
                Point3d ptE = ptStart + (VecToUse*shelfLength);
                ptEndPoint = ptE;
                // When the direction points into the left half-plane, the layout starts at the far
                // end and runs backwards, so the texts read left to right rather than upside down.
                // The line itself is the same either way.
                bool bTurnDir = Math.Cos(Rotation) < 0.0;
                if (!this.DrawOnlyTexts)
                {
                    link = new Line(ptStart, ptStart + (shelfLength * VecToUse));
                }
                if (bTurnDir)
                {
                    ptStart += VecToUse * shelfLength;
                }
                if (bTurnDir) { VecToUse = VecToUse.Negate(); }
                // A quarter turn about the plane normal from the reading direction, pointing to
                // the side of the upper row.
                var OffsetVector = VecToUse.RotateBy(Math.PI/2, Plane.Normal).GetNormal();
                // All four corners start on the line. They move up by the larger text height plus
                // VerticalOffset only when the upper row has text, and down by TextHeight2 plus
                // VerticalOffset only when the lower row has text.
                aBBox = new Point3d[4] {
                    ptStart,
                    ptStart + (VecToUse*shelfLength),
                    ptStart + (VecToUse*shelfLength),
                    ptStart
                    };
                if (txtWidthUpDn[0] > 0)
                {
                    double vert_offset = this.VerticalOffset + Math.Max(TextHeight, TextHeight2);
                    aBBox[2] += OffsetVector * vert_offset;
                    aBBox[3] += OffsetVector * vert_offset;
                }
                if (txtWidthUpDn[1] > 0)
                {
                    double vert_offset = this.VerticalOffset + TextHeight2;
                    aBBox[0] -= OffsetVector * vert_offset;
                    aBBox[1] -= OffsetVector * vert_offset;
                }
                if (ents!=null)
                {
                    double[] aTextStartPos = new double[3];
                    // Start positions are distances along the line from ptStart. With the example
                    // widths, left gives 1.5, 12.5 and 1.5 for Text, Text1B and Text2; right gives
                    // 1.5, 12.5 and 10.5; center gives 1.5, 12.5 and 6. Any other value leaves all
                    // three at 0.
                    switch (Alignment)
                    {
                        case TextAlignmentType.LeftAlignment:
                            {
                                aTextStartPos[0] =
                                aTextStartPos[2] =
                                    this.HorizontalOffset;
                                aTextStartPos[1] =
                                    aTextStartPos[0] +
                                    textWidth[0] +
                                    (bUpString ? this.HorizontalGap : 0.0);
                            }
                            break;
                        case TextAlignmentType.RightAlignment:
                            {
                                aTextStartPos[0] =
                                aTextStartPos[1] =
                                aTextStartPos[2] =
                                    this.HorizontalOffset + maxTextWidth;
                                aTextStartPos[0] -= txtWidthUpDn[0];
                                aTextStartPos[1] -= textWidth[1];
                                aTextStartPos[2] -= txtWidthUpDn[1];
                            }
                            break;
                        case TextAlignmentType.CenterAlignment:
                            {
                                aTextStartPos[0] =
                                aTextStartPos[1] =
                                aTextStartPos[2] =
                                    this.HorizontalOffset + maxTextWidth / 2.0;
                                aTextStartPos[0] -= txtWidthUpDn[0] / 2;
                                aTextStartPos[1] += txtWidthUpDn[0] / 2 - textWidth[1];
                                aTextStartPos[2] -= txtWidthUpDn[1] / 2;
                            }
                            break;
                    }
                    // Baseline offsets across the line: the upper texts sit VerticalOffset above
                    // it, and Text2 is lowered by its own height so its top stays VerticalOffset
                    // below.
                    double[] aTextStartPosFlagPole = new double[3] {
                        VerticalOffset,
                        VerticalOffset,
                        -(VerticalOffset + this.TextHeight2)
                    };
                    Plane ppp = new Plane(ptStart, Plane.Normal);
                    // The text rotation follows the reading direction after any flip, measured in
                    // a plane through ptStart with the same normal.
                    double baseRotation = VecToUse.AngleOnPlane(ppp);
                    for (int iTextEnt = 0; iTextEnt < texts.Length; iTextEnt++)
                    {
                        if (texts[iTextEnt] == null)
                        {
                            continue;
                        }
                        texts[iTextEnt].Normal = Plane.Normal;
                        texts[iTextEnt].Rotation = baseRotation;
                        texts[iTextEnt].Position =
                            ptStart +
                            VecToUse * aTextStartPos[iTextEnt] +
                            OffsetVector * aTextStartPosFlagPole[iTextEnt]
                            ;
                        ents.Add(texts[iTextEnt]);
                        // Clearing the slot passes ownership to ents, so finally does not dispose
                        // a returned text; the line is handled the same way below.
                        texts[iTextEnt] = null;
                    }
                    if (link != null)
                    {
                        ents.Add(link);
                        link = null;
                    }
                    if (Owner != null)
                    {
                        foreach (var ent in ents)
                        {
                            ent.SetPropertiesFrom(Owner);
                        }
                    }
                }
            }
            finally
            {
                for (int i = 0; i < texts.Length; i++)
                {
                    if (texts[i] != null)
                    {
                        texts[i].Dispose();
                    }
                }
                if (link != null)
                {
                    link.Dispose();
                }
            }
        }

    }
}
