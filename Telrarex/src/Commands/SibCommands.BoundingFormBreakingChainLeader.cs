/*
 * Implements four AutoCAD commands on a partial class: drawing boundingforms from picked points or
 * from existing polylines, drawing single breakings, drawing chain leaders, and turning existing
 * multileaders into another leader kind. Each command takes the active document and sets up a
 * layer from the default style of its entity type. It then runs Editor prompts and jigs, and
 * appends what was built to the current space inside a transaction. New objects are wrapped in
 * EntityWrapper subclasses, which load style defaults before SaveXProp stores their properties.
 * The static BoundingForm.BoundingFormType is set by keywords and read by every boundingform built
 * afterwards. CreateChainLeader hands its Convert keyword to ConvertChainLeader, which runs the
 * multileader conversion loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Telrarex.Entities;
using Telrarex.Helpers;
using Telrarex.Styles;
using Telrarex.UI;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Properties;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Draw BoundingForm
        /// <summary>
        /// Create a general boundingform, such as isolation (гидроизоляция), thermoinsulation (утеплитель) and others, including boundary hatching line (зона ограничения штриховки)
        /// </summary>
        [CommandMethod("SIB", "SIBBOUNDINGFORM", "SIBBOUNDINGFORM", CommandFlags.UsePickSet)]
        public static void CreateBoundingForm()
        {
            // Get a reference to the active drawing and the Database and Editor objects within that drawing
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // One transaction manager serves both the scratch transaction used while jigging and
            // the transaction that saves each finished boundingform.
            TransactionManager tm = db.TransactionManager;

            // Create the active drawing's CS
            Plane basePlane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

            // The default BoundingForm style goes to InitLayer once, before any boundingform is
            // built in this run.
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(BoundingForm)));

            // Computed once, so every boundingform made during this command run gets the same
            // overall scale.
            double overallScale = GetOverallScale(db);

            // Chooses the prompt at the end of each pass: true asks for a point, false asks for a
            // polyline. It starts true, so the first pass always takes points.
            bool isPoints = true;

            // The initializer runs after the constructor, so Message replaces the constructor
            // text. AllowNone lets Enter return None, and None ends the outer loop.
            PromptPointOptions ppo = new PromptPointOptions(Resources.SpecifySectionLookDirection) { AllowNone = true, Message = Resources.SpecifyFirstPoint, AllowArbitraryInput = true };

            // The initializer again overrides the message. The keyword list "Type Points" lets the
            // user return to point input.
            PromptEntityOptions peo = new PromptEntityOptions(Resources.SpecifyPolylineBoundingFormOrTypePoints, "Type Points") { AllowNone = true, Message = "FirstPoint" };
            peo.SetRejectMessage(Resources.EntityIsNotAPolylineOrABoundingForm);
            // With exactMatch true only Polyline itself is accepted, not classes derived from it.
            peo.AddAllowedClass(typeof (Polyline),true);

            PromptResult ppr = ed.GetPoint(ppo);

            // None and Error also stop the command, because the loop below needs OK or Keyword.
            if (ppr.Status == PromptStatus.Cancel) return;
            // Each pass handles one result (a point, an entity or a keyword), then prompts again.
            // The command ends when a prompt returns Enter, Escape or an error.
            while (ppr.Status == PromptStatus.OK || ppr.Status == PromptStatus.Keyword)
            {
                // Reset every pass. It stays Null unless a new boundingform is appended, and is
                // then handed to EditEntityStyle at the bottom.
                ObjectId newObjectId = ObjectId.Null;

                // GetPoint and GetEntity both report OK, so the result's runtime type tells which
                // prompt produced it.
                if (ppr.Status == PromptStatus.OK && ppr is PromptPointResult)
                {
                    PromptPointResult pnr = ppr as PromptPointResult;
                    Polyline pline = new Polyline();
                    // The empty polyline is moved onto the UCS plane; the jig supplies its
                    // vertices.
                    pline.TransformBy(Matrix3d.PlaneToWorld(basePlane));

                    // BoundaryType comes from the static type last chosen by keyword, so the
                    // choice carries over between passes.
                    BoundingForm bf = new BoundingForm(pline) { BoundaryType = BoundingForm.BoundingFormType, OverallScale = overallScale };

                    // Style defaults are loaded before the jig so that the preview already uses
                    // them.
                    bf.LoadDefaultsFromStyle();

                    // The picked X and Y are read as plane coordinates and Z is dropped. For
                    // example, with the UCS origin at (10,0,0) and axes matching the world, a pick
                    // of (5,2) becomes world (15,2,0).
                    Point3d firstPoint = new Point3d(basePlane,new Point2d(pnr.Value.X,pnr.Value.Y));

                    var jig = new BoundingFormJig(firstPoint, bf);
                    PromptResult res = ed.Drag(jig);

                    // This transaction is never committed, so the copies appended inside it are
                    // discarded when it is disposed.
                    using (tm.StartTransaction())
                    {
                        // Keeps dragging while the user picks points or types keywords; Enter or
                        // Escape leaves the loop.
                        while (res.Status == PromptStatus.OK || res.Status == PromptStatus.Keyword)
                        {
                            if (res.Status == PromptStatus.Keyword)
                            {
                                // continue skips the Drag at the bottom, so the same keyword is
                                // checked once more. The mode has already switched, so no branch
                                // matches it again, and the loop then drags.
                                if (jig.IsArc && res.StringResult.StartsWith("L"))
                                { jig.IsArc = false; continue; }

                                if (!jig.IsArc && res.StringResult.StartsWith("A"))
                                { jig.IsArc = true; continue; }

                                // Close drops the cursor-tracking vertex and leaves with res still
                                // Keyword. That skips the direction prompt below but still reaches
                                // the save.
                                if (res.StringResult.StartsWith("C"))
                                {
                                    jig.RemoveLastVertex();
                                    jig.ClosePolyline();
                                    break; 
                                }
                            }
                            if (res.Status == PromptStatus.OK)
                            {
                                jig.AddLastVertex();

                                // Once there are two or more vertices, a copy of the polyline is
                                // shown in the inverse colour. Each RGB channel is XORed with 255,
                                // so a red value of 200 becomes 55.
                                if(bf.BaseEntity.NumberOfVertices > 1)
                                {
                                    Polyline dbg = PolylineHelper.ConstructPolylineFromBasePolyline(bf.BaseEntity);
                                    dbg.Color = Color.FromRgb(
                                        (byte)(255 ^ bf.BaseEntity.Color.ColorValue.R),
                                        (byte)(255 ^ bf.BaseEntity.Color.ColorValue.G),
                                        (byte)(255 ^ bf.BaseEntity.Color.ColorValue.B)
                                        );
                                    // Current space is opened for write on every picked point,
                                    // inside the same scratch transaction.
                                    BlockTableRecord spaceRec =
                                        (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite); // Is it better to do this at the very first point of command, I wonder?
                                    spaceRec.AppendEntity(dbg);
                                    tm.AddNewlyCreatedDBObject(dbg, true);
                                    // Queues a redraw so the copy shows while the jig is still
                                    // running.
                                    tm.QueueForGraphicsFlush();
                                }
                            }

                            // Update the display to show the new vertex

                            // Wait for the next point, or for ENTER/ESC
                            res = ed.Drag(jig);
                        }
                    }

                    // Enter (None) finishes the outline; after the trailing vertex is removed, the
                    // user drags the boundingform's direction.
                    if (res.Status == PromptStatus.None)
                    {
                        // Remove the cursor-tracking vertex
                        jig.RemoveLastVertex();

                        // Now prompt for the closing direction
                        // and update our jig's entity as we go
                        if (!BPromptDirection(bf, ed, db)) return;
                        // Runs only when the direction prompt was not cancelled; a cancel there
                        // leaves the whole command without saving.
                        jig.ChangeDirVertex();
                    }

                    // Saves only outlines ended by Enter or by Close that keep at least two
                    // vertices. A single click followed by Enter, or an Escape, goes to the else
                    // branch.
                    if ((res.Status == PromptStatus.None || res.Status == PromptStatus.Keyword)
                        && bf.BaseEntity.NumberOfVertices > 1)
                    {
                        // Properties are written to the polyline before it is added to the
                        // database.
                        bf.SaveXProp();

                        // Transfer the new temporary boundingform from the temporary transaction to a parmanent one
                        using (Transaction t = tm.StartTransaction())
                        {
                            BlockTableRecord spaceRec =
                                (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite); // Is it better to do this at the very firs tpoint of command, I wonder?
                            // The id is kept so that EditEntityStyle can open the new boundingform
                            // after the next prompt.
                            newObjectId = spaceRec.AppendEntity(bf.BaseEntity);
                            tm.AddNewlyCreatedDBObject(bf.BaseEntity, true);
                            t.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();
                        }

                    }
                    else
                    {
                        // This ends the whole command, not just the pass, after disposing the
                        // unsaved polyline.
                        pline.Dispose();
                        return;
                    }

                }
                else if (ppr.Status == PromptStatus.OK && ppr is PromptEntityResult)
                {
                    // Entity branch: the user picked an existing polyline instead of points.
                    PromptEntityResult per = ppr as PromptEntityResult;

                    using (Transaction t = tm.StartTransaction())
                    {
                        // Opened for write because either properties or xdata are written to it.
                        var pline = per.ObjectId.GetObject(OpenMode.ForWrite) as Polyline;
                        if (pline != null)
                        {
                            var xData = pline.GetXDataForApplication(TelrarexApp.AppName);
                            // A polyline without this app's xdata becomes a boundingform with the
                            // current type and scale. One that already has the app's xdata is cut
                            // back to the bare regapp entry instead.
                            if (xData == null)
                            {
                                BoundingForm bf = new BoundingForm(pline) { BoundaryType = BoundingForm.BoundingFormType, OverallScale = overallScale };
                                bf.LoadDefaultsFromStyle();
                                bf.SaveXProp();
                            }
                            else
                            {
                                // The new buffer holds only the registered application name, which
                                // drops every stored property value.
                                xData = new ResultBuffer {new TypedValue((int) DxfCode.ExtendedDataRegAppName, TelrarexApp.RegAppName(db))};
                                pline.XData = xData;
                            }
                        }
                        t.Commit();
                        db.TransactionManager.QueueForGraphicsFlush();
                    }
                }
                else if (ppr.Status == PromptStatus.Keyword)
                {
                    // "Polyline" and "Points" decide which prompt is used next, through isPoints.
                    switch (ppr.StringResult)
                    {
                        case "Polyline":
                            isPoints = false;
                            break;
                        case "Points":
                            isPoints = true;
                            break;
                    }

                    // Any string other than the five "_" codes leaves keyword null, including
                    // "Polyline" and "Points", and that null is still passed to
                    // GetBoundingFormTypeFromInput.
                    string keyword = null;

                    if (ppr.StringResult != null)
                    {
                        switch (ppr.StringResult)
                        {
                            case "_W":
                                keyword = "Waterproofing";
                                break;
                            case "_G":
                                keyword = "Groundboundary";
                                break;
                            case "_B":
                                keyword = "Boundaryhatching";
                                break;
                            case "_T":
                                keyword = "Thermoinsulation";
                                break;
                            case "_H":
                                keyword = "Hatchstrip";
                                break;
                        }
                        // This static value is read by every boundingform built later in this run,
                        // in both the point branch and the entity branch.
                        Telrarex.Entities.BoundingForm.BoundingFormType =
                            Telrarex.Entities.BoundingForm.GetBoundingFormTypeFromInput(keyword);
                    }
                }

                // The next prompt is taken before the style edit below, so the style dialog
                // follows the user's next input.
                if (isPoints) ppr = ed.GetPoint(ppo);
                else ppr = ed.GetEntity(peo);
                // Called on every pass, including keyword and entity passes where newObjectId is
                // still Null. A Cancel from it ends the command.
                if (EditEntityStyle(doc, newObjectId, true) == PromptStatus.Cancel) return;
            }
        }

        /// <summary>
        /// Lets the user drag the direction of the finished outline. Returns false on Cancel; any
        /// other drag status saves the properties and returns true.
        /// </summary>
        private static bool BPromptDirection(BoundingForm section, Editor ed,Database db)
        {
            // A zero response is refused. A rubber-band base point is used only when the polyline
            // has at least two vertices.
            JigPromptPointOptions jigOpts = new JigPromptPointOptions
                                                {
                                                    UserInputControls
                                                        =
                                                        (UserInputControls.Accept3dCoordinates
                                                         | UserInputControls.NoZeroResponseAccepted),
                                                    UseBasePoint
                                                        =
                                                        section.BaseEntity.NumberOfVertices >= 2
                                                };
            // The base point is the last vertex, the one at index NumberOfVertices - 1.
            jigOpts.BasePoint = section.BaseEntity.GetPoint3dAt(section.BaseEntity.NumberOfVertices - 1);

            BoundingDirectionJig boundingDirectionJig = new BoundingDirectionJig(section, jigOpts);
            PromptResult pr = ed.Drag(boundingDirectionJig);
            // A cancelled prompt returns false without saving the direction.
            if (pr.Status == PromptStatus.Cancel) return false;
            // Saving again stores whatever the direction jig changed on the boundingform.
            section.SaveXProp();

            return true;
        }

        #endregion Draw BoundingForm

        #region Draw Breaking
        /// <summary>
        /// Creates some special breakings for cross-sections, such as curving, inclined, cylindrical and so on
        /// </summary>
        [CommandMethod("SIB", "SIBBREAKING", "SIBBREAKING", CommandFlags.UsePickSet)]
        public static void CreateBreaking()
        {
            // One run builds at most one breaking. Keywords only change settings and repeat the
            // first prompt.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // Set only when a breaking is appended; it then goes to EditEntityStyle.
            ObjectId newObjectId = ObjectId.Null;
            // Create the active drawing's CS
            Plane basePlane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

            // The default Breaking style goes to InitLayer before the first prompt.
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(Breaking)));

            PromptPointOptions ppo;
            PromptPointResult ppr;

            // These three settings start as Linear, Both and Inner, and keep any keyword changes
            // for the rest of the run.
            BreakingType typeInput = BreakingType.Linear;
            BreakingLines linesInput = BreakingLines.Both;
            BreakingMaskingType maskingTypeInput = BreakingMaskingType.Inner;

            double overallScale = GetOverallScale(db);

            do
            {
                // Options are rebuilt on every pass with the keywords Type, Lines and Masktype.
                ppo = new PromptPointOptions(Resources.EnterFirstPointOrTypeLines, "Type Lines Masktype") { AllowNone = true };
                ppr = ed.GetPoint(ppo);
                if (ppr.Status == PromptStatus.OK)
                {
                    // Picked X and Y become a point on the UCS plane, as in the boundingform
                    // command.
                    Point3d firstPoint = new Point3d(basePlane, new Point2d(ppr.Value.X, ppr.Value.Y));
                    BreakingJig breakingJig = new BreakingJig(firstPoint, typeInput, linesInput, maskingTypeInput, overallScale, basePlane);

                    // The jig's step tells it which stage of the breaking the drag is setting.
                    breakingJig.Step = 0;

                    PromptResult res = ed.Drag(breakingJig);

                    // Any result other than OK, including Enter, ends the command without creating
                    // anything.
                    if (res.Status != PromptStatus.OK) return;

                    // If masking type is inner, then Pick3bPoint UI routine

                    if (maskingTypeInput == BreakingMaskingType.Inner)
                    {
                        // A second drag at step 1 runs only for inner masking; outer breakings
                        // skip it.
                        breakingJig.Step = 1;
                        res = ed.Drag(breakingJig);

                        if (res.Status != PromptStatus.OK) return;
                    }

                    Entity entity = breakingJig.BaseEntity;
                    Breaking breaking1 = breakingJig.GetBreakingEntity(entity);

                    // Both SecondPoint-to-Skew and FirstPoint-to-SecondPoint must be longer than
                    // the global point tolerance. Otherwise nothing is appended and a message is
                    // shown.
                    if (breaking1.SecondPoint.GetVectorTo(breaking1.Skew).Length > Tolerance.Global.EqualPoint
                        && breaking1.FirstPoint.GetVectorTo(breaking1.SecondPoint).Length > Tolerance.Global.EqualPoint)
                    {
                        using (
                            Transaction transaction = doc.TransactionManager.StartTransaction())
                        {
                            BlockTableRecord spaceRec =
                                (BlockTableRecord)
                                transaction.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                            // The entity is appended before style defaults load and SaveXProp
                            // runs, so the properties are written to an object already in the
                            // database.
                            newObjectId = spaceRec.AppendEntity(entity);
                            transaction.AddNewlyCreatedDBObject(entity, true);


                            breaking1.LoadDefaultsFromStyle();
                            breaking1.SaveXProp();

                            transaction.Commit();
                        }

                        // The style edit runs after commit, with false as its flag, unlike the
                        // true used by the boundingform and chain leader commands.
                        EditEntityStyle(doc, newObjectId, false);
                    }
                    else ed.WriteMessage(Resources.BreakingTooThin);

                    // Returns after one breaking, whether or not it passed the size check.
                    return;
                }
                else if (ppr.Status == PromptStatus.Keyword)
                {
                    // The three keyword tests are separate ifs on the first letter, and each opens
                    // its own follow-up keyword prompt.
                    if (ppr.StringResult.StartsWith("T"))
                    {
                        // "cUrvilinear" and "cYlindrical" both begin with c, so they are told
                        // apart by two-letter prefixes below.
                        PromptKeywordOptions pKeyOps = new PromptKeywordOptions(Resources.ChooseTypeLinearCUrvilinearCYlindrical, "Linear cUrvilinear cYlindrical");
                        PromptResult pKeyRes = ed.GetKeywords(pKeyOps);

                        // Escaping or cancelling any follow-up prompt ends the whole command.
                        if (pKeyRes.Status == PromptStatus.OK)
                        {
                            if (pKeyRes.StringResult.StartsWith("L")) typeInput = BreakingType.Linear;
                            else if (pKeyRes.StringResult.StartsWith("cU")) typeInput = BreakingType.Curvilinear;
                            else if (pKeyRes.StringResult.StartsWith("cY")) typeInput = BreakingType.Cylindrical;
                        }
                        else return;
                    }

                    if (ppr.StringResult.StartsWith("L"))
                    {
                        PromptKeywordOptions pKeyOps = new PromptKeywordOptions(Resources.ChooseLinesToShowingFirstSecondBoth, "First Second Both");
                        PromptResult pKeyRes = ed.GetKeywords(pKeyOps);

                        if (pKeyRes.Status == PromptStatus.OK)
                        {
                                if (pKeyRes.StringResult.StartsWith("F"))
                                    linesInput = BreakingLines.First;
                                else if (pKeyRes.StringResult.StartsWith("S"))
                                    linesInput = BreakingLines.Second;
                                else if (pKeyRes.StringResult.StartsWith("B"))
                                    linesInput = BreakingLines.Both;
                        }
                        else return;
                    }

                    if (ppr.StringResult.StartsWith("M"))
                    {
                        PromptKeywordOptions pKeyOps = new PromptKeywordOptions(Resources.ChooseMaskingTypeOfBreaking, "Inner Outer");
                        PromptResult pKeyRes = ed.GetKeywords(pKeyOps);

                        if (pKeyRes.Status == PromptStatus.OK)
                        {
                            if (pKeyRes.StringResult.StartsWith("I"))
                                maskingTypeInput = BreakingMaskingType.Inner;
                            else if (pKeyRes.StringResult.StartsWith("O"))
                                maskingTypeInput = BreakingMaskingType.Outer;
                        }
                        else return;
                    }
                }
                else
                    return;

            } while (ppr.Status == PromptStatus.Keyword);

        }
        #endregion Draw Breaking

        #region Draw ChainLeader

        /// <summary>
        /// _SIBCHAINLEADER
        /// This command creates leaders consists of MLeaders, wherein the landing of the second leader equal to the landing
        /// of the first. In this series of special leaders, as it is seems obvious, in general, only one line of text.
        /// </summary>
        [CommandMethod("SIB", "SIBCHAINLEADER", "SIBCHAINLEADER", CommandFlags.Redraw)]
        public static void CreateChainLeader()
        {
            // Each outer pass builds one chain leader. The command repeats until a cancel or a
            // final Enter.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Template text styles matching "*" are applied to the drawing before any leader text
            // is created.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");

            // The default ChainLeader style goes to InitLayer once, before the loop.
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(ChainLeader)));

            do
            {
                ObjectId newObjectId = ObjectId.Null;
                // The leader is built in memory and joins the database only after its points are
                // finished.
                MLeader mLeader = new MLeader();
                mLeader.SetDatabaseDefaults(db);
                mLeader.Annotative = AnnotativeStates.True;

                using (MText annoText = new MText())
                {
                    annoText.SetDatabaseDefaults(db);

                    mLeader.MText = annoText;
                }
                // Fixed sizes are set first; the style loading below may replace them.
                mLeader.TextHeight = 3.5; // default
                mLeader.ArrowSize = 3; // default
                mLeader.EnableDogleg = false;
                mLeader.EnableLanding = false;

                mLeader.SetPlane(new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir));

                ChainLeader chainLeader = new ChainLeader(mLeader);
                // Order matters: reset to defaults, then overlay the style, then store the
                // properties.
                chainLeader.SetToDefault();
                chainLeader.LoadDefaultsFromStyle();
                chainLeader.SaveXProp();

                chainLeader.MainText = Resources.DefaultLeaderText;

                // The overall scale is set only if the leader is still annotative after the style
                // has been loaded.
                if (mLeader.Annotative != AnnotativeStates.False)
                {
                    chainLeader.OverallScale = GetOverallScale(db);
                }

                // Saved again so the default text and the scale are stored as well.
                chainLeader.SaveXProp();

                ChainLeaderJig mLeaderJig = new ChainLeaderJig(mLeader);
                // Collects one snap reference for each committed point; they are associated with
                // the leader once it is in the database.
                List<PointRef> pointRefs = new List<PointRef>();
                PromptResult pr;

                do
                {

                    // While points are still being collected, Undo and Convert are offered. A
                    // rubber band from the last point shows only when exactly one point exists.
                    if (!mLeaderJig.PointsReady)
                    {
                        mLeaderJig.PromptOptions =
                            new JigPromptPointOptions(Resources.SpecifyLeaderPosition)
                                                 {
                                                     UserInputControls = UserInputControls.NoZeroResponseAccepted | UserInputControls.NullResponseAccepted,
                                                     Keywords = { "Undo", "Convert" },
                                                     UseBasePoint = mLeaderJig.GetPointsCount() == 1,
                                                     BasePoint = mLeaderJig.LastPoint
                                                 };
                    }
                    else
                    {
                        mLeaderJig.PromptOptions = new JigPromptPointOptions { UserInputControls = UserInputControls.NoZeroResponseAccepted | UserInputControls.NullResponseAccepted };
                    }
                    // Enter returns None, because NullResponseAccepted is set.
                    pr = ed.Drag(mLeaderJig);

                    // Enter before any point is placed ends the command entirely.
                    if (pr.Status == PromptStatus.None && mLeaderJig.GetPointsCount() == 0)
                    {
                        return;
                    }

                    switch (pr.Status)
                    {
                        case PromptStatus.Keyword:
                            switch (pr.StringResult)
                            {
                                case "ArrowType":
                                    break;
                                case "Undo":
                                    mLeaderJig.UndoLeader();
                                    break;
                                // Hands off to the conversion command and never returns to this
                                // loop.
                                case "Convert":
                                    ConvertChainLeader();
                                    return;
                            }
                            break;
                        case PromptStatus.None:

                            // Enter after at least one point finishes the point stage.
                            if (!mLeaderJig.PointsReady && mLeaderJig.GetPointsCount() > 0)
                            {
                                mLeaderJig.PointsReady = true;
                            }

                            break;
                        case PromptStatus.OK:

                            // Each accepted point stores the current snap reference and commits
                            // the leader line being dragged.
                            if (!mLeaderJig.PointsReady)
                            {
                                pointRefs.Add(SnapManager.PointRef);
                                mLeaderJig.CommitLastLeader();
                            }

                            break;
                    }

                    if (mLeaderJig.PointsReady)
                    {
                        // The same pass that sets PointsReady appends the leader, because pr is
                        // still None here.
                        if (pr.Status == PromptStatus.OK || pr.Status == PromptStatus.None)
                        {
                            using (Transaction t = db.TransactionManager.StartTransaction())
                            {
                                BlockTableRecord spaceRec =
                                    (BlockTableRecord) db.CurrentSpaceId.GetObject(OpenMode.ForWrite);
                                newObjectId = spaceRec.AppendEntity(mLeader);

                                t.AddNewlyCreatedDBObject(mLeader, true);

                                // Done after AddNewlyCreatedDBObject, so mLeader already has its
                                // ObjectId.
                                SnapManager.Associate(mLeader.ObjectId, pointRefs.ToArray());
                                
                                t.Commit();
                            }
                            // An append that gave no id leaves the inner loop without the text
                            // edit.
                            if (newObjectId.IsNull) break;
                            // Opens interactive editing of the saved leader's text.
                            LeaderEditTextInteractive(newObjectId);

                        }
                    }
                } while (pr.Status != PromptStatus.Cancel && !mLeaderJig.PointsReady);

                // Escape during placement, or Cancel in the style dialog, ends the command;
                // otherwise another leader starts.
                if (pr.Status == PromptStatus.Cancel || EditEntityStyle(doc, newObjectId, true) == PromptStatus.Cancel) // If pressed ESC and Cancel button
                    return;
            } while (true);
        }

        [CommandMethod("SIB", "SIBCLEADER-", "SIBCLEADER-", CommandFlags.UsePickSet)]
        public static void ConvertChainLeader()
        {
            // Runs the multileader conversion loop with Standard as its starting choice.
            ConvertSDDCLeader();
        }
        #endregion Draw ChainLeader

        #region Draw StandardMLeader

        /// <summary>
        /// Repeats selection until Escape or an unknown keyword. Each picked multileader loses this
        /// app's xdata and, unless Standard is chosen, is rebuilt as the chosen leader kind.
        /// </summary>
        [CommandMethod("SIB", "SIBCOMPLEX*", "SIBCOMPLEX*", CommandFlags.UsePickSet)]
        public static void ConvertSDDCLeader()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Null stands for Standard, which only strips the xdata and wraps nothing.
            Type templateLeaderType = null;
            string keywordStr = "Standard";

            do
            {
                // The last chosen keyword is shown in angle brackets as the current target.
                PromptEntityOptions peo = new PromptEntityOptions(
                    "\nSelect an MLeader-derived entity" + " for conversion to " + "[Standard mleader" + "/Chain/cRested" +
                    "/nOdal/noDal secant" + "/Positional/sTage]<" + keywordStr + ">: ",
                    "Standard Chain cRested nOdal noDalsecant Positional sTage") { AllowNone = false, AllowObjectOnLockedLayer = false };
                peo.SetRejectMessage(Resources.EntityIsNotAMultileader);
                // With exactMatch true only MLeader itself can be picked.
                peo.AddAllowedClass(typeof(MLeader), true);

                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.Keyword)
                {
                    // Lowercasing makes "noDalsecant" match "nodalsecant" and "cRested" match
                    // "crested".
                    switch (per.StringResult.ToLower())
                    {
                        case "standard":
                            templateLeaderType = null;
                            break;
                        case "chain":
                            templateLeaderType = typeof(ChainLeader);
                            break;
                        case "crested":
                            templateLeaderType = typeof(CrestedLeader);
                            break;
                        case "nodal":
                            templateLeaderType = typeof(NodalLeader);
                            break;
                        case "nodalsecant":
                            templateLeaderType = typeof(NodalSecantLeader);
                            break;
                        case "positional":
                            templateLeaderType = typeof(PositionalLeader);
                            break;
                        case "stage":
                            templateLeaderType = typeof(StageLeader);
                            break;
                        default:
                            return;
                    }
                    // The keyword is kept in its returned case for the next prompt's default.
                    keywordStr = per.StringResult;
                    continue;
                }

                // AllowNone is false, so any non-OK result here means Escape or an error, and the
                // command ends.
                if (per.Status != PromptStatus.OK) return;

                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    MLeader mLeader = per.ObjectId.GetObject(OpenMode.ForWrite) as MLeader;
                    if (mLeader != null)
                    {
                        var xData = mLeader.GetXDataForApplication(TelrarexApp.AppName);

                        // Existing xdata is reduced to the bare regapp entry, so the old leader
                        // kind is removed before any conversion, with a stage leader's scale data
                        // (else DBEvents.ObjectModified writes the stage leader back).
                        if (xData != null)
                        {
                            xData = new ResultBuffer {new TypedValue((int) DxfCode.ExtendedDataRegAppName, TelrarexApp.RegAppName(db))};
                            mLeader.XData = xData;
                            Telrarex.Common.AnnotationManager.Instance.LeadersAnnoData.Remove(mLeader.ObjectId);
                        }
                        // Types are built by reflection, so each target needs a constructor that
                        // takes a single Entity.
                        if(templateLeaderType != null && templateLeaderType != typeof(MLeader))
                    {
                        try
                        {
                            ConstructorInfo sfInfo = templateLeaderType.GetConstructor(new Type[] {typeof(Entity)});
                            // With no such constructor the leader keeps only its stripped xdata.
                            if (sfInfo != null)
                            {
                                // The new wrapper's settings are applied to the picked leader in
                                // the order reset, style defaults, save.
                                var swModel = (EntityWrapper)sfInfo.Invoke(new object[] {mLeader});
                                swModel.SetToDefault();
                                swModel.LoadDefaultsFromStyle();
                                swModel.SaveXProp();
                            }
                        }
                        catch (System.Exception e)
                        {
                            // Failures, such as a type that is not an EntityWrapper, are only
                            // traced. The commit below still keeps the stripped xdata.
                            Trace.WriteLine(e.ToString());
                        }
                    }
                    }

                    t.Commit();
                }

            } while (true);
        }

        #endregion Draw StandardMLeader
    }
}
