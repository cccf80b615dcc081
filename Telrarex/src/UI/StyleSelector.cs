using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Telrarex.Entities;
using Telrarex.Common;
using Telrarex.Styles;
using Telrarex.Reactors;

namespace Telrarex.UI
{
    internal static class StyleSelector
    {
        /// <summary>
        /// The StylesDictionary objects, that contains selected styles, applied to the each opened document
        /// </summary>
        static private Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, StylesDictionary> SelectedDocStyles { get; set; }

        /// <summary>
        /// The map of selected entities with styles, applied to the each opened document
        /// </summary>
        static private Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, Dictionary<ObjectId, Style>> SelectedDocEntities { get; set; }

        /// <summary>
        /// The last selected entities, applied to the each opened document, that had associated style 
        /// </summary>
        static private Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, ObjectId> LastSelectedDocEntities { get; set; }

        /// <summary>
        /// Disable updtae flag. Used for ignoring for ImpliedSelectionChanged event or for disable tree update after styles update
        /// </summary>
        static public bool IsUpdateDisabled { get; set; }

        /// <summary>
        /// Set to true only while UpdateSelectionSet runs. The previous value is restored
        /// afterwards.
        /// </summary>
        static public bool IsUpdateMode { get; set; }

        static public bool IsCreateMode { get; set; }

        static public bool IsStylesPaletteVisible { get; set; }

        static public bool IsCommandStarted { get; private set; }

        /// <summary>
        /// SelectedStylesChanged event
        /// </summary>
        static public event StylesDelegate SelectedStylesChanged;

        /// <summary>
        /// Runs once, on first use of the class, so the document reactors are attached once per
        /// process. Documents already open at that point never raise DocumentCreated, so the loop
        /// registers them directly.
        /// </summary>
        static StyleSelector()
        {
            IsUpdateDisabled = false;
            IsUpdateMode = false;
            IsCreateMode = false;
            IsStylesPaletteVisible = false;
            // Must exist before the loop below, because AddDocument adds each open document to
            // this dictionary.
            SelectedDocStyles = new Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, StylesDictionary>();
            // If subscribing or registering throws, the remaining documents are skipped silently.
            // The fields after this block are still created.
            try
            {
                // Subscribe on Documents Reactors
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(DocumentToBeDestroyed);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentActivated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += new DocumentCollectionEventHandler(DocumentToBeDeactivated);
                foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                    AddDocument(doc);
                }
            }
            catch (System.Exception)
            {
            }
            // Assigned outside the try, so the entity maps exist even when document registration
            // fails.
            SelectedDocEntities = new Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, Dictionary<ObjectId, Style>>();
            LastSelectedDocEntities = new Dictionary<Autodesk.AutoCAD.ApplicationServices.Document, ObjectId>();
            IsCommandStarted = false;
            // IsCommandStarted follows the command start and stop notifications from DBEvents.
            // While it is true, the last selected entity is not updated.
            DBEvents.SibStylesCommandEvent += ProcessSibStylesCommandEvent;
        }

        /// <summary>
        /// Get selected styles for the active document
        /// </summary>
        /// <returns>Selected styles</returns>
        static public StylesDictionary GetSelectedStyles(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            StylesDictionary selectedStyles;
            if (!SelectedDocStyles.TryGetValue(doc, out selectedStyles))
            {
                // Created on demand, so callers never get null, even for a document the reactors
                // never registered.
                selectedStyles = new StylesDictionary(null, doc.Database);
                SelectedDocStyles.Add(doc, selectedStyles);
            }
            return selectedStyles;
        }

        /// <summary>
        /// Get the StyleEntities objects, that contains selected Telrarex entities ObjectId's and pointer to associated styles
        /// </summary>
        /// <param name="doc">The current document</param>
        /// <returns>Selected StyleEntities objects</returns>
        static public Dictionary<ObjectId, Style> GetSelectedSibEntities(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            Dictionary<ObjectId, Style> sibEntities;
            if (!SelectedDocEntities.TryGetValue(doc, out sibEntities))
            {
                // Created on demand, like the styles dictionary. The handler clears and refills
                // this map on each selection change.
                sibEntities = new Dictionary<ObjectId, Style>();
                SelectedDocEntities.Add(doc, sibEntities);
            }
            return sibEntities;
        }
        /// <summary>
        /// Get the last selected Telrarex entity with style associated with it
        /// </summary>
        /// <param name="doc">The current document</param>
        /// <returns>The last selected Telrarex entity ObjectId</returns>
        static public ObjectId GetLastSelectedSibEntity(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            ObjectId lastSelectedSibEntity;
            if (!LastSelectedDocEntities.TryGetValue(doc, out lastSelectedSibEntity))
            {
                // Registers the document with ObjectId.Null. The value returned is whatever
                // TryGetValue left in the out variable.
                LastSelectedDocEntities.Add(doc, ObjectId.Null);
            }
            return lastSelectedSibEntity;
        }

        /// <summary>
        /// Update the last selected entity
        /// </summary>
        /// <param name="doc">The current document</param>
        /// <param name="stylesMap">The StyleEntities with selected Telrarex entities</param>
        static private void UpdateLastSelectedSibEntity(Autodesk.AutoCAD.ApplicationServices.Document doc, Dictionary<ObjectId, Style> stylesMap)
        {
            // While the styles command runs, the stored entity stays frozen even though the
            // selection changes.
            if (!IsCommandStarted)
            {
                ObjectId lastSelectedSibEntity = ObjectId.Null;
                if (stylesMap.Count > 0)
                {
                    // Takes whichever entry the enumerator yields first. An empty map stores
                    // ObjectId.Null, and SelectedStyle then returns null.
                    var enumerator = stylesMap.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        lastSelectedSibEntity = enumerator.Current.Key;
                    }
                }
                LastSelectedDocEntities[doc] = lastSelectedSibEntity;
            }
        }

        /// <summary>
        /// Add styles dictionary for the document
        /// </summary>
        /// <param name="doc">The current document</param>
        static private void AddDocument(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            try
            {
                // The handler is attached before the dictionary entry. Callers test ContainsKey
                // first because Dictionary.Add throws for a document already present.
                doc.ImpliedSelectionChanged += ImpliedSelectionChanged;
                // Add a new empty Styles Dictionary to Document Manager
                SelectedDocStyles.Add(doc, new StylesDictionary(null, doc.Database));
            }
            catch (System.Exception)
            {
            }
        }

        private static void DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            if (!SelectedDocStyles.ContainsKey(e.Document))
            {
                AddDocument(e.Document);
            }
        }

        private static void DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = e.Document;
                // Detached so a closing document no longer drives selection updates. Only the
                // styles entry is removed here.
                doc.ImpliedSelectionChanged -= ImpliedSelectionChanged;
                // Delete styles dictionary for the document
                SelectedDocStyles.Remove(doc);
            }
            catch (System.Exception)
            {
            }
        }

        private static void DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            // When activation reports no document, there is nothing to publish.
            if (e.Document == null)
            {
                return;
            }
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = e.Document;
                if (!SelectedDocStyles.ContainsKey(doc))
                {
                    AddDocument(doc);
                }

                StylesDictionary stylesMap = StyleSelector.GetSelectedStyles(doc);

                // Raised even when nothing changed, so subscribers switch to the newly active
                // document's styles.
                if (SelectedStylesChanged != null)
                    SelectedStylesChanged(doc, stylesMap);
            }
            catch (System.Exception)
            {
            }
        }

        private static void DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                if (e.Document != null)
                {
                    // The outgoing document's database is handed over while that document is still
                    // open.
                    StyleManager.Instance.CheckForUpdate(e.Document.Database);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Works on the active document rather than on an event sender. It leaves the entity map
        /// and the last selected entity untouched.
        /// </summary>
        static internal void UpdateSelectionSet()
        {
            // if update is disabled or SelectedStylesChanged null - exit
            if (IsUpdateDisabled || (SelectedStylesChanged == null))
            {
                return;
            }

            // Remember Update mode befor exit
            bool isUpdateModeBefore = IsUpdateMode;
            // The previous mode is restored in finally, so a nested call does not reset an outer
            // caller's mode.
            try
            {
                // Set Update mode 
                IsUpdateMode = true;

                // Get the active documnet
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // Get the selected entities
                PromptSelectionResult selRes = doc.Editor.SelectImplied();

                // Get styles for the current document
                StylesDictionary selectedStyles = StyleSelector.GetSelectedStyles(doc);

                // Clear styles for the current document if it is not empty, when SelectedStylesChanged event
                if (selectedStyles.Count > 0)
                {
                    // Subscribers first get the emptied set, then a second notification if the new
                    // selection adds styles.
                    selectedStyles.Clear();
                    if (SelectedStylesChanged != null)
                        SelectedStylesChanged(doc, selectedStyles);
                }

                // Check that the selected entities exist
                if (selRes.Status != PromptStatus.Error && selRes.Value != null)
                {
                    // A null map means this path records no entity-to-style pairs. Any status
                    // other than Error with a value is processed, while the event handler accepts
                    // only OK.
                    if (ProcessSelectionChanged(doc, selRes.Value, selectedStyles, null) && SelectedStylesChanged != null)
                    {
                        SelectedStylesChanged(doc, selectedStyles);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Restore Update mode befor exit
                IsUpdateMode = isUpdateModeBefore;
            }
        }

        /// <summary>
        /// ImpliedSelectionChanged event handler
        /// </summary>
        static public void ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // if update is disabled - exit
            if (IsUpdateDisabled)
            {
                return;
            }
            try
            {
                if (sender is Autodesk.AutoCAD.ApplicationServices.Document)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = sender as Autodesk.AutoCAD.ApplicationServices.Document;

                    Dictionary<ObjectId, Style> sibEntities = StyleSelector.GetSelectedSibEntities(doc);
                    sibEntities.Clear();

                    StylesDictionary selectedStyles = StyleSelector.GetSelectedStyles(doc);
                    // Clearing a non-empty set must be published, even when nothing new is
                    // selected.
                    bool isNeedReloadSelectedStyles = selectedStyles.Count > 0;
                    if (isNeedReloadSelectedStyles)
                    {
                        selectedStyles.Clear();
                    }

                    PromptSelectionResult selRes = doc.Editor.SelectImplied();
                    if (selRes.Status == PromptStatus.OK)
                    {
                        // On a successful selection, the processing result is combined with the
                        // flag, so the event fires when styles were cleared or added.
                        isNeedReloadSelectedStyles |= ProcessSelectionChanged(doc, selRes.Value, selectedStyles, sibEntities);
                    }

                    if (isNeedReloadSelectedStyles && (SelectedStylesChanged != null))
                    {
                        SelectedStylesChanged(doc, selectedStyles);
                    }

                    // Runs after subscribers have been notified, and reads the entity map filled
                    // just above.
                    UpdateLastSelectedSibEntity(doc, sibEntities);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Process the current selection set
        /// </summary>
        /// <param name="doc">The current document</param>
        /// <param name="selSet">Selected entities</param>
        /// <param name="styles">The collection that will be updated with new selected styles</param>
        /// <param name="stylesMap">StyleEntities with selected entities</param>
        /// <returns>Added styles flag</returns>
        static bool ProcessSelectionChanged(Autodesk.AutoCAD.ApplicationServices.Document doc, SelectionSet selSet, StylesDictionary styles, Dictionary<ObjectId, Style> stylesMap)
        {
            bool isStyleAdded = false;

            try
            {
                // Create a transaction to open entities for read
                Editor ed = doc.Editor;
                TransactionManager tm = doc.Database.TransactionManager;
                using (tm.StartTransaction())
                {
                    // Process selected entities
                    ObjectId[] objIds = selSet.GetObjectIds();
                    foreach (ObjectId objId in objIds)
                    {
                        // An exception when opening an object escapes the inner try. It ends the
                        // loop, and the flag reached so far is returned.
                        DBObject dbObj = tm.GetObject(objId, OpenMode.ForRead);
                        if (dbObj is Entity)
                        {
                            // Get wrapper for entity
                            EntityWrapper entWrapper = EntityWrapper.GetWrapper(dbObj as Autodesk.AutoCAD.DatabaseServices.Entity);
                            if (entWrapper != null)
                            {
                                try
                                {
                                    // Get style for entity
                                    Style currStyle = entWrapper.Style;

                                    // Add entity id to StyleEntities
                                    if (stylesMap != null)
                                        stylesMap.Add(objId, currStyle);

                                    // Entities with no style, or with an empty style Guid, are
                                    // still mapped but add nothing to the styles.
                                    if (currStyle != null && currStyle.Id != Guid.Empty)
                                    {
                                        // Add style to dictionary
                                        bool isAdded = styles.AddIfAbsent(currStyle);
                                        // The result turns true only when the dictionary gained a
                                        // style it did not already hold.
                                        if (isAdded)
                                        {
                                            isStyleAdded = true;
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return isStyleAdded;
        }

        /// <summary>
        /// Clear the styles selection
        /// </summary>
        public static void ClearStylesSelection(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            // Clear the implied selection
            doc.Editor.SetImpliedSelection(new ObjectId[0]);


            // With no subscribers, the stored styles are not cleared.
            if (SelectedStylesChanged != null)
            {
                StylesDictionary selectedStyles = StyleSelector.GetSelectedStyles(doc);
                selectedStyles.Clear();
                SelectedStylesChanged(doc, selectedStyles);
            }
        }

        /// <summary>
        /// The last selected style
        /// </summary>
        public static Style SelectedStyle
        {
            get
            {
                // Get the active documnet
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // No active document means no selection, so the result is null.
                if (doc == null)
                {
                    return null;
                }

                ObjectId lastSelectedSibEntity = GetLastSelectedSibEntity(doc);
                if (lastSelectedSibEntity.IsNull)
                {
                    return null;
                }
                Style selStyle = null;
                // Create a transaction to open entities for read
                using (var transaction = doc.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Get entity
                        EntityWrapper entity = EntityWrapper.GetWrapper(transaction.GetObject(lastSelectedSibEntity, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity);
                        if (entity != null)
                        {
                            selStyle = entity.Style;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return selStyle;
            }
        }

        static private void ProcessSibStylesCommandEvent(bool isWillStart)
        {
            IsCommandStarted = isWillStart;
        }
    }
}
