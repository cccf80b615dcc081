// Stand-in for the CAD host program (NETLOAD and the command registry): not the real host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    public static partial class Host
    {
        sealed class Command
        {
            public MethodInfo Method;
            public CommandMethodAttribute Attribute;
        }

        static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Document, Type), object> instances = new Dictionary<(Document, Type), object>();
        static readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        static readonly HashSet<Assembly> loaded = new HashSet<Assembly>();

        /// <summary>Loads an add-in like NETLOAD: every IExtensionApplication.Initialize, then every [CommandMethod] by global name.</summary>
        public static void Load(string path) => Load(Assembly.LoadFrom(Path.GetFullPath(path)));

        public static void Load(Assembly assembly)
        {
            if (!loaded.Add(assembly)) return;
            // The host's managed assemblies (acmgd, acdbmgd) are this program in the stand-in.
            if (loaded.Count == 1) AppDomain.CurrentDomain.AssemblyResolve += (s, e) => new[] { "acmgd", "acdbmgd" }.Contains(new AssemblyName(e.Name).Name) ? typeof(Host).Assembly : null;
            if (ActiveDocument == null) NewDrawing();
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
            {
                var app = (IExtensionApplication)Activator.CreateInstance(t, true);
                try { app.Initialize(); applications.Add(app); }
                catch (System.Exception ex) { WriteLine("; error: " + t.FullName + ".Initialize: " + ex.Message); Trace.WriteLine(ex.ToString()); }
            }
            ExtensionLoader.MarkLoaded(assembly.ManifestModule.Name);
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var t in types)
                foreach (var m in t.GetMethods(all))
                    foreach (CommandMethodAttribute a in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        var name = (a.GlobalName ?? m.Name).TrimStart('_', '.');
                        if (commands.ContainsKey(name)) { Trace.WriteLine("Duplicate command " + name + " in " + t.FullName + "." + m.Name); continue; }
                        commands[name] = new Command { Method = m, Attribute = a };
                    }
        }

        /// <summary>Calls every add-in's Terminate (as the host does when it closes).</summary>
        public static void Terminate()
        {
            for (int i = applications.Count - 1; i >= 0; i--)
            {
                try { applications[i].Terminate(); }
                catch (System.Exception ex) { Trace.WriteLine(ex.ToString()); }
            }
            applications.Clear();
        }

        static Action AddInCommand(string name, Document doc)
        {
            if (!commands.TryGetValue(name, out var c)) return null;
            return () =>
            {
                if ((c.Attribute.Flags & (CommandFlags.UsePickSet | CommandFlags.Redraw)) == 0) doc.Editor.SetImpliedSelection(new DatabaseServices.ObjectId[0]);
                object target = null;
                if (!c.Method.IsStatic && !instances.TryGetValue((doc, c.Method.DeclaringType), out target))
                    instances[(doc, c.Method.DeclaringType)] = target = Activator.CreateInstance(c.Method.DeclaringType, true);
                try { c.Method.Invoke(target, null); }
                catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            };
        }
    }
}
