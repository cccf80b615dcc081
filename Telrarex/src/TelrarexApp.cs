/*
 * Serves as the AutoCAD extension entry point. Initialize starts the database and style managers,
 * loads the technical dictionary and adds the support paths. It also registers a fixed set of
 * overrules on several entity classes, each filtered by this application's XData name. Terminate
 * undoes most of this in its own order, and the shared _aOverrules list is what lets it remove
 * exactly the pairs Initialize added. RegAppName makes sure the same application name exists in a
 * drawing's RegApp table, so XData written under it is valid. OGPMenu adds a right-click item on
 * block references that queues an edit command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.Common.TechnicalDictionary;
using Telrarex.Overrules;
using Telrarex.Properties;
using Telrarex.Proxies;
using Telrarex.Reactors;
using Telrarex.Styles;
using Telrarex.UI;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace Telrarex
{
    public class TelrarexApp : IExtensionApplication
    {
        #region Fields
        /// <summary>
        /// Every (class, overrule) pair handed to AddOverrule in Initialize; Terminate walks the
        /// same list to remove them. One overrule instance appears under several classes, so
        /// entries are not unique by value.
        /// </summary>
        private static List<KeyValuePair<Type, Overrule>> _aOverrules = new List<KeyValuePair<Type, Overrule>>();
        /// <summary>
        /// Set at the start of Terminate and never cleared; exposed through IsTerminating.
        /// </summary>
        private static bool _isTerminating;
        /// <summary>
        /// Used both as the XData filter of every overrule and as the RegApp record name, so
        /// objects are overruled only when their XData is registered under this name.
        /// </summary>
        private const string _appName = "Telrarex";
        
        #endregion

        #region IExtensionApplication interface 

        public void Initialize()
        {
            
            // Initialization is skipped entirely when ExtensionLoader reports this module's file
            // name as loaded.
            if (ExtensionLoader.IsLoaded(typeof (TelrarexApp).Module.Name))
                return;

            // Failures in this first block are traced and rethrown, so loading stops before any
            // overrule or path is set; the later blocks only trace and go on.
            try
            {
                // Needed for requests that name this assembly's exact full name; OnAssemblyResolve
                // hands back the loaded assembly for those and null for all others.
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

                // DB class inintialize
                DBManager.Start();
                // Subscribed after DBManager.Start; each created document's database then gets
                // template styles, subject to the user option checked in LoadAutoCADStyles.
                DBManager.Instance.DocumentCreated +=
                    (sender, e) => LoadAutoCADStyles(e.Document.Database);

                // Style class initialize
                StyleManager.Start();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SPDS Event initialization failed:" + ex);
                // Rethrowing makes the load fail visibly instead of running with managers half
                // started.
                throw;
            }

            // Event handlers and the context menu are optional for loading: an error here is only
            // traced.
            try
            {
                DBEvents.CommandEnded_AllDocs +=
                    OnRibbonCommandEnded;

                AcadApp.SystemVariableChanged +=
                               OnSystemVariableChanged;
              
                SetupCUI();
                OGPMenu.Attach();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CUI initialization failed:" + ex);
            }

            try
            {
                // The user dictionary is seeded from the default one only when the user file does
                // not exist yet; copy errors are swallowed and the fallback load below covers that
                // case.
                if (!File.Exists(TechnicalDictionary.DefaultUserDictionaryPath))
                    File.Copy(TechnicalDictionary.DefaultDictionaryPath,
                                   TechnicalDictionary.DefaultUserDictionaryPath,
                                   true);
            }
            catch (Exception )
            {
                //ignore          
            }

            // If the user copy cannot be loaded, the default dictionary is loaded instead; the
            // result of that second Load is not checked.
            if (!TechnicalDictionary.Load(TechnicalDictionary.DefaultUserDictionaryPath) )
                TechnicalDictionary.Load(TechnicalDictionary.DefaultDictionaryPath);
           
            // Fill list of overrules and assign overrulable types below:
            #region init overrules
            var avxOverrule = new DrawableOverruleEx();
            // Each overrule is a single instance shared by every class it is registered on.
            var gripOverrule = new GripOverruleEx();
            var transformOverrule = new TransformOverruleEx();
            
            // The object and osnap overrules are attached to only some classes in the loop below.
            var objectOverrule = new ObjectOverruleEx();
            var propertyOverrule = new PropertiesOverruleEx();
            var osnapOverrule = new OsnapOverruleEx();
            var geomOverrule = new GeometryOverruleEx();
           
            // Wipeout MUST increase the Overrule system usage counter to AVOID:  Overruled object MUST be constructed in order to invoke overrule code in AcDbEntity:: worldDraw()
            using (new Wipeout())
            {
            }

            // Managed types mapped to their RXClass at registration; the Wipeout constructed above
            // belongs to this list.
            Type[] aRxts = {typeof (MLeader), 
                            typeof (Autodesk.AutoCAD.DatabaseServices.Circle),
                            typeof (Polyline), 
                            typeof (Wipeout), 
                            typeof (BlockReference),
                            typeof (Table),
                            typeof (DBText),
                            typeof (MText)};

            // Each class gets five pairs (drawable, grip, transform, properties, geometry).
            // MLeader adds osnap (6) and BlockReference adds osnap and object (7), so the 8
            // classes give 40 + 1 + 2 = 43 pairs.
            foreach (var rxClass in aRxts)
            {
                _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, avxOverrule));
                _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, gripOverrule));
                _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, transformOverrule));
                
                _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, propertyOverrule));
                
                _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, geomOverrule));

                if (rxClass == typeof (MLeader) || rxClass == typeof (BlockReference) )
                    _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, osnapOverrule));
                if (rxClass == typeof (BlockReference))
                    _aOverrules.Add(new KeyValuePair<Type, Overrule>(rxClass, objectOverrule));
            }

            // A failure for any pair is swallowed so the remaining pairs still register; the pair
            // stays in _aOverrules and Terminate still calls RemoveOverrule for it.
            foreach (var pair in _aOverrules)
            {
                try
                {
                    // Set per pair, so a shared instance receives the same filter once for each
                    // class it is on.
                    pair.Value.SetXDataFilter(AppName);
                    // The false argument appends the overrule after any already registered for
                    // that class instead of putting it at the head.
                    Overrule.AddOverrule(RXObject.GetClass(pair.Key), pair.Value, false);
                }
                catch
                {
                }
            }

            // Global switch: without it no registered overrule is consulted.
            Overrule.Overruling = true;
            
            #endregion init overrules

            try
            {
                // Both entries are folders below this assembly's directory; Terminate removes the
                // same two.
                AddPathToSupportPath(Properties.Resources.HelpPath);
                AddPathToSupportPath("Support");
             }
            catch (Exception ex)
            {
                Trace.WriteLine("AddPathToSupportPath failed:" + ex);
            }
            
            try
            {
                // A proxy engine failure is traced only, so the rest of the extension still loads.
                Proxies.ProxyEngine.Start();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SPDSExtProxy DBX failed:" + ex);
            }

            //SnapManager ----------------------------------
            SnapManager.Init();
            // Detached again at the end of Terminate.
            Entities.SpecificationsMenuExtension.Attach();

            Trace.WriteLine("SPDS Extension loaded.");
        }

        /// <summary>
        /// В очередной раз загружена команда Terminate в приложении AutoCAD  
        /// </summary>
        public void Terminate()
        {
            // Set first, so code that runs during shutdown can check IsTerminating.
            _isTerminating = true;

            // Save user dictionary
            TechnicalDictionary.Save(TechnicalDictionary.DefaultUserDictionaryPath);
           
            //Styles
            StyleManager.Stop();

            // Stop receiving messages for the events of the document database
            DBManager.Stop();           

            // Removes the block-reference context menu that OGPMenu.Attach added in Initialize.
            OGPMenu.Detach();

            // Detach the overruling objects
            foreach (var pair in _aOverrules)
            {
                // One removal per pair added in Initialize, so a shared overrule is taken off each
                // class it was put on.
                Overrule.RemoveOverrule(RXObject.GetClass(pair.Key), pair.Value);
            }

            // Unhooked before the support paths are removed; no further self-resolution after this
            // point.
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
           
            // Uses the same relative names as Initialize, so the same absolute folders are
            // matched.
            RemovePathFromSupportPath(Properties.Resources.HelpPath);
            RemovePathFromSupportPath("Support");
            Entities.SpecificationsMenuExtension.Detach();
        }
         #endregion

        #region Properties
        public static bool IsTerminating
        {
            get { return _isTerminating; }
        }

        /// <summary>
        /// Название приложения
        /// </summary>
        public static string AppName
        {
            get { return _appName; }
        }

        #endregion

        /// <summary>
        /// Название приложения
        /// </summary>
        public static string RegAppName(Database db)
        {
            // Without a database the active document's one is used; when no document is open, the
            // name is returned and nothing is registered.
            if (db == null)
            {
                if (AcadApp.DocumentManager.Count == 0)
                    return _appName;
                
                db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            }

            // The table is opened read-only first and upgraded only if a record must be added.
            using (Transaction t = new OpenCloseTransaction())
            {
                try
                {
                    RegAppTable tab =
                        (RegAppTable)t.GetObject(db.RegAppTableId,OpenMode.ForRead, false);

                    // A record is added only when missing, so repeated calls leave one record and
                    // return the same name.
                    if (!tab.Has(_appName))
                    {
                        tab.UpgradeOpen();
                        var rec = new RegAppTableRecord
                        {
                            Name = _appName
                        };
                        tab.Add(rec);
                        // Registers the new record with the transaction so it is saved when the
                        // transaction commits.
                        t.AddNewlyCreatedDBObject(rec, true);
                    }
                }
                finally
                {
                    // Commit sits in finally, so it runs even when the lookup or the add throws;
                    // the exception then propagates after the commit.
                    t.Commit();
                }
            }

            // Returns the constant name, the same one used as the overrules' XData filter.
            return _appName;
        }

        #region Private methods

        private void SetupCUI()
        {
        }

        private static void OnRibbonCommandEnded(object sender, CommandEventArgs e)
        {
        }

        private static void OnSystemVariableChanged(object sender,
                                           SystemVariableChangedEventArgs e)
        {
            
        }

        private static void OnDocumentActivated_Once(object sender,
                                            DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;
            AcadApp.DocumentManager.DocumentActivated  -=
                                     OnDocumentActivated_Once;

            AcadApp.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState +=
                                               OnEnteringQuiescentState_Once;
        }

        private static void OnEnteringQuiescentState_Once(object sender, EventArgs e)
        {
        }

        internal static void LoadCUI()
        {
           
        }

        internal static void UnloadCUI()
        {
            
        }

        /// <summary>
        /// Compares the full display name, including version, culture and public key token, so only
        /// an exact match for this assembly is resolved.
        /// </summary>
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return ((args.Name == typeof(TelrarexApp).Assembly.FullName)
              ? typeof(TelrarexApp).Assembly
              : null);
        }

       
        /// <summary>
        /// AcadApp.Preferences is untyped, so Files and SupportPath are reached by late-bound
        /// reflection. The folder is the assembly directory plus rPath: with the assembly in D and
        /// rPath "Support", "A;B" becomes "A;B;D\Support".
        /// </summary>
        private static void AddPathToSupportPath(string rPath)
        {
            var acadpref = AcadApp.Preferences;
            var prefFiles = acadpref.GetType().InvokeMember("Files",
                BindingFlags.GetProperty, null, acadpref, new object[] { });

            var examplePath = (string)prefFiles.GetType().InvokeMember("SupportPath", 
                BindingFlags.GetProperty, null, prefFiles, new object[] { });

            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + 
                "\\" + rPath;

            // Case-insensitive substring search anywhere in the semicolon-separated list; any hit
            // counts as present.
            var pPath = examplePath.IndexOf(path, StringComparison.CurrentCultureIgnoreCase);

            if (pPath < 0)
            {
                examplePath = examplePath + ";" + path;
            }
            // Written back even when nothing was appended.
            prefFiles.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, 
                null, prefFiles, new object[] { examplePath });
        }

        /// <summary>
        /// Mirrors AddPathToSupportPath: builds the same absolute folder, then removes its first
        /// case-insensitive occurrence from SupportPath by position and length.
        /// </summary>
        private static void RemovePathFromSupportPath(string rPath)
        {
            var acadpref = AcadApp.Preferences;
            var prefFiles = acadpref.GetType().InvokeMember("Files",
                BindingFlags.GetProperty, null, acadpref, new object[] { });

            var examplePath = (string)prefFiles.GetType().InvokeMember("SupportPath", 
                BindingFlags.GetProperty, null, prefFiles, new object[] { });

            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + 
                "\\" + rPath;

            var pPath = examplePath.IndexOf(path, StringComparison.CurrentCultureIgnoreCase);

            if (pPath >= 0)
            {
                // Only the path's own characters are removed, starting at the match index.
                examplePath = examplePath.Remove(pPath, path.Length);
            }
            prefFiles.GetType().InvokeMember("SupportPath", 
                BindingFlags.SetProperty, null, prefFiles, new object[] { examplePath });
        }

        private void LoadAutoCADStyles(Database db)
        {
            // Does nothing unless the user option to add styles immediately is on.
            if (UserOptions.Instance.AddStylesImmediately == false) return;
            try
            {
                // Passes "*" as the name pattern for both dimension and text styles. Errors are
                // traced so a style problem does not break document creation.
                DWGTemplateManager.Instance.UseTemplateStyles(db,
                    DWGStyleType.DimensionStyle, "*",
                    DWGStyleType.TextStyle, "*");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Loading SPDS styles failed: " + ex);
            }
           
        }

        /// <summary>
        /// Adds one menu item to the right-click menu of block references, and the item queues the
        /// edit command.
        /// </summary>
        private class OGPMenu
        {
            /// <summary>
            /// Shared between Attach and Detach; Detach removes the instance Attach created, so
            /// Attach must have run first.
            /// </summary>
            static Autodesk.AutoCAD.Windows.ContextMenuExtension cme;

            /// <summary>
            /// Создание контекстного меню.
            /// </summary>
            public static void Attach()
            {
                cme = new Autodesk.AutoCAD.Windows.ContextMenuExtension();

                Autodesk.AutoCAD.Windows.MenuItem mItem = new Autodesk.AutoCAD.Windows.MenuItem(Resources.OGPEdit);
                mItem.Click += OnEdit;
                cme.MenuItems.Add(mItem);

                Autodesk.AutoCAD.Runtime.RXClass rxClass = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference));
                // Registered on the BlockReference class only, so the item appears only for block
                // references.
                Autodesk.AutoCAD.ApplicationServices.Application.AddObjectContextMenuExtension(rxClass, cme);
            }

            /// <summary>
            /// Разрушение контекстного меню.
            /// </summary>
            public static void Detach()
            {
                Autodesk.AutoCAD.Runtime.RXClass rxClass = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference));

                Autodesk.AutoCAD.ApplicationServices.Application.RemoveObjectContextMenuExtension(rxClass, cme);
            }

            private static void OnEdit(object o, System.EventArgs e)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The leading "_." uses the global, undefined-proof command name and the trailing
                // space acts as Enter; the command is queued and not echoed.
                doc.SendStringToExecute("_.sibOGPEdit ", true, false, false);
            }
        }
        #endregion
    }
}
