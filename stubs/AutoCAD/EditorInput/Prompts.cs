// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { Cancel = -5002, Error = -5001, Keyword = -5005, None = 5000, OK = 5100 }

    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName) { GlobalName = globalName; LocalName = localName; DisplayName = displayName; }
        public string GlobalName { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public sealed class KeywordCollection : IEnumerable
    {
        readonly List<Keyword> items = new List<Keyword>();
        public string Default { get; set; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Add(string globalName, string localName, string displayName) => items.Add(new Keyword(globalName, localName, displayName));
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        internal void Clear() => items.Clear();

        internal string GetDisplayString(bool showNoDefault)
        {
            var shown = items.Where(k => k.Visible && k.Enabled).Select(k => k.DisplayName).ToList();
            if (shown.Count == 0) return "";
            var s = " [" + string.Join("/", shown) + "]";
            return !showNoDefault && !string.IsNullOrEmpty(Default) ? s + " <" + (items.FirstOrDefault(k => k.GlobalName == Default)?.DisplayName ?? Default) + ">" : s;
        }

        /// <summary>The global name of the keyword the input names: global name after '_', local name, its capital letters (the shortcut), or a unique leading part.</summary>
        internal string Match(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;
            var live = items.Where(k => k.Enabled).ToList();
            if (input.StartsWith("_"))
            {
                var g = input.Substring(1);
                var global = live.Where(k => k.GlobalName.StartsWith(g, StringComparison.OrdinalIgnoreCase)).ToList(); // "_V" abbreviates "_Vertical"
                return (live.FirstOrDefault(k => string.Equals(k.GlobalName, g, StringComparison.OrdinalIgnoreCase)) ?? (global.Count == 1 ? global[0] : null))?.GlobalName;
            }
            var exact = live.FirstOrDefault(k => string.Equals(k.LocalName, input, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, input, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact.GlobalName;
            var shortcut = live.Where(k => string.Equals(new string(k.LocalName.Where(char.IsUpper).ToArray()), input, StringComparison.OrdinalIgnoreCase)).ToList();
            if (shortcut.Count == 1) return shortcut[0].GlobalName;
            var part = live.Where(k => k.LocalName.StartsWith(input, StringComparison.OrdinalIgnoreCase)).ToList();
            return part.Count == 1 ? part[0].GlobalName : null;
        }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message ?? ""; }
        protected PromptOptions(string messageAndKeywords, string globalKeywords) : this("") { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }

        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;

        /// <summary>The message holds the keywords' local names in brackets ("Pick [Left/Right]"); the global names are listed apart, separated by spaces.</summary>
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords ?? "";
            Keywords.Clear();
            var globals = (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] locals = null;
            int open = Message.IndexOf('['), close = Message.IndexOf(']', Math.Max(open, 0));
            if (open >= 0 && close > open) locals = Message.Substring(open + 1, close - open - 1).Split('/');
            for (int i = 0; i < globals.Length; i++)
            {
                var local = locals != null && i < locals.Length && locals[i].Trim().Length > 0 ? locals[i].Trim() : globals[i];
                Keywords.Add(globals[i], local, local);
            }
            AppendKeywordsToMessage = locals == null;
        }

        internal virtual string DefaultText => null;

        internal string FullMessage
        {
            get
            {
                var m = Message.TrimStart('\n', '\r').TrimEnd();
                var kw = AppendKeywordsToMessage ? Keywords.GetDisplayString(true) : "";
                if (m.EndsWith(":")) { m = m.Substring(0, m.Length - 1).TrimEnd(); }
                var def = DefaultText ?? Keywords.Default;
                return m + kw + (string.IsNullOrEmpty(def) ? "" : " <" + def + ">") + ": ";
            }
        }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public PromptPointOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public abstract class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool AllowArbitraryInput { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptIntegerOptions : PromptNumericalOptions
    {
        int def;
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get => def; set { def = value; UseDefaultValue = true; } }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
        internal override string DefaultText => UseDefaultValue ? def.ToString() : null;
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        double def;
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get => def; set { def = value; UseDefaultValue = true; } }
        internal override string DefaultText => UseDefaultValue ? def.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
        internal override string DefaultText => UseDefaultValue && !string.IsNullOrEmpty(DefaultValue) ? DefaultValue : null;
    }

    public class PromptEntityOptions : PromptOptions
    {
        readonly List<(Type Type, bool Exact)> allowed = new List<(Type, bool)>();
        string reject = "";
        public PromptEntityOptions(string message) : base(message) { }
        public PromptEntityOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords, globalKeywords) { }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => reject = message ?? "";
        public void AddAllowedClass(Type type, bool exactMatch)
        {
            if (reject.Length == 0) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            allowed.Add((type, exactMatch));
        }
        internal string RejectMessage => reject;
        internal bool Allows(Type t) => allowed.Count == 0 || allowed.Any(a => a.Exact ? a.Type == t : a.Type.IsAssignableFrom(t));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public bool SingleOnly { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult = "") { Status = status; StringResult = stringResult ?? ""; }
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public Point3d Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public double Value { get; }
    }

    public sealed class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public int Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked, string stringResult = "") : base(status, stringResult) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }
}
