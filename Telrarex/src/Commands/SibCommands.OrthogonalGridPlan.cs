/*
 * Provides AutoCAD commands that create and edit grid plans stored as anonymous block references,
 * with their axis data kept on wrapper objects. CreateOrthogonalGridPlan takes its axis lists from
 * a modal dialog and an optional picked point, builds and inserts the block, and fills the
 * wrapper's data. It then stores that data and opens the style editor once the transaction has
 * committed. BlockEdit and EditPGPDialog route the selected block reference to the matching grid
 * dialog, and BlockEdit falls back to the built-in properties or block editor when no wrapper is
 * found. EditPGPOrientationMarkerSelection edits one end of one polar-plan axis through
 * command-line prompts. SeparateAxisJig.AxisNextValue is shared state; the creation command saves
 * it and writes it back around steps that can change it.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

using Telrarex.UI;
using Telrarex.UI.GridViewModel;
using Telrarex.Entities;
using static Telrarex.Entities.GridPlan;
using Telrarex.Properties;
using Telrarex.Styles;
using System.Windows.Forms;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Telrarex.Commands
{	
	public partial class SibCommands
	{
		[CommandMethod("TELRAREX", "sibOrthogonalGridPlan", "sibOrthogonalGridPlan_id", CommandFlags.Modal)]
		public static void CreateOrthogonalGridPlan()
		{
			var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			var ed = doc.Editor;
			var db = doc.Database;
			
			
			var id = ObjectId.Null;

		    //add entity content before showing ui.
		    EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(OrthogonalGridPlan)));

		    // Scale is read from the database before any dialog opens, and is applied to the plan
		    // only after the entity is in the database.
		    var overallscale = GetOverallScale(db);
            // Plane of the current UCS; the 2D insertion point is mapped through it into world
            // coordinates further down.
            var plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);
            // AxisNextValue is captured before the form is constructed and written back right
            // after, so whatever the construction does to it does not persist.
            var name = SibCommands.SeparateAxisJig.AxisNextValue;
            var formGrid = new OrthoGridForm { SaveState = true };
            SibCommands.SeparateAxisJig.AxisNextValue = name;
            // Defaults the dialog to picking the point on screen; if the user leaves it on, a
            // point prompt follows the dialog.
            formGrid.AxisData.InsertionPoint.SpecifyOnScreen = true;
		    if (DialogResult.OK != Application.ShowModalDialog(formGrid)) return;

            var axisData = formGrid.AxisData;

            //enter manually center
		    if (axisData.InsertionPoint.SpecifyOnScreen)
		    {
		        // With AllowNone, pressing Enter returns PromptStatus.None rather than OK, so the
		        // command stops without creating anything.
		        var optPoint = new PromptPointOptions(Properties.Resources.EnterInsertionPoint)
		        {
		            AllowNone = true
		        };
		        var inputPoint = ed.GetPoint(optPoint);
		        if (inputPoint.Status != PromptStatus.OK) return;
		        // GetPoint returns UCS coordinates, which is why only X and Y are later placed on
		        // the UCS plane.
		        axisData.InsertionPoint.Value = inputPoint.Value;
		    }

            //sore data to variables
		    var countOrthogonal = axisData.MajorAxes.List.Count;
		    // The names do not follow the lists: the OrthogonalAxes count drives the vertical axes
		    // and the MajorAxes count drives the horizontal ones below.
		    var countPolar = axisData.OrthogonalAxes.List.Count;
		    var dSelected = SibCommands.SeparateAxisJig.GetDashDotStyle();

		    using (var t = doc.TransactionManager.StartTransaction())
		    {
                //create anonymous block definition
		        DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.DimensionStyle, "*", DWGStyleType.TextStyle, "*");
		        var currentSpace = db.CurrentSpaceId;
		        var btr = (BlockTableRecord)t.GetObject(currentSpace, OpenMode.ForWrite);
		        var bs = new BlockTableRecord();
		        // Naming the record "*U" makes AutoCAD assign a unique anonymous block name when
		        // it is added to the block table.
		        bs.Name = "*U";
		        var bt = (BlockTable)t.GetObject(db.BlockTableId, OpenMode.ForWrite);
		        // The record must be in the block table before AddNewlyCreatedDBObject registers
		        // it with the transaction.
		        bt.Add(bs);
		        t.AddNewlyCreatedDBObject(bs, true);

                //fill block with axis and dimensions
		        var defaultStyle = (OrthogonalGridPlanStyle)StyleManager.GetDefaultStyle(typeof(OrthogonalGridPlan));
		        // Axes and dimensions are built in block-local coordinates on the XY plane at the
		        // origin; the block reference carries the real placement and normal.
		        GridPlanData.InitBlockWithAxes(t, bs, countOrthogonal, countPolar, new Plane(
		            new Point3d(0, 0, 0), Vector3d.ZAxis));
		        OrthogonalGridPlan.OrthogonalGridPlanData.InitBlockWithDimensions(t, bs, countOrthogonal, countPolar, new Plane(
		            new Point3d(0, 0, 0), Vector3d.ZAxis));

		        // insert block into currentspace
		        var blockReference = new BlockReference(new Point3d(plane, new Point2d(axisData.InsertionPoint.Value.X, axisData.InsertionPoint.Value.Y)), bs.ObjectId)
		        {
		            // The normal comes from the UCS plane, and Position repeats the constructor
		            // point after Normal is assigned.
		            Normal = plane.Normal,
		            Position = new Point3d(plane, new Point2d(axisData.InsertionPoint.Value.X, axisData.InsertionPoint.Value.Y))
		        };

		        //refresh objects with data
                var gp = new OrthogonalGridPlan(blockReference);

		        // Captured again so that the value can be restored just before commit, after the
		        // axis and style calls have run.
		        name = SibCommands.SeparateAxisJig.AxisNextValue;

		        if (countPolar > 0)
		        {
		            for (int i = 0; i < countPolar; i++)
		            {
		                var ap = new AxisProps();
		                ap.Position = axisData.OrthogonalAxes.List[i].Offset;
		                ap.Overhang = defaultStyle.Cog;
		                ap.AdditionalFractureOffsetFirst = 0;
		                ap.AdditionalFractureOffsetSecond = 0;
		                ap.Prefix1 = axisData.OrthogonalAxes.List[i].Prefix;
		                ap.Name1 = axisData.OrthogonalAxes.List[i].Name;
		                ap.Suffix1 = axisData.OrthogonalAxes.List[i].Suffix;
		                ap.DimIsModified = false;
		                // Each axis uses the next axis's step, and the last axis uses its own, so
		                // i + 1 never runs past the list.
		                double dimHelpStep = i == countPolar - 1 ? axisData.OrthogonalAxes.List[i].Step : axisData.OrthogonalAxes.List[i + 1].Step;
		                if (i == 0)
		                {
		                    // The first axis places its text at half of (count - 1) steps, one
		                    // DimensionStep farther out than the rest. With 3 axes and a step of
		                    // 6000, X = 2 * 6000 / 2 = 6000, and Y = -(offset + step).
		                    ap.DimXTextMarker = (countPolar - 1) * dimHelpStep / 2.0;
		                    ap.DimYTextMarker = -defaultStyle.DimensionOffset - defaultStyle.DimensionStep;
		                }
		                else
		                {
		                    // Other axes centre the text on the preceding bay. With a step of
		                    // 6000, i = 1 gives 1 * 6000 - 3000 = 3000 and i = 2 gives 9000. Only
		                    // one step value enters each result.
		                    ap.DimXTextMarker = i * dimHelpStep - dimHelpStep / 2.0;
		                    ap.DimYTextMarker = -defaultStyle.DimensionOffset;
		                }

		                // OrthogonalAxes entries become vertical axes, and their dimension text is
		                // laid out along X below the grid.
		                gp.Data.AppendAxis(AxisOrientation.Vertical, ap);
		            }
		        }

		        if (countOrthogonal > 0)
		        {
		            for (int i = 0; i < countOrthogonal; i++)
		            {
		                var ap = new AxisProps();
		                ap.Position = axisData.MajorAxes.List[i].Offset;
		                ap.Overhang = defaultStyle.Cog;
		                ap.AdditionalFractureOffsetFirst = 0;
		                ap.AdditionalFractureOffsetSecond = 0;
		                ap.Prefix1 = axisData.MajorAxes.List[i].Prefix;
		                ap.Name1 = axisData.MajorAxes.List[i].Name;
		                ap.Suffix1 = axisData.MajorAxes.List[i].Suffix;
		                ap.DimIsModified = false;
		                double dimHelpStep = i == countOrthogonal - 1 ? axisData.MajorAxes.List[i].Step : axisData.MajorAxes.List[i + 1].Step;
		                if (i == 0)
		                {
		                    // Mirrors the vertical case with X and Y swapped: the dimension text
		                    // sits to the left of the grid and is spread along Y.
		                    ap.DimXTextMarker = -defaultStyle.DimensionOffset - defaultStyle.DimensionStep;
		                    ap.DimYTextMarker = (countOrthogonal - 1) * dimHelpStep / 2.0;
		                }
		                else
		                {
		                    ap.DimXTextMarker = -defaultStyle.DimensionOffset;
		                    ap.DimYTextMarker = i * dimHelpStep - dimHelpStep / 2.0;
		                }

		                gp.Data.AppendAxis(AxisOrientation.Horizontal, ap);
		            }
                }
		        gp.Data.FirstPositionStart = 0;
                // Both axis extents start at 0 and end at 20 minimum steps, e.g. a MinAxesStep of
                // 1000 gives 20000. UpdateStartEndPositions is called only after all four values
                // are set.
                gp.Data.FirstPositionEnd = defaultStyle.MinAxesStep * 20;
                gp.Data.SecondPositionStart = 0;
                gp.Data.SecondPositionEnd = defaultStyle.MinAxesStep * 20;
                gp.Data.UpdateStartEndPositions();
                
                //add entity to database
                id = btr.AppendEntity(blockReference);
		        t.AddNewlyCreatedDBObject(blockReference, true);

                //load default data from style(table)
		        gp.LoadDefaultsFromStyle();
		        gp.OverallScale = overallscale;
		        gp.SetSAStyle(defaultStyle);
                
                gp.SaveXProp();
		        // Restores the value captured after the block was built, so nothing the creation
		        // steps did to it persists.
		        SibCommands.SeparateAxisJig.AxisNextValue = name;
		        t.Commit();
		    }

		    // Called after the transaction has committed, so the new entity already exists in the
		    // drawing when the style editor opens.
		    EditEntityStyle(doc, id, false);
		}

		[CommandMethod("TELRAREX","sibBEDIT", "sibBEDIT_id", CommandFlags.Modal)]
		public static void BlockEdit()
		{
			// Any exception in this command is caught by the empty handler at the end, so the
			// command ends without a message.
			try
			{
				Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
				Database acCurDB = Application.DocumentManager.MdiActiveDocument.Database;
				// Works on the previous selection set rather than prompting for a new one.
				PromptSelectionResult selectionRes = ed.SelectPrevious();
                bool isTelrarexSelected = false;

                if (selectionRes.Status != PromptStatus.Error)
				{
                    // The open-close transaction reads the objects without a document transaction;
                    // it is committed even when a dialog was cancelled.
                    using (var tran = new OpenCloseTransaction())
                    {						
                        foreach (ObjectId id in selectionRes.Value.GetObjectIds())
                        {
                            // The last argument opens objects on locked layers as well, while the
                            // third skips erased ones.
                            DBObject entity = tran.GetObject(id, OpenMode.ForRead, false, true);
                            if (entity is BlockReference)
                            {
                                var wrp = EntityWrapper.GetWrapper((Entity)entity);
                                if (wrp != null)
                                {
                                    // The first block reference with a wrapper ends the loop in
                                    // every branch, so at most one dialog opens per call.
                                    isTelrarexSelected = true;
                                    GridAxisData data;
                                    if (wrp is OrthogonalGridPlan)
                                    {
                                        data = new GridAxisData(id);
                                        if (DialogResult.OK != OrthoGridForm.ShowModal(data))
                                            break;
                                        // CommitChanges runs only when the dialog returns OK; a
                                        // cancel leaves the data unchanged.
                                        data.CommitChanges();
                                        break;
                                    }
                                    else if (wrp is PolarGridPlan)
                                    {
                                        data = new GridAxisData(id);
                                        if (DialogResult.OK != PolarGridForm.ShowModal(data))
                                            break;
                                        data.CommitChanges();
                                        break;
                                    }
                                    // A wrapper that is neither grid type still counts as a
                                    // Telrarex selection, so the built-in commands below are
                                    // skipped.
                                    break;
                                }
                            }
                        }
                        tran.Commit();
                    }
                }

                if (!isTelrarexSelected)
                { 
				    // For ordinary blocks, the previous selection becomes the pickfirst set so
				    // that the queued command acts on it.
				    ed.SetImpliedSelection(selectionRes.Value);
				    // The system variable arrives boxed as a short, hence the Int16 cast; when it
				    // is 1, the properties palette is sent instead of the block editor.
				    if ((Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BLOCKEDITLOCK") == 1)
					    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_properties ", false, false, true);
				    else
					    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_bedit ", false, false, true);
                }
			}
            catch (System.Exception) { }
        }
        
        public static void EditPGPDialog()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Uses only the pickfirst set, so nothing happens unless objects were selected before
            // the call.
            PromptSelectionResult selectionRes = ed.SelectImplied();
            if (selectionRes.Status != PromptStatus.OK)
                return;
            
            using (Transaction tran = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in selectionRes.Value.GetObjectIds())
                {
                    try
                    {
                        // Each object is opened for write, including those on locked layers. A
                        // non-entity fails the cast and is skipped by the per-object catch.
                        DBObject entity = tran.GetObject(id, OpenMode.ForWrite, false, true);
                        var wrp = EntityWrapper.GetWrapper((Entity)entity);
                        if (wrp != null && wrp is PolarGridPlan)
                        {
                            var data = new GridAxisData(id);
                            if (DialogResult.OK == PolarGridForm.ShowModal(data))
                                data.CommitChanges();
                            // Stops after the first polar grid plan, whether or not the dialog was
                            // accepted.
                            break;
                        }
                    }
                    catch (System.Exception) { }
                }
                tran.Commit();
            }
        }

        [CommandMethod("TELRAREX", "sibPGPOrientationMarkerEdit", "sibPGPOrientationMarkerEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void EditPGPOrientationMarkerSelection()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Prompts come in a fixed order: orientation, then the Start or End tip, then the axis
            // number, and only then is the pickfirst set read. Cancelling any of the first three
            // throws outside the try, so this method does not catch it.
            var kwOrientTypeOptions = new PromptKeywordOptions(Properties.Resources.PGPEnterOrientaion, "Radialaxisedit Polaraxisedit");
            var kwOrientTypeRes = ed.GetKeywords(kwOrientTypeOptions);
            if (kwOrientTypeRes.Status != PromptStatus.OK)
                throw new EditCommandBreakException();

            AxisOrientation? orientation = null;
            // Only the first letter is checked, so any result other than an R keyword selects
            // Polar.
            if (kwOrientTypeRes.StringResult.StartsWith("R"))
                orientation = AxisOrientation.Radial;
            else orientation = AxisOrientation.Polar;

            var kwStartOrEndOptions = new PromptKeywordOptions(Properties.Resources.PGPEnterTip, "Start End");
            var kwStartOrEndRes = ed.GetKeywords(kwStartOrEndOptions);
            if (kwStartOrEndRes.Status != PromptStatus.OK)
                throw new EditCommandBreakException();

            int axisNumber = 0;
            var optIntNumber = new PromptIntegerOptions(Properties.Resources.OGPAxisNumber);
            var resIntNumber = ed.GetInteger(optIntNumber);
            if (resIntNumber.Status != PromptStatus.OK)
                throw new EditCommandBreakException();
            axisNumber = resIntNumber.Value;

            PromptSelectionResult selectionRes = ed.SelectImplied();
            if (selectionRes.Status != PromptStatus.OK)
                return;
            try
            {
                // The first id is taken before the count check, but the command leaves when more
                // than one object is selected.
                var id = selectionRes.Value[0].ObjectId;

                if (selectionRes.Value.Count > 1)
                {
                    ed.WriteMessage(Properties.Resources.OGPSelectOneEntity);
                    throw new EditCommandBreakException();
                }
                using (Transaction tran = db.TransactionManager.StartOpenCloseTransaction())
                {
                    var br = tran.GetObject(id, OpenMode.ForRead) as BlockReference;
                    // Validates the selection and the index before any edit. The object must be a
                    // block reference, and the number must lie in 0 to count - 1, e.g. 0 to 3 for
                    // four axes of that orientation.
                    if ((br == null) || (axisNumber < 0) || (axisNumber >= new PolarGridPlan(br).Data.GetAxisCount(orientation.Value)))
                        throw new EditCommandBreakException();
                }

                // Each option code picks one region below, and only that region runs.
                var kwCommandOptions = new PromptKeywordOptions(Properties.Resources.SAOrientMarkerOptions, "01 02 03 04 05");
                var kwCommandRes = ed.GetKeywords(kwCommandOptions);
                if (kwCommandRes.Status != PromptStatus.OK)
                {
                    // Regenerates the display before leaving on cancel, the same as after a
                    // completed edit.
                    ed.Regen();
                    throw new EditCommandBreakException();
                }

                #region Set OrientationMarkerNameFirst

                if (kwCommandRes.StringResult == "01")
                {
                    var kwOrientMarkerNameOptions = ed.GetString(Properties.Resources.OGPInputAxisName);
                    // A name is written only if it was entered and IsStringAcceptable accepts it;
                    // otherwise nothing changes and the command goes on to regenerate.
                    if (kwOrientMarkerNameOptions.Status == PromptStatus.OK && SibCommands.SeparateAxisJig.IsStringAcceptable(kwOrientMarkerNameOptions.StringResult))
                    {
                        using (Transaction tran = db.TransactionManager.StartTransaction())
                        {
                            var br = (BlockReference)tran.GetObject(id, OpenMode.ForWrite);
                            PolarGridPlan sep = new PolarGridPlan(br);

                            // Every edit branch uses the same order: read the axis props, change
                            // one end, write them back with SetAxis, map to the block at the
                            // plan's overall scale, then SaveXProp.
                            AxisProps apAxisData = sep.Data.GetAxis(orientation.Value, axisNumber);

                            // Start edits the first end and End edits the second.
                            if (kwStartOrEndRes.StringResult.StartsWith("S"))
                                apAxisData.OrientationMarkerNameFirst = kwOrientMarkerNameOptions.StringResult;
                            else
                                apAxisData.OrientationMarkerNameSecond = kwOrientMarkerNameOptions.StringResult;

                            sep.Data.SetAxis(orientation.Value, axisNumber, apAxisData);
                            sep.Data.MapToBlock(br, sep.OverallScale);
                            sep.SaveXProp();

                            tran.Commit();
                        }
                    }
                }
                #endregion

                #region Set OrientationMarkerSuffixFirst
                if (kwCommandRes.StringResult == "02")
                {
                    var kwOrientMarkerSuffixOptions = ed.GetString(Properties.Resources.GPEnterIndex);
                    // Any string returned with OK status is written as the suffix; nothing else
                    // checks it.
                    if (kwOrientMarkerSuffixOptions.Status == PromptStatus.OK)
                    {
                        using (Transaction tran = db.TransactionManager.StartTransaction())
                        {
                            var br = (BlockReference)tran.GetObject(id, OpenMode.ForWrite);
                            PolarGridPlan sep = new PolarGridPlan(br);

                            AxisProps apAxisData = sep.Data.GetAxis(orientation.Value, axisNumber);

                            if (kwStartOrEndRes.StringResult.StartsWith("S"))
                                apAxisData.OrientationMarkerSuffixFirst = kwOrientMarkerSuffixOptions.StringResult;
                            else
                                apAxisData.OrientationMarkerSuffixSecond = kwOrientMarkerSuffixOptions.StringResult;

                            sep.Data.SetAxis(orientation.Value, axisNumber, apAxisData);
                            sep.Data.MapToBlock(br, sep.OverallScale);
                            sep.SaveXProp();

                            tran.Commit();
                        }
                    }
                }
                #endregion

                #region Set MarkerTypeOrientation1
                if (kwCommandRes.StringResult == "03")
                {
                    var kwMarkerDecorationTypeOptions = new PromptKeywordOptions(Properties.Resources.SAEnterDecorationType, "01 02");
                    var kwMarkerDecorationTypeRes = ed.GetKeywords(kwMarkerDecorationTypeOptions);
                    if (kwMarkerDecorationTypeRes.Status == PromptStatus.OK)
                    {
                        using (Transaction tran = db.TransactionManager.StartTransaction())
                        {
                            var br = (BlockReference)tran.GetObject(id, OpenMode.ForWrite);
                            PolarGridPlan sep = new PolarGridPlan(br);

                            AxisProps apAxisData = sep.Data.GetAxis(orientation.Value, axisNumber);

                            // Keyword 01 gives Simple, and any other accepted keyword gives
                            // TwoCircles. The nested if/else pairs bind as indented, so each tip
                            // gets its own decoration.
                            if (kwStartOrEndRes.StringResult.StartsWith("S"))
                                if (kwMarkerDecorationTypeRes.StringResult.StartsWith("01"))
                                    apAxisData.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
                                else
                                    apAxisData.MarkerTypeOrientation1 = SAMarkerDecoration.TwoCircles;
                            else
								if (kwMarkerDecorationTypeRes.StringResult.StartsWith("01"))
                                    apAxisData.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
                                else
                                    apAxisData.MarkerTypeOrientation2 = SAMarkerDecoration.TwoCircles;

                            sep.Data.SetAxis(orientation.Value, axisNumber, apAxisData);
                            sep.Data.MapToBlock(br, sep.OverallScale);
                            sep.SaveXProp();

                            tran.Commit();
                        }
                    }
                }
                #endregion

                #region Mirror Orientation Marker
                if (kwCommandRes.StringResult == "04")
                {
                    using (Transaction tran = db.TransactionManager.StartTransaction())
                    {
                        var br = (BlockReference)tran.GetObject(id, OpenMode.ForWrite);
                        PolarGridPlan sep = new PolarGridPlan(br);

                        AxisProps apAxisData = sep.Data.GetAxis(orientation.Value, axisNumber);

                        if (kwStartOrEndRes.StringResult.StartsWith("S"))
                            apAxisData.OrientationMarkerOffsetFirst = -apAxisData.OrientationMarkerOffsetFirst;
                        else
                            apAxisData.OrientationMarkerOffsetSecond = -apAxisData.OrientationMarkerOffsetSecond;

                        sep.Data.SetAxis(orientation.Value, axisNumber, apAxisData);
                        sep.Data.MapToBlock(br, sep.OverallScale);
                        sep.SaveXProp();

                        tran.Commit();
                    }
				}
				#endregion

				#region Move marker to axis line
				if (kwCommandRes.StringResult == "05")
				{
					using (Transaction tran = db.TransactionManager.StartTransaction())
					{
						var br = (BlockReference)tran.GetObject(id, OpenMode.ForWrite);
						PolarGridPlan sep = new PolarGridPlan(br);

						AxisProps apAxisData = sep.Data.GetAxis(orientation.Value, axisNumber);

						if (kwStartOrEndRes.StringResult.StartsWith("S"))
							apAxisData.OrientationMarkerOffsetFirst = 0;
						else
							apAxisData.OrientationMarkerOffsetSecond = 0;

						sep.Data.SetAxis(orientation.Value, axisNumber, apAxisData);
						sep.Data.MapToBlock(br, sep.OverallScale);
						sep.SaveXProp();

						tran.Commit();
					}
				}
				#endregion

				ed.Regen();
            }
            catch (EditCommandBreakException) { return; }
            finally
            {
                // Runs on normal completion and on EditCommandBreakException. It restores the
                // original selection as the pickfirst set, converted to an array for
                // SetImpliedSelection.
                ObjectIdCollection ids_temp = new ObjectIdCollection();
                foreach (ObjectId idtemp in selectionRes.Value.GetObjectIds())
                {
                    ids_temp.Add(idtemp);
                }
                ObjectId[] ids = new ObjectId[ids_temp.Count];
                ids_temp.CopyTo(ids, 0);
                ed.SetImpliedSelection(ids);
            }
        }
    }    
}
