using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telrarex.Tests
{
    /// <summary>
    /// Loads the add-in once into the host stand-in, as NETLOAD does, and runs scripts on a new drawing.
    /// </summary>
    internal static class AddIn
    {
        static AddIn()
        {
            // The user's options, profile and dictionary copy go to a folder of the test run.
            var home = Path.Combine(Path.GetTempPath(), "telrarex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Host.Load(typeof(TelrarexApp).Assembly);
        }

        /// <summary>Opens a new drawing and runs the script on it; returns what the host printed.</summary>
        public static string Run(string script)
        {
            Host.NewDrawing();
            return Host.Run(script);
        }

        /// <summary>Runs more of a script on the drawing already open.</summary>
        public static string Continue(string script) => Host.Run(script);

        public static Database Db => Host.ActiveDatabase;

        /// <summary>Adds the entities to the current space; returns their handles, as a script names them.</summary>
        public static string[] Add(params Entity[] entities)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                foreach (var e in entities) { ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true); }
                tr.Commit();
            }
            return entities.Select(e => e.Handle.ToString()).ToArray();
        }

        /// <summary>The entities of model space, read in a transaction.</summary>
        public static T[] ModelSpace<T>() where T : Entity
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Db), OpenMode.ForRead);
                var result = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToArray();
                tr.Commit();
                return result;
            }
        }
    }
}
