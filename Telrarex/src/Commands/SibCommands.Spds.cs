/*
 * Adds three AutoCAD commands to the partial SibCommands class. sibToTable gathers lines
 * (including the line pieces of exploded polylines) and text from a selection into a
 * TableRecognitionEngine, then appends the recognized table to the current space. sibAbout shows a
 * cached about dialog modally. sibAreaMark wraps an annotative multileader in an AreaMark and gets
 * a contour either from picked points or from a boundary traced around a picked point. Its area is
 * the largest loop minus all smaller ones; the user then places the leader and cycles its type,
 * and the leader and contours are added to the drawing before the style editor is opened for the
 * new leader.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using Telrarex.UI;
using Telrarex.Entities;
using Telrarex.Properties;


using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Commands
{
	public partial class SibCommands
	{
        /// <summary>
        /// Only Line, Polyline, MText and DBText entities feed the recognizer; other selected
        /// entity types are skipped silently.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("TELRAREX", "sibToTable", "sibToTable_id", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public static void TableRecognition()
        {
            // The recognizer accumulates lines and texts across the whole selection loop;
            // CreateTable is called only once, after every entity has been appended.
            TableRecognitionEngine recognizer = new TableRecognitionEngine();

            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acadDoc.Editor;
            Database db = acadDoc.Database;

            var propts = new PromptSelectionOptions();
            propts.MessageForAdding = Telrarex.Properties.Resources.SelectTableArea;

            var res = ed.GetSelection(propts);
            // A cancelled or empty selection ends the command before anything is read or created.
            if (res.Status != PromptStatus.OK)
                return;

            Autodesk.AutoCAD.DatabaseServices.Table table;
            // Entities are only opened for reading here, so this transaction is disposed without a
            // Commit.
            using (OpenCloseTransaction OpenCloseTr = new OpenCloseTransaction())
            {
                foreach (SelectedObject entity in res.Value)
                {
                    ObjectId id = entity.ObjectId;

                    Entity ent = (Entity)OpenCloseTr.GetObject(id, OpenMode.ForRead);

                    if (ent != null)
                    {
                        Line line = ent as Line;
                        if (line != null)
                        {
                            recognizer.AppendLine(line);
                        }
                        else
                        {
                            // A polyline is exploded into in-memory segments that are not added to
                            // the database; only the Line pieces go to the recognizer, so any arc
                            // pieces from bulged segments are dropped.
                            Polyline polyline = ent as Polyline;
                            if (polyline != null)
                            {
                                using (DBObjectCollection lines = new DBObjectCollection())
                                {
                                    ent.Explode(lines);
                                    foreach (var x in lines)
                                    {
                                        line = x as Line;
                                        if (line != null)
                                        {
                                            recognizer.AppendLine(line);
                                        }
                                    }
                                    // Skips the text checks below, since an entity that was a
                                    // polyline cannot also be MText or DBText.
                                    continue;
                                }
                            }
                            var mtext = ent as MText;
                            if (mtext != null)
                            {
                                recognizer.AppendMText(mtext);
                            }
                            else
                            {
                                var text = ent as DBText;
                                if (text != null)
                                {
                                    recognizer.AppendDBText(text);
                                }
                            }
                        }
                    }
                }
                // The table uses the drawing's current table style; a null result means nothing
                // was recognized, and the command then adds nothing.
                table = recognizer.CreateTable(db.Tablestyle);
            }
            if (table == null) return;

            table.Position = table.Position;

            Autodesk.AutoCAD.DatabaseServices.TransactionManager tM = db.TransactionManager;
            // The table is a new object, so it must be appended to the current space block and
            // registered with the transaction before Commit for it to persist.
            using (Transaction myTrans = tM.StartTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)tM.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                btr.AppendEntity(table);
                tM.AddNewlyCreatedDBObject(table, true);
                myTrans.Commit();
                db.TransactionManager.QueueForGraphicsFlush();
            }
        }

		/// <summary>
		/// Reuses the single cached dialog while it exists and is not disposed, and creates a new
		/// one otherwise. Any exception raised while creating or showing it is swallowed, so the
		/// command simply ends.
		/// </summary>
		[Autodesk.AutoCAD.Runtime.CommandMethod("TELRAREX", "sibAbout", "sibAbout_id", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
		public static void AboutForm()
		{
			try
			{
				if (_aboutForm == null || _aboutForm.IsDisposed)
				{
					_aboutForm = new Telrarex.UI.AboutForm();
				}
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog((System.Windows.Forms.Form)_aboutForm);
            }
#pragma warning disable RECS0022 // A catch clause that catches System.Exception and has an empty body
            catch (System.Exception)
#pragma warning restore RECS0022 // A catch clause that catches System.Exception and has an empty body
            {
			}
		}


        /// <summary>
        /// Sets up the AreaMark and its leader, asks for the contour method, loops over picks to
        /// build the contour and islands, sums the area, and drags the leader into place. It then
        /// writes the entities and finally opens the style editor for the added leader.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("TELRAREX", "sibAreaMark", "sibAreaMark_id", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public static void CreateAreaMark()
        {
            // Get the current document and database
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            Database acCurDb = acDoc.Database;

			ObjectId id = ObjectId.Null;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = acCurDb.TransactionManager;

            // Creating AreaMark object
            List<Polyline> islands = new List<Polyline>();
            // Plane built from the drawing's UCS origin and axes; picked points are mapped onto it
            // and new contour polylines are transformed into it.
            var ucsPlane = new Plane(acCurDb.Ucsorg, acCurDb.Ucsxdir, acCurDb.Ucsydir);

            bool isIslands = new bool();
            // Text styles from the template and the layer for AreaMark's default style are
            // prepared before any entity is created.
            Telrarex.Styles.DWGTemplateManager.Instance.UseTemplateStyles(acCurDb, Telrarex.Styles.DWGStyleType.TextStyle, "*");
            Telrarex.Entities.EntityWrapper.InitLayer(acDoc.Database, Telrarex.Styles.StyleManager.GetDefaultStyle(typeof(Telrarex.Entities.AreaMark)));
            double OverallScale = GetOverallScale(acCurDb);
            // k is the number of meters per drawing unit: 1 for meters, 0.01 for centimeters and
            // 0.001 for millimeters. Any other unit leaves 1.0, so in a millimeter drawing
            // MeasurementScale becomes 0.001.
            double k = 1.0;

            switch (acCurDb.Insunits)
            {
                case Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters:
                    k = 1.0;
                    break;
                case Autodesk.AutoCAD.DatabaseServices.UnitsValue.Centimeters:
                    k = 0.01;
                    break;
                case Autodesk.AutoCAD.DatabaseServices.UnitsValue.Millimeters:
                    k = 0.001;
                    break;
                default:
                    break;
            }

			// AllowNone lets the user press Enter, which returns PromptStatus.None instead of a
			// point; the island logic relies on that status.
			PromptPointOptions globalPointOpts = new PromptPointOptions(Telrarex.Properties.Resources.SpecifyFirstPoint) { AllowNone = true };
            // The mark number is taken as a string from AreaMark's static counter at the moment
            // the command starts.
            string areaMarkNumberString = AreaMark.staticAreaMarkNumber.ToString();

            // Create dummy mleader
            MLeader mleader = new MLeader();
            // The leader gets database defaults and is configured here, but it stays outside the
            // database until the final transaction appends it.
            mleader.SetDatabaseDefaults(acCurDb);
            mleader.Annotative = AnnotativeStates.True;
            mleader.ContentType = ContentType.MTextContent;

            // An empty MText with database defaults becomes the leader's content; the local object
            // is disposed once assigned.
            using (MText mtext = new MText())
            {
                mtext.SetDatabaseDefaults(acCurDb);
                mtext.Contents = "";
                mleader.MText = mtext;
            }

            mleader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
            mleader.EnableDogleg = false;
            mleader.EnableLanding = false;

            // Set text location to the left of multileader
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTop, LeaderDirectionType.LeftLeader);
            // Left and right leader directions both use BottomOfTop, so the text sits the same way
            // whichever side the leader points.
            mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTop, LeaderDirectionType.RightLeader);

            mleader.SetPlane(ucsPlane);

            var areaMarkObject = new AreaMark(mleader);
            // Explosibility and RoomAssignment take the first entry of the semicolon-separated
            // lists; for a list "A;B;C" the value is "A".
            areaMarkObject.Explosibility = AreaMark.GetExplosibilityCoeffs().Split(new char[] { ';' })[0];
            areaMarkObject.RoomAssignment = AreaMark.GetRoomAssignments().Split(new char[] { ';' })[0];
            areaMarkObject.MeasurementScale = k;
            areaMarkObject.Number = areaMarkNumberString;
            areaMarkObject.LoadDefaultsFromStyle();
            areaMarkObject.OverallScale = OverallScale;

            // Writes the initial properties; SaveXProp is called again after TotalArea and
            // InsertionPoint are known.
            areaMarkObject.SaveXProp();

            string Keywords = Telrarex.Properties.Resources.AM_SelectContuorPointOr_ + Telrarex.Properties.Resources.AM_Points + "/" + Telrarex.Properties.Resources.AM_Point + "]: ";
            // The bracketed localized words in the prompt map by position to the global keywords
            // "Points" and "Inner", so the comparisons below use those English names whatever the
            // UI language.
            var contourSelectOpts = new PromptKeywordOptions(Keywords, "Points Inner");
            PromptResult pr = ed.GetKeywords(contourSelectOpts);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }
            // Points method: the user picks contour vertices one by one, optionally followed by
            // island contours.
            if (pr.StringResult.Equals("Points"))
            {
                string keywordAsk = Telrarex.Properties.Resources.AM_DetectIslands + Telrarex.Properties.Resources.Yes + "/" + Telrarex.Properties.Resources.No + "]: ";
                var yesno = new PromptKeywordOptions(keywordAsk, "Yes No");
                pr = ed.GetKeywords(yesno);
                if (pr.Status != PromptStatus.OK)
                {
                    return;
                }
                // isIslands decides what Enter does in the loop below: with Yes it closes the
                // current contour and starts another; with No it ends picking.
                if (pr.StringResult.Equals("Yes"))
                {
                    isIslands = true;
                }
                else
                {
                    isIslands = false;
                }

				// First select profile point
				PromptPointResult firstPointResult = ed.GetPoint(globalPointOpts);
                if (firstPointResult.Status == PromptStatus.OK)
                {
                    var contour = new Polyline();
                    // The empty polyline is moved into the UCS plane so that vertices added by the
                    // jig lie on that plane.
                    contour.TransformBy(Matrix3d.PlaneToWorld(((Autodesk.AutoCAD.Geometry.PlanarEntity)ucsPlane)));
                    // The picked X and Y are used as 2D coordinates on the UCS plane, giving the
                    // world point of the first vertex.
                    var vertex = new Autodesk.AutoCAD.Geometry.Point3d(ucsPlane, new Autodesk.AutoCAD.Geometry.Point2d(firstPointResult.Value.X, firstPointResult.Value.Y));

                    AreaMarkJig jig = new AreaMarkJig(vertex, contour, areaMarkObject);
                    // Step 0 is used while contour vertices are dragged; Step 1 is set later when
                    // the leader position is dragged.
                    jig.Step = 0;
                    PromptResult res = ed.Drag(jig);

                    if (res.Status == PromptStatus.Cancel)
                    {
                        return;
                    }

                    // Then display the select island point
                    Polyline temporaryPolyline; // additional temporary polyline for sticking virtual lines
                    // Green copies of the contour are appended as it grows, so the user sees
                    // progress; they are hidden, not erased, after the loop.
                    temporaryPolyline = new Polyline();
                    temporaryPolyline.TransformBy(Matrix3d.PlaneToWorld(((Autodesk.AutoCAD.Geometry.PlanarEntity)ucsPlane)));
                    List<Polyline> temporaryPolylines = new List<Polyline>(); // list of temporary polylines

                    //== CONTOUR ADDING DRAGGING NEW TEMPORARY POLYLINES FOR CONTOUR AND SINGLE ISLAND - in jig.
                    using (Transaction myTrans = tm.StartTransaction())
                    {
                        // The loop runs while points are picked, or while Enter is pressed with
                        // islands enabled. With islands off, Enter adds the contour to islands and
                        // the loop ends; with islands on, a Cancel ends it and keeps the contours
                        // already collected.
                        while (res.Status == PromptStatus.OK || (res.Status == PromptStatus.None && isIslands == true))
                        {
                            // Enter adds no vertex; only a picked point commits the dragged
                            // vertex.
                            if (res.Status != PromptStatus.None)
                            {
                                jig.AddLastVertex();
                            }
                            // A preview copy is made once the contour has at least two vertices;
                            // each pass adds a new copy, so earlier copies remain until hidden.
                            if (contour.NumberOfVertices > 1)
                            {
                                BlockTableRecord btr = (BlockTableRecord)myTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
                                temporaryPolyline = Telrarex.Helpers.PolylineHelper.ConstructPolylineFromBasePolyline(contour);
                                temporaryPolyline.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.Green);
                                btr.AppendEntity(temporaryPolyline);
                                temporaryPolylines.Add(temporaryPolyline);
                                myTrans.AddNewlyCreatedDBObject(temporaryPolyline, true);
                                tm.QueueForGraphicsFlush();
                            }
                            res = ed.Drag(jig);
                            if (res.Status == PromptStatus.Cancel && (!isIslands))
                            {
                                return;
                            }
                            // With islands off, a non-OK status finalizes the single contour by
                            // storing it in islands.
                            if ((res.Status != PromptStatus.OK) && (!isIslands))
                            {
                                islands.Add(contour);
                            }
                            if (res.Status == PromptStatus.None)
                            {
                                if (isIslands) // Continue to jig select island contours?
                                {
                                    islands.Add(contour);
                                    contour = new Polyline();
                                    contour.TransformBy(Matrix3d.PlaneToWorld(((Autodesk.AutoCAD.Geometry.PlanarEntity)ucsPlane)));
                                    PromptPointOptions globalPointOpts1 = new PromptPointOptions(Telrarex.Properties.Resources.AM_SpecInContour) { AllowNone = true };
                                    PromptPointResult secondpointResult = ed.GetPoint(globalPointOpts1);
                                    if (secondpointResult.Status != PromptStatus.OK)
                                    {
                                        break;
                                    }
                                    // RemoveLastVertex acts on the old jig, whose contour is
                                    // already in islands; a new jig then starts the next island
                                    // from the picked point.
                                    jig.RemoveLastVertex();
                                    vertex = new Autodesk.AutoCAD.Geometry.Point3d(ucsPlane, new Autodesk.AutoCAD.Geometry.Point2d(secondpointResult.Value.X, secondpointResult.Value.Y));
                                    jig = new AreaMarkJig(vertex, contour, areaMarkObject);
                                    jig.Step = 0;
                                }
                            }
                            // Cancelling before any contour has been stored ends the command with
                            // nothing added.
                            if ((res.Status == PromptStatus.Cancel) && (islands.Count == 0))
                            // If jig was rescinded, cancel. at least one contour must have been shown before the first Rescind occures.
                            {
                                return;
                            }
                        }
                        // Calculate total area
                        double TotalArea = 0.0;
                        // Ascending sort makes the largest polyline the outer contour; every
                        // smaller one is subtracted. For example, areas 5, 10 and 100 give -5 - 10
                        // + 100 = 85.
                        islands.Sort((p1, p2) => p1.Area.CompareTo(p2.Area));
                        for (int i = 0; i < islands.Count - 1; i++)
                        {
                            TotalArea -= islands[i].Area;
                        }
                        TotalArea += islands[islands.Count - 1].Area;
                        areaMarkObject.TotalArea = TotalArea;

                        //  Hide lines for contour and islands.
                        foreach (var pl in temporaryPolylines)
                        {
                            // Preview copies stay in the drawing but are invisible after this
                            // commit.
                            pl.Visible = false;
                        }
                        foreach (var pl in islands)
                        {
                            // The stored contours are not yet in the database; they are made
                            // invisible now, so they are appended hidden further down.
                            pl.Visible = false;
                        }

                        myTrans.Commit();
                    }

                    if ((res.Status == PromptStatus.Cancel) && (!isIslands))
                    {
                        return;
                    }

                    if (res.Status == PromptStatus.None)
                    {
                        jig.RemoveLastVertex(); // remove last telltale vertex
                    }
                    // Step 1 drags the leader. Each Enter cycles the mark type, with Type5
                    // wrapping to Type1 and Type2 becoming Type3; this relies on Type1 to Type5
                    // being consecutive integers.
                    jig.Step = 1;
                    PromptResult MLPointResultforLoop = ed.Drag(jig);
                    if (MLPointResultforLoop.Status == PromptStatus.Cancel)
                    {
                        return;
                    }

                    while (MLPointResultforLoop.Status == PromptStatus.None)
                    {
                        if (areaMarkObject.Type == AreaMarkType.Type5)
                        {
                            areaMarkObject.Type = AreaMarkType.Type1;
                        }
                        else
                        {
                            areaMarkObject.Type = (AreaMarkType)((int)(areaMarkObject.Type) + 1);
                        }

                        MLPointResultforLoop = ed.Drag(jig);
                        if (MLPointResultforLoop.Status == PromptStatus.Cancel)
                        {
                            return;
                        }
                    }

                    // Once the loop exits, the status is neither None nor Cancel, and the jig's
                    // point result becomes the leader's insertion point.
                    PromptPointResult MLPointresult = MLPointResultforLoop as PromptPointResult;
                    areaMarkObject.InsertionPoint = MLPointresult.Value;

                    // && binds tighter than ||, so this reads as (Enter ended picking and the
                    // contour has more than one vertex) or (contours were stored with islands on);
                    // otherwise nothing is added.
                    if ((res.Status == PromptStatus.None) && (contour.NumberOfVertices > 1)
                        || (islands.Count > 0) && (isIslands == true))
                    {

                        contour.TransformBy(Matrix3d.PlaneToWorld(((Autodesk.AutoCAD.Geometry.PlanarEntity)ucsPlane)));
                        areaMarkObject.SaveXProp(); // Save Privat Data into AreaMark Object entity

                        // The leader is appended in its own transaction, and its ObjectId is kept
                        // in id for EditEntityStyle at the end.
                        using (Transaction myTrans = tm.StartTransaction())
                        {
                            BlockTableRecord btr = (BlockTableRecord)myTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
                            id = btr.AppendEntity(mleader);
                            myTrans.AddNewlyCreatedDBObject(mleader, true);
                            myTrans.Commit();
                            acCurDb.TransactionManager.QueueForGraphicsFlush();
                        }

                        using (Transaction myTrans = tm.StartTransaction())
                        {
                            BlockTableRecord btr = (BlockTableRecord)myTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
                            // The stored contours, hidden earlier, are appended to the current
                            // space, so they persist as invisible entities.
                            foreach (Polyline poly in islands)
                            {
                                btr.AppendEntity(poly);
                                myTrans.AddNewlyCreatedDBObject(poly, true);
                            }
                            myTrans.Commit();
                            acCurDb.TransactionManager.QueueForGraphicsFlush();

                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else if (pr.StringResult.Equals("Inner")) // This jigger uses inner contour selecting. In this case ed.trace collection returns boundary around one point.
            {

                // Inner method: the same island question decides whether TraceBoundary also
                // returns inner loops.
                string keywordAsk = Telrarex.Properties.Resources.AM_DetectIslands + Telrarex.Properties.Resources.Yes + "/" + Telrarex.Properties.Resources.No + "]: ";
                var yesno = new PromptKeywordOptions(keywordAsk, "Yes No");
                pr = ed.GetKeywords(yesno);
                if (pr.Status != PromptStatus.OK)
                {
                    return;
                }
                if (pr.StringResult.Equals("Yes"))
                {
                    isIslands = true;
                }
                else
                {
                    isIslands = false;
                }


                var Result = ed.GetPoint(globalPointOpts);
                if (Result is PromptPointResult)
                {
                    PromptPointResult result = Result as PromptPointResult;
                    if (result.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    // TraceBoundary returns boundary objects around the picked point that are not
                    // in the database; with an empty result no mark is created.
                    DBObjectCollection objs = ed.TraceBoundary(result.Value, isIslands);
                    List<Polyline> sortedobjs = new List<Polyline>();
                    double TotalArea = 0.0;
                    if (objs.Count > 0)
                    {
                        using (Transaction tms = acDoc.TransactionManager.StartTransaction())
                        {
                            Polyline polyContour = new Polyline();
                            foreach (DBObject obj in objs)
                            {
                                sortedobjs.Add(obj as Polyline);

                            }
                            // The area is computed the same way as in the Points branch: the
                            // largest boundary minus all smaller ones. That largest boundary also
                            // becomes the jig's contour, with its first vertex as the base point.
                            sortedobjs.Sort((p1, p2) => p1.Area.CompareTo(p2.Area));
                            for (int i = 0; i < sortedobjs.Count - 1; i++)
                            {
                                TotalArea -= sortedobjs[i].Area;
                            }
                            TotalArea += sortedobjs[sortedobjs.Count - 1].Area;
                            polyContour = sortedobjs[sortedobjs.Count - 1];
                            AreaMarkJig jig = new AreaMarkJig(polyContour.GetPoint3dAt(0), polyContour, areaMarkObject);
                            areaMarkObject.TotalArea = TotalArea;
                            tms.Commit();

                            // The contour is already complete, so the jig starts directly at Step
                            // 1 for placing the leader.
                            jig.Step = 1;
                            PromptResult MLPointResultforLoop = ed.Drag(jig);
                            if (MLPointResultforLoop.Status == PromptStatus.Cancel)
                            {
                                return;
                            }

                            while (MLPointResultforLoop.Status == PromptStatus.None)
                            {
                                if (areaMarkObject.Type == AreaMarkType.Type5)
                                {
                                    areaMarkObject.Type = AreaMarkType.Type1;
                                }
                                else
                                {
                                    areaMarkObject.Type = (AreaMarkType)((int)(areaMarkObject.Type) + 1);
                                }

                                MLPointResultforLoop = ed.Drag(jig);
                                if (MLPointResultforLoop.Status == PromptStatus.Cancel)
                                {
                                    return;
                                }
                            }

                            PromptPointResult MLPointresult = MLPointResultforLoop as PromptPointResult;

                            areaMarkObject.InsertionPoint = MLPointresult.Value;

                            // Only the leader is appended in this branch; the traced polyline is
                            // not added. A contour with fewer than two vertices is disposed and
                            // the command ends.
                            if (polyContour.NumberOfVertices > 1)
                            {

                                polyContour.TransformBy(Matrix3d.PlaneToWorld(((Autodesk.AutoCAD.Geometry.PlanarEntity)ucsPlane)));
                                areaMarkObject.SaveXProp(); // Save Privat Data into AreaMark Object entity

                                using (Transaction myTrans = tm.StartTransaction())
                                {
                                    BlockTableRecord btr = (BlockTableRecord)myTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
                                    id = btr.AppendEntity(mleader);
                                    myTrans.AddNewlyCreatedDBObject(mleader, true);
                                    myTrans.Commit();
                                    acCurDb.TransactionManager.QueueForGraphicsFlush();
                                }
                            }
                            else
                            {
                                polyContour.Dispose();
                                return;
                            }
                        }

                    }
                }
            }
            else if (pr.StringResult.Equals("Contour"))
            {
                // Contour method: the selected objects together form one boundary loop for a solid
                // hatch placed in model space.
                PromptSelectionResult selRes = ed.GetSelection();
                ObjectId[] groupArray = selRes.Value.GetObjectIds();
                using (Transaction myTrans = acDoc.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)myTrans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForRead);
                    ObjectIdCollection myObjIdCol = new ObjectIdCollection();
                    BlockTableRecord btr = (BlockTableRecord)myTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    int nCnt = 1;
                    foreach (ObjectId objId in groupArray)
                    {
                        myObjIdCol.Add(objId);
                    }
                    Hatch acHatch = new Hatch();
                    acHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    // nCnt starts at 1, so the hatch gets color index 1.
                    acHatch.ColorIndex = nCnt++;
                    ObjectId hatchId = btr.AppendEntity(acHatch);

                    myTrans.AddNewlyCreatedDBObject(acHatch, false);

                    // Associative is set after the hatch is in the database and before the loop is
                    // appended, so the hatch is linked to the selected boundary objects.
                    acHatch.Associative = true;
                    acHatch.AppendLoop(HatchLoopTypes.Default, myObjIdCol);
                    acHatch.EvaluateHatch(true);

                    // The block record is downgraded to read before the draw order table is opened
                    // for writing.
                    btr.DowngradeOpen();
                    myObjIdCol.Add(hatchId);
                    DrawOrderTable acDrOrd = (DrawOrderTable)myTrans.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                    // The hatch and its boundary objects are all moved to the bottom of the draw
                    // order together.
                    acDrOrd.MoveToBottom(myObjIdCol);
                    myTrans.Commit();
                }
            }
            // id holds the leader's ObjectId when a branch appended one; otherwise it is still
            // ObjectId.Null.
            EditEntityStyle(acDoc, id, false);

        }

	}
}
