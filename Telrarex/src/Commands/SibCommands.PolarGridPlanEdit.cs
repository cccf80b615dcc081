/*
 * Edits one axis of a polar grid plan block reference that was picked before the command started.
 * It first reads the block's xdata through PolarGridPlan in a read-only transaction, building a
 * GPCache snapshot and the radial and polar axis counts. It then asks for an orientation, a tip
 * (start or end), an axis number and one of nine edit options. Each option reopens the block for
 * write in its own transaction, changes the axis data, writes it back with MapToBlock and
 * SaveXProp, and commits. Cancelled or rejected input throws EditCommandBreakException, which ends
 * the command quietly, and the finally block puts the original selection back as the pick set.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Entities;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Telrarex.Commands {

	/// <summary>
	/// Содержит команду SPDS_EditPolarAxis.
	/// </summary>
    public partial class SibCommands {

		/// <summary>
		/// Редактирует оси ПСО.
		/// </summary>
		[CommandMethod("SPDS_EditPolarAxis", CommandFlags.Modal | CommandFlags.UsePickSet)]
		[CommandMethod("TELRAREX", "sibPGPEdit", "sibPGPEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
		public static void EditPGPAxis()
		{
			// The editor and the document both come from MdiActiveDocument, so they refer to the
			// same drawing.
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

			// SelectImplied reads only the pick set, which CommandFlags.UsePickSet makes
			// available. If nothing was preselected the command returns here without asking for a
			// selection, and the finally block below does not run.
			PromptSelectionResult acSSPrompt = ed.SelectImplied();

			if (acSSPrompt.Status != PromptStatus.OK)
				return;
			try {
				// The first id is read before the count check; a pick set with more than one
				// object is still rejected right after.
				ObjectId objId = acSSPrompt.Value [0].ObjectId;
				if (acSSPrompt.Value.Count > 1) {
					ed.WriteMessage (Properties.Resources.OGPSelectOneEntity);
					throw new EditCommandBreakException ();
				}
				// GPCache is a snapshot of the block as it was when the command started. It
				// supplies MinAxisStep, MinOrientationMarkerOffset and the marker count used by
				// the later options.
				Telrarex.Entities.GridPlan.GPCache GPCache = null;
				int rAxisCount = 0, pAxisCount = 0;
				// An open-close transaction is enough because this block only reads the block and
				// its xdata.
				using (Transaction tr = doc.TransactionManager.StartOpenCloseTransaction()) {
					BlockReference blkRef;
					ResultBuffer rb;
					blkRef = tr.GetObject (objId, OpenMode.ForRead) as BlockReference;
					// blkRef is null when the picked object is not a block reference. A null
					// buffer means the block has no xdata under TelrarexApp.AppName, and both
					// cases are rejected with the same message.
					rb = blkRef == null ? null : blkRef.GetXDataForApplication (TelrarexApp.AppName);
					if (rb == null) {
						ed.WriteMessage (Properties.Resources.OGPSelect);
						throw new EditCommandBreakException ();
					}
					var axis = new PolarGridPlan (blkRef);
					GPCache = new Telrarex.Entities.GridPlan.GPCache (axis);
					rAxisCount = axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Radial);
					pAxisCount = axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Polar);
					tr.Commit ();
				}

				PromptKeywordOptions promptOpts;
				PromptResult res;
				Telrarex.Entities.GridPlan.AxisOrientation orientation;
				string point;
				int index = 0;

				// Only the first letter of the keyword decides the orientation; any answer not
				// starting with "R" is treated as polar.
				promptOpts = new PromptKeywordOptions (Properties.Resources.PGPEnterOrientaion, "Radialaxisedit Polaraxisedit");
				res = ed.GetKeywords (promptOpts);
				if (res.Status != PromptStatus.OK) {
					throw new EditCommandBreakException ();
				}
				if (res.StringResult.StartsWith ("R"))
					orientation = Telrarex.Entities.GridPlan.AxisOrientation.Radial;
				else
					orientation = Telrarex.Entities.GridPlan.AxisOrientation.Polar;

				// The chosen tip is used only by options 03 and 04.
				promptOpts = new PromptKeywordOptions (Properties.Resources.PGPEnterTip, "Start End");
				res = ed.GetKeywords (promptOpts);
				if (res.Status != PromptStatus.OK) {
					throw new EditCommandBreakException ();
				}

				if (res.StringResult.StartsWith ("S"))
					point = "S";
				else
					point = "E";

				index = 0;
				PromptIntegerOptions promptIntOpts = new PromptIntegerOptions (Properties.Resources.OGPAxisNumber);
				
				PromptIntegerResult intRes;
				intRes = ed.GetInteger (promptIntOpts);
				if (intRes.Status != PromptStatus.OK) {
					throw new EditCommandBreakException ();
				}
				index = intRes.Value;
				// The index is zero based and is checked against the counts read at start. For
				// example, with 4 radial axes only 0 to 3 are accepted, and 4 ends the command
				// without a message.
				if (index < 0 || index >= (orientation == Telrarex.Entities.GridPlan.AxisOrientation.Radial ? rAxisCount : pAxisCount)) {
					throw new EditCommandBreakException ();
				}

				// The marker count of the chosen axis is passed to ChooseAxis by options 07, 08
				// and 09.
				var markersCount = GPCache.GetMarkersCount (orientation, index);

				string answer = string.Empty;

				// Only a cancel at this prompt regenerates the drawing before leaving.
				promptOpts = new PromptKeywordOptions (Properties.Resources.GPEnterAxisOption, "01 02 03 04 05 06 07 08 09");
				res = ed.GetKeywords (promptOpts);
				if (res.Status != PromptStatus.OK) {
					ed.Regen ();
					throw new EditCommandBreakException ();
				}

				if (res.StringResult == "01") {
					PromptDoubleOptions opts = new PromptDoubleOptions (Properties.Resources.OGPEnterDistance);
					opts.AllowZero = false;
					opts.AllowNegative = false;
					opts.AllowNone = false;
					PromptDoubleResult valRes;
					// The prompt options already reject zero and negative values. This loop keeps
					// asking until the value is at least MinAxisStep, printing the minimum after
					// each refusal.
					while (true) {
						valRes = ed.GetDouble (opts);
						if (valRes.Status != PromptStatus.OK) {
							throw new EditCommandBreakException ();
						}
						if (valRes.Value >= GPCache.MinAxisStep)
							break;
						ed.WriteMessage (string.Format (Properties.Resources.OGPMinAxisStep, GPCache.MinAxisStep));
					}
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);
						double delta = 0;
						// The entered value is the gap to the previous axis, and every later axis
						// moves by the same delta, so their own spacing is kept. Example: previous
						// at 10, current at 15, entry 8 gives delta 8 - 5 = 3, the current axis
						// moves to 18 and each later axis moves by 3.
						if (axis.Data.GetAxisCount (orientation) > 0 && index > 0) {
							Telrarex.Entities.GridPlan.AxisProps previousAxis, currentAxis;
							previousAxis = axis.Data.GetAxis (orientation, index - 1);
							currentAxis = axis.Data.GetAxis (orientation, index);
							delta = valRes.Value - (currentAxis.Position - previousAxis.Position);
							currentAxis.Position = previousAxis.Position + valRes.Value;
							axis.Data.SetAxis (orientation, index, currentAxis);

							for (int i = index + 1; i < axis.Data.GetAxisCount (orientation); i++) {
								Telrarex.Entities.GridPlan.AxisProps nextAxis;
								nextAxis = axis.Data.GetAxis (orientation, i);
								nextAxis.Position += delta;
								axis.Data.SetAxis (orientation, i, nextAxis);
							}
						}
							
						// For the first polar axis the entered value becomes its absolute
						// position, and all other polar axes move by the same delta. For the first
						// radial axis neither branch runs, so no position changes, although the
						// data is still written back.
						if (orientation == Telrarex.Entities.GridPlan.AxisOrientation.Polar && index == 0) {
							Telrarex.Entities.GridPlan.AxisProps lastAxis;
							lastAxis = axis.Data.GetAxis (orientation, index);
							delta = valRes.Value - lastAxis.Position;
							lastAxis.Position = valRes.Value;
							axis.Data.SetAxis (orientation, index, lastAxis);
							for (int i = 1; i < axis.Data.GetAxisCount (orientation); i++) {
								Telrarex.Entities.GridPlan.AxisProps nextAxis;
								nextAxis = axis.Data.GetAxis (orientation, i);
								nextAxis.Position += delta;
								axis.Data.SetAxis (orientation, i, nextAxis);
							}
						}

						GPCache = new Telrarex.Entities.GridPlan.GPCache (axis);
						// MapToBlock pushes the edited data onto the block at its overall scale
						// and SaveXProp stores the properties. Both must run before Commit,
						// because a transaction that is not committed is rolled back.
						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.SaveXProp ();
						tr.Commit ();
					}
				} 
					
				if (res.StringResult == "02") {
					PromptIntegerOptions ppo = new PromptIntegerOptions (Properties.Resources.OGPInputNumberOfMarkers);
					// The prompt limits the marker count to 1–3, so the cast to ushort below
					// always fits.
					ppo.LowerLimit = 1;
					ppo.UpperLimit = 3;
					PromptIntegerResult ppr = ed.GetInteger (ppo);
					if (ppr.Status != PromptStatus.OK) {
						throw new EditCommandBreakException ();
					}
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);
						Telrarex.Entities.GridPlan.AxisProps axisProps = axis.Data.GetAxis (orientation, index);
						axisProps.NumberOfMarkers = (ushort)ppr.Value;
						axis.Data.SetAxis (orientation, index, axisProps);
						GPCache = new Telrarex.Entities.GridPlan.GPCache (axis);
						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.SaveXProp ();
						tr.Commit ();
					}
				}

				if (res.StringResult == "03") {
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);
						Telrarex.Entities.GridPlan.AxisProps props = axis.Data.GetAxis (orientation, index);
						if (point == "S") {
							// A zero offset is treated as "no orientation marker" at that tip.
							// Only a zero offset is set to the minimum; an existing nonzero offset
							// is kept.
							if (props.OrientationMarkerOffsetFirst == 0.0) {
								props.OrientationMarkerOffsetFirst = GPCache.MinOrientationMarkerOffset;
								axis.Data.SetAxis (orientation, index, props);
							}
						} else {
							if (props.OrientationMarkerOffsetSecond == 0.0) {
								props.OrientationMarkerOffsetSecond = GPCache.MinOrientationMarkerOffset;
								axis.Data.SetAxis (orientation, index, props);
							}
						}
						// For polar axes the second offset is also given the minimum when it is
						// zero, whichever tip was chosen.
						if (props.OrientationMarkerOffsetSecond == 0.0 && orientation == Telrarex.Entities.GridPlan.AxisOrientation.Polar) {
							props.OrientationMarkerOffsetSecond = GPCache.MinOrientationMarkerOffset;
							axis.Data.SetAxis (orientation, index, props);
						}
						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.SaveXProp ();
						tr.Commit ();
					}
				}

				if (res.StringResult == "04") {
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);
						Telrarex.Entities.GridPlan.AxisProps props = axis.Data.GetAxis (orientation, index);
						if (point == "S") {
							// Option 04 clears the offset at the chosen tip. For polar axes the
							// second offset is cleared as well, even when the start tip was
							// chosen.
							props.OrientationMarkerOffsetFirst = 0.0;
							axis.Data.SetAxis (orientation, index, props);
						} else {
							props.OrientationMarkerOffsetSecond = 0.0;
							axis.Data.SetAxis (orientation, index, props);
						}
						if (orientation == Telrarex.Entities.GridPlan.AxisOrientation.Polar) {
							props.OrientationMarkerOffsetSecond = 0;
							axis.Data.SetAxis (orientation, index, props);
						}
						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.SaveXProp ();
						tr.Commit ();
					}
				}

				if (res.StringResult == "05") {
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var btr = (BlockTableRecord)tr.GetObject (blkRef.BlockTableRecord, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);

						// A new axis is refused without a message once the orientation has reached
						// its maximum count.
						if (axis.Data.GetAxisCount (orientation) >= axis.Data.GetMaxAxesCount (orientation)) {
							throw new EditCommandBreakException ();
						}
						// Style, dimension style, text height and text style are kept here and
						// assigned again after MapToBlock, so the rebuilt block keeps the user's
						// settings.
						var prevStyle = axis.Style;
						var prevDimStyle = axis.DimensionsStyleName;
						var prevHeight = axis.TextHeight;
						var prevTextStyle = axis.TextStyle;
						// The block is cleaned before the axis count changes. The two Init calls
						// below then rebuild the block definition for the new radial and polar
						// counts.
						axis.Data.CleanBlock (blkRef, tr);
						// The new axis starts as a copy of the chosen axis, with DimIsModified
						// reset.
						Telrarex.Entities.GridPlan.AxisProps newAxis = axis.Data.GetAxis (orientation, index);
						newAxis.DimIsModified = false;

						// Between two axes the new one goes halfway: axes at 10 and 20 give 15.
						// After the last axis a polar one is placed 10 × OverallScale further and
						// a radial one 10 further, so a last polar axis at 30 with scale 2 gives
						// 50.
						if (index < axis.Data.GetAxisCount (orientation) - 1) {
							Telrarex.Entities.GridPlan.AxisProps nextAxis = axis.Data.GetAxis (orientation, index + 1);
							newAxis.Position = (newAxis.Position + nextAxis.Position) / 2;
						} else {
							if (orientation == Telrarex.Entities.GridPlan.AxisOrientation.Polar)
								newAxis.Position += 10 * axis.OverallScale;
							else
								newAxis.Position += 10;
						}
						axis.Data.InsertAxis (orientation, newAxis, index);

						// Both Init calls work in the block definition's coordinates, using an XY
						// plane through the origin.
						Telrarex.Entities.GridPlan.GridPlanData.InitBlockWithAxes (tr, btr,
							axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Radial),
							axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Polar), 
							new Plane (new Point3d (0, 0, 0), Vector3d.ZAxis));

						Telrarex.Entities.PolarGridPlan.PolarGridPlanData.InitBlockWithDimensions (tr, btr,
                                axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Radial),
                                axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Polar),
                                new Plane (new Point3d (0, 0, 0), Vector3d.ZAxis));

						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.DimensionsStyleName = prevDimStyle;
						axis.Style = prevStyle;
						axis.TextHeight = prevHeight;
						axis.TextStyle = prevTextStyle;
						axis.SaveXProp ();
						tr.Commit ();
					}
				}

				if (res.StringResult == "06") {
					Transaction tr;
					using (tr = doc.TransactionManager.StartTransaction()) {
						var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
						var btr = (BlockTableRecord)tr.GetObject (blkRef.BlockTableRecord, OpenMode.ForWrite);
						var axis = new PolarGridPlan (blkRef);
						// Deleting is refused without a message once the orientation is at its
						// minimum count.
						if (axis.Data.GetAxisCount (orientation) <= axis.Data.GetMinAxesCount (orientation)) {
							throw new EditCommandBreakException ();
						}
						var prevStyle = axis.Style;
						var prevDimStyle = axis.DimensionsStyleName;
						var prevHeight = axis.TextHeight;
						var prevTextStyle = axis.TextStyle;
						axis.Data.CleanBlock (blkRef, tr);
						// The axis is removed after CleanBlock, so the block definition can be
						// rebuilt from the reduced counts.
						axis.Data.DeleteAxis (orientation, index);
						Telrarex.Entities.GridPlan.GridPlanData.InitBlockWithAxes (tr, btr,
							axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Radial),
							axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Polar), 
							new Plane (new Point3d (0, 0, 0), Vector3d.ZAxis));


						Telrarex.Entities.PolarGridPlan.PolarGridPlanData.InitBlockWithDimensions (tr, btr,
                             axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Radial),
                             axis.Data.GetAxisCount (Telrarex.Entities.GridPlan.AxisOrientation.Polar),
                             new Plane (new Point3d (0, 0, 0), Vector3d.ZAxis));

						axis.Data.MapToBlock (blkRef, axis.OverallScale);
						axis.DimensionsStyleName = prevDimStyle;
						axis.Style = prevStyle;
						axis.TextHeight = prevHeight;
						axis.TextStyle = prevTextStyle;
						axis.SaveXProp ();
						tr.Commit ();
					}
				}



				if (res.StringResult == "07") {// Axis names -----------------
					// ChooseAxis picks which of the axis markers (1 to 3) gets the name. Any
					// result below 1 skips the edit.
					int num = ChooseAxis (ed, markersCount);
					PromptResult pr = ed.GetString (Properties.Resources.OGPInputAxisName);

					// The name is written only when the prompt succeeds and
					// SeparateAxisJig.IsStringAcceptable allows the string.
					if (pr.Status == PromptStatus.OK && SeparateAxisJig.IsStringAcceptable (pr.StringResult) && num >= 1) {
						bool bAssign = false;

						// The yes/no question is asked only for the first marker. A "Yes" applies
						// the name to every axis from the chosen index to the last.
						if (num == 1) {
							PromptResult yn = AskYesNo (ed);
							if (yn.Status == PromptStatus.OK && yn.StringResult == "Yes") {
								bAssign = true;
							}
						}

						Transaction tr;

						using (tr = doc.TransactionManager.StartTransaction()) {
							var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
							var axis = new PolarGridPlan (blkRef);
							if (!bAssign) {
								var props = axis.Data.GetAxis (orientation, index);
								if (num == 1)
									props.Name1 = pr.StringResult;
								else if (num == 2)
									props.Name2 = pr.StringResult;
								else
									props.Name3 = pr.StringResult;
								// The entered name is also stored in
								// SeparateAxisJig.AxisNextValue.
								SeparateAxisJig.AxisNextValue = pr.StringResult;
								axis.Data.SetAxis (orientation, index, props);
							}
							else {
								SeparateAxisJig.AxisNextValue = pr.StringResult;
								// Every axis from the chosen index onward gets the same Name1
								// value; the value is not stepped from one axis to the next.
								for (int i = index; i < axis.Data.GetAxisCount (orientation); i++) {
									var props = axis.Data.GetAxis (orientation, i);
									props.Name1 = SeparateAxisJig.AxisNextValue;
									axis.Data.SetAxis (orientation, i, props);
								}
							}
							axis.Data.MapToBlock (blkRef, axis.OverallScale);
							axis.SaveXProp ();
							tr.Commit ();
						}
					}
				}

				if (res.StringResult == "08") { // Markers' indeces------------------

					int num = ChooseAxis (ed, markersCount);
					PromptResult pr = ed.GetString (Properties.Resources.GPEnterIndex);

					// Unlike names, suffixes are not checked with IsStringAcceptable, so any
					// string the prompt accepts is stored.
					if (pr.Status == PromptStatus.OK && num >= 1) {

						bool bAssign = false;

						if (num == 1) {
							PromptResult yn = AskYesNo (ed);
							if (yn.Status == PromptStatus.OK && yn.StringResult == "Yes") {
								bAssign = true;
							}
						}

						Transaction tr;

						using (tr = doc.TransactionManager.StartTransaction()) {
							var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
							var axis = new PolarGridPlan (blkRef);
							if (!bAssign) {
								var props = axis.Data.GetAxis (orientation, index);
								if (num == 1)
									props.Suffix1 = pr.StringResult;
								else if (num == 2)
									props.Suffix2 = pr.StringResult;
								else
									props.Suffix3 = pr.StringResult;
								axis.Data.SetAxis (orientation, index, props);
							}
							else {
								// As with names, a "Yes" writes the same Suffix1 to every axis
								// from the chosen index to the last.
								for (int i = index; i < axis.Data.GetAxisCount (orientation); i++) {
									var props = axis.Data.GetAxis (orientation, i);
									props.Suffix1 = pr.StringResult;
									axis.Data.SetAxis (orientation, i, props);
								}
							}
							axis.Data.MapToBlock (blkRef, axis.OverallScale);
							axis.SaveXProp ();
							tr.Commit ();
						}
					}
				}

				if (res.StringResult == "09") {// Markers' styles------------------
					//Markerstyle

					int num = ChooseAxis (ed, markersCount);
					PromptKeywordOptions prop = new PromptKeywordOptions (Properties.Resources.SAEnterDecorationType, "01 02");
					PromptResult pr = ed.GetKeywords (prop);
					Telrarex.Entities.SAMarkerDecoration marker = Telrarex.Entities.SAMarkerDecoration.Simple;
					// Any answer that does not start with "01" selects two circles.
					if (pr.Status == PromptStatus.OK && !pr.StringResult.StartsWith ("01"))
						marker = Telrarex.Entities.SAMarkerDecoration.TwoCircles;
					// The decoration is set only on the chosen marker of the chosen axis; there is
					// no option to apply it to later axes.
					if (pr.Status == PromptStatus.OK && num >= 1) {
						Transaction tr;

						using (tr = doc.TransactionManager.StartTransaction()) {
							var blkRef = (BlockReference)tr.GetObject (objId, OpenMode.ForWrite);
							var axis = new PolarGridPlan (blkRef);
							var props = axis.Data.GetAxis (orientation, index);
							if (num == 1)
								props.MarkerType1 = marker;
							else if (num == 2)
								props.MarkerType2 = marker;
							else
								props.MarkerType3 = marker;

							axis.Data.SetAxis (orientation, index, props);
							axis.Data.MapToBlock (blkRef, axis.OverallScale);
							axis.SaveXProp ();
							tr.Commit ();
						}
					}
				}

				// Regen redraws the drawing so that the committed block changes appear on screen.
				ed.Regen ();
			}
			catch (EditCommandBreakException) {
				//Всего лишь выход из команды
				return;
			}
			finally {
				// This runs after normal completion and after a break exception, and puts the
				// original selection back as the pick set so the block stays selected.
				ObjectIdCollection objIdColl = new ObjectIdCollection ();
				foreach (ObjectId oi in acSSPrompt.Value.GetObjectIds ())
					objIdColl.Add (oi);
				ObjectId[] idArray = new ObjectId[objIdColl.Count];
				objIdColl.CopyTo (idArray, 0);
				ed.SetImpliedSelection (idArray);
			}
		}

		/// <summary>
		/// Asks for the radial count (0–90) and, only when it is above 1, a radial step. It then
		/// asks for the polar count with the same limits and, only when above 1, an angle step. It
		/// returns false on any cancel or when both counts are 0. A step that is not asked for
		/// stays 0: for example, RCount 1 and PCount 4 ask only for the angle step, leaving rStep
		/// at 0.
		/// </summary>
		static private bool PromptPGPValues (out double rStep, out double pStep, out int RCount, out int PCount)
		{
			rStep = 0;
			pStep = 0;
			PCount = 0;
			RCount = 0;
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;

			PromptIntegerResult result;
			PromptIntegerOptions radialCount = new PromptIntegerOptions (Properties.Resources.RadialCount);
			radialCount.LowerLimit = 0;
			radialCount.UpperLimit = 90;
			result = ed.GetInteger (radialCount);
			if (result.Status != PromptStatus.OK) {
				return false;
			}
			RCount = result.Value;

			PromptDoubleOptions radialStep = new PromptDoubleOptions (Properties.Resources.Step);
			radialStep.AllowNegative = false;
			radialStep.AllowZero = false;
			radialStep.AllowNone = false;

			PromptDoubleOptions angleStep = new PromptDoubleOptions (Properties.Resources.PGPAngleStep);
			angleStep.AllowNegative = false;
			angleStep.AllowZero = false;
			angleStep.AllowNone = false;

			if (RCount > 1) {
				PromptDoubleResult presult;

				presult = ed.GetDouble (radialStep);
				if (presult.Status != PromptStatus.OK) {
					return false;
				}
				rStep = presult.Value;
			}

			// The radial count options object is reused with a new message, so the polar count
			// keeps the 0–90 limits.
			radialCount.Message = Properties.Resources.PolarCount;
			result = ed.GetInteger (radialCount);
			if (result.Status != PromptStatus.OK) {
				return false;
			}
			PCount = result.Value;

			if (PCount > 1) {
				PromptDoubleResult presult;

				presult = ed.GetDouble (angleStep);
				if (presult.Status != PromptStatus.OK) {
					return false;
				}
				pStep = presult.Value;
			}

			// The lower limit of 0 keeps counts from being negative, so this rejects only the case
			// where both counts are 0.
			if (RCount <= 0 && PCount <= 0) {
				return false;
			}
			return true;
		}

    }
}
