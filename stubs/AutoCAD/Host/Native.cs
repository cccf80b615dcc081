// Stand-in for the CAD host program: not the real host. The managed half of the host's native entry points (stubs/native).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    /// <summary>
    /// Answers the calls of libacadnative.so that need the drawing or the command line: arrowhead blocks
    /// (AcDmUtil::globalArrowName / getArrowId), acedEditMTextInteractive and acedGetCurrentColors.
    /// The callbacks are registered when acad.exe's module starts (module initializer); <see cref="Register"/>
    /// may be called again, it registers once.
    /// </summary>
    public static class NativeEntryPoints
    {
        /// <summary>Background colours of model space and of layouts as acedGetCurrentColors reports them (0x00BBGGRR).</summary>
        public static uint ModelBackgroundColor { get; set; } = 0x302821;
        public static uint LayoutBackgroundColor { get; set; } = 0xFFFFFF;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr ArrowNameFn(IntPtr id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int ArrowIdFn(IntPtr name, ref IntPtr id, IntPtr db);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int EditMTextFn(IntPtr mtext, int useNewUI, int allowTabs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int ColorsFn(out uint model, out uint layout);

        [DllImport("libacadnative.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "set_callbacks")]
        static extern void SetCallbacks(ArrowNameFn name, ArrowIdFn id, EditMTextFn edit, ColorsFn colors);

        // Kept alive for the native side.
        static readonly ArrowNameFn s_name = ArrowName;
        static readonly ArrowIdFn s_id = ArrowId;
        static readonly EditMTextFn s_edit = EditMText;
        static readonly ColorsFn s_colors = Colors;
        static bool s_registered;

        public static void Register()
        {
            if (s_registered) return;
            try { SetCallbacks(s_name, s_id, s_edit, s_colors); s_registered = true; }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OnModuleLoad() => Register();

        // ---- arrowheads ---------------------------------------------------------------------------------------------

        /// <summary>The predefined arrowheads, drawn for size 1 with the tip at the origin and the shaft along -X.
        /// Each polyline: width, closed, then x, y, bulge per vertex. "" (closed filled) has no block.</summary>
        static readonly Dictionary<string, Func<Entity[]>> s_arrows = new Dictionary<string, Func<Entity[]>>(StringComparer.OrdinalIgnoreCase)
        {
            ["_ClosedBlank"] = () => new[] { Pl(0, true, 0, 0, 0, -1, 1 / 6.0, 0, -1, -1 / 6.0, 0) },
            ["_Closed"] = () => new[] { Pl(0, true, 0, 0, 0, -1, 1 / 6.0, 0, -1, -1 / 6.0, 0), Pl(0, false, -1, 0, 0, 0, 0, 0) },
            ["_Dot"] = () => new[] { Pl(0.5, true, -0.25, 0, 1, 0.25, 0, 1) },
            ["_DotSmall"] = () => new[] { Pl(0.125, true, -0.0625, 0, 1, 0.0625, 0, 1) },
            ["_DotBlank"] = () => new[] { Pl(0, true, -0.5, 0, 1, 0.5, 0, 1) },
            ["_Small"] = () => new[] { Pl(0, true, -0.125, 0, 1, 0.125, 0, 1) },
            ["_Origin"] = () => new[] { Pl(0, true, -0.5, 0, 1, 0.5, 0, 1) },
            ["_Origin2"] = () => new[] { Pl(0, true, -0.5, 0, 1, 0.5, 0, 1), Pl(0, true, -0.25, 0, 1, 0.25, 0, 1) },
            ["_Open"] = () => new[] { Pl(0, false, -1, 1 / 6.0, 0, 0, 0, 0, -1, -1 / 6.0, 0) },
            ["_Open90"] = () => new[] { Pl(0, false, -0.5, 0.5, 0, 0, 0, 0, -0.5, -0.5, 0) },
            ["_Open30"] = () => new[] { Pl(0, false, -1, 0.2679, 0, 0, 0, 0, -1, -0.2679, 0) },
            ["_Oblique"] = () => new[] { Pl(0, false, -0.5, -0.5, 0, 0.5, 0.5, 0) },
            ["_ArchTick"] = () => new[] { Pl(0.15, false, -0.5, -0.5, 0, 0.5, 0.5, 0) },
            ["_BoxBlank"] = () => new[] { Pl(0, true, -0.5, -0.5, 0, 0.5, -0.5, 0, 0.5, 0.5, 0, -0.5, 0.5, 0) },
            ["_BoxFilled"] = () => new Entity[] { new Solid(new Point3d(-0.5, -0.5, 0), new Point3d(0.5, -0.5, 0), new Point3d(-0.5, 0.5, 0), new Point3d(0.5, 0.5, 0)) },
            ["_DatumBlank"] = () => new[] { Pl(0, true, 0, 0.5774, 0, -1, 0, 0, 0, -0.5774, 0) },
            ["_DatumFilled"] = () => new Entity[] { new Solid(new Point3d(0, 0.5774, 0), new Point3d(-1, 0, 0), new Point3d(0, -0.5774, 0)) },
            ["_Integral"] = () => new[] { Pl(0, false, -0.4, -0.4, 0.4142, 0, 0, -0.4142, 0.4, 0.4, 0) },
            ["_None"] = () => new Entity[0],
        };

        static Polyline Pl(double width, bool closed, params double[] xyb)
        {
            var pl = new Polyline();
            for (int i = 0; i < xyb.Length; i += 3) pl.AddVertexAt(i / 3, new Point2d(xyb[i], xyb[i + 1]), xyb[i + 2], width, width);
            pl.Closed = closed;
            return pl;
        }

        /// <summary>The predefined arrow of a name (with or without its leading '_'), in its own spelling; null if none.</summary>
        static string Predefined(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var key = name.StartsWith("_") ? name : "_" + name;
            return s_arrows.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>globalArrowName: the arrowhead block's name (a predefined arrow in its own spelling); "" for no block.</summary>
        static IntPtr ArrowName(IntPtr idPtr)
        {
            try
            {
                var id = new ObjectId(idPtr);
                string name = "";
                if (id.IsValid && !id.IsErased)
                    using (var tr = id.Database.TransactionManager.StartTransaction())
                    {
                        if (tr.GetObject(id, OpenMode.ForRead) is BlockTableRecord btr) name = Predefined(btr.Name) ?? btr.Name;
                        tr.Commit();
                    }
                return Marshal.StringToCoTaskMemUni(name);
            }
            catch (System.Exception) { return IntPtr.Zero; }
        }

        /// <summary>getArrowId: the block of the arrow name in the database (the working one when none is given); a
        /// missing predefined arrow is created. "" is the default closed filled arrow, which has no block (null id).</summary>
        static int ArrowId(IntPtr namePtr, ref IntPtr idPtr, IntPtr dbPtr)
        {
            try
            {
                if (namePtr == IntPtr.Zero) return (int)ErrorStatus.InvalidInput;
                var name = Marshal.PtrToStringUni(namePtr);
                var db = dbPtr == IntPtr.Zero ? HostApplicationServices.WorkingDatabase : RXObject.Create(dbPtr, false) as Database;
                if (db == null) return (int)ErrorStatus.NoDatabase;
                if (name.Length == 0 || name == ".") { idPtr = IntPtr.Zero; return (int)ErrorStatus.OK; }
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var predefined = Predefined(name);
                    ObjectId id = bt.Has(name) ? bt[name] : predefined != null && bt.Has(predefined) ? bt[predefined] : ObjectId.Null;
                    if (id.IsNull)
                    {
                        if (predefined == null) { tr.Commit(); return (int)ErrorStatus.KeyNotFound; }
                        var btr = new BlockTableRecord { Name = predefined };
                        bt.UpgradeOpen();
                        id = bt.Add(btr);
                        tr.AddNewlyCreatedDBObject(btr, true);
                        foreach (var e in s_arrows[predefined]())
                        {
                            e.SetDatabaseDefaults(db);
                            e.Layer = "0";
                            e.ColorIndex = 0;
                            btr.AppendEntity(e);
                            tr.AddNewlyCreatedDBObject(e, true);
                        }
                    }
                    tr.Commit();
                    idPtr = id.OldIdPtr;
                    return (int)ErrorStatus.OK;
                }
            }
            catch (Runtime.Exception ex) { return (int)ex.ErrorStatus; }
            catch (System.Exception) { return (int)ErrorStatus.InvalidInput; }
        }

        // ---- text editor and colours ----------------------------------------------------------------------------

        /// <summary>acedEditMTextInteractive: one input line replaces the contents (an empty line keeps them).
        /// 0 when done, -1 when cancelled, -2 when the pointer is no MText.</summary>
        static int EditMText(IntPtr mtextPtr, int useNewUI, int allowTabs)
        {
            try
            {
                if (!(RXObject.Create(mtextPtr, false) is MText mtext)) return -2;
                var line = Host.Prompt("Text <" + mtext.Contents + ">: ");
                if (Host.IsCancel(line)) { Host.NoteCancel(); return -1; }
                if (line.Length > 0) mtext.Contents = line;
                return 0;
            }
            catch (System.Exception) { return -2; }
        }

        static int Colors(out uint model, out uint layout)
        {
            model = ModelBackgroundColor; layout = LayoutBackgroundColor;
            return 1;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the compiler emit a module initializer (the attribute is missing from net48).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
