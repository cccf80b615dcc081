/*
 * These are interactive AutoCAD commands that create annotation objects: a polar grid plan block
 * built from a dialog, and positional leaders, positional marks and revision marks placed with
 * jigs. There are also commands for a styles palette, for wrapping and unwrapping proxies, and for
 * registering or unregistering the add-in in the registry. The creation commands share one path.
 * They apply template styles and the default style's layer, collect geometry from a dialog or a
 * jig, wrap the new entity in a Telrarex entity, store its properties with SaveXProp, append it to
 * the current space inside a transaction, and then call EditEntityStyle. The leader, mark and
 * revision mark commands loop until the user cancels. Static counters carry axis, mark and
 * revision names between iterations and between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Telrarex.Entities;
using Telrarex.Common;
using Telrarex.Styles;
using Telrarex.Proxies;
using Telrarex.UI;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        /// <summary>
        /// Start the command and create sample of grid plan.
        /// </summary>
        [CommandMethod("TELRAREX", "sibPolarGridPlan", "sibPolarGridPlan_id", CommandFlags.Modal)]
        public static void CreatePolarGridPlan()
        {
            // The active document supplies both the editor used for prompts and the database whose
            // UCS defines the plane the grid is built in.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Holds the id of the block reference appended inside the transaction; EditEntityStyle
            // uses it only after the transaction has committed.
            ObjectId idGrid = ObjectId.Null;
            // Called with the default PolarGridPlan style before any entity is created.
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(PolarGridPlan)));

            // obtain empirical scale
            double dOverallScale = GetOverallScale(db);

            // The plane is built from the UCS origin and axes; the insertion point's X and Y are
            // later read as 2D coordinates in this plane.
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

            // Get Insertion Point.
            string strInitialAxis = SeparateAxisJig.AxisNextValue;
            // The shared axis counter is captured before the form is built and written back right
            // after, so whatever constructing the form does to it is undone.
            PolarGridForm fm = new PolarGridForm() { SaveState = true };
            SeparateAxisJig.AxisNextValue = strInitialAxis;
            // The on-screen pick is switched on each time before the dialog opens; the user can
            // clear it in the dialog.
            fm.AxisData.InsertionPoint.SpecifyOnScreen = true;
            // Any dialog result other than OK ends the command with nothing created.
            if (DialogResult.OK != Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(fm))
                return;

            UI.GridViewModel.GridAxisData axisData = fm.AxisData;

            // Insertion point specified on screen
            if (axisData.InsertionPoint.SpecifyOnScreen)
            {
                // AllowNone is set, but pressing Enter returns a status other than OK, so the
                // check below also ends the command in that case.
                PromptPointOptions popts = new PromptPointOptions(Telrarex.Properties.Resources.EnterInsertionPoint) { AllowNone = true };
                PromptPointResult prpr = ed.GetPoint(popts);
                if (prpr.Status != PromptStatus.OK) return;
                // The picked point replaces the dialog value, so later code uses one source for
                // the insertion point in either case.
                axisData.InsertionPoint.Value = prpr.Value;
            }

            // These counts size the axis and dimension geometry in the block definition and also
            // bound the loops that append axis data, so both uses see the same number of axes.
            int iMajorAxes = axisData.MajorAxes.List.Count;
            int iOrthogonalAxes = axisData.OrthogonalAxes.List.Count;

            // Get styles of axes
            ObjectId idBasicMarkerStyle = SeparateAxisJig.GetDashDotStyle();

            // append to db

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Dimension and text styles matching "*" are pulled from the template before the
                // block's dimensions are created, so those dimensions can refer to them.
                DWGTemplateManager.Instance.UseTemplateStyles(db,
                    DWGStyleType.DimensionStyle, "*",
                    DWGStyleType.TextStyle, "*");

                // append block of polar grid plan

                BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // The name "*U" makes this an anonymous block definition, and AutoCAD gives it a
                // unique name, so each run of the command adds a separate definition.
                BlockTableRecord btrPolarGridPlan = new BlockTableRecord();
                btrPolarGridPlan.Name = "*U";
                // The block table must be open for write for Add to succeed.
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                bt.Add(btrPolarGridPlan);
                // Registering the new record with the transaction ties it to the commit; without
                // this call the record would not be handled by the transaction.
                tr.AddNewlyCreatedDBObject(btrPolarGridPlan, true);
                // This is the same default style used for the layer above; it supplies the
                // overhang (Cog) and DimensionOffset for every axis.
                Telrarex.Styles.PolarGridPlanStyle gpsDefault = (PolarGridPlanStyle)StyleManager.GetDefaultStyle(typeof(PolarGridPlan));

                // append axis lines

                GridPlan.GridPlanData.InitBlockWithAxes(tr, btrPolarGridPlan, iOrthogonalAxes, iMajorAxes,
                    new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));

                // append axis dims

                PolarGridPlan.PolarGridPlanData.InitBlockWithDimensions(tr, btrPolarGridPlan,
                    iOrthogonalAxes, iMajorAxes, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));

                // Point3d(plane, Point2d) maps plane-local X and Y into world coordinates, so the
                // Z of the insertion point is dropped and the grid sits in the UCS plane.
                BlockReference newBlkRef =
                    new BlockReference(new Point3d(plane, new Point2d(axisData.InsertionPoint.Value.X, axisData.InsertionPoint.Value.Y)), btrPolarGridPlan.ObjectId);
                // The normal is taken from the UCS plane so the block is oriented in that plane
                // and not in the world XY plane.
                newBlkRef.Normal = plane.Normal;
                newBlkRef.Position = new Point3d(plane, new Point2d(axisData.InsertionPoint.Value.X, axisData.InsertionPoint.Value.Y));

                // The axes are added to the wrapper's data before the block reference is appended
                // to the database.
                PolarGridPlan egp = new PolarGridPlan(newBlkRef);

                // Captured again so the counter can be restored just before commit, undoing any
                // advance caused by appending axes.
                strInitialAxis = SeparateAxisJig.AxisNextValue;

                // Create radial axis
                if (iOrthogonalAxes > 0)
                {
                    // Each orthogonal entry from the dialog becomes one radial axis, in list
                    // order.
                    for (int i = 0; i < iOrthogonalAxes; i++)
                    {
                        GridPlan.AxisProps axProps = new GridPlan.AxisProps();
                        axProps.Position = axisData.OrthogonalAxes.List[i].Offset;
                        axProps.Overhang = gpsDefault.Cog;
                        axProps.AdditionalFractureOffsetFirst = 0.0;
                        axProps.AdditionalFractureOffsetSecond = 0.0;

                        axProps.Prefix1 = axisData.OrthogonalAxes.List[i].Prefix;
                        axProps.Name1 = axisData.OrthogonalAxes.List[i].Name;
                        axProps.Suffix1 = axisData.OrthogonalAxes.List[i].Suffix;
                        axProps.DimIsModified = false;

                        // "width" value is calculated:
                        //      - for axis in the middle - half step to the next measure 
                        //      - for last axis - half step of the previous step
                        double dWidthX = (i == iOrthogonalAxes - 1) ? 0.5 * axisData.OrthogonalAxes.List[i].Step : 0.5 * axisData.OrthogonalAxes.List[i + 1].Step;
                        // Example: three axes at offsets 0, 3000 and 6000 with Step 3000 each. For
                        // i = 0 the marker is 0 + 0.5 × List[1].Step = 1500. For the last axis it
                        // is 6000 + 0.5 × List[2].Step = 7500. With a single axis, that axis is
                        // also the last one, so its own Step is used and i + 1 is never read.
                        axProps.DimXTextMarker = axisData.OrthogonalAxes.List[i].Offset + dWidthX;

                        // "height" value is calculated:
                        axProps.DimYTextMarker = -gpsDefault.DimensionOffset;
                        // The dimension text marker sits DimensionOffset below the axis line,
                        // because the style value is negated.
                        egp.Data.AppendAxis(GridPlan.AxisOrientation.Radial, axProps);
                    }
                }

                // Create polar axes
                if (iMajorAxes > 0)
                {
                    // Each major entry becomes one polar axis; unlike radial axes, no dimension
                    // text markers are set here.
                    for (int i = 0; i < iMajorAxes; i++)
                    {
                        GridPlan.AxisProps axProps = new GridPlan.AxisProps();
                        axProps.Position = axisData.MajorAxes.List[i].Offset;
                        // Both marker skews are reset to zero explicitly, so every new polar axis
                        // starts without skew.
                        axProps.FirstMarkerSkew = 0.0;
                        axProps.SecondMarkerSkew = 0.0;
                        axProps.Overhang = gpsDefault.Cog;
                        axProps.AdditionalFractureOffsetFirst = 0.0;
                        axProps.AdditionalFractureOffsetSecond = 0.0;

                        axProps.Prefix1 = axisData.MajorAxes.List[i].Prefix;
                        axProps.Name1 = axisData.MajorAxes.List[i].Name;
                        axProps.Suffix1 = axisData.MajorAxes.List[i].Suffix;
                        axProps.DimIsModified = false;

                        // Radial axes are appended before polar ones, which fixes their order in
                        // the entity's axis data.
                        egp.Data.AppendAxis(GridPlan.AxisOrientation.Polar, axProps);
                    }
                }

                //add the new object to block table record and the transaction
                idGrid = curSpace.AppendEntity(newBlkRef);
                // The reference is registered with the transaction right after AppendEntity so it
                // is committed together with its block definition.
                tr.AddNewlyCreatedDBObject(newBlkRef, true);

                // Style defaults are loaded first, then the overall scale and style are set, and
                // SaveXProp runs last so the stored properties include those assignments.
                egp.LoadDefaultsFromStyle();
                egp.OverallScale = dOverallScale;
                egp.SetSAStyle(gpsDefault);
                egp.SaveXProp();

                // Restores the axis counter captured above before committing.
                SeparateAxisJig.AxisNextValue = strInitialAxis;
                // Nothing reaches the drawing unless this commit runs; an exception before this
                // point leaves the block, its definition and the axes uncommitted.
                tr.Commit();
            }

            // Edit Style Here
            EditEntityStyle(doc, idGrid, false);
        }


        /// <summary>
        /// Lets the user edit a leader's text in place. The leader's content is cleared while the
        /// MText editor runs so the old text is not shown, and the edited MText is put back
        /// afterwards. Runs in its own transaction, so the leader must already be committed to the
        /// database.
        /// </summary>
        private static void LeaderEditTextInteractive(ObjectId idSL)
        {
            using (Transaction tr = idSL.Database.TransactionManager.StartTransaction())
            {
                // The leader is opened for write because its content type and MText are changed
                // here and in the finally block.
                MLeader mL = (MLeader)tr.GetObject(idSL, OpenMode.ForWrite);
                using (MText txt = mL.MText)
                {
                    try
                    {
                        // Switching to NoneContent hides the leader's text while the editor is
                        // open.
                        mL.ContentType = ContentType.NoneContent;
                        // Queues a graphics flush and redraws the leader so the hidden-text state
                        // is shown before the editor opens.
                        tr.TransactionManager.QueueForGraphicsFlush();

                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        mL.Draw();
                        Telrarex.Common.TextEditor.InvokeMTextEditor(txt);
                    }
                    finally
                    {
                        // The finally block restores the text content and assigns the edited MText
                        // back even if the editor throws, so the leader never stays without
                        // content.
                        mL.ContentType = ContentType.MTextContent;
                        mL.MText = txt;
                    }
                }
                // The restored content is saved only when this commit runs.
                tr.Commit();
            }
        }


        /// <summary>
        /// Each pass of the loop builds one positional leader from two jig drags: first the
        /// connection point, then the text location. The loop ends on cancel, on a failed second
        /// drag, or when style editing is cancelled.
        /// </summary>
        [CommandMethod("TELRAREX", "sibPositionalLeader", "sibPositionalLeader_id", CommandFlags.Modal)]
        public static void CreatePositionalLeader()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            Database db = doc.Database;
            // Template text styles are applied once before the loop, so every leader created in
            // this run can use them.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(PositionalLeader)));

            while (true)
            {
                // A fresh MLeader is built on each pass; it reaches the database only if both
                // drags succeed.
                MLeader mlNew = new MLeader();
                PositionalLeader leader = new PositionalLeader(mlNew);

                mlNew.SetDatabaseDefaults(db);
                // Because Annotative is set to True here, the condition below holds and the leader
                // always gets the drawing's overall scale.
                mlNew.Annotative = AnnotativeStates.True;

                using (MText txt = new MText())
                {
                    // The MText takes the database defaults before it is assigned as the leader's
                    // text; the local object is disposed when the using block ends.
                    txt.SetDatabaseDefaults(db);
                    mlNew.MText = txt;
                }

                // Horizontal attachment with dogleg and landing turned off.
                mlNew.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                mlNew.EnableDogleg = false;
                mlNew.EnableLanding = false;

                // set the attachment attributes
                mlNew.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
                // Top-of-top attachment is set for left and right leaders alike, so the text
                // attaches the same way whichever side the leader points to.
                mlNew.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);

                // Setup
                mlNew.SetPlane(new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));

                if (mlNew.Annotative != AnnotativeStates.False)
                    leader.OverallScale = GetOverallScale(db);

                // Style defaults are loaded and saved before the default main text is assigned.
                leader.LoadDefaultsFromStyle();
                leader.SaveXProp();
                leader.MainText = Telrarex.Properties.Resources.DefaultLeaderText;

                PositionalLeaderJig plJig = new PositionalLeaderJig(mlNew);
                // Offers a "Convert" keyword in addition to picking the connection point.
                plJig.PromptOptions = new JigPromptPointOptions(Telrarex.Properties.Resources.PickConnectionPoint) { Keywords = { "Convert" } };
                plJig.PromptOptions.UserInputControls = UserInputControls.UseBasePointElevation;

                PromptResult pr = ed.Drag(plJig);
                // The snap reference is read right after the first drag so it matches the
                // connection point, and it is associated with the leader once the leader is in the
                // database.
                PointRef pRef = SnapManager.PointRef;

                // Any status other than a point or a keyword ends the command.
                if (pr.Status != PromptStatus.OK && pr.Status != PromptStatus.Keyword)
                    break;

                switch (pr.Status)
                {
                    case PromptStatus.OK:
                        // Fixes the leader line at the picked connection point before the text
                        // location prompt.
                        plJig.CommitLastLeader();
                        break;

                    case PromptStatus.Keyword:
                        // "Convert" runs the conversion and starts a new pass; the leader built on
                        // this pass is discarded without being appended.
                        if (pr.StringResult == "Convert")
                        {
                            ConvertPositionalLeader();
                            continue;
                        }
                        break;
                }

                plJig.PromptOptions = new JigPromptPointOptions(Telrarex.Properties.Resources.SpecifyTextLocation);
                plJig.PromptOptions.UserInputControls = UserInputControls.UseBasePointElevation;
                plJig.PromptOptions.UseBasePoint = true;
                // The second prompt uses the last leader point as its base point, so the user sees
                // a rubber-band line from the connection point.
                plJig.PromptOptions.BasePoint = plJig.LastPoint;

                pr = ed.Drag(plJig);

                ObjectId idNewPositionalLeaderLabel = ObjectId.Null;
                // Only a successful second drag appends the leader; any other result falls through
                // to the final break and ends the command.
                if (pr.Status == PromptStatus.OK)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // CurrentSpaceId.GetObject uses the top transaction, which is the one just
                        // started.
                        BlockTableRecord curSpace = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite);

                        idNewPositionalLeaderLabel = curSpace.AppendEntity(mlNew);
                        tr.AddNewlyCreatedDBObject(mlNew, true);

                        // Association needs a database-resident ObjectId, so it comes after
                        // AddNewlyCreatedDBObject.
                        SnapManager.Associate(mlNew.ObjectId, pRef);
                        tr.Commit();

                        db.TransactionManager.QueueForGraphicsFlush();
                    }

                    // Text editing runs in a separate transaction after this one has committed,
                    // which LeaderEditTextInteractive requires.
                    if (!idNewPositionalLeaderLabel.IsNull)
                        LeaderEditTextInteractive(idNewPositionalLeaderLabel);
                #region EditCurrentStyle
                    // Cancelling the style editor ends the command; any other result continues
                    // with a new leader.
                    if (EditEntityStyle(doc, idNewPositionalLeaderLabel, true) == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                        break;
                #endregion
                    continue;
                }

                break;
            }
        }


        /// <summary>
        /// Public entry point used by the leader command's "Convert" keyword; it delegates to
        /// ConvertSDDCLeader.
        /// </summary>
        public static void ConvertPositionalLeader()
        {
            ConvertSDDCLeader();
        }


        /// <summary>
        /// Start the command and create sample of flat positional mark.
        /// </summary>
        [CommandMethod("TELRAREX", "sibPositionalMark", "sibPositionalMark_id", CommandFlags.Modal)]
        public static void CreatePositionalMark()
        {
            // Creates positional marks in a loop, one per jig drag, numbering them from a shared
            // static counter until the user cancels.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            
            // The UCS plane is computed once and reused by every jig created in the loop.
            Plane planeCs = new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);
            DWGTemplateManager.Instance.UseTemplateStyles(doc.Database, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(PositionalMark)));

            // Next dialog in the same running command
            while (true)
            {
                ObjectId idNewPositionalMark = ObjectId.Null;
                // The jig shows the current counter value, which is the number the new mark will
                // receive.
                string strTextToShow = Telrarex.Entities.PositionalMark.PositionalMarkName.ToString();
                PositionalMarkJig PMJig = new PositionalMarkJig(doc.Database, strTextToShow, planeCs);

                // select an insertion point
                PromptResult resDrag = ed.Drag(PMJig);
                // Cancelling the drag ends the loop before anything is appended, so the counter is
                // not advanced.
                if (resDrag.Status != PromptStatus.OK)
                    break;

                Entity entNew = PMJig.GetEntity();

                //Add a new object and set properties     
                Telrarex.Entities.PositionalMark pmNew = new Telrarex.Entities.PositionalMark(entNew);

                // Properties are saved on the wrapper before the entity is appended to the
                // database.
                pmNew.SaveXProp();

                // append entity

                Database db = doc.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

                using (Transaction tr = tm.StartTransaction())
                {
                    // The current space is opened for write through the transaction manager; the
                    // false argument means an erased record is not opened.
                    BlockTableRecord curSpace = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);

                    idNewPositionalMark = curSpace.AppendEntity(entNew);
                    tm.AddNewlyCreatedDBObject(entNew, true);

                    // The counter advances only inside the transaction that appends the mark, so
                    // only placed marks consume a number.
                    Telrarex.Entities.PositionalMark.PositionalMarkName++;

                    tr.Commit();

                    db.TransactionManager.QueueForGraphicsFlush();
                }

                #region EditCurrentStyle
                // Cancelling style editing ends the command; any other result starts a new mark.
                if (EditEntityStyle(doc, idNewPositionalMark, true) == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                    break;
                #endregion
            }
        }


        static void SelectionAdded(object sender, SelectionAddedEventArgs e)
        {

        }

        static void SelectionRemoved(object sender, SelectionRemovedEventArgs e)
        {

        }

        static void CommandCanceled(object sender, CommandEventArgs e)
        {
        }

        static void ImpliedSelectionChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Any palette state other than Hide counts as visible for StyleSelector.
        /// </summary>
        private static void PaletteSetStateChanged(object sender, PaletteSetStateEventArgs e)
        {
            StyleSelector.IsStylesPaletteVisible = e.NewState != StateEventIndex.Hide;
        }


        /// <summary>
        /// Start the command and create palette with properties of objects..
        /// </summary>
        [CommandMethod("TELRAREX", "sibProperties", "sibProperties_id", CommandFlags.Modal)]
        public static void PropertyGrid()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;

                // The palette set is built when it is first needed or after it has been disposed;
                // otherwise the existing one is shown again. Editor and document events are
                // subscribed only at that time, on the document that is active then.
                if (_PS == null || _PS.IsDisposed)
                {
                    ed.SelectionAdded += new SelectionAddedEventHandler(SelectionAdded);
                    ed.SelectionRemoved += new SelectionRemovedEventHandler(SelectionRemoved);
                    doc.CommandCancelled += new CommandEventHandler(CommandCanceled);
                    doc.ImpliedSelectionChanged += new EventHandler(ImpliedSelectionChanged);

                    _PS = new PaletteSet(Telrarex.Properties.Resources.StylesPalette);
                    EntityStyleCtrl es = new EntityStyleCtrl();
                    // The style control places itself into the palette set before the state
                    // handler is attached.
                    es.PlaceTo(_PS);
                    _PS.StateChanged += PaletteSetStateChanged;
                }

                // Makes the palette visible whether it was just created or already existed.
                _PS.Visible = true;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Start the command and start wrapping all proxies in database.
        /// </summary>
        public static void WrapAllProxies()
        {
            // Get the current document
            Document doc =
              Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // This library is optional, and its presence is checked for runtime.
            if (!ProxyEngine.IsAvailable)
            {
                // Without the optional proxy engine the command only reports this and returns.
                doc.Editor.WriteMessage("\nSPDSExt proxy wrapping is not available.\n");
                return;
            }
            // WrapAll returns a success flag that is reported to the user as OK or Failed.
            bool proxyResult = ProxyEngine.WrapAll(doc.Database);
            doc.Editor.WriteMessage(proxyResult ? "\nOK\n" : "\nFailed.\n");
        }

        /// <summary>
        /// Start the command and start unwrapping all proxies in database.
        /// </summary>
        public static void UnWrapAllProxies()
        {
            // Get the current document
            Document doc =
              Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // This library is optional, and its presence is checked for runtime.
            if (!ProxyEngine.IsAvailable)
            {
                doc.Editor.WriteMessage("\nSPDSExt proxy wrapping is not available.\n");
                return;
            }
            // UnwrapAll returns a success flag that is reported to the user as OK or Failed.
            bool proxyResult = ProxyEngine.UnwrapAll(doc.Database);
            doc.Editor.WriteMessage(proxyResult ? "\nOK\n" : "\nFailed.\n");
        }

        /// <summary>
        /// Registers extension in Windows registry.
        /// </summary>
        [CommandMethod("SpdsExtSysRegister")]
        public static void Register()
        {
            try
            {
                // The registry root key comes from the running host application, so the entries go
                // under that product's key.
                string productKeyName = UpgradeHelper.getRegistryProductRootKey(HostApplicationServices.Current);
                string assembly = System.Reflection.Assembly.GetExecutingAssembly().Location;

                // CreateSubKey opens the key if it exists or creates it; any exception, including
                // missing write access to LocalMachine, goes to the catch block and prints the
                // error message.
                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(productKeyName);
                Microsoft.Win32.RegistryKey addinKey = registry.CreateSubKey("Applications");
                Microsoft.Win32.RegistryKey appKey = addinKey.CreateSubKey(AppName);

                appKey.SetValue("DESCRIPTION", "Autodesk SPDS Extension");
                appKey.SetValue("LOADCTRLS", 2);
                // LOADER records the full path of this assembly.
                appKey.SetValue("LOADER", assembly);
                appKey.SetValue("MANAGED", 1);

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(
                    Telrarex.Properties.Resources.SuccessfullyRegistered.
                    Replace("%APPNAME%", Telrarex.Properties.Resources.ApplicationLegacyName));
            }
            catch
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(
                    Telrarex.Properties.Resources.ErrorDuringRegistration.
                    Replace("%APPNAME%", Telrarex.Properties.Resources.ApplicationLegacyName));
            }

            // The CUI is loaded whether or not registration succeeded.
            TelrarexApp.LoadCUI();
        }

        /// <summary>
        /// Unregisters extension in Windows registry.
        /// </summary>
        [CommandMethod("SpdsExtSysUnregister")]
        public static void Unregister()
        {
            try
            {
                string productKeyName = UpgradeHelper.getRegistryProductRootKey(HostApplicationServices.Current);
                string assembly = System.Reflection.Assembly.GetExecutingAssembly().Location;

                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(productKeyName);
                Microsoft.Win32.RegistryKey addinKey = registry.CreateSubKey("Applications");
                // DeleteSubKey throws ArgumentException when the application key does not exist,
                // which the first catch reports as not registered.
                addinKey.DeleteSubKey(AppName);

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(
                    Telrarex.Properties.Resources.SuccessfullyUnregistered.
                    Replace("%APPNAME%", Telrarex.Properties.Resources.ApplicationLegacyName));
            }
            catch (System.ArgumentException)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(
                    Telrarex.Properties.Resources.ApplicationIsNotRegistered.
                    Replace("%APPNAME%", Telrarex.Properties.Resources.ApplicationLegacyName));
            }
            catch
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(
                    Telrarex.Properties.Resources.ErrorDuringUnregistration.
                    Replace("%APPNAME%", Telrarex.Properties.Resources.ApplicationLegacyName));
            }

            // The CUI is unloaded whatever the outcome of the registry step.
            TelrarexApp.UnloadCUI();
        }


        /// <summary>
        /// Start the command and create sample of revision mark..
        /// </summary>
        [CommandMethod("TELRAREX", "sibRevisionMark", "sibRevisionMark_id", CommandFlags.Modal)]
        public static void CreateRevisionMark()
        {
            // Creates revision marks in a loop. Each mark takes two drags of the same jig, and a
            // cancel at either drag ends the command.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            Database db = doc.Database;

            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(RevisionMark)));

            Plane plane = new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);

            while (true)
            {
                ObjectId idNewRevisionMark = ObjectId.Null;

                // The jig shows the current revision mark name, which is what the new mark will
                // display.
                RevisionMarkJig rmJig = new RevisionMarkJig(db, RevisionMark.RevisionMarkName, plane);

                // Select first point. 
                PromptResult pr = ed.Drag(rmJig);
                // The snap reference is taken after the first point so it belongs to that point;
                // it is associated with the mark once the mark is appended.
                PointRef pRef = SnapManager.PointRef;
                if (pr.Status != PromptStatus.OK)
                    break;

                // Select second point
                rmJig.Step = 1;
                // The jig's Step was switched to 1 just before this drag, so it now collects the
                // second point.
                pr = ed.Drag(rmJig);

                if (pr.Status != PromptStatus.OK)
                    break;

                // The jig returns a Telrarex wrapper; its underlying MLeader is the object
                // actually appended to the database.
                RevisionMark newRevisionMark = rmJig.GetEntity();
                MLeader newRevisionMarkBase = newRevisionMark.BaseEntity;

                // Properties are stored before the entity is appended, as in the positional mark
                // command.
                newRevisionMark.SaveXProp();

                // append entity

                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    BlockTableRecord curSpace = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);

                    idNewRevisionMark = curSpace.AppendEntity(newRevisionMarkBase);
                    tm.AddNewlyCreatedDBObject(newRevisionMarkBase, true);

                    // The revision name advances only when a mark is actually appended.
                    Telrarex.Entities.RevisionMark.IncrementRevisionMarkName();

                    // Association runs after the leader has a database ObjectId and before commit.
                    SnapManager.Associate(newRevisionMarkBase.ObjectId, pRef);
                    tr.Commit();

                    db.TransactionManager.QueueForGraphicsFlush();
                }
                #region EditCurrentStyle
                // Cancelling style editing ends the command; otherwise a new revision mark starts.
                if (EditEntityStyle(doc, idNewRevisionMark, true) == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                    break;
                #endregion
            }
        }
    }
}
