/*
 * Provides the interactive commands that draw weld assemblies, weld joints and weld legs, plus a
 * command that toggles overrules and two helpers. Each drawing command first prepares the layer
 * from its entity's default style, then collects picks and keywords, builds a polyline in the
 * current space, wraps it in the matching Telrarex entity, loads that entity's style defaults and
 * saves its extended properties. The weld-joint and weld-leg commands also set the wrapper's
 * OverallScale from the current annotation scale, which GetOverallScale computes. The
 * weld-assembly command previews each candidate in a nested transaction, so the user can reject it
 * and cycle through related assembly types before one is committed.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;


using Telrarex;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Seg3d = Autodesk.AutoCAD.Geometry.LineSegment3d;
using Styles = Telrarex.Styles;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Commands
        #region Weld Assembly
        /// <summary>
        /// Builds a short type code from keyword answers, maps it to a WeldAssemblyType, then asks
        /// for two source objects (circles for bolts, polylines for plates) and, for one-sided
        /// types, a side point. Except for the "AB" and "LBP" codes, the user can press Space to
        /// discard the drawn assembly and see the next type of the same family, or accept it.
        /// </summary>
        [CommandMethod("TELRAREX", "sibWeldAssembly", "sibWeldAssembly_id", CommandFlags.Modal)]
        public static void CreateWeldAssembly()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;

            // The layer must exist before the assembly polyline is appended, so it is set up
            // before any prompting.
            Entities.EntityWrapper.InitLayer(doc.Database, Styles.StyleManager.GetDefaultStyle(typeof(Entities.WeldAssembly)));
            string inputString = "";

            // Only the first letter of each keyword is kept, so the code grows as, for example,
            // "L" then "L1P" for a lap joint with plates.
            PromptKeywordOptions pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SpecifyAssemblyTypeLapTeeButtAngular, "Lap Tee Butt Angular");
            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }
            inputString += pr.StringResult.Substring(0, 1);
            if (inputString.StartsWith("L"))
            {

                // The keywords "Bolts" and "bOltplate" both begin with the same letter apart from
                // case, so the answer is compared as a whole string rather than by its first
                // letter.
                pko.SetMessageAndKeywords(Telrarex.Properties.Resources.SpecifyObjectTypesBoltsPlatesBOltplate, "Bolts Plates bOltplate");
                pr = ed.GetKeywords(pko);
                if (pr.Status != PromptStatus.OK)
                {
                    return;
                }
                string temp = pr.StringResult;
                // Gives "L1B" for bolts, "L1P" for plates and "LBP" for a bolt to a plate.
                if (temp != "bOltplate")
                {
                    inputString += "1";
                    inputString += temp.Substring(0, 1);
                }
                else
                {
                    inputString += "BP";
                }
            }
            else
            {
                // Tee and butt assemblies need no further question and become "T1B" or "B1B". Only
                // the angular type asks about bevels, which gives "AB" or "AN".
                if (!inputString.StartsWith("A"))
                {
                    inputString += "1B";
                }
                else
                {
                    pko.SetMessageAndKeywords(Telrarex.Properties.Resources.SpecifyBevelsBevelNoBevel, "Bevel Nobevel");
                    pr = ed.GetKeywords(pko);
                    if (pr.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    inputString += pr.StringResult.Substring(0, 1);
                }
            }
            // Plane through the UCS origin with the UCS normal. It is the source plane when a
            // picked side point is projected onto the first entity's plane.
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir.CrossProduct(db.Ucsydir));
            if (pr.Status == PromptStatus.OK)
            {

                // An unrecognised code ends the command without a message.
                Entities.WeldAssemblyType wat = Entities.WeldAssembly.GetWeldAssemblyTypeFromInput(inputString);
                if (wat == Entities.WeldAssemblyType.Wrong)
                {
                    return;
                }
                PromptEntityOptions peo = new PromptEntityOptions("");
                peo.AllowNone = false;
                // Bolt-based lap types take circles as their first pick, and every other type
                // takes polylines. Because exactMatch is false, subclasses of the allowed class
                // are accepted too.
                if (wat == Entities.WeldAssemblyType.Lap1SideBolts ||
                    wat == Entities.WeldAssemblyType.Lap2SideBolts ||
                    wat == Entities.WeldAssemblyType.LapBoltPlate)
                {
                    if (wat == Entities.WeldAssemblyType.LapBoltPlate)
                    {
                        peo.Message = Telrarex.Properties.Resources.SelectBolt;
                    }
                    else
                    {
                        peo.Message = Telrarex.Properties.Resources.SelectFirstBolt;
                    }
                    peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotBolt);
                    peo.AddAllowedClass(typeof(Circle), false);
                }
                else
                {
                    peo.Message = Telrarex.Properties.Resources.SelectFirstPlate;
                    peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotPlate);
                    peo.AddAllowedClass(typeof(Polyline), false);
                }
                PromptEntityResult prr = ed.GetEntity(peo);
                if (prr.Status == PromptStatus.OK)
                {
                    using (Transaction tr = tm.StartTransaction())
                    {
                        // A null result means the picked object was not accepted. Returning from
                        // inside the using block disposes the uncommitted transaction, which
                        // aborts it.
                        Curve firstEnt = Entities.WeldAssembly.CheckPickedEntity(tr.GetObject(prr.ObjectId, OpenMode.ForRead, false));
                        if (firstEnt == null)
                        {
                            ed.WriteMessage(Telrarex.Properties.Resources.EntityIsNotPlate);
                            return;
                        }
                        // New options replace the first prompt's allowed classes. Two-bolt lap
                        // types ask for a second circle, and every other type asks for a polyline.
                        peo = new PromptEntityOptions("");
                        if (wat == Entities.WeldAssemblyType.Lap1SideBolts || wat == Entities.WeldAssemblyType.Lap2SideBolts)
                        {
                            peo.Message = Telrarex.Properties.Resources.SelectSecondBolt;
                            peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotBolt);
                            peo.AddAllowedClass(typeof(Circle), false);
                        }
                        else
                        {
                            if (wat == Entities.WeldAssemblyType.LapBoltPlate)
                            {
                                peo.Message = Telrarex.Properties.Resources.SelectPlate;
                            }
                            else
                            {
                                peo.Message = Telrarex.Properties.Resources.SelectSecondPlate;
                            }
                            peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotPlate);
                            peo.AddAllowedClass(typeof(Polyline), false);
                        }
                        prr = ed.GetEntity(peo);
                        if (prr.Status == PromptStatus.OK)
                        {
                            Curve secondEnt = Entities.WeldAssembly.CheckPickedEntity(tr.GetObject(prr.ObjectId, OpenMode.ForRead, false));
                            if (secondEnt == null)
                            {
                                ed.WriteMessage(Telrarex.Properties.Resources.EntityIsNotPlate);
                                return;
                            }
                            // Stays true unless a one-sided type needs a side point and the user
                            // presses Enter or cancels. In that case nothing is drawn, and the
                            // outer transaction still commits with no changes.
                            bool askForNext = true;
                            Point3d _3dPoint = new Point3d();
                            if (wat == Entities.WeldAssemblyType.Lap1SideBolts ||
                                wat == Entities.WeldAssemblyType.Lap1SidePlates ||
                                wat == Entities.WeldAssemblyType.Tee1SideBevel ||
                                wat == Entities.WeldAssemblyType.Tee1SideNobevel ||
                                wat == Entities.WeldAssemblyType.Butt1SideBevel ||
                                wat == Entities.WeldAssemblyType.Butt1SideNobevel ||
                                wat == Entities.WeldAssemblyType.Butt2SideBevel)
                            {
                                PromptPointOptions ppo = new PromptPointOptions(Telrarex.Properties.Resources.SpecifySideOfJoint);
                                ppo.AllowNone = true;
                                PromptPointResult ppr = ed.GetPoint(ppo);
                                if (ppr.Status == PromptStatus.OK)
                                {
                                    // Only the picked X and Y are used. The helper moves them from
                                    // the UCS plane onto the first entity's plane, so the assembly
                                    // builder gets the side point in the entity's own coordinates.
                                    _3dPoint = Helpers.PolylineHelper.Convert2dPointToPlane(new Point2d(ppr.Value.X, ppr.Value.Y), plane, firstEnt.GetPlane());
                                }
                                else
                                {
                                    askForNext = false;
                                }
                            }
                            if (askForNext)
                            {
                                // AllowNone lets Space or Enter come back as PromptStatus.None.
                                // The loop treats that as "show the next type" rather than as
                                // acceptance.
                                pko = new PromptKeywordOptions(Telrarex.Properties.Resources.ChooseBetweenAssemblyTypesByPressingSpaceOrAccept, "Accept");
                                pko.AllowNone = true;
                                while (true)
                                {
                                    // Each candidate lives in its own transaction nested inside
                                    // tr, so aborting it removes the preview polyline from the
                                    // drawing.
                                    using (Transaction tr1 = tm.StartTransaction())
                                    {
                                        Polyline pl = Entities.WeldAssembly.CreatePolylineForWeldAssembly(wat, firstEnt, secondEnt, _3dPoint);
                                        // A null or degenerate polyline means the two picks cannot
                                        // form this type. The message is shown and the loop ends,
                                        // dropping only this candidate.
                                        if (pl == null || pl.NumberOfVertices < 2)
                                        {
                                            ed.WriteMessage(Telrarex.Properties.Resources.CannotCreateWeldAssemblyForSpecifiedObjects);
                                            tr1.Abort();
                                            break;
                                        }
                                        // tm.GetObject opens through the top transaction, here
                                        // tr1, so the append is undone whenever tr1 is aborted.
                                        BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);
                                        btr.AppendEntity(pl);
                                        tr1.AddNewlyCreatedDBObject(pl, true);

                                        Telrarex.Entities.WeldAssembly sea = new Telrarex.Entities.WeldAssembly(pl);
                                        sea.Type = wat;

                                        // Style defaults have to be loaded before SaveXProp so
                                        // that they are written with the assembly type.
                                        sea.LoadDefaultsFromStyle();
                                        sea.SaveXProp();

                                        // "AB" (angular with bevel) and "LBP" (lap, bolt to plate)
                                        // are not cycled. They are committed as soon as they are
                                        // drawn.
                                        if (inputString.StartsWith("AB") || inputString.StartsWith("LBP"))
                                        {
                                            tr1.Commit();
                                            break;
                                        }
                                        else
                                        {
                                            // Steps to the next enum value, and each check sends
                                            // the value that lies just past a family back to that
                                            // family's first member. For example, a step that
                                            // reaches LapBoltPlate becomes Lap1SideBolts again, so
                                            // the bolt-based lap types repeat in a loop.
                                            wat++;
                                            if (wat == Entities.WeldAssemblyType.LapBoltPlate)
                                            {
                                                wat = Entities.WeldAssemblyType.Lap1SideBolts;
                                            }
                                            if (wat == Entities.WeldAssemblyType.Tee1SideBevel)
                                            {
                                                wat = Entities.WeldAssemblyType.Lap1SidePlates;
                                            }
                                            if (wat == Entities.WeldAssemblyType.Butt1SideBevel)
                                            {
                                                wat = Entities.WeldAssemblyType.Tee1SideBevel;
                                            }
                                            if (wat == Entities.WeldAssemblyType.AngularNobevel)
                                            {
                                                wat = Entities.WeldAssemblyType.Butt1SideBevel;
                                            }
                                            if (wat == Entities.WeldAssemblyType.AngularBevel)
                                            {
                                                wat = Entities.WeldAssemblyType.AngularNobevel;
                                            }
                                            // Flushes graphics so the uncommitted preview is
                                            // visible while the accept prompt waits.
                                            tm.QueueForGraphicsFlush();
                                            pr = ed.GetKeywords(pko);
                                            // Space (None) discards this preview and loops to draw
                                            // the next type, which has already been chosen above.
                                            if (pr.Status == PromptStatus.None)
                                            {
                                                tr1.Abort();
                                                continue;
                                            }
                                            else
                                            {
                                                // "Accept" keeps the displayed type. Cancel or any
                                                // other status discards it and ends the command.
                                                if (pr.Status == PromptStatus.OK)
                                                {
                                                    tr1.Commit();
                                                    break;
                                                }
                                                else
                                                {
                                                    tr1.Abort();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // tr only opened the two picked objects for reading and holds the nested
                        // transactions, so committing it keeps whatever tr1 committed.
                        tr.Commit();
                    }
                }
            }
        }
        #endregion

        #region Weld Joint
        /// <summary>
        /// Asks for a weld joint type, then loops over two input modes until the user stops: points
        /// mode drags a new polyline with a jig, and polyline mode turns an existing polyline into
        /// a weld joint or clears its Telrarex XData. Typed keywords switch the mode or the joint
        /// type between picks.
        /// </summary>
        [CommandMethod("TELRAREX", "sibWeldJoint", "sibWeldJoint_id", CommandFlags.Modal)]
        public static void CreateWeldJoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;
            // Plane built from the full UCS axes. PlaneToWorld maps a polyline drawn in its local
            // XY into the current UCS.
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);
            //initialize weldjoint layer
            Entities.EntityWrapper.InitLayer(doc.Database, Styles.StyleManager.GetDefaultStyle(typeof(Entities.WeldJoint)));
            // Every joint created by this command uses this scale, taken once from the current
            // annotation scale.
            double overallScale = GetOverallScale(db);

            bool askForPoints = true;
            Entities.WeldJointType wjt = Entities.WeldJointType.AngularFactorySolidVisible;
            int selectedItem = -1;

            // The type comes either from a dialog or from numbered keywords, depending on the user
            // option.
            if (Common.UserOptions.Instance.DialogOverForm)
            {
                UI.WeldJointForm wjf = new UI.WeldJointForm();
                if (Application.ShowModalDialog(wjf) == DialogResult.OK)
                {
                    // The dialog's selected item is taken as a zero-based index with no
                    // adjustment. A cancelled dialog leaves -1.
                    int.TryParse(wjf.SelectedItem, out selectedItem);
                }
            }
            else
            {
                PromptKeywordOptions pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SpecifyWeldJointType, "01 02 03 04 05 06 07 08 09 10 11 12 13 14 15 16");
                PromptResult typeResult = ed.GetKeywords(pko);
                if (typeResult.Status != PromptStatus.OK)
                {
                    return;
                }
                // Keywords are one-based, so "07" parses to 7 and becomes index 6. A failed parse
                // gives 0 and then -1, which ends the command below.
                int.TryParse(typeResult.StringResult, out selectedItem);
                selectedItem--;
            }

            if (selectedItem == -1)
            {
                // Sends the escape character to the command line before leaving, to cancel any
                // pending input there.
                doc.SendStringToExecute("\x1B", true, false, false);
                return;
            }

            // The zero-based index is cast straight to the enum, so the enum members are expected
            // to follow the keyword order.
            wjt = (Entities.WeldJointType)selectedItem;
            PromptPointOptions ppo = new PromptPointOptions(Telrarex.Properties.Resources.SpecifyFirstPoint);
            ppo.AllowNone = true;
            ppo.AllowArbitraryInput = true;
            ppo.Message = "First Point";


            // Used only after the user switches to polyline mode. Enter returns None, which ends
            // the outer loop.
            PromptEntityOptions peo = new PromptEntityOptions(Telrarex.Properties.Resources.SpecifyPolylineWeldJointOrPoints, "Type Points");
            peo.AllowNone = true;
            peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotAPolylineOrAWeldJoint);
            // exactMatch is true, so only Polyline itself is accepted and subclasses are rejected.
            peo.AddAllowedClass(typeof(Polyline), true);
            // Points mode is the starting mode. Because arbitrary input is allowed, typed text
            // comes back with Keyword status and is handled by the switch below.
            PromptResult pr = ed.GetPoint(ppo);

            while (pr.Status == PromptStatus.OK || pr.Status == PromptStatus.Keyword)
            {
                if (pr.Status == PromptStatus.OK)
                {
                    if (pr is PromptPointResult)
                    {
                        PromptPointResult ppr = pr as PromptPointResult;
                        // The joint starts as an empty polyline laid in the UCS plane. The jig
                        // adds vertices to it as the user clicks.
                        Polyline pl = new Polyline();
                        pl.TransformBy(Matrix3d.PlaneToWorld(plane));
                        Entities.WeldJoint wj = new Entities.WeldJoint(pl);
                        wj.OverallScale = overallScale;
                        wj.LoadDefaultsFromStyle();
                        wj.JointType = wjt;

                        // Rebuilds the picked point from its 2D UCS coordinates on the UCS plane,
                        // so the first vertex lies in the polyline's plane.
                        Point3d actualPt = new Point3d(plane, new Point2d(ppr.Value.X, ppr.Value.Y));

                        WeldJointJig jig = new WeldJointJig(actualPt, wj);
                        PromptResult res = ed.Drag(jig);

                        // This transaction only holds throwaway copies of the segments drawn so
                        // far, and it is always aborted once dragging stops.
                        using (Transaction tr = tm.StartTransaction())
                        {

                            // Each pass re-runs the jig. OK and keyword results keep the loop
                            // going, and any other status ends it.
                            for (; res.Status == PromptStatus.OK || res.Status == PromptStatus.Keyword; res = ed.Drag(jig))
                            {
                                if (res.Status == PromptStatus.Keyword)
                                {
                                    // "L" and "A" switch between line and arc segments only when
                                    // they change the current mode. Any other keyword is ignored,
                                    // and the jig is shown again.
                                    if (jig.IsArc && res.StringResult.StartsWith("L"))
                                    {
                                        jig.IsArc = false;
                                        continue;
                                    }
                                    else if (!jig.IsArc && res.StringResult.StartsWith("A"))
                                    {
                                        jig.IsArc = true;
                                        continue;
                                    }
                                    else if (res.StringResult.StartsWith("C"))
                                    {
                                        // "C" drops the rubber-band vertex that follows the
                                        // cursor, closes the polyline and leaves the loop with
                                        // Keyword status, which later counts as finished.
                                        jig.RemoveLastVertex();
                                        jig.ClosePolyline();
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                if (res.Status == PromptStatus.OK)
                                {
                                    // Fixes the vertex under the cursor. From two vertices on, a
                                    // copy is drawn so the finished part stays visible while the
                                    // jig keeps dragging.
                                    jig.AddLastVertex();
                                    if (wj.BaseEntity.NumberOfVertices > 1)
                                    {
                                        Polyline pl1 = Helpers.PolylineHelper.ConstructPolylineFromBasePolyline(wj.BaseEntity);
                                        // Each RGB channel is XORed with 0xFF to get the opposite
                                        // color, so the copy stands out from the jig. For example,
                                        // red (255,0,0) becomes cyan (0,255,255).
                                        pl1.Color = Color.FromRgb(
                                            (byte)(0xFF ^ wj.BaseEntity.Color.ColorValue.R),
                                            (byte)(0xFF ^ wj.BaseEntity.Color.ColorValue.G),
                                            (byte)(0xFF ^ wj.BaseEntity.Color.ColorValue.B));
                                        BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);
                                        btr.AppendEntity(pl1);
                                        tm.AddNewlyCreatedDBObject(pl1, true);
                                        tm.QueueForGraphicsFlush();
                                    }
                                }
                            }

                            // Aborting removes every preview copy appended above.
                            tr.Abort();
                        }
                        // After Esc the polyline still ends in the vertex that follows the cursor,
                        // and that vertex is removed before saving.
                        if (res.Status == PromptStatus.Cancel) //esc was pressed 
                        {
                            jig.RemoveLastVertex();
                        }

                        bool saved = false;
                        // Both Esc and "C" finish the joint. It is kept only if at least two
                        // vertices remain, which is enough for one segment.
                        if (res.Status == PromptStatus.Cancel || res.Status == PromptStatus.Keyword)
                        {
                            if (wj.BaseEntity.NumberOfVertices > 1)
                            {
                                wj.SaveXProp();
                                using (Transaction tr = tm.StartTransaction())
                                {
                                    BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);
                                    btr.AppendEntity(wj.BaseEntity);
                                    tm.AddNewlyCreatedDBObject(wj.BaseEntity, true);
                                    tr.Commit();
                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                                saved = true;
                            }
                        }
                        // When no joint was saved (too few vertices, or another status such as
                        // Enter), the unused polyline is disposed and the whole command ends.
                        if (!saved)
                        {
                            pl.Dispose();
                            return;
                        }
                    }
                    else if (pr is PromptEntityResult)
                    {
                        PromptEntityResult peres = pr as PromptEntityResult;
                        using (Transaction tr = tm.StartTransaction())
                        {
                            // Opens the picked polyline for writing through the top transaction
                            // started just above.
                            Polyline bp = peres.ObjectId.GetObject(OpenMode.ForWrite) as Polyline;
                            if (bp != null)
                            {
                                ResultBuffer rb = bp.GetXDataForApplication(TelrarexApp.AppName);
                                // A polyline without this application's XData is turned into a
                                // weld joint with the current type and scale.
                                if (rb == null)
                                {
                                    Entities.WeldJoint wj = new Entities.WeldJoint(bp);
                                    wj.OverallScale = overallScale;
                                    wj.LoadDefaultsFromStyle();
                                    wj.JointType = wjt;
                                    wj.SaveXProp();
                                }
                                else
                                {
                                    // A polyline that already has this application's XData gets a
                                    // buffer that holds only the registered application name and
                                    // no values, which clears that application's data from it.
                                    ResultBuffer dbResult = new ResultBuffer();
                                    dbResult.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, TelrarexApp.RegAppName(db)));
                                    rb = dbResult;
                                    bp.XData = rb;
                                }
                            }
                            tr.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();
                        }

                    }
                }
                else if (pr.Status == PromptStatus.Keyword)
                {
                    // "Polyline" and "Points" switch the input mode for the next prompt. "Type"
                    // asks for a new joint type for later joints.
                    switch (pr.StringResult)
                    {
                        case "Polyline":
                            askForPoints = false;
                            break;
                        case "Points":
                            askForPoints = true;
                            break;
                        case "Type":
                            {
                                selectedItem = 0;
                                PromptKeywordOptions pko1 = new PromptKeywordOptions(Telrarex.Properties.Resources.SpecifyWeldJointType, "01 02 03 04 05 06 07 08 09 10 11 12 13 14 15 16");
                                PromptResult pr1 = ed.GetKeywords(pko1);
                                if (pr1.Status != PromptStatus.OK)
                                {
                                    return;
                                }
                                int.TryParse(pr1.StringResult, out selectedItem);
                                // Keywords are one-based, so the value is decremented before the
                                // cast. For example, "03" becomes type index 2.
                                wjt = (Entities.WeldJointType)(--selectedItem);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Prompts again in the current mode. A status other than OK or Keyword ends the
                // loop and the command.
                if (askForPoints)
                {
                    pr = ed.GetPoint(ppo);
                }
                else
                {
                    pr = ed.GetEntity(peo);
                }
            }

        }
        #endregion

        #region Weld Leg
        /// <summary>
        /// Repeatedly asks for two edges, takes the straight segment under each pick, builds a
        /// weld-leg polyline from them and stores it as a WeldLeg. The loop ends on the first
        /// failed or cancelled pick.
        /// </summary>
        [CommandMethod("TELRAREX", "sibWeldLeg", "sibWeldLeg_id", CommandFlags.Modal)]
        public static void CreateWeldLeg()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptEntityOptions peo = new PromptEntityOptions(Telrarex.Properties.Resources.SelectFirstEdge);
            peo.AllowNone = false;
            peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotLinear);
            // exactMatch is false, so any Curve subclass is accepted. The picked segment is
            // checked for linearity after selection.
            peo.AddAllowedClass(typeof(Curve), false);
            // Plane through the UCS origin with the UCS normal, used to carry each picked point
            // onto the picked entity's plane.
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir.CrossProduct(db.Ucsydir));
            Entities.EntityWrapper.InitLayer(doc.Database, Styles.StyleManager.GetDefaultStyle(typeof(Entities.WeldLeg)));
            double overallScale = GetOverallScale(db);
            while (true)
            {
                peo.Message = Telrarex.Properties.Resources.SelectFirstEdge;
                // Esc or any other non-OK status ends the command. Weld legs created earlier are
                // already committed.
                PromptEntityResult prr = ed.GetEntity(peo);
                if (prr.Status != PromptStatus.OK)
                {
                    break;
                }
                TransactionManager tm = db.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    DBObject obj = tm.GetObject(prr.ObjectId, OpenMode.ForRead, false);
                    // The pick point is taken from its X and Y only, projected onto the entity's
                    // plane, so the segment lookup works in the entity's own coordinates.
                    Point3d p1 = Helpers.PolylineHelper.Convert2dPointToPlane(new Point2d(prr.PickedPoint.X, prr.PickedPoint.Y), plane, (obj as Entity).GetPlane());
                    // Returns a Line for the straight part under the picked point, or null when
                    // the object has none there.
                    Line l1 = Helpers.PolylineHelper.GetLineSegmentAtPickedPoint(tr, obj, p1);
                    if (l1 == null)
                    {
                        ed.WriteMessage(Telrarex.Properties.Resources.EntityIsNotLinear);
                        tr.Commit();
                        break;
                    }
                    peo.Message = Telrarex.Properties.Resources.SelectSecondEdge;
                    prr = ed.GetEntity(peo);
                    if (prr.Status == PromptStatus.OK)
                    {
                        obj = tm.GetObject(prr.ObjectId, OpenMode.ForRead, false);
                        Point3d p2 = Helpers.PolylineHelper.Convert2dPointToPlane(new Point2d(prr.PickedPoint.X, prr.PickedPoint.Y), plane, (obj as Entity).GetPlane());
                        Line l2 = Helpers.PolylineHelper.GetLineSegmentAtPickedPoint(tr, obj, p2);

                        if (l2 == null)
                        {
                            ed.WriteMessage(Telrarex.Properties.Resources.EntityIsNotLinear);
                            tr.Commit();
                            break;
                        }

                        // The builder gets both segments and both picked points. A null result
                        // means no weld leg can be made from these edges, and the command ends.
                        Polyline resultPolyline = Entities.WeldLeg.CreatePolylineForWeldLeg(l1, l2, p1, p2);

                        if (resultPolyline == null)
                        {
                            ed.WriteMessage(Telrarex.Properties.Resources.CannotCreateWeldLeg);
                            tr.Commit();
                            break;
                        }

                        // Appended through the transaction manager, so the polyline belongs to tr
                        // and is kept when tr commits.
                        BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);
                        btr.AppendEntity(resultPolyline);
                        tm.AddNewlyCreatedDBObject(resultPolyline, true);
                        Telrarex.Entities.WeldLeg wl = new Telrarex.Entities.WeldLeg(resultPolyline);
                        wl.OverallScale = overallScale;
                        wl.LoadDefaultsFromStyle();

                        wl.SaveXProp();
                        // l1 and l2 are temporary lines used only for the geometry and never added
                        // to the database, so they are disposed once the polyline exists.
                        l2.Dispose();
                    }
                    else
                    {
                        tr.Commit();
                        break;
                    }
                    l1.Dispose();
                    // Committing per pair keeps every finished weld leg even if a later pick
                    // fails.
                    tr.Commit();
                    db.TransactionManager.QueueForGraphicsFlush();
                }
            }
        }
        #endregion

        #region Other commands
        /// <summary>
        /// Turns overruling on or off for the whole application, reports the new state and
        /// regenerates the drawing so objects are redrawn with or without their overrules.
        /// </summary>
        [CommandMethod("TELRAREX", "sibToggleOverrule", "sibToggleOverrule_id", CommandFlags.Modal)]
        public static void ToggleOverrule()
        {
            Overrule.Overruling = !Overrule.Overruling;
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n*** Overrule is now " + Overrule.Overruling + " ***\n");
            // Without a regen, objects already on screen would keep their old appearance until the
            // next redraw.
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();
        }
        [CommandMethod("TELRAREX", "sibNotImplementedYet", "sibNotImplementedYet_id", CommandFlags.Modal)]
        public static void NotImplementedYet()
        {
            Application.ShowAlertDialog("This command is not implemented yet.");
        }
        #endregion
        #endregion

        #region Internal and private methods
        /// <summary>
        /// Converts the current annotation scale into a drawing-size multiplier by taking its
        /// reciprocal. For example, a scale of 1:50 has Scale 0.02, which gives 50.
        /// </summary>
        internal static double GetOverallScale(Database db)
        {
            double result = 1.0;
            if (db != null)
            {
                ObjectContextCollection occ = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                AnnotationScale cAnnoScale = occ.CurrentContext as AnnotationScale;
                // A missing current context, or a scale that is zero or negative, falls back to
                // 1.0, which also avoids dividing by zero.
                if (cAnnoScale != null && cAnnoScale.Scale > double.Epsilon)
                {
                    result = 1.0 / cAnnoScale.Scale;
                }
            }
            return result;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Asks for an insertion point in the active document. AllowNone means Enter returns a None
        /// status, so callers must check Status before reading Value.
        /// </summary>
        public static PromptPointResult PickPoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptPointOptions ppo = new PromptPointOptions(Telrarex.Properties.Resources.EnterInsertionPoint);
            ppo.AllowNone = true;
            return ed.GetPoint(ppo);
        }



        #endregion
    }
}
