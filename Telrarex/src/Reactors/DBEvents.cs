/*
 * Keeps one AutoCAD drawing database in step with the application's wrapped entities, and, once a
 * document is attached, with that document's commands. The constructor subscribes to the database
 * events. DocumentCreated adds the command events and a stack of running command names. Dispose
 * removes both sets of subscriptions. Entities produced by an explode are recorded by
 * AddExplodedEnts and then recognised in ObjectAppended; that record is cleared whenever a command
 * starts, ends, is cancelled or fails. Pending relation updates are applied in ObjectModified when
 * no transaction is open, otherwise in CommandEnded. BeginSave may wrap objects into proxies and
 * sets a flag, and SaveComplete or AbortSave unwrap them again only when that flag is set.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Commands;
using Telrarex.Common;
using Telrarex.Entities;
using Telrarex.Overrules;
using Telrarex.Proxies;
using Telrarex.Styles;
using Telrarex.UI;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

#endregion

namespace Telrarex.Reactors
{
    /// <summary>
    /// Each instance owns the event subscriptions for exactly one database and at most one document
    /// at a time.
    /// </summary>
    internal class DBEvents : IDisposable
    {
        #region Static members

        /// <summary>
        /// Returns null for a null database instead of throwing, so callers must check the result.
        /// </summary>
        public static DBEvents Create(Database db)
        {
            if (db == null)
            {
                return null;
            }
            return new DBEvents(db);
        }

        /// <summary>
        /// Besides subscribing to the database, this attaches the document at once, so its command
        /// events and command stack are live before the first command.
        /// </summary>
        public static DBEvents Create(Document doc)
        {
            if (doc == null || doc.Database == null)
            {
                return null;
            }

            DBEvents dbEvents = new DBEvents(doc.Database);
            dbEvents.DocumentCreated(doc);
            return dbEvents;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The fields are copied to locals and cleared first, so IsDisposed reports true even if
        /// unsubscribing throws; a failure is only traced, so a second call finds null fields and
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            Document doc    = _doc;
            Database db     = _db;
            _commands       = null;
            _doc            = null;
            _db             = null;
            try
            {
                if (db != null)
                {
                    doRemoveDBEvents(db);
                }
                if (doc != null)
                {
                    doRemoveDocEvents(doc);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DBEvents.Dispose: " + ex);
            }
        }
        /// <summary>
        /// Raised after this instance has disposed itself in response to its database being
        /// destroyed, so a handler sees IsDisposed already true.
        /// </summary>
        internal event EventHandler DBDestroyed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Disposal is detected only through the database reference, because Dispose and
        /// DatabaseToBeDestroyed both clear it.
        /// </summary>
        public bool IsDisposed
        {
            get { return _db == null; }
        }

        public Database Database
        {
            get { return _db; }
        }

        public Document Document
        {
            get { return _doc; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// No document is attached yet, so _commands stays null and PushCommand and PopCommand do
        /// nothing until DocumentCreated runs.
        /// </summary>
        private DBEvents(Database db)
        {
            _db = db;
            _doc = null;
            _commands = null;
            _bAutoWrapInProgress = false;

            if (_db != null)
            {
                doAddDBEvents(_db);
            }
        }

        #endregion

        #region Dispatchable subscription

        private void doAddDBEvents(Database db)
        {
            db.DatabaseToBeDestroyed += DatabaseToBeDestroyed;
            db.ObjectAppended += ObjectAppended;
            db.ObjectModified += ObjectModified;
            db.BeginDeepCloneTranslation += BeginDeepCloneTranslation;
            db.InitialDwgFileOpenComplete += InitialDwgFileOpenComplete;
            db.ProxyResurrectionCompleted += ProxyResurrectionCompleted;
            db.BeginSave += BeginSave;
            db.SaveComplete += SaveComplete;
            db.AbortSave += AbortSave;
        }

        /// <summary>
        /// Must remove the same handlers that doAddDBEvents adds; a handler left behind would keep
        /// this instance reachable from the database.
        /// </summary>
        private void doRemoveDBEvents(Database db)
        {
            db.DatabaseToBeDestroyed -= DatabaseToBeDestroyed;
            db.ObjectAppended -= ObjectAppended;
            db.ObjectModified -= ObjectModified;
            db.BeginDeepCloneTranslation -= BeginDeepCloneTranslation;
            db.InitialDwgFileOpenComplete -= InitialDwgFileOpenComplete;
            db.ProxyResurrectionCompleted -= ProxyResurrectionCompleted;
            db.BeginSave -= BeginSave;
            db.SaveComplete -= SaveComplete;
            db.AbortSave -= AbortSave;
        }

        private void doAddDocEvents(Document doc)
        {
            doc.CommandWillStart += CommandWillStart;
            doc.CommandCancelled += CommandCancelled;
            doc.CommandEnded += CommandEnded;
            doc.CommandFailed += CommandFailed;
        }

        private void doRemoveDocEvents(Document doc)
        {
            doc.CommandWillStart -= CommandWillStart;
            doc.CommandCancelled -= CommandCancelled;
            doc.CommandEnded -= CommandEnded;
            doc.CommandFailed -= CommandFailed;
        }

        #endregion

        #region Document manager

        /// <summary>
        /// Does nothing while no document is attached, because _commands is then null.
        /// </summary>
        private void PushCommand(string GlobalCommandName)
        {
            if (_commands == null) return;
            _commands.Push(GlobalCommandName);
        }

        /// <summary>
        /// Pops up to and including the matching name, so commands that ended without their own
        /// event are dropped too. For example, with A, B, C pushed (C on top), ending B pops C and
        /// then B, leaving A; ending D, which is absent, leaves the stack unchanged.
        /// </summary>
        private void PopCommand(string GlobalCommandName)
        {
            if (_commands == null || _commands.Count <= 0) return;

            if (_commands.Peek() == GlobalCommandName)
            {
                _commands.Pop();
                return;
            }
            Trace.WriteLine("CommandEnded mismatch.");
            if (!_commands.Contains(GlobalCommandName)) return;

            while (_commands.Count > 0)
                if (_commands.Pop() == GlobalCommandName) break;
        }

        #endregion

        #region Database events

        /// <summary>
        /// Reacts only when the sender is this instance's database, then disposes before forwarding
        /// DBDestroyed to listeners.
        /// </summary>
        private void DatabaseToBeDestroyed(object sender, EventArgs e)
        {
            if (_db == sender as Database)
            {
                Dispose();
                if (DBDestroyed != null)
                {
                    DBDestroyed(sender, e);
                }
            }
        }

        /// <summary>
        /// Viewports and objects without an entity header are ignored. Exploded pieces and objects
        /// that have no wrapper get their XData replaced by a single registered-application entry
        /// (group code 1001) holding the app name, and no further processing.
        /// </summary>
        private void ObjectAppended(object sender, ObjectEventArgs e)
        {
            if (e.DBObject is Viewport) return;

            OverrulesHelper.EntityHeader hdr = OverrulesHelper.GetEntityHeader(e.DBObject);
            if (hdr == null)
            {
                return;
            }

            DBObject dbObject = e.DBObject;

            // Only pieces recorded by AddExplodedEnts during the current EXPLODE match here, and
            // each pointer is removed once seen so a second append of the same native object falls
            // through.
            if (_exploded != null && Utils.IsCommandActive("EXPLODE"))
            {
                IntPtr ptr = dbObject.UnmanagedObject;
                if (_exploded.Contains(ptr))
                {
                    _exploded.Remove(ptr);

                    // Upgrade or XData failures are swallowed; the piece simply keeps whatever
                    // XData it had.
                    try
                    {
                        if (!dbObject.IsWriteEnabled) dbObject.UpgradeOpen();
                        dbObject.XData = new ResultBuffer(new TypedValue(1001, TelrarexApp.AppName));
                    }
                    catch
                    {
                    }
                    return;
                }
            }

            EntityWrapper wrapper = OverrulesHelper.GetWrapper(e.DBObject, null);
            if (wrapper == null)
            {
                try
                {
                    if (!dbObject.IsWriteEnabled) dbObject.UpgradeOpen();
                    dbObject.XData = new ResultBuffer(new TypedValue(1001, TelrarexApp.AppName));
                }
                catch
                {
                }
                return;
            }

            // From here on the object has a wrapper, so its style is registered with the target
            // database before grid-specific fixes run.
            if (wrapper != null)
            {
                if (StyleManager.Instance != null)
                {
                    StyleManager.Instance.UseStyle(dbObject.Database, hdr.Style);
                }

                // Grid plans must be write-enabled before their block references are fixed; any
                // failure is ignored so the append itself continues.
                if (wrapper is GridPlan)
                {
                    GridPlan plan = wrapper as GridPlan;
                    try
                    {
                        if (!dbObject.IsWriteEnabled) dbObject.UpgradeOpen();
                        plan.FixBlockRefrerences();
                    }
                    catch
                    {
                    }
                }
                // An axis that comes out of an exploded grid is marked as no longer belonging to a
                // grid, and the flag is persisted with SaveXProp.
                if (wrapper is SeparateAxis && Utils.IsCommandActive("EXPLODE"))
                {
                    SeparateAxis axis = (SeparateAxis)wrapper;
                    if (axis.IsInGrid)
                    {
                        try
                        {
                            if (!dbObject.IsWriteEnabled) dbObject.UpgradeOpen();
                            axis.IsInGrid = false;
                            axis.SaveXProp();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, and raised from every instance's CommandEnded, so one subscriber hears command
        /// endings from all attached documents.
        /// </summary>
        public static event CommandEventHandler CommandEnded_AllDocs;

        /// <summary>
        /// MLeaders listed in AnnotationManager.Modified are rescaled once by CANNOSCALEVALUE and
        /// then dropped from that list, so a later modification does not rescale them again.
        /// </summary>
        private void ObjectModified(object sender, ObjectEventArgs e)
        {
            if (e.DBObject is MLeader)
            {
                MLeader leader = e.DBObject as MLeader;
                if (AnnotationManager.Instance.Modified.Contains(leader.ObjectId))
                {
                    if (!leader.IsWriteEnabled) leader.UpgradeOpen();

                    AnnoData data;
                    if (AnnotationManager.Instance.LeadersAnnoData.TryGetValue(leader.ObjectId, out data))
                    {
                        // A non-annotative leader has its stored text height and arrow size
                        // restored, and its overall scale is multiplied by the annotation scale;
                        // for example, an overall scale of 1 with CANNOSCALEVALUE 0.01 becomes
                        // 0.01.
                        if (!data.IsAnno && leader.Annotative == AnnotativeStates.False)
                        {
                            StageLeader wr = new StageLeader(leader);
                            double cannoScale = (double)Application.GetSystemVariable("CANNOSCALEVALUE");
                            // The Epsilon check skips a zero scale, which would collapse the
                            // leader in this branch and divide by zero in the next.
                            if (cannoScale > double.Epsilon)
                            {
                                if (wr.TextHeight != data.TextHeight)
                                {
                                    wr.TextHeight = data.TextHeight;
                                    wr.ArrowHeadSize = data.ArrowheadSize;
                                }
                                wr.OverallScale *= cannoScale;
                                wr.SaveXProp();
                            }
                        }
                        // An annotative leader gets the inverse step: with CANNOSCALEVALUE 0.01,
                        // an overall scale of 1 becomes 100.
                        if (data.IsAnno && leader.Annotative != AnnotativeStates.False)
                        {
                            StageLeader wr = new StageLeader(leader);
                            double cannoScale = (double)Application.GetSystemVariable("CANNOSCALEVALUE");
                            if (cannoScale > double.Epsilon)
                            {
                                wr.OverallScale /= cannoScale;
                                wr.SaveXProp();
                            }
                        }
                    }
                    AnnotationManager.Instance.Modified.Remove(leader.ObjectId);
                }
            }

            // Relations are applied here only when no transaction is active, so this does not
            // start a transaction while one is already open; otherwise they stay queued until
            // CommandEnded. The active document's database is used, not the sender's.
            if (RelationManager.Instance.Relations.Count > 0)
            {
                Document skDoc = Application.DocumentManager.MdiActiveDocument;
                Database skDb  = skDoc.Database;

                if (skDb.TransactionManager.NumberOfActiveTransactions == 0)
                {
                    using (Transaction tr = skDb.TransactionManager.StartTransaction())
                    {
                        // Each related entity is opened for write, including erased ones, and
                        // reloads its properties before running its relation action.
                        foreach (ObjectId id in RelationManager.Instance.Relations)
                        {
                            Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                            EntityWrapper wr = EntityWrapper.GetWrapper(ent);
                            if (wr != null)
                            {
                                wr.LoadXProp();
                                wr.DoActionRelation();
                            }
                        }

                        RelationManager.Instance.Relations.Clear();
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Forwarded so that the style manager can deal with styles while objects are copied
        /// between databases.
        /// </summary>
        private void BeginDeepCloneTranslation(object sender, IdMappingEventArgs e)
        {
            if (StyleManager.Instance != null)
            {
                StyleManager.Instance.OnBeginDeepCloneTranslation(sender, e);
            }
        }

        /// <summary>
        /// Runs once the file has been read: proxies are unwrapped first, so that property
        /// conversion sees the unwrapped objects.
        /// </summary>
        private void InitialDwgFileOpenComplete(object sender, EventArgs e)
        {
            ProxyEngine.UnwrapAll(sender as Database);
            EntityWrapper.ConvertProperties(sender as Database);
        }

        /// <summary>
        /// Only resurrections for application names starting with "SPDSExtApp" are unwrapped. Undo
        /// recording is switched off for the unwrap, so these changes do not become undo steps, and
        /// the finally block restores it only if it was on before.
        /// </summary>
        private void ProxyResurrectionCompleted(object sender, ProxyResurrectionCompletedEventArgs e)
        {
            if (e.ApplicationName.StartsWith("SPDSExtApp"))
            {
                Database curDb = sender as Database;

                bool bUndoRecordingWasEnabled = curDb.UndoRecording;

                try
                {
                    if (bUndoRecordingWasEnabled)
                    {
                        curDb.DisableUndoRecording(true);
                    }

                    ProxyEngine.UnwrapOnProxyResurrection(sender as Database, e.Ids);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Auto SPDSExt proxy unwrapping failed: " + exc);
                }
                finally
                {
                    if (bUndoRecordingWasEnabled)
                    {
                        curDb.DisableUndoRecording(false);
                    }
                }
            }
        }

        #endregion

        #region File Save Proxy (un)wrapping

        /// <summary>
        /// Wrapping happens only when auto-save proxies are enabled, a document is attached, the
        /// editor is busy with a command, and ProxyEngine accepts that command as a save command.
        /// </summary>
        private void BeginSave(object sender, DatabaseIOEventArgs e)
        {
            // Start with fresh slate, as this may also be a SAVEAS, with
            // potentially changed global auto saving proxy setting.

            _bAutoWrapInProgress = false;

            if (!ProxyEngine.IsAutoSaveProxies)
            {
                return;
            }

            if (_doc == null)
            {
                // Database has no document associated.
                return;
            }

            // Document::IsAutoSaving() doesn't seem to work as documented
            // (https://forums.autodesk.com/t5/net/document-isautosaving-method-always-returns-false/td-p/11074754)
            // So instead we check existence of a command in progress, and whether it is
            // one of QSAVE / SAVE / SAVEAS.

            if (_doc.Editor.IsQuiescent)
            {
                // This DB save does not result from a user executed command.
                return;
            }

            if (!ProxyEngine.IsSupportedAutoSaveCommand(_doc.CommandInProgress))
            {
                return;
            }

            Trace.WriteLine("Starting SPDSExt automatic proxy wrapping on save:\n  " + e.FileName);

            // The flag is set before WrapAll, so the unwrap after saving still runs even if
            // wrapping fails partway.
            _bAutoWrapInProgress = true;

            Database curDb = sender as Database;

            bool bUndoRecordingWasEnabled = curDb.UndoRecording;

            try
            {
                if (bUndoRecordingWasEnabled)
                {
                    curDb.DisableUndoRecording(true);
                }

                ProxyEngine.WrapAll(curDb);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Auto SPDSExt proxy wrapping failed: " + exc);
            }
            finally
            {
                if (bUndoRecordingWasEnabled)
                {
                    curDb.DisableUndoRecording(false);
                }
            }
        }

        /// <summary>
        /// Shared by SaveComplete and AbortSave so that objects wrapped for the save are unwrapped
        /// whether the save succeeds or not.
        /// </summary>
        private void SaveEndedImpl(Database db)
        {
            if (!_bAutoWrapInProgress)
            {
                // None active. Don't unwrap.
                return;
            }

            // The flag is cleared before unwrapping, so a failed unwrap is not attempted again by
            // a later save-end event.
            _bAutoWrapInProgress = false;

            if (db == null)
            {
                return;
            }

            Trace.WriteLine("SPDSExt proxy unwrapping after save.");

            // Undo recording is handled as in BeginSave, so unwrapping leaves no undo record.
            bool bUndoRecordingWasEnabled = db.UndoRecording;

            try
            {
                if (bUndoRecordingWasEnabled)
                {
                    db.DisableUndoRecording(true);
                }

                ProxyEngine.UnwrapAll(db);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Auto SPDSExt proxy unwrapping failed: " + exc);
            }
            finally
            {
                if (bUndoRecordingWasEnabled)
                {
                    db.DisableUndoRecording(false);
                }
            }
        }

        private void SaveComplete(object sender, DatabaseIOEventArgs e)
        {
            SaveEndedImpl(sender as Database);
        }

        private void AbortSave(object sender, EventArgs e)
        {
            SaveEndedImpl(sender as Database);
        }

        #endregion

        #region Class interface

        /// <summary>
        /// Documents of another database are ignored, and attaching the same document again does
        /// nothing. A different document replaces the previous one: its events are removed first so
        /// that no handler is subscribed twice, and the command stack starts empty.
        /// </summary>
        internal void DocumentCreated(Document doc)
        {
            if (doc == null || doc.Database != _db) return;

            if (doc == _doc)
            {
                // Already got this one.
                return;
            }
            if (_doc != null)
            {
                // Dispose before overwriting with new one
                doRemoveDocEvents(_doc);
            }
            _doc = doc;
            _commands = new Stack<string>();
            doAddDocEvents(_doc);
        }

        /// <summary>
        /// Only the currently attached document is detached; the command stack is discarded with
        /// it.
        /// </summary>
        internal void DocumentDestroyed(Document doc)
        {
            if (doc == null || doc != _doc) return;

            _doc = null;
            _commands = null;
            doRemoveDocEvents(doc);
        }

        internal void DocumentLockModeWillChange(object sender, DocumentLockModeWillChangeEventArgs e)
        {
        }

        /// <summary>
        /// The exploded set is cleared on every command start, so pieces recorded by an earlier
        /// command cannot be matched during a later EXPLODE.
        /// </summary>
        private void CommandWillStart(object sender, CommandEventArgs e)
        {
            _exploded = null;
            this.PushCommand(e.GlobalCommandName);

            switch (e.GlobalCommandName)
            {
                case "DDEDIT":
                    Lang.Instance.OnRLang(-1);
                    break;
                case "MTEDIT":
                    Lang.Instance.OnRLang(-1);
                    SibCommands.EditSpecifications();
                    break;
                case "MLEADERCONTENTEDIT":
                    Lang.Instance.OnRLang(-1);
                    SibCommands.EditStageLeader();
                    break;
                case "PEDIT":
                    CancelPolylineEdit();
                    break;
                case "MTEXT":
                    Lang.Instance.OnRLang(-1);
                    break;
                case "TEXT":
                    Lang.Instance.OnRLang(-1);
                    break;
                // Listeners receive true here and false from CommandEnded, bracketing the
                // SIBSTYLES command.
                case "SIBSTYLES":
                    if (SibStylesCommandEvent != null)
                    {
                        SibStylesCommandEvent(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Inspects the pick-first selection and stops at the first wrapped entity whose base
        /// entity is a polyline.
        /// </summary>
        internal void CancelPolylineEdit()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            PromptSelectionResult psr = ed.SelectImplied();
            bool bEdit = false;
            bool bEndMarker = false;
            using (OpenCloseTransaction Trans = new OpenCloseTransaction())
            {
                if (psr != null && psr.Status == PromptStatus.OK)
                {
                    foreach (ObjectId id in psr.Value.GetObjectIds())
                    {
                        try
                        {
                            // Objects that cannot be opened or cast to Entity throw, and the catch
                            // skips them, so the scan moves on to the next id.
                            DBObject obj = Trans.GetObject(id, OpenMode.ForRead, false, true);
                            EntityWrapper wr = EntityWrapper.GetWrapper((Entity)obj);
                            if (wr != null && (wr.BaseEntity is Polyline))
                            {
                                bEdit = true;
                                if (wr is EndMarker)
                                {
                                    bEndMarker = true;
                                }
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                Trans.Commit();
            }

            // With DialogOverForm set and an end marker selected, the plugin's own editor opens
            // and an escape character is queued to end the starting PEDIT without echo. Any other
            // wrapped polyline only gets the escape, this time echoed.
            if (UserOptions.Instance.DialogOverForm && bEdit && bEndMarker)
            {
                SibCommands.EditEndMarker();
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute("\x1B", false, false, false);
            }
            else if (bEdit)
            {
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute("\x1B", false, false, true);
            }
        }

        /// <summary>
        /// Only the first MLeaderWrapper in the pick-first selection is refreshed. Its properties
        /// are reloaded and saved back before its static data is updated; objects that throw are
        /// skipped.
        /// </summary>
        internal void UpdateLeaderData()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            PromptSelectionResult psr = ed.SelectImplied();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (psr != null && psr.Status == PromptStatus.OK)
                {
                    foreach (ObjectId id in psr.Value.GetObjectIds())
                    {
                        try
                        {
                            DBObject obj = tr.GetObject(id, OpenMode.ForWrite, false, true);
                            EntityWrapper ew = EntityWrapper.GetWrapper((Entity)obj);
                            if (ew != null && ew is MLeaderWrapper)
                            {
                                ew.LoadXProp();
                                ew.SaveXProp();
                                (ew as MLeaderWrapper).UpdateStaticData();
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Static and shared by all instances; the argument tells whether SIBSTYLES is starting
        /// (true) or ending (false).
        /// </summary>
        public static event SibStylesCommandEventHandler SibStylesCommandEvent;

        /// <summary>
        /// Clears the exploded set and pops the command before notifying CommandEnded_AllDocs, so
        /// listeners see the state that follows the command.
        /// </summary>
        private void CommandEnded(object sender, CommandEventArgs e)
        {
            Lang.Instance.OFFLang();

            _exploded = null;
            PopCommand(e.GlobalCommandName);

            if (CommandEnded_AllDocs != null)
            {
                CommandEnded_AllDocs(sender, e);
            }

            switch (e.GlobalCommandName)
            {
                case "MTEDIT":
                    if (TextHintsForm.Current != null)
                    {
                        TextHintsForm.Close();
                    }
                    break;
                case "MLEADERCONTENTEDIT":
                    UpdateLeaderData();
                    if (TextHintsForm.Current != null)
                    {
                        TextHintsForm.Close();
                    }
                    break;
                case "SIBSTYLES":
                    if (SibStylesCommandEvent != null)
                    {
                        SibStylesCommandEvent(false);
                    }
                    break;
            }

            // Unlike ObjectModified, this does not check for open transactions, so any relations
            // still queued after the command are applied here. The list is cleared only after the
            // commit.
            if (RelationManager.Instance.Relations.Count > 0)
            {
                Document skDoc = Application.DocumentManager.MdiActiveDocument;
                Database skDb = skDoc.Database;

                // Transaction Manager Aware
                using (Transaction tr = skDb.TransactionManager.StartTransaction())
                {

                    foreach (ObjectId id in RelationManager.Instance.Relations)
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                        EntityWrapper wr = EntityWrapper.GetWrapper(ent);
                        if (wr != null)
                        {
                            wr.LoadXProp();
                            wr.DoActionRelation();
                        }
                    }
                    tr.Commit();
                }
                RelationManager.Instance.Relations.Clear();
            }
        }

        /// <summary>
        /// Cancelled and failed commands unwind the same per-command state as a normal end, but run
        /// no command-specific handling and apply no relations.
        /// </summary>
        private void CommandCancelled(object sender, CommandEventArgs e)
        {
            Lang.Instance.OFFLang();

            _exploded = null;
            PopCommand(e.GlobalCommandName);
        }

        private void CommandFailed(object sender, CommandEventArgs e)
        {
            Lang.Instance.OFFLang();

            _exploded = null;
            PopCommand(e.GlobalCommandName);
        }

        /// <summary>
        /// The set is created on first use and lives until the next command event clears it. Native
        /// pointers identify pieces that are not yet in the database, so ObjectAppended can
        /// recognise them when they are appended.
        /// </summary>
        internal void AddExplodedEnts(EntityWrapper ew, DBObjectCollection ents)
        {
            if (_exploded == null)
            {
                _exploded = new HashSet<IntPtr>();
            }

            // For grid plans, MLeader pieces are left out so that they go through the normal
            // wrapper path in ObjectAppended instead of being stamped.
            if (ew is OrthogonalGridPlan || ew is PolarGridPlan)
            {
                foreach (DBObject obj in ents)
                {
                    if (!(obj is MLeader))
                    {
                        _exploded.Add(obj.UnmanagedObject);
                    }
                }
            }
            else
            {
                foreach (DBObject obj in ents)
                {
                    _exploded.Add(obj.UnmanagedObject);
                }
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Null once disposed; IsDisposed and the Database property both read this field.
        /// </summary>
        private Database _db;
        /// <summary>
        /// Null while no document is attached; the command handlers and BeginSave depend on it.
        /// </summary>
        private Document _doc;

        //First we create a stack that will store the names of the commands our reactor listens for.
        private Stack<string> _commands;
        /// <summary>
        /// Native pointers of explode results, kept only for the command that produced them.
        /// </summary>
        private HashSet<IntPtr> _exploded;

        /// <summary>
        /// Set only by BeginSave when it actually wraps, and consumed by SaveEndedImpl to decide
        /// whether to unwrap.
        /// </summary>
        private bool _bAutoWrapInProgress;

        #endregion
    }
}
