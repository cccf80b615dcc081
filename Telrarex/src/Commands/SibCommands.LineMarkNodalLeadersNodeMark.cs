/*
 * Registers interactive AutoCAD commands that place marks and leaders, open an options form and
 * edit the orientation markers of an orthogonal grid block. The placement commands for
 * construction marks, nodal leaders, secant leaders and node marks follow one pattern. First they
 * bring in template text styles and prepare the layer of the entity's default style. Then they
 * loop: a jig drives placement, the entity is appended to the current space in a transaction, and
 * EditEntityStyle is called on the new object, with the loop ending once it returns Cancel. The
 * leader commands keep node name, sheet number and address in static fields of the entity classes,
 * so each jig starts from the values used last. The grid editor asks for orientation, end, axis
 * number and action in a fixed order, then reads, changes and writes back one axis's properties.
 */
using System;
using System.Collections.Generic;
using System.Text;

using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcCm = Autodesk.AutoCAD.Colors;

using Telrarex;
using Telrarex.Entities;
using Telrarex.Styles;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Telrarex.UI;
using Telrarex.UI.GridViewModel;
using System.Windows.Forms;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Commands
        /// <summary>
        /// Создать линию построения
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibLineConstructionMark", "sibLineConstructionMark_id", AcRx.CommandFlags.Modal)]
        public static void CreateLineConstructionMark()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Text styles and the layer of the default LineConstructionMark style are set up once,
            // before the loop, so every mark placed in this run shares them.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(LineConstructionMark)));

            // Declared outside the loop because the loop condition passes it to EditEntityStyle
            // after the transaction has closed.
            ObjectId newEntityID;
            do
            {
                // Reset on each pass so that Construct, which fills it through ref, starts from
                // Null rather than the previous mark's id.
                newEntityID = ObjectId.Null;
                AcDb.TransactionManager trMgr = db.TransactionManager;
                using (Transaction tr = trMgr.StartTransaction())
                {
                    // The leader is configured before it is wrapped: it is annotative, has no
                    // arrowhead and no dogleg or landing, and its text attaches top-of-top on both
                    // the left and right sides.
                    MLeader leader = new MLeader();
                    leader.SetDatabaseDefaults(db);
                    leader.Annotative = AnnotativeStates.True;
                    leader.ArrowSize = 0;

                    using (MText text = new MText())
                    {
                        text.SetDatabaseDefaults(db);
                        leader.MText = text;
                    }

                    leader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                    leader.EnableDogleg = false;
                    leader.EnableLanding = false;

                    leader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
                    leader.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);

                    // The plane is built from the UCS origin and axes, so the mark lies in the
                    // current UCS rather than in world XY.
                    leader.SetPlane(new Autodesk.AutoCAD.Geometry.Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));


                    LineConstructionMark lineConstructionMark = new LineConstructionMark(leader, true);
                    // Annotative was set to True a few lines above, so this branch runs and the
                    // mark takes the drawing's overall scale.
                    if (leader.Annotative != AnnotativeStates.False)
                    {
                        lineConstructionMark.OverallScale = GetOverallScale(db);
                    }
                    // Style defaults are loaded first, and then both texts are set to the default
                    // resource string.
                    lineConstructionMark.LoadDefaultsFromStyle();
                    lineConstructionMark.MainText = Properties.Resources.DefaultLeaderText;
                    lineConstructionMark.SecondaryText = Properties.Resources.DefaultLeaderText;                    
                    // Properties are saved before the jig and again after it; the second call
                    // writes whatever state the jig left on the mark.
                    lineConstructionMark.SaveXProp();

                    LineConstructionMarkJig jig = new LineConstructionMarkJig(lineConstructionMark);
                    // Construct returns the prompt result and passes the id of the placed entity
                    // back through the ref parameter.
                    PromptResult jigResult = jig.Construct(ed, ref newEntityID);
                    if (jigResult.Status != PromptStatus.OK)
                    {
                        // Aborting discards the unplaced leader, and break leaves the loop without
                        // reaching the EditEntityStyle call in the condition.
                        tr.Abort();
                        break;
                    }

                    lineConstructionMark.SaveXProp();

                    // After the commit, the loop condition opens EditEntityStyle on the new mark;
                    // any result other than Cancel starts another placement.
                    tr.Commit();
                }

            } while (EditEntityStyle(doc, newEntityID, true) != PromptStatus.Cancel);
        }

        /// <summary>
        /// Создание выноски
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibNodalLeader", "sibNodalLeader_id", AcRx.CommandFlags.Modal)]
        public static void CreateNLeader()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            ObjectId newEntityID = ObjectId.Null;
            // AllowNone lets the user press Enter; the status is then not OK, the while loop below
            // is skipped or ended, and the command returns quietly.
            PromptPointOptions pointOptions = new PromptPointOptions(Properties.Resources.EnterNodeCenter);
            pointOptions.AllowNone = true;
            PromptPointResult pointResult = ed.GetPoint(pointOptions);

            // The snap reference is read right after the pick, before any other prompt, so that it
            // describes the centre point just entered; it is later associated with the leader.
            PointRef pointRef = SnapManager.PointRef;

            // Styles and the layer are prepared after the first point is picked but before any
            // leader is built.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(NodalLeader)));

            while (pointResult.Status == PromptStatus.OK)
            {
                // The picked coordinates are converted from UCS to world coordinates, and their Z
                // is dropped. Example: with UCS origin (100,0,0), X axis (0,1,0), Y axis (-1,0,0)
                // and input (5,2), the result is (100,0,0)+5·(0,1,0)+2·(-1,0,0) = (98,5,0).
                Point3d point = db.Ucsorg + pointResult.Value.X * db.Ucsxdir + pointResult.Value.Y * db.Ucsydir;

                NLeaderJig jig = new NLeaderJig(point);
                // The leader plane passes through the picked point and is parallel to the current
                // UCS.
                jig.Mleader.SetPlane(new Autodesk.AutoCAD.Geometry.Plane(point, db.Ucsxdir, db.Ucsydir));
                // The jig starts from the node name, sheet number and address kept in
                // NodalLeader's static fields.
                jig.NodeName = NodalLeader.NodalLeaderNodeName;
                jig.SheetNumber = NodalLeader.NodalLeaderSheetNumber;
                jig.NodeAddress = NodalLeader.NodalLeaderNodeAddress;

                // The overall scale is applied to the jig only when the jig's leader is
                // annotative.
                if (jig.Mleader.Annotative != AnnotativeStates.False)
                {
                    jig._scale = GetOverallScale(db);
                }
                // Placement takes two drags. Step 0 is dragged first, and only after it succeeds
                // does Step 1 offer the keywords handled below.
                jig.Step = 0;
                PromptResult jigResult = ed.Drag(jig);
                // On cancel at the first drag only the node name is written back to the static
                // field; the sheet number and address keep their earlier values.
                if (jigResult.Status != PromptStatus.OK)
                {
                    NodalLeader.NodalLeaderNodeName = jig.NodeName;
                    return;
                }
                jig.Step = 1;
                jigResult = ed.Drag(jig);

                // Each keyword asks for one string, stores it on the jig and drags step 1 again. A
                // keyword not listed in the switch simply repeats the drag. The loop ends on any
                // status other than Keyword.
                while (jigResult.Status == PromptStatus.Keyword)
                {
                    PromptResult pr;
                    switch (jigResult.StringResult)
                    {
                        // The case labels are compared exactly, case included, with the keyword
                        // strings the jig returns, so they must match them letter for letter.
                        case "Nodename":
                            pr = ed.GetString(Properties.Resources.EnterNodeName);
                            // Cancelling any of these string prompts ends the whole command; the
                            // node name is kept first so the next run starts from it.
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalLeader.NodalLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.NodeName = pr.StringResult;
                            break;

                        case "Sheetnumber":
                            pr = ed.GetString(Properties.Resources.EnterSheetNumber);
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalLeader.NodalLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.SheetNumber = pr.StringResult;
                            break;

                        case "nOdeaddress":
                            pr = ed.GetString(Properties.Resources.EnterNodeAddress);
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalLeader.NodalLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.NodeAddress = pr.StringResult;
                            break;
                    }

                    jigResult = ed.Drag(jig);
                }

                // A final status other than OK, for example from Escape during step 1, ends the
                // command without adding the leader.
                if (jigResult.Status != PromptStatus.OK)
                {
                    NodalLeader.NodalLeaderNodeName = jig.NodeName;
                    return;
                }

                // The wrapper is built on the jig's leader, and its properties are saved before
                // the leader is appended to the database.
                NodalLeader nodalLeader = new NodalLeader(jig.Mleader);

                nodalLeader.SaveXProp();

                Transaction tr = db.TransactionManager.StartTransaction();

                using (tr)
                {
                    // add the new objects to the drawing
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite);

                    // The leader goes into the current space, whether that is model space or a
                    // paper-space layout.
                    newEntityID = acBlkTblRec.AppendEntity(jig.Mleader);
                    tr.AddNewlyCreatedDBObject(jig.Mleader, true);

                    // associate the text/leader with the
                    // center point in case of
                    // updates to the block
                    SnapManager.Associate(jig.Mleader.ObjectId, pointRef);

                    tr.Commit();

                    // The graphics flush is queued so that the new leader is drawn while the next
                    // point prompt is waiting.
                    db.TransactionManager.QueueForGraphicsFlush();
                }

                // The next centre point is asked for before EditEntityStyle runs. If the style
                // step is then cancelled, this point is discarded by the break.
                pointResult = ed.GetPoint(pointOptions);

                // The snap reference is captured right after that point prompt, for the same
                // reason as before the loop.
                pointRef = SnapManager.PointRef;

                if (EditEntityStyle(doc, newEntityID, true) == PromptStatus.Cancel)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Превратить текст в выноску
        /// </summary>
        public static void ConvertToNodalLeader()
        {

        }

        /// <summary>
        /// Создание секущей выноски
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibNodalSecantLeader", "sibNodalSecantLeader_id", AcRx.CommandFlags.Modal)]
        public static void CreateNSLeader()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Styles and the layer of the default NodalSecantLeader style are prepared once,
            // before the first point prompt.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(NodalSecantLeader)));

            ObjectId newEntityID = ObjectId.Null;
            PromptPointOptions pointOptions = new PromptPointOptions(Properties.Resources.SpecifyFirstLinePosition);
            pointOptions.AllowNone = true;

            // With AllowNone set, pressing Enter gives a status other than OK, so the command ends
            // without drawing anything.
            PromptPointResult pointResult = ed.GetPoint(pointOptions);

            // Slot 0 holds the snap reference of the first pick. Slot 1 stays null until the
            // step-0 drag finishes and is then filled from that drag.
            PointRef[] pointRefs = { SnapManager.PointRef, null };
            while (pointResult.Status == PromptStatus.OK)
            {
                Point3d point = db.Ucsorg + pointResult.Value.X * db.Ucsxdir + pointResult.Value.Y * db.Ucsydir;

                // This jig also receives the database. Unlike CreateNLeader, no overall scale is
                // assigned to it here.
                NSLeaderJig jig = new NSLeaderJig(db, point);
                jig.Mleader.SetPlane(new Autodesk.AutoCAD.Geometry.Plane(point, db.Ucsxdir, db.Ucsydir));
                // The jig starts from the node name, sheet number and address kept in
                // NodalSecantLeader's static fields.
                jig.NodeName = NodalSecantLeader.NodalSecantLeaderNodeName;
                jig.SheetNumber = NodalSecantLeader.NodalSecantLeaderSheetNumber;
                jig.NodeAddress = NodalSecantLeader.NodalSecantLeaderNodeAddress;
                jig.Step = 0;
                PromptResult jigResult = ed.Drag(jig);

                if (jigResult.Status != PromptStatus.OK)
                {
                    // Only the node name is written back on cancel; the sheet number and address
                    // keep their previous stored values.
                    NodalSecantLeader.NodalSecantLeaderNodeName = jig.NodeName;
                    return;
                }

                // This is read directly after the step-0 drag, so it refers to the point snapped
                // while that drag ran.
                pointRefs[1] = SnapManager.PointRef;

                jig.Step = 1;
                jigResult = ed.Drag(jig);

                // Keyword handling matches CreateNLeader: each keyword prompts for one string and
                // the step-1 drag is repeated. An unlisted keyword just redrags.
                while (jigResult.Status == PromptStatus.Keyword)
                {
                    PromptResult pr;
                    switch (jigResult.StringResult)
                    {
                        case "Nodename":
                            pr = ed.GetString(Properties.Resources.EnterNodeName);
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalSecantLeader.NodalSecantLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.NodeName = pr.StringResult;
                            break;

                        case "Sheetnumber":
                            pr = ed.GetString(Properties.Resources.EnterSheetNumber);
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalSecantLeader.NodalSecantLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.SheetNumber = pr.StringResult;
                            break;

                        case "nOdeaddress":
                            pr = ed.GetString(Properties.Resources.EnterNodeAddress);
                            if (pr.Status != PromptStatus.OK)
                            {
                                NodalSecantLeader.NodalSecantLeaderNodeName = jig.NodeName;
                                return;
                            }
                            jig.NodeAddress = pr.StringResult;
                            break;
                    }

                    jigResult = ed.Drag(jig);
                }

                if (jigResult.Status != PromptStatus.OK)
                {
                    NodalSecantLeader.NodalSecantLeaderNodeName = jig.NodeName;
                    return;
                }

                // The leader is added only after both drags succeed, so a cancel at any earlier
                // point leaves the drawing unchanged.
                Transaction tr = db.TransactionManager.StartTransaction();

                using (tr)
                {
                    // add the new objects to the drawing
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite);

                    // The leader is disposed at the end of this block, after it has been appended
                    // and registered with the transaction.
                    using (MLeader leader = jig.Mleader)
                    {
                        newEntityID = acBlkTblRec.AppendEntity(leader);
                        tr.AddNewlyCreatedDBObject(leader, true);

                        // associate the text/leader with the
                        // center block point in case of
                        // updates to the block
                        SnapManager.Associate(leader.ObjectId, pointRefs);
                    }

                    tr.Commit();

                    db.TransactionManager.QueueForGraphicsFlush();
                }

                // The next first point is asked for before EditEntityStyle; if that step is
                // cancelled, this pick is dropped.
                pointResult = ed.GetPoint(pointOptions);

                // A new array is built for the next leader rather than reusing the one just passed
                // to Associate. Slot 1 stays null until the next step-0 drag.
                pointRefs = new PointRef[] { SnapManager.PointRef, null };

                if (EditEntityStyle(doc, newEntityID, true) == PromptStatus.Cancel)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Превратить текст в секущую выноску
        /// </summary>
        public static void ConvertToNodalSecantLeader()
        {

        }

        /// <summary>
        /// Создать знак узла
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibNodeMark", "sibNodeMark_id", AcRx.CommandFlags.Modal)]
        public static void CreateNodeMark()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The plane is built once from the UCS at command start; a UCS change during the loop
            // is not picked up.
            Autodesk.AutoCAD.Geometry.Plane plane = new Autodesk.AutoCAD.Geometry.Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);

            DWGTemplateManager.Instance.UseTemplateStyles(doc.Database, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(NodeMark)));

            ObjectId id;
            do
            {
                id = ObjectId.Null;
                // The proposed node name comes from the static nodeMarkName, which is advanced
                // only after a mark has been committed.
                string nodeName = NodeMark.nodeMarkName.ToString();
                string proximityMark = "";

                // Each pass builds a new jig with the current name, an empty proximity mark and
                // the command's fixed plane.
                NodeMarkJig jig = new NodeMarkJig(doc.Database, nodeName, proximityMark, plane);

                PromptResult jigResult = ed.Drag(jig);

                // Cancelling the drag ends the loop before anything is added, so nodeMarkName
                // keeps its value.
                if (jigResult.Status != PromptStatus.OK)
                {
                    break;
                }

                // The jig supplies the entity it built. The entity is wrapped and its properties
                // saved before it is appended.
                Entity entity = jig.GetEntity();

                NodeMark ent = new NodeMark(entity);

                ent.SaveXProp();

                Database db = doc.Database;
                AcDb.TransactionManager trMgr = db.TransactionManager;

                using (Transaction tr = trMgr.StartTransaction())
                {
                    // Opened for write through the transaction manager so that the new entity can
                    // be appended to the current space.
                    BlockTableRecord btr = (BlockTableRecord)trMgr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                    id = btr.AppendEntity(entity);

                    trMgr.AddNewlyCreatedDBObject(entity, true);

                    // The name is advanced inside the transaction, after the append, so the next
                    // mark proposes the following value. A cancelled drag does not advance it.
                    NodeMark.nodeMarkName++;

                    tr.Commit();

                    db.TransactionManager.QueueForGraphicsFlush();
                }
            } while (EditEntityStyle(doc, id, true) != PromptStatus.Cancel);
        }

        #region Options

        /// <summary>
        /// Открыть форму настроек
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibOptions", "sibOptions_id", AcRx.CommandFlags.Modal)]
        public static void OptionsForm()
        {
            try
            {
                // One form instance is kept in the static _optionsForm and reused. A new one is
                // made only when none exists or the last one has been disposed.
                if (_optionsForm == null || _optionsForm.IsDisposed)
                {
                    _optionsForm = new UI.OptionsForm();
                }

                // Shown modally, so the command waits until the form closes. The catch below drops
                // any exception without a message.
                _optionsForm.ShowDialog();
            }
            catch (Exception) { }
        }

        #endregion

        #region Grid Data Editing

        /// <summary>
        /// Редактирование свойств выбранной оси
        /// </summary>
        [AcRx.CommandMethod("TELRAREX", "sibOGPOrientationMarkerEdit", "sibOGPOrientationMarkerEdit_id", AcRx.CommandFlags.Modal | AcRx.CommandFlags.UsePickSet)]
        public static void EditOGPOrientationMarkerSelection()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = dwg.Database;

            // The first keyword picks the axis orientation. An answer starting with "V" means
            // vertical, and any other accepted answer means horizontal.
            PromptKeywordOptions pko = new PromptKeywordOptions(Properties.Resources.OGPEnterOption, "Horizontalaxisedit Verticalaxisedit");
            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status != PromptStatus.OK)
            {
                // These throws come before the try block, so the exception leaves this method
                // instead of being caught by the handler below, and the finally block does not
                // run.
                throw new EditCommandBreakException();
            }

            Entities.GridPlan.AxisOrientation ax;

            if (pr.StringResult.StartsWith("V"))
            {
                ax = Entities.GridPlan.AxisOrientation.Vertical;
            }
            else
            {
                ax = Entities.GridPlan.AxisOrientation.Horizontal;
            }

            // pr now holds the Start or End answer for the rest of the method. Every action below
            // checks StartsWith("S") to pick the first-marker fields, and otherwise the second.
            pko = new PromptKeywordOptions(Properties.Resources.PGPEnterTip, "Start End");
            pr = ed.GetKeywords(pko);
            if (pr.Status != PromptStatus.OK)
            {
                throw new EditCommandBreakException();
            }

            int index = 0;
            PromptIntegerOptions pio = new PromptIntegerOptions(Properties.Resources.OGPAxisNumber);
            PromptIntegerResult pir = ed.GetInteger(pio);
            if (pir.Status != PromptStatus.OK)
            {
                throw new EditCommandBreakException();
            }

            // The axis number is passed to GetAxis and SetAxis as entered, once it is checked
            // against the grid's axis count below.
            index= pir.Value;

            // The selection made before the command started is used, as the UsePickSet flag
            // allows. With no such selection the command returns after all the prompts, without a
            // message.
            PromptSelectionResult psr = ed.SelectImplied();
            if (psr.Status != PromptStatus.OK )
            {
                return;
            }

            try
            {
                // The first selected id is read before the count check. With more than one object
                // selected, a message is shown and the command stops, with the selection restored
                // in finally.
                ObjectId idGrid = psr.Value[0].ObjectId;
                if (psr.Value.Count > 1)
                {
                    ed.WriteMessage(Properties.Resources.OGPSelectOneEntity);
                    throw new EditCommandBreakException();
                }

                // This short open-close transaction only validates. It checks that the object is a
                // block reference and that the axis number lies between 0 and the axis count minus
                // one. With 5 vertical axes, 0 to 4 pass and 5 is rejected.
                using (Transaction tran = db.TransactionManager.StartOpenCloseTransaction())
                {
                    var grid = tran.GetObject(idGrid, OpenMode.ForRead) as BlockReference;
                    if ((grid == null) || (index < 0) || (index >= new OrthogonalGridPlan(grid).Data.GetAxisCount(ax)))
                        throw new EditCommandBreakException();
                }

                // Five actions are offered, 01 to 05. Each is tested with its own if; since there
                // is only one answer, at most one of them runs.
                pko = new PromptKeywordOptions(Properties.Resources.SAOrientMarkerOptions, "01 02 03 04 05");

                PromptResult prOGPEditAction = ed.GetKeywords(pko);
                if (prOGPEditAction.Status != PromptStatus.OK)
                {
                    // The view is regenerated before leaving on cancel, and then the selection is
                    // restored in finally.
                    ed.Regen();
                    throw new EditCommandBreakException();
                }

                if (prOGPEditAction.StringResult == "01")
                {
                    PromptResult prOGPInputAxisName = ed.GetString(Properties.Resources.OGPInputAxisName);
                    // The new name is applied only if the prompt succeeded and SeparateAxisJig
                    // accepts the string; otherwise nothing changes and no message is shown.
                    if (prOGPInputAxisName.Status == PromptStatus.OK && SeparateAxisJig.IsStringAcceptable(prOGPInputAxisName.StringResult))
                    {
                        // Each action follows the same steps. It opens the grid for write, reads
                        // the axis properties, changes one field, writes them back with SetAxis,
                        // maps the data to the block at the grid's overall scale, saves the
                        // properties and commits.
                        Transaction trans = dwg.TransactionManager.StartTransaction();
                        using (trans)
                        {
                            BlockReference grid = (BlockReference)trans.GetObject(idGrid, OpenMode.ForWrite);
                            OrthogonalGridPlan orthogonal = new OrthogonalGridPlan(grid);

                            Entities.GridPlan.AxisProps prop = orthogonal.Data.GetAxis(ax, index);
                            if (pr.StringResult.StartsWith("S"))
                            {
                                prop.OrientationMarkerNameFirst = prOGPInputAxisName.StringResult;
                            }
                            else
                            {
                                prop.OrientationMarkerNameSecond = prOGPInputAxisName.StringResult;
                            }

                            orthogonal.Data.SetAxis(ax, index, prop);
                            orthogonal.Data.MapToBlock(grid, orthogonal.OverallScale);
                            orthogonal.SaveXProp();
                            trans.Commit();
                        }
                    }
                }
                if (prOGPEditAction.StringResult == "02")
                {
                    // Action 02 stores the entered suffix as typed, with no acceptance check.
                    PromptResult prOrthoInputLetter = ed.GetString(Properties.Resources.GPEnterIndex);
                    if (prOrthoInputLetter.Status == PromptStatus.OK)
                    {
                        Transaction trans = dwg.TransactionManager.StartTransaction();
                        using (trans)
                        {
                            BlockReference grid = (BlockReference)trans.GetObject(idGrid, OpenMode.ForWrite);
                            OrthogonalGridPlan orthogonal = new OrthogonalGridPlan(grid);

                            Entities.GridPlan.AxisProps prop = orthogonal.Data.GetAxis(ax, index);
                            if (pr.StringResult.StartsWith("S"))
                            {
                                prop.OrientationMarkerSuffixFirst = prOrthoInputLetter.StringResult;
                            }
                            else
                            {
                                prop.OrientationMarkerSuffixSecond = prOrthoInputLetter.StringResult;
                            }

                            orthogonal.Data.SetAxis(ax, index, prop);
                            orthogonal.Data.MapToBlock(grid, orthogonal.OverallScale);
                            orthogonal.SaveXProp();
                            trans.Commit();
                        }
                    }
                }

                if (prOGPEditAction.StringResult == "03")
                {
                    // For the decoration type, an answer starting with "01" gives Simple and any
                    // other accepted answer gives TwoCircles.
                    PromptKeywordOptions pkoMarkerType = new PromptKeywordOptions(Properties.Resources.SAEnterDecorationType, "01 02");
                    PromptResult prMarkerType = ed.GetKeywords(pkoMarkerType);
                    if (prMarkerType.Status == PromptStatus.OK)
                    {
                        Transaction trans = dwg.TransactionManager.StartTransaction();
                        using (trans)
                        {
                            BlockReference grid = (BlockReference)trans.GetObject(idGrid, OpenMode.ForWrite);
                            OrthogonalGridPlan orthogonal = new OrthogonalGridPlan(grid);

                            Entities.GridPlan.AxisProps prop = orthogonal.Data.GetAxis(ax, index);
                            if (pr.StringResult.StartsWith("S"))
                            {
                                if (prMarkerType.StringResult.StartsWith("01"))
                                {
                                    prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
                                }
                                else
                                {
                                    prop.MarkerTypeOrientation1 = SAMarkerDecoration.TwoCircles;
                                }
                            }
                            else
                            {
                                if (prMarkerType.StringResult.StartsWith("01"))
                                {
                                    prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
                                }
                                else
                                {
                                    prop.MarkerTypeOrientation2 = SAMarkerDecoration.TwoCircles;
                                }
                            }

                            orthogonal.Data.SetAxis(ax, index, prop);
                            orthogonal.Data.MapToBlock(grid, orthogonal.OverallScale);
                            orthogonal.SaveXProp();
                            trans.Commit();
                        }
                    }
                }

                // Action 04 needs no further input. It flips the sign of the chosen marker's
                // offset, so 2.5 becomes -2.5, a second run restores 2.5, and an offset of 0 stays
                // 0.
                if (prOGPEditAction.StringResult == "04")
                {
                    Transaction trans = dwg.TransactionManager.StartTransaction();
                    using (trans)
                    {
                        BlockReference grid = (BlockReference)trans.GetObject(idGrid, OpenMode.ForWrite);
                        OrthogonalGridPlan orthogonal = new OrthogonalGridPlan(grid);

                        Entities.GridPlan.AxisProps prop = orthogonal.Data.GetAxis(ax, index);
                        if (pr.StringResult.StartsWith("S"))
                        {
                            prop.OrientationMarkerOffsetFirst = -prop.OrientationMarkerOffsetFirst;
                        }
                        else
                        {
                            prop.OrientationMarkerOffsetSecond = -prop.OrientationMarkerOffsetSecond;
                        }

                        orthogonal.Data.SetAxis(ax, index, prop);
                        orthogonal.Data.MapToBlock(grid, orthogonal.OverallScale);
                        orthogonal.SaveXProp();
                        trans.Commit();
                    }
                }

                // Action 05 sets the chosen marker's offset back to 0.
                if (prOGPEditAction.StringResult == "05")
                {
                    Transaction trans = dwg.TransactionManager.StartTransaction();
                    using (trans)
                    {
                        BlockReference grid = (BlockReference)trans.GetObject(idGrid, OpenMode.ForWrite);
                        OrthogonalGridPlan orthogonal = new OrthogonalGridPlan(grid);

                        Entities.GridPlan.AxisProps prop = orthogonal.Data.GetAxis(ax, index);
                        if (pr.StringResult.StartsWith("S"))
                        {
                            prop.OrientationMarkerOffsetFirst = 0;
                        }
                        else
                        {
                            prop.OrientationMarkerOffsetSecond = 0;
                        }

                        orthogonal.Data.SetAxis(ax, index, prop);
                        orthogonal.Data.MapToBlock(grid, orthogonal.OverallScale);
                        orthogonal.SaveXProp();
                        trans.Commit();
                    }
                }

                // The view is regenerated once, after whichever action ran, so the block shows the
                // new marker data.
                ed.Regen();
            }
            catch (EditCommandBreakException) { }
            finally
            {
                // The original selection is put back as the implied selection, whether the command
                // completed or broke off inside the try. psr is always OK here, because the method
                // returns before the try otherwise.
                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in psr.Value.GetObjectIds())
                {
                    ids.Add(id);
                }

                ObjectId[] array = new ObjectId[ids.Count];
                ids.CopyTo(array, 0);

                ed.SetImpliedSelection(array);
            }
        }

        /// <summary>
        /// Открыть диалог редактирования структуры осей
        /// </summary>
        public static void EditOGPDialog()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

            PromptSelectionResult psr = ed.SelectImplied();
            // Works only on a selection made before the call; with none, the method returns
            // without a prompt.
            if(psr is null || psr.Status != PromptStatus.OK)
            {
                return;
            }

            using(OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                foreach (ObjectId id in psr.Value.GetObjectIds())
                {
                    try
                    {
                        // Objects are opened for read; erased ones are not opened, but objects on
                        // locked layers are.
                        DBObject entity = tr.GetObject(id, OpenMode.ForRead, false, true);

                        // The cast to Entity throws for a selected non-entity object; the catch
                        // below skips that object and the loop goes on.
                        EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)entity);
                        if (wrapper != null && wrapper is OrthogonalGridPlan)
                        {
                            // The axis data is read from the grid's id, and its changes are
                            // committed only when the dialog closes with OK.
                            GridAxisData data = new GridAxisData(id);

                            if (System.Windows.Forms.DialogResult.OK == OrthoGridForm.ShowModal(data))
                            {
                                data.CommitChanges();
                            }

                            // Only the first orthogonal grid found in the selection is edited; any
                            // later ones are ignored.
                            break;
                        }
                    }
                    catch (Exception) { }
                    
                }

                // The transaction only read objects; committing it closes them.
                tr.Commit();
            }


        }

        #endregion
        #endregion
    }
}
