// Stand-in for the host's API (Autodesk.AutoCAD.Runtime): not the real host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Base of the host's managed wrappers. UnmanagedObject is a small zeroed native block allocated on
    /// first use; it identifies the wrapper (RXObject.Create maps it back to the same managed object).</summary>
    public abstract class DisposableWrapper : MarshalByRefObject, IDisposable
    {
        private static readonly Dictionary<IntPtr, DisposableWrapper> s_byPtr = new Dictionary<IntPtr, DisposableWrapper>();
        private IntPtr _ptr;

        protected DisposableWrapper() { AutoDelete = true; }

        public bool IsDisposed { get; private set; }
        public bool AutoDelete { get; set; }

        public IntPtr UnmanagedObject
        {
            get
            {
                if (_ptr == IntPtr.Zero && !IsDisposed)
                {
                    IntPtr p = Marshal.AllocHGlobal(64);
                    for (int i = 0; i < 64; i += 8) Marshal.WriteInt64(p, i, 0);
                    Register(p);
                }
                return _ptr;
            }
        }

        private void Register(IntPtr p) { _ptr = p; lock (s_byPtr) s_byPtr[p] = this; }

        internal static DisposableWrapper FromPointer(IntPtr p)
        {
            lock (s_byPtr) return s_byPtr.TryGetValue(p, out var w) ? w : null;
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Marks the wrapper disposed. Objects that live on in a database (DBObject) override
        /// this and stay usable, as their native object belongs to the database.</summary>
        protected virtual void Dispose(bool disposing) { MarkDisposed(); }

        internal void MarkDisposed()
        {
            IsDisposed = true;
            if (_ptr != IntPtr.Zero) { lock (s_byPtr) s_byPtr.Remove(_ptr); Marshal.FreeHGlobal(_ptr); _ptr = IntPtr.Zero; }
        }
    }

    public abstract class RXObject : DisposableWrapper
    {
        protected RXObject() { }

        public static RXClass GetClass(Type type) => RXClass.Of(type);
        public RXClass GetRXClass() => RXClass.Of(GetType());

        /// <summary>Returns the managed wrapper of the given UnmanagedObject.</summary>
        public static RXObject Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            var w = FromPointer(unmanagedPointer) as RXObject;
            if (w != null) w.AutoDelete = autoDelete;
            return w;
        }

        public virtual object Clone() => MemberwiseClone();
    }

    public sealed class RXClass : RXObject
    {
        private static readonly Dictionary<Type, RXClass> s_classes = new Dictionary<Type, RXClass>();
        private readonly Type _type;
        private RXClass(Type t) { _type = t; }

        internal static RXClass Of(Type t)
        {
            if (t == null) return null;
            lock (s_classes)
            {
                if (!s_classes.TryGetValue(t, out var c)) s_classes[t] = c = new RXClass(t);
                return c;
            }
        }

        /// <summary>The host's class name: AcDbLine for Line, AcDbText for DBText; other types keep their own name.</summary>
        public string Name
        {
            get
            {
                string n = _type.Name;
                if (_type.Namespace == null || !_type.Namespace.StartsWith("Autodesk.AutoCAD")) return n;
                if (n.Length > 2 && n.StartsWith("DB") && char.IsUpper(n[2])) n = n.Substring(2);
                return "AcDb" + n;
            }
        }
        public string DxfName => Name.StartsWith("AcDb") ? Name.Substring(4).ToUpperInvariant() : Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other != null && other._type.IsAssignableFrom(_type);
        public Type GetRuntimeType() => _type;
        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0, NotImplementedYet = 3, NotApplicable = 4, InvalidInput = 5, AmbiguousOutput = 7, OutOfMemory = 8,
        BufferTooSmall = 9, InvalidOpenState = 10, EntityInInactiveLayout = 11, DuplicateKey = 12, InvalidKey = 13,
        InvalidIndex = 14, DuplicateIndex = 15, NotInDatabase = 16, NotInBlock = 17, NotThatKindOfClass = 19,
        InvalidExtents = 20, InvalidData = 25, NotOpenForRead = 21, NotOpenForWrite = 22, NotOpenForNotify = 23, WasErased = 24,
        WasOpenForRead = 26, WasOpenForWrite = 27, InvalidDxfCode = 30, InvalidResBuf = 31, BadDxfSequence = 32,
        FilerError = 33, VertexAfterFace = 34, InvalidFaceVertexIndex = 35, InvalidMeshVertexIndex = 36,
        OtherObjectsBusy = 37, MustFirstAddBlockToDb = 38, CannotNestBlockDefs = 39, DwgRecoveredOK = 40,
        DwgNotRecoverable = 41, DxfPartiallyRead = 42, DxfReadAborted = 43, DxbPartiallyRead = 44,
        InvalidBlockName = 47, NullObjectId = 51, NullHandle = 52, UnknownHandle = 102, NoDatabase = 53, NegativeValueNotAllowed = 54,
        UndefinedLineType = 64, KeyNotFound = 65, OutOfRange = 66, AlreadyInDb = 91, NullObjectPointer = 93,
        NonPlanarEntity = 94, RegappIdNotFound = 98, MissingDxfField = 104, FileNotFound = 110, InvalidSymbolTableName = 127,
        DuplicateRecordName = 128, NoActiveTransactions = 129, WrongDatabase = 140, WrongObjectType = 142,
        InvalidFileExtension = 145, FileAccessErr = 159, NoDocument = 176, NotInitializedYet = 179,
    }

    public class Exception : System.Exception
    {
        public Exception() : this(ErrorStatus.OK) { }
        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPerspective = 8, NoMultiple = 16, NoTileMode = 32,
        NoPaperSpace = 64, NoOem = 256, Undefined = 512, InProgress = 1024, Defun = 2048, NoNewStack = 65536,
        NoInternalLock = 131072, DocReadLock = 524288, DocExclusiveLock = 1048576, Session = 2097152,
        Interruptible = 4194304, NoHistory = 8388608, NoUndoMarker = 16777216, NoBlockEditor = 33554432,
        NoActionRecording = 67108864, ActionMacro = 134217728, NoInferConstraint = 1073741824,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        { GroupName = groupName; GlobalName = globalName; LocalizedNameId = localizedNameId; Flags = flags; }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, Type contextMenuExtensionType, string helpFileName, string helpTopic)
            : this(groupName, globalName, localizedNameId, flags) { ContextMenuExtensionType = contextMenuExtensionType; HelpFileName = helpFileName; HelpTopic = helpTopic; }

        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
        public Type ContextMenuExtensionType { get; }
        public string HelpFileName { get; }
        public string HelpTopic { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public static class ExtensionLoader
    {
        private static readonly HashSet<string> s_loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>True once the module's IExtensionApplication.Initialize has returned (see MarkLoaded).</summary>
        public static bool IsLoaded(string moduleName) { lock (s_loaded) return moduleName != null && s_loaded.Contains(Path.GetFileName(moduleName)); }

        /// <summary>Called by the host after a module's Initialize has returned (or when it has none).</summary>
        internal static void MarkLoaded(string moduleName) { lock (s_loaded) s_loaded.Add(Path.GetFileName(moduleName)); }

        /// <summary>Loads a managed module. Native modules (ObjectARX/DBX) can't be loaded by the stand-in.</summary>
        public static void Load(string fileName)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound);
            Assembly asm;
            try { asm = Assembly.LoadFrom(fileName); }
            catch (BadImageFormatException) { throw new Exception(ErrorStatus.InvalidInput, "eInvalidInput: not a managed module: " + fileName); }
            foreach (var t in asm.GetTypes())
                if (typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                    ((IExtensionApplication)Activator.CreateInstance(t)).Initialize();
            MarkLoaded(fileName);
        }
    }
}
