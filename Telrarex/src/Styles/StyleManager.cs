/*
 * Keeps one registry of styles: a shared collection, plus one collection per drawing database.
 * When the type loads, the shared collection gets every predefined style type in the assembly and
 * then the user profile. For each database, a DatabaseStyleCache mirrors the Xrecords under
 * NamedObjects, then Telrarex, then Styles; each Xrecord is keyed by its style Guid and holds the
 * style as serialized text. AddDB creates a cache on demand and hooks the database's events.
 * Caches load lazily, are written back on BeginSave, and reset when their dictionary changes from
 * outside. Start must run before databases are tracked; Stop unhooks everything.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Reflection;
using Telrarex.Common;

namespace Telrarex.Styles
{
    /// <summary>
    /// Manages all styles for database objects
    /// </summary>
    [Serializable]
    class StyleManager
    {
        #region Private data members

        /// <summary>
        /// Shared styles
        /// </summary>
        StylesDictionary SharedStyles { get; set; }

        /// <summary>
        /// Per-database StylesDictionary objects. GetTable(db, true) creates them on first use.
        /// Writes and the snapshot in GetDbStylesDictionaries go through m_lock, but lookups in
        /// GetTable and RemoveDatabaseStyles read the map without it.
        /// </summary>
        Dictionary<Database, StylesDictionary> DatabaseStylesMap { get; set; }
        /// <summary>
        /// One DatabaseStyleCache per Database. AddDB adds entries and RemoveDB removes them. Each
        /// of those methods locks on this dictionary instance itself, not on m_lock, so the two
        /// maps are never locked together.
        /// </summary>
        Dictionary<Database, DatabaseStyleCache> DatabaseStyleCachesMap { get; set; }

        public ReferencedStylesMap ReferencedStyles { get; private set; }

        /// <summary>
        /// Guards writes to DatabaseStylesMap and the snapshot taken in GetDbStylesDictionaries.
        /// </summary>
        private object m_lock = new object();

        #endregion

        #region Singleton

        /// <summary>
        /// Instance of StyleManager class
        /// </summary>
        public static StyleManager Instance { get; private set; }

        /// <summary>
        /// Returned by the static lookup helpers instead of null, so callers of GetPredefinedStyle
        /// and GetDefaultStyle always get an object back.
        /// </summary>
        static public Style EmptyStyle { get; private set; }

        /// <summary>
        /// Set from LoadFromUserProfile during type initialisation. It stays false when the profile
        /// load fails or when the type scan before it throws.
        /// </summary>
        static public bool IsUserProfileLoaded { get; private set; }

        /// <summary>
        /// Makes Start and Stop idempotent, so the DatabaseConstructed handler is attached at most
        /// once.
        /// </summary>
        static bool IsInitialized { get; set; }

        /// <summary>
        /// StyleManager constructor
        /// </summary>
        static StyleManager()
        {
            // EmptyStyle and Instance are created before the scan because Instance.Add and
            // LoadFromUserProfile below both use Instance.
            EmptyStyle = new Style();
            Instance = new StyleManager();
            IsUserProfileLoaded = false;
            IsInitialized = false;
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // Any exception from here down is swallowed by the empty catch. One failing type
                // stops the scan of the remaining types and also skips the user profile load,
                // which leaves IsUserProfileLoaded false.
                Type[] types = assembly.GetTypes();

                foreach (Type type in types)
                {
                    // IsAssignableFrom is also true for Style itself and for every subclass,
                    // abstract ones included. Only types carrying PredefinedStyleAttribute go on
                    // to be instantiated.
                    if (typeof(Style).IsAssignableFrom(type))
                    {
#pragma warning disable 0612, 0618
                        var attributes = type.GetCustomAttributes(typeof(PredefinedStyleAttribute), false);
                        if (attributes.Length > 0)
                        {
                            // Activator.CreateInstance needs a public parameterless constructor on
                            // the style type. Otherwise it throws, and the catch below ends the
                            // whole scan.
                            Style style = Activator.CreateInstance(type) as Style;
                            // Predefined styles go only into the shared collection. No database
                            // collection is touched here.
                            Instance.Add(style);
                        }
#pragma warning restore 0612, 0618
                    }
                }
                // The profile is loaded after every predefined style is already registered, so the
                // profile loader sees a shared collection that already holds them.
                IsUserProfileLoaded = LoadFromUserProfile();
            }
            catch (System.Exception)
            {
            }

            var S = Telrarex.UI.StyleSelector.SelectedStyle;
        }

        private StyleManager()
        {
            // The shared collection is the one StylesDictionary built with a null database. Every
            // per-database collection is built by GetTable with its own Database.
            SharedStyles = new StylesDictionary(this, null);
            DatabaseStylesMap = new Dictionary<Database, StylesDictionary>();
            DatabaseStyleCachesMap = new Dictionary<Database, DatabaseStyleCache>();
            ReferencedStyles = new ReferencedStylesMap();
        }

        /// <summary>
        /// Attaches the DatabaseConstructed handler so new databases get a cache, then creates
        /// caches for the documents already open. Calling it again before Stop does nothing.
        /// </summary>
        internal static void Start()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;
            Database.DatabaseConstructed += new EventHandler(Instance.OnDatabaseConstructed);
            try
            {
                // Databases that existed before Start never raise DatabaseConstructed to this
                // handler, so the open documents are walked explicitly. A failure here is only
                // traced; the event handler stays attached.
                foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                    Instance.AddDB(doc.Database);
                }
            }
            catch (System.Exception ex)
            {
                // Trace output is compiled in because TRACE is defined at the top of this file.
                Trace.WriteLine(ex.ToString());
            }
        }

        internal static void Stop()
        {
            if (IsInitialized == false)
            {
                return;
            }
            // A fresh delegate unsubscribes the handler added in Start because delegates compare
            // equal by target and method.
            Database.DatabaseConstructed -= new EventHandler(Instance.OnDatabaseConstructed);
            // Detaches every tracked database, clearing its cache, its event handlers and its
            // per-database style collection, before IsInitialized is reset.
            Instance.RemoveAll();
            IsInitialized = false;
        }

        /// <summary>
        /// Any exception from the profile loader is reported as false rather than propagated, so
        /// type initialisation never fails here.
        /// </summary>
        private static bool LoadFromUserProfile()
        {
            try
            {
                return UserProfile.Default.LoadByCurrentPath(Instance);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the Id of the first PredefinedStyleAttribute on the type. It returns Guid.Empty
        /// when the type is not a Style or carries no such attribute.
        /// </summary>
        public static Guid PredefinedStyleId(Type predefinedStyleType)
        {
            if (typeof(Style).IsAssignableFrom(predefinedStyleType))
            {
                object[] attributes = predefinedStyleType.GetCustomAttributes(typeof(PredefinedStyleAttribute), false);
                if (attributes.Length != 0)
                {
                    PredefinedStyleAttribute attribute = (PredefinedStyleAttribute)attributes[0];
                    return attribute.Id;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Resolves by naming convention: for an entity type named Text it looks up
        /// Telrarex.Styles.PredefinedTextStyle in the entity's assembly. Never returns null; any
        /// miss or exception yields EmptyStyle.
        /// </summary>
        public static Style GetPredefinedStyle(Type entityType)
        {
            try
            {
                string styleTypeName = "Telrarex.Styles.Predefined" + entityType.Name + "Style";
                Type styleType = entityType.Assembly.GetType(styleTypeName);
                if (styleType != null)
                {
                    Guid styleId = PredefinedStyleId(styleType);
                    if (styleId != Guid.Empty)
                    {
                        // The lookup goes only to the shared collection. A predefined type that
                        // was not registered at type initialisation gives null here, and
                        // EmptyStyle is returned.
                        Style style = Instance[styleId];
                        if (style != null)
                        {
                            return style;
                        }
                    }
                }
                return EmptyStyle;
            }
            catch (System.Exception)
            {
                return EmptyStyle;
            }
        }

        /// <summary>
        /// Uses the same name convention as GetPredefinedStyle but returns only the attribute Id,
        /// without checking that the style is registered. Any exception, including one from a null
        /// entityType, gives Guid.Empty.
        /// </summary>
        public static Guid GetPredefinedStyleId(Type entityType)
        {
            try
            {
                string styleTypeName = "Telrarex.Styles.Predefined" + entityType.Name + "Style";
                Type styleType = entityType.Assembly.GetType(styleTypeName);
                if (styleType != null)
                {
                    return PredefinedStyleId(styleType);
                }
                return Guid.Empty;
            }
            catch (System.Exception)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Reads DefaultStyle from the shared TypedStyleGroup of the entity type. It returns
        /// EmptyStyle when there is no group or the lookup throws.
        /// </summary>
        public static Style GetDefaultStyle(Type entityType)
        {
            try
            {
                TypedStyleGroup group = Instance.GetStyleGroup(entityType);
                if (group != null)
                {
                    return group.DefaultStyle;
                }
                return EmptyStyle;
            }
            catch (System.Exception)
            {
                return EmptyStyle;
            }
        }

        /// <summary>
        /// Convention: entity type Text maps to Telrarex.Styles.TextStyle; falls back to the base
        /// Style type when no such type exists.
        /// </summary>
        public static Type GetStyleType(Type entityType)
        {
            try
            {
                // Unlike the predefined lookup this name has no Predefined prefix, so both kinds
                // of style type resolve to the same entity type through GetEntityType.
                string styleTypeName = "Telrarex.Styles." + entityType.Name + "Style";
                Type styleType = entityType.Assembly.GetType(styleTypeName);
                if (styleType != null)
                {
                    return styleType;
                }
                return typeof(Style);
            }
            catch (System.Exception)
            {
                return typeof(Style);
            }
        }

        /// <summary>
        /// Inverse of the naming convention: PredefinedTextStyle and TextStyle both map to
        /// Telrarex.Entities.Text. Returns null when the name does not end in Style or no entity
        /// type matches.
        /// </summary>
        public static Type GetEntityType(Type styleType)
        {
            try
            {
                string name = styleType.Name;
                if (name.EndsWith("Style"))
                {
                    // Example: PredefinedLeaderStyle loses its last 5 characters to give
                    // PredefinedLeader, then its first 10 characters to give Leader. A type named
                    // just Style becomes an empty name, finds no entity type and returns null.
                    name = name.Substring(0, name.Length - "Style".Length);
                    if (name.StartsWith("Predefined"))
                    {
                        name = name.Substring("Predefined".Length);
                    }
                    string entityTypeName = "Telrarex.Entities." + name;
                    Type entityType = styleType.Assembly.GetType(entityTypeName);
                    if (entityType != null)
                    {
                        return entityType;
                    }
                }
                return null;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null gives an empty string. Otherwise the name is checked against the shared styles of
        /// the same entity type, with the base style's predefined flag as the starting value of
        /// onlyPredefinedExists.
        /// </summary>
        public static string GetUnusedStyleName(Style baseStyle)
        {
            if (baseStyle == null)
            {
                return string.Empty;
            }
            return GetUnusedStyleName(baseStyle.BaseName, Instance.GetStyles(baseStyle.EntityType), baseStyle.IsPredefined);
        }

        /// <summary>
        /// Scans the styles whose name without suffix equals baseName and keeps the largest suffix.
        /// Example: if the matching names give suffixes 0 and 2, maxSuffix ends at 2, is
        /// incremented to 3, and the result is baseName(3).
        /// </summary>
        public static string GetUnusedStyleName(string baseName, IEnumerable<Style> styles, bool onlyPredefinedExists)
        {
            int maxSuffix = 0;
            foreach (Style S in styles)
            {
                string nameWithoutSuffix;
                int suffix = Style.GetNameSuffix(S.Name, out nameWithoutSuffix);
                if (nameWithoutSuffix == baseName)
                {
                    if (suffix > maxSuffix)
                    {
                        maxSuffix = suffix;
                    }
                    // Once any matching style that is not predefined is seen, the flag is cleared.
                    // It stays as passed when no name matches at all.
                    if (onlyPredefinedExists && !S.IsPredefined)
                    {
                        onlyPredefinedExists = false;
                    }
                }
            }
            maxSuffix++;
            // The bare baseName is returned only when no match had a suffix above zero and the
            // flag survived. With no matches and the flag false, the result is baseName(1).
            if (maxSuffix == 1 && onlyPredefinedExists)
            {
                return baseName;
            }
            return baseName + "(" + maxSuffix.ToString() + ")";
        }

        #endregion

        #region Database styles API
        /// <summary>
        /// AddDB creates the cache if it is missing, so this also starts tracking an unseen
        /// database. The cache loads lazily, and null comes back for a null database or an unknown
        /// Guid.
        /// </summary>
        public Style GetStyle(Database db, Guid guid)
        {
            var cache = AddDB(db);
            if (cache == null)
            {
                return null;
            }
            return cache.GetStyle(guid);
        }

        /// <summary>
        /// Returns the drawing's copy when it is already cached. Otherwise it takes the shared
        /// style with this Guid and writes a clone of it into the drawing.
        /// </summary>
        public Style UseStyle(Database db, Guid guid)
        {
            var cache = AddDB(db);
            if (cache == null)
            {
                return null;
            }
            return cache.UseStyle(guid, null, true);
        }

        /// <summary>
        /// SNew must not be null because its Id is read before anything else. The given object is
        /// used instead of a shared lookup, so a style not yet registered in the shared collection
        /// can be placed in a drawing.
        /// </summary>
        public Style UseStyle(Database db, Style SNew)
        {
            var cache = AddDB(db);
            if (cache == null)
            {
                return null;
            }
            return cache.UseStyle(SNew.Id, SNew, true);
        }

        /// <summary>
        /// Passing false skips the cached copy. The current shared style is therefore cloned again
        /// and written under the same Guid key, replacing what the drawing held.
        /// </summary>
        public Style UpdateCashedStyle(Database db, Guid guid)
        {
            var cache = AddDB(db);
            if (cache == null)
            {
                return null;
            }
            return cache.UseStyle(guid, null, false);
        }

        /// <summary>
        /// Reloads every tracked cache while holding the cache map lock. A failure in one database
        /// is traced, and the rest still load.
        /// </summary>
        public void LoadStyles(bool bForceReload)
        {
            if (DatabaseStyleCachesMap == null)
            {
                return;
            }

            lock (DatabaseStyleCachesMap)
            {
                foreach (var item in DatabaseStyleCachesMap)
                {
                    try
                    {
                        if (item.Value != null)
                        {
                            item.Value.LoadStyles(bForceReload);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine("Load Styles failed: " + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Only an existing cache is reloaded. Unlike GetStyle, this never creates a cache for an
        /// untracked database.
        /// </summary>
        public void LoadStyles(Database db, bool bForceReload)
        {
            if (DatabaseStyleCachesMap == null || db == null)
            {
                return;
            }

            lock (DatabaseStyleCachesMap)
            {
                DatabaseStyleCache cache;
                if (DatabaseStyleCachesMap.TryGetValue(db, out cache))
                {
                    cache.LoadStyles(bForceReload);
                }
            }
        }

        /// <summary>
        /// Delegates to the cache, which removes styles not referenced by any entity, writes the
        /// dictionary back and then resets itself. An untracked database is left alone.
        /// </summary>
        public void PurgeUnusedStyles(Database db)
        {
            if (DatabaseStyleCachesMap == null || db == null)
            {
                return;
            }

            lock (DatabaseStyleCachesMap)
            {
                DatabaseStyleCache cache;
                if (DatabaseStyleCachesMap.TryGetValue(db, out cache))
                {
                    cache.PurgeUnusedStyles(false);
                }
            }
        }

        /// <summary>
        /// Removes the given Guids from the database's cache and rewrites its dictionary. Guids the
        /// cache does not hold have no effect, and an untracked database is ignored.
        /// </summary>
        public void PurgeStyles(Database db, HashSet<Guid> unusedStyles)
        {
            if (DatabaseStyleCachesMap == null || db == null)
            {
                return;
            }

            lock (DatabaseStyleCachesMap)
            {
                DatabaseStyleCache cache;
                if (DatabaseStyleCachesMap.TryGetValue(db, out cache))
                {
                    cache.PurgeStyles(unusedStyles);
                }
            }
        }

        /// <summary>
        /// Makes sure newStyle is in the drawing, then points every entity that used gOldID to it.
        /// It returns early when the copy fails, when the ids are the same or when no entity
        /// matches.
        /// </summary>
        public void UpdateEntityStyle(Database db, Guid gOldID, Style newStyle)
        {
            if (db == null || newStyle == null)
            {
                return;
            }

            Style s = UseStyle(db, newStyle);
            if (s == null)
            {
                return;
            }

            if(s.Id == gOldID)
            {
                return;
            }

            // FindEntities returns null only for a null database, which was already excluded
            // above.
            List<ObjectId> lEntityIds = FindEntities(db, gOldID);
            if (lEntityIds.Count == 0)
            {
                return;
            }

            using (var transaction = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in lEntityIds)
                {
                    try
                    {
                        // Each entity is handled in its own try, so one failing entity is traced
                        // and skipped without stopping the others or the commit.
                        var wrapper = Entities.EntityWrapper.OpenWrapper(transaction, id, OpenMode.ForWrite, false, true);
                        if (wrapper != null)
                        {
                            // The drawing's copy s is assigned, not newStyle, so entities
                            // reference the clone that UseStyle stored.
                            wrapper.Style = s;
                            // The new style is written to the entity's stored properties, and the
                            // graphics are flagged as modified so the entity is regenerated.
                            wrapper.SaveXProp();
                            //invalidate object and XData
                            wrapper.BaseEntity.RecordGraphicsModified(true);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine("Update Entity Style: " + ex.ToString());
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Refreshes the drawing's copy of the style from the shared one. Every entity using it
        /// then reloads its default values from that style and is redrawn.
        /// </summary>
        public void UpdateEntityStyle(Database db, Guid styleId)
        {
            if (db == null)
            {
                return;
            }

            Style s = UpdateCashedStyle(db, styleId);
            if (s == null)
            {
                return;
            }

            List<ObjectId> lEntityIds = FindEntities(db, styleId);
            if (lEntityIds.Count == 0)
            {
                return;
            }

            var tm = db.TransactionManager;
            using (var transaction = tm.StartTransaction())
            {
                foreach (ObjectId id in lEntityIds)
                {
                    try
                    {
                        var wrapper = Entities.EntityWrapper.OpenWrapper(transaction, id, OpenMode.ForWrite, false, true);
                        if (wrapper != null)
                        {
                            wrapper.LoadDefaultsFromStyle();
                            //invalidate object and XData
                            wrapper.Redraw();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine("Update Entity Style: " + ex.ToString());
                    }
                }
                transaction.Commit();
            }
            // The graphics flush is queued after the commit so the redraws requested for each
            // entity are shown.
            tm.QueueForGraphicsFlush();
        }

        /// <summary>
        /// Reads only an existing cache and never creates one. A null EntityType returns every
        /// style in the drawing; an untracked database gives an empty list.
        /// </summary>
        public List<Style> GetDatabaseStyles(Database db, System.Type EntityType)
        {
            DatabaseStyleCache cache;
            if (DatabaseStyleCachesMap != null && db != null && DatabaseStyleCachesMap.TryGetValue(db, out cache))
            {
                return cache.GetStyles(EntityType);
            }
            return new List<Style>();
        }

        /// <summary>
        /// Lists the shared profile and predefined styles first, then the drawing's own styles
        /// whose Id is not already listed, so each Id appears once.
        /// </summary>
        public List<Style> GetAvailableStylesForEntity(Database db, System.Type EntityType)
        {
            HashSet<Guid> presentedStylesIds = new HashSet<Guid>();
            List<Style> ret = new List<Style>();

            foreach (var S in Instance.GetStyles(EntityType))
            {
                if (S.FromUserProfile || S.IsPredefined)
                {
                    presentedStylesIds.Add(S.Id);
                    ret.Add(S);
                }
            }

            var DBStyles = GetDatabaseStyles(db, EntityType);
            foreach (var S in DBStyles)
            {
                if (!presentedStylesIds.Contains(S.Id))
                {
                    ret.Add(S);
                }
            }
            return ret;
        }

        /// <summary>
        /// Raised by DatabaseStyleCache.ResetStyleCache with the affected Database as sender, each
        /// time a cache is reset or reloaded.
        /// </summary>
        public static event EventHandler OnDBStylesModified;

        #endregion

        #region  DB Style Dictionary helper methods

        /// <summary>
        /// Walks NamedObjects, then Telrarex, then Styles, read-only; returns ObjectId.Null at the
        /// first missing level and never creates anything.
        /// </summary>
        public static ObjectId GetStyleDictionaryId(Database db)
        {
            if (db == null)
            {
                return ObjectId.Null;
            }
            ObjectId idDict = ObjectId.Null;
            // An OpenCloseTransaction is used, and Commit sits in finally, so the transaction is
            // closed even on the early returns inside the try.
            using (var transaction = new OpenCloseTransaction())
            {
                try
                {
                    DBDictionary namedObjectDict = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (namedObjectDict == null || namedObjectDict.Contains(_TelrarexRootDict) == false)
                    {
                        return ObjectId.Null;
                    }
                    // The id is checked for null after Contains, so a root entry whose id reads
                    // null also counts as missing.
                    ObjectId SPDSDictId = namedObjectDict.GetAt(_TelrarexRootDict);
                    if (SPDSDictId.IsNull)
                    {
                        return ObjectId.Null;
                    }
                    namedObjectDict = transaction.GetObject(SPDSDictId, OpenMode.ForRead) as DBDictionary;
                    if (namedObjectDict == null || namedObjectDict.Contains(_TelrarexStylesDict) == false)
                    {
                        return ObjectId.Null;
                    }
                    idDict = namedObjectDict.GetAt(_TelrarexStylesDict);
                }
                finally
                {
                    transaction.Commit();
                }
            }
            return idDict;
        }

        /// <summary>
        /// Returns the existing Styles dictionary or creates it, creating the Telrarex root first
        /// when needed.
        /// </summary>
        internal static ObjectId CreateStyleDictionary(Database db)
        {
            if (db == null)
            {
                return ObjectId.Null;
            }

            ObjectId idDict = ObjectId.Null;
            // The root is created, or found, by CreateRootDictionary in its own transaction, which
            // is committed before this one opens it.
            using (var transaction = new OpenCloseTransaction())
            {
                try
                {
                    ObjectId SPDSDictId = CreateRootDictionary(db);
                    if (SPDSDictId.IsNull)
                    {
                        return ObjectId.Null;
                    }
                    DBDictionary SPDSDict = transaction.GetObject(SPDSDictId, OpenMode.ForRead) as DBDictionary;

                    if (SPDSDict.Contains(_TelrarexStylesDict))
                    {
                        idDict = SPDSDict.GetAt(_TelrarexStylesDict);
                    }
                    if (idDict.IsNull)
                    {
                        // The root was opened for read, so it must be upgraded before SetAt can
                        // add the new child.
                        if (SPDSDict.IsWriteEnabled == false)
                        {
                            SPDSDict.UpgradeOpen();
                        }
                        DBDictionary StyleDict = new DBDictionary();
                        // Hard ownership makes the dictionary's entries go along with it when it
                        // is deep cloned or wblocked, which the clone handling below depends on.
                        StyleDict.TreatElementsAsHard = true;
                        idDict = SPDSDict.SetAt(_TelrarexStylesDict, StyleDict);
                        // A new dictionary must also be registered with the transaction after
                        // SetAt gives it its database id.
                        transaction.AddNewlyCreatedDBObject(StyleDict, true);
                    }
                }
                finally
                {
                    transaction.Commit();
                }
            }
            return idDict;
        }

        /// <summary>
        /// Read-only lookup of the Telrarex root; returns ObjectId.Null when it is absent.
        /// </summary>
        public static ObjectId GetRootDictionaryId(Database db)
        {
            if (db == null)
            {
                return ObjectId.Null;
            }
            ObjectId idDict = ObjectId.Null;
            // This lookup has no try block. An exception from GetObject propagates to the caller
            // after the using block disposes the transaction.
            using (var transaction = new OpenCloseTransaction())
            {
                DBDictionary namedObjectDict = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (namedObjectDict != null && namedObjectDict.Contains(_TelrarexRootDict) == true)
                {
                    idDict = namedObjectDict.GetAt(_TelrarexRootDict);
                }
                transaction.Commit();
            }
            return idDict;
        }

        /// <summary>
        /// Creates the Telrarex root under the named objects dictionary when absent, with hard-owned
        /// elements for the same cloning reason as the styles dictionary.
        /// </summary>
        internal static ObjectId CreateRootDictionary(Database db)
        {
            if (db == null)
            {
                return ObjectId.Null;
            }
            ObjectId idDict = ObjectId.Null;
            using (var transaction = new OpenCloseTransaction())
            {
                try
                {
                    DBDictionary namedObjectDict = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;

                    if (namedObjectDict == null)
                    {
                        return ObjectId.Null;
                    }
                    if (namedObjectDict.Contains(_TelrarexRootDict))
                    {
                        idDict = namedObjectDict.GetAt(_TelrarexRootDict);
                    }
                    //if SPDS standard dictionary in DB not yet exist create it
                    if (idDict.IsNull)
                    {
                        // The named objects dictionary was opened for read, so it is upgraded
                        // before the new root entry is written.
                        namedObjectDict.UpgradeOpen();
                        DBDictionary RootDict = new DBDictionary();
                        RootDict.TreatElementsAsHard = true;
                        idDict = namedObjectDict.SetAt(_TelrarexRootDict, RootDict);
                        transaction.AddNewlyCreatedDBObject(RootDict, true);
                    }
                }
                finally
                {
                    transaction.Commit();
                }
            }
            return idDict;
        }
        #endregion

        #region Database related private methods
        /// <summary>
        /// Returns the cache for db and creates one on first sight. Only the creating call attaches
        /// the three database event handlers, so they are attached once per database. A null
        /// database gives null.
        /// </summary>
        private DatabaseStyleCache AddDB(Database db)
        {
            if (DatabaseStyleCachesMap == null || db == null)
            {
                return null;
            }
            DatabaseStyleCache ret = null;
            lock (DatabaseStyleCachesMap)
            {
                if (DatabaseStyleCachesMap.TryGetValue(db, out ret) == false)
                {
                    ret = new DatabaseStyleCache(db);
                    DatabaseStyleCachesMap.Add(db, ret);
                    // When the database is destroyed, RemoveDB drops the cache and the handlers.
                    db.DatabaseToBeDestroyed += new EventHandler(OnDatabaseToBeDestroyed);
                    // After a DWG has been read, the cache is forced to reload from the file's
                    // styles dictionary.
                    db.InitialDwgFileOpenComplete += new EventHandler(OnInitialDwgFileOpenComplete);
                    // Before every save, the cache writes its styles back into the drawing.
                    db.BeginSave += new DatabaseIOEventHandler(OnBeginSave);
                }
            }
            return ret;
        }

        private void RemoveDB(Database db)
        {
            if (DatabaseStyleCachesMap == null)
            {
                return;
            }
            lock (DatabaseStyleCachesMap)
            {
                DatabaseStyleCache cache = null;
                if (DatabaseStyleCachesMap.TryGetValue(db, out cache) && cache != null)
                {
                    // RemoveStyleCache also removes the database's StylesDictionary and any shared
                    // styles that only this drawing used.
                    cache.RemoveStyleCache();
                }
                // Handlers are detached only when an entry was really removed, which matches
                // AddDB, where handlers are added only with a new entry.
                if (DatabaseStyleCachesMap.Remove(db))
                {
                    if (db != null)
                    {
                        db.DatabaseToBeDestroyed -= new EventHandler(OnDatabaseToBeDestroyed);
                        db.InitialDwgFileOpenComplete -= new EventHandler(OnInitialDwgFileOpenComplete);
                        db.BeginSave -= new DatabaseIOEventHandler(OnBeginSave);
                    }
                }
            }
        }

        private void RemoveAll()
        {
            try
            {
                // The keys are copied first because RemoveDB changes the map while the loop runs.
                List<Database> dbList = new List<Database>(DatabaseStyleCachesMap.Keys);
                foreach (var db in dbList)
                {
                    RemoveDB(db);
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Collects every non-empty style id referenced by Telrarex entities in all local blocks;
        /// external and overlay references are skipped. Used is created when null, and ids already
        /// in it are kept.
        /// </summary>
        public static void FindStylesInUse(Database db, ref HashSet<Guid> Used, bool bSearchErased)
        {
            if (Used == null)
            {
                Used = new HashSet<Guid>();
            }
            if (db == null)
            {
                return;
            }
            using (var transaction = new OpenCloseTransaction())
            {
                // The third argument lets an erased block table still be opened when erased
                // objects are searched.
                BlockTable bt = transaction.GetObject(db.BlockTableId, OpenMode.ForRead, bSearchErased) as BlockTable;
                if (bt == null)
                {
                    return;
                }

                // Go through the blocks, and then the entities we find
                // along the way
                if (bSearchErased)
                    bt = bt.IncludingErased;

                foreach (ObjectId btrId in bt)
                {
                    try
                    {
                        // Get the block table record
                        BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForRead, bSearchErased) as BlockTableRecord;
                        if (btr == null)
                        {
                            continue;
                        }

                        // Blocks that come from external or overlay references are skipped, so
                        // their entities' styles never count as used.
                        if (btr.IsFromExternalReference || btr.IsFromOverlayReference)
                        {
                            continue;
                        }
                        // Open it
                        if (bSearchErased)
                            btr = btr.IncludingErased;

                        // Go through the block's entities and find those
                        // that are Telrarex ones
                        foreach (ObjectId id in btr)
                        {
                            try
                            {
                                DBObject obj = transaction.GetObject(id, OpenMode.ForRead, bSearchErased);

                                // Objects without an entity header come back as null here and are
                                // skipped. Their styles cannot be read.
                                var eh = Overrules.OverrulesHelper.GetEntityHeader(obj);

                                if (eh == null)
                                {
                                    continue;
                                }
                                // Entities with an empty style Guid add nothing to the set.
                                if (eh.Style != Guid.Empty)
                                {
                                    Used.Add(eh.Style);
                                }
                            }
                            catch (System.Exception)
                            {
                                // Well, we try...not an entity - so skip it
                            }
                        }
                    }
                    catch (System.Exception)
                    {

                        // Not a block - so skip it
                    }
                }
                // Do not forget to commit changes...even when we have not
                // made any.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns the ids of entities whose header style equals gStyle, searching every local
        /// block. It returns an empty list when there is no block table and null only for a null
        /// database.
        /// </summary>
        public static List<ObjectId> FindEntities(Database db, Guid gStyle)
        {
            if (db == null)
            {
                return null;
            }

            List<ObjectId> ret = new List<ObjectId>();

            using (var transaction = new OpenCloseTransaction())
            {
                BlockTable bt = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                {
                    return ret;
                }

                // Go through the blocks, and then the entities we find
                // along the way
                foreach (ObjectId btrId in bt)
                {
                    try
                    {
                        // Get the block table record
                        BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                        if (btr == null)
                        {
                            continue;
                        }
                        if (btr.IsFromExternalReference || btr.IsFromOverlayReference)
                        {
                            continue;
                        }

                        // Go through the block's entities and find those
                        // that are Telrarex ones
                        foreach (ObjectId id in btr)
                        {
                            try
                            {
                                // Erased objects stay closed (false), while the final true forces
                                // entities on locked layers to open, so those entities are found
                                // too.
                                DBObject obj = transaction.GetObject(id, OpenMode.ForRead, false, true);
                                var eh = Overrules.OverrulesHelper.GetEntityHeader(obj);

                                if (eh == null)
                                {
                                    continue;
                                }

                                // Passing Guid.Empty collects every entity whose header has no
                                // style.
                                if (eh.Style == gStyle)
                                {
                                    ret.Add(id);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Trace.WriteLine("Find entities: " + ex.ToString());
                                // Well, we try...not an entity - so skip it
                            }
                        }
                    }
                    catch (System.Exception)
                    {

                        // Not a block - so skip it
                    }
                }
                // Do not forget to commit changes...even when we have not
                // made any.
                transaction.Commit();
            }
            return ret;
        }

        private void OnDatabaseConstructed(object sender, EventArgs e)
        {
            // Every newly constructed database gets a cache and its event handlers right away,
            // even before it has any content.
            AddDB(sender as Database);
        }

        private void OnDatabaseToBeDestroyed(object sender, EventArgs e)
        {
            RemoveDB(sender as Database);
        }

        private void OnInitialDwgFileOpenComplete(object sender, EventArgs e)
        {
            // The cache may have been built when the database was constructed, before the drawing
            // was read. A forced reload therefore picks up the styles stored in the file.
            AddDB(sender as Database).LoadStyles(true);
        }
        private void OnBeginSave(object sender, DatabaseIOEventArgs e)
        {
            Database db = sender as Database;
            DatabaseStyleCache cache = null;
            {
                if (DatabaseStyleCachesMap.TryGetValue(db, out cache))
                {
                    // True forces every cached record to be rewritten into its Xrecord before the
                    // drawing is saved.
                    cache.SaveStyles(true);
                }
            }
        }
        internal void OnBeginDeepCloneTranslation(object sender, IdMappingEventArgs e)
        {
            // Only wblock and the two insert kinds move styles between drawings. Other clone types
            // return at once.
            if (e.IdMapping.DeepCloneContext != DeepCloneType.Wblock && e.IdMapping.DeepCloneContext != DeepCloneType.Insert && e.IdMapping.DeepCloneContext != DeepCloneType.InsertCopy)
            {
                return;
            }

            Database orgDb = e.IdMapping.OriginalDatabase;
            Database dstDb = e.IdMapping.DestinationDatabase;
            // A clone inside the same database needs no style transfer.
            if (orgDb == dstDb)
            {
                return;
            }

            ObjectId org_StylesId = GetStyleDictionaryId(orgDb);
            // A source without a styles dictionary has nothing to copy, and the destination is not
            // touched.
            if (org_StylesId.IsNull)
            {
                return;
            }

            // Both databases get caches here, so the destination cache exists to be reset after
            // the copy.
            DatabaseStyleCache orgCache = AddDB(orgDb);
            DatabaseStyleCache dstCache = AddDB(dstDb);

            // A wblock copies the whole Telrarex root into the new drawing, so nothing has to be
            // merged.
            if (e.IdMapping.DeepCloneContext == DeepCloneType.Wblock)
            {
                #region Try to append whole tree

                using (Transaction transaction = dstDb.TransactionManager.StartTransaction())
                {
                    using (OpenCloseTransaction orgOCT = orgDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        DBDictionary orgStylesDict = (DBDictionary)orgOCT.GetObject(org_StylesId, OpenMode.ForRead);
                        // Each dictionary is switched to hard ownership and back to read before
                        // wblocking. The root and all its entries are then carried into the new
                        // drawing.
                        if (orgStylesDict.TreatElementsAsHard == false)
                        {
                            orgStylesDict.UpgradeOpen();
                            orgStylesDict.TreatElementsAsHard = true;
                            orgStylesDict.DowngradeOpen();
                        }
                        DBDictionary targetST = (DBDictionary)orgOCT.GetObject(orgStylesDict.OwnerId, OpenMode.ForRead);
                        if (targetST.TreatElementsAsHard == false)
                        {
                            targetST.UpgradeOpen();
                            targetST.TreatElementsAsHard = true;
                            targetST.DowngradeOpen();
                        }

                        // The root dictionary is wblocked through the clone's id mapping. The
                        // clone is registered only when it is a new object.
                        DBObject cloneIDSStore = targetST.WblockClone(dstDb, e.IdMapping, false);
                        if (cloneIDSStore != null && cloneIDSStore != targetST)
                        {
                            transaction.AddNewlyCreatedDBObject(cloneIDSStore, true);
                        }

                        orgOCT.Commit();
                    }
                    transaction.Commit();
                    // The destination cache is reset so its next access reloads from the copied
                    // dictionary.
                    dstCache.ResetStyleCache();
                }

                #endregion
                return;
            }

            #region Try to merge tree

            using (Transaction transaction = dstDb.TransactionManager.StartTransaction())
            {
                // For insert, the destination's dictionary is created if needed, and source
                // entries are merged into it.
                ObjectId dstStylesId = CreateStyleDictionary(dstDb);
                if (dstStylesId.IsNull)
                {
                    return;
                }

                DBDictionary dstStylsDict = (DBDictionary)transaction.GetObject(dstStylesId, OpenMode.ForWrite);
                using (OpenCloseTransaction orgOCT = orgDb.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary orgStylsDict = (DBDictionary)orgOCT.GetObject(org_StylesId, OpenMode.ForRead);
                    if (orgStylsDict != null)
                    {
                        foreach (DBDictionaryEntry dictEntry in orgStylsDict)
                        {
                            // A key already in the destination keeps the destination's record.
                            // Only Guids missing there are copied from the source.
                            if (dstStylsDict.Contains(dictEntry.Key) == false)
                            {
                                DBObject orgDBS = orgOCT.GetObject(dictEntry.Value, OpenMode.ForRead);
                                // The record is deep cloned with the destination dictionary as
                                // owner, through the clone's id mapping.
                                DBObject dstDBS = orgDBS.DeepClone(dstStylsDict, e.IdMapping, true);
                                if (dstDBS != null)
                                {
                                    if (dstDBS != orgDBS)
                                    {
                                        transaction.AddNewlyCreatedDBObject(dstDBS, true);
                                    }
                                    // The clone is stored under the same Guid key, which keeps the
                                    // key-to-record match that LoadStyles checks.
                                    dstStylsDict.SetAt(dictEntry.Key, dstDBS);
                                }
                            }
                        }
                    }
                    orgOCT.Commit();
                }

                transaction.Commit();
                // Reset after commit so the destination cache reloads with the merged entries.
                dstCache.ResetStyleCache();
            }

            #endregion
        }

        #endregion

        #region Styles collection

        public void Clear()
        {
            // Empties the shared collection and every per-database collection. The database caches
            // and their Xrecords are left as they are.
            SharedStyles.Clear();
            lock (m_lock)
            {
                DatabaseStylesMap.Clear();
            }
        }

        public void ClearNonPredefined()
        {
            // Predefined styles stay in the shared collection. Every per-database collection is
            // dropped entirely.
            SharedStyles.Clear(StyleFlags.NonPredefined);
            lock (m_lock)
            {
                DatabaseStylesMap.Clear();
            }
        }

        public ICollection<string> GetStyleNames(Type entityType)
        {
            // delegate to collection
            TypedStyleGroup group = SharedStyles.GetStyleGroup(entityType);
            if (group == null)
            {
                // An entity type with no group in the shared collection gives an empty array
                // rather than null.
                return new string[0];
            }
            return group.GetStyleNames();
        }

        private StylesDictionary[] GetDbStylesDictionaries()
        {
            StylesDictionary[] StylesDictionaries =null;
            lock (m_lock)
            {
                // A snapshot is taken under the lock so callers can loop over it without holding
                // m_lock.
                StylesDictionaries = DatabaseStylesMap.Values.ToArray();
            }
            return StylesDictionaries;
        }

        public TypedStyleGroup[] GetStyleGroups()
        {
            // delegate to collection
            return SharedStyles.GetStyleGroups();
        }

        public bool IsPresentInDatabases(Guid styleId)
        {
            StylesDictionary[] Dicts = GetDbStylesDictionaries();
            foreach (StylesDictionary dict in Dicts)
            {
                // True as soon as any per-database collection holds this Id. With no databases
                // tracked, the result is false.
                if (dict.Get(styleId) != null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsPresentInOtherDatabases(Guid styleId, Database db)
        {
            StylesDictionary[] Dicts = GetDbStylesDictionaries();
            foreach (StylesDictionary dict in Dicts)
            {
                // The collection belonging to db is skipped, so only the other drawings are
                // checked.
                if (dict.Database == db)
                {
                    continue;
                }
                if (dict.Get(styleId) != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(Style style)
        {
            SharedStyles.Add(style);
        }

        public void Add(Style style, bool overwrite)
        {
            SharedStyles.Add(style, overwrite);
        }

        public void AddIfAbsent(Style style)
        {
            SharedStyles.AddIfAbsent(style);
        }

        public void Add(Style style, Database database, bool overwrite)
        {
            // The per-database collection is created on demand. The overwrite flag decides whether
            // an existing shared entry with the same Id is replaced or kept.
            StylesDictionary collection = GetTable(database, true);
            collection.Add(style, overwrite);
            if (overwrite)
            {
                // add to the shared
                SharedStyles.Add(style, overwrite);
            }
            else
            {
                // add to the shared
                SharedStyles.AddIfAbsent(style);
            }
        }

        public void AddIfAbsent(Style style, Database database)
        {
            // Both the database collection and the shared collection keep any existing entry with
            // the same Id.
            StylesDictionary collection = GetTable(database, true);

            collection.AddIfAbsent(style);
            // add to the shared
            SharedStyles.AddIfAbsent(style);
        }

        public void Remove(Style style,bool bFromAllDatabases)
        {
            // The shared entry is always removed, and the per-database collections only on
            // request. Xrecords stored in drawings are not touched.
            SharedStyles.Remove(style);
            if (bFromAllDatabases)
            {
                StylesDictionary[] Dicts = GetDbStylesDictionaries();
                foreach (StylesDictionary dict in Dicts)
                {
                    dict.Remove(style);
                }
            }
        }

        public void Remove(Guid styleId, bool bFromAllDatabases)
        {
            SharedStyles.Remove(styleId);
            if (bFromAllDatabases)
            {
                StylesDictionary[] Dicts = GetDbStylesDictionaries();

                foreach (StylesDictionary dict in Dicts)
                {
                    dict.Remove(styleId);
                }
            }
        }

        public void RemoveFromDatabase(Style style, Database database)
        {
            // An untracked database has no collection, so the call does nothing.
            StylesDictionary collection = GetTable(database, false);
            if (collection != null)
            {
                collection.Remove(style);
            }
        }

        public void RemoveFromDatabase(Guid styleId, Database database)
        {
            StylesDictionary collection = GetTable(database, false);
            if (collection != null)
            {
                collection.Remove(styleId);
            }
        }

        public bool RemoveFromUserProfile(Style style)
        {
            // Predefined styles are never removed from the profile, and false is returned.
            if (style.IsPredefined)
            {
                return false;
            }
            //If style is present in any of present database dictionary
            //we can't remove it from the shared shelter but can just clear
            //FromUserProfile flag
            if (CheckPresentInDatabases(style.Id))
            {
                style.FromUserProfile = false;
                Style actualStyle = this[style.Id];
                if (actualStyle == null)
                {
                    // The shared collection may not hold this Id; the style is added back so
                    // drawings that use it can still resolve it.
                    Add(style);
                }
                else
                {
                    actualStyle.FromUserProfile = false;
                }
                // The profile flag is also cleared on every per-database copy, so they stay in
                // step with the shared entry.
                RemoveFlagsInDatabaseStyles(style.Id, StyleFlags.UserProfile);
                return false;
            }

            // Used by no drawing, so the style leaves the shared collection entirely, and true is
            // returned.
            SharedStyles.Remove(style.Id);
            return true;
        }

        public bool AddToUserProfile(Style style)
        {
            if (style.IsPredefined)
            {
                return false;
            }
            Style actualStyle = this[style.Id];
            if (actualStyle == null)
            {
                // A style missing from the shared collection is added there. Otherwise the shared
                // object's flag is set rather than replacing it.
                Add(style);
            }
            else
            {
                actualStyle.FromUserProfile = true;
            }
            style.FromUserProfile = true;
            // The profile flag is also set on every per-database copy with this Id.
            AddFlagsInDatabaseStyles(style.Id, StyleFlags.UserProfile);
            return true;
        }

        public void RemoveDatabaseStyles(Database db)
        {
            try
            {
                StylesDictionary collection;
                if (DatabaseStylesMap.TryGetValue(db, out collection))
                {
                    lock (m_lock)
                    {
                        // The database's collection is removed first, so the IsPresentInDatabases
                        // check below sees only the other drawings.
                        DatabaseStylesMap.Remove(db);
                    }
                    Dictionary<Guid, Style> removeFromShared = new Dictionary<Guid, Style>();
                    //gather styles to remove from shored
                    Style[] styles = collection.GetStyles();
                    foreach (Style S in styles)
                    {
                        Style ActualStyle = this.SharedStyles.Get(S.Id);
                        // A shared style is dropped only if it is not predefined, not from the
                        // profile and not held by any other drawing.
                        if (ActualStyle != null && ActualStyle.IsPredefined == false && ActualStyle.FromUserProfile == false)
                        {
                            if (IsPresentInDatabases(ActualStyle.Id) == false)
                            {
                                removeFromShared[ActualStyle.Id] = ActualStyle;
                            }
                        }
                    }
                    //remove markeded
                    foreach (Guid id in removeFromShared.Keys)
                    {
                        // Ids are collected into a dictionary first, which removes duplicates, and
                        // then removed from the shared collection only.
                        this.Remove(id, false);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void ResetDatabaseStyles(Database db)
        {
            StylesDictionary collection;
            if (DatabaseStylesMap.TryGetValue(db, out collection))
            {
                // This only marks the collections as stale. CheckForUpdate later acts on the mark.
                collection.NeedUpdate = true;
            }
            // mark main collection to check on demand
            SharedStyles.NeedUpdate = true;
        }

        public Style Get(Guid id, Database db)
        {
            StylesDictionary collection = GetTable(db, false);
            if (collection == null)
            {
                return null;
            }
            return collection.Get(id);
        }

        public Style Get(Guid id, Database db, Type entityType)
        {
            StylesDictionary collection = GetTable(db, false);
            if (collection == null)
            {
                return null;
            }
            Style s = collection.Get(id);
            if (s == null)
            {
                return null;
            }
            // The entity type must match exactly; a style for a base or derived type gives null.
            if (s.EntityType != entityType)
            {
                return null;
            }
            return s;
        }

        public bool CheckPresentInDatabases(Guid styleId)
        {
            StylesDictionary[] Dicts = GetDbStylesDictionaries();
            foreach (StylesDictionary dict in Dicts)
            {
                // Same test as IsPresentInDatabases: true when any tracked drawing's collection
                // holds the Id.
                Style S = dict.Get(styleId);
                if (S != null)
                {
                    return true;
                }
            }
            return false;
        }

        public Style this[Guid id]
        {
            get
            {
                // delegate to collection
                return SharedStyles.Get(id);
            }
        }

        public Style[] GetStyles()
        {
            // delegate to collection
            return SharedStyles.GetStyles();
        }

        public IEnumerable<Style> GetStyles(Type entityType)
        {
            // delegate to collection
            return SharedStyles.GetStyles(entityType);
        }

        public Style[] GetStyles(Database db)
        {
            // delegate to appropriate collection
            StylesDictionary collection = GetTable(db, false);
            if (collection == null)
            {
                return new Style[0];
            }
            return collection.GetStyles();
        }

        public Style[] GetStyles(Database db, Type entityType)
        {
            // delegate to appropriate collection
            StylesDictionary collection = GetTable(db, false);
            if (collection == null)
            {
                return new Style[0];
            }
            return collection.GetStyles(entityType);
        }

        internal TypedStyleGroup GetStyleGroup(Type entityType)
        {
            return SharedStyles.GetStyleGroup(entityType);
        }

        internal TypedStyleGroup GetStyleGroup(Database db, Type entityType)
        {
            StylesDictionary collection = GetTable(db, false);
            if (collection == null)
            {
                return null;
            }
            return collection.GetStyleGroup(entityType);
        }

        private StylesDictionary GetTable(Database database, bool createIfNotFound = false)
        {
            StylesDictionary collection;
            // The lookup runs without the lock. Only the insert of a new collection is done under
            // m_lock.
            if (DatabaseStylesMap.TryGetValue(database, out collection))
            {
                return collection;
            }
            if (createIfNotFound)
            {
                collection = new StylesDictionary(this, database);
                lock (m_lock)
                {
                    DatabaseStylesMap.Add(database, collection);
                }
            }
            // With createIfNotFound false, a miss returns null, which the callers check.
            return collection;
        }

        public void CheckForUpdate(Database db)
        {
            StylesDictionary collection = GetTable(db, false);
            if (collection != null)
            {
                // Checks the database's collection first, when there is one, and then the shared
                // collection.
                collection.CheckForUpdate();
            }
            SharedStyles.CheckForUpdate();
        }

        #endregion

        #region Styles flags

        private void AddFlagsInDatabaseStyles(Guid styleId, StyleFlags flags)
        {
            StylesDictionary[] Dicts = GetDbStylesDictionaries();
            foreach (StylesDictionary dict in Dicts)
            {
                Style S = dict.Get(styleId);
                if (S != null)
                {
                    // OR sets the given bits and keeps the others on each per-database copy.
                    S.Flags |= flags;
                }
            }
        }

        private void RemoveFlagsInDatabaseStyles(Guid styleId, StyleFlags flags)
        {
            StylesDictionary[] Dicts = GetDbStylesDictionaries();
            foreach (StylesDictionary dict in Dicts)
            {
                Style S = dict.Get(styleId);
                if (S != null)
                {
                    // AND with the complement clears only the given bits. Example: Flags holding
                    // UserProfile and one other bit keeps the other bit after UserProfile is
                    // removed.
                    S.Flags &= ~flags;
                }            
            }
        }

        #endregion

        #region XDictionary SPDS resource support
        /// <summary>
        /// Key of the root entry under the named objects dictionary.
        /// </summary>
        const string _TelrarexRootDict = "Telrarex";
        /// <summary>
        /// Key of the styles dictionary under the root. Its entries are keyed by the style Guid
        /// string.
        /// </summary>
        const string _TelrarexStylesDict = "Styles";

        /// <summary>
        /// Container for Style and its XRecordId
        /// </summary>
        private class StyleXRecord
        {
            private StyleXRecord()
            {
            }
            public StyleXRecord(Style S)
            {
                // A new record has a null id until it is written into a dictionary.
                style = S; id = ObjectId.Null;
            }

            /// <summary>
            /// Reads only the first value of the Xrecord, which must be an XTextString holding the
            /// serialized style. Any other layout, or a failed deserialization, gives null.
            /// </summary>
            public static StyleXRecord Load(ObjectId id)
            {
                StyleXRecord ret = null;
                using (var transaction = new OpenCloseTransaction())
                {
                    Xrecord XRec = transaction.GetObject(id, OpenMode.ForRead) as Xrecord;
                    if (XRec != null)
                    {
                        TypedValue tv;
                        ResultBufferEnumerator buf = XRec.Data.GetEnumerator();
                        if (buf.MoveNext())
                        {
                            tv = buf.Current;
                            if (tv.TypeCode == (int)DxfCode.XTextString)
                            {
                                String StrHex = tv.Value as String;
                                Style S = Style.Deserialize(StrHex);
                                if (S != null)
                                {
                                    ret = new StyleXRecord() { id = id, style = S };
                                }
                            }
                        }
                    }
                    transaction.Commit();
                }
                return ret;
            }

            public Xrecord Save(Xrecord XR)
            {
                // Serialized without the IsDefault state, so that flag is never stored in the
                // drawing.
                string strHex = style.Serialize(StyleSerializationFlags.WithoutIsDefault);
                if (XR == null)
                {
                    XR = new Xrecord();
                }
                // The whole Data buffer is replaced. When a new Xrecord is made here, the caller
                // must add it to the database.
                XR.Data = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, strHex));

                return XR;
            }

            public ObjectId id { get; set; }
            public Style style { get; private set; }
            /// <summary>
            /// Falls back to Guid.Empty when no style is held, so such a record can never match a
            /// real key.
            /// </summary>
            public Guid guid
            {
                get
                {
                    if (style == null)
                    {
                        return Guid.Empty;
                    }
                    return style.Id;
                }
            }
        }

        /// <summary>
        /// Mirrors one drawing's styles dictionary. A null _styles means not loaded, and the next
        /// access reloads it.
        /// </summary>
        private class DatabaseStyleCache
        {
            /// <summary>
            /// Id of the one dictionary that currently has this cache's Erased and Modified
            /// handlers attached; null when none.
            /// </summary>
            private ObjectId _idStylesWithReactors = ObjectId.Null;
            private Database _db;
            private Dictionary<Guid, StyleXRecord> _styles;
            /// <summary>
            /// Set while this cache writes its own Xrecord, so the Modified event from that write
            /// does not reset the cache.
            /// </summary>
            bool _bSkipOnModified;

            public DatabaseStyleCache(Database db)
            {
                _db = db;
                _styles = null;
            }
            private void AddStyleReactors(DBObject dbS)
            {
                // Each attach or detach clears the skip flag. UseStyle therefore sets it after
                // attaching the handlers.
                _bSkipOnModified = false;

                if (dbS != null && dbS.ObjectId == _idStylesWithReactors)
                {
                    return;
                }
                RemoveStyleReactors();
                // The previous dictionary's handlers are removed before the new dictionary's id is
                // stored and its handlers attached.
                _idStylesWithReactors = dbS.ObjectId;
                if (_idStylesWithReactors.IsNull == false)
                {
                    dbS.Erased += new ObjectErasedEventHandler(OnStyleErased);
                    dbS.Modified += new EventHandler(OnStyleModified);
                    dbS.SubObjectModified += new ObjectEventHandler(OnStyleModified);
                }
            }

            private void RemoveStyleReactors()
            {
                _bSkipOnModified = false;
                ObjectId tmp = _idStylesWithReactors;

                // An id that is null or no longer valid is simply cleared, because the object
                // cannot be opened to unsubscribe.
                if (tmp.IsNull || tmp.IsValid == false)
                {
                    _idStylesWithReactors = ObjectId.Null;
                    return;
                }

                using (var transaction = new OpenCloseTransaction())
                {
                    try
                    {
                        // The dictionary is opened by id here because only its id was kept.
                        DBObject dbS = transaction.GetObject(tmp, OpenMode.ForRead);
                        if (dbS != null)
                        {
                            dbS.Erased -= new ObjectErasedEventHandler(OnStyleErased);
                            dbS.Modified -= new EventHandler(OnStyleModified);
                            dbS.SubObjectModified -= new ObjectEventHandler(OnStyleModified);

                            _idStylesWithReactors = ObjectId.Null;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }
            }

            bool RemoveStyleReactors(object sender)
            {
                _bSkipOnModified = false;
                DBObject dbS = sender as DBObject;
                if (dbS == null && dbS.Id != _idStylesWithReactors)
                {
                    return false;
                }
                try
                {
                    // The sender is already open while its event is raised, so the handlers are
                    // removed from it directly.
                    dbS.Erased -= new ObjectErasedEventHandler(OnStyleErased);
                    dbS.Modified -= new EventHandler(OnStyleModified);
                    dbS.SubObjectModified -= new ObjectEventHandler(OnStyleModified);

                    _idStylesWithReactors = ObjectId.Null;
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                    return false;
                }
                return true;
            }

            void OnStyleErased(object sender, ObjectErasedEventArgs e)
            {
                // An erased dictionary drops both its handlers and the loaded styles. The next
                // access reloads and attaches handlers again.
                RemoveStyleReactors(sender);
                ResetStyleCache();
            }

            void OnStyleModified(object sender, EventArgs e)
            {
                if (_bSkipOnModified)
                {
                    return;//we are adding style don't take care of
                }

                // Any outside change to the dictionary or its entries invalidates the cache in the
                // same way as an erase.
                RemoveStyleReactors(sender);
                ResetStyleCache();
            }

            public void ResetStyleCache()
            {
                // Besides dropping the map, this marks the per-database and shared collections as
                // stale and raises OnDBStylesModified.
                _styles = null;
                RemoveStyleReactors();

                StyleManager.Instance.ResetDatabaseStyles(_db);
                if (StyleManager.OnDBStylesModified != null)
                {
                    StyleManager.OnDBStylesModified(_db, EventArgs.Empty);
                }
            }

            public void RemoveStyleCache()
            {
                try
                {
                    _styles = null;
                    RemoveStyleReactors();
                    // Used when the database is removed. It also drops the per-database collection
                    // and the shared styles only this drawing used.
                    StyleManager.Instance.RemoveDatabaseStyles(_db);
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }

            public Style GetStyle(Guid key)
            {
                // The lazy load guarantees _styles is set before the lookup.
                LoadStyles(false);

                StyleXRecord rec;
                if (_styles.TryGetValue(key, out rec) == false)
                {
                    return null;
                }
                return rec.style;
            }

            public Style UseStyle(Guid key, Style SNew, bool useCashedStyle)
            {
                if (key == Guid.Empty)
                {
                    return null;
                }
                LoadStyles(false);

                StyleXRecord rec;
                // With useCashedStyle true, an existing record wins and nothing is written.
                if (useCashedStyle && _styles.TryGetValue(key, out rec))
                {
                    return rec.style;
                }

                var s = SNew == null ? StyleManager.Instance[key] : SNew;
                if (s == null)
                {
                    return null;
                }

                // The style found must carry the requested key. A mismatch throws InvalidKey, and
                // that exception reaches the caller because it is outside the try.
                if (s.Id != key)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidKey);
                }

                Style ret = null;
                try
                {
                    // The clone, not s itself, is what the drawing stores and what is returned.
                    ret = s.Clone(false);
                    StyleXRecord newRec = new StyleXRecord(ret);
                    using (var transaction = new OpenCloseTransaction())
                    {
                        try
                        {
                            // The dictionary is created if needed in its own transaction, then
                            // opened for write here.
                            ObjectId id = CreateStyleDictionary(_db);
                            DBDictionary Styles = (DBDictionary)transaction.GetObject(id, OpenMode.ForWrite);
                            // Handlers are attached before the skip flag is set, because attaching
                            // clears the flag.
                            AddStyleReactors(Styles);

                            _bSkipOnModified = true;

                            Xrecord XRec = newRec.Save(null);
                            // SetAt stores the record under the Guid string, the key that
                            // LoadStyles parses back.
                            newRec.id = Styles.SetAt(newRec.guid.ToString(), XRec);
                            transaction.AddNewlyCreatedDBObject(XRec, true);
                        }
                        finally
                        {
                            transaction.Commit();
                            // The flag is cleared only after commit, since the Modified events
                            // arrive while the write is applied.
                            _bSkipOnModified = false;
                        }
                    }
                    // _styles can be null if an erase reset the cache meanwhile; the new record is
                    // then picked up on the next load.
                    if (_styles != null)
                    {
                        _styles[newRec.guid] = newRec;
                    }

                    // The copy is registered in the database and shared collections, keeping any
                    // entries already there.
                    StyleManager.Instance.AddIfAbsent(newRec.style, _db);
                }
                catch (System.Exception ex)
                {
                    ret = null;
                    Trace.WriteLine("Error adding Telrarex DB style: " + ex.ToString());
                }
                return ret;
            }

            public void LoadStyles(bool bForceReload)
            {
                if (_styles != null && bForceReload == false)
                {
                    return;
                }
                if (_db == null)
                {
                    return;
                }

                // Every load resets first. That detaches handlers, marks collections stale and
                // raises OnDBStylesModified, even when no dictionary exists yet.
                ResetStyleCache();
                Dictionary<Guid, StyleXRecord> styles = new Dictionary<Guid, StyleXRecord>();
                ObjectId styleDictId = GetStyleDictionaryId(_db);
                if (styleDictId.IsNull == false)
                {
                    using (var transaction = new OpenCloseTransaction())
                    {
                        DBDictionary Styles = transaction.GetObject(styleDictId, OpenMode.ForRead) as DBDictionary;
                        if (Styles != null)
                        {
                            AddStyleReactors(Styles);

                            foreach (DBDictionaryEntry tmp in Styles)
                            {
                                try
                                {
                                    // A key that is not a Guid throws here. The entry is then
                                    // traced and skipped, like other bad records.
                                    Guid key = new Guid(tmp.Key);
                                    StyleXRecord xrec = StyleXRecord.Load(tmp.Value);
                                    //chack for inconsustent data
                                    if (xrec == null || xrec.guid != key || styles.ContainsKey(xrec.guid))
                                    {
                                        throw new System.Exception("Invalid Telrarex style XRecord.");
                                    }
                                    // The style's current hash is stored as its initial hash.
                                    xrec.style.SetInitialHash(xrec.style.Hash);
                                    styles.Add(xrec.guid, xrec);

                                    StyleManager.Instance.AddIfAbsent(xrec.style, _db);
                                }
                                catch (System.Exception ex)
                                {
                                    Trace.WriteLine("Invalid Telrarex style XRecord: " + ex.ToString());
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }

                // The map is set only once loading is complete. With no styles dictionary it is an
                // empty map, not null.
                _styles = styles;
            }

            public void SaveStyles(bool bForceRewrite)
            {
                if (_db == null || _styles == null)
                {
                    return;
                }
                ObjectId styleDictId = ObjectId.Null;
                try
                {
                    using (var transaction = _db.TransactionManager.StartTransaction())
                    {
                        styleDictId = CreateStyleDictionary(_db);
                        if (styleDictId.IsNull)
                        {
                            return;
                        }
                        DBDictionary Styles = (DBDictionary)transaction.GetObject(styleDictId, OpenMode.ForWrite);
                        // The handlers are detached so this save's own edits do not reset the
                        // cache. The finally block below attaches them again.
                        RemoveStyleReactors(Styles);

                        foreach (StyleXRecord rec in _styles.Values)
                        {
                            // A record that was never saved, or whose Xrecord is no longer in the
                            // dictionary, is written as a new Xrecord.
                            if (rec.id.IsNull || Styles.Contains(rec.id) == false)
                            {
                                Xrecord XRec = rec.Save(null);
                                rec.id = Styles.SetAt(rec.guid.ToString(), XRec);
                                transaction.AddNewlyCreatedDBObject(XRec, true);
                            }
                            else
                            {
                                string oldKey = Styles.NameAt(rec.id);
                                // A record whose key already matches is skipped unless a rewrite
                                // is forced. The comparison ignores case.
                                if (bForceRewrite == false && oldKey.Equals(rec.guid.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    continue;
                                }
                                // Otherwise the entry is renamed to the Guid key and its Xrecord
                                // is rewritten in place.
                                Styles.SetName(oldKey, rec.guid.ToString());
                                Xrecord XRec = transaction.GetObject(rec.id, OpenMode.ForWrite) as Xrecord;
                                XRec = rec.Save(XRec);
                            }
                        }
                        // Every entry whose key is not a Guid, or is not in _styles, is marked for
                        // removal. This is how purged styles leave the drawing.
                        List<string> toRemove = new List<string>();
                        foreach (DBDictionaryEntry tmp in Styles)
                        {
                            try
                            {
                                Guid key = new Guid(tmp.Key);
                                if (_styles.ContainsKey(key) == false)
                                {
                                    toRemove.Add(tmp.Key);
                                }
                            }
                            catch (System.Exception)
                            {
                                toRemove.Add(tmp.Key);
                            }
                        }
                        // Removal happens after the enumeration, and each removed Xrecord is also
                        // erased.
                        foreach (string key in toRemove)
                        {
                            ObjectId id = Styles.Remove(key);
                            DBObject dbs = transaction.GetObject(id, OpenMode.ForWrite);
                            if (dbs != null)
                            {
                                dbs.Erase();
                            }
                        }
                        transaction.Commit();
                    }
                }
                finally
                {
                    // The handlers are attached again even when the save failed, as long as the
                    // dictionary id was found.
                    if (styleDictId.IsNull == false)
                    {
                        using (OpenCloseTransaction ost = new OpenCloseTransaction())
                        {
                            try
                            {
                                DBDictionary dict = (DBDictionary)ost.GetObject(styleDictId, OpenMode.ForRead);
                                AddStyleReactors(dict);
                            }
                            finally
                            {
                                ost.Commit();
                            }
                        }
                    }
                }
            }

            public void PurgeUnusedStyles(bool bSearchErasedEntities)
            {
                LoadStyles(false);

                if (_styles == null)
                {
                    return;
                }

                HashSet<Guid> Used = null;
                // Used starts null; FindStylesInUse creates it and fills it from every local
                // block.
                FindStylesInUse(_db, ref Used, bSearchErasedEntities);

                HashSet<Guid> Unused = new HashSet<Guid>(_styles.Keys);
                // Unused holds the cached Guids that no entity references. Example: cached A, B
                // and C with only A used leaves B and C.
                Unused.ExceptWith(Used);
                PurgeStyles(Unused);
            }

            public void PurgeStyles(HashSet<Guid> unusedStyles)
            {
                if (_styles == null)
                {
                    return;
                }
                foreach (Guid key in unusedStyles)
                {
                    // Guids the cache does not hold are ignored by Remove.
                    _styles.Remove(key);
                }
                // Not forced, so only records that are new or renamed are rewritten. Xrecords for
                // removed Guids are erased by SaveStyles.
                SaveStyles(false);
                // The reset makes the next access reload from the saved dictionary and marks the
                // collections stale.
                ResetStyleCache();
            }

            public List<Style> GetStyles(Type EntityType)
            {
                LoadStyles(false);

                List<Style> ret = new List<Style>(_styles.Count);
                if (EntityType != null)
                {
                    foreach (var item in _styles)
                    {
                        // Entity types are compared exactly, so styles for derived entity types
                        // are not included. A null type returns every style.
                        if (item.Value.style.EntityType == EntityType)
                        {
                            ret.Add(item.Value.style);
                        }
                    }
                }
                else
                {
                    foreach (var item in _styles)
                    {
                        ret.Add(item.Value.style);
                    }
                }
                return ret;
            }
        }

        #endregion
    }
}
