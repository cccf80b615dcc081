// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The command line of a document. Every prompt prints its message and reads the next input line:
    /// a point <c>x,y</c> / <c>x,y,z</c> / <c>@dx,dy</c>; a number; a string; a keyword; an entity as its handle (hex)
    /// or <c>last</c>, optionally followed by the picked point; a selection as handles separated by spaces, or <c>all</c>.
    /// An empty line is Enter; <c>^C</c> or the end of input is Esc (Cancel).
    /// </summary>
    public sealed class Editor
    {
        ObjectId[] implied = new ObjectId[0], previous = new ObjectId[0];

        internal Editor(Document document) { Document = document; }

        public Document Document { get; }
        public bool IsQuiescent => !Host.InCommand;

        public event EventHandler EnteringQuiescentState;
        public event PointMonitorEventHandler PointMonitor;
        public event SelectionAddedEventHandler SelectionAdded;
        public event SelectionRemovedEventHandler SelectionRemoved;

        internal void OnEnteringQuiescentState() => EnteringQuiescentState?.Invoke(this, EventArgs.Empty);

        public void WriteMessage(string message) => Host.Write(message);

        /// <summary>Regenerates the drawing: every entity of the current space draws itself again (through the overrules).</summary>
        public void Regen() => Host.Regen(Document, false);

        /// <summary>The boundary around the point (the smallest enclosing closed curve as a new polyline; with islands also the curves inside it).</summary>
        public DBObjectCollection TraceBoundary(Point3d seedPoint, bool detectIslands) => Host.TraceBoundary(Document, seedPoint, detectIslands);

        // ---- reading ----------------------------------------------------------------------------------------------

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Prints the prompt and reads a line; null means Cancel.</summary>
        static string Ask(string prompt)
        {
            var line = Host.Prompt(prompt);
            if (Host.IsCancel(line)) { Host.WriteLine("*Cancel*"); Host.NoteCancel(); return null; }
            return line.Trim();
        }

        static bool TryNumber(string s, out double v) => double.TryParse(s, NumberStyles.Float, Inv, out v) && !double.IsNaN(v) && !double.IsInfinity(v);

        internal static bool TryPoint(string s, Point3d basePoint, double defaultZ, out Point3d p)
        {
            p = Point3d.Origin;
            bool rel = s.StartsWith("@");
            if (rel) s = s.Substring(1);
            if (rel && s.Length == 0) { p = Host.LastPoint; return true; }
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            v[2] = rel ? 0 : defaultZ;
            for (int i = 0; i < parts.Length; i++) if (!TryNumber(parts[i].Trim(), out v[i])) return false;
            p = rel ? Host.LastPoint + new Vector3d(v[0], v[1], v[2]) : new Point3d(v[0], v[1], v[2]);
            return true;
        }

        static string ExactKeyword(KeywordCollection kws, string s)
        {
            foreach (Keyword k in kws)
                if (k.Enabled && (string.Equals(k.LocalName, s, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, s.TrimStart('_'), StringComparison.OrdinalIgnoreCase)))
                    return k.GlobalName;
            return null;
        }

        void AcceptPoint(Point3d p, bool updateLast = true)
        {
            if (updateLast) Host.LastPoint = p;
            if (PointMonitor == null) return;
            var paths = Host.SnapAt(Document, p, out var snapped, out var mask);
            PointMonitor(this, new PointMonitorEventArgs(new InputPointContext(p, snapped, mask, paths, GraphicsInterface.DrawRecorder.NewViewportDraw(Document.Database))));
        }

        // ---- prompts ----------------------------------------------------------------------------------------------

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var s = Ask(options.FullMessage);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (s.Length == 0)
                {
                    if (options.AllowNone) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                    Host.WriteLine("Point or option keyword required."); continue;
                }
                var kw = ExactKeyword(options.Keywords, s);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, kw);
                if (TryPoint(s, options.BasePoint, options.UseBasePoint ? options.BasePoint.Z : 0, out var p)) { AcceptPoint(p); return new PromptPointResult(PromptStatus.OK, p); }
                kw = options.Keywords.Match(s);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, kw);
                if (options.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, s);
                Host.WriteLine("Invalid point.");
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var s = Ask(options.FullMessage);
                if (s == null) return new PromptResult(PromptStatus.Cancel);
                if (s.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None);
                    Host.WriteLine("Invalid option keyword."); continue;
                }
                var kw = ExactKeyword(options.Keywords, s) ?? options.Keywords.Match(s);
                if (kw != null) return new PromptResult(PromptStatus.OK, kw);
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, s);
                Host.WriteLine("Invalid option keyword.");
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            var line = Host.Prompt(options.FullMessage);
            if (Host.IsCancel(line)) { Host.WriteLine("*Cancel*"); Host.NoteCancel(); return new PromptResult(PromptStatus.Cancel); }
            var s = options.AllowSpaces ? line.Trim('\r', '\n') : line.Trim();
            var kw = s.Length > 0 ? ExactKeyword(options.Keywords, s) : null;
            if (kw != null) return new PromptResult(PromptStatus.Keyword, kw);
            if (s.Length == 0 && options.UseDefaultValue) s = options.DefaultValue ?? "";
            return new PromptResult(PromptStatus.OK, s);
        }

        PromptResult GetNumber(PromptNumericalOptions options, bool integer, Func<double, PromptResult> ok, Func<PromptStatus, string, PromptResult> other, Func<PromptResult> def)
        {
            while (true)
            {
                var s = Ask(options.FullMessage);
                if (s == null) return other(PromptStatus.Cancel, "");
                if (s.Length == 0)
                {
                    if (options.UseDefaultValue) return def();
                    if (options.AllowNone) return other(PromptStatus.None, "");
                    Host.WriteLine(integer ? "Requires an integer value." : "Requires numeric value."); continue;
                }
                var kw = ExactKeyword(options.Keywords, s);
                if (kw != null) return other(PromptStatus.Keyword, kw);
                if (TryNumber(s, out var v) && (!integer || (v == Math.Floor(v) && Math.Abs(v) <= int.MaxValue)))
                {
                    if (v == 0 && !options.AllowZero) { Host.WriteLine("Requires a nonzero value."); continue; }
                    if (v < 0 && !options.AllowNegative) { Host.WriteLine("Value must be positive."); continue; }
                    if (options is PromptIntegerOptions io && (v < io.LowerLimit || v > io.UpperLimit)) { Host.WriteLine("Value out of range."); continue; }
                    return ok(v);
                }
                kw = options.Keywords.Match(s);
                if (kw != null) return other(PromptStatus.Keyword, kw);
                if (options.AllowArbitraryInput) return other(PromptStatus.Keyword, s);
                Host.WriteLine(integer ? "Requires an integer value." : "Requires numeric value.");
            }
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options) => (PromptIntegerResult)GetNumber(options, true,
            v => new PromptIntegerResult(PromptStatus.OK, (int)v), (st, s) => new PromptIntegerResult(st, 0, s), () => new PromptIntegerResult(PromptStatus.OK, options.DefaultValue));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => (PromptDoubleResult)GetNumber(options, false,
            v => new PromptDoubleResult(PromptStatus.OK, v), (st, s) => new PromptDoubleResult(st, 0, s), () => new PromptDoubleResult(PromptStatus.OK, options.DefaultValue));

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var s = Ask(options.FullMessage);
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, Point3d.Origin);
                if (s.Length == 0) return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, ObjectId.Null, Point3d.Origin);
                var kw = ExactKeyword(options.Keywords, s);
                if (kw != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, Point3d.Origin, kw);
                var parts = s.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                var id = Host.FindEntity(Document, parts[0]);
                if (id.IsNull)
                {
                    kw = options.Keywords.Match(s);
                    if (kw != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, Point3d.Origin, kw);
                    Host.WriteLine("*Invalid selection*"); continue;
                }
                if (!options.Allows(Host.EntityType(id))) { Host.WriteLine(options.RejectMessage.TrimStart('\n')); continue; }
                Point3d picked;
                if (parts.Length > 1) { if (!TryPoint(parts[1].Trim(), Point3d.Origin, 0, out picked)) { Host.WriteLine("Invalid point."); continue; } }
                else picked = Host.PointOn(id);
                AcceptPoint(picked);
                return new PromptEntityResult(PromptStatus.OK, id, picked);
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            while (true)
            {
                var s = Ask((options.MessageForAdding ?? "Select objects").TrimStart('\n').TrimEnd().TrimEnd(':') + ": ");
                if (s == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (s.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
                var ids = new List<ObjectId>();
                if (s.Equals("all", StringComparison.OrdinalIgnoreCase)) ids.AddRange(Host.AllEntities(Document));
                else
                    foreach (var h in s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var id = Host.FindEntity(Document, h);
                        if (id.IsNull) Host.WriteLine(h + " was not found.");
                        else if (!ids.Contains(id)) ids.Add(id);
                    }
                if (options.SingleOnly && ids.Count > 1) ids.RemoveRange(1, ids.Count - 1);
                if (ids.Count == 0) { Host.WriteLine("Nothing selected."); if (options.SingleOnly) continue; return new PromptSelectionResult(PromptStatus.Error, null); }
                Host.WriteLine(ids.Count + " found");
                var set = SelectionSet.FromObjectIds(ids.ToArray());
                SelectionAdded?.Invoke(this, new SelectionAddedEventArgs(set, set));
                previous = ids.ToArray();
                return new PromptSelectionResult(PromptStatus.OK, set);
            }
        }

        public PromptSelectionResult SelectImplied()
        {
            implied = implied.Where(Host.IsLive).ToArray();
            return implied.Length > 0 ? new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(implied)) : new PromptSelectionResult(PromptStatus.Error, null);
        }

        public PromptSelectionResult SelectPrevious()
        {
            previous = previous.Where(Host.IsLive).ToArray();
            return previous.Length > 0 ? new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(previous)) : new PromptSelectionResult(PromptStatus.Error, null);
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            var old = implied;
            implied = (selectedObjects ?? new ObjectId[0]).Distinct().ToArray();
            if (implied.Length > 0) previous = implied;
            var removed = old.Except(implied).ToArray();
            if (removed.Length > 0) SelectionRemoved?.Invoke(this, new SelectionRemovedEventArgs(SelectionSet.FromObjectIds(implied), SelectionSet.FromObjectIds(removed)));
            if (!old.SequenceEqual(implied)) Document.OnImpliedSelectionChanged();
        }

        public void SetImpliedSelection(SelectionSet selectionSet) => SetImpliedSelection(selectionSet?.GetObjectIds());

        public PromptResult DoPrompt(PromptOptions options)
        {
            switch (options)
            {
                case PromptPointOptions o: return GetPoint(o);
                case PromptKeywordOptions o: return GetKeywords(o);
                case PromptStringOptions o: return GetString(o);
                case PromptIntegerOptions o: return GetInteger(o);
                case PromptDoubleOptions o: return GetDouble(o);
                case PromptEntityOptions o: return GetEntity(o);
                default: throw new ArgumentException("Unsupported prompt options " + options.GetType().Name);
            }
        }

        // ---- jigs -------------------------------------------------------------------------------------------------

        /// <summary>Takes ONE input line: the jig's sampler acquires it, then, when the sampler answered OK (not NoChange), the jig updates (EntityJig) or draws (DrawJig).</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sampler(prompts);
            var r = prompts.Last ?? new PromptResult(PromptStatus.Cancel);
            // A keyword ends the drag with that keyword, as in the host, whatever the sampler answered.
            if (status == SamplerStatus.Cancel && r.Status != PromptStatus.Keyword) { r.Status = PromptStatus.Cancel; return r; }
            if (r.Status == PromptStatus.OK && status == SamplerStatus.OK) jig.Refresh();
            return r;
        }

        internal PromptPointResult AcquirePoint(JigPromptPointOptions options, PromptPointResult current)
        {
            if (current != null) return current;
            while (true)
            {
                var s = Ask(options.FullMessage);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (s.Length == 0)
                {
                    // Enter in a drag: the result carries where the cursor is, i.e. the last point entered.
                    if ((options.UserInputControls & UserInputControls.NullResponseAccepted) != 0) return new PromptPointResult(PromptStatus.None, Host.LastPoint);
                    Host.WriteLine("Point or option keyword required."); continue;
                }
                // A keyword in a drag, as Enter: the result carries where the cursor is, i.e. the last point entered.
                var kw = ExactKeyword(options.Keywords, s);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, Host.LastPoint, kw);
                double z = options.UseBasePoint && (options.UserInputControls & UserInputControls.UseBasePointElevation) != 0 ? options.BasePoint.Z : 0;
                if (TryPoint(s, options.BasePoint, z, out var p))
                {
                    AcceptPoint(p, (options.UserInputControls & UserInputControls.DoNotUpdateLastPoint) == 0);
                    return new PromptPointResult(PromptStatus.OK, p);
                }
                kw = options.Keywords.Match(s);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, Host.LastPoint, kw);
                if ((options.UserInputControls & UserInputControls.AcceptOtherInputString) != 0) return new PromptPointResult(PromptStatus.Keyword, Host.LastPoint, s);
                Host.WriteLine("Invalid point.");
            }
        }
    }
}
