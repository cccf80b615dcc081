/*
 * Implements the drawing commands that place axis, specification, leader, view and label
 * annotations, plus the dictionary and style dialogs. The creation commands share one path. They
 * apply the template text styles and the layer of the default style, wrap a new database entity in
 * its Telrarex wrapper, and load style defaults and the overall scale. The user then places the
 * entity with an editor.Drag jig, and a transaction appends it to the current space, usually
 * followed by the style editor. The static list _defaultStageLeaderTexts carries text lines from
 * one stage leader to the next. View and label numbers come from DesignationManager, whose
 * reservation is cleared after an object is created and freed when the command is abandoned.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Telrarex.Entities;
using Telrarex.Common;
using Telrarex.Styles;
using Telrarex.UI;
using Telrarex.Helpers;
using TextEditor = Telrarex.Common.TextEditor;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        #region Специальные оси

        /// <summary>
        /// Создает выносную ось (линейная или радиальная)
        /// </summary>
        [CommandMethod("TELRAREX", "sibSeparateAxis", "sibSeparateAxis_id", CommandFlags.Modal)]
        public static void CreateSeparateAxis()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            var db = doc.Database;

            var options = new PromptKeywordOptions(Properties.Resources.SAEnterType, "Linear Radial");
            var pkr = editor.GetKeywords(options);
            if (pkr.Status != PromptStatus.OK) return;

            // Keyword prompts return one of the listed words, so the first letter tells them
            // apart: "Radial" gives isRadial true, "Linear" gives false.
            bool isRadial = pkr.StringResult.StartsWith("R");

            // Computed once and reused for every axis placed in this run of the command.
            var overallScale = GetOverallScale(db);

            // цикл создания нескольких выносных осей
            ObjectId entId;
            // Each pass places one axis; the loop ends when a prompt or drag is not completed, or
            // when the style editor that follows each placement is cancelled.
            do
            {
                entId = ObjectId.Null;

                // Rebuilt each pass from the current UCS origin and axes, so a UCS change between
                // axes is picked up.
                Plane plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);

                // AllowNone lets Enter end the command: a None result fails the OK test below and
                // breaks the loop.
                var pointResult = editor.GetPoint(!isRadial ?
                    new PromptPointOptions(Properties.Resources.EnterStartPoint) { AllowNone = true } :
                    new PromptPointOptions(Properties.Resources.SAEnterCenterPoint) { AllowNone = true });

                // Read straight after the point prompt so it holds the snap of the picked point;
                // it is used later only for linear axes.
                PointRef sourceRef = SnapManager.PointRef;

                if (pointResult.Status != PromptStatus.OK) break;

                // Template text styles and the layer of the default SeparateAxis style are
                // prepared only after a point was actually given.
                DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
                EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(SeparateAxis)));

                // The X and Y of the picked point are taken as coordinates in the UCS plane and
                // turned into a world point on that plane, so any Z of the pick is dropped.
                var jig = new SeparateAxisJig(new Point3d(plane, new Point2d(pointResult.Value.X, pointResult.Value.Y)), (ISeparateAxisStyle)StyleManager.GetDefaultStyle(typeof(SeparateAxis)),
                    overallScale, plane, isRadial);

                var jigResult = editor.Drag(jig);
                if (jigResult.Status != PromptStatus.OK) break;

                // A radial axis takes a second drag with jig.Step set to 1; cancelling either drag
                // ends the command without adding anything.
                if (isRadial)
                {
                    jig.Step = 1;
                    jigResult = editor.Drag(jig);
                    if (jigResult.Status != PromptStatus.OK) break;
                }

                var entity = jig.BaseEntity;

                var sa = jig.GetSeparateAxis(entity);
                // Only radial axes take the bulge computed by the jig.
                if (isRadial)
                    sa.Bulge = jig.GetBulge();

                // Style defaults are loaded and the extended properties written before the entity
                // is appended, so it enters the database with them.
                sa.LoadDefaultsFromStyle();
                sa.SaveXProp();

                Transaction trans = doc.TransactionManager.StartTransaction();
                using (trans)
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    entId = btr.AppendEntity(entity);
                    trans.AddNewlyCreatedDBObject(entity, true);

                    // MarkerPoint is assigned inside the transaction, after the entity has an
                    // ObjectId in the current space.
                    sa.MarkerPoint = jig.GetMarkerPoint();

                    // Only a linear axis is associated with the snap reference of its start point;
                    // radial axes stay unassociated.
                    if (!isRadial)
                        SnapManager.Associate(entity.ObjectId, sourceRef);

                    trans.Commit();
                    doc.TransactionManager.QueueForGraphicsFlush();
                }
                // прервано - выходим из цикла
            } while (EditEntityStyle(doc, entId, true) != PromptStatus.Cancel);
        }

        #endregion

        #region Экспликация

        /// <summary>
        /// Создает экспликацию основной надписи
        /// </summary>
        [CommandMethod("TELRAREX", "sibTechnicalNotes", "sibTechnicalNotes_id", CommandFlags.Modal)]
        public static void CreateSpecifications()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;

            // The UCS plane orients the new MText below; the picked point is used as given.
            Plane plane = new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);
            var transMan = doc.Database.TransactionManager;

            // Unlike the other commands, styles and layer are set up before the prompt, so they
            // are applied even if the user then cancels.
            DWGTemplateManager.Instance.UseTemplateStyles(doc.Database, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(Specifications)));

            var pointResult = editor.GetPoint(new PromptPointOptions(Properties.Resources.SpecifySpecificationsLocation));

            // A GetPoint result is always a PromptPointResult, so only the OK status decides
            // whether anything is created.
            if (pointResult.Status == PromptStatus.OK && pointResult is PromptPointResult)
            {
                var point = pointResult as PromptPointResult;

                // Создание MText от экспликации для передачи в редактор многострочного текста
                MText mtext = new MText();
                mtext.SetDatabaseDefaults();
                mtext.Annotative = AnnotativeStates.True;
                // The plane-to-world transform lays the text on the UCS plane before its location
                // is set to the picked point.
                mtext.TransformBy(Matrix3d.PlaneToWorld(plane));
                mtext.Location = point.Value;

                // The wrapper puts style defaults and the overall scale onto this MText before the
                // jig moves it.
                Specifications specs = new Specifications(mtext);
                specs.LoadDefaultsFromStyle();
                specs.OverallScale = GetOverallScale(doc.Database);

                // Создаем значение по умолчанию перед вызовом редактора, т.к. без переданного значения он не вызовется
                mtext.Contents = "\\pxi-2,l2;1.\t";

                // Создал и перемещаем экспликацию при помощи джига
                var jig = new SpecificationsJig(specs);

                var jigResult = editor.Drag(jig); // каждый шаг рисую объект по курсору и запрашиваю его координаты

                // If the drag is not accepted, the MText is never added to the database and the
                // command ends without output.
                if (jigResult.Status == PromptStatus.OK)
                {
                    TextHintsForm.ShowModeless();
                    // When InvokeMTextEditor returns false, the AutoCAD interactive MText editor
                    // is run on the same unmanaged object instead.
                    if (!TextEditor.InvokeMTextEditor(specs.BaseEntity))
                        UpgradeHelper.ACAD.acedEditMTextInteractive(mtext.UnmanagedObject, true, true); // команда редактирования текста

                    // Saved after editing, once the final contents are in place.
                    specs.SaveXProp();

                    // Создаем экспликацию в базе
                    using (Transaction transaction = transMan.StartTransaction())
                    {
                        // The hints form opened before editing is closed only here, after the
                        // editor has returned and before the entity is appended.
                        TextHintsForm.Close();

                        // Opened through the database transaction manager; the surrounding
                        // transaction's commit writes the new entity.
                        BlockTableRecord btr = (BlockTableRecord)transMan.GetObject(
                            doc.Database.CurrentSpaceId, OpenMode.ForWrite, false);

                        btr.AppendEntity(specs.BaseEntity); // добавить объект в базу
                        transMan.AddNewlyCreatedDBObject(specs.BaseEntity, true); // сообщаем, что объект создан

                        transaction.Commit(); // сохранить
                    }
                }
            }
        }

        #endregion

        #region Техсловарь

        /// <summary>
        /// Opens the modeless text hints form with its default settings; no CommandMethod attribute
        /// is attached here.
        /// </summary>
        public static void ShowTechnicalDictionary()
        {
            TextHintsForm.ShowModeless();
        }

        [CommandMethod("TELRAREX", "sibEditDictionary", "sibEditDictionary_id", CommandFlags.Modal)]
        public static void EditUserDictionary()
        {
            // Shown modally, so the command waits until the dictionary form is closed.
            var dlg = new DictionaryForm();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);
        }

        #endregion

        #region ИСО

        /// <summary>
        /// Вызывает редактор текста для выделенной экспликации
        /// </summary>
        /// <returns></returns>
        public static bool EditSpecifications()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.
                Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Autodesk.AutoCAD.ApplicationServices.
                Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Only the pickfirst set is examined; with nothing preselected there is nothing to do.
            var psr = editor.SelectImplied();
            if (psr.Status != PromptStatus.OK) return false;

            // Becomes true as soon as any preselected object is wrapped as Specifications; the
            // scan then stops.
            bool result = false;

            // Выбираем первую попавшуюся экспликацию и вызываем для нее редактирование
            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                foreach (ObjectId id in psr.Value.GetObjectIds())
                {
                    try
                    {
                        // Opened for read with erased objects refused and locked layers forced
                        // open; an object that throws while opening or wrapping is skipped by the
                        // empty catch.
                        DBObject dbObj = tr.GetObject(id, OpenMode.ForRead, false, true);
                        var entWrapper = EntityWrapper.GetWrapper(dbObj as Entity);
                        if (entWrapper != null && entWrapper is Specifications)
                        {
                            result = true;
                            break;
                        }
                    }
                    catch (System.Exception) { }
                }
                // Commit only closes the read-only opens; nothing is modified.
                tr.Commit();
            }

            // The return value reports whether a specification was preselected; the hints form
            // opens only in that case.
            if (result == true)
            {
                TextHintsForm.ShowModeless();
            }

            return result;
        }

        #endregion

        #region Выноска изменения

        /// <summary>
        /// Вызывает редактор текста для выделенной выноски изменения
        /// </summary>
        /// <returns></returns>
        public static bool EditStageLeader()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.
                Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Autodesk.AutoCAD.ApplicationServices.
                Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Same pickfirst scan as EditSpecifications, but matching StageLeader wrappers.
            var psr = editor.SelectImplied();
            if (psr.Status != PromptStatus.OK) return false;

            bool result = false;

            // Выбираем первую попавшуюся выноску и вызываем для нее редактирование
            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                foreach (ObjectId id in psr.Value.GetObjectIds())
                {
                    try
                    {
                        DBObject dbObj = tr.GetObject(id, OpenMode.ForRead, false, true);
                        var entWrapper = EntityWrapper.GetWrapper(dbObj as Entity);
                        if (entWrapper != null && entWrapper is StageLeader)
                        {
                            result = true;
                            break;
                        }
                    }
                    catch (System.Exception) { }
                }
                tr.Commit();
            }

            if (result == true)
            {
                // Auto-numbering in the hints form is switched off for stage leader text.
                TextHintsForm.ShowModeless(f => f.AutoNumbering = false);
            }

            return result;
        }

        /// <summary>
        /// Lets the user edit the text of a stage leader already in the database, then remembers
        /// its lines as defaults for the next leader; it opens the MLeader for write in its own
        /// transaction.
        /// </summary>
        private static void StageLeaderEditTextInteractive(ObjectId idSL)
        {
            using (Transaction tr = idSL.Database.TransactionManager.StartTransaction())
            {
                MLeader SLEntity = (MLeader)tr.GetObject(idSL, OpenMode.ForWrite);
                using (MText mtext = SLEntity.MText)
                {
                    // The location is kept so the text can be put back at the same spot after
                    // editing.
                    Point3d SLTempPoint = mtext.Location;
                    try
                    {
                        // With content set to none, the flush and Draw redraw the leader without
                        // its text while the editor is open.
                        SLEntity.ContentType = ContentType.NoneContent;
                        tr.TransactionManager.QueueForGraphicsFlush();
                        var doc = Autodesk.AutoCAD.ApplicationServices.
                            Core.Application.DocumentManager.MdiActiveDocument;
                        SLEntity.Draw();

                        // Запускаем редактор и ждем завершения его работы, прежде чем закоментировать текст выноски
                        TextHintsForm.ShowModeless(f => f.AutoNumbering = false);
                        // The hints form is opened before the editor and closed after it returns.
                        TextEditor.InvokeMTextEditor(mtext);

                        TextHintsForm.Close();
                    }
                    finally
                    {
                        // Runs even if the editor throws, restoring MText content, the saved
                        // location and the edited text, so the leader is not left without content.
                        SLEntity.ContentType = ContentType.MTextContent;
                        mtext.Location = SLTempPoint;
                        SLEntity.MText = mtext;
                    }
                }

                // Реквизиты по умолчанию для следующей выноски
                if (_defaultStageLeaderTexts == null)
                    _defaultStageLeaderTexts = new List<string>();
                else
                    _defaultStageLeaderTexts.Clear();

                // The list is reset and refilled from a wrapper over the edited MLeader, so
                // CreateStageLeader next starts from these lines.
                StageLeader wrapper = new StageLeader(SLEntity);
                foreach (string text in wrapper.TextLines)
                    _defaultStageLeaderTexts.Add(text);

                tr.Commit();
            }
        }

        /// <summary>
        /// Создает выноску изменения Multi-Leader Object
        /// </summary>
        [CommandMethod("TELRAREX", "sibStageLeader", "sibStageLeader_id", CommandFlags.Modal)]
        public static void CreateStageLeader()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            Database db = doc.Database;

            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(StageLeader)));

            // Text height 2.5 and no dogleg or landing are set on the entity before the style
            // defaults are loaded.
            var SLEntity = new MLeader();
            SLEntity.SetDatabaseDefaults(db);
            SLEntity.Annotative = AnnotativeStates.True;
            using (MText mtext = new MText())
            {
                mtext.SetDatabaseDefaults(db);
                SLEntity.MText = mtext;
            }
            SLEntity.TextHeight = 2.5;
            SLEntity.EnableDogleg = false;
            SLEntity.EnableLanding = false;
            SLEntity.SetPlane(new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));

            StageLeader SL = new StageLeader(SLEntity);
            SL.SetToDefault();
            SL.Style = StyleManager.GetDefaultStyle(SL.GetType());
            SL.LoadDefaultsFromStyle();
            // The first stage leader after the list is created starts from the resource default
            // text; later ones reuse the lines cached by StageLeaderEditTextInteractive.
            if (_defaultStageLeaderTexts == null)
                _defaultStageLeaderTexts = new List<string>(new string[] { Properties.Resources.DefaultLeaderText });

            SL.TextLines.Clear();
            _defaultStageLeaderTexts.ForEach(new Action<string>(s => SL.TextLines.Add(s)));
            // Guarantees at least one text line, for example when the cached list is empty.
            if (SL.TextLines.Count == 0)
                SL.TextLines.Add("");

            // Checked after the style defaults are loaded, so the scale follows the final
            // annotative state.
            if (SL.BaseEntity.Annotative != AnnotativeStates.False)
                SL.OverallScale = GetOverallScale(db);

            SL.SaveXProp();

            // Создаем стрелку выноски при помощи джига
            var jig = new StageLeaderJig(SLEntity);

            // Only the first drag's snap reference is kept, since that drag picks the connection
            // point.
            bool isFirstLeader = true;
            PointRef sourceRef = null;
            PromptResult jigRes;

            do
            {
                // Before the points are ready, the prompt asks for the connection point and offers
                // Convert; afterwards it asks for the text location with a rubber band from the
                // last point and offers Undo. Both accept Enter.
                if (jig.PointsReady == false) jig.PromptOptions = new JigPromptPointOptions(Properties.Resources.PickConnectionPoint) { UserInputControls = UserInputControls.NullResponseAccepted, Keywords = { "Convert" } };
                else jig.PromptOptions = new JigPromptPointOptions(Properties.Resources.SpecifyTextBlockLocationUndo, "Undo") { UserInputControls = UserInputControls.NullResponseAccepted, UseBasePoint = true, BasePoint = jig.LastPoint };

                jigRes = editor.Drag(jig);

                if (isFirstLeader)
                {
                    // Запоминаем привязку первой точки выноски
                    sourceRef = SnapManager.PointRef;
                    isFirstLeader = false;
                }

                // Trace: the first accepted pick reaches the OK case below, commits the leader and
                // sets PointsReady; the next OK or Enter lands here, appends the leader,
                // associates it with the first snap and opens its text for editing, which ends the
                // command.
                if (jig.PointsReady && (jigRes.Status == PromptStatus.OK || jigRes.Status == PromptStatus.None))
                {
                    // создание выноски
                    ObjectId entId = ObjectId.Null;
                    Transaction trans = doc.Database.TransactionManager.StartTransaction();
                    using (trans)
                    {
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        entId = btr.AppendEntity(SLEntity);
                        trans.AddNewlyCreatedDBObject(SLEntity, true);

                        // Ассоциируем выноску с первой точкой в только что сохраненном макете
                        SnapManager.Associate(SLEntity.ObjectId, sourceRef);

                        trans.Commit(); // сохранить
                    }

                    // Редактируем текст
                    if (!entId.IsNull) StageLeaderEditTextInteractive(entId);
                    return;
                }
                else
                {
                    switch (jigRes.Status)
                    {
                        case PromptStatus.Keyword:
                            switch (jigRes.StringResult)
                            {
                                // ArrowType and Undo jump to the loop test, which repeats the
                                // prompt because the status is Keyword.
                                case "ArrowType":
                                    continue;

                                case "Undo":
                                    jig.UndoLeader();
                                    continue;

                                case "Convert":
                                    // Convert hands over to ConvertStageLeader and ends this
                                    // command without adding the leader.
                                    ConvertStageLeader();
                                    return;
                            }
                            break;

                        case PromptStatus.OK:
                            if (!jig.PointsReady)
                            {
                                jig.CommitLastLeader();
                                jig.PointsReady = true;
                            }
                            break;

                        case PromptStatus.None:
                            // Enter before the points are ready finishes the point stage only if
                            // the jig already holds at least one point; with none, the prompt
                            // simply repeats.
                            if (!jig.PointsReady && jig.GetPointsCount() > 0)
                                jig.PointsReady = true;
                            break;
                    }
                }
            } while (jigRes.Status != PromptStatus.Cancel);
        }

        public static void ConvertStageLeader()
        {
            ConvertSDDCLeader();
        }

        #endregion

        /// <summary>
        /// Удаляет неиспользуемые стили
        /// </summary>
        [CommandMethod("TELRAREX", "sibPurgeStyles", "sibPurgeStyles_id", CommandFlags.Modal)]
        public static void PurgeStyles()
        {
            // Does nothing when no StyleManager instance exists.
            if (StyleManager.Instance != null)
                StyleManager.Instance.PurgeUnusedStyles(Application.DocumentManager.MdiActiveDocument.Database);
        }

        /// <summary>
        /// Показ формы таблицы стилей
        /// </summary>
        [CommandMethod("TELRAREX", "sibStyles", "sibStyles_id", CommandFlags.Modal)]
        public static void StylesForm()
        {
            // Any exception from loading styles or showing the dialog is caught and ends the
            // command without a message.
            try
            {
                // загружаем стили
                StyleManager.Instance.LoadStyles(true);
                // показываем окно диалога
                if (_stylesForm == null || _stylesForm.IsDisposed)
                {
                    // The form is kept in _stylesForm and reused across calls until it has been
                    // disposed.
                    _stylesForm = new StylesForm();
                }
                // The entity style editor flag is turned off before the tree is shown, and the
                // tree opens on the currently selected style.
                Style.UseEntityStyleEditor = false;
                _stylesForm.Control.UpdateTree(StyleSelector.SelectedStyle);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(_stylesForm);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Создает вид (Изометрия или сечение)
        /// </summary>
        [CommandMethod("TELRAREX", "sibView", "sibView_id", CommandFlags.Modal)]
        public static void CreateView()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            var db = doc.Database;

            ObjectId entId = ObjectId.Null;

            var transMan = doc.Database.TransactionManager;

            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(Telrarex.Entities.View)));

            bool isRepeat = true;

            // The view marker is an annotative MLeader with text height 3.5, no dogleg or landing,
            // lying on the UCS plane.
            MLeader mleader = new MLeader();
            mleader.SetDatabaseDefaults(db);
            mleader.Annotative = AnnotativeStates.True;
            using (MText mtext = new MText())
            {
                mtext.SetDatabaseDefaults(db);
                mleader.MText = mtext;
            }
            mleader.TextHeight = 3.5;
            mleader.EnableDogleg = false;
            mleader.EnableLanding = false;
            mleader.SetPlane(new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));

            var viewEntity = new Telrarex.Entities.View(mleader);
            viewEntity.SetToDefault(); // заполняем реквизиты
            viewEntity.LoadDefaultsFromStyle();
            // Set after LoadDefaultsFromStyle so the style value does not replace it.
            viewEntity.BaseEntity.ArrowSize = 5; // переопределим размер стрелки для обозначения вида
            viewEntity.Prefix = string.Empty;
            // GetNextDesignation pairs with ClearReservation after the object is created and with
            // FreeReservation when the command is abandoned.
            viewEntity.Number = DesignationManager.ViewSectionDesignations.GetNextDesignation(viewEntity.BaseEntity);
            viewEntity.SheetNumber = string.Empty;
            viewEntity.MaskBackground = false;

            if (mleader.Annotative != AnnotativeStates.False)
                viewEntity.OverallScale = GetOverallScale(db);

            // Создаем вид при помощию джига
            ViewJig jig = new ViewJig(viewEntity);

            // По умолчанию стрелки две
            bool isDoubleArrow = true;
            while (isRepeat)
            {
                // шаг джига
                var jigRes = editor.Drag(jig);

                // A double-arrow view needs jig.Step to reach 2 before a result can create the
                // object, a single-arrow view only 1; each accepted pick below that raises Step by
                // one in the switch.
                var minimalStep = isDoubleArrow ? 2 : 1;
                // Once the step threshold is met, Cancel leaves without creating, and any other
                // result except Enter or a keyword creates the view and ends the loop.
                if (jig.Step >= minimalStep && jigRes.Status != PromptStatus.None && jigRes.Status != PromptStatus.Keyword)
                {
                    if (jigRes.Status == PromptStatus.Cancel)
                        break;

                    // создание объекта
                    Transaction trans = transMan.StartTransaction();
                    using (trans)
                    {
                        BlockTableRecord btr = (BlockTableRecord)transMan.GetObject(
                            db.CurrentSpaceId, OpenMode.ForWrite, false);
                        entId = btr.AppendEntity(viewEntity.BaseEntity); // добавить объект в базу
                        trans.AddNewlyCreatedDBObject(viewEntity.BaseEntity, true); // сообщаем, что объект создан

                        doc.Database.TransactionManager.QueueForGraphicsFlush();
                        trans.Commit(); // сохранить
                    }
                    DesignationManager.ViewSectionDesignations.ClearReservation();
                    break;
                }

                switch (jigRes.Status)
                {
                    case PromptStatus.Keyword:
                        switch (jigRes.StringResult)
                        {
                            case "Undo":
                                jig.UndoLastStep();
                                break;

                            case "Arrows":
                                var options = new PromptKeywordOptions(Properties.Resources.ViewGetArrowsCount, "1 2");
                                var pkr = editor.GetKeywords(options);
                                // A cancelled arrow-count prompt goes back to the drag without
                                // changing the count.
                                if (pkr.Status != PromptStatus.OK) continue;
                                isDoubleArrow = pkr.StringResult.StartsWith("2");
                                break;
                        }
                        break;

                    case PromptStatus.OK:
                        jig.Step++;
                        break;

                    case PromptStatus.Cancel:
                        // Cancel stops the loop and frees the designation, unless a double-arrow
                        // view has reached Step 2.
                        isRepeat = isDoubleArrow && jig.Step >= 2;
                        if (!isRepeat)
                            DesignationManager.ViewSectionDesignations.FreeReservation();
                        break;
                }
            }

            // Показываем список возможных замен буквенных обозначений
            EditEntityStyle(doc, entId, false);
        }

        /// <summary>
        /// Создает метку вида\разреза (прямоугольную или стрелку сечения)
        /// </summary>
        [CommandMethod("TELRAREX", "sibViewLabel", "sibViewLabel_id", CommandFlags.Modal)]
        public static void CreateViewLabel()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;

            // Taken once from the current UCS and reused by every label jig in this run.
            Plane plane = new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);

            // Persists across passes, so a type chosen with the T keyword applies to every
            // following label.
            bool isSectionLabel = false;

            DWGTemplateManager.Instance.UseTemplateStyles(doc.Database, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(ViewLabel)));
            Database db = doc.Database;

            do
            {
                // The callback reads isSectionLabel when the jig calls it, and a new jig is built
                // each pass, so it sees the latest choice.
                var jig = new ViewLabelJig(plane,
                    label =>
                    {
                        label.OverallScale = GetOverallScale(db);
                        label.LoadDefaultsFromStyle();
                        label.IsSectionLabel = isSectionLabel;
                        label.Prefix = string.Empty;
                        label.Number = DesignationManager.MarkDesignations.GetNextDesignation(label.BaseEntity);
                        label.SheetNumber = string.Empty;
                        label.SaveXProp();
                    });
                var jigRes = editor.Drag(jig);

                if (jigRes.Status == PromptStatus.OK)
                {
                    // Section flag, prefix, number and sheet number are set again on the placed
                    // label and saved before it is appended.
                    ViewLabel label = jig.NewLabel;
                    label.IsSectionLabel = isSectionLabel;
                    label.Prefix = string.Empty;
                    label.Number = DesignationManager.MarkDesignations.GetNextDesignation(label.BaseEntity);
                    label.SheetNumber = string.Empty;
                    label.SaveXProp();

                    // создание объекта
                    Transaction trans = db.TransactionManager.StartTransaction();
                    ObjectId entId = ObjectId.Null;
                    using (trans)
                    {
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(
                            db.CurrentSpaceId, OpenMode.ForWrite, false);
                        entId = btr.AppendEntity(label.BaseEntity); // добавить объект в базу
                        trans.AddNewlyCreatedDBObject(label.BaseEntity, true); // сообщаем, что объект создан

                        trans.Commit(); // сохранить
                        db.TransactionManager.QueueForGraphicsFlush();
                        // The designation reservation is cleared only after the commit, once the
                        // label is in the database.
                        DesignationManager.MarkDesignations.ClearReservation();
                    }

                    // Cancelling the style editor returns at once, skipping the FreeReservation at
                    // the end; any other result starts the next label.
                    if (EditEntityStyle(doc, entId, true) == PromptStatus.Cancel) return;
                }
                else if (jigRes.Status == PromptStatus.Keyword)
                {
                    // Тип обозначителя
                    if (jigRes.StringResult.StartsWith("T"))
                    {
                        // Пользовательский ввод
                        PromptKeywordOptions pko = new PromptKeywordOptions(Properties.Resources.SpecifyViewLabelType, "View Section");
                        // Only View or Section change the type; a cancelled prompt keeps the
                        // current one, and the loop starts a new jig either way.
                        var inputRes = editor.GetKeywords(pko);
                        if (inputRes.Status == PromptStatus.OK)
                        {
                            if (inputRes.StringResult.StartsWith("V"))
                                isSectionLabel = false;
                            else if (inputRes.StringResult.StartsWith("S"))
                                isSectionLabel = true;
                        }
                    }
                }
                else
                {
                    // Any other drag result ends the loop, after which the reservation is freed.
                    break;
                }
            }
            while (true);

            // empty reservation
            DesignationManager.MarkDesignations.FreeReservation();
        }
    }
}
