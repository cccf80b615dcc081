/*
 * Implements AutoCAD commands registered under the TELRAREX group: drawing an allocation range
 * along a picked curve, re-associating a leader, and inserting a basic inscription or register
 * table taken from a template drawing next to the plugin assembly. The two insertion commands
 * follow the same sequence. They read the template into a side database and list the template's
 * model-space DBText descriptions in a dialog cached in a static field. They then clone the entity
 * that follows the chosen text into the current space, and scale it by the overall scale about the
 * insertion point. Each command opens its own transactions, and any early return disposes them
 * uncommitted, which aborts the changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using System.Xml.Serialization;

using System.Reflection;
using System.IO;

using Telrarex.UI;
using Telrarex.Entities;
using Telrarex.Styles;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using acRtm = Autodesk.AutoCAD.Runtime;
using acDbe = Autodesk.AutoCAD.DatabaseServices;
using acGi = Autodesk.AutoCAD.GraphicsInterface;
using acGem = Autodesk.AutoCAD.Geometry;
using acInt = Autodesk.AutoCAD.Internal;
using acApi = Autodesk.AutoCAD.ApplicationServices;
using acEdi = Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.Commands
{
	public partial class SibCommands
	{
		//------------------------------------------
		// Basic Inscription 
		//------------------------------------------
		private static BasicInscriptionForm RegisterTableForm;
		/// <summary>
		/// The two dialogs live in static fields so that each kind of table keeps its own form,
		/// with its tree and state, across later command calls in the session.
		/// </summary>
		private static BasicInscriptionForm BasicInscriptionForm;

		/// <summary>
		/// Adds an AllocationRange beside a picked curve that lies in the current UCS plane; the
		/// two jig drags supply the remaining geometry, and the entity's style is edited once its
		/// transaction has committed.
		/// </summary>
		[acRtm.CommandMethod(
			"TELRAREX",
			"sibAllocationRange",
			"sibAllocationRange_id",
			acRtm.CommandFlags.Modal,
			null,
			"SPDSExtension.chm",
			"Html\\Allocation Range")]
		public static void CreateAllocationRange()
		{
			//Set document & database
			acApi.Document acDoc = acApi.Core.Application.DocumentManager.MdiActiveDocument;
			acEdi.Editor ed = acDoc.Editor;
			acDbe.Database db = acDoc.Database;
			acDbe.ObjectId objId = acDbe.ObjectId.Null;

			// Overall drawing scale, passed to the jig so the preview and the final entity are
			// sized with it.
			double additionalScale = GetOverallScale(db);

			//Get current plane
			acGem.Plane plane = new acGem.Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

			//Initialize layer
			EntityWrapper.InitLayer(acDoc.Database, StyleManager.GetDefaultStyle(typeof(AllocationRange)));

			//Start a transaction
			using (acDbe.Transaction trans = acDoc.TransactionManager.StartTransaction())
			{
				#region Main Code

				//Request objects to be selected in the drawing area
				acEdi.PromptEntityOptions opt = new acEdi.PromptEntityOptions(Properties.Resources.SelectObject);
				opt.AllowNone = false;
				acEdi.PromptEntityResult res = ed.GetEntity(opt);

				//Return if there's an error
				if (res.Status != acEdi.PromptStatus.OK) return;

				//Get selected entity
				acDbe.Curve sourceCurve = res.ObjectId.GetObject(acDbe.OpenMode.ForRead) as acDbe.Curve;
				// Anything that is not a Curve (a block reference or text, for instance) ends the
				// command silently.
				if (sourceCurve == null) return;

				// The jig works in the UCS plane, so a curve outside that plane is rejected before
				// any geometry is derived from it.
				if (!sourceCurve.GetPlane().IsCoplanarTo(plane))
				{
					ed.WriteMessage(Properties.Resources.EntityIsLocatedOnDifferentPlane);
					return;
				}

				// Get the closest point to pickpoint and the first derivative
				acGem.Point3d point = sourceCurve.GetClosestPointTo(new acGem.Point3d(plane, new acGem.Point2d(res.PickedPoint.X, res.PickedPoint.Y)), false);
				acGem.Vector3d vec1stDeriv = sourceCurve.GetFirstDerivative(point).GetNormal();

				// Rotating the unit tangent a quarter turn about the plane normal gives the
				// perpendicular side direction; for a tangent of (1,0,0) in the world XY plane
				// this yields (0,1,0).
				acGem.Vector3d vecOffset = vec1stDeriv.RotateBy(Math.PI / 2, plane.Normal);

				//using jig we get the other point
				AllocationRangeJig jig = new AllocationRangeJig(point, vecOffset, plane, additionalScale);

				// The same jig is dragged twice, with Step 0 for the first stage and Step 1 for
				// the second; cancelling either drag returns before anything is added.
				jig.Step = 0;
				acEdi.PromptResult jigres = acApp.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
				if (jigres.Status != acEdi.PromptStatus.OK) return;
				jig.Step = 1;
				jigres = acApp.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
				if (jigres.Status != acEdi.PromptStatus.OK) return;

				//Create an entity
				acDbe.Entity obj = jig.GetBaseEntity();
				// The AllocationRange wrapper is created around the entity before that entity is
				// appended, then its XProp data is saved once the entity is part of the
				// transaction.
				AllocationRange rng = jig.GetAllocationRange(obj);

				//Add entity
				acDbe.BlockTableRecord space = (acDbe.BlockTableRecord)trans.GetObject(db.CurrentSpaceId, acDbe.OpenMode.ForWrite);
				// objId is filled only here, so EditEntityStyle below sees a real id only when the
				// whole sequence succeeded.
				objId = space.AppendEntity(obj);
				trans.AddNewlyCreatedDBObject(obj, true);

				//Add XProp-data and save
				rng.SaveXProp();

				//Commit
				trans.Commit();
				#endregion
			}

			// Runs after the transaction is disposed, so the style editor opens the committed
			// entity; on an early return this line is never reached.
			EditEntityStyle(acDoc, objId, false);
		}

		///--------------------------------------
		/// Associate leader to (dimension or text)

		[acRtm.CommandMethod("TELRAREX", "sibAssoc", "sibAssoc_id", acRtm.CommandFlags.Modal)]
		public static void AssociateLeader()
		{
			// Dimension association handling is switched off for the duration of the command and
			// restored afterwards, whatever the outcome.
			bool bOld = SnapManager.IgnoreDimAssocValue;
			SnapManager.IgnoreDimAssocValue = true;
			try
			{
				//Set document & database
				acApi.Document acDoc = acApi.Core.Application.DocumentManager.MdiActiveDocument;
				acEdi.Editor ed = acDoc.Editor;
				acDbe.Database db = acDoc.Database;

				//Start a transaction
				using (acDbe.Transaction trans = db.TransactionManager.StartTransaction())
				{
					// We need to select certain leader that will be modified
					AssocJig jig = new AssocJig();
					// The drag selects the leader, the index of its point and the point reference;
					// the change is committed only when the drag succeeds.
					if (jig.Drag())
					{
						//Now we need to find leader and modify it's association data
						acDbe.DBObject ent = jig.LeaderId.GetObject(acDbe.OpenMode.ForWrite);
						SnapManager.UpdateAssociation(ent, jig.LeaderIndex, jig.PointRef);

						trans.Commit();
					}
				}
			}
			catch (System.Exception) { }
			// Because every System.Exception is swallowed above, this restore always runs.
			SnapManager.IgnoreDimAssocValue = bOld;
		}

		/// <summary> Function for placing basic inscirption into drawing</summary>
		[acRtm.CommandMethod("TELRAREX", "sibBasicInscription", "sibBasicInscription_id", acRtm.CommandFlags.Modal)]
		public static void CreateBasicInscription()
		{
			//Set document & database
			acApi.Document acDoc = acApi.Core.Application.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;
			acDbe.Database db = acDoc.Database;

			//Initialize layer
			EntityWrapper.InitLayer(acDoc.Database, StyleManager.GetDefaultStyle(typeof(BasicInscription)));

			// Additional scale
			double additionalScale = GetOverallScale(db);

			// Transaction manager of the current drawing
			acDbe.TransactionManager tm = db.TransactionManager;

			// Define temporary database
			acDbe.Database tempDB = new acDbe.Database(false, true);

			// Read blocks from the block template
			string str = Assembly.GetExecutingAssembly().Location;
			// The template is expected in a Template folder beside the plugin DLL.
			String fileName = Path.GetDirectoryName (str) + @"\Template\BasicNotes.dwg";
			tempDB.ReadDwgFile(fileName, FileShare.Read, true, "");

			// Transaction manager of the temporary database
			acDbe.TransactionManager tmx = tempDB.TransactionManager;

			// This outer transaction belongs to the template database, and the model-space record
			// opened in it is enumerated by GetSelectedTable.
			using (acDbe.Transaction acTrans = tmx.StartTransaction())
			{
				// Text styles matching "*" are brought into the current drawing before any
				// cloning.
				DWGTemplateManager.Instance.UseTemplateStyles(db, new object[] { DWGStyleType.TextStyle, @"*" });

				// Open the block table
				acDbe.BlockTable acBlockTbl = (acDbe.BlockTable)acTrans.GetObject(tempDB.BlockTableId,
				   acDbe.OpenMode.ForRead, false);

				//Open the Block table record Model space
				acDbe.BlockTableRecord acBlkTblRec = (acDbe.BlockTableRecord)acTrans.GetObject(acBlockTbl[acDbe.BlockTableRecord.ModelSpace],
				   acDbe.OpenMode.ForRead, false);

				#region Main Code
				string strDescription;

				// Get the Entityies Iteration
				acDbe.ObjectId objSelected = GetSelectedTable(FormType.BasicInscription, ed, acBlkTblRec, out strDescription);

				// A null id means the dialog was cancelled, and nothing is inserted.
				if (!objSelected.IsNull)
				{
					//Request point to be selected in the drawing area
					acEdi.PromptStatus ret = acEdi.PromptStatus.OK;
					string keyword = "Point";
					acGem.Point3d pt = acGem.Point3d.Origin;
					acDbe.ObjectId objIdFormat = acDbe.ObjectId.Null;

					// Alternates between an insertion-point prompt and a format-selection prompt,
					// each offering the other as a keyword; the loop continues while the last
					// status is Keyword, so pressing Enter at the point prompt (None) or
					// cancelling ends it.
					do
					{
						// Every pass through the point prompt clears any format chosen earlier.
						if (keyword == "Point")
						{
							acEdi.PromptPointOptions opt = new acEdi.PromptPointOptions(Properties.Resources.BI_EnterInsertionPoint, "Format");
							opt.AllowNone = true;
							acEdi.PromptPointResult res = ed.GetPoint(opt);
							pt = res.Value;
							objIdFormat = acDbe.ObjectId.Null;
							ret = res.Status;
							keyword = res.StringResult;
						}
						else if (keyword == "Format")
						{
							// Only block references can be picked, and each one is then checked
							// for a Format wrapper.
							acEdi.PromptEntityOptions optFormat = new acEdi.PromptEntityOptions(Properties.Resources.BI_SelectFormat, "Point");
							optFormat.AllowNone = false;
							optFormat.SetRejectMessage(Properties.Resources.BI_EntityIsNotAFormat);
							optFormat.AddAllowedClass(typeof(acDbe.BlockReference), true);
							acEdi.PromptEntityResult res = ed.GetEntity(optFormat);
							ret = res.Status;
							if (res.Status == acEdi.PromptStatus.OK)
							{
								using (acDbe.Transaction txm = tm.StartTransaction())
								{
									acDbe.BlockReference blkref = res.ObjectId.GetObject(acDbe.OpenMode.ForRead) as acDbe.BlockReference;
									if (blkref != null)
									{
										Telrarex.Entities.Format format = EntityWrapper.GetWrapper(blkref) as Telrarex.Entities.Format;
										// A block that is not a Format is treated like a keyword
										// reply, so the format prompt is shown again.
										if (format == null)
										{
											ret = acEdi.PromptStatus.Keyword;
											keyword = "Format";
										}
										else
										{
											objIdFormat = res.ObjectId;
										}
									}
									txm.Commit();
								}
							}
							else
							{
								// Reached on a keyword or a failed prompt; a "Point" keyword
								// switches back to the point prompt.
								keyword = res.StringResult;
							}

						}
					} while (ret == acEdi.PromptStatus.Keyword);


					// Only an OK status from either prompt leads to insertion.
					if (ret == acEdi.PromptStatus.OK)
					{
						// The last three ';'-separated fields are the inscription type and two
						// anchor numbers; for "X;Y;TypeA;3;5" they give type "TypeA", base anchor
						// 3 and attachment anchor 5.
						string[] fields = strDescription.Split(new char[] { ';' });
						acDbe.IdMapping iMap = new acDbe.IdMapping();
						acDbe.ObjectIdCollection objIdColl = new acDbe.ObjectIdCollection();
						objIdColl.Add(objSelected);
						using (acDbe.Transaction txm = tm.StartTransaction())
						{
							// Replace lets records of the same name in the template overwrite
							// those in the drawing, and the map yields the id of the copy placed
							// in the current space.
							tempDB.WblockCloneObjects(objIdColl, db.CurrentSpaceId,
							iMap, acDbe.DuplicateRecordCloning.Replace, false);

							acDbe.IdPair objIdPair = iMap.Lookup(objSelected);
							acDbe.ObjectId objIdNewObj = objIdPair.Value;

							acDbe.Entity obj = (acDbe.Entity)txm.GetObject(objIdNewObj, acDbe.OpenMode.ForWrite);
							// The copy goes on the current layer and is then scaled about the
							// insertion point; for a scale of 2 every distance from pt is doubled.
							obj.LayerId = db.Clayer;

							// Apply the scale
							obj.TransformBy(
								acGem.Matrix3d.Scaling(additionalScale, pt)
							);

							// Defaults are applied first and the style second, so style values
							// override defaults before the description fields set the type and
							// anchors.
							BasicInscription bi = new Telrarex.Entities.BasicInscription(obj);
							bi.SetToDefault();
							bi.LoadDefaultsFromStyle();
							bi.InscriptionType = fields[fields.Length - 3];

							bi.BasePoint = (Telrarex.Entities.BasicInscriptionAnchorType)int.Parse(fields[fields.Length - 2]);
							bi.AttachmentPoint = (Telrarex.Entities.BasicInscriptionAnchorType)int.Parse(fields[fields.Length - 1]);

							bi.Position = pt;

							// With a chosen format, the relation is recorded on both sides, and
							// the format's XProp is saved before its action relation is
							// initialised.
							if (!objIdFormat.IsNull)
							{
								acDbe.Entity objFormat = txm.GetObject(objIdFormat, acDbe.OpenMode.ForWrite) as acDbe.Entity;
								Telrarex.Entities.Format format = new Telrarex.Entities.Format(objFormat);
								format.AddRelation(objIdNewObj);
								bi.AddRelation(objIdFormat);
								format.SaveXProp();
								format.InitActionRelation();
							}
							// The inscription's XProp is saved in the same transaction as the
							// clone, so both are committed or discarded together.
							bi.SaveXProp();

							txm.Commit();
						}
					}
				}
				#endregion
				// Only the template transaction ends here; the temporary database is disposed
				// after it.
				acTrans.Commit();
			}
		
			// Dispose of the temporary database
			tempDB.Dispose();
		}

		/// <summary> Function for placing register table into drawing</summary>
		[acRtm.CommandMethod("TELRAREX", "sibRegisterTable", "sibRegisterTable_id", acRtm.CommandFlags.Modal)]
		public static void InsertRegisterTable()
		{
			acApi.Document acDoc = acApi.Core.Application.DocumentManager.MdiActiveDocument;
			acEdi.Editor ed = acDoc.Editor;
			acDbe.Database db = acDoc.Database;
			double additionalScale = GetOverallScale(db);

			// Transaction manager of the current drawing
			acDbe.TransactionManager tm = db.TransactionManager;

			// Define temporary database
			acDbe.Database tempDB = new acDbe.Database(false, true);

			// Read blocks from the block template
			string str = Assembly.GetExecutingAssembly().Location;
			// Same template flow as the basic inscription, using TableNotes.dwg and a plain
			// insertion point with no format option.
			String fileName = Path.GetDirectoryName(str) + @"\Template\TableNotes.dwg";
			tempDB.ReadDwgFile(fileName, FileShare.Read, true, "");
			acDbe.TransactionManager tmx = tempDB.TransactionManager;

			using (acDbe.Transaction acTrans = tmx.StartTransaction())
			{
				DWGTemplateManager.Instance.UseTemplateStyles(db, new object[] { DWGStyleType.TextStyle, @"*" });

				// Open the block table
				acDbe.BlockTable acBlockTbl = (acDbe.BlockTable)acTrans.GetObject(tempDB.BlockTableId,
				   acDbe.OpenMode.ForRead, false);

				//Open the Block table record Model space
				acDbe.BlockTableRecord acBlkTblRec = (acDbe.BlockTableRecord)acTrans.GetObject(acBlockTbl[acDbe.BlockTableRecord.ModelSpace],
				   acDbe.OpenMode.ForRead, false);

				#region Main Code
				string strDescription;

				// Get the Entityies Iteration
				acDbe.ObjectId objSelected = GetSelectedTable(FormType.RegisterTable, ed, acBlkTblRec, out strDescription);
				// Cancelling the dialog or the point prompt leaves the drawing unchanged.
				if (!objSelected.IsNull)
				{
					//Request point to be selected in the drawing area
					acEdi.PromptPointOptions opt = new acEdi.PromptPointOptions(Properties.Resources.EnterInsertionPoint);
					acEdi.PromptPointResult res = ed.GetPoint(opt);
					if (res.Status == acEdi.PromptStatus.OK)
					{
						acDbe.IdMapping iMap = new acDbe.IdMapping();
						acDbe.ObjectIdCollection objIdColl = new acDbe.ObjectIdCollection();
						objIdColl.Add(objSelected);
						using (acDbe.Transaction txm = tm.StartTransaction())
						{
							// The cloned object is committed even when it turns out not to be a
							// Table; the layer, scale and position are then left as cloned.
							tempDB.WblockCloneObjects(objIdColl, db.CurrentSpaceId,
							iMap, acDbe.DuplicateRecordCloning.Replace, false);

							acDbe.IdPair objIdPair = iMap.Lookup(objSelected);
							acDbe.ObjectId objIdNewObj = objIdPair.Value;

							acDbe.Table obj = txm.GetObject(objIdNewObj, acDbe.OpenMode.ForWrite) as acDbe.Table;
							if (obj != null)
							{
								obj.LayerId = db.Clayer;

								// Apply the scale
								obj.TransformBy(
									acGem.Matrix3d.Scaling(additionalScale, res.Value)
								);

								// The table is scaled about the picked point first, then moved so
								// its position is exactly that point.
								obj.Position = res.Value;
							}

							txm.Commit();
						}
					}
				}
				#endregion
				acTrans.Commit();
			}

			// Dispose of the temporary database
			tempDB.Dispose();
		}

		/// <summary>
		/// Each DBText in the template's model space describes the entity stored directly after it,
		/// and the index of each text within the enumeration is kept alongside its string.
		/// </summary>
		private static acDbe.ObjectId GetSelectedTable(FormType type, acEdi.Editor ed, acDbe.BlockTableRecord sourceModel, out string strDescription)
		{
			acDbe.ObjectId objSelected;
			List<string> rgDescriptions = new List<string>();
			List<int> rgIndexes = new List<int>();

			acDbe.BlockTableRecordEnumerator enumerator = sourceModel.GetEnumerator();
			int i = 0;
			while (enumerator.MoveNext())
			{
				acDbe.DBText obj1 = enumerator.Current.GetObject(acDbe.OpenMode.ForRead) as acDbe.DBText;
				if (obj1 != null)
				{
					rgDescriptions.Add(obj1.TextString);
					rgIndexes.Add(i);
				}
				i++;
			}

			// The form is chosen by type, so basic inscriptions and register tables never share a
			// cached dialog.
			BasicInscriptionForm form = null;

			if(type == FormType.BasicInscription)
			{
				form = BasicInscriptionForm;
			}
			else
			{
				form = RegisterTableForm;
			}

			// The tree is filled only when a form is first created; on later calls the existing
			// form reloads its own properties instead.
			if (form == null)
			{
				
				form = new Telrarex.UI.BasicInscriptionForm();

				if(type == FormType.BasicInscription)
				{
					BasicInscriptionForm = new Telrarex.UI.BasicInscriptionForm();
					form = BasicInscriptionForm;
					form.Icon = global::Telrarex.Properties.Resources.icoBasicInscription;
					form.Text = Properties.Resources.BasicInscriptionFormTitle;
				}
				else
				{
					RegisterTableForm = new Telrarex.UI.BasicInscriptionForm();
					form = RegisterTableForm;
					form.Icon = global::Telrarex.Properties.Resources.icoRegisterTable;
					form.Text = Properties.Resources.RegisterTableFormTitle;
				}
				form.PopulateTree(rgDescriptions);
			}
			else
			{
				form.LoadProperties();
			}

			DialogResult dlgres = acApp.ShowModalDialog(form);
			if (dlgres == DialogResult.OK)
			{
				// SelectedItem is a zero-based index into the descriptions; a text at enumeration
				// index 2 gives i = 3, and after Reset, one MoveNext and three more, the
				// enumerator stands on index 3, the entity after the text.
				i = rgIndexes[int.Parse(form.SelectedItem)] + 1;
				enumerator.Reset();
				enumerator.MoveNext();
				for (int j = 0; j < i; j++)
				{
					enumerator.MoveNext();
				}

				objSelected = enumerator.Current;
				// The returned description is the text string whose last fields the callers split.
				strDescription = rgDescriptions[int.Parse(form.SelectedItem)];
			}
			else
			{
				objSelected = acDbe.ObjectId.Null;
				strDescription = string.Empty;
			}

			return objSelected;
		}

		/// <summary>
		/// Picks an entry without a dialog: istrNumBI is a one-based number, so "1" selects the
		/// first description and the entity that follows it.
		/// </summary>
		private static acDbe.ObjectId GetSelectedTable(acEdi.Editor ed, acDbe.BlockTableRecord sourceModel, string istrNumBI, out string strDescription)
		{
			acDbe.ObjectId objSelected;
			List<string> rgDescriptions = new List<string>();
			List<int> rgIndexes = new List<int>();

			acDbe.BlockTableRecordEnumerator enumerator = sourceModel.GetEnumerator();
			int i = 0;
			while (enumerator.MoveNext())
			{
				acDbe.DBText obj1 = enumerator.Current.GetObject(acDbe.OpenMode.ForRead) as acDbe.DBText;
				if (obj1 != null)
				{
					rgDescriptions.Add(obj1.TextString);
					rgIndexes.Add(i);
				}
				i++;
			}

			// Converts the one-based number to the list index and then walks the enumerator to the
			// entity after that text, as in the dialog overload.
			i = rgIndexes[int.Parse(istrNumBI) - 1] + 1;
			enumerator.Reset();
			enumerator.MoveNext();
			for (int j = 0; j < i; j++)
			{
				enumerator.MoveNext();
			}

			objSelected = enumerator.Current;
			strDescription = rgDescriptions[int.Parse(istrNumBI) - 1];

			return objSelected;
		}

		/// <summary>
		/// Lets the user choose an entry by command-line keyword instead of a dialog, numbering
		/// entries from 01.
		/// </summary>
		private static acDbe.ObjectId GetSelectedTable(acEdi.Editor ed, acDbe.BlockTableRecord sourceModel, out string strDescription)
		{
			acDbe.ObjectId objSelected;
			List<string> rgDescriptions = new List<string>();
			List<int> rgIndexes = new List<int>();

			acDbe.BlockTableRecordEnumerator enumerator = sourceModel.GetEnumerator();
			int i = 0;
			while (enumerator.MoveNext())
			{
				acDbe.DBText obj1 = enumerator.Current.GetObject(acDbe.OpenMode.ForRead) as acDbe.DBText;
				if (obj1 != null)
				{
					rgDescriptions.Add(obj1.TextString);
					rgIndexes.Add(i);
				}
				i++;
			}

			//Request enumerator to be selected in the drawing area
			string kywds = "[";
			// Keywords are two-digit numbers; with two descriptions of types A and B the prompt
			// ends with "[01=A/02=B]: " and the keyword list is "01 02".
			string kywdsList = "";
			for (int j = 1; j <= rgDescriptions.Count; j++)
			{
				string[] fields = rgDescriptions[j - 1].Split(new char[] { ';' });
				if (j > 1)
				{
					kywds += "/";
					kywdsList += " ";
				}
				kywdsList += j.ToString("D2");
				kywds += j.ToString("D2") + "=" + fields[fields.Length - 3];
			}
			kywds += "]: ";
			acEdi.PromptKeywordOptions optIm = new acEdi.PromptKeywordOptions(
				Properties.Resources.SpecifyInscriptionType + kywds, kywdsList);

			acEdi.PromptResult res = ed.GetKeywords(optIm);
			if (res.Status == acEdi.PromptStatus.OK)
			{
				// The keyword reply is parsed back to a one-based number, then mapped to the
				// entity after the matching text.
				i = rgIndexes[System.Int32.Parse(res.StringResult) - 1] + 1;
				enumerator.Reset();
				enumerator.MoveNext();
				for (int j = 0; j < i; j++)
				{
					enumerator.MoveNext();
				}

				objSelected = enumerator.Current;
				strDescription = rgDescriptions[System.Int32.Parse(res.StringResult) - 1];
			}
			else
			{
				objSelected = acDbe.ObjectId.Null;
				strDescription = string.Empty;
			}

			return objSelected;
		}
	}
}
