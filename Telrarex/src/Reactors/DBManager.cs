/*
 * Keeps one DBEvents object per AutoCAD Database for the whole application. Start creates the
 * single instance, attaches to database and document events, and registers documents already open.
 * Entries come from document creation or database construction, and the Database key stops a
 * database reached both ways from being stored twice. An entry is dropped when its DBEvents raises
 * DBDestroyed, or all at once in Stop. Document destruction is only passed on to the entry.
 * Exploded entities are routed to the entry for their database.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


using System.Collections.Generic;
using System;
using Telrarex.Entities;
using System.Diagnostics;
using Autodesk.AutoCAD.Internal;

namespace Telrarex.Reactors
{
    internal class DBManager
    {
        /// <summary>
        /// Holds the single instance, which is null before Start and after Stop. Instance returns
        /// null at those times.
        /// </summary>
        static DBManager _me;
        public static DBManager Instance { get { return _me; } }

        internal static void Start()
        {
            // A second Start while running does nothing, so handlers are never attached twice.
            if (_me != null) return;
            _me = new DBManager();
            try
            {
                Database.DatabaseConstructed += _me.OnDatabaseConstructed;
                Application.DocumentManager.DocumentCreated += _me.OnDocumentCreated;
                Application.DocumentManager.DocumentToBeDestroyed += _me.OnDocumentToBeDestroyed;
                // Documents that are already open are registered by this loop, because only
                // documents created later go through OnDocumentCreated.
                foreach (Document doc in Application.DocumentManager)
                {
                    // The try is per document, so one failure does not stop the others being
                    // registered.
                    try
                    {
                        _me.AddDoc(doc);
                    }
                    catch (Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
                }
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
        }

        internal static void Stop()
        {
            if (_me == null) return;
            try
            {
                Database.DatabaseConstructed -= _me.OnDatabaseConstructed;
                // DocumentCreated is left attached while TelrarexApp.IsTerminating is set.
                if (!TelrarexApp.IsTerminating)
                    Application.DocumentManager.DocumentCreated -= _me.OnDocumentCreated;
                Application.DocumentManager.DocumentToBeDestroyed -= _me.OnDocumentToBeDestroyed;
                // This disposes every tracked DBEvents and empties the map. The finally below
                // clears the instance even if this throws, so a later Start builds a fresh one.
                _me.RemoveAll();
                
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
            finally { _me = null; }
        }

        /// <summary>
        /// Raised to subscribers only after the new document's database has been registered.
        /// </summary>
        public event DocumentCollectionEventHandler DocumentCreated;
        /// <summary>
        /// Shared by the document and database paths. Adds, removes and the clear take a lock on
        /// it.
        /// </summary>
        Dictionary<Database, DBEvents> _DBEvents = new Dictionary<Database, DBEvents>();

        public DBManager()
        {
        }

        private void AddDoc(Document doc)
        {
            if (doc == null || doc.Database == null)
                return;
            DBEvents e;
            // An already-tracked database, for example one added by OnDatabaseConstructed, is only
            // told about the new document. No second entry is created.
            if (_DBEvents.TryGetValue(doc.Database, out e) && e != null)
            {
                e.DocumentCreated(doc);
                return;
            }
            lock (_DBEvents)
            {
                e = DBEvents.Create(doc);
                // If Create returns null, nothing is stored, so a later AddDoc for that database
                // tries again.
                if (e != null)
                {
                    // The DBEvents announces its own database's destruction, which removes its
                    // entry through RemoveDB.
                    e.DBDestroyed += OnDatabaseToBeDestroyed;
                    _DBEvents.Add(doc.Database, e);
                }
            }
        }
        private void RemoveDoc(Document doc)
        {
            if (doc == null)
                return;
            DBEvents e;
            // The entry stays in the map. Only database destruction removes it.
            if (_DBEvents.TryGetValue(doc.Database, out e) && e != null)
                e.DocumentDestroyed(doc);
        }

        private void AddDB(Database db)
        {
            if (db == null)
                return;
            // Duplicate guard for a database already added through AddDoc or an earlier call.
            if (_DBEvents.ContainsKey(db))
                return;
            lock (_DBEvents)
            {
                var e = DBEvents.Create(db);
                e.DBDestroyed += OnDatabaseToBeDestroyed;
                _DBEvents.Add(db, e);
            }
        }
        private void RemoveDB(Database db)
        {
            if (db == null) return;
            DBEvents e;
            if (_DBEvents.TryGetValue(db, out e))
            {
                lock (_DBEvents)
                {
                    // The entry leaves the map before Dispose, so later lookups no longer find it.
                    _DBEvents.Remove(db);
                }
                if (e != null)
                    e.Dispose();
            }
        }

        private void RemoveAll()
        {
            try
            {
                lock (_DBEvents)
                {
                    foreach (var e in _DBEvents.Values)
                    {
                        // The try is per entry, so one failing Dispose does not stop the rest, and
                        // Clear runs after all of them have been tried.
                        try
                        {
                            if (e != null)
                                e.Dispose();
                        }
                        catch (Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
                    }
                    _DBEvents.Clear();
                }
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
        }



        private void OnDocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            AddDoc(e.Document);
            if (DocumentCreated != null)
                DocumentCreated(sender, e);
        }

        private void OnDocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            RemoveDoc(e.Document);
        }

        private void OnDocumentLockModeWillChange(object sender, DocumentLockModeWillChangeEventArgs e)
        {
        }

        private void OnDatabaseConstructed(object sender, EventArgs e)
        {
            // A sender that is not a Database becomes null, which AddDB ignores.
            var db = sender as Database;
            AddDB(db);
        }

        private void OnDatabaseToBeDestroyed(object sender, EventArgs e)
        {
            // As with construction, a sender that is not a Database becomes null and is ignored.
            var db = sender as Database;
            RemoveDB(db);
        }

        internal void AddExplodedEnts(EntityWrapper ew, DBObjectCollection ents)
        {
            // Called outside an active EXPLODE command, this returns without doing anything.
            if (!Autodesk.AutoCAD.Internal.Utils.IsCommandActive("EXPLODE"))
            {
                return;
            }
            if (ents.Count <= 0) return;
            if (ew == null) return;
            try
            {
                var db = ew.BaseEntity.Database;
                if (db == null)
                {
                    System.Diagnostics.Trace.WriteLine("Warning: non-db entity EXPLODEd.");
                    // Entities that are not in a database are credited to the active document's
                    // database.
                    db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                }
                // If that database is not tracked, the indexer throws KeyNotFoundException. The
                // catch below traces it and the entities are not recorded.
                _DBEvents[db].AddExplodedEnts(ew, ents);
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("AddExplodedEnts: " + ex); }
        }
    }
}
