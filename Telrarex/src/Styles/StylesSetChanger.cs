/*
 * Drives a session of editing a set of styles against the entities that were selected when the
 * session began. The constructor wraps each style in an EntityStyleChanger and records the
 * selection. HandleStyleChanges then turns each changer's edits into a concrete style, reusing any
 * style with the same content hash, and points the selected entities at it inside one transaction.
 * ApplyChanges or CancelChanges closes the session: each runs only after HandleStyleChanges has
 * set StartEdit, rewrites the selected entities' styles, purges unused styles made during the
 * session, and clears StartEdit. Clear detaches the changers from their edited styles.
 */
namespace Telrarex.Styles
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Telrarex.Entities;
    using Telrarex.Overrules;
    using Telrarex.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class StylesSetChanger
    {
        internal StylesSetChanger(Document doc, string name, Style[] styles)
        {
            this.ActiveDocument = doc;
            this.Name = name;
            if (styles == null)
            {
                this.Changers = null;
            }
            else
            {
                Style[] afters = new Style[styles.Length];
                for (int i = 0; i < styles.Length; i++)
                {
                    // Each style is looked up again in StyleManager by its id, so the changers
                    // work on the manager's instance rather than on the object that was passed in.
                    afters[i] = StyleManager.Instance[styles[i].Id];
                }
                this.Styles = new Style[styles.Length];
                this.Changers = new EntityStyleChanger[styles.Length];
                for (int i = 0; i < styles.Length; i++)
                {
                    this.Changers[i] = new EntityStyleChanger(afters[i]);
                    // Styles holds the changers' edited styles, so its entries follow the changers
                    // rather than the input array.
                    this.Styles[i] = this.Changers[i].EditedStyle;
                }
                this.NewStyleIds = new HashSet<Guid>();
                // The selection is captured once here. HandleStyleChanges, ApplyChanges,
                // CancelChanges and PurgeUnusedStyles all iterate these ids, even if the user
                // selects something else later.
                this.SelectedObjects = StyleSelector.GetSelectedSibEntities(doc).Keys.ToArray<ObjectId>();
                this.StylesHashMap = new Dictionary<string, Style>();
                // Only a lone style seeds the hash map. An edit that brings it back to its
                // starting content then resolves to that same style instead of creating a new one.
                // With several styles the map starts empty.
                if (styles.Length == 1)
                {
                    string hash = afters[0].ContentHash;
                    this.StylesHashMap.Add(hash, afters[0]);
                }
            }
        }

        internal void Clear()
        {
            foreach (EntityStyleChanger changer in this.Changers)
            {
                if (changer.EditedStyle != null)
                {
                    // Setting the edited style's changer to null detaches it; a changer with no
                    // edited style is skipped.
                    changer.EditedStyle.SetEntityStyleChanger(null);
                }
            }
        }

        /// <summary>
        /// Turns pending edits into style objects and reassigns the selection captured at start to
        /// them, all in one transaction. Any exception aborts silently without committing.
        /// </summary>
        public void HandleStyleChanges()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    // Set before any other work, so ApplyChanges and CancelChanges will act
                    // afterwards even if a later step throws.
                    this.StartEdit = true;
                    Database db = doc.Database;
                    // Maps the style id a selected entity currently references to the style it
                    // should now use. Only entities whose style id is a key get rewritten below.
                    Dictionary<Guid, Style> changedStylesMap = new Dictionary<Guid, Style>();
                    TransactionManager tm = db.TransactionManager;
                    using (Transaction t = tm.StartTransaction())
                    {
                        for (int i = 0; i < this.Changers.Length; i++)
                        {
                            EntityStyleChanger changer = this.Changers[i];
                            string hash;
                            try
                            {
                                // First case, another existing style was picked. If StyleManager
                                // knows that id, the changer is reset to it and its hash is
                                // registered for reuse. Otherwise the changer is left as it is and
                                // nothing is mapped.
                                if (changer.IsStyleReplaced)
                                {
                                    Guid entityStyleId = changer.NewEntityStyleId;
                                    Style styleByName = StyleManager.Instance[changer.NewEntityStyleId];
                                    if (styleByName != null)
                                    {
                                        // Read before ResetChanges, because the map must be keyed
                                        // by the id the entities still hold.
                                        Guid oldId = changer.EditedStyle.Id;
                                        changer.ResetChanges(styleByName);
                                        hash = styleByName.ContentHash;
                                        if (!this.StylesHashMap.ContainsKey(hash))
                                        {
                                            this.StylesHashMap.Add(hash, styleByName);
                                        }
                                        changedStylesMap[oldId] = styleByName;
                                        this.Styles[i] = changer.EditedStyle;
                                    }
                                    continue;
                                }
                                // Second case, the style's content was edited. Its ContentHash
                                // decides whether an equal style already exists.
                                if (changer.EditedStyle.IsChanged)
                                {
                                    Guid oldId = changer.EditedStyle.Id;
                                    Style newStyle = null;
                                    hash = changer.EditedStyle.ContentHash;
                                    // Example: two changers are edited to the same content hash H.
                                    // The first finds no entry for H, so it applies its changes,
                                    // records the new id in NewStyleIds and adds H. The second
                                    // finds H and is reset to that same style, so no duplicate is
                                    // created.
                                    if (this.StylesHashMap.TryGetValue(hash, out newStyle))
                                    {
                                        changer.ResetChanges(newStyle);
                                    }
                                    else
                                    {
                                        newStyle = changer.EditedStyle;
                                        changer.ApplyChanges();
                                        // Ids recorded here are the only ones PurgeUnusedStyles
                                        // can later remove.
                                        this.NewStyleIds.Add(newStyle.Id);
                                        this.StylesHashMap.Add(hash, newStyle);
                                    }
                                    changedStylesMap[oldId] = newStyle;
                                    this.Styles[i] = changer.EditedStyle;
                                    continue;
                                }
                                // Third case, only the default flag changed. The group's
                                // DefaultStyle becomes this style if it is now default, or null if
                                // the flag was cleared. No entities are remapped for this case.
                                if (changer.EditedStyle.IsDefaultChanged)
                                {
                                    bool def = changer.EditedStyle.IsDefault;
                                    changer.EditedStyle.Group.DefaultStyle = def ? changer.EditedStyle : null;
                                }
                            }
                            catch (Exception)
                            {
                                // A failure in one changer cancels only that changer's edits, and
                                // the loop moves on to the next.
                                changer.CancelChanges();
                                this.Styles[i] = changer.EditedStyle;
                            }
                        }
                        ObjectId[] ids = this.SelectedObjects;
                        if (ids != null)
                        {
                            foreach (ObjectId id in ids)
                            {
                                Style argStyle;
                                // An entity is skipped if no wrapper opens, if it has no style, or
                                // if its style id is not a key of the map.
                                EntityWrapper entity = EntityWrapper.OpenWrapper(t, id, OpenMode.ForWrite);
                                if (((entity != null) && (entity.Style != null)) && changedStylesMap.TryGetValue(entity.Style.Id, out argStyle))
                                {
                                    entity.Style = argStyle;
                                    // The entity is refreshed from its new style, saved and
                                    // redrawn, in that order, within the same transaction.
                                    entity.LoadDefaultsFromStyle();
                                    entity.SaveXProp();
                                    entity.Redraw();
                                }
                            }
                        }
                        t.Commit();
                    }
                    // Queued after the transaction is disposed, so the redraws made inside it
                    // reach the screen.
                    tm.QueueForGraphicsFlush();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing unless HandleStyleChanges started an edit. With applyToAll, Replace runs on
        /// each changer and the captured entities are rewritten in one transaction, then
        /// StyleManager updates the entities for each edited style id. Either way, unused new
        /// styles are purged and the edit is closed.
        /// </summary>
        public void ApplyChanges(bool applyToAll)
        {
            try
            {
                Document doc = this.ActiveDocument;
                using (doc.LockDocument())
                {
                    if (this.StartEdit)
                    {
                        if (applyToAll)
                        {
                            Database db = doc.Database;
                            TransactionManager tm = db.TransactionManager;
                            using (Transaction t = tm.StartTransaction())
                            {
                                for (int i = 0; i < this.Changers.Length; i++)
                                {
                                    EntityStyleChanger changer = this.Changers[i];
                                    Guid oldId = changer.EditedStyle.Id;
                                    changer.Replace();
                                    this.Styles[i] = changer.EditedStyle;
                                }
                                // The selector's map is read fresh here, but only captured
                                // entities that also appear in it are updated.
                                Dictionary<ObjectId, Style> set = StyleSelector.GetSelectedSibEntities(doc);
                                foreach (ObjectId id in this.SelectedObjects)
                                {
                                    Style argStyle;
                                    EntityWrapper entity = EntityWrapper.OpenWrapper(t, id, OpenMode.ForWrite);
                                    if (((entity != null) && (entity.Style != null)) && set.TryGetValue(id, out argStyle))
                                    {
                                        // If the entity's old style was the default, the default
                                        // flag carries over to the style it now receives.
                                        if (entity.Style.IsDefault)
                                        {
                                            argStyle.IsDefault = true;
                                        }
                                        entity.Style = argStyle;
                                        entity.LoadDefaultsFromStyle();
                                        entity.SaveXProp();
                                    }
                                }
                                t.Commit();
                            }
                            foreach (EntityStyleChanger changer in this.Changers)
                            {
                                StyleManager.Instance.UpdateEntityStyle(doc.Database, changer.EditedStyle.Id);
                            }
                        }
                        // Reached whether applyToAll is true or false, so a session closed without
                        // applying still removes its unused new styles.
                        this.PurgeUnusedStyles();
                        this.StartEdit = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets each captured entity to the style the selector currently reports for it, carrying
        /// the default flag over as ApplyChanges does. It then purges and closes the edit. The
        /// changers themselves are not touched.
        /// </summary>
        public void CancelChanges()
        {
            try
            {
                Document doc = this.ActiveDocument;
                using (doc.LockDocument())
                {
                    if (this.StartEdit)
                    {
                        Database db = doc.Database;
                        TransactionManager tm = db.TransactionManager;
                        using (Transaction t = tm.StartTransaction())
                        {
                            Dictionary<ObjectId, Style> set = StyleSelector.GetSelectedSibEntities(doc);
                            foreach (ObjectId id in this.SelectedObjects)
                            {
                                Style argStyle;
                                EntityWrapper entity = EntityWrapper.OpenWrapper(t, id, OpenMode.ForWrite);
                                if (((entity != null) && (entity.Style != null)) && set.TryGetValue(id, out argStyle))
                                {
                                    if (entity.Style.IsDefault)
                                    {
                                        argStyle.IsDefault = true;
                                    }
                                    entity.Style = argStyle;
                                    entity.LoadDefaultsFromStyle();
                                    entity.SaveXProp();
                                    entity.Redraw();
                                }
                            }
                            t.Commit();
                            // Unlike in HandleStyleChanges, the flush is queued inside the using
                            // block, right after the commit.
                            tm.QueueForGraphicsFlush();
                        }
                        this.PurgeUnusedStyles();
                        this.StartEdit = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes only styles created during this session. It reads the style id in each captured
        /// entity's header, then purges every id in NewStyleIds that is not among them. Example:
        /// with NewStyleIds {N1, N2} and entities referencing N1 and an older style S, only N2 is
        /// purged, and S is never a candidate.
        /// </summary>
        public void PurgeUnusedStyles()
        {
            HashSet<Guid> usedIds = new HashSet<Guid>();
            Database db = this.ActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;
            using (Transaction t = tm.StartTransaction())
            {
                foreach (ObjectId id in this.SelectedObjects)
                {
                    // An entity that fails to open or whose header cannot be read is skipped, so
                    // it keeps no style in use.
                    try
                    {
                        DBObject entity = t.GetObject(id, OpenMode.ForRead);
                        OverrulesHelper.EntityHeader entityHeader = OverrulesHelper.GetEntityHeader(entity);
                        // Guid.Empty means the entity has no style, so it is not recorded.
                        if ((entityHeader != null) && (entityHeader.Style != Guid.Empty))
                        {
                            usedIds.Add(entityHeader.Style);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Committed even though the objects were only opened for reading.
                t.Commit();
            }
            HashSet<Guid> unusedStyleIds = new HashSet<Guid>(this.NewStyleIds);
            unusedStyleIds.ExceptWith(usedIds);
            StyleManager.Instance.PurgeStyles(db, unusedStyleIds);
        }

        public string Name { get; set; }

        public Style[] Styles { get; private set; }

        /// <summary>
        /// Holds one changer per style, in the same order as Styles, and is null when the
        /// constructor receives a null array.
        /// </summary>
        private EntityStyleChanger[] Changers { get; set; }

        /// <summary>
        /// True from HandleStyleChanges until ApplyChanges or CancelChanges finishes. It gates
        /// those two so they act at most once per edit.
        /// </summary>
        private bool StartEdit { get; set; }

        /// <summary>
        /// Maps content hash to style, so edits with identical content fold onto a single style.
        /// </summary>
        private Dictionary<string, Style> StylesHashMap { get; set; }

        /// <summary>
        /// Ids of styles created through ApplyChanges on a changer during HandleStyleChanges; the
        /// purge works only from this set.
        /// </summary>
        private HashSet<Guid> NewStyleIds { get; set; }

        private Document ActiveDocument { get; set; }

        private ObjectId[] SelectedObjects { get; set; }

        public int Count
        {
            get
            {
                // Returns zero when the constructor received null and Styles was never set.
                if (this.Styles != null)
                {
                    return this.Styles.Length;
                }
                return 0;
            }
        }

        public bool IsChanged
        {
            get
            {
                // True as soon as any changer reports a property change. Any exception reads as
                // false, including the one raised when Changers is null.
                try
                {
                    foreach (EntityStyleChanger changer in this.Changers)
                    {
                        if (changer.IsPropertyChanged)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
