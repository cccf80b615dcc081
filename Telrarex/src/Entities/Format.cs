/*
 * Models a paper drawing frame as a block reference. Its settings are a designation from 0 to 5,
 * with sizes made by halving a 1189 by 841 mm sheet, plus a multiplicity that stretches one side,
 * an orientation and a choice of which side to stretch. Static helpers turn these settings into
 * whole-millimetre sheet sizes and into inner and outer frame rectangles, dividing millimetre
 * values by LayoutScale, which is 25.4 when the current paper-space layout plots in inches. Create
 * builds a new block definition holding two frame polylines and two text labels, inserts a
 * reference at the layout's printable lower-left corner and wraps it. On an instance, each
 * property setter stores its value and, unless loading, calls UpdateBaseObject, which finds the
 * polylines and texts in the definition and rewrites their points and strings. LayoutScale and
 * Layout are cached in static fields until UpdateLayoutInfo clears them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Telrarex.Commands;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using Telrarex.Properties;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Wrapper around the BlockReference that shows the frame; the instance fields hold the sheet
    /// settings, and the block definition's contents are regenerated from them whenever a setting
    /// changes outside loading.
    /// </summary>
    public class Format : ExactWrapper<BlockReference>, IFormat
    {
        /// <summary>
        /// Largest multiplicity allowed per designation, indexed 0 to 5: designation 4 allows up to
        /// 9, designation 5 only 1. Read by IsValidMultiplicity.
        /// </summary>
        private static readonly int[] s_maxMult = { 3, 4, 5, 7, 9, 1 };

        /// <summary>
        /// NaN marks the cached scale as not yet computed; LayoutScale fills it on first read and
        /// UpdateLayoutInfo puts NaN back.
        /// </summary>
        private static double s_layoutScale = Double.NaN;

        /// <summary>
        /// Layout captured during the same computation; stays null when the current layout is model
        /// space or its id is null.
        /// </summary>
        private static Layout s_layout = null;

        // Вертикальный размер формата A0 в мм
        private const double A0Max = 1189;

        // Горизонтальный размер формата A0 в мм
        private const double A0Min = 841;

        /// <summary>
        /// Divisor applied to every millimetre value before it becomes a drawing coordinate: 25.4
        /// when the current non-model layout uses inch paper units, otherwise 1.0. It is computed
        /// once and reused until UpdateLayoutInfo, so a later switch of current layout is not seen
        /// before that call.
        /// </summary>
        internal static double LayoutScale
        {
            get
            {
                if (Double.IsNaN(s_layoutScale))
                {
                    // Defaults are set before the lookup so model space, a null layout id or a
                    // null layout all leave scale 1.0 and no layout.
                    s_layoutScale = 1.0;
                    s_layout = null;

                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    // TransactionManager.GetObject below works through the transaction already
                    // open on the database, so this getter expects one to be active.
                    TransactionManager tm = db.TransactionManager;

                    string stCurLayout = LayoutManager.Current.CurrentLayout;
                    // Model space keeps scale 1.0 and no layout.
                    if (stCurLayout != "Model")
                    {
                        ObjectId id = LayoutManager.Current.GetLayoutId(stCurLayout);
                        if (!id.IsNull)
                        {
                            Layout objLayout = (Layout)tm.GetObject(id, OpenMode.ForRead);
                            if (objLayout != null)
                            {
                                s_layout = objLayout;

                                Autodesk.AutoCAD.Geometry.Point2d originPt = objLayout.PlotOrigin;
                                Extents2d marginsExtents = objLayout.PlotPaperMargins;
                                Vector2d margins = new Vector2d(-marginsExtents.MinPoint.X, -marginsExtents.MinPoint.Y);

                                // Only inch paper units change the scale, to 25.4 mm per inch;
                                // millimetres and any other unit keep 1.0. With inches, an inner
                                // left margin of 20 mm becomes 20 / 25.4 ≈ 0.787 drawing units.
                                switch (objLayout.PlotPaperUnits)
                                {
                                    case PlotPaperUnit.Inches:
                                        s_layoutScale = 25.4;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                return s_layoutScale;
            }
        }

        /// <summary>
        /// The layout is captured only inside the LayoutScale computation, so reading this property
        /// triggers that computation first when the cache is empty; null in model space.
        /// </summary>
        internal static Layout Layout
        {
            get
            {
                if (Double.IsNaN(s_layoutScale)) s_layoutScale = LayoutScale;
                return s_layout;
            }
        }

        /// <summary>
        /// Clears both caches so the next read of LayoutScale or Layout inspects the current layout
        /// again.
        /// </summary>
        internal static void UpdateLayoutInfo()
        {
            s_layoutScale = Double.NaN;
            s_layout = null;
        }

        /// <summary>
        /// Needs an open top transaction on the active document's database, because the block
        /// definition is built through TopTransaction. Returns null when no definition id is
        /// obtained; otherwise the new reference is already in the current space and wrapped.
        /// </summary>
        internal static Format Create(FormatData data)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;

            // A new block definition is built per call, so every format owns its own definition.
            ObjectId id = GetBlockTableRecordId(data);
            if (!id.IsNull)
            {
                // The definition's geometry starts at its own 0,0, so inserting here puts the
                // sheet's lower-left on the printable corner of the layout, or on the origin in
                // model space.
                Autodesk.AutoCAD.Geometry.Point2d lowerLeft = LeftDownCorner();
                Point3d center = new Point3d(lowerLeft.X, lowerLeft.Y, 0.0);
                BlockReference blockReference = new BlockReference(center, id);

                //Дабавляем его в модель
                var ms = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(blockReference);
                tm.AddNewlyCreatedDBObject(blockReference, true);

                //Создаем объект формата
                Format format = new Format(blockReference, data);

                // Annotative references (any state other than False) take the database's overall
                // scale before the properties are saved.
                if (blockReference.Annotative != AnnotativeStates.False) format.OverallScale = SibCommands.GetOverallScale(db);

                // The data constructor already saved once; this second save runs after
                // OverallScale may have changed.
                format.SaveXProp();

                return format;
            }
            return null;
        }
        /// <summary>
        /// Long side of a designation in mm before rounding. An even d halves 1189 d/2 times, and
        /// an odd d halves 841 (d−1)/2 times, with integer division in the exponent. For 0 to 5
        /// this gives 1189, 841, 594.5, 420.5, 297.25 and 210.25.
        /// </summary>
        private static double FractionalMaxSide(int designation)
        {
            double betweenPower;
            if ((designation & 1) == 0)
            {
                betweenPower = Math.Pow(2, designation / 2);
                return A0Max / betweenPower;
            }
            else
            {
                double outOfpower = Math.Pow(2, (designation - 1) / 2);
                return A0Min / outOfpower;
            }
        }
        /// <summary>
        /// Short side of a designation in mm. An even d halves 841 d/2 times, and an odd d halves
        /// 1189 (d+1)/2 times. For 0 to 5 this gives 841, 594.5, 420.5, 297.25, 210.25 and 148.625,
        /// so each short side equals the next designation's long side.
        /// </summary>
        private static double FractionalMinSide(int designation)
        {
            double betweenPower;
            if ((designation & 1) == 0)
            {
                betweenPower = Math.Pow(2, designation / 2);
                return A0Min / betweenPower;
            }
            else
            {
                double outOfpower = Math.Pow(2, (designation + 1) / 2);
                return A0Max / outOfpower;
            }
        }
        /// <summary>
        /// Truncates to whole mm after a tiny nudge, so a value left just under an integer by
        /// floating point does not drop by one; 594.5 becomes 594 and 420.5 becomes 420.
        /// </summary>
        internal static int MaxSide(int designation)
        {
            double fMaxSide = FractionalMaxSide(designation);

            return (int)(fMaxSide + 0.0001);
        }
        /// <summary>
        /// Same truncation for the short side: 148.625 becomes 148.
        /// </summary>
        internal static int MinSide(int designation)
        {
            double fMinSide = FractionalMinSide(designation);

            return (int)(fMinSide + 0.0001);
        }
        /// <summary>
        /// Finds the designation whose truncated long side equals maxSize exactly, scanning 0 to 5.
        /// Long sides shrink with d, so once one is below maxSize no later one can match and −1 is
        /// returned. Example: 420 gives 3; 500 stops at d = 3 (420 &lt; 500) with −1; 100 runs out
        /// the loop and also gives −1.
        /// </summary>
        internal static int GetDesignation(double maxSize)
        {
            int d = 0;
            while (d < 6)
            {
                double size = MaxSide(d);

                if (size == maxSize) return d;
                if (size < maxSize) return -1;

                d++;
            }

            return -1;
        }
        /// <summary>
        /// Multiplies one side by mult. By short side, the short side is multiplied and the long
        /// side kept; otherwise the long side is multiplied. varSide is not always the smaller
        /// result.
        /// </summary>
        internal static void GetSizes(int designation, int mult, bool byShortSide, out int varSide, out int constSide)
        {
            double fMinSide = FractionalMinSide(designation);
            double fMaxSide = FractionalMaxSide(designation);

            if (byShortSide)
            {
                // Designation 4, mult 3 by short side: 210.25 × 3 = 630.75 truncates to 630, with
                // 297 kept; by long side it would be 210 and 297.25 × 3 = 891.75 → 891.
                varSide = (int)(fMinSide * mult + 0.0001);
                constSide = (int)(fMaxSide + 0.0001);
            }
            else
            {
                varSide = (int)(fMinSide + 0.0001);
                constSide = (int)(fMaxSide * mult + 0.0001);
            }
        }
        /// <summary>
        /// Orders the two sides, then gives the longer one to x for landscape or to y for portrait.
        /// Designation 4, mult 3, by short side, landscape yields x 630 and y 297.
        /// </summary>
        internal static void GetSizes(FormatData data, out int xSide, out int ySide)
        {
            int varSide, constSide;
            GetSizes(data.Number, data.Multiplicity, data.ByShortSide, out varSide, out constSide);

            int minSide = Math.Min(varSide, constSide);
            int maxSide = Math.Max(varSide, constSide);

            if (data.IsLandscape)
            {
                xSide = maxSide;
                ySide = minSide;
            }
            else
            {
                ySide = maxSide;
                xSide = minSide;
            }
        }
        /// <summary>
        /// Inner frame rectangle relative to the block origin: a 20 mm margin on the left and 5 mm
        /// on the other sides, all divided by LayoutScale. A portrait 210 by 297 sheet gives x
        /// 20..205 and y 5..292.
        /// </summary>
        internal static void GetCorners(FormatData data, out double xMin, out double xMax, out double yMin, out double yMax)
        {
            int xSide, ySide;
            GetSizes(data, out xSide, out ySide);

            xMin = 20;
            xMax = xSide - 5;
            yMin = 5;
            yMax = ySide - 5;

            double k = LayoutScale;

            // Division skipped when no unit conversion applies.
            if (k != 1.0)
            {
                xMin /= k;
                xMax /= k;
                yMin /= k;
                yMax /= k;
            }
        }
        /// <summary>
        /// The same inner rectangle shifted by origin. Origin is already in drawing units, so it is
        /// multiplied by LayoutScale before the mm offsets are added and divided back afterwards,
        /// leaving origin + offset / LayoutScale.
        /// </summary>
        internal static void GetCorners(Autodesk.AutoCAD.Geometry.Point2d origin, FormatData data, out double xMin, out double xMax, out double yMin, out double yMax)
        {
            double k = LayoutScale;
            int xSide, ySide;
            GetSizes(data, out xSide, out ySide);

            xMin = k * origin.X + 20;
            xMax = k * origin.X + xSide - 5.0;
            yMin = k * origin.Y + 5.0;
            yMax = k * origin.Y + ySide - 5.0;

            if (k != 1.0)
            {
                xMin /= k;
                xMax /= k;
                yMin /= k;
                yMax /= k;
            }
        }
        /// <summary>
        /// Full sheet rectangle without margins, with the same origin handling; for 210 by 297 at
        /// origin 0 it spans 0..210 by 0..297.
        /// </summary>
        internal static void GetOuterCorners(Autodesk.AutoCAD.Geometry.Point2d origin, FormatData data, out double xMin, out double xMax, out double yMin, out double yMax)
        {
            double k = LayoutScale;
            int xSide, ySide;
            GetSizes(data, out xSide, out ySide);

            xMin = k * origin.X;
            xMax = k * origin.X + xSide;
            yMin = k * origin.Y;
            yMax = k * origin.Y + ySide;

            if (k != 1.0)
            {
                xMin /= k;
                xMax /= k;
                yMin /= k;
                yMax /= k;
            }
        }

        /// <summary>
        /// The designation must be 0..5 and mult must run from 1 up to s_maxMult; 2 is accepted
        /// only with designation 0. So (4, 9) is valid, while (4, 2) and (5, 2) are not.
        /// </summary>
        internal static bool IsValidMultiplicity(int designation, int mult)
        {
            if ((designation < 0) || (designation > 5) || (mult < 1)) return false;
            int maxMult = s_maxMult[designation];
            if (mult > maxMult) return false;
            if ((mult == 2) && (designation != 0)) return false;

            return true;
        }

        /// <summary>
        /// Multiplicity choices per designation. The extended set adds −1 and 2, which the
        /// Multiplicity setter may turn into a change of designation instead of a stored value.
        /// Designations outside 0..5 get an empty array.
        /// </summary>
        internal static int[] GetValidMultiplicity(int designation, bool extended)
        {
            if (extended) // множество Е1
            {
                switch (designation)
                {
                    case 0:
                        return new int[] { -1, 1, 2, 3 };
                    case 1:
                        return new int[] { -1, 1, 2, 3, 4 };
                    case 2:
                        return new int[] { -1, 1, 2, 3, 4, 5 };
                    case 3:
                        return new int[] { -1, 1, 2, 3, 4, 5, 6, 7 };
                    case 4:
                        return new int[] { -1, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                    case 5:
                        return new int[] { 1, 2 };
                }
            }
            else // множество Е
            {
                switch (designation)
                {
                    case 0:
                        return new int[] { 1, 2, 3 };
                    case 1:
                        return new int[] { 1, 3, 4 };
                    case 2:
                        return new int[] { 1, 3, 4, 5 };
                    case 3:
                        return new int[] { 1, 3, 4, 5, 6, 7 };
                    case 4:
                        return new int[] { 1, 3, 4, 5, 6, 7, 8, 9 };
                    case 5:
                        return new int[] { 1 };
                }
            }
            return new int[0];
        }

        /// <summary>
        /// Public shortcut returning the extended set.
        /// </summary>
        public static int[] GetValidMultiplicity(int designation)
        {
            return GetValidMultiplicity(designation, true);
        }

        internal static string GetValidMultiplicityString(int designation, string delim, bool extended)
        {
            return GetValidMultiplicityString(designation, "", delim, extended);
        }

        /// <summary>
        /// Joins the set with prefix before each entry and delim between entries. Designation 1,
        /// extended, with delim ";" gives "-1;1;2;3;4", and an empty set gives "".
        /// </summary>
        internal static string GetValidMultiplicityString(int designation, string prefix, string delim, bool extended)
        {
            int[] mult = GetValidMultiplicity(designation, extended);
            if (mult.Length == 0) return "";
            string result = prefix + mult[0].ToString();
            for (int i = 1; i < mult.Length; i++) result += delim + prefix + mult[i].ToString();

            return result;
        }

        /// <summary>
        /// Infers designation and orientation from a rectangle's corners. Wider than tall means
        /// landscape; otherwise, including a square, the sides are swapped so x is the longer one.
        /// That side must equal a truncated long side exactly, or false is returned with both ref
        /// values unchanged. Example: 297 by 210 gives designation 4, landscape.
        /// </summary>
        internal static bool GetDefaultParams(Autodesk.AutoCAD.Geometry.Point2d minPoint,
                                              Autodesk.AutoCAD.Geometry.Point2d maxPoint,
                                              ref int designation,
                                              ref bool isLandscape)
        {
            bool landscape = false;

            double x = maxPoint.X - minPoint.X;
            double y = maxPoint.Y - minPoint.Y;

            if (x > y)
            {
                landscape = true;
            }
            else
            {
                landscape = false;

                double buf = x;
                x = y;
                y = buf;
            }

            int number = GetDesignation(x);
            if (number == -1)
                return false;
            designation = number;
            isLandscape = landscape;

            return true;
        }

        /// <summary>
        /// Returns the id of a block definition drawing this format, built in the active document's
        /// top transaction, which must exist. Contents are written in this order: inner frame,
        /// outer frame, format label, copy label. UpdateBaseObject later finds them again as two
        /// polylines and two texts.
        /// </summary>
        private static ObjectId GetBlockTableRecordId(FormatData data)
        {
            // A fresh GUID per call gives each definition its own name; if the name is already
            // present, its id is returned without building anything.
            string name = "Telrarex.Format{" + Guid.NewGuid().ToString() + "}";

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Transaction trans = doc.TransactionManager.TopTransaction;

            ObjectId id = new ObjectId();

            var bt = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            BlockTableRecord btr = null;
            if (bt.Has(name))
            {
                id = bt[name];
            }
            else
            {
                // The table was opened for read; it must be upgraded to write before Add.
                bt.UpgradeOpen();

                // ByBlock color for every entity in the definition, so they follow the reference's
                // color.
                Autodesk.AutoCAD.Colors.EntityColor ec = new Autodesk.AutoCAD.Colors.EntityColor(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock);
                Autodesk.AutoCAD.Colors.Color col = Autodesk.AutoCAD.Colors.Color.FromEntityColor(ec);

                btr = new BlockTableRecord();
                btr.Name = name;
                bt.Add(btr);
                doc.TransactionManager.AddNewlyCreatedDBObject(btr, true);

                double xMin, xMax, yMin, yMax;
                // Inner frame placed relative to the definition's own origin.
                GetCorners(Autodesk.AutoCAD.Geometry.Point2d.Origin, data, out xMin, out xMax, out yMin, out yMax);
                FormatStyle formatStyle = (FormatStyle)StyleManager.GetDefaultStyle(typeof(Format));

                // Closed rectangle as five vertices, the last repeating the first, in the order
                // lower-left, lower-right, upper-right, upper-left. UpdateBaseObject rewrites
                // these same five indices in that order.
                Polyline frame = new Polyline();
                frame.Linetype = SymbolUtilityServices.LinetypeContinuousName;
                frame.LineWeight = formatStyle.InternalLineWeight;
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMin), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMax), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMax), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin), 0.0);

                frame.Color = col;
                btr.AppendEntity(frame);
                doc.TransactionManager.AddNewlyCreatedDBObject(frame, true);


                // The inner right edge is kept before the out values are overwritten by the outer
                // rectangle; both labels are positioned from it.
                double rightX = xMax;

                GetOuterCorners(Autodesk.AutoCAD.Geometry.Point2d.Origin, data, out xMin, out xMax, out yMin, out yMax);

                frame = new Polyline();
                frame.Linetype = SymbolUtilityServices.LinetypeContinuousName;
                // The outer sheet edge takes the style's external line weight, the inner frame its
                // internal one.
                frame.LineWeight = formatStyle.ExternalLineWeight;
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMin), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMax), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMax), 0.0);
                PolylineHelper.AddPointToPolyline(frame, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin), 0.0);

                frame.Color = col;
                btr.AppendEntity(frame);
                doc.TransactionManager.AddNewlyCreatedDBObject(frame, true);

                ObjectId fontId;
                fontId = new ObjectId();
                DBText dbText = new DBText();
                dbText.TextString = data.FormatText;

                // If fontId comes back null, the text keeps the DBText defaults for style, width
                // factor and oblique angle.
                MLeaderWrapper.SetTextStyleName("GOST-2.304_Type-B", ref fontId, dbText);
                if (!fontId.IsNull)
                {
                    double xScale = 1.0,
                           angle = 0.0;
                    // A separate OpenCloseTransaction reads the style record so its width factor
                    // and obliquing angle can be copied onto this text.
                    using (var trans1 = new OpenCloseTransaction())
                    {
                        try
                        {
                            var fontRec = trans1.GetObject(fontId, OpenMode.ForRead) as TextStyleTableRecord;
                            xScale = fontRec.XScale;
                            angle = fontRec.ObliquingAngle;
                        }
                        finally { trans1.Commit(); }
                    }
                    dbText.TextStyleId = fontId;
                    dbText.WidthFactor = xScale;
                    dbText.Oblique = angle;
                }

                // Labels sit at y = 1, below the inner border (which is at y = 5), at 50 and 120
                // units left of the inner right edge. These offsets are divided by
                // LayoutScale, like the frame.
                dbText.Position = new Point3d(rightX - 50 / LayoutScale, 1 / LayoutScale, 0);

                // Text height of 3 mm, scaled like the positions.
                dbText.Height = 3 / LayoutScale;

                dbText.Color = col;

                btr.AppendEntity(dbText);
                doc.TransactionManager.AddNewlyCreatedDBObject(dbText, true);


                // The second label holds the copy text, placed 120 units left of the inner right
                // edge, 70 further left than the format label.
                dbText = new DBText();
                dbText.TextString = data.CopyText;

                MLeaderWrapper.SetTextStyleName("GOST-2.304_Type-B", ref fontId, dbText);
                if (!fontId.IsNull)
                {
                    double xScale = 1.0,
                           angle = 0.0;
                    using (var trans1 = new OpenCloseTransaction())
                    {
                        try
                        {
                            var fontRec = trans1.GetObject(fontId, OpenMode.ForRead) as TextStyleTableRecord;
                            xScale = fontRec.XScale;
                            angle = fontRec.ObliquingAngle;
                        }
                        finally { trans1.Commit(); }
                    }
                    dbText.TextStyleId = fontId;
                    dbText.WidthFactor = xScale;
                    dbText.Oblique = angle;
                }

                dbText.Position = new Point3d(rightX - 120 / LayoutScale, 1 / LayoutScale, 0);

                dbText.Height = 3 / LayoutScale;

                dbText.Color = col;

                btr.AppendEntity(dbText);
                doc.TransactionManager.AddNewlyCreatedDBObject(dbText, true);


                // For a newly built definition the id is read here, after the record was added to
                // the table.
                id = btr.ObjectId;
            }

            return id;
        }

        #region Passive version

        /// <summary>
        /// Sheet settings, at these defaults until the data constructor or stored properties fill
        /// them.
        /// </summary>
        private int m_multiplicity = 1;
        private bool m_isLandscape = true;
        private bool m_byShortSide = true;
        private string m_surname = "";

        /// <summary>
        /// True only while LoadDefaultsFromStyle runs, so property setters just store values
        /// instead of rebuilding the block.
        /// </summary>
        private bool m_defaultsLoading;
        /// <summary>
        /// Its integer value is the designation number 0..5 passed to the static helpers.
        /// </summary>
        private FormatDesignation m_designation;
        /// <summary>
        /// True during TransformBy, so SubOverallScaleChanged does not add its own scaling while a
        /// transform already applies one.
        /// </summary>
        private bool m_transformContext;

        #region Active verstion

        /// <summary>
        /// Wraps an existing entity without applying any FormatData.
        /// </summary>
        public Format(Entity acadEnt) : base(acadEnt)
        {
            OnProperty();
        }

        /// <summary>
        /// Order matters: style defaults load first with setters in loading mode, then the
        /// FormatData values overwrite the fields directly, so the data wins over the style; the
        /// result is saved right away.
        /// </summary>
        internal Format(Entity acadEnt, FormatData data) : base(acadEnt)
        {
            OnProperty();

            InitDefaultStyle();
            LoadDefaultsFromStyle();

            m_designation = (FormatDesignation)data.Number;
            m_isLandscape = data.IsLandscape;
            m_multiplicity = data.Multiplicity;
            m_byShortSide = data.ByShortSide;
            m_surname = data.Surname;

            SaveXProp();
        }

        /// <summary>
        /// Same as the plain constructor, with an overrule passed to the base.
        /// </summary>
        public Format(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
            OnProperty();
        }

        /// <summary>
        /// Insertion point of the reference, which is the outer sheet's lower-left corner because
        /// the definition's geometry starts at 0,0.
        /// </summary>
        public Point3d Origin
        {
            get { return BaseEntity.Position; }
            set { BaseEntity.Position = value; }
        }

        /// <summary>
        /// Portrait designation 4 at position 0,0 with OverallScale 1 and LayoutScale 1 gives (20,
        /// 292).
        /// </summary>
        public Point3d InnerTopLeft
        {
            get
            {
                int xSide, ySide;
                GetSizes(Data, out xSide, out ySide);
                var pos = BaseEntity.Position;
                // The inner corners are computed from mm offsets times OverallScale. They
                // divide by LayoutScale, like GetCorners.
                return new Point3d(pos.X + 20 * OverallScale / LayoutScale, pos.Y + (ySide - 5) * OverallScale / LayoutScale, pos.Z);
            }
        }

        /// <summary>
        /// Needs no sheet size, since the lower-left depends only on the margins; with OverallScale
        /// 2 and LayoutScale 1 it is position + (40, 10).
        /// </summary>
        public Point3d InnerBottomLeft
        {
            get
            {
                var pos = BaseEntity.Position;
                return new Point3d(pos.X + 20 * OverallScale / LayoutScale, pos.Y + 5 * OverallScale / LayoutScale, pos.Z);
            }
        }

        /// <summary>
        /// Portrait designation 4 at 0,0, both scales 1: (205, 292).
        /// </summary>
        public Point3d InnerTopRight
        {
            get
            {
                int xSide, ySide;
                GetSizes(Data, out xSide, out ySide);
                var pos = BaseEntity.Position;
                return new Point3d(pos.X + (xSide - 5) * OverallScale / LayoutScale, pos.Y + (ySide - 5) * OverallScale / LayoutScale, pos.Z);
            }
        }

        /// <summary>
        /// Portrait designation 4 at 0,0, both scales 1: (205, 5).
        /// </summary>
        public Point3d InnerBottomRight
        {
            get
            {
                int xSide, ySide;
                GetSizes(Data, out xSide, out ySide);
                var pos = BaseEntity.Position;
                return new Point3d(pos.X + (xSide - 5) * OverallScale / LayoutScale, pos.Y + 5 * OverallScale / LayoutScale, pos.Z);
            }
        }

        /// <summary>
        /// Inner lower-left corner, lifted by the height of the first related Table whose
        /// BasicInscription anchor is BottomLeft. If no such table exists, the plain
        /// InnerBottomLeft is returned; the break stops the search at the first match.
        /// </summary>
        public Point3d InnerBottomLeftShifted
        {
            get
            {
                Point3d pos = InnerBottomLeft;
                if (CountRelation() > 0)
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    TransactionManager tm = db.TransactionManager;
                    // An OpenCloseTransaction reads the related objects independently of any outer
                    // transaction and is committed after the loop.
                    using (Transaction trans = tm.StartOpenCloseTransaction())
                    {
                        for (int i = 0; i < CountRelation(); i++)
                        {
                            // открываем каждый объект
                            var ent = (Entity)trans.GetObject(GetRelation(i), OpenMode.ForRead);

                            // Relations that are not a Table are skipped.
                            if (ent is Table)
                            {
                                BasicInscription inscription = new BasicInscription(ent);
                                if (inscription.AttachmentPoint == BasicInscriptionAnchorType.BottomLeft)
                                {
                                    pos = pos.Add(new Vector3d(0.0, inscription.Height, 0.0));
                                    break;
                                }
                            }
                        }
                        trans.Commit();
                    }
                }

                return pos;
            }
        }

        /// <summary>
        /// Point one unit of the database's overall scale (not this entity's OverallScale) above
        /// InnerBottomLeft; with a database scale of 2 it is 2 units higher.
        /// </summary>
        public Point3d InnerTopLeftShifted
        {
            get
            {
                return InnerBottomLeft.Add(new Vector3d(0, SibCommands.GetOverallScale(BaseEntity.Database), 0));
            }
        }

        public override string EntityName
        {
            get { return Resources.Format; }
        }

        #region IXEntity

        /// <summary>
        /// Outside loading, a multiplicity that is not valid for the new designation falls back to
        /// 1 before the rebuild. Multiplicity 9 on designation 4, moved to designation 1 (maximum
        /// 4), becomes 1. While loading, only the field changes.
        /// </summary>
        [XProperty(1071, FormatDesignation.A0)]
        public FormatDesignation Designation
        {
            get { return m_designation; }
            set
            {
                if (m_designation != value)
                {
                    m_designation = value;
                    if (!IsLoading)
                    {
                        if (!IsValidMultiplicity((int)m_designation, Multiplicity))
                        {
                            m_multiplicity = 1;
                        }
                        UpdateBaseObject();
                        InitActionRelation();
                    }
                }
            }
        }

        /// <summary>
        /// Outside loading, a valid value is stored. The value −1 moves to the next designation
        /// number with multiplicity 1, unless already at A5. The value 2 above A0 is either stored
        /// as is when not by short side, or moves to the previous designation with multiplicity 1.
        /// Any other invalid value is ignored. While loading, the value is stored unchecked.
        /// </summary>
        [XProperty(1071, 1)]
        public int Multiplicity
        {
            get { return m_multiplicity; }
            set
            {
                if (m_multiplicity != value)
                {
                    if (!IsLoading)
                    {
                        if (IsValidMultiplicity((int)m_designation, value))
                        {
                            m_multiplicity = value;
                            UpdateBaseObject();
                            InitActionRelation();
                        }
                        else if ((value == -1) && (m_designation < FormatDesignation.A5))
                        {
                            // The designation number goes up by one, for example from 2 to 3,
                            // which takes 594 by 420 down to 420 by 297.
                            m_designation++;
                            m_multiplicity = 1;
                            UpdateBaseObject();
                            InitActionRelation();
                        }
                        else if ((value == 2) && (m_designation > FormatDesignation.A0))
                        {
                            if (!ByShortSide) m_multiplicity = value;
                            else
                            {
                                // Doubling the short side of designation n matches designation
                                // n−1: designation 4 as 210 × 2 by 297 equals the 420 by 297 of
                                // designation 3.
                                m_designation--;
                                m_multiplicity = 1;
                            }
                            UpdateBaseObject();
                            InitActionRelation();
                        }
                    }
                    else
                    {
                        m_multiplicity = value;
                    }
                }
            }
        }

        /// <summary>
        /// Stored as a bool; only an actual change triggers a rebuild.
        /// </summary>
        [XProperty(1071, FormatOrientation.Landscape)]
        public FormatOrientation Orientation
        {
            get { return m_isLandscape ? FormatOrientation.Landscape : FormatOrientation.Portrait; }
            set
            {
                bool bValue = (value == FormatOrientation.Landscape);
                if (bValue != m_isLandscape)
                {
                    m_isLandscape = bValue;
                    if (!IsLoading)
                    {
                        UpdateBaseObject();
                        InitActionRelation();
                    }
                }
            }
        }

        [XProperty(1071, true)]
        public bool ByShortSide
        {
            get { return m_byShortSide; }
            set
            {
                if (m_byShortSide != value)
                {
                    m_byShortSide = value;
                    if (!IsLoading)
                    {
                        UpdateBaseObject();
                        InitActionRelation();
                    }
                }
            }
        }

        /// <summary>
        /// A change rebuilds the block but, unlike the sheet settings, does not call
        /// InitActionRelation.
        /// </summary>
        [XProperty(1000, "")]
        public string Surname
        {
            get { return m_surname; }
            set
            {
                if (m_surname != value)
                {
                    m_surname = value;
                    if (!IsLoading)
                    {
                        UpdateBaseObject();
                    }
                }
            }
        }
        #endregion

        internal bool IsLandscape
        {
            get { return m_isLandscape; }
        }
        /// <summary>
        /// Builds a new snapshot on each read; changing it does not write back to the fields.
        /// </summary>
        internal FormatData Data
        {
            get
            {
                var data = new FormatData((int)m_designation, m_isLandscape, m_multiplicity, m_byShortSide);
                data.Surname = m_surname;
                return data;
            }
        }

        /// <summary>
        /// True while style defaults load or while the base reports loading.
        /// </summary>
        internal bool IsLoading
        {
            get { return m_defaultsLoading || base.IsLoading; }
        }

        /// <summary>
        /// Scales the reference by the ratio of new to old overall scale, so 1 → 2 doubles
        /// ScaleFactors. Skipped when dOld is −1 or a transform is in progress; any exception is
        /// swallowed.
        /// </summary>
        protected internal override void SubOverallScaleChanged(double dOld, double dNew)
        {
            try
            {
                if ((dOld != -1) && (!m_transformContext)) BaseEntity.ScaleFactors *= dNew / dOld;
            }
            catch (System.Exception) { }
        }

        #region Entity funcs

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.FormatGuid);
        }
        /// <summary>
        /// Only the pieces added after the earlier count are changed, getting the wrapper's Color
        /// and the reference's layer; the definition's entities were drawn ByBlock. Entities
        /// already in entitySet stay as they were.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var layer = BaseEntity.LayerId;
            var count = entitySet.Count;

            base.Explode(entitySet);

            var tEntCount = entitySet.Count;
            for (int iEnt = count; iEnt < tEntCount; iEnt++)
            {
                var ent = entitySet[iEnt];
                if (ent is Entity)
                {
                    Entity entity = ent as Entity;
                    entity.Color = Color;
                    entity.LayerId = layer;
                }
            }
        }

        /// <summary>
        /// Grip ids of the format: its only grip moves the insertion point.
        /// </summary>
        private enum FormatGripPointId { Origin }

        /// <summary>
        /// A single grip sits on the insertion point.
        /// </summary>
        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            TelrarexGripData gripData = new TelrarexGripData()
            {
                GripPoint = BaseEntity.Position,
                Id = (int)FormatGripPointId.Origin
            };

            grips.Add(gripData);
        }

        /// <summary>
        /// Requires the reference open for write. Each TelrarexGripData with a non-zero offset
        /// moves the whole format by that offset and refreshes its relations.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            if (!BaseEntity.IsWriteEnabled) return;

            foreach (GripData gripData in grips)
            {
                if (gripData is TelrarexGripData)
                {
                    TelrarexGripData grip = gripData as TelrarexGripData;
                    if (!offset.IsZeroLength())
                    {
                        BaseEntity.Position += offset;
                        InitActionRelation();
                    }
                }
            }
        }

        /// <summary>
        /// Mirroring transforms (negative determinant) are refused: an Escape is queued to the
        /// command line and the entity is left as is. m_transformContext is cleared on both paths.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            m_transformContext = true;

            if (transform.GetDeterminant() < 0)
            {
                m_transformContext = false;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.SendStringToExecute("\x1b", false, false, true);
                return;
            }

            base.TransformBy(transform);

            m_transformContext = false;
        }

        #endregion

        #region IStylable Members

        /// <summary>
        /// Raises m_defaultsLoading around the base call so any setters it invokes only store
        /// values.
        /// </summary>
        public override void LoadDefaultsFromStyle()
        {
            m_defaultsLoading = true;
            base.LoadDefaultsFromStyle();
            m_defaultsLoading = false;
        }

        #endregion

        #endregion

        /// <summary>
        /// Rewrites the block definition to match the current settings, expecting the polylines and
        /// texts written by GetBlockTableRecordId. Any exception is swallowed; Commit is then not
        /// reached, so the transaction's changes are discarded when it is disposed.
        /// </summary>
        private void UpdateBaseObject()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Transaction transaction = doc.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(BaseEntity.BlockTableRecord, OpenMode.ForWrite);
                    if (btr == null) return;

                    // Counts the direct references of this definition.
                    ObjectIdCollection refIds = btr.GetBlockReferenceIds(true, true);
                    // Shared definition: a new one is built from Data and this reference is
                    // switched to it, so other references keep their frame; the loop below still
                    // rewrites the new definition.
                    if (refIds.Count > 1)
                    {
                        btr.Dispose();
                        ObjectId id = GetBlockTableRecordId(Data);
                        btr = (BlockTableRecord)transaction.GetObject(id, OpenMode.ForWrite);
                        BaseEntity.BlockTableRecord = id;
                    }

                    Polyline frameLine = null;
                    Polyline rightMarginFrameLine = null;
                    DBText formatText = null;
                    DBText copyText = null;

                    // The first two polylines become frame candidates and each text is classified
                    // by its content; the loop ends early once all four have been found.
                    foreach (ObjectId objId in btr)
                    {
                        DBObject dbObj = transaction.GetObject(objId, OpenMode.ForWrite);

                        if (dbObj is Polyline)
                        {
                            if (frameLine == null) frameLine = dbObj as Polyline;
                            else if (rightMarginFrameLine == null) rightMarginFrameLine = dbObj as Polyline;
                            else if ((formatText != null) && (copyText != null)) break;
                        }
                        if (dbObj is DBText)
                        {
                            DBText txtObj = dbObj as DBText;
                            string text = txtObj.TextString;
                            // A text that is empty or begins with "Копировал" counts as the copy
                            // label; any other text is the format label.
                            if ((text != null) && ((text == "") || text.StartsWith("Копировал")))
                                copyText = txtObj;
                            else
                                formatText = txtObj;
                            if ((frameLine != null) && (rightMarginFrameLine != null) && (formatText != null) && (copyText != null)) break;
                        }
                    }

                    // The inner frame starts at x = 20 / LayoutScale and the outer one at 0, so
                    // the polyline with the larger start X is the inner one. The swap makes
                    // frameLine the inner frame whatever the storage order.
                    if (rightMarginFrameLine != null)
                    {
                        if (frameLine.StartPoint.X < rightMarginFrameLine.StartPoint.X)
                        {
                            var buf = frameLine;
                            frameLine = rightMarginFrameLine;
                            rightMarginFrameLine = buf;
                        }
                    }

                    Autodesk.AutoCAD.Geometry.Point2d point = new Autodesk.AutoCAD.Geometry.Point2d(0.0, 0.0);
                    FormatData data = Data;
                    double xMin, xMax, yMin, yMax;
                    // Recomputed at the local origin 0,0, as in GetBlockTableRecordId.
                    GetCorners(point, data, out xMin, out xMax, out yMin, out yMax);
                    double dXRightMaxPos = xMax;
                    // Line weights are refreshed only when the style is a FormatStyle.
                    FormatStyle formatStyle = Style as FormatStyle;

                    if (frameLine != null)
                    {
                        frameLine.SetPointAt(0, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin));
                        frameLine.SetPointAt(1, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMin));
                        frameLine.SetPointAt(2, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMax));
                        frameLine.SetPointAt(3, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMax));
                        frameLine.SetPointAt(4, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin));

                        if (formatStyle != null) frameLine.LineWeight = formatStyle.InternalLineWeight;
                    }

                    if (rightMarginFrameLine != null)
                    {
                        GetOuterCorners(point, data, out xMin, out xMax, out yMin, out yMax);

                        rightMarginFrameLine.SetPointAt(0, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin));
                        rightMarginFrameLine.SetPointAt(1, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMin));
                        rightMarginFrameLine.SetPointAt(2, new Autodesk.AutoCAD.Geometry.Point2d(xMax, yMax));
                        rightMarginFrameLine.SetPointAt(3, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMax));
                        rightMarginFrameLine.SetPointAt(4, new Autodesk.AutoCAD.Geometry.Point2d(xMin, yMin));

                        if (formatStyle != null) rightMarginFrameLine.LineWeight = formatStyle.ExternalLineWeight;
                    }

                    // Labels get the strings for the current settings and are re-placed at the
                    // same offsets used at creation.
                    formatText.TextString = data.FormatText;
                    formatText.Position = new Point3d(dXRightMaxPos - 50 / LayoutScale, 1 / LayoutScale, 0);
                    copyText.TextString = data.CopyText;
                    copyText.Position = new Point3d(dXRightMaxPos - 120 / LayoutScale, 1 / LayoutScale, 0);

                    transaction.Commit();
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Extended set for the current designation, joined with ";".
        /// </summary>
        public string GetValidMultiplicityString()
        {
            return GetValidMultiplicityString((int)m_designation, ";", true);
        }

        /// <summary>
        /// Indexes the extended set for the current designation; an index outside it throws
        /// IndexOutOfRangeException. Designation 1, index 0 gives −1 and index 2 gives 2.
        /// </summary>
        public int GetMultiplicityByIndex(int index)
        {
            int[] mult = GetValidMultiplicity((int)m_designation, true);
            return mult[index];
        }

        /// <summary>
        /// Lower-left corner of the printable area on the current layout, in drawing units:
        /// PlotOrigin shifted by the paper margins. Model space, or any exception, gives the
        /// origin.
        /// </summary>
        internal static Autodesk.AutoCAD.Geometry.Point2d LeftDownCorner()
        {
            Autodesk.AutoCAD.Geometry.Point2d origin;

            try
            {
                Layout activeLayout = Layout;

                if (activeLayout != null)
                {
                    // PlotOrigin is used as is; only the margins are divided by LayoutScale below.
                    origin = activeLayout.PlotOrigin;
                    Extents2d marginsExtents = activeLayout.PlotPaperMargins;
                    Vector2d margins;

                    // Plot rotation decides which margin sits at the lower-left: 90 and 270 swap X
                    // and Y, while 180 and 270 use the max corner of the margin extents. Unknown
                    // values fall back to the 0-degree case.
                    switch (activeLayout.PlotRotation)
                    {
                        case PlotRotation.Degrees000:
                            margins = new Vector2d(-marginsExtents.MinPoint.X, -marginsExtents.MinPoint.Y);
                            break;
                        case PlotRotation.Degrees090:
                            margins = new Vector2d(-marginsExtents.MinPoint.Y, -marginsExtents.MinPoint.X);
                            break;
                        case PlotRotation.Degrees180:
                            margins = new Vector2d(-marginsExtents.MaxPoint.X, -marginsExtents.MaxPoint.Y);
                            break;
                        case PlotRotation.Degrees270:
                            margins = new Vector2d(-marginsExtents.MaxPoint.Y, -marginsExtents.MaxPoint.X);
                            break;
                        default:
                            margins = new Vector2d(-marginsExtents.MinPoint.X, -marginsExtents.MinPoint.Y);
                            break;
                    }
                    margins /= LayoutScale;
                    origin += margins;
                }
                else
                {
                    origin = Autodesk.AutoCAD.Geometry.Point2d.Origin;
                }
            }
            catch (System.Exception)
            {
                origin = Autodesk.AutoCAD.Geometry.Point2d.Origin;
            }

            return origin;
        }

        /// <summary>
        /// Last result of UpdateCurrentScale, starting at 1.
        /// </summary>
        private double m_currentScale = 1;

        /// <summary>
        /// Returns 1 at once for an annotative reference (any state other than False). Otherwise it
        /// reads the current annotation scale of the entity's database, or of dbOverride when the
        /// entity has none. If the entity lacks that context, the result is 0, unless
        /// ANNOALLVISIBLE is on; then it is the entity's first context scale, or 1 when it has
        /// none. Errors are traced and the value reached so far is returned.
        /// </summary>
        private double GetActiveAnnoScale(Database dbOverride)
        {
            double dScale = 1.0;

            if (BaseEntity.Annotative != AnnotativeStates.False) return dScale;

            try
            {
                Database dbCur = BaseEntity.Database ?? dbOverride;
                if (dbCur == null) return dScale;

                ObjectContextManager ocm = dbCur.ObjectContextManager;
                ObjectContextCollection occ = ocm.GetContextCollection("ACDB_ANNOTATIONSCALES");
                AnnotationScale objCurrContext = occ.CurrentContext as Autodesk.AutoCAD.DatabaseServices.AnnotationScale;
                if (objCurrContext == null) return dScale;

                dScale = objCurrContext.Scale;
                if (!BaseEntity.HasContext(objCurrContext))
                {
                    dScale = 0.0f;
                    bool bAllVisible = Convert.ToBoolean(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ANNOALLVISIBLE"));
                    if (bAllVisible)
                    {
                        List<ObjectContext> listObjContexts = Autodesk.AutoCAD.Internal.ObjectContexts.GetContexts(BaseEntity, "ACDB_ANNOTATIONSCALES");
                        if (listObjContexts.Count > 0)
                        {
                            ObjectContext objContext = listObjContexts[0];
                            Autodesk.AutoCAD.DatabaseServices.AnnotationScale objAnnotationScale = objContext as Autodesk.AutoCAD.DatabaseServices.AnnotationScale;
                            if (objAnnotationScale != null) dScale = objAnnotationScale.Scale;
                        }
                        else
                        {
                            dScale = 1.0;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return dScale;
        }
        /// <summary>
        /// OverallScale is divided by the annotation scale only when that scale is above
        /// double.Epsilon, so a 0 from GetActiveAnnoScale leaves OverallScale unchanged.
        /// OverallScale 2 with annotation scale 0.5 gives 4, which is stored in m_currentScale and
        /// returned.
        /// </summary>
        private double UpdateCurrentScale(double dAnnoScale)
        {
            m_currentScale = OverallScale;
            if (dAnnoScale > double.Epsilon)
            {
                m_currentScale /= dAnnoScale;
            }
            return m_currentScale;
        }
    }
    #endregion
}
