// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class ObjectContext : RXObject
    {
        public string Name { get; set; } = "";
        public long UniqueIdentifier { get; internal set; }
    }

    /// <summary>An annotation scale: Scale = PaperUnits / DrawingUnits (1:100 is 0.01).</summary>
    public class AnnotationScale : ObjectContext
    {
        public AnnotationScale() { }
        public double PaperUnits { get; set; } = 1;
        public double DrawingUnits { get; set; } = 1;
        public double Scale => DrawingUnits == 0 ? 0 : PaperUnits / DrawingUnits;
    }

    public sealed class ObjectContextCollection : RXObject, IEnumerable
    {
        private readonly List<ObjectContext> _items = new List<ObjectContext>();
        private ObjectContext _current;
        private long _nextId = 1;
        internal ObjectContextCollection(string name) { Name = name; }

        public string Name { get; }
        public ObjectContext CurrentContext
        {
            get => _current;
            set { var c = value == null ? null : GetContext(value.Name); _current = c ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound); }
        }
        public bool HasContext(string contextName) => GetContext(contextName) != null;
        public ObjectContext GetContext(string contextName) => _items.FirstOrDefault(c => string.Equals(c.Name, contextName, StringComparison.OrdinalIgnoreCase));

        public void AddContext(ObjectContext context)
        {
            if (context == null || HasContext(context.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateKey);
            context.UniqueIdentifier = _nextId++;
            _items.Add(context);
            if (_current == null) _current = context;
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    /// <summary>The drawing's context collections; ACDB_ANNOTATIONSCALES holds the standard metric scales, 1:1 current.</summary>
    public sealed class ObjectContextManager : RXObject
    {
        internal const string AnnotationScales = "ACDB_ANNOTATIONSCALES";
        private readonly Dictionary<string, ObjectContextCollection> _collections = new Dictionary<string, ObjectContextCollection>(StringComparer.OrdinalIgnoreCase);

        internal ObjectContextManager(Database db)
        {
            Scales = new ObjectContextCollection(AnnotationScales);
            _collections[AnnotationScales] = Scales;
            foreach (var (p, d) in new[] { (1.0, 1.0), (1.0, 2.0), (1.0, 4.0), (1.0, 5.0), (1.0, 8.0), (1.0, 10.0), (1.0, 16.0), (1.0, 20.0), (1.0, 30.0),
                (1.0, 40.0), (1.0, 50.0), (1.0, 100.0), (1.0, 200.0), (1.0, 500.0), (1.0, 1000.0), (2.0, 1.0), (4.0, 1.0), (8.0, 1.0), (10.0, 1.0), (100.0, 1.0) })
                Scales.AddContext(new AnnotationScale { Name = p.ToString(CultureInfo.InvariantCulture) + ":" + d.ToString(CultureInfo.InvariantCulture), PaperUnits = p, DrawingUnits = d });
        }

        internal ObjectContextCollection Scales { get; }

        public ObjectContextCollection GetContextCollection(string collectionName) =>
            _collections.TryGetValue(collectionName ?? "", out var c) ? c : null;
    }

    /// <summary>Reads a .lin file: "*NAME,description" lines followed by "A,dash,..." pattern lines; a
    /// ["text",style,S=,R=,A=,X=,Y=] or [shape,file,...] element belongs to the dash before it.</summary>
    internal static class LinetypeFile
    {
        internal static void Load(Database db, string ltName, string fileName)
        {
            string path = HostApplicationServices.Current.FindFile(fileName, db, FindFileHint.Default);
            var bytes = File.ReadAllBytes(path);
            var lines = DwgText.ReadEncoding(bytes).GetString(bytes).Split('\n').Select(l => l.Trim().TrimStart('\uFEFF')).ToList();
            var table = db.LinetypeTableId.Entry?.Object as LinetypeTable ?? throw new Runtime.Exception(ErrorStatus.NoDatabase);
            bool all = ltName == "*", found = false, duplicate = false;
            for (int i = 0; i < lines.Count; i++)
            {
                if (!lines[i].StartsWith("*")) continue;
                int comma = lines[i].IndexOf(',');
                string name = (comma < 0 ? lines[i].Substring(1) : lines[i].Substring(1, comma - 1)).Trim();
                if (!all && !string.Equals(name, ltName, StringComparison.OrdinalIgnoreCase)) continue;
                found = true;
                if (table.Has(name)) { duplicate = true; continue; }
                string pattern = null;
                for (int j = i + 1; j < lines.Count && !lines[j].StartsWith("*"); j++)
                {
                    if (lines[j].Length == 0 || lines[j].StartsWith(";")) continue;
                    pattern = lines[j];
                    while (pattern.EndsWith(",") && j + 1 < lines.Count) pattern += lines[++j];
                    break;
                }
                if (pattern == null) continue;
                var rec = new LinetypeTableRecord { Name = name, AsciiDescription = comma < 0 ? "" : lines[i].Substring(comma + 1).Trim() };
                Fill(db, rec, pattern);
                table.AssertWriteEnabled();
                table.AddInternal(rec);
                if (!all) break;
            }
            if (!found) throw new Runtime.Exception(ErrorStatus.UndefinedLineType, "eUndefinedLineType: " + ltName);
            if (duplicate && !all) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + ltName);
        }

        private static void Fill(Database db, LinetypeTableRecord rec, string pattern)
        {
            var parts = Split(pattern);
            int start = parts.Count > 0 && parts[0].Trim().Equals("A", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            var inv = CultureInfo.InvariantCulture;
            var dashes = new List<double>();
            var elems = new List<(int dash, string elem)>();
            for (int k = start; k < parts.Count; k++)
            {
                string p = parts[k].Trim();
                if (p.StartsWith("[")) elems.Add((dashes.Count - 1, p.Trim('[', ']')));
                else if (p.Length > 0) dashes.Add(double.Parse(p, inv));
            }
            rec.NumDashes = dashes.Count;
            for (int k = 0; k < dashes.Count; k++) rec.SetDashLengthAt(k, dashes[k]);
            rec.PatternLength = dashes.Sum(Math.Abs);
            foreach (var (dash, elem) in elems)
            {
                if (dash < 0) continue;
                var fields = Split(elem);
                string first = fields[0].Trim();
                if (first.StartsWith("\"")) rec.SetTextAt(dash, first.Trim('"'));
                else rec.SetShapeNumberAt(dash, 0);
                if (fields.Count > 1)
                {
                    var styles = db.TextStyleTableId.Entry?.Object as TextStyleTable;
                    var style = styles?.Find(fields[1].Trim()) ?? ObjectId.Null;
                    if (style.IsNull && styles != null) style = styles.Find("Standard");
                    rec.SetShapeStyleAt(dash, style);
                }
                double x = 0, y = 0;
                foreach (var f in fields.Skip(2))
                {
                    int eq = f.IndexOf('=');
                    if (eq < 0) continue;
                    string key = f.Substring(0, eq).Trim().ToUpperInvariant();
                    string val = f.Substring(eq + 1).Trim();
                    bool abs = key == "A";
                    double num = double.Parse(val.TrimEnd('d', 'D', 'r', 'R', 'g', 'G'), inv);
                    if (key == "S") rec.SetShapeScaleAt(dash, num);
                    else if (key == "R" || key == "U" || abs) { rec.SetShapeRotationAt(dash, num * Math.PI / 180); rec.SetShapeIsUcsOrientedAt(dash, abs); }
                    else if (key == "X") x = num;
                    else if (key == "Y") y = num;
                }
                rec.SetShapeOffsetAt(dash, new Vector2d(x, y));
            }
        }

        /// <summary>Splits on commas outside brackets and quotes.</summary>
        private static List<string> Split(string s)
        {
            var r = new List<string>();
            int depth = 0, from = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quote = !quote;
                else if (!quote && c == '[') depth++;
                else if (!quote && c == ']') depth--;
                else if (!quote && depth == 0 && c == ',') { r.Add(s.Substring(from, i - from)); from = i + 1; }
            }
            r.Add(s.Substring(from));
            return r;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    using Autodesk.AutoCAD.DatabaseServices;

    public static class ObjectContexts
    {
        /// <summary>The contexts of the given collection the object has (e.g. its annotation scales).</summary>
        public static List<ObjectContext> GetContexts(DBObject obj, string collectionName)
        {
            var coll = (obj?.Database ?? HostApplicationServices.WorkingDatabase)?.ObjectContextManager.GetContextCollection(collectionName);
            var list = new List<ObjectContext>();
            if (coll == null || obj == null) return list;
            foreach (var name in obj.ContextNames)
                if (coll.GetContext(name) is ObjectContext c) list.Add(c);
            return list;
        }
    }
}
