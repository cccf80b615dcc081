/*
 * Wraps Telrarex entities in ProxyEnt objects from the SPDSExtProxy extension, and later unwraps
 * them again. Start loads the extension; every other public entry point except
 * UnwrapOnProxyResurrection does nothing until IsAvailable is set. Wrapping works like this: each
 * entity found by EntityWrapper gets a new ProxyEnt in a shared anonymous block tagged with XData,
 * and SwapIdWith then swaps the two objects' identities. After the swap the proxy takes the
 * entity's place, and the real entity sits in the block as the proxy's master. Unwrapping swaps
 * the identities back, erases the proxies and removes any proxy block left empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using SPDSExtProxy;
using Exception = System.Exception;

namespace Telrarex.Proxies
{
    internal class ProxyEngine
    {
        /// <summary>
        /// Names of save and exit commands, all upper case, because IsSupportedAutoSaveCommand
        /// upper-cases its input before the lookup.
        /// </summary>
        private static HashSet<string> _supportedCommandNames =
            new HashSet<string>{"QSAVE", "SAVE", "SAVEALL", "SAVEAS", "EXIT", "QUIT", "CLOSE", "CLOSEALL"};

        /// <summary>
        /// Marker string stored as the second XData item of each proxy block. CreateProxyBlock
        /// writes it and IsProxyBlock compares against it, so both must use the same value.
        /// </summary>
        private static string _sProxyBlockName = "SPDSExt proxy block";

        internal static void Start()
        {
            // A second call after a successful load does nothing, so the DBX is loaded only once.
            if (IsAvailable)
                return;
            try
            {
                string executingDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The DBX is expected in the same folder as this assembly.
                string proxyLocation = executingDir + "\\" + "SPDSExtProxy.dll";
                ExtensionLoader.Load(proxyLocation);
                UnsafeStart();
            }
            catch (Exception ex)
            {
                // If the load fails, the exception is only traced. IsAvailable stays false, so
                // WrapAll and UnwrapAll keep returning false.
                System.Diagnostics.Trace.WriteLine("SPDSExtProxy DBX failed:" + ex?.ToString());
            }

        }

        internal static bool IsAvailable { get; private set; } = false;

        //внешняя команда сохранения чертежа
        internal static bool IsSupportedAutoSaveCommand(string GlobalCommandName)
        {
            if (string.IsNullOrEmpty(GlobalCommandName))
                return false;
            // Matching ignores case: "qsave" upper-cases to "QSAVE" and is accepted. Null or empty
            // names are rejected before the lookup.
            return _supportedCommandNames.Contains(GlobalCommandName.ToUpperInvariant());
        }

        /// <summary>
        /// True only when the extension is loaded and the user option to save proxy graphics is
        /// turned on.
        /// </summary>
        internal static bool IsAutoSaveProxies => IsAvailable && Common.UserOptions.Instance.SaveProxyGraphics;

        internal static bool WrapAll(Database db)
        {
            if (!IsAvailable)
                return false;
            try
            {
                // Any exception while collecting or converting makes WrapAll return false.
                // Failures on single entities are caught inside Convert2Proxies instead, so they
                // still give true.
                Convert2Proxies(db, FindEntities4Wrap(db));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SPDSExtProxy Wrapping failed:" + ex?.ToString());
                return false;
            }
            return true;
        }

        internal static bool UnwrapAll(Database db)
        {
            if (!IsAvailable)
                return false;
            try
            {
                ConvertProxiesBack(db, FindProxies(db));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SPDSExtProxy unwrapping failed:" + ex?.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike WrapAll and UnwrapAll, this does not check IsAvailable. It acts only on ids whose
        /// class is already ProxyEnt, and it only traces errors, never returning them.
        /// </summary>
        internal static void UnwrapOnProxyResurrection(Database db, ObjectIdCollection Ids)
        {
            try
            {
                List<ObjectId> lProxies = FilterProxies(Ids);
                if (lProxies.Count > 0)
                    ConvertProxiesBack(db, lProxies);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SPDSExtProxy unwrapping failed:" + ex?.ToString());
            }
        }

        private static void UnsafeStart()
        {
            if (IsAvailable)
                return;
            // IsAvailable is set before ProxyEnt.FlushProxyEvents is called.
            IsAvailable = true;
            ProxyEnt.FlushProxyEvents();
        }

        internal static bool IsProxyBlock(BlockTableRecord btr)
        {
            // A proxy block is always anonymous, local and non-dynamic, so any other block is
            // rejected before its XData is read.
            if (btr == null || !btr.IsAnonymous || btr.IsFromExternalReference || btr.IsFromOverlayReference || btr.IsDependent || btr.IsDynamicBlock)
                return false;
            ResultBuffer rb = btr.GetXDataForApplication(Telrarex.TelrarexApp.AppName);
            if (rb != null)
            {
                ResultBufferEnumerator e = rb.GetEnumerator();
                // The first MoveNext lands on the 1001 application-name item and the second on the
                // 1000 marker string, the order CreateProxyBlock writes them in. If there are
                // fewer than two items, the check fails.
                if (e.MoveNext() && e.MoveNext())
                //Тип элемента и его регистрационное имя
                {
                    if (e.Current.Value.ToString() == _sProxyBlockName)
                        return true;
                }
            }
            return false;
        }

        //Безымянный блок для размещения спрокисованных объектов
        private static List<ObjectId> FindProxyBlocks(Database db, bool bOneIsEnough)
        {
            List<ObjectId> lret = new List<ObjectId>();
            if (db == null)
                return lret;
            // The commit is in finally, so the OpenCloseTransaction is ended even on the early
            // return for a missing block table. A record that throws is traced and skipped, and
            // the scan goes on.
            OpenCloseTransaction tr = new OpenCloseTransaction();
            try
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                    return lret;
                foreach (ObjectId id in bt)
                {
                    try
                    {
                        BlockTableRecord btr = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                        if (IsProxyBlock(btr))
                        {
                            lret.Add(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                }
            }
            finally
            {
                tr.Commit();
            }
            return lret;
        }

        /// <summary>
        /// The returned record is not in any database yet. The caller adds it to the block table
        /// and registers it with the transaction.
        /// </summary>
        private static BlockTableRecord CreateProxyBlock()
        {
            BlockTableRecord btr = new BlockTableRecord()
            {
                Name = "*U"
            };
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue(1001, TelrarexApp.AppName));
            rb.Add(new TypedValue(1000, _sProxyBlockName));
            btr.XData = rb;
            return btr;
        }

        private static List<ObjectId> FindEntities4Wrap(Database db)
        {
            List<ObjectId> lret = new List<ObjectId>();
            if (db == null)
                return lret;
            OpenCloseTransaction tr = new OpenCloseTransaction();
            try
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                    return lret;
                foreach (ObjectId id in bt)
                {
                    try
                    {
                        BlockTableRecord btr = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                        // Xref, overlay, dependent and dynamic block records are skipped, as are
                        // existing proxy blocks. Skipping proxy blocks keeps masters that are
                        // already wrapped from being wrapped a second time.
                        if (btr == null || btr.IsFromExternalReference || btr.IsFromOverlayReference || btr.IsDynamicBlock || btr.IsDependent)
                            continue;
                        if (IsProxyBlock(btr))
                            continue;
                        foreach (ObjectId eid in btr)
                        {
                            try
                            {
                                DBObject obj = tr.GetObject(eid, OpenMode.ForRead);
                                // Only entities that EntityWrapper recognises are collected. An
                                // object that throws while being opened is skipped without being
                                // traced.
                                if (Telrarex.Entities.EntityWrapper.GetWrapper(obj as Autodesk.AutoCAD.DatabaseServices.Entity) != null)
                                {
                                    lret.Add(eid);
                                }
                            }
                            catch (Exception)
                            {
                                //Пропуск невоскрешаемого объекта
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                }
            }
            finally
            {
                tr.Commit();
            }
            return lret;
        }

        private static List<ObjectId> FindProxies(Database db)
        {
            List<ObjectId> lret = new List<ObjectId>();
            if (db == null)
                return lret;
            // The class of each id is compared to ProxyEnt without opening the object, so the scan
            // covers every entity in every eligible block record, layouts included.
            RXClass rc = RXObject.GetClass(typeof(ProxyEnt));
            OpenCloseTransaction tr = new OpenCloseTransaction();
            try
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                    return lret;
                foreach (ObjectId id in bt)
                {
                    try
                    {
                        BlockTableRecord btr = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                        if (btr == null || btr.IsFromExternalReference || btr.IsFromOverlayReference || btr.IsDependent || btr.IsDynamicBlock)
                            continue;
                        foreach (ObjectId pid in btr)
                        {
                            if (pid.ObjectClass == rc)
                            {
                                lret.Add(pid);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                }
            }
            finally
            {
                tr.Commit();
            }
            return lret;
        }

        //Фильтрация замещений, вызванных воскрешением прокси. У воскреснувшего объекта класс замещен на ProxyEnt
        private static List<ObjectId> FilterProxies(ObjectIdCollection Ids)
        {
            List<ObjectId> lret = new List<ObjectId>();
            RXClass rc = RXObject.GetClass(typeof(ProxyEnt));
            foreach (ObjectId id in Ids)
            {
                // Null ids are skipped, and so is every id whose runtime class is not ProxyEnt.
                if (!id.IsNull && id.ObjectClass == rc)
                {
                    lret.Add(id);
                }
            }
            return lret;
        }

        private static int Convert2Proxies(Database db, List<ObjectId> aEnts)
        {
            if (db == null || aEnts.Count <= 0)
                return 0;
            // Only the first proxy block found is reused. If there is none, a new block is created
            // and added inside the transaction below.
            List<ObjectId> lPBlocks = FindProxyBlocks(db, true);
            ObjectId idPBlock = lPBlocks.Count > 0 ? lPBlocks[0] : ObjectId.Null;
            int converted = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord pbtr = null;
                if (idPBlock.IsNull)
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    pbtr = CreateProxyBlock();
                    idPBlock = bt.Add(pbtr);
                    tr.AddNewlyCreatedDBObject(pbtr, true);
                }
                else
                {
                    pbtr = tr.GetObject(idPBlock, OpenMode.ForWrite) as BlockTableRecord;
                }
                foreach (ObjectId id in aEnts)
                {
                    try
                    {
                        ProxyEnt prx = new ProxyEnt();
                        //Добавление ссылок на мастера и на мастерский блок
                        ObjectId mid = pbtr.AppendEntity(prx);
                        tr.AddNewlyCreatedDBObject(prx, true);
                        prx.MasterId = mid;
                        prx.MasterBlockId = idPBlock;
                        prx.SwapIdWith(id, false, false);
                        // The counter goes up as soon as the swap succeeds. An exception in the
                        // later property steps is traced but still counts as a conversion.
                        converted++;

                        //Задание свойств копируемых объектов
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = tr.GetObject(mid, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                        Telrarex.Entities.EntityWrapper w = Telrarex.Entities.EntityWrapper.GetWrapper(ent);
                        // Only the bits above the low eight are kept. For example, a
                        // CurrentVersion of 773 (0x0305) gives a proxy Version of 3.
                        prx.Version = (uint)(w.CurrentVersion >> 8);
                        prx.SetPropertiesFrom(ent);

                        ent.RecordGraphicsModified(true);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                    }
                }
                tr.Commit();
            }
            // The difference between found and converted entities is traced only when some
            // conversions failed.
            System.Diagnostics.Trace.WriteLineIf(converted < aEnts.Count, "Proxy wrapping of " + (aEnts.Count - converted).ToString() + " entity(s) failed.");
            return converted;
        }

        private static int ConvertProxiesBack(Database db, List<ObjectId> aProxies)
        {
            if (db == null || aProxies.Count <= 0)
                return 0;
            int converted = 0;
            HashSet<ObjectId> aPBlocks = new HashSet<ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in aProxies)
                {
                    try
                    {
                        ProxyEnt prx = tr.GetObject(id, OpenMode.ForWrite) as ProxyEnt;
                        if (prx == null)
                            continue;
                        // Each master block is remembered so that blocks left empty can be erased
                        // after all proxies are processed.
                        if (!prx.MasterBlockId.IsNull)
                            aPBlocks.Add(prx.MasterBlockId);
                        //у проксирования объектов без мастера не должно быть, но в документации про это ничего нет, тогда проверка его наличия лишней и так не будет, а будет просто удаление таких объектов
                        if (prx.MasterId.IsNull)
                        {
                            prx.Erase();
                            continue;
                        }
                        // Swapping back gives the original entity its first id again. The proxy
                        // takes the master id inside the proxy block and is then erased there.
                        prx.SwapIdWith(prx.MasterId, false, false);
                        converted++;
                        prx.Erase();

                        // id now opens the restored original entity, and its graphics are marked
                        // as changed.
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                        ent.RecordGraphicsModified(true);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                    }
                }
                // All proxy blocks in the database are added to the remembered ones. This lets
                // blocks left empty by earlier runs be cleaned up as well.
                aPBlocks.UnionWith(FindProxyBlocks(db, false));
                foreach (ObjectId bid in aPBlocks)
                {
                    try
                    {
                        BlockTableRecord pb = tr.GetObject(bid, OpenMode.ForWrite) as BlockTableRecord;
                        if (pb == null || !IsProxyBlock(pb))
                            continue;
                        BlockTableRecordEnumerator iter = pb.GetEnumerator();
                        // A block that still yields an entity from its enumerator is kept. Only
                        // empty blocks that pass IsProxyBlock are erased.
                        if (iter != null && iter.MoveNext())
                            continue;
                        pb.Erase();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                    }
                }
                tr.Commit();
            }
            // As in Convert2Proxies, the trace counts every proxy not restored, including erased
            // proxies that had no master.
            System.Diagnostics.Trace.WriteLineIf(converted < aProxies.Count, "Proxy unwrapping of " + (aProxies.Count - converted).ToString() + " entity(s) failed.");
            return converted;
        }
    }
}
