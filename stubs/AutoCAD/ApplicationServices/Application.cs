// Stand-in for the host's API (Autodesk.AutoCAD.ApplicationServices): not the real host.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
        public static object GetSystemVariable(string name) => ApplicationServices.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => ApplicationServices.Application.SetSystemVariable(name, value);
        public static void ShowAlertDialog(string message) => ApplicationServices.Application.ShowAlertDialog(message);
        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add => ApplicationServices.Application.SystemVariableChanged += value;
            remove => ApplicationServices.Application.SystemVariableChanged -= value;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public static class Application
    {
        static readonly DocumentCollection documents = new DocumentCollection();
        // Variables kept by the session; those of the drawing (CANNOSCALE, DIMSCALE, ...) are read from the active database.
        static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["CMDNAMES"] = "", ["CMDACTIVE"] = (short)0, ["BLOCKEDITLOCK"] = (short)0, ["VPMAXIMIZEDSTATE"] = (short)0,
            ["OSMODE"] = (short)0, ["ORTHOMODE"] = (short)0, ["PICKFIRST"] = (short)1,
        };
        static readonly List<(Runtime.RXClass Class, ContextMenuExtension Menu)> menus = new List<(Runtime.RXClass, ContextMenuExtension)>();

        public static DocumentCollection DocumentManager => documents;
        public static object Preferences { get; } = new HostPreferences();
        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static object GetSystemVariable(string name)
        {
            var db = documents.MdiActiveDocument?.Database;
            if (db != null)
                switch (name.ToUpperInvariant())
                {
                    case "CANNOSCALE": return db.Cannoscale?.Name ?? "";
                    case "CANNOSCALEVALUE": return db.Cannoscale?.Scale ?? 1.0;
                    case "DIMSCALE": return db.Dimscale;
                    case "LTSCALE": return db.Ltscale;
                    case "ANNOALLVISIBLE": return (short)(db.AnnoAllVisible ? 1 : 0);
                    case "TILEMODE": return (short)(db.TileMode ? 1 : 0);
                    case "DWGNAME": return System.IO.Path.GetFileName(documents.MdiActiveDocument.Name);
                }
            if (sysvars.TryGetValue(name, out var v)) return v;
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable " + name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            var old = GetSystemVariable(name);
            var db = documents.MdiActiveDocument?.Database;
            switch (name.ToUpperInvariant())
            {
                case "CMDNAMES": case "CMDACTIVE": case "CANNOSCALEVALUE": case "DWGNAME":
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, name + " is read-only");
                case "CANNOSCALE":
                    db.Cannoscale = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES").GetContext(Convert.ToString(value)) as DatabaseServices.AnnotationScale
                        ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown annotation scale " + value);
                    break;
                case "DIMSCALE": db.Dimscale = Convert.ToDouble(value); break;
                case "LTSCALE": db.Ltscale = Convert.ToDouble(value); break;
                case "ANNOALLVISIBLE": db.AnnoAllVisible = Convert.ToInt32(value) != 0; break;
                case "TILEMODE": db.TileMode = Convert.ToInt32(value) != 0; break;
                default: sysvars[name] = value; break;
            }
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name.ToUpperInvariant(), !Equals(old, GetSystemVariable(name))));
        }

        /// <summary>The host's own (read-only) variables, set without notification.</summary>
        internal static void SetHostVariable(string name, object value) => sysvars[name] = value;

        public static void ShowAlertDialog(string message) => Host.WriteLine("** " + message);

        public static DialogResult ShowModalDialog(Form formToShow) => DialogDriver.Show(formToShow, true);
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow) => DialogDriver.Show(formToShow, true);
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => DialogDriver.Show(formToShow, true);
        public static void ShowModelessDialog(Form formToShow) => DialogDriver.Show(formToShow, false);
        public static void ShowModelessDialog(IWin32Window owner, Form formToShow) => DialogDriver.Show(formToShow, false);
        public static void ShowModelessDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => DialogDriver.Show(formToShow, false);

        public static void AddObjectContextMenuExtension(Runtime.RXClass rxClass, ContextMenuExtension extension) => menus.Add((rxClass, extension));
        public static void RemoveObjectContextMenuExtension(Runtime.RXClass rxClass, ContextMenuExtension extension) => menus.RemoveAll(m => m.Class == rxClass && m.Menu == extension);

        internal static IReadOnlyList<(Runtime.RXClass Class, ContextMenuExtension Menu)> ObjectContextMenus => menus;
    }

    /// <summary>The host's preferences object: the add-in reaches Files.SupportPath by late binding.</summary>
    internal sealed class HostPreferences
    {
        public PreferencesFiles Files { get; } = new PreferencesFiles();
    }

    internal sealed class PreferencesFiles
    {
        public string SupportPath { get; set; } = "";
    }
}
