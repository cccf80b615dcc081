/*
 * Provides three interactive AutoCAD commands: one draws a section line from picked points or from
 * an existing open polyline, and two edit the stored properties of a separate-axis multileader
 * chosen beforehand. The point path wraps a temporary polyline in a Section and grows it vertex by
 * vertex through SectionJig inside a transaction that is always aborted. It then appends the
 * section to the current space in a second transaction, which commits only if PromptDirection is
 * not cancelled. The two edit commands read a Start/End keyword, require exactly one object in the
 * pickfirst set, wrap the MLeader in SeparateAxis, change one property, persist it with SaveXProp,
 * commit, and restore the pickfirst set in finally.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Ext = SPDSExtProxy.Ext;
using System.Windows.Forms;

using Telrarex.Entities;
using Telrarex.Helpers;
using Telrarex.Styles;


using Telrarex.Properties;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Create

        /// <summary>
        /// Создает сечение по контуру или по введенным точкам.
        /// </summary>
        [CommandMethod("TELRAREX", "sibSection", "sibSection_id", CommandFlags.Modal)]
        public static void CreateSection()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            Database db = acDoc.Database;

            //Менеджер шаблонов
            DWGTemplateManager.Instance.UseTemplateStyles(db, new object[] { DWGStyleType.TextStyle, "*" });

            //Менеджер транзакций
            TransactionManager tm = db.TransactionManager;

            //Текущая плоскость пользовательской системы координат
            Plane pl = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

            //Инициализация слоя
            EntityWrapper.InitLayer(acDoc.Database, StyleManager.GetDefaultStyle(typeof(Section)));

            //Общий масштаб
            double os = GetOverallScale(db);

            // choicePoints decides which prompt the loop issues next, starting with points. The
            // point prompt allows Enter (None status), which ends the loop; the entity prompt does
            // not. Passing true to AddAllowedClass makes the match exact, so only Polyline itself
            // is accepted.
            bool choicePoints= true;
            PromptPointOptions first = new PromptPointOptions(Telrarex.Properties.Resources.SpecifyFirstPointOnContourOrPolyline,"Polyline"){AllowNone = true};
            PromptEntityOptions contour = new PromptEntityOptions(Telrarex.Properties.Resources.SpecifyPolylineSectionOrPoints, "Points"){AllowNone =false};
            contour.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotAPolylineOrASection);
            contour.AddAllowedClass(typeof(Polyline), true);

            // The loop keeps going while the last prompt returned a value or a keyword; None or
            // Cancel from any later prompt ends the command.
            PromptResult pr = ed.GetPoint(first);
            // A keyword carries its text in StringResult, and the loop keeps running so the
            // prompt can be switched between points and polyline.
            while (pr.Status == PromptStatus.OK ||pr.Status ==PromptStatus.Keyword)
            {
                // sectionId stays ObjectId.Null unless the point path appends a section and
                // commits it in this pass; it is handed to EditEntityStyle at the end of the pass.
                ObjectId sectionId = ObjectId.Null;

                if (pr.Status == PromptStatus.OK)
                {
                    // GetPoint yields a PromptPointResult and GetEntity a PromptEntityResult, so
                    // the runtime type of pr tells which mode produced it.
                    if (pr is PromptPointResult)
                    {
                        //Точка пользователя в МСК
                        PromptPointResult ppr = pr as PromptPointResult;

                        //Создаем временную линию
                        Polyline line = new Polyline();

                        //Переносим ее в МСК заданную пользвоателем
                        line.TransformBy(Matrix3d.PlaneToWorld(pl));

                        //Создаем везьмер
                        Section sqItem = new Section(line) { OverallScale = os, Prefix = string.Empty, SheetNumber = string.Empty };
                        
                        //Выставляем номер
                        sqItem.Number = DesignationManager.ViewSectionDesignations.GetNextDesignation(sqItem.BaseEntity);
                        
                        //Загружаем его стили
                        sqItem.LoadDefaultsFromStyle();
                        //Точка выбранная пользователем на плоскости построения

                        Point3d p = new Point3d(pl, new Point2d(ppr.Value.X, ppr.Value.Y));

                        // p is built from only the X and Y of the picked value, taken as 2D
                        // coordinates on the UCS plane, so the section starts on that plane
                        // whatever Z was picked.
                        SectionJig jig = new SectionJig(p, sqItem);

                        // The first drag is made outside the transaction, and later drags are made
                        // inside it; the loop below decides what each result means.
                        PromptResult pr2 = ed.Drag(jig);

                        // This transaction is open only while the user drags and is then aborted,
                        // so nothing the jig touches in the database during dragging is kept.
                        using (Transaction tr = tm.StartTransaction())
                        {

                            // Each OK adds a vertex and each Error may remove one; any other
                            // status ends the loop. For example, three clicks followed by Enter
                            // call AddLastVertex three times and leave the loop with None.
                            while (pr2.Status == PromptStatus.OK || pr2.Status == PromptStatus.Error)
                            {
                                if (pr2.Status == PromptStatus.Error) 
                                {
                                    // An Error result carries a string. Only one that starts with
                                    // "U" undoes the last vertex; any other Error leaves the
                                    // vertices as they are and the jig is dragged again.
                                    if (pr2.StringResult.StartsWith("U")) jig.RemoveLastVertex();
                                }
                                if (pr2.Status == PromptStatus.OK) jig.AddLastVertex();
                                pr2 = ed.Drag(jig);
                            }
                            tr.Abort();
                        }

                        // On Cancel the last vertex is dropped before the count below is checked;
                        // None keeps every vertex.
                        if (pr2.Status == PromptStatus.Cancel) jig.RemoveLastVertex();

                        // A section needs at least two vertices and must end with Cancel or None.
                        // With one vertex, or any other status, the else branch frees the
                        // designation and ends the command.
                        if ((pr2.Status == PromptStatus.Cancel || pr2.Status == PromptStatus.None) && sqItem.BaseEntity.NumberOfVertices > 1)
                        {
                            using (Transaction tr = tm.StartTransaction())
                            {
                                // CurrentSpaceId is whichever space is active, model or layout, so
                                // the section goes where the user is drawing.
                                BlockTableRecord ms = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                                // The entity is appended and registered with the transaction
                                // before PromptDirection runs, so aborting below discards the
                                // append together with the direction.
                                sectionId = ms.AppendEntity(sqItem.BaseEntity);
                                tm.AddNewlyCreatedDBObject(sqItem.BaseEntity, true); 

                                if (PromptDirection(sqItem, ed, db))
                                {
                                    // A commit is paired with ClearReservation and an abort with
                                    // FreeReservation on the same designation manager that issued
                                    // the number.
                                    tr.Commit();
                                    DesignationManager.ViewSectionDesignations.ClearReservation();
                                }
                                else
                                {
                                    tr.Abort();
                                    DesignationManager.ViewSectionDesignations.FreeReservation();
                                    // Reset so that EditEntityStyle at the end of the pass
                                    // receives Null for a discarded section.
                                    sectionId = ObjectId.Null;
                                }
                            }
                        }
                        else
                        {
                            DesignationManager.ViewSectionDesignations.FreeReservation();
                            line.Dispose();
                            // return leaves the whole command, not just this pass, so no further
                            // prompt is shown after a drawing that is too short or was
                            // interrupted.
                            return;
                        }
                    }
                    else if (pr is PromptEntityResult)
                    {
                        PromptEntityResult entityResult = pr as PromptEntityResult;
                        using (Transaction tr = tm.StartTransaction())
                        {
                            // The polyline is opened for write because both branches change it. A
                            // closed polyline, or an object that is not a Polyline, is skipped,
                            // and the transaction is disposed without a commit.
                            Polyline contourPoly = entityResult.ObjectId.GetObject(OpenMode.ForWrite) as Polyline;
                            if( contourPoly!=null &&! contourPoly.Closed)
                            {
                            // The presence of this application's XData decides the action: a
                            // polyline without it becomes a section, and one with it has that data
                            // replaced.
                            ResultBuffer resBuf = contourPoly.GetXDataForApplication(TelrarexApp.AppName);

                            if (resBuf == null)
                            {
                                // The Section wraps the selected polyline itself, so the user's
                                // polyline becomes the section line, numbered from that polyline.
                                Section sqItem = new Section(contourPoly) { OverallScale = os, Prefix = string.Empty, Number = DesignationManager.ViewSectionDesignations.GetNextDesignation(contourPoly) };

                                //Загружаем его стили
                                sqItem.LoadDefaultsFromStyle();
                                // SaveXProp writes the section's properties onto the polyline
                                // inside this transaction, so they are kept only if the commit
                                // below runs.
                                sqItem.SaveXProp();
                            }
                            else
                            {
                                // The new buffer holds only the registered application name
                                // returned by RegAppName. AutoCAD clears an application's XData
                                // when it is assigned a buffer with just that name.
                                resBuf = new ResultBuffer { new TypedValue((Int32)DxfCode.ExtendedDataRegAppName, TelrarexApp.RegAppName(db)) };

                                contourPoly.XData = resBuf;
                            }
                            tr.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();
                            // ClearReservation runs in both branches, including the one that
                            // requested no new designation.
                            DesignationManager.ViewSectionDesignations.ClearReservation();
                            }
                        }
                    }

                }
                else if (pr.Status == PromptStatus.Keyword)
                {
                    // An unknown keyword leaves the current mode unchanged, so the same kind of
                    // prompt is shown again.
                    switch (pr.StringResult)
                    {
                        case "Polyline":
                            choicePoints = false;
                            break;
                        case "Points":
                            choicePoints = true;
                            break;
                        default:
                            break;
                    }
                }

                // The next prompt is issued before EditEntityStyle is called; its result is
                // checked by the while condition only after the style step.
                if (choicePoints) pr = ed.GetPoint(first);
                else pr = ed.GetEntity(contour);

                // A Cancel from the style step ends the command even if the prompt just issued
                // returned a value.
                if (EditEntityStyle(acDoc, sectionId, true) == PromptStatus.Cancel) break;
            }
        }

        /// <summary>
        /// Окно запроса обозначений и листа
        /// </summary>
        /// <param name="section"></param>
        /// <param name="ed"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private static bool PromptLabels(Section section, Editor ed, Database db)
        {
            // isEscKeyPressed becomes true as soon as the prefix prompt is accepted, so the method
            // returns true exactly when that first prompt returned OK, whatever happens later.
            bool isEscKeyPressed = false;
            PromptStringOptions pso = new PromptStringOptions(Telrarex.Properties.Resources.InputSectionPrefix) { AllowSpaces = true, UseDefaultValue = true, DefaultValue = "A" };
            PromptStringOptions pso2 = new PromptStringOptions(Telrarex.Properties.Resources.InputSectionNumber) { AllowSpaces = false, UseDefaultValue = true, DefaultValue = "1" };
            PromptStringOptions pso3 = new PromptStringOptions(Telrarex.Properties.Resources.InputSectionSheet) { AllowSpaces = false, UseDefaultValue = true, DefaultValue = "0" };
            // The prompts run in a fixed order: prefix, then number, then sheet. Each one is shown
            // only if the previous one returned OK.
            PromptResult pr = ed.DoPrompt(pso);
            if (pr.Status == PromptStatus.OK)
            {
                section.Prefix = pr.StringResult;
                // Each accepted value is saved and flushed at once. If the user accepts prefix "A"
                // and then cancels the number prompt, the prefix stays saved and the number is
                // left as it was.
                section.SaveXProp(); db.TransactionManager.QueueForGraphicsFlush();
                pr = ed.DoPrompt(pso2);
                isEscKeyPressed = true;
                if (pr.Status == PromptStatus.OK)
                {
                    section.Number = pr.StringResult;
                    section.SaveXProp(); db.TransactionManager.QueueForGraphicsFlush();
                    pr = ed.DoPrompt(pso3);
                    if (pr.Status == PromptStatus.OK)
                    {
                        section.SheetNumber = pr.StringResult;
                        section.SaveXProp(); db.TransactionManager.QueueForGraphicsFlush();
                    }
                }
            }
            return isEscKeyPressed;
        }

        /// <summary>
        /// Окно запроса направления из сечения
        /// </summary>
        /// <param name="section"></param>
        /// <param name="ed"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private static bool PromptDirection(Section section, Editor ed, Database db)
        {
            // The base point is the last vertex, and rubber-banding from it is enabled only with
            // two or more vertices. NullResponseAccepted lets Enter end the drag with a None
            // status.
            JigPromptPointOptions dir = new JigPromptPointOptions
            {
                UserInputControls =
                (UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted),
                UseBasePoint = section.BaseEntity.NumberOfVertices >= 2,
                BasePoint = section.BaseEntity.GetPoint3dAt(section.BaseEntity.NumberOfVertices - 1),
                Message = Telrarex.Properties.Resources.SpecifySectionLookDirection
            };
            // SectionDirectionJig updates the section while the user drags the look direction.
            SectionDirectionJig direction = new SectionDirectionJig(section, dir);
            PromptResult pr = ed.Drag(direction);
            // Only Cancel counts as refusal; OK and None both save the section and return true,
            // which makes CreateSection commit.
            if (pr.Status != PromptStatus.Cancel)
            {
                section.SaveXProp(); db.TransactionManager.QueueForGraphicsFlush();
                return true;
            }
            return false;
        }
        #endregion Create
        #region Edit

        /// <summary>
        /// Маркеры измерений разделенной оси
        /// </summary>
        [CommandMethod("TELRAREX", "sibSAOrientationMarkerEdit", "sibSAOrientationMarkerEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void EditAxisOrientationMarkerSelection()
        {
            // The editor and the document come from the same active document; db is fetched but
            // not used afterwards.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;

            // pr is kept for the whole command. Later, pr.StringResult.StartsWith("S") sends each
            // change to the first end for Start and to the second end otherwise.
            PromptKeywordOptions pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SAEnterOption, @"Start End"); ;
            PromptResult pr = ed.GetKeywords(pko);

            if (pr.Status != PromptStatus.OK) return;

            // SelectImplied reads the pickfirst set that CommandFlags.UsePickSet keeps. With no
            // preselection the command returns before try, so the finally block does not run.
            PromptSelectionResult iPrSel = ed.SelectImplied();
            if (iPrSel.Status != PromptStatus.OK) return;
            try
            {
                // The id is read before the count is checked, and it is used only when exactly one
                // object was preselected.
                ObjectId leaderId = iPrSel.Value[0].ObjectId;

                if (iPrSel.Value.Count > 1)
                {
                    ed.WriteMessage(Telrarex.Properties.Resources.OGPSelectOneEntity);
                    // EditCommandBreakException serves as the exit signal. It is caught below, and
                    // the finally block still restores the selection.
                    throw new EditCommandBreakException();
                }

                pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SAOrientMarkerOptions, "01 02 03 04 05");

                PromptResult endOfEdit = ed.GetKeywords(pko);
                if (endOfEdit.Status != PromptStatus.OK)
                {
                    // Regen redraws the drawing before the command leaves because the options
                    // prompt was cancelled.
                    ed.Regen();
                    throw new EditCommandBreakException();
                }

                if (endOfEdit.StringResult == "01")
                {
                    PromptResult nameOfAxis = ed.GetString(Telrarex.Properties.Resources.OGPInputAxisName);

                    // The name is applied only if the prompt returned OK and
                    // SeparateAxisJig.IsStringAcceptable approves it; otherwise nothing is
                    // changed.
                    if (nameOfAxis.Status == PromptStatus.OK  && SeparateAxisJig.IsStringAcceptable( nameOfAxis.StringResult))
                    {
                        // If Commit is not reached, disposing the transaction aborts it, so an
                        // exception leaves the leader untouched.
                        Transaction tr = acDoc.TransactionManager.StartTransaction();

                        using (tr)
                        {
                            // The cast requires the preselected object to be an MLeader. Only
                            // EditCommandBreakException is caught, so any other exception leaves
                            // the command.
                            MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                            SeparateAxis sa = new SeparateAxis(ml);
                            if (pr.StringResult.StartsWith("S"))
                                sa.OrientationMarkerNameFirst = nameOfAxis.StringResult;
                            else
                                sa.OrientationMarkerNameSecond = nameOfAxis.StringResult;
                            // SaveXProp must run before Commit to persist the changed property on
                            // the leader.
                            sa.SaveXProp();
                            tr.Commit();
                        }
                    }
                }

                if (endOfEdit.StringResult == "02")
                {
                    // Any string the user enters, including an empty one, is stored as the suffix
                    // without further checks.
                    PromptResult numOrName = ed.GetString(Resources.GPEnterIndex);

                    if (numOrName.Status == PromptStatus.OK )
                    {
                        Transaction tr = acDoc.TransactionManager.StartTransaction();

                        using (tr)
                        {
                            MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                            SeparateAxis sa = new SeparateAxis(ml);
                            if (pr.StringResult.StartsWith("S"))
                                sa.OrientationMarkerSuffixFirst = numOrName.StringResult;
                            else
                                sa.OrientationMarkerSuffixSecond = numOrName.StringResult;
                            sa.SaveXProp();
                            tr.Commit();
                        }
                    }
                }

                if (endOfEdit.StringResult == "03")
                {
                    PromptKeywordOptions pko2 = new PromptKeywordOptions(Resources.SAEnterDecorationType, @"01 02");
                    PromptResult pr2 = ed.GetKeywords(pko2);

                    if (pr2.Status == PromptStatus.OK)
                    {
                        Transaction tr = acDoc.TransactionManager.StartTransaction();

                        using (tr)
                        {
                            MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                            SeparateAxis sa = new SeparateAxis(ml);
                            if (pr.StringResult.StartsWith("S"))
                            {
                                // Keyword "01" selects Simple, and any other accepted keyword
                                // selects TwoCircles.
                                if (pr2.StringResult.StartsWith("01"))
                                    sa.MarkerDecorationOrientation1 = SAMarkerDecoration.Simple;
                                else
                                    sa.MarkerDecorationOrientation1 = SAMarkerDecoration.TwoCircles;
                            }
                            else
                            {
                                if (pr2.StringResult.StartsWith("01"))
                                    sa.MarkerDecorationOrientation2 = SAMarkerDecoration.Simple;
                                else
                                    sa.MarkerDecorationOrientation2 = SAMarkerDecoration.TwoCircles;
                            }
                            sa.SaveXProp();
                            tr.Commit();
                        }
                    }
                }

                if (endOfEdit.StringResult == "04")
                {
                    Transaction tr = acDoc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                        SeparateAxis sa = new SeparateAxis(ml);
                        // Negating flips the marker offset to the other side: 5 becomes -5, and a
                        // zero offset stays zero.
                        if (pr.StringResult.StartsWith("S"))
                            sa.OrientationMarkerOffsetFirst = -sa.OrientationMarkerOffsetFirst;
                        else
                            sa.OrientationMarkerOffsetSecond = -sa.OrientationMarkerOffsetSecond;
                        sa.SaveXProp();
                        tr.Commit();
                    }
                }

                if (endOfEdit.StringResult == "05")
                {
                    Transaction tr = acDoc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                        SeparateAxis sa = new SeparateAxis(ml);
                        // Setting the offset to 0 is what option 03 of sibSAEdit looks for; it
                        // sets a zero offset back to the style minimum.
                        if (pr.StringResult.StartsWith("S"))
                            sa.OrientationMarkerOffsetFirst = 0;
                        else
                            sa.OrientationMarkerOffsetSecond = 0;
                        sa.SaveXProp();
                        tr.Commit();

                    }
                }
                // Regen makes the changed leader redraw with the new properties.
                ed.Regen();
                return;
            }
            catch (EditCommandBreakException)
            {
                return;
            }
            finally
            {
                // finally restores the preselected objects as the pickfirst set, so the same
                // leader stays selected after a normal return or a break.
                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in iPrSel.Value.GetObjectIds())
                {
                    ids.Add(id);
                }

                ObjectId[] resultArray = new ObjectId[ids.Count];
                ids.CopyTo(resultArray, 0);

                ed.SetImpliedSelection(resultArray);
            }
        }

        /// <summary>
        /// Метод редактирования свойств выноски разделенной осевой линии
        /// </summary>
        [CommandMethod("TELRAREX", "sibSAEdit", "sibSAEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void EditAxisSelection()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;

            PromptKeywordOptions pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SAEnterOption, @"Start End");
            PromptResult pr = ed.GetKeywords(pko);

            if (pr.Status != PromptStatus.OK) return;

            PromptSelectionResult iPrSel = ed.SelectImplied();
            if (iPrSel.Status != PromptStatus.OK) return;
            try
            {

                ObjectId leaderId = iPrSel.Value[0].ObjectId;

                if (iPrSel.Value.Count > 1)
                {
                    ed.WriteMessage(Telrarex.Properties.Resources.OGPSelectOneEntity);
                    throw new EditCommandBreakException();
                }

                // sibSAEdit follows the same preamble as the orientation-marker command but offers
                // four editing options.
                pko = new PromptKeywordOptions(Telrarex.Properties.Resources.SAEditOptions, @"01 02 03 04");

                PromptResult endOfEdit = ed.GetKeywords(pko);
                if (endOfEdit.Status != PromptStatus.OK)
                {
                    ed.Regen();
                    throw new EditCommandBreakException();
                }

                if (endOfEdit.StringResult == "01")
                {

                    Transaction tr = acDoc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                        SeparateAxis sa = new SeparateAxis(ml);
                        // The marker count is capped at three: 1 becomes 2, 2 becomes 3, and 3
                        // stays 3.
                        if (sa.NumberOfMarkers <= 2) sa.NumberOfMarkers += 1;

                        sa.SaveXProp();
                        tr.Commit();
                    }
                }

                if (endOfEdit.StringResult == "02")
                {
                    Transaction tr = acDoc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                        SeparateAxis sa = new SeparateAxis(ml);
                        // The marker count is floored at one: 3 becomes 2, 2 becomes 1, and 1
                        // stays 1.
                        if (sa.NumberOfMarkers >= 2) sa.NumberOfMarkers -= 1;

                        sa.SaveXProp();
                        tr.Commit();
                    }
                }

                if (endOfEdit.StringResult == "03")
                {
                    Transaction tr = acDoc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                        SeparateAxis sa = new SeparateAxis(ml);
                        if (pr.StringResult.StartsWith("S"))
                        {
                            // Only a zero offset is replaced by the style's
                            // MinOrientationMarkerOffset; a nonzero offset on either end is left
                            // as it is.
                            if (sa.OrientationMarkerOffsetFirst == 0)
                                sa.OrientationMarkerOffsetFirst = (sa.Style as SeparateAxisStyle).MinOrientationMarkerOffset;
                        }
                        else
                        {
                            if (sa.OrientationMarkerOffsetSecond == 0)
                                sa.OrientationMarkerOffsetSecond = (sa.Style as SeparateAxisStyle).MinOrientationMarkerOffset;
                        }
                        sa.SaveXProp();
                        tr.Commit();
                    }
                }

                if (endOfEdit.StringResult == "04")
                {
                    // The marker count is read in its own read-only transaction, which is
                    // committed before the keyword prompts, so no transaction stays open while the
                    // user answers.
                    int markerNum=0;

                    Transaction tr = acDoc.TransactionManager.StartTransaction();
                    using (tr)
                    {
                        MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForRead);
                        SeparateAxis sa = new SeparateAxis(ml);
                        markerNum = sa.NumberOfMarkers;
                        tr.Commit();
                    }

                    // With a single marker there is nothing to choose, so the prompt goes straight
                    // to the decoration type for marker 1.
                    if (markerNum == 1)
                    {
                        //Кружок или два кружка с горизонтальной линией внутри
                        PromptKeywordOptions pko3 = new PromptKeywordOptions(Resources.SAEnterDecorationType, @"01 02");

                        PromptResult pr4 = ed.GetKeywords(pko3);

                        if (pr4.Status == PromptStatus.OK)
                        {
                            tr = acDoc.TransactionManager.StartTransaction();

                            using (tr)
                            {
                                MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                                SeparateAxis sa = new SeparateAxis(ml);

                                if (pr4.StringResult.StartsWith("01"))
                                {
                                    sa.MarkerDecoration1 = SAMarkerDecoration.Simple;
                                }
                                else
                                {
                                    sa.MarkerDecoration1 = SAMarkerDecoration.TwoCircles;
                                }

                                sa.SaveXProp();
                                tr.Commit();
                            }
                        }
                    }
                    else
                    {
                        PromptKeywordOptions promptOpt;

                        // A count of 2 offers two markers, and any other count offers three.
                        if (markerNum == 2) promptOpt = new PromptKeywordOptions(Resources.SAChooseMarker2, @"01 02");
                        else promptOpt = new PromptKeywordOptions(Resources.SAChooseMarker3, @"01 02 03");

                        PromptResult pr3 = ed.GetKeywords(promptOpt);
                        if (pr3.Status == PromptStatus.OK)
                        {
                            PromptKeywordOptions pko3 = new PromptKeywordOptions(Resources.SAEnterDecorationType, @"01 02");

                            PromptResult pr4 = ed.GetKeywords(pko3);

                            if (pr4.Status == PromptStatus.OK)
                            {
                                tr = acDoc.TransactionManager.StartTransaction();

                                using (tr)
                                {
                                    MLeader ml = (MLeader)tr.GetObject(leaderId, OpenMode.ForWrite);
                                    SeparateAxis sa = new SeparateAxis(ml);

                                    // Only the marker whose number matches pr3 gets the new
                                    // decoration; the other markers keep theirs.
                                    if (pr3.StringResult == "01")
                                    {
                                        if (pr4.StringResult.StartsWith("01"))
                                        {
                                            sa.MarkerDecoration1 = SAMarkerDecoration.Simple;
                                        }
                                        else
                                        {
                                            sa.MarkerDecoration1 = SAMarkerDecoration.TwoCircles;
                                        }
                                    }

                                    if (pr3.StringResult == "02")
                                    {
                                        if (pr4.StringResult.StartsWith("01"))
                                        {
                                            sa.MarkerDecoration2 = SAMarkerDecoration.Simple;
                                        }
                                        else
                                        {
                                            sa.MarkerDecoration2 = SAMarkerDecoration.TwoCircles;
                                        }
                                    }

                                    if (pr3.StringResult == "03")
                                    {
                                        if (pr4.StringResult.StartsWith("01"))
                                        {
                                            sa.MarkerDecoration3 = SAMarkerDecoration.Simple;
                                        }
                                        else
                                        {
                                            sa.MarkerDecoration3 = SAMarkerDecoration.TwoCircles;
                                        }
                                    }

                                    sa.SaveXProp();
                                    tr.Commit();
                                }
                            }
                        }

                    }

                }

                // Every option leads here, whether it changed anything or not, so the leader is
                // always redrawn before the selection is restored.
                ed.Regen();
                return;
            }
            catch (EditCommandBreakException)
            {
                return;
            }
            finally
            {
                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in iPrSel.Value.GetObjectIds())
                {
                    ids.Add(id);
                }

                ObjectId[] resultArray = new ObjectId[ids.Count];
                ids.CopyTo(resultArray, 0);

                ed.SetImpliedSelection(resultArray);
            }
        }
        #endregion Edit
    }
}
