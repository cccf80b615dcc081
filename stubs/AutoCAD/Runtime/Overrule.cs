// Stand-in for the host's API (Autodesk.AutoCAD.Runtime): not the real host.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Overrule registry. The stand-in's entity operations ask it for the applicable overrules of
    /// a kind (class registered for the object's type or a base type, filters pass, IsApplicable) and
    /// call them in order; an overrule calling base goes on to the next one, then to the plain behaviour.</summary>
    public abstract class Overrule : RXObject
    {
        private static readonly List<KeyValuePair<RXClass, Overrule>> s_registry = new List<KeyValuePair<RXClass, Overrule>>();
        [ThreadStatic] private static HashSet<(Overrule, object, string)> s_active;

        private string _xdataFilter;
        private HashSet<ObjectId> _idFilter;

        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtHead)
        {
            if (targetClass == null || overrule == null) throw new Exception(ErrorStatus.NullObjectPointer);
            lock (s_registry)
            {
                var pair = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
                if (addAtHead) s_registry.Insert(0, pair); else s_registry.Add(pair);
            }
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            lock (s_registry)
                s_registry.RemoveAll(p => p.Key == targetClass && p.Value == overrule);
        }

        public void SetXDataFilter(string appName) { _xdataFilter = appName; }

        public virtual bool IsApplicable(RXObject overruledSubject) => true;

        private bool FiltersPass(RXObject subject)
        {
            var o = subject as DBObject;
            if (_xdataFilter != null && (o == null || o.GetXDataForApplication(_xdataFilter) == null)) return false;
            if (_idFilter != null && (o == null || !_idFilter.Contains(o.ObjectId))) return false;
            return true;
        }

        private static List<Overrule> Applicable(RXObject subject)
        {
            var res = new List<Overrule>();
            if (!Overruling || subject == null) return res;
            KeyValuePair<RXClass, Overrule>[] all;
            lock (s_registry) all = s_registry.ToArray();
            var type = subject.GetType();
            foreach (var p in all)
            {
                var t = p.Key.GetRuntimeType();
                if (t == null || !t.IsAssignableFrom(type) || res.Contains(p.Value)) continue;
                bool ok;
                try { ok = p.Value.FiltersPass(subject) && p.Value.IsApplicable(subject); } catch { ok = false; }
                if (ok) res.Add(p.Value);
            }
            return res;
        }

        /// <summary>Runs operation <paramref name="op"/> on <paramref name="subject"/> through the overrules of kind T
        /// that come after <paramref name="after"/> (all of them when null), else the plain behaviour. An overrule
        /// already running the same operation on the same object is skipped (so calling the entity's own method from
        /// inside the overrule reaches the plain behaviour instead of looping).</summary>
        internal static R Run<T, R>(RXObject subject, string op, Overrule after, Func<T, R> call, Func<R> plain) where T : Overrule
        {
            var list = Applicable(subject);
            int i = after == null ? 0 : list.IndexOf(after) + 1;
            if (after != null && i == 0) i = list.Count;
            for (; i < list.Count; i++)
            {
                if (!(list[i] is T o)) continue;
                var key = ((Overrule)o, (object)subject, op);
                s_active = s_active ?? new HashSet<(Overrule, object, string)>();
                if (s_active.Contains(key)) continue;
                s_active.Add(key);
                try { return call(o); }
                finally { s_active.Remove(key); }
            }
            return plain();
        }

        internal static void Run<T>(RXObject subject, string op, Overrule after, Action<T> call, Action plain) where T : Overrule
            => Run<T, bool>(subject, op, after, o => { call(o); return true; }, () => { plain(); return true; });
    }
}
