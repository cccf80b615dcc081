// Stand-in for the CAD host program (its own commands): not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    /// <summary>
    /// The host's own commands, only what a user does in the host to reach the add-in's handlers:
    /// LIST, MOVE, ROTATE, COPY, ERASE, EXPLODE, GRIPS, GRIPMOVE, REGEN, SELECT, CONTEXTMENU, PALETTE, NEW, SAVE, MTEDIT, MLEADERCONTENTEDIT (QUIT ends the loop).
    /// Each works on the entities through their public operations, so the registered overrules run as in the host.
    /// </summary>
    public static partial class Host
    {
        static Action HostCommand(string name)
        {
            switch (name)
            {
                case "LIST": return () => ForEach(Pick(), OpenMode.ForRead, e => e.List());
                case "ERASE": return () => ForEach(Pick(), OpenMode.ForWrite, e => e.Erase());
                case "MOVE": return () => { var ids = Pick(); if (ids != null && Displacement(out var m)) ForEach(ids, OpenMode.ForWrite, e => e.TransformBy(m)); };
                case "ROTATE": return () => { var ids = Pick(); if (ids != null && Rotation(out var m)) ForEach(ids, OpenMode.ForWrite, e => e.TransformBy(m)); };
                case "COPY": return () => { var ids = Pick(); if (ids != null && Displacement(out var m)) Copy(ids, m); };
                case "EXPLODE": return () => Explode(Pick());
                case "GRIPS": return Grips;
                case "GRIPMOVE": return GripMove;
                case "REGEN": return () => Regen(ActiveDocument, true);
                case "SELECT": return Select;
                case "PALETTE": return Palette;
                case "CONTEXTMENU": return ContextMenu;
                case "NEW": return () => NewDrawing();
                case "SAVE": return Save;
                case "MTEDIT": return () => ForEach(Pick()?.Take(1).ToArray(), OpenMode.ForWrite, e => { if (e is MText t) InplaceTextEditor.Invoke(t, new InplaceTextEditorSettings()); });
                // What a double click on a multileader runs: its text in the in-place editor.
                case "MLEADERCONTENTEDIT": return () => ForEach(Pick()?.Take(1).ToArray(), OpenMode.ForWrite, e => { if (e is MLeader l && l.MText is MText t) { InplaceTextEditor.Invoke(t, new InplaceTextEditorSettings()); l.MText = t; } });
                default: return null;
            }
        }

        static Editor Ed => ActiveDocument.Editor;

        /// <summary>The implied selection (consumed), else a selection prompt. Null when nothing is selected.</summary>
        static ObjectId[] Pick()
        {
            var r = Ed.SelectImplied();
            if (r.Status == PromptStatus.OK) { Ed.SetImpliedSelection(new ObjectId[0]); return r.Value.GetObjectIds(); }
            r = Ed.GetSelection();
            return r.Status == PromptStatus.OK ? r.Value.GetObjectIds() : null;
        }

        static void ForEach(ObjectId[] ids, OpenMode mode, Action<Entity> action)
        {
            if (ids == null) return;
            var db = ActiveDatabase;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (var id in ids) if (IsLive(id)) action((Entity)tr.GetObject(id, mode));
                tr.Commit();
            }
        }

        static bool Displacement(out Matrix3d m)
        {
            m = Matrix3d.Identity;
            var from = Ed.GetPoint(new PromptPointOptions("Specify base point"));
            if (from.Status != PromptStatus.OK) return false;
            var to = Ed.GetPoint(new PromptPointOptions("Specify second point") { UseBasePoint = true, BasePoint = from.Value });
            if (to.Status != PromptStatus.OK) return false;
            m = Matrix3d.Displacement(to.Value - from.Value);
            return true;
        }

        static bool Rotation(out Matrix3d m)
        {
            m = Matrix3d.Identity;
            var at = Ed.GetPoint(new PromptPointOptions("Specify base point"));
            if (at.Status != PromptStatus.OK) return false;
            var angle = Ed.GetDouble(new PromptDoubleOptions("Specify rotation angle (degrees)"));
            if (angle.Status != PromptStatus.OK) return false;
            m = Matrix3d.Rotation(angle.Value * Math.PI / 180, Vector3d.ZAxis, at.Value);
            return true;
        }

        /// <summary>COPY: deep clone into the same space (object overrules' DeepClone), then transform the copies.</summary>
        static void Copy(ObjectId[] ids, Matrix3d m)
        {
            var db = ActiveDatabase;
            var live = ids.Where(IsLive).ToList();
            foreach (var owner in live.GroupBy(OwnerOf))
            {
                var map = new IdMapping();
                db.DeepCloneObjects(new ObjectIdCollection(owner.ToArray()), owner.Key, map, false);
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    foreach (IdPair p in map)
                        if (p.IsPrimary && p.IsCloned && IsLive(p.Value) && tr.GetObject(p.Value, OpenMode.ForWrite) is Entity e) e.TransformBy(m);
                    tr.Commit();
                }
            }
        }

        static ObjectId OwnerOf(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(id, OpenMode.ForRead).OwnerId;
        }

        /// <summary>EXPLODE: the pieces go to the entity's own space and the entity is erased.</summary>
        static void Explode(ObjectId[] ids)
        {
            if (ids == null) return;
            var db = ActiveDatabase;
            int failed = 0;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (var id in ids.Where(IsLive))
                {
                    var ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                    var pieces = new DBObjectCollection();
                    try { ent.Explode(pieces); }
                    catch (Runtime.Exception) { failed++; continue; }
                    if (pieces.Count == 0) { failed++; continue; }
                    var space = (BlockTableRecord)tr.GetObject(ent.OwnerId, OpenMode.ForWrite);
                    foreach (DBObject o in pieces)
                        if (o is Entity piece) { space.AppendEntity(piece); tr.AddNewlyCreatedDBObject(piece, true); }
                    ent.Erase();
                }
                tr.Commit();
            }
            if (failed > 0) WriteLine(failed + " object(s) could not be exploded.");
        }

        /// <summary>The grips of an entity as the host collects them (one screen pixel = 1/PixelsPerUnit drawing units).</summary>
        static GripDataCollection GripsOf(Entity ent)
        {
            var grips = new GripDataCollection();
            ent.GetGripPoints(grips, 1.0 / DrawRecorder.PixelsPerUnit, 5, Vector3d.ZAxis, GetGripPointsFlags.GripPointsOnly);
            return grips;
        }

        /// <summary>GRIPS: lists the grips of an entity, index and point, and what a grip that draws itself drew (kind/points).</summary>
        static void Grips()
        {
            var r = Ed.GetEntity(new PromptEntityOptions("Select object"));
            if (r.Status != PromptStatus.OK) return;
            using (var tr = ActiveDatabase.TransactionManager.StartOpenCloseTransaction())
            {
                var grips = GripsOf((Entity)tr.GetObject(r.ObjectId, OpenMode.ForRead));
                for (int i = 0; i < grips.Count; i++)
                {
                    // The host shows each grip: a grip that draws itself (ViewportDraw true) replaces the standard square.
                    var vd = DrawRecorder.NewViewportDraw(ActiveDatabase);
                    bool own = grips[i].ViewportDraw(vd, r.ObjectId, GripData.DrawType.WarmGrip, null, 5);
                    WriteLine("grip " + i + ": " + DrawnPrimitive.F(grips[i].GripPoint) + (string.IsNullOrEmpty(grips[i].ToolTip) ? "" : "  " + grips[i].ToolTip)
                        + (own ? "  drawn: " + string.Join(", ", vd.Primitives.Select(p => p.Kind + "/" + p.Points.Length)) : ""));
                }
            }
        }

        /// <summary>GRIPMOVE: makes a grip hot (OnHotGrip), then drags it to a point (MoveGripPointsAt) unless the grip acted itself.</summary>
        static void GripMove()
        {
            var r = Ed.GetEntity(new PromptEntityOptions("Select object"));
            if (r.Status != PromptStatus.OK) return;
            var id = r.ObjectId;
            var db = ActiveDatabase;
            GripDataCollection grips;
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                grips = GripsOf((Entity)tr.GetObject(id, OpenMode.ForRead));
            if (grips.Count == 0) { WriteLine("The object has no grips."); return; }
            var index = Ed.GetInteger(new PromptIntegerOptions("Grip index (0-" + (grips.Count - 1) + ")") { LowerLimit = 0, UpperLimit = grips.Count - 1 });
            if (index.Status != PromptStatus.OK) return;
            var grip = grips[index.Value];
            var hot = grip.OnHotGrip(id, GripData.Context.None);
            // The grips stay shown (warm) on the selected entity: a command the grip sent finds it as the pickfirst selection.
            if (hot == GripData.ReturnValue.GripHotToWarm && queued.Count > 0) Ed.SetImpliedSelection(new[] { id });
            if (hot == GripData.ReturnValue.GripHotToWarm || hot == GripData.ReturnValue.Failure) { GripsDone(id); return; }
            var origin = grip.AlternateBasePoint ?? grip.GripPoint;
            var to = Ed.GetPoint(new PromptPointOptions("Specify stretch point") { UseBasePoint = true, BasePoint = origin });
            if (to.Status != PromptStatus.OK) { grip.OnGripStatusChanged(id, GripData.Status.GripAbort); GripsDone(id); return; }
            grip.OnGripStatusChanged(id, GripData.Status.GripStart);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                ent.MoveGripPointsAt(new GripDataCollection { grip }, to.Value - origin, 0);
                tr.Commit();
            }
            grip.OnGripStatusChanged(id, GripData.Status.GripEnd);
            GripsDone(id);
        }

        static void GripsDone(ObjectId id)
        {
            if (!IsLive(id)) return;
            using (var tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                Overrule.Run<GripOverrule>(ent, nameof(GripOverrule.OnGripStatusChanged), null, o => o.OnGripStatusChanged(ent, GripStatus.GripsDone), () => { });
            }
        }

        /// <summary>
        /// CONTEXTMENU: a right click over the pickfirst set. The object context menus registered for the class (or a base class)
        /// of its objects pop up and the item whose text is on the next input line is clicked.
        /// </summary>
        static void ContextMenu()
        {
            var r = Ed.SelectImplied();
            var classes = r.Status == PromptStatus.OK ? r.Value.GetObjectIds().Select(id => Runtime.RXObject.GetClass(EntityType(id))).ToList() : new List<Runtime.RXClass>();
            var menus = Application.ObjectContextMenus.Where(m => classes.Count > 0 && classes.All(c => c.IsDerivedFrom(m.Class))).Select(m => m.Menu).ToList();
            foreach (var menu in menus) menu.OnPopup();
            var items = menus.SelectMany(m => m.MenuItems).Where(i => i.Visible && i.Enabled).ToList();
            var line = Prompt("Menu item [" + string.Join("/", items.Select(i => i.Text)) + "]: ");
            if (IsCancel(line)) return;
            var item = items.FirstOrDefault(i => i.Text == line.Trim());
            if (item != null) item.PerformClick(); else WriteLine("No menu item " + line.Trim() + ".");
        }

        /// <summary>
        /// PALETTE (also transparently, <c>'PALETTE</c> at a prompt): the user works in the palette set shown last, as
        /// one dialog line of settings and presses (see <see cref="DialogDriver"/>); <c>cancel</c> closes the palette set.
        /// </summary>
        static void Palette()
        {
            var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Visible && f.Tag is Windows.PaletteSet);
            if (form == null) { WriteLine("No palette is open."); return; }
            if (!DialogDriver.Work(form)) ((Windows.PaletteSet)form.Tag).Visible = false;
        }

        /// <summary>SELECT: makes the selection the implied (pickfirst) selection.</summary>
        static void Select()
        {
            var r = Ed.GetSelection();
            if (r.Status == PromptStatus.OK) Ed.SetImpliedSelection(r.Value.GetObjectIds());
        }

        /// <summary>SAVE: writes the drawing (the database raises its save events).</summary>
        static void Save()
        {
            var doc = ActiveDocument;
            var r = Ed.GetString(new PromptStringOptions("File name") { AllowSpaces = true, UseDefaultValue = true, DefaultValue = doc.Name });
            if (r.Status != PromptStatus.OK || r.StringResult.Length == 0) return;
            doc.Database.SaveAs(r.StringResult, DwgVersion.Current);
            doc.Name = r.StringResult;
        }
    }
}
