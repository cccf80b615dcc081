// Stand-in for the CAD host program (the drawing side of the host's commands): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD
{
    public static partial class Host
    {
        static Database CreateDatabase() => new Database(true, false);

        internal static bool IsLive(ObjectId id) => !id.IsNull && id.IsValid && !id.IsErased;

        /// <summary>The live entities of the document's current space, in drawing order.</summary>
        internal static List<ObjectId> AllEntities(Document doc)
        {
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                var ids = new List<ObjectId>();
                foreach (ObjectId id in space) if (IsLive(id)) ids.Add(id);
                return ids;
            }
        }

        /// <summary>An entity named by its handle (hex) or <c>last</c>; Null when there is none.</summary>
        internal static ObjectId FindEntity(Document doc, string text)
        {
            if (string.Equals(text, "last", StringComparison.OrdinalIgnoreCase)) return AllEntities(doc).LastOrDefault();
            if (!long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return ObjectId.Null;
            if (!doc.Database.TryGetObjectId(new Handle(h), out var id) || !IsLive(id)) return ObjectId.Null;
            return typeof(Entity).IsAssignableFrom(EntityType(id)) ? id : ObjectId.Null;
        }

        internal static Type EntityType(ObjectId id) => id.ObjectClass?.GetRuntimeType() ?? typeof(object);

        /// <summary>The point where an entity picked by handle is taken to be picked: on its first piece, else the middle of its extents.</summary>
        internal static Point3d PointOn(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                if (ent is Curve c && c.EndParam > c.StartParam) return c.GetPointAtParameter(c.StartParam + Math.Min(c.EndParam - c.StartParam, 1) / 2);
                var ext = ent.Bounds;
                return ext.HasValue ? ext.Value.MinPoint + (ext.Value.MaxPoint - ext.Value.MinPoint) / 2 : Point3d.Origin;
            }
        }

        static readonly ObjectSnapModes[] SnapModes = { ObjectSnapModes.ModeEnd, ObjectSnapModes.ModeMid, ObjectSnapModes.ModeCenter, ObjectSnapModes.ModeNode, ObjectSnapModes.ModeQuad, ObjectSnapModes.ModeIns };
        static readonly EditorInput.ObjectSnapMasks[] SnapMasks = { EditorInput.ObjectSnapMasks.End, EditorInput.ObjectSnapMasks.Middle, EditorInput.ObjectSnapMasks.Center, EditorInput.ObjectSnapMasks.Node, EditorInput.ObjectSnapMasks.Quadrant, EditorInput.ObjectSnapMasks.Insertion };

        /// <summary>
        /// The host's running object snap at an input point: the entities of the current space that have an end, mid, center,
        /// node, quadrant or insertion snap point at it (within tolerance), the first one's snap point and mode.
        /// </summary>
        internal static FullSubentityPath[] SnapAt(Document doc, Point3d p, out Point3d snapped, out EditorInput.ObjectSnapMasks mask)
        {
            snapped = p; mask = 0;
            var paths = new List<FullSubentityPath>();
            using (var tr = doc.Database.TransactionManager.StartOpenCloseTransaction())
                foreach (var id in AllEntities(doc))
                {
                    var ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    for (int i = 0; i < SnapModes.Length; i++)
                    {
                        var pts = new Point3dCollection();
                        ent.GetObjectSnapPoints(SnapModes[i], IntPtr.Zero, p, p, Matrix3d.Identity, pts, new IntegerCollection());
                        var hit = pts.Cast<Point3d>().Where(q => q.IsEqualTo(p)).ToList();
                        if (hit.Count == 0) continue;
                        if (paths.Count == 0) { snapped = hit[0]; mask = SnapMasks[i]; }
                        paths.Add(new FullSubentityPath(new[] { id }, SubentityId.Null));
                        break;
                    }
                }
            return paths.ToArray();
        }

        internal static ObjectId FindLinetype(string name, bool byBlockByLayer, ObjectId current)
        {
            var db = ActiveDatabase;
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                if (!string.IsNullOrEmpty(name))
                {
                    if (table.Has(name) && (byBlockByLayer || !IsByName(name))) return table[name];
                    WriteLine("Linetype " + name + " is not available.");
                }
                if (!current.IsNull) return current;
                return byBlockByLayer ? db.Celtype : table["Continuous"];
            }
        }

        static bool IsByName(string name) => name.Equals("ByLayer", StringComparison.OrdinalIgnoreCase) || name.Equals("ByBlock", StringComparison.OrdinalIgnoreCase);

        internal static WorldDraw NewWorldDraw() => DrawRecorder.NewWorldDraw(ActiveDatabase, true);

        /// <summary>Every entity of the current space draws itself (through the drawable overrules); REGEN prints what each drew.</summary>
        internal static void Regen(Document doc, bool print)
        {
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                foreach (var id in AllEntities(doc))
                {
                    var ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    if (!ent.Visible) continue;   // the host draws no invisible entity
                    var drawn = DrawRecorder.Draw(ent, db);
                    if (!print) continue;
                    WriteLine(ent.GetRXClass().DxfName + " " + ent.Handle + ": " + drawn.Count + " primitive(s)");
                    foreach (var p in drawn) WriteLine("  " + p);
                }
        }

        // ---- boundary tracing -------------------------------------------------------------------------------------

        /// <summary>Closed curves of the current space as polygons (sampled), with their areas.</summary>
        static List<(Curve Curve, Point2d[] Poly, double Area)> ClosedLoops(Document doc, Transaction tr)
        {
            var loops = new List<(Curve, Point2d[], double)>();
            foreach (var id in AllEntities(doc))
            {
                if (!(tr.GetObject(id, OpenMode.ForRead) is Curve c) || !c.Closed || c.EndParam <= c.StartParam) continue;
                int n = Math.Max(64, 8 * (int)Math.Ceiling(c.EndParam - c.StartParam));
                var poly = new Point2d[n];
                for (int i = 0; i < n; i++) { var p = c.GetPointAtParameter(c.StartParam + (c.EndParam - c.StartParam) * i / n); poly[i] = new Point2d(p.X, p.Y); }
                double a = 0;
                for (int i = 0; i < n; i++) { var p = poly[i]; var q = poly[(i + 1) % n]; a += p.X * q.Y - q.X * p.Y; }
                loops.Add((c, poly, Math.Abs(a / 2)));
            }
            return loops;
        }

        static bool Inside(Point2d[] poly, Point2d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) inside = !inside;
            return inside;
        }

        /// <summary>
        /// The boundary around a point: the smallest closed curve of the current space that encloses it (as a new polyline),
        /// and with islands also the outermost closed curves inside it. Only closed curves count as boundaries.
        /// </summary>
        internal static DBObjectCollection TraceBoundary(Document doc, Point3d seed, bool detectIslands)
        {
            var result = new DBObjectCollection();
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var loops = ClosedLoops(doc, tr);
                var s = new Point2d(seed.X, seed.Y);
                var outer = loops.Where(l => Inside(l.Poly, s)).OrderBy(l => l.Area).FirstOrDefault();
                if (outer.Curve == null) return result;
                result.Add(AsPolyline(outer.Curve, outer.Poly));
                if (!detectIslands) return result;
                var islands = loops.Where(l => l.Curve != outer.Curve && l.Area < outer.Area && !Inside(l.Poly, s) && l.Poly.All(p => Inside(outer.Poly, p))).ToList();
                foreach (var l in islands)
                    if (!islands.Any(o => o.Curve != l.Curve && o.Area > l.Area && l.Poly.All(p => Inside(o.Poly, p)))) result.Add(AsPolyline(l.Curve, l.Poly));
            }
            return result;
        }

        static Polyline AsPolyline(Curve c, Point2d[] poly)
        {
            if (c is Polyline pl) return (Polyline)pl.Clone();
            var r = new Polyline();
            if (c is Circle ci)
            {
                r.AddVertexAt(0, new Point2d(ci.Center.X - ci.Radius, ci.Center.Y), 1, 0, 0);
                r.AddVertexAt(1, new Point2d(ci.Center.X + ci.Radius, ci.Center.Y), 1, 0, 0);
            }
            else for (int i = 0; i < poly.Length; i++) r.AddVertexAt(i, poly[i], 0, 0, 0);
            r.Closed = true;
            r.SetPropertiesFrom(c);
            return r;
        }
    }
}
