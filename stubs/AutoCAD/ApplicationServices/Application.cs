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
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public string Name { get; }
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

        /// <summary>The host's own (read-only) variables, set without notification.</summary>
        internal static void SetHostVariable(string name, object value) => sysvars[name] = value;

        public static void ShowAlertDialog(string message) => Host.WriteLine("** " + message);

        public static DialogResult ShowModalDialog(Form formToShow) => DialogDriver.Show(formToShow, true);
        public static void ShowModelessDialog(Form formToShow) => DialogDriver.Show(formToShow, false);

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
